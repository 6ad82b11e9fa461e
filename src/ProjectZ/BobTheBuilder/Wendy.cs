/*
 * A persistent singleton facade for asset bundle updates and access. Every property and method
 * forwards to an IWendyImpl created in Awake. GetImpl always builds an AssetBundlesBasedWendyImpl.
 * Members used before Awake has run hit a null impl.
 */
using System;
using UnityEngine;

using Cynora.Behaviours;

namespace Cynora.ProjectZ.BobTheBuilder
{
    public class Wendy : UnityPersistentSingleton<Wendy>
    {
        private IWendyImpl impl;

        public Wendy()
        { }

        /// <summary>
        /// impl is assigned only after base.Awake returns, so nothing in base.Awake can use the
        /// forwarding members.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            impl = GetImpl();
        }

        public bool CheckingForUpdates {
            get {
                return impl.CheckingForUpdates;
            }
        }

        public UpdateStage UpdateStage {
            get {
                return impl.UpdateStage;  
            }
        }

        public float Progress {
            get {
                return impl.Progress;
            }
        }

        public int DownloadSize {
            get {
                return impl.DownloadSize;
            }
        }

        public int TotalDownloadCount {
            get {
                return impl.TotalDownloadCount;
            }
        }

        public int CurrentDownloadCount {
            get {
                return impl.CurrentDownloadCount;
            }
        }

        public bool NetworkConnectivityIssue {
            get {
                return impl.NetworkConnectivityIssue;
            }
        }

        public void CheckForUpdates(Action<bool, UpdateFailureReason> callback) {
            impl.CheckForUpdates(callback);
        }

        public void StopCheckForUpdates() {
            impl.StopCheckForUpdates();
        }

        public bool AreAssetBundlesAvailable(RegionData region) {
            return impl.AreAssetBundlesAvailable(region);
        }

        public void DownloadAssetBundles(RegionData region) {
            impl.DownloadAssetBundles(region);
        }

        public int GetAssetBundlesDownloadSize(RegionData region) {
            return impl.GetAssetBundlesDownloadSize(region);
        }

        public IAssetBundleRef GetAssetBundleRef(AssetBundleId bundleId) {
            return impl.GetAssetBundleRef(bundleId);  
        }

        public void ReleaseAssetBundleRef(IAssetBundleRef bundle) {
            impl.ReleaseAssetBundleRef(bundle);
        }

        /// <summary>
        /// Changing the type built here switches the backend for all callers, since they only talk
        /// to Wendy.
        /// </summary>
        private static IWendyImpl GetImpl() {
            return new AssetBundlesBasedWendyImpl();
        }
    }
}
