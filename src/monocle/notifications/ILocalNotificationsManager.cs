using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.notifications
{
	/// <summary>
	/// Notifications the device raises by itself after a delay.
	/// </summary>
	public interface ILocalNotificationsManager
	{
		jalvabex.prirovex.sharedcomponents.core.NotificationReceivedSignal NotificationReceivedSignal { get; set; }

		/// <summary>
		/// Schedules a notification fireAfterSeconds from now; a later call with the same id
		/// replaces it.
		/// </summary>
		void ScheduleNotification(string id, string title, string text, int fireAfterSeconds);

		/// <summary>
		/// The ids of the local notifications that were opened and not yet read.
		/// </summary>
		List<string> GetQueuedLocalNotifications();
	}
}
