/*
 * Gives this object's trigger collider a single height property that works whether the collider is
 * a box or a capsule, and reports arrow hits. The collider is cached in Awake, so ColliderHeight
 * must not be used before then. When an object tagged as an arrow anywhere up its hierarchy
 * enters, and its controller is not yet marked used, a HitByArrow message carrying the arrow's
 * object is sent up this object's hierarchy.
 */
using UnityEngine;

namespace Cynora.ProjectZ {
    public class ArrowHitDetector : MonoBehaviour {
        private Collider cachedCollider;

        private void Awake () {
            cachedCollider = GetComponent<Collider>();
        }

        public float ColliderHeight {
            get { return this.GetColliderHeight(); }
            set { this.SetColliderHeight(value); }
        }

        private float GetColliderHeight () {
            // This matches the exact runtime type, so any other collider, such as a sphere or mesh
            // collider, throws NotSupportedException.
            System.Type type = cachedCollider.GetType();
            if (type.Equals(typeof(CapsuleCollider))) {
                CapsuleCollider collider = cachedCollider as CapsuleCollider;
                return collider.height;
            } else if (type.Equals(typeof(BoxCollider))) {
                BoxCollider collider = cachedCollider as BoxCollider;
                return collider.size.y;
            }
			
            throw new System.NotSupportedException("Only Box and Capsule colliders are supported");
        }
		
        private void SetColliderHeight (float height) {
            System.Type type = cachedCollider.GetType();
            if (type.Equals(typeof(CapsuleCollider))) {
                SetColliderHeight(cachedCollider as CapsuleCollider, height);
            } else if (type.Equals(typeof(BoxCollider))) {
                SetColliderHeight(cachedCollider as BoxCollider, height);
            } else {
                throw new System.NotSupportedException("Only Box and Capsule colliders are supported");
            }
        }
		
        private void OnTriggerEnter (Collider other) {
            if (other.transform.CompareTagUpInHeirarchy(Tags.Arrow)) {
                // The controller is found on the arrow or one of its parents. This class never
                // sets Used itself; that happens in ArrowHitImpact.
                ArrowController controller = other.transform.GetComponentUpInHeirarchy<ArrowController>();
                if (controller.Used) {
                    return;
                }
				
				SendMessageUpwards("HitByArrow", other.gameObject);
            }
        }

        /// <summary>
        /// Setting center.y to half the height keeps the bottom at local y 0. For example, height
        /// 1.8 gives center 0.9, so the collider spans 0 to 1.8; the box overload does the same.
        /// </summary>
        private static void SetColliderHeight (CapsuleCollider collider, float height) {
            collider.height = height;
            Vector3 center = collider.center;
            center.y = height / 2;
            collider.center = center;
        }
		
        private static void SetColliderHeight (BoxCollider collider, float height) {
            Vector3 size = collider.size;
            size.y = height;
            collider.size = size;
			
            Vector3 center = collider.center;
            center.y = height / 2;
            collider.center = center;
        }
    }
}
