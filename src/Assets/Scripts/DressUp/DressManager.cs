/*
 * Dresses a preview model from button clicks: a skin button shows the base body with the chosen
 * skin and hides the chooser's start screen, and clothing buttons swap sprites by index. The
 * clothing handlers read the clicked object from the EventSystem, so they must be wired to UI
 * button click events, and the clicked button stays disabled until another clothing button is
 * clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace Assets.Scripts.DressUp
{
    public class DressManager : MonoBehaviour
    {
        [SerializeField]
        Image dummy;
        [SerializeField]
        Image modelHair;
        [SerializeField]
        Image modelTop;
        [SerializeField]
        Image modelDown;
        [SerializeField]
        Sprite[] dummySkin;
        [SerializeField]
        Sprite[] spriteHair;
        [SerializeField]
        Sprite[] spriteShorts;
        [SerializeField]
        Sprite[] spriteShirts;
        [SerializeField]
        Sprite[] spriteJacket;

        [SerializeField]
        SkinChooserUIManager _UIManager;

        /// <summary>
        /// Holds the disabled clothing buttons; after each DressUp call at most one remains.
        /// </summary>
        private List<Button> buttonList = new List<Button>();

        public void OnAvatarColorClicked(int img)
        {
            dummy.gameObject.SetActive(true);
            dummy.sprite = dummySkin[img];
            _UIManager.startScreen.gameObject.SetActive(false);
        }

        // Use this for initialization
        public void Start()
        {
            // The body stays hidden until a skin is chosen in OnAvatarColorClicked.
            dummy.gameObject.SetActive(false);
        }

        public void DressUp(int num)
        {
            SetSprite(num);
            GameObject goButton = EventSystem.current.currentSelectedGameObject;
            Button button = goButton.GetComponent<Button>();
            button.interactable = false;
            buttonList.Add(button);
            // Clicking Hair then Shirt: Hair is disabled and listed, then Shirt is added, the
            // count reaches 2, so Hair is re-enabled and removed, leaving only Shirt disabled.
            if (buttonList.Count == 2)
            {
                buttonList[0].interactable = true;
                buttonList.RemoveAt(0);
            }
           
        }
        private void SetSprite(int num)
        {
            string buttonName = EventSystem.current.currentSelectedGameObject.name;

            // The category comes from the start of the clicked button's name, and num must be a
            // valid index into that category's array; a name matching no prefix changes no sprite,
            // though DressUp still disables the button.
            if (buttonName.StartsWith("Hair"))
            {
                modelHair.sprite = spriteHair[num];
            }
            else if (buttonName.StartsWith("Shorts"))
            {
                modelDown.sprite = spriteShorts[num];
            }
            else if (buttonName.StartsWith("Shirt"))
            {
                modelTop.sprite = spriteShirts[num];
            }
            else if (buttonName.StartsWith("Jacket"))
            {
                modelTop.sprite = spriteJacket[num];
            }
        }
    }
}
