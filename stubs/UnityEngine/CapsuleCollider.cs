// Stand-in for Unity's CapsuleCollider component: the plain values the game sets and reads (no
// physics).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
    }
}
