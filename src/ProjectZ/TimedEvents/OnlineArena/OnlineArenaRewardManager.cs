/*
 * Maps trophy counts to reward tables. The tables are decoded with MiniJSON from a bundled
 * resource at construction and can be replaced by a download through Refresh. Rewards are keyed by
 * exact trophy count, so GetRewardForTrophy finds one only at a count with its own entry.
 * RewardThresholds lists the counts the data declares.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cynora.Behaviours;

namespace Cynora.ProjectZ.TimedEvents.OnlineArena
{
	public class OnlineArenaRewardManager
	{
		private const string REWARD_DATA_FILE_PATH = "Data/TimedEvents/OnlineArena/OnlineRewards";
		
		private Hashtable rewardsPerTrophy;
		
		public OnlineArenaRewardManager ()
		{
			Initialize(REWARD_DATA_FILE_PATH);
		}

		public List<int> RewardThresholds { get; private set; }
		
		public void Refresh()
		{
			// While a fetch is in progress, further calls do nothing.
			if(fetchingOnlineRewards) {
				return;
			}
			UnityPersistentSingleton<CoroutineScheduler>.Instance.StartCoroutine(_FetchEvents());
		}

		bool fetchingOnlineRewards;

		private IEnumerator _FetchEvents()
		{
			fetchingOnlineRewards = true;
			
			string url = string.Format("{0}", UnityPersistentSingleton<GeneralConfig>.Instance.Config["onlineRewadsURL"] as string);

			using(WWW www = new WWW(url)) {
				yield return www;
				
				// A failed request leaves the thresholds and rewards from the earlier load in
				// place.
				if(string.IsNullOrEmpty(www.error)) {
					BuildOnlineArenaRewardsData(MiniJSON.jsonDecode(www.text) as Hashtable);
				}
			}
			fetchingOnlineRewards = false;
		}

		public Rewards GetRewardForTrophy(int trophyNum)
		{
			string key = GetKeyForTrophy (trophyNum);

			if (rewardsPerTrophy.ContainsKey (key)) {
				return new Rewards(rewardsPerTrophy[key] as Hashtable);
			}
			return null;
		}

		private void Initialize (string filepath)
		{
			Hashtable data = MiniJSON.jsonDecode (UnityEngine.Resources.Load<UnityEngine.TextAsset> (filepath).text) as Hashtable;
			BuildOnlineArenaRewardsData (data);
		}

		private void BuildOnlineArenaRewardsData(Hashtable data)
		{
			// Both fields are replaced one after the other from the same decoded table.
			RewardThresholds = BuildRewardThresholds(data);
			rewardsPerTrophy = BuildRewardsPerTrophy(data);
		}

		private List<int> BuildRewardThresholds(Hashtable data) 
		{
			ArrayList thresholds = data["rewardThresholds"] as ArrayList;
			List<int> rewardThresholds = new List<int>();
			// The foreach casts each element to int, so a non-int entry throws here.
			foreach(int threshold in thresholds) {
				rewardThresholds.Add(threshold);
			}
			return rewardThresholds;
		}

		private Hashtable BuildRewardsPerTrophy(Hashtable data)
		{
			return data["rewards"] as Hashtable;
		}

		private string GetKeyForTrophy(int trophyNum)
		{
			// Trophy count 500 becomes the key trophy-500, with no padding or range check.
			return "trophy-" + trophyNum;
		}
	}
}
