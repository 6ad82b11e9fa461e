/*
 * Defines the contract each ad network adapter keeps for AdManager: load, readiness check and
 * show, once for interstitials and once for reward videos, plus LoadAll to cache everything the
 * network supports. Show methods return whether an ad was actually shown. The reward callback
 * reports success and the reward amount.
 */
using System;

namespace Cynora.ProjectZ {
    public abstract class AdNetworkAdapter {

        public AdNetworkAdapter(AdNetworkId networkId) {
            NetworkId = networkId;
        }

        /// <summary>
        /// AdManager passes this along when a reward video finishes, so the 'VideoWatched'
        /// broadcast can name the network.
        /// </summary>
        public AdNetworkId NetworkId { get; protected set; }


        public abstract void LoadInterstitial(AdLocation location);
        public abstract bool CanShowInterstitial(AdLocation location);
        public abstract bool ShowInterstitial(AdLocation location);


        public abstract void LoadRewardAdVideo(AdLocation location);
        public abstract bool CanShowRewardAdVideo(AdLocation location);
        public abstract bool ShowRewardAdVideo(AdLocation location, Action<bool, int> callback);


        public abstract void LoadAll();
    }
}
