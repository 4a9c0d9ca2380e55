/*
 * Checks achievements, the leaderboard and the two account sign-ins while every login is refused.
 * Refusals show as printed alerts captured with Printed. The tests check that buttons, coins and
 * saved flags stay as if no login happened.
 */
using System.Linq;
using Xunit;

public class SocialJobTest : JobTest
{
    [Fact]
    public void AnAchievementReachedInARunPaysItsRewardAndShowsInTheList()
    {
        // With 49 saved, the one landed jump completes the achievement, and the missed jump then
        // ends the run.
        Reopen("achievements=platformsJumped", 49, "game=highscore", 5);
        Jump(true);
        Jump(false);
        Run("wait 2");
        int coins = GameManager.Instance.GetCoins();

        // The banner's animation event pays the reward.
        Run("call AchievementBanner.GiveReward", "call AchievementBanner.AchievementShown", "tap", "wait 2",
            "call Menu_MainScreen.OnClickAchievements", "wait 1");
        // The reward is 50 coins, counted from the balance read before the banner's calls.
        Assert.Equal(coins + 50, GameManager.Instance.GetCoins());
        // One of six achievements is done, shown through the localized amount text.
        Assert.Equal(Language.Get("POPUP_ACHIEVEMENTS_AMOUNT").Replace("<AMOUNT>", "1/6"),
            UnityEngine.Object.FindObjectOfType<Popup_Achievements>().completedLabel.text);

        Assert.Contains("Alert: Not Logged In", Printed("call Popup_Achievements.OnClickNativeAchievement"));
    }

    [Fact]
    public void TheLeaderboardRanksThePlayerAmongFriendsAndItsNativeBoardIsRefused()
    {
        Reopen("game=highscore", 20);
        ToMainScreen();

        Run("call Menu_MainScreen.OnClickLeaderboard", "wait 1");
        // Four friends fill the board until a login brings real ones.
        Popup_Leaderboard_Entry[] board = UnityEngine.Object.FindObjectsOfType<Popup_Leaderboard_Entry>();
        // Four filler friends plus the player make five entries.
        Assert.Equal(5, board.Length);
        // With a best of 20 the player ranks third among them.
        Assert.Equal("3", board.Single(entry => entry.isPlayer).positionLabel.text);

        Assert.Contains("Alert: Not Logged In", Printed("call Popup_Leaderboard.OnClickNativeLeaderboard"));
    }

    [Fact]
    public void GooglePlaySignInIsRefusedAndTheLoginButtonStays()
    {
        // The very first play screen hides the account buttons.
        Reopen();
        Menu_PlayScreen play = UnityEngine.Object.FindObjectOfType<Menu_PlayScreen>();

        string printed = Printed("call Menu_PlayScreen.OnClickLogin", "wait 1", "call Menu_PlayScreen.OnClickLogout", "wait 1");
        Assert.Contains("Sign-in refused", printed);
        // A refused sign-in keeps the login button, hides logout and leaves the auto-login flag
        // false.
        Assert.True(play.loginButton.activeSelf);
        Assert.False(play.logoutButton.activeSelf);
        Assert.False(CloudManager.Instance.LoadBool("playerSettings=autoLogin", false));
    }

    [Fact]
    public void FacebookLoginFromTheOptionsIsRefusedAndPaysNothing()
    {
        // The very first play screen hides the options button.
        Reopen();

        string printed = Printed("call Menu_PlayScreen.OnClickOptions", "wait 1", "call Popup_Options.OnClickFacebook", "wait 1");
        Assert.Contains("Facebook login refused", printed);
        // A refused login pays no coins.
        Assert.Equal(0, GameManager.Instance.GetCoins());
        Assert.False(MonetizationManager.Instance.HasLoggedInToFacebook());
        Assert.False(UnityEngine.Object.FindObjectOfType<Popup_Options>().facebookLogOutIcon.enabled);
    }
}
