/*
 * Keeps three retention reminders scheduled at 1, 7 and 28 days after the latest launch or resume,
 * so each reminder is pushed back whenever the player returns. Each reminder's notification id is
 * saved in the persistent store under its own key, with -1 meaning none. The next pass uses that
 * id to find and cancel the reminder in NotificationsManager before building a new one. Start,
 * RescheduleNotifications and the AppResuming message all run the same cancel-then-schedule
 * sequence. Messages are localized and, when the profile has a name, prefixed with it.
 */
using System;
using Cynora.Behaviours;
using Cynora.Notifications;
using Cynora.Persistence;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class LocalNotificationScheduler : MonoBehaviour 
	{
		private const string ONE_DAY_RETENTION_MESSAGE = "Zombies are walking the streets. Let’s hunt them!";
		private const string ONE_WEEK_RETENTION_MESSAGE = "They feel no fear, why should you? Come back and hunt those zombies!";
		private const string ONE_MONTH_RETENTION_MESSAGE = "When faith is lost, when honor dies, the man is dead. We need you, zombies are taking over.";
		private const string STARTER_PACK_MESSAGE = "Starter pack is about to expire in 30 minutes. Don't miss out 40%% discount on cash, gold and power ups!";

		private const string ONE_WEEK_RETENTION_NOTIFICATION_ID_KEY = "localNotificationScheduler.retainNotificationId";
		private const string ONE_DAY_RETENTION_NOTIFICATION_ID_KEY = "localNotificationScheduler.dailyRetainNotificationId";
		private const string ONE_MONTH_RETENTION_NOTIFICATION_ID_KEY = "localNotificationScheduler.monthlyRetainNotificationId";

		private const int NOTIFICATION_WAIT_DAYS = 7;
		private IPersistentStore persistentStore;

		private void Awake() 
		{
			// The object survives scene loads, so the AppResuming listener stays registered.
			DontDestroyOnLoad (gameObject);
		}
		
		void Start()
		{
			Messenger.AddListener ("AppResuming", OnAppResuming);
			
			// Must be set before the ClearNotification and SetNotification calls below, which both
			// use it.
			persistentStore = PersistentStoreFactory.GetPersistentStore ();
			
			// Clearing first removes the reminders saved by the previous run, so repeated launches
			// do not stack duplicates.
			ClearNotification(ONE_DAY_RETENTION_NOTIFICATION_ID_KEY);
			ClearNotification(ONE_WEEK_RETENTION_NOTIFICATION_ID_KEY);
			ClearNotification(ONE_MONTH_RETENTION_NOTIFICATION_ID_KEY);

			SetNotification(ONE_DAY_RETENTION_NOTIFICATION_ID_KEY, ONE_DAY_RETENTION_MESSAGE, 1);
			SetNotification(ONE_WEEK_RETENTION_NOTIFICATION_ID_KEY, ONE_WEEK_RETENTION_MESSAGE, NOTIFICATION_WAIT_DAYS);
			SetNotification(ONE_MONTH_RETENTION_NOTIFICATION_ID_KEY, ONE_MONTH_RETENTION_MESSAGE, 28);
		}

		public void RescheduleNotifications()
		{
			ClearNotification (ONE_DAY_RETENTION_NOTIFICATION_ID_KEY);
			ClearNotification (ONE_WEEK_RETENTION_NOTIFICATION_ID_KEY);
			ClearNotification (ONE_MONTH_RETENTION_NOTIFICATION_ID_KEY);
			
			SetNotification (ONE_DAY_RETENTION_NOTIFICATION_ID_KEY, ONE_DAY_RETENTION_MESSAGE, 1);
			SetNotification (ONE_WEEK_RETENTION_NOTIFICATION_ID_KEY, ONE_WEEK_RETENTION_MESSAGE, NOTIFICATION_WAIT_DAYS);
			SetNotification (ONE_MONTH_RETENTION_NOTIFICATION_ID_KEY, ONE_MONTH_RETENTION_MESSAGE, 28);
		}
		
		private void SetNotification (string persistenceId, string message, int timeInDays)
		{
			message = Localization.Get (message);
			
			// Example: a call at 10:00 with timeInDays 7 gives a fire time of 10:00 seven days
			// later, local time.
			DateTime NotificationTime = DateTime.Now.AddDays(System.Convert.ToDouble(timeInDays));
				
			if(UserProfile.Instance.IsNameAvailable)
			{
				// Lowercases the first letter, so "Zombies are walking..." becomes "<name>,
				// zombies are walking...".
				string messageText = char.ToLowerInvariant (message[0]) + message.Substring (1);
				message = UserProfile.Instance.Name + ", " + messageText;
			}
			
			Notification notification = Notification.BuildNotification(message, NotificationTime);
			// The id is saved and flushed before scheduling, so a later ClearNotification can find
			// it.
			persistentStore.SetInt(persistenceId, notification.Id);
			persistentStore.Save();
			
			NotificationsManager.Instance.ScheduleNotification(notification);			
		}
		
		private void ClearNotification(string persistenceId)
		{
			int notificationId = persistentStore.GetInt(persistenceId, -1);
			if(notificationId != -1)
			{
				// The key is reset and saved before cancelling, so the saved id is dropped even
				// when no matching notification is found.
				persistentStore.SetInt(persistenceId, -1);
				persistentStore.Save();
				
				// Looks the id up among the currently scheduled notifications; a reminder that
				// already fired or was removed is not found, and nothing is cancelled.
				Notification notification = Array.Find(NotificationsManager.Instance.ScheduledNotifications, 
					n => (n.Id == notificationId));
				
				if(notification != null)
				{
					NotificationsManager.Instance.CancelScheduledNotification(notification);
				}
			}
		}
		
		private void OnAppResuming()
		{
			ClearNotification (ONE_DAY_RETENTION_NOTIFICATION_ID_KEY);
			ClearNotification (ONE_WEEK_RETENTION_NOTIFICATION_ID_KEY);
			ClearNotification (ONE_MONTH_RETENTION_NOTIFICATION_ID_KEY);

			SetNotification (ONE_DAY_RETENTION_NOTIFICATION_ID_KEY, ONE_DAY_RETENTION_MESSAGE, 1);
			SetNotification (ONE_WEEK_RETENTION_NOTIFICATION_ID_KEY, ONE_WEEK_RETENTION_MESSAGE, NOTIFICATION_WAIT_DAYS);
			SetNotification (ONE_MONTH_RETENTION_NOTIFICATION_ID_KEY, ONE_MONTH_RETENTION_MESSAGE, 28);
		}

		private void OnStarterPackActivated()
		{
			DateTime now = DateTime.Now;
			// Fires 30 minutes before the starter pack's limit ends. Example: a 24-hour limit
			// (1440 minutes) gives a fire time 1410 minutes from now.
			DateTime expireTime = now.AddMinutes (StarterPackManager.Instance.GetStarterPack ().LimitDuration.TotalMinutes - 30);
			string text = UserProfile.Instance.Name + ", " + char.ToLowerInvariant(STARTER_PACK_MESSAGE[0]) + STARTER_PACK_MESSAGE.Substring(1);
			Notification notification = Notification.BuildNotification(text, expireTime);
			
			NotificationsManager.Instance.ScheduleNotification (notification);	
		}
	}
}
