/*
 * Result of ArrowController's hit prediction for one zombie: whether the arrow hits, the damage
 * details, and the trajectory time of the hit.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
	public struct ArrowHitSimResult
	{
		public ArrowHitSimResult(bool willHit, GameObject zombie, GameObject arrow, ZombieHitInfo damageInfo, float hitTime) : this()
		{
			this.WillHit = willHit;
			this.Zombie = zombie;
			this.Arrow = arrow;
			this.DamageInfo = damageInfo;
			this.HitTime = hitTime;
		}

		public bool WillHit { get; private set; }
		public GameObject Zombie { get; private set; }
		public GameObject Arrow { get; private set; }
		public ZombieHitInfo DamageInfo { get; private set; }

		public float HitTime { get; private set; }
	}
}
