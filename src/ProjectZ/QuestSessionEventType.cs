namespace Cynora.ProjectZ
{
    /// <summary>
    /// Names the kinds of quest session events, ArrowHit being value zero.
    /// </summary>
    public enum QuestSessionEventType
    {
        ArrowHit,
        PowerupActivated,
        QuestEnded
    }
}
