/*
 * Runs the chapter-playing screen: the caller sets postponeResponse and calls CustomInit, which
 * resets the two scene states, prepares the scene views and renders that first response through
 * SetupChapterData. Each scene moves the current GamePlayScreenState into prevState, fills a fresh
 * current state from the plan, fades out the old bubbles, then shows the new ones through
 * Anim_ApplyNewView and Anim_ApplyBubblesShow. A tap, an answer button or the name input sends the
 * chosen answer with a PUT request, and the reply becomes the next scene. The flags nextEnabled,
 * clicksAnywhereEnabled, isTextTyping and the static isOpenChildObject decide whether input
 * advances the story. When dress-up is enabled, the avatar layers are fetched and built in
 * parallel with the first scene.
 */
using System.IO;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using Assets.Scripts.Managers;
using Assets.Scripts.poco.DressUpCurrentAvatar;
using DG.Tweening;
using MoreMountains.NiceVibrations;
using RedBlueGames.Tools.TextTyper;
using Newtonsoft.Json;
using Proyecto26;
using System;
using System.Collections.Generic;
using Assets.Scripts.GamePlay;
using ThirdParty.Analytics;
using ThirdParty.Mediation;
using ThirdParty.StoreWrappers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Single live screen, reachable through the static instance. It receives taps on its own area
/// through IPointerClickHandler.
/// </summary>
public class GamePlayScreen : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Last chapter response that passed the end-of-chapter checks. ShowElements and
    /// ShowExtraEvents read the plan from it.
    /// </summary>
    private ChapterDataResponse.RootObject chapterData;
    /// <summary>
    /// CustomInit overwrites this value. It is only used in the end-of-chapter analytics label.
    /// </summary>
    private int currentChapterId = 29;
    private const float TIME_BUBBLE_FADEOUT = 0.5f;
    private const float TIME_BUBBLE_FADEIN = 0.5f;
    /// <summary>
    /// Minimum number of seconds, measured from startTick, before an answer request goes out.
    /// SendDelayedChapterAnswer enforces it.
    /// </summary>
    private const float RESTAPI_MINIMUM_DELAY = 1f;

    /// <summary>
    /// Set in Awake, so other screens can reach this object once it has been created.
    /// </summary>
    public static GamePlayScreen instance = null;

    /// <summary>
    /// currState describes the scene being built or shown. prevState is a snapshot of the scene
    /// before it, so the animation code can compare the two and fade out or swap only what changed.
    /// </summary>
    private GamePlayScreenState currState;
    private GamePlayScreenState prevState;

    /// <summary>
    /// Flat description of one scene: which bubbles and phone modes are visible, the text and
    /// header to type, and the answer choices.
    /// </summary>
    public class GamePlayScreenState
    {
        // Global modes
        public bool isCallMode;
        public bool isSMSMode;
        public int npc_id;
        public bool hasSoundEvent;

        // visibility
        public bool sceneHasNarrative;
        public bool sceneHasNPC;
        public bool sceneHasMe;
        public bool sceneHasMeThoughts;
        public bool sceneHasAnswers;
        public bool sceneHasInputPanel;

        // other data
        public string headerText;
        public string text;
        public string gender; // "male" or "female"
        public List<string> answerTexts = new List<string>();
        public List<int> answerTextsValue = new List<int>();

        public GamePlayScreenState()
        {

        }

        /// <summary>
        /// Copies every field into t. The answer lists are assigned by reference, not copied
        /// element by element.
        /// </summary>
        public void CopyTo(GamePlayScreenState t)
        {
            t.isCallMode = this.isCallMode;
            t.isSMSMode = this.isSMSMode;
            t.npc_id = this.npc_id;
            t.hasSoundEvent = this.hasSoundEvent;
            t.sceneHasNarrative = this.sceneHasNarrative;
            t.sceneHasNPC = this.sceneHasNPC;
            t.sceneHasMe = this.sceneHasMe;
            t.sceneHasMeThoughts = this.sceneHasMeThoughts;
            t.sceneHasAnswers = this.sceneHasAnswers;
            t.sceneHasInputPanel = this.sceneHasInputPanel;
            t.headerText = this.headerText;
            t.text = this.text;
            t.gender = this.gender;
            t.answerTexts = this.answerTexts;
            t.answerTextsValue = this.answerTextsValue;
        }

        /// <summary>
        /// Clears every flag, sets the strings to empty and empties the answer lists, ready for the
        /// next scene.
        /// </summary>
        public void Reset()
        {
            this.isCallMode = false;
            this.isSMSMode = false;
            this.npc_id = 0;
            this.hasSoundEvent = false;
            this.sceneHasNarrative = false;
            this.sceneHasNPC = false;
            this.sceneHasMe = false;
            this.sceneHasMeThoughts = false;
            this.sceneHasAnswers = false;
            this.sceneHasInputPanel = false;
            this.headerText = string.Empty;
            this.text = string.Empty;
            this.gender = string.Empty;
            this.answerTexts.Clear();
            this.answerTextsValue.Clear();
        }
    }

    /// <summary>
    /// Starts in ENTERING in CustomInit. The first ShowExtraEvents switches it to NORMAL and
    /// removes the splash background.
    /// </summary>
    public const int GAMEPLAYSTATE_ENTERING = 1;
    public const int GAMEPLAYSTATE_NORMAL = 2;
    private int gamePlayState;

    public Camera gameCamera;

    // Event image
    public Image eventImage;
    public GameObject eventImageFrame;
    public AspectRatioFitter eventImageRatio;

    // NPC
    public CanvasGroup npcPanel;
    public Text textNPCMiddle;
    public TextTyper textNPCMiddleTextTyper;
    public Text textNPCHeader;
    public Image imageNPCHeaderBackground;
    public Image imageNPCVoiceTriangle;

    // Input box
    public Text textAskDialogBoxHeader;
    public Text textAskDialogInputField;
    public Text textAskDialogInputPlaceholder;
    public CanvasGroup inputBoxPanel;

    // Narrative
    public CanvasGroup narrativePanel;
    public Text textNarrative;
    public TextTyper textNarrativeTextTyper;

    // Phone
    public GameObject phonePanel;
    public GameObject callPhonePanel;

    // Me
    public CanvasGroup mePanel;
    public Text mePanelText;
    public TextTyper mePanelTextTyper;
    public Image mePanelHeaderBackground;
    public Text mePanelHeaderText;

    // Me thoughts
    public CanvasGroup mePanelThoughts;
    public Text mePanelThoughtsText;
    public TextTyper mePanelThoughtsTextTyper;
    public Image mePanelThoughtsHeaderBackground;
    public Text mePanelThoughtsHeaderText;

    // Answers
    public Transform answersContainer;
    public CanvasGroup answersPanel;
    /// <summary>
    /// Eight answer slots are expected. Anim_ApplyBubblesShow shows the first N of them and hides
    /// the rest up to index 7.
    /// </summary>
    public GameObject[] answerObj;
    public Text[] answerObjText;

    /// <summary>
    /// True only while a tap or answer may send the next request. SetAllowClicksTrue sets it after
    /// the bubbles have faded in, and each send or error path clears or restores it.
    /// </summary>
    private bool nextEnabled;
    /// <summary>
    /// When false, a tap on the screen does not advance the story. It is cleared for answer
    /// choices, the name input and end of chapter, and restored by ShowElements.
    /// </summary>
    private bool clicksAnywhereEnabled = true;
    /// <summary>
    /// While true, a tap only skips the typing animation of currentTextTyping. OnTypeTextCompleted
    /// clears it.
    /// </summary>
    private bool isTextTyping;
    private TextTyper currentTextTyping;

    /// <summary>
    /// Avatar payload from the dress-up request. LoadDressUpImages and BuildAvatarObjects read its
    /// bodies and dressup lists.
    /// </summary>
    private Assets.Scripts.poco.DressUpCurrentAvatar.RootObject dressUpCurrent;
    
    /// <summary>
    /// Deactivates every dialogue panel, the event image and the end-of-chapter view, so that no
    /// bubble from an earlier session stays visible.
    /// </summary>
    private void HideGamePlayUIElements()
    {
        this.EnableDisableInputBox(false);
        this.EnableDisableNarrative(false);
        this.EnableDisableNPCPanel(false);
        this.EnableDisableMePanel(false);
        this.EnableDisableMePanelThoughts(false);
        this.EnableDisableAnswersPanel(false);
        this.EnableDisableEventImage(false);
        EndOfChapter.instance.EnableDisable(false);
    }

    /// <summary>
    /// Registers the singleton and starts hidden. The screen object stays inactive until something
    /// calls EnableDisableObject(true).
    /// </summary>
    private void Awake()
    {
        instance = this;
        this.EnableDisableObject(false);
        HideGamePlayUIElements();

        // State machine objects
        currState = new GamePlayScreenState();
        prevState = new GamePlayScreenState();
    }

    public void EnableDisableObject(bool value)
    {
        this.gameObject.SetActive(value);

    }

    /// <summary>
    /// Marks a child screen as open, so Escape and taps are ignored until UpdateOpenChildObject
    /// clears the flag.
    /// </summary>
    public void GamesOptionsClickEvent()
    {
        isOpenChildObject = true;
        AudioManager.SharedInstance.PlayButtonClickedSound();
        GameOptionsScreen.instance.OpenSettingsScreen();
    }

    /// <summary>
    /// Same child-screen guard as the options button, and also logs a bank content event.
    /// </summary>
    public void InAppClickEvent()
    {
        isOpenChildObject = true;
        AudioManager.SharedInstance.PlayButtonClickedSound();
		InAppPurchaseScreen.instance.OpenBankScreen(true);

		AnalyticsManager.SharedInstance.TrackContentEvent ("bank",  string.Empty);
    }

    /// <summary>
    /// Teardown when the screen is left: hides the ad banner and removes the scene's animation
    /// objects.
    /// </summary>
    public void CustomDone()
    {
        MediationManager.SharedInstance.HideBanner();
        GameSceneView.instance.RemoveAnimationObjects();
    }

	/// <summary>
	/// Entry point for a chapter. postponeResponse must already hold the chapter's first response,
	/// because the last step renders it directly without a request.
	/// </summary>
	public void CustomInit(int chapterIndex = 1)
	{
        // Set auto Rotation
        GameManager.SetRotationAuto();

        // The same id is handed to EndOfChapter, so its screen knows which chapter was played.
        currentChapterId = chapterIndex;
        EndOfChapter.instance.currentChapterId = chapterIndex;

        // Resetting the tick here means the first answer request waits until at least
        // RESTAPI_MINIMUM_DELAY seconds after init.
        this.startTick = Time.fixedTime;
        this.startTick0 = this.startTick;

        // Keeps the splash background up until ShowExtraEvents has run once for the first scene.
        this.gamePlayState = GAMEPLAYSTATE_ENTERING;

        LoadingPanel.instance.EnableSplashBackground(true);

        // Both states start empty, so Anim_ClosePrevItems finds nothing to fade out on the first
        // scene.
        this.currState.Reset();
        this.prevState.Reset();

        // Initialize partial scene
        GameSceneView.instance.EnableDisable(true);
        // Each sub-view is enabled and then initialized before any scene data reaches it.
        GameSceneView.instance.CustomInit();

        GameSceneWeather.instance.EnableDisable(true);
        GameSceneWeather.instance.CustomInit();

        GamePlayPhoneCall.instance.CustomInit();
        GamePlayPhoneSMS.instance.CustomInit();

        isOpenChildObject = false;
        isTextTyping = false;

        // Setup colors
        this.mePanelHeaderBackground.color = Config.GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR;
        this.mePanelThoughtsHeaderBackground.color = Config.GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR;
        this.mePanelHeaderText.color = Config.GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR;
        this.mePanelThoughtsHeaderText.color = Config.GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR;
        TapAnimation.instance.EnableDisableObject(false);

        // Hides the panels a second time, after the sub-views have been set up.
        this.HideGamePlayUIElements();

        //Define if support for DressUp is enabled.
        if (MenuScreen.instance.isDressupEnabled)
            LoadCurrentDressing();

        // Keeps the response that is shown, so the dev-mode key in Update can dump it as JSON.
        this.tmpCurrentResponse = postponeResponse;
        SetupChapterData(postponeResponse);
	}

    /// <summary>
    /// Fetches the player's current avatar with an authenticated GET. A logged-out reply stops
    /// silently, and an error reply is reported and shown. Only a good reply goes on to load the
    /// images.
    /// </summary>
    void LoadCurrentDressing()
    {
        LoadingPanel.instance.EnableDisableObject(true);
        CSRequestHelper currentRequest = new CSRequestHelper
        {
            Uri = RestApi.getAPI_DressUp_GetItemAvatar(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        // The callback runs when the reply arrives. The first scene may already be on screen by
        // then, because CustomInit does not wait for it.
        ClientServerManager.SendServerCall<Assets.Scripts.poco.DressUpCurrentAvatar.RootObject>(currentRequest, (Assets.Scripts.poco.DressUpCurrentAvatar.RootObject response) =>
        {
            LoadingPanel.instance.EnableDisableObject(false);
            // The loading panel is hidden before these checks, so it also goes away on the early
            // returns.
            if (GameManager.instance.Response_IsLoggedOut(response))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(response))
            {
                ErrorReporting.Send(currentRequest, response.ToString());
                GameManager.instance.Response_ShowErrors("getAPI_DressUp_GetItemAvatar", response, true);
                return;
            }
            dressUpCurrent = response;
            LoadDressUpImages();
        }, true);
    }

    #region DressUpImages

    /// <summary>
    /// Collects every body and dress-up image URL, each only once, into one batch, and waits for
    /// the asset cache to have all of them.
    /// </summary>
    void LoadDressUpImages()
    {
        LoadingPanel.instance.EnableDisableObject(true);
        // Keyed by source URL, so an image used by two layers is downloaded once.
        var resourceSources = new Dictionary<string, Asset>();

        //Bodies
        foreach (Assets.Scripts.poco.DressUpCurrentAvatar.Body body in dressUpCurrent.payload.bodies)
        {
            if (resourceSources.ContainsKey(body.media.image) == false)
            {
                // Entries do not expire, and are stored under "image_" plus the URL's file name.
                // For example, a URL ending in hair.png is cached as image_hair.png.
                resourceSources.Add(body.media.image, new Asset()
                {
                    srcUrl = body.media.image,
                    isExpirable = false,
                    forceLocalFileName = "image_" + Path.GetFileName(body.media.image)
                });
            }
        }

        //Dressups
        foreach (Assets.Scripts.poco.DressUpCurrentAvatar.Dressup dressUp in dressUpCurrent.payload.dressup)
        {
            if (resourceSources.ContainsKey(dressUp.media.image) == false)
            {
                resourceSources.Add(dressUp.media.image, new Asset()
                {
                    srcUrl = dressUp.media.image,
                    isExpirable = false,
                    forceLocalFileName = "image_" + Path.GetFileName(dressUp.media.image)
                });
            }
        }

        // OnDressUpImagesLoaded receives one success flag for the whole batch.
        AssetCache.instance.EnqueueResAndWait(resourceSources, OnDressUpImagesLoaded);
    }

    /// <summary>
    /// On failure the error-retry flow calls LoadDressUpImages again, which queues the full batch
    /// once more. On success the avatar is assembled.
    /// </summary>
    private void OnDressUpImagesLoaded(bool success)
    {
        LoadingPanel.instance.EnableDisableObject(false);
        if (!success)
        {
            GameManager.instance.Response_ErrorRetry(1, this.LoadDressUpImages);
            return;
        }
        BuildAvatarObjects();
    }

    /// <summary>
    /// Every avatar layer spawned by the last build, in both holders. It is kept so the next build
    /// can destroy them first.
    /// </summary>
    private List<GameObject> spawnAvatarObjects = new List<GameObject>();

    /// <summary>
    /// The avatar is built twice, once under this holder and once under avatarImageHolder2, with
    /// identical layers.
    /// </summary>
    [SerializeField]
    private GameObject avatarImageHolder;

    [SerializeField]
    private GameObject avatarImageHolder2;

    /// <summary>
    /// Rebuilds the layered avatar from dressUpCurrent. Bodies take the lowest sibling indices and
    /// dress-up items follow them, so clothing is drawn over the body. For example, with 2 bodies
    /// and 3 dress-ups, the bodies sit at indices 0 and 1 and the dress-ups at 2, 3 and 4.
    /// </summary>
    private void BuildAvatarObjects()
    {
        // Removes the layers of any earlier build, so that repeated loads do not stack copies.
        for (int i = 0; i < spawnAvatarObjects.Count; i++)
        {
            Spawner.Destroy(spawnAvatarObjects[i]);
        }
        spawnAvatarObjects.Clear();

        //Bodies
        for (int i = 0; i < dressUpCurrent.payload.bodies.Count; i++)
        {
            // Each layer is reset to unit scale and a zero anchored position after parenting, so
            // it lines up exactly with the holder.
            GameObject dressUpItem = Spawner.Spawn("InGameAvatarElement");
            dressUpItem.transform.SetParent(this.avatarImageHolder.transform);
            dressUpItem.transform.localScale = new Vector2(1f, 1f);
            RectTransform imageRectTransform = dressUpItem.transform.GetComponent<RectTransform>();
            imageRectTransform.anchoredPosition = new Vector2(0, 0);
            // The sibling index fixes the draw order. In Unity UI, a later sibling is drawn on
            // top.
            dressUpItem.transform.SetSiblingIndex(i);
            dressUpItem.GetComponent<Image>().sprite = AssetCache.instance.LoadSprite(dressUpCurrent.payload.bodies[i].media.image);
            spawnAvatarObjects.Add(dressUpItem);

            // Second copy of the same body layer, placed in the other holder.
            dressUpItem = Spawner.Spawn("InGameAvatarElement");
            dressUpItem.transform.SetParent(this.avatarImageHolder2.transform);
            dressUpItem.transform.localScale = new Vector2(1f, 1f);
            imageRectTransform = dressUpItem.transform.GetComponent<RectTransform>();
            imageRectTransform.anchoredPosition = new Vector2(0, 0);
            dressUpItem.transform.SetSiblingIndex(i);
            dressUpItem.GetComponent<Image>().sprite = AssetCache.instance.LoadSprite(dressUpCurrent.payload.bodies[i].media.image);
            spawnAvatarObjects.Add(dressUpItem);
        }

        //Dressups
        for (int i = 0; i < dressUpCurrent.payload.dressup.Count; i++)
        {
            GameObject dressUpItem = Spawner.Spawn("InGameAvatarElement");
            dressUpItem.transform.SetParent(this.avatarImageHolder.transform);
            dressUpItem.transform.localScale = new Vector2(1f, 1f);
            RectTransform imageRectTransform = dressUpItem.transform.GetComponent<RectTransform>();
            imageRectTransform.anchoredPosition = new Vector2(0, 0);
            // The offset of bodies.Count keeps every dress-up item above all the body layers.
            dressUpItem.transform.SetSiblingIndex(i + dressUpCurrent.payload.bodies.Count);
            dressUpItem.GetComponent<Image>().sprite = AssetCache.instance.LoadSprite(dressUpCurrent.payload.dressup[i].media.image);
            spawnAvatarObjects.Add(dressUpItem);

            dressUpItem = Spawner.Spawn("InGameAvatarElement");
            dressUpItem.transform.SetParent(this.avatarImageHolder2.transform);
            dressUpItem.transform.localScale = new Vector2(1f, 1f);
            imageRectTransform = dressUpItem.transform.GetComponent<RectTransform>();
            imageRectTransform.anchoredPosition = new Vector2(0, 0);
            dressUpItem.transform.SetSiblingIndex(i + dressUpCurrent.payload.bodies.Count);
            dressUpItem.GetComponent<Image>().sprite = AssetCache.instance.LoadSprite(dressUpCurrent.payload.dressup[i].media.image);
            spawnAvatarObjects.Add(dressUpItem);
        }
    }
    #endregion

    /// <summary>
    /// Snapshots the current scene into prevState and clears currState. This must run before the
    /// new plan is parsed, or the fade-out logic would compare the new scene against itself.
    /// </summary>
    public void StartAdding()
    {
        // Save copy from Current state
        this.currState.CopyTo(this.prevState);

        // Reset currentState
        this.currState.Reset();
    }

    /// <summary>
    /// Plays the scene and weather transitions, switches the phone overlays as the SMS and call
    /// modes change, and then shows the bubbles after the longest transition.
    /// </summary>
    public void Anim_ApplyNewView()
    {
        // Compute delay of animations
        float t = 0;
        // Each sub-view returns how long its transition takes. The bubbles wait for the longer of
        // the two.
        t = GameSceneView.instance.Anim_ApplyNewSceneView();
        t = Math.Max(t, GameSceneWeather.instance.Anim_ApplyNewSceneView());

        // The SMS history is kept only while the same NPC stays in the conversation. A zero id or
        // a different id empties it.
        if (currState.npc_id == 0 || currState.npc_id != prevState.npc_id)
        {
            GamePlayPhoneSMS.instance.ClearMessagesContainer();
        }

        // The phone slides in or out only on a mode change. Two SMS scenes in a row leave the
        // phone where it is.
        if (prevState.isSMSMode == false && currState.isSMSMode)
        {
            GamePlayPhoneSMS.instance.ShowPhoneInAnim(currState.npc_id);
        }
        if (prevState.isSMSMode && currState.isSMSMode == false)
        {
            GamePlayPhoneSMS.instance.HidePhoneOutAnim();
        }

        if (prevState.isCallMode == false && currState.isCallMode)
        {
            GamePlayPhoneCall.instance.ShowPhoneInAnim();
        }
        if (prevState.isCallMode && currState.isCallMode == false)
        {
            GamePlayPhoneCall.instance.HidePhoneOutAnim();
        }

        // Show scene dialogues
        if (t > 0)
        {
            // Invoke by name runs the method after t seconds. A zero duration shows the bubbles in
            // the same frame.
            this.Invoke("Anim_ApplyBubblesShow", t);
        }
        else
        {
            this.Anim_ApplyBubblesShow();
        }
    }

    /// <summary>
    /// Ends the typing state, so the next tap advances instead of skipping. It also schedules the
    /// tap hint 3 seconds later, unless a new scene or a tap cancels it first.
    /// </summary>
    public void OnTypeTextCompleted()
    {
        isTextTyping = false;
        GameSceneView.instance.StopSpeakAnimation();
        this.Invoke("EnableTapHelper", 3);
    }

    

    /// <summary>
    /// Activates and fades in each bubble the current state asks for, and starts typing its text.
    /// Once the longest fade has finished, taps are allowed again through SetAllowClicksTrue.
    /// </summary>
    private void Anim_ApplyBubblesShow()
    {
        float tMax = 0;

        // NARRATIVE
        if (this.currState.sceneHasNarrative)
        {
            // The panel is activated before the typer check, because an inactive panel would make
            // isActiveAndEnabled false.
            this.EnableDisableNarrative(true);
            if (textNarrativeTextTyper.isActiveAndEnabled)
            {
                this.textNarrativeTextTyper.TypeText(this.currState.text, -1f);
            }
                // If a scene has more than one typed bubble, the bubble set up last here becomes
                // the one that a tap skips.
                currentTextTyping = textNarrativeTextTyper;
                isTextTyping = true;
            this.narrativePanel.alpha = 0f;
            this.narrativePanel.DOFade(1f, TIME_BUBBLE_FADEIN);
            tMax = Math.Max(tMax, TIME_BUBBLE_FADEIN);
        }
        // NPC
        if (this.currState.sceneHasNPC)
        {
            // In SMS mode the NPC line goes into the phone message list as a coroutine, and the
            // NPC panel stays hidden.
            if (this.currState.isSMSMode)
            {
                StartCoroutine(GamePlayPhoneSMS.instance.SetupNPC(currState));
            }
            else
            {
                this.EnableDisableNPCPanel(true);
                this.npcPanel.alpha = 0f;
                this.npcPanel.DOFade(1f, TIME_BUBBLE_FADEIN);
                this.textNPCHeader.text = this.currState.headerText;
                if (textNPCMiddleTextTyper.isActiveAndEnabled)
                {
                    this.textNPCMiddleTextTyper.TypeText(this.currState.text, -1f);
                }
                currentTextTyping = textNPCMiddleTextTyper;
                isTextTyping = true;
                tMax = Math.Max(tMax, TIME_BUBBLE_FADEIN);
            }
        }

        // ME
        if (this.currState.sceneHasMe)
        {
            if (this.currState.isSMSMode)
            {
                StartCoroutine(GamePlayPhoneSMS.instance.SetupMe(currState.headerText, currState.text));
            }
            else
            {
                this.EnableDisableMePanel(true);
                if (mePanelTextTyper.isActiveAndEnabled)
                {
                    this.mePanelTextTyper.TypeText(this.currState.text, -1f);
                }
                currentTextTyping = mePanelTextTyper;
                isTextTyping = true;
                this.mePanelHeaderText.text = this.currState.headerText;

                this.mePanel.alpha = 0f;
                this.mePanel.DOFade(1f, TIME_BUBBLE_FADEIN);
                tMax = Math.Max(tMax, TIME_BUBBLE_FADEIN);

                // With dress-up on, both "me" name labels are hidden. Without it, the text columns
                // get a 20-pixel left padding instead.
                if (MenuScreen.instance.isDressupEnabled)
                {
                    this.mePanelHeaderBackground.gameObject.SetActive(false);
                    this.mePanelThoughtsHeaderBackground.gameObject.SetActive(false);
                }
                else
                {
                    this.mePanelThoughtsText.transform.parent.GetComponent<VerticalLayoutGroup>().padding.left = 20;
                    this.mePanelText.transform.parent.GetComponent<VerticalLayoutGroup>().padding.left = 20;
                }
            }
        }
        // ME Thoughts
        if (this.currState.sceneHasMeThoughts)
        {
            this.EnableDisableMePanelThoughts(true);
            if (mePanelThoughtsTextTyper.isActiveAndEnabled)
            {
                this.mePanelThoughtsTextTyper.TypeText(this.currState.text, -1f);
            }
            currentTextTyping = mePanelThoughtsTextTyper;
            isTextTyping = true;
            this.mePanelThoughtsHeaderText.text = this.currState.headerText;

            this.mePanelThoughts.alpha = 0f;
            this.mePanelThoughts.DOFade(1f, TIME_BUBBLE_FADEIN);
            tMax = Math.Max(tMax, TIME_BUBBLE_FADEIN);
        }

        // ANSWERS
        if (this.currState.sceneHasAnswers)
        {
            // Fills the answer slots from the state lists. For example, 3 answers show slots 0 to
            // 2 with their texts, and slots 3 to 7 are hidden.
            this.EnableDisableAnswersPanel(true);
            int i;
            for (i = 0; i < this.currState.answerTexts.Count; i++)
            {
                this.answerObj[i].gameObject.SetActive(true);
                this.answerObjText[i].text = this.currState.answerTexts[i];
            }
            for (; i < 8; i++)
            {
                this.answerObj[i].SetActive(false);
            }

            this.answersPanel.alpha = 0f;
            this.answersPanel.DOFade(1f, TIME_BUBBLE_FADEIN);
            tMax = Math.Max(tMax, TIME_BUBBLE_FADEIN);
        }

        // INPUT
        if (this.currState.sceneHasInputPanel)
        {
            this.EnableDisableInputBox(true);
            this.inputBoxPanel.alpha = 0f;
            this.inputBoxPanel.DOFade(1f, TIME_BUBBLE_FADEIN);
            tMax = Math.Max(tMax, TIME_BUBBLE_FADEIN);
        }

        // At least one fade time is always waited, even for a scene with no bubbles, before taps
        // are accepted.
        if (tMax < TIME_BUBBLE_FADEIN)
        {
            tMax = TIME_BUBBLE_FADEIN;
        }

        // This is the only place in the bubble display that turns nextEnabled back on.
        this.Invoke("SetAllowClicksTrue", tMax);
    }
    
    
    /// <summary>
    /// Time.fixedTime of the last answer request, or of CustomInit. SendDelayedChapterAnswer
    /// measures the minimum spacing from it.
    /// </summary>
    private float startTick=0;
    private float startTick0 = 0;

    /// <summary>
    /// Public hand-off slot. The first response of a chapter is placed here before CustomInit runs.
    /// </summary>
    public ChapterDataResponse.RootObject postponeResponse;

    // Last answer selected
    private int answerSelected;

    /// <summary>
    /// Returns true only when the response can be rendered. The checks run in order: logged out,
    /// out of play points, then server errors. Each failing branch hides the loading panel and
    /// returns false.
    /// </summary>
    private bool ParseResponse(ChapterDataResponse.RootObject response)
    {
        if (GameManager.instance.Response_IsLoggedOut(response))
        {
            LoadingPanel.instance.EnableDisableObject(false);
            return false;
        }

        // A bank event means play points ran out. The popup returns the player to the desktop, and
        // button result 1 also opens the bank.
        if (this.Response_OutOfPAPoints(response))
        {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE", false), LocalizationManager.SharedInstance.GetValueForKey("ERROR_OUT_OF_PA", false), (int btnResult) =>
            {
                GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
                if (btnResult == 1)
                {
                    MenuScreen.instance.BankClickEvent();
                }
            }, false, true);
            LoadingPanel.instance.EnableDisableObject(false);
            return false;
        }

        // An error reply leaves the current scene on screen. nextEnabled is restored so the player
        // can tap again and resend the same answer.
        if (GameManager.instance.Response_HasErrors(response))
        {
            GameManager.instance.Response_ShowErrors("ParseResponse", response, false);
            LoadingPanel.instance.EnableDisableObject(false);

            this.nextEnabled = true;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Clears nextEnabled at once, so that repeated taps during the wait do not send twice. The
    /// request is then held back until RESTAPI_MINIMUM_DELAY has passed since startTick. For
    /// example, if startTick is 10.0 and the tap comes at 10.3, the request is invoked 0.7 seconds
    /// later.
    /// </summary>
    private void SendDelayedChapterAnswer()
    {
        this.nextEnabled = false;

        LoadingPanel.instance.EnableDisableObject(true);
        // Time.fixedTime is the fixed-timestep clock, so the difference is measured in game
        // seconds.
        float deltaTick = Time.fixedTime - this.startTick;
        if (deltaTick < RESTAPI_MINIMUM_DELAY)
        {
            this.Invoke("_PutChapterAnswer", RESTAPI_MINIMUM_DELAY - deltaTick);
        }
        else
        {
            this._PutChapterAnswer();
        }
    }

    /// <summary>
    /// Sends the chosen answer number with PUT, plus the typed text when the scene had an input
    /// box. The reply is parsed into the next scene.
    /// </summary>
    private void _PutChapterAnswer()
    {
        LoadingPanel.instance.EnableDisableObject(true);
        string body = string.Empty;
        string answerSerialized = string.Empty;
        // The timer restarts at the moment of sending, so the minimum delay for the next answer
        // counts from this request.
        startTick = Time.fixedTime;
        // Only input scenes send a body. Other answers go out with an empty body string and carry
        // just the answer number in the URI.
        if (currState.sceneHasInputPanel)
        {

            // Serializing the text as JSON quotes and escapes it. For example, the input abc gives
            // the body { "inputs": { "1": "abc"} }.
            answerSerialized = JsonConvert.SerializeObject(ReadDialogInputFieldText(), Newtonsoft.Json.Formatting.None);
            // answer is string
            body = "{ \"inputs\": { \"1\": " + answerSerialized + "} }";
        }

        // The second URI argument is true when the configured npcType is "animated".
        CSRequestHelper currentRequest = new CSRequestHelper
        {
            Uri = RestApi.getAPI_ChapterAnswer(this.answerSelected, Config.GetConfigString("npcType").Equals("animated")),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            BodyString = body
        };

        // The reply is read as a raw string and parsed here. Any exception while parsing or
        // rendering is reported together with the raw reply; as after an error reply, the loading
        // panel goes and nextEnabled is restored, so a tap resends the answer.
        ClientServerManager.SendServerCall<String>(currentRequest, (String response) =>
        {
            try
            {
                // Kept in tmpCurrentResponse before validation, so the dev-mode dump in Update
                // shows even a rejected reply.
                tmpCurrentResponse = JsonUtility.FromJson<ChapterDataResponse.RootObject>(response);

                // The loading panel stays up until the new scene has been set up. The failure
                // branches in ParseResponse hide it themselves.
                if (this.ParseResponse(tmpCurrentResponse))
                {
                    this.SetupChapterData(tmpCurrentResponse);
                    LoadingPanel.instance.EnableDisableObject(false);
                }
            }
            catch(Exception e)
            {
                ErrorReporting.Send(currentRequest, response, e.ToString());
                LoadingPanel.instance.EnableDisableObject(false);
                this.nextEnabled = true;
            }
        }, true);
    }

    /// <summary>
    /// Slides the event image frame down by its own height over the fade time, then slides it back
    /// to 0 starting 2.5 seconds into the sequence.
    /// </summary>
    private void LaunchEventImageFrameAnim()
    {
        RectTransform eventImageFrameT = eventImageFrame.GetComponent<RectTransform>();

        Sequence s = DOTween.Sequence();
        // setup frame movements
        s.Insert(0, eventImageFrame.transform.DOLocalMoveY(-eventImageFrameT.rect.height, TIME_BUBBLE_FADEOUT));
        s.Insert(2.5f, eventImageFrame.transform.DOLocalMoveY(0, TIME_BUBBLE_FADEOUT));
    }

    /// <summary>
    /// Turns one chapter response into a scene. It snapshots the old state, handles end of chapter,
    /// registers the characters, fades out the old bubbles, then shows the new elements and runs
    /// the plan's side events. ShowElements may run one fade time later, but ShowExtraEvents always
    /// runs at once.
    /// </summary>
    private void SetupChapterData(ChapterDataResponse.RootObject response)
    {
        // All three state holders snapshot together, so each can animate its own differences.
        GameSceneView.instance.StartAdding();
        GameSceneWeather.instance.StartAdding();

        // Start add objects
        this.StartAdding();

        // Parse answers and show continue

        if (this.devMode_forceEndOfChapter || (response.payload.events != null && response.payload.events.chapter != null && response.payload.events.chapter.state != null))
        {
            // Dev switch: goes to the end-of-chapter view with no next chapter, whatever the
            // server sent.
            if (this.devMode_forceEndOfChapter)
            {
                // -1 marks that there is no next chapter. EndOfChapter reads this value.
                EndOfChapter.instance.nextChapterValue = -1;
                EndOfChapter.instance.EnableDelayed();
                GameSceneView.instance.CleanForEndOfChapter();
                GameSceneWeather.instance.CleanForEndOfChapter();
                // End of chapter still fades out the old bubbles and plays the cleared view. Taps
                // are then disabled, so only the end-of-chapter UI reacts.
                float t1 = this.Anim_ClosePrevItems();
                if (t1 > 0)
                {
                    this.Invoke("Anim_ApplyNewView", t1);
                }
                else
                {
                    this.Anim_ApplyNewView();
                }
                this.nextEnabled = false;
                this.clicksAnywhereEnabled = false;

                return;
            }

            // Any chapter state other than "completed" falls through and is rendered as a normal
            // scene.
            if (response.payload.events.chapter.state.Equals("completed"))
            {
                // For example, a next value of 42 sends 42 to EndOfChapter, and a null next sends
                // -1.
                if (response.payload.events.chapter.next == null)
                {
                    EndOfChapter.instance.nextChapterValue = -1;
                }
                else
                {
                    EndOfChapter.instance.nextChapterValue = (int)response.payload.events.chapter.next;
                }

                EndOfChapter.instance.EnableDelayed();
                AnalyticsManager.SharedInstance.TrackContentEvent("end_of_chapter", "End Of Chapter {" + currentChapterId + "}");

                GameSceneView.instance.CleanForEndOfChapter();
                GameSceneWeather.instance.CleanForEndOfChapter();
                float t2 = this.Anim_ClosePrevItems();
                if (t2 > 0)
                {
                    this.Invoke("Anim_ApplyNewView", t2);
                }
                else
                {
                    this.Anim_ApplyNewView();
                }
                this.nextEnabled = false;
                this.clicksAnywhereEnabled = false;

                return;
            }

        }
        
        // By default a plain tap sends answer 1. OnAnswerButton replaces it with the chosen
        // 1-based index.
        this.answerSelected = 1;

        //Print errors. May be will be used.
        if (response.errors.Count > 0)
        {
            for (int i = 0; i < response.errors.Count; i++)
            {
                InfoPanel.instance.ShowErrorMessage("error[" + i + "]=" + response.errors[i]);
            }
        }

        // Stored before ShowElements and ShowExtraEvents run, because both read the plan from this
        // field.
        this.chapterData = response;

        // Setup background
        if ((this.chapterData.payload.place != null) && (this.chapterData.payload.place.token != null))
        {
            GameSceneView.instance.SetBackground(AssetCache.instance.LoadSprite(this.chapterData.payload.place.token));
        }

        // Clean all elements
        GameSceneView.instance.SetNumberOfCharacters(0);

        // Setup plan
        for (int i = 0; i < this.chapterData.payload.plan.elements.Count; i++)
        {
            // This first pass only registers characters with the scene view. Each element's texts
            // are compacted here first, so later reads see them in order.
            ChapterDataResponse.Element el = this.chapterData.payload.plan.elements[i];
            this.SortAndCleanTextsArray(el.texts);

            // An element with a media token but an empty image gets a character entry with no
            // sprite. An element with an image uses its named animation when one is given, and
            // otherwise a sprite loaded from the token.
            if ((el.media != null) && (el.media.token != null))
            {
                if ((el.media.image == null) || (el.media.image.Length == 0))
                {
                    GameSceneView.instance.AddCharacterImage(el.name, el.npc_id, null);
                }
                else
                {
                    if ((el.animation != null) && (el.animation.name != null))
                    {
                        GameSceneView.instance.AddCharacterAnimation(el.name, el.npc_id, el.animation.name);
                    }
                    else
                    {
                        GameSceneView.instance.AddCharacterImage(el.name, el.npc_id, AssetCache.instance.LoadSprite(el.media.token));
                    }
                }
            }
        }

        // Cancels a pending tap hint from the previous scene, so it does not appear over the new
        // one.
        this.CancelInvoke("EnableTapHelper");
        TapAnimation.instance.EnableDisableObject(false);

        // Animate close old items
        float t = this.Anim_ClosePrevItems();
        // When something is fading out, the new elements appear only after the fade time.
        // Otherwise they appear in the same frame.
        if (t > 0)
        {
            this.Invoke("ShowElements", t);
        }
        else
        {
            this.ShowElements();
        }

        // Runs at once, regardless of the delay before ShowElements, so images, sounds and
        // vibrations start as the scene changes.
        this.ShowExtraEvents();
    }

    /// <summary>
    /// Handles the plan's side events: image popups, Android vibration patterns and sounds. It also
    /// ends the entering phase the first time it runs.
    /// </summary>
    private void ShowExtraEvents()
    {
        // Stop if previous state has sound and actual does not.
        if (this.prevState.hasSoundEvent && (currState.hasSoundEvent == false))
        {
            // When called from SetupChapterData, currState has just been reset, so any sound left
            // from the previous scene is stopped here.
            AudioManager.SharedInstance.StopAssetCacheSound();
        }

        for (int i = 0; i < this.chapterData.payload.plan.events.Count; i++)
        {
            ChapterDataResponse.PlanEvent pe = this.chapterData.payload.plan.events[i];
            if (pe.name != null)
            {
                // The image is fetched into the asset cache under its URL key. Once it is there,
                // it is shown with the frame animation and a content event is logged.
                if (pe.name.Equals("image"))
                {
                    // pe is declared inside the loop body, so each callback keeps its own event.
                    AssetCache.instance.EnqueueOneResAndWait(Utils.UrlAsKey(pe.file), pe.file, (bool success) =>
                    {
                        if (!success)
                        {
                            // On a download failure the retry runs ShowExtraEvents again in full,
                            // which also repeats the vibrations and sounds of this plan.
                            GameManager.instance.Response_ErrorRetry(1, () =>
                            {
                                this.ShowExtraEvents();
                            });
      return;
                        }

                        this.EnableDisableEventImage(true);
                        var s = AssetCache.instance.LoadSprite(Utils.UrlAsKey(pe.file));

                        // Keeps the frame at the picture's proportions. For example, an 800 by 600
                        // image gives an aspect ratio of about 1.333.
                        eventImageRatio.aspectRatio = ((float)s.texture.width / (float)s.texture.height);
                        this.eventImage.sprite = s;

                        // The frame animation starts one fade time after the image is shown.
                        Invoke("LaunchEventImageFrameAnim", TIME_BUBBLE_FADEOUT);

                        AnalyticsManager.SharedInstance.TrackContentEvent("picture_unlocked", string.Empty);

                    }, false);

                }

                if (pe.name.Equals("vibrate"))
                {
                    VibrateByPlanEvent(pe);
                }

                if (pe.name.Equals("sound"))
                {
                    // Flagged before the download finishes, so the next scene knows a sound was
                    // started.
                    currState.hasSoundEvent = true;
                    // A failed sound download is skipped without a retry, and the scene goes on
                    // silently.
                    AssetCache.instance.EnqueueOneResAndWait(Utils.UrlAsKey(pe.file), pe.file, (bool success) =>
                    {
                        if (success)
                        {
                            AudioManager.SharedInstance.PlayAssetCacheSound(Utils.UrlAsKey(pe.file));
                        }
                    }, false);
                }
            }
        }
        // Only the first scene after CustomInit removes the splash background.
        if (gamePlayState == GAMEPLAYSTATE_ENTERING)
        {
            gamePlayState = GAMEPLAYSTATE_NORMAL;
            LoadingPanel.instance.EnableSplashBackground(false);
        }
    }

    /// <summary>
    /// Builds an Android vibration pattern: an initial wait of 0, then each parameter as a
    /// vibration in milliseconds followed by a fixed 25 ms pause. For example, parameters "200" and
    /// "100" give the pattern 0, 200, 25, 100, 25.
    /// </summary>
    private void VibrateByPlanEvent(ChapterDataResponse.PlanEvent pe)
    {
        // Two slots per parameter plus the leading wait. No parameters gives a pattern of just 0.
        long[] pattern = new long[pe.parameters.Count * 2 + 1];

        pattern[0] = 0;
        for (int i = 0; i < pe.parameters.Count; i++)
        {
            pattern[(1 + i * 2)] = int.Parse(pe.parameters[i]);
            // int.Parse throws on a parameter that is not a whole number.
            pattern[(2 + i * 2)] = 25;
        }
        MMVibrationManager.AndroidVibrate(pattern);
    }

    // Plan is draw
    private void ShowElements()
    {
        // Taps are allowed by default. The input and answer branches below turn them off again for
        // their scenes.
        this.clicksAnywhereEnabled = true;

        // Only functions whose method is "weather" are handled. Other methods are ignored.
        if (this.chapterData.payload.plan.functions.Count > 0)
        {
            for (int i = 0; i < this.chapterData.payload.plan.functions.Count; i++)
            {
                ChapterDataResponse.Function f = this.chapterData.payload.plan.functions[i];
                if (f.method.Equals("weather"))
                {
                    GameSceneWeather.instance.SetWeather(f);
                }
            }
        }

        // Parse plan->filters
        if (this.chapterData.payload.plan.filters.Count > 0)
        {
            // Each known filter name turns on its effect independently, so several filters can
            // apply to one scene.
            if (this.chapterData.payload.plan.filters.Contains("black"))
            {
                GameSceneView.instance.SetFilter_Black();
            }
            if (this.chapterData.payload.plan.filters.Contains("black-and-white"))
            {
                GameSceneView.instance.SetFilter_Grayscale();
            }
            if (this.chapterData.payload.plan.filters.Contains("blood"))
            {
                GameSceneView.instance.SetFilter_Blood();
            }
            if (this.chapterData.payload.plan.filters.Contains("flashback"))
            {
                GameSceneView.instance.SetFilter_Flashback();
            }
            if (this.chapterData.payload.plan.filters.Contains("blur"))
            {
                GameSceneView.instance.SetFilter_Blur();
            }
            if (this.chapterData.payload.plan.filters.Contains("trauma"))
            {
                GameSceneView.instance.SetFilter_Trauma();
            }
            if (this.chapterData.payload.plan.filters.Contains("drunk"))
            {
                GameSceneView.instance.SetFilter_Drunk();
            }
            if (this.chapterData.payload.plan.filters.Contains("thoughts"))
            {
                GameSceneView.instance.SetFilter_Thought();
            }
        }

        // Parse plan->modes
        if (this.chapterData.payload.plan.modes.Contains("sms"))
        {
            // The mode flags are set before the elements are read, because the "me" and answer
            // branches choose the SMS path from them.
            this.currState.isSMSMode = true;
        }
        if (this.chapterData.payload.plan.modes.Contains("call"))
        {
            this.currState.isCallMode = true;
        }

        if (this.currState.isSMSMode)
        {
            // Old SMS answer buttons are removed before new ones may be set up.
            GamePlayPhoneSMS.instance.ClearAnswers();
        }


        // Anim_ApplyNewView compares this id with the previous scene's to decide whether to keep
        // the SMS history.
        this.currState.npc_id = this.chapterData.payload.plan.npc_id;
        for (int i = 0; i < this.chapterData.payload.plan.elements.Count; i++)
        {
            ChapterDataResponse.Element el = this.chapterData.payload.plan.elements[i];

            // Only elements marked as speaker produce a bubble. Non-speaker elements appear only
            // as characters in the scene.
            if (el.type.Equals("me"))
            {
                // SHOW ME
                if (el.speaker)
                {
                    // An input label turns the scene into a text prompt, such as asking for a
                    // name. It takes priority over any text or answers the element has.
                    ChapterDataResponse.InputLabel il = this.GetElementInputLabel(el);
                    if (il != null)
                    {
                        //  SHOW INPUT (NAME)
                        this.currState.sceneHasInputPanel = true;
                        // The field is cleared and the server's placeholder is shown.
                        // ReadDialogInputFieldText falls back to that placeholder if nothing is
                        // typed.
                        this.textAskDialogInputField.text = string.Empty;
                        this.textAskDialogInputPlaceholder.text = il.placeholder;
                        // The prompt is answered through OnInputDataOK, not by tapping anywhere.
                        this.clicksAnywhereEnabled = false;
                    }
                    else
                    {
                        // After compacting, a single remaining text is a plain line. A second text
                        // means the element is a set of answer choices.
                        if (el.texts.a2.text == null)
                        {
                            //  ME OR THOUGHTS
                            if (this.chapterData.payload.plan.filters.Contains("thoughts"))
                            {
                                // THOUGHTS
                                this.currState.text = el.texts.a1.text;
                                this.currState.headerText = el.name_alias;
                                this.currState.sceneHasMeThoughts = true;
                            }
                            else
                            {
                                // ME
                                this.currState.text = el.texts.a1.text;
                                this.currState.headerText = el.name_alias;
                                this.currState.sceneHasMe = true;
                            }
                        }
                        else
                        {
                            // Setup answers
                            this.clicksAnywhereEnabled = false;
                            // In SMS mode the choices go into the phone UI. Otherwise they go into
                            // the on-screen answer panel.
                            if (this.currState.isSMSMode)
                            {
                                GamePlayPhoneSMS.instance.SetupAnswers(el);
                            }
                            else
                            {
                                this.SetupAnswers(el);
                            }
                        }
                    }
                }
                // END SHOW ME
            }
            else if (el.type.Equals("narrative"))
            {
                // SHOW NARRATIVE
                if (el.speaker)
                {
                    Debug.Log(el.DebugLog());
                    this.SetupNarrative(el);
                }
            }
            else if (el.type.Equals("npc"))
            {
                if (el.speaker)
                {
                    Debug.Log(el.DebugLog());
                    this.SetupNPC(el);
                }
            }
            else
            {
                // UNKOWN
            }
        }

        // Phone scenes hide all scene characters, so the phone overlay stands alone.
        if (this.currState.isCallMode || this.currState.isSMSMode)
        {
            GameSceneView.instance.ForceNoCharacters();
        }

        // Runs only after the state has been fully built, because the bubble display reads the
        // flags and texts set above.
        this.Anim_ApplyNewView();
    }

    /// <summary>
    /// Fades out every panel the previous scene used. It returns TIME_BUBBLE_FADEOUT if anything
    /// faded and 0 if nothing did.
    /// </summary>
    private float Anim_ClosePrevItems()
    {
        // The event image is hidden at once, with no fade.
        EnableDisableEventImage(false);

        float t = 0;
        if (this.prevState.sceneHasNarrative)
        {
            // The panel is deactivated after its fade only if the new scene does not use it again.
            // By then currState is filled, so a reused panel stays active and fades back in.
            this.narrativePanel.DOFade(0f, TIME_BUBBLE_FADEOUT).OnComplete(() =>
            {
                if (!this.currState.sceneHasNarrative)
                {
                    this.EnableDisableNarrative(false);
                }
            });
            t = TIME_BUBBLE_FADEOUT;
        }
        // Bubbles that were shown inside the SMS phone never used these panels, so there is
        // nothing here to fade for them.
        if (this.prevState.sceneHasNPC && this.prevState.isSMSMode == false)
        {
            this.npcPanel.DOFade(0f, TIME_BUBBLE_FADEOUT).OnComplete(() =>
            {
                if (!this.currState.sceneHasNPC)
                {
                    this.EnableDisableNPCPanel(false);
                }
            });
            t = TIME_BUBBLE_FADEOUT;
        }
        if (this.prevState.sceneHasMe && this.prevState.isSMSMode == false)
        {
            this.mePanel.DOFade(0f, TIME_BUBBLE_FADEOUT).OnComplete(() =>
            {
                if (!this.currState.sceneHasMe)
                {
                    this.EnableDisableMePanel(false);
                }
            });
            t = TIME_BUBBLE_FADEOUT;
        }
        if (this.prevState.sceneHasMeThoughts)
        {
            this.mePanelThoughts.DOFade(0f, TIME_BUBBLE_FADEOUT).OnComplete(() =>
            {
                if (!this.currState.sceneHasMeThoughts)
                {
                    this.EnableDisableMePanelThoughts(false);
                }
            });
            t = TIME_BUBBLE_FADEOUT;
        }
        if (this.prevState.sceneHasAnswers)
        {
            this.answersPanel.DOFade(0f, TIME_BUBBLE_FADEOUT).OnComplete(() =>
            {
                if (!this.currState.sceneHasAnswers)
                {
                    this.EnableDisableAnswersPanel(false);
                }
            });
            t = TIME_BUBBLE_FADEOUT;
        }
        if (this.prevState.sceneHasInputPanel)
        {
            this.inputBoxPanel.DOFade(0f, TIME_BUBBLE_FADEOUT).OnComplete(() =>
            {
                if (!this.currState.sceneHasInputPanel)
                {
                    this.EnableDisableInputBox(false);
                }
            });
            t = TIME_BUBBLE_FADEOUT;
        }

        // Every branch sets the same value, so several panels fading together still take one fade
        // time.
        return t;
    }

    /// <summary>
    /// Invoked after the bubbles fade in. This re-opens input for the next answer.
    /// </summary>
    private void SetAllowClicksTrue()
    {
        this.nextEnabled = true;
    }

    /// <summary>
    /// Shows the tap hint animation. It is scheduled 3 seconds after typing ends and cancelled by a
    /// tap or a new scene.
    /// </summary>
    private void EnableTapHelper()
    {
        TapAnimation.instance.EnableDisableObject(true);
    }

    /// <summary>
    /// Marks the scene as having on-screen answers and copies the choices into the state lists.
    /// </summary>
    private void SetupAnswers(ChapterDataResponse.Element el)
    {
        this.currState.sceneHasAnswers = true;
        this.BuildAnswersArray(el);
    }


    /// <summary>
    /// Joins a0 to a10 in order, with no separator, skipping null entries. For example, a1 "Hi "
    /// and a2 "there" give "Hi there".
    /// </summary>
    private string ReadBuildTextFromElement(ChapterDataResponse.Element el)
    {
        string txt = String.Empty;
        if (el.texts.a0 != null && el.texts.a0.text != null)
        {
            txt += el.texts.a0.text;
        }
        if (el.texts.a1 != null && el.texts.a1.text != null)
        {
            txt += el.texts.a1.text;
        }

        if (el.texts.a2 != null && el.texts.a2.text != null)
        {
            txt += el.texts.a2.text;
        }

        if (el.texts.a3 != null && el.texts.a3.text != null)
        {
            txt += el.texts.a3.text;
        }

        if (el.texts.a4 != null && el.texts.a4.text != null)
        {
            txt += el.texts.a4.text;
        }

        if (el.texts.a5 != null && el.texts.a5.text != null)
        {
            txt += el.texts.a5.text;
        }

        if (el.texts.a6 != null && el.texts.a6.text != null)
        {
            txt += el.texts.a6.text;
        }

        if (el.texts.a7 != null && el.texts.a7.text != null)
        {
            txt += el.texts.a7.text;
        }

        if (el.texts.a8 != null && el.texts.a8.text != null)
        {
            txt += el.texts.a8.text;
        }

        if (el.texts.a9 != null && el.texts.a9.text != null)
        {
            txt += el.texts.a9.text;
        }

        if (el.texts.a10 != null && el.texts.a10.text != null)
        {
            txt += el.texts.a10.text;
        }

        return txt;
    }

    /// <summary>
    /// Narrative shows every text of the element joined together as one bubble.
    /// </summary>
    private void SetupNarrative(ChapterDataResponse.Element el)
    {
        this.currState.sceneHasNarrative = true;
        this.currState.text = ReadBuildTextFromElement(el);
    }

    /// <summary>
    /// Fills the state for an NPC line and sets up the scene view: focus, optional zoom, hiding for
    /// off-screen voices, face, and a gender-coloured name label.
    /// </summary>
    private void SetupNPC(ChapterDataResponse.Element el)
    {
        this.currState.sceneHasNPC = true;
        this.currState.headerText = el.name_alias;
        // An empty alias falls back to the element's name for the label.
        if (this.currState.headerText == null || this.currState.headerText.Length == 0)
        {
            this.currState.headerText = el.name;
        }
        this.currState.text = ReadBuildTextFromElement(el);
        this.currState.gender = el.gender;

        GameSceneView.instance.SetFocusOn(el.name);

        // The scene view is addressed by element name, the same key used when the character was
        // added.
        if (el.zoom)
        {
            GameSceneView.instance.SetZoomInCharacter(el.name);
        }
        // Hidden or voice-only speakers remove the character from view. The voice triangle on the
        // bubble then shows who is speaking.
        if (el.face.Equals("hide") || el.face.Equals("voice"))
        {
            GameSceneView.instance.SetHideCharacter(el.name);
            this.imageNPCVoiceTriangle.enabled = true;
        }
        else
        {
            this.imageNPCVoiceTriangle.enabled = false;
        }

        // The face value, including "hide" and "voice", is also passed on to the scene view.
        GameSceneView.instance.SetFace(el.face);

        // Only "male" and "female" change the label colours. Any other value keeps the colours
        // from the previous NPC.
        if (el.gender.Equals("male"))
        {
            imageNPCHeaderBackground.color = Config.GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR;
            textNPCHeader.color = Config.GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR;
        }
        if (el.gender.Equals("female"))
        {
            imageNPCHeaderBackground.color = Config.GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR;
            textNPCHeader.color = Config.GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR;
        }
    }

    /// <summary>
    /// Rebuilds the answer lists from the element's text slots, starting at a1. Each text goes in
    /// together with its value at the same index.
    /// </summary>
    private void BuildAnswersArray(ChapterDataResponse.Element el)
    {
        // Both lists are cleared together, so each index refers to the same answer in both.
        this.currState.answerTexts.Clear();
        this.currState.answerTextsValue.Clear();

        if (el.texts.a1 != null && el.texts.a1.text != null)
        {
            this.currState.answerTexts.Add(el.texts.a1.text);
            this.currState.answerTextsValue.Add(el.texts.a1.value);
        }
        if (el.texts.a2 != null && el.texts.a2.text != null)
        {
            this.currState.answerTexts.Add(el.texts.a2.text);
            this.currState.answerTextsValue.Add(el.texts.a2.value);
        }
        if (el.texts.a3 != null && el.texts.a3.text != null)
        {
            this.currState.answerTexts.Add(el.texts.a3.text);
            this.currState.answerTextsValue.Add(el.texts.a3.value);
        }
        if (el.texts.a4 != null && el.texts.a4.text != null)
        {
            this.currState.answerTexts.Add(el.texts.a4.text);
            this.currState.answerTextsValue.Add(el.texts.a4.value);
        }
        if (el.texts.a5 != null && el.texts.a5.text != null)
        {
            this.currState.answerTexts.Add(el.texts.a5.text);
            this.currState.answerTextsValue.Add(el.texts.a5.value);
        }
        if (el.texts.a6 != null && el.texts.a6.text != null)
        {
            this.currState.answerTexts.Add(el.texts.a6.text);
            this.currState.answerTextsValue.Add(el.texts.a6.value);
        }
        if (el.texts.a7 != null && el.texts.a7.text != null)
        {
            this.currState.answerTexts.Add(el.texts.a7.text);
            this.currState.answerTextsValue.Add(el.texts.a7.value);
        }
        if (el.texts.a8 != null && el.texts.a8.text != null)
        {
            this.currState.answerTexts.Add(el.texts.a8.text);
            this.currState.answerTextsValue.Add(el.texts.a8.value);
        }
        if (el.texts.a9 != null && el.texts.a9.text != null)
        {
           
            this.currState.answerTexts.Add(el.texts.a9.text);
            this.currState.answerTextsValue.Add(el.texts.a9.value);
        }
        if (el.texts.a10 != null && el.texts.a10.text != null)
        {
            this.currState.answerTexts.Add(el.texts.a10.text);
            this.currState.answerTextsValue.Add(el.texts.a10.value);
        }
    }

    /// <summary>
    /// Advances the story after a plain tap, but only when a send is allowed and no child screen is
    /// open. It hides the tap hint and starts the delayed answer request.
    /// </summary>
    private void processClick()
    {
        if (this.nextEnabled)
        {
            if (isOpenChildObject)
                return;

            this.CancelInvoke("EnableTapHelper");
            TapAnimation.instance.EnableDisableObject(false);

            AudioManager.SharedInstance.PlayTapSound();
            // Cleared before sending, so a second tap before the reply cannot queue another
            // request.
            this.nextEnabled = false;
            this.SendDelayedChapterAnswer();
        }
    }

    /// <summary>
    /// A tap first finishes any text still typing. Only a tap made when no text is typing can
    /// advance the story, and only when taps are allowed and nothing is loading.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isTextTyping)
        {
            currentTextTyping.Skip();
            AudioManager.SharedInstance.PlayTapSound();
        }
        else
        {
            if (clicksAnywhereEnabled && !LoadingPanel.instance.IsLoading())
            {
                processClick();
            }
        }
    }

    /// <summary>
    /// Returns the first input among a1 to a5 that has a non-empty label, or null if there is none.
    /// </summary>
    private ChapterDataResponse.InputLabel GetElementInputLabel(ChapterDataResponse.Element el)
    {
        if (el.inputs != null)
        {
            if (el.speaker) // Inputs are present on speaker mode
            {
                if (el.inputs.a1 != null && string.IsNullOrEmpty(el.inputs.a1.label) == false)
                {
                    return el.inputs.a1;
                }
                if (el.inputs.a2 != null && string.IsNullOrEmpty(el.inputs.a2.label) == false)
                {
                    return el.inputs.a2;
                }
                if (el.inputs.a3 != null && string.IsNullOrEmpty(el.inputs.a3.label) == false)
                {
                    return el.inputs.a3;
                }
                if (el.inputs.a4 != null && string.IsNullOrEmpty(el.inputs.a4.label) == false)
                {
                    return el.inputs.a4;
                }
                if (el.inputs.a5 != null && string.IsNullOrEmpty(el.inputs.a5.label) == false)
                {
                    return el.inputs.a5;
                }
            }
        }
        return null;
    }

    public void EnableDisableInputBox(bool b)
    {
        this.inputBoxPanel.gameObject.SetActive(b);
    }
    public void EnableDisableNarrative(bool b)
    {
        this.narrativePanel.gameObject.SetActive(b);
    }
    public void EnableDisableNPCPanel(bool b)
    {
        this.npcPanel.gameObject.SetActive(b);
    }
    public void EnableDisableMePanel(bool b)
    {
        this.mePanel.gameObject.SetActive(b);
    }
    public void EnableDisableMePanelThoughts(bool b)
    {
        this.mePanelThoughts.gameObject.SetActive(b);
    }
    public void EnableDisableAnswersPanel(bool b)
    {
        this.answersPanel.gameObject.SetActive(b);
    }

    /// <summary>
    /// The picture and its frame are shown and hidden together.
    /// </summary>
    public void EnableDisableEventImage(bool b)
    {
        this.eventImage.gameObject.SetActive(b);
        this.eventImageFrame.gameObject.SetActive(b);
    }

    /// <summary>
    /// UI entry for answer buttons. A call with one argument resolves to this overload, which
    /// forwards with ignoreNextEnabled false and hides the tap hint.
    /// </summary>
    public void OnAnswerButton(int n)
    {
        OnAnswerButton(n, false);
        TapAnimation.instance.EnableDisableObject(false);
    }

    /// <summary>
    /// n is the zero-based button index and the server expects it one-based. For example, the third
    /// button, n = 2, sends answer 3. With ignoreNextEnabled true, the answer is sent even before
    /// the fade-in has finished.
    /// </summary>
    public void OnAnswerButton(int n, bool ignoreNextEnabled = false)
    {
        // Ignored while a request is in progress, so a double press cannot send twice.
        if (LoadingPanel.instance.IsLoading())
            return;

        answerSelected = n + 1;
        if (this.nextEnabled || ignoreNextEnabled)
        {
            AudioManager.SharedInstance.PlayTapSound();
            this.nextEnabled = false;
            this.SendDelayedChapterAnswer();
        }
    }

    /// <summary>
    /// Submits the text prompt once taps are allowed. The typed text, or the placeholder if nothing
    /// is typed, must be non-empty.
    /// </summary>
    public void OnInputDataOK()
    {
        if (LoadingPanel.instance.IsLoading())
            return;

        if (this.nextEnabled)
        {
            string inputText = ReadDialogInputFieldText();
            if (inputText.Length > 0)
            {
                AudioManager.SharedInstance.PlayTapSound();
                this.nextEnabled = false;
                this.SendDelayedChapterAnswer();
            }
        }
    }

    /// <summary>
    /// Trimmed field text, or the trimmed placeholder when the field is empty. For example, "  " in
    /// the field with placeholder "abc" gives "abc".
    /// </summary>
    private string ReadDialogInputFieldText()
    {
        string inputText = this.textAskDialogInputField.text.Trim();
        if (inputText.Length == 0)
        {
            inputText = this.textAskDialogInputPlaceholder.text.Trim();
        }
        return inputText;
    }

    /// <summary>
    /// Escape is the Android back button in Unity. It leaves to the desktop unless a child screen
    /// is open. In dev mode, the D key writes the last response as JSON to a local file.
    /// </summary>
    private void Update()
    {
        // Back button
        if (Input.GetKeyDown(KeyCode.Escape) && !isOpenChildObject)
        {
            this.BackEvent();
        }

        if (Config.IS_DEV_MODE && Input.GetKeyDown(KeyCode.D))
        {
            string json = JsonUtility.ToJson(tmpCurrentResponse);
            StreamWriter w = new StreamWriter("d:/DevUpwork/log_response_json.json", false);
            w.WriteLine(json);
            w.Close();
        }

    }

    /// <summary>
    /// Leaving the screen goes straight to the desktop, without saving or asking first.
    /// </summary>
    private void BackEvent()
    {
        GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
    }

    /// <summary>
    /// Called when a child screen closes. Clearing the flag lets back and tap input through again.
    /// </summary>
    public void UpdateOpenChildObject()
    {
        isOpenChildObject = false;

        // Set auto Rotation
        GameManager.SetRotationAuto();
    }

    /// <summary>
    /// Static, so it is shared by every instance and keeps its value between chapters until
    /// cleared.
    /// </summary>
    public static bool isOpenChildObject = false;

    /// <summary>
    /// Scratch buffer with one slot for each of a0 to a10. Every call of SortAndCleanTextsArray
    /// overwrites it.
    /// </summary>
    private ChapterDataResponse.TextItem[] ti = new ChapterDataResponse.TextItem[11];

    /// <summary>
    /// Moves the non-null texts of a0 to a10 to the front, in order, removes HTML tags, and writes
    /// them back starting at a1. For example, a1 "A" and a3 "B" with the rest null end up as a1 "A"
    /// and a2 "B" with a3 to a10 null. a0 is not written back.
    /// </summary>
    private void SortAndCleanTextsArray(ChapterDataResponse.Texts texts)
    {
        this.ti[0] = texts.a0;
        this.ti[1] = texts.a1;
        this.ti[2] = texts.a2;
        this.ti[3] = texts.a3;
        this.ti[4] = texts.a4;
        this.ti[5] = texts.a5;
        this.ti[6] = texts.a6;
        this.ti[7] = texts.a7;
        this.ti[8] = texts.a8;
        this.ti[9] = texts.a9;
        this.ti[10] = texts.a10;
        int max = 11;

        // Clean nulls
        int i = 0;
        int j = 0;
        // A null entry is removed by shifting the whole tail left by one. i does not move, so the
        // entry shifted into slot i is checked on the next pass.
        while (i < max)
        {
            if (ti[i] == null || ti[i].text == null)
            {
                // Clean
                for (j = i; j < max - 1; j++)
                {
                    ti[j] = ti[j + 1];
                    ti[j + 1] = null; //  Force to clean pointer
                }

                //check if all are null
                bool allNulls = true;
                // Stops as soon as nothing non-null remains from i onward. Otherwise a tail of
                // nulls would keep the loop shifting forever.
                for (j = i; j <= max - 1; j++)
                {
                    if (ti[j] != null && ti[j].text != null)
                    {
                        allNulls = false;
                    }
                }

                if (allNulls)
                {
                    break;
                }
            }
            else
            {
                i++;  // Is not clean.
            }
        }

        // remove html tags
        i = 0;
        // Only slots 0 to 9 are cleaned, matching the ten slots that are written back.
        while (i < 10)
        {
            if (ti[i] != null)
            {
                if (ti[i].text != null)
                {
                    string s = ti[i].text;
                    s = Utils.RemoveHTMLTagsFromText(s);
                    ti[i].text = s;
                }
            }
            i++;
        }

        // Compacted entries land one position later than their buffer index. ti[0] becomes a1,
        // which is where BuildAnswersArray and the "me" branch start reading.
        texts.a1 = this.ti[0];
        texts.a2 = this.ti[1];
        texts.a3 = this.ti[2];
        texts.a4 = this.ti[3];
        texts.a5 = this.ti[4];
        texts.a6 = this.ti[5];
        texts.a7 = this.ti[6];
        texts.a8 = this.ti[7];
        texts.a9 = this.ti[8];
        texts.a10 = this.ti[9];

    }

    /// <summary>
    /// A bank event with the value "consumable" means the player is out of play points. Any other
    /// value, or no bank event, returns false.
    /// </summary>
    private bool Response_OutOfPAPoints(ChapterDataResponse.RootObject response)
    {
        if (response.payload.events != null && response.payload.events.bank != null)
        {
            if (response.payload.events.bank.Equals("consumable"))
            {
                return true;
            }
        }
        return false;
    }

    /* DEV */
    public bool devMode_forceEndOfChapter = false;

    /// <summary>
    /// Last raw reply from the answer request, or the initial response. It exists for the dev-mode
    /// JSON dump.
    /// </summary>
    private ChapterDataResponse.RootObject tmpCurrentResponse = null;
    /* END DEV*/

    public void BtnEventImageClicked()
    {
        // Closes the event image popup on the player's tap.
        AudioManager.SharedInstance.PlayButtonClickedSound();
        EnableDisableEventImage(false);
    }
}
