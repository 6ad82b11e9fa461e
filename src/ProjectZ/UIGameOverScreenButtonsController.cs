/*
 * Drives the game-over screen's buttons and decides where each one leads. On the "MissionEnded"
 * message it stores the mission and whether it succeeded, and shows Restart only after a failure
 * and Share only after a success. It then runs Init, which replays the slide-in tween, places the
 * Next and Watch Video buttons at the end of the frame, offers a powerup popup after one second
 * and stops recording after 3.8 seconds. Next walks an ordered chain of tutorial, series and
 * mission-number checks. Restart spends energy or opens the refill screen, and Watch Video tags
 * the recording before opening the replay view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.ProjectZ.IAP;

namespace Cynora.ProjectZ
{
	public class UIGameOverScreenButtonsController : MonoBehaviour
	{
		/// <summary>
		/// Keys that SetVideoMetaData uses to tag the recording; the level and score keys also
		/// carry a numeric value.
		/// </summary>
		private const string PLAYER_LEVEL_VIDEO_METADATA_KEY = "Level";
		private const string PLAYER_SCORE_VIDEO_METADATA_KEY = "Score";
		private const string PLAYER_MISSION_SUCCESS_VIDEO_METADATA_KEY = "Mission Completed";
		private const string OPT_FOR_PUSH_NOTIFICATIONS_TEXT = "Dead Among Us sends notifications about new cities, events, offers and more. Would you like to opt in?";
		/// <summary>
		/// Passed to Localization.Get as the key, then formatted with zombie count, series label,
		/// mission number and region number, in that order.
		/// </summary>
		private static string SHARE_SCORE_TEXT = "Just had fun killing {0} zombies in {1} Quest {2} of City {3} in Dead Among Us! #savehumans #awesome - get.deadamongus.com";

		public UIWidget wdtBtnWatchVideo;
		public UIWidget wdtBtnRestart;
		public UIWidget wdtBtnShare;
		public UIWidget wdtBtnNext;
		public UIWidget wdtBtnBack;
		public UIWidget wdtParent;
		public TweenPosition tweenPositionButtonWdt;
		public AudioClip audioMainUITheme;

		/// <summary>
		/// Fetched in Init, so it stays unset until the first MissionEnded message has been
		/// handled; the position coroutines and every navigation path read it.
		/// </summary>
		private UIRootController rootController;
		/// <summary>
		/// Mission, outcome and trophy flag are written only by OnMissionEnd and read by the button
		/// handlers, so those handlers expect a MissionEnded message to have arrived first.
		/// </summary>
		private Mission mission;
		private bool showTrophySeries;
		private bool isMissionSuccessful;

		void OnEnable ()
		{
		}

		/// <summary>
		/// Subscribing once in Awake keeps both handlers registered across later enable and disable
		/// cycles.
		/// </summary>
		void Awake ()
		{
			AddListeners ();
		}

		void Init ()
		{
			rootController = Behaviours.UnityPersistentSingleton<UIRootController>.Instance;
			// Initial visibility follows whether the recorder is enabled; OnVideoThumbnailReady
			// can show the button later, once a thumbnail exists.
			wdtBtnWatchVideo.gameObject.SetActive (Kamcord.IsEnabled ());

			ResetPositions ();
			// These two are started by name, so StopCoroutine with the same string can stop them.
			StartCoroutine ("SetNextButtonPosition");
			StartCoroutine ("SetWatchVideoButtonPosition");
			PlayAnimations ();
			StartCoroutine ("ShowPowerupPopup");

			// With replays switched off in settings, the button stays visible but is dimmed to a
			// quarter alpha, and pressing it shows an alert instead of the video view.
			if (Behaviours.UnityPersistentSingleton<KamcordSettings>.Instance.IsKamcordEnabled) {
				wdtBtnWatchVideo.alpha = 1;
			} else {
				wdtBtnWatchVideo.alpha = 0.25f;
			}

			// Recording keeps running for 3.8 seconds after the screen is set up and is stopped
			// then.
			StartCoroutine (StopRecording ());
		}

		void AddListeners ()
		{
			Messenger.AddListener <MissionEndEventArgs> ("MissionEnded", OnMissionEnd);
			Kamcord.videoThumbnailReadyAtFilePath += OnVideoThumbnailReady;
		}

		void RemoveListeners ()
		{
			Messenger.RemoveListener <MissionEndEventArgs> ("MissionEnded", OnMissionEnd);
		}

		IEnumerator SetNextButtonPosition ()
		{
			// Placement waits for the end of the current frame; x is a quarter of the screen width
			// plus 35, so a width of 960 gives 275.
			yield return new WaitForEndOfFrame ();
			float nextBtnXPosition = rootController.ScreenWidth / 4 + 35.0f;
			wdtBtnNext.transform.localPosition = new Vector3 (nextBtnXPosition, 0.0f, 0.0f);
		}

		IEnumerator SetWatchVideoButtonPosition ()
		{
			yield return new WaitForEndOfFrame ();
			float watchVideoBtnXPosition = rootController.ScreenWidth / 4 + 35.0f;
			// Mirrors the Next button with the same offset negated, so a width of 960 puts it at x
			// = -275.
			wdtBtnWatchVideo.transform.localPosition = new Vector3 (-watchVideoBtnXPosition, 0.0f, 0.0f);
		}

		void ResetPositions ()
		{
			tweenPositionButtonWdt.ResetToBeginning ();
		}

		void PlayAnimations ()
		{
			tweenPositionButtonWdt.PlayForward ();
		}

		IEnumerator StopRecording ()
		{
			yield return new WaitForSeconds (3.8f);
			Kamcord.StopRecording ();
		}

		void ShowMainMenuScreen ()
		{
			rootController.panMainMenuScreen.gameObject.SetActive (true);
			GUI.nGUI.UIWindow.PushWindow (rootController.panMainMenuScreen);
		}

		void ShowTrophySeriesScreen ()
		{
			// Only hands the mission and the PostMission state to the trophy screen;
			// OnBtnNextPress hides the game-over panel just before calling this.
			rootController.panTrophySeriesScreen.GetComponent<UIRegionTrophySeriesController> ().SetData (mission, UIRegionTrophySeriesController.TrophySeriesScreenState.PostMission);
		}

		IEnumerator ShowPowerupPopup ()
		{
			yield return new WaitForSeconds (1.0f);
			CheckForPowerupsPopup ();
		}

		/// <summary>
		/// Shows at most one popup, based on the pending suggestion. It clears the suggestion so
		/// the same one is not shown again, and returns true when a popup was shown and false for
		/// any other suggestion type.
		/// </summary>
		bool CheckForPowerupsPopup ()
		{
			switch (PowerupSuggestionsManager.Instance.IsSuggestionAvailable) {

			case SuggestionType.Purchase:
				UIPowerupsScreenBaseController powerupsScreen = rootController.panPowerupsScreen.GetComponent <UIPowerupsScreenBaseController> ();
				powerupsScreen.ShowPowerupIAP (GetComboPack ());
				PowerupSuggestionsManager.Instance.ClearSuggestion ();
				return true;

			case SuggestionType.Tip:
				UIPowerupsScreenBaseController powerupsScreen1 = rootController.panPowerupsScreen.GetComponent <UIPowerupsScreenBaseController> ();
				PowerupType? suggestedPowerup = PowerupSuggestionsManager.Instance.GetSuggestedPowerup ();
				// When no powerup is suggested, GetValueOrDefault passes the enum's zero value
				// instead of throwing.
				powerupsScreen1.ShowPowerupTip (suggestedPowerup.GetValueOrDefault ());
				PowerupSuggestionsManager.Instance.ClearSuggestion ();
				return true;

			default:
				return false;
			}
		}

		/// <summary>
		/// Returns the first pack in the IAP asset list, or null when the list is empty; the loop
		/// breaks on its first pass.
		/// </summary>
		IAP.PowerupsPack GetComboPack ()
		{
			IAP.PowerupsPack result = null;
			foreach (IAP.PowerupsPack powerupPack in IAP.IAPManager.Instance.Assets.PowerupsPacks) {
				result = powerupPack;
				break;
			}
			return result;
		}

		void SetVideoMetaData ()
		{
			Kamcord.SetDeveloperMetadata (Kamcord.MetadataType.Other, PLAYER_MISSION_SUCCESS_VIDEO_METADATA_KEY, isMissionSuccessful.ToString ());
			// Each getter is called twice, once for the string and once for the numeric value, and
			// both calls read the same stored mission.
			Kamcord.SetDeveloperMetadataWithNumericValue (Kamcord.MetadataType.Level, PLAYER_LEVEL_VIDEO_METADATA_KEY, GetLevelForVideoMetadata ().ToString (), GetLevelForVideoMetadata ());
			Kamcord.SetDeveloperMetadataWithNumericValue (Kamcord.MetadataType.Score, PLAYER_SCORE_VIDEO_METADATA_KEY, GetScoreForVideoMetadata ().ToString (), GetScoreForVideoMetadata ());
		}

		/// <summary>
		/// Packs region, series and mission number into one integer: region × 1000, plus a series
		/// offset, plus the mission number. A TrophySeries mission 4 in region 2 gives 2000 + 300 +
		/// 4 = 2304. For ContractKillingSeries the last check runs after the first and sets the
		/// offset to 100, so region 2 mission 5 gives 2105. Any other series returns 0.
		/// </summary>
		int GetLevelForVideoMetadata ()
		{
			int level = 0;
			if (mission.Series.Type == SeriesType.ContractKillingSeries) {
				level = mission.Region.Number * 1000 + 200 + (int)mission.Number;
			}
			if (mission.Series.Type == SeriesType.TrophySeries) {
				level = mission.Region.Number * 1000 + 300 + (int)mission.Number;
			}
			if (mission.Series.Type == SeriesType.ContractKillingSeries) {
				level = mission.Region.Number * 1000 + 100 + (int)mission.Number;
			}
			return level;
		}

		int GetScoreForVideoMetadata ()
		{
			// The reported score is the cash reward for the outcome.
			return isMissionSuccessful ? mission.RewardMissionComplete : mission.RewardMissionFail;
		}

		/// <summary>
		/// Branches are tested top to bottom and only the first match runs. The weapon-purchase
		/// tutorial step without a bow therefore overrides everything. showTrophySeries is true
		/// only after a successful trophy mission, so the later region-1 trophy branch is reached
		/// only after a failure.
		/// </summary>
		void OnBtnNextPress ()
		{
			if (TutorialManager.Instance.CurrentTutorialState.Equals (TutorialState.BuyWeapon) && Loadout.Instance.CurrentBow == null) {
				rootController.panGameOverScreen.gameObject.SetActive (false);
				rootController.panInductionScreen.gameObject.SetActive (true);
			} else if (showTrophySeries) {
				rootController.panGameOverScreen.gameObject.SetActive (false);
				ShowTrophySeriesScreen ();
			} else if (isMissionSuccessful && mission.Region.Number == 1 && mission.Series.Type == SeriesType.ContractKillingSeries && mission.Number == 8) {
				rootController.panGameOverScreen.gameObject.SetActive (false);
				rootController.panLevelSelectionScreen.gameObject.SetActive (true);
				rootController.panPromocodeScreen.gameObject.SetActive (true);
			} else if (isMissionSuccessful && (mission.Series.Type == SeriesType.ContractKillingSeries) && (mission.Number == 9 || mission.Number == 18 || mission.Number == 27) && AdManager.Instance.HasRewardAdVideo (AdLocation.BonusVideo)) {
			
					rootController.panGameOverScreen.gameObject.SetActive (false);
					rootController.panLevelSelectionScreen.gameObject.SetActive (true);
					rootController.panBonusVideoScreen.gameObject.SetActive (true);
			} else if (isMissionSuccessful && mission.Region.Number == 1 && mission.Series.Type == SeriesType.ContractKillingSeries && mission.Number == 2) {
				rootController.panGameOverScreen.gameObject.SetActive (false);
				rootController.panLevelSelectionScreen.gameObject.SetActive (true);
			} else if (isMissionSuccessful && mission.Region.Number == 1 && mission.Series.Type == SeriesType.ContractKillingSeries && mission.Number == 6) {
				rootController.panGameOverScreen.gameObject.SetActive (false);
				rootController.panLevelSelectionScreen.gameObject.SetActive (true);
				if (StarterPackManager.Instance.State == StarterPackState.InActive) {
					Behaviours.UnityPersistentSingleton<UIRootController>.Instance.panStarterPackScreen.gameObject.SetActive (true);
				}
			} else if (mission.Region.Number == 1 && mission.Number == 1 && mission.Series.Type == SeriesType.TrophySeries) {
				rootController.panGameOverScreen.gameObject.SetActive (false);
				rootController.panLevelSelectionScreen.gameObject.SetActive (true);
			} else if (mission.Region.TrophySeries.GetNextMission ().Number > 1 && !rootController.panCity3IntroPopup.GetComponent <UICity3PopupController> ().IsShown) {
				rootController.panStatusBarScreen.gameObject.SetActive (false);
				rootController.panGameOverScreen.gameObject.SetActive (false);
				rootController.panCity3IntroPopup.gameObject.SetActive (true);
			} else {
				rootController.panGameOverScreen.gameObject.SetActive (false);
				rootController.panLevelSelectionScreen.gameObject.SetActive (true);
			}
			// The main UI theme is played whichever branch ran.
			Behaviours.UnityPersistentSingleton<AudioManager>.Instance.PlayClip (audioMainUITheme, true);
		}

		void OnAlertViewButtonClick (int index)
		{
			// Button index 1 registers for push notifications; any other index goes straight to
			// level selection.
			if (index == 1) {
				StartCoroutine (RegisterForPushNotificationWithDelay ());
			} else {
				rootController.panLevelSelectionScreen.gameObject.SetActive (true);
				rootController.panGameOverScreen.gameObject.SetActive (false);
			}
		}

		IEnumerator RegisterForPushNotificationWithDelay ()
		{
			// Registration is deferred to the end of the frame, and the screen switch follows it
			// in the same step.
			yield return new WaitForEndOfFrame ();
			PushNotifications.PushNotificationManager.Instance.RegisterForPushNotifications ();
			rootController.panLevelSelectionScreen.gameObject.SetActive (true);
			rootController.panGameOverScreen.gameObject.SetActive (false);
		}

		void OnBtnRestartPress ()
		{
			// A mission whose energy cost equals the current energy is still allowed.
			if (mission.Energy <= EnergyManager.Instance.CurrentEnergyUnits) {
				// Trophy missions pay their energy here and restart after a two-second delay;
				// other series go to GameManager immediately.
				if (mission.Series.Type == SeriesType.TrophySeries) {
					EnergyManager.Instance.ConsumeEnergy (mission.Energy);
					StartCoroutine (PrepareMission ());
				} else {
					GameManager.Instance.PrepareMission (mission, GameType.Offline);
				}
				wdtBtnBack.gameObject.SetActive (false);
			} else {
				// With too little energy, the refill screen opens with the not-enough-stamina
				// header and nothing is restarted.
				rootController.panRefillEnergyScreen.GetComponent <UIRefillEnergyScreenController> ().SetHeaderText (RefillEnergyHeaderType.NotEnoughStamina);
				rootController.panRefillEnergyScreen.gameObject.SetActive (true);
			}
		}

		void OnBtnSharePress ()
		{
			string postTemplate = System.String.Empty;
			// Hunting and tutorial missions share the CHALLENGE label; any other series leaves the
			// template empty, so that slot of the post is blank.
			switch (mission.Series.Type) {
			case SeriesType.ContractKillingSeries:
				postTemplate = Localization.Get ("REGULAR");
				break;
			case SeriesType.HuntingSeries:
				postTemplate = Localization.Get ("CHALLENGE");
				break;
			case SeriesType.TrophySeries:
				postTemplate = Localization.Get ("STAR");
				break;
			case SeriesType.TutorialSeries:
				postTemplate = Localization.Get ("CHALLENGE");
				break;
			}
			string post = string.Format (Localization.Get (SHARE_SCORE_TEXT), mission.ZombieCount, postTemplate, mission.Number, mission.Region.Number);
			Social.SocialNativeBridge.SharePost (post);
		}

		void OnBtnWatchVideoPress ()
		{
			if (Behaviours.UnityPersistentSingleton<KamcordSettings>.Instance.IsKamcordEnabled) {
				SetVideoMetaData ();
				Kamcord.ShowView ();
				// The KamcordVideoWatched broadcast carries the mission and is sent after the view
				// has been opened.
				Messenger.Broadcast <Mission> ("KamcordVideoWatched", mission);
			} else {
				Behaviours.UnityPersistentSingleton <GUI.AlertView.AlertView>.Instance.Init (Localization.Get ("Turn ON ‘Replays’ in Settings to enable game recording"), null, Localization.Get ("Ok"));
			}
		}

		IEnumerator PrepareMission ()
		{
			yield return new WaitForSeconds (2.0f);
			GameManager.Instance.PrepareMission (mission, GameType.Offline);
			// The game-over panel is hidden only after PrepareMission has been called.
			rootController.panGameOverScreen.gameObject.SetActive (false);
		}

		void OnVideoThumbnailReady (string filePath)
		{
			// The thumbnail event is ignored while replays are off, so the button keeps the state
			// Init gave it.
			if (Behaviours.UnityPersistentSingleton<KamcordSettings>.Instance.IsKamcordEnabled) {
				wdtBtnWatchVideo.gameObject.SetActive (true);
				StartCoroutine (SetWatchVideoButtonPosition ());
			}
		}

		void OnMissionEnd (MissionEndEventArgs e)
		{
			mission = e.Mission;
			if (e.MissionSuccess) {
				isMissionSuccessful = true;
				if (e.Mission.Series.Type == SeriesType.TrophySeries) {
					showTrophySeries = true;
				} else {
					showTrophySeries = false;
				}
				wdtBtnRestart.gameObject.SetActive (false);
			} else {
				isMissionSuccessful = false;
				showTrophySeries = false;
				wdtBtnRestart.gameObject.SetActive (true);
			}
			// Settles visibility from isMissionSuccessful, whatever the branch above did: Restart
			// after a failure, Share after a success.
			wdtBtnRestart.gameObject.SetActive (!isMissionSuccessful);
			wdtBtnShare.gameObject.SetActive (isMissionSuccessful);
			Init ();
		}
	}
}
