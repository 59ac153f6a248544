/*
 * Animates an incoming phone call panel onto and off the game play screen. CustomInit must run
 * first: on its first call it records the panel's and icons' layout positions and scale, then it
 * parks the panel off screen at half size and hidden. ShowPhoneInAnim and HidePhoneOutAnim only
 * act when the hidden flag is in the opposite state, so repeated calls do not restart a running
 * animation.
 */
using UnityEngine;

using DG.Tweening;
using UnityEngine.UI;

class GamePlayPhoneCall : MonoBehaviour
{
    public static GamePlayPhoneCall instance;

    bool wasBaseInit = false;

    public Image imgBackground;

    public Image iconHangup;
    public Image iconAnswer;

    Vector3 baseLoc;
    Vector3 baseScale;

    Vector3 baseIconHangupLoc;
    Vector3 baseIconAnswerLoc;

    void Awake()
    {
        instance = this;
        EnableDisableObject(false);
    }

    /// <summary>
    /// Parked pose: half scale and 2000 units below the panel's parent origin.
    /// </summary>
    Vector3 hiddenScale = new Vector3(0.5f, 0.5f, 0.5f);
    Vector3 hiddenLoc = new Vector3(0, -2000f, 0);

    bool hidden = true;

    /// <summary>
    /// The running show animation, which a hide stops so that both do not move the same transforms.
    /// </summary>
    Sequence showSequence;

    public void CustomInit()
    {
        if (!wasBaseInit)
        {
            wasBaseInit = true;
            baseLoc = transform.localPosition;
            baseScale = transform.localScale;

            baseIconHangupLoc = iconHangup.transform.localPosition;
            baseIconAnswerLoc = iconAnswer.transform.localPosition;
        }

        transform.localPosition = new Vector3(hiddenLoc.x, hiddenLoc.y, hiddenLoc.z);
        transform.localScale = new Vector3(hiddenScale.x, hiddenScale.y, hiddenScale.z);

        imgBackground.sprite = AssetCache.instance.LoadSprite("game_ui_back");

        hidden = true;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        this.gameObject.SetActive(value);
    }

    public void ShowPhoneInAnim()
    {
        if (hidden)
        {
            hidden = false;

            // The panel rises at its layout x and z.
            transform.localPosition = new Vector3(baseLoc.x, transform.localPosition.y, baseLoc.z);
            Sequence seq = showSequence = DOTween.Sequence();

            // Timeline: the panel rises for 1.0 s, scales up from 0.7 s to 1.2 s, the answer icon
            // slides to x 1000 from 1.2 s to 1.7 s, and the hang-up icon slides to x 0 from 1.4 s
            // to 1.6 s.
            seq.Append(transform.DOLocalMoveY(baseLoc.y, 1.0f));

            seq.Insert(0.7f, transform.DOScale(baseScale, 0.5f));
            seq.Insert(1.2f, iconAnswer.transform.DOLocalMoveX(1000.0f, 0.5f));
            seq.Insert(1.4f, iconHangup.transform.DOLocalMoveX(0.0f, 0.2f));

            gameObject.SetActive(true);
        }
    }

    public void HidePhoneOutAnim()
    {
        if (!hidden)
        {
            hidden = true;
            showSequence.Kill();

            Sequence seq = DOTween.Sequence();

            // The drop and the shrink run together for one second. The zero-length icon moves at
            // 1.0 s then snap both icons back to their layout positions, ready for the next show.
            seq.Append(transform.DOLocalMoveY(hiddenLoc.y, 1.0f));
            seq.Insert(0.0f, transform.DOScale(hiddenScale, 1.0f));

            seq.Insert(1.0f, iconHangup.transform.DOLocalMoveX(baseIconHangupLoc.x, 0.0f));
            seq.Insert(1.0f, iconAnswer.transform.DOLocalMoveX(baseIconAnswerLoc.x, 0.0f));
        }
    }
}
