/*
 * Keeps the player's level and cumulative XP in a persistent store and raises them when a mission
 * ends in success. XP thresholds are running sums of per-level deltas. CurrentLevelXP is the
 * fraction of the way from the current level's threshold to the next one.
 */
using UnityEngine;
using Cynora.Persistence;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
	public class LevelManager : UnityPersistentSingleton<LevelManager>
	{
		private int totalMissionsPlayed;
		private const string MISSSIONS_COMPLETED_KEY = "missionsCompleted";
		private const string USER_LEVEL_KEY = "userLevel";
		private IPersistentStore persistentStore;

		public int CurrentLevel
		{
			get;
			private set;
		}

		public float CurrentLevelXP
		{
			get;
			private set;
		}

		protected override void Awake()
		{
			base.Awake ();
			Messenger.AddListener<MissionEndEventArgs> ("MissionEnded", OnMissionEnd);
			persistentStore = PersistentStoreFactory.GetPersistentStore ();
			LoadUserLevelDetails ();
		}

		/// <summary>
		/// Seeds missing keys with level 1, zero XP and zero missions and saves them, so the reads
		/// below find stored values.
		/// </summary>
		private void LoadUserLevelDetails()
		{
			if(!persistentStore.HasKey(MISSSIONS_COMPLETED_KEY))
			{
				persistentStore.SetInt(MISSSIONS_COMPLETED_KEY, 0);
			}

			if(!persistentStore.HasKey(USER_LEVEL_KEY))
			{
				persistentStore.SetInt(USER_LEVEL_KEY, 1);
			}

			if(!persistentStore.HasKey(BuidlKeyForXP ()))
			{
				persistentStore.SetInt(BuidlKeyForXP (), 0);
			}

			persistentStore.Save ();

			CurrentLevel = persistentStore.GetInt (USER_LEVEL_KEY, 0);
			SetCurrentLevelXP ();
		}

		private void OnMissionEnd(MissionEndEventArgs e)
		{
			Mission mission = e.Mission;
			bool missionSuccess = e.MissionSuccess;

			if(missionSuccess)
			{
				int seriesMissionXP; 
				int deltaXP = 0;
				// Trophy missions give 100 XP and every other series type gives 50.
				if(mission.Series.Type == SeriesType.ContractKillingSeries)
				{
					deltaXP = 50;
				}
				else if(mission.Series.Type == SeriesType.CollectAndKillSeries)
				{
					deltaXP = 50;
				}
				else if(mission.Series.Type == SeriesType.TrophySeries)
				{
					deltaXP = 100;
				}
				else
				{
					deltaXP = 50;
				}
				
				seriesMissionXP = persistentStore.GetInt(BuidlKeyForXP (), 0) + deltaXP;
				persistentStore.SetInt(BuidlKeyForXP (), seriesMissionXP);
				persistentStore.Save ();
				SetCurrentLevelXP ();

				// Reaching the next threshold raises the level by exactly one and clamps the
				// stored XP to that threshold, dropping any excess; for example, at level 2 with
				// 230 XP a trophy win gives 330, which passes the 250 needed for level 3, so XP is
				// stored as 250.
				if (seriesMissionXP >= GetXPRequiredForLevel (this.CurrentLevel + 1))
				{
					persistentStore.SetInt(BuidlKeyForXP (), GetXPRequiredForLevel (this.CurrentLevel + 1));
					persistentStore.Save ();
					CurrentLevel++;
					persistentStore.SetInt(USER_LEVEL_KEY, CurrentLevel);
					persistentStore.SetInt(MISSSIONS_COMPLETED_KEY, 0);
					persistentStore.Save();

					Messenger.Broadcast("LevelUp");
				}
			}
		}

		/// <summary>
		/// Cumulative XP needed to reach a level: level 2 needs 100, level 3 needs 250, level 5
		/// needs 600, and each level past 6 adds 750.
		/// </summary>
		private int GetXPRequiredForLevel(int level)
		{
			int totalXPRequired = 0;
			for(int i = 1; i <= level; i++)
			{
				totalXPRequired += GetXPDeltaForLevel(i);
			}
			return totalXPRequired;
		}

		private int GetXPDeltaForLevel(int level)
		{
			int xpDelta = 0;
			switch(level)
			{
			case 1:
				xpDelta = 0;
				break;
			case 2:
				xpDelta = 100;
				break;
			case 3:
			case 4:
				xpDelta = 150;
				break;
			case 5:
				xpDelta = 200;
				break;
			case 6:
				xpDelta = 250;
				break;
			default:
				xpDelta = 750;
				break;
			}
			return xpDelta;
		}

		private void SetCurrentLevelXP ()
		{ 
			int totalXPEarned = persistentStore.GetInt (BuidlKeyForXP (), 0);
			int xpRequiredForNextLevel = GetXPRequiredForLevel(this.CurrentLevel + 1);
			int xpRequiredForCurrentLevel = GetXPRequiredForLevel(this.CurrentLevel);
			// For example, level 2 with 175 XP gives (175 - 100) / (250 - 100) = 0.5.
			this.CurrentLevelXP = ((float)(totalXPEarned - xpRequiredForCurrentLevel) / 
				(float)(xpRequiredForNextLevel - xpRequiredForCurrentLevel));
		}

		private string BuidlKeyForXP()
		{
			return "Current_XP";
		}

	}
}
