/*
 * Runs the slide-in settings panel. It copies the audio settings into its toggles, shows the
 * account menu entry with the player's name, and sends the player on to the account, support,
 * logout and quit actions. Awake makes this the shared instance and subscribes to the
 * load-game-data and logout broadcasts. Opening activates the object and tweens it to y 0. Closing
 * tweens it, then WaitAndDisable runs 0.45 s later to snap it to the hidden position and
 * deactivate it. The account and support buttons hide the chapter screen 0.5 s later, once that
 * disable has run.
 */
using Assets.Scripts.Api;
using Proyecto26;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Helpers;

public class SettingsScreen : MonoBehaviour {
	#region Variables
	public static SettingsScreen instance;
    [SerializeField] private RectTransform rectTransform;
    [SerializeField] private GameObject quitBtn;
    [SerializeField] private GameObject logoutSeparator;
    [SerializeField] private Text menuItemMyAccounts;
    public Toggle musicToggle;
    public Toggle backgroundEffectToggle;
    private RectTransform canvas;
    public CanvasGroup canvasGroup;
    /// <summary>
    /// Sits one screen height above the anchor, so the panel waits off-screen at the top. It is
    /// read once, in Awake, so later screen size changes do not move it.
    /// </summary>
    private Vector2 hiddenPosition;
    #endregion


    #region Awake, Enable / Disable, OnLoadGameData and OnLogoutPlayer Methods
    /// <summary>
    /// Subscribes before hiding itself, so the shared instance still gets the broadcasts while
    /// inactive. The quit button and its separator start hidden.
    /// </summary>
    private void Awake() {
		instance = this;
        hiddenPosition = new Vector2(0, Screen.height);
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
		ActionEvents.OnLoadGameData += OnLoadGameData;

        EnableDisableObject(false);
        quitBtn.SetActive(false);
        logoutSeparator.SetActive(false);
    }


    public void EnableDisableObject(bool value) {
        this.gameObject.SetActive(value);
    }

    /// <summary>
    /// Only the false branch is used in this class. It runs the tween, then schedules the same
    /// WaitAndDisable as the close button.
    /// </summary>
    private void EnableDisableObjectWithAnimation(bool value) {
        if (value == true) {
            OpenSettingsScreen();
        }
        else {
            rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.InQuad);
            Invoke("WaitAndDisable", 0.45f);
        }
    }


    void OnLogoutPlayer() {
        EnableDisableObject(false);
    }


    /// <summary>
    /// Runs on every game-data load, so the toggles follow the stored audio settings and the panel
    /// goes back above the screen before its first opening.
    /// </summary>
    void OnLoadGameData() {
        musicToggle.isOn = AudioManager.SharedInstance.IsMusicEnabled();
        backgroundEffectToggle.isOn = AudioManager.SharedInstance.IsSfxEnabled();

        rectTransform.anchoredPosition = hiddenPosition;
    }

    #endregion


    #region Settings Screen Button Events
    /// <summary>
    /// Closing asks the chapter screen to refresh its open child 0.15 s later. The panel then
    /// slides up, and 0.45 s later (after the 0.3 s tween) it is reset and deactivated.
    /// </summary>
    public void SettingsScreenClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);

        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);
        Invoke("WaitAndDisable", 0.45f);
    }


    public void MyAccountClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        MyAccountScreen.instance.OpenMyAccountScreen();
        MyAccountScreen.instance.CustomInit();

        // Hides both support screens so only the account screen is left over the chapter screen.
        SupportScreen.instance.EnableDisableObject(false);
        SupportSubScreen.instance.EnableDisableObject(false);
        EnableDisableObjectWithAnimation(false);

        // 0.5 s is later than the 0.45 s WaitAndDisable, so the chapter screen is hidden only
        // after this panel has gone.
        Invoke("DisableChapterScreenWithDelay", 0.5f);
    }


    public void SupportClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SupportScreen.instance.OpenSupportScreen();
        EnableDisableObjectWithAnimation(false);

        Invoke("DisableChapterScreenWithDelay", 0.5f);
    }


    public void LogoutClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();		
        // Clears the persisted user before the logout broadcast, so the logout handlers run with
        // no saved user. The Facebook session is also ended, and then the game restarts from the
        // splash screen.
        GameManager.instance.getGameData().ResetPersistentUser(true);

        ThirdParty.Facebook.FBManager.SharedInstance.LogoutUser();
        // Each screen subscribed to this broadcast hides itself, this panel included.
        ActionEvents.LogoutPlayer();

        GameManager.instance.SwitchTo(GameManager.GAMESTATE_SPLASH);
    }


    public void EnableMusicClickEvent() {
        AudioManager.SharedInstance.ToggleMusicSettings();
        AudioManager.SharedInstance.PlayButtonClickedSound();
    }


    public void EnableBackgroundClickEvent() {
        AudioManager.SharedInstance.ToggleSfxSettings();
        AudioManager.SharedInstance.PlayButtonClickedSound();
    }


    public void QuitClickEvent() {
        Application.Quit();
    }
    #endregion


    #region Open / Close / LoadUserName Screen Methods
    /// <summary>
    /// Activates first, because a tween on an inactive object would not be seen; the WaitAndDisable
    /// of a close still under way is cancelled, so it does not hide the panel again. The account
    /// name is refreshed on every opening.
    /// </summary>
    public void OpenSettingsScreen() {
        CancelInvoke("WaitAndDisable");
        EnableDisableObject(true);
        rectTransform.DOAnchorPosY(0, 0.3f).SetEase(Ease.InQuad);

        LoadUserName();
    }


    /// <summary>
    /// Uses the cached username when there is one. If not, it fetches the name once, silently, and
    /// caches it, so later openings skip the request.
    /// </summary>
    public void LoadUserName() {
        if (string.IsNullOrEmpty(GameManager.instance.getGameData().Username)) {
            CSRequestHelper currentRequest = new CSRequestHelper {
                Uri = RestApi.getAPI_GetUserName(GameManager.instance.getGameData().GetAvatarId()), Method = "GET",
                Headers = GameManager.instance.getGameData().buildAuthDict()
            };

            ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
                Debug.Log(response);

                try {
                    GetUserName.RootObject curResponce = JsonUtility.FromJson<GetUserName.RootObject>(response);

                    // A logged-out or error response leaves the menu text as it was. Any parse or
                    // field exception is reported with the request and the raw response, not
                    // thrown.
                    if (GameManager.instance.Response_IsLoggedOut(curResponce)) return;

                    if (GameManager.instance.Response_HasErrors(curResponce)) {
                        GameManager.instance.Response_ShowErrors("getAPI_GetUserName", curResponce, true);
                        return;
                    }
                    else {
                        // The name is trimmed before the empty check, so a name of only spaces
                        // shows the plain title. For example, "player1 " becomes "<title>
                        // <i>(player1)</i>", which renders italic through rich text.
                        GameManager.instance.getGameData().Username = curResponce.payload.username.Trim();

                        if (string.IsNullOrEmpty(GameManager.instance.getGameData().Username)) {
                            menuItemMyAccounts.text = LocalizationManager.SharedInstance.GetValueForKey("ACCOUNT_TITLE");
                        }
                        else {
                            menuItemMyAccounts.text = LocalizationManager.SharedInstance.GetValueForKey("ACCOUNT_TITLE") + " <i>(" + GameManager.instance.getGameData().Username + ")</i>";
                        }
                    }
                }
                catch (Exception e) {
                    ErrorReporting.Send(currentRequest, response, e.ToString());
                }
            }, isSilent: true);
        }
        else {
			menuItemMyAccounts.text = LocalizationManager.SharedInstance.GetValueForKey("ACCOUNT_TITLE") + " <i>(" + GameManager.instance.getGameData().Username + ")</i>";
		}
	}


    /// <summary>
    /// Snaps to the hidden position so the next opening tweens in from off-screen.
    /// </summary>
    void WaitAndDisable() {
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
    }


    void DisableChapterScreenWithDelay() {
        ChapterScreen.instance.EnableDisableObject(false);
    }
    #endregion
	

    /// <summary>
    /// Escape closes the panel, the same as the close button. Update only runs while the object is
    /// active.
    /// </summary>
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            SettingsScreenClickEvent();
        }
    }
}
