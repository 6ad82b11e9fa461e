/*
 * Implements IAssetBundleRef over Unity's Resources folder. Assets load with Resources.Load by
 * path and scenes load by name, while reference counting and unloading do nothing.
 */
using System;
using UnityEngine;

namespace Cynora.ProjectZ.BobTheBuilder
{
    public class ResourcesBasedAssetBundleRef : IAssetBundleRef
    {
        public ResourcesBasedAssetBundleRef(AssetBundleId bundleId)
        {
            BundleId   = bundleId;
            Pinned     = false;
        }

        public AssetBundleId      BundleId       { get; protected set; }
        /// <summary>
        /// BundleType is never assigned here, so it keeps its enum default.
        /// </summary>
        public AssetBundleType    BundleType     { get; protected set; }
        public int                ReferenceCount { get; set; }
        public bool               Pinned         { get; protected set; }
        
        /// <summary>
        /// Both count methods return ReferenceCount unchanged.
        /// </summary>
        public int IncrementReferenceCount() {
            return ReferenceCount; 
        }

        public int DecrementReferenceCount() {
            return ReferenceCount;
        }

        public T LoadAsset<T>(string path) where T : UnityEngine.Object {
            return Resources.Load<T>(path);  
        }

        public void UnloadAllAssets(bool unloadAllLoadedObjects) {
        }

        /// <summary>
        /// The scene loads as a normal, non-additive level by name, regardless of BundleId.
        /// </summary>
        public AsyncOperation LoadSceneAsync(string sceneName) {
            return Application.LoadLevelAsync(sceneName);
        }
    }
}
