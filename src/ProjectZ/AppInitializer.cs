/*
 * Runs the startup sequence. Start subscribes to the AppPaused broadcast and launches
 * CheckForUpdates. On iOS or Android, that coroutine first fetches a version-check JSON. If the
 * app is below the minimum version, it shows an alert that keeps returning and stops there; if it
 * is only behind the live version, it shows a one-off alert and continues. It then asks Wendy to
 * check asset bundles with HandleCheckForBundleUpdates as the callback. While showProgress is set,
 * Update redraws the progress UI every frame. Once the bundles are usable, the handler either
 * loads the UI scene or broadcasts that prerequisites exist, and then this object destroys itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.Persistence;
using Cynora.Coroutines;
using Cynora.GUI.AlertView;
using Cynora.ProjectZ.BobTheBuilder;

namespace Cynora.ProjectZ {
	public class AppInitializer : UnityPersistentSingleton<AppInitializer> {
				
		private const string NO_INTERNET_TEXT = "Please check your internet connection";
		private const string CONNECTING_TO_INTERNET_KEY = "Please check your internet connection";
		private const string DOWNLOAD_FAILED_TEXT = "Download failed";
		private const string NO_FREE_SPACE_TEXT = "This game requires at least 200MB of storage. You can make more storage available by deleting items in Usage settings.";
						
		// UI

		#region UI

		public UISprite sprtProgressBarBg;
		
		public UISprite sprtProgressBarFg;
		
		public UILabel lbBundlesProgress;
		
		public UILabel lbDownloadingInstruction;
		
		public UILabel lbWaitForUpdate;
		
		public UIWidget wdtParent;
		
		public UIWidget wdtTryAgainBtn;

		#endregion
	
		// DATA

		#region DATA
		// Used for progress display
		private Wendy wendy;
		/// <summary>
		/// Update reads wendy only while this is true, and it is set to true only after wendy has
		/// been assigned, so Update cannot reach a null wendy.
		/// </summary>
		private bool showProgress;
		/// <summary>
		/// Each flag makes its matching progress broadcast fire at most once for the lifetime of
		/// this object.
		/// </summary>
		private bool isPreparingAssetBundleEventFired;
		private bool isDownloadingAssetBundleEventFired;
		private bool isUpdatingAssetBundleEventFired;
		#endregion

		#region Properties
		/// <summary>
		/// The URL is read from GeneralConfig under "versionCheck2URL"; the as cast yields null if
		/// the entry is not a string.
		/// </summary>
		private static string PlatformVersionCheckURL {
			get { return UnityPersistentSingleton<GeneralConfig>.Instance.Config[ "versionCheck2URL" ] as string; }
		}
		
		private static string PlatformAppStoreURL {
			get { return "market://details?id=com.cynora.projectz"; }
		}
		#endregion
		
		// LIFECYCLE

		#region LIFECYCLE
		protected override void Awake () {
			base.Awake();
		}

		void Start () {
			Messenger.AddListener("AppPaused", OnAppPaused);
			StartCoroutine(CheckForUpdates());
		}

		public void HideProgress () {
			showProgress = false;
			wdtParent.gameObject.SetActive(false);
		}
		
		public void ShowProgress () {
			wdtParent.gameObject.SetActive(true);
		}

		private IEnumerator CheckForUpdates () {
			// Skip potential conflicts with Wendy initialization on app launch
			
			yield return new WaitForEndOfFrame();
			
			// Check for new versions of the app
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				// GetUpdateJSON finishes by yielding either the decoded Hashtable or null, and
				// that value is read from Value once the wrapped coroutine completes.
				CoroutineWrapper<Hashtable> updateCoroutine = this.WrapCoroutine<Hashtable>(GetUpdateJSON());
				yield return updateCoroutine.Coroutine;
				
				Hashtable updateJSON = updateCoroutine.Value;
				// Null means a network error or a reply whose top level was not a JSON object; in
				// that case both version checks are skipped and startup goes on to the bundle
				// check.
				if (updateJSON != null) {
					// The forced check runs first. For example, app 1.2.0 with minimumVersion
					// 1.3.0 gives CompareTo < 0, so the alert starts and yield break ends the
					// coroutine, and the bundle check never begins.
					if (CheckIfForceUpgradeIsNecessary(updateJSON)) {
						StartCoroutine(ShowForceUpdateAlert());
						yield break;
					} else if (CheckIfUpgradeIsNecessary(updateJSON)) {
						// This wait covers only the alert's one-second delay and its Init call,
						// not the player's choice, so the bundle check follows whatever the player
						// taps.
						yield return StartCoroutine(ShowUpdateAlert());
					}
				}
			}

			wendy = UnityPersistentSingleton<Wendy>.Instance;

			// If Wendy is already checking, the handler is called straight away as a success
			// instead of starting a second check.
			if (!wendy.CheckingForUpdates) {
				this.lbBundlesProgress.gameObject.SetActive (true);
				this.sprtProgressBarBg.gameObject.SetActive (true);
				this.showProgress = true;
				this.wdtParent.gameObject.SetActive (true);
				this.lbWaitForUpdate.gameObject.SetActive (false);
				wendy.CheckForUpdates(HandleCheckForBundleUpdates);
			} else {
				HandleCheckForBundleUpdates (true, UpdateFailureReason.None);
			}
		}

		void Update () {
			// Control progress display
			if (showProgress) {

				// The second broadcast needs the first to have fired, so the two always go out in
				// this order, and only when there is something to download.
				if (wendy.UpdateStage == UpdateStage.DownloadingAssetBundle && !isPreparingAssetBundleEventFired && wendy.TotalDownloadCount > 0) {
					Messenger.Broadcast<int>("AssetBundleLoadedPre", 1);
					isPreparingAssetBundleEventFired = true;
				}

				if (wendy.UpdateStage == UpdateStage.PreparingAssetBundles && !isDownloadingAssetBundleEventFired && isPreparingAssetBundleEventFired && wendy.TotalDownloadCount > 0) {
					Messenger.Broadcast<int>("AssetBundleDonwloaded", 1);
					isDownloadingAssetBundleEventFired = true;
				}

				this.lbDownloadingInstruction.gameObject.SetActive(true);

				// With no connection, the retry button appears only if the first region's bundles
				// are missing; otherwise the current display is left as it is.
				if (UnityPersistentSingleton<Wendy>.Instance.NetworkConnectivityIssue) {
					bool assetBundlesAvailable = UnityPersistentSingleton<Wendy>.Instance.AreAssetBundlesAvailable(RegionManager.Instance.GetFirstRegion());
					if (!assetBundlesAvailable) {
						this.wdtTryAgainBtn.gameObject.SetActive(true);
						string message = wendy.UpdateStage == UpdateStage.DownloadingAssetBundle ? Localization.Get(DOWNLOAD_FAILED_TEXT) : Localization.Get(CONNECTING_TO_INTERNET_KEY);
						lbDownloadingInstruction.text = Localization.Get(message);
						lbBundlesProgress.text = string.Empty;
						this.sprtProgressBarBg.gameObject.SetActive(false);
					}
				} else if (wendy.TotalDownloadCount > 0) {
					// Example: 3 of 8 done gives 300/8 = 37.5, and Ceil turns that into "38%".
					if (wendy.UpdateStage == UpdateStage.PreparingAssetBundles) {
						this.sprtProgressBarBg.gameObject.SetActive(false);
						this.lbBundlesProgress.text = string.Empty;
						lbDownloadingInstruction.text = Localization.Get(LocalizationKeys.LOADING_KEY);
						this.lbBundlesProgress.text = (Mathf.Ceil ((UnityPersistentSingleton<Wendy>.Instance.CurrentDownloadCount * 100f) / UnityPersistentSingleton<Wendy>.Instance.TotalDownloadCount)).ToString () + "%";
					} else {
						this.sprtProgressBarBg.gameObject.SetActive(true);
						this.sprtProgressBarFg.fillAmount = wendy.Progress;
						this.lbBundlesProgress.text = (String.Format ("({0}/{1})", wendy.CurrentDownloadCount, wendy.TotalDownloadCount));
						lbDownloadingInstruction.text = Localization.Get(LocalizationKeys.DOWNLOADING_UPDATE_KEY);
					}
					this.wdtTryAgainBtn.gameObject.SetActive(false);
				} else {
					this.sprtProgressBarBg.gameObject.SetActive(false);
					this.lbBundlesProgress.text = string.Empty;
					if (wendy.UpdateStage != UpdateStage.PreparingAssetBundles) {
						lbDownloadingInstruction.text = Localization.Get(LocalizationKeys.CONNECTING_TO_SERVER_KEY);
					} else {
						lbDownloadingInstruction.text = Localization.Get(LocalizationKeys.LOADING_KEY);
					}
					this.wdtTryAgainBtn.gameObject.SetActive(false);
				}
			} 
		}
		#endregion

		#region OPERATION

		/// <summary>
		/// Called by Wendy when its check finishes, by CheckForUpdates when a check is already
		/// running, and again after a retry or a pause. A failure is still treated like success if
		/// the first region's bundles are already on the device.
		/// </summary>
		private void HandleCheckForBundleUpdates(bool success, UpdateFailureReason failureReason) {
			// If everything seems to work fine
			if (success) {
				if (!isUpdatingAssetBundleEventFired && wendy.TotalDownloadCount > 0) {
					Messenger.Broadcast<int>("AssetBundleLoadedPost", 1);
					isUpdatingAssetBundleEventFired = true;
				}

				showProgress = false;

				this.wdtParent.gameObject.SetActive (false);
				
				var persistentStore = PersistentStoreFactory.GetPersistentStore ();
				// If the persistent store already has this key, the UI scene is loaded from its
				// bundle; otherwise the title scene is notified and this object is destroyed at
				// once.
				if (persistentStore.HasKey ("MotionComic-Scene1")) {
					LoadSceneAfterAppInit();
				} else {
					// Let TitleSceneController know that prerequisite assets exist
					Messenger.Broadcast("PrerequisiteAssetsDownloaded");
					
					Destroy(gameObject);
				}
			}
		
			// If there's a problem, but there isn't any bundle update
			else {
				// When bundles are missing, progress stops and a message is shown. Only the
				// free-space failure also hides the bar and turns on the retry button here.
				bool assetBundlesAvailable = UnityPersistentSingleton<Wendy>.Instance.AreAssetBundlesAvailable(RegionManager.Instance.GetFirstRegion());
				if (!assetBundlesAvailable) {
					this.showProgress = false;
					string message = failureReason == UpdateFailureReason.FreeSpaceUnavailable ? NO_FREE_SPACE_TEXT : NO_INTERNET_TEXT;
					lbDownloadingInstruction.text = Localization.Get(message);
					if (failureReason == UpdateFailureReason.FreeSpaceUnavailable) {
						this.sprtProgressBarBg.gameObject.SetActive(false);
						this.lbBundlesProgress.text = string.Empty;
						this.wdtTryAgainBtn.gameObject.SetActive(true);
					}
				} else {
					showProgress = false;
					
					this.wdtParent.gameObject.SetActive (false);
					
					var persistentStore = PersistentStoreFactory.GetPersistentStore ();
					if (persistentStore.HasKey ("MotionComic-Scene1")) {
						LoadSceneAfterAppInit();
					} else {
						// Let TitleSceneController know that prerequisite assets exist
						Messenger.Broadcast("PrerequisiteAssetsDownloaded");
						
						Destroy(gameObject);
					}
				}
			}	
		}
		
		private void LoadSceneAfterAppInit()
		{
			StartCoroutine(LoadUIScene());
		}
		
		/// <summary>
		/// The bundle reference is released before Destroy, because destroying the object would
		/// stop this coroutine before the release ran.
		/// </summary>
		private IEnumerator LoadUIScene()
		{
			IAssetBundleRef assetBundle = UnityPersistentSingleton<Wendy>.Instance.GetAssetBundleRef(AssetBundleId.UIScenes);
			yield return assetBundle.LoadSceneAsync("UIScene");
			
			UnityPersistentSingleton<Wendy>.Instance.ReleaseAssetBundleRef(assetBundle);
			
			Destroy (gameObject);
		}

		private IEnumerator GetUpdateJSON() {
			WWW www = new WWW(PlatformVersionCheckURL);
			yield return www;
			
			if (string.IsNullOrEmpty(www.error)) {			
				string versionCheckJSONString = www.text;
				// If the decoded top level is not a JSON object, the as cast gives null, which
				// CheckForUpdates treats the same as a failed request.
				var versionCheckJSON = MiniJSON.jsonDecode(versionCheckJSONString) as Hashtable;
				yield return versionCheckJSON;
			} else {
				yield return null;
			}
		}

		/// <summary>
		/// Starts the same Wendy check again with the same callback; this relies on wendy having
		/// been assigned by CheckForUpdates.
		/// </summary>
		private void OnBtnTryAgainPress () {
			this.wdtTryAgainBtn.gameObject.SetActive(false);
			wendy.CheckForUpdates(HandleCheckForBundleUpdates);
		}

		/// <summary>
		/// A missing "liveVersion" key means no upgrade is suggested. Otherwise the result is true
		/// only when the app compares lower, for example 1.2.0 against 1.2.1.
		/// </summary>
		private bool CheckIfUpgradeIsNecessary(Hashtable versionCheckJSON) {
			if (versionCheckJSON.Contains("liveVersion")) {
				var appVersion = AppInfo.Instance.AppVersionCode;
				var liveVersion = new AppVersionCode(versionCheckJSON["liveVersion"] as string);
				return appVersion.CompareTo(liveVersion) < 0;
			}
			
			return false;
		}

		private bool CheckIfForceUpgradeIsNecessary(Hashtable versionCheckJSON) {
			if (versionCheckJSON.Contains("minimumVersion")) {
				var appVersion = AppInfo.Instance.AppVersionCode;
				var minimumVersion = new AppVersionCode(versionCheckJSON["minimumVersion"] as string);
				return appVersion.CompareTo(minimumVersion) < 0;
			}
			
			return false;
		}

		/// <summary>
		/// Both alerts wait one second before Init is called on the shared AlertView.
		/// </summary>
		private IEnumerator ShowUpdateAlert() {
			yield return new WaitForSeconds(1.0f);
			
			AlertView.Instance.Init(Localization.Get("Please update to the latest version to continue enjoying Dead Among Us"), OnUpgradeClick, Localization.Get("Update"));
		}

		private IEnumerator ShowForceUpdateAlert() {
			yield return new WaitForSeconds(1.0f);
			
			AlertView.Instance.Init(Localization.Get("Please update to the latest version to continue enjoying Dead Among Us"), OnForceUpgradeClick, Localization.Get("Update"));
		}

		private void OnUpgradeClick(int buttonIndex) {
			Application.OpenURL(PlatformAppStoreURL);
		}

		/// <summary>
		/// Showing the alert again after opening the store means the forced upgrade can never be
		/// dismissed back into the game.
		/// </summary>
		private void OnForceUpgradeClick(int buttonIndex) {
			Application.OpenURL(PlatformAppStoreURL);
			StartCoroutine(ShowForceUpdateAlert());
		}

		/// <summary>
		/// When the app is paused, this restarts the bundle check with the same UI setup as
		/// CheckForUpdates. A null wendy means startup has not reached the bundle stage yet, so
		/// nothing is done.
		/// </summary>
		private void OnAppPaused () {
			if (wendy != null && !wendy.CheckingForUpdates) {
				this.lbBundlesProgress.gameObject.SetActive (true);
				this.sprtProgressBarBg.gameObject.SetActive (true);
				this.showProgress = true;
				this.wdtParent.gameObject.SetActive (true);
				this.lbWaitForUpdate.gameObject.SetActive (false);
				wendy.CheckForUpdates(HandleCheckForBundleUpdates);
			}
		}
		
		private void OnDestroy () {
			// Unsubscribing stops Messenger from calling OnAppPaused on a destroyed object.
			Messenger.RemoveListener("AppPaused", OnAppPaused);
		}
		#endregion
	}
}
