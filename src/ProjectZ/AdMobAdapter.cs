/*
 * Wraps the AdMob interstitial API behind AdNetworkAdapter, supporting only the QuestOver location
 * and no reward videos. Locations are translated to AdMob ad units through a static map. LoadAll
 * caches that one interstitial, and ShowInterstitial shows it only when AdMob reports it ready.
 */
using System;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.Ads.AdMob;

namespace Cynora.ProjectZ {
    public class AdMobAdapter : AdNetworkAdapter {
        public AdMobAdapter() : base(AdNetworkId.AdMob) {
            
        }

        /// <summary>
        /// GetAdUnit uses the indexer, so any location other than QuestOver throws
        /// KeyNotFoundException.
        /// </summary>
        private static IDictionary<AdLocation, AdMobAdUnit> adUnitsMap = new Dictionary<AdLocation, AdMobAdUnit>(){
            { AdLocation.QuestOver, AdMobAdUnits.QuestOver }
        };

        public override void LoadInterstitial(AdLocation location) {
            AdMob.LoadInterstitial(GetAdUnit(location));
        }

        public override bool CanShowInterstitial(AdLocation location) {
            return AdMob.HasInterstitial(GetAdUnit(location));
        }

        /// <summary>
        /// Returns false without calling AdMob when nothing is cached, which lets AdManager fall
        /// through to the next network.
        /// </summary>
        public override bool ShowInterstitial(AdLocation location) {
            if (!CanShowInterstitial(location)) {
                return false;
            }

            AdMob.ShowInterstitial(GetAdUnit(location));

            return true;
        }
        
        public override void LoadRewardAdVideo(AdLocation location) {
            // not supported
        }

        /// <summary>
        /// Always false, so AdManager's reward-video search never picks AdMob.
        /// </summary>
        public override bool CanShowRewardAdVideo(AdLocation location) {
            return false; // not supported
        }

        public override bool ShowRewardAdVideo(AdLocation location, Action<bool, int> callback) {
            return false; // not supported
        }

        public override void LoadAll() {
            LoadInterstitial(AdLocation.QuestOver);
        }

        private static AdMobAdUnit GetAdUnit(AdLocation location) {
            return adUnitsMap[location];
        }
    }
}
