namespace Cynora.Timers
{
    /// <summary>
    /// Saved as an int with each timer, so the member order must stay as it is. Ready is the state
    /// of a built timer that was not started.
    /// </summary>
    public enum TimerState
    {
        Ready,
        Paused,
        ForcePaused,
        Running,
        Expired
    }
}
