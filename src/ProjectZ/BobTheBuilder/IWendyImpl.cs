/*
 * Defines a contract for update checks and region asset bundles: the check reports through a
 * callback, its progress and download counts are read from properties, and each reference
 * GetAssetBundleRef hands out goes back through ReleaseAssetBundleRef.
 */
using System;

namespace Cynora.ProjectZ.BobTheBuilder
{
    public interface IWendyImpl
    {
        bool CheckingForUpdates { get; }
        UpdateStage UpdateStage { get; }
        float Progress { get; }
        int DownloadSize { get; }
        int TotalDownloadCount { get; }
        int CurrentDownloadCount { get; }
        bool NetworkConnectivityIssue { get; }

        /// <summary>
        /// The callback gets a success flag and an UpdateFailureReason.
        /// </summary>
        void CheckForUpdates(Action<bool, UpdateFailureReason> callback);
        void StopCheckForUpdates();

        bool AreAssetBundlesAvailable(RegionData region);

        void DownloadAssetBundles(RegionData region);

        int GetAssetBundlesDownloadSize(RegionData region);

        IAssetBundleRef GetAssetBundleRef(AssetBundleId assetbundleId);

        void ReleaseAssetBundleRef(IAssetBundleRef assetBundleRef);
    }

    public enum UpdateFailureReason
    {
        /// <summary>
        /// None is the zero value, standing for no failure.
        /// </summary>
        None,
        FreeSpaceUnavailable
    }
}
