/*
 * Models a local notification with an id, text, fire time, string-to-string local data and
 * per-platform extras, and converts it to and from a Hashtable. New notifications get their id
 * from a counter kept in the persistent store, so ids keep increasing across runs. Deserialization
 * keeps the stored id instead of drawing a new one. Equality and hashing use the id alone, so two
 * instances with the same id count as the same notification whatever their text or time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Cynora.Persistence;
using Cynora.Utils;

namespace Cynora.Notifications
{
    public class Notification
    {
        private const string DATE_SERIALIZATION_FORMAT = "O";
        private const string LAST_USED_ID = "localNotificationStore.lastUsedId";

        /// <summary>
        /// Fetched from PersistentStoreFactory on first use, through the PersistentStore property.
        /// </summary>
        private static IPersistentStore persistentStore;

        /// <summary>
        /// Used only by deserialization, which overwrites the empty text and current time set here.
        /// </summary>
        private Notification(int id) : this(id, string.Empty, DateTime.Now)
        {
        }

        private Notification(int id, string bodyText, DateTime fireDate)
        {
            Id = id;
            BodyText = bodyText;
            FireDate = fireDate;
            // LocalData starts as an empty dictionary, so a freshly built notification never has
            // null local data.
            LocalData = new Dictionary<string, string>();
        }

        private static IPersistentStore PersistentStore
        {
            get
            {
                if(persistentStore == null)
                {
                    persistentStore = PersistentStoreFactory.GetPersistentStore();
                }
                return persistentStore;
            }
        }

        // Auto-generated ID
        public int Id { get; private set; }
        public string BodyText { get; set; }
        public DateTime FireDate { get; set; }
        public IDictionary<string, string> LocalData { get; set; }

        // iOS specific properties
        public string IOSAlertAction { get; set; }

        // Android properties
        public string AndroidTitle { get; set; }
        
        public bool HasExpired
        {
            get
            {
                // A fire date equal to now already counts as expired.
                return DateTime.Compare(FireDate, DateTime.Now) <= 0;
            }
        }

        public int SecondsTillFire
        {
            get
            {
                // Past fire dates give 0. Otherwise the remaining seconds are rounded to the
                // nearest integer, e.g. 90.6 seconds gives 91.
                return DateTime.Now <= FireDate ? Convert.ToInt32((FireDate - DateTime.Now).TotalSeconds) : 0;
            }
        }

        #region Equality

        public override bool Equals(System.Object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }
            
            Notification notification = obj as Notification;
            
            // If parameter cannot be cast to Notification return false.
            if ((System.Object)notification == null)
            {
                return false;
            }
            
            // Return true if the fields match:
            return (notification.Id == Id);
        }

        public bool Equals(Notification otherNotification)
        {
            // If parameter is null return false:
            if ((object)otherNotification == null)
            {
                return false;
            }
            
            // Return true if the fields match:
            return otherNotification.Id == Id;
        }

        public override int GetHashCode()
        {
            // The id itself serves as the hash, matching Equals, which compares ids only.
            return Id;
        }

        #endregion

        public static Notification BuildNotification()
        {
            // Each shorter overload fills in the missing arguments with empty text and
            // DateTime.Now, so a notification built without a date is already due.
            return BuildNotification(string.Empty);
        }

        public static Notification BuildNotification(string bodyText)
        {
            return BuildNotification(bodyText, DateTime.Now);
        }

        public static Notification BuildNotification(string bodyText, DateTime fireDate)
        {
            // Every build takes a fresh id from the counter, even if the notification is never
            // scheduled.
            int id = GenerateId();
            Notification notification = new Notification(id, bodyText, fireDate);     
            
            return notification;
        }

        public static Hashtable SerializeToHashtable(Notification notification)
        {
            Hashtable serializedNotification = new Hashtable();
            serializedNotification["id"] = notification.Id;
            serializedNotification["bodyText"] = notification.BodyText;
            // The "O" round-trip format keeps full precision and the DateTimeKind; the
            // RoundtripKind parse in DeserializeFromHashtable restores both.
            serializedNotification["fireDate"] = notification.FireDate.ToString(DATE_SERIALIZATION_FORMAT);
            serializedNotification["localData"] = DictionaryUtils.StringDictionaryToHashtable(notification.LocalData);
            serializedNotification["iosAlertAction"] = notification.IOSAlertAction;
            serializedNotification["androidTitle"] = notification.AndroidTitle;

            return serializedNotification;
        }

        public static Notification DeserializeFromHashtable(Hashtable serializedNotification)
        {
            // Convert.ToInt32 accepts the id whether the table holds an int, another numeric type
            // or a numeric string.
            int id = Convert.ToInt32(serializedNotification["id"]);
            Notification notification = new Notification(id);
            notification.BodyText = serializedNotification["bodyText"] as string;

            notification.FireDate = DateTime.Parse(serializedNotification["fireDate"] as string, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            notification.LocalData = DictionaryUtils.HashtableToStringDictionary(serializedNotification["localData"] as Hashtable);

            notification.IOSAlertAction = serializedNotification["iosAlertAction"] as string;
            notification.AndroidTitle = serializedNotification["androidTitle"] as string;

            return notification;
        }

        private static int GenerateId()
        {
            // Reads the last id (0 if none), stores the increment and returns it, so the first id
            // ever issued is 1. Writing to disk is left to a later Save call, as
            // LocalNotificationScheduler makes after building.
            int lastIdUsed = PersistentStore.GetInt(LAST_USED_ID, 0);
            int newId = lastIdUsed + 1;
            PersistentStore.SetInt(LAST_USED_ID, newId);

            return newId;
        }
    }
}
