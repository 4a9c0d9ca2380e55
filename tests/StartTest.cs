/*
 * Checks that launching lands on the play screen with gameplay already in the playing state.
 */
using Xunit;

public class StartTest : GameTest
{
    [Fact]
    public void SplashLoadsTheStartupSceneAndShowsThePlayScreen()
    {
        Assert.Equal("MENU_PLAYSCREEN", ActiveMenu);
        Assert.Equal(GameplayState.playing, GameplayManager.Instance.GetState());
    }
}
