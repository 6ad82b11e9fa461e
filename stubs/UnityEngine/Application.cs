// Stand-in for Unity's Application: the platform is Android, the data folders lie under the
// folder the host or a test sets (StreamingAssets filled from the app's shipped ones), scene
// loads go through the host's scene table, and OpenURL only prints the address.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string persistentDataPath { get { return Folder("files"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string streamingAssetsPath { get { return StreamingAssets(); } }
        public static string loadedLevelName { get { return Scene.loadedLevelName; } }
        public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }

        public static AsyncOperation LoadLevelAsync(string name) { return Scene.QueueLoad(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Scene.QueueLoad(name, true); }

        public static void OpenURL(string url) { System.Console.Out.WriteLine("[app] OpenURL " + url); }

        private static string Folder(string name)
        {
            string path = Path.Combine(EngineHost.DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        // The installed app's StreamingAssets: filled once from those shipped beside the program.
        private static string StreamingAssets()
        {
            string path = Path.Combine(EngineHost.DataFolder, "StreamingAssets");
            string shipped = Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets");
            if (!Directory.Exists(path) && Directory.Exists(shipped))
                foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(path, Path.GetRelativePath(shipped, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
            Directory.CreateDirectory(path);
            return path;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
