using UnityEngine;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// A zombie's state: its type and health. It is alive while its health is above zero and
    /// damaged once its health is below the health it started with. A mission sets the health of
    /// its kind of zombie; a paused zombie stays paused.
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

        public bool IsPaused { get; private set; }

        /// <summary>
        /// Takes the health the mission gives this zombie's type; other types keep theirs.
        /// </summary>
        public void SetMission(Mission mission)
        {
            MissionZombieInfo zombieInfo = mission.ZombieInfos.Find(z => z.ZombieType.Equals(ZombieType));
            if (zombieInfo != null)
            {
                InitialHealth = zombieInfo.Health;
                Health = zombieInfo.Health;
            }
        }

        public void Pause()
        {
            IsPaused = true;
        }

        /// <summary>
        /// Set once the zombie walks on the spot, as the controls introduction holds zombies in
        /// place.
        /// </summary>
        public bool WalkingWithoutVelocity { get; private set; }

        public void WalkWithoutVelocity()
        {
            WalkingWithoutVelocity = true;
        }
    }
}
