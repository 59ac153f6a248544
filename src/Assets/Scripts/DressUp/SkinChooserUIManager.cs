/*
 * Keeps a scroll view's grid of skin cells sized to a reference screen rect, recomputing cell size
 * and spacing in Start and again every frame in Update. Slide flips the dummy animator's "isSize"
 * bool and, when that bool goes from false to true, finds the object tagged "Panel" and plays its
 * legacy Animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.DressUp
{
    /// <summary>
    /// Purpose of the class is to show/hide skins from a scrollview.
    /// </summary>
    public class SkinChooserUIManager : MonoBehaviour
    {
        // Variable to disable/enable the dummy.
        [SerializeField] private Animator animDummy = default;
        // Objects for calculation.
        [SerializeField] private GameObject _startScreen = default;
        [SerializeField] private GameObject startScrollView = default;
        private Animator animPanel;
        private GameObject g;
        private bool isClickPanel = false;
        private bool isClickDummy = false;
        private bool isMove = false;
        private Animation animat;
        [SerializeField] private Animation animatDummy = default;

        /// <summary>
        /// Property:
        /// Get/Set the game object.
        /// </summary>
        public GameObject startScreen
        {
            get { return _startScreen; }
            set { _startScreen = value; }
        }

        /// <summary>
        /// Use this for initialization.
        /// Recalculation skin collection screen.
        /// </summary>
        void Start()
        {
            RecalcSkinColorItemsSizes();
        }

        /// <summary>
        /// Recalculates the cell side and spacing side.
        /// </summary>
        void RecalcSkinColorItemsSizes()
        {
            float pWidth = _startScreen.GetComponent<RectTransform>().rect.width;
            float pHeight = _startScreen.GetComponent<RectTransform>().rect.height;

            // Only 91.6% of the rect height is used for the cells; for a 1200-high rect that
            // leaves 1099.2.
            pHeight *= 0.916f;

            // Five rows fill 99% of the reduced height, and each cell is 90:120 wide to tall, so
            // 1099.2 gives cells 163.23 by 217.64.
            Vector2 cellSize = new Vector2(pHeight * 0.99f / 5f * 90f / 120f, pHeight * 0.99f / 5f);
            // If four cells across would overflow the width, both sides shrink by one factor: with
            // width 600, 4 × 163.23 = 652.92, the factor is about 1.088, and cells become 150 by
            // 200.
            if (cellSize.x * 4 > pWidth)
            {
                // Height must be scaled first, because each line recomputes the factor from
                // cellSize.x; scaling x first would make the second factor 1 and leave the height
                // unchanged.
                cellSize.y /= (cellSize.x * 4) / pWidth;
                cellSize.x /= (cellSize.x * 4) / pWidth;
            }

            Vector2 spacing = new Vector2(cellSize.x, 0.01f * pHeight);

            startScrollView.GetComponent<GridLayoutGroup>().cellSize = cellSize;
            startScrollView.GetComponent<GridLayoutGroup>().spacing = spacing;
        }

        /// <summary>
        /// Update is called once per frame.
        /// Recalculates the cell side and spacing side.
        /// </summary>
        void Update()
        {
            RecalcSkinColorItemsSizes();
        }

        /// <summary>
        /// Slides the dummy.
        /// </summary>
        public void Slide()
        {
            // The value read here is the state before the flip, so the panel animation plays only
            // when "isSize" was false and has just been set to true.
            isClickDummy = animDummy.GetBool("isSize");
            animDummy.SetBool("isSize", !isClickDummy);
            if (!isClickDummy)
            {
                FindAnimation();
                animat.Play();
            }
        }

        /// <summary>
        /// Finds the animator of the panel.
        /// </summary>
        private void FindAnimator()
        {
            g = GameObject.FindGameObjectWithTag("Panel");
            animPanel = g.GetComponent<Animator>();
        }

        /// <summary>
        /// Finds the animation of the panel.
        /// </summary>
        private void FindAnimation()
        {
            g = GameObject.FindGameObjectWithTag("Panel");
            animat = g.GetComponent<Animation>();
        }

        /// <summary>
        /// Sets the animation backwards.
        /// </summary>
        private void SetAnimBack()
        {
            animPanel.Play("Panel Down Animation");
        }
    }
}
