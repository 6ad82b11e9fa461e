using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Walks a human to a target with its NavMeshAgent, turning the agent's wish into animator
	/// parameters through the subclass's locomotion. The animation's root motion moves the human.
	/// </summary>
	[RequireComponent(typeof(NavMeshAgent))]
	[RequireComponent(typeof(Animator))]
	public abstract class AbstractHumanLocomotionController : MonoBehaviour
	{
		protected Animator animator;
		protected AbstractLocomotion locomotion;

		private NavMeshAgent agent;
		private Transform target;
		private bool paused;

		protected virtual void Awake()
		{
			agent = GetComponent<NavMeshAgent>();
			// Rotation comes from root motion in OnAnimatorMove.
			agent.updateRotation = false;
			animator = GetComponent<Animator>();
		}

		public void MoveTo(Transform target)
		{
			this.target = target;
			agent.destination = target.position;
			agent.Resume();
		}

		public void Pause()
		{
			paused = true;
			agent.Stop();
		}

		public void Resume()
		{
			paused = false;
			agent.Resume();
		}

		private void Update()
		{
			if (paused || target == null)
				return;

			// Once the agent has arrived, zero speed and direction let the animation settle
			// into idle.
			if (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
			{
				locomotion.Update(0, 0);
				return;
			}

			Vector3 localDesiredVelocity = Quaternion.Inverse(transform.rotation) * agent.desiredVelocity;
			float angle = Mathf.Atan2(localDesiredVelocity.x, localDesiredVelocity.z) * 180 / Mathf.PI;
			locomotion.Update(agent.desiredVelocity.magnitude, angle);
		}

		private void OnAnimatorMove()
		{
			agent.velocity = animator.deltaPosition / Time.deltaTime;
			transform.rotation = animator.rootRotation;
		}
	}
}
