/*
 * Tracks one mission's earnings by listening on the Messenger. Each headshot kill adds a fixed
 * bonus. The end message for this mission adds the completion or failure reward and unsubscribes
 * all three handlers. TotalReward adds the finish and headshot amounts.
 */
using System;
using Cynora.Types;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class MissionReward
	{
		private const uint HEADSHOT_REWARD = 10u;
		private const uint RARE_ZOMBIE_REWARD = 20u;

		private Mission mission;

		public MissionReward(Mission mission)
		{
            this.mission = mission;
			Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
			Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
			Messenger.AddListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);
		}

		public uint FinishReward { get; private set; }

		public uint HeadshotReward { get; private set; }

		public uint RareZombieReward { get; private set; }

		public uint TotalReward
		{
			get
			{
				return FinishReward + HeadshotReward;
			}
		}

		private void OnMissionStart(MissionStartEventArgs e)
		{
			// Start and end events are filtered to this mission, but zombie deaths are counted
			// without any mission check.
			if (mission.Equals(e.Mission))
			{
				FinishReward = 0u;
			}
		}

		private void OnZombieDeath(GameObject zombie, ZombieType zombieType, ZombiePart damagedPart)
		{
			if (damagedPart == ZombiePart.Head)
			{
				HeadshotReward += HEADSHOT_REWARD;
			}
		}

		private void OnMissionEnd(MissionEndEventArgs e)
		{
            Mission mission = e.Mission;
            bool success = e.MissionSuccess;
            if (this.mission.Equals(mission))
			{
				// Example: a success with RewardMissionComplete 50 after three headshot kills
				// gives FinishReward 50 and TotalReward 80. Convert.ToUInt32 throws on a negative
				// reward.
				FinishReward += Convert.ToUInt32(success ? mission.RewardMissionComplete : mission.RewardMissionFail);
				Messenger.RemoveListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
				Messenger.RemoveListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
				Messenger.RemoveListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);
			}
		}
	}
}
