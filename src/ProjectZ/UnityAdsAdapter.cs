/*
 * Adapts Unity Ads to AdNetworkAdapter and supports only rewarded videos: the interstitial methods
 * report nothing available, and the load methods do nothing. The constructor initializes Unity Ads
 * with test mode off, and each ad location maps to a placement ID. A video is shown only when no
 * ad is already playing and the placement is ready. The caller's callback then receives a finished
 * flag and a fixed reward of 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;

namespace Cynora.ProjectZ {

	public class UnityAdsAdapter : AdNetworkAdapter {

		// MARK: Unity Ads Game IDs
		private static string UnityAdsGameId {
			get {
				return "YOUR_UNITY_ADS_GAME_ID";
			}
		}

		private const int DEFAULT_VIDEO_AD_REWARD = 1;

		// MARK: Placements IDs per location
		private static IDictionary<AdLocation, string> placementsMap = new Dictionary<AdLocation, string>()
		{
			{AdLocation.Store, "iapstoreFreeGold"},
			{AdLocation.BonusVideo, "bonusVideo"},
		};

		public UnityAdsAdapter () : base(AdNetworkId.UnityAds) {
			bool isTestAd = false;
			Advertisement.Initialize (UnityAdsGameId, isTestAd);
	    }

		public override void LoadInterstitial (AdLocation location) {
		}

		public override bool CanShowInterstitial (AdLocation location) {
			return false;
		}

		public override bool ShowInterstitial (AdLocation location) {
			return false;
		}

		public override void LoadRewardAdVideo (AdLocation location) {
		}

		public override bool CanShowRewardAdVideo (AdLocation location) {
			if (Advertisement.isShowing) {
				return false;
			}

			return Advertisement.IsReady(GetPlacement(location));
		}

		public override bool ShowRewardAdVideo (AdLocation location, System.Action<bool, int> callback) {
			if (!CanShowRewardAdVideo(location)) {
				return false;
			}

			// Unity Ads always gives a single point per video.
			ShowOptions showOptions = new ShowOptions();
			// The lambda captures location and callback, so the result is reported to the caller
			// who started this particular show.
			showOptions.resultCallback = (result) => {HandleRewardAdVideoFinished(location, result, callback); };
			Advertisement.Show(GetPlacement(location), showOptions);

			return true;
		}

		private void HandleRewardAdVideoFinished(AdLocation location, ShowResult result, System.Action<bool, int> callback) {
			// With a null callback the result is simply dropped. Any result other than Finished is
			// reported as false, still with the reward of 1.
			if (callback != null) {
				// Unity Ads *should* only call this on a finished ad, but it's safer to check for it
				bool finished = result == ShowResult.Finished;
				callback(finished, DEFAULT_VIDEO_AD_REWARD);
			}
		}

		public override void LoadAll () {
		}

		private static string GetPlacement (AdLocation location) {
			// A location with no entry in the map, anything except Store and BonusVideo, throws
			// KeyNotFoundException.
			return placementsMap[location];
		}
	}
}
