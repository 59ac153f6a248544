/*
 * Shows one clothing item in the dress-up shop: its sprite, a red frame and green check whose
 * visibility the caller sets, and its price. The Item property holds the shop item the button
 * stands for; the button's own methods never read it.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.poco.DressUpItemsAllShop;

namespace Assets.Scripts.DressUp
{
    public class ButtonCloth : MonoBehaviour
    {
        [SerializeField]
        private Image image;
        [SerializeField]
        private Image redFrame;
        [SerializeField]
        private Image greenCheck;
        [SerializeField]
        private Text itemPrice;

        public Item Item { get; set; }


        public void UpdateData(bool redFrameVisible, bool greenCheckVisible)
        {
            redFrame.enabled = redFrameVisible;
            greenCheck.enabled = greenCheckVisible;
        }

        public void SetPrice(bool itemOwned, int price)
        {
            // The price shows only for an unowned paid item: SetPrice(false, 50) shows 50, while
            // an owned item or a price of 0 leaves the label empty.
            if (itemOwned || price == 0)
            {
                itemPrice.text = string.Empty;
            }
            else
            {
                itemPrice.text = price.ToString();
            }
        }


        public void SetImage(Sprite sp)
        {
            image.sprite = sp;
        }
    }
}
