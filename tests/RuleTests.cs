// The rules, branches and error paths that the jobs rest on.
using System;
using System.Reflection;
using ThirdParty.Facebook;
using Xunit;

/// <summary>
/// Each test drives the game by passing Game.Run a sequence of steps and then checks the text it
/// returns. A step can call a screen handler, set a screen field with "Screen.field=value", wait
/// with "frames N" or press a button with "click Name N". The returned text carries popup bodies as
/// "txtBody=..." and open screens in brackets. Tests start from Game.NewGuest or Game.NewPlayer and
/// read or change shared state through GameManager.instance, FBManager and
/// StoreWrapper.SharedInstance. The xunit collection makes these tests run one at a time instead of
/// in parallel, since they all share that state.
/// </summary>
[Collection("game")]
public class RuleTests
{
    [Fact]
    public void LoginRefusesAnEmptyFieldAndAWrongPasswordAndRecoversAKnownEmail()
    {
        Game.NewGuest();
        string email = Game.SignUp();
        // The account now exists, so the fresh player below logs in with an e-mail the server
        // knows.
        Game.NewPlayer();
        // Only the password is blank here, and that alone is enough to raise the empty-field
        // popup.
        Assert.Contains("txtBody=E-mail and password can't be empty.", Game.Run("TitleScreen.LoginClickEvent", "LoginScreen.inputEmailAddress=" + email, "LoginScreen.inputPassword=", "LoginScreen.SignInWithWelsanoAccountClickEvent"));
        // The frames give the failed sign-in time to answer before the output is read.
        Assert.Contains("txtBody=Wrong e-mail or password.", Game.Run("LoginScreen.inputPassword=wrong12", "LoginScreen.SignInWithWelsanoAccountClickEvent", "frames 20"));
        Assert.False(GameManager.instance.getGameData().IsUserLoggedIn());
        Assert.Contains("txtBody=The e-mail can't be empty.", Game.Run("PopupScreen.OkClickEvent", "LoginScreen.RecoverAPasswordClickEvent", "RecoverPasswordScreen.SendClickEvent"));
        // The "x" prefix gives an e-mail that no account has.
        Assert.Contains("txtBody=No account has this e-mail.", Game.Run("PopupScreen.OkClickEvent", "RecoverPasswordScreen.inputEmailAddress=x" + email, "RecoverPasswordScreen.SendClickEvent"));
        string sent = Game.Run("PopupScreen.OkClickEvent", "RecoverPasswordScreen.inputEmailAddress=" + email, "RecoverPasswordScreen.SendClickEvent");
        Assert.Contains("txtBody=A message to reset your password is sent to your e-mail.", sent);
        // After the reset message the login screen is still the one shown.
        Assert.Contains("[LoginScreen]", sent);
        Assert.Contains("[TitleScreen]", Game.Run("PopupScreen.OkClickEvent", "LoginScreen.CloseClickEvent"));
    }

    [Fact]
    public void SigningInFromMyAccountShowsThatAccountsChapters()
    {
        Game.NewGuest();
        string email = Game.SignUp();
        // The account gets a completed chapter, which can show up later only by signing back into
        // it.
        JobTests.PlayChapterOne();
        // A new guest has no progress of its own, so the completed chapter in the output must come
        // from the signed-in account.
        Game.NewGuest();
        Game.Run("ChapterScreen.SettingsButtonClickEvent", "SettingsScreen.MyAccountClickEvent", "frames 10", "MyAccountScreen.AlreadyWelsanoAccountClickEvent",
            "AlreadyHaveWelsanoAccount.inputEmailAddress=" + email, "AlreadyHaveWelsanoAccount.inputPassword=secret12", "AlreadyHaveWelsanoAccount.SignInWithWelsanoAccountClickEvent", "frames 20");
        Assert.Contains("1 The letter (completed)", Game.Run("PopupScreen.OkClickEvent", "MyAccountScreen.CloseClickEvent", "frames 10"));
        Game.NewGuest();
        Game.Run("ChapterScreen.SettingsButtonClickEvent", "SettingsScreen.MyAccountClickEvent", "frames 10", "MyAccountScreen.AlreadyWelsanoAccountClickEvent");
        Assert.Contains("[ChapterScreen]", Game.Run("AlreadyHaveWelsanoAccount.LoginWithFacebookClickEvent", "frames 20"));
    }

    [Fact]
    public void ACancelledFacebookSignUpLeavesOneWaitingHandlerAndNoneAfterTheClose()
    {
        Game.NewGuest();
        string[] profile = FBManager.Profile;
        // With no profile, the Facebook profile load cannot finish, so the handler stays
        // subscribed across both clicks.
        FBManager.Profile = null;
        Game.Run("SignupWelsanoAccount.OpenSignUpWelsanoAccount", "SignupWelsanoAccount.SignUpWithFacebookClickEvent", "SignupWelsanoAccount.SignUpWithFacebookClickEvent");
        FBManager.Profile = profile;
        // Reflection reads the private delegate behind the profile-loaded event.
        FieldInfo loaded = typeof(FBManager).GetField("OnFacebookProfileLoaded", BindingFlags.Instance | BindingFlags.NonPublic);
        // Two clicks still leave exactly one handler, so repeated clicks do not stack
        // subscriptions.
        Assert.Single(((Delegate)loaded.GetValue(FBManager.SharedInstance)).GetInvocationList());
        Game.Run("SignupWelsanoAccount.CloseClickEvent", "frames 10");
        // Closing the screen clears the delegate entirely.
        Assert.Null(loaded.GetValue(FBManager.SharedInstance));
        Game.Run("SignupWelsanoAccount.OpenSignUpWelsanoAccount", "SignupWelsanoAccount.SignUpWithFacebookClickEvent", "frames 20");
        // With the profile restored, the Facebook sign-up finishes and the player stops being a
        // guest.
        Assert.False(GameManager.instance.getGameData().IsGuestUser);
    }

    [Fact]
    public void SignUpRefusesAnEmptyFieldAndATakenEmail()
    {
        Game.NewGuest();
        Assert.Contains("txtBody=E-mail and password can't be empty.", Game.Run("SignupWelsanoAccount.inputEmailAddress=", "SignupWelsanoAccount.SignUpWithWelsanoAccountClickEvent"));
        string email = Game.SignUp();
        Game.NewGuest();
        Assert.Contains("txtBody=This e-mail is already registered.", Game.Run("SignupWelsanoAccount.inputEmailAddress=" + email,
            "SignupWelsanoAccount.inputPassword=secret12", "SignupWelsanoAccount.SignUpWithWelsanoAccountClickEvent", "frames 20"));
        // A refused sign-up leaves the player a guest.
        Assert.True(GameManager.instance.getGameData().IsGuestUser);
    }

    [Fact]
    public void TooLittleEnergyOpensTheBankForAnItemAndRefusesAChapter()
    {
        Game.NewGuest();
        // Taking the first cloth of category 1 with OK leaves too little energy for the first
        // cloth of category 2.
        Game.Run("ChapterScreen.MenuButtonClickEvent", "MenuScreen.DressUpClickEvent", "frames 50", "click ButtonItemCategory 1",
            "click ButtonCloth 1", "DressUpPopupScreen.OkayClickEvent", "frames 10", "click ButtonItemCategory 2");
        Assert.Contains("[InAppPurchaseScreen]", Game.Run("click ButtonCloth 1"));
        Game.Run("InAppPurchaseScreen.CloseClickEvent");
        // Closing the bank clears the flag that a child screen is open over dress-up.
        Assert.False(Assets.Scripts.DressUp.DressUpScreen.isOpenChildObject);
        Assert.Contains("txtBody=You are out of energy. Visit the bank?", Game.Run("DressUpScreen.CloseClickEvent", "frames 20", "ChapterScreen.PlayButtonClickEvent", "frames 50"));
        // Cancelling the out-of-energy popup must not start the chapter.
        Assert.DoesNotContain("[GamePlayScreen]", Game.Run("PopupScreen.CancelClickEvent", "frames 20"));
    }

    [Fact]
    public void AnEmptyNameIsNotSentAndLeavesTheGameUsable()
    {
        Game.NewGuest();
        string shown = Game.Run("ChapterScreen.SettingsButtonClickEvent", "SettingsScreen.MyAccountClickEvent", "frames 10", "MyAccountScreen.inputFieldUserName=", "MyAccountScreen.UpdateUserName inputFieldUserName");
        // No loading panel means no request was sent for the empty name.
        Assert.DoesNotContain("[LoadingPanel]", shown);
        Assert.Contains("[ChapterTitleScreen]", Game.Run("MyAccountScreen.CloseClickEvent", "frames 10", "ChapterScreen.PlayButtonClickEvent"));
    }

    [Fact]
    public void APaidPurchaseAddsTheOffersEnergy()
    {
        Game.NewGuest();
        // Every payment succeeds until the next assignment.
        ThirdParty.StoreWrappers.StoreWrapper.SharedInstance.Pay = productId => true;
        Game.Run("ChapterScreen.MenuButtonClickEvent", "MenuScreen.BankClickEvent", "frames 10", "click Offer 1", "frames 10");
        // Payments fail again so that later tests cannot buy by accident.
        ThirdParty.StoreWrappers.StoreWrapper.SharedInstance.Pay = productId => false;
        // The expected total of 32 splits into the guest's starting 2 and the 30 that the first
        // offer adds.
        Assert.Equal(2 + 30, GameManager.instance.getGameData().EnergyDaily + GameManager.instance.getGameData().EnergyPremium);
        Game.Run("InAppPurchaseScreen.CloseClickEvent");
    }

    [Fact]
    public void SupportRefusesAnEmptyMessage()
    {
        Game.NewGuest();
        // Support topic 1 is chosen and sent with no message typed.
        Assert.Contains("txtBody=The message can't be empty.", Game.Run("SettingsScreen.SupportClickEvent", "frames 20", "SupportScreen.SupportSelectionClickEvent 1", "SupportSubScreen.SendClickEvent"));
    }
}
