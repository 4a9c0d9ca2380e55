/*
 * Checks the share paths: the last run's recording, a character screenshot, the mail invite and
 * the beat-a-friend request. The share sheet, mail and social calls each print a line, which the
 * tests capture with Printed. They compare that line with the localized message from Language.Get
 * and with the file written under the persistent data path.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ShareJobsTest : JobTest
{
    [Fact]
    public void SharingTheLastRunSavesItsGifUploadsItAndOpensTheShareSheet()
    {
        ToMainScreen();
        Run("call Menu_MainScreen.OnClickShare", "wait 3");
        // Exactly one GIF must be written; Assert.Single fails on none or several.
        string gif = Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*.gif"));
        // The first three bytes must be the GIF signature, so the file's content is checked and
        // not only its name.
        Assert.Equal("GIF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(gif), 0, 3));

        string printed = Printed("call Popup_ShareGif.OnClickShare");

        // The expected link is a file URI with the same file name in the giphy folder under the
        // data path.
        string uploaded = new Uri(Path.Combine(Application.persistentDataPath, "giphy", Path.GetFileName(gif))).AbsoluteUri;
        Assert.Contains("Share sheet text: " + Language.Get("SHARE_GENERIC") + ", url: " + uploaded, printed);
    }

    [Fact]
    public void SharingACharacterWritesItsScreenshotAndOpensTheShareSheet()
    {
        ToMainScreen();
        Run("call Menu_MainScreen.OnClickCharacters", "wait 1", "call Menu_Characters.OnClickShare", "wait 1");

        string printed = Printed("call Popup_ShareCharacter.OnClickShare", "wait 0.2");

        string screenshot = Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*.png"));
        // The empty url field shows that a character share sends only the image.
        Assert.Contains("Share sheet text: " + Language.Get("SHARE_CHARACTER") + ", url: , image: " + screenshot, printed);
        Assert.Equal("CHICK", GameManager.Instance.GetSharedCharacter().id);

        // Opened again, it shows one icon of the character's background, not one more.
        Run("call Popup_ShareCharacter.OnClickClose", "wait 1", "call Menu_Characters.OnClickShare", "wait 1");
        // Reopening must replace the earlier icon, so the root holds exactly one child.
        Assert.Equal(1, UnityEngine.Object.FindObjectOfType<Popup_ShareCharacter>().iconRoot.childCount);
    }

    [Fact]
    public void InvitingFriendsByMailFromTheMainScreenOpensTheMailAndCountsTheInvite()
    {
        // Offered from the third session on, every third run; the free gift waits and no other offer
        // comes with every character and the coin doubler owned.
        Reopen("monetization=sessionCount", 2, "monetization=nextFreeGift", DateTime.UtcNow.AddMinutes(30),
            "monetization=coinMultiplier", 2f, "characters=FROGUnlocked", true, "characters=OCTOPUSUnlocked", true,
            "characters=PENGUINUnlocked", true, "characters=ALIENUnlocked", true);
        ToMainScreenOnThirdRun();
        Assert.True(GameObject.Find("INVITE_FRIENDS").activeInHierarchy);
        Run("call Menu_MainScreen.InviteFriends", "wait 1");

        string printed = Printed("call Popup_InviteFriends.OnClickMail");

        Assert.Contains("Mail subject: " + Language.Get("POPUP_INVITEFRIENDS_MESSAGETITLE")
            + ", body: " + Language.Get("POPUP_INVITEFRIENDS_MESSAGEBODY"), printed);
        // The saved invite flag is set by the mail choice.
        Assert.True(CloudManager.Instance.LoadBool("monetization=hasInvitedFriends", true));
    }

    [Fact]
    public void BeatingAFriendShowsThePopupAndSharesTheScoreWithThatFriend()
    {
        // Best 12 so far and a cannon to 26: the run passes Clara (25) alone. The secret character
        // is owned already, so its unlock popup does not come first.
        Reopen("game=highscore", 12, "monetization=cannonRange", 26, "characters=GHOSTUnlocked", true);
        // The cannon sets the score to 26, one more than the friend's 25.
        Run("call Menu_PlayScreen.OnClickSkipTo", "wait 1", "call Popup_UseCannon.OnClickTutorial", "wait 6");
        Jump(false);
        // Closing the continue menu ends the run; the long wait lets the end-of-run screens reach
        // the beat-friend popup.
        Run("wait 2", "call Menu_Continue.OnClickClose", "wait 8");
        Assert.Equal("Clara", UnityEngine.Object.FindObjectOfType<Popup_BeatFriend>().entry.nameLabel.text);

        string printed = Printed("call Popup_BeatFriend.OnClickShare", "wait 1");

        // The message carries the new best of 26 in place of the placeholder.
        Assert.Contains("Facebook request: " + Language.Get("SHARE_HIGHSCORE").Replace("<HIGHSCORE>", "26"), printed);
        // Sharing closes the popup.
        Assert.Null(UnityEngine.Object.FindObjectOfType<Popup_BeatFriend>());
    }
}
