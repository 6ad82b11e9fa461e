using UnityEngine;

namespace Cynora.Behaviours {
	/// <summary>
	/// Turns Unity pause callbacks into Messenger events. Each pair is sent in a fixed order, the
	/// -ing event before the -ed event.
	/// </summary>
	public class AppStateManager : UnityPersistentSingleton<AppStateManager> {
		public const string APP_PAUSING_EVENT = "AppPausing";
		public const string APP_RESUMING_EVENT = "AppResuming";
		public const string APP_PAUSED_EVENT = "AppPaused";
		public const string APP_RESUMED_EVENT = "AppResumed";
		public const string APP_DID_ENTER_BACKGROUND_EVENT = "AppDidEnterBackground";
		public const string APP_WILL_ENTER_FOREGROUND_EVENT = "AppWillEnterForeground";

		private bool paused = false;

		// Use this for initialization
		protected override void Awake () {
			base.Awake();
		}
		
		//This should be the first to listen to on pause or iOS resign active, not Awake or Start! Otherwise persistent listeners will fire incorrectly
		private void OnApplicationPause (bool pauseState) {
			// Repeats of the current state are ignored, so each change broadcasts once. paused
			// starts false, so an initial unpause sends nothing.
			if (paused && pauseState || !paused && !pauseState) {
				return;
			}

			paused = pauseState;
			if (pauseState) {
				OnAppPaused();
			} else {
				OnAppResumed();
			}
		}
		
		private void OnAppPaused () {	
			Messenger.Broadcast(APP_PAUSING_EVENT);
			Messenger.Broadcast(APP_PAUSED_EVENT);
		}
		
		private void OnAppResumed () {
			Messenger.Broadcast(APP_RESUMING_EVENT);
			Messenger.Broadcast(APP_RESUMED_EVENT);
		}
		
		private void OnAppDidEnterBackground () {
			Messenger.Broadcast(APP_DID_ENTER_BACKGROUND_EVENT);
		}
		
		private void OnAppWillEnterForeground () {
			Messenger.Broadcast(APP_WILL_ENTER_FOREGROUND_EVENT);
		}
	}
}
