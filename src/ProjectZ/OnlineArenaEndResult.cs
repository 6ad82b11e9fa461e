namespace Cynora.ProjectZ
{
    /// <summary>
    /// Names the three outcomes of an online arena match: win, lose, draw.
    /// </summary>
    public enum OnlineArenaEndResult
    {
        Win,
        Lose,
        Draw
    }
}
