using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// A human in a mission (bait, refugee, scientist): zombies go after it while it is
	/// targetable. A zombie's hit or an arrow (reported by its ArrowHitDetector) kills it once.
	/// </summary>
	public abstract class AbstractHumanController : CharacterControllerBase, IZombieTargetable
	{
		protected Animator animator;

		public bool Targetable { get; protected set; }

		public GameObject TargetObject { get { return gameObject; } }

		protected override void Awake()
		{
			base.Awake();
			animator = GetComponent<Animator>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Targetable = true;
		}

		protected virtual void Update()
		{
		}

		/// <summary>
		/// Dying makes the human untargetable, then runs OnDeath.
		/// </summary>
		protected virtual void Die(GameObject attacker, TargetDeathReason deathReason)
		{
			Targetable = false;
			OnDeath(attacker, deathReason);
		}

		protected virtual void OnDeath(GameObject attacker, TargetDeathReason deathReason)
		{
		}

		protected virtual void OnUnderZombieAttack()
		{
		}

		protected virtual void OnZombieAttackDone()
		{
		}

		#region messages

		// Sent by a zombie that starts or stops attacking this human.
		private void ZombieAttackStarted()
		{
			OnUnderZombieAttack();
		}

		private void ZombieAttackEnded()
		{
			OnZombieAttackDone();
		}

		// Sent by the attacking zombie when its blow lands.
		private void Hit(GameObject attacker)
		{
			if (Targetable)
				Die(attacker, TargetDeathReason.KilledByZombie);
		}

		private void HitByArrow(GameObject arrow)
		{
			if (Targetable)
				Die(arrow, TargetDeathReason.KilledByArrow);
		}

		#endregion
	}
}
