// Stand-in for Unity's RaycastHit: the collider a ray hit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }
}
