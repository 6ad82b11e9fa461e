/*
 * A series whose missions come in groups, each group unlocked once the region's hunting series
 * reaches a given mission number. The current group is the last one whose threshold the next
 * hunting mission number meets. The chosen mission inside that group is kept in the persistent
 * store under a key built from region, series and group. Each success picks a different random
 * mission from the group, saves its index, and re-evaluates the group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cynora.Persistence;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class ContractKillingSeries : Series
    {
        /// <summary>
        /// Maps each group index, in the order groups appear in the JSON, to that group's loaded
        /// missions.
        /// </summary>
        private Dictionary<int, List<Mission>> missionGroupList = new Dictionary<int, List<Mission>>();
        /// <summary>
        /// Unlock thresholds, parallel by index to missionGroupList.
        /// </summary>
        private List<int> groupEnableIndexs = new List<int>();
        private int currentGroup;
        private int currentMissionIndex;

        public ContractKillingSeries(Hashtable seriesData, RegionData region, string seriesPath)
        {
            Init(seriesData, region, seriesPath);
        }

        public override void OnMissionStart()
        {
        }

        public override Mission GetNextMission()
        {
            IPersistentStore store = Cynora.Persistence.PersistentStoreFactory.GetPersistentStore();
            List<Mission> currentMissionGroup = missionGroupList[currentGroup];
            // With no saved entry for the current group, the first mission is used and the index
            // resets to 0.
            if (store.HasKey(BuildKeyForCurrentMission()))
            {
                int missionNumber = store.GetInt(BuildKeyForCurrentMission(), 0);
                return currentMissionGroup[missionNumber];
            }
            else
            {
                currentMissionIndex = 0;
                return currentMissionGroup[0];
            }
        }

        public override void OnMissionEnd(bool isMissionSuccessful, Mission mission)
        {
            IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
            if (isMissionSuccessful)
            {
                List<Mission> currentMissionGroup = missionGroupList[currentGroup];
                int missionNumber = 0;
                // A one-mission group skips the loop, since it could never find a different index,
                // and index 0 is kept.
                if (currentMissionGroup.Count > 1)
                {
                    do
                    {
                        // The int overload of Range excludes the upper bound, so results run
                        // 0..Count-1. Example: with Count 3 and current index 1 it rerolls until
                        // it gets 0 or 2.
                        missionNumber = UnityEngine.Random.Range(0, currentMissionGroup.Count);
                    } while (missionNumber == currentMissionIndex);
                }
                currentMissionIndex = missionNumber;
                store.SetInt(BuildKeyForCurrentMission(), missionNumber);
                store.Save();
                // The group is recomputed only after saving, so the index is stored under the key
                // of the group that was current when the mission ended.
                SetCurrentGroup();
            }
        }

        private void Init(Hashtable seriesData, RegionData region, string seriesPath)
        {
            base.Init(seriesData, region, seriesPath);
            HasProgressBar = false;
            ArrayList missionGroups = seriesData["missionGroups"] as ArrayList;
            LoadMissionData(missionGroups);
            // The group is chosen after all groups load, because SetCurrentGroup indexes
            // groupEnableIndexs.
            SetCurrentGroup();
        }

        private void LoadMissionData(ArrayList missionGroups)
        {
            int count = 0;
            foreach (Hashtable missionGroup in missionGroups)
            {
                List<Mission> currentMissionGroup = new List<Mission>();
                groupEnableIndexs.Add(Convert.ToInt32(missionGroup["enableMissionNumber"]));
                ArrayList missions = missionGroup["missions"] as ArrayList;
                foreach (object missionPath in missions)
                {
                    // Each mission entry is a path appended to seriesPath and loaded as a
                    // TextAsset, and the Mission is built with this series as its owner.
                    string missionData = Resources.Load<TextAsset>(seriesPath + missionPath.ToString()).text;
                    Mission mission = new Mission(missionData, Region, this);
                    currentMissionGroup.Add(mission);
                }
                missionGroupList.Add(count, currentMissionGroup);
                ++count;
            }
        }

        private void SetCurrentGroup()
        {
            int currentMissionNumber = (int)Region.HuntingSeries.GetNextMission().Number;
            // Thresholds are checked in order and the last one met wins. If none is met,
            // currentGroup keeps its previous value (0 at first). Example: thresholds [1, 5, 10]
            // with next hunting mission 7 select group 1.
            for (int i = 0; i < groupEnableIndexs.Count; ++i)
            {
                if (currentMissionNumber >= groupEnableIndexs[i])
                {
                    currentGroup = i;
                }
            }
        }

        private string BuildKeyForCurrentMission()
        {
            // Example: region id "r1", series id "s2" and group 0 give
            // "r1_s2_Group_0_currentMission".
            return Region.Id + "_" + Id + "_Group_" + currentGroup + "_currentMission";
        }
    }
}
