using System.Collections.Generic;
using System.Linq;
using Xunit;

public class PushJobsTest : JobTest
{
    [Fact]
    public void AllowingPushWhenAskedSchedulesTheRemindersOfTheNextGift()
    {
        // Push is asked for from the second session on.
        Reopen();
        ToMainScreen();
        Run("call Menu_MainScreen.FreeGift", "wait 1", "call Menu_FreeGift.OnClickBack", "wait 1");

        Run("call Popup_AskForPush.OnClickYes", "wait 1", "call Menu_MainScreen.FreeGift", "wait 1",
            "call Menu_FreeGift.OnClickOpen", "call Menu_FreeGift.GiftOpened", "wait 1");

        List<string> scheduled = NPBinding.NotificationService.ScheduledNotifications.Select(n => n.AlertBody).ToList();
        Assert.Contains(Language.Get("PUSH_FREEGIFT"), scheduled);
        Assert.Contains(Language.Get("PUSH_COMEBACK"), scheduled);

        // The OS keeps the permission, so the next launch schedules the reminders at its start.
        Reopen();
        Assert.Contains(Language.Get("PUSH_FREEGIFT"), NPBinding.NotificationService.ScheduledNotifications.Select(n => n.AlertBody));
    }

    [Fact]
    public void LaunchingFromAFreeGiftNotificationLeadsToTheFreeGiftAfterTheRun()
    {
        Run("notification freeGift");

        ToMainScreen();

        Assert.Equal("MENU_FREEGIFT", ActiveMenu);
    }
}
