namespace Cynora.ProjectZ
{
    /// <summary>
    /// How a zombie's next clip starts: at once, faded in, or faded in after the current one.
    /// </summary>
    public enum ZombieAnimationTransitionMode
    {
        Play,
        CrossFade,
        CrossFadeQueued
    }
}
