/*
 * Catalogue entry for a time-limited bundle of cash, gold and powerups, filled from a Hashtable
 * when constructed.
 */
namespace Cynora.ProjectZ.IAP
{
    using Cynora.IAP;
    using System;
    using System.Collections;

    public class LimitedDurationPack : IAPItem
    {
        public LimitedDurationPack(Hashtable data)
            : base(data)
        {
            Initialize(data);
        }

        public string Id { get; private set; }

        public uint CashUnits { get; private set; }

        public uint GoldUnits { get; private set; }

        public uint BulletTimeUnits { get; private set; }

        public uint FatalUnits { get; private set; }

        public uint RadarUnits { get; private set; }

        public TimeSpan LimitDuration { get; private set; }

        private void Initialize(Hashtable data)
        {
            Id = data["id"] as string;
            // Convert.ToInt32 of a missing key's null gives 0. The cast to uint makes a negative
            // value wrap, so -1 becomes 4294967295.
            GoldUnits = (uint)Convert.ToInt32(data["goldUnits"]);
            CashUnits = (uint)Convert.ToInt32(data["cashUnits"]);
            // Powerup counts are optional and default to 0 when their key is absent.
            BulletTimeUnits = data.ContainsKey("bulletTimeUnits") ? (uint)Convert.ToInt32(data["bulletTimeUnits"]) : 0;
            RadarUnits = data.ContainsKey("radarUnits") ? (uint)Convert.ToInt32(data["radarUnits"]) : 0;
            FatalUnits = data.ContainsKey("fatalArrowUnits") ? (uint)Convert.ToInt32(data["fatalArrowUnits"]) : 0;
            // limitDuration is in seconds, so 86400 gives one day. An absent key yields a zero
            // duration.
            LimitDuration = TimeSpan.FromSeconds(Convert.ToDouble(data["limitDuration"]));
        }
    }
}
