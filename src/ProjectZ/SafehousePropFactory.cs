/*
 * Instantiates the safehouse prop for a region at a given transform. The region's prop mappings
 * hold a single prefab name under the safehouse key, so every call for one region yields the same
 * prefab, loaded from the Props asset bundle through Wendy.Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Utils;

namespace Cynora.ProjectZ 
{
	public class SafehousePropFactory : PropFactoryBase
	{
		public SafehousePropFactory(IDictionary<string, IDictionary<string, object>> prefabsData) : base(prefabsData)
		{
		}
		
		public GameObject CreateSafehouse(RegionData region, Transform t)
		{
			GameObject prefab = GetPrefab(region);

			return Object.Instantiate(prefab, t.position, t.rotation) as GameObject;
		}
		
		private GameObject GetPrefab(RegionData region)
		{
			// retrieve mapping data for region
			IDictionary<string, object> data = PrefabsData[region.Id];
			
			// retrieve asset
			var assetBundleReference = Wendy.Instance.GetAssetBundleRef(AssetBundleId.Props);
			GameObject prefab = assetBundleReference.LoadAsset<GameObject>(data[PropType.Safehouse.Id] as string);
			Wendy.Instance.ReleaseAssetBundleRef(assetBundleReference);

			return prefab;
		}

	}
}
