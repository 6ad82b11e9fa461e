/*
 * Runs a series of missions played in order, with progress kept in the persistent store.
 * Construction loads every listed mission file, records the highest mission Number and reads
 * whether completion was already stored. GetNextMission uses the stored index of the last
 * successful mission, and OnMissionEnd updates that index on success and marks the series complete
 * once the mission with the highest Number succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cynora.Persistence;
using Cynora.Helpers;

namespace Cynora.ProjectZ
{
	public class NormalSeries : Series
	{
		#region Fields and Properties
		
		// List of missions in series.
		public List<Mission> missions = new List<Mission>();
		
		// Number of missions in this series.
		public int MissionCount
		{
			get {return missions.Count;}
		}

		public bool IsCompleted { get; private set; }

		public uint MaxMissionNumber { get; protected set; }

		#endregion

		#region Constructor

		public NormalSeries(Hashtable seriesData, RegionData region, string seriesPath)
		{
			Init(seriesData, region, seriesPath);
		}

		#endregion

		public override void OnMissionStart()
		{
			// do nothing
		}

		public override Mission GetNextMission()
		{
			// if not complete return next mission
			// else return last mission
			if (!IsCompleted) 
			{
				IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
				// Default -1 means nothing completed yet, so the first mission is index 0; a
				// stored 2 gives missions[3]. An index past the end throws
				// ArgumentOutOfRangeException.
				int indexPreviousMission = persistentStore.GetInt(BuildKeyForCurrentMission(), -1);
				int indexNextMission = indexPreviousMission + 1;

				return missions[indexNextMission];
			}
			else 
			{
				return missions[missions.Count - 1];
			}
		}

		public override void OnMissionEnd(bool isMissionSuccessful, Mission mission)
		{
			// Position in the list, not the mission Number; -1 if no mission with that Id is in
			// the list.
			var missionIndex = missions.FindIndex(m => m.Id.Equals(mission.Id));

			// update progress on success
			IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
			if (isMissionSuccessful) 
			{
				// Completion depends on Number, so the series ends when the highest-numbered
				// mission succeeds, whatever its place in the list. A failed mission stores
				// nothing.
				if (mission.Number == this.MaxMissionNumber) 
				{
					persistentStore.SetInt(BuildKeyForCurrentMission(), missionIndex);

					persistentStore.SetBool(BuildkeyForSeriesCompletion(), true);
					IsCompleted = true;
				}
				else 
				{
					persistentStore.SetInt(BuildKeyForCurrentMission(), missionIndex);
				}
			}

		}
		
		private void Init(Hashtable seriesData, RegionData region, string seriesPath)
		{
			base.Init(seriesData, region, seriesPath);

			HasProgressBar = true;

			ArrayList missionPaths = seriesData["missions"] as ArrayList;
			LoadMissionData(missionPaths);
		}
		
		private void LoadMissionData(ArrayList missionPaths)
		{
			foreach (var missionPath in missionPaths) 
			{
				// construct mission path within series
				var pathForMissionFile = FileSystemHelper.Combine(seriesPath, missionPath as string);

				// read contents of missions data file
				var fileContents = Resources.Load<TextAsset>(pathForMissionFile).text;

				// create an object representing the mission
				Mission mission = new Mission(fileContents, Region, this);

				// add to list of missions in this series
				missions.Add(mission);
			}

			MaxMissionNumber = 0;
			// An empty list leaves 0; Numbers 1, 3 and 2 give 3.
			missions.ForEach(m => MaxMissionNumber = m.Number > MaxMissionNumber ? m.Number : MaxMissionNumber);

			IsCompleted = CheckForSeriesCompletion();
		}

		// Check the persistent store whether this series is completed
		private bool CheckForSeriesCompletion()
		{
			IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();

			// Only the key's presence counts, not the stored bool's value.
			if (persistentStore.HasKey(BuildkeyForSeriesCompletion()))
			{
				return true;
			}

			return false;
		}

		private string BuildKeyForCurrentMission()
		{
			// Region r1 and series s2 give r1_s2_currentMission, so progress is kept separately
			// per region and series.
			return Region.Id + "_" + Id + "_currentMission";
		}

		private string BuildkeyForSeriesCompletion()
		{
			return Region.Id + "_" + Id + "_SeriesCompletion";
		}
	}
}
