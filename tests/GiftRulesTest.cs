/*
 * Checks the free gift and the daily gift. OpenFreeGift pushes the gift menu and calls GiftOpened
 * directly, standing in for the opening animation's event. MinutesToNextFreeGift first checks that
 * the saved next-gift time matches the manager's value. It then returns the minutes still to wait,
 * so its results shrink slightly as the test runs.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class GiftRulesTest : JobTest
{
    static MonetizationManager Monetization
    {
        get { return MonetizationManager.Instance; }
    }

    static void OpenFreeGift()
    {
        UIManager.Instance.PushIn("MENU_FREEGIFT");
        // The gift's opening animation calls GiftOpened.
        Run("wait 1", "call Menu_FreeGift.OnClickOpen", "call Menu_FreeGift.GiftOpened");
    }

    static double MinutesToNextFreeGift()
    {
        DateTime saved = CloudManager.Instance.LoadDateTime("monetization=nextFreeGift", DateTime.MinValue, true);
        Assert.Equal(saved, Monetization.GetNextFreeGift());
        return (saved - DateTime.UtcNow).TotalMinutes;
    }

    [Fact]
    public void TheFreeGiftWaitStopsGrowingAtSixHours()
    {
        // Twelve gifts already received and the next one due a minute ago, so the gift can be
        // opened now. The wait set afterwards falls between 359 and 360 minutes, which is six
        // hours.
        Reopen("monetization=freeGiftsRecieved", 12, "monetization=nextFreeGift", DateTime.UtcNow.AddMinutes(-1));
        OpenFreeGift();
        Assert.InRange(MinutesToNextFreeGift(), 359, 360);
    }

    [Fact]
    public void FirstFreeGiftMakesUpTheCoinsMissingForAnEgg()
    {
        // 180 coins are held before the first gift, so it must add exactly what is missing to
        // reach regularEggCost.
        GameManager.Instance.ChangeCoins(180);

        OpenFreeGift();

        Assert.Equal(Monetization.regularEggCost, GameManager.Instance.GetCoins());
    }

    [Fact]
    public void LaterFreeGiftsCanGiveEveryListedReward()
    {
        OpenFreeGift();
        SortedSet<int> gifts = new SortedSet<int>();
        // Each of the 40 openings records its coin gain. The set of gains must equal the listed
        // rewards, so every reward appears at least once and no other amount does.
        for (int i = 0; i < 40; i++)
        {
            int before = GameManager.Instance.GetCoins();
            Run("call Menu_FreeGift.GiftOpened");
            gifts.Add(GameManager.Instance.GetCoins() - before);
        }

        Assert.Equal(new SortedSet<int>(Monetization.freeGiftCoinRewards), gifts);
    }

    [Fact]
    public void AVideoDoublesTheFreeGiftOnlyOnce()
    {
        OpenFreeGift();
        int gift = GameManager.Instance.GetCoins();

        // A second double is ignored, so the coins end at twice the gift rather than three or four
        // times.
        Run("call Menu_FreeGift.OnClickDouble", "wait 0.5", "call Menu_FreeGift.OnClickDouble", "wait 0.5");

        Assert.Equal(2 * gift, GameManager.Instance.GetCoins());
    }

    [Fact]
    public void DailyGiftWaitsForAFreeGiftAndASecondSession()
    {
        // A second session without any free gift received is not enough.
        Reopen("monetization=nextDailyGift", DateTime.UtcNow, "monetization=sessionCount", 1);
        Assert.False(Monetization.IsDailyGiftAvailable());

        // A free gift received in the first session is not enough either.
        Reopen("monetization=freeGiftsRecieved", 1, "monetization=sessionCount", 0);
        Assert.False(Monetization.IsDailyGiftAvailable());

        // Only sessionCount is given here, so the test relies on the gift count saved by the
        // previous Reopen still being present.
        Reopen("monetization=sessionCount", 1);
        Assert.True(Monetization.IsDailyGiftAvailable());
    }

    [Fact]
    public void DailyStreakStartsAgainAfterMoreThanTwoDaysAway()
    {
        // The last daily gift fell due three days ago, more than two days away, so the streak
        // begun ten days ago restarts at day 1.
        Reopen("monetization=dailyRewardStartDate", DateTime.UtcNow.AddDays(-10),
            "monetization=nextDailyGift", DateTime.UtcNow.AddDays(-3), "monetization=freeGiftsRecieved", 1);

        Assert.True(Monetization.IsDailyGiftAvailable());
        Assert.Equal(1, Monetization.GetDaysInRowReturned());
    }
}
