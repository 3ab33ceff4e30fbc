// Stand-in for the OneSignal push-notification SDK (v2 API), used by src/OneSignalManager.cs.
// Init records the app id and the handler; no notification ever arrives, so the handler is never called.

public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void NotificationReceived(OSNotification notification);

    public static string AppId { get; private set; }
    public static bool Initialized { get; private set; }

    public class UnityBuilder
    {
        public string appID;
        public NotificationOpened notificationOpenedDelegate;
        public NotificationReceived notificationReceivedDelegate;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate)
        {
            notificationReceivedDelegate = inNotificationReceivedDelegate;
            return this;
        }

        public void EndInit()
        {
            AppId = appID;
            Initialized = true;
        }
    }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        UnityBuilder builder = new UnityBuilder();
        builder.appID = appID;
        return builder;
    }
}

public class OSNotificationPayload
{
    public string notificationID;
    public string title;
    public string body;
    public System.Collections.Generic.Dictionary<string, object> additionalData;
}

public class OSNotification
{
    public bool isAppInFocus;
    public bool shown;
    public OSNotificationPayload payload;
}

public class OSNotificationAction
{
    public string actionID;
}

public class OSNotificationOpenedResult
{
    public OSNotificationAction action;
    public OSNotification notification;
}
