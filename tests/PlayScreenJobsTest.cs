/*
 * Covers two play-screen jobs: firing the cannon at the start of a run, and opening the
 * cross-promotion pages, where the back key closes the open popup before it asks to quit.
 */
using UnityEngine;
using Xunit;

public class PlayScreenJobsTest : JobTest
{
    [Fact]
    public void TheCannonShootsThePlayerToItsRangeAtTheStartOfARun()
    {
        // The range a player earns over earlier runs.
        Reopen("monetization=cannonRange", 25);

        Run("call Menu_PlayScreen.OnClickSkipTo", "wait 1", "call Popup_UseCannon.OnClickTutorial", "wait 6");

        // A score of 25 means the shot carried the player exactly to the saved range.
        Assert.Equal(25, GameplayManager.Instance.GetScore());
        Assert.True(CloudManager.Instance.LoadBool("monetization=hasUsedCannon", true));
    }

    [Fact]
    public void MoreGamesShowTheCrossPromotionAndTheBackKeyQuits()
    {
        // The more games and options buttons show from the second session on.
        Reopen();

        string printed = Printed("call Menu_PlayScreen.OnClickNoodleNewsMoreGames", "call Menu_PlayScreen.OnClickOptions",
            "wait 1", "call Popup_Options.OnClickMoreGames", "key escape", "wait 1");
        Assert.Contains("Ad: NoodleNews more games", printed);
        Assert.Contains("Ad: GarraTix more games", printed);
        // The first escape only closed the options popup; only a second press requests the quit.
        Assert.False(Engine.quitRequested);

        Run("key escape");

        Assert.True(Engine.quitRequested);
    }
}
