using Xunit;

[Collection("game")]
public class JobTests
{
    [Fact]
    public void SplashLoadsConfigurationLogsInAGuestAndShowsTheChapters()
    {
        Assert.True(GameManager.instance.getGameData().IsUserLoggedIn());
        Assert.Contains("[ChapterScreen]", Game.Run("show"));
    }
}
