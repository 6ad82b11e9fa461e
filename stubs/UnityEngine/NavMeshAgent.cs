// Stand-in for Unity's NavMeshAgent component: no navigation mesh and no path finding. It keeps its
// destination and settings; the path is always computed (never pending) and the remaining
// distance is the straight line to the destination; the agent itself never moves.
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        private bool hasDestination;
        private Vector3 target;
        private bool stopped;

        public bool updateRotation { get; set; } = true;
        public float stoppingDistance { get; set; }
        public Vector3 velocity { get; set; }
        public bool pathPending { get { return false; } }
        public Vector3 desiredVelocity { get { return Vector3.zero; } }

        public Vector3 destination
        {
            get { return hasDestination ? target : transform.position; }
            set { target = value; hasDestination = true; }
        }

        public float remainingDistance { get { return hasDestination ? Vector3.Distance(transform.position, target) : 0f; } }

        public void Stop() { stopped = true; }
        public void Resume() { stopped = false; }
    }
}
