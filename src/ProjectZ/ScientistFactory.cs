/*
 * Instantiates the scientist character for a region at a given transform. The prefab name is the
 * single string under the scientist key of that region's character mappings; the prefab is loaded
 * from the Characters asset bundle through Wendy.Instance, and the bundle reference is released
 * before the prefab is returned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Utils;

namespace Cynora.ProjectZ 
{
	public class ScientistFactory : CharacterFactoryBase
	{
		public ScientistFactory(IDictionary<string, IDictionary<string, object>> prefabsData) : base(prefabsData)
		{
		}

		public GameObject CreateScientist(RegionData region, Transform t)
		{
			GameObject prefab = GetPrefab(region);

			return Object.Instantiate(prefab, t.position, t.rotation) as GameObject;
		}
		
		private GameObject GetPrefab(RegionData region)
		{
			// retrieve mappings data for region
			IDictionary<string, object> data = PrefabsData[region.Id];

			// retrieve asset
			var assetBundleReference = Wendy.Instance.GetAssetBundleRef(AssetBundleId.Characters);
			GameObject prefab = assetBundleReference.LoadAsset<GameObject>(data[CharacterType.Scientist.Id] as string);
			Wendy.Instance.ReleaseAssetBundleRef(assetBundleReference);
			
			return prefab;
		}

	}
}
