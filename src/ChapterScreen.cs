/*
 * Drives the chapter menu. When game data loads, it sets the top-panel sprites and downloads the
 * chest image; CustomInit clears earlier content and requests the chapter-group list. The list
 * response stores the current chapter and refreshes energy and ads. Without autostart, it then
 * builds one season row per group and reveals the screen after a short delay; with autostart, it
 * goes straight to starting the current chapter. Starting sends a PUT for the current chapter id
 * and hands off through GameManager.SwitchTo. Static fields share the chapter id, the UI canvas
 * and the child-menu flag with Escape handling.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.Scripts.Helpers;
using Proyecto26;
using Assets.Scripts.Api;

public class ChapterScreen : MonoBehaviour 
{
	#region Singleton
	public static ChapterScreen instance = null;
	#endregion

	/// <summary>
	/// Set from the list response, then replaced by the avatar's chapter_id after a chapter start.
	/// </summary>
	public static int currentChapterId;
	/// <summary>
	/// Found once by the name "UICanvas" in Awake; AlreadyHaveWelsanoAccount reads its height to
	/// park its hidden panel.
	/// </summary>
	public static RectTransform canvas;

	/// <summary>
	/// Season groups from the last list response; each entry becomes one spawned row in
	/// DisplayMiddlePanelData.
	/// </summary>
	private List<ChaptersGroupResponse.Items> itemsData = new List<ChaptersGroupResponse.Items>();
	/// <summary>
	/// Spawned season rows, kept so ClearCurrentData can clear and despawn every one of them.
	/// </summary>
	private List<GameObject> seasonsList = new List<GameObject>();

	/// <summary>
	/// Set by CustomInit; when true, the next list response skips building the panel and starts the
	/// chapter directly, then resets the flag.
	/// </summary>
	public bool initParamAutostartChapter;

	#region TopPanel
	[SerializeField]
    private Image chestImage;

    public GameObject chestAnimation;

	public Image imgBGTopPanel;

	public Image logo;

	public Image imgCharcterTopPanel;

	public Text txtChapterDesc1TopPanel;

	public Text txtChapterDesc2TopPanel;

	public AspectRatioFitter bgRatio;
	#endregion

	#region MiddlePanel
	public GameObject chapterObject;

	public Transform chapterObjectParent;
	#endregion

	[HideInInspector]
	public ChaptersGroupResponse.Chapter currentChapterData;

	#region BottomPanel
	public Button btnPlay;

	public Button btnCompleted;
	#endregion

	/// <summary>
	/// True while the menu or settings screen opened from here is up, which makes Update ignore
	/// Escape; cleared by UpdateOpenChildObject and on logout.
	/// </summary>
	public static bool isOpenChildObject;

	// Use this for initialization
	private void Awake() 
	{
		instance = this;

		ActionEvents.OnLoadGameData += OnLoadGameData;
		ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
		ActionEvents.OnChestRewardAvailable += HandleOnChestRewardAvailable;

		// Must run before any OnLoadGameData handler reads canvas.
		canvas = GameObject.Find ("UICanvas").transform.GetComponent<RectTransform> ();

		EnableDisableObject (false);
	}

	void OnEnable()
	{
		// Puts the character image back at a fixed anchored position every time the screen is
		// activated.
		imgCharcterTopPanel.GetComponent<RectTransform> ().anchoredPosition3D = new Vector3 (-155, 53, 0);
	}

	public void EnableDisableObject (bool value) 
	{
		gameObject.SetActive (value);

		if (value) {
            // Runs on every show, not only the first.
            RateUs.SharedInstance.ShowRateUsOnDayBasis();
		}
	}

	#region Events
	void OnLoadGameData ()
    {
		imgBGTopPanel.sprite = AssetCache.instance.LoadSprite ("game_ui_back");
		if (imgBGTopPanel.sprite != null)
			bgRatio.aspectRatio = (float)imgBGTopPanel.sprite.texture.width / 
                              (float)imgBGTopPanel.sprite.texture.height;

		logo.sprite = AssetCache.instance.LoadSprite ("game_ui_logo");
		if (logo.sprite != null)
			logo.GetComponent<AspectRatioFitter>().aspectRatio = (float)logo.sprite.texture.width/(float)logo.sprite.texture.height;

		imgCharcterTopPanel.sprite = AssetCache.instance.LoadSprite ("game_ui_avatar");

		// Downloads the closed-chest image from the URL in the config. On failure it passes
		// OnLoadGameData itself as the retry callback, so a retry sets all top-panel sprites
		// again.
		AssetCache.instance.EnqueueOneResAndWait ("game_ui_free_pa_chest_closed",
			GameManager.instance.getGameData().GetBigConfig().payload.game.ux.plugins.gatcha.rewards.box.images.close,
			(success) => {
				if (!success) {
					GameManager.instance.Response_ErrorRetry(0, OnLoadGameData);
					return;
				}
				chestImage.sprite = AssetCache.instance.LoadSprite ("game_ui_free_pa_chest_closed");
			}, false);
	}

	void OnLogoutPlayer()
	{
		// Despawns the season rows and resets the child flag so Escape works normally after the
		// next login.
		ClearCurrentData ();
		isOpenChildObject = false;
	}
    #endregion

    public void BuildChaptersPageView()
	{	
		// Hides the screen during loading; only Enable shows it again, and Enable is never
		// scheduled on the autostart path.
		EnableDisableObject (false);
		LoadingPanel.instance.EnableDisableObject(true);

		string API = RestApi.getAPI_GetChaptersGroupList();

		var currentRequest = new CSRequestHelper() {
			Uri = API,								
			Method = "GET",							
			Headers = GameManager.instance.getGameData().buildAuthDict()
		};

		ClientServerManager.SendServerCall (currentRequest, (response) => {	
			try {

				ChaptersGroupResponse.RootObject _chaptersGroupResponse = JsonUtility.FromJson<ChaptersGroupResponse.RootObject>(response);

				if(GameManager.instance.Response_IsLoggedOut(_chaptersGroupResponse)) 	{ return; }

				if(GameManager.instance.Response_HasErrors(_chaptersGroupResponse)) {
					GameManager.instance.Response_ShowErrors("getAPI_GetChaptersGroupList", _chaptersGroupResponse, true);
					return;
				}

                //Storing Current Chapter ID
                currentChapterId = _chaptersGroupResponse.payload.chapter.id;

                itemsData = _chaptersGroupResponse.payload.items;
				currentChapterData = _chaptersGroupResponse.payload.chapter;

				GameManager.instance.getGameData().UpdateEnergyInfo(
					_chaptersGroupResponse.session.avatar.energy_daily, 
					_chaptersGroupResponse.session.avatar.energy_premium);
				GameManager.instance.UpdateSessionAdsData(_chaptersGroupResponse.session.ads);

					// Promote data and season rows are built only when the chapter is not being
					// autostarted.
					if(!initParamAutostartChapter)
					{
					PromoteGame.instance.DisplayPromoteData(_chaptersGroupResponse.payload.promote);
							DisplayMiddlePanelData();
						}

				if (initParamAutostartChapter) {
					initParamAutostartChapter = false;
					_EnterCurrentChapter();
				}
			
				// Always switched on here; Enable turns it off again 0.25 s after the panel is
				// built.
				LoadingPanel.instance.EnableSplashBackground(true);
			}
			catch (Exception Ex) {
				ErrorReporting.Send(currentRequest, response, Ex.ToString());
			}
		});
	}

	#region ButtonEvents
	public void MenuButtonClickEvent()
	{
		isOpenChildObject = true;
		AudioManager.SharedInstance.PlayButtonClickedSound();
		MenuScreen.instance.OpenMenuScreen();
	}

	public void SettingsButtonClickEvent()
	{
		isOpenChildObject = true;
		AudioManager.SharedInstance.PlayButtonClickedSound();
		SettingsScreen.instance.OpenSettingsScreen();
	}

	public void PlayButtonClickEvent()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();

		_EnterCurrentChapter();
	}

	/// <summary>
	/// Starts the chapter held in currentChapterId; it is used both by the Play button and by the
	/// autostart path.
	/// </summary>
	private void _EnterCurrentChapter()
	{
		string API = RestApi.getAPI_ChapterStart(currentChapterId);

		var currentRequest = new CSRequestHelper() {
			Uri = API,								
			Method = "PUT",							
			Headers = GameManager.instance.getGameData().buildAuthDict()
		};

		ClientServerManager.SendServerCall (currentRequest, (response) => {	
			try {

				ChapterDataResponse.RootObject _chapterResponse = JsonUtility.FromJson<ChapterDataResponse.RootObject>(response);

				if(GameManager.instance.Response_IsLoggedOut(_chapterResponse)) 	{ return; }
				if(GameManager.instance.Response_HasErrors(_chapterResponse)) {
					GameManager.instance.Response_ShowErrors("getAPI_ChapterStart", _chapterResponse, true);
					return;
				}

                // The server's chapter_id replaces the id that was sent, while slug and title
                // still come from currentChapterData in the list response.
                currentChapterId = _chapterResponse.session.avatar.chapter_id;

                StartChapter();
			}
			catch (Exception Ex) {
				ErrorReporting.Send(currentRequest, response, Ex.ToString());
			}
		});
	}

	private void StartChapter()
	{
		GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTER_TITLE, currentChapterId, currentChapterData.slug, currentChapterData.title);
		AudioManager.SharedInstance.PlayGamePlayMusic (true, 0);
	}
		
	#endregion

	public void DisplayMiddlePanelData()
	{
		// One "SeasonData" object per group, reparented under chapterObjectParent with its scale
		// and local position reset so it lays out inside the list.
		for(int i=0; i<itemsData.Count; i++)
		{
			GameObject Object = Spawner.Spawn ("SeasonData");
			DisplaySeason displaySeason = Object.GetComponent<DisplaySeason> ();
			displaySeason.DisplaySeasonData (itemsData[i].groupName, itemsData[i].items);
			Object.transform.SetParent (chapterObjectParent);
			Object.transform.localScale = new Vector2 (1, 1);
			Object.transform.localPosition = Vector3.zero;
			seasonsList.Add (Object);
		}

		// Index 1 places the promote object as the second child of its parent.
		PromoteGame.instance.transform.SetSiblingIndex (1);
		CurrentChapterDataDisplay ();
		// The screen and promote object appear 0.25 s after the rows are built, at which point the
		// loading panel and splash are turned off.
		Invoke ("Enable", 0.25f);
	}

	void Enable()
	{
		PromoteGame.instance.EnableDisableObject(true);
		EnableDisableObject (true);
		LoadingPanel.instance.EnableSplashBackground(false);
		LoadingPanel.instance.EnableDisableObject(false);
		FreeApScreen.instance.LoadChestRewards ();
	}

	public void CurrentChapterDataDisplay()
	{
		string chapterSlug = LocalizationManager.SharedInstance.GetValueForKey("CHAPTER_SLUG", false);
		// Fills the localized template, e.g. "Chapter {{ slug }}" with slug "3" becomes "Chapter
		// 3".
		chapterSlug = chapterSlug.Replace("{{ slug }}", currentChapterData.slug);
		txtChapterDesc1TopPanel.text = chapterSlug;

		txtChapterDesc2TopPanel.text = "" + currentChapterData.title;

		// Exactly one of Play and Completed is visible, chosen by the chapter's completed flag.
		if (currentChapterData.completed) {
			btnPlay.gameObject.SetActive (false);
			btnCompleted.gameObject.SetActive (true);
		} else {
			btnPlay.gameObject.SetActive (true);
			btnCompleted.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Upper-cases only the first character: "season" gives "Season", and null or "" gives an empty
	/// string.
	/// </summary>
	public static string FirstCharToUpper(string s)
	{
		if (String.IsNullOrEmpty(s))
			return string.Empty;
		return Char.ToUpper(s[0]) + s.Substring(1);
	}
		
	public void ClearCurrentData ()
	{
		txtChapterDesc1TopPanel.text = string.Empty;
		txtChapterDesc2TopPanel.text = string.Empty;

		// Each row clears its own data first; a second pass then despawns every row and detaches
		// it before both lists are emptied.
		for (int i = 0; i < seasonsList.Count; i++) 
		{
			DisplaySeason displaySeason = seasonsList [i].GetComponent<DisplaySeason> ();
			displaySeason.ClearCurrentData ();
		}

		for (int i = 0; i < seasonsList.Count; i++) 
		{
			Spawner.Destroy (seasonsList [i]);
			seasonsList [i].transform.parent = null;
		}
		seasonsList.Clear ();
		itemsData.Clear ();		
	}

	public void CustomInit (int valueParam = 0)
	{
		// Only 1 requests autostart; 0, the default, or any other value builds the normal panel.
		initParamAutostartChapter = valueParam == 1 ? true : false;
		PromoteGame.instance.EnableDisableObject(false);
		// Clearing before the request stops rows from an earlier build being doubled when new ones
		// are added.
		ClearCurrentData ();
		BuildChaptersPageView ();
	}

	#region PopupCallback
	/// <summary>
	/// Calls the settings screen's logout; BackEvent passes this screen to the logout popup.
	/// </summary>
	public void PopupCallback()
	{
		SettingsScreen.instance.LogoutClickEvent();
	}
	#endregion

	void Update ()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// With no child menu open, Escape asks for logout, or closes an open popup instead of
			// stacking a second one.
			if (!isOpenChildObject && !PopupScreen.instance.PopupState ()) {
				BackEvent ();
			} else if (!isOpenChildObject && PopupScreen.instance.PopupState ()) {
				PopupScreen.instance.EnableDisableObject (false);
			}
		}
	}

	public void UpdateOpenChildObject()
	{
		isOpenChildObject = false;
	}

	void BackEvent()
	{
		PopupScreen.instance.DisplayPopupClickEvent (LocalizationManager.SharedInstance.GetValueForKey("LOG_OUT", false), LocalizationManager.SharedInstance.GetValueForKey("LOGOUT_TEXT", false), this, false, true);
	}

    #region ChestReward
    private void HandleOnChestRewardAvailable()
    {
        // Unsubscribes on first use, so the animation starts once for this screen's lifetime.
        ActionEvents.OnChestRewardAvailable -= HandleOnChestRewardAvailable;

        chestAnimation.SetActive(true);

        // The first child bobs 15 units in a ping-pong loop while its own first child pulses in
        // scale; both loops keep running until chestAnimation is hidden.
        iTween.MoveBy(chestAnimation.transform.GetChild(0).gameObject, iTween.Hash("y", 15, 
                                                                                    "time", 1.5f, 
                                                                                    "space", Space.Self, 
                                                                                    "easetype", iTween.EaseType.easeInElastic, 
                                                                                    "looptype", iTween.LoopType.pingPong, 
                                                                                    "ignoretimescale", true,
                                                                                    "islocal", true
                                                                                    )
                     );
        iTween.ScaleTo(chestAnimation.transform.GetChild(0).GetChild(0).gameObject, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 0),
                                                                                                "time", 1.5f, 
                                                                                                "easetype", iTween.EaseType.easeInOutQuint, 
                                                                                                "looptype", iTween.LoopType.pingPong, 
                                                                                                "ignoretimescale", true,
                                                                                                "islocal", true
                                                                                                )
                     );
    }

    public void OnChestIconClickEvent()
    {
        // Hides the animated chest before opening the free-AP flow from the menu screen.
        chestAnimation.SetActive(false);
        MenuScreen.instance.FreeApClickEvent();
    }
    #endregion
}
