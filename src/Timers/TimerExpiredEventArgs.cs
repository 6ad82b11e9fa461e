/*
 * Data passed to TimerManager.TimerExpired handlers: the timer and whether it ended with time
 * still remaining.
 */
namespace Cynora.Timers
{
    public class TimerExpiredEventArgs
    {
        public TimerExpiredEventArgs(Timer timer, bool isUserForced)
        {
            this.Timer = timer;
            this.IsUserForced = isUserForced;
        }

        public Timer Timer { get; private set; }
        public bool IsUserForced { get; private set; }
    }

}
