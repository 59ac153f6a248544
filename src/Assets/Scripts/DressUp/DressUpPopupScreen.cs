/*
 * Shows a yes/no popup and reports the answer to a callback given by the caller, as DIALOG_OK (1)
 * or DIALOG_NO (0). The last popup to run Awake becomes the static instance and hides itself at
 * once; DisplayPopupClickEvent fills the texts, stores the callback and shows the popup with a
 * short scale-in. Both buttons and the Escape key hide the popup first, then call the callback.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.DressUp
{
    public class DressUpPopupScreen : MonoBehaviour
    {
        public static DressUpPopupScreen instance;

        public const int DIALOG_OK = 1;
        public const int DIALOG_NO = 0;

        public Text txtTitle, txtMessage, txtMessage2;
        public Button btnNo, btnYes;
        public Text txtYes, txtNo;
        public Image imageExpression;

        System.Action<int> optionEvent;

        private void Awake()
        {
            instance = this;
            EnableDisableObject(false);
        }

        public void EnableDisableObject(bool value)
        {
            gameObject.SetActive(value);
            if (value)
            {
                // The first child is reset to zero scale so each opening grows it to full size
                // again, over 0.15 seconds with linear easing through iTween.
                this.transform.GetChild(0).localScale = Vector3.zero;
                iTween.ScaleTo(transform.GetChild(0).gameObject, iTween.Hash(
                    "scale", Vector3.one,
                    "time", .15f,
                    "easetype", iTween.EaseType.linear));
            }
        }

        public bool PopupState()
        {
            return gameObject.activeSelf;
        }

        public void DisplayPopupClickEvent(string title,
            string msg, System.Action<int> optionEvent, 
            Sprite spExpression,
            string sExtraMessage, string sYes, string sNo)
        {
            this.optionEvent = optionEvent;

            // A null or empty title hides the title object; the second message label is disabled
            // the same way, but its text is still set.
            txtTitle.gameObject.SetActive(!string.IsNullOrEmpty(title));
            if (txtTitle.gameObject.activeSelf)
            {
                txtTitle.text = title;
            }
            txtMessage.text = msg;

            //Extra message
            txtMessage2.enabled = !string.IsNullOrEmpty(sExtraMessage);
            txtMessage2.text = sExtraMessage;

            imageExpression.sprite = spExpression;

            // Both buttons are switched on for every popup, whatever their state was before.
            btnNo.gameObject.SetActive(true);
            btnYes.gameObject.SetActive(true);
            txtNo.text = sNo;
            txtYes.text = sYes;

            EnableDisableObject(true);
        }

        public void OkayClickEvent()
        {
            AudioManager.SharedInstance.PlayButtonClickedSound();
            // Hiding comes before the callback, so a callback that reopens this popup leaves it
            // visible.
            EnableDisableObject(false);
            if (optionEvent != null)
                optionEvent(DIALOG_OK);
        }

        public void NoClickEvent()
        {
            AudioManager.SharedInstance.PlayButtonClickedSound();
            EnableDisableObject(false);
            if (optionEvent != null)
                optionEvent(DIALOG_NO);
        }

        void Update()
        {
            // Update runs only while the popup is active, so Escape answers no only while it is
            // shown.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                NoClickEvent();
            }
        }
    }
}
