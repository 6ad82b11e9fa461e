namespace Cynora.ProjectZ
{
    /// <summary>
    /// Back-navigation category of a GoBackBehaviour, set in the Inspector. No code reads it.
    /// </summary>
    public enum GoBackCategory
    {
        None
    }
}
