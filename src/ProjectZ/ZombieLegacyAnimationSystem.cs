/*
 * Drives a legacy Animation component as a state machine over ZombieAnimationState, using trigger
 * and flag fields that other components set. Each LateUpdate asks GetNextAnimation for a
 * transition. When the state changes, it plays the mapped clip for that state, then applies a
 * locomotion speed override for the first configured clip that is playing. The three triggers are
 * cleared when consumed, while the other flags stay until their owner changes them. A coroutine
 * keeps InTransition raised for the transition's duration, and crossfades get shorter or longer
 * under bullet time.
 */
using System;
using System.Collections;
using UnityEngine;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Names a clip and the locomotion speed to set while that clip is playing.
    /// </summary>
    [Serializable]
    public class LocomotionSpeedOverride {
        public string name;
        public float speed;
    }

    [RequireComponent(typeof(ZombieLegacyAnimationMappings))]
    [RequireComponent(typeof(Animation))]
    public class ZombieLegacyAnimationSystem : MonoBehaviour {

        public ZombieAnimationState CurrentState { get; protected set; }
        public ZombieAnimationState PreviousState { get; protected set; }

        public bool InTransition { get; protected set; }

        private const float DEFAULT_CROSSFADE_LENGTH = 0.5f;

        [HideInInspector]
        public float Speed;
        [HideInInspector]
        public float AngularSpeed;
        [HideInInspector]
        public float Direction;

        [HideInInspector]
        public bool HitTrigger;
        [HideInInspector]
        public bool DieTrigger;
        [HideInInspector]
        public bool Attack;
        [HideInInspector]
        public bool SitAttack;
        [HideInInspector]
        public bool Stop;
        [HideInInspector]
        public bool SitHitTrigger;
        [HideInInspector]
        public bool Idle;

        public LocomotionSpeedOverride[] speedOverrides; 

        protected Animation animation;
        protected ZombieLegacyAnimationMappings mappings;

        private float animationSpeed;

        private ZombieLegacyLocomotionController locomotionController;

        private Coroutine inTransitionCoroutine;

        /// <summary>
        /// The setter writes the speed to every state in the Animation, so all clips play at the
        /// same rate.
        /// </summary>
        public float AnimationSpeed {
            get {
                return animationSpeed;
            }

            set {
                animationSpeed = value;

                foreach (AnimationState state in animation) {

                    state.speed = value;
                }
            }
        }

        protected void Awake() {
            animation = GetComponent<Animation>();
            mappings = GetComponent<ZombieLegacyAnimationMappings>();
            locomotionController = GetComponent<ZombieLegacyLocomotionController>();

            CurrentState = PreviousState = ZombieAnimationState.LocomotionIdle;
            // The animation field must already be set here, because the setter iterates over it.
            AnimationSpeed = 1;
        }

        protected void LateUpdate() {
            ZombieLegacyAnimationTransition transition = GetNextAnimation ();
            // None means stay put. Re-entering the current state is skipped so its clip is not
            // restarted every frame.
            if (transition.NextState != ZombieAnimationState.None && transition.NextState != CurrentState) {
                TransitionToAnimationState (transition);
            }

            ApplySpeedOverride ();
        }

        protected ZombieLegacyAnimationTransition GetNextAnimation() {
            // Checks run in priority order: die, sit hit, hit, idle, then rules based on the
            // current state. Dying picks SitDie whenever the SitAttack flag is set.
            if (DieTrigger) {
                DieTrigger = false;

                ZombieAnimationState nextState =  SitAttack ? ZombieAnimationState.SitDie : ZombieAnimationState.Die;
                return new ZombieLegacyAnimationTransition(nextState, ZombieAnimationTransitionMode.CrossFade);
            }

            if (SitHitTrigger)
            {
                SitHitTrigger = false;

                return new ZombieLegacyAnimationTransition(ZombieAnimationState.SitHitRecoil, ZombieAnimationTransitionMode.CrossFade);
            }

            if (HitTrigger) {
                HitTrigger = false;

                return new ZombieLegacyAnimationTransition (ZombieAnimationState.HitRecoil, ZombieAnimationTransitionMode.CrossFade);
            }

            // Idle is not cleared, so while it is set, every frame requests LocomotionIdle.
            // LateUpdate drops the request once that is the current state.
            if (Idle) {
                return new ZombieLegacyAnimationTransition(ZombieAnimationState.LocomotionIdle);
            }

            // The current clip's normalized time is read only by the Sit rule below.
            float animationNormalizedTime = animation[mappings.GetAnimationName(CurrentState)].normalizedTime;

            // Stop is tested before Speed, so an idle zombie with both set goes to
            // LocomotionWalkWithoutSpeed.
            if (CurrentState == ZombieAnimationState.LocomotionIdle && Stop) {
                return new ZombieLegacyAnimationTransition(ZombieAnimationState.LocomotionWalkWithoutSpeed);
            }

            if (CurrentState == ZombieAnimationState.LocomotionIdle && Speed > 0.5f) {
                return new ZombieLegacyAnimationTransition (ZombieAnimationState.LocomotionMove);
            }

            if (CurrentState == ZombieAnimationState.LocomotionMove && SitAttack) {
                return new ZombieLegacyAnimationTransition (ZombieAnimationState.Sit);
            }

            if (CurrentState == ZombieAnimationState.LocomotionMove && Attack) {
                return new ZombieLegacyAnimationTransition (ZombieAnimationState.Attack);
            }

            if (CurrentState == ZombieAnimationState.HitRecoil && !Attack && !SitAttack) {
                // Queues locomotion after the recoil clip and keeps InTransition raised for 1.5
                // seconds.
                return new ZombieLegacyAnimationTransition (ZombieAnimationState.LocomotionMove, ZombieAnimationTransitionMode.CrossFadeQueued, 1.5f);
            }
                
            if (CurrentState == ZombieAnimationState.HitRecoil && Attack) {

                return new ZombieLegacyAnimationTransition (ZombieAnimationState.Attack);
            }

            if (CurrentState == ZombieAnimationState.HitRecoil && SitAttack) {
                return new ZombieLegacyAnimationTransition (ZombieAnimationState.Sit);
            }

            if (CurrentState == ZombieAnimationState.SitHitRecoil) {
                return new ZombieLegacyAnimationTransition (ZombieAnimationState.SitAttack, ZombieAnimationTransitionMode.CrossFadeQueued, 1.5f);
            }

            // Sit moves on to SitAttack once 70% of the sit clip has played.
            if (CurrentState == ZombieAnimationState.Sit && animationNormalizedTime >= 0.7f) {
                return new ZombieLegacyAnimationTransition (ZombieAnimationState.SitAttack);
            }

            return new ZombieLegacyAnimationTransition (ZombieAnimationState.None);
        }

        protected void TransitionToAnimationState(ZombieLegacyAnimationTransition transition) {
            // Stopping the previous timer keeps it from clearing InTransition in the middle of the
            // new transition.
            if (inTransitionCoroutine != null) {
                StopCoroutine (inTransitionCoroutine);
            }

            PreviousState = CurrentState;
            CurrentState = transition.NextState;

            // Going from idle to move clears InTransition at once without a timer.
            if (PreviousState == ZombieAnimationState.LocomotionIdle && CurrentState == ZombieAnimationState.LocomotionMove) {
                InTransition = false;
            } else {
                // Most transitions use the default duration of 0, so the coroutine clears the flag
                // again after a zero wait.
                inTransitionCoroutine = StartCoroutine(SetInTransitionForTime(transition.Duration));
            }

            PlayCurrentAnimation(transition.Mode);
        }

        protected void PlayCurrentAnimation(ZombieAnimationTransitionMode mode) {
            string animationName = mappings.GetAnimationName(CurrentState);
            float crossFadeLength = CalculateAnimationCrossFadeLength();

            if (mode == ZombieAnimationTransitionMode.Play) {
                animation.Play(animationName);
            } else if (mode == ZombieAnimationTransitionMode.CrossFade) {
                animation.CrossFade(animationName, crossFadeLength);
            } else if (mode == ZombieAnimationTransitionMode.CrossFadeQueued) {
                animation.CrossFadeQueued (animationName, crossFadeLength);
                // CrossFadeQueued plays through a new queued AnimationState, so the speed is
                // written again to cover it.
                AnimationSpeed = animationSpeed;
            }
        }

        private float CalculateAnimationCrossFadeLength() {
            float crossfadeLength = DEFAULT_CROSSFADE_LENGTH;

            // The default 0.5 is divided by the bullet-time speed factor. For example, a factor of
            // 0.25 gives 2, which Clamp01 then caps at 1.
            BulletTimeManager bulletTimemanager = UnityPersistentSingleton<PowerupsManager>.Instance.BulletTimeManager;
            if (bulletTimemanager.IsBulletTimeEnabled) {
                crossfadeLength /= bulletTimemanager.BulletTimeConfig.SpeedFactor;
            }

            crossfadeLength = Mathf.Clamp01(crossfadeLength);
            return crossfadeLength;
        }

        private IEnumerator SetInTransitionForTime(float duration) {
            InTransition = true;
            yield return new WaitForSeconds(duration);
            InTransition = false;
        } 

        private void ApplySpeedOverride() {
            if (speedOverrides == null) {
                return;
            }

            // The first override whose clip is playing sets the speed. If none is playing, the
            // locomotion speed is left as it was.
            foreach (LocomotionSpeedOverride speedOverride in speedOverrides) {
                if (animation.IsPlaying(speedOverride.name)) {
                    locomotionController.speed = speedOverride.speed;
                    return;
                }
            }
        }
    }

    public class ZombieLegacyAnimationTransition {
        public ZombieAnimationState NextState;
        public ZombieAnimationTransitionMode Mode;
        public float Duration;

        /// <summary>
        /// By default a transition crossfades and has zero InTransition duration.
        /// </summary>
        public ZombieLegacyAnimationTransition(ZombieAnimationState nextState, ZombieAnimationTransitionMode mode = ZombieAnimationTransitionMode.CrossFade, float duration = 0) {
            NextState = nextState;
            Mode = mode;
            Duration = duration;
        }
    }
}
