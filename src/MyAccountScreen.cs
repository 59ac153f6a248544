/*
 * Runs the account panel. It shows the avatar id, e-mail and app version, loads and changes the
 * avatar's name, and opens the language, settings and account-link screens. It also deletes the
 * account after a confirmation. Each server call builds a CSRequestHelper with auth headers and
 * sends it through ClientServerManager. It then stops on a logged-out reply, shows any errors, and
 * otherwise copies energy, ads data and the username from the reply into game data. The panel
 * slides up from one screen height below while fading in, and closing reverses that before
 * disabling it.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

// API
using Assets.Scripts.Api;

// Helpers
using Assets.Scripts.Helpers;

// ThirdParty
using ThirdParty.Facebook;


public class MyAccountScreen : MonoBehaviour
{

    public static MyAccountScreen instance;

    /// <summary>
    /// Taken from this object in Awake; the open and close tweens all move it.
    /// </summary>
    private RectTransform rectTransform;

    /// <summary>
    /// One screen height below the shown position; both close paths and OnLoadGameData park the
    /// panel here.
    /// </summary>
    private Vector2 hiddenPosition;

    [SerializeField]
    private GameObject mergeAccountSection;

    public Image flag;

    public Text Language;

    public Image bg;
    public Image imgLogo;

    public AspectRatioFitter logoRatio;

    public Text textMyInformation;

    public Text textChangeNameInformation;

    public InputField inputFieldUserName;

    public CanvasGroup canvasGroup;

    public Toggle deleteAccountThisGame;

    public Toggle deleteAccountAllGames;

    protected void Awake()
    {
        instance = this;

        rectTransform = GetComponent<RectTransform>();
        hiddenPosition = new Vector2(0, -Screen.height);

        ActionEvents.OnLoadGameData += OnLoadGameData;

        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
        LanguageScreen.OnLanguageSelected += HandleOnLanguageChange;

        EnableDisableObject(false);
    }

    private void OnDestroy()
    {
        ActionEvents.OnLoadGameData -= OnLoadGameData;
        ActionEvents.OnLogoutPlayer -= OnLogoutPlayer;
        LanguageScreen.OnLanguageSelected -= HandleOnLanguageChange;
    }

    private void OnEnable()
    {
        // The guest flag is applied first, but the user id check below replaces it. Id 0 shows the
        // merge section and hides the all-games delete toggle; any other id does the reverse.
        mergeAccountSection.SetActive(GameManager.instance.getGameData().IsGuestUser);

        if (GameManager.instance.getGameData().GetUserId() == 0)
        {
            mergeAccountSection.SetActive(true);
            deleteAccountAllGames.gameObject.SetActive(false);
        }
        else
        {
            mergeAccountSection.SetActive(false);
            deleteAccountAllGames.gameObject.SetActive(true);
        }

    }

    public void EnableDisableObject(bool value)
    {
        this.gameObject.SetActive(value);
    }

    protected void OnLoadGameData()
    {
        bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");
     
        imgLogo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");
        if (imgLogo.sprite != null)
        {
            logoRatio.aspectRatio = (float)imgLogo.sprite.texture.width / (float)imgLogo.sprite.texture.height;
        }

        // The flag sprite is looked up under Resources/Flags by the default language code, and the
        // label shows that code's display name.
        flag.sprite = Resources.Load<Sprite>("Flags/" + LangaugeList.defaultLang);
        Language.text = Utils.GetLanguageName(LangaugeList.defaultLang);

        rectTransform.anchoredPosition = hiddenPosition;
    }

    public void LoadUserName()
    {

        CSRequestHelper currentRequest = new CSRequestHelper()
        {
            Uri = RestApi.getAPI_GetUserName(GameManager.instance.getGameData().GetAvatarId()),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        ClientServerManager.SendServerCall<string>(currentRequest, (response) =>
        {
            try
            {

                GetUserName.RootObject responseResult = JsonUtility.FromJson<GetUserName.RootObject>(response);

                // A logged-out reply ends handling with no change to this screen.
                if (GameManager.instance.Response_IsLoggedOut(responseResult))
                    return;


                if (GameManager.instance.Response_HasErrors(responseResult))
                {
                    GameManager.instance.Response_ShowErrors("getAPI_GetUserName", responseResult, true);
                    return;
                }


                // A successful reply carries session data, so energy and ads info are refreshed
                // along with the payload.
                GameManager.instance.getGameData().UpdateEnergyInfo(responseResult.session.avatar.energy_daily, responseResult.session.avatar.energy_premium);
                GameManager.instance.UpdateSessionAdsData(responseResult.session.ads);

                GameManager.instance.getGameData().Username = responseResult.payload.username;

                // The stored price picks the wording below: 0 or less selects the free text, and
                // any other value fills the price placeholder.
                GameManager.instance.getGameData().ChangePAPrice = responseResult.payload.price;

                inputFieldUserName.text = string.Empty + responseResult.payload.username;

                if (GameManager.instance.getGameData().ChangePAPrice <= 0)
                {
                    textChangeNameInformation.text = LocalizationManager.SharedInstance.GetValueForKey("CHANGE_GAME_NAME_FREE_TEXT", false);
                }
                else
                {
                    // Example: a price of 50 turns "{{ price }}" in the localized text into "50".
                    textChangeNameInformation.text = LocalizationManager.SharedInstance.GetValueForKey("CHANGE_GAME_NAME_TEXT", false).Replace("{{ price }}", GameManager.instance.getGameData().ChangePAPrice.ToString());
                }
            }
            catch (System.Exception ex)
            {
                ErrorReporting.Send(currentRequest, response, ex.ToString());
            }
        }, true, false);

    }

    private void HandleOnLanguageChange(int selected)
    {

        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        // selected is an index into the language list, and the chosen code becomes the locale.
        string _language = LangaugeList.langaugeList.items[selected];

        Utils.SetLocaleCode(_language);

    }

    public void ChangeLanguageClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        LanguageScreen.instance.EnableDisableObject(true);
    }

    private void OnLogoutPlayer()
    {
        EnableDisableObject(false);
    }

    public void MenuButtonClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        MenuScreen.instance.EnableDisableObject(true);
    }

    public void SettingsButtonClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        SettingsScreen.instance.EnableDisableObject(true);
    }

    public void OpenMyAccountScreen()
    {
        EnableDisableObject(true);

        // Alpha starts at 0, so the 0.5 s fade runs alongside the 0.5 s slide up from
        // hiddenPosition.
        canvasGroup.alpha = 0;

        rectTransform.DOAnchorPosY(0, 0.5f).SetEase(Ease.InQuad);

        canvasGroup.DOFade(1, 0.5f);
    }

   

    public void CloseClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        // The chapter screen is activated before the slide, so it is active while this panel moves
        // away.
        ChapterScreen.instance.EnableDisableObject(true);

        ChapterScreen.instance.Invoke("UpdateOpenChildObject",0.15f);

        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);

        canvasGroup.DOFade(0, 0.5f);

        // 0.75 s outlasts both the 0.3 s slide and the 0.5 s fade, so the panel is disabled only
        // once it is out of view.
        Invoke("WaitAndDisable", 0.75f);

        PromoteGame.instance.DisplayPromoteData();
    }

    /// <summary>
    /// Uses the same exit tweens as CloseClickEvent, but without the click sound, the chapter
    /// screen and the promote refresh.
    /// </summary>
    public void CloseFromLanguageScreen()
    {
        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);

        canvasGroup.DOFade(0, 0.5f);

        Invoke("WaitAndDisable", 0.75f);
    }

    private void WaitAndDisable()
    {
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
    }

    public void AlreadyWelsanoAccountClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        AlreadyHaveWelsanoAccount.instance.OpenAlreadyHaveWelsanoAccountScreen();
        // The panel is hidden at once, without the exit tween.
        EnableDisableObject(false);
    }

    public void DontHaveWelsanoClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        SignupWelsanoAccount.instance.OpenSignUpWelsanoAccount();
        EnableDisableObject(false);
    }

    /// <summary>
    /// We need to tell the user that this is their last chance to cancel
    /// </summary>
    public void DeleteAccountClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        string url = string.Empty;

        // The all-games toggle wins when both are on. With neither on, url stays empty and no
        // confirmation is shown.
        if (deleteAccountAllGames.isOn)
        {
            url = RestApi.getAPI_deleteAccountAllGames();
        }
        else if (deleteAccountThisGame.isOn)
        {
            url = RestApi.getAPI_deleteAccountThisGame();
        }

        if (url != string.Empty)
        {
            PopupScreen.instance.DisplayPopupClickEvent(
                   LocalizationManager.SharedInstance.GetValueForKey("WARNING_TITLE", false),
                   LocalizationManager.SharedInstance.GetValueForKey("WARNING_REMOVE_ACCOUNT_TEXT", false),
                   (buttonID) =>
                   {
                       // Only button 1 sends the DELETE; any other button does nothing here.
                       if (buttonID == 1)
                       {

                           CSRequestHelper currentRequest = new CSRequestHelper()
                           {
                               Uri = url,
                               Method = "DELETE",
                               Headers = GameManager.instance.getGameData().buildAuthDict()
                           };

                           ClientServerManager.SendServerCall<string>(currentRequest, (response) =>
                           {
                               try
                               {
                                   LoginResponse.RootObject responseResult = JsonUtility.FromJson<LoginResponse.RootObject>(response);

                                   // Any status other than "success" passes
                                   // DeleteAccountClickEvent as the retry action. A retry
                                   // therefore reads the toggles again and asks for confirmation
                                   // again before sending a new request.
                                   if (responseResult.status == "success")
                                   {
                                       this.OnUserDeleted();
                                   }
                                   else
                                   {
                                       GameManager.instance.Response_ErrorRetry(0, () => DeleteAccountClickEvent());
                                   }

                               }
                               catch (System.Exception ex)
                               {
                                   // Any exception while handling the reply is reported with the
                                   // request and the raw response, and the user is not signed out.
                                   ErrorReporting.Send(currentRequest, response, ex.ToString());
                               }
                           }, true, false);

                       }
                   },
                   false,
                   true);

        }

    }

    private void OnUserDeleted()
    {
        // The stored user and the Facebook session are cleared first. Then the logout event lets
        // listening screens, this one and the menu included, hide themselves, and finally the
        // loading screen is shown.
        GameManager.instance.getGameData().ResetPersistentUser(false);
        FBManager.SharedInstance.LogoutUser();
        ActionEvents.LogoutPlayer();
        GameManager.instance.SwitchTo(GameManager.GAMESTATE_SPLASH);
    }
   

    public void CustomInit()
    {
        textMyInformation.text = this.BuildMyInformation();

        // A registered user (non-zero id) gets an extra e-mail line in the text, so the parent
        // rect grows by 50 units. The 50 is added to the current height each time this runs.
        if (GameManager.instance.getGameData().GetUserId() != 0)
        {
            RectTransform _textRect = textMyInformation.transform.parent.GetComponent<RectTransform>();
            Vector2 _sizeDelta = _textRect.sizeDelta;
            _sizeDelta.y += 50;
            _textRect.sizeDelta = _sizeDelta;
        }

    }

    public void UpdateUserName(InputField inputField)
    {
        // The loading panel is shown only with a name, as only then is a request sent.
        if (inputField.text != string.Empty) LoadingPanel.instance.EnableDisableObject(true, false);

        if (inputField.text != string.Empty)
        {
            this._UpdateUserName(inputField);
        }
    }

    private void _UpdateUserName(InputField inputField)
    {
        CSRequestHelper currentRequest = new CSRequestHelper()
        {
            Uri = RestApi.postAPI_PostUpdateUserName(GameManager.instance.getGameData().GetAvatarId(), inputField.text),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new GetUserName.WelsanoChangeUserNameInputParams
            {
                username = inputField.text
            }
        };

        ClientServerManager.SendServerCall<string>(currentRequest, (response) =>
        {
            try
            {

                GetUserName.RootObject responseResult = JsonUtility.FromJson<GetUserName.RootObject>(response);


                if (GameManager.instance.Response_IsLoggedOut(responseResult))
                    return;


                if (GameManager.instance.Response_HasErrors(responseResult))
                {
                    GameManager.instance.Response_ShowErrors("postAPI_PostUpdateUserName", responseResult, true);
                    return;
                }


                // The loading panel is hidden on this success path.
                LoadingPanel.instance.EnableDisableObject(false, false);

                GameManager.instance.getGameData().UpdateEnergyInfo(responseResult.session.avatar.energy_daily, responseResult.session.avatar.energy_premium);
                GameManager.instance.UpdateSessionAdsData(responseResult.session.ads);

                GameManager.instance.getGameData().Username = responseResult.payload.username;

                // The field shows the name as the server returned and stored it, not necessarily
                // the typed text.
                inputField.text = string.Empty + GameManager.instance.getGameData().Username;

                PopupScreen.instance.DisplayPopupClickEvent(
                    string.Empty,
                    LocalizationManager.SharedInstance.GetValueForKey("UPDATE_DONE", false),
                    this, true, true);

            }
            catch (System.Exception ex)
            {
                ErrorReporting.Send(currentRequest, response, ex.ToString());
            }
        }, true, false);

    }

    private string BuildMyInformation()
    {
        string text = string.Empty;

        // Example for avatar 42 with user id 0: the avatar label, " <b>42</b>", a line break, an
        // empty line, then the version text. A registered user gets the e-mail line in place of
        // that empty line, followed by its own empty line.
        text += LocalizationManager.SharedInstance.GetValueForKey("YOUR_AVATAR_ID", false);
        text += " <b>";
        text += GameManager.instance.getGameData().GetAvatarId();
        text += "</b>\n";
        if (GameManager.instance.getGameData().GetUserId() != 0)
        {
            text += LocalizationManager.SharedInstance.GetValueForKey("EMAIL", false);
            text += " <b>";
            text += GameManager.instance.getGameData().EmailId;
            text += "</b>\n";
            text += "\n";
        }
        else
        {
            text += "\n";
        }

        text += LocalizationManager.SharedInstance.GetValueForKey("VERSION", false);
        // Replace runs over the whole string, so a "{{ version }}" placeholder anywhere in the
        // built text becomes the bold Application.version.
        text = text.Replace("{{ version }}", "<b>" + Application.version + "</b>");
        return text;

    }

    private void Update()
    {
        // Escape, which is also the Android back button, takes the normal close path with its
        // sound, tweens and chapter screen restore.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseClickEvent();
        }

    }
}
