/*
 * Spawns an impact effect where an unused arrow strikes this object's collider, then marks the
 * arrow used so that each arrow produces at most one impact.
 */
using UnityEngine;

namespace Cynora.ProjectZ {
	public class ArrowHitImpact : MonoBehaviour {		
		public GameObject impactEffectPrefab;
	
		private void OnTriggerEnter(Collider otherCollider) {
			if (otherCollider.transform.CompareTagUpInHeirarchy(Tags.Arrow)) {
				// Unlike the tag test, this looks for the controller only on the collider's own
				// object, not on its parents.
				ArrowController arrowController = otherCollider.gameObject.GetComponent<ArrowController>();
				if (arrowController.Used) {
					return;
				}

				arrowController.Used = true;
				
				// Instantiate impact effect
				Vector3 impactPoint = CalculateImpactPoint(otherCollider.gameObject);
				Instantiate(impactEffectPrefab, impactPoint, Quaternion.identity);
			}
		}

		private Vector3 CalculateImpactPoint (GameObject arrow) {
			Collider enemyCollider = GetComponent<Collider>();
			// The ray starts 2 units behind the arrow's position along its forward axis and runs
			// 10 units forward. The first hit in the returned array that belongs to this collider
			// is used; if there is none, the arrow's position is used instead.
			Vector3 arrowTip = arrow.transform.position - arrow.transform.forward * 2f;
			RaycastHit[] hits = Physics.RaycastAll (arrowTip, arrow.transform.forward, 10f);
			foreach (RaycastHit hit in hits) {
				if (hit.collider == enemyCollider) {
					return hit.point;
				}
			}

			return arrow.transform.position;
		}
	}
}
