/*
 * Checks the free and daily gifts as a player gets them: each case saves an earlier session's
 * state with Reopen, ends a run with a missed jump to reach the main screen, then calls menu
 * methods and lets frames pass. The free gift test waits until the gift is due, opens it, doubles
 * it and checks the coins, the label and the wait for the next gift. The daily gift test collects
 * on streak days 3 and 7 and checks the coins, the next due time and the unicorn unlock.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;

public class GiftJobTest : JobTest
{
    [Fact]
    public void TheFreeGiftPaysCoinsAVideoDoublesThemAndTheNextGiftWaitsLonger()
    {
        // A random gift, as one was had before, due while the main screen shows its countdown; with
        // the daily gift collected and every character and the coin doubler owned, nothing else shows.
        Reopen("monetization=freeGiftsRecieved", 1, "monetization=nextFreeGift", DateTime.UtcNow.AddSeconds(4),
            "monetization=nextDailyGift", DateTime.UtcNow.AddDays(1), "monetization=coinMultiplier", 2f,
            "characters=FROGUnlocked", true, "characters=OCTOPUSUnlocked", true, "characters=PENGUINUnlocked", true,
            "characters=ALIENUnlocked", true);
        ToMainScreen();
        Assert.True(GameObject.Find("COUNTDOWN_FREE_GIFT").activeInHierarchy);
        // The due time was saved as a wall-clock UtcNow moment, so this sleeps real time for the
        // TimeSpan left before letting frames run.
        Thread.Sleep(MonetizationManager.Instance.GetTimeToNextGift());
        Run("wait 2");
        Assert.Null(GameObject.Find("COUNTDOWN_FREE_GIFT"));
        Assert.True(GameObject.Find("FREE_GIFT").activeInHierarchy);
        int coins = GameManager.Instance.GetCoins();

        // The gift's animation event opens it.
        Run("call Menu_MainScreen.FreeGift", "wait 2", "call Menu_FreeGift.OnClickOpen", "call Menu_FreeGift.GiftOpened", "wait 1");
        // The saved coinMultiplier of 2 doubles the paid coins, so half of them must be a listed
        // reward: a reward of 25 pays 50, and 50 / 2 = 25.
        int gift = GameManager.Instance.GetCoins() - coins;
        Assert.Contains(gift / 2, MonetizationManager.Instance.freeGiftCoinRewards);

        Run("call Menu_FreeGift.OnClickDouble", "wait 1");
        // Doubling pays the gift once more: 100 coins before and a gift of 50 give 200.
        Assert.Equal(coins + 2 * gift, GameManager.Instance.GetCoins());
        Assert.StartsWith("<size=+62><#FFD600FF>" + Language.Get("MENU_FREEGIFT_YOUGOT").Replace("<AMOUNT>", (2 * gift).ToString()),
            UnityEngine.Object.FindObjectOfType<Menu_FreeGift>().coinLabel.text);
        // The bounds leave room for the time the test itself takes.
        Assert.InRange(MonetizationManager.Instance.GetTimeToNextGift().TotalMinutes, 59, 60);
    }

    [Fact]
    public void TheDailyGiftPaysTheCoinsOfTheStreakDayAndTheSecretCharacterOfItsDay()
    {
        DateTime now = DateTime.UtcNow;
        // A streak start two days back makes today day 3.
        Reopen("monetization=freeGiftsRecieved", 1, "monetization=nextDailyGift", now,
            "monetization=dailyRewardStartDate", now.AddDays(-2));
        ToMainScreen();
        Assert.True(GameObject.Find("DAILY_GIFT").activeInHierarchy);
        int coins = GameManager.Instance.GetCoins();

        Run("call Menu_MainScreen.DailyGift", "wait 1", "call Popup_DailyGift.OnClickCollect", "wait 2");

        // Day 3 of the streak, and the next gift comes tomorrow.
        Assert.Equal(coins + 40, GameManager.Instance.GetCoins());
        Assert.Equal("MENU_MAINSCREEN", ActiveMenu);
        Assert.False(MonetizationManager.Instance.IsDailyGiftAvailable());
        DateTime next = CloudManager.Instance.LoadDateTime("monetization=nextDailyGift", DateTime.MinValue, true);
        // The next gift is due a day after collecting, less the seconds the test has run.
        Assert.InRange((next - DateTime.UtcNow).TotalHours, 23.9, 24);

        // Day 7 gives the unicorn, and its unlocked popup tells why; the fourth session has no special offer.
        Reopen("monetization=nextDailyGift", now, "monetization=dailyRewardStartDate", now.AddDays(-6), "monetization=sessionCount", 3);
        ToMainScreen();
        Run("call Menu_MainScreen.DailyGift", "wait 1", "call Popup_DailyGift.OnClickCollect", "wait 2");

        Assert.True(GameManager.Instance.GetCharacter("UNICORN").isUnlocked);
        Assert.Equal(Language.Get("POPUP_SPECIALCHARACTERHELP_DAILYGOAL_EARNED").Replace("<DAYS>", "7"),
            UnityEngine.Object.FindObjectOfType<Popup_SpecialCharacterUnlocked>().unlockLabel.text);
    }
}
