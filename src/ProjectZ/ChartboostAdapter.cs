/*
 * Adapts the Chartboost SDK to AdNetworkAdapter, covering interstitials at QuestOver and
 * MainMenuCrossPromotion and rewarded videos at Store and BonusVideo. Video completion arrives
 * through Chartboost's static didCompleteRewardedVideo event, which the constructor subscribes to.
 * The adapter remembers the callback from the latest ShowRewardAdVideo call and invokes it with
 * success and the SDK's reward amount.
 */
using System;
using System.Collections.Generic;
using Cynora.Behaviours;
using ChartboostSDK;

namespace Cynora.ProjectZ {
    public class ChartboostAdapter : AdNetworkAdapter {

        /// <summary>
        /// Callback of the most recently shown reward video; null until the first one is shown.
        /// </summary>
        private Action<bool, int> lastCallback;

        public ChartboostAdapter() : base(AdNetworkId.Chartboost) {
            // The event is static, so every ChartboostAdapter instance adds its own handler.
            Chartboost.didCompleteRewardedVideo += HandleRewardAdVideoFinished;
        }

        /// <summary>
        /// GetCBLocation uses the indexer on this map, so any unmapped location throws
        /// KeyNotFoundException.
        /// </summary>
        private static IDictionary<AdLocation, CBLocation> locationsMap = new Dictionary<AdLocation, CBLocation>(){
            { AdLocation.QuestOver, ChartboostLocations.QuestOver },
            { AdLocation.MainMenuCrossPromotion, ChartboostLocations.MainMenuCrossPromotion },
            { AdLocation.Store, ChartboostLocations.IAPStoreFreeGold },
            { AdLocation.BonusVideo, ChartboostLocations.BonusVideo },
        };

        public override void LoadInterstitial(AdLocation location) {
            Chartboost.cacheInterstitial(GetCBLocation(location));
        }

        public override bool CanShowInterstitial(AdLocation location) {
            return Chartboost.hasInterstitial(GetCBLocation(location));
        }

        public override bool ShowInterstitial(AdLocation location) {
            if (!CanShowInterstitial(location)) {
                return false;
            }

            Chartboost.showInterstitial(GetCBLocation(location));
            return true;
        }

        public override void LoadRewardAdVideo(AdLocation location) {
            Chartboost.cacheRewardedVideo(GetCBLocation(location));
        }

        /// <summary>
        /// While any Chartboost view is visible this reports no video, even if one is cached.
        /// </summary>
        public override bool CanShowRewardAdVideo(AdLocation location) {
            if (Chartboost.isAnyViewVisible()) {
                return false;
            }
            return Chartboost.hasRewardedVideo(GetCBLocation(location));
        }

        public override bool ShowRewardAdVideo(AdLocation location, Action<bool, int> callback) {
            if (!CanShowRewardAdVideo(location)) {
                return false;
            }

            lastCallback = callback;
            Chartboost.showRewardedVideo(GetCBLocation(location));

            return true;
        }

        public override void LoadAll() {
            LoadInterstitial(AdLocation.QuestOver);
            LoadInterstitial(AdLocation.MainMenuCrossPromotion);
            LoadRewardAdVideo(AdLocation.Store);
            LoadRewardAdVideo(AdLocation.BonusVideo);
        }

        /// <summary>
        /// Only completions are reported here, always as success, with the SDK's reward amount. The
        /// event's location is not used to choose the callback.
        /// </summary>
        private void HandleRewardAdVideoFinished(CBLocation location, int reward) {
            if (lastCallback != null) {
                lastCallback(true, reward);
            }
        }

        private static CBLocation GetCBLocation(AdLocation location) {
            return locationsMap[location];
        }

        /// <summary>
        /// Reverse lookup by linear search over the map. Returns AdLocation.None when the
        /// Chartboost location has no entry.
        /// </summary>
        private static AdLocation GetAdLocation(CBLocation location) {
            foreach (KeyValuePair<AdLocation, CBLocation> entry in locationsMap) {
                if (entry.Value.Equals(location)) {
                    return entry.Key;
                }
            }

            return AdLocation.None;
        }
    }
}
