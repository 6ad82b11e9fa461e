// Stand-in for Unity's PlayerPrefs: ints, floats and strings kept in memory and written by Save
// to PlayerPrefs.json in the data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;

        private static string FilePath { get { return Path.Combine(EngineHost.DataFolder, "PlayerPrefs.json"); } }

        private static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                return store;
            }
        }

        /// <summary>
        /// Unity's PlayerPrefs has no such member. Dropping the in-memory store makes the next read
        /// load PlayerPrefs.json again, so any change made since the last Save is lost.
        /// </summary>
        internal static void Reload() { store = null; }

        public static int GetInt(string key, int defaultValue = 0) { return Data.Ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Data.Floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue) { return Data.Strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }

        public static void SetInt(string key, int value) { DeleteKey(key); Data.Ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Data.Floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); Data.Strings[key] = value; }

        public static bool HasKey(string key)
        {
            return Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }

        public static void DeleteAll() { store = new Store(); }

        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.DataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }
    }
}
