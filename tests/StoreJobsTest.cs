/*
 * Checks that three purchase paths change nothing while billing answers unpaid: the starter pack,
 * the coin doubler and coin packs. Each test reaches the buy button through the menus and captures
 * the printed purchase result with Printed. It then checks that no character, multiplier or coins
 * were granted.
 */
using Xunit;

public class StoreJobsTest : JobTest
{
    [Fact]
    public void TheStarterPackFromThePlayScreenGrantsNothingWhileBillingAnswersUnpaid()
    {
        // The pack is offered from the second session on.
        Reopen();
        Run("call Menu_PlayScreen.OnClickStarterPack", "wait 1");

        string printed = Printed("call Popup_StarterPack.OnClickBuy", "wait 1");

        Assert.Contains("Purchase of com.example.game.starterpack not paid", printed);
        Assert.False(MonetizationManager.Instance.starterPackBought);
        // The pack's KING character stays locked.
        Assert.False(GameManager.Instance.GetCharacter("KING").isUnlocked);
    }

    [Fact]
    public void TheCoinDoublerFromTheCharacterMenuGrantsNothingWhileBillingAnswersUnpaid()
    {
        // A run's end does not give the coin doubler away, though it counts as special.
        ToMainScreen();
        // The test selects GHOST and then KING; KING is the choice that brings up the help button
        // leading to the coin doubler.
        Run("call Menu_MainScreen.OnClickCharacters", "wait 2", "call Menu_Characters.OnClickCharacter GHOST/..", "wait 0.5",
            "call Menu_Characters.OnClickCharacter KING/..", "wait 1");
        // The help button's animator flag being set shows KING is treated as special.
        Assert.True(UnityEngine.Object.FindObjectOfType<Menu_Characters>().helpButton.GetBool("Active"));
        Run("call Menu_Characters.OnClickHelp", "wait 1");

        string printed = Printed("call Popup_CoinDoubler.OnClickBuy", "wait 1");

        Assert.Contains("Purchase of com.example.game.coindoubler not paid", printed);
        Assert.False(GameManager.Instance.GetCharacter("KING").isUnlocked);
        // The multiplier stays at 1, so coin gains are not doubled.
        Assert.Equal(1f, MonetizationManager.Instance.coinMultiplier);
    }

    [Fact]
    public void BuyingCoinsWhenTheCannonIsShortOfThemGrantsNothingWhileBillingAnswersUnpaid()
    {
        Reopen("monetization=cannonRange", 25, "monetization=hasUsedCannon", true);
        // With the cannon already used, the cannon popup offers buying coins; index 0 below is the
        // first coin pack.
        Run("call Menu_PlayScreen.OnClickSkipTo", "wait 1", "call Popup_UseCannon.OnClickCoins", "wait 1");

        string printed = Printed("call Popup_BuyDiamonds.OnClickBuy 0", "wait 1");

        Assert.Contains("Purchase of com.example.game.coins_small not paid", printed);
        Assert.Equal(0, GameManager.Instance.GetCoins());
        // The coin shop reuses Popup_BuyDiamonds under the POPUP_BUYCOINS id.
        Assert.Equal("POPUP_BUYCOINS", UnityEngine.Object.FindObjectOfType<Popup_BuyDiamonds>().popupID);
    }
}
