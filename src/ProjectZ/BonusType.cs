/*
 * Names bonus kinds; None comes last, so Cash is the zero default.
 */
namespace Cynora.ProjectZ
{
    public enum BonusType
    {
        Cash,
        Gold,
        PowerupRadar,
        PowerupSlowTime,
        PowerupFatal,
        Energy,
        None
    }
}
