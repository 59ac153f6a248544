/*
 * Handles account sign-up by email and password or through Facebook. The panel rises from below
 * the canvas with iTween while its canvas group fades in. When the game data loads, the panel
 * takes its background and logo from the asset cache and records its off-screen starting position.
 * The email path checks the fields, posts a sign-up request and, on success, opens the account
 * screen with the fields cleared. The Facebook path subscribes to the profile-loaded event, logs
 * in, posts the profile and moves to the chapter screen. Both paths report parse exceptions
 * through ErrorReporting.
 */
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using Proyecto26;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shared through the static instance, which Awake sets and other screens call.
/// </summary>
public class SignupWelsanoAccount : MonoBehaviour {
    #region Variables
    public static SignupWelsanoAccount instance;
	[SerializeField] private Image imgLogo;
	[SerializeField] private Button fbBtn;
    [SerializeField] private GameObject orTxt;

	public Image bg;
	public InputField inputEmailAddress;
	public InputField inputPassword;
	public InputField inputNameOfCharacter;
	public CanvasGroup canvasGroup;

	/// <summary>
	/// The panel's hidden local y, one canvas height below centre. Opening moves it up from here,
	/// and closing or Escape puts it back here.
	/// </summary>
	private float startingPos;
    #endregion

    #region Awake, Enable / Disable and OnLoadGameData, OnLogoutPlayer Methods
    /// <summary>
    /// Subscribes before deactivating, so the load and logout handlers still reach this panel while
    /// it is hidden.
    /// </summary>
    private void Awake() {
		instance = this;
		ActionEvents.OnLoadGameData += OnLoadGameData;
		ActionEvents.OnLogoutPlayer += OnLogoutPlayer;

		EnableDisableObject(false);
	}


	public void EnableDisableObject(bool value) {
		this.gameObject.SetActive(value);
	}


	/// <summary>
	/// A Facebook login cancelled while the panel was open leaves its handler waiting; closing the
	/// panel removes it, so a later login from another screen does not also register here.
	/// </summary>
	private void OnDisable() {
		ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
	}


	void OnLoadGameData() {
		bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");
		imgLogo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");

        // A missing sprite leaves the ratio unchanged. Otherwise the ratio is width over height,
        // so a 512×256 logo gives 2.0.
        if (imgLogo.sprite != null) {
            imgLogo.GetComponent<AspectRatioFitter>().aspectRatio = (float) imgLogo.sprite.texture.width / (float) imgLogo.sprite.texture.height;
        }

        // Read from the chapter screen's canvas after the data load, so it follows the current
        // canvas size.
        startingPos = - ChapterScreen.canvas.rect.height;
        this.transform.localPosition = new Vector2(0, startingPos);
    }


    void OnLogoutPlayer () {
        EnableDisableObject(false);
    }
    #endregion


    #region SignUp Button Events
    /// <summary>
    /// Checks the input locally before any request is sent. An empty email or password, or a
    /// password under four characters ("abc" is rejected, "abcd" is accepted), shows an error popup
    /// and stops. The character name may be empty.
    /// </summary>
    public void SignUpWithWelsanoAccountClickEvent () {
		AudioManager.SharedInstance.PlayButtonClickedSound();

		string _email = inputEmailAddress.text;
		string _pwd = inputPassword.text;
		string _username = inputNameOfCharacter.text;

		if(string.IsNullOrEmpty(_email) || string.IsNullOrEmpty(_pwd)) {
			PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), LocalizationManager.SharedInstance.GetValueForKey("EMAIL_OR_PASSWORD_CANT_BE_EMPTY"), this, hideSignupScreen: true);
			return;
		}

        if (_pwd.Length < 4) {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), LocalizationManager.SharedInstance.GetValueForKey("PASSWORD_TOO_SHORT"), this, hideSignupScreen: true);
            return;
        }

        _SignupWithWelsanoAccount(_email, _pwd, _username);
    }


    /// <summary>
    /// Shows the loading panel and posts the email, password, name and advertising ID with an empty
    /// game-center ID. The panel is hidden at the start of the callback, before parsing, so a
    /// malformed response still removes it.
    /// </summary>
    void _SignupWithWelsanoAccount(string _email, string _pwd, string _username) {
        LoadingPanel.instance.EnableDisableObject(true, true);
        CSRequestHelper newRequest = new CSRequestHelper {
            Uri = RestApi.getAPI_welsanoUserLogin(), Method = "POST",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new LoginResponse.WelsanoSignupInputParams() {
                email = _email, password = _pwd, username = _username, adId = AdvertisingID.getAdvertisingID(), gameCenterId = string.Empty
            }
        };

        ClientServerManager.SendServerCall<string>(newRequest, (response) => {
            try {
                LoadingPanel.instance.EnableDisableObject(false, false);
                LoginResponse.RootObject curResponse = JsonUtility.FromJson<LoginResponse.RootObject>(response);

                // SetLoggedState decides success from the response. On success, energy is set to
                // zero for both pools, the account screen is shown over this one, and the fields
                // are cleared so the password is not left in the form.
                if (GameManager.instance.getGameData().SetLoggedState(curResponse)) {
                    GameManager.instance.getGameData().UpdateEnergyInfo(0, 0);

                    MyAccountScreen.instance.EnableDisableObject(true);
                    MyAccountScreen.instance.CustomInit();
                    EnableDisableObject(false);

                    inputEmailAddress.text = string.Empty;
                    inputPassword.text = string.Empty;
                    inputNameOfCharacter.text = string.Empty;
                }
                else {
                    // Only the first server error is shown. A failed response with no errors shows
                    // nothing.
                    if (curResponse.errors != null && curResponse.errors.Count > 0) {                    
                        PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), curResponse.errors[0], this, hideSignupScreen: true);
                    }
                }
            }
            catch (System.Exception e) {
                ErrorReporting.Send(newRequest, response, e.ToString());
            }
        }, isSilent: true);
    }


    /// <summary>
    /// Subscribes before starting the login, so the profile callback is in place when it fires.
    /// A subscription left by an earlier press (still waiting, or whose login was cancelled) is
    /// removed first, and LoginUserWithFB removes this one when it runs, so a login registers once.
    /// </summary>
    public void SignUpWithFacebookClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded += LoginUserWithFB;
        ThirdParty.Facebook.FBManager.SharedInstance.LoginWithReadPerm();
    }
    #endregion


    #region Open / Close / Wait and Disable Screen Methods
    /// <summary>
    /// Opens at alpha 0 and moves up by one screen height from the starting position over 0.5 s,
    /// after 0.12 s. The alpha is tweened from 0 to 1 through ChangeMotionBlur, and OnCompleteBlur
    /// sets the final value to exactly 1.
    /// </summary>
    public void OpenSignUpWelsanoAccount() {
        EnableDisableObject(true);
        canvasGroup.alpha = 0;

        iTween.MoveBy(this.gameObject, iTween.Hash("y", Screen.height, "delay", 0.12f, "easeType", "easeOutQuad", "time", 0.5f, "ignoretimescale", true));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1.0f, "delay", 0.2f, "time", 0.3f, "onupdate", "ChangeMotionBlur", "onupdatetarget", this.gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 1));
	}


	/// <summary>
	/// Reactivates the account screen first, so it is already behind this panel as it slides down
	/// and fades. WaitAndDisable runs 0.75 s later, after the 0.5 s move.
	/// </summary>
	public void CloseClickEvent() {
        MyAccountScreen.instance.EnableDisableObject(true);
        MyAccountScreen.instance.CustomInit();

        iTween.MoveBy(this.gameObject, iTween.Hash("y", -Screen.height, "easeType", "easeInQuad", "time", 0.5f, "ignoretimescale", true));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0.0f, "time", 0.25f, "onupdate", "ChangeMotionBlur", "onupdatetarget", this.gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 0));
        Invoke("WaitAndDisable", 0.75f);
	}


	/// <summary>
	/// Putting the panel back at startingPos means the next relative MoveBy starts from the same
	/// place.
	/// </summary>
	public void WaitAndDisable() {
		this.transform.localPosition = new Vector2(0, startingPos);
		EnableDisableObject(false);
	}
	#endregion


	#region ChangeMotionBlur and OnComplete Blur Methods
	/// <summary>
	/// The iTween onupdate callback. It receives each interpolated value between the from and to
	/// values and writes it to the canvas group alpha.
	/// </summary>
	void ChangeMotionBlur(float newValue) {
		canvasGroup.alpha = newValue;
    }


	/// <summary>
	/// The iTween oncomplete callback. Its int parameter (1 after opening, 0 after closing) sets
	/// the final alpha exactly.
	/// </summary>
	void OnCompleteBlur(int value) {
        canvasGroup.alpha = value;
    }
    #endregion


    #region Other Methods
    /// <summary>
    /// Unsubscribes first, so this handler runs once for each button press.
    /// </summary>
    void LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername) {
        ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;

        LoadingPanel.instance.EnableDisableObject(true);
        _LoginUserWithFB(accToken, fbID, fbEmail, fbUsername);
    }


    /// <summary>
    /// Posts the Facebook ID, email, name, access token, advertising ID and social-platform user
    /// ID. On success, energy and ad data come from the returned session, the chapter screen opens
    /// and a success popup is shown.
    /// </summary>
    void _LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername) {
        CSRequestHelper newRequest = new CSRequestHelper {
            Uri = RestApi.getAPI_FbRegisterUser(), Method = "POST",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new LoginResponse.FBInputParams() {
                facebook_id = fbID, email = fbEmail, adId = AdvertisingID.getAdvertisingID(), username = fbUsername, accessToken = accToken, gameCenterId = SocialManager.SharedInstance.GetUserID()
            }
        };

        ClientServerManager.SendServerCall<string>(newRequest, (response) => {
            try {
                LoadingPanel.instance.EnableDisableObject(false);
                LoginResponse.RootObject curResponse = JsonUtility.FromJson<LoginResponse.RootObject>(response);

                if (GameManager.instance.getGameData().SetLoggedState(curResponse)) {
                    GameManager.instance.getGameData().UpdateEnergyInfo(curResponse.session.avatar.energy_daily, curResponse.session.avatar.energy_premium);
                    GameManager.instance.UpdateSessionAdsData(curResponse.session.ads);

                    GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
                    ChapterScreen.instance.CustomInit();
                    EnableDisableObject(false);

                    PopupScreen.instance.DisplayPopupClickEvent("", LocalizationManager.SharedInstance.GetValueForKey("ACCOUNT_REGISTERED_SUCCESS"), this, hideSignupScreen: true);
                }
                else {
                    InfoPanel.instance.ShowErrorMessage("SHOW THE ERROR MESSAGE TO USER!!!");
                }
            }
            catch (System.Exception e) {
                ErrorReporting.Send(newRequest, response, e.ToString());
            }
        }, isSilent: true);
    }
    #endregion


    #region Update Method
    /// <summary>
    /// Escape activates the support screen and returns this panel to its starting position at once,
    /// with no tween.
    /// </summary>
    void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			SupportScreen.instance.EnableDisableObject(true);
			this.transform.localPosition = new Vector2(0, startingPos);    
			EnableDisableObject(false);         
        }
    }
    #endregion
}
