using System.IO;
using UnityEngine;

namespace Cynora.Helpers
{
    /// <summary>
    /// Path helpers shared by the loaders: Resources paths ("Data/PrefabMappings/...") and files
    /// under the app's data folders.
    /// </summary>
    public static class FileSystemHelper
    {
        /// <summary>
        /// Joins the parts with the path separator, as Path.Combine does: ("Data", "UI", "a") gives
        /// "Data/UI/a", and a part that already ends with a separator gets no second one.
        /// </summary>
        public static string Combine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        /// <summary>
        /// Bytes free for the app on the disk that holds its data folder.
        /// </summary>
        public static long GetFreeSpace()
        {
            return new DriveInfo(Application.persistentDataPath).AvailableFreeSpace;
        }

        /// <summary>
        /// Creates the directory and any missing parents; an existing directory is left as it is.
        /// </summary>
        public static void EnsureDirectoryExists(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
