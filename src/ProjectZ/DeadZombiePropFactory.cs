/*
 * Instantiates a randomly chosen dead zombie prop for a region at a given transform. The prefab
 * name comes from the dead-zombie entry of the region's prop mappings, and the prefab is loaded
 * from the Props asset bundle through Wendy.Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Utils;

namespace Cynora.ProjectZ 
{
	public class DeadZombiePropFactory : PropFactoryBase
	{
		public DeadZombiePropFactory(IDictionary<string, IDictionary<string, object>> prefabsData) : base(prefabsData)
		{
		}

		public GameObject CreateDeadZombie(RegionData region, Transform t)
		{
			GameObject prefab = GetRandomPrefab(region);

			return Object.Instantiate(prefab, t.position, t.rotation) as GameObject;
		}
		
		private GameObject GetRandomPrefab(RegionData region)
		{
			// retrieve mappings data for region
			IDictionary<string, object> mappings = PrefabsData[region.Id];
			
			// retrieve data for dead zombies
			IDictionary<string, object> deadZombiesMappings = mappings[PropType.DeadZombie.Id] as IDictionary<string, object>;

			// pick any one of the dead zombies
			var key = BuildKey(Random.Range(0, deadZombiesMappings.Count));

			// retrieve asset
			var assetBundleReference = Wendy.Instance.GetAssetBundleRef(AssetBundleId.Props);
			GameObject prefab = assetBundleReference.LoadAsset<GameObject>(deadZombiesMappings[key] as string);
			Wendy.Instance.ReleaseAssetBundleRef(assetBundleReference);

			return prefab;
		}

		private static string BuildKey(int index)
		{
			// Random.Range with int bounds excludes the upper bound, so with three mappings the
			// index is 0 to 2 and this gives dead-zombie-1 to dead-zombie-3; entries must be
			// numbered from 1 without gaps.
			return string.Format("{0}-{1}", PropType.DeadZombie.Id, index + 1);
		}

	}
}
