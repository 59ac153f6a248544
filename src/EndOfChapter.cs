/*
 * Asks the player to like or dislike a chapter they have just finished, then offers to go back to
 * the chapter list or on to the next chapter. EnableDisable(true) or EnableDelayed resets the
 * panel to the unrated state. The first like or dislike tap fixes score, moves the panel to the
 * after-rating state and posts the rating. Only after the server confirms are the navigation
 * buttons shown and made clickable. nextChapterValue of -1 means there is no next chapter, so its
 * button stays hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using DG.Tweening;

using Assets.Scripts.Api;


using Assets.Scripts.Helpers;
using UnityEngine.Events;

public class EndOfChapter : MonoBehaviour
{
    public static EndOfChapter instance;

    public static int EOC_STATE_BEFORE_RANK = 0;
    public static int EOC_STATE_AFTER_RANK = 1;

    public Image likeResultYes;
    public Image likeResultNo;

    public Text textThanks;

    public GameObject btnNextChapter;
    public GameObject btnBackToChapters;

    public Image imgNextChapter;
    public Image imgBackToChapters;
    public Image imgDlgBackground;

    /// <summary>
    /// Holds one of the two EOC_STATE values and is changed only through SetState.
    /// </summary>
    private int currState = EOC_STATE_BEFORE_RANK;

    /// <summary>
    /// -1 means not rated yet. This guards against a second tap sending another rating.
    /// </summary>
    private int score;

    public int currentChapterId;

    /// <summary>
    /// Gates both navigation handlers. It becomes true only after the rating request succeeds.
    /// </summary>
    private bool buttonsEnabled = false;

    /// <summary>
    /// Chapter id opened by the next-chapter button, or -1 for none.
    /// </summary>
    public int nextChapterValue = -1;

    /// <summary>
    /// Layout places of the answer images, where each showing puts them back after a rating moved
    /// one of them.
    /// </summary>
    private Vector3 likeResultYesPosition, likeResultNoPosition;

    private void Awake()
    {
        instance = this;
        likeResultYesPosition = likeResultYes.transform.localPosition;
        likeResultNoPosition = likeResultNo.transform.localPosition;
        EnableDisable(false);
    }

    public void EnableDisable(bool v)
    {
        this.gameObject.SetActive(v);

        // Each time the panel is shown, it resets to unrated and both answer images return to
        // their layout places in full white.
        if (v == true)
        {
            SetState(EOC_STATE_BEFORE_RANK);
            score = -1;

            likeResultNo.color = Color.white;
            likeResultYes.transform.localPosition = likeResultYesPosition;
            likeResultNo.transform.localPosition = likeResultNoPosition;
            likeResultYes.color = Color.white;

            imgDlgBackground.sprite = AssetCache.instance.LoadSprite("game_ui_back");
        }
    }

    void _EnableObj()
    {
        EnableDisable(true);
    }

    public void EnableDelayed()
    {
        // Shows the panel after a two-second delay. Invoke calls the method by its name string.
        Invoke("_EnableObj", 2.0f);
    }

    public void SetState(int n)
    {
        currState = n;

        if (currState == EOC_STATE_BEFORE_RANK)
        {
            textThanks.text = String.Empty;

            EnableButtons(false);

            likeResultYes.gameObject.SetActive(true);
            likeResultNo.gameObject.SetActive(true);

            btnBackToChapters.SetActive(false);
            btnNextChapter.SetActive(false);
        }
        else if (currState == EOC_STATE_AFTER_RANK)
        {
            EnableButtons(false);

            textThanks.text = LocalizationManager.SharedInstance.GetValueForKey("OK_THANKS");
            textThanks.color = new Color(1, 1, 1, 0);
            // After rating, the thanks text fades in linearly from fully transparent over one
            // second.
            textThanks.DOFade(1, 1.0f).SetEase(Ease.Linear);
        }
    }

    void EnableButtons(bool v)
    {
        buttonsEnabled = v;
    }

    public void BtnLikeClicked()
    {
        if (score == -1)
        {
            score = 1;

            SetState(EOC_STATE_AFTER_RANK);
            SendRequestLike(1);

            // The chosen image slides to x 0 and fades to half alpha, while the other one fades
            // out fully.
            this.likeResultYes.transform.DOLocalMoveX(0.0f, 1.0f);

            likeResultYes.DOColor(new Color(1, 1, 1, 0.5f), 1.0f);
            likeResultNo.DOColor(new Color(1, 1, 1, 0.0f), 1.0f);
        }
    }

    public void BtnDislikeClicked()
    {
        if (score == -1)
        {
            score = 0;

            SetState(EOC_STATE_AFTER_RANK);
            SendRequestLike(0);

            this.likeResultNo.transform.DOLocalMoveX(0.0f, 1.0f);

            likeResultNo.DOColor(new Color(1, 1, 1, 0.5f), 1.0f);
            likeResultYes.DOColor(new Color(1, 1, 1, 0.0f), 1.0f);
        }
    }

    void SendRequestLike(int v)
    {
        LoadingPanel.instance.EnableDisableObject(true);

        CSRequestHelper currentRequest = new CSRequestHelper
        {
            Uri = RestApi.getAPI_likeOrDislikeChapterEnd(v),
            Method = "POST",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        ClientServerManager.SendServerCall<string>(currentRequest, (response) =>
        {
            try
            {
                // The loading panel is hidden before parsing, so it also goes away when the
                // response turns out to be an error.
                LoadingPanel.instance.EnableDisableObject(false);

                ChapterLikeResponse.RootObject rootObject = JsonUtility.FromJson<ChapterLikeResponse.RootObject>(response);

                if (GameManager.instance.Response_IsLoggedOut(rootObject))
                {
                    return;
                }

                if (GameManager.instance.Response_HasErrors(rootObject))
                {
                    GameManager.instance.Response_ShowErrors("getAPI_likeOrDislikeChapterEnd", rootObject);
                    return;
                }

                // The next-chapter button is shown only when a next chapter id has been set.
                if (nextChapterValue == -1)
                {
                    btnNextChapter.SetActive(false);
                }
                else
                {
                    imgNextChapter.DOFade(1, 1.0f).SetEase(Ease.Linear);
                    btnNextChapter.SetActive(true);
                }

                EnableButtons(true);
                imgBackToChapters.DOFade(1, 1.0f).SetEase(Ease.Linear);
                btnBackToChapters.SetActive(true);

                imgBackToChapters.color = new Color(imgBackToChapters.color.r, imgBackToChapters.color.g, imgBackToChapters.color.b, 0);
                imgNextChapter.color = new Color(imgBackToChapters.color.r, imgBackToChapters.color.g, imgBackToChapters.color.b, 0);
            }
            catch (Exception e)
            {
                ErrorReporting.Send(currentRequest, response, e.ToString());
            }
        }, true);
    }

    public void BtnBackToChaptersClicked()
    {
        if (buttonsEnabled)
        {
            GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS, 0);
        }
    }

    public void BtnNextChapterClicked()
    {
        if (buttonsEnabled)
        {
            GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS, 1);
        }
    }
}
