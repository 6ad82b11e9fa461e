/*
 * Loads a JSON prefab mapping file for each region and supplies the result to the character
 * factories. The first read of Instance runs the constructor, which reads every region's resource
 * file once and stores the decoded object under the region Id. Each Get...Factory call builds a
 * new factory around this same dictionary, so all factories read one shared set of mappings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Utils;
using Cynora.Helpers;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
	public class CharacterFactories
	{
		#region Fields and Properties

		// Backing field
		
		private IDictionary<string, IDictionary<string, object>> characterPrefabsData = new Dictionary<string, IDictionary<string, object>>();

		#endregion

		#region Singleton

		private static CharacterFactories instance = null;
		
		public static CharacterFactories Instance 
		{
			get 
			{
				if (instance == null) 
				{
					// Built on first access only, so the files are read once and later calls reuse
					// the loaded data.
					instance = new CharacterFactories();
				}
				
				return instance;
			}
		}
		
		#endregion
		
		#region Constructor

		private CharacterFactories()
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
				// Resources.Load returns null for a missing asset, so a region without a mapping
				// file fails here.
				var rawJsonData = Resources.Load<TextAsset>(mappingsFilePath).text;
				
				IDictionary<string, object> data = 
					DictionaryUtils.HashtableToObjectDictionary(MiniJSON.jsonDecode(rawJsonData) as Hashtable);

				characterPrefabsData[region.Id] = data;
			}
		}
		
		private static string GetMappingsFilePath(RegionData region)
		{
			// Region Number 3 gives city-3-character-prefab-mappings under Data, PrefabMappings,
			// Characters.
			var filename = string.Format("city-{0}-character-prefab-mappings", region.Number);
			return string.Format(FileSystemHelper.Combine("Data", "PrefabMappings", "Characters", filename));
		}
		
		#endregion

		#region Character Factory Accessors

		public BaitFactory GetBaitFactory() 
		{
			return new BaitFactory(characterPrefabsData);
		}

		public RefugeeFactory GetRefugeeFactory() 
		{
			return new RefugeeFactory(characterPrefabsData);
		}

		public ScientistFactory GetScientistFactory() 
		{
			return new ScientistFactory(characterPrefabsData);
		}

		public SupplyCollectorFactory GetSupplyCollectorFactory() 
		{
			return new SupplyCollectorFactory(characterPrefabsData);
		}

		public SurvivorFactory GetSurvivorFactory() 
		{
			return new SurvivorFactory(characterPrefabsData);
		}

		#endregion
	}
}
