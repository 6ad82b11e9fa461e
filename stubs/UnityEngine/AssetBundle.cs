// Stand-in for Unity's AssetBundle. A bundle file here is blank: a text file that lists the
// paths of the scenes it holds, one a line (none for a bundle of assets). Loading a scene of a
// scene bundle goes through Application.LoadLevel*, i.e. the host's scene table; LoadAsset hands
// out a blank placeholder of the asked type named after the asset (a prefab holding what the host
// gives it, EngineHost.AssetPrefabLoaded).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private string[] scenePaths;

        // Null when the file is missing, as in Unity.
        public static AssetBundle CreateFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            string[] scenes = File.ReadAllLines(path).Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
            return new AssetBundle { name = Path.GetFileName(path), scenePaths = scenes };
        }

        public string[] GetAllScenePaths() { return scenePaths.ToArray(); }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (scenePaths.Length > 0) return null;
            if (typeof(T) == typeof(GameObject))
            {
                // Kept under an inactive holder, so that it never runs itself; its copies do.
                var holder = new GameObject(name + " (prefab)");
                DontDestroyOnLoad(holder);
                holder.SetActive(false);
                var prefab = new GameObject(name);
                prefab.transform.parent = holder.transform;
                EngineHost.RaiseAssetPrefabLoaded(prefab);
                return prefab as T;
            }
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
