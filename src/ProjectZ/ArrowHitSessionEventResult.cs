namespace Cynora.ProjectZ
{
    /// <summary>
    /// Grades an arrow hit as a plain hit, a kill or a headshot.
    /// </summary>
    public enum ArrowHitSessionEventResult
    {
        Hit,
        Kill,
        Headshot
    }
}
