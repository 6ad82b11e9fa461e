// Notifications and reporting from the start: the reminders handed to the device and taken back,
// a tapped notification, the notifications demo (Test1), push registration, and what reaches the
// Mixpanel stand-in, the device's Flurry and Google Analytics bridges, MAT and the statistics route.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cynora.MixpanelBridge;
using Cynora.Notifications;
using Cynora.ProjectZ;
using MATSDK;
using ProjectZ.Host;
using ProjectZ.Server;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    /// <summary>
    /// Mixpanel checks take the call count before the action and read only later calls, while
    /// Android and MAT calls are read from the logs on EngineHost and MATBinding.
    /// </summary>
    public class NotificationsAndReportingTests
    {
        /// <summary>
        /// Accepts the two-button alert that follows each purchase press.
        /// </summary>
        private const string Confirm = "press prefabTwoBtnAlertView(Clone) OnBtnTwoClick";

        // Frames until the condition holds (a server's answer comes in real time), at most 20 s.
        private static void RunUntil(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            // The condition is tested before every frame; after 20 s of wall time the loop just
            // stops, leaving the caller's assertion to report the failure.
            while (!condition() && clock.Elapsed.TotalSeconds < 20)
            {
                EngineHost.Frame();
                // The short sleep lets real time pass between frames so a server reply can arrive.
                Thread.Sleep(1);
            }
        }

        // From the start, the tutorial done, with the first bow.
        private static UIRootController StartWithBow()
        {
            UIRootController root = Game.LaunchToUIScene();
            // The hunter bow is made owned first, then equipped.
            PurchaseableManager.Instance.PurchaseForFree(BowShop.Instance.GetBow("hunter-bow").Purchaseable);
            Loadout.Instance.CurrentBow = BowShop.Instance.GetBow("hunter-bow");
            return root;
        }

        private static string[] MixpanelSince(int count) { return Mixpanel.Calls.Skip(count).ToArray(); }

        [Fact]
        public void TheComeBackRemindersGoToTheDeviceInTheBackgroundAndAreCancelledOnReturn()
        {
            Game.LaunchToUIScene();
            Assert.Equal("app sent to the background (no frames run until it comes back)", Program.Touch("background"));
            // Going to the background must produce exactly one scheduleNotifications call, and
            // that one call carries all three reminder texts.
            string scheduled = Assert.Single(EngineHost.AndroidCalls, call => call.Contains("scheduleNotifications"));
            foreach (string text in new[] { "Player, zombies are walking the streets", "Player, they feel no fear", "Player, when faith is lost" })
                Assert.Contains(text, scheduled);

            Program.Touch("foreground");
            // Coming back cancels every notification, checked as the very last Android call.
            Assert.EndsWith("AndroidLocalNotificationHelper.cancelAllNotifications()", EngineHost.AndroidCalls.Last());
        }

        [Fact]
        public void AGearNotificationTappedOnTheDeviceIsHandledOnceAndActivatesItsUpgrade()
        {
            UIRootController root = StartWithBow();
            Bow bow = Loadout.Instance.CurrentBow;
            Wallet.Instance.DepositCash(1000);
            // Opens the upgrade screen and buys the bow sight with cash twice, confirming each;
            // afterwards level 1 is active and level 2 waits as the gear notification.
            Game.Touch("press playButtonWidget OnClick", "press btnUpgrade OnClick", "press panUpgradeScreen OnPurchaseByCashButtonPress", Confirm,
                "press panUpgradeScreen OnPurchaseByCashButtonPress", Confirm);
            Assert.Equal(1, bow.GetLastActivatedUpgrade(BowComponentCode.BowSight));
            Program.Touch("background");
            Notification gear = NotificationsManager.Instance.ScheduledNotifications.Single(n => n.BodyText.EndsWith("your gear has arrived"));
            gear.FireDate = DateTime.Now; // its five minutes have passed on the device

            Program.Touch("click " + gear.Id);
            Program.Touch("foreground");
            EngineHost.RunFor(0.5f);

            // The stored clicked id is reset to -1 exactly once, so the tap is handled a single
            // time, moving the bow sight from level 1 to 2.
            Assert.Single(EngineHost.AndroidCalls, call => call.EndsWith("set lastClickedNotificationId(-1)"));
            Assert.Equal(2, bow.GetLastActivatedUpgrade(BowComponentCode.BowSight));
            Assert.True(root.panUpgradeActivatedScreen.gameObject.activeSelf);
        }

        [Fact]
        public void Test1SchedulesItsFiveNotificationsOnlyOnItsFirstRunAndShowsTheFiredAndTappedOnes()
        {
            string data = Game.NewDataFolder();
            Game.Launch(data, "Test1");
            EngineHost.RunFor(0.1f);
            Notification[] five = NotificationsManager.Instance.ScheduledNotifications;
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, five.Select(n => n.Id));

            // A second launch of Test1 on the same folder keeps the same five ids, adding none.
            Game.Launch(data, "Test1");
            EngineHost.RunFor(0.1f);
            Assert.Equal(five.Select(n => n.Id), NotificationsManager.Instance.ScheduledNotifications.Select(n => n.Id));
            // The first two are made due now and notification 1 is clicked; 17.5 s of frames lets
            // both be handled and shown.
            foreach (Notification n in NotificationsManager.Instance.ScheduledNotifications.Take(2)) n.FireDate = DateTime.Now;
            Program.Touch("click 1");
            EngineHost.RunFor(17.5f);

            Assert.StartsWith("Handling notification clicked 1 at ", GUI.Labels[0]);
            Assert.Contains("\nHandling event 2 at ", GUI.Labels[0]);
            // The first label logs the click of 1 and then event 2; the second label reads 1.
            Assert.Equal("1", GUI.Labels[1]);
        }

        [Fact]
        public void TheNotifyMeButtonOfALockedCityRegistersForPushAndTheRegistrationReachesMixpanel()
        {
            StartWithBow();
            int before = Mixpanel.Calls.Count;
            Game.Touch("press playButtonWidget OnClick", "press wdtBtnNext OnClick");
            EngineHost.RunFor(1f);
            // city2 is locked for this player, so its unready prefab with the notify button comes
            // up.
            Game.Touch("press wdtCity2 OnClick", "press prefabCityUnready(Clone) OnBtnNotifyMePress");

            // Four calls in this order: push handling set up, the opt-in tracked and stored on the
            // person, then the device token stored as null.
            Assert.Equal(new[] { "Mixpanel.People.InitPushHandling YOUR_GOOGLE_API_PROJECT_NUMBER", "Mixpanel.Track Opted For Push Notification",
                "Mixpanel.People.Set {\".Opted For Push Notification\":true}", "Mixpanel.People.Set {\".Device Token\":null}" }, MixpanelSince(before));
        }

        [Fact]
        public void AFirstLaunchIsReportedToMixpanelGoogleAnalyticsAndMATAndALaunchAfterTheTutorialToFlurry()
        {
            int before = Mixpanel.Calls.Count;
            string folder = Game.NewDataFolder();
            Game.Launch(folder);
            EngineHost.RunFor(0.5f);

            Assert.Contains("Mixpanel.Track User Registered", MixpanelSince(before));
            foreach (string call in new[] { "com.cynora.analytics.google.GoogleAnalyticsBridge.init(YOUR_GA_TRACKING_ID)", "com.cynora.analytics.google.GoogleAnalyticsBridge.trackSessionStartedEvent()" })
                Assert.Contains(call, EngineHost.AndroidCalls);
            // The first launch starts no Flurry session, and the MAT log holds just two calls,
            // with no SetExistingUser, unlike a user who saw the comic.
            Assert.DoesNotContain("com.cynora.flurry.FlurryBridge.startSession(YOUR_FLURRY_ANDROID_LIVE_KEY)", EngineHost.AndroidCalls);
            Assert.Equal(new[] { "MATBinding.Init YOUR_MAT_ADVERTISER_ID YOUR_MAT_CONVERSION_KEY", "MATBinding.MeasureSession" }, MATBinding.Log.Calls);

            // A second launch on the same folder, into the UI scene, does start the Flurry
            // session.
            Game.LaunchToUIScene(folder);
            foreach (string call in new[] { "com.cynora.flurry.FlurryBridge.startSession(YOUR_FLURRY_ANDROID_LIVE_KEY)", "com.cynora.flurry.FlurryBridge.trackSessionStartedEvent()" })
                Assert.Contains(call, EngineHost.AndroidCalls);
        }

        [Fact]
        public void AnUpgradeBoughtWithGoldReachesMixpanelWithTheLevelBoughtAndItsGoldTheStatisticsRoute()
        {
            StartWithBow();
            int before = Mixpanel.Calls.Count;
            using (GameServer server = new GameServer().Start())
            {
                Game.Touch("press playButtonWidget OnClick", "press btnUpgrade OnClick", "press panUpgradeScreen OnPurchaseByGoldButtonPress", Confirm);
                RunUntil(() => server.GameStats.Count > 0);
                // One statistics post on the DAU game id records the 5 gold spent.
                Assert.Equal("{\"gameId\": \"DAU\", \"updates\":[{\"goldSpent\":5}]}", Assert.Single(server.GameStats));
            }
            // The bow-sight upgrade is reported at component level 1, not recommended, together
            // with the 5 gold spent on gear.
            Assert.Contains(MixpanelSince(before), call => call == "Mixpanel.Track Upgraded Bow {\".Is Recommended\":false,\".Gear Name\":\"bowSight\",\".Bow Name\":\"BOW_HUNTER_NAME\",\".Component Level\":1,\".Attribute 1\":\"bowSight\"}");
            Assert.Contains("Mixpanel.Track Gold Spent {\".Virtual Item\":\"Gear\",\".Gold Spent\":5}", MixpanelSince(before));
        }

        [Fact]
        public void TheTutorialMissionLostFromTheStartReachesMixpanelAndTheStatisticsRoute()
        {
            // The mission is left alone once it starts, so no zombie is shot; the server is
            // started only afterwards and RunUntil waits for the zombieKilled stats.
            Game.StartTutorialMission();
            int before = Mixpanel.Calls.Count;
            using (GameServer server = new GameServer().Start())
            {
                RunUntil(() => server.GameStats.Any(stats => stats.Contains("zombieKilled")));
                Assert.Contains("{\"gameId\": \"DAU\", \"updates\":[{\"zombieKilled\":0}]}", server.GameStats);
            }
            // The quest-ended event is for city1's tutorial series, failed as bitten by a zombie
            // with no powerup used; only its start and end are matched.
            Assert.Contains(MixpanelSince(before), call => call.StartsWith("Mixpanel.Track Quest Ended {\".City\":\"city1\",\".Series\":\"Tutorial\"")
                && call.EndsWith("\".Success\":false,\".Radar Used\":false,\".Kill Shot Used\":false,\".Slow Time Used\":false,\".Failure Reason\":\"Bitten by Zombie\"}"));
        }

        [Fact]
        public void AFacebookLoginFromTheStartScreenIsReportedToMixpanel()
        {
            Game.LaunchToUIScene();
            // Makes the Facebook login succeed; RunUntil then waits until the newest Mixpanel call
            // is the login event.
            FB.AcceptLogin = true;
            Game.Touch("press panStartScreen OnBtnConnectPress");
            RunUntil(() => Mixpanel.Calls.Last().StartsWith("Mixpanel.Track Facebook Logged In"));

            Assert.Contains(Mixpanel.Calls, call => call == "Mixpanel.Track Facebook Logged In {\"$name\":\"Stand-in Player\",\"$email\":\"player@example.com\",\".FB Name\":\"Stand-in Player\","
                + "\".FB Email\":\"player@example.com\",\".FB AgeRange\":\"21\\u002B\",\".FB Gender\":\"female\",\".FB UserId\":\"100000000000001\"}");
        }
    }
}
