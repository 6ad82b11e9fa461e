/*
 * Checks the ad network adapters directly. Each adapter is created by reflection on a freshly
 * restarted game, with no scene loaded. An interstitial at the quest-over spot is refused before
 * LoadAll, available after it, and used up by a single show. A rewarded video blocks another one
 * while it plays, then calls back with success and a reward of 1.
 */
using System;
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class AdAdapterTests
    {
        [Theory]
        [InlineData(typeof(AdMobAdapter))]
        [InlineData(typeof(ChartboostAdapter))]
        [InlineData(typeof(FBAudienceNetworkAdaper))]
        [InlineData(typeof(MMediaAdapter))]
        [InlineData(typeof(HeyzapAdapter))]
        public void AQuestOverInterstitialIsAvailableOnceCachedAndShowingUsesItUp(Type adapterType)
        {
            // Restart gives each adapter a new data folder and emptied statics, so the refusal
            // before LoadAll is not masked by an ad cached in an earlier case.
            Game.Restart(Game.NewDataFolder());
            var adapter = (AdNetworkAdapter)Activator.CreateInstance(adapterType);

            Assert.False(adapter.ShowInterstitial(AdLocation.QuestOver));
            adapter.LoadAll();
            Assert.True(adapter.CanShowInterstitial(AdLocation.QuestOver));
            Assert.True(adapter.ShowInterstitial(AdLocation.QuestOver));
            Assert.False(adapter.CanShowInterstitial(AdLocation.QuestOver));
        }

        [Theory]
        [InlineData(typeof(ChartboostAdapter))]
        [InlineData(typeof(UnityAdsAdapter))]
        public void ARewardedVideoCallsBackWithSuccessWhenItEndsAndBlocksAnotherMeanwhile(Type adapterType)
        {
            Game.Restart(Game.NewDataFolder());
            var adapter = (AdNetworkAdapter)Activator.CreateInstance(adapterType);
            string outcome = null;

            adapter.LoadAll();
            Assert.True(adapter.CanShowRewardAdVideo(AdLocation.Store));
            Assert.True(adapter.ShowRewardAdVideo(AdLocation.Store, (success, reward) => outcome = success + " " + reward));
            // A different location is refused as well, so the block covers the whole adapter while
            // the video plays, not one location.
            Assert.False(adapter.CanShowRewardAdVideo(AdLocation.BonusVideo));
            Assert.Null(outcome);

            // Until frames run, the callback has not fired. After 1.5 s of engine time the outcome
            // reads success and a reward of 1.
            EngineHost.RunFor(1.5f);
            Assert.Equal("True 1", outcome);
        }
    }
}
