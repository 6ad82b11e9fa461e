using System.Collections;
using UnityEngine;

using Cynora.Behaviours;
using Cynora.Persistence;
using Cynora.ProjectZ.BobTheBuilder;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// The motion comic's scene on the first launch. When AppInitializer reports that the
    /// prerequisite bundles are there, it records the comic as seen, so later launches go
    /// straight to AppInitializer, and loads UIScene from its bundle.
    /// </summary>
    public class TitleSceneController : MonoBehaviour
    {
        /// <summary>
        /// The listener is added in Start, not Awake: the scene load clears the messenger's
        /// listeners after Awake.
        /// </summary>
        void Start() {
            Messenger.AddListener("PrerequisiteAssetsDownloaded", OnPrerequisiteAssetsDownloaded);
        }

        private void OnPrerequisiteAssetsDownloaded() {
            IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
            persistentStore.SetBool("MotionComic-Scene1", true);
            persistentStore.Save();

            StartCoroutine(LoadUIScene());
        }

        private IEnumerator LoadUIScene() {
            IAssetBundleRef assetBundle = UnityPersistentSingleton<Wendy>.Instance.GetAssetBundleRef(AssetBundleId.UIScenes);
            yield return assetBundle.LoadSceneAsync("UIScene");

            UnityPersistentSingleton<Wendy>.Instance.ReleaseAssetBundleRef(assetBundle);
        }

        private void OnDestroy() {
            Messenger.RemoveListener("PrerequisiteAssetsDownloaded", OnPrerequisiteAssetsDownloaded);
        }
    }
}
