/*
 * Launches the game from a fresh or reused data folder, against a local game server or with none
 * running, and drives frames until start-up has done its version check, config load and bundle
 * download. Tests read the progress label, the alert view, the loaded level and the request paths
 * the server recorded to see what was fetched; a data folder launched twice shows what the first
 * launch kept. Downloads run in the background, so every wait goes through RunUntil, which runs
 * frames with short sleeps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Cynora.GUI.AlertView;
using Cynora.Persistence;
using Cynora.ProjectZ;
using ProjectZ.Server;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    // The start-up update: AppInitializer's version check and Wendy's bundle update against the
    // game-server stand-in, from the start scene.
    public class StartUpdateTests
    {
        /// <summary>
        /// The alert title expected when the server reports a newer live version.
        /// </summary>
        private const string UpdateText = "Please update to the latest version to continue enjoying Dead Among Us";

        // Runs frames (a little real time each, as downloads run in the background) until done, or
        // until both real and game time reach the limit (a stalled test process still gets the
        // game time that the downloads' own timeouts count).
        private static bool RunUntil(Func<bool> done, double seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            float gameStart = Time.time;
            // The loop stops only when both clocks pass the limit; with 20 seconds, frames go on
            // after 20 real seconds while game time is still short of 20.
            while (clock.Elapsed.TotalSeconds < seconds || Time.time - gameStart < seconds)
            {
                EngineHost.Frame();
                if (done()) return true;
                // The short sleep gives background downloads real time between frames.
                Thread.Sleep(2);
            }
            return false;
        }

        /// <summary>
        /// Looked up by type on every read, so it is null whenever no initializer exists.
        /// </summary>
        private static AppInitializer Initializer { get { return (AppInitializer)UnityEngine.Object.FindObjectOfType(typeof(AppInitializer)); } }

        private static AlertViewController ShownAlert
        {
            get
            {
                var alert = (AlertViewController)UnityEngine.Object.FindObjectOfType(typeof(AlertViewController));
                // An alert counts as shown only while the alert view's panel is fully opaque, so
                // an alert that has faded out reads as none.
                return alert != null && AlertView.Instance.GetComponent<UIPanel>().alpha == 1f ? alert : null;
            }
        }

        /// <summary>
        /// Where a downloaded bundle is kept, under the persistent data path.
        /// </summary>
        private static string BundlePath(string id) { return Path.Combine(Application.persistentDataPath, "AssetBundles", id); }

        // A launch, to the point where UIScene is loaded.
        private static void LaunchToUIScene(string data, List<string> progress = null)
        {
            Game.Launch(data);
            Assert.True(RunUntil(() =>
            {
                // Records a progress text only when it differs from the last one recorded, so the
                // list holds the label's sequence with no repeats in a row.
                if (progress != null && Initializer != null && progress.LastOrDefault() != Initializer.lbBundlesProgress.text) progress.Add(Initializer.lbBundlesProgress.text);
                return Application.loadedLevelName == "UIScene";
            }));
        }

        [Fact]
        public void TheFirstLaunchDownloadsTheBundlesWithProgressAndTheComicHandsOnToUISceneTheNextGoesStraightThere()
        {
            string data = Game.NewDataFolder();
            using (GameServer server = new GameServer().Start())
            {
                var progress = new List<string>();
                LaunchToUIScene(data, progress);

                // The bundles are counted from one to eleven, with a percentage shown along the
                // way.
                Assert.Contains("(1/11)", progress);
                Assert.Contains("(11/11)", progress);
                Assert.Contains("91%", progress);
                Assert.True(File.Exists(BundlePath("abl_ui_scenes")));
                Assert.True(PersistentStoreFactory.GetPersistentStore().HasKey("MotionComic-Scene1"));
                // The downloaded config replaces the bundled one, which reads 1.0 as the last test
                // shows.
                Assert.Equal("1.1", GeneralConfig.Instance.Config["version"]);

                // Clearing the log leaves only the second launch's requests, and none of them may
                // be a bundle zip.
                server.Requests.Clear();
                Game.Launch(data);
                Assert.True(RunUntil(() => Application.loadedLevelName == "UIScene"));
                Assert.DoesNotContain(server.Requests, path => path.EndsWith(".zip"));
            }
        }

        [Fact]
        public void ANewerBundleVersionIsDownloadedAgainOnlyForTheBundlesThePlayerHas()
        {
            string data = Game.NewDataFolder();
            using (GameServer server = new GameServer().Start())
            {
                LaunchToUIScene(data);
                // A newer bundle version makes the next launch fetch again: eleven zips for the
                // bundles the first launch got, and not the hotel scene bundle it never
                // downloaded.
                server.BundleVersion = "1.0.1";
                server.Requests.Clear();
                LaunchToUIScene(data);
                Assert.Equal(11, server.Requests.Count(path => path.EndsWith(".zip")));
                Assert.DoesNotContain("/AssetBundles/Android/abl_city2_hotel_scene.zip", server.Requests);
            }
        }

        [Fact]
        public void VersionsCompareNumberByNumber()
        {
            // Parts compare as numbers, so 10 is more than 9, and a missing part counts as 0, so
            // 1.2 equals 1.2.0.
            Assert.True(new AppVersionCode("1.0.10").CompareTo(new AppVersionCode("1.0.9")) > 0);
            Assert.True(new AppVersionCode("1.9").CompareTo(new AppVersionCode("2.0")) < 0);
            Assert.Equal(0, new AppVersionCode("1.2").CompareTo(new AppVersionCode("1.2.0")));
        }

        [Fact]
        public void ANewerLiveVersionShowsTheOptionalUpdateAlertAndTheUpdateGoesOn()
        {
            using (GameServer server = new GameServer { LiveVersion = "1.0.1" }.Start())
            {
                Game.Launch(Game.NewDataFolder());
                Assert.True(RunUntil(() => ShownAlert != null));
                Assert.Equal(UpdateText, ShownAlert.lbTitle.text);
                Assert.Equal("UPDATE", ShownAlert.lbButtonOneText.text);
                // The optional alert does not stop start-up, which still reaches UIScene.
                Assert.True(RunUntil(() => Application.loadedLevelName == "UIScene"));
            }
        }

        [Fact]
        public void AHigherMinimumVersionShowsTheForcedAlertAgainAfterEachPressAndDownloadsNothing()
        {
            using (GameServer server = new GameServer { MinimumVersion = "1.1", LiveVersion = "1.1" }.Start())
            {
                Game.Launch(Game.NewDataFolder());
                // Each press hides the alert and it comes back, so the forced alert cannot be got
                // past.
                for (int press = 0; press < 2; press++)
                {
                    Assert.True(RunUntil(() => ShownAlert != null));
                    ShownAlert.SendMessage("OnBtnOneClick");
                    Assert.True(RunUntil(() => ShownAlert == null));
                }
                Assert.True(RunUntil(() => ShownAlert != null));
                // Apart from config and stats, the version check is the only request: no bundle is
                // downloaded and the game stays in the comic scene.
                Assert.Equal(new[] { "/version_check" }, server.Requests.Where(path => path != "/general_config_android.json" && path != "/game_stats"));
                Assert.Equal("MotionComic-Scene1", Application.loadedLevelName);
            }
        }

        [Fact]
        public void WithTheServerDownAndNoBundlesTheNoInternetMessageShowsAndTheGameStays()
        {
            Game.Launch(Game.NewDataFolder());
            // No server runs, so the download fails and the connection message shows.
            Assert.True(RunUntil(() => Initializer != null && Initializer.lbDownloadingInstruction.text == "Please check your internet connection"));
            // One more second of frames shows the game stays put and the try-again button remains
            // hidden.
            RunUntil(() => false, 1);
            Assert.Equal("MotionComic-Scene1", Application.loadedLevelName);
            Assert.False(Initializer.wdtTryAgainBtn.gameObject.activeSelf);
        }

        [Fact]
        public void WithTheServerDownAndTheBundlesPresentTheGameGoesOn()
        {
            string data = Game.NewDataFolder();
            // The first launch downloads the bundles with the server up; the server is disposed
            // before the second launch.
            using (new GameServer().Start()) LaunchToUIScene(data);
            Game.Launch(data);
            Assert.True(RunUntil(() => Application.loadedLevelName == "UIScene"));
        }

        [Fact]
        public void TheBundledConfigIsUsedWhenTheConfigDownloadFails()
        {
            Game.Launch(Game.NewDataFolder());
            bool updated = false;
            // Subscribed right after launch, so the test waits for the update event raised once
            // the config download has failed.
            GeneralConfig.Instance.ConfigUpdated += config => updated = true;
            Assert.True(RunUntil(() => updated));
            Assert.Equal("1.0", GeneralConfig.Instance.Config["version"]);
            Assert.Equal("http://127.0.0.1:8642/ping", GeneralConfig.Instance.Config["pingURL"]);
        }
    }
}
