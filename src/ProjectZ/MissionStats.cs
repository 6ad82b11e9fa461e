/*
 * Counts headshots and kills per zombie type from "ZombieDead" messages. Every registered type
 * starts at zero, and counting runs from construction until the next "MissionEnded" message, when
 * the object unsubscribes. HeadshotCount and KillCount re-sum their dictionaries on every read.
 */
using System.Collections.Generic;
using Cynora.Types;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class MissionStats
    {
        public MissionStats()
        {
            Headshots = new Dictionary<ZombieType, uint>();
            Kills = new Dictionary<ZombieType, uint>();
            foreach (ZombieType zombieType in ZombieType.GetAllZombieTypes())
            {
                Headshots[zombieType] = 0u;
                Kills[zombieType] = 0u;
            }
            // Subscribing in the constructor means counting starts at creation, not at the start
            // message, whose handler does nothing.
            Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
            Messenger.AddListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);
        }

        public uint HeadshotCount
        {
            get
            {
                uint count = 0u;
                foreach (KeyValuePair<ZombieType, uint> entry in Headshots)
                {
                    count += entry.Value;
                }
                return count;
            }
        }

        public uint KillCount
        {
            get
            {
                uint count = 0u;
                foreach (KeyValuePair<ZombieType, uint> entry in Kills)
                {
                    count += entry.Value;
                }
                return count;
            }
        }

        public Dictionary<ZombieType, uint> Headshots { get; protected set; }

        public Dictionary<ZombieType, uint> Kills { get; protected set; }

        private void OnMissionStart(MissionStartEventArgs e)
        {
        }

        private void OnMissionEnd(MissionEndEventArgs e)
        {
            // Unsubscribes on any mission end without checking which mission ended.
            Messenger.RemoveListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
            Messenger.RemoveListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
            Messenger.RemoveListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);
        }

        private void OnZombieDeath(GameObject zombie, ZombieType zombieType, ZombiePart damagedPart)
        {
            if (damagedPart == ZombiePart.Head)
            {
                // The increment needs the type to be seeded already; a type outside
                // GetAllZombieTypes throws KeyNotFoundException.
                Headshots[zombieType]++;
            }
            // A headshot kill raises both counters.
            Kills[zombieType]++;
        }
    }
}
