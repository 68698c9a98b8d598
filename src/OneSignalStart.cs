/*
 * Starts the OneSignal SDK in Start with a handler for opened notifications, and shows pushes that
 * arrive while the app is in focus as system notifications.
 */
using UnityEngine;

public class OneSignalStart : MonoBehaviour {
    private static OneSignal.NotificationOpened notificationOpened;

    void Start()
    {
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null).HandleNotificationOpened(HandleNotificationOpened).EndInit();
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }
}
