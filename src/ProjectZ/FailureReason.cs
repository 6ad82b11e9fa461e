/*
 * Names ways a run can fail; None is last, with value six.
 */
namespace Cynora.ProjectZ
{
    public enum FailureReason
    {
        TargetKilledByZombie,
        TargetKilledByArrow,
        OutOfArrows,
        GoalNotReached,
        ConnectionLost,
        Quit,
        None
    }
}
