/*
 * Adapts MMedia interstitials to AdNetworkAdapter, using APIDs looked up per location; only
 * QuestOver is mapped, and reward videos are not offered. LoadAll caches that interstitial.
 * ShowInterstitial shows it only when MMedia reports it ready and otherwise returns false, so
 * AdManager can move on.
 */
using System;
using System.Collections.Generic;
using Cynora.ProjectZ;
using Cynora.Ads.MMedia;

namespace Cynora.ProjectZ
{
	public class MMediaAdapter : AdNetworkAdapter
	{
		public MMediaAdapter () : base(AdNetworkId.MMedia)
		{
		}

		/// <summary>
		/// GetAPID uses the indexer, so any location other than QuestOver throws
		/// KeyNotFoundException.
		/// </summary>
		private static IDictionary<AdLocation, MMediaAPID> aPIDsMap = new Dictionary<AdLocation, MMediaAPID> () {
			{ AdLocation.QuestOver, MMediaAPIDs.QuestOver }
		};

		public override void LoadInterstitial (AdLocation location)
		{
			MMedia.LoadInterstitial (GetAPID (location));
		}

		public override bool CanShowInterstitial (AdLocation location)
		{
			return MMedia.HasInterstitial (GetAPID (location));
		}

		public override bool ShowInterstitial (AdLocation location)
		{
			if (!CanShowInterstitial (location)) {
				return false;
			}

			MMedia.ShowInterstitial (GetAPID (location));

			return true;
		}
		
		public override void LoadRewardAdVideo (AdLocation location)
		{
			// Not supported
		}
			
		/// <summary>
		/// Always false, so AdManager's reward-video search never picks MMedia.
		/// </summary>
		public override bool CanShowRewardAdVideo (AdLocation location)
		{
			// not supported
			return false;
		}

		public override bool ShowRewardAdVideo (AdLocation location, Action<bool, int> callback)
		{
			// not supported
			return false;
		}

		public override void LoadAll ()
		{
			LoadInterstitial (AdLocation.QuestOver);
		}

		private static MMediaAPID GetAPID (AdLocation location) {
			return aPIDsMap [location];
		}
	}
}
