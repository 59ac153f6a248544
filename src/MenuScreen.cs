/*
 * Drives the slide-in side menu: it shows energy bars and routes taps to the bank, free rewards,
 * memories and dress-up screens or an external store page. While closed, the panel sits at
 * hiddenPosition. OpenMenuScreen activates it and tweens it to x 0. Closing tweens it back and
 * disables it after a delay; when another screen is opened instead, it snaps back at once. Opening
 * a section also disables the chapter screen half a second later.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

// API
using Assets.Scripts.Api;

// Helpers
using Assets.Scripts.Helpers;

// ThirdParty
using ThirdParty.Analytics;


public class MenuScreen : MonoBehaviour
{

    public static MenuScreen instance;

    [SerializeField]
    private RectTransform rectTransform;

    /// <summary>
    /// An x of -900 parks the panel to the left of its shown position at x 0; every close path
    /// returns it here.
    /// </summary>
    private Vector2 hiddenPosition = new Vector2(-900, 0);

    public AspectRatioFitter bgRatio;

    public AspectRatioFitter logoRatio;

    public Image bg;
    public Image logo;

    public GameObject memoriesPanel;
    public GameObject dressupPanel;

    /// <summary>
    /// Read only in OnLoadGameData, so a later change takes effect the next time game data loads.
    /// </summary>
    [HideInInspector]
    public bool isMemoriesEnabled = false;

    [HideInInspector]
    public bool isDressupEnabled = false;

    public Image imgEnergyFillBar;

    public Text txtEnergy;

    public Text txtEnergyPremium;

    public Image imgEnergyPremiumFillBar;

    /// <summary>
    /// Divisor of the daily fill bar, so it must be set before UpdatePlayerInfo runs.
    /// </summary>
    public static int maxDaily;

    public static int startEnergy;

    public CanvasGroup canvasGroup;

    protected void Awake()
    {
        instance = this;

        ActionEvents.OnLoadGameData += OnLoadGameData;

        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;

        EnableDisableObject(false);       
    }

    public void EnableDisableObject(bool value)
    {
        this.gameObject.SetActive(value);
    }

    private void OnLogoutPlayer()
    {
        EnableDisableObject(false);
    }

    protected void OnLoadGameData()
    {
        // The menu is enabled while the assets are applied and disabled again at the end, which
        // leaves it parked off-screen for OpenMenuScreen.
        EnableDisableObject(true);
        
        bg.sprite = AssetCache.instance.LoadSprite("game_ui_back");

        if (bg.sprite != null)
        {
            bgRatio.aspectRatio = (float)bg.sprite.texture.width / (float)bg.sprite.texture.height;
        }

    
        logo.sprite = AssetCache.instance.LoadSprite("game_ui_logo");
        if (logo.sprite != null)
        {
            logoRatio.aspectRatio = (float)logo.sprite.texture.width / (float)logo.sprite.texture.height;
        }

        rectTransform.anchoredPosition = hiddenPosition;
        memoriesPanel.SetActive(isMemoriesEnabled);
        dressupPanel.SetActive(isDressupEnabled);
        EnableDisableObject(false);
    }

    public void UpdatePlayerInfo(int energyDaily, int energyPremium)
    {
        // Example: 5 daily energy with maxDaily 20 shows "5/20" and fills the bar to 0.25.
        txtEnergy.text = energyDaily + "/" + maxDaily;

        imgEnergyFillBar.fillAmount = (float)energyDaily / (float)maxDaily;

        txtEnergyPremium.text = "" + energyPremium;

        // The premium bar is a fraction of 3000, so 1500 premium energy fills it halfway.
        imgEnergyPremiumFillBar.fillAmount = (float)energyPremium / 3000f;     

    }

    public void OpenMenuScreen()
    {
        EnableDisableObject(true);

        rectTransform.DOAnchorPosX(0, 0.4f).SetEase(Ease.OutQuad);
    }

    public void MenuScreenClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        // Invoke calls by method name, so renaming UpdateOpenChildObject on ChapterScreen breaks
        // this call without a compile error.
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);

        rectTransform.DOAnchorPosX(hiddenPosition.x, 0.2f).SetEase(Ease.InQuad);

        // 0.25 s outlasts the 0.2 s slide, so the panel is disabled only after it has left the
        // screen.
        Invoke("WaitAndDisable", 0.25f);
    }

    public void WaitAndDisable()
    {
        EnableDisableObject(false);
        rectTransform.anchoredPosition = hiddenPosition;
    }

    public void ChaptersClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);
    }

    public void BankClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        InAppPurchaseScreen.instance.OpenBankScreen(false);

        // The panel snaps to hidden without animation because the bank screen opens at once; the
        // chapter screen is disabled 0.5 s later.
        rectTransform.anchoredPosition = hiddenPosition;

        EnableDisableObject(false);

        Invoke("DisableChapterScreenWithDelay", 0.5f);

        AnalyticsManager.SharedInstance.TrackContentEvent("bank", string.Empty);
    }

    public void FreeApClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        FreeApScreen.instance.LoadChestRewards();

        FreeApScreen.instance.OpenFreeAppScreen();

        rectTransform.anchoredPosition = hiddenPosition;

        EnableDisableObject(false);

        ChapterScreen.instance.chestAnimation.SetActive(false);

        Invoke("DisableChapterScreenWithDelay", 0.5f);
    }

    public void OurGamesClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        rectTransform.anchoredPosition = hiddenPosition;

        EnableDisableObject(false);

        // The chapter screen is left as it is here, unlike the other section buttons.
        string _url = "https://play.google.com/store/apps/dev?id=DEVELOPER_ID";

        Application.OpenURL(_url);
    }

    public void MemoriesClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        PicturePageScreen.instance.OpenPictureScreen();

        rectTransform.anchoredPosition = hiddenPosition;

        EnableDisableObject(false);

        Invoke("DisableChapterScreenWithDelay", 0.5f);
    }

    public void DressUpClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        Assets.Scripts.DressUp.DressUpScreen.instance.OpenDressUpScreen();

        rectTransform.anchoredPosition = hiddenPosition;

        EnableDisableObject(false);

        Invoke("DisableChapterScreenWithDelay", 0.5f);
    }

    private void DisableChapterScreenWithDelay()
    {
        ChapterScreen.instance.EnableDisableObject(false);
    }


    private void Update()
    {
        // Escape, which is also the Android back button, closes the menu; Update only runs while
        // the menu is active.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MenuScreenClickEvent();
        }
    }

}
