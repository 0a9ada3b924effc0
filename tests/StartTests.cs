using Xunit;

public class StartTests : GameWorld
{
    [Fact]
    public void BootRegistersManagersLoadsGameAndShowsStartScreen()
    {
        Launch(firstLaunch: true);

        Assert.NotNull(Toolbox.Instance.statePersister);
        Assert.NotNull(Toolbox.Instance.soundManager);
        Assert.NotNull(Toolbox.Instance.inAppManager);
        Assert.NotNull(Toolbox.Instance.gameCenterManager);
        Assert.NotNull(Gm);
        Assert.Equal(Constants.GameState.GameStartScreen, Sp.gameState);
        Assert.True(Shows("GDPRText"));
    }
}
