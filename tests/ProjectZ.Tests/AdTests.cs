/*
 * Drives the free-gold video and the quest-over interstitial through the UI and the game's own
 * events. What each ad network was asked to do is read from its call log. The video path goes from
 * the status bar's store button to the free-ad button: success credits one gold and opens an alert
 * titled EARNED_GOLD. A spent daily limit or no fill shows the no-video text and credits nothing.
 * Interstitials are counted across wins of the first region's hunting series, and the cooldown is
 * checked by advancing engine time.
 */
using System;
using System.Linq;
using AdMobAds = Cynora.Ads.AdMob.AdMob;
using ChartboostSDK;
using Cynora.GUI.AlertView;
using Cynora.ProjectZ;
using StandIns;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

namespace ProjectZ.Tests
{
    public class AdTests
    {
        /// <summary>
        /// Both refusal paths must show exactly this title, so any change to the game's wording
        /// breaks both asserts.
        /// </summary>
        private const string NoVideoText = "Video inventory is over for today. Come back tomorrow for more free gold.";

        private static string AlertTitle
        {
            // Reads the title of the alert view found in the scene; with no alert open, the cast
            // yields null and the property access throws.
            get { return ((AlertViewController)UnityEngine.Object.FindObjectOfType(typeof(AlertViewController))).lbTitle.text; }
        }

        [Fact]
        public void AFreeGoldVideoPlaysFromTheFirstReadyNetworkAndCreditsOnce()
        {
            Game.LaunchToUIScene();
            Game.Touch("press panStatusBarScreen OnButtonIAPPress", "press panIAPScreen OnFreeAdButtonClick");
            EngineHost.RunFor(3f);

            Assert.Single(Chartboost.Log.Calls, c => c.StartsWith("Chartboost.showRewardedVideo"));
            Assert.DoesNotContain(Advertisement.Log.Calls, c => c.StartsWith("Advertisement.Show"));
            // The first launch leaves 5 gold, so 6 means exactly one gold was credited, once.
            Assert.Equal(6u, Wallet.Instance.Gold);
            Assert.Equal("EARNED_GOLD", AlertTitle);
        }

        [Fact]
        public void PastTheDailyLimitOrWithNoNetworkReadyNoVideoIsShownAndTheScreenSaysSo()
        {
            Game.LaunchToUIScene();
            // Ten show timestamps, each an hour old, are stored under the ad manager's preference
            // key before the button is pressed; this case treats that as past the daily limit.
            PlayerPrefs.SetString("AdManager.VideoAdsShownTimestamps", string.Join("|", Enumerable.Repeat(DateTime.Now.AddHours(-1).ToString("O"), 10)));
            Game.Touch("press panStatusBarScreen OnButtonEnergyPress", "press panRefillEnergyScreen OnFreeAdButtonClick");
            Assert.Equal(NoVideoText, AlertTitle);

            // A fresh launch on a new data folder drops those timestamps, so the second refusal
            // comes from NoFill alone.
            Game.LaunchToUIScene();
            AdCache.NoFill = true;
            Game.Touch("press panStatusBarScreen OnButtonIAPPress", "press panIAPScreen OnFreeAdButtonClick");
            Assert.Equal(NoVideoText, AlertTitle);

            // Both spellings are matched because one log records calls such as showRewardedVideo
            // and the other records Show.
            Assert.DoesNotContain(Chartboost.Log.Calls.Concat(Advertisement.Log.Calls), c => c.Contains("show") || c.Contains("Show"));
            Assert.Equal(5u, Wallet.Instance.Gold);
        }

        // Not reached from the start (no mission is played to its end yet): the quest's end comes
        // as the game's own event, after the hunting series' third win.
        [Fact]
        public void AfterAQuestEndsAnInterstitialShowsFromTheFirstNetworkAndNotAgainWithinTheCooldown()
        {
            Game.LaunchToUIScene();
            NormalSeries hunting = RegionManager.Instance.GetFirstRegion().HuntingSeries;
            // Each win takes the series' next mission, marks it won, and broadcasts MissionEnded
            // with empty end stats. It then runs 4.5 s of engine time so the ad logic can react.
            Action win = () =>
            {
                Mission mission = hunting.GetNextMission();
                mission.SetSuccess(true);
                Messenger.Broadcast("MissionEnded", new MissionEndEventArgs(mission, true, FailureReason.None, new QuestEndStats(0, 0, 0, new System.Collections.Generic.HashSet<PowerupType>(), new System.Collections.Generic.List<QuestEndZombieStats>(), null)));
                EngineHost.RunFor(4.5f);
            };

            // After two wins nothing has been shown; by the fourth win exactly one interstitial
            // has, from AdMob and not Chartboost.
            win();
            win();
            Assert.DoesNotContain(AdMobAds.Log.Calls, c => c.StartsWith("AdMob.ShowInterstitial"));
            win();
            win();
            Assert.Single(AdMobAds.Log.Calls, c => c.StartsWith("AdMob.ShowInterstitial"));
            Assert.DoesNotContain(Chartboost.Log.Calls, c => c.StartsWith("Chartboost.showInterstitial"));

            // After 120 s of engine time, the next win shows a second interstitial, so the
            // cooldown ends within that span.
            EngineHost.RunFor(120f);
            win();
            Assert.Equal(2, AdMobAds.Log.Calls.Count(c => c.StartsWith("AdMob.ShowInterstitial")));
        }
    }
}
