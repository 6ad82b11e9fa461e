/*
 * Spawns a chasing quest's refugees on a timetable from the mission data. Setup turns each
 * refugeesInfo entry into start marker, exit marker and spawn time and finds the marker parent by
 * name; it must run before Update. Each Update spawns every due entry at its start marker, gives
 * it its exit marker, begins it and removes the entry so it never spawns twice.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Cynora.Behaviours;
using UnityEngine;

namespace Cynora.ProjectZ 
{
	public class RefugeeSpawner : AbstractSpawner 
	{
		private RefugeeFactory refugeeFactory;
		private List<RefugeeSpawnData> spawnData;
		private Transform markerParentT;

		/// <summary>
		/// Every spawned refugee is tracked here so Cleanup can destroy it.
		/// </summary>
		private List<GameObject> refugeeGOs = new List<GameObject>();

		public RefugeeSpawner(RefugeeFactory refugeeFactory, Mission quest) : base(quest)
		{
			this.refugeeFactory = refugeeFactory;
		}

		public override void Setup()
		{
			ArrayList refugeesInfo = quest.MissionSpecifics["refugeesInfo"] as ArrayList;

			spawnData = new List<RefugeeSpawnData>();
			foreach (Hashtable data in refugeesInfo) 
			{
				string startLocationName = data["startLocation"] as string;
				string exitLocationName = data["exitLocation"] as string;
				// Convert.ToSingle accepts whatever numeric type the JSON decoder produced.
				float spawnTime = Convert.ToSingle(data["spawnTime"]);

				spawnData.Add(new RefugeeSpawnData(startLocationName, exitLocationName, spawnTime));
			}

			markerParentT = GameObject.Find(quest.MissionSpecifics["markerParent"] as string).transform;
		}

		public override void Cleanup()
		{
			foreach (GameObject refugeeGO in refugeeGOs) 
			{
				UnityEngine.Object.Destroy(refugeeGO);
			}
		}

		public override void Start()
		{
			base.Start();
		}

		public override void Stop()
		{
			base.Stop();
		}

		public override void Update(TickerTime time)
		{
			// Entries with spawnTime up to TotalTime are due; with times 0, 5 and 5, a tick at 4.9
			// spawns one refugee and the first tick at or past 5 spawns the other two together.
			var scheduledRefugees = GetScheduledSpawns(time.TotalTime);
			if (scheduledRefugees == null) 
			{
				return;
			}
			
			foreach (RefugeeSpawnData data in scheduledRefugees) 
			{
				// spawn refugee at start location
				var startLocationT = markerParentT.FindChildRecursively(data.startLocationName);
				var refugeeGO = refugeeFactory.CreateRefugee(quest, startLocationT);
				refugeeGOs.Add(refugeeGO);

				// cache refugee
				var refugeeController = refugeeGO.GetComponent<RefugeeController>();

				// let the refugee know where it should exit
				var exitLocationT = markerParentT.FindChildRecursively(data.exitLocationName);
				refugeeController.Init(quest, exitLocationT);

				// release the refugee from obscurity
				refugeeController.Begin();
			}

			// clean up data
			foreach (RefugeeSpawnData data in scheduledRefugees) 
			{
				// Removal runs over the separate returned list, so spawnData is not changed while
				// enumerated; RefugeeSpawnData has no Equals override, so Remove matches the same
				// instance.
				spawnData.Remove(data);
			}
		}

		private List<RefugeeSpawnData> GetScheduledSpawns(float time)
		{
			// Stays null rather than empty when nothing is due, which Update checks before
			// looping.
			List<RefugeeSpawnData> scheduledSpawns = null;
			
			foreach (RefugeeSpawnData data in spawnData) 
			{
				if (data.spawnTime <= time) 
				{
					if (scheduledSpawns == null) 
					{
						scheduledSpawns = new List<RefugeeSpawnData>();
					}

					scheduledSpawns.Add(data);
				}
			}

			return scheduledSpawns;
		}
	
		private class RefugeeSpawnData
		{
			public string startLocationName;
			public string exitLocationName;
			public float spawnTime;

			public RefugeeSpawnData(string startLocationName, string exitLocationName, float spawnTime)
			{
				this.startLocationName = startLocationName;
				this.exitLocationName = exitLocationName;
				this.spawnTime = spawnTime;
			}
		}

	}
}
