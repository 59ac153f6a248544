/*
 * Persistent singleton that owns GameData and runs the top-level screen state machine. SwitchTo
 * tears down the current screen, including banner, sound and cleanup calls, then enables and
 * initialises the new one with optional arguments. Shared server-response helpers send the player
 * back to the title on logout or expiry, show joined error text, and offer retry-or-quit popups.
 * Whenever the app regains focus, Unity's autorotation flags are set to match Android's
 * accelerometer rotation setting.
 */
using System;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using Crystal;
using poco;
using RSG;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager instance = null;

    public TextAsset configJSON;

	GameData gameData;
    Ads ads;

	/// <summary>
	/// Values are not contiguous, and SwitchTo matches them exactly; currentState starts at 0,
	/// which matches none, so the first switch skips teardown.
	/// </summary>
	public const int GAMESTATE_SPLASH = 1;
    public const int GAMESTATE_TITLE = 2;    
    public const int GAMESTATE_CHAPTERS = 3;
    public const int GAMESTATE_CHAPTER_TITLE = 10;
    public const int GAMESTATE_INGAMEPLAY = 20;

    int currentState;

	public GameData getGameData() {
		return gameData;
	}

	void Awake () 
	{		
		if (instance == null) {
			instance = this;
		} else if(instance != this) {
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad (gameObject);

		instance.gameData = new GameData ();

		BetterStreamingAssets.Initialize ();

        new GameObject("AssetCache").AddComponent<AssetCache>();

        AudioManager.SharedInstance.PlayBackgroundMusic(true, 0);

        ThirdParty.Mediation.MediationManager.SharedInstance.OnAdClosed += OnAdClosed;

        SafeArea.Sim = (Utils.CheckIfSeriesX() ? SafeArea.SimDevice.iPhoneX : SafeArea.SimDevice.None);
    }

    void OnAdClosed() { }

    void Start()
    {
        // WAIT FOR ADVERTISING ID ---->
        AdvertisingID.Init();

        // FORCE UI
        SwitchTo(GAMESTATE_SPLASH);

    }

    public void UpdateSessionAdsData(Ads pAds)
    {
        ads = pAds;
    }

    public Ads GetSessionAdsData()
    {
        return ads;
    }

	///// <Switch Game State>
	public void SwitchTo(int newState, int value = 0, string value2 = "", string value3 = "") {
		// Switching to the current state is ignored, so SwitchTo(GAMESTATE_CHAPTERS, 5) while
		// already on chapters does not reinitialise with 5.
		if (currentState == newState) 
        {
			return;
		}

        if (currentState == GAMESTATE_SPLASH)
        {
            SplashScreen.instance.EnableDisableObject(false);
        }
        else if(currentState == GAMESTATE_TITLE)
        {
            TitleScreen.instance.EnableDisableObject(false);
        }
        else if(currentState == GAMESTATE_CHAPTERS)
        {
            ChapterScreen.instance.EnableDisableObject(false);
        }
        else if(currentState == GAMESTATE_CHAPTER_TITLE)
        {
            ChapterTitleScreen.instance.EnableDisableObject(false);
            ChapterTitleScreen.instance.CustomDone();
        }
        else if(currentState == GAMESTATE_INGAMEPLAY)
        {
            // Gameplay teardown hides the banner, lets the gameplay screen finish, and stops cache
            // sounds before the views are disabled.
            ThirdParty.Mediation.MediationManager.SharedInstance.HideBanner();            

            GamePlayScreen.instance.CustomDone();

            AudioManager.SharedInstance.StopAssetCacheSound();

			GamePlayScreen.instance.EnableDisableObject(false);
			GameSceneView.instance.EnableDisable(false);

			EndOfChapter.instance.EnableDisable(false);            
        }

        // The new state is recorded before the new screen's CustomInit runs.
        currentState = newState;

        if(currentState == GAMESTATE_SPLASH)
        {
            SplashScreen.instance.EnableDisableObject(true);

            // recalculate splash screen size
            SplashScreen.instance.CustomInit();

        }
        else if(currentState == GAMESTATE_TITLE)
        {
            TitleScreen.instance.EnableDisableObject(true);
        }
        else if(currentState == GAMESTATE_CHAPTERS)
        {
            ChapterScreen.instance.EnableDisableObject(true);
            ChapterScreen.instance.CustomInit(value);
        }
        else if(currentState == GAMESTATE_CHAPTER_TITLE)
        {
            ChapterTitleScreen.instance.EnableDisableObject(true);
            // Only the chapter title screen uses value2 and value3; chapters and gameplay get
            // value alone.
            ChapterTitleScreen.instance.CustomInit(value, value2, value3);
        }
        else if(currentState == GAMESTATE_INGAMEPLAY)
        {
			GamePlayScreen.instance.EnableDisableObject(true);
            GamePlayScreen.instance.CustomInit(value);            
        }
        
    }
    ///// </Switch Game State>

    public void LoadOurGamesAndPictureData()
    {
        OurGamesScreen.instance.LoadOurGameData();

        MyAccountScreen.instance.LoadUserName();        
    }

    ///// <Errors Handling> 
   public bool Response_IsLoggedOut(poco.BaseRootObject baseResponse)
    {
        // A server logout and an expired session are handled the same way: the stored user is
        // cleared without a server call, and the game returns to the title. A true result tells
        // the caller to stop handling the response.
        if (baseResponse.failback != null && baseResponse.failback.logout == true)
        {
            gameData.ResetPersistentUser(false);

            //just to remove 'Connecting' pop up.
            LoadingPanel.instance.EnableDisableObject(false);

			SwitchTo(GAMESTATE_TITLE);
            return true;

        } else if (baseResponse.session != null && baseResponse.session.expired == true) {
			gameData.ResetPersistentUser(false);

			//just to remove 'Connecting' pop up.
			LoadingPanel.instance.EnableDisableObject(false);

			SwitchTo(GAMESTATE_TITLE);
			return true;
		}

        return false;
    }

    public bool Response_HasErrors(poco.BaseRootObject baseResponse)
    {
        // A null or empty list means no errors.
        return baseResponse.errors != null && baseResponse.errors.Count > 0;
    }

    public void Response_ShowErrors(string extraHeader, poco.BaseRootObject baseResponse, bool backToChaptersOnOK = true)
    {
		// Expects errors to be non-null, so callers check Response_HasErrors first.
		LoadingPanel.instance.EnableDisableObject(false);
            
        string errorsStr = string.Empty;
        //just in case we have more error messages, they will be in formatted text.
        for (int i = 0; i < baseResponse.errors.Count; i++)
        {
            if (errorsStr.Length > 0)
            {
                errorsStr += "\n";
            }

            errorsStr += baseResponse.errors[i];
        }

        // The caller's label is prefixed only in dev mode; errors ["a","b"] with header "X" become
        // "X\na\nb".
        if(extraHeader.Length > 0 && Config.IS_DEV_MODE) 
        { 
            errorsStr = extraHeader + "\n" + errorsStr; 
        }

        PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"), errorsStr, (int btnResult) =>
        {
            // back to Chapter screen even if the other cases introduced error in code
            if (backToChaptersOnOK) { instance.SwitchTo(GAMESTATE_CHAPTERS); }
        });
    }

    public int Response_ErrorRetry(int retryCounter, System.Action retryEvent)
    {
        // Returns the decremented count for the caller to keep. Starting at 2, two calls rerun
        // retryEvent and return 1, then 0. At 0 a popup appears: button 1 reruns retryEvent, and
        // any other choice quits the app.
        if (retryCounter > 0)
        {
            retryCounter--;

            retryEvent();
            
            Debug.Log("Retrying... " + retryCounter);
		}  
        else
        {
            LoadingPanel.instance.EnableDisableObject(false);

            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"), LocalizationManager.SharedInstance.GetValueForKey("NETWORK_PROBLEM_RETRY_ASK"), (int btnResult) => {
                if (btnResult == 1) { retryEvent(); }
                else { Application.Quit(); }
            }, false);

            //RESET
            retryCounter = 0;
        }

        return retryCounter;
    }

    /// <summary>
    /// These overloads keep no counter: they prompt at once and replay the call with the captured
    /// arguments.
    /// </summary>
    public void Response_ErrorRetry(Action<int, bool, int> retryEvent, int x, bool y, int c)
    {
        LoadingPanel.instance.EnableDisableObject(false);

        PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"), LocalizationManager.SharedInstance.GetValueForKey("NETWORK_PROBLEM_RETRY_ASK"), (int btnResult) => {
            if (btnResult == 1) { retryEvent(x, y, c); }
            else { Application.Quit(); }
        }, false);
    }

    public void Response_ErrorRetry(Action<int, bool> retryEvent, int x, bool y)
    {
        LoadingPanel.instance.EnableDisableObject(false);

        PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"), LocalizationManager.SharedInstance.GetValueForKey("NETWORK_PROBLEM_RETRY_ASK"), (int btnResult) => {
            if (btnResult == 1) { retryEvent(x, y); }
            else { Application.Quit(); }
        }, false);
    }

    public void ShowErrorMessage(string header, string description)
    {
        string errorMessageString = description;

        if (header.Length > 0)
        {
            errorMessageString = header + "\n" + errorMessageString;
        }

        PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"), errorMessageString, this);
    }

    public void _RotationDelayedPortrait()
    {
        // AutoRotation honours the four Screen.autorotateTo flags set in ToggleAutoRotation.
        Screen.orientation = ScreenOrientation.AutoRotation;
    }
    ///// </Errors Handling>

    ////// <AUTO ROTATION>
    public static void SetRotationAuto()
    {
        ToggleAutoRotation();
    }

    void OnApplicationFocus(bool haveFocus)
    {
        //*** DON'T REMOVE
        if (haveFocus)
        {
            // Rereading on each focus gain applies any change made in the device settings while
            // the app was in the background.
            ToggleAutoRotation();
        }
    }

    static void ToggleAutoRotation()
    {
        // All four orientations are enabled or disabled together, so with the device setting off,
        // AutoRotation has no orientation to turn to.
        bool needOn=DeviceAutoRotationIsOn();

        Screen.autorotateToPortrait = needOn;
        Screen.autorotateToPortraitUpsideDown = needOn;
        Screen.autorotateToLandscapeLeft = needOn;
        Screen.autorotateToLandscapeRight = needOn;

        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    static bool DeviceAutoRotationIsOn()
    {
        // Reads Android's Settings.System "accelerometer_rotation" through the current activity's
        // content resolver; a value of 1 means rotation is on.
        using (AndroidJavaClass actUnity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            try
            {
                AndroidJavaObject currentActivity = actUnity.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaClass cls = new AndroidJavaClass("android.provider.Settings$System");
                AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
                int accelerometerOnStatus = cls.CallStatic<int>("getInt", contentResolver, "accelerometer_rotation");
                contentResolver.Dispose();
                cls.Dispose();
                currentActivity.Dispose();
                return accelerometerOnStatus == 1;
            }
            catch(System.Exception)
            {
            }
            // Also reached when a call inside the try throws, so any failure leaves rotation
            // locked.
            return false;
        }
    }
}
