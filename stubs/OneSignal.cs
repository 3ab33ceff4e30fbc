// Stand-in for the OneSignal push-notification SDK (v2 API), used by src/OneSignalManager.cs.
// Init records the app id and the handler; no notification ever arrives, so the handler is never called.

public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public static string AppId { get; private set; }
    public static bool Initialized { get; private set; }

    public class UnityBuilder
    {
        public string appID;
        public NotificationOpened notificationOpenedDelegate;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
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

public class OSNotificationOpenedResult
{
}
