using UnityEngine;

namespace Cynora.ProjectZ.BobTheBuilder
{
    /// <summary>
    /// A loaded bundle handed out by Wendy.GetAssetBundleRef and given back with
    /// ReleaseAssetBundleRef. A pinned bundle stays loaded.
    /// </summary>
    public interface IAssetBundleRef
    {
        AssetBundleId BundleId { get; }
        bool Pinned { get; }

        int IncrementReferenceCount();
        int DecrementReferenceCount();

        T LoadAsset<T>(string path) where T : Object;
        AsyncOperation LoadSceneAsync(string sceneName);
        void UnloadAllAssets(bool unloadAllLoadedObjects);
    }
}
