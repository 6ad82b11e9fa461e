/*
 * Drives the online-arena matchmaking screen. On enable it subscribes to the gameplay manager's
 * session-fetch event, shows the local player's card with a spinning loader, and keeps the back
 * button usable. A successful fetch starts a coroutine that hides the back button and waits a
 * random 3 to 7 seconds. It then reveals the opponent card, waits 2 to 3 more seconds, consumes
 * the mission's energy and hands off to the quest preparation screen. A failed fetch shows a
 * placeholder opponent image and shows the back button again. On disable, the session flag decides
 * whether gameplay music starts and the panel is popped, and the event subscription is removed.
 */
using System.Collections;
using System.Collections.Generic;
using Cynora.ProjectZ.BobTheBuilder;
using Cynora.ProjectZ.TimedEvents;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIOnlineArenaMatchMakingController : MonoBehaviour 
	{
		private const string COUNTRY_FLAG_PATH = "UI/Images/Flags/";

		#region Public Members

		/// <summary>
		/// Shown in the opponent portrait when the session fetch fails.
		/// </summary>
		public Texture opponentNotFoundImage;

		public UILabel lbCurrentPlayerName;
		public UILabel lbCurrentPlayerLevel;
		public UITexture txrCurrentPlayerProfileImage;
		public UITexture txrCurrentPlayerCountryImage;
		public UILabel lbOpponentName;
		public UILabel lbOpponentLevel;
		public UITexture txrOpponentProfileImage;
		public UITexture txrOpponentCountryImage;
		public UIWidget wdtOpponentLevel;
		public UIWidget wdtBackBtn;
		public TweenRotation tweenRotationOpponentImage;
		public UISprite sprtLoadingImage;
		public UISprite sprtIAPButton;
        public UIWidget wdtBackButton;
		public AudioClip archerBreathingClip;
		public AudioClip dayGameplayClip;
		public AudioClip nightGameplayClip;
		public UILabel lbStatusMessage;

		#endregion

		#region Private Members

		/// <summary>
		/// Set from outside through SetMission. Its Energy is consumed and it is broadcast when the
		/// quest starts, so it must be set before a successful fetch reaches WaitForOpponent.
		/// </summary>
		private Mission mission;
		/// <summary>
		/// Gate read by OnBtnDismissPress. It is cleared once an opponent is found, so the player
		/// cannot back out during the reveal.
		/// </summary>
		private bool backButtonEnabled;
		private PlayerMetadata playerMetadata;
		private PlayerMetadata opponentMetadata;
		/// <summary>
		/// Holds the fetch result. OnDisable reads it to decide whether to start music and pop the
		/// window.
		/// </summary>
		private bool sessionSuccessfullyFetched;

		/// <summary>
		/// Asset bundle reference for UI assets, fetched on each enable and used to load country
		/// flag textures.
		/// </summary>
		private IAssetBundleRef wendy;

		#endregion

		#region Public API

		public void SetMission(Mission mission)
		{
			this.mission = mission;
		}

		#endregion

		#region GameObject

		private void OnEnable()
		{
			// Reset so that a true value left from an earlier showing cannot make the next
			// OnDisable start music.
			sessionSuccessfullyFetched = false;
			RegisterForCallbacks();
			// Must be assigned before SetCurrentPlayerData, which loads the flag texture from this
			// bundle.
			wendy = Wendy.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);
			SetStateWaitingForOpponent();
			SetCurrentPlayerData(OnlineArenaGameplayManager.Instance.CurrentPlayerMetadata);
			wdtBackBtn.gameObject.SetActive(true);
			backButtonEnabled = true;
		}

		private void RegisterForCallbacks()
		{
			OnlineArenaGameplayManager.Instance.SessionFetchCompleted += OnSessionFetchCompleted;
		}

		private void OnSessionFetchCompleted(bool success, Hashtable sessionJSON)
		{
			sessionSuccessfullyFetched = success;
			if(success)
			{
				// The reveal runs as a coroutine because it waits for random delays.
				StartCoroutine(SetStateOpponentFound());
			}
			else
			{
				SetStateOpponentNotFound();
			}
		}

		#endregion

		#region State Control

		private void SetStateWaitingForOpponent()
		{
			lbOpponentName.gameObject.SetActive(false);
			txrOpponentCountryImage.gameObject.SetActive(false);
			txrOpponentProfileImage.gameObject.SetActive(false);
			wdtOpponentLevel.gameObject.SetActive(false);

			sprtLoadingImage.gameObject.SetActive(true);
			sprtLoadingImage.GetComponent<TweenRotation>().enabled = true;
			sprtLoadingImage.GetComponent<TweenRotation>().PlayForward();
			SetStatusMessage(Localization.Get("Searching for a worthy opponent..."));
		}

		private IEnumerator SetStateOpponentFound()
		{
			float delay = 0.0f;

			// The back button is hidden and disabled as soon as an opponent is found.
			wdtBackBtn.gameObject.SetActive(false);
			backButtonEnabled = false;

			// Float bounds, so the delay can be any value from 3 to 7 seconds.
			delay = Random.Range(3f, 7f);
			yield return new WaitForSeconds(delay);

			lbOpponentName.gameObject.SetActive(true);
			txrOpponentCountryImage.gameObject.SetActive(true);
			txrOpponentProfileImage.gameObject.SetActive(true);
			wdtOpponentLevel.gameObject.SetActive(true);

			sprtLoadingImage.GetComponent<TweenRotation>().enabled = false;
			sprtLoadingImage.gameObject.SetActive(false);
			// Clears any rotation left on the opponent portrait so it shows upright.
			txrOpponentProfileImage.transform.localRotation = Quaternion.Euler(Vector3.zero);

			SetOpponentData(OnlineArenaGameplayManager.Instance.opponenMetadata);
			SetStatusMessage(Localization.Get("Preparing Quest..."));

			delay = Random.Range(2f, 3f);
			yield return new WaitForSeconds(delay);

			// Chained so that the energy charge and screen switch happen only after both delays.
			StartCoroutine(WaitForOpponent());
		}

		private void SetStateOpponentNotFound()
		{
			// The back button is shown again. backButtonEnabled is still true from OnEnable, so
			// the dismiss handler works in this state.
			wdtBackBtn.gameObject.SetActive(true);
			SetStatusMessage(Localization.Get("Searching Failed"));
            
			sprtLoadingImage.GetComponent<TweenRotation>().enabled = false;
			sprtLoadingImage.gameObject.SetActive(false);

			txrOpponentProfileImage.gameObject.SetActive(true);
			txrOpponentProfileImage.mainTexture = opponentNotFoundImage;
		}

		#endregion

		#region Internal Methods

		private void SetCurrentPlayerData(PlayerMetadata metadata)
		{
			playerMetadata = metadata;
			// Subscribes so that a profile picture arriving later replaces the DisplayImage set
			// below. The handler unsubscribes itself after one call.
			playerMetadata.ImageFetched += HandlePlayerImageFetched;
			
			lbCurrentPlayerName.text = metadata.DisplayName;
			// The local player's level comes from LevelManager, while the opponent's level comes
			// from its metadata.
			lbCurrentPlayerLevel.text = LevelManager.Instance.CurrentLevel.ToString();

			txrCurrentPlayerProfileImage.mainTexture = metadata.DisplayImage;

			// For example, a CountryCode of "US" gives UI/Images/Flags/img_country_US.
			string flagName = COUNTRY_FLAG_PATH + "img_country_" + metadata.CountryCode;
			txrCurrentPlayerCountryImage.mainTexture = wendy.LoadAsset<Texture>(flagName);
		}

		private void SetOpponentData(PlayerMetadata metadata)
		{
			opponentMetadata = metadata;
			opponentMetadata.ImageFetched += HandleOpponentImageFetched;

			lbOpponentName.text = metadata.DisplayName;
			lbOpponentLevel.text = metadata.Level.ToString();

			txrOpponentProfileImage.mainTexture = metadata.DisplayImage;
			
			string flagName = COUNTRY_FLAG_PATH + "img_country_" + metadata.CountryCode;
			txrOpponentCountryImage.mainTexture = wendy.LoadAsset<Texture>(flagName);
		}

		private void SetStatusMessage(string message)
		{
			lbStatusMessage.text = message;
		}

		private void StartMusic()
		{
			// The breathing clip plays on the UI root's AudioSource, while the audio manager's own
			// source is set to 0.75 volume and given a gameplay track.
			var audioSource = UIRootController.Instance.GetComponent<AudioSource>();
			audioSource.clip = archerBreathingClip;
			audioSource.Play();
			AudioManager.Instance.GetComponent<AudioSource>().volume = 0.75f;

			// The choice depends on GameManager's lastMission, not on this screen's mission.
			// Trophy-series missions get the night track and every other series type gets the day
			// track.
			if (GameManager.Instance.lastMission.Series.Type == SeriesType.TrophySeries)
			{
				AudioManager.Instance.PlayClip(nightGameplayClip);
			}
			else
			{
				AudioManager.Instance.PlayClip(dayGameplayClip);
			}
		}

		#endregion

		#region Timer

		private IEnumerator WaitForOpponent()
		{
			// Energy is charged only here, after the opponent reveal, so a failed search charges
			// nothing.
			EnergyManager.Instance.ConsumeEnergy(mission.Energy);
			SetStatusMessage(Localization.Get("Loading Quest..."));
			yield return new WaitForSeconds (2);
			UIRootController.Instance.panStatusBarScreen.gameObject.SetActive (false);
			// Disabling this object runs OnDisable, which starts music and pops the window because
			// the session flag is true. This happens before the preparation screen is activated.
			this.gameObject.SetActive (false);
			UIRootController.Instance.panQuestPreparationScreen.gameObject.SetActive (true);
			// Listeners receive the mission and the tier selected in the gameplay manager.
			Messenger.Broadcast<Mission, int>("OnOnlineArenaQuestStarted", mission, OnlineArenaGameplayManager.Instance.SelectedTier);
		}

		#endregion

		#region PlayerMetadata Callbacks

		private void HandlePlayerImageFetched(Texture2D image)
		{
			// Unsubscribes first, so each subscription leads to at most one texture swap.
			playerMetadata.ImageFetched -= HandlePlayerImageFetched;
			txrCurrentPlayerProfileImage.mainTexture = image;
		}

		private void HandleOpponentImageFetched(Texture2D image)
		{
			opponentMetadata.ImageFetched -= HandleOpponentImageFetched;
			txrOpponentProfileImage.mainTexture = image;
		}

		#endregion

		#region Button Handling Logic

		/// <summary>
		/// Ignored once an opponent has been found, because backButtonEnabled is then false.
		/// </summary>
		private void OnBtnDismissPress()
		{
			if(backButtonEnabled)
			{
				this.gameObject.SetActive (false);
				UIRootController.Instance.panTierSelectionScreen.gameObject.SetActive (true);
			}
		}
		#endregion

		#region GameObject

		private void DeRegisterForCallbacks()
		{
			OnlineArenaGameplayManager.Instance.SessionFetchCompleted -= OnSessionFetchCompleted;
		}

		private void OnDisable()
		{
			// Runs only after a successful fetch. Dismissing while searching, or after a failure,
			// just restores the back button and unsubscribes.
			if(sessionSuccessfullyFetched)
			{
				StartMusic();
				Cynora.GUI.nGUI.UIWindow.PopWindow(GetComponent<UIPanel>());
			}
			wdtBackBtn.gameObject.SetActive(true);
			// Pairs with RegisterForCallbacks in OnEnable, so each enable adds one handler and
			// each disable removes it.
			DeRegisterForCallbacks();
		}

		#endregion
	}
}
