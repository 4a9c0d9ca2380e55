/*
 * Plays the character menu end to end with Run scripts of "call Type.Method argument" and "wait
 * seconds" steps. Each test starts from a game reopened with key and value pairs such as
 * "game=diamonds", 10. The checks then read saved values, the active menu, and the objects the
 * game spawned.
 */
using Xunit;

public class CharacterJobTest : JobTest
{
    [Fact]
    public void ACharacterBoughtWithDiamondsIsUnlockedAndPlaysTheNextRun()
    {
        // Ten diamonds are seeded, and the later check of 0 saved diamonds means the frog's price
        // takes exactly all of them.
        Reopen("game=diamonds", 10);
        ToMainScreen();

        // A tap on a slot of the carousel picks the character in it.
        Run("call Menu_MainScreen.OnClickCharacters", "wait 2", "call Menu_Characters.OnClickCharacter FROG/..", "wait 1",
            "call Menu_Characters.OnClickPurchase", "wait 1", "call Menu_Characters.OnClickUse", "wait 2");

        Assert.True(GameManager.Instance.GetCharacter("FROG").isUnlocked);
        Assert.Equal(0, SavedDiamonds());
        // Use closes the character menu and lands on the play screen rather than returning to the
        // main screen.
        Assert.Equal("MENU_PLAYSCREEN", ActiveMenu);
        Assert.Equal("FROG", GameManager.Instance.GetSelectedCharacter().id);
        // The spawned player's model is a clone of the frog, so the choice already applies to the
        // run that follows.
        Assert.Equal("FROG(Clone)", LevelManager.Instance.player.character.name);
    }

    [Fact]
    public void TheTipOfASecretCharacterTellsItsGoalAndReachingItUnlocksTheCharacter()
    {
        // The ghost comes with 15 platforms jumped in the forest; 14 are.
        Reopen("background=ForestplatformsJumped", 14, "game=coins", 1000, "game=highscore", 5);
        ToMainScreen();
        Run("call Menu_MainScreen.OnClickCharacters", "wait 2", "call Menu_Characters.OnClickCharacter GHOST/..", "wait 1",
            "call Menu_Characters.OnClickHelp", "wait 1", "call Popup_SpecialCharacterHelp.OnClickBuyCoins", "wait 1");

        Assert.True(GameManager.Instance.GetCharacter("GHOST").ownsUnlockTip);
        // A drop below the seeded 1000 coins shows the tip was paid for in coins.
        Assert.True(GameManager.Instance.GetCoins() < 1000);
        // The expected goal text is the localized template with the forest's name filled in and an
        // amount of 1, the one platform still missing from 15.
        string goal = Language.Get("POPUP_SPECIALCHARACTERHELP_PLATFORMSGOAL").Replace("<BACKGROUND>", Language.Get("FOREST"))
            .Replace("<AMOUNT>", "1");
        Assert.Equal(goal, UnityEngine.Object.FindObjectOfType<Popup_SpecialCharacterHelp>().goalLabel.text);

        // The pirate's 200 coins are collected meanwhile, so its popup comes after the ghost's.
        System.Array.Find(GameManager.Instance.GetBackgroundData(), data => data.background == GameManager.Background.Ocean).coinsCollected = 200;
        Run("call Popup_SpecialCharacterHelp.OnClickClose", "wait 1", "call Menu_Characters.OnClickBack", "wait 1",
            "call Menu_MainScreen.OnClickPlay", "wait 2");
        // One landed jump brings the forest count from 14 to 15, and the missed jump after it ends
        // the run.
        Jump(true);
        Jump(false);
        Run("wait 2");

        Assert.True(GameManager.Instance.GetCharacter("GHOST").isUnlocked);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<Popup_SpecialCharacterUnlocked>());

        // The same popup, set up again, shows the pirate's background icon alone.
        Run("call Popup_SpecialCharacterUnlocked.OnClickClose", "wait 1");
        // After closing, the popup found again carries the pirate's name, so the pirate's unlock
        // follows the ghost's in the same popup.
        Assert.Contains(Language.Get("PIRATE"), UnityEngine.Object.FindObjectOfType<Popup_SpecialCharacterUnlocked>().nameLabel.text);
        Assert.Equal(1, UnityEngine.Object.FindObjectOfType<Popup_SpecialCharacterUnlocked>().iconRoot.childCount);
    }
}
