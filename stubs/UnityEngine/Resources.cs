// Stand-in for Unity's Resources and TextAsset: text files are read from the Resources folder
// copied beside the program (the path has no extension, as in Unity).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }

    public class Resources
    {
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(TextAsset)); }

        // Nothing is held that could be freed: done at once.
        public static AsyncOperation UnloadUnusedAssets() { var done = new AsyncOperation(); done.Finish(); return done; }

        public static Object Load(string path, Type type)
        {
            if (type != typeof(TextAsset) && type != typeof(Object)) return null;
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder)) return null;
            string file = Directory.GetFiles(folder, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
        }
    }
}
