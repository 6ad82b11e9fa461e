/*
 * Bridges to a Java helper class on Android through a lazily created AndroidJavaClass.
 * Notifications are flattened to hashtables, wrapped under a "notifications" key, encoded as JSON
 * with MiniJSON and handed over in one static call. The clicked-notification id is read and reset
 * through a static Java field, with -1 meaning none.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace Cynora.Notifications
{
    public class AndroidLocalNotificationService
    {
        private static AndroidJavaClass nativeClass;
        private static AndroidJavaClass NativeClass
        {
            get
            {
                // The Java class handle is created on first use and reused for every later call.
                if(nativeClass == null)
                {
                    nativeClass = new AndroidJavaClass("com.cynora.notifications.AndroidLocalNotificationHelper");
                }
                return nativeClass;
            }
        }

        public static int LastClickedNotificationId
        {
            get
            {
                return NativeClass.GetStatic<int>("lastClickedNotificationId");
            }
        }

        public static void ScheduleNotifications(Notification[] notifications)
        {
            ArrayList notificationHashtables = new ArrayList();

            foreach(Notification n in notifications)
            {
                Hashtable serializedNotification = BuildNotificationHashtable(n);
                notificationHashtables.Add(serializedNotification);
            }

            Hashtable notificationsWrapper = new Hashtable();
            notificationsWrapper.Add("notifications", notificationHashtables);
            // The JSON is an object whose "notifications" array holds one entry per notification,
            // in input order.
            string serializedNotifications = MiniJSON.jsonEncode(notificationsWrapper);

            NativeClass.CallStatic("scheduleNotifications", serializedNotifications);
        }

        public static void CancelAllNotifications()
        {
            NativeClass.CallStatic("cancelAllNotifications");
        }

        public static void ResetClickedNotificationId()
        {
            // -1 marks that no click is pending.
            NativeClass.SetStatic<int>("lastClickedNotificationId", -1);
        }

        private static Hashtable BuildNotificationHashtable(Notification notification)
        {
            Hashtable notificationHashtable = new Hashtable();

            // mandatory values to be filled when scheduling notifications to android OS
            notificationHashtable["id"] = notification.Id.ToString();
            notificationHashtable["text"] = notification.BodyText;
            // The iOS alert action text is reused as the Android action value.
            notificationHashtable["action"] = notification.IOSAlertAction;
            // Only id (as a string), text, action and fireDate are sent. The date is local time in
            // 24-hour form with no zone, formatted with the invariant culture so its digits and
            // separators do not depend on the device settings.
            notificationHashtable["fireDate"] = notification.FireDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

            return notificationHashtable;
        }
    }
}
