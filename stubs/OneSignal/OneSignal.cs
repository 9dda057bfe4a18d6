// Stand-in for the OneSignal Unity SDK: the init builder, tags and log level; the host delivers notifications.
using System.Collections.Generic;

public class OneSignal
{
    public enum LOG_LEVEL { NONE, FATAL, ERROR, WARN, INFO, DEBUG, VERBOSE }

    public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

    public delegate void NotificationReceived(OSNotification notification);

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public class UnityBuilder
    {
        internal string appID, googleProjectNumber;
        internal NotificationReceived notificationReceivedDelegate;
        internal NotificationOpened notificationOpenedDelegate;
        internal OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;
        internal Dictionary<string, bool> iOSSettings;

        public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate)
        {
            notificationReceivedDelegate = inNotificationReceivedDelegate;
            return this;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            inFocusDisplayType = display;
            return this;
        }

        public UnityBuilder Settings(Dictionary<string, bool> settings)
        {
            iOSSettings = settings;
            return this;
        }

        /// <summary>
        /// This only copies the settings into OneSignalHost. The OneSignal SDK starts and registers
        /// the device here.
        /// </summary>
        public void EndInit()
        {
            OneSignalHost.Inits++;
            OneSignalHost.AppId = appID;
            OneSignalHost.GoogleProjectNumber = googleProjectNumber;
            OneSignalHost.InFocusDisplaying = inFocusDisplayType;
            OneSignalHost.Settings = iOSSettings;
            OneSignalHost.Received = notificationReceivedDelegate;
            OneSignalHost.Opened = notificationOpenedDelegate;
        }
    }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        return new UnityBuilder { appID = appID, googleProjectNumber = googleProjectNumber };
    }

    public static void SendTag(string tagName, string tagValue)
    {
        // The tag is kept in OneSignalHost.Tags only. The OneSignal SDK sends it to OneSignal's
        // servers.
        OneSignalHost.Tags[tagName] = tagValue;
    }

    public static void DeleteTag(string key)
    {
        // The tag is removed locally only. The OneSignal SDK removes it on OneSignal's servers.
        OneSignalHost.Tags.Remove(key);
    }

    public static void SetLogLevel(LOG_LEVEL inLogLevel, LOG_LEVEL inVisualLevel)
    {
        OneSignalHost.LogLevel = inLogLevel;
        OneSignalHost.VisualLogLevel = inVisualLevel;
    }
}

public class OSNotification
{
    public OSNotificationPayload payload;

    public OSNotification(OSNotificationPayload payload)
    {
        this.payload = payload;
    }
}

public class OSNotificationPayload
{
    public string title, body;
    public Dictionary<string, object> additionalData;

    public OSNotificationPayload(string title, string body, Dictionary<string, object> additionalData)
    {
        this.title = title;
        this.body = body;
        this.additionalData = additionalData;
    }
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;

    public OSNotificationOpenedResult(OSNotification notification)
    {
        this.notification = notification;
    }
}

/// <summary>Host side of the OneSignal stand-in: what EndInit registered, the player's tags, and notification delivery.</summary>
public static class OneSignalHost
{
    public static int Inits;
    public static string AppId, GoogleProjectNumber;
    public static OneSignal.OSInFocusDisplayOption InFocusDisplaying;
    public static Dictionary<string, bool> Settings;
    public static OneSignal.NotificationReceived Received;
    public static OneSignal.NotificationOpened Opened;
    public static OneSignal.LOG_LEVEL LogLevel, VisualLogLevel;
    public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();

    /// <summary>Delivers a notification that arrives while the app is open; false when no handler is registered.</summary>
    public static bool Receive(OSNotificationPayload payload)
    {
        if (Received == null) return false;
        Received(new OSNotification(payload));
        return true;
    }

    /// <summary>Delivers a notification the player tapped; false when no handler is registered.</summary>
    public static bool Open(OSNotificationPayload payload)
    {
        if (Opened == null) return false;
        Opened(new OSNotificationOpenedResult(new OSNotification(payload)));
        return true;
    }

    public static void Reset()
    {
        Inits = 0;
        AppId = GoogleProjectNumber = null;
        InFocusDisplaying = OneSignal.OSInFocusDisplayOption.InAppAlert;
        Settings = null;
        Received = null;
        Opened = null;
        LogLevel = VisualLogLevel = OneSignal.LOG_LEVEL.NONE;
        Tags.Clear();
    }
}
