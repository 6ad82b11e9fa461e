using System;
using System.Collections;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// A series-wide health for one zombie type in the missions whose Number is in MissionRange
    /// (both ends included), e.g. {"zombieId": "plumber-zombie", "missionRange": {"start": 1,
    /// "end": 5}, "health": 3}.
    /// </summary>
    public class OverriddenZombieInfo
    {
        public OverriddenZombieInfo(Hashtable data)
        {
            ZombieType = ZombieType.GetZombieType(data["zombieId"] as string);
            Hashtable range = data["missionRange"] as Hashtable;
            MissionRange = new IntRange(Convert.ToInt32(range["start"]), Convert.ToInt32(range["end"]));
            Health = Convert.ToSingle(data["health"]);
        }

        public IntRange MissionRange { get; private set; }

        public ZombieType ZombieType { get; private set; }

        public float Health { get; private set; }
    }
}
