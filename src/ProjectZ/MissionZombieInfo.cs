/*
 * Per-mission zombie entry parsed from JSON, holding type, count and starting health. Health has a
 * public setter because Mission applies series overrides after parsing.
 */
using System;
using System.Collections;

namespace Cynora.ProjectZ
{
    public class MissionZombieInfo
    {
        public MissionZombieInfo(Hashtable data)
        {
            Init(data);
        }

        public ZombieType ZombieType { get; private set; }

        public uint Count { get; private set; }

        public float Health { get; set; }

        private void Init(Hashtable data)
        {
            ZombieType = ZombieType.GetZombieType(data["zombieId"] as string);
            Count = Convert.ToUInt32(data["count"]);
            Health = Convert.ToSingle(data["health"]);
        }
    }
}
