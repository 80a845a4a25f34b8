// Stand-in for Simple Android Notifications: keeps the scheduled list instead of asking Android.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon { Bell, Clock, Diamond, Heart, Star, Message }

	public static class NotificationManager
	{
		public static readonly List<(TimeSpan delay, string title, string message)> scheduled = new List<(TimeSpan, string, string)>();

		static NotificationManager() { Host.Resetting += scheduled.Clear; }

		public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon icon = NotificationIcon.Bell, bool silent = false)
		{
			// Color, icon and silent are ignored, and the id returned is just the list length.
			scheduled.Add((delay, title, message));
			return scheduled.Count;
		}

		public static void CancelAll() => scheduled.Clear();
	}
}
