using UnityEngine;
using strange.extensions.context.api;
using jalvabex.prirovex.monocle;

namespace jalvabex.prirovex.sharedcomponents.core
{
    public class NotificationsService
    {
        [Inject(ContextKeys.CONTEXT_VIEW)]
        public GameObject contextView { get; set; }

        public jalvabex.prirovex.monocle.notifications.INotificationsManager pushNotificationsManager { get; private set; }
        public jalvabex.prirovex.monocle.notifications.ILocalNotificationsManager localNotificationsManager { get; private set; }

        [Inject]
        public NotificationRegistrationCompletedSignal notificationRegistrationCompletedSignal { get; set; }

        [Inject]
        public NotificationReceivedSignal notificationReceivedSignal { get; set; }


        public NotificationsService()
        {
            Debug.Log("Building Notifications Service");
        }

        [PostConstruct]
        public void PostConstruct()
        {
            GameObject notificationsManager = new GameObject("NotificationsManager");
            notificationsManager.transform.parent = contextView.transform;

#if (UNITY_ANDROID)
            pushNotificationsManager = notificationsManager.AddComponent<jalvabex.prirovex.monocle.notifications.GCMNotificationsManager>();
            localNotificationsManager = notificationsManager.AddComponent<jalvabex.prirovex.monocle.notifications.AndroidLocalNotificationsManager>();



            pushNotificationsManager.NotificationRegistrationCompletedSignal = notificationRegistrationCompletedSignal;
            pushNotificationsManager.NotificationReceivedSignal = notificationReceivedSignal;
            localNotificationsManager.NotificationReceivedSignal = notificationReceivedSignal;
#endif
#if (UNITY_IOS)
            pushNotificationsManager = notificationsManager.AddComponent<jalvabex.prirovex.monocle.notifications.iOSNotificationsManager>();
            localNotificationsManager = notificationsManager.AddComponent<jalvabex.prirovex.monocle.notifications.IOSLocalNotificationsManager>();

            pushNotificationsManager.NotificationRegistrationCompletedSignal = notificationRegistrationCompletedSignal;
            pushNotificationsManager.NotificationReceivedSignal = notificationReceivedSignal;
            localNotificationsManager.NotificationReceivedSignal = notificationReceivedSignal;
#endif
#if (NOPUSH)
            pushNotificationsManager = notificationsManager.AddComponent<jalvabex.prirovex.monocle.notifications.NoNotificationsManager>();
            localNotificationsManager = notificationsManager.AddComponent<jalvabex.prirovex.monocle.notifications.NoNotificationsManager>();

            pushNotificationsManager.NotificationRegistrationCompletedSignal = notificationRegistrationCompletedSignal;
            pushNotificationsManager.NotificationReceivedSignal = notificationReceivedSignal;
            localNotificationsManager.NotificationReceivedSignal = notificationReceivedSignal;
#endif
        }

        public bool IsSandboxMode()
        {
#if UNITY_EDITOR
            return true;
#else
            return false;
#endif
        }

    }
}
