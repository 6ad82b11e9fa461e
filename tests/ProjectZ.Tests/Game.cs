// Test helper: starts the game in the engine stand-in on a fresh data folder, as a new process of
// the game would (the game's plain static singletons are dropped, the messenger emptied).
using System;
using System.Collections;
using System.IO;
using System.Reflection;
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
        }
    }
}
