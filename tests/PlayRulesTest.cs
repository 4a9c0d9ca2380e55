/*
 * Checks the play rules of a run: where platforms sit, when a landing holds, how the score follows
 * the rows reached and what each way to continue after a fall costs. Most continue tests start
 * from ReopenOnRow25, which saves a cannon range of 25 and fires it so the run begins at score 25.
 * They then call Fall, which jumps with false and waits a second so the continue menu is up.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlayRulesTest : JobTest
{
    /// <summary>
    /// It is looked up afresh on each use, so it finds the continue menu shown after the latest
    /// fall.
    /// </summary>
    static Menu_Continue Continue
    {
        get { return Object.FindObjectOfType<Menu_Continue>(); }
    }

    // A later session, standing on row 25 after the free first cannon shot.
    void ReopenOnRow25(params object[] keysAndValues)
    {
        // The caller's key-value pairs come first and the cannon range is appended, so the list
        // stays in pairs for Reopen.
        List<object> saved = new List<object>(keysAndValues) { "monetization=cannonRange", 25 };
        Reopen(saved.ToArray());
        Run("call Menu_PlayScreen.OnClickSkipTo", "wait 1", "call Popup_UseCannon.OnClickTutorial", "wait 5");
        // Every test built on this assumes the run starts at 25, so it is checked here once.
        Assert.Equal(25, GameplayManager.Instance.GetScore());
    }

    static void Fall()
    {
        Jump(false);
        Run("wait 1");
    }

    [Fact]
    public void RowsAreTwoUnitsApartInTheThreeLanes()
    {
        List<float> rows = new List<float>();
        foreach (Platform platform in Object.FindObjectsOfType<Platform>())
        {
            rows.Add(platform.GetTarget().y);
            Assert.Contains(platform.GetTarget().x, new float[] { -2, 0, 2 });
        }
        rows.Sort();

        // Fifteen platforms whose sorted heights must be 2, 4, ..., 30, one per row with no gaps
        // or duplicates.
        Assert.Equal(15, rows.Count);
        for (int i = 0; i < rows.Count; i++)
        {
            Assert.Equal(2 * (i + 1), rows[i]);
        }
    }

    [Fact]
    public void OnlyALandingStrictlyInsideThePlatformHolds()
    {
        Platform platform = Object.FindObjectsOfType<Platform>()[0];
        Vector3 centre = platform.transform.position;
        // This is half the collider width; each probe sits 0.01 inside or outside an edge along x.
        float half = platform.platformCollider.size.x / 2f;

        Assert.True(platform.IsInsidePlatform(centre + new Vector3(half - 0.01f, 0, 0)));
        Assert.True(platform.IsInsidePlatform(centre - new Vector3(half - 0.01f, 0, 0)));
        Assert.False(platform.IsInsidePlatform(centre + new Vector3(half + 0.01f, 0, 0)));
        Assert.False(platform.IsInsidePlatform(centre - new Vector3(half + 0.01f, 0, 0)));
    }

    [Fact]
    public void ScoreIsTheNearestRowReachedAndNeverDrops()
    {
        Transform landed = new GameObject("Landed").transform;

        // A landing bump sinks a platform of row 2 below y = 4.
        landed.position = new Vector3(0, 3.4f, 0);
        // The score picks the nearest row: 3.4 / 2 = 1.7 rounds to row 2 (y = 4), not row 1.
        GameplayManager.Instance.UpdateScore(landed);
        Assert.Equal(2, GameplayManager.Instance.GetScore());

        // y = 2 is row 1, below the held score, so the score stays 2.
        landed.position = new Vector3(0, 2f, 0);
        GameplayManager.Instance.UpdateScore(landed);
        Assert.Equal(2, GameplayManager.Instance.GetScore());
    }

    [Fact]
    public void ContinueWithDiamondsCostsTwoMoreForEachResurrect()
    {
        // The player starts with 10 diamonds; the paid continues below cost 3 and then 5.
        ReopenOnRow25("game=diamonds", 10);

        // The first fall offers a free video instead of diamonds.
        Fall();
        Assert.True(Continue.adAlternative.activeSelf);
        Assert.False(Continue.diamondAlternative.activeSelf);
        Run("call Menu_Continue.OnClickAd", "wait 1");

        Fall();
        Assert.True(Continue.diamondAlternative.activeSelf);
        // The check reads only the cost at the start of the label, whatever follows it.
        Assert.StartsWith("3<", Continue.diamondCostLabel.text);
        Run("call Menu_Continue.OnClickDiamonds", "wait 1");
        Assert.Equal(7, SavedDiamonds());

        Fall();
        Assert.StartsWith("5<", Continue.diamondCostLabel.text);
        Run("call Menu_Continue.OnClickDiamonds", "wait 1");
        // 10 - 3 - 5 = 2, so the second diamond continue cost two more than the first.
        Assert.Equal(2, SavedDiamonds());
        Assert.Equal(GameplayState.playing, GameplayManager.Instance.GetState());
    }

    [Fact]
    public void ContinueWithTooFewDiamondsOpensTheShopAndHoldsTheCountdown()
    {
        ReopenOnRow25();
        Fall();

        // The long wait gives the countdown time to run out; the continue menu and died state
        // still holding show it was paused while the shop is open.
        Run("call Menu_Continue.OnClickDiamonds", "wait 11");

        Assert.NotNull(Object.FindObjectOfType<Popup_BuyDiamonds>());
        Assert.Equal("MENU_CONTINUE", ActiveMenu);
        Assert.Equal(GameplayState.died, GameplayManager.Instance.GetState());
    }

    [Fact]
    public void ContinueWithCoinsCostsTwiceTheScoreAndIsOfferedOnlyWhenAffordable()
    {
        ReopenOnRow25("game=coins", 60);
        // Coin continues are switched on in memory here, not through the saved values passed to
        // Reopen.
        MonetizationManager.Instance.canResurrectWithCoins = true;
        Fall();
        Run("call Menu_Continue.OnClickAd", "wait 1");

        Fall();
        Assert.True(Continue.coinAlternative.activeSelf);
        // The cost is twice the score: 25 * 2 = 50.
        Assert.StartsWith("50<", Continue.coinCostLabel.text);
        // Coins picked up on the way count too.
        int coins = GameManager.Instance.GetCoins();
        Run("call Menu_Continue.OnClickCoins");
        Assert.Equal(coins - 50, GameManager.Instance.GetCoins());
        Run("wait 1");
        Assert.Equal(GameplayState.playing, GameplayManager.Instance.GetState());

        Fall();
        // After paying 50 the balance no longer covers another 50, so the coin option is hidden.
        Assert.False(Continue.coinAlternative.activeSelf);
    }

    [Fact]
    public void NoContinueBelowAFifthOfTheHighscore()
    {
        // A fifth of 130 is 26, above the score of 25, so the fall goes straight to the goal
        // screen with no continue menu.
        ReopenOnRow25("game=highscore", 130);
        Fall();
        Assert.Equal("MENU_GOALSCREEN", ActiveMenu);
    }
}
