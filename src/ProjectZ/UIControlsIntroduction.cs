/*
 * Runs the first-use bow controls tutorial as a state machine over ControlsIntroState. Enabling
 * subscribes to zombie-death and arrow-release messages, finds the controls and shows the
 * look-around hint; Start then waits briefly and stops the walking of every zombie that is not
 * paused. A coarse look press during the arrow tutorial leads to LocateZombie after 0.5 s. There
 * Update sphere-casts from the camera to switch between the locate and aim hints, and a Shoot
 * press moves on to ShootAtZombie. Disabling reports the arrow count, unsubscribes and restores
 * the pause button.
 */
using UnityEngine;
using System.Collections;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// UI controls introduction.
	/// Purpose of this script is to intruduce bow controls to the player on first Bow use.
	/// </summary>
	public class UIControlsIntroduction : MonoBehaviour {

		const string achievementId = "ACHIEVEMENT_ID_PLACEHOLDER";

		public UIWidget wdtLookAroundInst;
		public UIWidget wdtShootInst;
		public UIWidget wdtLocateZombie;
		public UIWidget wdtAimInst;
		public UILabel lbLocateZombieInst;
		public UISprite sprtPauseButton;
		public UIWidget wdtFingerInst;

		private Camera mainCamera;
		/// <summary>
		/// Update acts only in LocateZombie, AimAtZombie and ShootAtZombie; the other states wait
		/// for input events or coroutines to change them.
		/// </summary>
		private ControlsIntroState controlsIntroState;
		private int zombieCount;
		/// <summary>
		/// Incremented through the ArrowReleased message and broadcast with TutorialCompleted on
		/// disable.
		/// </summary>
		private int arrowsUsed;
		private GameObject mobileControls;
		private CoarseControls coarseControls;

		enum ControlsIntroState
		{
			LookAroundZone,
			LocateZombie,
			AimZoneIntro,
			AimAtZombie,
			ShootAtZombie,
			LocateAnotherZombie,
			CancelFireAction,
			None
		}

		void OnEnable()
		{
			Messenger.AddListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);
			Messenger.AddListener("ArrowReleased", OnArrowReleased);
			// Needs an object tagged with Tags.Controls; its children are switched on once a live
			// zombie is in view.
			mobileControls = GameObject.FindGameObjectWithTag(Tags.Controls);
			coarseControls = FindObjectOfType<CoarseControls>();
			StartControlsIntroTutorial();
		}

		void Start()
		{
			// Camera.main is cached here, which is before the first Update that casts from it.
			mainCamera = Camera.main;
			StartCoroutine("PauseZombies");
		}

		private void StartControlsIntroTutorial()
		{
			// Resetting the state and the arrow count makes each enable restart the tutorial from
			// its first step.
			controlsIntroState = ControlsIntroState.LookAroundZone;
			arrowsUsed = 0;
			wdtLookAroundInst.gameObject.SetActive(true);
			wdtFingerInst.gameObject.SetActive(true);
			sprtPauseButton.gameObject.SetActive(false);
		}

		void Update()
		{
			switch(controlsIntroState)
			{
				case ControlsIntroState.LocateZombie:
					LocateZombieIntroduction();
					break;
				case ControlsIntroState.AimAtZombie:
					AimAtZombieIntroduction();
					break;
				case ControlsIntroState.ShootAtZombie:
					ShootAtZombieIntroduction();
					break;

			}
		}

		private void LocateZombieIntroduction()
		{
			GameObject[] zombies = GameObject.FindGameObjectsWithTag(Tags.Zombie);
			foreach(GameObject z in zombies)
			{
				z.GetComponent<CapsuleCollider>().isTrigger = false;//To avoid tweaking with the layer-mask
			}
			// A sphere of radius 3 along the camera's forward direction counts near misses as
			// looking at a zombie; the colliders were made solid just above so that the cast hits
			// them.
			RaycastHit[] hits = Physics.SphereCastAll(mainCamera.transform.position, 3, mainCamera.transform.forward);
			bool hasZombie = false;
			foreach(RaycastHit hit in hits)
			{
				if(hit.collider.transform.tag.Equals(Tags.Zombie))
				{
					ZombieLegacyController zombieController = hit.collider.transform.GetComponent<ZombieLegacyController>();
					// Only a living zombie counts, and every tagged collider hit is expected to
					// carry a ZombieLegacyController.
					if(zombieController.Alive)
					{
						wdtLocateZombie.gameObject.SetActive(false);
						wdtAimInst.gameObject.SetActive(true);
						if(GetZombieCount() > 1)
						{
							coarseControls.ShowJoystick = true;
						}
						// Every child of the controls object is enabled, so the full control set
						// appears once a live zombie is in view.
						for(int i = 0; i < mobileControls.transform.childCount; i++)
						{
							mobileControls.transform.GetChild(i).gameObject.SetActive(true);
						}
						coarseControls.ShowJoystick = true;
						hasZombie = true;
						// The first live zombie found is enough.
						break;
					}
				}
			}
			// Looking away again brings back the locate hint and hides the joystick, because this
			// check repeats every frame.
			if(!hasZombie)
			{
				wdtAimInst.gameObject.SetActive(false);
				wdtLocateZombie.gameObject.SetActive(true);
				coarseControls.ShowJoystick = false;
			}
			// Shoot only advances when the locate hint is hidden, meaning a live zombie was in
			// view this frame. The colliders then go back to triggers and the state jumps straight
			// to ShootAtZombie.
			if(CrossPlatformInput.GetButton("Shoot") && !wdtLocateZombie.gameObject.activeSelf)
			{
				wdtAimInst.gameObject.SetActive(false);
				foreach(GameObject z in zombies)
				{
					z.GetComponent<CapsuleCollider>().isTrigger = true;//To avoid tweaking with the layer-mask
				}
				controlsIntroState = ControlsIntroState.ShootAtZombie;
			}

		}

		private void AimAtZombieIntroduction()
		{
			if(CrossPlatformInput.GetButton("Shoot"))
			{
				// Unlike the locate step this is a thin ray, so the camera has to point right at a
				// zombie collider.
				RaycastHit[] hits = Physics.RaycastAll(mainCamera.transform.position, mainCamera.transform.forward);
				foreach(RaycastHit hit in hits)
				{
					if(hit.collider.transform.tag.Equals(Tags.Zombie))
					{
						controlsIntroState = ControlsIntroState.ShootAtZombie;
					}
				}
			}
		}

		private void ShootAtZombieIntroduction()
		{
			// The shoot hint stays visible only while Shoot is held.
			if(CrossPlatformInput.GetButton("Shoot"))
			{
				wdtShootInst.gameObject.SetActive(true);
			}
			else
			{
				wdtShootInst.gameObject.SetActive(false);
			}
		}

		private IEnumerator SetLocateZombieState(float time)
		{
			// The joystick is hidden and the text is set at once, and LocateZombie is entered 0.5
			// s later, so Update only starts casting after that delay.
			coarseControls.ShowJoystick = false;
			lbLocateZombieInst.text = Localization.Get(LocalizationKeys.LOCATE_ZOMBIE_KEY);
			yield return new WaitForSeconds(0.5f);
			controlsIntroState = ControlsIntroState.LocateZombie;
		}

		private void OnHorizontalSliderPressed()
		{
			if(controlsIntroState==ControlsIntroState.LookAroundZone)
			{
				wdtLookAroundInst.gameObject.SetActive(false);
				controlsIntroState = ControlsIntroState.LocateZombie;
			}
		}

		#region CoarseControl Look
		void OnCoarseLookPressed()
		{
			// Acts only while the tutorial manager is in ArrowTutorial and this tutorial is still
			// at its first step.
			if(UnityPersistentSingleton<TutorialManager>.Instance.CurrentTutorialState == TutorialState.ArrowTutorial 
			   && controlsIntroState==ControlsIntroState.LookAroundZone)
			{
				wdtLookAroundInst.gameObject.SetActive(false);
				wdtLocateZombie.gameObject.SetActive(true);
				// None keeps Update idle until SetLocateZombieState sets LocateZombie.
				controlsIntroState = ControlsIntroState.None;
				wdtFingerInst.gameObject.SetActive(false);
				StartCoroutine (SetLocateZombieState (3));
			}
		}
		#endregion
		private void OnHorizontalSliderReleased()
		{
			if(wdtAimInst.gameObject.activeSelf && GetZombieCount() > 1)
			{
			}
		}

		private void OnZombieDeath(GameObject zombie, ZombieType zombieType, ZombiePart damagedPart)
		{
			// Counts the living zombies when the message arrives; when exactly one is counted, the
			// locate step restarts with the text asking for another zombie.
			int zombieCount = GetZombieCount();
			if(zombieCount == 1)
			{
				StartCoroutine("SetLocateAnotherZombieState");
			}
		}

		private void OnFirstZombieKill(bool success)
		{
			if(success)
			{
				Debug.Log("First Zombie Kill");
			}
		}

		private void OnArrowReleased()
		{
			arrowsUsed++;
		}

		/// <summary>
		/// Counts only tagged zombies whose controller reports Alive; every tagged object needs a
		/// ZombieLegacyController.
		/// </summary>
		private int GetZombieCount()
		{
			int zombieCount = 0;
			GameObject[] zombies = GameObject.FindGameObjectsWithTag(Tags.Zombie);
			foreach(GameObject zombie in zombies)
			{
				if(zombie.GetComponent<ZombieLegacyController>().Alive)
				{
					zombieCount++;
				}
			}
			return zombieCount;
		}

		private IEnumerator PauseZombies()
		{
			// Waits 0.25 s after Start, then calls WalkWithoutVelocity on each tagged zombie that
			// is not already paused.
			yield return new WaitForSeconds(0.25f);
			GameObject[] zombies = GameObject.FindGameObjectsWithTag(Tags.Zombie);
			foreach(GameObject zombie in zombies)
			{
				if(!zombie.transform.GetComponent<ZombieLegacyController>().IsPaused)
				{
					zombie.transform.GetComponent<ZombieLegacyController>().WalkWithoutVelocity();
				}
			}
		}

		private IEnumerator SetLocateAnotherZombieState()
		{
			// Waits 0.5 s, then returns to LocateZombie with the other text and shows the locate
			// hint again.
			yield return new WaitForSeconds(0.5f);
			lbLocateZombieInst.text = Localization.Get(LocalizationKeys.LOCATE_ANOTHER_ZOMBIE_KEY);
			controlsIntroState = ControlsIntroState.LocateZombie;
			wdtLocateZombie.gameObject.SetActive(true);
		}

		void OnDisable()
		{
			// The arrow count is broadcast before the listeners are removed.
			Messenger.Broadcast<uint>("TutorialCompleted", (uint)arrowsUsed);
			Messenger.RemoveListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);
			Messenger.RemoveListener("ArrowReleased", OnArrowReleased);
			Loadout.Instance.CurrentBow = null;
			wdtShootInst.gameObject.SetActive(false);
			gameObject.GetComponent<UIControlsIntroduction>().enabled=false;
			sprtPauseButton.gameObject.SetActive(true);
		}
	}
}
