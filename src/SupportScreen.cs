/*
 * Shows the support screen: a panel that slides up from below the screen and fades in, with a list
 * of FAQ entries fetched from the server. Each game-data load sets the background and logo from
 * the asset cache, moves the panel off-screen and rebuilds the FAQ list. Spawned entries are
 * tracked, so ResetData can destroy them before a reload or on logout. Closing brings the chapter
 * screen back, tweens the panel out and deactivates it after the animations.
 */
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using DG.Tweening;
using Proyecto26;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SupportScreen : MonoBehaviour {
    #region Variables
    public static SupportScreen instance;
    private RectTransform rectTransform;
    /// <summary>
    /// One screen height below the anchor, so the panel waits off-screen at the bottom.
    /// </summary>
    private Vector2 hiddenPosition;
    /// <summary>
    /// Holds the server's FAQ items. spawnObjects holds the list entries made from them, so both
    /// can be cleared together.
    /// </summary>
    private List<GetContactFAQ.Item> faqList = new List<GetContactFAQ.Item>();
    private List<GameObject> spawnObjects = new List<GameObject>();
    public Image bg, imgLogo;
	public AspectRatioFitter logoRatio;
    public Transform faqParent;
    public CanvasGroup canvasGroup;
	#endregion


	#region Awake and Enable / Disable Methods
	void Awake() {
		instance = this;
        rectTransform = this.GetComponent<RectTransform>();
        hiddenPosition = new Vector2(0, - Screen.height);
        ActionEvents.OnLoadGameData += OnLoadGameData;
		ActionEvents.OnLogoutPlayer += OnLogoutPlayer;

		// Deactivated after subscribing, so the handlers still run while the screen is hidden.
		EnableDisableObject(false);
	}


	public void EnableDisableObject(bool value) {
		this.gameObject.SetActive(value);
    }
    #endregion


    #region OnLoadGameData and OnLogoutPlayer Methods
    void OnLoadGameData() {
        bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");
        imgLogo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");

        if (imgLogo.sprite != null) {
			// Sets the fitter to the texture's width-to-height ratio, for example 2.0 for a
			// 512×256 logo.
			logoRatio.aspectRatio = (float)imgLogo.sprite.texture.width / (float)imgLogo.sprite.texture.height;
        }

        rectTransform.anchoredPosition = hiddenPosition;
        LoadFAQQuestions();
    }


	/// <summary>
	/// Destroys through Spawner, the same helper that created the entries, and then empties both
	/// lists.
	/// </summary>
	void ResetData() {
        for (int index = 0; index < spawnObjects.Count; index++) {
            Spawner.Destroy(spawnObjects[index]);
        }

		spawnObjects.Clear();
		faqList.Clear();
    }


    void OnLogoutPlayer() {
		ResetData();
		EnableDisableObject(false);
    }
    #endregion


    #region Spawning FAQ Code
    /// <summary>
    /// Clears the old entries before the request, so a reload never doubles the list. If the
    /// request fails or returns errors, the list stays empty.
    /// </summary>
    public void LoadFAQQuestions() {
		ResetData();

        CSRequestHelper currentRequest = new CSRequestHelper { Uri = RestApi.getAPI_GetFaqList(), Method = "GET" };
        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
            try {
                GetContactFAQ.RootObject curResponse = JsonUtility.FromJson<GetContactFAQ.RootObject>(response);
                if (GameManager.instance.Response_HasErrors(curResponse)) {
                    GameManager.instance.Response_ShowErrors("getAPI_GetFaqList", curResponse, true);
                    return;
                }
                else {
                    faqList = curResponse.payload.items;
                    SpawnFAQQuestions();
                }
            }
            catch (System.Exception e) {
                ErrorReporting.Send(currentRequest, response, e.ToString());
            }
        }, isSilent: true);
    }


    void SpawnFAQQuestions () {
		for(int i = 0; i < faqList.Count; i++) {
			// Each entry is parented to faqParent, then given zero local position and unit scale,
			// because reparenting can carry over the transform it had before.
			GameObject faqQuestion = Spawner.Spawn("FAQ");
			DisplayFAQQuestion faqQuestionScript = faqQuestion.GetComponent<DisplayFAQQuestion>();

			faqQuestionScript.DisplayFAQData(faqList[i]);

			faqQuestion.transform.SetParent(faqParent);
			faqQuestion.transform.localPosition = new Vector3(0, 0, 0);
			faqQuestion.transform.localScale = new Vector3(1, 1, 1);

			spawnObjects.Add(faqQuestion);
		}
	}
	#endregion


	#region Button Click Methods
	public void MenuButtonClickEvent() {
		AudioManager.SharedInstance.PlayButtonClickedSound();
		MenuScreen.instance.EnableDisableObject(true);
    }


    public void SettingsButtonClickEvent() {
		AudioManager.SharedInstance.PlayButtonClickedSound();
		SettingsScreen.instance.EnableDisableObject(true);
    }


    public void SupportSelectionClickEvent(int index) {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SupportSubScreen.instance.OpenSupportSubScreen(index);
        EnableDisableObject(false);
    }
    #endregion


    #region Open / Close Screen Methods
    /// <summary>
    /// Starts at alpha 0, then slides to y 0 over 0.3 s while fading in over 0.5 s.
    /// </summary>
    public void OpenSupportScreen() {
        EnableDisableObject(true);
        canvasGroup.alpha = 0;

        rectTransform.DOAnchorPosY(0, 0.3f).SetEase(Ease.InQuad);
        canvasGroup.DOFade(1, 0.5f);
    }


    /// <summary>
    /// Activates the chapter screen first, so it is visible as this panel slides down and fades.
    /// The reset and deactivation come 0.75 s later, after both tweens have finished.
    /// </summary>
    public void CloseClickEvent() {
		AudioManager.SharedInstance.PlayButtonClickedSound();

        ChapterScreen.instance.EnableDisableObject(true);
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);

        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);
        canvasGroup.DOFade(0, 0.5f);

        Invoke("WaitAndDisable", 0.75f);
        PromoteGame.instance.DisplayPromoteData();
	}


	public void WaitAndDisable() {
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
	}
    #endregion


    #region Update Method
    /// <summary>
    /// Escape closes the screen the same way the close button does.
    /// </summary>
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            CloseClickEvent();
        }
    }
    #endregion
}
