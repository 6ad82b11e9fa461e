// The stand-in's driver (not a Unity type): what the Unity player does around the game's code.
// The host and the tests use it; the game's code never does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static string dataFolder;

        // Scene name -> the game's own root components that the scene holds, a GameObject each.
        public static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>();

        // The device's language (Application.systemLanguage).
        public static SystemLanguage SystemLanguage = SystemLanguage.English;

        public static string DataFolder
        {
            get { return dataFolder ?? (dataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "projectz-data")); }
        }

        // Starts afresh on a data folder: no objects, game time zero, preferences read from there.
        public static void Init(string folder)
        {
            Scene.Reset();
            Time.Reset();
            dataFolder = folder;
            System.IO.Directory.CreateDirectory(folder);
            PlayerPrefs.Reload();
        }

        public static void LoadFirstScene(string name) { Scene.LoadLevel(name, false); }

        public static void Frame() { Scene.Frame(); }

        public static void RunFor(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.FrameStep); i++) Frame();
        }
    }
}
