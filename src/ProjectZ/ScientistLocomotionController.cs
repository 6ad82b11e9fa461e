/*
 * Moves the scientist along a NavMeshAgent path with root-motion animation. The agent plans the
 * path, and a coroutine refreshes its destination to the target every 2 to 3 seconds. Update turns
 * the agent's desired velocity into a speed and turn angle for ScientistLocomotion, and
 * OnAnimatorMove feeds the animation's motion back as agent velocity and sets the rotation. Pause
 * disables the agent and stops the refresh, and Resume and SetTarget restart it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cynora.ProjectZ
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(NavMeshAgent))]
    public class ScientistLocomotionController : MonoBehaviour
    {
        protected Transform target;
        protected NavMeshAgent agent;
        protected Animator animator;
        protected ScientistLocomotion locomotion;
        private Transform myTransform;

        private bool paused;

        /// <summary>
        /// Distance to the target at which the agent is stopped; this is separate from the agent's
        /// own stoppingDistance, which AgentDone uses.
        /// </summary>
        public float stoppingDistance = 1.0f;

        private void OnEnable()
        {
            agent = GetComponent<NavMeshAgent>();
            // Rotation comes from the animator's root rotation in OnAnimatorMove instead of from
            // the agent.
            agent.updateRotation = false;
            agent.enabled = true;

            animator = GetComponent<Animator>();
            if (locomotion == null)
            {
                locomotion = new ScientistLocomotion(animator);
            }

            myTransform = GetComponent<Transform>();
        }

        // set the target
        // this will also update the destination of the navmesh agent
        public void SetTarget(Transform target)
        {
            this.target = target;

            agent.Resume();

            // The coroutine is started by name so it can be stopped by name, and stopping it first
            // keeps a single refresh loop running.
            StopCoroutine("UpdateDestination");
            StartCoroutine("UpdateDestination");
        }

        public void Pause()
        {
            paused = true;

            agent.Stop();
            agent.enabled = false;

            StopCoroutine("UpdateDestination");
        }

        public void Resume()
        {
            paused = false;
            agent.enabled = true;

            StopCoroutine("UpdateDestination");
            StartCoroutine("UpdateDestination");
        }

        private void Update()
        {
            if (paused)
                return;

            UpdateLocomotion();
        }

        private void OnAnimatorMove()
        {
            // update the velocity and rotation
            Vector3 velocity = animator.deltaPosition / Time.deltaTime;
            // Velocity comes from the animation's movement this frame, so the agent follows root
            // motion.
            agent.velocity = velocity;
            transform.rotation = animator.rootRotation;
        }

        // do not update the agent destination in update.
        // it is much more efficient to set a coroutine to update the agent
        // destination to an actor's target.
        private void UpdateLocomotion()
        {
            if (!target)
                return;

            if (Vector3.Distance(myTransform.position, target.position) <= stoppingDistance)
                agent.Stop();
            else
                agent.Resume();

            // Once the path's end is reached, speed and turn are sent as zero.
            if (AgentDone())
            {
                locomotion.Update(0, 0);
                return;
            }

            // get speed
            Vector3 localDesiredVelocity = Quaternion.Inverse(transform.rotation) * agent.desiredVelocity;

            // get angle to turn to
            float angle = Mathf.Atan2(localDesiredVelocity.x, localDesiredVelocity.z) * 180 / Mathf.PI;
                
            // A local desired velocity of (1, 0, 1) gives a 45 degree turn and a speed of about
            // 1.41.
            float speed = agent.desiredVelocity.magnitude;

            locomotion.Update(speed, angle);
        }

        /// <summary>
        /// Loops until stopped; while paused or without a target it only waits.
        /// </summary>
        private IEnumerator UpdateDestination()
        {
            while (true)
            {
                if (target && !paused)
                    agent.destination = target.position;

                // choose a duration between 2 and 3 seconds
                yield return new WaitForSeconds(2f + Random.value);
            }
        }

        private bool AgentDone()
        {
            return !agent.pathPending && AgentStopping();
        }

        // check if agent is stopping
        private bool AgentStopping()
        {
            return agent.remainingDistance <= agent.stoppingDistance;
        }

        private void OnDisable()
        {
            // Re-enabling runs OnEnable again, but the destination loop restarts only through
            // SetTarget or Resume.
            agent.enabled = false;
            StopAllCoroutines();
        }
    }
}
