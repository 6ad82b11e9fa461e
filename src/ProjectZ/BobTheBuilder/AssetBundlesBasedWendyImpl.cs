/*
 * Keeps asset bundles on local storage in step with an online JSON manifest, downloads zipped
 * bundles, unzips them on a worker thread and hands out reference-counted loaded bundles.
 * CheckForUpdates runs a coroutine that checks connectivity and loads the local manifest, copying
 * the shipped one if needed. It then fetches the remote manifest, downloads and validates newer or
 * missing bundles, decompresses them, swaps in the new manifest file and loads pinned bundles.
 * DownloadAssetBundles fetches one region's bundles against the current manifest. Both flows share
 * the CheckingForUpdates flag and updateCheckCoroutine, so a second start is ignored while one
 * runs, and they write the public progress properties for display.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using Cynora.Coroutines;
using Cynora.Behaviours;
using Cynora.Helpers;
using Cynora.Utils;
using ICSharpCode.SharpZipLib.Zip;

namespace Cynora.ProjectZ.BobTheBuilder
{
	public class AssetBundlesBasedWendyImpl : IWendyImpl
	{
		#region private types

		/// <summary>
		/// Parsed form of the manifest JSON: a top-level object whose "bundles" array holds one
		/// object per bundle, kept in file order.
		/// </summary>
		private class AssetBundlesManifest
		{
			public AssetBundlesManifest(string manifestJSONText)
			{
				var data = MiniJSON.jsonDecode(manifestJSONText) as Hashtable;
				Init(data);
			}

			private void Init(Hashtable data)
			{
				bundles = new List<AssetBundlesManifestEntry>();
				var bundlesData = data["bundles"] as ArrayList;
				// The Hashtable indexer returns null for a missing "bundles" key, and foreach over
				// null throws; an element that is not an object throws InvalidCastException from
				// the loop's cast.
				foreach(Hashtable bundleData in bundlesData)
				{
					var bundleEntry = new AssetBundlesManifestEntry(bundleData);
					bundles.Add(bundleEntry);
				}
			}

			/// <summary>
			/// AsReadOnly gives callers a wrapper they cannot add to or remove from.
			/// </summary>
			public IEnumerable<AssetBundlesManifestEntry> Bundles { get { return bundles.AsReadOnly(); } }

			private List<AssetBundlesManifestEntry> bundles;
		}

		private class AssetBundlesManifestEntry
		{
			public AssetBundlesManifestEntry(Hashtable data)
			{
				Init(data);
			}

			public AssetBundleId BundleId { get; private set; }
			public AssetBundleVersionCode BundleVersion { get; private set; }
			public string Name { get; private set; }
			public int CompressedSize { get; private set; }
			public bool Pinned { get; private set; }
			public bool Prerequisite { get; private set; }

			/// <summary>
			/// Convert.ToInt32 and Convert.ToBoolean return 0 and false for null, so a missing
			/// "compressedSize", "pinned" or "prerequisite" key reads as 0 or false rather than
			/// failing.
			/// </summary>
			private void Init(Hashtable data)
			{
				BundleId = AssetBundleId.GetAssetBundleId(data["id"] as string);
				BundleVersion = new AssetBundleVersionCode(data["version"] as string);
				Name = data["name"] as string;
				CompressedSize = Convert.ToInt32(data["compressedSize"]);
				Pinned = Convert.ToBoolean(data["pinned"]);
				Prerequisite = Convert.ToBoolean(data["prerequisite"]);
			}
		}

		#endregion // private types

		/// <summary>
		/// The manifest is loaded only if the persistent copy exists; otherwise Manifest stays null
		/// until an update check succeeds, and the members that read it need that to have happened.
		/// </summary>
		public AssetBundlesBasedWendyImpl()
		{
			downloadManager = DownloadManager.CreateDefault();
			if (IsManifestFilePresent())
				Manifest = BuildManifestFromFile(ManifestFilePath);

			CheckingForUpdates = false;
			NetworkConnectivityIssue = false;
		}

		public bool CheckingForUpdates { get; protected set; }
		public UpdateStage UpdateStage { get; protected set; }
		public float Progress { get; protected set; }
		public int DownloadSize { get; protected set; }
		public int TotalDownloadCount { get; protected set; }
		public int CurrentDownloadCount { get; protected set; }
		public bool NetworkConnectivityIssue { get; protected set; }

		/// <summary>
		/// The callback runs once, when the coroutine ends. A call made while a check or region
		/// download is running logs a warning and its callback is never invoked.
		/// </summary>
		public void CheckForUpdates(Action<bool, UpdateFailureReason> callback)
		{
			if (CheckingForUpdates)
			{
				Debug.LogWarning("Already checking for updates. CheckForUpdates ignored");
				return;
			}

			CheckingForUpdates = true;
			NetworkConnectivityIssue = false;
			// The enumerator is kept so StopCheckForUpdates can stop this same instance.
			StartCoroutine(updateCheckCoroutine = _CheckForUpdates(callback));
		}

		/// <summary>
		/// Stops whichever flow stored its enumerator in updateCheckCoroutine and resets the
		/// display state; the pending callback is not invoked.
		/// </summary>
		public void StopCheckForUpdates()
		{
			if (CheckingForUpdates)
			{
				StopCoroutine(updateCheckCoroutine);
				updateCheckCoroutine = null;

				CheckingForUpdates = false;
				NetworkConnectivityIssue = false;
				UpdateStage = UpdateStage.None;
				Progress = 0;
				DownloadSize = 0;
			}
		}

		/// <summary>
		/// Loads lazily on first request, then counts every request. LoadBundle starts at 0, so
		/// after two Gets the count is 2: the first Release drops it to 1 and the second to 0,
		/// which unloads.
		/// </summary>
		public IAssetBundleRef GetAssetBundleRef(AssetBundleId assetbundleId)
		{
			if (!cachedBundles.ContainsKey(assetbundleId))
				cachedBundles[assetbundleId] = LoadBundle(assetbundleId);
			var retAssetBundleRef = cachedBundles[assetbundleId];
			retAssetBundleRef.IncrementReferenceCount();
			return retAssetBundleRef;
		}

		public void ReleaseAssetBundleRef(IAssetBundleRef assetBundleRef)
		{
			// ContainsValue is a linear scan over the cached refs, matched by reference equality
			// of the ref object.
			if (!cachedBundles.ContainsValue(assetBundleRef))
			{
				Debug.LogError("ReleaseAssetBundleRef called without matching GetAssetBundleRef");
				return;
			}

			// Pinned bundles are never decremented, so once loaded they stay loaded.
			if (assetBundleRef.Pinned)
				return;

			if (assetBundleRef.DecrementReferenceCount() == 0)
				UnloadBundle(assetBundleRef);
		}

		/// <summary>
		/// Checks only that each decompressed bundle file exists in the persistent folder, not its
		/// version; region numbers above 3 are reported unavailable.
		/// </summary>
		public bool AreAssetBundlesAvailable(RegionData region)
		{
			if (region.Number > 3)
				return false;

			var bundleIds = GetRequiredAssetBundleIds(region);
			foreach(var bundleId in bundleIds)
			{
				var bundlePath = GetBundlePath(bundleId);
				if (!File.Exists(bundlePath))
					return false;
			}

			return true;
		}

		public void DownloadAssetBundles(RegionData region)
		{
			if (CheckingForUpdates)
			{
				Debug.LogWarning("Already downloading. DownloadAssetBundles ignored");
				return;
			}

			NetworkConnectivityIssue = false;
			StartCoroutine(updateCheckCoroutine = _DownloadAssetBundles(region));
			CheckingForUpdates = true;
		}

		/// <summary>
		/// Sums the manifest's CompressedSize for the region's five bundles, e.g. five bundles of
		/// 1000 give 5000; First throws InvalidOperationException if an id is not in the manifest.
		/// </summary>
		public int GetAssetBundlesDownloadSize(RegionData region)
		{
			int downloadSize = 0;
			var bundleIds = GetRequiredAssetBundleIds(region);
			foreach(var bundle in bundleIds)
				downloadSize += (Manifest.Bundles.First(b => b.BundleId.Equals(bundle))).CompressedSize;

			return downloadSize;
		}

		#region Lifetime

		/// <summary>
		/// The free-space test applies only when the first region's bundles are absent, that is,
		/// before anything has been installed.
		/// </summary>
		private IEnumerator _CheckForUpdates(Action<bool, UpdateFailureReason> callback)
		{
			bool success = false;
			var failureReason = UpdateFailureReason.None;
			if (!AreAssetBundlesAvailable(RegionManager.Instance.GetFirstRegion()))
			{
				var freeSpace = FileSystemHelper.GetFreeSpace();
				if (freeSpace < PlatformFreeSpace)
				{
					CheckingForUpdates = false;
					NetworkConnectivityIssue = false;
					callback(false, UpdateFailureReason.FreeSpaceUnavailable);
					yield break;
				}
			}

			CurrentDownloadCount = TotalDownloadCount = 0;

			var checkInternetCouroutine = CoroutineScheduler.WrapCoroutine<bool>(CheckInternetConnectivity());
			yield return checkInternetCouroutine.Coroutine;

			if (!checkInternetCouroutine.Value)
			{
				UpdateStage = UpdateStage.UpdatingAssetBundleManifest; // just set it to some value the GUI can display
				CheckingForUpdates = false;
				NetworkConnectivityIssue = true;
				success = false;
			}
			else
			{
				var getCurrentManifestCoroutine = CoroutineScheduler.WrapCoroutine<AssetBundlesManifest>(GetCurrentManifest());
				yield return getCurrentManifestCoroutine.Coroutine;
				var currentManifest = getCurrentManifestCoroutine.Value;

				// The same file name GetUpdatedManifest downloads to, so after a successful update
				// that file is moved over the main manifest.
				var updatedManifestFileName = string.Format("{0}_{1}.{2}", MANIFEST_FILE_NAME, "current4", MANIFEST_FILE_EXT);
				var updatedManifestFilePath = FileSystemHelper.Combine(PersistentBasePath, updatedManifestFileName);

				var getUpdatedManifestCoroutine = CoroutineScheduler.WrapCoroutine<AssetBundlesManifest>(GetUpdatedManifest());
				yield return getUpdatedManifestCoroutine.Coroutine;
				var newManifest = getUpdatedManifestCoroutine.Value;

				// A failed manifest download gives an empty list, so nothing is downloaded.
				// Otherwise only prerequisites and bundles already on disk are kept: a new
				// non-prerequisite bundle that was never installed is skipped here and left for
				// DownloadAssetBundles.
				var updatedBundles = newManifest == null ? new List<AssetBundlesManifestEntry>() : GetUpdatedBundlesList(currentManifest, newManifest).
					Where(b => b.Prerequisite || File.Exists(GetBundlePath(b.BundleId)))
					.ToList();

				var downloadBundlesCoroutine = CoroutineScheduler.WrapCoroutine<List<Tuple<AssetBundleId, string>>>(
					DownloadBundles(updatedBundles)
					);
				yield return downloadBundlesCoroutine.Coroutine;
				var compressedBundles = downloadBundlesCoroutine.Value;

				if (newManifest == null || !ValidateCompressedBundles(compressedBundles, newManifest))
				{
					CheckingForUpdates = false;
					NetworkConnectivityIssue = true;
					success = false;
				}
				else
				{
					UpdateStage = UpdateStage.PreparingAssetBundles;
					CurrentDownloadCount = 0;
					TotalDownloadCount = compressedBundles.Count;
					Progress = 0;
					DownloadSize = 0;
					yield return StartCoroutine(PrepareBundles(compressedBundles));

					// The manifest file is replaced only after every bundle is decompressed; if
					// the run stops earlier, the old manifest still lists the old versions and the
					// next check selects those bundles again.
					ReplaceManifestFile(updatedManifestFilePath);
					// LoadBundle reads pinned flags from this object, so it must be current before
					// the pinned bundles below are loaded.
					Manifest = newManifest;

					CheckingForUpdates = false;
					NetworkConnectivityIssue = false;
					success = true;
				}
			}

			// load pinned bundles
			if (Manifest != null)
			{
				// Runs after success and after failure. Each call adds a reference that is never
				// released, and Release ignores pinned bundles anyway, so these stay resident.
				foreach(var bundle in Manifest.Bundles)
				{
					if (bundle.Pinned && File.Exists(GetBundlePath(bundle.BundleId)))
						GetAssetBundleRef(bundle.BundleId);
				}
			}

			// failureReason is still None here; network and validation failures are reported
			// through NetworkConnectivityIssue instead.
			callback(success, failureReason);
		}

		/// <summary>
		/// A random "p" query value makes each ping URL distinct so the response comes from the
		/// network, e.g. "…/ping" becomes "…/ping?p=42" and "…/ping?a=1" becomes
		/// "…/ping?a=1&amp;p=42". The bool yielded last is the result callers read from the
		/// wrapper's Value.
		/// </summary>
		private IEnumerator CheckInternetConnectivity()
		{
			var pingURL = GeneralConfig.Instance.Config["pingURL"] as string;

			int randomAttr = UnityEngine.Random.Range(0, int.MaxValue - 1);
			pingURL += ((pingURL.Contains("?")) ? "&" : "?") + "p=" + randomAttr;

			// check internet connection status using www class (get ping url defined in config file since it must stay unchanged)
			using (WWW www = new WWW(pingURL))
			{
				yield return www;
				yield return string.IsNullOrEmpty(www.error);
			}
		}

		/// <summary>
		/// Downloads every required bundle of the region, whether or not it is on disk, using the
		/// current manifest, which is left unchanged.
		/// </summary>
		private IEnumerator _DownloadAssetBundles(RegionData region)
		{
			var checkInternetCouroutine = CoroutineScheduler.WrapCoroutine<bool>(CheckInternetConnectivity());
			yield return checkInternetCouroutine.Coroutine;

			if (!checkInternetCouroutine.Value)
			{
				CheckingForUpdates = false;
				NetworkConnectivityIssue = true;
				UpdateStage = UpdateStage.UpdatingAssetBundleManifest; // just set it to some value the GUI can display
			}
			else
			{
				var bundles = new List<AssetBundlesManifestEntry>();
				var bundleIds = GetRequiredAssetBundleIds(region).ToList();
				foreach(var bundle in bundleIds)
					bundles.Add(Manifest.Bundles.First(b => b.BundleId.Equals(bundle)));

				var downloadBundlesCoroutine = CoroutineScheduler.WrapCoroutine<List<Tuple<AssetBundleId, string>>>(
					DownloadBundles(bundles)
					);
				yield return downloadBundlesCoroutine.Coroutine;
				var compressedBundles = downloadBundlesCoroutine.Value;

				if (!ValidateCompressedBundles(compressedBundles, Manifest))
				{
					CheckingForUpdates = false;
					NetworkConnectivityIssue = true;
				}
				else
				{
					UpdateStage = UpdateStage.PreparingAssetBundles;
					Progress = 0;
					DownloadSize = 0;
					CurrentDownloadCount = 0;
					TotalDownloadCount = compressedBundles.Count;
					yield return StartCoroutine(PrepareBundles(compressedBundles));

					NetworkConnectivityIssue = false;
					CheckingForUpdates = false;
				}
			}
		}

		#endregion // Lifetime

		#region Manifest

		/// <summary>
		/// Copies the shipped manifest into persistent storage if none is there, then yields the
		/// parsed manifest as its last value.
		/// </summary>
		private IEnumerator GetCurrentManifest()
		{
			if (!IsManifestFilePresent())
				yield return StartCoroutine(CloneStartManifestFile());

			yield return BuildManifestFromFile(ManifestFilePath);
		}

		/// <summary>
		/// The file on disk, not the operation's status, decides the result: if no file appears,
		/// null is yielded as the result.
		/// </summary>
		private IEnumerator GetUpdatedManifest()
		{
			var downloadFileName = string.Format("{0}_{1}.{2}", MANIFEST_FILE_NAME, "current4", MANIFEST_FILE_EXT);
			var downloadPath = FileSystemHelper.Combine(PersistentBasePath, downloadFileName);

			var downloadOperation = downloadManager.DownloadFile(ManifestUrl, downloadPath, TIMEOUT_SECONDS, true);
			while(!downloadOperation.Done)
			{
				UpdateProgress(UpdateStage.UpdatingAssetBundleManifest, downloadOperation);
				yield return null;
			}

			if (!File.Exists(downloadPath))
			{
				yield return null;
				yield break;
			}

			yield return BuildManifestFromFile(downloadPath);
		}

		/// <summary>
		/// File.Move throws when the destination exists, so the old manifest is deleted first;
		/// File.Delete does nothing if it is already gone.
		/// </summary>
		private void ReplaceManifestFile(string path)
		{
			File.Delete(ManifestFilePath);
			File.Move(path, ManifestFilePath);
		}

		private AssetBundlesManifest BuildManifestFromFile(string path)
		{
			var manifestJSONText = File.ReadAllText(path);
			var manifest = new AssetBundlesManifest(manifestJSONText);
			return manifest;
		}

		/// <summary>
		/// Selects bundles that are new, missing on disk or of a higher version, e.g. current 1.0
		/// against new 1.1 is selected, while equal versions with the file present are skipped.
		/// Entries that exist only in the current manifest are ignored.
		/// </summary>
		private List<AssetBundlesManifestEntry> GetUpdatedBundlesList(AssetBundlesManifest currentManifest, AssetBundlesManifest updatedManifest)
		{
			var updatedBundles = new List<AssetBundlesManifestEntry>();
			foreach(var updatedBundleEntry in updatedManifest.Bundles)
			{
				var currentBundleEntry = currentManifest.Bundles.FirstOrDefault(b => b.BundleId.Equals(updatedBundleEntry.BundleId));
				if (currentBundleEntry == null
					|| !File.Exists(GetBundlePath(updatedBundleEntry.BundleId))
					|| updatedBundleEntry.BundleVersion.CompareTo(currentBundleEntry.BundleVersion) > 0)
				{
					updatedBundles.Add(updatedBundleEntry);
				}
			}
			return updatedBundles;
		}

		#endregion // Manifest

		#region Download

		/// <summary>
		/// Downloads one bundle at a time; CurrentDownloadCount is the 1-based position of the
		/// bundle in progress.
		/// </summary>
		private IEnumerator DownloadBundles(List<AssetBundlesManifestEntry> bundles)
		{
			CurrentDownloadCount = 0;
			TotalDownloadCount = bundles.Count;
			var downloadedBundles = new List<Tuple<AssetBundleId, string>>();
			foreach(var bundle in bundles)
			{
				CurrentDownloadCount++;
				var compressedBundlePath = GetCompressedBundlePath(bundle.BundleId);
				FileSystemHelper.EnsureDirectoryExists(Path.GetDirectoryName(compressedBundlePath));

				var bundleUrl = GetBundleUrl(bundle);
				var downloadOperation = downloadManager.DownloadFile(bundleUrl, compressedBundlePath, TIMEOUT_SECONDS, true);
				while(!downloadOperation.Done)
				{
					UpdateProgress(UpdateStage.DownloadingAssetBundle, downloadOperation);
					// DownloadSize shows the compressed size of the bundle in progress, not a
					// running total.
					DownloadSize = bundle.CompressedSize;
					yield return null;
				}
				// Added even if the download failed; ValidateCompressedBundles later checks
				// whether each file exists.
				downloadedBundles.Add(Tuple.Create(bundle.BundleId, compressedBundlePath));
			}

			yield return downloadedBundles;
		}

		private string GetBundleUrl(AssetBundlesManifestEntry bundleEntry)
		{
			var url = string.Format("{0}/{1}/{2}", BaseUrl, PlatformString, bundleEntry.Name);
			return url;
		}

		/// <summary>
		/// Passes when every listed zip path exists on disk; an empty list passes.
		/// </summary>
		private bool ValidateCompressedBundles(List<Tuple<AssetBundleId, string>> compressedBundles, AssetBundlesManifest manifest)
		{
			foreach(var compressedBundle in compressedBundles)
			{
				if (!File.Exists(compressedBundle.Item2))
					return false;
			}

			return true;
		}

		#endregion // Download

		#region Preparation

		/// <summary>
		/// Here CurrentDownloadCount counts finished bundles, starting at 0, unlike
		/// DownloadBundles' 1-based count. Each zip is deleted after it is unpacked, with a 0.1 s
		/// pause between bundles.
		/// </summary>
		private IEnumerator PrepareBundles(List<Tuple<AssetBundleId, string>> compressedBundles)
		{
			yield return null;

			var current = 0;
			var total = compressedBundles.Count;
			TotalDownloadCount = total;
			foreach(var compressedBundle in compressedBundles)
			{
				CurrentDownloadCount = current;

				yield return StartCoroutine(DecompressBundle(compressedBundle.Item2, GetBundlePath(compressedBundle.Item1)));

				current++;
				File.Delete(compressedBundle.Item2);
				yield return new WaitForSeconds(0.1f);
			}
		}

		/// <summary>
		/// The shared flag allows one decompression at a time, which PrepareBundles keeps by
		/// waiting for each. The main thread polls it once per frame. The catch clears it so the
		/// wait ends even when unzipping throws.
		/// </summary>
		private IEnumerator DecompressBundle(string compressedBundlePath, string destinationPath)
		{
			isDecompressing = true;
			ThreadStart starter = delegate
			{
				try
				{
					ThreadedDecompressBundle(compressedBundlePath, destinationPath);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					isDecompressing = false;
				}
			};
			var t = new Thread(starter);
			t.Start();
			while(isDecompressing)
				yield return null;
		}

		/// <summary>
		/// Every file entry is written to the same destination path, so each archive is expected to
		/// hold one file; with several entries the last one written remains.
		/// </summary>
		private void ThreadedDecompressBundle(string compressedBundlePath, string destinationPath)
		{
			using(var zipFile = new ZipFile(compressedBundlePath))
			{
				foreach (ZipEntry entry in zipFile)
				{
					if (!entry.IsFile)
						continue;

					byte[] buffer = new byte[4096];     // 4K is optimum
					var zipStream = zipFile.GetInputStream(entry);

					var outputFilePath = destinationPath;
					using (var outputStream = File.Create(outputFilePath))
						ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(zipStream, outputStream, buffer);
				}
			}

			GC.Collect();
			// Cleared last, after GC.Collect, so the polling coroutine resumes only when all work
			// on this thread is finished.
			isDecompressing = false;
		}

		#endregion // Preparation

		#region Utility

		private void UpdateProgress(UpdateStage currentStage, IAsyncOperation operation)
		{
			UpdateStage = currentStage;
			Progress = operation.Progress;
		}

		private bool IsManifestFilePresent()
		{
			return File.Exists(ManifestFilePath);
		}

		/// <summary>
		/// Reads the shipped manifest through WWW, as streaming assets may sit inside the app
		/// package rather than in a plain folder.
		/// </summary>
		private IEnumerator CloneStartManifestFile()
		{
			EnsurePersistentPathExists();

			var startManifestFile = FileSystemHelper.Combine(StartBasePath, CurrentPlatformString, ManifestFileNameWithExt);
			var persistentManifestFile = FileSystemHelper.Combine(PersistentBasePath, ManifestFileNameWithExt);
			yield return StartCoroutine(CopyFile(URLifyFilePath(startManifestFile), persistentManifestFile));
		}

		/// <summary>
		/// Copies a fixed list of shipped zips into the persistent folder and yields id/path pairs
		/// shaped like DownloadBundles' result; each id comes from the file name without ".zip".
		/// </summary>
		private IEnumerator CloneStartBundles()
		{
			EnsurePersistentPathExists();

			var files = new string[]
				{
					FileSystemHelper.Combine(StartBasePath, CurrentPlatformString, "abl_characters.zip"),
					FileSystemHelper.Combine(StartBasePath, CurrentPlatformString, "abl_city1_bait_scene.zip"),
					FileSystemHelper.Combine(StartBasePath, CurrentPlatformString, "abl_city1_safehouse_scene.zip"),
					FileSystemHelper.Combine(StartBasePath, CurrentPlatformString, "abl_city1_sample_collector_scene.zip"),
					FileSystemHelper.Combine(StartBasePath, CurrentPlatformString, "abl_city1_supply_collector_scene.zip"),
					FileSystemHelper.Combine(StartBasePath, CurrentPlatformString, "abl_city1_survivor_scene.zip"),
					FileSystemHelper.Combine(StartBasePath, CurrentPlatformString, "abl_props.zip"),
					FileSystemHelper.Combine(StartBasePath, CurrentPlatformString, "abl_ui_assets.zip"),
					FileSystemHelper.Combine(StartBasePath, CurrentPlatformString, "abl_ui_scenes.zip"),
					FileSystemHelper.Combine(StartBasePath, CurrentPlatformString, "abl_weapons.zip"),
					FileSystemHelper.Combine(StartBasePath, CurrentPlatformString, "abl_zombies.zip"),
				};

			var clonedBundles = new List<Tuple<AssetBundleId, string>>();
			foreach(var file in files)
			{
				var fileName = Path.GetFileName(file);
				var toPath = FileSystemHelper.Combine(PersistentBasePath, fileName);
				yield return StartCoroutine(CopyFile(URLifyFilePath(file), toPath));

				var bundleId = AssetBundleId.GetAssetBundleId(Path.GetFileNameWithoutExtension(file));
				clonedBundles.Add(Tuple.Create(bundleId, toPath));
			}

			yield return clonedBundles;
		}

		private void EnsurePersistentPathExists()
		{
			if (!Directory.Exists(PersistentBasePath))
				Directory.CreateDirectory(PersistentBasePath);
		}

		/// <summary>
		/// Loads from the decompressed file. The pinned flag comes from the manifest and is false
		/// for an unlisted id. The count starts at 0 for GetAssetBundleRef to increment.
		/// </summary>
		private IAssetBundleRef LoadBundle(AssetBundleId bundleId)
		{
			var assetBundle = AssetBundle.CreateFromFile(GetBundlePath(bundleId));

			bool pinned = false;
			foreach(var bundle in Manifest.Bundles)
			{
				if (bundle.BundleId.Equals(bundleId))
				{
					pinned = bundle.Pinned;
					break;
				}
			}

			return new AssetBundleRef(bundleId, assetBundle, 0, pinned);
		}

		private void UnloadBundle(IAssetBundleRef assetBundleRef)
		{
			assetBundleRef.UnloadAllAssets(false);
			// remove from map
			cachedBundles[assetBundleRef.BundleId] = null;
			cachedBundles.Remove(assetBundleRef.BundleId);
		}

		#endregion // Utility

		#region Platform specific

		/// <summary>
		/// Names the streaming-assets folder; platforms other than Android and iOS get "Unknown",
		/// whereas PlatformString below maps every non-iOS platform to "Android" for download URLs.
		/// </summary>
		private static string CurrentPlatformString
		{
			get
			{
				switch (Application.platform)
				{
					case RuntimePlatform.Android: return "Android";
					case RuntimePlatform.IPhonePlayer: return "iOS";
					default: return "Unknown";
				}
			}
		}

		#endregion // Platform specific

		#region Paths

		/// <summary>
		/// Computed once and cached in the static field on first read.
		/// </summary>
		private static string StartBasePath
		{
			get
			{
				if (_startBasePath == null)
					_startBasePath = FileSystemHelper.Combine(Application.streamingAssetsPath, "AssetBundles");
				return _startBasePath;
			}
		}
		private static string _startBasePath;

		private static string PersistentBasePath
		{
			get
			{
				if (_persistentBasePath == null)
					_persistentBasePath = FileSystemHelper.Combine(Application.persistentDataPath, "AssetBundles");
				return _persistentBasePath;
			}
		}
		private static string _persistentBasePath;

		private static string ManifestFilePath
		{
			get
			{
				return FileSystemHelper.Combine(PersistentBasePath, ManifestFileNameWithExt);
			}
		}

		private static string ManifestFileNameWithExt
		{
			get
			{
				return string.Format("{0}.{1}", MANIFEST_FILE_NAME, MANIFEST_FILE_EXT);
			}
		}

		private static string PlatformString
		{
			get
			{
				return Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android";
			}
		}

		private static string BaseUrl
		{
			get
			{
				return string.Format("{0}/AssetBundles", GeneralConfig.Instance.Config["resourcesURLBase"] as string);
			}
		}

		/// <summary>
		/// Yields R/AssetBundles/iOS/asset_bundles_manifest_current4.json for a "resourcesURLBase"
		/// of R on iOS.
		/// </summary>
		private static string ManifestUrl
		{
			get
			{
				return string.Format("{0}/{1}/asset_bundles_manifest_current4.json", BaseUrl, PlatformString);
			}
		}

		#endregion // Paths

		#region Simulator

		/// <summary>
		/// Writes whatever bytes WWW returned once the request completes.
		/// </summary>
		private static IEnumerator CopyFile(string fromURL, string toPath)
		{
			using (WWW www = new WWW(fromURL))
			{
				yield return www;
				File.WriteAllBytes(toPath, www.bytes);
			}
		}

		private static string URLifyFilePath(string path)
		{
			return path;
		}

		#endregion // Simulator

		/// <summary>
		/// Threshold compared with FileSystemHelper.GetFreeSpace before a first install.
		/// </summary>
		private static long PlatformFreeSpace
		{
			get { return 209715200L; }
		}

		/// <summary>
		/// For an id X, the bundle is PersistentBasePath/X and its zip is
		/// PersistentBasePath/Compressed/X.zip.
		/// </summary>
		private static string GetBundlePath(AssetBundleId bundleId)
		{
			return FileSystemHelper.Combine(PersistentBasePath, GetBundleFileName(bundleId));
		}

		private static string GetCompressedBundlePath(AssetBundleId bundleId)
		{
			return FileSystemHelper.Combine(PersistentBasePath, "Compressed", GetCompressedBundleFileName(bundleId));
		}

		private static string GetBundleFileName(AssetBundleId bundleId)
		{
			return bundleId.Id;
		}

		private static string GetCompressedBundleFileName(AssetBundleId bundleId)
		{
			return GetBundleFileName(bundleId) + ".zip";
		}

		/// <summary>
		/// Five fixed bundles each for regions 1 to 3; any other number gives null.
		/// </summary>
		private static List<AssetBundleId> GetRequiredAssetBundleIds(RegionData region)
		{
			switch (region.Number)
			{
				case 1:
					return new List<AssetBundleId>
						{
							AssetBundleId.City1Bait,
							AssetBundleId.City1Safehouse,
							AssetBundleId.City1SampleCollector,
							AssetBundleId.City1SupplyCollector,
							AssetBundleId.City1Survivor,
						};
				case 2:
					return new List<AssetBundleId>
						{
							AssetBundleId.City2Burger,
							AssetBundleId.City2ComputerShop,
							AssetBundleId.City2Container,
							AssetBundleId.City2CrossRoads,
							AssetBundleId.City2Hotel,
						};
				case 3:
					return new List<AssetBundleId>
						{
							AssetBundleId.City3BuildingTrio,
							AssetBundleId.City3CargoPort,
							AssetBundleId.City3Slum,
							AssetBundleId.City3SlumDock,
							AssetBundleId.City3Warehouse,
						};
				default:
					return null;
			}
		}

		private static CoroutineScheduler CoroutineScheduler
		{
			get
			{
				return UnityPersistentSingleton<CoroutineScheduler>.Instance;
			}
		}

		/// <summary>
		/// The class is not a MonoBehaviour, so coroutines run on the persistent scheduler
		/// singleton.
		/// </summary>
		private static Coroutine StartCoroutine(IEnumerator coroutine)
		{
			return CoroutineScheduler.StartCoroutine(coroutine);
		}

		private static void StopCoroutine(IEnumerator coroutine)
		{
			CoroutineScheduler.StopCoroutine(coroutine);
		}

		private const string MANIFEST_FILE_NAME = "asset_bundles_manifest";
		private const string MANIFEST_FILE_EXT = "json";
		/// <summary>
		/// Passed to each DownloadFile call for both manifest and bundle downloads.
		/// </summary>
		private const float TIMEOUT_SECONDS = 15f;

		/// <summary>
		/// Shared by the update check and the region download, which is why each refuses to start
		/// while the other runs.
		/// </summary>
		private IEnumerator updateCheckCoroutine;
		private DownloadManager downloadManager;

		private AssetBundlesManifest Manifest { get; set; }

		/// <summary>
		/// One ref per id while loaded; UnloadBundle removes the entry so the next Get reloads from
		/// disk.
		/// </summary>
		private Dictionary<AssetBundleId, IAssetBundleRef> cachedBundles = new Dictionary<AssetBundleId, IAssetBundleRef>();

		/// <summary>
		/// volatile because the worker thread clears it while the main thread polls it.
		/// </summary>
		private volatile bool isDecompressing = false;
	}
}
