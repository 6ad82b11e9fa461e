// Stand-in for the game's AdMob bridge (Cynora.Ads.AdMob), which only hands calls to Google's
// AdMob SDK: no ad service is behind it. An interstitial is loaded when asked, then reported
// available; showing it prints it and puts it on the stand-ins' AdScreen. Every call is recorded
// in Log and printed.
using StandIns;

namespace Cynora.Ads.AdMob
{
    public sealed class AdMobAdUnit
    {
        internal string Id { get; private set; }

        public static AdMobAdUnit New(string id, string description) { return new AdMobAdUnit { Id = id }; }
    }

    public static class AdMob
    {
        public static readonly CallLog Log = new CallLog("AdMob");
        private static readonly AdCache interstitials = new AdCache(Log);

        public static void LoadInterstitial(AdMobAdUnit adUnit) { interstitials.Load("AdMob.LoadInterstitial", adUnit.Id); }

        public static bool HasInterstitial(AdMobAdUnit adUnit) { return interstitials.Has(adUnit.Id); }

        public static void ShowInterstitial(AdMobAdUnit adUnit) { interstitials.Show("AdMob.ShowInterstitial", adUnit.Id); }
    }
}
