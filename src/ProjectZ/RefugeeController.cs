/*
 * Moves a refugee to a target with its locomotion controller and retires it on arrival. Init must
 * run before Begin. Init stores the mission and an optional target, and Begin picks the nearest of
 * the mission's named safe locations when none was given. Pause, death and zombie attacks halt the
 * locomotion. Reaching the target broadcasts RefugeeReachedSafety and deactivates the object.
 */
using Cynora.Behaviours;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class RefugeeController : AbstractHumanController
    {
        public Transform Target { get; private set; }

        protected RefugeeLocomotionController locomotionController;

        private Mission quest;

        protected override void Awake()
        {
            base.Awake();

            locomotionController = GetComponent<RefugeeLocomotionController>();
        }

        public void Init(Mission quest, Transform target)
        {
            this.quest = quest;
            this.Target = target;
        }

        public void Begin()
        {
            // A null target from Init means the refugee chooses its own destination here.
            if (Target == null)
            {
                Target = GetNearestSafeLocation(quest);
            }

            MoveTowardsTarget();
        }

        public override void Pause()
        {
            base.Pause();
            animator.enabled = false;
            locomotionController.Pause();
        }

        public override void Resume()
        {
            base.Resume();
            animator.enabled = true;
            locomotionController.Resume();
        }

        private void MoveTowardsTarget()
        {
            Debug.Log("Moving to = " + Target.name);
            locomotionController.MoveTo(Target);
        }

        protected override void OnDeath(GameObject attacker, TargetDeathReason deathReason)
        {
            Messenger.Broadcast("RefugeeKilled", new TargetDeathEventArgs(deathReason, attacker));
            animator.enabled = false;
            locomotionController.Pause();
        }

        protected override void OnUnderZombieAttack()
        {
            base.OnUnderZombieAttack();

            locomotionController.Pause();
        }

        protected override void OnZombieAttackDone()
        {
            base.OnZombieAttackDone();

            locomotionController.Resume();
        }
 
        void OnTriggerEnter(Collider other)
        {
            // Only the collider of the exact target transform counts as arrival.
            if(other.transform == Target)
            {
                OnReachedTarget();
            }
        }

        private void OnReachedTarget()
        {
            // Cleared before deactivation so the refugee no longer reports itself as targetable.
            Targetable = false;

            // trigger this refugee's quest
            Messenger.Broadcast("RefugeeReachedSafety");

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Reads the safeLocations entry as an ArrayList of object names, finds each object by name
        /// and keeps the closest one. The strict comparison keeps the first of equal distances, and
        /// an empty list returns null.
        /// </summary>
        private Transform GetNearestSafeLocation(Mission quest)
        {
            var minDistance = float.MaxValue;
            Transform nearestSafeLocation = null;

            var safeLocations = quest.MissionSpecifics["safeLocations"] as System.Collections.ArrayList;
            foreach(string safeLocationName in safeLocations){
                Transform safeLocationTransform = GameObject.Find(safeLocationName).transform;

                var distance = Vector3.Distance(transform.position, safeLocationTransform.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestSafeLocation = safeLocationTransform;
                }
            }

            return nearestSafeLocation;
        }
    }
}
