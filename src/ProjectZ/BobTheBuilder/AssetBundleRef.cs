/*
 * Wraps a loaded AssetBundle together with its ID, a reference count and a pinned flag. At
 * construction the bundle is classed as a scene bundle if it contains any scene paths, and as an
 * asset bundle otherwise. Both load methods check that class first, logging an error and returning
 * null on a mismatch.
 */
using UnityEngine;

namespace Cynora.ProjectZ.BobTheBuilder {
	public class AssetBundleRef : IAssetBundleRef {
        protected AssetBundle assetBundle;

        public AssetBundleRef(AssetBundleId assetBundleId, AssetBundle assetBundle, int referenceCount = 0, bool pinned = false) {
            BundleId = assetBundleId;
            this.assetBundle = assetBundle;
            ReferenceCount = referenceCount;
			BundleType = IsAssetAssetBundle(assetBundle) ? AssetBundleType.Assets : AssetBundleType.Scenes;
			Pinned = pinned;
        }
		
        public AssetBundleId BundleId { get; protected set; }
        public AssetBundleType BundleType { get; protected set; }
        public int ReferenceCount { get; protected set; }
        public bool Pinned { get; protected set; }
		
        public int IncrementReferenceCount() {
            // Both methods return the updated count; neither stops at zero.
            return ++ReferenceCount;
        }
		
        public int DecrementReferenceCount() {
            return --ReferenceCount;
        }
		
        public T LoadAsset<T>(string path) where T : Object {
            if (BundleType != AssetBundleType.Assets) {
                Debug.LogError("AssetBundleRef: Attempt to load asset from a non-asset assetbundle");
                return null;
            }
			
            // Only the last path segment is used as the asset name, so "Characters/Hero" loads
            // "Hero".
            string[] parts = path.Split('/');
            string name = parts[parts.Length - 1];
            return AssetBundleRef.LoadAssetRaw<T>(assetBundle, name);
        }
		
        public void UnloadAllAssets(bool unloadAllLoadedObjects) {
            assetBundle.Unload(unloadAllLoadedObjects);
        }
		
        public AsyncOperation LoadSceneAsync(string sceneName) {
            if (BundleType != AssetBundleType.Scenes) {
                Debug.LogError("AssetBundleRef: Attempt to load scene from a non-scene assetbundle");
                return null;
            }
			
            // The scene is loaded by name only; sceneName is not checked against the scenes in
            // this bundle.
            return Application.LoadLevelAsync(sceneName);
        }
		
        private static T LoadAssetRaw<T>(AssetBundle assetBundle, string name) where T : Object {
			return assetBundle.LoadAsset<T>(name);
        }
		
        private static bool IsAssetAssetBundle(AssetBundle assetBundle) {
			return assetBundle.GetAllScenePaths().Length == 0;
        }
    }
}
