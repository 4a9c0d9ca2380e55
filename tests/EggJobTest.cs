/*
 * Drives egg slots through the main screen's menus: the first egg is free and the next costs 250
 * coins; a video and a diamond each shorten the wait; an egg past its hour hatches a character.
 * Each test seeds the slot's saved state through Reopen before reaching the main screen.
 */
using System;
using Xunit;

public class EggJobTest : JobTest
{
    [Fact]
    public void TheFirstEggIsFreeAndTheNextCostsCoins()
    {
        Reopen("game=coins", 300);
        ToMainScreen();

        Run("call Menu_MainScreen.OnClickedTutorialButton", "wait 1", "call Popup_BuyEgg.OnClickRegular", "wait 2");
        // The coins left after the free egg are the baseline, so only the second egg's price shows
        // in the later check.
        int coins = GameManager.Instance.GetCoins();
        Assert.Equal(MonetizationManager.EggType.regular, MonetizationManager.Instance.GetEggs()[0].eggType);

        Run("call Menu_MainScreen_Alternative_Eggs.OnClickBuyEgg Egg1", "wait 1", "call Popup_BuyEgg.OnClickRegular", "wait 2");
        Assert.Equal(MonetizationManager.EggType.regular, MonetizationManager.Instance.GetEggs()[1].eggType);
        Assert.Equal(coins - 250, GameManager.Instance.GetCoins());
        Assert.Equal("MENU_MAINSCREEN", ActiveMenu);
    }

    [Fact]
    public void AVideoAndADiamondEachTakeAQuarterHourOffTheWait()
    {
        // A regular egg bought this instant in slot 0, with exactly one diamond for the skip.
        Reopen("monetization=egg0eggType", "regular", "monetization=egg0eggsBought", 1,
            "monetization=egg0purchaseTime", DateTime.UtcNow, "game=diamonds", 1);
        ToMainScreen();

        Run("call Menu_MainScreen_Alternative_Eggs.OnClickWatchAd Egg0", "wait 1",
            "call Menu_MainScreen_Alternative_Eggs.OnClickSkipWithDiamond Egg0", "wait 1");

        // 30 minutes earned is 15 from the video plus 15 from the diamond.
        Assert.Equal(30, MonetizationManager.Instance.GetEggs()[0].skipMinutesEarned);
        Assert.Equal(0, SavedDiamonds());
        // A fresh regular egg shows 59 minutes, so after 30 minutes are taken off the timer reads
        // 29 minutes and some seconds.
        Assert.StartsWith("29:", UnityEngine.Object.FindObjectOfType<Menu_MainScreen_Alternative_Eggs>().eggs[0].timerLabel.text);
    }

    [Fact]
    public void AnEggPastItsHourHatchesANewCharacter()
    {
        // Bought 61 minutes ago, one minute past the hour a regular egg waits.
        Reopen("monetization=egg0eggType", "regular", "monetization=egg0eggsBought", 1,
            "monetization=egg0purchaseTime", DateTime.UtcNow.AddMinutes(-61));
        ToMainScreen();

        // The egg's animation event hatches it.
        Run("call Menu_MainScreen_Alternative_Eggs.OnClickHatchEgg Egg0", "wait 2", "call Menu_HatchEgg.HatchEgg", "wait 1");

        Assert.Equal("MENU_HATCHEGG", ActiveMenu);
        // Two characters unlocked means the hatch added one to the one held before it.
        Assert.Equal(2, GameManager.Instance.GetCharactersUnlockedCount());
        // The slot is emptied once the egg hatches.
        Assert.Equal(MonetizationManager.EggType.empty, MonetizationManager.Instance.GetEggs()[0].eggType);
    }
}
