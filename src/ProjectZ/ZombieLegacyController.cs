using UnityEngine;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// A zombie's state: its type and health. It is alive while its health is above zero and
    /// damaged once its health is below the health it started with.
    /// </summary>
    public class ZombieLegacyController : MonoBehaviour
    {
        public ZombieType ZombieType { get; set; }

        public float InitialHealth { get; set; }

        public float Health { get; set; }

        public bool Alive
        {
            get { return Health > 0f; }
        }

        public bool Damaged
        {
            get { return Health < InitialHealth; }
        }
    }
}
