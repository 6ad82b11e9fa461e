/*
 * Keeps per-region counts of mission losses for the hunting and trophy series in a persistent
 * key-value store. The single instance loads any saved counts for every region on first access.
 * UpdateLossCount adds to one mission's count and then rewrites every tracked series to the store.
 * GetLossCountStringForAnalytics returns one series as text. Counts are stored as a
 * separator-joined string in which position n holds the losses of mission n+1, so serialization
 * needs an entry for every mission number from 1 up to the highest.
 */
using System;
using System.Collections.Generic;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
    public class MissionLossesTracker
    {
        /// <summary>
        /// Delimiter between counts in the stored string; DeserializeLosses splits on its
        /// characters.
        /// </summary>
        const string SEPARATOR = "|";

        IPersistentStore persistentStore;
        /// <summary>
        /// Region Id, then series, then mission number (starting at 1) to loss count.
        /// </summary>
        Dictionary<string, Dictionary<SeriesType, Dictionary<uint, uint>>> allLosses = new Dictionary<string, Dictionary<SeriesType, Dictionary<uint, uint>>>();

        /// <summary>
        /// Loads saved data during construction, so RegionManager.Instance must already return
        /// regions when Instance is first read.
        /// </summary>
        MissionLossesTracker ()
        {
            persistentStore = PersistentStoreFactory.GetPersistentStore();
            Init();
        }

        static MissionLossesTracker instance = null;
        /// <summary>
        /// Created lazily, without locking, on the first read.
        /// </summary>
        public static MissionLossesTracker Instance {
            get {
                if (instance == null) {
                    instance = new MissionLossesTracker();
                }
                return instance;
            }
        }

        void Init ()
        {
            foreach (RegionData region in RegionManager.Instance.GetAllRegions()) {
                var isSeriesSupportingTracking = new List<SeriesType>();
                isSeriesSupportingTracking.Add(SeriesType.HuntingSeries);
                isSeriesSupportingTracking.Add(SeriesType.TrophySeries);

                // A series with no saved key is skipped and stays absent until UpdateLossCount
                // creates it.
                foreach (SeriesType series in isSeriesSupportingTracking) {
                    string key = BuildLossCountsKey(region, series);
                    if (persistentStore.HasKey(key)) {
                        string serialisedLosses = persistentStore.GetString(key, string.Empty);
                        SetSeriesLosses(region, series, DeserializeLosses(serialisedLosses));
                    }
                }
            }
        }

        public void UpdateLossCount (RegionData region, SeriesType series, uint missionNumber, uint increment = 1)
        {
            // Other series are ignored and nothing is persisted.
            if ( !(series.Equals(SeriesType.HuntingSeries) || series.Equals(SeriesType.TrophySeries)) ) {
                return;
            }

            if ( !allLosses.ContainsKey(region.Id) ) {
                allLosses[region.Id] = new Dictionary<SeriesType, Dictionary<uint, uint>>();
            }
            Dictionary<SeriesType, Dictionary<uint, uint>> regionalLosses = allLosses[region.Id];

            if ( !regionalLosses.ContainsKey(series) ) {
                regionalLosses[series] = new Dictionary<uint, uint>();
            }
            Dictionary<uint, uint> seriesLosses = regionalLosses[series];

            // Fills every lower mission with 0 so SerializeLosses can index each number up to the
            // highest; from empty, mission 3 gives {1:0, 2:0, 3:1}. A missionNumber of 0 leaves no
            // entry, so the read below throws KeyNotFoundException.
            if ( !seriesLosses.ContainsKey(missionNumber) ) {
                for (uint i = 1; i <= missionNumber; i++) {
                    if ( !seriesLosses.ContainsKey(i) ) {
                        seriesLosses[i] = 0;
                    }
                }
            }

            seriesLosses[missionNumber] += increment;
            // Rewrites every region and series held, not only the one just changed.
            Persist();
        }

        public string GetLossCountStringForAnalytics(RegionData region, SeriesType series)
        {
            if ( allLosses.ContainsKey(region.Id) && allLosses[region.Id].ContainsKey(series) ) {
                return SerializeLosses(allLosses[region.Id][series]);
            }
            return string.Empty;
        }

        void SetSeriesLosses (RegionData region, SeriesType series, Dictionary<uint, uint> seriesLosses)
        {
            if ( !allLosses.ContainsKey(region.Id) ) {
                allLosses[region.Id] = new Dictionary<SeriesType, Dictionary<uint, uint>>();
            }
            Dictionary<SeriesType, Dictionary<uint, uint>> regionalLosses = allLosses[region.Id];
            regionalLosses[series] = seriesLosses;
        }

        void Persist ()
        {
            foreach (KeyValuePair<string, Dictionary<SeriesType, Dictionary<uint, uint>>> kv in allLosses) {

                foreach (KeyValuePair<SeriesType, Dictionary<uint, uint>> lossesKV in kv.Value) {
                    // The region is looked up again from its stored Id so the key can be rebuilt.
                    RegionData region = RegionManager.Instance.GetRegion(kv.Key);

                    string key = BuildLossCountsKey(region, lossesKV.Key);
                    string value = SerializeLosses(lossesKV.Value);
                    persistentStore.SetString(key, value);
                }

            }

            persistentStore.Save();
        }

        string BuildLossCountsKey (RegionData region, SeriesType series)
        {
            // The runtime type name is part of the key, so renaming the class leaves earlier saved
            // values unfound.
            return string.Join(".", new string[] { GetType().Name, region.Id, series.ToString() });
        }

        string SerializeLosses (Dictionary<uint, uint> seriesLossCounts)
        {
            // {1:2, 2:0, 3:1} becomes "2|0|1", and an empty dictionary gives an empty string.
            uint maxMissionNumberPlayed = 0;
            foreach (KeyValuePair<uint, uint> kv in seriesLossCounts) {
                maxMissionNumberPlayed = Math.Max(maxMissionNumberPlayed, kv.Key);
            }

            var lossValueCollection = new List<string>();

            for (uint i = 1; i <= maxMissionNumberPlayed; i++) {
                lossValueCollection.Add(seriesLossCounts[i].ToString());
            }

            return string.Join(SEPARATOR, lossValueCollection.ToArray());
        }

        Dictionary<uint, uint> DeserializeLosses (string lossesStr)
        {
            var result = new Dictionary<uint, uint>();

            char[] separators = SEPARATOR.ToCharArray();
            // Empty entries are dropped, so "2||1" yields {1:2, 2:1}; a non-numeric entry makes
            // Convert.ToUInt32 throw.
            string[] allLosses = lossesStr.Split(separators, StringSplitOptions.RemoveEmptyEntries);

            for (uint i = 0; i < allLosses.Length; i++) {
                string val = allLosses[i];
                uint count = Convert.ToUInt32(val);
                result[i + 1] = count;
            }

            return result;
        }
    }   
}
