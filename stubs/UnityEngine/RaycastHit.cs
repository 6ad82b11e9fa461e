// Stand-in for Unity's RaycastHit: the collider a ray hit, where and how far along the ray.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }
}
