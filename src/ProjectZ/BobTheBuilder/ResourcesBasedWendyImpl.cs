/*
 * Implements IWendyImpl for content already inside the build. Update checks succeed at once,
 * downloads do nothing, and each bundle ref is a new ResourcesBasedAssetBundleRef.
 */
using System;

namespace Cynora.ProjectZ.BobTheBuilder
{
    public class ResourcesBasedWendyImpl : IWendyImpl
    {
        public ResourcesBasedWendyImpl()  {
            CheckingForUpdates = false;
        }

        public bool CheckingForUpdates {
            get; protected set;
        }

        public UpdateStage UpdateStage {
            get; protected set;
        }

        public float Progress {
            get; protected set;
        }

        public int DownloadSize {
            get; protected set;
        }

        public int TotalDownloadCount {
            get {
                return 0;
            }
        }

        public int CurrentDownloadCount {
            get {
                return 0;
            }
        }

        public bool NetworkConnectivityIssue {
            get {
                return false;
            }
        }

        /// <summary>
        /// The callback runs synchronously inside this call, with success and no failure reason.
        /// </summary>
        public void CheckForUpdates(Action<bool, UpdateFailureReason> callback) {
            CheckingForUpdates = false;
            callback(true, UpdateFailureReason.None);
        }

        public void StopCheckForUpdates() {
        }

        /// <summary>
        /// Regions numbered below 4 count as available: region 3 is available, region 4 is not.
        /// </summary>
        public bool AreAssetBundlesAvailable(RegionData region) {
            return (region.Number < 4) ? true : false;
        }

        public void DownloadAssetBundles(RegionData region) {
        }

        /// <summary>
        /// A new ref is made on each call, so two calls for one id return distinct objects.
        /// </summary>
        public IAssetBundleRef GetAssetBundleRef(AssetBundleId assetbundleId) {
            return new ResourcesBasedAssetBundleRef(assetbundleId);
        }

        public int GetAssetBundlesDownloadSize(RegionData region) {
            // The size is fixed at 3 * 1024 * 1024 * 10 = 31,457,280 for every region.
            return 3 * 1024 * 1024 * 10;
        }

        public void ReleaseAssetBundleRef(IAssetBundleRef assetBundleRef) {
        }
    }
}
