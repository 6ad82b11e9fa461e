/*
 * Handles one arrow. It predicts whether and when the arrow will hit a given zombie, fires it with
 * physics, and replays the predicted flight in slowed time for the kill cam. RunArrowHitSimulation
 * and KillCamFlight build the same trajectory from GetReleasePosition and GetReleaseVelocity at
 * fixedDeltaTime steps. This means the replay reaches the hit at the HitTime the simulation
 * recorded. The kill-cam handlers act only when the broadcast's simResult.Arrow is this object,
 * and setting Used to true destroys the arrow.
 */
using Cynora.Behaviours;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Cynora.ProjectZ
{
	[RequireComponent(typeof(ArrowDragSimulator))]
	public class ArrowController : MonoBehaviour
	{
		/// <summary>
		/// Fire pushes the rigidbody with a force of this size, while the prediction uses
		/// RELEASE_VELOCITY_MAGNITUDE directly as launch speed; the two values are set separately.
		/// </summary>
		const float RELEASE_FORCE_MAGNITUDE = 10000.0f;
		const float RELEASE_VELOCITY_MAGNITUDE = 100.0f;
		/// <summary>
		/// At a fixed step of 0.02 s, 500 steps cover 10 seconds of flight.
		/// </summary>
		const int ARROW_HIT_SIMULATION_NO_OF_STEPS = 500;
		const int ARROW_POSITION_FINER_INTERPOLATION_STEPS = 10;

		bool used = false;
		/// <summary>
		/// Added to the local Euler angles before forward is read; a negative x rotation pitches
		/// the nose upward.
		/// </summary>
		public Vector3 releaseAngleCorrection = new Vector3(-1.7f, 0, 0);
		public Material killCamMaterial;
		public float killCamRotationSpeed = 5.0f;

		private bool usedKillCamMaterial = false;
		private bool adjustForSlowDown = true;

		void Awake()
		{
			AddMessengerListeners();
		}

		void Start()
		{
			Used = false;
		}

		public float Damage
		{
			// Read when a hit is found, so it reflects the bow power and the fatal-arrow powerup
			// at that moment; while that powerup is active, damage is infinite.
			get
			{
				float damage = Loadout.Instance.CurrentBow.Power.Current;

				FatalArrowManager fatalArrowManager = PowerupsManager.Instance.FatalArrowManager;
				if (fatalArrowManager.IsActive)
				{
					damage = float.PositiveInfinity;
				}

				return damage;
			}
		}

		public bool Used
		{
			get
			{
				return used;
			}
			// Assigning true destroys the GameObject; Start assigns false, which only resets the
			// flag.
			set
			{
				used = value;

				if (used)
				{
					Destroy(gameObject);
				}
			}
		}

		public Vector3 GetReleasePosition()
		{
			return transform.position;
		}

		/// <summary>
		/// Rotates the transform just long enough to read the corrected forward and then restores
		/// the old angles. For example, forward (0,0,1) with a -1.7° pitch gives about (0, 2.97,
		/// 99.96).
		/// </summary>
		public Vector3 GetReleaseVelocity()
		{
			// Apply angle correction for upwards momentum
			Vector3 oldAngles = transform.localEulerAngles, newAngles;
			newAngles = oldAngles;
			newAngles += releaseAngleCorrection;

			transform.localEulerAngles = newAngles;

			Vector3 initialVelocity = transform.forward;

			transform.localEulerAngles = oldAngles;

			return initialVelocity * RELEASE_VELOCITY_MAGNITUDE;
		}

		public ArrowHitSimResult RunArrowHitSimulation(GameObject zombie)
		{
			bool willHit = false;
			ZombieHitInfo damageInfo = new ZombieHitInfo();
			float hitTime = 0.0f;

			float predictionTimeStep = Time.fixedDeltaTime;

			Vector3 releasePosition = GetReleasePosition();
			Vector3 releaseVelocity = GetReleaseVelocity();
			
			IEnumerable<TrajectoryPoint> trajectory = GenerateArrowTrajectory(releasePosition, releaseVelocity, Physics.gravity, predictionTimeStep, ARROW_HIT_SIMULATION_NO_OF_STEPS);

			Vector3 lastPosition = Vector3.zero;

			IEnumerator<TrajectoryPoint> trajectoryEnum = trajectory.GetEnumerator();
			// The first point is used only as the start of the first segment.
			trajectoryEnum.MoveNext();
			lastPosition = trajectoryEnum.Current.position;

			ZombieLegacyController zombieController = zombie.GetComponent<ZombieLegacyController>();
			zombieController.BeginArrowHitSim();

			Transform zombieTransform = zombie.transform;
			
			while (trajectoryEnum.MoveNext())
			{
				TrajectoryPoint currentPoint = trajectoryEnum.Current;

				Vector3 currentPosition = currentPoint.position;
				Vector3 stepDirection = currentPosition - lastPosition;
				stepDirection.Normalize();
				
				// The zombie advances one time step per trajectory step, so its predicted pose
				// matches the arrow's time.
				zombieController.StepArrowHitSim(predictionTimeStep);

				Vector3 zombieAbsPos = zombieTransform.position;
				// Manhattan distance in the horizontal plane, ignoring height. An arrow at (1,5,2)
				// and a zombie at (0,0,0) give 3, which still triggers the fine probe.
				float zombieArrowDist = Mathf.Abs(lastPosition.x - zombieAbsPos.x) + Mathf.Abs(lastPosition.z - zombieAbsPos.z);

				if (zombieArrowDist <= 3)
				{
					for (float s = 0.0f; s <= 1.0f; s += (1.0f / ARROW_POSITION_FINER_INTERPOLATION_STEPS))
					{
						Vector3 iterPosition = Vector3.Lerp(lastPosition, currentPosition, s);
						// Each probe point is pushed 1 unit ahead along the step direction.
						Vector3 rayOrigin = iterPosition + stepDirection * 1f;

						ZombiePart part = ZombiePart.None;

						if (zombieController.CheckCollision(rayOrigin, out part))
						{
							willHit = true;
							// Records the time of the segment's end point, not of the interpolated
							// sub-step.
							hitTime = currentPoint.time;

							damageInfo = new ZombieHitInfo()
							{
								damage = Damage,
								direction = stepDirection,
								damagedPart = part,
								point = rayOrigin
							};
							// Leaves only the inner loop; the willHit check below ends the outer
							// one.
							break;
						}
					}
				}

				lastPosition = currentPosition;

				if (willHit)
					break;
			}

			// Runs whether or not a hit was found, closing the zombie's simulation that
			// BeginArrowHitSim opened.
			zombieController.EndArrowHitSim();

			return new ArrowHitSimResult(willHit, zombie, this.gameObject, damageInfo, hitTime);
		}

		/// <summary>
		/// Produces points lazily in closed form: start + n·dt·v + (n²+n)/2·dt²·g. This equals n
		/// steps in which velocity gains g·dt before each move; for n = 1 it is start + dt·v +
		/// dt²·g. The time tag is (n+1)·dt.
		/// </summary>
		IEnumerable<TrajectoryPoint> GenerateArrowTrajectory(Vector3 startingPosition, Vector3 initialVelocity, Vector3 gravity, float timeStep, int noOfSteps)
		{
			Vector3 stepVelocity = timeStep * initialVelocity;
			Vector3 stepGravity = timeStep * timeStep * gravity;

			float time = 0.0f;
			Vector3 lastPosition = startingPosition;

			for (int n = 0; n < noOfSteps; ++n)
			{
				time += timeStep;
				Vector3 position = startingPosition + n * stepVelocity + (n * n + n) * stepGravity / 2;
				Vector3 velocity = (position - lastPosition) / timeStep;

				yield return new TrajectoryPoint() { time = time, position = position, velocity = velocity };
			}
		}

		/// <summary>
		/// Applies the same angle correction as GetReleaseVelocity but keeps it, hands the arrow to
		/// the rigidbody, and schedules destruction after 5 seconds. ArrowDragSimulator then keeps
		/// the arrow aligned with its velocity.
		/// </summary>
		public void Fire()
		{
			// Apply angle correction for upwards momentum
			Vector3 oldAngles = transform.localEulerAngles, newAngles;
			newAngles = oldAngles;
			newAngles += releaseAngleCorrection;

			transform.localEulerAngles = newAngles;

			Rigidbody rigidbody = GetComponent<Rigidbody>();
			rigidbody.isKinematic = false;

			Vector3 throwDirection = transform.forward;

			rigidbody.AddForce(throwDirection * RELEASE_FORCE_MAGNITUDE);

			GetComponent<TrailRenderer>().enabled = true;

			Destroy(gameObject, 5f);

			GetComponent<ArrowDragSimulator>().enabled = true;
		}
		
		void OnDestroy()
		{
			RemoveMessengerListeners();

			// Only arrows that took the kill-cam material destroy the renderer's material here.
			if (usedKillCamMaterial)
			{
				DestroyImmediate(GetComponent<Renderer>().material);
			}
		}

		private void DisableUnityPhysics()
		{
			GetComponent<Collider>().enabled = false;
			GetComponent<Rigidbody>().isKinematic = true;
		}

		private void OnKillCamStart(KillCamOptions killCamOptions)
		{
			if (killCamOptions.simResult.Arrow != gameObject)
				return;

			GetComponent<Renderer>().material = killCamMaterial;
			usedKillCamMaterial = true;

			// The coroutine writes the position directly, so the collider and the rigidbody
			// simulation are switched off first.
			DisableUnityPhysics();
			StartCoroutine(KillCamFlight(killCamOptions));
		}

		private void OnKillCamEnd(KillCamOptions options)
		{
			if (options.simResult.Arrow != gameObject)
				return;

			this.adjustForSlowDown = false;
		}

		/// <summary>
		/// Replays the predicted path in slowed time. slowedTime starts at 0.01, and each frame it
		/// gains the real delta times speedFactor, while speedFactor rises by 0.001 per frame up to
		/// 1. With slowDownFactor 0.1 and 0.016 s frames, the first advance is 0.0016 s. After
		/// OnKillCamEnd, slowedTime gains the unscaled delta.
		/// </summary>
		private IEnumerator KillCamFlight(KillCamOptions killCamOptions)
		{
			float predictionTimeStep = Time.fixedDeltaTime;

			Vector3 releasePosition = GetReleasePosition();
			Vector3 releaseVelocity = GetReleaseVelocity();

			IEnumerable<TrajectoryPoint> trajectory = GenerateArrowTrajectory(releasePosition, releaseVelocity, Physics.gravity, predictionTimeStep, ARROW_HIT_SIMULATION_NO_OF_STEPS);

			IEnumerator<TrajectoryPoint> trajectoryEnum = trajectory.GetEnumerator();

			trajectoryEnum.MoveNext();
			TrajectoryPoint currentTrajectoryPoint = trajectoryEnum.Current;
			
			trajectoryEnum.MoveNext();
			TrajectoryPoint nextTrajectoryPoint = trajectoryEnum.Current;
		
			float slowedTime = 0.01f;
			float previousTime = Time.time;
			
			float speedFactor = killCamOptions.slowDownFactor;

			while (true)
			{
				yield return new WaitForEndOfFrame();
 
				float deltaTime = Time.time - previousTime;
				// Frames in which Time.time has not moved, as during timeScale 0, are skipped.
				if (Mathf.Approximately(deltaTime, 0.0f))
				{
					continue;
				}

				previousTime = Time.time;

				float adjustedDeltaTime = deltaTime * speedFactor;

				speedFactor = Mathf.Clamp01(speedFactor + 0.001f);
				slowedTime += adjustForSlowDown ? adjustedDeltaTime : deltaTime;

				// Move iterator forward for proper trajectory segment
				// Before the first sample the arrow stays at it, as InverseLerp clamps below.
				while (slowedTime > nextTrajectoryPoint.time)
				{
					currentTrajectoryPoint = nextTrajectoryPoint;

					trajectoryEnum.MoveNext();
					nextTrajectoryPoint = trajectoryEnum.Current;
				}

				// Fraction of the current segment reached by slowedTime, clamped to the range 0 to
				// 1.
				float t = Mathf.InverseLerp(currentTrajectoryPoint.time, nextTrajectoryPoint.time, slowedTime);
				Vector3 position = Vector3.Lerp(currentTrajectoryPoint.position, nextTrajectoryPoint.position, t);
				transform.position = position;

				// The roll is killCamRotationSpeed turns per second of scaled time; 5 × 360 ×
				// 0.0016 gives 2.88° for that frame.
				transform.Rotate(0, 0, killCamRotationSpeed * 360 * adjustedDeltaTime);

				// The replay ends when it reaches the simulated hit time. It announces the hit and
				// removes the arrow.
				if (slowedTime >= killCamOptions.simResult.HitTime)
				{
					Messenger.Broadcast<KillCamOptions>("KillCamArrowHit", killCamOptions);
					Destroy(this.gameObject);
					yield break;
				}
			}
		}

		/// <summary>
		/// After the delay, hides every Renderer on this GameObject.
		/// </summary>
		IEnumerator TriggerInvisible(float duration)
		{
			yield return new WaitForSeconds(duration);

			foreach(Renderer renderer in GetComponents<Renderer>())
			{
				renderer.enabled = false;
			}
		}

		private void AddMessengerListeners()
		{
			Messenger.AddListener<KillCamOptions>("KillCamStart", OnKillCamStart);
			Messenger.AddListener<KillCamOptions>("KillCamEnd", OnKillCamEnd);
		}


		private void RemoveMessengerListeners()
		{
			Messenger.RemoveListener<KillCamOptions>("KillCamStart", OnKillCamStart);
			Messenger.RemoveListener<KillCamOptions>("KillCamEnd", OnKillCamEnd);
		}
	}
}
