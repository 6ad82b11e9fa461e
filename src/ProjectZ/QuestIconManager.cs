/*
 * Loads quest icon paths once from five JSON text assets under Resources and answers icon lookups
 * for missions and regions. The lazy singleton's constructor runs Init, which reads each asset,
 * decodes it with MiniJSON into an ArrayList and fills one list or dictionary per icon category.
 * Star quest lookups return null for missions outside a trophy series. Locked icons are indexed by
 * mission number, and the other icons are keyed by mission or region id. An exception during
 * loading leaves instance unassigned, so the next Instance access repeats the whole load.
 */
namespace Cynora.ProjectZ
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	public class QuestIconManager
	{
		private const string STAR_QUEST_LOCKED_ICON_FILE_PATH = "Data/UI/Mission Icons/mission-locked-icons";
		private const string START_QUEST_UNLOCKED_ICON_FILE_PATH = "Data/UI/Mission Icons/mission-unlocked-icons";
		private const string STAR_QUEST_COMPLETED_ICON_FILE_PATH = "Data/UI/Mission Icons/mission-completed-icons";
		private const string CHALLENGE_QUEST_ICON_FILE_PATH = "Data/UI/Mission Icons/challenge-quest-icons";
		private const string REGULAR_QUEST_ICON_FILE_PATH = "Data/UI/Mission Icons/regular-quest-icons";
		private static QuestIconManager instance;

		/// <summary>
		/// Ordered by position in the JSON array: position n-1 holds the icon for mission number n.
		/// </summary>
		private List<string> StarQuestLockedIcons = new List<string>();
		/// <summary>
		/// Keyed by the "missionId" field of each JSON object and matched against Mission.Id on
		/// lookup.
		/// </summary>
		private Dictionary<string, string> StarQuestUnlockedIcons = new Dictionary<string, string>();
		private Dictionary<string, string> StarQuestCompletedIconsIcons = new Dictionary<string, string>();
		/// <summary>
		/// Keyed by the "cityId" field of each JSON object and matched against RegionData.Id on
		/// lookup.
		/// </summary>
		private Dictionary<string, string> ChallengeQuestIcons = new Dictionary<string, string>();
		private Dictionary<string, string> RegularQuestIcons = new Dictionary<string, string>();

		private QuestIconManager()
		{
			Init();
		}

		public static QuestIconManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new QuestIconManager();
				}
				return instance;
			}
		}

		public string GetStarQuestLockedIcon(Mission mission)
		{
			if (mission.Series.Type != SeriesType.TrophySeries) { return null; }
			// Mission number 3 reads index 2. A number of 0 or one past the array length throws
			// ArgumentOutOfRangeException.
			return StarQuestLockedIcons[(int)mission.Number - 1];
		}

		public string GetStarQuestUnlockedIcon(Mission mission)
		{
			if (mission.Series.Type != SeriesType.TrophySeries) { return null; }
			// Throws KeyNotFoundException if the mission id was not in the loaded JSON.
			return StarQuestUnlockedIcons[mission.Id];
		}

		public string GetStartQuestCompletedIcon(Mission mission)
		{
			if (mission.Series.Type != SeriesType.TrophySeries) { return null; }
			return StarQuestCompletedIconsIcons[mission.Id];
		}

		public string GetChallengeQuestIcon(RegionData region)
		{
			return ChallengeQuestIcons[region.Id];
		}

		public string GetRegulaQuestIcon(RegionData region)
		{
			return RegularQuestIcons[region.Id];
		}

		private void Init()
		{
			// If an asset is missing or is not a TextAsset, the cast yields null and .text throws
			// NullReferenceException.
			string starQuestLockedIconsJsonString = (Resources.Load(STAR_QUEST_LOCKED_ICON_FILE_PATH) as TextAsset).text;
			string startQuestUnlockedIconsJsonString = (Resources.Load(START_QUEST_UNLOCKED_ICON_FILE_PATH) as TextAsset).text;
			string startQuestCompletedIconsJsonString = (Resources.Load(STAR_QUEST_COMPLETED_ICON_FILE_PATH) as TextAsset).text;
			string challengeQuestIconsJsonString = (Resources.Load(CHALLENGE_QUEST_ICON_FILE_PATH) as TextAsset).text;
			string regularQuestIconsJsonString = (Resources.Load(REGULAR_QUEST_ICON_FILE_PATH) as TextAsset).text;

			// If the decoded root is not a JSON array, the as-cast gives null and the foreach in
			// the loader throws.
			LoadStarQuestLockedIcons(MiniJSON.jsonDecode(starQuestLockedIconsJsonString) as ArrayList);
			LoadStarQuestUnlockedIcons(MiniJSON.jsonDecode(startQuestUnlockedIconsJsonString) as ArrayList);
			LoadStarQuestCompletedIcons(MiniJSON.jsonDecode(startQuestCompletedIconsJsonString) as ArrayList);
			LoadChallegenQuestIcons(MiniJSON.jsonDecode(challengeQuestIconsJsonString) as ArrayList);
			LoadRegularQuestIcons(MiniJSON.jsonDecode(regularQuestIconsJsonString) as ArrayList);
		}

		private void LoadStarQuestLockedIcons(ArrayList iconPaths)
		{
			// Each element is cast to string, so a non-string entry throws InvalidCastException.
			foreach (string iconPath in iconPaths)
			{
				StarQuestLockedIcons.Add(iconPath);
			}
		}

		private void LoadStarQuestUnlockedIcons(ArrayList iconPaths)
		{
			foreach (Hashtable questIcon in iconPaths)
			{
				string questId = questIcon["missionId"] as string;
				string iconPath = questIcon["iconPath"] as string;
				// Dictionary.Add throws ArgumentException on a duplicate missionId, which aborts
				// construction.
				StarQuestUnlockedIcons.Add(questId, iconPath);
			}
		}

		private void LoadStarQuestCompletedIcons(ArrayList iconPaths)
		{
			foreach (Hashtable questIcon in iconPaths)
			{
				string questId = questIcon["missionId"] as string;
				string iconPath = questIcon["iconPath"] as string;
				StarQuestCompletedIconsIcons.Add(questId, iconPath);
			}
		}

		private void LoadChallegenQuestIcons(ArrayList iconPaths)
		{
			foreach (Hashtable questIcon in iconPaths)
			{
				string cityId = questIcon["cityId"] as string;
				string iconPath = questIcon["iconPath"] as string;
				ChallengeQuestIcons.Add(cityId, iconPath);
			}
		}

		private void LoadRegularQuestIcons(ArrayList iconPaths)
		{
			foreach (Hashtable questIcon in iconPaths)
			{
				string cityId = questIcon["cityId"] as string;
				string iconPath = questIcon["iconPath"] as string;
				RegularQuestIcons.Add(cityId, iconPath);
			}
		}
	}
}
