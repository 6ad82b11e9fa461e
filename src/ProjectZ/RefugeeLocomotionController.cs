/*
 * Refugee locomotion controller that, after the base setup, plugs in a RefugeeLocomotion built
 * with the component's animator.
 */
using Cynora.Behaviours;
using UnityEngine;

namespace Cynora.ProjectZ
{
    [RequireComponent(typeof(NavMeshAgent))]
    [RequireComponent(typeof(Animator))]
    public class RefugeeLocomotionController : AbstractHumanLocomotionController
    {
        protected override void Awake()
        {
            base.Awake();

            locomotion = new RefugeeLocomotion(animator);
        }
    }
}
