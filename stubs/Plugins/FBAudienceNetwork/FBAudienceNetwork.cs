// Stand-in for the game's Facebook Audience Network bridge (Cynora.Ads.Facebook), which only hands
// calls to Facebook's ad SDK: no ad service is behind it. An interstitial is loaded when asked,
// then reported available; showing it prints it and puts it on the stand-ins' AdScreen. Every
// call is recorded in Log and printed.
using StandIns;

namespace Cynora.Ads.Facebook
{
    public sealed class FBAdPlacement
    {
        internal string PlacementId { get; private set; }

        public static FBAdPlacement New(string placementId, string description) { return new FBAdPlacement { PlacementId = placementId }; }
    }

    public static class FBAudienceNetwork
    {
        public static readonly CallLog Log = new CallLog("FBAudienceNetwork");
        private static readonly AdCache interstitials = new AdCache(Log);

        public static void LoadInterstitial(FBAdPlacement placement) { interstitials.Load("FBAudienceNetwork.LoadInterstitial", placement.PlacementId); }

        public static bool HasInterstitial(FBAdPlacement placement) { return interstitials.Has(placement.PlacementId); }

        public static void ShowInterstitial(FBAdPlacement placement) { interstitials.Show("FBAudienceNetwork.ShowInterstitial", placement.PlacementId); }
    }
}
