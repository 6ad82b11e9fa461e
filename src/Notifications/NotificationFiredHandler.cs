namespace Cynora.Notifications
{
    /// <summary>
    /// Handler of NotificationsManager.NotificationFired.
    /// </summary>
    public delegate void NotificationFiredHandler(NotificationsManager sender, NotificationFiredEventArgs e);
}
