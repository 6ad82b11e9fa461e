/*
 * Parses a mission's zombie spawn plan from JSON. Each location entry lists spawn events, and each
 * event lists zombie types with counts plus a time offset. Disabled events are logged and dropped
 * while the location is parsed, so SpawnEvents holds only enabled ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cynora.ProjectZ
{
    public class MissionSpawnEventZombieInfo
    {
        public MissionSpawnEventZombieInfo(Hashtable data)
        {
            Init(data);
        }

        public ZombieType ZombieType { get; private set; }

        public uint Count { get; private set; }

        private void Init(Hashtable data)
        {
            ZombieType = ZombieType.GetZombieType(data["zombieId"] as string);
            // A missing count yields null, which Convert turns into 0.
            Count = Convert.ToUInt32(data["count"]);
        }
    }

    public class MissionSpawnEvent
    {
        public MissionSpawnEvent(Hashtable data)
        {
            Init(data);
        }

        public bool Enabled { get; private set; }

        public List<MissionSpawnEventZombieInfo> ZombieSpawns { get; private set; }

        public float SpawnTimeOffset { get; private set; }

        private void Init(Hashtable data)
        {
            Enabled = Convert.ToBoolean(data["enabled"]);
            ZombieSpawns = new List<MissionSpawnEventZombieInfo>();
            // A missing "zombies" array makes the foreach throw, and this happens even for
            // disabled events.
            foreach (object zombieSpawn in data["zombies"] as ArrayList)
            {
                ZombieSpawns.Add(new MissionSpawnEventZombieInfo(zombieSpawn as Hashtable));
            }
            SpawnTimeOffset = Convert.ToSingle(data["spawnTimeOffset"]);
        }
    }

    public class MissionLocationSpawnInfo
    {
        public MissionLocationSpawnInfo(Hashtable data)
        {
            Init(data);
        }

        public string LocationId { get; private set; }

        public List<MissionSpawnEvent> SpawnEvents { get; private set; }

        private void Init(Hashtable data)
        {
            LocationId = data["locationId"] as string;
            SpawnEvents = new List<MissionSpawnEvent>();
            foreach (object spawnEvent in data["spawnEvents"] as ArrayList)
            {
                // The event is fully parsed before Enabled is checked, so disabled events still
                // need well-formed data.
                MissionSpawnEvent missionSpawnEvent = new MissionSpawnEvent(spawnEvent as Hashtable);
                if (missionSpawnEvent.Enabled)
                {
                    SpawnEvents.Add(missionSpawnEvent);
                }
                else
                {
                    UnityEngine.Debug.Log("Ignoring disabled spawn event");
                }
            }
        }
    }
}
