/*
 * Names ad rewards: gold or one of three powerups, Gold being zero.
 */
namespace Cynora.ProjectZ
{
    public enum AdRewardType
    {
        Gold,
        PowerupRadar,
        PowerupFatal,
        PowerupSlowTime
    }
}
