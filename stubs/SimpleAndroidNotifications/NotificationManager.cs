// Stand-in for the Simple Android Notifications core (NotificationManager, NotificationParams,
// NotificationIcon): scheduled notifications are kept in NotificationManager.Scheduled; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        WoS,
    }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Sound;
        public bool Vibrate;
        public bool Light;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
    }

    public static class NotificationManager
    {
        // Host/test hook: the notifications scheduled and not cancelled, in order.
        public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();
        static int s_NextId = 1;

        static NotificationManager()
        {
            EngineHost.Resetting += () =>
            {
                Scheduled.Clear();
                s_NextId = 1;
            };
        }

        // A notification with the id of one already scheduled replaces it, as an Android alarm does.
        public static int SendCustom(NotificationParams notificationParams)
        {
            Cancel(notificationParams.Id);
            Scheduled.Add(notificationParams);
            return notificationParams.Id;
        }

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.WoS, bool silent = false)
        {
            while (Scheduled.Exists(n => n.Id == s_NextId))
                s_NextId++;
            return SendCustom(new NotificationParams
            {
                Id = s_NextId++,
                Delay = delay,
                Title = title,
                Message = message,
                Ticker = message,
                Sound = !silent,
                Vibrate = !silent,
                Light = true,
                SmallIcon = smallIcon,
                SmallIconColor = smallIconColor,
                LargeIcon = "app_icon",
            });
        }

        public static void Cancel(int id)
        {
            Scheduled.RemoveAll(n => n.Id == id);
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }
    }
}
