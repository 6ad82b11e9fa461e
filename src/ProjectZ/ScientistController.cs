/*
 * Runs a scientist through a sample-collecting route. On enable it gathers every object tagged
 * Sample, and whenever it is idle it walks to the nearest remaining one, then to the
 * ScientistFinalTarget object once none remain. Getting within 0.7 units sets the animator's
 * Collect bool, and animation events lower the arrow hit collider, wait out the collection time,
 * clear Collect and finally return to Idling with no current sample. Touching the final target
 * after all samples broadcasts TargetActivityFinished, and death broadcasts TargetKilled and stops
 * locomotion.
 */
using Cynora.Behaviours;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class ScientistController : AbstractHumanController
    {
        private enum ScientistState
        {
            Idling,
            Moving,
            Collecting
        }

        /// <summary>
        /// Tracks the sit, collect and rise stages; Update sets Collect only from Running or
        /// Idling, so the bool is not set again mid-collection.
        /// </summary>
        private enum ScientistAnimationState
        {
            Idling,
            Running,
            Turning,
            Sitting,
            Collecting,
            Rising
        }

        private CapsuleCollider myCollider;
        private ScientistLocomotionController locomotionController;

        private ScientistState state;
        private ScientistAnimationState animationState;

        private IList<Transform> samples;
        private Transform currentSample;

        private ArrowHitDetector arrowHitDetector;

        /// <summary>
        /// Seconds of collection used when the mission has no sampleCollectionDuration entry.
        /// </summary>
        private const float DEFAULT_COLLECTION_DURATION = 7f;

        private const float COLLIDER_HEIGHT_NORMAL = 2f;
        private const float COLLIDER_HEIGHT_SITTING = 1f;

        private void Start()
        {
            locomotionController = GetComponent<ScientistLocomotionController>();
            arrowHitDetector = GetComponentInChildren<ArrowHitDetector>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Samples are gathered on each enable, so re-enabling restarts the route with every
            // tagged sample in the scene.
            samples = GameObject.FindGameObjectsWithTag(Tags.Sample).Select(go => go.transform).ToList();

            state = ScientistState.Idling;
            animationState = ScientistAnimationState.Idling;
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

        protected override void Die(GameObject attacker, TargetDeathReason deathReason)
        {
            base.Die(attacker, deathReason);

            animator.enabled = false;

            Messenger.Broadcast("TargetKilled", new TargetDeathEventArgs(deathReason, attacker));
            locomotionController.enabled = false;
        }

        protected override void Update()
        {
            base.Update();

            // From Idling, Update targets either the next sample or the final target; both switch
            // the state to Moving, so this branch runs once per leg.
            if (state == ScientistState.Idling)
            {
                // if there are unfinished samples
                if (samples.Count > 0)
                {
                    currentSample = PopNextSample();
                    SetTargetSample(currentSample);
                }
                // no more samples
                else
                {
                    // move to final target
                    SetFinalTarget(GameObject.FindGameObjectWithTag(Tags.ScientistFinalTarget).transform);
                }
            }

            if (state == ScientistState.Moving && currentSample != null)
            {
                var distance = (transform.position - currentSample.position).magnitude;

                // Within 0.7 units of the current sample the sit animation starts; currentSample
                // is null on the final leg, so this check does not run there.
                if (distance <= 0.7f)
                {
                    // if not already sitting
                    if (animationState == ScientistAnimationState.Running || animationState == ScientistAnimationState.Idling)
                    {
                        animationState = ScientistAnimationState.Sitting;
                        animator.SetBool("Collect", true);
                    }
                }
            }
        }

        private void OnTriggerEnter(Collider otherCollider)
        {
            // Finishing needs an empty sample list and no sample in progress, so passing the final
            // target earlier is not counted.
            if (otherCollider.CompareTag(Tags.ScientistFinalTarget) && samples.Count == 0 && currentSample == null)
            {
                Messenger.Broadcast("TargetActivityFinished");
                return;
            }

            if (otherCollider.transform.CompareTagUpInHeirarchy(Tags.Zombie))
            {
                var zombieController = otherCollider.transform.GetComponentUpInHeirarchy<ZombieLegacyController>();

                // Dead zombies touching the scientist are ignored.
                if (!zombieController.Alive)
                    return;

                zombieController.ReachedTarget(gameObject);
                return;
            }

            // sample
            if (otherCollider.transform.CompareTag(Tags.Sample) && otherCollider.transform == currentSample)
            {
                // Only touching the current target sample starts collecting.
                animator.SetBool("Collect", true);
                return;
            }
        }

        /// <summary>
        /// Re-sorts the remaining samples by distance from the current position and removes the
        /// nearest, so the route always goes to the nearest next sample. Samples 5, 2 and 8 units
        /// away yield the 2-unit one and leave the other two for the next re-sort. The list must
        /// not be empty.
        /// </summary>
        private Transform PopNextSample()
        {
            var currentPosition = transform.position;
            samples = samples.OrderBy(s => Vector3.Distance(currentPosition, s.position)).ToList();

            var nearestSample = samples[0];
            samples.RemoveAt(0);

            return nearestSample;
        }

        private void SetTargetSample(Transform sample)
        {
            locomotionController.SetTarget(sample);
            state = ScientistState.Moving;
            animationState = ScientistAnimationState.Running;
        }

        private void SetFinalTarget(Transform destination)
        {
            locomotionController.SetTarget(destination);
            state = ScientistState.Moving;
            animationState = ScientistAnimationState.Running;
        }

        #region Animation Events

        /// <summary>
        /// Animation event at the start of collecting: lowers the arrow hit collider to 1 unit and
        /// starts a timer read from the last mission's sampleCollectionDuration, or 7 s if it is
        /// absent.
        /// </summary>
        private void OnSampleCollectionStart()
        {
            arrowHitDetector.ColliderHeight = COLLIDER_HEIGHT_SITTING;
            animationState = ScientistAnimationState.Collecting;

            var missionSpecifics = GameManager.Instance.lastMission.MissionSpecifics;
            var collectionDuration = DEFAULT_COLLECTION_DURATION;

            if (missionSpecifics.ContainsKey("sampleCollectionDuration"))
                collectionDuration = Convert.ToSingle(missionSpecifics["sampleCollectionDuration"]);

            StartCoroutine(EndSampleCollection(collectionDuration));
        }

        /// <summary>
        /// Clearing Collect lets the animator play the rise, and the Rising stage lasts until
        /// OnSampleCollectionCompoundEnd.
        /// </summary>
        private void OnSampleCollectionEnd()
        {
            animationState = ScientistAnimationState.Rising;
            animator.SetBool("Collect", false);
        }

        /// <summary>
        /// Restores the standing collider and clears currentSample, so the next Update picks
        /// another sample or the final target.
        /// </summary>
        private void OnSampleCollectionCompoundEnd()
        {
            arrowHitDetector.ColliderHeight = COLLIDER_HEIGHT_NORMAL;
            state = ScientistState.Idling;
            animationState = ScientistAnimationState.Idling;
            currentSample = null;
        }

        /// <summary>
        /// Waits the collection time in scaled game seconds, then ends the collection.
        /// </summary>
        private IEnumerator EndSampleCollection(float waitDuration)
        {
            yield return new WaitForSeconds(waitDuration);

            OnSampleCollectionEnd();
        }

        #endregion
    }
}
