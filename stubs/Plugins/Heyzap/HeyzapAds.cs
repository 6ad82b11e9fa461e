// Stand-in for the Heyzap SDK's HeyzapAds: start is recorded and printed; no ad service is behind
// it.
using StandIns;

public static class HeyzapAds
{
    public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1;

    public static readonly CallLog Log = new CallLog("Heyzap");

    public static void start(string publisherId, int flags) { Log.Record("HeyzapAds.start " + publisherId + " " + flags); }
}
