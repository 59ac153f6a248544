// The rules, branches and error paths that the jobs rest on.
using Xunit;

[Collection("game")]
public class RuleTests
{
    [Fact]
    public void LoginRefusesAnEmptyFieldAndAWrongPasswordAndOffersPasswordRecovery()
    {
        Game.NewGuest();
        string email = Game.SignUp();
        Game.NewGuest();
        Assert.Contains("txtBody=E-mail and password can't be empty.", Game.Run("LoginScreen.inputEmailAddress=" + email, "LoginScreen.inputPassword=", "LoginScreen.SignInWithWelsanoAccountClickEvent"));
        Assert.Contains("txtBody=Wrong e-mail or password.", Game.Run("LoginScreen.inputPassword=wrong12", "LoginScreen.SignInWithWelsanoAccountClickEvent", "frames 20"));
        Assert.True(GameManager.instance.getGameData().IsGuestUser);
        Assert.Contains("[RecoverPasswordScreen]", Game.Run("PopupScreen.OkClickEvent", "LoginScreen.RecoverAPasswordClickEvent"));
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
        Assert.True(GameManager.instance.getGameData().IsGuestUser);
    }

    [Fact]
    public void TooLittleEnergyOpensTheBankForAnItemAndRefusesAChapter()
    {
        Game.NewGuest();
        Game.Run("ChapterScreen.MenuButtonClickEvent", "MenuScreen.DressUpClickEvent", "frames 50", "click ButtonItemCategory 1",
            "click ButtonCloth 1", "DressUpPopupScreen.OkayClickEvent", "frames 10", "click ButtonItemCategory 2");
        Assert.Contains("[InAppPurchaseScreen]", Game.Run("click ButtonCloth 1"));
        Assert.Contains("txtBody=You are out of energy. Visit the bank?", Game.Run("DressUpScreen.CloseClickEvent", "frames 20", "ChapterScreen.PlayButtonClickEvent", "frames 50"));
        Assert.DoesNotContain("[GamePlayScreen]", Game.Run("PopupScreen.CancelClickEvent", "frames 20"));
    }

    [Fact]
    public void SupportRefusesAnEmptyMessage()
    {
        Game.NewGuest();
        Assert.Contains("txtBody=The message can't be empty.", Game.Run("SettingsScreen.SupportClickEvent", "frames 20", "SupportScreen.SupportSelectionClickEvent 1", "SupportSubScreen.SendClickEvent"));
    }
}
