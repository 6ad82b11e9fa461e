/*
 * Zombie target standing for a safehouse whose hit count is set per mission. While enabled it
 * listens for MissionStarted and takes its health from the mission's safehouseHealth entry, or 4
 * by default. Zombies touching its trigger are told they reached it. Hit counts health down, and
 * at zero it broadcasts TargetKilled once and disables the component, which also removes the
 * listener.
 */
using Cynora.Behaviours;
using System;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class SafehouseController : MonoBehaviour, IZombieTargetable
    {
        private const int DEFAULT_HEALTH = 4;

        private int health;

        public bool Targetable { get; private set; }
        public GameObject TargetObject { get { return gameObject; } }

        public void OnEnable()
        {
            Messenger.AddListener<MissionStartEventArgs>("MissionStarted", StartMission);

            Targetable = true;
        }

        public void StartMission(MissionStartEventArgs e)
        {
            var quest = e.Mission;

            // Convert.ToInt32 accepts the entry whether it was stored as a string or as another
            // number type.
            if (quest.MissionSpecifics != null && quest.MissionSpecifics.ContainsKey("safehouseHealth"))
                health = Convert.ToInt32(quest.MissionSpecifics["safehouseHealth"]);
            else
                health = DEFAULT_HEALTH;
        }

        private void OnTriggerEnter(Collider otherCollider)
        {
            if (otherCollider.transform.CompareTagUpInHeirarchy(Tags.Zombie))
            {
                otherCollider.transform.GetComponentUpInHeirarchy<ZombieLegacyController>().ReachedTarget(gameObject);
            }
        }
        
        private void Hit(GameObject attacker)
        {
            // This guard keeps Die from firing again once health has run out.
            if (health <= 0)
                return;

            health--;

            if (health <= 0)
            {
                Die(attacker);
            }
        }

        private void Die(GameObject attacker)
        {
            Messenger.Broadcast("TargetKilled", new TargetDeathEventArgs(TargetDeathReason.KilledByZombie, attacker));
            enabled = false;
        }

        public void OnDisable()
        {
            Messenger.RemoveListener<MissionStartEventArgs>("MissionStarted", StartMission);
        }
    }
}
