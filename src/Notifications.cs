/*
 * Schedules and cancels local Android notifications through SimpleAndroidNotifications, using the
 * same text as title and body.
 */
using UnityEngine;
using System;
using Assets.SimpleAndroidNotifications;

public class Notifications : MonoBehaviour {

	public static void RegisterForNotifications() {}

	public static void SetLocalNotification(string text, int minutes, bool withBadge=true) {
		NotificationManager.SendWithAppIcon(
			TimeSpan.FromMinutes(minutes),
			text,
			text,
			Color.white,
			NotificationIcon.Bell);
	}

	public static void CancelAllNotifications() {
		NotificationManager.CancelAll();
	}

	static void ResetAppBadgeIcon() {
	}

	public static void SetUpReturnNotifications() {
		// 1440 minutes is one day, so the later two notifications fire after 7 days and after 210
		// days.
		SetLocalNotification ("Ready for another battle royale?", 1440, false);
		SetLocalNotification ("Come join the fight!", 1440 * 7, false);
		SetLocalNotification ("The battle waits for you! Come join the fight!", 1440 * 7 * 30, false);
	}
}
