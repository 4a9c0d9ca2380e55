/*
 * Checks what completed purchases grant and how the starter-pack offer is timed. Purchase tests
 * set Prime31.IAP.testPurchasesPaid so purchases answer paid before a popup opens. They compare
 * saved balances with the product table, so the expected amounts follow its values.
 */
using System;
using UnityEngine;
using Xunit;

public class PurchaseRulesTest : JobTest
{
    [Fact]
    public void APaidDiamondPackGrantsItsDiamondsAndTheyAreKept()
    {
        Prime31.IAP.testPurchasesPaid = true;
        UIManager.Instance.PopIn("POPUP_BUYDIAMONDS");
        Run("wait 1", "call Popup_BuyDiamonds.OnClickBuy 0", "wait 1");

        Assert.Equal(InAppManager.Instance.GetProducts()[0].diamondReward, SavedDiamonds());
        Assert.True(MonetizationManager.Instance.payingUser);
        // A finished purchase closes the shop popup.
        Assert.False(Shown<Popup_BuyDiamonds>());
        // Restart drops in-memory state, so the same diamond count afterwards proves it was saved.
        Restart();
        Assert.Equal(InAppManager.Instance.GetProducts()[0].diamondReward, SavedDiamonds());
    }

    [Fact]
    public void PaidStarterPackGrantsItsDiamondsAndCharactersAndEndsTheOffer()
    {
        Prime31.IAP.testPurchasesPaid = true;

        UIManager.Instance.PopIn("POPUP_STARTERPACK");
        Run("wait 1", "call Popup_StarterPack.OnClickBuy", "wait 1");

        Assert.Equal(InAppManager.Instance.GetProduct("starterpack").diamondReward, SavedDiamonds());
        // Three offered characters and the coin doubler, which is then played.
        Assert.Equal(5, GameManager.Instance.GetCharactersUnlockedCount());
        Assert.Equal("KING", GameManager.Instance.GetSelectedCharacter().id);
        Assert.True(MonetizationManager.Instance.starterPackBought);
        // Buying ends the offer even though its time has not run out.
        Assert.False(MonetizationManager.Instance.IsStarterPackAvailable());
    }

    [Fact]
    public void StarterPackEndTimeHoldsAcrossLaunchesAndTheOfferExpires()
    {
        DateTime end = MonetizationManager.Instance.GetStarterPackEndTime();
        // The end time is set about a day ahead; the 0.1-hour band allows for the time spent
        // starting the game.
        Assert.InRange((end - DateTime.UtcNow).TotalHours, 23.9, 24);

        Reopen();
        // Reopening reads the stored end time instead of starting a new day-long window.
        Assert.Equal(end, MonetizationManager.Instance.GetStarterPackEndTime());
        Assert.True(MonetizationManager.Instance.IsStarterPackAvailable());

        // An end time stored one second in the past shows the offer closes once its time has
        // passed.
        Reopen("monetization=startPackEndTime", DateTime.UtcNow.AddSeconds(-1));
        Assert.False(MonetizationManager.Instance.IsStarterPackAvailable());
    }

    [Fact]
    public void TheSpecialOfferStaysOutEachTimeFewerThanThreeCharactersAreLeft()
    {
        // Only the alien is left to unlock.
        Reopen("characters=FROGUnlocked", true, "characters=OCTOPUSUnlocked", true, "characters=PENGUINUnlocked", true);
        for (int i = 0; i < 2; i++)
        {
            UIManager.Instance.PopIn("POPUP_SPECIALOFFER");
            Run("wait 1");
            // Each request is refused because fewer than three characters are left to unlock.
            // Looping twice shows a refusal leaves nothing behind that would let the second
            // request through.
            Assert.False(Shown<Popup_SpecialOffer>());
        }
        Assert.False(UIManager.Instance.IsAnyPopupActive());
    }
}
