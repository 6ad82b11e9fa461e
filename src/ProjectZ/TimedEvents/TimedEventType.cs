namespace Cynora.ProjectZ.TimedEvents
{
    /// <summary>
    /// Names the two timed event kinds; OnlineArena is the zero default.
    /// </summary>
    public enum TimedEventType
    {
        OnlineArena,
        Massacre
    }
}
