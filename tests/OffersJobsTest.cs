using System;
using UnityEngine;
using Xunit;

public class OffersJobsTest : JobTest
{
    [Fact]
    public void FreeCoinsPayTheVideoRewardAndWaitForTheNextVideo()
    {
        // The free gift waits and the first video is due, so the free coins are the entry offered.
        Reopen("monetization=nextFreeGift", DateTime.UtcNow.AddMinutes(30), "monetization=nextVideoToWatch", DateTime.UtcNow);
        ToMainScreen();
        Assert.True(GameObject.Find("FREE_COINS").activeInHierarchy);
        int coins = GameManager.Instance.GetCoins();

        Run("call Menu_MainScreen.FreeCoins", "wait 2");

        Assert.Equal(coins + MonetizationManager.Instance.videoReward, GameManager.Instance.GetCoins());
        Assert.True(CloudManager.Instance.LoadDateTime("monetization=nextVideoToWatch", DateTime.MinValue) > DateTime.UtcNow);
        Assert.Null(GameObject.Find("FREE_COINS"));
    }

    [Fact]
    public void TryingALockedCharacterPlaysItAndBuyingItUnlocksItWithTheExtraCoins()
    {
        // The free gift waits, so the buy entry is the one offered after the trial run.
        Reopen("game=diamonds", 10, "monetization=nextFreeGift", DateTime.UtcNow.AddMinutes(30));
        ToMainScreen();

        Run("call Menu_MainScreen.TestCharacter FROG", "wait 1");
        Assert.Equal("FROG", GameManager.Instance.GetSelectedCharacter().id);
        ToMainScreen();
        int coins = GameManager.Instance.GetCoins();
        Run("call Menu_MainScreen_Alternative_BuyCharacter.OnClickBuyCharacterAndCoin", "wait 1");

        Assert.True(GameManager.Instance.GetCharacter("FROG").isUnlocked);
        Assert.Equal(coins + 1000, GameManager.Instance.GetCoins());
    }

    [Fact]
    public void TheSpecialOfferOfTheThirdSessionSellsThreeCharactersForDiamonds()
    {
        // Three of the regular characters are left; the coin doubler is owned.
        Reopen("monetization=sessionCount", 2, "game=diamonds", 10, "characters=FROGUnlocked", true, "characters=KINGUnlocked", true);
        ToMainScreen();

        Run("call Popup_SpecialOffer.OnClickPurchase", "wait 1");

        Assert.Equal(0, SavedDiamonds());
        Assert.Equal(0, GameManager.Instance.CharactersLeftToUnlock());
    }

    [Fact]
    public void RatingTheGameShowsTheReviewPromptAndIsRemembered()
    {
        // Asked from the second session on, every third run; the free gift waits and the coin
        // doubler is owned, so neither it nor the starter pack comes instead.
        Reopen("monetization=nextFreeGift", DateTime.UtcNow.AddMinutes(30), "monetization=coinMultiplier", 2f);
        ToMainScreenOnThirdRun();
        Assert.True(GameObject.Find("RATE_GAME").activeInHierarchy);

        string printed = Printed("call Menu_MainScreen.RateGame");

        Assert.Contains("Review prompt: " + Language.Get("RATE_TITLE") + ": " + Language.Get("RATE_MESSAGE"), printed);
        Assert.True(CloudManager.Instance.LoadBool("monetization=hasRatedGameVersion", true));
    }

    [Fact]
    public void FollowingUsOpensThePageAndReturnsToTheMainScreen()
    {
        ToMainScreen();

        string printed = Printed("call Menu_MainScreen.FollowUs", "wait 1", "call Popup_FollowUs.OnClickFollow", "wait 1");

        Assert.Contains("Open URL: " + SceneValues.followUrl, printed);
        Assert.True(CloudManager.Instance.LoadBool("monetization=hasFollowedUs", true));
        Assert.Equal("MENU_MAINSCREEN", ActiveMenu);
    }
}
