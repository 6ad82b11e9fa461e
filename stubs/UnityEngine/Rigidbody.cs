// Stand-in for Unity's Rigidbody: its velocity and the forces added to it. A body that is not
// kinematic falls with Physics.gravity and moves by its velocity each frame (Physics.Step); nothing
// collides, bodies only pass through the triggers they meet.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;

        // A force over one physics step (Unity's default force mode).
        public void AddForce(Vector3 force) { velocity += force * (Time.fixedDeltaTime / mass); }
    }
}
