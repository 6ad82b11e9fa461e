namespace Cynora.Timers
{
    /// <summary>
    /// Global timers keep counting while the app is paused or closed; InGame timers are
    /// force-paused with the app. Saved as an int with each timer.
    /// </summary>
    public enum TimerCategory
    {
        Global,
        InGame
    }
}
