/*
 * Implements both notification-manager interfaces without doing any notification work. Scheduling
 * and clearing do nothing, the queue queries return new empty lists, and IsRegistered reports
 * false. Registration only sets the resolved flag in PlayerPrefs and then, through a coroutine,
 * dispatches the registration-completed signal with a null token one frame later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.notifications
{
	public class NoNotificationsManager : MonoBehaviour, INotificationsManager, ILocalNotificationsManager
	{
        public  jalvabex.prirovex.sharedcomponents.core.NotificationRegistrationCompletedSignal NotificationRegistrationCompletedSignal { get; set; }
        public  jalvabex.prirovex.sharedcomponents.core.NotificationReceivedSignal NotificationReceivedSignal { get; set; }


		//INotificationsManager: Methods
		public  void RegisterForPushNotifications()
		{
            PlayerPrefs.SetInt("PLAYER_NATIVE_NOTIFICATIONS_RESOLVED", 1);

            // The lambda reads NotificationRegistrationCompletedSignal only when it runs a frame
            // later, so the property must be assigned by then or the dispatch throws.
            StartCoroutine( DoNextFrame(() => NotificationRegistrationCompletedSignal.Dispatch(null)));
		}

		//INotificationsManager: Methods
		public  void ScheduleNotification(string id, string title, string text, int fireAfterSeconds)
		{
		}


		//INotificationsManager: Methods
		public void ClearNotifications()
		{
		}

		//INotificationsManager: Methods
		public  void ClearLocalNotifications()
		{
		}

		//INotificationsManager: Methods
		public  List<Dictionary<string, object>> GetQueuedNotifications()
		{
			return new List<Dictionary<string, object>>();
		}

		//INotificationsManager: Methods
		public List<string> GetQueuedLocalNotifications()
		{
			return new List<string>();
		}

		//INotificationsManager: Methods
		public bool IsRegistered()
		{
			return false;
		}

        /// <summary>
        /// Waits one frame by yielding null, then runs the action.
        /// </summary>
        IEnumerator DoNextFrame(Action toDo)
        {
            yield return null;
            toDo();
        }

	}
}
