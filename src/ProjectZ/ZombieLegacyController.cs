using System.Collections;
using UnityEngine;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// A zombie's brain: its type and health, the target it walks to and attacks, and the arrows
    /// it takes. It is alive while its health is above zero and damaged once its health is below
    /// the health it started with. A mission sets the health of its kind of zombie. It goes after
    /// the nearest targetable human or safehouse, else the archer; once it reaches its target it
    /// strikes it every ATTACK_INTERVAL seconds while the target stays targetable. A head shot
    /// kills it; any other hit takes the arrow's damage from its health. Each hit is sent with
    /// "OnZombieHit" (the part hit, the health left), a death with "ZombieDead".
    /// </summary>
    public class ZombieLegacyController : CharacterControllerBase
    {
        private const float ATTACK_INTERVAL = 1.5f;

        public ZombieType ZombieType { get; set; }

        public float InitialHealth { get; set; }

        public float Health { get; set; }

        public bool Alive
        {
            get { return Health > 0f; }
        }

        public bool Damaged
        {
            get { return Health < InitialHealth; }
        }

        public bool IsPaused
        {
            get { return Paused; }
        }

        private ZombieLegacyAnimationSystem animationSystem;
        private ZombieLegacyLocomotionController locomotion;
        private GameObject target;
        private bool attacking;
        private Vector3 positionBeforeArrowHitSim;

        protected override void Awake()
        {
            base.Awake();
            animationSystem = GetComponent<ZombieLegacyAnimationSystem>();
            locomotion = GetComponent<ZombieLegacyLocomotionController>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Messenger.AddListener<KillCamOptions>("KillCamArrowHit", OnKillCamArrowHit);
            Messenger.AddListener<BulletTimeConfig>("BulletTimeEnabled", OnBulletTimeEnabled);
            Messenger.AddListener<BulletTimeConfig>("BulletTimeDisabled", OnBulletTimeDisabled);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Messenger.RemoveListener<KillCamOptions>("KillCamArrowHit", OnKillCamArrowHit);
            Messenger.RemoveListener<BulletTimeConfig>("BulletTimeEnabled", OnBulletTimeEnabled);
            Messenger.RemoveListener<BulletTimeConfig>("BulletTimeDisabled", OnBulletTimeDisabled);
        }

        /// <summary>
        /// Bullet time slows the zombie's walk by its speed factor while it is on.
        /// </summary>
        private void OnBulletTimeEnabled(BulletTimeConfig config)
        {
            locomotion.speedMultiplier *= config.SpeedFactor;
        }

        private void OnBulletTimeDisabled(BulletTimeConfig config)
        {
            locomotion.speedMultiplier /= config.SpeedFactor;
        }

        /// <summary>
        /// Takes the health the mission gives this zombie's type; other types keep theirs.
        /// </summary>
        public void SetMission(Mission mission)
        {
            MissionZombieInfo zombieInfo = mission.ZombieInfos.Find(z => z.ZombieType.Equals(ZombieType));
            if (zombieInfo != null)
            {
                InitialHealth = zombieInfo.Health;
                Health = zombieInfo.Health;
            }
        }

        public override void Pause()
        {
            base.Pause();
            locomotion.enabled = false;
            animationSystem.AnimationSpeed = 0f;
        }

        public override void Resume()
        {
            base.Resume();
            locomotion.enabled = true;
            animationSystem.AnimationSpeed = 1f;
        }

        /// <summary>
        /// Set once the zombie walks on the spot, as the controls introduction holds zombies in
        /// place.
        /// </summary>
        public bool WalkingWithoutVelocity { get; private set; }

        public void WalkWithoutVelocity()
        {
            WalkingWithoutVelocity = true;
        }

        private void Update()
        {
            if (Paused || !Alive || attacking)
                return;

            if (!IsTargetable(target))
                target = FindTarget();

            bool walking = target != null && !WalkingWithoutVelocity;
            locomotion.Target = walking ? target.transform : null;
            animationSystem.Stop = WalkingWithoutVelocity;
            animationSystem.Speed = walking ? locomotion.speed * locomotion.speedMultiplier : 0f;

            if (walking && locomotion.Arrived)
                ReachedTarget(target);
        }

        /// <summary>
        /// Sent by a target the zombie has come up to: it stops and attacks it.
        /// </summary>
        public void ReachedTarget(GameObject reachedTarget)
        {
            if (!Alive || attacking || !IsTargetable(reachedTarget))
                return;

            target = reachedTarget;
            attacking = true;
            locomotion.Target = null;
            animationSystem.Speed = 0f;
            animationSystem.Attack = true;
            target.SendMessage("ZombieAttackStarted", SendMessageOptions.DontRequireReceiver);
            StartCoroutine(AttackTarget());
        }

        private IEnumerator AttackTarget()
        {
            while (Alive && IsTargetable(target))
            {
                yield return new WaitForSeconds(ATTACK_INTERVAL);

                if (!Paused && Alive && IsTargetable(target))
                    target.SendMessage("Hit", gameObject, SendMessageOptions.DontRequireReceiver);
            }

            attacking = false;
            animationSystem.Attack = false;
            if (target)
                target.SendMessage("ZombieAttackEnded", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// True when the hit kills this zombie: a head shot, or damage up to its health.
        /// </summary>
        public bool IsFatal(ZombieHitInfo hit)
        {
            return hit.damagedPart == ZombiePart.Head || hit.damage >= Health;
        }

        public void Hit(ZombieHitInfo hit)
        {
            if (!Alive)
                return;

            bool fatal = IsFatal(hit);
            Health = fatal ? 0f : Health - hit.damage;
            Messenger.Broadcast<Transform, float, ZombiePart>("OnZombieHit", HitPart(hit.damagedPart), Health, hit.damagedPart);

            if (!fatal)
            {
                animationSystem.HitTrigger = true;
                return;
            }

            StopAllCoroutines();
            attacking = false;
            locomotion.Target = null;
            animationSystem.DieTrigger = true;
            Messenger.Broadcast<GameObject, ZombieType, ZombiePart>("ZombieDead", gameObject, ZombieType, hit.damagedPart);
        }

        /// <summary>
        /// The zombie's child that took the hit: the first of its hit parts of that kind.
        /// </summary>
        private Transform HitPart(ZombiePart part)
        {
            foreach (ZombieHitDetector detector in GetComponentsInChildren<ZombieHitDetector>())
            {
                if (detector.part == part)
                    return detector.transform;
            }
            return transform.GetChild(0);
        }

        private void OnKillCamArrowHit(KillCamOptions options)
        {
            if (options.simResult.Zombie == gameObject)
                Hit(options.simResult.DamageInfo);
        }

        #region arrow hit simulation

        /// <summary>
        /// The simulation walks the zombie on as it would walk while the arrow flies, and puts it
        /// back where it was at the end.
        /// </summary>
        public void BeginArrowHitSim()
        {
            positionBeforeArrowHitSim = transform.position;
        }

        public void StepArrowHitSim(float dt)
        {
            if (!Paused && Alive && !attacking && locomotion.enabled)
                transform.position += locomotion.Step(dt);
        }

        /// <summary>
        /// True when the point lies in one of the zombie's hit parts; the head wins where parts
        /// overlap.
        /// </summary>
        public bool CheckCollision(Vector3 rayOrigin, out ZombiePart part)
        {
            part = ZombiePart.None;
            bool hit = false;
            foreach (ZombieHitDetector detector in GetComponentsInChildren<ZombieHitDetector>())
            {
                Collider partCollider = detector.GetComponent<Collider>();
                if (partCollider != null && partCollider.bounds.Contains(rayOrigin))
                {
                    hit = true;
                    if (detector.part == ZombiePart.Head)
                    {
                        part = ZombiePart.Head;
                        break;
                    }
                }
            }
            return hit;
        }

        public void EndArrowHitSim()
        {
            transform.position = positionBeforeArrowHitSim;
        }

        #endregion

        private static bool IsTargetable(GameObject candidate)
        {
            if (!candidate)
                return false;
            IZombieTargetable targetable = candidate.GetComponent<IZombieTargetable>();
            return targetable == null || targetable.Targetable;
        }

        /// <summary>
        /// The nearest targetable human or safehouse; the archer when there is none.
        /// </summary>
        private GameObject FindTarget()
        {
            GameObject nearest = null;
            foreach (MonoBehaviour behaviour in FindObjectsOfType(typeof(MonoBehaviour)))
            {
                IZombieTargetable targetable = behaviour as IZombieTargetable;
                if (targetable == null || !targetable.Targetable)
                    continue;
                if (nearest == null || Vector3.Distance(transform.position, targetable.TargetObject.transform.position) < Vector3.Distance(transform.position, nearest.transform.position))
                    nearest = targetable.TargetObject;
            }
            return nearest ?? GameObject.FindGameObjectWithTag(Tags.Player);
        }
    }
}
