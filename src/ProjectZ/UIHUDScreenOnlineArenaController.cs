/*
 * Drives the online arena HUD, showing both players' remaining zombies, names, profile and flag
 * images, elapsed time and connection state. OnEnable subscribes to the opponent simulator's
 * ZombieKilled event and to Messenger events, OnMissionStart fills the labels and starts the clock
 * and a delayed connectivity subscription, and OnDisable stops coroutines, deletes HUDRoot
 * children and unsubscribes. Both counts start at the mission's zombie count; when the player's
 * reaches zero the clock stops and a waiting panel shows if the opponent still has zombies. Bad
 * connectivity pauses the game behind a reconnecting label, good connectivity resumes it, and lost
 * connectivity quits the mission.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;

using Cynora.ProjectZ.BobTheBuilder;

namespace Cynora.ProjectZ{

	public class UIHUDScreenOnlineArenaController : MonoBehaviour {

		/// <summary>
		/// Prefix for flag textures in the UI asset bundle; a country code "FR" gives
		/// "UI/Images/Flags/img_country_FR".
		/// </summary>
		private const string COUNTRY_FLAG_PATH = "UI/Images/Flags/";

		public GameObject prefabHUDText;
		public GameObject prefabHealthHUD;
		public Camera camera2D;

		public UILabel lbCapacity;
		public UILabel lbMyZombieCount;
		public UILabel lbOpponentZombieCount;
		public UILabel lbTime;
		
		public UILabel lbReconnecting;

		public UILabel lbMyName;
		public UILabel lbOpponentName;

		public UIWidget wdtWaitingForOpponent;
		public UIWidget wdtCoarseControls;
		
		public UITexture txrPlayerProfileImage;
		public UITexture txrOpponentProfileImage;

		public UITexture txrCurrentPlayerCountryImage;
		public UITexture txrOpponentCountryImage;

		/// <summary>
		/// Taken from OnlineArenaGameplayManager on each enable and set to null on disable after
		/// unsubscribing.
		/// </summary>
		private OpponentSessionSimulator opponentSessionSimulator;

		private int arrowsLeft;
		/// <summary>
		/// Both counts start at the mission's zombie count and only fall, each guarded so the
		/// unsigned value never wraps.
		/// </summary>
		private uint myZombieCount;
		private uint opponentZombieCount;

		private ArcherController archerController;

		/// <summary>
		/// Bundle reference for UIAssets, fetched on enable and used to load the two flag textures.
		/// </summary>
		private IAssetBundleRef wendy;


		private List<GameObject> HUDTextList = new List<GameObject>();

		void OnEnable() {
			
			opponentSessionSimulator = UnityPersistentSingleton<OnlineArenaGameplayManager>.Instance.opponentSessionSimulator;
			// Removed with -= in OnDisable, so repeated enables do not stack handlers.
			opponentSessionSimulator.ZombieKilled += OnOpponentZombieKill;
			
			// The connectivity listener is not added here but two seconds after mission start by
			// RegisterForConnectionCheck.
			Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
			Messenger.AddListener("ArrowReleased", OnArrowRelease);
			Messenger.AddListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);
			Messenger.AddListener<KillCamOptions>("KillCamEnd", OnKillCamEnd);
			Messenger.AddListener<Transform, float, ZombiePart>("OnZombieHit", OnZombieHit);

			wendy = UnityPersistentSingleton<Wendy>.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);

			wdtWaitingForOpponent.gameObject.SetActive(false);
			lbReconnecting.gameObject.SetActive(false);

			wdtCoarseControls.gameObject.SetActive(true);
		}

		void OnMissionStart(MissionStartEventArgs e) {
			
			// Cached so OnArrowRelease can read the live arrow count.
			archerController = FindObjectOfType(typeof(ArcherController)) as ArcherController;

			myZombieCount = UnityPersistentSingleton<GameManager>.Instance.lastMission.ZombieCount;
			opponentZombieCount = myZombieCount;
			lbMyZombieCount.text = myZombieCount.ToString();
			lbOpponentZombieCount.text = opponentZombieCount.ToString();
			lbCapacity.text = Loadout.Instance.CurrentBow.Quiver.Capacity.Current.ToString();			
			
			// Names and profile images come from the current player's and opponent's metadata;
			// DisplayImage is cast to Texture.
			lbMyName.text = UnityPersistentSingleton<OnlineArenaGameplayManager>.Instance.CurrentPlayerMetadata.DisplayName.ToString();
			lbOpponentName.text = UnityPersistentSingleton<OnlineArenaGameplayManager>.Instance.opponenMetadata.DisplayName.ToString();

			txrPlayerProfileImage.mainTexture = (Texture)UnityPersistentSingleton<OnlineArenaGameplayManager>.Instance.CurrentPlayerMetadata.DisplayImage;
			txrOpponentProfileImage.mainTexture = (Texture)UnityPersistentSingleton<OnlineArenaGameplayManager>.Instance.opponenMetadata.DisplayImage;
			
			string countryCode = COUNTRY_FLAG_PATH + "img_country_" + UnityPersistentSingleton<OnlineArenaGameplayManager>.Instance.CurrentPlayerMetadata.CountryCode;
			txrCurrentPlayerCountryImage.mainTexture = wendy.LoadAsset<Texture>(countryCode);

			countryCode = COUNTRY_FLAG_PATH + "img_country_" + UnityPersistentSingleton<OnlineArenaGameplayManager>.Instance.opponenMetadata.CountryCode;
			Debug.Log(countryCode);
			txrOpponentCountryImage.mainTexture = wendy.LoadAsset<Texture>(countryCode);

			// Both coroutines are cancelled by the StopAllCoroutines in OnZombieDeath or
			// OnDisable.
			StartCoroutine(ShowTime());
			StartCoroutine(RegisterForConnectionCheck());
		}
		
		IEnumerator RegisterForConnectionCheck()
		{
			// Connectivity reports during the first two seconds after mission start are not
			// handled.
			yield return new WaitForSeconds(2.0f);
			Messenger.AddListener<InternetConnectivityStatus>("InternetConnectivityStatus", HandleInternetConnectivity);
		}

		void OnArrowRelease()
		{
			lbCapacity.text = archerController.arrowsLeft.ToString();
		}
		
		void OnZombieDeath(GameObject zombie, ZombieType zombieType, ZombiePart damagedPart)
		{
			if(myZombieCount > 0)
			{
				myZombieCount--;
				lbMyZombieCount.text = myZombieCount.ToString();
			}

			// Runs on every death once the count is zero; StopAllCoroutines freezes the clock and
			// also cancels pending headshot-text hides and any pending pause.
			if(myZombieCount == 0)
			{
				StopAllCoroutines();
				// The waiting panel appears only while the opponent still has zombies left.
				if(opponentZombieCount > 0)
				{
					wdtWaitingForOpponent.gameObject.SetActive(true);
				}
			}
		}
		
		private void ShowZombieHeadShotHUD(Transform target) {

			if(HUDRoot.go == null){
				Destroy(this);
				return;
				
			}

			GameObject headshotHUDText = GetNextHUDText();
			
			HUDText hudText = headshotHUDText.GetComponentInChildren<HUDText>();
			
			UIFollowTarget followTarget = headshotHUDText.GetComponent<UIFollowTarget>();
			
			followTarget.target = target;
			followTarget.uiCamera = camera2D;
				
			hudText.Add(Localization.Get("HEADSHOT"),Color.cyan,1.0f, 10);

			StartCoroutine( DisableHUDText(hudText.gameObject) );
		}

		private void ShowZombieHealth(Transform target, float maxHealth, float currentHealth)
		{
			GameObject HUDHealthGO = NGUITools.AddChild(HUDRoot.go, prefabHealthHUD);
			
			HUDHealthGO.layer = LayerMask.NameToLayer("2D UI");
			
			HUDHealth hudHealth = HUDHealthGO.GetComponentInChildren<HUDHealth>();

			UIFollowTarget followTarget = HUDHealthGO.AddComponent<UIFollowTarget>();

			followTarget.target = target;
			followTarget.uiCamera = camera2D;

			hudHealth.Add(maxHealth, currentHealth, 1.0f);

			Destroy(hudHealth.gameObject,2.0f);
		}

		private GameObject GetNextHUDText() {

			GameObject textGO = (GameObject)NGUITools.AddChild(HUDRoot.go,prefabHUDText);
			textGO.layer = LayerMask.NameToLayer("2D UI");
			HUDTextList.Add(textGO);

			textGO.AddComponent<UIFollowTarget>();

			return textGO;
		}

		private IEnumerator DisableHUDText(GameObject mHealth)
		{
			yield return new WaitForSeconds(4.5f);
		
			mHealth.gameObject.SetActive(false);
		}


		void OnKillCamEnd(KillCamOptions options)
		{
			UnityPersistentSingleton<AudioManager>.Instance.Stop();
			UnityPersistentSingleton<UIRootController>.Instance.GetComponent<AudioSource>().Stop();
		}

		void OnOpponentZombieKill(bool headshot)
		{
			// A kill that takes the count from 1 to 0 leaves the waiting panel up; only a further
			// event arriving at zero hides it.
			if(opponentZombieCount > 0)
			{
				opponentZombieCount--;
				lbOpponentZombieCount.text = opponentZombieCount.ToString();
			}
			else
			{
				wdtWaitingForOpponent.gameObject.SetActive(false);
			}
		}

		void OnZombieHit(Transform transform, float health, ZombiePart zombiePart)
		{
			// The zombie root is the hit transform's parent; dead zombies get nothing, head hits
			// get text, other parts a health bar.
			if (transform.parent.gameObject.GetComponent<ZombieLegacyController>().Alive){
				if(zombiePart == ZombiePart.Head){
					ShowZombieHeadShotHUD(transform);
				}else{
					float maxHealth = transform.parent.gameObject.GetComponent<ZombieLegacyController>().InitialHealth;
					ShowZombieHealth(transform,maxHealth,health);
				}

			}
		}

		void HandleInternetConnectivity(InternetConnectivityStatus status)
		{
			
			switch(status)
			{
				case InternetConnectivityStatus.Good:

					// Resumes only if the reconnecting label is showing, i.e. after a Bad report;
					// repeated Good reports do nothing.
					if(lbReconnecting.gameObject.activeSelf){
						UnityPersistentSingleton<GameManager>.Instance.ResumeGame();

						lbReconnecting.gameObject.SetActive(false);
					}

					break;
					
				case InternetConnectivityStatus.Bad:

					// Each Bad report shows the label and starts another pause one frame later.
					lbReconnecting.gameObject.SetActive(true);
					StartCoroutine(PauseGame());

					break;

				case InternetConnectivityStatus.Lost:

					// Quits with true, unlike the false passed when the player confirms quitting.
					UnityPersistentSingleton<GameManager>.Instance.QuitMission(true);

					break;
			}
		}

		IEnumerator PauseGame()
		{
			yield return null;

			UnityPersistentSingleton<GameManager>.Instance.PauseGame();
		}

		IEnumerator ShowTime()
		{

			// Elapsed time is Time.time minus the start; 75 s shows "1:15", and since
			// TimeSpan.Minutes excludes hours, 3700 s shows "1:40".
			float startTime = Time.time;

			while(true)
			{
				// The first update comes after one second; the loop ends only when the coroutine
				// is stopped.
				yield return new WaitForSeconds(1);
				System.TimeSpan seconds = System.TimeSpan.FromSeconds(Time.time - startTime);
				lbTime.text = string.Format("{0:D1}:{1:D2}",seconds.Minutes,seconds.Seconds);
			}
		}

		void OnButtonQuitPress()
		{

			UnityPersistentSingleton<Cynora.GUI.AlertView.AlertView>.Instance.Init
				(
					Localization.Get("Are you sure you want to quit?"),
					OnAlertViewButtonClick, 
					Localization.Get("No"),
					Localization.Get("Yes")
				);
		}

		void OnAlertViewButtonClick(int buttonIndex)
		{
			// Only index 1 quits; any other index does nothing here.
			if(buttonIndex == 1){
				
				// Deactivating first runs OnDisable cleanup before the mission is quit.
				this.gameObject.SetActive(false);

				UnityPersistentSingleton<GameManager>.Instance.QuitMission(false);
			}
		}

		void OnDisable() {
			
			StopAllCoroutines();

			TransformExtensions.DeleteAllChildren(HUDRoot.go.transform);

			opponentSessionSimulator.ZombieKilled -= OnOpponentZombieKill;
			opponentSessionSimulator = null;

			wdtCoarseControls.gameObject.SetActive(false);

			Messenger.RemoveListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
			Messenger.RemoveListener("ArrowReleased", OnArrowRelease);
			Messenger.RemoveListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);
			Messenger.RemoveListener<KillCamOptions>("KillCamEnd", OnKillCamEnd);
			// Removed whether or not the delayed registration ever ran.
			Messenger.RemoveListener<InternetConnectivityStatus>("InternetConnectivityStatus", HandleInternetConnectivity);
			Messenger.RemoveListener<Transform, float, ZombiePart>("OnZombieHit", OnZombieHit);
		}
	}
}
