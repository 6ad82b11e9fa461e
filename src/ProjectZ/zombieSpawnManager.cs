/*
 * Spawns a mission's zombies on a schedule. StartMission flattens the mission's locations, spawn
 * events and zombie groups into timed entries and starts a pausable stopwatch. Each Update spawns
 * every entry whose time has passed at its named marker, parents the new zombies to "Mission
 * Parent", and drops the entry. When no entries and no living zombies remain, it broadcasts
 * spawn-done and mission-stop and disables itself. Update dereferences mission, so StartMission
 * must run before this component's first Update.
 */
using Cynora.Behaviours;
using Cynora.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Cynora.ProjectZ
{
    public class ZombieSpawnManager : MonoBehaviour
    {
        private List<SpawnScheduleEntry> spawnEntries = new List<SpawnScheduleEntry>();
        private Mission mission;

        private bool shouldSpawn = false;
        private Stopwatch spawnTimer = new Stopwatch();
         private GameObject parentMission;

        void Awake()
        {
            Messenger.AddListener("GamePaused", OnGamePause);
            Messenger.AddListener("GameResumed", OnGameResume);
        }

        public void StartMission(Mission mission)
        {
            this.mission = mission;

            parentMission = GameObject.Find("Mission Parent");

            UpdateSpawnSchedule();

            shouldSpawn = true;
            
            // Starts the spawn stopwatch; it is paused and resumed by the messages subscribed in
            // Awake.
            spawnTimer.Start(0.0f);
        }

        public void StopMission()
        {
            shouldSpawn = false;   
        }

        /// <summary>
        /// Counts pending entries, not zombies. For example, entries of 3 and 2 zombies give
        /// SpawnsLeft 2 and ZombiesLeft 5.
        /// </summary>
        public int SpawnsLeft
        {
            get
            {
                return spawnEntries.Count;
            }
        }

        public int ZombiesLeft
        {
            get
            {
                uint count = 0;
                spawnEntries.ForEach((SpawnScheduleEntry se) => count += se.zombieCount);
                // Convert.ToInt32 throws OverflowException if the sum exceeds int.MaxValue.
                return Convert.ToInt32(count);
            }
        }
        
        void Update()
        {
            // For these three mission types, a set TimeCalculationRun skips the whole Update,
            // including the end-of-mission check.
            if (mission.TimeCalculationRun)
            {
                if(mission.Type.Equals(MissionType.Scientist)
                    || mission.Type.Equals(MissionType.SupplyCollector)
                    || mission.Type.Equals(MissionType.Survivor))
                {
                    return;
                }
            }

            // The rest of this Update still runs once after disabling, but with an empty schedule
            // it spawns nothing.
            if (spawnEntries.Count == 0 && ZombiePoolManager.Instance.AliveZombies.Count == 0)
            {
                Messenger.Broadcast("ZombieSpawnsDone");
                Messenger.Broadcast("MissionStop");
                enabled = false;
            }
            // StopMission only halts spawning; the end check above keeps running.
            if (!shouldSpawn)
                return;

            float elapsedTime = spawnTimer.ElapsedTime;

            List<SpawnScheduleEntry> entriesToDelete = new List<SpawnScheduleEntry>();

            foreach (SpawnScheduleEntry entry in spawnEntries)
            {
                // Several entries can fire in one frame, and an entry with spawnTime 0 fires on
                // the first Update.
                if (entry.spawnTime <= elapsedTime)
                {
                    string parentMissionName = mission.MissionSpecifics["markerParent"] as string;
                    GameObject missionSpawnParent = GameObject.Find(parentMissionName);
                    Vector3 position = missionSpawnParent.transform.FindChildRecursively(entry.spawnLocationId).position;
                    Quaternion rotation = missionSpawnParent.transform.FindChildRecursively(entry.spawnLocationId).rotation;

                    for (uint i = 0; i < entry.zombieCount; i++)
                    {
                        GameObject zombieObj = ZombiePoolManager.Instance.SpawnZombie(entry.zombieType, position, rotation);

                        zombieObj.transform.parent = parentMission.transform;
                        zombieObj.GetComponent<ZombieLegacyController>().SetMission(mission);
                        Messenger.Broadcast<GameObject>("ZombieSpawned", zombieObj);
                    }

                    // Removal waits until after the loop, because removing from a List inside
                    // foreach throws InvalidOperationException.
                    entriesToDelete.Add(entry);
                }
            }

            foreach (SpawnScheduleEntry spawnEntry in entriesToDelete)
            {
                spawnEntries.Remove(spawnEntry);
            }
        }
            
        private void UpdateSpawnSchedule()
        {
            // Clearing first makes a restarted mission replace the schedule instead of appending
            // to it.
            spawnEntries.Clear();

            foreach (MissionLocationSpawnInfo spawnInfo in mission.SpawnLocationInfos)
            {
                string spawnLocation = spawnInfo.LocationId;

                foreach (MissionSpawnEvent spawnEvent in spawnInfo.SpawnEvents)
                {
                    float spawnTime = spawnEvent.SpawnTimeOffset;
                    
                    foreach (MissionSpawnEventZombieInfo zombieInfo in spawnEvent.ZombieSpawns)
                    {
						// One entry per zombie group. For example, an event at 10 s with 3
						// plumbers and 1 fat male gives two entries that both fire at 10 s.
						SpawnScheduleEntry entry = new SpawnScheduleEntry() 
						{ 
							spawnTime = spawnTime,
		                    spawnLocationId = spawnLocation,
		                    zombieType = zombieInfo.ZombieType, 
		                    zombieCount = zombieInfo.Count 
						};
                        spawnEntries.Add(entry);
                    }
                }
            }
        }
            
        void OnGamePause()
        {
            spawnTimer.Pause();
        }

        void OnGameResume()
        {
            spawnTimer.Resume();
        }

        /// <summary>
        /// Coroutine that pauses the given zombie after the delay.
        /// </summary>
        IEnumerator PauseZombieAfter(ZombieLegacyController zombie, float duration)
        {
            yield return new WaitForSeconds(duration);
            zombie.Pause();
        }

        private void OnDestroy()
        {
            // Removes exactly the handlers Awake added, so a destroyed manager no longer reacts to
            // pause messages.
            Messenger.RemoveListener("GamePaused", OnGamePause);
            Messenger.RemoveListener("GameResumed", OnGameResume);
        }
    }
}
