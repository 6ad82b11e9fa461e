/*
 * Event payloads the notifications manager hands to its fired and clicked handlers. The fired
 * payload also carries the flag the manager derives from how late the expiry was detected.
 */
using UnityEngine;

namespace Cynora.Notifications
{
    public class NotificationFiredEventArgs : System.EventArgs
    {
        public NotificationFiredEventArgs(Notification notification, bool usedLocalNotification)
        {
            Notification = notification;
            UsedLocalNotification = usedLocalNotification;
        }

        public Notification Notification { get; set; }
        public bool UsedLocalNotification { get; set; }
    }

    public class NotificationClickedEventArgs : System.EventArgs
    {
        public NotificationClickedEventArgs(Notification notification)
        {
            Notification = notification;
        }

        public Notification Notification { get; set; }
    }
}
