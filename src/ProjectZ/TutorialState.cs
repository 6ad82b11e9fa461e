namespace Cynora.ProjectZ
{
    /// <summary>
    /// Tutorial stages in the order TutorialManager steps through them: its stored index (0 on the
    /// first run) goes up by one for each mission won and stops at WeaponsIntro. Index 0 is the
    /// tutorial still to be played (the first tutorial mission is the controls intro); Done shares
    /// WeaponsIntro's slot, so the last step is reached and kept.
    /// </summary>
    public enum TutorialState
    {
        ControlsIntro,
        NotCompleted = ControlsIntro,
        Pending = ControlsIntro,
        TAP_THE_SCREEN,
        Archery,
        ArrowTutorial,
        BuyWeapon,
        RecommendeGearIntro,
        UprgradeIntro,
        WeaponsIntro,
        Done = WeaponsIntro
    }
}
