/*
 * Runs the sign-in panel for existing accounts: it starts hidden and parked one canvas height
 * below the view, slides and fades in when opened, and slides and fades out when closed. An e-mail
 * and password typed into the two fields are checked locally and then sent as a PUT login request.
 * A Facebook login instead waits for the Facebook profile callback and then sends a PUT
 * registration request. Both success paths store the logged-in state, energy and ads data from the
 * response and hide the panel. Server errors are shown in a popup, and exceptions thrown while
 * handling a response go to error reporting.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.Scripts.Helpers;
using Proyecto26;
using Assets.Scripts.Api;

public class AlreadyHaveWelsanoAccount : MonoBehaviour
{
	#region Singleton
	public static AlreadyHaveWelsanoAccount instance;
	#endregion

	/// <summary>
	/// Hidden resting y position, assigned in OnLoadGameData; WaitAndDisable and the Escape handler
	/// both put the panel back here before deactivating it.
	/// </summary>
	private float startingPos;

	public Image bg;

	public Text txtFacebook;

	public InputField inputEmailAddress;

	public InputField inputPassword;

	public CanvasGroup canvasGroup;

	[SerializeField]
	private Image imgLogo;

	[SerializeField]
	private Button fbBtn;

	[SerializeField]
	private GameObject orTxt;

	/// <summary>
	/// The handlers are subscribed before the object deactivates itself, so game-data and logout
	/// events still reach this panel while it is hidden.
	/// </summary>
	private void Awake()
	{
		instance = this;
		ActionEvents.OnLoadGameData += OnLoadGameData;
		ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
		EnableDisableObject(false);
	}

	public void EnableDisableObject (bool value) 
	{
		this.gameObject.SetActive (value);
	}

	// A Facebook login cancelled while the panel was open leaves its handler waiting; closing the
	// panel removes it, so a later login from another screen does not also sign in here.
	private void OnDisable()
	{
		ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
	}

	#region Events
	void OnLoadGameData ()	
	{
		bg.sprite = AssetCache.instance.LoadSprite ("game_ui_back");
		txtFacebook.text = "Login with Facebook";
		imgLogo.sprite = AssetCache.instance.LoadSprite ("game_ui_logo");
		// Matches the fitter to the logo texture's shape, e.g. a 600x300 texture gives an aspect
		// ratio of 2.
		if (imgLogo.sprite != null)
			imgLogo.GetComponent<AspectRatioFitter>().aspectRatio = (float)imgLogo.sprite.texture.width/(float)imgLogo.sprite.texture.height;


		// Depends on ChapterScreen.canvas, which ChapterScreen assigns in its own Awake; a canvas
		// 1920 units tall gives startingPos -1920, one full canvas height below centre.
		startingPos = -ChapterScreen.canvas.rect.height;
		transform.localPosition = new Vector2 (0, startingPos);
	}

	void OnLogoutPlayer ()
	{
		EnableDisableObject (false);
	}
	#endregion

	private void _SignInWithObrorelAccount(string _email, string _pwd)
	{
		LoadingPanel.instance.EnableDisableObject(true, true);

		string API = RestApi.getAPI_welsanoUserLogin();

		var newRequest = new CSRequestHelper() {
			Uri = API,
			Method = "PUT",
			Headers = GameManager.instance.getGameData().buildAuthDict(),
			Body = new LoginResponse.WelsanoLoginInputParams() {
				email = _email, 
				password = _pwd,
				adId = AdvertisingID.getAdvertisingID(), 
				gameCenterId = String.Empty 
			}
		};

		ClientServerManager.SendServerCall (newRequest, (response) => {	
			try {
				LoadingPanel.instance.EnableDisableObject(false, false);

				LoginResponse.RootObject _response = JsonUtility.FromJson<LoginResponse.RootObject>(response);

				// On success the account screen is shown before this panel hides, then energy and
				// ads are refreshed and both fields are emptied for the next time the panel opens.
				if(GameManager.instance.getGameData().SetLoggedState(_response)) {					
					MyAccountScreen.instance.EnableDisableObject(true);
					MyAccountScreen.instance.CustomInit();
					ChapterScreen.instance.CustomInit();
					EnableDisableObject (false);

					GameManager.instance.getGameData().UpdateEnergyInfo(
						_response.session.avatar.energy_daily, 
						_response.session.avatar.energy_premium);
					GameManager.instance.UpdateSessionAdsData(_response.session.ads);
					PopupScreen.instance.DisplayPopupClickEvent(string.Empty, LocalizationManager.SharedInstance.GetValueForKey("LOGGED_OK", false), this);

					inputEmailAddress.text = string.Empty;
					inputPassword.text = string.Empty;
				}
				else {		
					// Only the first server error is shown; a failed login with no error list
					// shows no popup at all.
					if(_response.errors != null && _response.errors.Count > 0)
						PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR", false), _response.errors[0], this);
				}
			}
			catch (Exception Ex) {
				// Any exception while handling the reply, such as a response that does not parse,
				// is reported with the request and raw response.
				ErrorReporting.Send(newRequest, response, Ex.ToString());
			}
		}, true);
	}


	public void SignInWithWelsanoAccountClickEvent()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
	
		string _email = inputEmailAddress.text;
		string _pwd = inputPassword.text;

		if (string.IsNullOrEmpty(_email) || string.IsNullOrEmpty(_pwd))  {
			PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR", false), LocalizationManager.SharedInstance.GetValueForKey("EMAIL_OR_PASSWORD_CANT_BE_EMPTY", false), this);
			return;
		}

		// Passwords under four characters never reach the server: "abc" stops here, while "abcd"
		// goes on to the request.
		if(_pwd.Length < 4) {
			PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR", false), LocalizationManager.SharedInstance.GetValueForKey("PASSWORD_TOO_SHORT", false), this);
			return;
		}
	
		_SignInWithObrorelAccount (_email, _pwd);
	}

	public void LoginWithFacebookClickEvent()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
		// The handler is subscribed before login starts so the profile callback is caught, once:
		// one left by an earlier press is removed first. LoginUserWithFB removes it when it fires.
		ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
		ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded += LoginUserWithFB;
		ThirdParty.Facebook.FBManager.SharedInstance.LoginWithReadPerm ();
	}

	public void OpenAlreadyHaveWelsanoAccountScreen()
	{
		EnableDisableObject (true);

		//Need to declare blur initial value here
		canvasGroup.alpha = 0;

		// Slides up by Screen.height from the parked position while ChangeMotionBlur fades alpha
		// from 0 to 1; OnCompleteBlur then sets alpha to exactly 1.
		iTween.MoveBy(gameObject, iTween.Hash("y", Screen.height, "delay", 0.12f, "easeType", "easeOutQuad", "time", 0.5f, "ignoretimescale", true));

		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1f, "delay", 0.2f, "time", 0.3f, "onupdate", "ChangeMotionBlur", "onupdatetarget", this.gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 1));
	}

	public void CloseClickEvent()
	{
		MyAccountScreen.instance.EnableDisableObject (true);
		MyAccountScreen.instance.CustomInit ();
		iTween.MoveBy(gameObject, iTween.Hash("y", -Screen.height, "easeType", "easeInQuad", "time", 0.5f, "ignoretimescale", true));

		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0f, "time", 0.25f, "onupdate", "ChangeMotionBlur", "onupdatetarget", this.gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 0));
		// The 0.75 s delay outlasts the 0.5 s slide, so the panel is reset and deactivated only
		// after it has moved off screen.
		Invoke("WaitAndDisable", 0.75f);
	}

	public void WaitAndDisable () 
	{
		transform.localPosition = new Vector2 (0, startingPos);
		EnableDisableObject (false);
	}

	private void ChangeMotionBlur(float newValue)
	{		
		canvasGroup.alpha = newValue;
	}

	private void OnCompleteBlur(int value)
	{
		canvasGroup.alpha = value;
	}
		
	private void _LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername)
	{
		LoadingPanel.instance.EnableDisableObject(true);

		string API = RestApi.getAPI_FbRegisterUser();

		var newRequest = new CSRequestHelper() {
			Uri = API,
			Method = "PUT",
			Headers = GameManager.instance.getGameData().buildAuthDict(),
			Body = new LoginResponse.FBInputParams() {
				facebook_id = fbID, 
				email = fbEmail,
				adId = AdvertisingID.getAdvertisingID(), 
				username = fbUsername,
				accessToken = accToken,
				gameCenterId = SocialManager.SharedInstance.GetUserID()
			}
		};

		ClientServerManager.SendServerCall (newRequest, (response) => {	
			try {
				LoadingPanel.instance.EnableDisableObject(false);

				LoginResponse.RootObject _response = JsonUtility.FromJson<LoginResponse.RootObject>(response);

				if(GameManager.instance.getGameData().SetLoggedState(_response)) {

					GameManager.instance.getGameData().UpdateEnergyInfo(
						_response.session.avatar.energy_daily, 
						_response.session.avatar.energy_premium);
					GameManager.instance.UpdateSessionAdsData(_response.session.ads);

					// Unlike the e-mail path, this path shows no success popup and does not open
					// the account screen.
					GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
					ChapterScreen.instance.CustomInit();
					EnableDisableObject (false);
				}
				else {
					if(GameManager.instance.Response_HasErrors(_response)) {
						GameManager.instance.Response_ShowErrors("getAPI_FbRegisterUser", _response, true);
					}
				}
			}
			catch (Exception Ex) {
				ErrorReporting.Send(newRequest, response, Ex.ToString());
			}
		}, true);
	}

	private void LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername)
	{
		// Unsubscribing first means each subscription made by LoginWithFacebookClickEvent sends at
		// most one registration request.
		ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
		_LoginUserWithFB (accToken, fbID, fbEmail, fbUsername);
	}

	void Update () 
	{
		// Escape skips the slide-out: the panel snaps back to startingPos and hides at once, and
		// the support screen is shown instead of the account screen.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			SupportScreen.instance.EnableDisableObject(true);
			transform.localPosition = new Vector2 (0, startingPos);
			EnableDisableObject (false);
		}
	}
}
