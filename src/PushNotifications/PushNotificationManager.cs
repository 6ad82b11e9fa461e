using Cynora.Behaviours;
using Cynora.Persistence;
using Cynora.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cynora.PushNotifications
{
    internal class PushNotification
    {
        public PushNotification(string message, bool causedAppStart)
        {
            Message = message;
            CausedAppStart = causedAppStart;
        }

        public string Message { get; private set; }
        public bool CausedAppStart { get; private set; }
    }

    public class PushNotificationManager : UnityPersistentSingleton<PushNotificationManager>
    {
        private const string REGISTERED_FOR_PUSH_NOTIFICATIONS_KEY = "pushNotificationsManager.hasRegistered";
        private const string OPTED_FOR_PUSH_NOTIFICATION_PERMISSIONS_KEY = "pushNotificationsManager.hasRegistered";

        private const string GOOGLE_API_PROJECT_NUMBER = "YOUR_GOOGLE_API_PROJECT_NUMBER";

        #region Member Fields

        private PushNotifications notifications;
        private IPersistentStore persistentStore;

        private List<PushNotification> queuedNotifications = new List<PushNotification>();

        #endregion

        #region Events

        public event Action<string> RegistrationSuccess;
        public event Action<string> RegistrationFailure;
        public event Action<string, bool> NotifcationReceived;      

        #endregion

        #region Constructors
        #endregion

        #region Properties

        public bool HasRegisteredForPushNotifications { get; private set; }

        public bool HasOptedForPushNotificationsPermission
        {
            get { return persistentStore.HasKey(OPTED_FOR_PUSH_NOTIFICATION_PERMISSIONS_KEY); }
        }

        public bool IsNotificationEnabled
        {
            get
            {
                #if UNITY_IOS && !UNITY_EDITOR
                UnityEngine.iOS.NotificationType types = UnityEngine.iOS.NotificationServices.enabledNotificationTypes;
                return ((types & UnityEngine.iOS.NotificationType.Alert) == UnityEngine.iOS.NotificationType.Alert);
                #else
                return true;
                #endif
            }
        }

        public bool ReadyForCallbacks { get; set; }

        #endregion

        #region Methods

        protected override void Awake()
        {
            base.Awake();

            notifications = new PushNotificationsAndroidImpl(GOOGLE_API_PROJECT_NUMBER);
            notifications.RegistrationSuccess += OnDidRegisterForRemoteNotifications;
            notifications.RegistrationFailure += OnDidFailToRegisterForRemoteNotifications;
            notifications.NotifcationReceived += OnDidReceiveRemoteNotification;

            persistentStore = PersistentStoreFactory.GetPersistentStore();
            HasRegisteredForPushNotifications = persistentStore.GetBool(REGISTERED_FOR_PUSH_NOTIFICATIONS_KEY, false);

            ReadyForCallbacks = false;

            notifications.CheckForNotifications();
            StartCoroutine(ConsumeQueuedNotifications());
        }

        public void RegisterForPushNotifications()
        {
            notifications.RegisterForPushNotifications();
            persistentStore.SetBool(OPTED_FOR_PUSH_NOTIFICATION_PERMISSIONS_KEY, true);
        }

        protected void OnDidRegisterForRemoteNotifications(string deviceToken)
        {
            if (!HasRegisteredForPushNotifications)
            {
                persistentStore.SetBool(REGISTERED_FOR_PUSH_NOTIFICATIONS_KEY, true);
                HasRegisteredForPushNotifications = true;

                Debug.Log("OnDidRegisterForRemoteNotifications");
            }

            DelegateUtils.SafeInvokeHandlers(RegistrationSuccess, deviceToken);
        }

        protected void OnDidFailToRegisterForRemoteNotifications(string errorMessage)
        {
            DelegateUtils.SafeInvokeHandlers(RegistrationFailure, errorMessage);

            Debug.Log("OnDidFailToRegisterForRemoteNotifications");
        }

        protected void OnDidReceiveRemoteNotification(string notificationMessage, bool causedAppStart)
        {
            queuedNotifications.Add(new PushNotification(notificationMessage, causedAppStart));
        }

        private IEnumerator ConsumeQueuedNotifications()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.3f);

                if (ReadyForCallbacks)
                {
                    foreach (var notification in queuedNotifications)
                    {
                        DelegateUtils.SafeInvokeHandlers(NotifcationReceived, notification.Message, notification.CausedAppStart);
                    }

                    queuedNotifications.Clear();
                }
            }
        }

        #endregion
    }
}
