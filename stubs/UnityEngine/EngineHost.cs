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

        // Engine components a scene gives the GameObject of one of its own root components, as the
        // scene file would (e.g. the AudioSource beside an audio player).
        public static readonly Dictionary<Type, Type[]> Companions = new Dictionary<Type, Type[]>();

        // Prefabs a scene file links to a GameObject field (component type, field name): the game's
        // own components on the prefab's root, e.g. the dialog controller of an alert prefab.
        public static readonly Dictionary<(Type, string), Type[]> Prefabs = new Dictionary<(Type, string), Type[]>();

        // What a prefab an asset bundle hands out holds, by the asset's name (the host builds the
        // blank GameObject's components, children and tags as the bundle's prefab would).
        public static event Action<GameObject> AssetPrefabLoaded;

        internal static void RaiseAssetPrefabLoaded(GameObject prefab) { AssetPrefabLoaded?.Invoke(prefab); }

        // The game's own components a scene file puts on the object it links to a field (component
        // type, field name), e.g. a screen's controller on the panel the root links as that screen.
        public static readonly Dictionary<(Type, string), Type[]> FieldComponents = new Dictionary<(Type, string), Type[]>();

        // How many blank objects a scene file holds in an array or list field of an engine or UI
        // toolkit type (component type, field name); each carries that field's FieldComponents.
        public static readonly Dictionary<(Type, string), int> FieldCounts = new Dictionary<(Type, string), int>();

        // The links a scene file makes beyond blank fields (e.g. a button's target window): called
        // with the scene's name once its objects are built, before any of them wakes.
        public static event Action<string> SceneBuilt;

        internal static void RaiseSceneBuilt(string name) { SceneBuilt?.Invoke(name); }

        // Types whose blank objects (made for empty fields when a scene is built) start inactive, as
        // the scene file keeps them hidden until the code shows them (e.g. the screens' panels).
        public static readonly HashSet<Type> HiddenBlanks = new HashSet<Type>();

        // The device's side (AndroidJavaClass): the installed app's version, and every Java call made.
        public static string AppVersion = "1.0.0";

        // Where the servers the game's code names are reached, as a hosts file and a local proxy
        // would: server name -> the base URL on this machine that answers for it (WWW sends its
        // requests there).
        public static readonly Dictionary<string, string> HostAddresses = new Dictionary<string, string>();
        public static readonly List<string> AndroidCalls = new List<string>();

        // Made on the first read and kept in the data folder, as a device keeps its id.
        public static string DeviceId
        {
            get
            {
                string file = System.IO.Path.Combine(DataFolder, "device-id");
                if (!System.IO.File.Exists(file)) System.IO.File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return System.IO.File.ReadAllText(file);
            }
        }

        // The device's language (Application.systemLanguage).
        public static SystemLanguage SystemLanguage = SystemLanguage.English;

        public static string DataFolder
        {
            get { return dataFolder ?? (dataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "projectz-data")); }
        }

        // Raised by Init: the stand-ins that keep state of their own (the SDKs') start afresh too.
        public static event Action Started;

        // Starts afresh on a data folder: no objects, game time zero, preferences read from there.
        public static void Init(string folder)
        {
            Scene.Reset();
            Time.Reset();
            AndroidCalls.Clear();
            AndroidJavaClass.Reset();
            InBackground = false;
            GUI.Reset();
            dataFolder = folder;
            System.IO.Directory.CreateDirectory(folder);
            PlayerPrefs.Reload();
            Social.Active = null;
            if (Started != null) Started();
        }

        public static void LoadFirstScene(string name) { Scene.LoadLevel(name, false); }

        // A frame of the player; none runs while the app is in the background.
        public static void Frame() { if (!InBackground) Scene.Frame(); }

        // What Unity does when the app goes to the background (true) or comes back (false): every
        // running MonoBehaviour gets OnApplicationPause.
        public static void ApplicationPause(bool paused)
        {
            InBackground = paused;
            Scene.ApplicationPause(paused);
        }

        public static bool InBackground { get; private set; }

        // UnityPlayer.UnitySendMessage, through which the device's Java side calls the game: the
        // method is sent to the GameObject of that name, hidden ones included.
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            Scene.SendToNamed(objectName, methodName, message);
        }

        // The player taps the notification with this id on the device: the notification helper's
        // lastClickedNotificationId holds it until the game reads it and writes back -1.
        public static void ClickNotification(int id)
        {
            AndroidJavaClass.SetFromDevice(AndroidJavaClass.NotificationHelper, "lastClickedNotificationId", id);
        }

        public static void RunFor(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.FrameStep); i++) Frame();
        }
    }
}
