/*
 * Tells the shared locomotion base which animator state the refugee is in, by comparing the
 * current state's full path hash with the Idle, Move and Turn On Spot states under Locomotion.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class RefugeeLocomotion : AbstractLocomotion
    {
        public RefugeeLocomotion(Animator animator)
            : base(animator)
        {
        }

        /// <summary>
        /// Full path hashes, so a state with the same short name elsewhere in the animator does not
        /// match.
        /// </summary>
        private static readonly int LOCOMOTION_IDLE = Animator.StringToHash("Locomotion.Idle");
        private static readonly int LOCOMOTION_MOVE = Animator.StringToHash("Locomotion.Move");
        private static readonly int LOCOMOTION_TURN_ON_SPOT = Animator.StringToHash("Locomotion.Turn On Spot");

        protected override bool IsIdle(AnimatorStateInfo state)
        {
            return state.fullPathHash == LOCOMOTION_IDLE;
        }

        protected override bool IsTurning(AnimatorStateInfo state)
        {
            return state.fullPathHash == LOCOMOTION_TURN_ON_SPOT;
        }

        protected override bool IsMoving(AnimatorStateInfo state)
        {
            return state.fullPathHash == LOCOMOTION_MOVE;
        }
    }
}
