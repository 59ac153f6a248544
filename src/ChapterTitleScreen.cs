/*
 * Shows a chapter's title card while the chapter is started on the server and its images are
 * downloaded, then switches to the chapter stats screen. CustomInit sets up the card, starts the
 * intro tweens and calls ReadChapterStart, whose PUT response is kept in postponeResponse.
 * ReadAssets then fetches the asset list and queues the whole set in AssetCache, reporting
 * progress through OnProgress. OnImagesLoaded hands the kept response to GamePlayScreen and times
 * StartClosingAnim and GoToNextScreen so the card stays up for at least three seconds. CustomDone
 * completes all tweens and cancels the pending invokes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

using DG.Tweening;

using Assets.Scripts.Api;

using Assets.Scripts.Helpers;

public class ChapterTitleScreen : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other screens can reach the single instance.
    /// </summary>
    public static ChapterTitleScreen instance;

    public Image imgBackground;

    public Image imgCoverTransparent;
    public Image imgCoverClosing1;
    public Image imgCoverClosing2;

    public RectTransform textFrame;
    public RectTransform textFrameShadows;

    public Text textTitle;
    public Text textDesc;
    public Text textLoadingProgress;

    public Text textTitleShadow;
    public Text textDescShadow;

    public Image imgProgressBar;

    /// <summary>
    /// Chapter id from CustomInit, used for the start request and passed to the stats screen.
    /// </summary>
    private int currentChapterId;

    /// <summary>
    /// Time.fixedTime when the card was shown, used by OnImagesLoaded to keep the card up for at
    /// least three seconds.
    /// </summary>
    private float startTick = 0;

    private Vector3 baseCoverPosition;

    private Vector3 baseTextFramePosition;
    private Vector3 baseTextFrameShadowsPosition;

    private bool firstInit = false;

    /// <summary>
    /// Chapter start response, held until the assets finish loading and then given to
    /// GamePlayScreen.
    /// </summary>
    private ChapterDataResponse.RootObject postponeResponse;

    private void Awake()
    {
        instance = this;
        // The screen starts hidden until the game manager shows it.
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        this.gameObject.SetActive(value);
    }

    public void CustomDone()
    {
        // DOTween.CompleteAll acts on every running tween in the game, not only this screen's.
        DOTween.CompleteAll(false);
        this.CancelInvoke();
    }

    public void CustomInit(int value, string value2, string value3)
    {
        // Base positions are read only on the first call, so later calls reset to the layout
        // positions rather than wherever earlier tweens left the objects.
        if (firstInit == false)
        {
            firstInit = true;
            baseCoverPosition = imgCoverTransparent.transform.localPosition;

            baseTextFramePosition = textFrame.transform.localPosition;
            baseTextFrameShadowsPosition = textFrameShadows.transform.localPosition;
        }

        imgCoverClosing1.enabled = false;
        imgCoverClosing2.enabled = false;

        imgCoverTransparent.color = Config.CHAPTER_TITLE_OVERLAY_COLOR;

        startTick = Time.fixedTime;
        currentChapterId = value;

        string chapterTitle = LocalizationManager.SharedInstance.GetValueForKey("CHAPTER_SLUG");
        // The localized template's placeholder is replaced with the chapter slug passed in as
        // value2.
        chapterTitle = chapterTitle.Replace("{{ slug }}", value2);

        textTitle.text = chapterTitle;
        textDesc.text = value3;

        textTitleShadow.text = textTitle.text;
        textDescShadow.text = textDesc.text;

        imgBackground.sprite = AssetCache.instance.LoadSprite("game_ui_back");

        textLoadingProgress.text = String.Empty;

        startTick = Time.fixedTime;

        // The transparent cover starts 1600 units below and slides up to its base position over
        // two seconds.
        imgCoverTransparent.transform.localPosition = new Vector3(baseCoverPosition.x, -1600, baseCoverPosition.z);
        textFrame.transform.localPosition = baseTextFramePosition;
        textFrameShadows.transform.localPosition = baseTextFrameShadowsPosition;


        RectTransform newRect = this.GetComponent<RectTransform>();

        // Both frames are reset to the same anchors before tweening, so the shadows stay in line
        // with the text.
        textFrame.anchorMin = new Vector2(0, 0.5f);
        textFrame.anchorMax = Vector2.one;
        textFrame.anchoredPosition = Vector2.zero;

        textFrameShadows.anchorMin = new Vector2(0, 0.5f);
        textFrameShadows.anchorMax = Vector2.one;
        textFrameShadows.anchoredPosition = Vector2.zero;

        // The anchorMin and anchorMax tweens run together over one second, and the matching
        // sequence below moves the shadow frame in parallel.
        DOTween.Sequence()
            .Join(
                DOTween.To(() => textFrame.anchorMin, x => textFrame.anchorMin = x, new Vector2(0, -0.5f), 1f)
                )
            .Join(
                DOTween.To(() => textFrame.anchorMax, x => textFrame.anchorMax = x, new Vector2(0, -0.5f), 1f)
                )
            .SetRelative(true)
            .Play();

        DOTween.Sequence()
            .Join(
                DOTween.To(() => textFrameShadows.anchorMin, x => textFrameShadows.anchorMin = x, new Vector2(0, -0.5f), 1f)
                )
            .Join(
                DOTween.To(() => textFrameShadows.anchorMax, x => textFrameShadows.anchorMax = x, new Vector2(0, -0.5f), 1f)
                )
            .SetRelative(true)
            .Play();

        imgCoverTransparent.transform.DOLocalMoveY(baseCoverPosition.y, 2.0f);

        // The server call starts right away, while the intro tweens are still running.
        ReadChapterStart();
    }

    void Update()
    {
        // The Escape key leaves the card and returns to the chapter list.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackEvent();
        }
    }

    private void BackEvent()
    {
        GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS, 0);
    }


    private void ReadChapterStart()
    {
        // The loading panel stays up until ParseResponse rejects the response, ReadAssets fails,
        // handling a reply throws, or OnImagesLoaded finishes.
        LoadingPanel.instance.EnableDisableObject(true);

        ChapterDataResponse.InputParamsAnswer body = new ChapterDataResponse.InputParamsAnswer();

        body.api = "unity";

        CSRequestHelper currentRequest = new CSRequestHelper
        {
            Uri = RestApi.getAPI_ChapterStart(currentChapterId),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = body
        };

        ClientServerManager.SendServerCall<string>(currentRequest, (response) =>
        {
            try
            {
                ChapterDataResponse.RootObject rootObject = JsonUtility.FromJson<ChapterDataResponse.RootObject>(response);

                // ParseResponse hides the loading panel itself whenever it returns false.
                if (ParseResponse(rootObject))
                {
                    if (GameManager.instance.Response_IsLoggedOut(rootObject))
                    {
                        return;
                    }

                    if (GameManager.instance.Response_HasErrors(rootObject))
                    {
                        GameManager.instance.Response_ShowErrors("getAPI_ChapterStart", rootObject);
                        return;
                    }

                    postponeResponse = rootObject;

                    ReadAssets();
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a JSON parse failure, is reported together with the
                // request and the raw response.
                ErrorReporting.Send(currentRequest, response, e.ToString());
                LoadingPanel.instance.EnableDisableObject(false);
            }
        }, true);
    }

    /// <summary>
    /// Checks the response in order: logged out, out of points, then server errors. It returns true
    /// only when none of them applies.
    /// </summary>
    bool ParseResponse(ChapterDataResponse.RootObject response)
    {
        if (GameManager.instance.Response_IsLoggedOut(response))
        {
            LoadingPanel.instance.EnableDisableObject(false);
            return false;
        }

        if (Response_OutOfPAPoints(response))
        {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"),
                LocalizationManager.SharedInstance.GetValueForKey("OUT_OF_PA"), delegate (int btnResult)
                {
                    // Either popup button returns to the chapter list. Button 1 also opens the
                    // bank.
                    GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS, 0);
                    if (btnResult == 1)
                    {
                        MenuScreen.instance.BankClickEvent();
                    }
                }, false, true);

            LoadingPanel.instance.EnableDisableObject(false);
            return false;
        }

        if (GameManager.instance.Response_HasErrors(response))
        {
            GameManager.instance.Response_ShowErrors("ChapterTitleScreen.ParseResponse", response);
            LoadingPanel.instance.EnableDisableObject(false);

            return false;
        }

        return true;
    }


    private bool Response_OutOfPAPoints(ChapterDataResponse.RootObject response)
    {
        // Out of points is signalled by the response's bank event being the string "consumable". A
        // missing events block or bank value counts as not out of points.
        if (response.payload.events != null && response.payload.events.bank != null && response.payload.events.bank.Equals("consumable"))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fetches the chapter's asset list with a GET request and bulk-loads every image. It is also
    /// called again when a load fails and the user retries.
    /// </summary>
    private void ReadAssets()
    {
        LoadingPanel.instance.EnableDisableObject(true);

        CSRequestHelper currentRequest = new CSRequestHelper
        {
            Uri = RestApi.getAPI_GetChapterAssets(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        ClientServerManager.SendServerCall<string>(currentRequest, (response) =>
        {
            try
            {
                GetChapterAssetsResponse.RootObject rootObject = JsonUtility.FromJson<GetChapterAssetsResponse.RootObject>(response);

                if (GameManager.instance.Response_IsLoggedOut(rootObject))
                {
                    LoadingPanel.instance.EnableDisableObject(false);
                    return;
                }

                if (GameManager.instance.Response_HasErrors(rootObject))
                {
                    GameManager.instance.Response_ShowErrors("getAPI_GetChapterAssets", rootObject);
                    LoadingPanel.instance.EnableDisableObject(false);
                    return;
                }

                // Keyed by asset token, so an image shared by several characters or places is
                // queued once. Characters are added first, so on a duplicate token the first URL
                // seen is the one kept.
                Dictionary<string, Asset> loadAssetList = new Dictionary<string, Asset>();

                foreach (GetChapterAssetsResponse.Npc chapterNpc in rootObject.payload.npcs)
                {
                    foreach (GetChapterAssetsResponse.Item ipcItem in chapterNpc.items)
                    {
                        if (loadAssetList.ContainsKey(ipcItem.token) == false)
                        {
                            loadAssetList.Add(ipcItem.token, new Asset
                            {
                                srcUrl = ipcItem.url,
                                isExpirable = false
                            });
                        }
                    }
                }

                foreach (GetChapterAssetsResponse.Place chapterPlace in rootObject.payload.places)
                {
                    foreach (GetChapterAssetsResponse.Item2 ipcItem in chapterPlace.items)
                    {
                        if (loadAssetList.ContainsKey(ipcItem.token) == false)
                        {
                            loadAssetList.Add(ipcItem.token, new Asset
                            {
                                srcUrl = ipcItem.url,
                                isExpirable = false
                            });
                        }
                    }
                }
                // enqueue the actual request for bulk load of assets
                AssetCache.instance.EnqueueResAndWait(loadAssetList, OnImagesLoaded, OnProgress);
            }
            catch (Exception e)
            {
                ErrorReporting.Send(currentRequest, response, e.ToString());
                LoadingPanel.instance.EnableDisableObject(false);
            }
        }, true);
    }

    void OnProgress(string assetName, int index, int allCnt)
    {
        // Nothing is shown when the count is zero. Otherwise the text reads, for example, "(3/10)"
        // after the localized label.
        if (allCnt > 0)
        {
            textLoadingProgress.text = LocalizationManager.SharedInstance.GetValueForKey("LOADING_IN_PROGRESS") + " (" + index + "/" + allCnt + ")";
        }
    }

    void OnImagesLoaded(bool success)
    {
        if (!success)
        {
            // On failure the user is offered a retry, which runs ReadAssets again and fetches the
            // asset list anew.
            GameManager.instance.Response_ErrorRetry(1, delegate
            {
                ReadAssets();
            });

            return;
        }

        LoadingPanel.instance.EnableDisableObject(false);

        GamePlayScreen.instance.postponeResponse = postponeResponse;

        LoadingPanel.instance.EnableDisableObject(false);

        // Seconds since the card was shown. For example, if loading took 1.2 s, the closing
        // animation starts 1.8 s later and the switch happens 2.3 s later.
        float current = Time.fixedTime - startTick;

        if (current < 3.0f)
        {
            // The switch is always 0.5 s after the closing starts, which matches the 0.5 s closing
            // tweens.
            this.Invoke("GoToNextScreen", 3.5f - current);
            this.Invoke("StartClosingAnim", 3.0f - current);
        }
        else
        {
            this.Invoke("GoToNextScreen", 0.5f);
            StartClosingAnim();
        }
    }

    void StartClosingAnim()
    {
        imgCoverClosing1.enabled = true;
        imgCoverClosing2.enabled = true;

        // The two covers start 1600 units below and above, then meet near the base position within
        // 0.5 s, overlapping by 2 units each way.
        imgCoverClosing1.transform.localPosition = new Vector3(baseCoverPosition.x, -1600, baseCoverPosition.z);
        imgCoverClosing2.transform.localPosition = new Vector3(baseCoverPosition.x, 1600, baseCoverPosition.z);

        imgCoverClosing1.transform.DOLocalMoveY(baseCoverPosition.y + 2.0f, 0.5f);
        imgCoverClosing2.transform.DOLocalMoveY(baseCoverPosition.y - 2.0f, 0.5f);
    }

    void GoToNextScreen()
    {
        // If the screen was closed before the delayed call fired, for example by Escape, no switch
        // happens.
        if (this.gameObject.activeSelf)
        {
            GameManager.instance.SwitchTo(GameManager.GAMESTATE_INGAMEPLAY, currentChapterId);
        }
    }
}
