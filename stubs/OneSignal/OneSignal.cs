// Stand-in for the OneSignal Unity SDK: initialisation is recorded; no push service is contacted.
using UnityEngine;

public class OSNotificationOpenedResult
{
}

public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification,
    }

    // Host/test hooks: the app id given to EndInit, and the handler it registered.
    public static string AppId { get; private set; }
    public static NotificationOpened OpenedHandler { get; private set; }

    public static OSInFocusDisplayOption inFocusDisplayType { get; set; }

    static OneSignal()
    {
        Clear();
        EngineHost.Resetting += Clear;
    }

    static void Clear()
    {
        AppId = null;
        OpenedHandler = null;
        inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;
    }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        return new UnityBuilder { appID = appID };
    }

    public class UnityBuilder
    {
        internal string appID;
        internal NotificationOpened notificationOpenedDelegate;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        /// <summary>
        /// Only records the app id and handler; unlike the real SDK, nothing in this stub ever
        /// invokes the handler, as no notification can arrive.
        /// </summary>
        public void EndInit()
        {
            AppId = appID;
            OpenedHandler = notificationOpenedDelegate;
            Debug.Log("OneSignal initialised for " + appID);
        }
    }
}
