// Stand-in for the phone notifications plug-in: this machine shows none, it keeps the scheduled
// ones in a list a test can read.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications;

public enum NotificationIcon { Bell }

public record Notification(TimeSpan delay, string title, string message, Color color, NotificationIcon icon);

public static class NotificationManager {
	public static readonly List<Notification> scheduled = new List<Notification>();

	public static void SendWithAppIcon(TimeSpan delay, string title, string message, Color color, NotificationIcon icon) {
		scheduled.Add(new Notification(delay, title, message, color, icon));
	}

	public static void CancelAll() { scheduled.Clear(); }
}
