/*
 * Instantiates a refugee for a mission at a given transform. Unlike the single-path factories, the
 * region's refugee entry is a list of nodes, and one is picked at random on every call, so
 * successive refugees can use different prefabs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Utils;

namespace Cynora.ProjectZ 
{
	public class RefugeeFactory : CharacterFactoryBase
	{
		public RefugeeFactory(IDictionary<string, IDictionary<string, object>> prefabsData) : base(prefabsData)
		{
		}

		public GameObject CreateRefugee(Mission quest, Transform t)
		{
			GameObject prefab = GetPrefab(quest);

			return Object.Instantiate(prefab, t.position, t.rotation) as GameObject;
		}
		
		private GameObject GetPrefab(Mission quest)
		{
			// retrieve mappings data for region
			IDictionary<string, object> mappings = PrefabsData[quest.Region.Id];
			
			// retrieve data for refugees
			ArrayList refugeeMappingsNode = mappings[CharacterType.Refugee.Id] as ArrayList;

			var prefabPath = SelectRandomPrefabPath(refugeeMappingsNode);

			// retrieve asset
			var assetBundleReference = Wendy.Instance.GetAssetBundleRef(AssetBundleId.Characters);
			GameObject prefab = assetBundleReference.LoadAsset<GameObject>(prefabPath);
			Wendy.Instance.ReleaseAssetBundleRef(assetBundleReference);

			return prefab;
		}


		private static string SelectRandomPrefabPath(ArrayList list)
		{
			// Random.Range's int upper bound is exclusive, so any list index can be chosen; each
			// node must carry its prefab name under path.
			Hashtable node = list[Random.Range(0, list.Count)] as Hashtable;
			return node["path"] as string;
		}

	}
}
