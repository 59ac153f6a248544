/*
 * Shows the sign-in screen and turns either an e-mail and password pair or a Facebook profile into
 * a logged-in session. Both paths build a PUT request with the credentials, advertising id and
 * social user id. They send it through ClientServerManager, parse the reply as
 * LoginResponse.RootObject and pass it to the game data's SetLoggedState. When that accepts the
 * reply, game and picture data are loaded, the main screen is shown and this screen hides;
 * otherwise any server errors go to a popup. The screen starts hidden and gets its background and
 * logo only when the OnLoadGameData event fires.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Facebook.Unity;
using UnityEngine.Networking;

// API
using Assets.Scripts.Api;

// Helpers
using Assets.Scripts.Helpers;

using ThirdParty.Facebook;

public class LoginScreen : MonoBehaviour
{

    /// <summary>
    /// Set in Awake so other screens can reach this one; if more than one instance wakes, the last
    /// one wins.
    /// </summary>
    public static LoginScreen instance;

    [SerializeField]
    private Button fbBtn;

    [SerializeField]
    private GameObject orTxt;

    public Image bg;
    public Image imgLogo;

    public AspectRatioFitter logoRatio;

    public Text txtFacebook;

    public InputField inputEmailAddress;

    public InputField inputPassword;

    protected void Awake()
    {
        instance = this;

        ActionEvents.OnLoadGameData += OnLoadGameData;

        // Starts hidden; the visuals are filled in later by the OnLoadGameData handler, not here.
        EnableDisableObject(false);
    }

    protected void OnLoadGameData()
    {
        bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");

        txtFacebook.text = "Login with Facebook";

        imgLogo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");
        if (imgLogo.sprite != null)
        {
            // The float casts keep the fraction: a 1024x512 logo gives 2.0, while integer division
            // of 1024 by 768 would give 1 instead of about 1.33. If the sprite did not load, the
            // ratio is left as it was.
            logoRatio.aspectRatio = (float)imgLogo.sprite.texture.width / (float)imgLogo.sprite.texture.height;
        }

    }

    public void EnableDisableObject(bool value)
    {
        this.gameObject.SetActive(value);
    }

    public void SignInWithWelsanoAccountClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        string email = inputEmailAddress.text;
        string pwd = inputPassword.text;
        // Checks run before the loading panel is shown, so a rejected form never blocks the UI; an
        // empty field is reported before the length check.
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(pwd))
        {
            PopupScreen.instance.DisplayPopupClickEvent(
                LocalizationManager.SharedInstance.GetValueForKey("ERROR", false),
                LocalizationManager.SharedInstance.GetValueForKey("EMAIL_OR_PASSWORD_CANT_BE_EMPTY", false),
                this, true, true
            );
            return;
        }
        // Passwords under four characters are refused locally: "abc" fails, while "abcd" goes on
        // to the server.
        if (pwd.Length < 4)
        {
            PopupScreen.instance.DisplayPopupClickEvent(
                LocalizationManager.SharedInstance.GetValueForKey("ERROR", false),
                LocalizationManager.SharedInstance.GetValueForKey("PASSWORD_TOO_SHORT", false),
                this, true, true
            );
            return;
        }

        LoadingPanel.instance.EnableDisableObject(true, true);

        _SignInWithWelsanoccount(email, pwd);

    }

    private void _SignInWithWelsanoccount(string _email, string _pwd)
    {

        CSRequestHelper newRequest = new CSRequestHelper()
        {
            Uri = RestApi.getAPI_welsanoUserLogin(),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new LoginResponse.WelsanoLoginInputParams
            {
                email = _email,
                password = _pwd,
                adId = AdvertisingID.getAdvertisingID(),
                gameCenterId = SocialManager.SharedInstance.GetUserID()
            },
        };

        ClientServerManager.SendServerCall<string>(newRequest, (response) =>
        {
            try
            {
                // The loading panel is hidden first, so it is cleared even if parsing below
                // throws.
                LoadingPanel.instance.EnableDisableObject(false, false);

                LoginResponse.RootObject responseResult = JsonUtility.FromJson<LoginResponse.RootObject>(response);

                // SetLoggedState decides from the reply whether login succeeded; the data load,
                // screen switch and success popup happen only when it returns true.
                if (GameManager.instance.getGameData().SetLoggedState(responseResult))
                {
                    GameManager.instance.LoadOurGamesAndPictureData();
                    GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
                    EnableDisableObject(false);

                    // Clearing the fields keeps the typed credentials from still being there the
                    // next time this screen is activated.
                    inputEmailAddress.text = string.Empty;
                    inputPassword.text = string.Empty;

                    PopupScreen.instance.DisplayPopupClickEvent(
                        string.Empty,
                        LocalizationManager.SharedInstance.GetValueForKey("LOGGED_OK", false),
                        (buttonID) => { },
                        true, true);
                }
                else if (responseResult.errors != null && responseResult.errors.Count > 0)
                {
                    // Only the first server error is shown; a reply that is neither accepted nor
                    // carries errors produces no message.
                    PopupScreen.instance.DisplayPopupClickEvent(
                        LocalizationManager.SharedInstance.GetValueForKey("ERROR", false),
                        responseResult.errors[0],
                        this, true, true
                    );
                }

            }
            catch (System.Exception ex)
            {
                // Any exception while handling the reply, including a parse failure, is reported
                // along with the request and the raw response.
                ErrorReporting.Send(newRequest, response, ex.ToString());
            }
        }, true, false);
    }

    public void LoginWithFacebookClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        // Both handlers are attached before login starts (once: those of an earlier press still
        // waiting are detached first), and each handler detaches both, so whichever outcome
        // arrives first ends this subscription.
        FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        FBManager.SharedInstance.OnFacebookProfileError -= HandleOnFacebookProfileError;
        FBManager.SharedInstance.OnFacebookProfileLoaded += LoginUserWithFB;
        FBManager.SharedInstance.OnFacebookProfileError += HandleOnFacebookProfileError;
        FBManager.SharedInstance.LoginWithReadPerm();
    }

    public void RecoverAPasswordClickEvent()
    {
        RecoverPasswordScreen.instance.EnableDisableObject(true);
        EnableDisableObject(false);
    }

    public void CloseClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);
        TitleScreen.instance.EnableDisableObject(true);
        EnableDisableObject(false);
    }

    private void LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername)
    {
        FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        FBManager.SharedInstance.OnFacebookProfileError -= HandleOnFacebookProfileError;
        _LoginUserWithFB(accToken, fbID, fbEmail, fbUsername);

    }

    private void HandleOnFacebookProfileError(int arg0)
    {
        FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        FBManager.SharedInstance.OnFacebookProfileError -= HandleOnFacebookProfileError;

        // A failed profile load is only logged with its code; no popup appears and the screen
        // stays open.
        Debug.Log("HandleOnFacebookProfileError = " + arg0);
    }

    private void _LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername)
    {
        CSRequestHelper newRequest = new CSRequestHelper()
        {
            Uri = RestApi.getAPI_FbLoginUser(),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new LoginResponse.FBInputParams
            {
                facebook_id = fbID,
                email = fbEmail,
                adId = AdvertisingID.getAdvertisingID(),
                username = fbUsername,
                accessToken = accToken,
                gameCenterId = SocialManager.SharedInstance.GetUserID()
            },
        };

        ClientServerManager.SendServerCall<string>(newRequest, (response) =>
        {
            try
            {
                // Unlike the e-mail flow, no loading panel is toggled here, and errors go through
                // GameManager's shared error display.
                LoginResponse.RootObject responseResult = JsonUtility.FromJson<LoginResponse.RootObject>(response);

                if (GameManager.instance.getGameData().SetLoggedState(responseResult))
                {
                    GameManager.instance.LoadOurGamesAndPictureData();
                    GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
                    EnableDisableObject(false);

                    PopupScreen.instance.DisplayPopupClickEvent(
                        string.Empty,
                        LocalizationManager.SharedInstance.GetValueForKey("LOGGED_OK", false),
                        this, true, true);
                }
                else if (GameManager.instance.Response_HasErrors(responseResult))
                {
                    GameManager.instance.Response_ShowErrors("getAPI_FbLoginUser", responseResult, true);
                }

            }
            catch (System.Exception ex)
            {
                ErrorReporting.Send(newRequest, response, ex.ToString());
            }
        }, true, false);
    }

}
