/*
 * Loads a JSON prop mapping file for each region on first access to Instance and shares the
 * decoded data, keyed by region Id, with every prop factory it creates. Each accessor returns a
 * new factory, but all of them read the same dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Utils;
using Cynora.Helpers;

namespace Cynora.ProjectZ 
{
	public class PropFactories 
	{
		#region Fields and Properties

		// Backing field

		private IDictionary<string, IDictionary<string, object>> propPrefabsData = new Dictionary<string, IDictionary<string, object>>();

		#endregion


		#region Singleton

		private static PropFactories instance = null;

		public static PropFactories Instance 
		{
			get 
			{
				if (instance == null) 
				{
					instance = new PropFactories();
				}

				return instance;
			}
		}

		#endregion
		
		#region Constructor

		private PropFactories()
		{
			PopulatePrefabsData();
		}

		#endregion

		#region Load Data from File

		private void PopulatePrefabsData()
		{
			var regions = RegionManager.Instance.GetAllRegions();
			foreach (RegionData region in regions) 
			{
				var mappingsFilePath = GetMappingsFilePath(region);
				// A missing resource makes Resources.Load return null and this line throw.
				var rawJsonData = Resources.Load<TextAsset>(mappingsFilePath).text;
				
				IDictionary<string, object> data = 
					DictionaryUtils.HashtableToObjectDictionary(MiniJSON.jsonDecode(rawJsonData) as Hashtable);
				
				// Assignment by indexer, so a region Id seen twice keeps the later file's data.
				propPrefabsData[region.Id] = data;
			}
		}
		private static string GetMappingsFilePath(RegionData region)
		{
			// Region Number 2 gives city-2-prop-prefab-mappings under Data, PrefabMappings, Props.
			var filename = string.Format("city-{0}-prop-prefab-mappings", region.Number);
			return string.Format(FileSystemHelper.Combine("Data", "PrefabMappings", "Props", filename));
		}

		#endregion

		#region PropFactory Accessors

		public SupplyStackPropFactory GetSupplyStackFactory() 
		{
			return new SupplyStackPropFactory(propPrefabsData);
		}

		public DeadZombiePropFactory GetDeadZombieFactory() 
		{
			return new DeadZombiePropFactory(propPrefabsData);
		}

		public SafehousePropFactory GetSafehouseFactory() 
		{
			return new SafehousePropFactory(propPrefabsData);
		}

		#endregion
	}
}
