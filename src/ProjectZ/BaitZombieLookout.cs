/*
 * Trigger volume that reports zombies entering and leaving it to the BaitController found up its
 * hierarchy, together with this zone's lookoutType.
 */
using Cynora.Behaviours;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class BaitZombieLookout : MonoBehaviour
    {
        public BaitZombieLookoutType lookoutType;

        private BaitController baitController;

        void OnEnable()
        {
            // Looked up on each enable and cleared on disable, so the lookout refers to the
            // controller above it at enable time.
            baitController = transform.GetComponentUpInHeirarchy<BaitController>();
        }

        void OnTriggerEnter(Collider otherCollider)
        {
            if (otherCollider.transform.CompareTagUpInHeirarchy(Tags.Zombie))
            {
                var otherZombieController = otherCollider.transform.GetComponentUpInHeirarchy<ZombieLegacyController>();

                // Enter events are dropped when no BaitController was found.
                if (!baitController)
                    return;

                baitController.OnZombieLookoutEnter(lookoutType, otherZombieController.gameObject);
            }
        }

        void OnTriggerExit(Collider otherCollider)
        {
            if (otherCollider.transform.CompareTagUpInHeirarchy(Tags.Zombie))
            {
                var otherZombieController = otherCollider.transform.GetComponentUpInHeirarchy<ZombieLegacyController>();

                baitController.OnZombieLookoutExit(lookoutType, otherZombieController.gameObject);
            }
        }

        void OnDisable()
        {
            baitController = null;
        }
    }
}
