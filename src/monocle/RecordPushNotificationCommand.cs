/*
 * Reports opened notifications to the server. Each queued push and local notification becomes one
 * notificationOpened analytics record, stamped with the current time. Push entries arrive as
 * dictionaries, while local entries are message IDs that get wrapped into a dictionary. BuildEvent
 * turns either kind into a flat list of alternating names and values. Failures are only logged.
 */
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.command.impl;

namespace jalvabex.prirovex.monocle
{

	public class RecordPushNotificationCommand : Command
	{

		[Inject]
		public NotificationsService notificationsService { get; set; }

		[Inject]
		public IAnalyticsService analyticsService { get; set; }

		[Inject]
		public IServerService serverService { get; set; }

		[Inject]
		public TimeService timeService { get; set; }


		public override void Execute ()
		{

			var notes = notificationsService.pushNotificationsManager.GetQueuedNotifications ();
			if (notes != null && notes.Count > 0) {
				foreach (var noteEvent in notes) {
					serverService.GetServerManager ().RecordAnalytics ("notificationOpened", timeService.s.time,
						// Package params into an array
						BuildPushNoteEvent ((System.Collections.Generic.Dictionary<string, object>)noteEvent),
						// Callback
						() => {
	
						}, OnRecordNotificationError);
				}
			}

			var localNotes = notificationsService.localNotificationsManager.GetQueuedLocalNotifications ();
			if (localNotes != null && localNotes.Count > 0) {
				foreach (var noteEvent in localNotes) {
					serverService.GetServerManager ().RecordAnalytics ("notificationOpened", timeService.s.time,
						// Package params into an array
						BuildLocalNoteEvent (noteEvent),
						// Callback
						() => {
	
						}, OnRecordNotificationError);
				}
			}

		}

		void OnRecordNotificationError (string httpErr, server.Requests.ErrorResponse errResp)
		{
			UnityEngine.Debug.LogWarningFormat ("[RecordPushNotificationCommand] Error recording notification opened event {0} {1}", httpErr, errResp);
		}

		System.Collections.Generic.List<object> BuildPushNoteEvent (System.Collections.Generic.Dictionary<string, object> payload = null)
		{
			return BuildEvent ("push", payload);
		}

		System.Collections.Generic.List<object> BuildLocalNoteEvent (string messageID)
		{
			System.Collections.Generic.Dictionary<string, object> payload = new System.Collections.Generic.Dictionary<string, object> ();
			// A local entry carries just its message ID, stored under the same name key that push
			// payloads use.
			payload ["_ddName"] = messageID;
			return BuildEvent ("local", payload);
		}

		System.Collections.Generic.List<object> BuildEvent (string notificationType, System.Collections.Generic.Dictionary<string, object> payload = null)
		{

			var eventArr = new System.Collections.Generic.List<object> ();
			// Each optional key adds a name followed by its value; _ddId is converted to int and
			// _ddLaunch to bool.
			if (payload.ContainsKey ("_ddId")) {
				eventArr.Add ("notificationId");
				eventArr.Add (System.Convert.ToInt32 (payload ["_ddId"]));
			}

			if (payload.ContainsKey ("_ddName")) {
				eventArr.Add ("notificationName");
				eventArr.Add (payload ["_ddName"]);
			}

			if (payload.ContainsKey ("_ddLaunch")) {
				eventArr.Add ("notificationLaunch");
				eventArr.Add (System.Convert.ToBoolean (payload ["_ddLaunch"]));
			}

			// The type pair always comes last, so local message "m1" yields [notificationName, m1,
			// notificationType, local].
			eventArr.Add ("notificationType");
			eventArr.Add (notificationType);
			return eventArr;
		}


	}

}
