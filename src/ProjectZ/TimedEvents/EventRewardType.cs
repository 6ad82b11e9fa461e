/*
 * Matches BonusType's order up to Bow, so None is seven here, not six.
 */
namespace Cynora.ProjectZ.TimedEvents
{
    public enum EventRewardType
    {
        Cash,
        Gold,
        PowerupRadar,
        PowerupSlowTime,
        PowerupFatal,
        Energy,
        Bow,
        None
    }
}
