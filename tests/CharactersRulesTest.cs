/*
 * Checks character rules one case at a time: a price matches its label, a short purchase opens the
 * shop, the platforms follow the character's background, and a run's end unlocks secret
 * characters. Browse pushes the menu and taps each id in turn. Menu re-finds the live
 * Menu_Characters on every access, so it always reads the instance now on screen.
 */
using UnityEngine;
using Xunit;

public class CharactersRulesTest : JobTest
{
    static Menu_Characters Menu
    {
        get { return Object.FindObjectOfType<Menu_Characters>(); }
    }

    // Models load only near the selection, so the row is walked to the character; a tap hits the
    // model's root.
    static void Browse(params string[] ids)
    {
        UIManager.Instance.PushIn("MENU_CHARACTERS");
        Run("wait 1");
        foreach (string id in ids)
        {
            // The half-second wait after each tap gives the next model time to load before it is
            // tapped in turn.
            Run("call Menu_Characters.OnClickCharacter " + id + "/..", "wait 0.5");
        }
    }

    [Fact]
    public void CoinMultiplierCharacterCostsWhatItsPriceShows()
    {
        GameManager.Instance.ChangeDiamonds(30);
        // The ghost is tapped first only to walk the row toward the king.
        Browse("GHOST", "KING");
        // The label must start with the cost followed straight by "<", so the number comes right
        // before a rich-text tag and has no other prefix.
        Assert.StartsWith(MonetizationManager.Instance.coinMultiplierCharacterCost + "<", Menu.prizeLabel.text);

        Run("call Menu_Characters.OnClickPurchase", "wait 1");

        Assert.True(GameManager.Instance.GetCharacter("KING").isUnlocked);
        // Saved diamonds drop by exactly the cost, for example 30 - 20 = 10 if the cost were 20.
        Assert.Equal(30 - MonetizationManager.Instance.coinMultiplierCharacterCost, SavedDiamonds());
    }

    [Fact]
    public void UsingACharacterOfAnotherBackgroundSwapsThePlatformsOnceTheFadeLoadsIt()
    {
        GameManager.Instance.UnlockCharacter("OCTOPUS");
        Browse("FROG", "OCTOPUS");

        Run("call Menu_Characters.OnClickUse", "wait 1");
        // Right after Use, the background is still the forest; nothing changes until the fade
        // loads it.
        Assert.Equal(GameManager.Background.Forest, GameManager.Instance.GetCurrentBackground());

        // The fade's animation event loads the background.
        Run("call BackgroundSwitch.Load", "wait 1");
        Assert.Equal(GameManager.Background.Ocean, GameManager.Instance.GetCurrentBackground());
        // Every platform in the scene must be the ocean prefab, so no forest platform survives the
        // swap.
        Assert.All(Object.FindObjectsOfType<Platform>(), platform => Assert.Equal("Platform_Ocean(Clone)", platform.name));
        Jump(true);
        // A single landed jump on the new platforms scores 1, so the swap leaves the run playable.
        Assert.Equal(1, GameplayManager.Instance.GetScore());
    }

    [Fact]
    public void PurchaseWithTooFewDiamondsOpensTheShopAndUnlocksNothing()
    {
        // One diamond fewer than the price, so the purchase must fail by exactly one.
        GameManager.Instance.ChangeDiamonds(MonetizationManager.Instance.characterCost - 1);
        Browse("FROG");

        Run("call Menu_Characters.OnClickPurchase", "wait 1");

        Assert.False(GameManager.Instance.GetCharacter("FROG").isUnlocked);
        // The diamonds stay at the seeded amount, so nothing was taken on the refused purchase.
        Assert.Equal(MonetizationManager.Instance.characterCost - 1, SavedDiamonds());
        Assert.NotNull(Object.FindObjectOfType<Popup_BuyDiamonds>());
    }

    [Fact]
    public void ARunsEndUnlocksEachSecretCharacterWhoseGoalIsMetWithItsOwnText()
    {
        // 200 coins collected before and a cannon run to 50 with Chick; the ghost is owned.
        Reopen("background=OceancoinsCollected", 200, "monetization=cannonRange", 50, "characters=GHOSTUnlocked", true);
        // Skip-to and the cannon tutorial fire the cannon toward the seeded range of 50, and the
        // eight seconds cover the flight.
        Run("call Menu_PlayScreen.OnClickSkipTo", "wait 1", "call Popup_UseCannon.OnClickTutorial", "wait 8");
        Jump(false);
        // Closing the continue offer ends the run, which is when the goals are checked.
        Run("wait 2", "call Menu_Continue.OnClickClose", "wait 8");

        // The amount is filled in as 200 followed by a non-breaking space and the coin sprite
        // markup, not the bare number.
        Assert.Equal(Language.Get("POPUP_SPECIALCHARACTERHELP_COINSTOTALGOAL_EARNED").Replace("<AMOUNT>", "200<nobr> </nobr><sprite name=coin>"),
            Object.FindObjectOfType<Popup_SpecialCharacterUnlocked>().unlockLabel.text);
        // Closing the first popup brings up the second in the same object, now worded for Chick's
        // highscore of 50. The owned ghost gets none.
        Run("call Popup_SpecialCharacterUnlocked.OnClickClose", "wait 2");
        Assert.Equal(Language.Get("POPUP_SPECIALCHARACTERHELP_HIGHSCOREGOAL_EARNED").Replace("<CHARACTER>", Language.Get("CHICK"))
            .Replace("<AMOUNT>", "50"), Object.FindObjectOfType<Popup_SpecialCharacterUnlocked>().unlockLabel.text);
    }
}
