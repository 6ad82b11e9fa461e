/*
 * Adapts Heyzap interstitials to AdNetworkAdapter for the QuestOver placement; reward videos are
 * not offered. The SDK is started from the constructor with automatic fetching disabled, so ads
 * are fetched only when LoadInterstitial or LoadAll asks for them. ShowInterstitial shows an ad
 * only when HZInterstitialAd reports one available.
 */
using System;
using System.Collections.Generic;

namespace Cynora.ProjectZ
{
    public class HeyzapAdapter : AdNetworkAdapter
    {
        public HeyzapAdapter () : base(AdNetworkId.Heyzap)
        {
            HeyzapAds.start (PublisherId, HeyzapAds.FLAG_DISABLE_AUTOMATIC_FETCHING);
        }

        /// <summary>
        /// Placement names by location. GetPlacement uses the indexer, so any other location throws
        /// KeyNotFoundException.
        /// </summary>
        private static IDictionary<AdLocation, string> placementsMap = new Dictionary<AdLocation, string> () {
            { AdLocation.QuestOver, "quest-over" }
        };

		public override void LoadInterstitial (AdLocation location)
		{
            HZInterstitialAd.fetch(GetPlacement(location));
        }

        public override bool CanShowInterstitial (AdLocation location)
		{
            return HZInterstitialAd.isAvailable(GetPlacement(location));
        }

        /// <summary>
        /// Returns false when nothing is available, letting AdManager move on to the next network.
        /// </summary>
        public override bool ShowInterstitial (AdLocation location)
		{
            if (!CanShowInterstitial(location)) {
                return false;
            }

            HZInterstitialAd.show(GetPlacement(location));

            return true;
        }
        
        public override void LoadRewardAdVideo (AdLocation location)
		{
            // Not supported
        }
            
        public override bool CanShowRewardAdVideo (AdLocation location)
		{
            // Not supported
            return false;
        }

        public override bool ShowRewardAdVideo (AdLocation location, Action<bool, int> callback)
		{
            // Not supported
            return false;
        }

		public override void LoadAll ()
		{
            LoadInterstitial (AdLocation.QuestOver);
        }

        private static string GetPlacement (AdLocation location) {
            return placementsMap [location];
        }

        /// <summary>
        /// Supplies the publisher identifier that the constructor passes to HeyzapAds.start.
        /// </summary>
        public string PublisherId {
            get {
                return "YOUR_HEYZAP_PUBLISHER_ID";
            }
        }
    }
}
