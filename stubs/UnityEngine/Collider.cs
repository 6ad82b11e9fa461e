// Stand-in for Unity's Collider and BoxCollider components: the plain values the game sets and
// reads, and the plain axis-aligned bounds that Physics' rays and triggers test (no rotation or
// scale).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The body this collider moves with: the Rigidbody on its object or the nearest above it.
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal virtual Vector3 Extents { get { return Vector3.zero; } }
        internal virtual Vector3 Center { get { return transform.position; } }

        public Bounds bounds { get { return new Bounds { center = Center, extents = Extents }; } }
    }

    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }

        public bool Contains(Vector3 point)
        {
            Vector3 d = point - center;
            return Mathf.Abs(d.x) <= extents.x && Mathf.Abs(d.y) <= extents.y && Mathf.Abs(d.z) <= extents.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 Extents { get { return size / 2f; } }
        internal override Vector3 Center { get { return transform.position + center; } }
    }
}
