using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class RunJobTest : JobTest
{
    [Fact]
    public void ARunScoresLandingsCollectsCoinsUsesThePowerupAndEndsWhenAJumpMisses()
    {
        // Every tenth row carries a powerup; the one of row 20 is to spawn timed coins.
        LevelManager.Instance.powerupRanges[0].powerups = new List<string> { "Powerup_CoinSpawner" };
        for (int i = 0; i < 20; i++)
        {
            Jump(true);
        }
        Assert.Equal(20, GameplayManager.Instance.GetScore());
        Assert.True(GameManager.Instance.GetCoins() > 0);

        // The timed coins on the rows after it run out and go back to the pool.
        int coins = GameManager.Instance.GetCoins();
        Run("wait 5");
        Jump(true);
        Assert.Equal(coins, GameManager.Instance.GetCoins());

        Jump(false);
        Run("wait 2");

        // The first run of the first session goes straight to the goal screen.
        Assert.Equal("MENU_GOALSCREEN", ActiveMenu);
        Assert.Equal(21, GameManager.Instance.GetHighscore());
        Assert.Equal(2, CloudManager.Instance.LoadInt("achievements=powerupsUsed", true));
    }

    [Fact]
    public void AVideoContinuesTheRunOnceAndTheOfferRunsOutAfterTheNextFall()
    {
        // Only the first run of all goes without the offer to continue.
        Reopen();
        for (int i = 0; i < 10; i++)
        {
            Jump(true);
        }
        Jump(false);
        Run("wait 1");
        Assert.Equal("MENU_CONTINUE", ActiveMenu);

        Run("call Menu_Continue.OnClickAd", "wait 1");
        Jump(true);
        Assert.Equal(11, GameplayManager.Instance.GetScore());

        Jump(false);
        Run("wait 1");
        Assert.False(Object.FindObjectOfType<Menu_Continue>().adAlternative.activeSelf);
        Run("wait 11");
        Assert.Equal("MENU_GOALSCREEN", ActiveMenu);
        Assert.Equal(11, GameManager.Instance.GetHighscore());
    }

    [Fact]
    public void AScoreThatFillsTheGoalOpensTheChestForCoinsAndGoesOnToTheMainScreen()
    {
        // One platform short of the first goal of 250, with a highscore this run will not beat.
        Reopen("monetization=collectedScore", 249, "game=highscore", 5);
        Jump(true);
        Jump(false);
        Run("wait 3");
        int coins = GameManager.Instance.GetCoins();

        // The chest's animation event opens it.
        Run("tap", "call Menu_GoalScreen.OpenChest", "wait 1");
        Assert.Equal(coins + 200, GameManager.Instance.GetCoins());
        Assert.Equal(2, MonetizationManager.Instance.goalStep);

        Run("tap", "wait 2");
        Assert.Equal("MENU_MAINSCREEN", ActiveMenu);
    }

    [Fact]
    public void ANewHighscoreShowsItsPopupAndSharesAScreenshot()
    {
        // The first runs of all show no popups.
        Reopen();
        Jump(true);
        Jump(false);
        Run("wait 2");
        Assert.NotNull(Object.FindObjectOfType<Popup_NewHighscore>());

        string printed = Printed("call Popup_NewHighscore.OnClickShare", "wait 0.5");
        string screenshot = Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*.png"));
        Assert.Contains("Share sheet text: " + Language.Get("SHARE_HIGHSCORE").Replace("<HIGHSCORE>", "1"), printed);
        Assert.Contains("image: " + screenshot, printed);
    }

    [Fact]
    public void TheMainScreenShowsItsEntriesAndTheTutorialHandAndTheBackKeyQuits()
    {
        ToMainScreen();

        Assert.True(GameObject.Find("EGGS").activeInHierarchy);
        Assert.True(GameObject.Find("FREE_GIFT").activeInHierarchy);
        Menu_MainScreen main = Object.FindObjectOfType<Menu_MainScreen>();
        Assert.True(main.eggTutorialButton.gameObject.activeSelf);
        Assert.Equal(Language.Get("TUTORIAL_FREE"), main.eggTutorialLabel.text);

        Run("key escape");
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void TheDailyMissionShowsInTheRunAndPaysOnceDone()
    {
        System.DateTime now = System.DateTime.UtcNow;
        Reopen("mission=missionId", "MISSION_BEATRANDOMSCORE", "mission=missionType", (int)MissionManager.MissionType.beatRandomScore,
            "mission=missionTargetAmount", 1, "mission=missionStart", now.AddHours(-1), "mission=missionEnd", now.AddHours(1),
            "game=highscore", 5);
        Jump(true);
        // A score mission completes above its target, as its text says.
        Assert.Equal("Beat a score of 1", HUD.Instance.dailyMissionLabel.text);
        Jump(true);

        Jump(false);
        int coins = GameManager.Instance.GetCoins();
        Run("wait 3");
        Assert.Equal("You beat a score of 1", Object.FindObjectOfType<Popup_MissionComplete>().missionLabel.text);
        Assert.Equal(coins + 50, GameManager.Instance.GetCoins());

        string printed = Printed("call Popup_MissionComplete.OnClickShare", "wait 0.5");
        Assert.Contains("Share sheet text: " + Language.Get("SHARE_MISSION"), printed);
    }
}
