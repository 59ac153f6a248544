/*
 * Loads the remote game configuration at start-up, then moves on to the chapter or menu screen.
 * logoId tracks how far the splash has got. On the first call it loads right away on a white
 * background. On the second it swaps in nextLogoSprite and fades in before loading. After that,
 * loading goes straight to the next screen with no fade-out. Loading waits for an advertising ID,
 * may clear the asset cache, may show an update popup, and then fetches images and translations. A
 * successful fetch broadcasts the load-game-data event that the other screens use to set
 * themselves up.
 */
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using Proyecto26;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class SplashScreen : MonoBehaviour {
    #region Variables
    public static SplashScreen instance;
    public Image imgBackground;
	public AspectRatioFitter arfBack;
    private float startTick;
    public Sprite nextLogoSprite;
    /// <summary>
    /// 0 before the first CustomInit, 1 after it, and 2 once the logo has been replaced. Values
    /// above 1 skip the fade-out and keep the background at unit scale.
    /// </summary>
    private int logoId;
    #endregion


    #region Awake and Enable / Disable Methods
    void Awake () {
		instance = this;
		EnableDisableObject(false);
	}


	/// <summary>
	/// From logoId 2 onward, each activation resets the background scale.
	/// </summary>
	public void EnableDisableObject(bool value) {        
        this.gameObject.SetActive(value);
        if (logoId > 1) {
            this.imgBackground.transform.localScale = Vector3.one;
        }
    }
    #endregion


    #region CustomInit and ReplaceLogo Methods
    /// <summary>
    /// The first call returns early and skips the fade. Later calls fade the background to full
    /// opacity over 0.5 s and only then start loading.
    /// </summary>
    public void CustomInit() {
        startTick = Time.fixedTime;

        if (logoId == 1) {
            ReplaceLogoImage();
        }

        if (logoId == 0) {
            logoId = 1;
            this.imgBackground.color = Color.white;
            LoadingPanel.instance.EnableSplashBackground(false);

            LoadDataFromServer();
            return;
        }

        DOTweenModuleUI.DOFade(this.imgBackground, 1f, 0.5f).OnComplete(() => { LoadDataFromServer(); });
    }


    /// <summary>
    /// A persisted user goes straight to the chapter screen. Anyone else gets a social-platform
    /// sign-in started and the menu screen.
    /// </summary>
    void GoToNextScreenEvent() {
        EnableDisableObject(false);

        if (GameManager.instance.getGameData().IsUserPersisted()) {
            GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
        }
        else {
            SocialManager.SharedInstance.AuthenticateUser();
            GameManager.instance.SwitchTo(GameManager.GAMESTATE_TITLE);
        }
    }


    /// <summary>
    /// Polls every 0.2 s until an advertising ID is available, because the request waits on it.
    /// </summary>
    void LoadDataFromServer() {
        LoadingPanel.instance.EnableDisableObject(false);

        if (string.IsNullOrEmpty(AdvertisingID.getAdvertisingID())) {
            Invoke("LoadDataFromServer", 0.2f);
            return;
        }             

        CSRequestHelper currentRequest = new CSRequestHelper { Uri = RestApi.getAPI_BigConfiguration(), Method = "GET" };
        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
            try {
                ConfigBig.RootObject curResponse = JsonUtility.FromJson<ConfigBig.RootObject>(response);
                // The asset cache is cleared when the server's cache version differs from the
                // stored one, or when none is stored. A null server version leaves the cache
                // alone.
                if (curResponse.payload.game.appCacheVersion != null) {
                    string previousAppCacheVersion = string.Empty;

                    if (PlayerPrefs.HasKey("_payload_appCacheVersion")) {
                        previousAppCacheVersion = PlayerPrefs.GetString("_payload_appCacheVersion");
                    }

                    if (!curResponse.payload.game.appCacheVersion.Equals(previousAppCacheVersion)) {
                        AssetCache.instance.ClearAllCache();
                    }
                }

                // Stored before any branching, so the retry in OnImagesLoaded can reload from it.
                GameManager.instance.getGameData().SetBigConfig(curResponse);
                // A non-empty updateRequired makes the game download the localization first, so
                // the update popup shows in the player's language.
                if (!string.IsNullOrEmpty(curResponse.payload.game.updateRequired)) {
                    Dictionary<string, Asset> bundleOfClothes = new Dictionary<string, Asset> {
                        { "game_json_localize_" + Utils.GetLocaleCode(), new Asset { srcUrl = RestApi.getAPI_downloadLocalization(), isExpirable = true, forceLocalFileName = "game_json_localize_" + Utils.GetLocaleCode() } }
                    };

                    AssetCache.instance.EnqueueResAndWait(bundleOfClothes, (bool result) => {
                        if (result) LocalizationManager.SharedInstance.LoadDictionary();

                        bool isForceUpdate = false;
                        // TryParse turns anything but "true" or "false" (in any letter case) into
                        // false, so an unparsable value gives a non-forced update.
                        bool.TryParse(curResponse.payload.game.updateForce, out isForceUpdate);

                        UpdatePopup.instance.DisplayUpdatePopup(isForceUpdate, (int buttonID) => {
                            // Only button 0 goes on to load the game. Any other button ends the
                            // splash flow here.
                            if (buttonID == 0) LoadGame(curResponse);
                        });
                    });
                }
                else {
                    LoadGame(curResponse);
                }
            }
            catch (System.Exception e) {
                ErrorReporting.Send(currentRequest, response, e.ToString());
            }
        });
    }


    /// <summary>
    /// Copies the energy limits, colours, language list and plugin flags into their static or
    /// shared holders, then queues the homepage, chapter and logo images and the localization file.
    /// These are the keys the other screens later read with LoadSprite.
    /// </summary>
    void LoadGame(ConfigBig.RootObject response) {
        MenuScreen.maxDaily = response.payload.game.ux.player.energy.daily;
        MenuScreen.startEnergy = response.payload.game.ux.player.energy.start;
        Config.UpdateColorsFromJSON(response);

        Dictionary<string, Asset> assetsToBundle = new Dictionary<string, Asset> {
            { "game_ui_back", new Asset { srcUrl = response.payload.game.ui.images.homepage.bg } },
            { "game_ui_avatar", new Asset { srcUrl = response.payload.game.ui.images.homepage.character } },
            { "game_ui_logo", new Asset { srcUrl = response.payload.game.ui.logo } },
            { "chapter_ui_back", new Asset { srcUrl = response.payload.game.ui.images.chapter.bg } },
            { "game_json_localize_" + Utils.GetLocaleCode(), new Asset { srcUrl = RestApi.getAPI_downloadLocalization(), isExpirable = true, forceLocalFileName = "game_json_localize_" + Utils.GetLocaleCode() } }
        };

        LangaugeList.langaugeList = response.payload.game.ux.languages;
        LangaugeList.defaultLang = response.payload.language;

        MenuScreen.instance.isMemoriesEnabled = response.payload.game.ux.plugins.collect.enable;
        MenuScreen.instance.isDressupEnabled = response.payload.game.ux.plugins.dressing.enable;

        AssetCache.instance.EnqueueResAndWait(assetsToBundle, OnImagesLoaded, OnProgress);
    }                


    void OnImagesLoaded (bool success) {
        if (!success) {
            // On failure the game offers a retry, which runs LoadGame again with the stored
            // configuration and no new server request.
            GameManager.instance.Response_ErrorRetry(0, () => {
                LoadGame(GameManager.instance.getGameData().GetBigConfig());
            });

            return;
        }

        // The persisted user is loaded before the broadcast, so the OnLoadGameData handlers see
        // the user data and the cached sprites.
        GameManager.instance.getGameData().LoadUserIfPersisted();
        ActionEvents.LoadGameData();

        LoadingPanel.instance.EnableDisableObject(false);

        if (logoId > 1) {
            GoToNextScreenEvent();
            return;
        }

        Invoke("FadeOut", 0.5f);
    }


    /// <summary>
    /// Fades the background out over 1 s before leaving, so the first splash does not cut straight
    /// to the next screen.
    /// </summary>
    void FadeOut() {
        DOTweenModuleUI.DOFade(this.imgBackground, 0f, 1f).OnComplete(() => { GoToNextScreenEvent(); });
    }


    void OnProgress(string assetName, int index, int allCnt) {
    }

    
    /// <summary>
    /// Switches the background to nextLogoSprite with a 1:1 envelope fit, and marks logoId as 2 so
    /// the splash is not replaced again.
    /// </summary>
    void ReplaceLogoImage()
    {
        logoId = 2;
        this.imgBackground.transform.localScale = Vector3.one;
        arfBack.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
        arfBack.aspectRatio = 1.0f;
        imgBackground.sprite = nextLogoSprite;
    }
    #endregion
}
