/*
 * Instantiates the survivor character for a mission at a given transform. It takes the mission
 * rather than the region so it can tell tutorial missions apart. The prefab name is read from the
 * region's character mappings under the key BuildKey returns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Utils;

namespace Cynora.ProjectZ 
{
	public class SurvivorFactory : CharacterFactoryBase
	{
		public SurvivorFactory(IDictionary<string, IDictionary<string, object>> prefabsData) : base(prefabsData)
		{
		}

		public GameObject CreateSurvivor(Mission quest, Transform t)
		{
			GameObject prefab = GetPrefab(quest);

			return Object.Instantiate(prefab, t.position, t.rotation) as GameObject;
		}
		
		private GameObject GetPrefab(Mission quest)
		{
			// retrieve mappings data for region
			IDictionary<string, object> mappings = PrefabsData[quest.Region.Id];

			// If tutorial mission, we need a different prefab
			var key = BuildKey(quest);
			
			// retrieve asset
			var assetBundleReference = Wendy.Instance.GetAssetBundleRef(AssetBundleId.Characters);
			GameObject prefab = assetBundleReference.LoadAsset<GameObject>(mappings[key] as string);
			Wendy.Instance.ReleaseAssetBundleRef(assetBundleReference);

			return prefab;
		}
		
		private static string BuildKey(Mission quest)
		{
			// A mission in a series of type TutorialSeries uses the key survivor-tutorial; any
			// other uses survivor, so region mappings need both keys where both kinds occur.
			if (IsTutorialQuest(quest)) 
			{
				return string.Format("{0}-tutorial", CharacterType.Survivor.Id);
			}
			
			return CharacterType.Survivor.Id;
		}
		
		private static bool IsTutorialQuest(Mission quest) 
		{
			return quest.Series.Type.Equals(SeriesType.TutorialSeries);
		}

	}
}
