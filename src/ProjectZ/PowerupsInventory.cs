/*
 * Keeps a unit count per PowerupType in memory, loaded from the persistent store when Instance is
 * first read. Every Add or successful Remove changes one entry and then writes all entries back,
 * saving the store after each key. Keys take the form PowerupsInventory.<enum name>; counts are
 * uint in memory and stored as int.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Cynora.Persistence;
using Cynora.ProjectZ.IAP;

namespace Cynora.ProjectZ
{
    public class PowerupsInventory
    {
        /// <summary>
        /// Replaced by LoadInventory in the constructor, so this initial empty dictionary is never
        /// read.
        /// </summary>
        private Dictionary<PowerupType, uint> inventory = new Dictionary<PowerupType, uint>();

        private PowerupsInventory()
        {
            LoadInventory();
        }

        #region Singleton implementation

        private static PowerupsInventory instance = null;

        public static PowerupsInventory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PowerupsInventory();
                }
                return instance;
            }
        }

        #endregion

        public bool Has(PowerupType powerupType)
        {
            return Count(powerupType) != 0;
        }
        
        public uint Count(PowerupType powerupType)
        {
            // The indexer throws KeyNotFoundException for a missing key; LoadInventory adds every
            // defined enum value, so only undefined values can miss.
            return inventory[powerupType];
        }

        public void AddBulletTime(uint units)
        {
            Add(PowerupType.BulletTime, units);
        }
        
        public void AddFatal(uint units)
        {
            Add(PowerupType.FatalArrow, units);
        }

        public void AddRadar(uint units)
        {
            Add(PowerupType.Radar, units);
        }
        
        public void Add(PowerupsPack powerupsPack)
        {
            Add(PowerupType.BulletTime, powerupsPack.BulletTimeUnits);
            Add(PowerupType.FatalArrow, powerupsPack.FatalArrowUnits);
            Add(PowerupType.Radar, powerupsPack.RadarUnits);
        }

        private void Add(PowerupType powerupType, uint units)
        {
            // In C#'s default unchecked context, a sum above uint.MaxValue wraps around instead of
            // throwing.
            inventory[powerupType] += units;
            PersistInventory();
        }

        public bool Remove(PowerupType powerupType, uint units)
        {
            bool flag = false;
			// Removal is all or nothing: with 3 units, removing 5 returns false and changes
			// nothing, while removing 3 leaves 0 and persists.
			if (inventory [powerupType] >= units) {
				inventory[powerupType] -= units;
				PersistInventory();
				flag = true;
			}
            return flag;
        }

        private void LoadInventory()
        {
            inventory = new Dictionary<PowerupType, uint>();
            // Enum.GetValues lists every defined member, so each type gets an entry, 0 if never
            // stored.
            var powerupTypes = (PowerupType[])Enum.GetValues(typeof(PowerupType));
            foreach(var powerupType in powerupTypes)
            {
                inventory[powerupType] = LoadFromPersistenceLayer(powerupType);
            }
        }

        private void PersistInventory()
        {
            foreach(var inventoryEntry in inventory)
            {
                SaveIntoPersistenceLayer(inventoryEntry.Key, inventoryEntry.Value);
            }
        }

        private string BuildPersistenceLayerKey(PowerupType powerupType)
        {
            var name = Enum.GetName(typeof(PowerupType), powerupType);
            // For example, PowerupType.Radar becomes the key "PowerupsInventory.Radar".
            return string.Join(".", new string[] { "PowerupsInventory", name });
        }

        private uint LoadFromPersistenceLayer(PowerupType powerupType)
        {
            var key = BuildPersistenceLayerKey(powerupType);
            var persistentStore = PersistentStoreFactory.GetPersistentStore();
            // Convert.ToUInt32 throws OverflowException if the stored int is negative.
            return Convert.ToUInt32(persistentStore.GetInt(key, 0));
        }

        private void SaveIntoPersistenceLayer(PowerupType powerupType, uint value)
        {
            var key = BuildPersistenceLayerKey(powerupType);
            var persistentStore = PersistentStoreFactory.GetPersistentStore();
            // Convert.ToInt32 throws OverflowException for counts above int.MaxValue.
            persistentStore.SetInt(key, Convert.ToInt32(value));
            persistentStore.Save();
        }
    }
}
