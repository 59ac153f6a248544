// One test a job of ../shared/DESIGN.md, driven as the start host drives the game.
using System.Linq;
using System.Reflection;
using Assets.Scripts.Api;
using Assets.Scripts.DressUp;
using Assets.Scripts.Helpers;
using ThirdParty.Mediation;
using UnityEngine.UI;
using Utility;
using Xunit;

/// <summary>
/// Joins the "game" collection, so xUnit gives every test here the one Game fixture and runs them
/// one after another, never side by side; the scene, the server and the prefs carry over between
/// tests, which is why most begin with Game.NewPlayer or Game.NewGuest.
/// </summary>
[Collection("game")]
public class JobTests
{
    /// <summary>
    /// Looked up anew on each read, so it follows whatever GameManager.instance is at that moment
    /// rather than one taken earlier.
    /// </summary>
    static GameData Data { get { return GameManager.instance.getGameData(); } }

    /// <summary>Plays chapter 1 from the chapter screen to its end: dialogue, an answer and the input box.</summary>
    internal static string PlayChapterOne()
    {
        // The play button first shows the chapter title screen; the 50 frames carry the game past
        // it into the first scene, as the chapter list test checks.
        Game.Run("ChapterScreen.PlayButtonClickEvent", "frames 50");
        // Two taps move the dialogue on to the question.
        Game.Run("GamePlayScreen.OnPointerClick", "frames 30", "GamePlayScreen.OnPointerClick", "frames 30");
        // Picks the first answer and keeps the screen it leads to for the callers.
        string answered = Game.Run("GamePlayScreen.OnAnswerButton 0", "frames 30");
        // A further tap reaches the input box, which is filled with the name Kim before it is
        // confirmed.
        Game.Run("GamePlayScreen.OnPointerClick", "frames 30", "GamePlayScreen.textAskDialogInputField=Kim");
        // Joins the answer's screen and the last one, so callers can look for text from either,
        // such as the closing narration and the EndOfChapter screen.
        return answered + Game.Run("GamePlayScreen.OnInputDataOK", "frames 30");
    }

    [Fact]
    public void SplashLoadsConfigurationAndTheTitleScreenPlaysAsAGuest()
    {
        // NewPlayer logs out and lets the splash run, so the title screen must show and the big
        // configuration must be loaded by then.
        Assert.Contains("[TitleScreen]", Game.NewPlayer());
        Assert.NotNull(Data.GetBigConfig());
        Assert.Contains("[ChapterScreen]", Game.Run("TitleScreen.PlayAsGuestClickEvent", "frames 20"));
        Assert.True(Data.IsUserLoggedIn() && Data.IsGuestUser);
        // A guest's name on the My Account screen is Player followed by the avatar id.
        Assert.Contains("inputFieldUserName=Player" + Data.GetAvatarId(), Game.Run("ChapterScreen.SettingsButtonClickEvent", "SettingsScreen.MyAccountClickEvent", "frames 10"));
    }

    /// <summary>Logs in from the title screen with the e-mail and password, as LoginScreen does.</summary>
    static string LogIn(string email, string password = "secret12")
    {
        // Starts from the title screen, so callers log out with Game.NewPlayer first; the default
        // password is the one Game.SignUp uses.
        return Game.Run("TitleScreen.LoginClickEvent", "LoginScreen.inputEmailAddress=" + email,
            "LoginScreen.inputPassword=" + password, "LoginScreen.SignInWithWelsanoAccountClickEvent", "frames 20");
    }

    [Fact]
    public void LoginWithEmailAndPasswordShowsTheAccountsChapters()
    {
        // Builds two accounts from two new guests: the first plays chapter 1, the second is signed
        // up and left fresh.
        Game.NewGuest();
        string played = Game.SignUp();
        PlayChapterOne();
        Game.NewGuest();
        string fresh = Game.SignUp();
        Game.NewPlayer();
        string shown = LogIn(played);
        Assert.Contains("txtBody=You are logged in.", shown);
        // The completed chapter comes back with the first account's login on a device that was
        // just reset.
        Assert.Contains("1 The letter (completed)", shown);
        Assert.Equal(played, Data.EmailId);
        Game.NewPlayer();
        // The fresh account must show no completed chapter, so the chapters shown follow the
        // account that logs in.
        Assert.DoesNotContain("(completed)", LogIn(fresh));
        Assert.Equal(fresh, Data.EmailId);
    }

    [Fact]
    public void SignUpRegistersTheGuestAndShowsTheAccount()
    {
        Game.NewGuest();
        int avatar = Data.GetAvatarId();
        string email = Game.SignUp();
        Assert.Contains("E-mail <b>" + email + "</b>", Game.Run("show"));
        Assert.False(Data.IsGuestUser);
        Assert.Equal(avatar, Data.GetAvatarId());
    }

    [Fact]
    public void FacebookLogin()
    {
        Game.NewPlayer();
        // No e-mail or password is typed: the Facebook path alone must end on the logged-in popup
        // and leave a non-guest user.
        Assert.Contains("txtBody=You are logged in.", Game.Run("TitleScreen.LoginClickEvent", "LoginScreen.LoginWithFacebookClickEvent", "frames 20"));
        Assert.False(Data.IsGuestUser);
    }

    [Fact]
    public void MenuOpensFreeEnergyAndDressUp()
    {
        Game.NewGuest();
        Assert.Contains("[FreeApScreen]", Game.Run("ChapterScreen.MenuButtonClickEvent", "MenuScreen.FreeApClickEvent", "frames 20"));
        // The menu button is run again for the second screen, and the dress-up screen is
        // recognised by its Outfit header.
        Assert.Contains("headerText=Outfit", Game.Run("ChapterScreen.MenuButtonClickEvent", "MenuScreen.DressUpClickEvent", "frames 50"));
    }

    [Fact]
    public void BankShowsTheOffersRefusesAnUnpaidPurchaseAndClosesBackToTheChaptersOrTheGame()
    {
        Game.NewGuest();
        Assert.Contains("txtName=A handful of energy | txtPrice=0.99 EUR | txtEnergy=5", Game.Run("ChapterScreen.MenuButtonClickEvent", "MenuScreen.BankClickEvent", "frames 10"));
        Assert.Contains("txtBody=The purchase was not paid: nothing is added.", Game.Run("click Offer 1", "frames 10"));
        // 2 is the energy a new guest starts with, as the dress-up, free-energy and restart tests
        // also count.
        Assert.Equal(2, Data.EnergyDaily + Data.EnergyPremium);
        // OK closes the refusal popup before the bank is closed back to the chapter list.
        Assert.Contains("[ChapterScreen]", Game.Run("PopupScreen.OkClickEvent", "InAppPurchaseScreen.CloseClickEvent", "frames 10"));
        // The bank opened during chapter 1 closes back to the game, so the next tap must show the
        // next line of the chapter.
        Game.Run("ChapterScreen.PlayButtonClickEvent", "frames 50", "GamePlayScreen.InAppClickEvent", "frames 10", "InAppPurchaseScreen.CloseClickEvent");
        Assert.Contains("textNPCMiddleTextTyper=It is from your brother.", Game.Run("GamePlayScreen.OnPointerClick", "frames 30"));
    }

    [Fact]
    public void MemoriesShowThePicturesOfTheCompletedChapters()
    {
        Game.NewGuest();
        // Before chapter 1 is completed, its picture must not be among the memories.
        Assert.DoesNotContain("txtTitle=The letter", Game.Run("ChapterScreen.MenuButtonClickEvent", "MenuScreen.MemoriesClickEvent", "frames 10"));
        Assert.Contains("[ChapterScreen]", Game.Run("PicturePageScreen.CloseClickEvent"));
        PlayChapterOne();
        string shown = Game.Run("EndOfChapter.BtnBackToChaptersClicked", "frames 20", "ChapterScreen.MenuButtonClickEvent", "MenuScreen.MemoriesClickEvent", "frames 10");
        Assert.Contains("[PicturePageScreen] txtTitle=The letter", shown);
        // Chapter 2 is not played in this test, so its title must not appear.
        Assert.DoesNotContain("The call", shown);
        Game.Run("PicturePageScreen.CloseClickEvent");
    }

    [Fact]
    public void InGameOptionsToggleTheSoundAndGiveTapsBackToTheGame()
    {
        Game.NewGuest();
        Game.Run("ChapterScreen.PlayButtonClickEvent", "frames 50", "GamePlayScreen.GamesOptionsClickEvent", "GameOptionsScreen.EnableSoundClickEvent");
        Assert.False(AudioManager.SharedInstance.IsSfxEnabled());
        // The screen shown while the options are open is kept, and a tap must leave it unchanged.
        string scene = Game.Run("frames 30");
        Assert.Equal(scene, Game.Run("GamePlayScreen.OnPointerClick", "frames 30"));
        // Sound back on and the options closed, taps reach the game again, so the next tap must
        // change the screen.
        string closed = Game.Run("GameOptionsScreen.EnableSoundClickEvent", "GameOptionsScreen.CloseClickEvent");
        Assert.NotEqual(closed, Game.Run("GamePlayScreen.OnPointerClick", "frames 30"));
        Assert.True(AudioManager.SharedInstance.IsSfxEnabled());
    }

    [Fact]
    public void ChapterListPlaysTheChapterAfterItsTitle()
    {
        Assert.Contains("txtChapters=1 The letter", Game.NewGuest());
        Assert.Contains("[ChapterTitleScreen] textTitle=Chapter 1 | textDesc=The letter", Game.Run("ChapterScreen.PlayButtonClickEvent"));
        // Fifty frames take the title screen away and start the narration of chapter 1.
        Assert.Contains("textNarrativeTextTyper=A letter waits at your door.", Game.Run("frames 50"));
    }

    [Fact]
    public void GameplayShowsDialogueSceneAndAnswersUpToTheInputBox()
    {
        Game.NewGuest();
        string start = Game.Run("ChapterScreen.PlayButtonClickEvent", "frames 50");
        // The opening scene of chapter 1 comes with a flashback filter and rain.
        Assert.Contains("txtFilter=flashback", start);
        Assert.Contains("txtWeather=rain", start);
        string end = PlayChapterOne();
        Assert.Contains("textNarrativeTextTyper=You read it twice.", end);
        Assert.Contains("[EndOfChapter]", end);
    }

    [Fact]
    public void EndOfChapterLikesAndGoesOnToTheCallAndMessages()
    {
        Game.NewGuest();
        PlayChapterOne();
        Assert.Contains("textThanks=Thank you!", Game.Run("EndOfChapter.BtnLikeClicked"));
        // Next chapter first shows chapter 2's title; after 60 frames chapter 2 begins as a phone
        // call.
        Assert.Contains("textTitle=Chapter 2 | textDesc=The call", Game.Run("EndOfChapter.BtnNextChapterClicked"));
        Assert.Contains("[GamePlayPhoneCall]", Game.Run("frames 60"));
        Assert.Contains("txtMessages=Anna: Meet me tonight.", Game.Run("GamePlayScreen.OnPointerClick", "frames 30"));
        // A tap, then the second answer (index 1), lead to the player's thoughts.
        Game.Run("GamePlayScreen.OnPointerClick", "frames 30", "GamePlayScreen.OnAnswerButton 1", "frames 30");
        Assert.Contains("mePanelThoughtsTextTyper=What now?", Game.Run("GamePlayScreen.OnPointerClick", "frames 30"));
        // The like has moved the yes result to x = 150 in its parent's space; the check is exact.
        Assert.Equal(150, Scene.Get<EndOfChapter>().likeResultYes.transform.localPosition.x);
        Assert.Contains("textThanks=Thank you!", Game.Run("EndOfChapter.BtnDislikeClicked", "frames 10"));
    }

    [Fact]
    public void DressUpBuysAnItemAndSavesTheOutfit()
    {
        Game.NewGuest();
        Game.Run("ChapterScreen.MenuButtonClickEvent", "MenuScreen.DressUpClickEvent", "frames 50", "click ButtonItemCategory 1");
        // The first cloth of category 1 costs 2.
        Assert.Contains("txtMessage=Price: 2", Game.Run("click ButtonCloth 1"));
        Game.Run("DressUpPopupScreen.OkayClickEvent", "frames 10", "DressUpScreen.CloseClickEvent", "frames 20");
        // The purchase spends the price of 2 from the guest's starting 2, leaving 0.
        Assert.Equal(0, Data.EnergyDaily + Data.EnergyPremium);

        Game.Run("ChapterScreen.MenuButtonClickEvent", "MenuScreen.DressUpClickEvent", "frames 50", "click ButtonItemCategory 1");
        // Reopens dress-up and finds the active cloth button for item 11; Single throws unless
        // exactly one matches.
        ButtonCloth longHair = Scene.Get<DressUpScreen>().GetComponentsInChildren<ButtonCloth>().Single(b => b.gameObject.activeInHierarchy && b.Item.id == 11);
        // Reads the private field redFrame by reflection, so renaming or retyping that field
        // breaks the test; its image must be enabled after the screen was closed and reopened.
        Assert.True(((Image)typeof(ButtonCloth).GetField("redFrame", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(longHair)).enabled);
        Game.Run("DressUpScreen.CloseClickEvent", "frames 20");
    }

    [Fact]
    public void DressUpPreviewTakesTheSkinAndTheClickedClothes()
    {
        // Runs without NewGuest, from whatever the previous test left: skin 2 is chosen, then hair
        // 1 and shirt 2 are clicked.
        Game.Run("DressManager.OnAvatarColorClicked 2", "click Hair 1", "click Shirt 2");
        var dress = Scene.Get<DressManager>();
        // Reads private Image fields of DressManager by reflection, so their names are bound to
        // the strings below.
        Image Model(string name) { return (Image)typeof(DressManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dress); }
        // Each model takes the sprite of what was chosen: skin 2 on the dummy, hair 1 and shirt 2.
        Assert.Equal(new[] { "dummySkin2", "spriteHair1", "spriteShirts2" }, new[] { "dummy", "modelHair", "modelTop" }.Select(f => Model(f).sprite.name));
        // Where keeps the hierarchy order, so Hair1 must come before Shirt2 for this order to
        // match; Hair1 must still be interactable and Shirt2 not.
        Assert.Equal(new[] { true, false }, dress.GetComponentsInChildren<Button>().Where(b => b.name == "Hair1" || b.name == "Shirt2").Select(b => b.interactable));
        Game.Run("click Jacket 1");
        // The jacket takes the shirt's place on modelTop while the hair stays.
        Assert.Equal(new[] { "spriteHair1", "spriteJacket1" }, new[] { "modelHair", "modelTop" }.Select(f => Model(f).sprite.name));
    }

    [Fact]
    public void FreeEnergyFromTheCalendarOnceADayWithAVideoAndFromTheChest()
    {
        Game.NewGuest();
        string shown = Game.Run("ChapterScreen.MenuButtonClickEvent", "MenuScreen.FreeApClickEvent", "frames 30");
        Assert.Contains("dailyRewardTimerText=Open", shown);
        Assert.Contains("txtCalendarRewardBonus=1", shown);
        // The native ad view inside the free-energy screen, kept to check that its clicks stay
        // enabled after each claim.
        var ad = Scene.Get<FreeApScreen>().GetComponentInChildren<NativeAdView>();
        // The first two claims run with no video to offer.
        MediationManager.SharedInstance.HasVideo = false;
        Game.Run("FreeApScreen.ClaimCalendarChestClickEvent", "PopupScreen.OkClickEvent");
        Assert.True(ad.clicksEnabled);
        Game.Run("FreeApScreen.OpenDailyEarningClickEvent", "PopupScreen.OkClickEvent");
        Assert.True(ad.clicksEnabled);
        MediationManager.SharedInstance.HasVideo = true;
        // Once a video is there, the chest claim offers 2 more energy.
        Assert.Contains("txtBody=Watch a video for 2 more energy?", Game.Run("FreeApScreen.ClaimCalendarChestClickEvent"));
        Game.Run("PopupScreen.OkClickEvent", "frames 80");
        // Written as a sum: 2 to start, 1 from each of the two claims made without a video, and 2
        // from the video watched during the 80 frames.
        Assert.Equal(2 + 1 + 1 + 2, Data.EnergyDaily + Data.EnergyPremium);
        // A further claim then shows no popup.
        Assert.DoesNotContain("[PopupScreen]", Game.Run("FreeApScreen.ClaimCalendarChestClickEvent"));
        Game.Run("FreeApScreen.OpenSafeWinsClickEvent", "frames 120");
        // Opening the safe adds 2 more once its 120 frames have run.
        Assert.Equal(2 + 1 + 1 + 2 + 2, Data.EnergyDaily + Data.EnergyPremium);
    }

    [Fact]
    public void SettingsTurnTheMusicOffAndLogOut()
    {
        Game.NewGuest();
        Game.SignUp();
        Game.Run("ChapterScreen.SettingsButtonClickEvent", "SettingsScreen.EnableMusicClickEvent");
        Assert.False(AudioManager.SharedInstance.IsMusicEnabled());
        Assert.Contains("[TitleScreen]", Game.Run("SettingsScreen.EnableMusicClickEvent", "SettingsScreen.LogoutClickEvent", "frames 100"));
        // Music turned back on before the logout is still on after it.
        Assert.True(AudioManager.SharedInstance.IsMusicEnabled());
        Assert.False(Data.IsUserLoggedIn());
    }

    [Fact]
    public void MyAccountRenamesTheAvatarAndChangesTheLanguage()
    {
        Game.NewGuest();
        Game.Run("ChapterScreen.SettingsButtonClickEvent", "SettingsScreen.MyAccountClickEvent", "frames 10", "MyAccountScreen.inputFieldUserName=Kim");
        // UpdateUserName is given the name of the field to read as its argument.
        Assert.Contains("txtBody=Your name is updated.", Game.Run("MyAccountScreen.UpdateUserName inputFieldUserName", "frames 10"));
        Assert.Equal("Kim", Data.Username);
        // Language 1 is French: the chapter labels switch to Chapitre, and the FAQ address takes
        // the /fr/ path.
        Assert.Contains("txtChapterDesc1TopPanel=Chapitre 1", Game.Run("PopupScreen.OkClickEvent", "MyAccountScreen.ChangeLanguageClickEvent", "LanguageScreen.LanguageClickEvent 1", "frames 100"));
        Assert.Contains("/fr/", RestApi.getAPI_GetFaqList());
        Assert.Contains("Language=français", Game.Run("ChapterScreen.SettingsButtonClickEvent", "SettingsScreen.MyAccountClickEvent", "frames 10"));
        // Language 0 brings the English labels back, so the tests that follow read English texts
        // again.
        Assert.Contains("txtChapterDesc1TopPanel=Chapter 1", Game.Run("MyAccountScreen.ChangeLanguageClickEvent", "LanguageScreen.LanguageClickEvent 0", "frames 100"));
    }

    [Fact]
    public void MyAccountDeletesTheAccount()
    {
        Game.NewGuest();
        string email = Game.SignUp();
        // The deleteAccountThisGame flag is set before the delete click, and the popup's OK
        // confirms the deletion.
        Game.Run("MyAccountScreen.deleteAccountThisGame=true", "MyAccountScreen.DeleteAccountClickEvent", "PopupScreen.OkClickEvent", "frames 100");
        Assert.False(Data.IsUserLoggedIn());
        Assert.Contains("txtBody=Wrong e-mail or password.", LogIn(email));
    }

    [Fact]
    public void SupportListsTheFaqAndSendsAMessage()
    {
        Game.NewGuest();
        Assert.Contains("txtQuestion=How do I get energy?", Game.Run("SettingsScreen.SupportClickEvent", "frames 20"));
        foreach (string message in new[] { "Hello", "Thanks" })
        {
            // In the second round OK closes the popup left by the first send; each round must end
            // on the sent popup over the support screen.
            string shown = Game.Run("PopupScreen.OkClickEvent", "SupportScreen.SupportSelectionClickEvent 0", "SupportSubScreen.inputEmail=a@mail.test",
                "SupportSubScreen.inputMessage=" + message, "SupportSubScreen.SendClickEvent");
            Assert.Contains("txtBody=Your message is sent.", shown);
            Assert.Contains("[SupportScreen]", shown);
        }
    }

    [Fact]
    public void LoggedUserIsKeptBetweenStarts()
    {
        Game.NewGuest();
        string email = Game.SignUp();
        // The Authorization header of the signed-up user, to compare after the restart.
        string header = Data.buildAuthDict()["Authorization"];
        // Restart starts the server again and reloads the prefs from their file, so only what was
        // saved carries over.
        Game.Restart();
        // A new GameData reads the persisted user: the same e-mail and the same Authorization
        // header.
        var kept = new GameData();
        Assert.True(kept.IsUserPersisted());
        Assert.Equal(email, kept.EmailId);
        Assert.Equal(header, kept.buildAuthDict()["Authorization"]);
        Game.Run("MyAccountScreen.LoadUserName", "frames 10");
        Assert.True(Data.IsUserLoggedIn());
        Assert.Equal(2, Data.EnergyDaily + Data.EnergyPremium);
        GameData data = Data;
        // A second GameManager is added; the chapter screen must still show, and Data must give
        // the very same GameData object as before.
        new UnityEngine.GameObject("GameManager").AddComponent<GameManager>();
        Assert.Contains("[ChapterScreen]", Game.Run("frames 10"));
        Assert.Same(data, Data);
    }
}
