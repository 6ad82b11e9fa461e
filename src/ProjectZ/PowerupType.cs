/*
 * Three powerup kinds, numbered 0, 1 and 2 by declaration order.
 */
namespace Cynora.ProjectZ
{
    public enum PowerupType
    {
        Radar,
        BulletTime,
        FatalArrow
    }
}
