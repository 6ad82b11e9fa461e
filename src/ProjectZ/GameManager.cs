/*
 * Runs one mission from loading to teardown as a persistent singleton. PrepareMission resets
 * per-mission state and starts LoadMission. LoadMission loads the scene from an asset bundle,
 * spawns the archer, controls and spawn manager inactive, and assembles the quest. It ends on the
 * begin-mission screen for local play or with the matchmaking controller for online play.
 * StartPreparedMission then activates those objects and starts the quest. Outcome events,
 * messenger events and the public end calls lead into StopMission, mostly through one named
 * SignalMissionStop coroutine that each new event restarts with its own delay.
 */
using UnityEngine;
using System;
using System.Collections;
using Cynora.Assets.Behaviours;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;

using Wendy = Cynora.ProjectZ.BobTheBuilder.Wendy;

namespace Cynora.ProjectZ
{
	public class GameManager : UnityPersistentSingleton<GameManager>
	{
	    public Transform archerPrefab;
        public Transform controlsPrefab;
        public Transform zombieSpawnManager;

		/// <summary>
		/// Set by the outcome handlers during play and narrowed in StopMission by the objective
		/// check; once true, later target-death and out-of-arrows events are ignored.
		/// </summary>
		public bool isMissionSuccessful { get; private set; }

		public Mission lastMission;
        public QuestSessionTimer sessionTimer;
		public AudioClip gamePlayClipNonLoop;
        public AudioClip gamePlayClipLoop;

        public GameType gameType;
        /// <summary>
        /// True from the start of an online match until OpponentDone or StopMission; while true,
        /// end-of-session results wait a random 7 to 10 seconds instead of the fixed delay.
        /// </summary>
        public bool opponentPlaying;

        public MissionReward lastMissionReward;
        public MissionStats lastMissionStats;
        private QuestEndStatsCalculator questEndStatsCalculator;
		
		private GameObject archerInstance;
        private GameObject controlsInstance;
        private GameObject zombieSpawnManagerInstance;
		/// <summary>
		/// Looked up by name when the mission starts and destroyed in StopMission's teardown.
		/// </summary>
		private GameObject missionParent;
        private GameObject weatherEffects;
		
		/// <summary>
		/// Reset to None when a mission starts; the last reason recorded decides
		/// OnZombieSpawnsDone's result and whether StopMission counts a loss.
		/// </summary>
		private FailureReason failureReason;
        
        private UIRootController uiRoot;
		/// <summary>
		/// Guards StopMission's teardown, so a second call skips the destroy steps and only repeats
		/// the loss count and MissionEnded broadcast.
		/// </summary>
		private bool doneMissionSuccess;
		

        /// <summary>
        /// Reset only in PrepareMission; ShowRanOutOfArrowsScreen reads all five to choose between
        /// showing its screen and resuming.
        /// </summary>
        private bool isBaitKilled;
        private bool isSafehouseBreached;
        private bool isScientistKilled;
        private bool isSurvivorKilled;
        private bool isSupplyCollectorKilled;
		private bool isPaused;
        /// <summary>
        /// Created in SetupQuest during loading and set back to null in StopMission's teardown.
        /// </summary>
        private AbstractQuestAssembler questAssembler;
        private AbstractQuestOutcomeAnalyser questOutcomeAnalyser;

        private void Start()
        {
            // Both events can lead to the end of a mission; see OnZombieSpawnsDone and
            // OnOutOfArrows.
            Messenger.AddListener("ZombieSpawnsDone", OnZombieSpawnsDone);
            Messenger.AddListener("OutOfArrows", OnOutOfArrows);
        }

        /// <summary>
        /// Returns the loading coroutine so a caller can yield until the scene is loaded and its
        /// objects are spawned; StartPreparedMission uses the archer, quest assembler and spawn
        /// manager that loading creates, so it must come after.
        /// </summary>
        public Coroutine PrepareMission(Mission mission, GameType gameType)
        {
            this.gameType = gameType;

            sessionTimer = new QuestSessionTimer();
            lastMission = mission;
            lastMissionReward = new MissionReward(mission);
            lastMissionStats = new MissionStats();

            isBaitKilled = false;
            isSafehouseBreached = false;
            isScientistKilled = false;
            isSurvivorKilled = false;
            isSupplyCollectorKilled = false;

            if (uiRoot == null)
            {
                uiRoot = UIRootController.Instance;
            }

            // Trophy missions show the loading screen at once and are not charged energy; other
            // local missions spend their energy cost here, before loading, and online matches
            // spend none.
            if (mission.Series.Type == SeriesType.TrophySeries)
            {
                uiRoot.panLoadingScreen.gameObject.SetActive(true);
                uiRoot.panStatusBarScreen.gameObject.SetActive(false);
            }
            else if (gameType == GameType.Local)
            {
                EnergyManager.Instance.ConsumeEnergy(mission.Energy);
            }

            return StartCoroutine(LoadMission(mission));
        }

        public void StartPreparedMission()
        {
            isPaused = false;
            doneMissionSuccess = false;
            isMissionSuccessful = false;
            failureReason = FailureReason.None;

            // Looked up at start rather than during loading, so it is the object from the loaded
            // scene.
            missionParent = GameObject.Find("Mission Parent");

            archerInstance.SetActive(true);

			questAssembler.BeginQuest();

            zombieSpawnManagerInstance.SetActive(true);
            zombieSpawnManagerInstance.GetComponent<ZombieSpawnManager>().StartMission(lastMission);

            archerInstance.GetComponent<ArcherController>().DelayedReadyBow();

			// The scene camera switched on in DoneLoading for the pre-mission view is turned off
			// once play begins.
			GameObject sceneCamera = PrepareSceneCamera();
			sceneCamera.SetActive(false);

			AudioManager.Instance.SetAudioPosition(archerInstance.transform.position);
			Messenger.Broadcast("MissionStarted", new MissionStartEventArgs(lastMission, gameType == GameType.Online));

            if (gameType == GameType.Online)
            {
                opponentPlaying = true;
            }

			// Collects end-of-quest stats from the outcome analyser; StopMission stops it and
			// passes its QuestEndStats in MissionEnded.
			questEndStatsCalculator = new QuestEndStatsCalculator (questOutcomeAnalyser);
			questEndStatsCalculator.Begin ();
        }

        /// <summary>
        /// Records an out-of-arrows failure and schedules StopMission after 0.1 seconds, replacing
        /// any stop already pending.
        /// </summary>
        public void GiveUpMission()
        {
            isMissionSuccessful = false;
            failureReason = FailureReason.OutOfArrows;
            // StopCoroutine with a string only stops coroutines started by name, which is why
            // every delayed stop uses the string overload of StartCoroutine.
            StopCoroutine("SignalMissionStop");
            StartCoroutine("SignalMissionStop", 0.1f);
        }

        public void StopMission()
        {
            AudioManager.Instance.Stop();

            if (!doneMissionSuccess)
            {
                // A success must still satisfy the objective against lastMissionStats; if it does
                // not and the mission ran no time calculation, the failure is GoalNotReached,
                // which the loss count below does not count.
                if (isMissionSuccessful)
                {
                    isMissionSuccessful &= lastMission.Objective.GetSatisfactionStatus(lastMissionStats);
                    if (!isMissionSuccessful && !lastMission.TimeCalculationRun)
                    {
                        failureReason = FailureReason.GoalNotReached;
                    }
                }

                // The archer was parented to its marker in InstantiateArcher, so this destroys the
                // marker together with the archer.
                Destroy(archerInstance.transform.parent.gameObject);

                Loadout.Instance.CurrentBow.DeactivateModel();
                
                // An arena match plays a city's hunt again; only a local mission moves its series on.
                if (gameType == GameType.Local)
                {
                    lastMission.SetSuccess(isMissionSuccessful);
                }
                
				RenderSettings.skybox = null;
				Destroy(missionParent);
				Destroy(controlsInstance);
				questAssembler.Disassemble();
				questAssembler = null;

				questOutcomeAnalyser.Cleanup();
				questOutcomeAnalyser = null;

                Destroy(zombieSpawnManagerInstance);

                Destroy(weatherEffects);
                weatherEffects = null;

                doneMissionSuccess = true;

                // The black background covers the view after the scene objects are destroyed;
                // local play moves on to the game-over screen, while online play only hides its
                // HUD.
                uiRoot.sprtBlackBg.gameObject.SetActive(true);
                

                if (gameType == GameType.Local)
                {
                    uiRoot.panHUDScreen.gameObject.SetActive(false);
                    uiRoot.panGameOverScreen.gameObject.SetActive(true);
                }
                else
                {
                    uiRoot.panHUDOnlineArenaScreen.gameObject.SetActive(false);
                }

				questEndStatsCalculator.Stop();
            }

            if (gameType == GameType.Online)
            {
                opponentPlaying = false;
            }

            isPaused = false;

            // One loss for any failure except GoalNotReached, none otherwise; for example a target
            // killed by an arrow counts 1, while a success or a missed goal counts 0.
            uint l_uiLossCount = 0;

            if (!isMissionSuccessful && (FailureReason.GoalNotReached != failureReason))
            {
                l_uiLossCount = 1;
            }

            MissionLossesTracker.Instance.UpdateLossCount(lastMission.Region, lastMission.Series.Type, lastMission.Number, l_uiLossCount);

            Messenger.Broadcast("MissionEnded", new MissionEndEventArgs(lastMission, isMissionSuccessful, failureReason, questEndStatsCalculator.QuestEndStats));
        }

        /// <summary>
        /// Broadcasts GamePaused only on the first call; repeated calls do nothing until ResumeGame
        /// clears the flag.
        /// </summary>
        public void PauseGame()
        {
			if (!isPaused)
			{
				Messenger.Broadcast("GamePaused");
				isPaused = true;
			}
        }

        public void ResumeGame()
        {
			isPaused = false;
            Messenger.Broadcast("GameResumed");
        }

        /// <summary>
        /// Unlike the other end paths, it cancels any pending delayed stop and ends the mission at
        /// once.
        /// </summary>
        public void QuitMission(bool connectionLost)
        {
            isMissionSuccessful = false;
            failureReason = connectionLost ? FailureReason.ConnectionLost : FailureReason.Quit;
            StopCoroutine("SignalMissionStop");
            StopMission();
        }

		IEnumerator LoadMission(Mission mission)
		{
			yield return new WaitForSeconds(2.0f);

            if (uiRoot == null)
            {
                uiRoot = UIRootController.Instance;
            }

            // Only local, non-trophy missions close the menu screens here; trophy missions already
            // switched to the loading screen in PrepareMission.
            if (mission.Series.Type != SeriesType.TrophySeries && gameType == GameType.Local)
            {
                uiRoot.panLevelSelectionScreen.gameObject.SetActive(false);
                uiRoot.panStatusBarScreen.gameObject.SetActive(false);
                uiRoot.panGameOverScreen.gameObject.SetActive(false);
                uiRoot.panTierSelectionScreen.gameObject.SetActive(false);
            }

			if (gameType == GameType.Local)
			{
				uiRoot.panLoadingScreen.gameObject.SetActive(true);
			}
			
			// Spawning waits for the scene load because InstantiateArcher and PrepareSceneCamera
			// look up objects in the loaded scene.
			yield return StartCoroutine(LoadLevel(mission));

            InstantiateArcher();
			SetupQuest(mission);
			InstantiateZombieSpawnManager(mission);

            weatherEffects = new GameObject("Weather Effects Controller", typeof (WeatherEffectsController));

            Debug.Log("DO NOT DELETE THIS -- " +
                      UnityPersistentSingleton<ZombiePoolManager>.Instance.AliveZombies.Count);

			Messenger.Broadcast("MissionPrepared", lastMission);

            // Not yielded, so LoadMission, and a caller waiting on PrepareMission's result,
            // finishes before the begin screen or matchmaking step.
            StartCoroutine(DoneLoading(0.5f));
		}

		IEnumerator LoadLevel(Mission mission)
		{
            // The bundle reference is held only until the scene load finishes.
            AssetBundleId assetBundleId = GetAssetBundleIdForMission(mission);
            IAssetBundleRef assetBundle = Wendy.Instance.GetAssetBundleRef(assetBundleId);
            yield return assetBundle.LoadSceneAsync(mission.Scene.Name);
            Wendy.Instance.ReleaseAssetBundleRef(assetBundle);
		}

        /// <summary>
        /// Chooses a bundle by region number and the first keyword found in the scene name, in the
        /// order checked; any other region or an unmatched name returns null. In region 3 a name
        /// such as "slum_dock" maps to City3SlumDock, because the slum branch excludes names
        /// containing "dock".
        /// </summary>
        AssetBundleId GetAssetBundleIdForMission(Mission mission)
        {
            AssetBundleId assetBundleId = null;
            if (mission.Region.Number == 1)
            {
                if (mission.Scene.Name.Contains("bait"))
                {                   
                    assetBundleId = AssetBundleId.City1Bait;
                }
                else if (mission.Scene.Name.Contains("safehouse"))
                {
                    assetBundleId = AssetBundleId.City1Safehouse;
                }
                else if (mission.Scene.Name.Contains("sample"))
                {
                    assetBundleId = AssetBundleId.City1SampleCollector;
                }
                else if (mission.Scene.Name.Contains("supply"))
                {
                    assetBundleId = AssetBundleId.City1SupplyCollector;
                }
                else if (mission.Scene.Name.Contains("survivor"))
                {
                    assetBundleId = AssetBundleId.City1Survivor;
                }
            }
            else if (mission.Region.Number == 2)
            {
                if (mission.Scene.Name.Contains("burger"))
                {
                    assetBundleId = AssetBundleId.City2Burger;
                }
                else if (mission.Scene.Name.Contains("computer"))
                {
                    assetBundleId = AssetBundleId.City2ComputerShop;
                }
                else if (mission.Scene.Name.Contains("container"))
                {
                    assetBundleId = AssetBundleId.City2Container;
                }
                else if (mission.Scene.Name.Contains("cross"))
                {
                    assetBundleId = AssetBundleId.City2CrossRoads;
                }
                else if (mission.Scene.Name.Contains("hotel"))
                {
                    assetBundleId = AssetBundleId.City2Hotel;
                }
            }
            else if (mission.Region.Number == 3)
            {
                if (mission.Scene.Name.Contains("building"))
                {
                    assetBundleId = AssetBundleId.City3BuildingTrio;
                }
                else if (mission.Scene.Name.Contains("cargo"))
                {
                    assetBundleId = AssetBundleId.City3CargoPort;
                }
                else if (mission.Scene.Name.Contains("slum") && !mission.Scene.Name.Contains("dock"))
                {
                    assetBundleId = AssetBundleId.City3Slum;
                }
                else if (mission.Scene.Name.Contains("dock"))
                {
                    assetBundleId = AssetBundleId.City3SlumDock;
                }
                else if (mission.Scene.Name.Contains("warehouse"))
                {
                    assetBundleId = AssetBundleId.City3Warehouse;
                }
            }
            return assetBundleId;
        }

        /// <summary>
        /// Activates the scene camera and places audio at it; local play then waits three more
        /// seconds before swapping the loading screen for the begin-mission screen, while online
        /// play hands the mission to the matchmaking screen.
        /// </summary>
        IEnumerator DoneLoading(float duration)
        {
			yield return new WaitForSeconds (duration);
			
			GameObject sceneCameraObject = PrepareSceneCamera();
			Vector3 sceneCameraPosition = sceneCameraObject.transform.position;

			AudioManager.Instance.SetAudioPosition(sceneCameraPosition);

            if (gameType == GameType.Local)
            {
                yield return new WaitForSeconds (3.0f);
			
                uiRoot.panLoadingScreen.gameObject.SetActive(false);

                uiRoot.panBeginMissionScreen.gameObject.SetActive(true);
            }
            else
            {
                UIOnlineArenaMatchMakingController matchMakingController =
                    UIRootController.Instance.panOnlineArenaMatchMakingScreen.
                        GetComponent<UIOnlineArenaMatchMakingController>();
                matchMakingController.SetMission(lastMission);
            }
		}

		private void InstantiateArcher()
		{
			// MissionSpecifics["markerParent"] holds a scene path; the archer spawns at the
			// ArcherMarker-tagged descendant found under it and takes that marker's orientation
			// config.
			string markerParentPath = lastMission.MissionSpecifics ["markerParent"] as string;
			GameObject archerMarkerParent = GameObject.Find(markerParentPath);

			Transform archerMarker = archerMarkerParent.transform.FindChildWithTagRecursively (Tags.ArcherMarker);

            archerInstance =
                ((Transform) Instantiate(archerPrefab, archerMarker.position, archerMarker.rotation)).gameObject;
            archerInstance.transform.parent = archerMarker;
            ArcherController archerController = archerInstance.GetComponent <ArcherController> ();
            archerController.SetConfig(archerMarker.GetComponent<ArcherConfig>().orientationConfig);
            // Kept inactive until StartPreparedMission.
            archerInstance.SetActive (false);

            controlsInstance = ((Transform) Instantiate(controlsPrefab, Vector3.zero, Quaternion.identity)).gameObject;
            // Every child control starts hidden.
            for (int i = 0; i < controlsInstance.transform.childCount; i++)
            {
                controlsInstance.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        void SetupQuest(Mission quest)
        {
            questAssembler = QuestAssemblerFactory.GetQuestAssembler(quest);
            questAssembler.Assemble();

            questOutcomeAnalyser = QuestOutcomeAnalyserFactory.GetQuestOutcomeAnalyser(quest);
            questOutcomeAnalyser.QuestSucceeded += HandleQuestOutcomeSucess;
			questOutcomeAnalyser.QuestFailed += HandleQuestOutcomeFailure;
            questOutcomeAnalyser.Setup();
        }

		void InstantiateZombieSpawnManager(Mission mission)
        {
            zombieSpawnManagerInstance = ((Transform) Instantiate(zombieSpawnManager, Vector3.zero, Quaternion.identity)).gameObject;

            zombieSpawnManagerInstance.SetActive(false);
			
        }

        /// <summary>
        /// Success here only means no failure was recorded; if a target already died, failureReason
        /// is set and the session ends as a failure. The stop waits 3 seconds, or a random 7 to 10
        /// seconds while an online opponent is still playing.
        /// </summary>
        void OnZombieSpawnsDone()
        {
            isMissionSuccessful = failureReason == FailureReason.None;
            StopCoroutine("SignalMissionStop");

            Messenger.Broadcast("PlayerSessionDone");

			float showResultDelay = 0.0f;

            if (gameType == GameType.Online && opponentPlaying)
            {
                showResultDelay = UnityEngine.Random.Range(7.0f, 10.0f);
            }
            else
            {
                showResultDelay = 3.0f;
            }

			StartCoroutine("SignalMissionStop", showResultDelay);
        }
		
		/// <summary>
		/// Ignored once the mission has succeeded. Local play pauses and shows the ran-out screen;
		/// online play gives up, then stretches the stop that GiveUpMission scheduled from 0.1 to 3
		/// seconds.
		/// </summary>
		void OnOutOfArrows()
		{
			if (isMissionSuccessful)
			{
				return;
			}

            if (gameType == GameType.Local)
            {
			    StartCoroutine("ShowRanOutOfArrowsScreen");
            }
            else
            {
                GiveUpMission();
                StopCoroutine("SignalMissionStop");
                StartCoroutine("SignalMissionStop", 3.0f);
            }
		}

        /// <summary>
        /// Same flow as OnZombieSpawnsDone, but it forces success and clears any earlier failure
        /// reason, and it waits 1 second when no online opponent is still playing.
        /// </summary>
        void HandleQuestOutcomeSucess()
        {
            isMissionSuccessful = true;
            failureReason = FailureReason.None;
            StopCoroutine("SignalMissionStop");
            Messenger.Broadcast("PlayerSessionDone");

            float showResultDelay = 0.0f;

            if (gameType == GameType.Online && opponentPlaying)
            {
                showResultDelay = UnityEngine.Random.Range(7.0f, 10.0f);
            }
            else
            {
                showResultDelay = 1.0f;
            }

            StartCoroutine("SignalMissionStop", showResultDelay);
        }

        /// <summary>
        /// Clears opponentPlaying and replaces any pending stop, including a random 7 to 10 second
        /// one, with a 1-second stop.
        /// </summary>
        public void OpponentDone()
        {
            opponentPlaying = false;
            StopCoroutine("SignalMissionStop");
            StartCoroutine("SignalMissionStop", 1.0f);
        }

        void HandleQuestOutcomeFailure(TargetDeathEventArgs e)
        {
			// A recorded success takes precedence over a later target death.
			if (isMissionSuccessful)
			{
				return;
			}
			
            isMissionSuccessful = false;
            // The target's death reason becomes the failure reason the game-over screen tells.
            failureReason = e.DeathReason == TargetDeathReason.KilledByArrow
                                ? FailureReason.TargetKilledByArrow
                                : FailureReason.TargetKilledByZombie;
            StopCoroutine("SignalMissionStop");
            StartCoroutine("SignalMissionStop", 1.0f);
        }

		/// <summary>
		/// Pauses first; if any target flag is still false it shows the ran-out screen with the
		/// zombies remaining, and otherwise it resumes straight away.
		/// </summary>
		IEnumerator ShowRanOutOfArrowsScreen()
		{
            PauseGame();
			if (!isSurvivorKilled || !isBaitKilled || !isScientistKilled || !isSafehouseBreached || !isSupplyCollectorKilled)
			{
                // Live pooled zombies plus those the spawn manager still has to spawn; for example
                // 4 alive and 6 left gives 10.
                int zombiesLeft = UnityPersistentSingleton<ZombiePoolManager>.Instance.AliveZombies.Count + zombieSpawnManagerInstance.GetComponent <ZombieSpawnManager>().ZombiesLeft;
                uiRoot.panRanOutOfArrowsScreen.GetComponent<UIRanOutOfArrowsController>().SetZombieCount(zombiesLeft);
				uiRoot.panRanOutOfArrowsScreen.gameObject.SetActive(true);
			}
            else
            {
                ResumeGame();
            }

			yield return new WaitForSeconds(0.5f);
		}

        IEnumerator SignalMissionStop(float duration)
        {
            yield return new WaitForSeconds(duration);
            StopMission();
        }

		/// <summary>
		/// With a "camera" entry, the child of "Cameras" with that name becomes the scene camera
		/// and every other child is deactivated; without one, the first child is used and the
		/// others keep their state.
		/// </summary>
		GameObject PrepareSceneCamera()
        {
            GameObject camerasObject = GameObject.Find("Cameras");
			GameObject sceneCamera = null;
			if (lastMission.MissionSpecifics.ContainsKey("camera"))
			{
				Transform cameraArraySrc = camerasObject.transform;
				String targetCameraName = lastMission.MissionSpecifics["camera"] as String;
				
				for (int i = 0; i < cameraArraySrc.childCount; ++i)
				{
					Transform currentCameraTransform = cameraArraySrc.GetChild(i);
					if (currentCameraTransform.name.Equals(targetCameraName))
					{
						sceneCamera = currentCameraTransform.gameObject;
					}
					else
					{
						currentCameraTransform.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				sceneCamera = camerasObject.transform.GetChild(0).gameObject;
			}
			
			sceneCamera.SetActive(true);

			return sceneCamera;
        }

		IEnumerator PlayGameplayMusicInLoop()
		{
			yield return new WaitForSeconds(0.5f);
			
			AudioManager audioManager = AudioManager.Instance;
			audioManager.SetAudioPosition(GameObject.FindGameObjectWithTag (Tags.ArcherMarker).transform.position);
			audioManager.PlayClip(gamePlayClipLoop, true);
		}

		/// <summary>
		/// Copies the zombie type, health and damaged flag from a zombie's legacy controller into a
		/// new end-of-quest record.
		/// </summary>
		QuestEndZombieStats ExtractSurvivingZombieInfo(GameObject zombieObj)
		{
			QuestEndZombieStats zombieInfo = new QuestEndZombieStats ();
            ZombieLegacyController zombieController = zombieObj.GetComponent<ZombieLegacyController> ();
			zombieInfo.ZombieType = zombieController.ZombieType;
			zombieInfo.Health = zombieController.Health;
			zombieInfo.Damaged = zombieController.Damaged;
			return zombieInfo;
		}
	}
}
