namespace Cynora.ProjectZ
{
    /// <summary>
    /// Why a quest target (bait, scientist, refugee, safehouse...) died.
    /// </summary>
    public enum TargetDeathReason
    {
        KilledByArrow,
        KilledByZombie
    }
}
