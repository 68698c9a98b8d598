/*
 * Lists three scheduling modes for Android notifications, from inexact to exact while idle.
 */
namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationExecuteMode
    {
        Inexact = 0,
        Exact = 1,
        ExactAndAllowWhileIdle = 2,
    }
}
