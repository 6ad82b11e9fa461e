using System;
using System.Collections;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// How long a bought upgrade takes to arrive (Duration, in seconds) and what finishing it at
    /// once costs in gold: goldPerMinute for each minute left, a started minute counting whole.
    /// </summary>
    public class BuildData
    {
        private uint goldPerMinute;

        public BuildData(string upgradeId, Hashtable buildData)
        {
            Duration = Convert.ToInt32(buildData["duration"]);
            goldPerMinute = Convert.ToUInt32(buildData["goldPerMinute"]);
            SpeedupPurchaseable = new Purchaseable(new Hashtable { { "id", upgradeId + "-speedup" }, { "type", "consumable" } });
        }

        public int Duration { get; private set; }

        public Purchaseable SpeedupPurchaseable { get; private set; }

        public Cost GetDeprecatedSpeedupCost(TimeSpan timeLeft)
        {
            return new Cost(0, (uint)Math.Ceiling(timeLeft.TotalMinutes) * goldPerMinute, false, true);
        }
    }
}
