// Stand-in for Unity's CapsuleCollider component (upright): the plain values the game sets and
// reads; its bounds are the box around it.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;

        internal override Vector3 Extents { get { return new Vector3(radius, Mathf.Max(height / 2f, radius), radius); } }
        internal override Vector3 Center { get { return transform.position + center; } }
    }
}
