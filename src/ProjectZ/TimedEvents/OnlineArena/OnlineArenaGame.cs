/*
 * Holds the arena's tier rules and per-city quest pools. These are decoded with MiniJSON from a
 * bundled resource at construction and can be replaced by a download through Refresh. Trophy
 * thresholds and per-tier win values answer the tier and trophy queries. The quest table, once its
 * tier-10 from/to range is expanded into a list, feeds direct lookups and the shuffled
 * TierQuestState cursors. BuildTierQuestStateForCity must run before GetQuestForTier or
 * RefreshQuestForTier, because those read the cursors it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using Cynora.Behaviours;

namespace Cynora.ProjectZ.TimedEvents.OnlineArena
{
	public class OnlineArenaGame
	{
		private const string TIER_DATA_FILE_PATH = "Data/TimedEvents/OnlineArena/TierData";
		
		/// <summary>
		/// Tier numbers run from 1 to MAX_TIER; the tier getters read list position tierNum-1 and
		/// return 0 above this value.
		/// </summary>
		public const int MAX_TIER = 10;


		// key : city-{cityNum} value : Hashtable (key : tier-{tierNum} value : ArrayList of quests available)
		private Hashtable tierQuests;
		// array of trophy counts marking the beginning of each tier
		private List<int> unlockTierThresholds;
		// number of trophies won per tier
		private List<int> numOfTrophiesWonPerTier;

		public OnlineArenaGame ()
		{
			Initialize ();
		}

		public void Refresh()
		{
			// Only one download runs at a time; a call made while the flag is set is dropped, not
			// queued.
			if(fetchingTierData) {
				return;
			}
			UnityPersistentSingleton<CoroutineScheduler>.Instance.StartCoroutine(_FetchEvents());
		}

		public int GetTierForTrophies(int tropies)
		{
			// Counts the thresholds at or below the total, so tiers are 1-based and list order
			// does not matter. With thresholds [0, 100, 250], 230 trophies gives tier 2, and a
			// total below every threshold gives 0.
			return unlockTierThresholds.Count(n => n <= tropies);
		}

		public int GetTrophiesRequiredToUnlockTeir(int tierNum)
		{
			if(tierNum <= MAX_TIER) {
				return Convert.ToInt32(unlockTierThresholds[tierNum-1]);
			}
			return 0;
		}

		public int GetTrophiesGainedOnWin(int tierNum, int cityNum)
		{
			if(tierNum <= MAX_TIER) {
				// The tier's base value is multiplied by the city number: a base of 5 earns 15 in
				// city 3.
				return numOfTrophiesWonPerTier[tierNum-1] * cityNum;
			}
			return 0;
		} 

		public Mission GetGearAdvice(int cityNum, int tierNum)
		{
			string cityKey = string.Format("city-{0}", cityNum);
			string tierKey = string.Format("tier-{0}", tierNum);
			Hashtable cityTierData = tierQuests[cityKey] as Hashtable;

			if(tierNum == MAX_TIER) {
				// Tier 10 holds the expanded from/to list, whose end value is one past its largest entry.
				ArrayList data = cityTierData[tierKey] as ArrayList;
				return GetQuest(cityNum, data.Cast<int>().Max() + 1);
			}
			else {
				ArrayList quests = cityTierData[tierKey] as ArrayList;
				// Advice points at the highest quest number in the tier's pool, so it is null when
				// that number exceeds the city's mission count.
				return GetQuest(cityNum, quests.Cast<int>().ToList().Max());
			}
		}

		public List<int> GetQuestsForTier(int cityNum, int tierNum)
		{
			string cityKey = string.Format("city-{0}", cityNum);
			string tierKey = string.Format("tier-{0}", tierNum);
			Hashtable cityTierData = tierQuests[cityKey] as Hashtable;
			ArrayList quests = cityTierData[tierKey] as ArrayList;
			
			// Returns a new list, but its order reflects any in-place shuffle already done by
			// BuildTierQuestStateForCity on the stored lists.
			return quests.Cast<int>().ToList ();
		}

		public Mission GetQuestForTier(int cityNum, int tierNum)
		{
			string tierKey = string.Format("tier-{0}", tierNum);
			// Reads the cursor built for the last city; the dictionary indexer throws if no cursor
			// exists for this tier.
			return GetQuest(cityNum, questStates[tierKey].CurrentQuest);
		}

		public void RefreshQuestForTier(int tierNum) {
			string tierKey = string.Format("tier-{0}", tierNum);
			// When the pool is exhausted, the cursor rewinds to its first quest, so quests cycle
			// in the shuffled order.
			if(questStates[tierKey].MoveToNextQuest() == -1) {
				questStates[tierKey].ResetQuestState();
			}
		}

		public void BuildTierQuestStateForCity(int cityNum)
		{
			questStates.Clear();
			string cityKey = string.Format("city-{0}", cityNum);
			Hashtable cityTierData = tierQuests[cityKey] as Hashtable;

			// The stored lists are shuffled in place before the cursors take their enumerators, so
			// each cursor walks the new order.
			ShuffleQuestDataForCity(cityTierData);

			foreach(DictionaryEntry tier in cityTierData) {
				questStates[tier.Key.ToString()] = new TierQuestState(tier.Value as ArrayList);
			}
		}

		private Dictionary<string, TierQuestState> questStates = new Dictionary<string, TierQuestState>();

		private void Initialize()
		{
			Hashtable data = MiniJSON.jsonDecode (Resources.Load<TextAsset>(TIER_DATA_FILE_PATH).text) as Hashtable;
			BuildOnlineGameFromData(data);
		}

		private void BuildOnlineGameFromData(Hashtable data)
		{
			// Tier-10 expansion runs on every freshly decoded table, bundled or downloaded.
			// Cursors already in questStates keep walking the old lists until
			// BuildTierQuestStateForCity runs again.
			tierQuests = ReConstructTier10Data(BuildTierQuest (data));
			unlockTierThresholds = BuildUnlockTierThresholds(data);
			numOfTrophiesWonPerTier = BuildNumOfTrophiesWonPerTier(data);
		}

		bool fetchingTierData = false;

		private IEnumerator _FetchEvents()
		{
			fetchingTierData = true;
			
			string url = string.Format("{0}", UnityPersistentSingleton<GeneralConfig>.Instance.Config["tierDataURL"] as string);

			using(WWW www = new WWW(url)) {
				yield return www;
				
				// After a request error, the data already loaded stays in place.
				if(string.IsNullOrEmpty(www.error)) {
					BuildOnlineGameFromData(MiniJSON.jsonDecode(www.text) as Hashtable);
				}
			}
			
			fetchingTierData = false;
		}

		private Hashtable BuildTierQuest(Hashtable data)
		{
			return data["quest"] as Hashtable;
		}

		private List<int> BuildUnlockTierThresholds(Hashtable data)
		{
			Hashtable unlockTierData = data["unlockTierThresholds"] as Hashtable;
			return (unlockTierData ["tropies"] as ArrayList).Cast<int> ().ToList ();
		}

		private List<int> BuildNumOfTrophiesWonPerTier(Hashtable data)
		{
			return (data["numOfTropiesWonPerTier"] as ArrayList).Cast<int> ().ToList ();
		}

		private Mission GetQuest(int cityNum, int questNum)
		{
			List<RegionData> regions = RegionManager.Instance.GetAllRegions ();

			// City and quest numbers are 1-based; a number past the end of either list gives null.
			if (cityNum <= regions.Count) {

				List<Mission> cityMissions = regions [cityNum - 1].HuntingSeries.missions;

				if (questNum <= cityMissions.Count) {

					// The first city's tutorial is a series of its own, so its hunts count from 1
					// as in the other cities: quest 5 reads index 4.
					return cityMissions [questNum - 1];
				}
			}
			return null;
		}

		private static Hashtable ReConstructTier10Data(Hashtable questData)
		{
			foreach (DictionaryEntry city in questData) {
				Hashtable tierData = city.Value as Hashtable;
				Hashtable tier10 = tierData["tier-10"] as Hashtable;
				int from = Convert.ToInt32(tier10["from"]);
				int to = Convert.ToInt32(tier10["to"]);
				// Range(from, to - from) covers from through to-1: from 41 and to 46 give 41, 42,
				// 43, 44, 45.
				tierData["tier-10"] = new ArrayList(Enumerable.Range (from, to - from).ToArray ());
			}			
			return questData;
		}

		private static void ShuffleQuestDataForCity(Hashtable cityTierData)
		{
			foreach (DictionaryEntry tier in cityTierData) {
				Shuffle (tier.Value as ArrayList);
			}
		}
		
		private static void Shuffle(ArrayList quests)
		{
			System.Random rnd = new System.Random ();
			int n = quests.Count;
			
			for (int i = 0; i < n; i++)
			{
				// NextDouble is below 1, so r lies in i..n-1 and each slot swaps with itself or a
				// later one. With n = 4 and i = 1, r is 1, 2 or 3.
				int r = i + (int)(rnd.NextDouble() * (n - i));
				int q = Convert.ToInt32(quests[r]);
				quests[r] = quests[i];
				quests[i] = q;
			}
		}
	}
}
