/*
 * Drives the free-energy panel, which shows three server-fed countdowns (daily reward, random
 * chest, calendar chest) and lets the player open each one once its timer reaches zero. Awake
 * hides the panel and waits for the game-data event; OnLoadGameData sets the art and starts the
 * chest-image download, and LoadChestRewards asks the server for the daily-reward, random-chest
 * and calendar timers. Update counts the loaded timers down each frame, and the click handlers
 * route through rewarded-video events or straight into the open requests. A successful open
 * refreshes the affected data and plays a chained coroutine animation that ends by re-enabling
 * native-ad clicks.
 * Loaded flags, timers and the native ad object are shared across all of these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Api;
using Assets.Scripts.Config.Generated;
using Assets.Scripts.Helpers;
using DG.Tweening;
using ThirdParty.Analytics;
using ThirdParty.Mediation;
using UnityEngine;
using UnityEngine.UI;
using Utility;

public class FreeApScreen : MonoBehaviour {
  public static FreeApScreen instance;
  /// <summary>
  /// Resting spot for the panel, one screen height below its shown position; closing and
  /// OnLoadGameData both park the panel here so the open tween always slides up from the same
  /// place.
  /// </summary>
  Vector2 hiddenPosition;
  public AspectRatioFitter bgRatio;
  public Image bg;
  public Image imgCharcter;
  [SerializeField] Text dailyRewardAmountText;
  [SerializeField] Text dailyRewardTimerText;
  [SerializeField] Image dailyRewardChestImage;
  [SerializeField] Text randomChestAmountText;
  [SerializeField] Text randomeChestTimerText;
  [SerializeField] Image randomChestImage;
  [SerializeField] GameObject rewardPrefab;
  [SerializeField] Transform rewardListConent;
  [SerializeField] GameObject rewardPopup;
  [SerializeField] GameObject chestParticle;
  [SerializeField] Transform freeAppParent;

  [SerializeField] Image calendarBg;
  [SerializeField] Image calendarChestImage;
  [SerializeField] Text txtCalendarRewardName;
  [SerializeField] Text txtCalendarRewardAmount;
  [SerializeField] Text txtCalendarRewardBonus;
  [SerializeField] Text txtCalendarTimer;
  [SerializeField] GameObject calendarRewardNormalPrefab;
  [SerializeField] GameObject calendarRewardGrayPrefab;
  [SerializeField] Transform calendarRewardParent;

  [Header("Gray Scaled Objects")]
  [SerializeField] Image[] grayScaleImages;
  [SerializeField] Text[] grayScaleTexts;
  /// <summary>
  /// Original colours of the grayscale targets, captured in Awake and index-matched to
  /// grayScaleImages and grayScaleTexts, so grayscale can be undone.
  /// </summary>
  Color[] imageColors;
  Color[] textColors;

  /// <summary>
  /// Seconds left on each countdown, as sent by the server and reduced by Time.deltaTime in Update;
  /// zero or below means the chest can be opened.
  /// </summary>
  float dailyRewardTimer;
  float randomChestTimer;
  /// <summary>
  /// The loaded flags gate both the countdown display in Update and the click handlers, so nothing
  /// can be claimed before its server reply has arrived.
  /// </summary>
  bool isDailyRewardLoaded = false;
  bool isRandomChestLoaded = false;
  /// <summary>
  /// Set once both chest sprites are cached; until then Update and the calendar callback leave the
  /// chest images alone.
  /// </summary>
  bool isChestImageLoaded = false;
  bool currentGrayScale = false;
  RectTransform rectTransform;
  bool isCalendarChestLoaded = false;
  /// <summary>
  /// Last calendar reply; it is stored before the error checks, so it may hold a payload even when
  /// isCalendarChestLoaded stays false.
  /// </summary>
  CalendarResponse.Payload calendarPayload;
  float calendarTimer;
  GameObject nativeAdGO;

  /// <summary>
  /// Registers the singleton and subscribes to the game-data event before hiding itself, so
  /// OnLoadGameData can still run later while the panel is inactive; grayscale colours are
  /// snapshotted here while they are still the originals.
  /// </summary>
  void Awake() {
    instance = this;
    rectTransform = GetComponent<RectTransform>();
    hiddenPosition = new Vector2(0, -Screen.height);
    ActionEvents.OnLoadGameData += OnLoadGameData;
    EnableDisableObject(false);
    InitGrayScaleColors();
  }

  void OnDestroy() {
    ActionEvents.OnLoadGameData -= OnLoadGameData;
  }

  /// <summary>
  /// Disabling the panel clears the daily and random loaded flags and shows the loading text, so
  /// stale countdowns stop running until fresh server replies set the flags again. The native ad is
  /// disposed and nulled, which makes OpenFreeAppScreen build a new one next time.
  /// </summary>
  void OnDisable() {
    if (isDailyRewardLoaded) {
      if (dailyRewardTimerText != null) {
        isDailyRewardLoaded = false;
        dailyRewardTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("LOADING3", true);
      }
    }

    if (isRandomChestLoaded) {
      if (randomeChestTimerText != null) {
        isRandomChestLoaded = false;
        randomeChestTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("LOADING3", true);
      }
    }

    if (nativeAdGO != null) {
      nativeAdGO.GetComponent<NativeAdView>().DisposeAd();
      nativeAdGO = null;
    }
  }

  /// <summary>
  /// The float timers are truncated for display, so 59.7 seconds shows as 00:00:59. The chest
  /// sprites are reassigned every frame while the images are loaded, opened while counting and
  /// closed once the timer has run out.
  /// </summary>
  void Update() {
    if (isDailyRewardLoaded) {
      if (dailyRewardTimer > 0) {
        dailyRewardTimerText.text = ConvertSecondsToTimeString((int) dailyRewardTimer);
        dailyRewardTimer -= Time.deltaTime;
        if (isChestImageLoaded) {
          dailyRewardChestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_opened");
        }
      }
      else {
        dailyRewardTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);
        if (isChestImageLoaded) {
          dailyRewardChestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_closed");
        }
      }
    }

    if (isRandomChestLoaded) {
      if (randomChestTimer > 0) {
        randomeChestTimerText.text = ConvertSecondsToTimeString((int) randomChestTimer);
        randomChestTimer -= Time.deltaTime;
        if (isChestImageLoaded) {
          randomChestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_opened");
        }
      }
      else {
        randomeChestTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);
        if (isChestImageLoaded) {
          randomChestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_closed");
        }

        // Grayscale is only re-evaluated once the random chest timer has run out: it turns on when
        // the daily reward is loaded and has also run out, and off otherwise.
        // OpenSafeWinsClickEvent reads the resulting state to refuse the random chest.
        if (isDailyRewardLoaded && dailyRewardTimer <= 0) {
          SetGrayScale(true);
        }
        else {
          SetGrayScale(false);
        }
      }
    }

    if (isCalendarChestLoaded) {
      if (calendarTimer > 0) {
        txtCalendarTimer.text = ConvertSecondsToTimeString((int) calendarTimer);
        calendarTimer -= Time.deltaTime;
      }
      else {
        txtCalendarTimer.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);
      }
    }

    // The Escape key, which is also the Android back button, closes the panel through the same
    // path as the close button.
    if (Input.GetKeyDown(KeyCode.Escape)) {
      CloseClickEvent();
    }
  }

  public void EnableDisableObject(bool value) {
    gameObject.SetActive(value);
  }

  /// <summary>
  /// The panel is briefly activated while its backgrounds and avatar are assigned, then parked at
  /// hiddenPosition and deactivated again. Each aspect ratio is width over height of the sprite's
  /// texture, so a 1920 by 1080 texture gives about 1.78.
  /// </summary>
  void OnLoadGameData() {
    EnableDisableObject(true);

    bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");
    if (bg.sprite != null) {
      bgRatio.aspectRatio = (float) bg.sprite.texture.width / (float) bg.sprite.texture.height;
    }

    imgCharcter.sprite = AssetCache.instance.LoadSprite("game_ui_avatar");

    // The calendar page reuses the main background sprite and sizes its own fitter the same way.
    calendarBg.sprite = bg.sprite;
    if (calendarBg.sprite != null) {
      calendarBg.GetComponent<AspectRatioFitter>().aspectRatio =
        (float) calendarBg.sprite.texture.width / (float) calendarBg.sprite.texture.height;
    }

    rectTransform.anchoredPosition = hiddenPosition;
    EnableDisableObject(false);

    LoadChestImages();
  }

  /// <summary>
  /// Entry point for the daily-reward, random-chest and calendar requests; the calendar request
  /// does nothing if that data is already loaded.
  /// </summary>
  public void LoadChestRewards() {
    LoadDailyReward();
    LoadRandomChest();
    LoadCalendarChest();
  }

  /// <summary>
  /// Downloads the open and closed chest images, whose URLs come from the game config, under the
  /// cache keys that every LoadSprite call in this class uses.
  /// </summary>
  void LoadChestImages() {
    var assets = new Dictionary<string, Asset>();
    assets.Add("game_ui_free_pa_chest_opened", new Asset {
      srcUrl = GameManager.instance.getGameData().GetBigConfig().payload.game.ux
        .plugins.gatcha.rewards.box.images.open
    });

    assets.Add("game_ui_free_pa_chest_closed", new Asset {
      srcUrl = GameManager.instance.getGameData().GetBigConfig().payload.game.ux
        .plugins.gatcha.rewards.box.images.close
    });

    AssetCache.instance.EnqueueResAndWait(assets, (bool success) => {
      if (!success) {
        // On failure the error-retry handler is given this same method as its callback, so the
        // download can be attempted again from scratch.
        GameManager.instance.Response_ErrorRetry(0, LoadChestImages);
        return;
      }

      // The calendar chest sprite is set here only if the calendar data arrived first; the
      // calendar callback covers the opposite order, so either arrival order ends with the right
      // sprite.
      isChestImageLoaded = true;
      chestOpened.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_opened");
      chestClosed.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_closed");
      if (isCalendarChestLoaded) {
        if (calendarPayload.current.completed) {
          calendarChestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_opened");
        }
        else {
          calendarChestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_closed");
        }
      }
    });
  }

  /// <summary>
  /// Shows the configured daily energy amount, then asks the server for the daily timer.
  /// </summary>
  void LoadDailyReward() {
    dailyRewardAmountText.text = GameManager.instance.getGameData().GetBigConfig().payload.game.ux.player.energy.daily
      .ToString();
    _checkDailyReward();
  }

  void LoadRandomChest() {
    int minAmount = GameManager.instance.getGameData().GetBigConfig().payload.game.ux.plugins.gatcha.rewards.energy
      .amount.min;
    int maxAmount = GameManager.instance.getGameData().GetBigConfig().payload.game.ux.plugins.gatcha.rewards.energy
      .amount.max;
    // A fixed amount is shown only when the configured range is a single value: min 5 and max 5
    // shows "5", while min 5 and max 10 shows "???".
    if (minAmount == maxAmount) {
      randomChestAmountText.text = maxAmount.ToString();
    }
    else {
      randomChestAmountText.text = "???";
    }

    _LoadRandomChest();
  }

  /// <summary>
  /// The early return keeps the calendar from being fetched twice; ShowPreRewardAnimation clears
  /// the flag first when it needs a fresh copy after a claim.
  /// </summary>
  void LoadCalendarChest() {
    if (isCalendarChestLoaded)
      return;

    var request = new CSRequestHelper {
      Uri = RestApi.GetAPI_GetCalendarData(),
      Method = "GET",
      Headers = GameManager.instance.getGameData().buildAuthDict()
    };

    ClientServerManager.SendServerCall<string>(request, response => {
      try {
        var json = JsonUtility.FromJson<CalendarResponse.RootObject>(response);
        calendarPayload = json.payload;

        // A logged-out or error reply returns before isCalendarChestLoaded is set, so the calendar
        // stays unclaimable and can be requested again.
        if (GameManager.instance.Response_IsLoggedOut(json)) {
          return;
        }

        if (GameManager.instance.Response_HasErrors(json)) {
          GameManager.instance.Response_ShowErrors("GetAPI_GetCalendarData", json, true);
          return;
        }

        calendarTimer = calendarPayload.timer;
        txtCalendarRewardName.text = calendarPayload.current.name;
        txtCalendarRewardAmount.text = calendarPayload.current.reward.ToString();
        txtCalendarRewardBonus.text = calendarPayload.current.bonus.ToString();
        // The bonus row, two levels above the bonus text, is hidden when the bonus is zero.
        txtCalendarRewardBonus.transform.parent.parent.gameObject.SetActive(calendarPayload.current.bonus != 0);

        if (isChestImageLoaded) {
          if (calendarPayload.current.completed) {
            calendarChestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_opened");
          }
          else {
            calendarChestImage.sprite = AssetCache.instance.LoadSprite("game_ui_free_pa_chest_closed");
          }
        }

        // The day list is rebuilt from scratch on every load; completed days use the gray prefab
        // and the others use the normal one.
        if (calendarRewardParent.childCount > 0) {
          RemoveAllChildren(calendarRewardParent);
        }

        for (int i = 0; i < calendarPayload.calendar.Count; i++) {
          GameObject go;
          if (calendarPayload.calendar[i].completed) {
            go = Utils.Instantiate(calendarRewardGrayPrefab);
          }
          else {
            go = Utils.Instantiate(calendarRewardNormalPrefab);
          }

          // Scale and local position are reset after parenting so each entry keeps its prefab size
          // at the parent's origin, leaving placement to the parent.
          go.transform.SetParent(calendarRewardParent);
          go.transform.localScale = Vector3.one;
          go.transform.localPosition = Vector3.zero;
          go.GetComponent<CalendarRewardView>().Init(
            calendarPayload.calendar[i].name, calendarPayload.calendar[i].reward);
        }

        isCalendarChestLoaded = true;
      }
      catch (Exception e) {
        // Any parse or UI exception in the callback is reported with the request and raw response
        // rather than being allowed to escape.
        ErrorReporting.Send(request, response, e.ToString());
      }
    });
  }

  /// <summary>
  /// Fetches the daily reward timer. On success the timer and loaded flag are set together, which
  /// lets Update start counting and OpenDailyEarningClickEvent accept clicks.
  /// </summary>
  void _checkDailyReward() {
    var currentRequest = new CSRequestHelper {
      Uri = RestApi.getAPI_checkDailyReward(),
      Method = "GET",
      Headers = GameManager.instance.getGameData().buildAuthDict()
    };

    ClientServerManager.SendServerCall<string>(currentRequest, response => {
      try {
        var json = JsonUtility.FromJson<DailyRewardResponse.Timer.RootObject>(response);

        if (GameManager.instance.Response_IsLoggedOut(json)) {
          return;
        }

        if (GameManager.instance.Response_HasErrors(json)) {
          GameManager.instance.Response_ShowErrors("getAPI_checkDailyReward", json, true);
          return;
        }

        dailyRewardTimer = json.payload.timer;
        isDailyRewardLoaded = true;

        // When no wait remains, the chest-available event is raised and the label switches to the
        // open text at once instead of waiting for the next Update.
        if (json.payload.timer <= 0) {
          ActionEvents.ChestRewardIsAvailable();
          dailyRewardTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);
        }
      }
      catch (Exception e) {
        ErrorReporting.Send(currentRequest, response, e.ToString());
      }
    });
  }

  /// <summary>
  /// Fetches the random chest timer the same way as _checkDailyReward, and raises the same
  /// chest-available event when the timer is already zero.
  /// </summary>
  void _LoadRandomChest() {
    var currentRequest = new CSRequestHelper {
      Uri = RestApi.getAPI_checkRandomChest(),
      Method = "GET",
      Headers = GameManager.instance.getGameData().buildAuthDict()
    };

    ClientServerManager.SendServerCall<string>(currentRequest, response => {
      try {
        DailyRewardResponse.Timer.RootObject json = JsonUtility.FromJson<DailyRewardResponse.Timer.RootObject>(
          response);

        if (GameManager.instance.Response_IsLoggedOut(json)) {
          return;
        }

        if (GameManager.instance.Response_HasErrors(json)) {
          GameManager.instance.Response_ShowErrors("getAPI_checkRandomChest", json, true);
          return;
        }

        randomChestTimer = json.payload.timer;
        isRandomChestLoaded = true;

        if (json.payload.timer <= 0) {
          ActionEvents.ChestRewardIsAvailable();
          randomeChestTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);
        }
      }
      catch (Exception e) {
        ErrorReporting.Send(currentRequest, response, e.ToString());
      }
    });
  }

  /// <summary>
  /// Works only when the calendar is loaded and its timer has run out. Native-ad clicks are turned
  /// off while the popup or video is up, and a later close handler or ResetAnim turns them back on.
  /// </summary>
  public void ClaimCalendarChestClickEvent() {
    if (isCalendarChestLoaded && calendarTimer <= 0) {
      if (nativeAdGO != null) {
        nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(false);
      }

      string bodyText = LocalizationManager.SharedInstance.GetValueForKey("WATCH_REWARD_VIDEO_TEXT", false);
      // The popup body's amount placeholder is filled with the calendar payload's reward-video
      // value.
      bodyText = bodyText.Replace("{{ amount }}", calendarPayload.rewardVideo.ToString());

      PopupScreen.instance.DisplayPopupClickEvent(
        LocalizationManager.SharedInstance.GetValueForKey("WATCH_VIDEO", false),
        bodyText,
        button => {
          // Button 1 subscribes to the rewarded-video events and shows the video (with no video to
          // show, the close handler unsubscribes again), while button 0 claims at once with no
          // video. Both use the daily reward handlers, so both paths end in _connectRewards.
          switch (button) {
            case 1:
              MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely +=
                OnRewardedVideoForDailyRewardCompleted;
              MediationManager.SharedInstance.OnRewardedVideoClosed += HandleOnRewardedVideoClosedDailyReward;
              if (!MediationManager.SharedInstance.ShowRewardedVideo(
                GameManager.instance.getGameData().GetUserId().ToString(), "open_calendar_reward_chest"))
                HandleOnRewardedVideoClosedDailyReward();
              AnalyticsManager.SharedInstance.TrackContentEvent("open_calendar_reward_chest",
                "[\"rewardVideo\":true]");
              break;
            case 0:
              _connectRewards(false);
              AnalyticsManager.SharedInstance.TrackContentEvent("open_calendar_reward_chest",
                "[\"rewardVideo\":false]");
              break;
          }
        }, false, true);
    }
  }

  /// <summary>
  /// A grayed-out panel means the daily reward is also waiting to be claimed, and in that state the
  /// random chest is refused with an error popup.
  /// </summary>
  public void OpenSafeWinsClickEvent() {
    if (currentGrayScale) {
      PopupScreen.instance.DisplayPopupClickEvent("RANDOM_CHEST_ERROR_TITLE", "RANDOM_CHEST_ERROR_BODY", this, true,
        true);
      return;
    }

    if (isRandomChestLoaded && randomChestTimer <= 0) {
      // The handlers are subscribed before the video is requested so that a completion event
      // cannot be missed; if no video can be shown they are removed again and a popup explains it,
      // re-enabling ad clicks when dismissed.
      MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely += OnRewardedVideoForRandomChestCompleted;
      MediationManager.SharedInstance.OnRewardedVideoClosed += HandleOnRewardedVideoClosedRandomChest;
      if (nativeAdGO != null) {
        nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(false);
      }

      if (!MediationManager.SharedInstance.ShowRewardedVideo(
        GameManager.instance.getGameData().GetUserId().ToString(), "open_random_chest")) {
        MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -=
          OnRewardedVideoForRandomChestCompleted;
        MediationManager.SharedInstance.OnRewardedVideoClosed -= HandleOnRewardedVideoClosedRandomChest;
        PopupScreen.instance.DisplayPopupClickEvent(
          LocalizationManager.SharedInstance.GetValueForKey("NO_VIDEO_ADS_TITLE", false),
          LocalizationManager.SharedInstance.GetValueForKey("NO_VIDEO_ADS_BODY", false),
          button => {
            if (nativeAdGO != null) {
              nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true);
            }
          }, true, true);
      }

      // The open attempt is tracked whether or not a video could be shown.
      AnalyticsManager.SharedInstance.TrackContentEvent("open_random_chest", string.Empty);
    }
  }

  /// <summary>
  /// Works only when the daily reward is loaded and its timer has run out; button 1 watches a video
  /// first and button 0 claims without one.
  /// </summary>
  public void OpenDailyEarningClickEvent() {
    if (isDailyRewardLoaded && dailyRewardTimer <= 0) {
      if (nativeAdGO != null) {
        nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(false);
      }

      PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("WATCH_VIDEO", false),
        LocalizationManager.SharedInstance.GetValueForKey("REWARD_VIDEO_TEXT", false),
        button => {
          switch (button) {
            case 1:
              MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely +=
                OnRewardedVideoForDailyRewardCompleted;
              MediationManager.SharedInstance.OnRewardedVideoClosed += HandleOnRewardedVideoClosedDailyReward;
              if (!MediationManager.SharedInstance.ShowRewardedVideo(
                GameManager.instance.getGameData().GetUserId().ToString(), "open_daily_reward_chest"))
                HandleOnRewardedVideoClosedDailyReward();
              AnalyticsManager.SharedInstance.TrackContentEvent("open_daily_reward_chest",
                "[\"rewardVideo\":true]");
              break;
            case 0:
              _connectRewards(false);
              AnalyticsManager.SharedInstance.TrackContentEvent("open_daily_reward_chest",
                "[\"rewardVideo\":false]");
              break;
          }
        }, false, true);
    }
  }

  /// <summary>
  /// Both video events are unsubscribed as soon as either fires, so each video shown triggers only
  /// one claim. After a completed video the close handler no longer runs, and ad clicks come back
  /// through ResetAnim.
  /// </summary>
  void OnRewardedVideoForDailyRewardCompleted() {
    MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -= OnRewardedVideoForDailyRewardCompleted;
    MediationManager.SharedInstance.OnRewardedVideoClosed -= HandleOnRewardedVideoClosedDailyReward;
    _connectRewards(true);
  }

  /// <summary>
  /// Sends the open request with the avatar id and whether a video was watched, showing the loading
  /// panel until the reply arrives. A successful reply updates energy and ad session data, then
  /// plays the chest animation with the energy amount and no item list.
  /// </summary>
  void _connectRewards(bool isVideoWatched) {
    var currentRequest = new CSRequestHelper {
      Uri = RestApi.getAPI_openDailyReward(GameManager.instance.getGameData().GetAvatarId(), isVideoWatched),
      Method = "GET",
      Headers = GameManager.instance.getGameData().buildAuthDict()
    };

    LoadingPanel.instance.EnableDisableObject(true, false);
    ClientServerManager.SendServerCall<string>(currentRequest, response => {
      try {
        // The loading panel is hidden first, so it closes even when the reply turns out to be an
        // error or fails to parse.
        LoadingPanel.instance.EnableDisableObject(false, false);
        RandomChestResponse.Open.RootObject json = JsonUtility.FromJson<RandomChestResponse.Open.RootObject>(
          response);

        if (GameManager.instance.Response_IsLoggedOut(json)) {
          return;
        }

        if (GameManager.instance.Response_HasErrors(json)) {
          GameManager.instance.Response_ShowErrors("getAPI_openDailyReward", json, true);
          return;
        }

        GameManager.instance.getGameData().UpdateEnergyInfo(json.session.avatar.energy_daily,
          json.session.avatar.energy_premium);
        GameManager.instance.UpdateSessionAdsData(json.session.ads);
        StartCoroutine(ShowPreRewardAnimation(null, json.payload.energy));
      }
      catch (Exception e) {
        ErrorReporting.Send(currentRequest, response, e.ToString());
      }
    });

    AnalyticsManager.SharedInstance.TrackContentEvent("show_ad", "At Daily Reward Chest Open (Video).");
  }

  /// <summary>
  /// Shows the loading panel before the request; _RewardOpenBox hides it again when its reply
  /// arrives.
  /// </summary>
  void OnRewardedVideoForRandomChestCompleted() {
    MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -= OnRewardedVideoForRandomChestCompleted;
    MediationManager.SharedInstance.OnRewardedVideoClosed -= HandleOnRewardedVideoClosedRandomChest;

    LoadingPanel.instance.EnableDisableObject(true, false);
    _RewardOpenBox();
  }

  /// <summary>
  /// Opens the random chest on the server and, on success, updates energy and ad session data, then
  /// animates the returned items one by one.
  /// </summary>
  void _RewardOpenBox() {
    var currentRequest = new CSRequestHelper {
      Uri = RestApi.getAPI_openRandomChest(),
      Method = "GET",
      Headers = GameManager.instance.getGameData().buildAuthDict()
    };

    ClientServerManager.SendServerCall<string>(currentRequest, response => {
      try {
        LoadingPanel.instance.EnableDisableObject(false, false);
        RandomChestResponse.Open.RootObject json = JsonUtility.FromJson<RandomChestResponse.Open.RootObject>(
          response);

        if (GameManager.instance.Response_IsLoggedOut(json)) {
          return;
        }

        if (GameManager.instance.Response_HasErrors(json)) {
          GameManager.instance.Response_ShowErrors("getAPI_openRandomChest", json, true);
          return;
        }

        GameManager.instance.getGameData().UpdateEnergyInfo(json.session.avatar.energy_daily,
          json.session.avatar.energy_premium);
        GameManager.instance.UpdateSessionAdsData(json.session.ads);
        StartCoroutine(ShowPreRewardAnimation(json.payload.items));
      }
      catch (Exception e) {
        ErrorReporting.Send(currentRequest, response, e.ToString());
      }
    });

    AnalyticsManager.SharedInstance.TrackContentEvent("show_ad", "At Random Chest Open (Video)");
  }

  /// <summary>
  /// Runs when the video is closed without the completion event having been handled first; it
  /// removes both subscriptions and gives the native ad its clicks back, so nothing is claimed.
  /// </summary>
  void HandleOnRewardedVideoClosedRandomChest() {
    MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -= OnRewardedVideoForRandomChestCompleted;
    MediationManager.SharedInstance.OnRewardedVideoClosed -= HandleOnRewardedVideoClosedRandomChest;
    if (nativeAdGO != null) {
      nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true);
    }
  }

  void HandleOnRewardedVideoClosedDailyReward() {
    MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -= OnRewardedVideoForDailyRewardCompleted;
    MediationManager.SharedInstance.OnRewardedVideoClosed -= HandleOnRewardedVideoClosedDailyReward;
    if (nativeAdGO != null) {
      nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true);
    }
  }

  /// <summary>
  /// The native ad is created only once per enable cycle, since OnDisable disposes it. The panel
  /// starts fully transparent, then slides from hiddenPosition to Y 0 over 0.5 seconds while fading
  /// in over 0.2 seconds.
  /// </summary>
  public void OpenFreeAppScreen() {
    if (nativeAdGO == null) {
      GameObject loadMenu = Resources.Load<GameObject>("Prefabs/NativeAds/NativeAd-FreePA");
      nativeAdGO = Utils.CreateNativeAd(loadMenu, freeAppParent, 2);
    }

    canvasGroup.alpha = 0;
    EnableDisableObject(true);
    rectTransform.DOAnchorPosY(0, 0.5f).SetEase(Ease.InQuad);
    canvasGroup.DOFade(1, 0.2f);

    AnalyticsManager.SharedInstance.TrackContentEvent("free_pa", string.Empty);
  }

  /// <summary>
  /// Restores the chapter screen and starts the slide-out and fade, then disables the panel after
  /// 0.75 seconds so that both tweens, 0.3 and 0.5 seconds long, have finished. An interstitial is
  /// also requested on the way out.
  /// </summary>
  public void CloseClickEvent() {
    AudioManager.SharedInstance.PlayButtonClickedSound();
    ChapterScreen.instance.EnableDisableObject(true);
    ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
    rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);
    canvasGroup.DOFade(0, 0.5f);
    Invoke("WaitAndDisable", 0.75f);
    PromoteGame.instance.DisplayPromoteData();
    MediationManager.SharedInstance.ShowInterstitial(GameManager.instance.getGameData().GetUserId().ToString(),
      "Free PA Screen");
    AnalyticsManager.SharedInstance.TrackContentEvent("show_ad", "At Free PA Screen (Interstitial)");
  }

  /// <summary>
  /// Disabling runs OnDisable, and moving the panel back to hiddenPosition keeps the next open
  /// tween starting off screen.
  /// </summary>
  public void WaitAndDisable() {
    EnableDisableObject(false);
    rectTransform.anchoredPosition = hiddenPosition;
  }

  public CanvasGroup canvasGroup;

  /// <summary>
  /// Only the hour, minute and second parts of the span are printed, so 3725 gives 01:02:05 and
  /// 90061, which is one day and 3661 seconds, gives 01:01:01.
  /// </summary>
  string ConvertSecondsToTimeString(int seconds) {
    var timeSpan = TimeSpan.FromSeconds(seconds);
    return string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
  }

  /// <summary>
  /// Must run before any grayscale change, because these colours are what SetGrayScale restores;
  /// the arrays line up by index with the inspector lists.
  /// </summary>
  void InitGrayScaleColors() {
    imageColors = new Color[grayScaleImages.Length];
    textColors = new Color[grayScaleTexts.Length];

    for (int i = 0; i < imageColors.Length; i++) {
      imageColors[i] = grayScaleImages[i].color;
    }

    for (int i = 0; i < textColors.Length; i++) {
      textColors[i] = grayScaleTexts[i].color;
    }
  }

  /// <summary>
  /// Applies the change only when the state actually differs, so the per-frame calls from Update
  /// cost nothing while the state holds.
  /// </summary>
  void SetGrayScale(bool value) {
    if (currentGrayScale != value) {
      Utils.EnableDisableGrayscale(value, grayScaleImages, imageColors);
      Utils.EnableDisableGrayscale(value, grayScaleTexts, textColors);
      currentGrayScale = value;
    }
  }

  [SerializeField] GameObject rewardAnimation;
  [SerializeField] Image chestOpened;
  [SerializeField] Image chestClosed;

  /// <summary>
  /// A null item list marks an energy claim, which reloads the daily reward and the calendar, while
  /// a list marks a random chest, which reloads the random chest timer. The reloads start before
  /// the animation plays, so the refreshed timers can arrive while it runs.
  /// </summary>
  IEnumerator ShowPreRewardAnimation(List<RandomChestResponse.Open.Item> itemList, int points = 0) {
    chestParticle.SetActive(true);

    if (itemList == null) {
      isCalendarChestLoaded = false;
      LoadDailyReward();
      LoadCalendarChest();
    }
    else {
      LoadRandomChest();
    }

    // The closed chest is scaled up to full size from the near-zero scale left by the previous
    // run. After 1 second it fades out, at 1.35 seconds the opened chest fades in, at 2.85 seconds
    // it drops 35 units, and at 3.7 seconds the reward views begin.
    chestOpened.canvasRenderer.SetAlpha(0);
    rewardAnimation.SetActive(true);
    iTween.ScaleTo(chestClosed.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.75f, "islocal", true));

    yield return new WaitForSeconds(1f);
    chestClosed.GetComponent<Image>().CrossFadeAlpha(0, 0.75f, false);
    yield return new WaitForSeconds(0.35f);
    chestOpened.GetComponent<Image>().CrossFadeAlpha(1, 0.85f, false);

    yield return new WaitForSeconds(1.5f);
    iTween.MoveBy(chestOpened.gameObject, iTween.Hash("y", -35, "time", 0.75f, "islocal", true));

    yield return new WaitForSeconds(0.85f);

    StartCoroutine(ShowRewardAnimation(itemList, points));
  }

  /// <summary>
  /// Each item gets its own view named by its index and shown for 2.25 seconds, so three items take
  /// 6.75 seconds. Without a list, one view named "0" shows the energy points with the daily chest
  /// icon.
  /// </summary>
  IEnumerator ShowRewardAnimation(List<RandomChestResponse.Open.Item> itemList, int points) {
    if (itemList != null) {
      for (int i = 0; i < itemList.Count; i++) {
        GameObject go = Instantiate(rewardPrefab, rewardAnimation.transform);
        go.transform.localScale = Vector3.one;
        go.transform.position = Vector3.zero;
        go.transform.localPosition = Vector3.zero;
        go.transform.name = i.ToString();
        go.GetComponent<RandomRewardView>().InitReward(itemList[i].asset, itemList[i].value,
          itemList[i].type + " " + itemList[i].energyType);
        yield return new WaitForSeconds(2.25f);
      }
    }
    else {
      GameObject go = Instantiate(rewardPrefab, rewardAnimation.transform);
      go.transform.localScale = Vector3.one;
      go.transform.position = Vector3.zero;
      go.transform.localPosition = Vector3.zero;
      go.transform.name = "0";
      go.GetComponent<RandomRewardView>().InitReward(string.Empty, points, "daily_chest_reward_icon");
      yield return new WaitForSeconds(2.25f);
    }

    StartCoroutine(ShowPostRewardAnimation());
  }

  /// <summary>
  /// Plays the opening steps in reverse: the opened chest rises 35 units, the closed chest fades
  /// back, and then it shrinks to 0.01 scale, which is the size the next run scales up from.
  /// </summary>
  IEnumerator ShowPostRewardAnimation() {
    iTween.MoveBy(chestOpened.gameObject, iTween.Hash("y", 35, "time", 0.75f, "islocal", true));
    yield return new WaitForSeconds(0.85f);
    chestOpened.CrossFadeAlpha(0, 0.75f, false);
    yield return new WaitForSeconds(0.35f);
    chestClosed.CrossFadeAlpha(1, 0.85f, false);
    yield return new WaitForSeconds(1);
    iTween.ScaleTo(chestClosed.gameObject,
      iTween.Hash("scale", Vector3.one * 0.01f, "time", 0.25f, "islocal", true));
    yield return new WaitForSeconds(0.1f);
    ResetAnim();
  }

  /// <summary>
  /// Moves the opened chest back to its origin, undoing the two 35-unit moves, and hides the
  /// animation and particles. This is where native-ad clicks come back after a claim.
  /// </summary>
  void ResetAnim() {
    rewardAnimation.SetActive(false);
    chestOpened.transform.localPosition = Vector3.zero;
    chestParticle.SetActive(false);
    if (nativeAdGO != null) {
      nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true);
    }
  }

  /// <summary>
  /// The child count is read once and indices stay valid during the loop, because Destroy only
  /// removes objects at the end of the frame.
  /// </summary>
  void RemoveAllChildren(Transform parent) {
    int totalChildren = parent.childCount;

    for (int i = 0; i < totalChildren; i++) {
      Destroy(parent.GetChild(i).gameObject);
    }
  }
}
