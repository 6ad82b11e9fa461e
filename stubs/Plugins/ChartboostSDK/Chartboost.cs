// Stand-in for the Chartboost SDK's Chartboost class (interstitials and rewarded videos): no ad
// service is behind it. An ad is loaded when asked to cache, then reported available; showing it
// prints it and puts it on the stand-ins' AdScreen; a rewarded video that ends raises
// didCompleteRewardedVideo with RewardAmount. Every call is recorded in Log and printed.
using System;
using StandIns;
using UnityEngine;

namespace ChartboostSDK
{
    public static class Chartboost
    {
        public static readonly CallLog Log = new CallLog("Chartboost");
        private static readonly AdCache interstitials = new AdCache(Log);
        private static readonly AdCache rewardedVideos = new AdCache(Log);

        // The stand-in's setting (not an SDK member): the reward a completed video gives.
        public static int RewardAmount;

        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        static Chartboost()
        {
            EngineHost.Started += Reset;
            Reset();
        }

        private static void Reset()
        {
            RewardAmount = 1;
            didCompleteRewardedVideo = null;
        }

        public static void cacheInterstitial(CBLocation location) { interstitials.Load("Chartboost.cacheInterstitial", location.ToString()); }

        public static bool hasInterstitial(CBLocation location) { return interstitials.Has(location.ToString()); }

        public static void showInterstitial(CBLocation location) { interstitials.Show("Chartboost.showInterstitial", location.ToString()); }

        public static void cacheRewardedVideo(CBLocation location) { rewardedVideos.Load("Chartboost.cacheRewardedVideo", location.ToString()); }

        public static bool hasRewardedVideo(CBLocation location) { return rewardedVideos.Has(location.ToString()); }

        public static void showRewardedVideo(CBLocation location)
        {
            rewardedVideos.Show("Chartboost.showRewardedVideo", location.ToString(), () =>
            {
                Log.Record("didCompleteRewardedVideo " + location + " " + RewardAmount);
                if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, RewardAmount);
            });
        }

        public static bool isAnyViewVisible() { return interstitials.Showing || rewardedVideos.Showing; }
    }
}
