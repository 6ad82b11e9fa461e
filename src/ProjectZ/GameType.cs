/*
 * Offline and Local share value zero, so both name one game type.
 */
namespace Cynora.ProjectZ
{
    public enum GameType
    {
        Offline,
        Local = Offline,
        Online
    }
}
