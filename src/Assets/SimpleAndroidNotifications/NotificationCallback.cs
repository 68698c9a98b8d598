using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	/// <summary>
	/// Plain holder; unset fields stay at Id 0 and Data null.
	/// </summary>
	public class NotificationCallback
	{
		public int Id; // id of the notification this callback is for
		public string Data; // data that was sent with the notification
	}
}
