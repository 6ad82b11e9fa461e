/*
 * Instantiates a supply stack prop whose prefab matches a requested height. The height selects the
 * key in the region's supply-stack mappings, and the prefab is loaded from the Props asset bundle
 * through Wendy.Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Utils;

namespace Cynora.ProjectZ 
{
	public class SupplyStackPropFactory : PropFactoryBase
	{
		public SupplyStackPropFactory(IDictionary<string, IDictionary<string, object>> prefabsData) : base(prefabsData)
		{
		}
		
		public GameObject CreateStack(RegionData region, int stackHeight, Transform t)
		{
			GameObject prefab = GetPrefab(region, stackHeight);

			return Object.Instantiate(prefab, t.position, t.rotation) as GameObject;
		}

		private GameObject GetPrefab(RegionData region, int stackHeight)
		{
			// retrieve mappings data for region
			IDictionary<string, object> mappings = PrefabsData[region.Id];
			
			// retrieve data for supply stacks
			IDictionary<string, object> supplyStacksMappings = mappings[PropType.SupplyStack.Id] as IDictionary<string, object>;

			// pick a supply stack with the target size
			var key = BuildStackKey(stackHeight);
			
			// retrieve asset
			var assetBundleReference = Wendy.Instance.GetAssetBundleRef(AssetBundleId.Props);
			GameObject prefab = assetBundleReference.LoadAsset<GameObject>(supplyStacksMappings[key] as string);
			Wendy.Instance.ReleaseAssetBundleRef(assetBundleReference);
			
			return prefab;
		}
		
		private static string BuildStackKey(int stackHeight)
		{
			// Height 3 gives supply-stack-3; the mappings need an entry for each height used, and
			// the supply collector quest assembler skips counts of zero or less before calling.
			return string.Format("{0}-{1}", PropType.SupplyStack.Id, stackHeight);
		}

	}
}
