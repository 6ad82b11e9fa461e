// The host: what Unity does around the game's code. It registers the scene table, loads the first
// scene (a GameObject holding AppStarter) and runs frames in real time.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Cynora.Behaviours;
using Cynora.ProjectZ;
using GooglePlayGames;

namespace ProjectZ.Host
{
    public static class Program
    {
        public const string FirstScene = "AppStarter";

        // Scene name -> the game's own root components it holds, as far as the code's flow needs.
        public static void RegisterScenes()
        {
            EngineHost.Scenes[FirstScene] = new[] { typeof(AppStarter) };
            EngineHost.Scenes["AssetBundleStateScene"] = new Type[0];
            EngineHost.Scenes["AppInitializer"] = new Type[0];
            EngineHost.Scenes["MotionComic-Scene1"] = new Type[0];
            // UIScene: the app-state relay; its screens' panels start hidden until the code shows them.
            EngineHost.Scenes["UIScene"] = new[] { typeof(AppStateManager) };
            EngineHost.HiddenBlanks.Add(typeof(UIPanel));
        }

        public static int Main(string[] args)
        {
            double seconds = double.PositiveInfinity;
            bool acceptSignIn = false;
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ProjectZ");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seconds" && i + 1 < args.Length) seconds = double.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
                else if (args[i] == "--data" && i + 1 < args.Length) data = Path.GetFullPath(args[++i]);
                else if (args[i] == "--sign-in" && i + 1 < args.Length) acceptSignIn = args[++i] == "accept";
                else
                {
                    Console.Error.WriteLine("usage: ProjectZ.Host [--seconds N] [--data FOLDER] [--sign-in accept|cancel]");
                    return 2;
                }
            }

            Console.WriteLine("[host] data folder " + data);
            EngineHost.Init(data);
            FB.AcceptLogin = PlayGamesPlatform.AcceptSignIn = acceptSignIn;
            RegisterScenes();
            EngineHost.LoadFirstScene(FirstScene);
            foreach (string name in new[] { "OnInitialCashDeposited", "OnInitialGoldDeposited" })
                Messenger.AddListener<uint>(name, amount => Console.WriteLine("[host] heard " + name + " " + amount));
            Messenger.AddListener("FirstTimeGameStarted", () => Console.WriteLine("[host] heard FirstTimeGameStarted"));

            var clock = Stopwatch.StartNew();
            for (long frame = 1; frame * Time.FrameStep <= seconds; frame++)
            {
                EngineHost.Frame();
                int wait = (int)(frame * Time.FrameStep * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0) Thread.Sleep(wait);
            }
            Console.WriteLine("[host] stopped after " + seconds + " s in scene " + Application.loadedLevelName
                + "; wallet " + Wallet.Instance.Cash + " cash, " + Wallet.Instance.Gold + " gold; InitialAmountDeposited saved: "
                + PlayerPrefs.HasKey("InitialAmountDeposited"));
            return 0;
        }
    }
}
