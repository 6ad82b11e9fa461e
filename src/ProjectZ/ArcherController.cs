using System.Collections;
using Cynora.Behaviours;
using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// The archer placed at a mission's archer marker: how far it may turn there, the arrows it has
	/// left (a full quiver of the equipped bow to start with), and whether its bow is ready to draw.
	/// It draws while the shoot button is held, looking through the sight ("ArcherZoomStateChanged"),
	/// and releases an arrow when it is let go; an arrow
	/// whose simulated flight will kill a zombie is followed by the kill cam instead of flying
	/// by itself.
	/// </summary>
	public class ArcherController : CharacterControllerBase
	{
		private const float READY_BOW_DELAY = 1.0f;
		private const float KILL_CAM_SLOW_DOWN_FACTOR = 0.2f;
		private const float KILL_CAM_END_DELAY = 1.0f;

		public int arrowsLeft;
		public Transform arrowPrefab;

		private ArcherOrientationConfig orientationConfig;
		private ArcherState state = ArcherState.RELAXING;

		public bool BowReady { get; private set; }

		/// <summary>
		/// The archer starts with a full quiver of the equipped bow.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			arrowsLeft = Loadout.Instance.CurrentBow.Quiver.Capacity.Current;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Messenger.AddListener<KillCamOptions>("KillCamArrowHit", OnKillCamArrowHit);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			Messenger.RemoveListener<KillCamOptions>("KillCamArrowHit", OnKillCamArrowHit);
		}

		public void SetConfig(ArcherOrientationConfig config)
		{
			orientationConfig = config;
		}

		/// <summary>
		/// The bow gets ready once the mission has been shown for a moment.
		/// </summary>
		public void DelayedReadyBow()
		{
			BowReady = false;
			StartCoroutine(ReadyBow());
		}

		/// <summary>
		/// After arrows were added, the bow is ready again if there is one to shoot.
		/// </summary>
		public void ResetArcher()
		{
			BowReady = arrowsLeft > 0;
		}

		/// <summary>
		/// A draw under way is given up while the game is paused.
		/// </summary>
		public override void Pause()
		{
			base.Pause();
			if (state == ArcherState.DRAWING)
				SetState(ArcherState.RELAXING);
		}

		private IEnumerator ReadyBow()
		{
			yield return new WaitForSeconds(READY_BOW_DELAY);
			BowReady = arrowsLeft > 0;
		}

		private void Update()
		{
			if (Paused || !BowReady)
				return;

			bool shoot = CrossPlatformInput.GetButton("Shoot");
			if (shoot && state != ArcherState.DRAWING)
				SetState(ArcherState.DRAWING);
			else if (!shoot && state == ArcherState.DRAWING)
				Release();
		}

		/// <summary>
		/// The archer looks through the sight (zooms in) while drawing, and out again otherwise.
		/// </summary>
		private void SetState(ArcherState newState)
		{
			bool wasDrawing = state == ArcherState.DRAWING;
			state = newState;
			Messenger.Broadcast<ArcherState>("ArcherStateChanged", state);
			if (wasDrawing != (state == ArcherState.DRAWING))
				Messenger.Broadcast<bool>("ArcherZoomStateChanged", state == ArcherState.DRAWING);
		}

		private void Release()
		{
			SetState(ArcherState.RELEASING);

			Transform arrowObject = (Transform) Instantiate(arrowPrefab, transform.position, transform.rotation);
			ArrowController arrow = arrowObject.GetComponent<ArrowController>();
			arrowsLeft--;
			Messenger.Broadcast("ArrowReleased");

			// The simulation reads the arrow's pose before it is fired, and the kill cam flies the
			// arrow from that same pose.
			ArrowHitSimResult? firstHit = FirstHit(arrow);
			if (firstHit.HasValue && firstHit.Value.Zombie.GetComponent<ZombieLegacyController>().IsFatal(firstHit.Value.DamageInfo))
				Messenger.Broadcast<KillCamOptions>("KillCamStart", new KillCamOptions { slowDownFactor = KILL_CAM_SLOW_DOWN_FACTOR, simResult = firstHit.Value });
			else
				arrow.Fire();

			if (arrowsLeft <= 0)
			{
				BowReady = false;
				Messenger.Broadcast("OutOfArrows");
			}
		}

		/// <summary>
		/// The zombie the arrow's flight meets first, if any.
		/// </summary>
		private ArrowHitSimResult? FirstHit(ArrowController arrow)
		{
			ArrowHitSimResult? first = null;
			foreach (GameObject zombie in UnityPersistentSingleton<ZombiePoolManager>.Instance.AliveZombies)
			{
				ArrowHitSimResult result = arrow.RunArrowHitSimulation(zombie);
				if (result.WillHit && (!first.HasValue || result.HitTime < first.Value.HitTime))
					first = result;
			}
			return first;
		}

		private void OnKillCamArrowHit(KillCamOptions options)
		{
			StartCoroutine(EndKillCam(options));
		}

		private IEnumerator EndKillCam(KillCamOptions options)
		{
			yield return new WaitForSeconds(KILL_CAM_END_DELAY);
			Messenger.Broadcast<KillCamOptions>("KillCamEnd", options);
		}
	}
}
