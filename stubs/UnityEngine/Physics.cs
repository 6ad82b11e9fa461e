// Stand-in for Unity's Physics: there is no physics scene, so rays and sphere casts hit nothing.
namespace UnityEngine
{
    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return new RaycastHit[0]; }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction) { return new RaycastHit[0]; }
    }
}
