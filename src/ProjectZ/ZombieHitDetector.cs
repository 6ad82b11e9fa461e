/*
 * Turns an arrow entering this body part's trigger into a ZombieHitInfo and passes it to the
 * ZombieLegacyController found up the hierarchy. The arrow is then marked used, so later triggers
 * from the same arrow on any part are ignored. The hit point comes from raycasting along the
 * arrow's flight line against this part's own collider.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class ZombieHitDetector : MonoBehaviour {

        public ZombiePart part;

        private ZombieLegacyController zombieController;

        void Start() {
            zombieController = transform.GetComponentUpInHeirarchy<ZombieLegacyController>();
        }

        public ZombieHitInfo GetArrowHitDamage(GameObject arrow) {
            ArrowController arrowController = arrow.GetComponent<ArrowController>();

            return new ZombieHitInfo {

                damage = arrowController.Damage,
                direction = arrow.transform.forward,
                damagedPart = part,
                damagedPartRigidbody = GetComponent<Rigidbody>(),
                point = CalculateHitPoint(arrow)
            };
        }

        private void OnTriggerEnter(Collider otherCollider) {
            if (otherCollider.gameObject.CompareTag(Tags.Arrow)) {
                ArrowController arrowController = otherCollider.gameObject.GetComponent<ArrowController>();
                // An arrow that already hit a part is skipped, so one arrow damages at most one
                // part.
                if (arrowController.Used) {
                    return;
                }

                ZombieHitInfo arrowDamage = GetArrowHitDamage(otherCollider.gameObject);
                zombieController.Hit(arrowDamage);
                arrowController.Used = true;
            }
        }

        private Vector3 CalculateHitPoint(GameObject arrow) {
            Collider hitCollider = GetComponent<Collider>(); 

            // The ray starts 2 units behind the arrow along its forward direction, so the 10-unit
            // ray can still cross this collider after the arrow has moved inside it.
            Vector3 rayStart = arrow.transform.position - arrow.transform.forward * 2;

            RaycastHit[] hits = Physics.RaycastAll(rayStart, arrow.transform.forward, 10f);
            foreach (RaycastHit hit in hits) {
                if (hit.collider == hitCollider) {
                    return hit.point;
                }
            }

            // If the ray never meets this part's collider, the arrow's own position is used as the
            // hit point.
            return arrow.transform.position;
        }
    }
}
