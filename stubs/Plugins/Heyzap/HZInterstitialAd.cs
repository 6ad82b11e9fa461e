// Stand-in for the Heyzap SDK's HZInterstitialAd: an ad is loaded when fetched, then reported
// available; showing it prints it and puts it on the stand-ins' AdScreen. Calls go to
// HeyzapAds.Log.
using StandIns;

public static class HZInterstitialAd
{
    private static readonly AdCache ads = new AdCache(HeyzapAds.Log);

    public static void fetch(string tag) { ads.Load("HZInterstitialAd.fetch", tag); }

    public static bool isAvailable(string tag) { return ads.Has(tag); }

    public static void show(string tag) { ads.Show("HZInterstitialAd.show", tag); }
}
