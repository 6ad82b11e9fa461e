namespace Cynora.Notifications
{
    /// <summary>
    /// Handler of NotificationsManager.NotificationClicked.
    /// </summary>
    public delegate void NotificationClickedHandler(NotificationsManager sender, NotificationClickedEventArgs e);
}
