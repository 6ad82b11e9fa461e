/*
 * Loads zombie prefabs for a mission and spawns copies of them. When a mission is prepared, it
 * reads the region's JSON mapping file from Resources, loads each listed prefab from the zombies
 * asset bundle and keys it by ZombieType; when the mission ends, the prefab table is cleared.
 * SpawnZombie instantiates from that table and records each clone, and reading AliveZombies prunes
 * clones that are destroyed or dead.
 */
using System;
using System.Collections;
using UnityEngine;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Helpers;
using System.Collections.Generic;

namespace Cynora.ProjectZ
{
	[Serializable]
	public class ZombieEntry
	{
		public string zombieId;
		public Transform zombiePrefab;
	}

	public class ZombiePoolManager : UnityPersistentSingleton<ZombiePoolManager> 
	{
		const int POOL_SIZE = 5;
		
		private Dictionary<ZombieType, GameObject> zombiePrefabs = new Dictionary<ZombieType, GameObject>();
		private Dictionary<ZombieType, List<GameObject>> zombiePools = new Dictionary<ZombieType, List<GameObject>>();
		private List<GameObject> aliveZombies = new List<GameObject>();

		public List<GameObject> AliveZombies
		{
			get
			{
				// Pruning happens on every read. Destroyed objects compare equal to null in Unity,
				// and the rest are dropped once their ZombieLegacyController is no longer Alive.
				aliveZombies.RemoveAll(z => (z == null) || !z.GetComponent<ZombieLegacyController>().Alive);
				return aliveZombies;
			}
			private set
			{
				aliveZombies = null;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			Messenger.AddListener<Mission>("MissionPrepared", OnMissionPrepared);
			Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
		}
		
		public GameObject SpawnZombie(ZombieType zombieType, Vector3 position, Quaternion rotation)
		{
			// Throws KeyNotFoundException when the type was not in the current mission's mapping
			// file or no mission is loaded, because only Init fills the table.
			GameObject zombiePrefab = zombiePrefabs[zombieType];

			/// Create a clone of the object to be spawned
			GameObject zombieClone = Instantiate(zombiePrefab, position, rotation) as GameObject;
			// The clone is tracked so that AliveZombies reports it until it dies or is destroyed.
			aliveZombies.Add(zombieClone);

			return zombieClone;
		}
		
		/// <summary>
		/// Expects data["zombie"] to be a list of objects that each have "id" and "path".
		/// Dictionary.Add throws on a repeated type, so OnMissionEnd must clear the table before a
		/// second Init. The bundle ref is released once every prefab is loaded.
		/// </summary>
		private void Init(Hashtable data)
		{
			IAssetBundleRef zombiesAssetBundle = Wendy.Instance.GetAssetBundleRef(AssetBundleId.Zombies);
			
			ArrayList zombieData = data["zombie"] as ArrayList;
			foreach (Hashtable zombie in zombieData)
			{
				ZombieType zombieType = ZombieType.GetZombieType(zombie["id"] as string);
				GameObject zombiePrefab = zombiesAssetBundle.LoadAsset<GameObject>(zombie["path"] as string);
				zombiePrefabs.Add(zombieType, zombiePrefab);
			}
			
			Wendy.Instance.ReleaseAssetBundleRef(zombiesAssetBundle);
		}
		
		private void OnMissionPrepared(Mission quest)
		{
			string mappingsFilePath = GetMappingsFilePath(quest.Region);
			string mappingsFileData =(Resources.Load(mappingsFilePath) as TextAsset).text;
			Init(MiniJSON.jsonDecode(mappingsFileData) as Hashtable);
		}

		private void OnMissionEnd(MissionEndEventArgs e)
		{
			zombiePrefabs.Clear();
			var zombiesBundle = Wendy.Instance.GetAssetBundleRef(AssetBundleId.Zombies);
			Wendy.Instance.ReleaseAssetBundleRef(zombiesBundle);
		}

		private void PopulatePool()
		{
			foreach(ZombieType zombieType in ZombieType.GetAllZombieTypes())
			{
				zombiePools[zombieType] = new List<GameObject>();
			}
		}

		private static string GetMappingsFilePath(RegionData region)
		{
			// For example, region number 3 gives the resource name
			// "city-3-character-prefab-mappings", which is joined under Data, PrefabMappings and
			// Characters.
			var fileName =  string.Format("city-{0}-character-prefab-mappings", region.Number);
			return string.Format(FileSystemHelper.Combine("Data", "PrefabMappings", "Characters", fileName));
		}
	}
} 
