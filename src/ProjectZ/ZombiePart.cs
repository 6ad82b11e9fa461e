namespace Cynora.ProjectZ
{
    /// <summary>
    /// The part of a zombie an arrow hit, sent with "ZombieDead". None is no part.
    /// </summary>
    public enum ZombiePart
    {
        None,
        Head
    }
}
