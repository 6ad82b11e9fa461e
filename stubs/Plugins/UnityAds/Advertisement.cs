// Stand-in for Unity Ads (UnityEngine.Advertisements.Advertisement): no ad service is behind it.
// Once initialized, every placement is ready (none while the stand-ins' AdCache.NoFill is set);
// showing one prints it and puts it on the stand-ins' AdScreen, and when it ends the result
// callback gets ShowResult.Finished. Every call is recorded in Log and printed.
using System;
using StandIns;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static readonly CallLog Log = new CallLog("UnityAds");
        private static bool initialized;

        static Advertisement()
        {
            EngineHost.Started += () => { initialized = false; isShowing = false; };
        }

        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Log.Record("Advertisement.Initialize " + gameId + " testMode=" + testMode);
            initialized = true;
        }

        public static bool IsReady(string placementId) { return initialized && !AdCache.NoFill; }

        public static void Show(string placementId, ShowOptions options)
        {
            Log.Record("Advertisement.Show " + placementId + (initialized ? "" : ": not initialized, nothing shown"));
            if (!initialized) return;
            isShowing = true;
            AdScreen.Show(() =>
            {
                isShowing = false;
                Log.Record("Advertisement result " + placementId + " " + ShowResult.Finished);
                if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
            });
        }
    }
}
