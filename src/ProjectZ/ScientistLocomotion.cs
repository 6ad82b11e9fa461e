/*
 * Feeds the scientist's animator Speed, AngularSpeed and Direction parameters from a desired speed
 * and a turn angle in degrees, with damping that depends on the current animator state.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class ScientistLocomotion
    {
        private Animator animator;
        private float previousAngularSpeed;

        public float speedDampTime = 0.1f;
        public float angularSpeedDampTime = 0.25f;
        public float directionResponseTime = 0.2f;

        public ScientistLocomotion(Animator animator)
        {
            this.animator = animator;
        }

        private static readonly int SPEED_PARAM = Animator.StringToHash("Speed");
        private static readonly int ANGULAR_SPEED_PARAM = Animator.StringToHash("AngularSpeed");
        private static readonly int DIRECTION_PARAM = Animator.StringToHash("Direction");
        private static readonly int LOCOMOTION_IDLE = Animator.StringToHash("Locomotion.Idle");
        private static readonly int LOCOMOTION_MOVE = Animator.StringToHash("Locomotion.Move");

        public void Update(float speed, float direction)
        {
            var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
            var inTransition = animator.IsInTransition(0);

            var isIdle = stateInfo.fullPathHash == LOCOMOTION_IDLE;
            var isMoving = stateInfo.fullPathHash == LOCOMOTION_MOVE;

            // Speed snaps with no damping while in Idle, so movement starts at once; in other
            // states it eases over speedDampTime.
            var curSpeedDampTime = (isIdle) ? 0f : speedDampTime;
            var curAngularSpeedDampTime = (isMoving || inTransition) ? angularSpeedDampTime : 0f;
            // During a transition Direction gets a huge damp time, which all but freezes it until
            // the transition ends.
            var turnDampTime = (inTransition) ? 1000000 : 0;

            // A 45 degree turn over the 0.2 s response time gives 225 degrees per second.
            float angularSpeed = direction / directionResponseTime;

            animator.SetFloat(SPEED_PARAM, speed, curSpeedDampTime, Time.deltaTime);
            
            // roughen up the angular speed
            angularSpeed = Mathf.Lerp(previousAngularSpeed, angularSpeed, 0.3f);
            // Each call blends 30% toward the new value, so starting from 0 a value of 225 becomes
            // 67.5; the result is kept for the next call.
            previousAngularSpeed = angularSpeed;

            animator.SetFloat(ANGULAR_SPEED_PARAM, angularSpeed, curAngularSpeedDampTime, Time.deltaTime);
            animator.SetFloat(DIRECTION_PARAM, direction, turnDampTime, Time.deltaTime);
        }
    }
}
