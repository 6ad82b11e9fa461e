using UnityEngine;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// One arrow's hit on a zombie: the damage, the part it struck (Head for a head shot), that
    /// part's body, where and in which direction.
    /// </summary>
    public class ZombieHitInfo
    {
        public float damage;
        public Vector3 direction;
        public ZombiePart damagedPart;
        public Rigidbody damagedPartRigidbody;
        public Vector3 point;
    }
}
