using UnityEngine;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Walks the zombie straight to its target over the ground at speed × speedMultiplier, facing
    /// the way it goes, and stops once the target is within reach.
    /// </summary>
    public class ZombieLegacyLocomotionController : MonoBehaviour
    {
        private const float REACH_DISTANCE = 0.8f;

        public float speed = 1.5f;
        [HideInInspector]
        public float speedMultiplier = 1f;

        public Transform Target { get; set; }

        public bool Arrived
        {
            get { return Target != null && Flat(Target.position - transform.position).magnitude <= REACH_DISTANCE; }
        }

        void Update()
        {
            transform.position += Step(Time.deltaTime);
        }

        /// <summary>
        /// The way the zombie walks in dt seconds, never past reach of the target; it turns
        /// towards the target.
        /// </summary>
        public Vector3 Step(float dt)
        {
            if (Target == null)
                return Vector3.zero;

            Vector3 toTarget = Flat(Target.position - transform.position);
            float distance = toTarget.magnitude;
            if (distance <= REACH_DISTANCE)
                return Vector3.zero;

            transform.forward = toTarget;
            return toTarget / distance * Mathf.Min(speed * speedMultiplier * dt, distance - REACH_DISTANCE);
        }

        private static Vector3 Flat(Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }
    }
}
