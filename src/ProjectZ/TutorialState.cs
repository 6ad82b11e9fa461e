namespace Cynora.ProjectZ
{
    /// <summary>
    /// Tutorial stages in the order TutorialManager steps through them: its stored index (0 on the
    /// first run) goes up by one for each mission won and stops at WeaponsIntro. Index 0 is the
    /// tutorial mission still to be played; the controls introduction (TAP_THE_SCREEN) comes in the
    /// third hunt after it and takes the bow away, so buying a weapon follows at once. Done shares
    /// WeaponsIntro's slot, so the last step is reached and kept.
    /// </summary>
    public enum TutorialState
    {
        ControlsIntro,
        NotCompleted = ControlsIntro,
        Pending = ControlsIntro,
        Archery,
        ArrowTutorial,
        TAP_THE_SCREEN,
        BuyWeapon,
        RecommendeGearIntro,
        UprgradeIntro,
        WeaponsIntro,
        Done = WeaponsIntro
    }
}
