/*
 * Tracks app-scheduled notifications on a persistent singleton component. Scheduled ones live in
 * one list and store; once HasExpired reports true, each moves to a second list and store and
 * queues a fired callback. A coroutine repeats that move every 0.1 seconds. Once a consumer sets
 * ReadyForCallbacks, it also raises the queued fired events and checks for an Android notification
 * click. On pause, the remaining scheduled notifications go to the Android local notification
 * service in fire-date order; on resume those are cancelled, so in-app detection and system
 * notifications do not overlap.
 */
using System.Collections.Generic;
using Cynora.Notifications;
using UnityEngine;
using System;
using System.Collections;
using Cynora.Behaviours;
using Cynora.Persistence;

namespace Cynora.Notifications
{
    /// <summary>
    /// Pairs an expired notification with the moment the manager noticed the expiry; ExpirationDate
    /// holds that detection time, not the fire date.
    /// </summary>
    internal class CallbackRecord
    {
        public CallbackRecord(Notification notification, DateTime detectionTime)
        {
            Notification = notification;
            ExpirationDate = detectionTime;
        }

        public Notification Notification { get; private set; }
        public DateTime ExpirationDate { get; private set; }
    }

    public class NotificationsManager : UnityPersistentSingleton<NotificationsManager>
    {
        #region Member fields

        private List<Notification> scheduledNotifications = new List<Notification>();
        private List<Notification> expiredNotifications = new List<Notification>();
        private List<CallbackRecord> pendingCallbacks = new List<CallbackRecord>();
        /// <summary>
        /// Passed to both stores as MaxCount; only expired notifications are trimmed to meet it,
        /// and only after an Add.
        /// </summary>
        private const int STORE_MAX_SIZE = 100;

        private NotificationStore scheduledNotificationsStore;
        private NotificationStore expiredNotificationsStore;
        private bool useLocalNotifications = true;
        private const string USE_LOCAL_NOTIFICATIONS_KEY = "NotificationsManager.UseLocalNotifications";

        #endregion

        #region Events

        public event NotificationFiredHandler NotificationFired;
        public event NotificationClickedHandler NotificationClicked;      

        #endregion

        #region Constructors
        #endregion

        #region Properties

        
        /// <summary>
        /// Until a consumer sets this to true, fired callbacks pile up in pendingCallbacks and
        /// clicks are not checked. The coroutine still moves expired notifications meanwhile.
        /// </summary>
        public bool ReadyForCallbacks { get; set; }

        public bool UseLocalNotifications
        {
            get { return useLocalNotifications; }
            set
            {
                // Writes and saves only on a real change, so the assignment in Awake does not
                // rewrite an unchanged stored value.
                if (useLocalNotifications != value)
                {
                    useLocalNotifications = value;

                    var store = PersistentStoreFactory.GetPersistentStore();
                    store.SetBool(USE_LOCAL_NOTIFICATIONS_KEY, useLocalNotifications);
                    store.Save();
                }
            } 
        }

        /// <summary>
        /// Counts expired notifications that have not been cleared; scheduled ones are not
        /// included.
        /// </summary>
        public int NotificationCount { get { return expiredNotifications.Count; } }

        public Notification[] Notifications { get { return expiredNotifications.ToArray(); } }

        public Notification[] ScheduledNotifications { get { return scheduledNotifications.ToArray(); } }

        #endregion

        #region Methods

        protected override void Awake()
        {
            base.Awake();

            // initialize stores
            scheduledNotificationsStore = new NotificationStore("scheduled");
            // Set after each constructor has already loaded its store, so the limit only affects
            // later Adds.
            scheduledNotificationsStore.MaxCount = STORE_MAX_SIZE;
            expiredNotificationsStore = new NotificationStore("expired");
            expiredNotificationsStore.MaxCount = STORE_MAX_SIZE;

            ReadyForCallbacks = false;

            // Hook persistence on start
            var store = PersistentStoreFactory.GetPersistentStore();
            // Defaults to true when nothing has been stored yet.
            UseLocalNotifications = store.GetBool(USE_LOCAL_NOTIFICATIONS_KEY, true);

            // Runs before the coroutine starts, so notifications that expired while the app was
            // not running are queued with a detection time of now, well after their fire date.
            InitializeNotifications();

            // The coroutine and the pause and resume listeners stay active for the component's
            // lifetime; OnDestroy removes the listeners.
            StartCoroutine(UpdateNotificationStates());
            Messenger.AddListener("AppPaused", OnAppPaused);
            Messenger.AddListener("AppResumed", OnAppResumed);
        }

        public void ScheduleNotification(Notification notification)
        {
            scheduledNotifications.Add(notification);
            // Only the in-app list and store are updated; system notifications are created from
            // this list when the app pauses.
            scheduledNotificationsStore.Add(notification);
        }

        public void CancelScheduledNotification(Notification notification)
        {
            // Contains relies on the notification's Equals. No system notification is cancelled
            // here, because those are scheduled on pause and cancelled on resume.
            if (scheduledNotifications.Contains(notification))
            {
                scheduledNotifications.Remove(notification);
                scheduledNotificationsStore.Remove(notification);
            }
        }

        public void CancelAllScheduledNotifications()
        {
            // Also cancels system notifications, so the call works even while those are scheduled.
            CancelAllLocalNotifications();

            scheduledNotifications.Clear();
            scheduledNotificationsStore.RemoveAll();
        }

        public void ClearNotification(Notification notification)
        {
            if (expiredNotifications.Contains(notification))
            {
                expiredNotifications.Remove(notification);
                expiredNotificationsStore.Remove(notification);
                // Also drops any queued fired callback for this notification, so clearing it
                // before callbacks are processed suppresses its NotificationFired event.
                pendingCallbacks.RemoveAll(cr => cr.Notification.Equals(notification));
            }
        }

        public void ClearAllNotifications()
        {
            // Unlike ClearNotification, this keeps queued callbacks, so fired events already
            // pending are still raised for the cleared notifications.
            expiredNotifications.Clear();
            expiredNotificationsStore.RemoveAll();
        }

        #region App Life Cycle

        private void OnAppPaused()
        {
            // Hands the remaining scheduled notifications to the system so they can still appear
            // while the app is paused.
            ScheduleLocalNotifications();
        }

        private void OnAppResumed()
        {
            // On resume, the coroutine detects expiry in-app again; leaving the system copies
            // scheduled would deliver them a second time.
            CancelAllLocalNotifications();
        }

        #endregion

        #region Notifications life cycle

        private void InitializeNotifications()
        {
            // Reloads both lists from their stores, then immediately moves anything that expired
            // while the app was not running.
            scheduledNotifications.AddRange(scheduledNotificationsStore.GetAll());
            expiredNotifications.AddRange(expiredNotificationsStore.GetAll());

            UpdateNotificationLists();
        }

        private void UpdateNotificationLists()
        {
            // Walks backwards so RemoveAt does not shift unvisited items. Each expired
            // notification leaves the scheduled list and store, joins the expired list and store,
            // and gets a callback queued.
            for (var i = scheduledNotifications.Count - 1; i >= 0; i--)
            {
                var notification = scheduledNotifications[i];

                if (notification.HasExpired)
                {
                    scheduledNotifications.RemoveAt(i);
                    scheduledNotificationsStore.Remove(notification);

                    expiredNotifications.Add(notification);
                    // This Add can trigger the expired store's cleanup once it holds more than its
                    // limit.
                    expiredNotificationsStore.Add(notification);

                    // register pending call back
                    pendingCallbacks.Add(new CallbackRecord(notification, DateTime.Now));
                }
            }
        }

        private IEnumerator UpdateNotificationStates()
        {
            while (true)
            {
                // Detection runs every tick, so while the app runs, a notification is normally
                // detected within about 0.1 seconds of its fire date.
                UpdateNotificationLists();

                if (ReadyForCallbacks)
                {
                    CheckForNotificationClick();

                    ProcessPendingCallbacks();
                }

                yield return new WaitForSeconds(0.1f);
            }
        }

        private void ProcessPendingCallbacks()
        {
            if (pendingCallbacks.Count > 0)
            {
                // Iterates over a copy because a handler may call ClearNotification, which removes
                // entries from pendingCallbacks during the loop.
                var pending = new List<CallbackRecord>(pendingCallbacks);
                foreach (var cr in pending)
                {
                    var notification = cr.Notification;
                    var expirationDate = cr.ExpirationDate;

                    // Detection more than half a second after FireDate is reported as a
                    // local-notification delivery. Example: detected 0.1 s late gives 0.1, so
                    // false; detected 300 s late after a pause gives true.
                    var isAccurate = (expirationDate - notification.FireDate).TotalSeconds > 0.5;

                    RaiseNotificationFired(notification, isAccurate);
                }
                pending.Clear();
                // Every copied record has been raised, so the whole queue is emptied and each
                // record fires only once.
                pendingCallbacks.Clear();
            }
        }

        private void ScheduleLocalNotifications()
        {
            // Moves just-expired notifications first so they are not handed to the system as
            // future ones.
            UpdateNotificationLists();

            if (UseLocalNotifications)
            {
                var notifications = ScheduledNotifications;
                // Sorts the array copy returned by ScheduledNotifications by ascending FireDate;
                // the internal list keeps its order.
                Array.Sort(notifications, (n1, n2) => DateTime.Compare(n1.FireDate, n2.FireDate));

                SetupLocalNotifications(notifications);
            }
        }

        #endregion

        #region Notifications life cycle event raising

        private void RaiseNotificationFired(Notification notification, bool usedLocalNotification)
        {
            Debug.Log("Raising NotificationFired for " + notification.Id);
            OnNotificationFired(notification, usedLocalNotification);
        }

        private void RaiseNotificationClicked(Notification notification)
        {
            Debug.Log("Raising NotificationClicked for " + notification.Id);
            OnNotificationClicked(notification);
        }


        #endregion

        #region On event raising

        private void OnNotificationFired(Notification notification, bool usedLocalNotification)
        {
            if (NotificationFired != null)
            {
                // Each handler is called separately inside try/catch, so a throwing handler is
                // logged and the rest still run. Each handler also gets its own args object.
                foreach (NotificationFiredHandler handler in NotificationFired.GetInvocationList())
                {
                    try
                    {
                        handler(this, new NotificationFiredEventArgs(notification, usedLocalNotification));
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(string.Format("Exception in NotificationFiredHandler {0} : {1} - {2}", handler.Method.Name, e.GetType().Name, e.Message));
                    }
                }
            }
        }

        private void OnNotificationClicked(Notification notification)
        {
            if (NotificationClicked != null)
            {
                // Same per-handler isolation and logging as OnNotificationFired.
                foreach (NotificationClickedHandler handler in NotificationClicked.GetInvocationList())
                {
                    try
                    {
                        handler(this, new NotificationClickedEventArgs(notification));
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(string.Format("Exception in NotificationClickedHandler {0} : {1} - {2}", handler.Method.Name, e.GetType().Name, e.Message));
                    }
                }
            }
        }

        #endregion

        #region Android

        private void SetupLocalNotifications(Notification[] notifications)
        {
            // Only the Android service is used to schedule and cancel system notifications.
            AndroidLocalNotificationService.ScheduleNotifications(notifications);
        }

        private void CancelAllLocalNotifications()
        {
            AndroidLocalNotificationService.CancelAllNotifications();
        }

        private void CheckForNotificationClick()
        {
            CheckForAndroidNotificationClick();
        }

        private void CheckForAndroidNotificationClick()
        {
            int clickedNotificationId = AndroidLocalNotificationService.LastClickedNotificationId;
            // -1 means no click is recorded. Otherwise the id is reset after the check whether or
            // not it matched, so each click is reported at most once.
            if (clickedNotificationId != -1)
            {
                // monitored notification was clicked
                var notification = expiredNotificationsStore.Get(clickedNotificationId);
                // Looks only among expired notifications. The lists were updated earlier in the
                // same tick, so a fired notification is already there; a cleared or unknown id
                // raises nothing.
                if (notification != null)
                {
                    RaiseNotificationClicked(notification);
                }
                
                // reset clicked notification
                AndroidLocalNotificationService.ResetClickedNotificationId();
            }
        }

        #endregion

        #endregion

        private void OnDestroy()
        {
            // Unsubscribes the listeners added in Awake so the messenger holds no handler of a
            // destroyed component.
            Messenger.RemoveListener("AppPaused", OnAppPaused);
            Messenger.RemoveListener("AppResumed", OnAppResumed);
        }
    }
}
