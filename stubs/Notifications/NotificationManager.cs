// Stand-in for the Simple Android Notifications plugin (Assets.SimpleAndroidNotifications.NotificationManager,
// NotificationParams, NotificationIcon): records the notifications scheduled and the ids cancelled, for tests to
// read, and logs each to standard error.
using System;
using System.Collections.Generic;

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon
	{
		WZ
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
		public string LargeIcon;
	}

	public static class NotificationManager
	{
		public static List<NotificationParams> Scheduled = new List<NotificationParams>();
		public static List<int> Cancelled = new List<int>();

		public static void SendCustom(NotificationParams notificationParams)
		{
			Scheduled.Add(notificationParams);
			Console.Error.WriteLine(string.Format("[Notifications] scheduled {0} in {1}s: {2} / {3}", notificationParams.Id,
				notificationParams.Delay.TotalSeconds, notificationParams.Title, notificationParams.Message));
		}

		public static void Cancel(int id)
		{
			Cancelled.Add(id);
			Console.Error.WriteLine("[Notifications] cancelled " + id);
		}
	}
}
