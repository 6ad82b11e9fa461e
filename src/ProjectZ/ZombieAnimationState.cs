namespace Cynora.ProjectZ
{
    /// <summary>
    /// The states of a zombie's legacy animation; None means no change.
    /// </summary>
    public enum ZombieAnimationState
    {
        None,
        LocomotionIdle,
        LocomotionMove,
        LocomotionWalkWithoutSpeed,
        Attack,
        Die,
        HitRecoil,
        Sit,
        SitAttack,
        SitDie,
        SitHitRecoil
    }
}
