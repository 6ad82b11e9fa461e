using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Drives a human's Speed, AngularSpeed and Direction animator parameters. Subclasses name the
	/// idle, turning and moving states of their animator.
	/// </summary>
	public abstract class AbstractLocomotion
	{
		private static readonly int SPEED_PARAM = Animator.StringToHash("Speed");
		private static readonly int ANGULAR_SPEED_PARAM = Animator.StringToHash("AngularSpeed");
		private static readonly int DIRECTION_PARAM = Animator.StringToHash("Direction");

		private const float SPEED_DAMP_TIME = 0.1f;
		private const float ANGULAR_SPEED_DAMP_TIME = 0.25f;
		private const float DIRECTION_RESPONSE_TIME = 0.2f;

		private Animator animator;
		private float previousAngularSpeed;

		protected AbstractLocomotion(Animator animator)
		{
			this.animator = animator;
		}

		protected abstract bool IsIdle(AnimatorStateInfo state);

		protected abstract bool IsTurning(AnimatorStateInfo state);

		protected abstract bool IsMoving(AnimatorStateInfo state);

		/// <summary>
		/// Speed in units per second; direction is the signed turn from forward in degrees. While
		/// turning on the spot or in a transition the direction is held.
		/// </summary>
		public void Update(float speed, float direction)
		{
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			bool inTransition = animator.IsInTransition(0);

			float angularSpeed = Mathf.Lerp(previousAngularSpeed, direction / DIRECTION_RESPONSE_TIME, 0.3f);
			previousAngularSpeed = angularSpeed;

			animator.SetFloat(SPEED_PARAM, speed, IsIdle(state) ? 0f : SPEED_DAMP_TIME, Time.deltaTime);
			animator.SetFloat(ANGULAR_SPEED_PARAM, angularSpeed, (IsMoving(state) || inTransition) ? ANGULAR_SPEED_DAMP_TIME : 0f, Time.deltaTime);
			animator.SetFloat(DIRECTION_PARAM, direction, (IsTurning(state) || inTransition) ? 1000000f : 0f, Time.deltaTime);
		}
	}
}
