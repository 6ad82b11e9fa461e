/*
 * Names ad placements; None is first, so it is the zero default.
 */
namespace Cynora.ProjectZ
{
    public enum AdLocation
    {
        None,
        Store,
        Energy,
        QuestOver,
        MainMenuCrossPromotion,
        BonusVideo
    }
}
