/*
 * Evaluates mission objectives built from JSON. A headshot objective holds rules; each rule needs
 * a minimum headshot count on one zombie type or across all types, and the objective is met only
 * when every rule is met. MissionObjective wraps it, treating a missing or disabled headshot
 * objective as satisfied, and builds its display text from the region's objective message for the
 * mission's type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cynora.ProjectZ
{
    public class MissionHeadshotObjectiveRule
    {
        public MissionHeadshotObjectiveRule(Hashtable data)
        {
            Init(data);
        }

        public string ZombieId { get; private set; }

        public uint RequiredCount { get; private set; }

        public bool GetSatisfactionStatus(MissionStats stats)
        {
            // "any" compares against the headshot total summed over all types.
            if (ZombieId.Equals("any"))
            {
                return stats.HeadshotCount >= RequiredCount;
            }
            else
            {
                // Reads the per-type counter. MissionStats seeds a zero for every type from
                // GetAllZombieTypes, so a registered type is always present.
                uint count = stats.Headshots[ZombieType.GetZombieType(ZombieId)];
                return count >= RequiredCount;
            }
        }

        private void Init(Hashtable data)
        {
            ZombieId = data["zombieId"] as string;
            RequiredCount = Convert.ToUInt32(data["count"]);
        }
    }

    public class MissionHeadshotObjective
    {
        public MissionHeadshotObjective(Hashtable data)
        {
            Init(data);
        }

        public bool Enabled { get; set; }

        private List<MissionHeadshotObjectiveRule> Rules { get; set; }

        public uint TotalHeadshotCount
        {
            get
            {
                uint totalHeadshots = 0u;
                foreach (MissionHeadshotObjectiveRule rule in Rules)
                {
                    // Sums the required counts. Example: rules needing 3 and 2 give 5.
                    totalHeadshots += rule.RequiredCount;
                }
                return totalHeadshots;
            }
        }

        public bool GetSatisfactionStatus(MissionStats stats)
        {
            // Starting at true means an objective with no rules is satisfied. The &= operator
            // evaluates every rule without stopping early.
            bool satisfied = true;
            foreach (MissionHeadshotObjectiveRule rule in Rules)
            {
                satisfied &= rule.GetSatisfactionStatus(stats);
            }
            return satisfied;
        }

        private void Init(Hashtable data)
        {
            Enabled = Convert.ToBoolean(data["enabled"]);
            Rules = new List<MissionHeadshotObjectiveRule>();
            foreach (Hashtable rule in data["rules"] as ArrayList)
            {
                Rules.Add(new MissionHeadshotObjectiveRule(rule));
            }
        }
    }

    public class MissionObjective
    {
        private Mission mission;

        public MissionObjective(Mission mission, Hashtable data)
        {
            this.mission = mission;
            Init(data);
        }

        public string Text
        {
            get
            {
                // The region's objective message is used as a format string whose {0} receives the
                // zombie count. Example: "Kill {0} zombies" with count 12 gives "Kill 12 zombies".
                return string.Format(mission.Region.GetFinishMessage(mission.Type).ObjectiveMessage, mission.ZombieCount);
            }
        }

        public string TextUnformatted
        {
            get
            {
                return mission.Region.GetFinishMessage(mission.Type).ObjectiveMessage;
            }
        }

        public MissionHeadshotObjective HeadshotObjective { get; protected set; }

        public bool GetSatisfactionStatus(MissionStats stats)
        {
            bool satisfied = true;
            if (HeadshotObjective != null && HeadshotObjective.Enabled)
            {
                satisfied &= HeadshotObjective.GetSatisfactionStatus(stats);
            }
            return satisfied;
        }

        private void Init(Hashtable data)
        {
            // The "headshotObjective" entry must be present; otherwise null reaches
            // MissionHeadshotObjective.Init and indexing it throws.
            HeadshotObjective = new MissionHeadshotObjective(data["headshotObjective"] as Hashtable);
        }
    }
}
