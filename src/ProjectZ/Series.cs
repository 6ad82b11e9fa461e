using System;
using System.Collections;
using System.Collections.Generic;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// A region's series of missions, built from its entry in the region data. Subclasses call
    /// Init from their constructors, then load their missions from files under seriesPath.
    /// </summary>
    public abstract class Series
    {
        /// <summary>
        /// Resources folder of the series' mission files, ending with a separator.
        /// </summary>
        protected string seriesPath;

        public RegionData Region { get; protected set; }

        public string Id { get; protected set; }

        public string Name { get; protected set; }

        public SeriesType Type { get; protected set; }

        public bool HasProgressBar { get; protected set; }

        /// <summary>
        /// Empty when the data has no "overriddenZombieInfos", never null: Mission reads it while
        /// it is built.
        /// </summary>
        public IEnumerable<OverriddenZombieInfo> OverriddenZombieInfos { get; protected set; }

        public abstract void OnMissionStart();

        public abstract Mission GetNextMission();

        public abstract void OnMissionEnd(bool isMissionSuccessful, Mission mission);

        /// <summary>
        /// An unknown "type" name makes Enum.Parse throw.
        /// </summary>
        protected virtual void Init(Hashtable seriesData, RegionData region, string seriesPath)
        {
            Region = region;
            this.seriesPath = seriesPath;
            Id = seriesData["id"] as string;
            Name = seriesData["name"] as string;
            Type = (SeriesType)Enum.Parse(typeof(SeriesType), seriesData["type"] as string);

            var overriddenZombieInfos = new List<OverriddenZombieInfo>();
            ArrayList overrides = seriesData["overriddenZombieInfos"] as ArrayList;
            if (overrides != null)
            {
                foreach (Hashtable overriddenZombieInfo in overrides)
                {
                    overriddenZombieInfos.Add(new OverriddenZombieInfo(overriddenZombieInfo));
                }
            }
            OverriddenZombieInfos = overriddenZombieInfos;
        }
    }
}
