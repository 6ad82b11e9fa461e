/*
 * Adapts Facebook Audience Network interstitials to AdNetworkAdapter for the QuestOver location
 * only; reward videos are not offered. Locations map to FB placements through a static table.
 * LoadAll caches the one interstitial, and ShowInterstitial shows it only when it is ready.
 */
using System;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.Ads.Facebook;

namespace Cynora.ProjectZ {
    public class FBAudienceNetworkAdaper : AdNetworkAdapter {
        public FBAudienceNetworkAdaper() : base(AdNetworkId.FBAudienceNetwork) {

        }

        /// <summary>
        /// GetFBPlacement uses the indexer, so any location other than QuestOver throws
        /// KeyNotFoundException.
        /// </summary>
        private static IDictionary<AdLocation, FBAdPlacement> placementsMap = new Dictionary<AdLocation, FBAdPlacement>(){
            { AdLocation.QuestOver, FBAdPlacements.QuestOver }
        };

        public override void LoadInterstitial(AdLocation location) {
            FBAudienceNetwork.LoadInterstitial(GetFBPlacement(location));
        }

        public override bool CanShowInterstitial(AdLocation location) {
            return FBAudienceNetwork.HasInterstitial(GetFBPlacement(location));
        }

        /// <summary>
        /// Returns false when nothing is cached, letting AdManager try the next network.
        /// </summary>
        public override bool ShowInterstitial(AdLocation location) {
            if (!CanShowInterstitial(location)) {
                return false;
            }

            FBAudienceNetwork.ShowInterstitial(GetFBPlacement(location));

            return true;
        }
        
        public override void LoadRewardAdVideo(AdLocation location) {
        }

        /// <summary>
        /// Always false, so AdManager's reward-video search always skips this network.
        /// </summary>
        public override bool CanShowRewardAdVideo(AdLocation location) {
            return false;
        }

        public override bool ShowRewardAdVideo(AdLocation location, Action<bool, int> callback) {
            return false;
        }

        public override void LoadAll() {
            LoadInterstitial(AdLocation.QuestOver);
        }

        private static FBAdPlacement GetFBPlacement(AdLocation location) {
            return placementsMap[location];
        }
    }
}
