using System;
using System.Collections.Generic;
using System.Linq;
using Cynora.Behaviours;
using Cynora.Persistence;
using Cynora.ProjectZ.TimedEvents;
using Cynora.ProjectZ.TimedEvents.OnlineArena;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// The player's reward for an arena event once it is over: the reward of the highest threshold
	/// the trophies of the player's last record in that event reached. The event, its end and the
	/// trophies are kept as the record arrives; the reward is claimed once an event.
	/// </summary>
	public class OnlineArenaEventRewardsManager : UnityPersistentSingleton<OnlineArenaEventRewardsManager>
	{
		private const string EVENT_ID_KEY = "onlineArenaEventRewards.eventId";
		private const string EVENT_END_KEY = "onlineArenaEventRewards.eventEnd";
		private const string TROPHIES_KEY = "onlineArenaEventRewards.trophies";
		private const string CLAIMED_EVENT_ID_KEY = "onlineArenaEventRewards.claimedEventId";

		void Start()
		{
			UserEventRecordManager.Instance.OnlineArenaUserRecordFetched += OnUserRecordFetched;
			UserEventRecordManager.Instance.OnlineArenaUserRecordUpdated += OnUserRecordUpdated;
		}

		public bool IsUserRewardAvailable
		{
			get
			{
				IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
				string eventId = store.GetString(EVENT_ID_KEY, string.Empty);
				return eventId != string.Empty && store.GetDate(EVENT_END_KEY, DateTime.MaxValue) <= DateTime.UtcNow
					&& store.GetString(CLAIMED_EVENT_ID_KEY, string.Empty) != eventId && UserReward != null;
			}
		}

		/// <summary>
		/// Null while the trophies reach no threshold.
		/// </summary>
		public Rewards UserReward
		{
			get
			{
				OnlineArenaRewardManager rewardManager = UnityPersistentSingleton<OnlineArenaManager>.Instance.OnlineArenaRewardManagerInstance;
				int trophies = PersistentStoreFactory.GetPersistentStore().GetInt(TROPHIES_KEY, 0);
				List<int> reached = rewardManager.RewardThresholds.Where(threshold => threshold <= trophies).ToList();
				return reached.Count == 0 ? null : rewardManager.GetRewardForTrophy(reached.Max());
			}
		}

		public void ClaimRewards()
		{
			if (!IsUserRewardAvailable)
			{
				return;
			}
			IDictionary<EventRewardType, object> rewards = UserReward.AvailableRewards;
			foreach (KeyValuePair<EventRewardType, object> reward in rewards)
			{
				UIOnlineArenaClaimRewardScreenController.Pay(reward.Key, reward.Value);
			}
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			store.SetString(CLAIMED_EVENT_ID_KEY, store.GetString(EVENT_ID_KEY, string.Empty));
			store.Save();
			Messenger.Broadcast<int, int, int, int>("OnOnlineArenaEventRewardsClaimed", Units(rewards, EventRewardType.Cash),
				Units(rewards, EventRewardType.PowerupRadar), Units(rewards, EventRewardType.PowerupFatal), Units(rewards, EventRewardType.PowerupSlowTime));
		}

		private static int Units(IDictionary<EventRewardType, object> rewards, EventRewardType type)
		{
			return rewards.ContainsKey(type) ? Convert.ToInt32(rewards[type]) : 0;
		}

		private void OnUserRecordFetched(bool success, OnlineArenaUserEventRecord record)
		{
			OnUserRecordUpdated(success, record, null, null);
		}

		private void OnUserRecordUpdated(bool success, OnlineArenaUserEventRecord record, Rewards rewards, List<int> tierRewards)
		{
			OnlineArenaManager arena = UnityPersistentSingleton<OnlineArenaManager>.Instance;
			// A record in the next event waits until the last one's reward is claimed.
			if (!success || !arena.CurrentEventAvailable || IsUserRewardAvailable)
			{
				return;
			}
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			store.SetString(EVENT_ID_KEY, arena.CurrentEvent.EventId);
			store.SetDate(EVENT_END_KEY, arena.CurrentEvent.EndTime);
			store.SetInt(TROPHIES_KEY, record.Tropies);
			store.Save();
		}
	}
}
