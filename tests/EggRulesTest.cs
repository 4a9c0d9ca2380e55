/*
 * Checks egg slot rules by writing a slot's state straight into saved values, reopening on the
 * main screen, and reading what the slot shows. The remaining time is read from the timer label
 * and whether the egg still waits from the animator's "Waiting" flag. Timer readings are whole
 * minutes, so a few seconds spent in setup always push a reading one minute down.
 */
using System;
using Xunit;

public class EggRulesTest : JobTest
{
    static void SaveEgg(int slot, string type, double minutesAgo, int skipEarned = 0, int skipUsed = 0)
    {
        // Keys are the slot prefix plus the field name; slot 1 gives "monetization=egg1eggType".
        // eggsBought is always 1, so no saved egg counts as the free first one.
        string key = "monetization=egg" + slot;
        CloudManager.Instance.ForceSave(type, key + "eggType", true);
        CloudManager.Instance.ForceSave(DateTime.UtcNow.AddMinutes(-minutesAgo), key + "purchaseTime", true);
        CloudManager.Instance.ForceSave(1, key + "eggsBought", true);
        CloudManager.Instance.ForceSave(skipEarned, key + "skipMinutesEarned", true);
        CloudManager.Instance.ForceSave(skipUsed, key + "skipMinutesUsed", true);
    }

    void ReopenOnMainScreen(params object[] keysAndValues)
    {
        Reopen(keysAndValues);
        UIManager.Instance.PushIn("MENU_MAINSCREEN");
        Run("wait 1");
    }

    static Menu_MainScreen_Alternative_Eggs.Egg Slot(int slot)
    {
        return UnityEngine.Object.FindObjectOfType<Menu_MainScreen_Alternative_Eggs>().eggs[slot];
    }

    // Whole minutes the slot's timer shows ("mm:ss"); -1 once the egg is ready.
    static int MinutesShown(int slot)
    {
        string shown = Slot(slot).timerLabel.text;
        // An empty label means the egg is ready and gives -1; "12:34" gives 12.
        return shown.Length == 0 ? -1 : int.Parse(shown.Split(':')[0]);
    }

    [Fact]
    public void EggHatchesAfterItsTypesWaitLessUnusedSkipMinutes()
    {
        SaveEgg(0, "regular", 0, 20, 5);
        SaveEgg(1, "golden", 0);
        ReopenOnMainScreen();

        // Skip minutes count only when unused: 20 earned minus 5 used takes 15 off. The seconds
        // already passed then take one more whole minute off the reading, giving the wait minus
        // 16.
        Assert.Equal(MonetizationManager.Instance.regularEggWaitTime - 16, MinutesShown(0));
        Assert.Equal(MonetizationManager.Instance.goldenEggWaitTime - 1, MinutesShown(1));
        Assert.True(Slot(0).eggSlotAnimator.GetBool("Waiting"));
    }

    [Fact]
    public void EggIsReadyOnceItsTimeIsDue()
    {
        // 61 minutes ago is past a regular egg's wait, so slot 0 is ready.
        SaveEgg(0, "regular", 61);
        SaveEgg(1, "golden", 16);
        SaveEgg(2, "regular", 59);
        ReopenOnMainScreen();

        Assert.Equal(-1, MinutesShown(0));
        Assert.False(Slot(0).eggSlotAnimator.GetBool("Waiting"));
        Assert.Equal(-1, MinutesShown(1));
        // At 59 minutes ago, under a minute is left: the label shows 0 and the egg still waits.
        Assert.Equal(0, MinutesShown(2));
        Assert.True(Slot(2).eggSlotAnimator.GetBool("Waiting"));
    }

    [Fact]
    public void DiamondSkipIsRefusedWithoutDiamonds()
    {
        SaveEgg(0, "regular", 0);
        ReopenOnMainScreen();

        Run("call Menu_MainScreen_Alternative_Eggs.OnClickSkipWithDiamond Egg0", "wait 1");

        // 59 is a fresh regular egg's reading, so the refused skip took no time off.
        Assert.Equal(59, MinutesShown(0));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<Popup_BuyDiamonds>());
    }

    [Fact]
    public void RegularEggShortOfCoinsOpensTheCoinShopAndComesBackAfterIt()
    {
        // An egg was bought before, so this one is not the free first.
        SaveEgg(0, "empty", 120);
        // 249 coins is one short of the 250 a paid regular egg costs.
        ReopenOnMainScreen("game=coins", 249);

        Run("call Menu_MainScreen_Alternative_Eggs.OnClickBuyEgg Egg0", "wait 1", "call Popup_BuyEgg.OnClickRegular", "wait 1");

        Assert.Equal(249, GameManager.Instance.GetCoins());
        Assert.Equal(MonetizationManager.EggType.empty, MonetizationManager.Instance.GetEggs()[0].eggType);
        // The coin shop uses the same Popup_BuyDiamonds component, told apart by its popupID.
        Assert.Equal("POPUP_BUYCOINS", UnityEngine.Object.FindObjectOfType<Popup_BuyDiamonds>().popupID);
        Run("call Popup_BuyDiamonds.OnClickClose", "wait 1");
        // Closing the coin shop brings the buy-egg popup back.
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<Popup_BuyEgg>());
    }

    [Fact]
    public void GoldenEggCostsDiamondsAndOpensTheDiamondShopWhenShort()
    {
        SaveEgg(0, "empty", 120);
        // Exactly the golden price, so the first golden egg leaves 0 diamonds and the second must
        // fail.
        ReopenOnMainScreen("game=diamonds", MonetizationManager.Instance.goldenEggCost);

        Run("call Menu_MainScreen_Alternative_Eggs.OnClickBuyEgg Egg0", "wait 1", "call Popup_BuyEgg.OnClickGolden", "wait 2");
        Assert.Equal(MonetizationManager.EggType.golden, MonetizationManager.Instance.GetEggs()[0].eggType);
        Assert.Equal(0, SavedDiamonds());

        Run("call Menu_MainScreen_Alternative_Eggs.OnClickBuyEgg Egg1", "wait 1", "call Popup_BuyEgg.OnClickGolden", "wait 1");
        // The second slot stays empty because the refused purchase changes nothing.
        Assert.Equal(MonetizationManager.EggType.empty, MonetizationManager.Instance.GetEggs()[1].eggType);
        Assert.Equal("POPUP_BUYDIAMONDS", UnityEngine.Object.FindObjectOfType<Popup_BuyDiamonds>().popupID);
    }
}
