using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.notifications
{
	/// <summary>
	/// Push notifications: registration with the platform, and the notifications received since
	/// the last time they were read.
	/// </summary>
	public interface INotificationsManager
	{
		/// <summary>
		/// Dispatched with the push token once registration has finished.
		/// </summary>
		jalvabex.prirovex.sharedcomponents.core.NotificationRegistrationCompletedSignal NotificationRegistrationCompletedSignal { get; set; }

		jalvabex.prirovex.sharedcomponents.core.NotificationReceivedSignal NotificationReceivedSignal { get; set; }

		void RegisterForPushNotifications();

		bool IsRegistered();

		/// <summary>
		/// The payloads of the push notifications received and not yet read.
		/// </summary>
		List<Dictionary<string, object>> GetQueuedNotifications();
	}
}
