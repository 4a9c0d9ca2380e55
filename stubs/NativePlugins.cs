// Stand-in for VoxelBusters Native Plugins and its NPBinding (OS services): local notifications are
// kept in a list (registering a type enables it, as if the user allowed it, and the OS keeps it in
// notificationTypes.txt under Application.persistentDataPath), share views and alert
// dialogs print what they would show and call back with the result a closed view gives, the rate
// prompt prints. NPBinding lives on an object it creates on first use, so Engine.Reset clears it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class NPBinding : MonoBehaviour
{
    static NPBinding instance;

    NotificationService notificationService = new NotificationService();
    Sharing sharing = new Sharing();
    VoxelBusters.NativePlugins.UI ui = new VoxelBusters.NativePlugins.UI();
    Utility utility = new Utility();

    static NPBinding Binding
    {
        get
        {
            if (!instance)
            {
                GameObject host = new GameObject("NPBinding");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<NPBinding>();
            }
            return instance;
        }
    }

    public static NotificationService NotificationService { get { return Binding.notificationService; } }

    public static Sharing Sharing { get { return Binding.sharing; } }

    public static VoxelBusters.NativePlugins.UI UI { get { return Binding.ui; } }

    public static Utility Utility { get { return Binding.utility; } }
}

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType
    {
        None = 0,
        Badge = 1,
        Sound = 2,
        Alert = 4
    }

    public class CrossPlatformNotification
    {
        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
        }

        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public string SoundName { get; set; }
        public IDictionary UserInfo { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }
    }

    public class NotificationService
    {
        public delegate void ReceivedNotificationResponse(CrossPlatformNotification _notification);

        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;

        NotificationType enabledTypes = File.Exists(TypesFile) ? Enum.Parse<NotificationType>(File.ReadAllText(TypesFile)) : NotificationType.None;
        int lastId = 0;

        static string TypesFile { get { return Path.Combine(Application.persistentDataPath, "notificationTypes.txt"); } }

        // What the device has scheduled (read by the host and tests).
        public List<CrossPlatformNotification> ScheduledNotifications { get; } = new List<CrossPlatformNotification>();

        // Host: the app was opened from this notification.
        public static void LaunchWithLocalNotification(CrossPlatformNotification _notification)
        {
            if (DidLaunchWithLocalNotificationEvent != null)
            {
                DidLaunchWithLocalNotificationEvent(_notification);
            }
        }

        public void RegisterNotificationTypes(NotificationType _notificationTypes)
        {
            enabledTypes |= _notificationTypes;
            File.WriteAllText(TypesFile, enabledTypes.ToString());
        }

        public NotificationType EnabledNotificationTypes()
        {
            return enabledTypes;
        }

        public string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            ScheduledNotifications.Add(_notification);
            Debug.Log("Notification at " + _notification.FireDate + ": " + _notification.AlertBody);
            return (++lastId).ToString();
        }

        public void CancelAllLocalNotification()
        {
            ScheduledNotifications.Clear();
        }

        // Removes the notifications already delivered.
        public void ClearNotifications()
        {
            ScheduledNotifications.RemoveAll(n => n.FireDate <= DateTime.Now);
        }
    }

    // Only empty arrays of it are handed over.
    public enum eShareOptions
    {
    }

    public enum eShareResult
    {
        CLOSED,
        CANCELLED
    }

    public interface IShareView
    {
    }

    public abstract class ShareImageUtility : IShareView
    {
        protected string imagePath;

        public void AttachImageAtPath(string _imagePath)
        {
            imagePath = _imagePath;
        }
    }

    public abstract class SocialShareComposerBase : ShareImageUtility
    {
        public string Text { get; set; }
        public string URL { get; set; }

        public override string ToString()
        {
            return GetType().Name + " text: " + Text + ", url: " + URL + ", image: " + imagePath;
        }
    }

    public class FBShareComposer : SocialShareComposerBase
    {
    }

    public class TwitterShareComposer : SocialShareComposerBase
    {
    }

    public class MailShareComposer : ShareImageUtility
    {
        public string Subject { get; set; }
        public string Body { get; set; }

        public override string ToString()
        {
            return "Mail subject: " + Subject + ", body: " + Body + ", image: " + imagePath;
        }
    }

    public class MessageShareComposer : IShareView
    {
        public string Body { get; set; }

        public override string ToString()
        {
            return "Message body: " + Body;
        }
    }

    public class WhatsAppShareComposer : ShareImageUtility
    {
        public string Text { get; set; }

        public override string ToString()
        {
            return "WhatsApp text: " + Text + ", image: " + imagePath;
        }
    }

    public class ShareSheet : ShareImageUtility
    {
        public string Text { get; set; }
        public string URL { get; set; }
        public eShareOptions[] ExcludedShareOptions { get; set; }

        public override string ToString()
        {
            return "Share sheet text: " + Text + ", url: " + URL + ", image: " + imagePath;
        }
    }

    public class Sharing
    {
        public delegate void SharingCompletion(eShareResult _result);

        /// <summary>
        /// Every service reports available in this stub, whereas the plugin checks what the device
        /// offers.
        /// </summary>
        public bool IsFBShareServiceAvailable() { return true; }
        public bool IsTwitterShareServiceAvailable() { return true; }
        public bool IsMailServiceAvailable() { return true; }
        public bool IsMessagingServiceAvailable() { return true; }
        public bool IsWhatsAppServiceAvailable() { return true; }

        // Shows the view and closes it at once.
        public void ShowView(IShareView _shareView, SharingCompletion _onCompletion)
        {
            Debug.Log("Share: " + _shareView);
            if (_onCompletion != null)
            {
                _onCompletion(eShareResult.CLOSED);
            }
        }
    }

    public class UI
    {
        public delegate void AlertDialogCompletion(string _buttonPressed);

        public void SetPopoverPointAtLastTouchPosition()
        {
        }

        // Shows the dialog and closes it with its button.
        public void ShowAlertDialogWithSingleButton(string _title, string _message, string _button, AlertDialogCompletion _onCompletion)
        {
            Debug.Log("Alert: " + _title + ": " + _message + " [" + _button + "]");
            if (_onCompletion != null)
            {
                _onCompletion(_button);
            }
        }
    }

    public class Utility
    {
        public RateMyApp RateMyApp { get; } = new RateMyApp();
    }

    public class RateMyApp
    {
        string title = "Rate";
        string message = "";

        /// <summary>
        /// Only the title and message are kept. The three button labels are ignored, whereas the
        /// plugin shows them on the prompt.
        /// </summary>
        public void LocalizeReviewPrompt(string _title, string _message, string _rateButton, string _remindLaterButton, string _dontAskButton)
        {
            title = _title;
            message = _message;
        }

        public void AskForReviewNow()
        {
            Debug.Log("Review prompt: " + title + ": " + message);
        }
    }
}

namespace VoxelBusters.NativePlugins.Demo
{
    // Popup_InviteFriends imports this namespace and uses nothing from it.
    public static class NativePluginsDemo
    {
    }
}
