namespace Cynora.ProjectZ
{
    /// <summary>
    /// The two zones around the bait in which it watches zombies: the far one and the near one.
    /// </summary>
    public enum BaitZombieLookoutType
    {
        Outer,
        Inner
    }
}
