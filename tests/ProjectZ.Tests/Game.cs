// Test helper: starts the game in the engine stand-in on a fresh data folder, as a new process of
// the game would (the game's plain static singletons are dropped, the messenger emptied).
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Cynora.ProjectZ;
using ProjectZ.Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProjectZ.Tests
{
    public static class Game
    {
        public static string NewDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "projectz-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // A new launch on the given data folder, up to the first scene's Awake.
        public static void Launch(string dataFolder, string firstScene = ProjectZ.Host.Program.FirstScene)
        {
            Restart(dataFolder);
            EngineHost.LoadFirstScene(firstScene);
        }

        public static void Restart(string dataFolder)
        {
            string oldFolder = EngineHost.DataFolder;
            EngineHost.Init(dataFolder);
            ProjectZ.Host.Program.RegisterScenes();
            ProjectZ.Host.Program.PointServersHere();
            foreach (Type type in typeof(Cynora.ProjectZ.AppStarter).Assembly.GetTypes())
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                {
                    // (Public fields of a type's own type are its named values, e.g. LimitedPackType.StarterPack, which a new process keeps.)
                    if (field.FieldType == type && !field.IsPublic && !type.IsValueType && !field.IsLiteral && !field.IsInitOnly && !type.ContainsGenericParameters) field.SetValue(null, null);
                    // Paths cached under the last data folder (e.g. Wendy's bundle folder).
                    if (field.FieldType == typeof(string) && !field.IsLiteral && !field.IsInitOnly && !type.ContainsGenericParameters
                        && field.GetValue(null) is string path && path.StartsWith(oldFolder)) field.SetValue(null, null);
                }
            ((IDictionary)typeof(Messenger).GetField("eventTable", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            // The purchase manager is made once a process: a new launch reads the new folder's purchases.
            ((IDictionary)typeof(PurchaseableManager).GetField("purchaseStates", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PurchaseableManager.Instance)).Clear();
            typeof(PurchaseableManager).GetMethod("LoadPurchases", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(PurchaseableManager.Instance, null);
        }

        // A first launch on a fresh data folder (or a new launch on the given one) with the tutorial
        // done (or at the given step) and the player's name given (unless null), from the start
        // scene to UIScene (the start screen shown; the first launch's 100 cash and 5 gold in the
        // wallet).
        public static UIRootController LaunchToUIScene(string dataFolder = null, string playerName = "Player", TutorialState tutorial = TutorialState.Done)
        {
            using (new GameServer().Start())
            {
                Restart(dataFolder ?? NewDataFolder());
                PlayerPrefs.SetInt("currentTutorial", (int)tutorial);
                if (playerName != null) UserProfile.Instance.Name = playerName;
                EngineHost.LoadFirstScene(ProjectZ.Host.Program.FirstScene);
                var clock = Stopwatch.StartNew();
                while (Application.loadedLevelName != "UIScene" && clock.Elapsed.TotalSeconds < 20)
                {
                    EngineHost.Frame();
                    Thread.Sleep(2);
                }
            }
            EngineHost.RunFor(0.5f);
            return UIRootController.Instance;
        }

        // A first launch (the tutorial pending, setup run on the fresh preferences) up to the
        // tutorial mission's begin-mission screen, whose button is pressed: the mission under way.
        public static ArcherController StartTutorialMission(Action setup = null)
        {
            using (new GameServer().Start())
            {
                Restart(NewDataFolder());
                setup?.Invoke();
                EngineHost.LoadFirstScene(ProjectZ.Host.Program.FirstScene);
                var clock = Stopwatch.StartNew();
                UIRootController root = null;
                while (!(root && root.panBeginMissionScreen.gameObject.activeSelf) && clock.Elapsed.TotalSeconds < 30)
                {
                    EngineHost.Frame();
                    root = UnityEngine.Object.FindObjectOfType<UIRootController>();
                    Thread.Sleep(1);
                }
            }
            Assert.Equal("city1_survivor", Application.loadedLevelName);
            return BeginMission();
        }

        // From the start screen (a bow equipped) to the first city's challenge quest, the first
        // hunt: its scene loaded and its begin-mission button pressed.
        public static ArcherController BeginFirstHunt()
        {
            Touch("press playButtonWidget OnClick", "press wdtBtnNext OnClick");
            EngineHost.RunFor(1f);
            Touch("press panStarQuestPopupScreen OnBtnDismissPress", "press btnChallengeQuestPlay OnClick");
            EngineHost.RunFor(7f);
            Assert.Equal("city1_bait", Application.loadedLevelName);
            return BeginMission();
        }

        public static ArcherController BeginMission()
        {
            Touch("press btnBeginMission OnClick");
            EngineHost.RunFor(1.5f);
            return UnityEngine.Object.FindObjectOfType<ArcherController>();
        }

        public static System.Collections.Generic.List<ZombieLegacyController> Zombies()
        {
            return Cynora.Behaviours.UnityPersistentSingleton<ZombiePoolManager>.Instance.AliveZombies.ConvertAll(z => z.GetComponent<ZombieLegacyController>());
        }

        // The shoot button held a moment and let go.
        public static void Shoot()
        {
            Assert.StartsWith("holding", ProjectZ.Host.Program.Touch("hold Shoot"));
            EngineHost.RunFor(0.3f);
            Assert.StartsWith("released", ProjectZ.Host.Program.Touch("release Shoot"));
            EngineHost.RunFor(0.1f);
        }

        // The player's typed touches, as the host applies them, each followed by a few frames.
        public static void Touch(params string[] lines)
        {
            foreach (string line in lines)
            {
                Assert.StartsWith("pressed", ProjectZ.Host.Program.Touch(line));
                EngineHost.RunFor(0.2f);
            }
        }
    }
}
