// Stands in for the Prime31 Etcetera plugin for Android (local notifications): a machine without Android's
// notification service, so scheduled notifications are only kept in EtceteraAndroid.ScheduledNotifications.
using System.Collections.Generic;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public bool sound = true;
		public bool vibrate = true;
		public string smallIcon;
		public string largeIcon;
		public int requestCode;
		public int cancelsNotificationId;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
		}
	}

	public class EtceteraAndroid
	{
		public static List<AndroidNotificationConfiguration> ScheduledNotifications = new List<AndroidNotificationConfiguration>();

		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			ScheduledNotifications.Add(config);
			return config.requestCode;
		}

		public static void cancelAllNotifications()
		{
			ScheduledNotifications.Clear();
		}
	}
}
