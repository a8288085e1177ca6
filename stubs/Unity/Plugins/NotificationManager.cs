// Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications, not the real plugin): scheduled notifications are recorded and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications {
	public enum NotificationIcon { Heart }

	public class NotificationParams {
		public int Id;
		public TimeSpan Delay;
		public string Title;
		public string Message;
		public string Ticker;
		public bool Sound = true;
		public bool Vibrate = true;
		public bool Light = true;
		public NotificationIcon SmallIcon;
		public Color SmallIconColor;
		public string LargeIcon;
	}

	public static class NotificationManager {
		// The notifications scheduled since the last CancelAll.
		public static readonly List<NotificationParams> Scheduled = new List<NotificationParams> ();

		public static void CancelAll () {
			Scheduled.Clear ();
		}

		public static void SendCustom (NotificationParams notificationParams) {
			Scheduled.Add (notificationParams);
			TimeSpan d = notificationParams.Delay;
			Engine.Output (string.Format ("Notification scheduled in {0:00}:{1:00}:{2:00}: {3} - {4}",
				(int)d.TotalHours, d.Minutes, d.Seconds, notificationParams.Title, notificationParams.Message));
		}
	}
}
