/*
 * A mission definition parsed from JSON. The constructor stores the owning region and series,
 * decodes the text, and fills every property from the decoded table. The series may override
 * zombie health for missions whose number falls in an override's range, the scene is resolved
 * through the region, and recommended gear values are typed per attribute. Finish messages come
 * from the mission's own data when present and otherwise from the region's per-type messages.
 * SetSuccess reports the outcome back to the series.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cynora.Types;

namespace Cynora.ProjectZ
{
    public class Mission
    {
        private Dictionary<BowAttributeCode, BaseValue> recommendedGear;

        private MissionFinishMessage finishMessage = null;

        /// <summary>
        /// Region and Series are assigned before Init because Init reads
        /// Series.OverriddenZombieInfos and calls Region.GetScene.
        /// </summary>
        public Mission(string jsonData, RegionData region, Series series)
        {
            Region = region;
            Series = series;
            Init(MiniJSON.jsonDecode(jsonData) as Hashtable);
        }

        public string Id { get; private set; }
        public Version Version { get; private set; }
        public RegionData Region { get; private set; }
        public Series Series { get; private set; }
        public string GroupId { get; private set; }
        public uint Number { get; private set; }
        public MissionType Type { get; private set; }
        public uint ZombieCount { get; private set; }
        public SceneData Scene { get; private set; }
        public List<MissionZombieInfo> ZombieInfos { get; private set; }
        public MissionObjective Objective { get; private set; }

        public string SuccessMessage
        {
            get
            {
                // The mission's own message wins when present. Otherwise the region's message for
                // this mission's type is looked up on every access.
                return finishMessage != null ? finishMessage.SuccessMessage : Region.GetFinishMessage(Type).SuccessMessage;
            }
        }

        public string FailureMessage
        {
            get
            {
                return finishMessage != null ? finishMessage.FailureMessage : Region.GetFinishMessage(Type).FailureMessage;
            }
        }

        public string KilledByArrowMessage
        {
            get
            {
                return finishMessage != null ? finishMessage.KilledByArrowMessage : Region.GetFinishMessage(Type).KilledByArrowMessage;
            }
        }

        public int Energy { get; private set; }
        public int RewardMissionFail { get; private set; }
        public int RewardMissionComplete { get; private set; }

        public List<MissionLocationSpawnInfo> SpawnLocationInfos { get; private set; }

        public bool CanStart()
        {
            return true;
        }

        /// <summary>
        /// Returns the stored dictionary itself, so a caller's changes show up in this mission.
        /// </summary>
        public Dictionary<BowAttributeCode, BaseValue> GetRecommendedGears()
        {
            return recommendedGear;
        }

        public string MissionIcon { get; private set; }

        public Hashtable MissionSpecifics { get; private set; }

        public float Time { get; private set; }

        public bool TimeCalculationRun { get; private set; }

        /// <summary>
        /// Hands the outcome to the owning series, which decides what progress follows.
        /// </summary>
        public void SetSuccess(bool success)
        {
            Series.OnMissionEnd(success, this);
        }

        private void Init(Hashtable missionData)
        {
            Id = missionData["id"] as string;
            Version = new Version(missionData["version"] as string);
            // A missing key yields null, which Convert turns into 0.
            Number = Convert.ToUInt32(missionData["number"]);
            // GetMissionType throws for an id that no MissionType registered.
            Type = MissionType.GetMissionType(missionData["type"] as string);
            ZombieCount = Convert.ToUInt32(missionData["zombieCount"]);
            GroupId = missionData["groupId"] as string;
            ZombieInfos = new List<MissionZombieInfo>();
            foreach (Hashtable zombieInfo in missionData["zombies"] as ArrayList)
            {
                ZombieInfos.Add(new MissionZombieInfo(zombieInfo));
            }
            // Overrides apply only to zombie types already listed in this mission's "zombies"
            // array. Only health is replaced. When several overrides in range name the same type,
            // the last one in the list wins.
            foreach (OverriddenZombieInfo overridenZombieInfo in Series.OverriddenZombieInfos)
            {
                if (overridenZombieInfo.MissionRange.IsInRange(Convert.ToInt32(Number)))
                {
                    // Find returns the first entry of that type, so only one entry per type is
                    // changed.
                    MissionZombieInfo zombieInfo = ZombieInfos.Find(z => z.ZombieType.Equals(overridenZombieInfo.ZombieType));
                    if (zombieInfo != null)
                    {
                        zombieInfo.Health = overridenZombieInfo.Health;
                    }
                }
            }
            Scene = Region.GetScene(missionData["sceneId"] as string);
            SpawnLocationInfos = new List<MissionLocationSpawnInfo>();
            ArrayList zombieSpawnInfos = missionData["zombieSpawnInfo"] as ArrayList;
            foreach (object spawnInfo in zombieSpawnInfos)
            {
                SpawnLocationInfos.Add(new MissionLocationSpawnInfo(spawnInfo as Hashtable));
            }
            ArrayList recommendedGearsData = missionData["recommendedGear"] as ArrayList;
            LoadRecommendedGear(recommendedGearsData);
            // MissionObjective keeps a reference to this mission and reads Region and Type only
            // when asked, so building it before the remaining fields are set is enough.
            Objective = new MissionObjective(this, missionData["objective"] as Hashtable);
            Energy = Convert.ToInt32(missionData["energy"]);
            RewardMissionFail = Convert.ToInt32(missionData["rewardMissionFail"]);
            RewardMissionComplete = Convert.ToInt32(missionData["rewardMissionComplete"]);
            MissionIcon = missionData["icon"] as string;
            MissionSpecifics = missionData["missionSpecifics"] as Hashtable;
            // Without a "missionTime" key the time is infinite.
            Time = missionData.Contains("missionTime") ? Convert.ToSingle(missionData["missionTime"]) : UnityEngine.Mathf.Infinity;
            TimeCalculationRun = false;
            if (missionData.Contains("timeCalculationRun"))
            {
                TimeCalculationRun = Convert.ToBoolean(missionData["timeCalculationRun"]);
            }
            // Without "finishMessages", finishMessage stays null and the message properties fall
            // back to the region.
            if (missionData.Contains("finishMessages"))
            {
                finishMessage = MissionFinishMessage.BuildFinishMessage(missionData["finishMessages"] as Hashtable);
            }
        }

        private void LoadRecommendedGear(ArrayList recommendedGearsData)
        {
            recommendedGear = new Dictionary<BowAttributeCode, BaseValue>();
            foreach (Hashtable gear in recommendedGearsData)
            {
                BowAttributeCode key = BowAttributeCode.GetAttribute(gear["name"] as string);
                string value = gear["value"] as string;
                BaseValue recommendation = null;
                // BowSight, Power and QuiverCapacity are parsed as integers and every other
                // attribute as a float. Example: a Power entry with value "40" gives
                // IntBackedValue(40), while any other attribute with "1.5" gives
                // FloatBackedValue(1.5).
                if (key.Equals(BowAttributeCode.BowSight))
                {
                    recommendation = new IntBackedValue(Convert.ToInt32(value));
                }
                else if (key.Equals(BowAttributeCode.Power))
                {
                    recommendation = new IntBackedValue(Convert.ToInt32(value));
                }
                else if (key.Equals(BowAttributeCode.QuiverCapacity))
                {
                    recommendation = new IntBackedValue(Convert.ToInt32(value));
                }
                else
                {
                    recommendation = new FloatBackedValue(Convert.ToSingle(value));
                }
                // Add throws if the same attribute appears twice in the gear list.
                recommendedGear.Add(key, recommendation);
            }
        }
    }
}
