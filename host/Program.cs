// The host: what Unity does around the game's code. It registers the scene table, loads the first
// scene (a GameObject holding AppStarter) and runs frames in real time.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Cynora.Behaviours;
using Cynora.ProjectZ;
using Cynora.GUI.AlertView;
using GooglePlayGames;
using ProjectZ.Server;

namespace ProjectZ.Host
{
    public static class Program
    {
        public const string FirstScene = "AppStarter";

        // The config server the game names (GeneralConfig) is answered by the server stand-in here.
        public static void PointServersHere()
        {
            EngineHost.HostAddresses["config.game.example"] = "http://127.0.0.1:" + GameServer.DefaultPort;
        }

        // Scene name -> the game's own root components it holds, as far as the code's flow needs.
        public static void RegisterScenes()
        {
            EngineHost.Scenes[FirstScene] = new[] { typeof(AppStarter) };
            // AssetBundleStateScene: the start-up update, and the alert view with its panel and dialog prefabs.
            EngineHost.Scenes["AssetBundleStateScene"] = new[] { typeof(AppInitializer), typeof(AlertView) };
            EngineHost.Companions[typeof(AlertView)] = new[] { typeof(UIPanel) };
            foreach (string prefab in new[] { "prefabOneBtnAlertView", "prefabTwoBtnAlertView", "prefabThreeBtnAlertView", "prefabTwoBtnAlertViewLarge" })
                EngineHost.Prefabs[(typeof(AlertView), prefab)] = new[] { typeof(AlertViewController) };
            EngineHost.Scenes["AppInitializer"] = new Type[0];
            EngineHost.Scenes["MotionComic-Scene1"] = new[] { typeof(TitleSceneController) };
            // UIScene: the tutorial state (read in its Start, before the root's Start asks for it), the
            // root of every panel, the app-state relay, the music player with its audio source and the
            // language setting; its screens' panels start hidden until the code shows them.
            EngineHost.Scenes["UIScene"] = new[] { typeof(TutorialManager), typeof(UIRootController), typeof(AppStateManager), typeof(AudioManager), typeof(LocalizationManager) };
            EngineHost.Companions[typeof(AudioManager)] = new[] { typeof(AudioSource) };
            EngineHost.HiddenBlanks.Add(typeof(UIPanel));
            // The economy screens' controllers on the panels the root links (status bar, stamina refill,
            // out of arrows, with the HUD and the gold pop-up they hand over to).
            EngineHost.FieldComponents[(typeof(UIRootController), "panStatusBarScreen")] = new[] { typeof(UIStatusBarController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panRefillEnergyScreen")] = new[] { typeof(UIRefillEnergyScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panRanOutOfArrowsScreen")] = new[] { typeof(UIRanOutOfArrowsController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panHUDScreen")] = new[] { typeof(UIHUDScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panIAPPopUpScreen")] = new[] { typeof(UIIAPPopUpScreenController) };
        }

        public static int Main(string[] args)
        {
            double seconds = double.PositiveInfinity;
            bool acceptSignIn = false;
            var server = new GameServer();
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ProjectZ");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seconds" && i + 1 < args.Length) seconds = double.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
                else if (args[i] == "--data" && i + 1 < args.Length) data = Path.GetFullPath(args[++i]);
                else if (args[i] == "--sign-in" && i + 1 < args.Length) acceptSignIn = args[++i] == "accept";
                else if (args[i] == "--app-version" && i + 1 < args.Length) EngineHost.AppVersion = args[++i];
                else if (args[i] == "--live-version" && i + 1 < args.Length) server.LiveVersion = args[++i];
                else if (args[i] == "--minimum-version" && i + 1 < args.Length) server.MinimumVersion = args[++i];
                else if (args[i] == "--no-server") server = null;
                else
                {
                    Console.Error.WriteLine("usage: ProjectZ.Host [--seconds N] [--data FOLDER] [--sign-in accept|cancel] [--app-version V] [--live-version V] [--minimum-version V] [--no-server]");
                    return 2;
                }
            }

            Console.WriteLine("[host] data folder " + data);
            server?.Start();
            EngineHost.Init(data);
            FB.AcceptLogin = PlayGamesPlatform.AcceptSignIn = acceptSignIn;
            RegisterScenes();
            PointServersHere();
            EngineHost.LoadFirstScene(FirstScene);
            foreach (string name in new[] { "OnInitialCashDeposited", "OnInitialGoldDeposited" })
                Messenger.AddListener<uint>(name, amount => Console.WriteLine("[host] heard " + name + " " + amount));
            Messenger.AddListener("FirstTimeGameStarted", () => Console.WriteLine("[host] heard FirstTimeGameStarted"));

            var labels = new System.Collections.Generic.Dictionary<UILabel, string>();
            var panels = new System.Collections.Generic.HashSet<UIPanel>();
            string scene = Application.loadedLevelName;
            var clock = Stopwatch.StartNew();
            for (long frame = 1; frame * Time.FrameStep <= seconds; frame++)
            {
                EngineHost.Frame();
                if (scene != Application.loadedLevelName && (scene = Application.loadedLevelName) == "UIScene")
                    Messenger.AddListener("AppReady", () => Console.WriteLine("[host] heard AppReady"));
                PrintPanels(panels);
                PrintLabels(labels);
                int wait = (int)(frame * Time.FrameStep * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0) Thread.Sleep(wait);
            }
            Console.WriteLine("[host] stopped after " + seconds + " s in scene " + Application.loadedLevelName
                + "; wallet " + Wallet.Instance.Cash + " cash, " + Wallet.Instance.Gold + " gold; InitialAmountDeposited saved: "
                + PlayerPrefs.HasKey("InitialAmountDeposited"));
            server?.Dispose();
            return 0;
        }

        // Each panel the player now sees or no longer sees.
        private static void PrintPanels(System.Collections.Generic.HashSet<UIPanel> shown)
        {
            var now = new System.Collections.Generic.HashSet<UIPanel>();
            foreach (UIPanel panel in UnityEngine.Object.FindObjectsOfType(typeof(UIPanel))) now.Add(panel);
            foreach (UIPanel panel in now) if (!shown.Contains(panel)) Console.WriteLine("[screen] panel " + panel.name + " shown");
            foreach (UIPanel panel in shown) if (panel && !now.Contains(panel)) Console.WriteLine("[screen] panel " + panel.name + " hidden");
            shown.Clear();
            shown.UnionWith(now);
        }

        // What the player would read: each shown label whose text changed since the last frame.
        private static void PrintLabels(System.Collections.Generic.Dictionary<UILabel, string> shown)
        {
            foreach (UILabel label in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
            {
                if (shown.TryGetValue(label, out string text) && text == label.text) continue;
                shown[label] = label.text;
                if (!string.IsNullOrEmpty(label.text)) Console.WriteLine("[screen] " + label.name + ": " + label.text);
            }
        }
    }
}
