using System;
using System.Collections;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// One upgrade level of a bow component, read from the bows' data: its price, its build time
    /// and what it adds to the bow's attributes (a missing attribute adds nothing).
    /// </summary>
    public class BowComponentUpgrade
    {
        public BowComponentUpgrade(string id, Hashtable upgradeData)
        {
            Purchaseable = new Purchaseable(new Hashtable { { "id", id }, { "type", "nonconsumable" } });
            Cost = Cost.CreateFromConfigData(upgradeData["cost"] as Hashtable);
            BuildData = new BuildData(id, upgradeData["build"] as Hashtable);
            PowerDelta = Convert.ToInt32(upgradeData["power"] ?? 0);
            StabilityDelta = Convert.ToSingle(upgradeData["stability"] ?? 0);
            BowSightDelta = Convert.ToInt32(upgradeData["bowSight"] ?? 0);
            CapacityDelta = Convert.ToInt32(upgradeData["capacity"] ?? 0);
        }

        public Purchaseable Purchaseable { get; private set; }

        public Cost Cost { get; private set; }

        public BuildData BuildData { get; private set; }

        public int PowerDelta { get; private set; }

        public float StabilityDelta { get; private set; }

        public int BowSightDelta { get; private set; }

        public int CapacityDelta { get; private set; }

        public bool PowerChanged { get { return PowerDelta != 0; } }

        public bool StabilityChanged { get { return StabilityDelta != 0; } }

        public bool BowSightChanged { get { return BowSightDelta != 0; } }

        public bool CapacityChanged { get { return CapacityDelta != 0; } }
    }
}
