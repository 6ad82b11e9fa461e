/*
 * Provides the game's general settings as a Hashtable, choosing between a JSON file bundled in
 * Resources and a downloaded copy in persistent storage by their version strings. On wake it loads
 * the better local copy at once, then downloads the latest file from the config server, reloads,
 * and raises ConfigUpdated. The same refresh runs again each time the app returns to the
 * foreground.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Cynora.Behaviours;
using UnityEngine;
using Cynora.Helpers;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.Utils;

namespace Cynora.ProjectZ
{
	public class GeneralConfig : UnityPersistentSingleton<GeneralConfig>
	{
		private const string BASE_URL = "https://config.game.example";

		public event Action<Hashtable> ConfigUpdated;

		public Hashtable Config { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			
			// Config is usable right away from local files, before any download finishes.
			Config = LoadConfig();

			Messenger.AddListener("AppWillEnterForeground", HandleAppWillEnterForeground);

			StartCoroutine("GetLatestConfig");
		}

		/// <summary>
		/// The bundled copy wins when its version is higher, such as 2.1 over 2.0; otherwise the
		/// downloaded copy wins only if its major number matches, so a downloaded 2.5 beats a
		/// bundled 2.1 but a downloaded 3.0 does not.
		/// </summary>
		private Hashtable LoadConfig()
		{
			Hashtable resourceConfig = DecodeConfig(Resources.Load<TextAsset>(ResourcesConfigFilePath).text);
			Version resourceVersion = new Version(resourceConfig["version"] as string);

			if (File.Exists(PersistentConfigFilePath))
			{
				Hashtable persistentConfig = DecodeConfig(File.ReadAllText(PersistentConfigFilePath));
				Version persistentVersion = new Version(persistentConfig["version"] as string);

				if (resourceVersion.CompareTo(persistentVersion) > 0)
				{
					return resourceConfig;
				}

				if (resourceVersion.Major == persistentVersion.Major)
				{
					return persistentConfig;
				}
				else
				{
					return resourceConfig;
				}
			}

			return resourceConfig;
		}

		private Hashtable DecodeConfig(string configStr)
		{
			return MiniJSON.jsonDecode(configStr) as Hashtable;
		}
		
		private IEnumerator GetLatestConfig()
		{
			DownloadManager downloadManager = DownloadManager.CreateDefault();
			// Downloads straight over the persistent file that LoadConfig reads.
			IAsyncOperation downloadOperation = downloadManager.DownloadFile(ConfigUrl, PersistentConfigFilePath, 15f, true);

			while (!downloadOperation.Done)
			{
				yield return null;
			}

			// Reloads however the download ended; LoadConfig still falls back to the bundled copy
			// when the file is missing or older.
			Config = LoadConfig();
			OnConfigUpdated();
		}

		private void OnConfigUpdated()
		{
			DelegateUtils.SafeInvokeHandlers(ConfigUpdated, Config);
		}

		private void HandleAppWillEnterForeground()
		{
			// Stopping first keeps one refresh running when the app comes back to the foreground.
			StopCoroutine("GetLatestConfig");
			StartCoroutine("GetLatestConfig");
		}

		private void OnDestroy()
		{
			Messenger.RemoveListener("AppWillEnterForeground", HandleAppWillEnterForeground);
		}

		private static string ConfigFileName
		{
			get { return "general_config_android"; }
		}

		private static string ConfigFileNameWithExt
		{
			get { return ConfigFileName + ".json"; }
		}

		private static string ResourcesConfigFilePath
		{
			get { return string.Format("Data/{0}", ConfigFileName); }
		}

		private static string PersistentConfigFilePath
		{
			get { return FileSystemHelper.Combine(Application.persistentDataPath, ConfigFileNameWithExt); }
		}

		private static string ConfigUrl
		{
			get { return string.Format("{0}/{1}", BASE_URL, ConfigFileNameWithExt); }
		}

		private static string ConfigDownloadPath
		{
			get { return FileSystemHelper.Combine(Application.persistentDataPath, ConfigFileNameWithExt, "_updated"); }
		}
	}
}
