/*
 * Payload for the "MissionEnded" message as MissionReward and MissionStats receive it. It carries
 * the mission, the success flag, the failure reason and end-of-quest statistics, with setters open
 * only to this class and subclasses.
 */
using System;

namespace Cynora.ProjectZ
{
    public class MissionEndEventArgs : EventArgs
    {
        public MissionEndEventArgs(Mission mission, bool success, FailureReason reason, QuestEndStats endStats)
        {
            Mission = mission;
            MissionSuccess = success;
            FailureReason = reason;
            QuestEndStats = endStats;
        }

        public Mission Mission { get; protected set; }

        public bool MissionSuccess { get; protected set; }

        public FailureReason FailureReason { get; protected set; }

        public QuestEndStats QuestEndStats { get; protected set; }
    }
}
