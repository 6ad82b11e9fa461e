/*
 * Drives a bait character that reacts to zombies reported by two lookout zones, an outer and an
 * inner one, kept in two lists. Each frame Update drops dead or destroyed zombies and measures the
 * nearest one. It then moves the bait between Idle, Tense, Flight and Cower by setting animator
 * triggers and a bool, while LookTowardsZombies steers the animator's Direction parameter.
 * OnCowerStart and OnCowerEnd shrink and restore the arrow hit collider. Pause and death switch
 * the animator off, and death also broadcasts TargetKilled and disables the component.
 */
using Cynora.Behaviours;
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Cynora.ProjectZ
{
    public class BaitController : AbstractHumanController
    {
        /// <summary>
        /// Upper bound on outer-zone zombies that still make a tense bait act; with four or more
        /// outer zombies and none inner, Update neither flees nor cowers.
        /// </summary>
        private const int TENSE_ZOMBIE_THRESHOLD = 3;

        /// <summary>
        /// Nearest-zombie distance at or below which a tense bait cowers instead of fleeing, and a
        /// bait in any other non-cowering state turns tense again.
        /// </summary>
        private const float COWER_ZOMBIE_DISTANCE_THRESHOLD = 3f;
        /// <summary>
        /// Limit on how far flight may carry the bait from startPosition: Update allows flight only
        /// within 90% of it (5.4 units), and Flight refuses at 120% (7.2 units).
        /// </summary>
        private const float FLIGHT_MAX_DISTANCE = 6f;
        /// <summary>
        /// Arrow hit collider heights for cowering and standing, applied by OnCowerStart and
        /// OnCowerEnd.
        /// </summary>
        private const float COLLIDER_HEIGHT_COWER = 1f;
        private const float COLLIDER_HEIGHT_NORMAL = 2f;

        /// <summary>
        /// Zombies in the outer zone only; a zombie moves to innerZombies when it enters the inner
        /// zone and comes back here when it leaves it.
        /// </summary>
        private List<Transform> outerZombies = new List<Transform>();
        private List<Transform> innerZombies = new List<Transform>();

        private BaitState state = BaitState.Idle;

        private static int IDLE_TRIGGER = Animator.StringToHash("Idle");
        private static int TENSE_TRIGGER = Animator.StringToHash("Tense");
        private static int FLIGHT_TRIGGER = Animator.StringToHash("Flight");
        private static int COWER_BOOL = Animator.StringToHash("Cower");

        /// <summary>
        /// Spawn position recorded in Start; flight limits and the re-tense check are measured
        /// against it.
        /// </summary>
        private Vector3 startPosition;
        /// <summary>
        /// Time.time of the last accepted Flight call, used to space flights more than one second
        /// apart.
        /// </summary>
        private float lastFlightTime;

        private ArrowHitDetector arrowHitDetector;

        private void Start()
        {
            arrowHitDetector = GetComponentInChildren<ArrowHitDetector>();

            startPosition = transform.position;

            Idle();
        }

        public override void Pause()
        {
            base.Pause();
            // Stopping the animator holds the current pose while paused; Resume turns it back on.
            animator.enabled = false;
        }

        public override void Resume()
        {
            base.Resume();
            animator.enabled = true;
        }

        public void OnZombieLookoutEnter(BaitZombieLookoutType lookoutType, GameObject zombie)
        {
            if (lookoutType == BaitZombieLookoutType.Outer)
                outerZombies.Add(zombie.transform);
            else if (lookoutType == BaitZombieLookoutType.Inner)
            {
                // A zombie crossing into the inner zone leaves the outer list, so the two lists
                // together count it once.
                outerZombies.Remove(zombie.transform);
                innerZombies.Add(zombie.transform);
            }
        }

        public void OnZombieLookoutExit(BaitZombieLookoutType lookoutType, GameObject zombie)
        {
            if (lookoutType == BaitZombieLookoutType.Outer)
                outerZombies.Remove(zombie.transform);
            else if (lookoutType == BaitZombieLookoutType.Inner)
            {
                // Leaving the inner zone means the zombie is still inside the outer zone, so it
                // goes back to the outer list.
                innerZombies.Remove(zombie.transform);
                outerZombies.Add(zombie.transform);
            }
        }

        protected override void Update()
        {
            base.Update();

            // Pruned first so the distance loops below never touch a destroyed transform or a dead
            // zombie.
            CleanZombieLists();

            // get the total number of zombies
            var totalZombies = outerZombies.Count + innerZombies.Count;

            // Stays at infinity when no zombies are tracked, which makes the distance tests below
            // fail.
            var minZombieDistance = Mathf.Infinity;
            foreach (var zombie in outerZombies)
            {
                var distance = Vector3.Distance(transform.position, zombie.position);

                if (minZombieDistance > distance)
                    minZombieDistance = distance;
            }
            foreach (var zombie in innerZombies)
            {
                var distance = Vector3.Distance(transform.position, zombie.position);

                if (minZombieDistance > distance)
                    minZombieDistance = distance;
            }

            // Any tracked zombie pulls an idle or recovering bait into Tense.
            if (totalZombies > 0)
                if (state == BaitState.Idle || state == BaitState.Recover)
                    Tense();

            if (state == BaitState.Tense)
            {
                // Acts when a zombie is in the inner zone, or when two or three are in the outer
                // zone only; a single outer zombie keeps the bait tense without acting.
                if (innerZombies.Count > 0 || (outerZombies.Count >= 2 && outerZombies.Count <= TENSE_ZOMBIE_THRESHOLD))
                {
                    // if zombies are far away, then bait flies away
                    if (minZombieDistance > COWER_ZOMBIE_DISTANCE_THRESHOLD)
                    {
                        // Needs more than one second since the last flight and the bait within 5.4
                        // units of its start; 1.5 s after a flight at 4 units away it flies, at
                        // 5.5 units it stays tense.
                        if (Time.time - lastFlightTime > 1f && Vector3.Distance(transform.position, startPosition) <= FLIGHT_MAX_DISTANCE * 0.9f)
                            Flight();

                    }
                    // else bait cowers
                    else
                    {
                        StartCower();
                    }
                }
            }

            LookTowardsZombies();

            // Idle, Flight or Recover return to Tense once the bait is 5.4 units or more from its
            // start or a zombie is within 3 units.
            if (state != BaitState.Tense && state != BaitState.Cower)
            {
                if (Vector3.Distance(transform.position, startPosition) >= FLIGHT_MAX_DISTANCE * 0.9f || minZombieDistance <= COWER_ZOMBIE_DISTANCE_THRESHOLD)
                    Tense();
            }

            // Cowering lasts only while some zombie stays in the inner zone.
            if (state == BaitState.Cower && innerZombies.Count == 0)
                EndCower();
        }

        void CleanZombieLists()
        {
            // The implicit Unity bool test drops destroyed transforms before GetComponent is
            // called on them.
            innerZombies.RemoveAll(t => !t || !t.GetComponent<ZombieLegacyController>().Alive);
            outerZombies.RemoveAll(t => !t || !t.GetComponent<ZombieLegacyController>().Alive);
        }

        private void OnTriggerEnter(Collider otherCollider)
        {
            // A zombie touching the bait's own trigger is told it reached its target, with the
            // bait passed as that target.
            if (otherCollider.transform.CompareTagUpInHeirarchy(Tags.Zombie))
            {
                otherCollider.transform.GetComponentUpInHeirarchy<ZombieLegacyController>().ReachedTarget(gameObject);
            }
        }        

        protected override void Die(GameObject attacker, TargetDeathReason deathReason)
        {
            base.Die(attacker, deathReason);

            animator.enabled = false;

            Messenger.Broadcast("TargetKilled", new TargetDeathEventArgs(deathReason, attacker));
            // Disabling the component stops Update, so no further state changes follow death.
            enabled = false;
        }

        private void OnCowerStart()
        {
            // Lowers the arrow hit collider to 1 unit while the cower pose is held.
            arrowHitDetector.ColliderHeight = COLLIDER_HEIGHT_COWER;
        }

        private void OnCowerEnd()
        {
            arrowHitDetector.ColliderHeight = COLLIDER_HEIGHT_NORMAL;

            // After cowering the bait always goes back to Tense.
            Tense();
        }

        #region state methods

        void Idle()
        {
            state = BaitState.Idle;
            animator.SetTrigger(IDLE_TRIGGER);
        }

        void Tense()
        {
            state = BaitState.Tense;
            animator.SetTrigger(TENSE_TRIGGER);
        }

        void Flight()
        {
            // Measured from a point 0.1 units behind the bait; at 7.2 units or more from the start
            // the flight is refused, and neither the state nor lastFlightTime changes.
            var castPosition = transform.position - transform.forward * 0.1f;
            if (Vector3.Distance(castPosition, startPosition) >= FLIGHT_MAX_DISTANCE * 1.2f)
                return;

            lastFlightTime = Time.time;
            state = BaitState.Flight;
            animator.SetTrigger(FLIGHT_TRIGGER);
        }

        void StartCower()
        {
            state = BaitState.Cower;
            // Cower is a bool rather than a trigger, so the animator holds the pose until EndCower
            // clears it.
            animator.SetBool(COWER_BOOL, true);
        }

        void EndCower()
        {
            animator.SetBool(COWER_BOOL, false);
            Tense();
        }

        #endregion

        /// <summary>
        /// Steers the Direction parameter toward a distance-weighted mean of the bearings to all
        /// tracked zombies, with nearer ones weighing more.
        /// </summary>
        private void LookTowardsZombies()
        {
            // early out if no zombies detected
            int zombieCount = outerZombies.Count + innerZombies.Count;
            // With no zombies the Direction parameter keeps its last value.
            if (zombieCount == 0)
                return;

            // get the total distance to all zombies
            var zombieDistanceSum = 0f;
            foreach (var zombie in outerZombies)
                zombieDistanceSum += Vector3.Distance(transform.position, zombie.position);
            foreach (var zombie in innerZombies)
                zombieDistanceSum += Vector3.Distance(transform.position, zombie.position);

            // get the angle required to look at all the zombies, but bias towards closer zombies
            var directionAngle = 0f;
            // Each zombie weighs the distance sum minus its own distance, so the weights add up to
            // sum times (count - 1), the divisor used below. Zombies at 2 and 6 units (sum 8)
            // weigh 6 and 2, and bearings of 30 and -60 degrees give (180 - 120) / 8 = 7.5
            // degrees.
            foreach (var zombie in outerZombies)
            {
                // calculate angle to zombie
                Vector3 target = transform.InverseTransformPoint(zombie.position);
                // Bearing in degrees in the bait's local space: 0 is straight ahead, positive is
                // to the right, and the range is -180 to 180.
                float dirAngle = Mathf.Atan2(target.x, target.z) * 180 / Mathf.PI;

                // calculate weight to give zombie
                float weight = zombieCount == 1 ? 1f : zombieDistanceSum - Vector3.Distance(transform.position, zombie.position);

                // calculate weighted angle
                directionAngle += weight * dirAngle;
            }
            foreach (var zombie in innerZombies)
            {
                // calculate angle to zombie
                Vector3 target = transform.InverseTransformPoint(zombie.position);
                float dirAngle = Mathf.Atan2(target.x, target.z) * 180 / Mathf.PI;

                // calculate weight to give zombie
                float weight = zombieCount == 1 ? 1f : zombieDistanceSum - Vector3.Distance(transform.position, zombie.position);

                // calculate weighted angle
                directionAngle += weight * dirAngle;
            }

            // normalize weighted angle
            directionAngle /= zombieCount == 1 ? 1f : zombieDistanceSum * (zombieCount - 1);

            // Damped over 0.25 s so the parameter eases toward the new bearing instead of jumping.
            animator.SetFloat("Direction", directionAngle, 0.25f, Time.deltaTime);
        }

        internal enum BaitState
        {
            Idle,
            Tense,
            Flight,
            Cower,
            Recover
        }
    }
}
