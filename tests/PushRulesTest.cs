/*
 * Checks when the push-permission question is asked again and which local notifications are
 * scheduled once it is accepted. Reopen restarts with saved values, so these tests show the
 * answers and timers are kept on disk. Scheduled notifications are read back from the notification
 * service and matched to within a minute.
 */
using System;
using Xunit;

public class PushRulesTest : JobTest
{
    [Fact]
    public void AskForPushAnswerHoldsAcrossLaunches()
    {
        PushManager.Instance.AskForPush();
        Run("wait 1");
        Assert.True(Shown<Popup_AskForPush>());

        // Closing puts the question off until the next version.
        Run("call Popup_AskForPush.OnClickClose", "wait 1");
        Reopen();

        PushManager.Instance.AskForPush();
        Run("wait 1");
        // Closing was saved, so after the restart the question stays away.
        Assert.False(Shown<Popup_AskForPush>());
    }

    [Fact]
    public void EggReadyPushIsScheduledAtTheHatchTime()
    {
        UIManager.Instance.PopIn("POPUP_ASKFORPUSH");
        Run("wait 1", "call Popup_AskForPush.OnClickYes", "wait 1");
        UIManager.Instance.PopIn("POPUP_BUYEGG");
        Run("wait 1", "call Popup_BuyEgg.OnClickRegular", "wait 1");

        // The hatch time is the regular egg wait counted from now; the one-minute window allows
        // for the waits in between.
        DateTime hatch = DateTime.Now.AddMinutes(MonetizationManager.Instance.regularEggWaitTime);
        Assert.Contains(NPBinding.NotificationService.ScheduledNotifications,
            notification => Math.Abs((notification.FireDate - hatch).TotalMinutes) < 1);
    }

    [Fact]
    public void LaterAsksAgainOnlyAfterTwoHours()
    {
        PushManager.Instance.AskForPush();
        Run("wait 1", "call Popup_AskForPush.OnClickLater", "wait 1");
        Reopen();
        PushManager.Instance.AskForPush();
        Run("wait 1");
        Assert.False(Shown<Popup_AskForPush>());

        // A saved timer one minute in the past shows the delay has run out, so the question comes
        // back.
        Reopen("push=askAgainTimer", DateTime.UtcNow.AddMinutes(-1));
        PushManager.Instance.AskForPush();
        Run("wait 1");
        Assert.True(Shown<Popup_AskForPush>());
    }

    [Fact]
    public void GiftRemindersComeWhenTheFreeGiftIsReadyAndHoursAfterTheDailyGift()
    {
        // The free gift is due in 30 minutes and the daily gift is due now, so collecting it
        // starts the next daily wait.
        Reopen("monetization=nextFreeGift", DateTime.UtcNow.AddMinutes(30), "monetization=nextDailyGift", DateTime.UtcNow,
            "monetization=freeGiftsRecieved", 1);
        UIManager.Instance.PopIn("POPUP_ASKFORPUSH");
        Run("wait 1", "call Popup_AskForPush.OnClickYes", "wait 1");

        // Collecting the daily gift makes the next one due in a day.
        UIManager.Instance.PopIn("POPUP_DAILYGIFT");
        Run("wait 1", "call Popup_DailyGift.OnClickCollect", "wait 1");

        // Expected reminders: the free gift at 30 minutes, then 8 and 20 hours after the next
        // daily gift, which is 24 hours away.
        foreach (TimeSpan due in new TimeSpan[] { TimeSpan.FromMinutes(30), TimeSpan.FromHours(24 + 8), TimeSpan.FromHours(24 + 20) })
        {
            Assert.Contains(NPBinding.NotificationService.ScheduledNotifications,
                notification => Math.Abs((notification.FireDate - DateTime.Now.Add(due)).TotalMinutes) < 1);
        }
    }
}
