/*
 * Creates bait characters. It looks up the region's prefab mapping, loads the bait prefab from the
 * characters asset bundle, and instantiates it at a marker's position and rotation.
 */
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class BaitFactory : CharacterFactoryBase
    {
        public BaitFactory(IDictionary<string, IDictionary<string, object>> prefabsData)
            : base(prefabsData)
        {
        }

        public GameObject CreateBait(RegionData region, Transform t)
        {
            GameObject go = GetPrefab(region);

            GameObject bait = UnityEngine.Object.Instantiate(go, t.position, t.rotation) as GameObject;

            return bait;
        }

        private GameObject GetPrefab(RegionData region)
        {
            // The outer key is the region id; the inner mapping is keyed by character type id and
            // gives the prefab's asset name.
            IDictionary<string, object> mapping = PrefabsData[region.Id];

            // The bundle reference is held only while the asset loads and is released right after.
            IAssetBundleRef charactersBundle = Wendy.Instance.GetAssetBundleRef(AssetBundleId.Characters);
            GameObject prefab = charactersBundle.LoadAsset<GameObject>(mapping[CharacterType.Bait.Id] as string);
            Wendy.Instance.ReleaseAssetBundleRef(charactersBundle);

            return prefab;
        }
    }
}
