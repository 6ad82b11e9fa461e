// Stand-in for Unity's Physics: no collisions, only what the game's hit code reads. Rays hit the
// plain bounds of the active colliders; each frame, bodies that are not kinematic fall with gravity
// and move by their velocity, and a collider that comes to touch another, one of them a trigger and
// one of them moving with a Rigidbody, sends OnTriggerEnter to both objects (OnTriggerExit when they
// part). A fast body is tested along the whole way it moved in the frame. A sphere cast is a ray
// that hits the bounds grown by its radius.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction) { return RaycastAll(origin, direction, Mathf.Infinity); }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) { return Cast(origin, 0f, direction, maxDistance); }

        // A ray widened by the radius: it hits each collider's bounds grown by the radius.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction) { return Cast(origin, radius, direction, Mathf.Infinity); }

        private static RaycastHit[] Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance)
        {
            Vector3 d = direction.normalized;
            Vector3 grow = new Vector3(radius, radius, radius);
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders())
            {
                float? t = Enter(origin, d, c.Center - c.Extents - grow, c.Center + c.Extents + grow);
                if (t.HasValue && t.Value <= maxDistance) hits.Add(new RaycastHit { collider = c, point = origin + d * t.Value, distance = t.Value });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        private static List<Collider> Colliders()
        {
            return Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>().Where(c => c.enabled).ToList();
        }

        // Where a ray from origin along d (a unit vector, or zero) enters the box, if it does at
        // a distance of 0 or more (0 when it starts inside).
        private static float? Enter(Vector3 origin, Vector3 d, Vector3 min, Vector3 max)
        {
            float near = 0f, far = float.PositiveInfinity;
            float[] o = { origin.x, origin.y, origin.z }, v = { d.x, d.y, d.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(v[i]) < 1e-6f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return null;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / v[i], t2 = (hi[i] - o[i]) / v[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far) return null;
            }
            return near;
        }

        internal static void Reset() { touching = new HashSet<(Collider, Collider)>(); }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            var moved = new Dictionary<Rigidbody, Vector3>();
            foreach (Rigidbody body in Object.FindObjectsOfType(typeof(Rigidbody)).Cast<Rigidbody>().Where(b => !b.isKinematic))
            {
                if (body.useGravity) body.velocity += gravity * dt;
                moved[body] = body.velocity * dt;
                body.transform.position += moved[body];
            }
            // Each collider's body, looked up once a frame.
            Dictionary<Collider, Rigidbody> bodies = Colliders().ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in bodies.Keys)
            {
                Rigidbody body = bodies[a];
                if (body == null) continue;
                Vector3 way = moved.TryGetValue(body, out Vector3 m) ? m : Vector3.zero;
                foreach (Collider b in bodies.Keys)
                {
                    if (a == b || !(a.isTrigger || b.isTrigger) || bodies[b] == body) continue;
                    var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    if (now.Contains(pair)) continue;
                    // The box a's centre must cross: b's grown by a's half size.
                    float length = way.magnitude;
                    float? t = Enter(a.Center - way, length > 0 ? way / length : Vector3.zero, b.Center - b.Extents - a.Extents, b.Center + b.Extents + a.Extents);
                    if (t.HasValue && t.Value <= length) now.Add(pair);
                }
            }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                if (a) a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                if (a && b) b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
            }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)))
            {
                if (a && b) a.gameObject.SendMessage("OnTriggerExit", b, SendMessageOptions.DontRequireReceiver);
                if (a && b) b.gameObject.SendMessage("OnTriggerExit", a, SendMessageOptions.DontRequireReceiver);
            }
            touching = now;
        }
    }
}
