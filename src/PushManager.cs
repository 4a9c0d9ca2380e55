/*
 * Schedules local notifications for gifts, egg hatching and fixed messages, and tracks whether the
 * player has been asked to enable notifications. Startup clears delivered notifications when any
 * type is enabled, loads the ask state through CloudManager and calls SetupPushNotes.
 * SetupPushNotes rebuilds activeMessages from MonetizationManager timers and Language strings,
 * cancels every scheduled local notification and schedules the list again. Each notification
 * carries its PushType name under a pushType key, and DidLaunchWithLocalNotificationEvent maps
 * that key back to a LaunchedWithPush state, read through GetLaunchState and cleared through
 * ResetLaunchState.
 */
using UnityEngine;
using System.Collections;
using VoxelBusters.NativePlugins;
using System;

using System.Collections.Generic;

public class PushManager : Manager {

    public static PushManager Instance { get; private set; }

    /// <summary>
    /// Rebuilt from scratch by each SetupPushNotes call and then scheduled as a whole.
    /// </summary>
    private List<PushMessage> activeMessages = new List<PushMessage>();

    /// <summary>
    /// Inspector messages: message and action are localization keys passed to Language.Get, and
    /// each is scheduled daysFromNow days ahead.
    /// </summary>
    public List<PushMessage> staticPushMessages;

    /// <summary>
    /// Stays none unless the app was launched from a gift or egg notification.
    /// </summary>
    private LaunchedWithPush launchedWithPush;

    [Serializable]
    public class PushMessage
    {
        public PushType type;
        public string message;
        public string action;
        public int daysFromNow;

        /// <summary>
        /// Delay relative to the moment of scheduling, set by AddMessage and turned into an
        /// absolute fire date in CreateNotification.
        /// </summary>
        [HideInInspector]
        public long secondsFromNow;
    }

    public enum LaunchedWithPush
    {
        none,
        dailyGift,
        freeGift,
        eggHatch
    }

    public enum PushType
    {
        freeGift,
        dailyGift,
        eggHatch,
        staticMessage,
    }

    /// <summary>
    /// Earliest UTC time at which AskForPush may show the prompt again while hasAskedForPush is
    /// false.
    /// </summary>
    private DateTime askAgainTimer;
    private bool m_hasAskedForPush;

    /// <summary>
    /// Every assignment is passed to CloudManager under push=hasAskedForPush, including the one
    /// made in Startup when the value is loaded.
    /// </summary>
    public bool hasAskedForPush
    {
        get
        {
            return m_hasAskedForPush;
        }
        set
        {
            CloudManager.Instance.Save(value, "push=hasAskedForPush");
            m_hasAskedForPush = value;
        }
    }

    public override void Initialize()
    {
        Instance = this;
        // Subscribed in Initialize, before Startup, so the launch event can set the launch state.
        NotificationService.DidLaunchWithLocalNotificationEvent += DidLaunchWithLocalNotificationEvent;
    }

    public override void Startup()
    {
        base.Startup();
        if(HasEnabledNotifications())
        {
            NPBinding.NotificationService.ClearNotifications();
        }
        // Defaults to the current time, so a first run is already eligible to be asked.
        askAgainTimer = CloudManager.Instance.LoadDateTime("push=askAgainTimer", DateTime.UtcNow);
        hasAskedForPush = CloudManager.Instance.LoadBool("push=hasAskedForPush", false);
        SetupPushNotes();
    }

	public void RegisterForLocalPush()
	{
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Badge);
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert);
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Sound);
	}

    public void AskAgainLater()
    {
        // Example: called at 10:00 UTC, the prompt becomes eligible again from 12:00 UTC.
        askAgainTimer = DateTime.UtcNow.AddMinutes(120);
        CloudManager.Instance.Save(askAgainTimer, "push=askAgainTimer");
        hasAskedForPush = false;
    }

    public void AskAgainNextVersion()
    {
        // After this, AskForPush shows the prompt again only once MonetizationManager reports
        // gameWasUpdated.
        hasAskedForPush = true;
    }

    public void SetupPushNotes()
    {
        // With no enabled type, nothing is rebuilt and notifications scheduled earlier stay as
        // they are.
        if(!HasEnabledNotifications())
        {
            return;
        }
        activeMessages.Clear();

        //static message
        for(int i = 0; i < staticPushMessages.Count; i++)
        {
            // Adding daysFromNow days to now and subtracting now gives daysFromNow times 86400
            // seconds; for example, 3 gives 259200, and the long cast drops any fraction.
            TimeSpan dateFromNow = DateTime.UtcNow.AddDays(staticPushMessages[i].daysFromNow) - DateTime.UtcNow;
            AddMessage(PushType.staticMessage, (long)dateFromNow.TotalSeconds, Language.Get(staticPushMessages[i].message), Language.Get(staticPushMessages[i].action));
        }

        //free gift
        DateTime freeGiftTimer = MonetizationManager.Instance.GetNextFreeGift();
        // A timer that is not in the future means the gift is already available, so no reminder is
        // added.
        if(freeGiftTimer > DateTime.UtcNow)
        {
            TimeSpan dateFromNow = freeGiftTimer - DateTime.UtcNow;
            AddMessage(PushType.freeGift, (long)dateFromNow.TotalSeconds, Language.Get("PUSH_FREEGIFT"), Language.Get("PUSH_ACTION_COLLECT"));
        }

        //daily gift
        bool specialGift = MonetizationManager.Instance.IsNextDailyGiftSpecial();
        DateTime dailyGiftTimer = MonetizationManager.Instance.GetNextDailyGift();
        if(dailyGiftTimer > DateTime.UtcNow)
        {
            // Daily gift reminders fire 8 and 20 hours after the gift becomes available; a gift
            // ready in 2 hours gives reminders at 10 and 22 hours, which is 36000 and 79200
            // seconds.
            TimeSpan firstReminder = new TimeSpan(8, 0, 0);
            TimeSpan secondReminder = new TimeSpan(20, 0, 0);
            TimeSpan dateFromNow = dailyGiftTimer - DateTime.UtcNow;
            if(specialGift)
            {
                AddMessage(PushType.dailyGift, (long)dateFromNow.Add(firstReminder).TotalSeconds, Language.Get("PUSH_DAILYGIFT_SPECIAL"), Language.Get("PUSH_ACTION_COLLECT"));
            }
            else
            {
                AddMessage(PushType.dailyGift, (long)dateFromNow.Add(firstReminder).TotalSeconds, Language.Get("PUSH_DAILYGIFT"), Language.Get("PUSH_ACTION_COLLECT"));
            }
            AddMessage(PushType.dailyGift, (long)dateFromNow.Add(secondReminder).TotalSeconds, Language.Get("PUSH_DAILYGIFT_REMINDER"), Language.Get("PUSH_ACTION_COLLECT"));
        }

        //eggs
        MonetizationManager.EggSlot[] eggs = MonetizationManager.Instance.GetEggs();
        bool oldEggActive = false;
        bool activeEggExists = false;
        for(int i = 0; i < eggs.Length; i++)
        {
            if(eggs[i].eggType != MonetizationManager.EggType.empty)
            {
                // Skip minutes earned but not yet used shorten the wait; a regular wait of 60 with
                // 15 earned and 5 used puts the hatch at purchaseTime plus 50 minutes.
                int minuteDiscount = eggs[i].skipMinutesEarned - eggs[i].skipMinutesUsed;
                int waitTime = eggs[i].eggType == MonetizationManager.EggType.golden ? MonetizationManager.Instance.goldenEggWaitTime : MonetizationManager.Instance.regularEggWaitTime;
                TimeSpan dateFromNow = eggs[i].purchaseTime.AddMinutes(waitTime - minuteDiscount) - DateTime.UtcNow;
                // A positive remaining time schedules a hatch notice, and a negative one marks the
                // egg as ready; exactly zero counts as neither.
                if(dateFromNow.TotalSeconds > 0)
                {
                    activeEggExists = true;
                    if(eggs[i].eggType == MonetizationManager.EggType.golden)
                    {
                        AddMessage(PushType.eggHatch, (long)dateFromNow.TotalSeconds, Language.Get("PUSH_GOLDEGGREADY"), Language.Get("PUSH_ACTION_HATCH"));
                    }
                    else if(eggs[i].eggType == MonetizationManager.EggType.regular)
                    {
                        AddMessage(PushType.eggHatch, (long)dateFromNow.TotalSeconds, Language.Get("PUSH_EGGREADY"), Language.Get("PUSH_ACTION_HATCH"));
                    }
                }
                else if(dateFromNow.TotalSeconds < 0)
                {
                    oldEggActive = true;
                }
            }
        }
        // Adds a single forgotten-egg reminder, and only when some egg is ready and none is still
        // waiting.
        if(oldEggActive && !activeEggExists)
        {
            // give it a little time before reminding
            long secondsFromNow = 60 * 5;
            AddMessage(PushType.eggHatch, secondsFromNow, Language.Get("PUSH_EGGFORGOTTEN"), Language.Get("PUSH_ACTION_HATCH"));
        }

        // Cancelling first makes repeated calls replace the earlier schedule rather than add to
        // it.
        NPBinding.NotificationService.CancelAllLocalNotification();
        for(int i = 0; i < activeMessages.Count; i++)
        {
            PushMessage message = activeMessages[i];
            NPBinding.NotificationService.ScheduleLocalNotification(CreateNotification(message));
        }
    }

    public void AskForPush()
    {
        if (HasEnabledNotifications())
        {
            return;
        }
        // The && binds tighter than ||, so the prompt shows when the game was updated after an
        // earlier ask, or when the player was never asked and askAgainTimer has passed. Passing
        // true to PopIn queues the popup behind any popup already shown.
        if (MonetizationManager.Instance.gameWasUpdated && hasAskedForPush || (!hasAskedForPush && askAgainTimer <= DateTime.UtcNow))
        {
            hasAskedForPush = false;
            UIManager.Instance.PopIn("POPUP_ASKFORPUSH", true);
        }
    }

    public bool HasEnabledNotifications()
    {
        // Only None counts as disabled; any enabled type, even badges alone, returns true.
        if(NPBinding.NotificationService.EnabledNotificationTypes() == NotificationType.None)
        {
            return false;
        }
        return true;
    }

    public LaunchedWithPush GetLaunchState()
    {
        return launchedWithPush;
    }

    public void ResetLaunchState()
    {
        launchedWithPush = LaunchedWithPush.none;
    }

    private void AddMessage(PushType notificationType, long secondsFromNow, string message, string action)
    {
        PushMessage newMessage = new PushMessage();
        newMessage.type = notificationType;
        newMessage.secondsFromNow = secondsFromNow;
        newMessage.message = message;
        newMessage.action = action;
        activeMessages.Add(newMessage);
    }

    void DidLaunchWithLocalNotificationEvent(CrossPlatformNotification _notification)
    {
        try
        {
            string foundNotificationType = string.Empty;
            // Keeps the last pushType entry found; a notification without one leaves the launch
            // state unchanged.
            foreach (System.Collections.DictionaryEntry currentEntry in _notification.UserInfo)
            {
                if (currentEntry.Key.ToString() == "pushType")
                {
                    foundNotificationType = currentEntry.Value.ToString();
                }
            }

            if (!string.IsNullOrEmpty(foundNotificationType))
            {
                if (foundNotificationType == PushType.dailyGift.ToString())
                {
                    launchedWithPush = LaunchedWithPush.dailyGift;
                }
                else if (foundNotificationType == PushType.freeGift.ToString())
                {
                    launchedWithPush = LaunchedWithPush.freeGift;
                }
                else if (foundNotificationType == PushType.eggHatch.ToString())
                {
                    launchedWithPush = LaunchedWithPush.eggHatch;
                }
                else
                {
                    // staticMessage and unrecognised values map to none.
                    launchedWithPush = LaunchedWithPush.none;
                }
            }
        }
        catch (Exception x)
        {
            // Exceptions are logged and not rethrown, so the handler never throws into the
            // notification service.
            Debug.LogException(x);
        }
    }

    /// <summary>
    /// FireDate is local DateTime.Now plus the delay, while the delays come from differences
    /// between UtcNow values; only the offset matters, so the time zone does not shift the fire
    /// time.
    /// </summary>
    private CrossPlatformNotification CreateNotification(PushMessage message)
    {
        //Create notification
        System.Collections.IDictionary dataBundle = new Dictionary<string, string>();
        // Stores the enum name, which is the form the ToString comparisons in
        // DidLaunchWithLocalNotificationEvent expect.
        dataBundle["pushType"] = message.type.ToString();
        CrossPlatformNotification.iOSSpecificProperties _iOSProperties = new CrossPlatformNotification.iOSSpecificProperties();
        _iOSProperties.HasAction = true;
        // The same action text serves as the iOS alert action and the Android ticker text.
        _iOSProperties.AlertAction = message.action;
        CrossPlatformNotification.AndroidSpecificProperties _androidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
        _androidProperties.ContentTitle = "Fluffy Jump";
        _androidProperties.TickerText = message.action;
        _androidProperties.LargeIcon = "LargeIcon.png";
        CrossPlatformNotification _notification = new CrossPlatformNotification()
        {
            AlertBody = message.message,
            FireDate = DateTime.Now.AddSeconds(message.secondsFromNow),
            SoundName = "Notification.mp3",
            iOSProperties = _iOSProperties,
            UserInfo = dataBundle,
            AndroidProperties = _androidProperties
        };
        return _notification;
    }
}
