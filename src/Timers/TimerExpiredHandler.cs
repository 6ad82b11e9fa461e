namespace Cynora.Timers
{
    /// <summary>
    /// Handler of TimerManager.TimerExpired.
    /// </summary>
    public delegate void TimerExpiredHandler(TimerManager sender, TimerExpiredEventArgs e);
}
