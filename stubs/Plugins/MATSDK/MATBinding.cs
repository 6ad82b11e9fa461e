// Stand-in for the MobileAppTracking SDK's MATBinding (install and session tracking): each call is
// recorded in Log and printed; nothing is sent.
using StandIns;

namespace MATSDK
{
    public static class MATBinding
    {
        public static readonly CallLog Log = new CallLog("MAT");

        public static void Init(string advertiserId, string conversionKey) { Log.Record("MATBinding.Init " + advertiserId + " " + conversionKey); }

        public static void SetExistingUser(bool existingUser) { Log.Record("MATBinding.SetExistingUser " + existingUser); }

        public static void MeasureSession() { Log.Record("MATBinding.MeasureSession"); }
    }
}
