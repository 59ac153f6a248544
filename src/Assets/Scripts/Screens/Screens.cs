/*
 * The screens that the other screens open: title (a new player plays as a guest or opens the login
 * screen), update popup, promoted game, password recovery, language, support form, memories, our
 * games, in-game options and the bank, and the rows of their lists. Each keeps its instance for
 * the others.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Api;
using Assets.Scripts.DressUp;
using Assets.Scripts.Helpers;
using ThirdParty.StoreWrappers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen behaviours that show and hide themselves with SetActive and hand control to each other
/// through the static instances their Awake sets. Server work follows one path: a CSRequestHelper
/// with address, method, auth headers and body goes to ClientServerManager.SendServerCall. The
/// callback parses the raw string with JsonUtility, runs GameManager's logout and error checks,
/// then updates the game data or the view. Lists such as pictures and bank offers destroy their old
/// rows before each request and spawn new ones by name through Spawner. Closing a screen reopens
/// the one that led to it.
/// </summary>
public class TitleScreen : MonoBehaviour
{
    public static TitleScreen instance;

    void Awake()
    {
        instance = this;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void LoginClickEvent()
    {
        LoginScreen.instance.EnableDisableObject(true);
        EnableDisableObject(false);
    }

    /// <summary>Plays as a guest: the guest login, then the chapters.</summary>
    public void PlayAsGuestClickEvent()
    {
        // A guest login sends no body and no auth headers.
        CSRequestHelper currentRequest = new CSRequestHelper { Uri = RestApi.getAPI_LoginGuest(), Method = "GET" };
        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
            try {
                LoginResponse.RootObject curResponse = JsonUtility.FromJson<LoginResponse.RootObject>(response);
                // Only an answer that SetLoggedState accepts goes on; the session's energy and ad
                // settings are stored and the extra lists requested before the state moves to
                // chapters.
                if (GameManager.instance.getGameData().SetLoggedState(curResponse)) {
                    GameManager.instance.getGameData().UpdateEnergyInfo(curResponse.session.avatar.energy_daily, curResponse.session.avatar.energy_premium);
                    GameManager.instance.UpdateSessionAdsData(curResponse.session.ads);
                    GameManager.instance.LoadOurGamesAndPictureData();
                    GameManager.instance.SwitchTo(GameManager.GAMESTATE_CHAPTERS);
                }
            }
            catch (Exception e) {
                // A parse or update failure is reported with the request and the raw answer
                // instead of being thrown out of the callback, and the player stays on the title
                // screen.
                ErrorReporting.Send(currentRequest, response, e.ToString());
            }
        });
    }
}

public class UpdatePopup : MonoBehaviour
{
    public static UpdatePopup instance;
    public GameObject btnLater;
    Action<int> onClick;

    void Awake()
    {
        instance = this;
        gameObject.SetActive(false);
    }

    /// <summary>Button 0 goes on with the game; button 1 opens the store. A forced update offers only the store.</summary>
    public void DisplayUpdatePopup(bool isForceUpdate, Action<int> callback)
    {
        onClick = callback;
        btnLater.SetActive(!isForceUpdate);
        gameObject.SetActive(true);
    }

    public void LaterClickEvent()
    {
        gameObject.SetActive(false);
        // Hides before calling back, so the callback already sees the popup closed.
        onClick(0);
    }

    public void UpdateClickEvent()
    {
        // The store address is read from the big configuration's update field; the popup is not
        // hidden here, so it stays on screen after the store opens.
        Application.OpenURL(GameManager.instance.getGameData().GetBigConfig().payload.game.updateRequired);
        onClick(1);
    }
}

public class PromoteGame : MonoBehaviour
{
    public static PromoteGame instance;
    public Text txtTitle;
    ChaptersGroupResponse.Promote promote;

    void Awake()
    {
        instance = this;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    /// <summary>Shows the promoted game last given; called without one, it shows that one again.</summary>
    public void DisplayPromoteData(ChaptersGroupResponse.Promote data = null)
    {
        // A null argument keeps the stored promotion; before any promotion has been stored the
        // title is empty.
        if (data != null) promote = data;
        txtTitle.text = promote == null ? string.Empty : promote.title;
    }
}

/// <summary>Sends the typed e-mail to the password recovery and shows the server's answer.</summary>
public class RecoverPasswordScreen : MonoBehaviour
{
    public static RecoverPasswordScreen instance;
    public InputField inputEmailAddress;

    void Awake()
    {
        instance = this;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void SendClickEvent()
    {
        // An empty address stops here with an error popup whose callback does nothing, and no
        // request is sent.
        if (string.IsNullOrEmpty(inputEmailAddress.text))
        {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR", false),
                LocalizationManager.SharedInstance.GetValueForKey("EMAIL_CANT_BE_EMPTY", false), (button) => { });
            return;
        }
        // Only email is set in the login body; its other fields are left unset.
        CSRequestHelper currentRequest = new CSRequestHelper
        {
            Uri = RestApi.getAPI_recoverPassword(),
            Method = "POST",
            Body = new LoginResponse.WelsanoLoginInputParams { email = inputEmailAddress.text }
        };
        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
            poco.BaseRootObject curResponse = JsonUtility.FromJson<poco.BaseRootObject>(response);
            // An error answer keeps this screen open and shows the errors.
            if (GameManager.instance.Response_HasErrors(curResponse)) {
                GameManager.instance.Response_ShowErrors(string.Empty, curResponse, false);
                return;
            }
            // On success the login screen comes back first, then the confirmation popup over it.
            CloseClickEvent();
            PopupScreen.instance.DisplayPopupClickEvent(string.Empty, LocalizationManager.SharedInstance.GetValueForKey("PASSWORD_RECOVERY_SENT", false), (button) => { });
        });
    }

    public void CloseClickEvent()
    {
        LoginScreen.instance.EnableDisableObject(true);
        EnableDisableObject(false);
    }
}

public class LanguageScreen : MonoBehaviour
{
    public static LanguageScreen instance;
    /// <summary>Raised with the index, in the language list, of the language the player picks.</summary>
    public static event Action<int> OnLanguageSelected;

    void Awake()
    {
        instance = this;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    /// <summary>After the pick, My account closes and the splash starts again, fetching the chosen language's texts.</summary>
    public void LanguageClickEvent(int selected)
    {
        // Listeners get the index before the splash restarts, which is when the chosen language's
        // texts are fetched.
        OnLanguageSelected?.Invoke(selected);
        EnableDisableObject(false);
        MyAccountScreen.instance.CloseFromLanguageScreen();
        GameManager.instance.SwitchTo(GameManager.GAMESTATE_SPLASH);
    }
}

/// <summary>The support form that the support screen's selection opens: 0 writes to support, 1 reports a translation.</summary>
public class SupportSubScreen : MonoBehaviour
{
    public static SupportSubScreen instance;
    public Text txtTitle;
    public InputField inputEmail;
    public InputField inputMessage;
    int selected;

    void Awake()
    {
        instance = this;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void OpenSupportSubScreen(int index)
    {
        // Any index other than 0 is treated as a report, both here for the title and in
        // SendClickEvent for the address.
        selected = index;
        txtTitle.text = LocalizationManager.SharedInstance.GetValueForKey(index == 0 ? "CONTACT_TITLE" : "REPORT_TITLE", false);
        EnableDisableObject(true);
    }

    public void SendClickEvent()
    {
        // Both fields are sent as typed, empty or not, with the logged-in player's auth headers.
        CSRequestHelper currentRequest = new CSRequestHelper
        {
            Uri = selected == 0 ? RestApi.postAPI_PostContactDetails() : RestApi.postAPI_PostReportDetails(),
            Method = "POST",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new GetContactFAQ.ContactInputParams { email = inputEmail.text, message = inputMessage.text }
        };
        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
            GetContactFAQ.RootObject curResponse = JsonUtility.FromJson<GetContactFAQ.RootObject>(response);
            if (GameManager.instance.Response_HasErrors(curResponse)) {
                GameManager.instance.Response_ShowErrors(string.Empty, curResponse, false);
                return;
            }
            // Only the message is cleared, so the e-mail stays filled in for the next form.
            inputMessage.text = string.Empty;
            CloseClickEvent();
            PopupScreen.instance.DisplayPopupClickEvent(string.Empty, LocalizationManager.SharedInstance.GetValueForKey("MESSAGE_SENT", false), (button) => { });
        });
    }

    public void CloseClickEvent()
    {
        EnableDisableObject(false);
        // Closing, on success too, returns to the support screen through OpenSupportScreen.
        SupportScreen.instance.OpenSupportScreen();
    }
}

/// <summary>The memories: the pictures of the player's completed chapters, loaded from the server on opening.</summary>
public class PicturePageScreen : MonoBehaviour
{
    public static PicturePageScreen instance;
    public Transform pictureParent;
    readonly List<GameObject> spawnObjects = new List<GameObject>();

    void Awake()
    {
        instance = this;
        gameObject.SetActive(false);
    }

    public void OpenPictureScreen()
    {
        gameObject.SetActive(true);
        // Rows from an earlier opening are destroyed before the new request, so reopening does not
        // add duplicates; the list stays empty until the answer arrives.
        foreach (GameObject spawned in spawnObjects) Spawner.Destroy(spawned);
        spawnObjects.Clear();
        CSRequestHelper currentRequest = new CSRequestHelper { Uri = RestApi.getAPI_GetPictureList(), Method = "GET", Headers = GameManager.instance.getGameData().buildAuthDict() };
        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
            PictureListResponse.RootObject curResponse = JsonUtility.FromJson<PictureListResponse.RootObject>(response);
            // A logged-out answer ends the callback without drawing anything; it is checked before
            // the errors.
            if (GameManager.instance.Response_IsLoggedOut(curResponse)) return;
            if (GameManager.instance.Response_HasErrors(curResponse)) {
                GameManager.instance.Response_ShowErrors(string.Empty, curResponse);
                return;
            }
            foreach (PictureListResponse.Picture picture in curResponse.payload.items) {
                // The name Picture must be registered in Spawner.Prefabs, whose indexer throws for
                // an unknown key; Spawn also activates each copy.
                GameObject spawned = Spawner.Spawn("Picture");
                spawned.GetComponent<DisplayPicture>().DisplayPictureData(picture);
                spawned.transform.SetParent(pictureParent);
                spawnObjects.Add(spawned);
            }
        });
    }

    public void CloseClickEvent()
    {
        ChapterScreen.instance.EnableDisableObject(true);
        // UpdateOpenChildObject is called by name through MonoBehaviour.Invoke 0.15 seconds later,
        // after the chapter screen is active again.
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
        gameObject.SetActive(false);
    }
}

public class OurGamesScreen : MonoBehaviour
{
    public static OurGamesScreen instance;
    public string ourGamesData;

    void Awake()
    {
        instance = this;
        gameObject.SetActive(false);
    }

    public void LoadOurGameData()
    {
        CSRequestHelper currentRequest = new CSRequestHelper { Uri = RestApi.getAPI_GetOurGameList(), Method = "GET", Headers = GameManager.instance.getGameData().buildAuthDict() };
        // The answer is kept as the raw string, unparsed, and this callback does no error check.
        ClientServerManager.SendServerCall<string>(currentRequest, (response) => { ourGamesData = response; }, true, false);
    }
}

namespace Assets.Scripts.Managers
{
    public class GameOptionsScreen : MonoBehaviour
    {
        public static GameOptionsScreen instance;
        public Toggle musicToggle;
        public Toggle soundToggle;

        void Awake()
        {
            instance = this;
            gameObject.SetActive(false);
        }

        public void OpenSettingsScreen()
        {
            // The toggles are set from AudioManager before the screen is shown, so they open with
            // the stored settings.
            musicToggle.isOn = AudioManager.SharedInstance.IsMusicEnabled();
            soundToggle.isOn = AudioManager.SharedInstance.IsSfxEnabled();
            gameObject.SetActive(true);
        }

        public void EnableMusicClickEvent()
        {
            AudioManager.SharedInstance.ToggleMusicSettings();
            AudioManager.SharedInstance.PlayButtonClickedSound();
        }

        public void EnableSoundClickEvent()
        {
            AudioManager.SharedInstance.ToggleSfxSettings();
            AudioManager.SharedInstance.PlayButtonClickedSound();
        }

        /// <summary>Gives taps back to the game.</summary>
        public void CloseClickEvent()
        {
            gameObject.SetActive(false);
            GamePlayScreen.instance.UpdateOpenChildObject();
        }
    }
}

/// <summary>The bank: the server's offers, bought through the store; closing returns to where it was opened.</summary>
public class InAppPurchaseScreen : MonoBehaviour
{
    public static InAppPurchaseScreen instance;
    public bool openedFromGame;
    public Transform offerParent;
    readonly List<GameObject> spawnObjects = new List<GameObject>();

    void Awake()
    {
        instance = this;
        gameObject.SetActive(false);
    }

    public void OpenBankScreen(bool fromGame)
    {
        // The origin is kept for CloseClickEvent, which picks the screen to return to from it.
        openedFromGame = fromGame;
        gameObject.SetActive(true);
        // Earlier offer rows are destroyed before the request, as on the memories screen.
        foreach (GameObject spawned in spawnObjects) Spawner.Destroy(spawned);
        spawnObjects.Clear();
        CSRequestHelper currentRequest = new CSRequestHelper { Uri = RestApi.getAPI_GetBankList(), Method = "GET", Headers = GameManager.instance.getGameData().buildAuthDict() };
        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
            BankListResponse.RootObject curResponse = JsonUtility.FromJson<BankListResponse.RootObject>(response);
            if (GameManager.instance.Response_IsLoggedOut(curResponse)) return;
            // Offer rows are only spawned from an answer without errors; the name Offer must be
            // registered in Spawner.Prefabs.
            if (GameManager.instance.Response_HasErrors(curResponse)) {
                GameManager.instance.Response_ShowErrors(string.Empty, curResponse, false);
                return;
            }
            foreach (BankListResponse.Offer offer in curResponse.payload.items) {
                GameObject spawned = Spawner.Spawn("Offer");
                spawned.GetComponent<DisplayOffer>().DisplayOfferData(offer);
                // Each row's button buys its own offer: the foreach variable is a fresh one per
                // pass, so every listener captures a different offer.
                spawned.GetComponent<Button>().onClick.AddListener(() => BuyOffer(offer));
                spawned.transform.SetParent(offerParent);
                spawnObjects.Add(spawned);
            }
        });
    }

    /// <summary>Asks the store for the offer; only a paid purchase is posted to the server, which adds its energy.</summary>
    void BuyOffer(BankListResponse.Offer offer)
    {
        // The store calls back with a paid flag and a receipt; the receipt goes to the server
        // together with the offer's product id.
        StoreWrapper.SharedInstance.BuyProduct(offer.product_id, (paid, receipt) => {
            if (!paid) {
                PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR", false),
                    LocalizationManager.SharedInstance.GetValueForKey("PURCHASE_NOT_PAID", false), (button) => { });
                return;
            }
            CSRequestHelper currentRequest = new CSRequestHelper
            {
                Uri = RestApi.getAPI_PostIAP(),
                Method = "POST",
                Headers = GameManager.instance.getGameData().buildAuthDict(),
                Body = new BankListResponse.PurchaseInputParams { product_id = offer.product_id, receipt = receipt }
            };
            ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
                poco.BaseRootObject curResponse = JsonUtility.FromJson<poco.BaseRootObject>(response);
                if (GameManager.instance.Response_IsLoggedOut(curResponse)) return;
                if (GameManager.instance.Response_HasErrors(curResponse)) {
                    GameManager.instance.Response_ShowErrors(string.Empty, curResponse, false);
                    return;
                }
                // The new energy totals come from the answer's session, not from the offer's
                // energy figure.
                GameManager.instance.getGameData().UpdateEnergyInfo(curResponse.session.avatar.energy_daily, curResponse.session.avatar.energy_premium);
                // The completion report is posted after the energy is stored, and its answer is
                // ignored.
                CSRequestHelper report = new CSRequestHelper { Uri = RestApi.PostAPI_ReportIAP("completed"), Method = "POST", Headers = GameManager.instance.getGameData().buildAuthDict() };
                ClientServerManager.SendServerCall<string>(report, (answer) => { }, true, false);
            });
        });
    }

    public void CloseClickEvent()
    {
        gameObject.SetActive(false);
        // There are three returns: from the chapter list, the chapter screen comes back and
        // UpdateOpenChildObject is called by name 0.15 seconds later; from the game with
        // DressUpScreen's child flag set, only that flag is cleared; otherwise the game screen's
        // UpdateOpenChildObject runs at once.
        if (!openedFromGame) {
            ChapterScreen.instance.EnableDisableObject(true);
            ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
        }
        else if (DressUpScreen.isOpenChildObject) DressUpScreen.isOpenChildObject = false;
        else GamePlayScreen.instance.UpdateOpenChildObject();
    }
}

/// <summary>One offer of the bank: its name, price and energy.</summary>
public class DisplayOffer : MonoBehaviour
{
    public Text txtName;
    public Text txtPrice;
    public Text txtEnergy;

    public void DisplayOfferData(BankListResponse.Offer offer)
    {
        txtName.text = offer.name;
        // The price is shown as the string the server sends, with no formatting.
        txtPrice.text = offer.price;
        txtEnergy.text = offer.energy.ToString();
    }
}

/// <summary>One group of chapters in the chapter list: its name and a line per chapter.</summary>
public class DisplaySeason : MonoBehaviour
{
    public Text txtGroupName;
    public Text txtChapters;

    public void DisplaySeasonData(string groupName, List<ChaptersGroupResponse.Chapter> chapters)
    {
        txtGroupName.text = groupName;
        // Each chapter becomes one line of slug, title and a completed mark, joined with newlines;
        // for example slug c1, title Start and completed true give "c1 Start (completed)". An
        // empty list gives an empty text.
        txtChapters.text = string.Join("\n", chapters.ConvertAll(c => c.slug + " " + c.title + (c.completed ? " (completed)" : string.Empty)));
    }

    public void ClearCurrentData()
    {
        txtGroupName.text = string.Empty;
        txtChapters.text = string.Empty;
    }
}

/// <summary>One picture of the memories with its title.</summary>
public class DisplayPicture : MonoBehaviour
{
    public Text txtTitle;
    public Image image;

    public void DisplayPictureData(PictureListResponse.Picture picture)
    {
        txtTitle.text = picture.title;
        // The address becomes the cache key, so the same image is cached under one name; for
        // example img/a.png gives img_a_png. After a failed download the image keeps its previous
        // sprite.
        AssetCache.instance.EnqueueOneResAndWait(Utils.UrlAsKey(picture.image), picture.image, (bool success) => {
            if (success) image.sprite = AssetCache.instance.LoadSprite(Utils.UrlAsKey(picture.image));
        }, false);
    }
}

/// <summary>One question of the support FAQ with its answer.</summary>
public class DisplayFAQQuestion : MonoBehaviour
{
    public Text txtQuestion;
    public Text txtAnswer;

    public void DisplayFAQData(GetContactFAQ.Item item)
    {
        txtQuestion.text = item.question;
        txtAnswer.text = item.answer;
    }
}

/// <summary>One reward shown as the chest opens.</summary>
public class RandomRewardView : MonoBehaviour
{
    public Text txtAmount;
    public Text txtName;

    public void InitReward(string asset, int value, string name)
    {
        txtAmount.text = value.ToString();
        txtName.text = name;
    }
}
