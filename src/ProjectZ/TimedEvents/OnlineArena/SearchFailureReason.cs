/*
 * Names why an online arena opponent search can fail, NoOpponentFound first.
 */
namespace Cynora.ProjectZ.TimedEvents.OnlineArena
{
    public enum SearchFailureReason
    {
        NoOpponentFound,
        EventEnded,
        ConnectionFailure
    }
}
