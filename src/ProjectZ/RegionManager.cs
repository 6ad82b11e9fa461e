using System.Collections;
using System.Collections.Generic;
using Cynora.Persistence;
using UnityEngine;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Lazily created singleton holding every region from Data/Regions/regions, in Number order.
    /// A region the player unlocked stays unlocked: the store keeps "&lt;region id&gt;_Unlocked".
    /// </summary>
    public class RegionManager
    {
        private const string REGIONS_FILE_PATH = "Data/Regions/regions";

        private static RegionManager instance;

        private List<RegionData> regions = new List<RegionData>();

        private RegionManager()
        {
            LoadRegions();
        }

        public static RegionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RegionManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// The shared list itself: index 0 is region number 1.
        /// </summary>
        public List<RegionData> GetAllRegions()
        {
            return regions;
        }

        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public RegionData GetRegion(string id)
        {
            return regions.Find(r => r.Id == id);
        }

        public RegionData GetFirstRegion()
        {
            return regions[0];
        }

        /// <summary>
        /// The unlocked region with the highest Number.
        /// </summary>
        public RegionData GetLastUnlockedRegion()
        {
            return regions.FindLast(r => !r.IsLocked);
        }

        public void UnlockRegion(string id)
        {
            RegionData region = GetRegion(id);
            IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
            store.SetBool(BuildKeyForUnlocked(region), true);
            store.Save();
            region.IsLocked = false;
        }

        /// <summary>
        /// Unlocks the region after the last unlocked one; nothing happens once the last region
        /// is unlocked.
        /// </summary>
        public void UnlockNextRegion()
        {
            int next = regions.IndexOf(GetLastUnlockedRegion()) + 1;
            if (next < regions.Count)
            {
                UnlockRegion(regions[next].Id);
            }
        }

        private void LoadRegions()
        {
            string regionsJson = Resources.Load<TextAsset>(REGIONS_FILE_PATH).text;
            IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
            foreach (Hashtable regionData in MiniJSON.jsonDecode(regionsJson) as ArrayList)
            {
                RegionData region = new RegionData(regionData);
                if (store.GetBool(BuildKeyForUnlocked(region), false))
                {
                    region.IsLocked = false;
                }
                regions.Add(region);
            }
            regions.Sort((a, b) => a.Number.CompareTo(b.Number));
        }

        private static string BuildKeyForUnlocked(RegionData region)
        {
            return region.Id + "_Unlocked";
        }
    }
}
