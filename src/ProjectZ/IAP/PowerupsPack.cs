/*
 * Catalogue entry for a bundle of bullet-time, fatal-arrow and radar powerups, read from a
 * Hashtable when constructed.
 */
namespace Cynora.ProjectZ.IAP
{
    using Cynora.IAP;
    using System;
    using System.Collections;

    public class PowerupsPack : IAPItem
    {
        public PowerupsPack(Hashtable data)
            : base(data)
        {
            Initialize(data);
        }

        public uint BulletTimeUnits { get; private set; }

        public uint FatalArrowUnits { get; private set; }

        public uint RadarUnits { get; private set; }

        public bool Combo { get; private set; }

        /// <summary>
        /// Returns the powerup with the largest count, with ties going to BulletTime, then
        /// FatalArrow, then Radar. Example: 5, 5, 3 gives BulletTime, 0, 2, 2 gives FatalArrow, and
        /// all zeros give BulletTime.
        /// </summary>
        public PowerupType GetDominantPowerup()
        {
            uint greatestQty = 0;
            greatestQty = Math.Max(greatestQty, this.BulletTimeUnits);
            greatestQty = Math.Max(greatestQty, this.FatalArrowUnits);
            greatestQty = Math.Max(greatestQty, this.RadarUnits);

            if (this.BulletTimeUnits == greatestQty)
            {
                return PowerupType.BulletTime;
            }
            else if (this.FatalArrowUnits == greatestQty)
            {
                return PowerupType.FatalArrow;
            }
            else
            {
                return PowerupType.Radar;
            }
        }

        private void Initialize(Hashtable data)
        {
            // Missing counts default to 0. Convert.ToUInt32 throws OverflowException on a negative
            // value.
            this.BulletTimeUnits = Convert.ToUInt32((data.ContainsKey("bulletTimeUnits") ?
                data["bulletTimeUnits"] : 0u));
            this.FatalArrowUnits = Convert.ToUInt32((data.ContainsKey("fatalArrowUnits") ?
                data["fatalArrowUnits"] : 0u));
            this.RadarUnits = Convert.ToUInt32((data.ContainsKey("radarUnits") ?
                data["radarUnits"] : 0u));

            // An absent combo key converts from null to false.
            this.Combo = Convert.ToBoolean(data["combo"]);
        }
    }
}
