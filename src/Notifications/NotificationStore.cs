/*
 * Keeps a named set of notifications in memory, keyed by id, and mirrors it into the shared
 * persistent store. Each notification is stored as one JSON entry, and an index entry lists the
 * ids. The constructor reloads the set by reading the index and decoding each listed entry. Add
 * and Remove change the dictionary first and the persisted copy second, and every write rewrites
 * the index from the dictionary. After each Add, if the count exceeds MaxCount, expired
 * notifications are dropped oldest first until the count is within the limit or no expired ones
 * remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cynora.Notifications;
using Cynora.Persistence;

namespace Cynora.Notifications
{
    public class NotificationStore
    {
        #region Static Constructs

        /// <summary>
        /// Separator between ids in the index entry; it is used both to split the index on load and
        /// to join it on save.
        /// </summary>
        private static char[] seperator = new char[] {'|'};

        #endregion

        #region Constructors

        public NotificationStore(string name)
        {
            this.name = name;
            // This runs after the field initializers, so the persistent store and the empty
            // dictionary already exist when the saved set is reloaded.
            RetrieveNotificationsFromStore();
        }

        #endregion

        #region Properties

        public int Count
        {
            get { return storedNotifications.Count; }
        }

        /// <summary>
        /// Stays 0 until a caller sets it; with 0, every Add tries to drop all expired
        /// notifications.
        /// </summary>
        public int MaxCount { get; set; }

        #endregion

        #region Methods

        public void Add(Notification notification)
        {
            // The dictionary must hold the notification before WriteToStore runs, because the
            // index is rebuilt from the dictionary. An id already present makes Dictionary.Add
            // throw before anything is persisted.
            storedNotifications.Add(notification.Id, notification);
            WriteToStore(notification);
            // Cleanup runs only here, so loading from the store never trims an oversized set.
            CleanupExpiredNotifications();
        }

        public Notification Get(int id)
        {
            // Returns null rather than throwing for an unknown id.
            return storedNotifications.ContainsKey(id) ? storedNotifications[id] : null;
        }

        public List<Notification> GetAll()
        {
            // Returns a new list on each call, so callers can change it without touching the
            // store.
            return storedNotifications.Values.ToList();
        }

        public void Remove(Notification notification)
        {
            Remove(notification.Id);
        }

        public Notification Remove(int id)
        {
            // The id must be present: the indexer throws KeyNotFoundException otherwise, before
            // any persisted data is touched.
            var notification = storedNotifications[id];
            storedNotifications.Remove(id);
            RemoveFromStore(notification);

            return notification;
        }

        public void RemoveAll()
        {
            // Iterates over a copy of the keys because each Remove changes the dictionary.
            foreach (var id in storedNotifications.Keys.ToList())
            {
                Remove(id);
            }
        }

        private void CleanupExpiredNotifications()
        {
            // Example: with MaxCount 100 and 102 entries, notifications are scanned by ascending
            // FireDate. If the first two are expired, the loop stops after the second, since 102 -
            // 2 <= 100. Unexpired ones are passed over, not removed, so the count can stay above
            // MaxCount.
            if (Count > MaxCount)
            {
                var expiredList = new List<Notification>();
                foreach (var notification in storedNotifications.Values.OrderBy(n => n.FireDate))
                {
                    if (notification.HasExpired)
                    {
                        expiredList.Add(notification);
                    }

                    if (Count - expiredList.Count <= MaxCount)
                    {
                        break;
                    }
                }

                // Removal waits until after the scan because the stop test subtracts the collected
                // count from a Count that must not have changed yet.
                foreach (var expired in expiredList)
                {
                    Remove(expired);
                }
            }
        }

        #region Store

        /// <summary>
        /// Builds name of key for specific notification
        /// </summary>
        /// <returns>The store key name.</returns>
        /// <param name="notificationId">Notification identifier.</param>
		private string BuildStoreNotificationKey(int notificationId)
        {
            // Example: store "scheduled" with id 42 gives
            // "notificationStore.scheduled.notification.42", so stores with different names keep
            // separate entries.
            return String.Join(".", new string[] {"notificationStore", name, "notification", notificationId.ToString()});
        }

        /// <summary>
        /// Builds the ids key name.
        /// </summary>
        /// <returns>The ids store key name.</returns>
        private string BuildStoreNotificationIdsKey()
        {
            // For the "scheduled" store this is "notificationStore.scheduled.ids", which holds the
            // ids joined by '|', e.g. "3|7|12".
            return String.Join(".", new string[] {"notificationStore", name, "ids"});
        }


        /// <summary>
        /// Retrieves notifications from store.
        /// </summary>
		private void RetrieveNotificationsFromStore()
        {
            // Get all the keys
            var notificationIdsBlob = persistentStore.GetString(BuildStoreNotificationIdsKey(), string.Empty);
            // A missing index entry, or an empty one written after the last removal, means the
            // store starts empty.
            if (string.IsNullOrEmpty(notificationIdsBlob))
            {
                return;
            }

            // Load all the notifications
            var notificationIds = notificationIdsBlob.Split(seperator);
            foreach (string sNotificationId in notificationIds)
            {
                var notificationId = Convert.ToInt32(sNotificationId);
                // Ids whose entry is missing or fails to decode are skipped, so the rest still
                // load. A skipped id drops out of the index the next time it is written.
                if (HasInStore(notificationId))
                {
                    storedNotifications.Add(notificationId, RetrieveFromStore(notificationId));
                }
            }
        }

        /// <summary>
        /// Updates the notifications index.
        /// </summary>
		private void UpdateNotificationsIndex()
        {
            // Rewrites the whole index from the dictionary, so it must run after every dictionary
            // change; an empty dictionary yields an empty string.
            var notificationIdsBlob = string.Join(seperator[0].ToString(),
                storedNotifications.Select(e => e.Value.Id.ToString()).ToArray());
            persistentStore.SetString(BuildStoreNotificationIdsKey(), notificationIdsBlob);
        }

        /// <summary>
        /// Determines whether store contains notification with the specified notificationId.
        /// </summary>
        /// <returns><c>true</c> if store has the specified notificationId; otherwise, <c>false</c>.</returns>
        /// <param name="notificationId">Notification identifier.</param>
		private bool HasInStore(int notificationId)
        {
            // Retrieve and resurrect JSON
            var jsonKey = BuildStoreNotificationKey(notificationId);
            // A notification counts as present only if its entry exists, decodes to a Hashtable
            // and deserializes to a non-null notification. RetrieveFromStore then decodes the same
            // entry a second time.
            if (persistentStore.HasKey(jsonKey))
            {
                var notificationData = persistentStore.GetString(jsonKey, string.Empty);
                var notificationHash = MiniJSON.jsonDecode(notificationData) as Hashtable;
                if (notificationHash != null)
                {
                    var notification = Notification.DeserializeFromHashtable(notificationHash);
                    return notification != null;
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        private void WriteToStore(Notification notification)
        {
            // Write out the JSON
            var jsonKey = BuildStoreNotificationKey(notification.Id);
            var notificationHash = Notification.SerializeToHashtable(notification);
            var notificationData = MiniJSON.jsonEncode(notificationHash);
            // With the factory's auto-saving store, this write and the index write below are each
            // saved immediately.
            persistentStore.SetString(jsonKey, notificationData);

            // Update the index
            UpdateNotificationsIndex();
        }

        private Notification RetrieveFromStore(int notificationId)
        {
            // Retrieve and resurrect JSON
            var jsonKey = BuildStoreNotificationKey(notificationId);
            var notificationData = persistentStore.GetString(jsonKey, string.Empty);
            var notificationHash = MiniJSON.jsonDecode(notificationData) as Hashtable;
            return Notification.DeserializeFromHashtable(notificationHash);
        }

        private void RemoveFromStore(Notification notification)
        {
            // Deleting the key does not save by itself. The index rewrite that follows goes
            // through SetString, which saves when auto-save is on and so flushes the deletion too.
            var jsonKey = BuildStoreNotificationKey(notification.Id);

            // Remove from store
            persistentStore.DeleteKey(jsonKey);
            // On the Remove(int) path the entry is already gone; Dictionary.Remove on a missing
            // key just returns false.
            storedNotifications.Remove(notification.Id);

            // Update the index
            UpdateNotificationsIndex();
        }

        #endregion

        #endregion

        #region Member fields

        private string name;
        /// <summary>
        /// Every store instance shares the single object returned by the factory.
        /// </summary>
        private IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
        private IDictionary<int, Notification> storedNotifications = new Dictionary<int, Notification>();

        #endregion
    }
}
