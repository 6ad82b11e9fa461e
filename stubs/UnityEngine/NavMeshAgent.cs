// Stand-in for Unity's NavMeshAgent component: no navigation mesh and no path finding. It keeps its
// destination and settings; the path is always computed (never pending), the remaining distance is
// the straight line to the destination, and each frame an enabled agent that is not stopped walks
// that line at its speed, as Unity's agent does on a straight path, until it stands at the
// destination. A re-enabled agent starts afresh (not stopped, no destination), as Unity places a
// new one on the mesh.
using System.Linq;

namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        private bool hasDestination;
        private Vector3 target;
        private bool stopped;
        private const float Speed = 3.5f; // Unity's default

        public bool updateRotation { get; set; } = true;
        public float stoppingDistance { get; set; }
        public Vector3 velocity { get; set; }
        public bool pathPending { get { return false; } }
        public Vector3 desiredVelocity { get { return Walking ? (target - transform.position).normalized * Speed : Vector3.zero; } }

        public Vector3 destination
        {
            get { return hasDestination ? target : transform.position; }
            set { target = value; hasDestination = true; }
        }

        public float remainingDistance { get { return hasDestination ? Vector3.Distance(transform.position, target) : 0f; } }

        public void Stop() { stopped = true; }
        public void Resume() { stopped = false; }

        private bool Walking { get { return enabled && gameObject.activeInHierarchy && hasDestination && !stopped && remainingDistance > stoppingDistance; } }

        private void OnEnable()
        {
            stopped = false;
            hasDestination = false;
        }

        internal static void Step()
        {
            foreach (NavMeshAgent agent in Object.FindObjectsOfType(typeof(NavMeshAgent)).Cast<NavMeshAgent>().Where(a => a.Walking))
            {
                Vector3 way = agent.target - agent.transform.position;
                agent.transform.position += way * Mathf.Min(1f, Speed * Time.deltaTime / way.magnitude);
            }
        }
    }
}
