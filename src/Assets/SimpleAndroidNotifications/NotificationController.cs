/*
 * Schedules local reminder notifications at 3, 7, 14 and 30 days and offers helpers for one-off
 * notices. The first instance to run Start keeps itself across scene loads, cancels the four
 * reminders by their fixed ids and schedules them again. Each launch therefore pushes the
 * reminders out to count from that moment instead of stacking copies. Titles and messages come
 * from Localisation.instanceLocalisation, which must already exist when these methods run. The
 * garage and base helpers take a delay in seconds and pass no id of their own.
 */
using System;
using UnityEngine;
using TapticPlugin;
using SmartLocalization;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationController : MonoBehaviour
    {
        #region Singleton
        /// <summary>
        /// Static access point; null until the first Start runs.
        /// </summary>
        public static NotificationController instance = null;
        #endregion

        #region Main
        /// <summary>
        /// A second copy destroys its object and leaves instance to the first.
        /// </summary>
        void Start()
        {
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(this);

            // These ids must match the Id values in the four Send methods, or cancelling misses
            // the old reminder.
            NotificationManager.Cancel(333333);
            NotificationManager.Cancel(777777);
            NotificationManager.Cancel(141414);
            NotificationManager.Cancel(303030);

            Send3Days();
            Send7Days();
            Send14Days();
            Send30Days();
        }

        /// <summary>
        /// The delay is 60*60*24*3 = 259200 seconds; the other three methods differ only in id,
        /// delay and text keys.
        /// </summary>
        public void Send3Days()
        {
            NotificationParams np = new NotificationParams
            {
                Id = 333333,
                Delay = TimeSpan.FromSeconds(60*60*24*3), // 3days
                Title = Localisation.instanceLocalisation.GetText("т_3Дня"),
                Message = Localisation.instanceLocalisation.GetText("т_3ДняСообщение"),
                Ticker = "Ticker",
                Sound = true,
                Vibrate = true,
                Light = true,
                SmallIcon = NotificationIcon.WoS,
                SmallIconColor = new Color(0, 0.5f, 0),
                LargeIcon = "app_icon"
            };

            NotificationManager.SendCustom(np);
        }

        /// <summary>
        /// Id 777777 is the one Start cancels for this reminder; the delay is 604800 seconds.
        /// </summary>
        public void Send7Days()
        {
            NotificationParams np = new NotificationParams
            {
                Id = 777777,
                Delay = TimeSpan.FromSeconds(60 * 60 * 24 * 7), // 7days
                Title = Localisation.instanceLocalisation.GetText("т_7Дней"),
                Message = Localisation.instanceLocalisation.GetText("т_7ДнейСообщение"),
                Ticker = "Ticker",
                Sound = true,
                Vibrate = true,
                Light = true,
                SmallIcon = NotificationIcon.WoS,
                SmallIconColor = new Color(0, 0.5f, 0),
                LargeIcon = "app_icon"
            };

            NotificationManager.SendCustom(np);
        }

        /// <summary>
        /// The delay is 1209600 seconds, and the id pairs with the 141414 cancel in Start.
        /// </summary>
        public void Send14Days()
        {
            NotificationParams np = new NotificationParams
            {
                Id = 141414,
                Delay = TimeSpan.FromSeconds(60 * 60 * 24 * 14), // 14days
                Title = Localisation.instanceLocalisation.GetText("т_14Дней"),
                Message = Localisation.instanceLocalisation.GetText("т_14ДнейСообщение"),
                Ticker = "Ticker",
                Sound = true,
                Vibrate = true,
                Light = true,
                SmallIcon = NotificationIcon.WoS,
                SmallIconColor = new Color(0, 0.5f, 0),
                LargeIcon = "app_icon"
            };

            NotificationManager.SendCustom(np);
        }

        /// <summary>
        /// The delay is 2592000 seconds, the longest of the four reminders.
        /// </summary>
        public void Send30Days()
        {
            NotificationParams np = new NotificationParams
            {
                Id = 303030,
                Delay = TimeSpan.FromSeconds(60 * 60 * 24 * 30), // 30days
                Title = Localisation.instanceLocalisation.GetText("т_30Дней"),
                Message = Localisation.instanceLocalisation.GetText("т_30ДнейСоощение"),
                Ticker = "Ticker",
                Sound = true,
                Vibrate = true,
                Light = true,
                SmallIcon = NotificationIcon.WoS,
                SmallIconColor = new Color(0, 0.5f, 0),
                LargeIcon = "app_icon"
            };

            NotificationManager.SendCustom(np);
        }
        #endregion
        #region Garage

        /// <summary>
        /// delaySeconds is the delay in seconds before the car-ready notice appears.
        /// </summary>
        public void SendcarReady(int delaySeconds)
        {
            // Text is looked up at call time, so it follows the language active when the notice is
            // scheduled.
            string notificationTitle = Localisation.instanceLocalisation.GetText("т_машинаГотова");
            string notificationMessage = Localisation.instanceLocalisation.GetText("т_машинаГотоваЗаправилиПочинили");

            NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(delaySeconds), notificationTitle, notificationMessage, new Color(0, 0.6f, 1), NotificationIcon.WoS, false);
        }

        #endregion
        #region Base

        /// <summary>
        /// Title and message are used as given, without localisation lookup; time is the delay in
        /// seconds.
        /// </summary>
        public void ScheduleNormal(string title, string message, int time)
        {
            NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(time), title, message, new Color(0, 0.6f, 1), NotificationIcon.WoS, false);
        }

        #endregion

        /// <summary>
        /// Also removes the four reminders; they are scheduled again only when Start runs on a new
        /// instance.
        /// </summary>
        public void CancelAll()
        {
            NotificationManager.CancelAll();
        }
    }
}
