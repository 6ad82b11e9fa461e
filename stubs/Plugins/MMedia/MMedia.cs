// Stand-in for the game's Millennial Media bridge (Cynora.Ads.MMedia), which only hands calls to
// the Millennial Media SDK: no ad service is behind it. An interstitial is loaded when asked, then
// reported available; showing it prints it and puts it on the stand-ins' AdScreen. Every call is
// recorded in Log and printed.
using StandIns;

namespace Cynora.Ads.MMedia
{
    public sealed class MMediaAPID
    {
        internal string Apid { get; private set; }

        public static MMediaAPID New(string apid, string description) { return new MMediaAPID { Apid = apid }; }
    }

    public static class MMedia
    {
        public static readonly CallLog Log = new CallLog("MMedia");
        private static readonly AdCache interstitials = new AdCache(Log);

        public static void LoadInterstitial(MMediaAPID apid) { interstitials.Load("MMedia.LoadInterstitial", apid.Apid); }

        public static bool HasInterstitial(MMediaAPID apid) { return interstitials.Has(apid.Apid); }

        public static void ShowInterstitial(MMediaAPID apid) { interstitials.Show("MMedia.ShowInterstitial", apid.Apid); }
    }
}
