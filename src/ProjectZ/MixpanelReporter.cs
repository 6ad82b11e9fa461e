/*
 * Turns game, wallet, store, push-notification, social and video events into Mixpanel analytics:
 * tracked events, user-profile properties that are set or incremented, and a paid-user super
 * property. Start subscribes every handler and loads persisted flags. Each handler then calls one
 * or more Track… and SetProperty… helpers, which build a fresh property dictionary and pass it to
 * the bridge. Handlers share state: the last non-store screen, whether an IAP prompt was shown,
 * per-mission powerup flags, and per-currency spent-after-purchase flags that a verified purchase
 * clears and the next spend sets again. Handlers that use persistentStore need Start to have run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Cynora;
using Cynora.Behaviours;
using Cynora.Persistence;
using Cynora.Social;
using Cynora.IAP;
using Cynora.ProjectZ;
using Cynora.PushNotifications;
using Cynora.ProjectZ.IAP;
using Cynora.MixpanelBridge;
using Cynora.Social;
using Cynora.Types;
using UnityEngine.SocialPlatforms;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Persistent singleton that owns the analytics reporting; its own public surface is the
	/// read-only state properties below, each with a private setter that only this class changes.
	/// </summary>
	public class MixpanelReporter : UnityPersistentSingleton<MixpanelReporter>
	{
		const string GAMECENTER_LOGIN_REPORTED_KEY = "MixpanelReporter.GCLoginReported";
		/// <summary>
		/// Persisted key marking that the one-time "Facebook Logged In" event has been sent;
		/// OnUserProfileFetched checks it, sets it and saves it.
		/// </summary>
		const string FACEBOOK_LOGIN_REPORTED_KEY = "MixpanelReporter.FBLoginReported";

		static MixpanelReporter instance;

		/// <summary>
		/// Persisted flags, one per currency. A verified IAP that delivers the currency sets its
		/// flag to false, and the next spend of that currency sets it back to true, so "First
		/// Purchase After IAP" fires once per purchase cycle.
		/// </summary>
		const string CASH_SPENT_AFTER_PURCHASED_KEY = "CashSpent.AfterPurchased";
		const string GOLD_SPENT_AFTER_PURCHASED_KEY = "GoldSpent.AfterPurchased";
		/// <summary>
		/// Persisted copy of IsUserPaid; SetPropertyPaidUser writes it and OnGameStarted reads it
		/// back, so the flag survives restarts.
		/// </summary>
		const string PAID_USER_KEY = "MixpanelReporter.IsPaidUser";

		/// <summary>
		/// Assigned in Start; every handler that reads or writes persisted flags depends on Start
		/// having run first.
		/// </summary>
		IPersistentStore persistentStore;

		/// <summary>
		/// In-memory mirrors of the two persisted spent-after-purchase flags, checked on each spend
		/// message and updated together with the store.
		/// </summary>
		bool isCashSpentAfterPurchased;
		bool isGoldSpentAfterPurchased;

		bool isBoughIap = false;
		/// <summary>
		/// Set by the "PromptedForIAP" message and reported as ".Is IAP Prompted" on the next
		/// verified purchase, which then clears it.
		/// </summary>
		public bool IsPromptedForIAP{ get; private set; }
		/// <summary>
		/// Name of the most recent screen other than the IAP store; it stays null until the first
		/// such screen is enabled.
		/// </summary>
		public string LastVisitedScreen{ get; private set; }
		/// <summary>
		/// Decided in OnGameStarted by whether the first-start key already existed; false until
		/// that handler runs.
		/// </summary>
		public bool IsFirstTimeUser{ get; private set; }
		public bool IsUserPaid{ get; private set; }

		/// <summary>
		/// Per-mission powerup flags: cleared in OnMissionStarted, set in OnPowerupUsed, and read
		/// when a quest or an online-arena quest ends.
		/// </summary>
		bool isRadarUsed;
		bool isBullerTimeUsed;
		bool isFatalUsed;
	
		/// <summary>
		/// Only the base singleton setup runs here; all subscriptions and persisted state wait for
		/// Start.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();

		}

		/// <summary>
		/// Registers every Messenger listener and the C# event handlers on Wallet, the IAP store,
		/// the push-notification manager and Kamcord, then loads the persisted flags. The Wallet
		/// spend events and the "CashSpent"/"GoldSpent" messages bind to different
		/// OnCashSpent/OnGoldSpent overloads by signature. The wallet ones update profile totals
		/// and balances, and the message ones track the item bought.
		/// </summary>
		void Start ()
		{
			Messenger.AddListener ("FirstTimeGameStarted", OnGameStarted);
			Messenger.AddListener <uint> ("OnInitialCashDeposited", OnInitialCashDeposited);
			Messenger.AddListener <uint> ("OnInitialGoldDeposited", OnInitialGoldDeposited);
			Messenger.AddListener ("CommicSkipped", OnComicSkipped);
			Messenger.AddListener <uint> ("TutorialCompleted", OnTutorialCompleted);
			Messenger.AddListener <string> ("ScreenEnabled", OnScreenEnabled);
			Messenger.AddListener <string, uint> ("CashSpent", OnCashSpent);
			Messenger.AddListener <string, uint> ("GoldSpent", OnGoldSpent);
			Messenger.AddListener ("PromptedForIAP", OnPromptedForIAP);
			Messenger.AddListener <int> ("RegionCompleted", OnRegionCompleted);
			Messenger.AddListener <PowerupType> ("PowerupUsed", OnPowerupUsed);
			Messenger.AddListener <int, int> ("EnergyChanged", OnEnergyChange);
			Messenger.AddListener ("EnergyRefilled", OnEnergyRefilled);
			Messenger.AddListener <MissionStartEventArgs> ("MissionStarted", OnMissionStarted);
			Messenger.AddListener <MissionEndEventArgs> ("MissionEnded", OnMissionEnded);
			Messenger.AddListener <string> ("WeaponBought", OnWeaponBought);
			Messenger.AddListener <string,Bow, int ,PurchaseCurrency, bool> ("GearBought", OnGearBought);	
			Messenger.AddListener <string> ("ScreenDisabled", OnScreenDisabled);
			Messenger.AddListener <ISocialPlatform> ("SocialGamingNetworkLogInSucceeded", 
				OnGamingNetworkLoggedIn);
			Messenger.AddListener <UserProfileFetchEventArgs> ("SocialNetworkUserProfileFetchSucceeded",
				OnUserProfileFetched);
			Messenger.AddListener <Mission> ("KamcordVideoWatched", OnKamcordVideoWatched);
			Messenger.AddListener <AdLocation, string> ("VideoWatched", OnVideoAdWatched);
			Messenger.AddListener ("AppWillEnterForeground", OnAppWillEnterForeground);
			Wallet.Instance.CashSpent += OnCashSpent;
			Wallet.Instance.GoldSpent += OnGoldSpent;
			Wallet.Instance.CashEarned += OnCashEearned;
			Wallet.Instance.GoldEarned += OnGoldEarned;
			IAPManager.Instance.Store.PurchaseSucceeded += OnPurchaseSucceeded;
			PushNotificationManager.Instance.RegistrationSuccess += OnPushNotificationRegistrationSuccess;
			PushNotificationManager.Instance.RegistrationFailure += OnPushNotificationRegistartionFailure;
			Kamcord.videoSharedTo += OnKamcordVideoShared;
			Messenger.AddListener <string> ("GeneratedPromocode", OnPromocodeGenerated);
			Messenger.AddListener <string, uint> ("RedeemedPromocode", OnPromocodeRedeemed);
			Messenger.AddListener <int> ("AssetBundleLoadedPre", OnAssetBundleLoadedPre);
			Messenger.AddListener <int> ("AssetBundleDonwloaded", OnAssetBundleDownloaded);
			Messenger.AddListener <int> ("AssetBundleLoadedPost", OnAssetBundleLoadedPost);
			Messenger.AddListener <uint, uint> ("PromocodeRedeemed", OnPromocodeRewardReceived);
			Messenger.AddListener <string,int> ("OnOnlineArenaEntered", OnOnlineArenaEntered);
			Messenger.AddListener <Mission,int> ("OnOnlineArenaQuestStarted", OnOnlineArenaQuestStarted);
			Messenger.AddListener <Mission,int,bool> ("OnOnlineArenaQuestEnded", OnOnlineArenaQuestEnded);
			Messenger.AddListener <Mission, int> ("OnOnlineArenaProgressRewardsClaimed", OnOnlineArenaProgressRewardsClaimed);

			Messenger.AddListener<int, int, int, int> ("OnOnlineArenaEventRewardsClaimed", OnOnlineArenaEventRewardsClaimed);
			// A missing spent-after-purchase key is seeded as true, meaning "already spent", so a
			// fresh install reports no "First Purchase After IAP" until a verified IAP flips it to
			// false. Both keys exist after these lines, so the false defaults passed to GetBool
			// never apply.
			persistentStore = PersistentStoreFactory.GetPersistentStore ();
			if (!persistentStore.HasKey (CASH_SPENT_AFTER_PURCHASED_KEY)) {
				persistentStore.SetBool (CASH_SPENT_AFTER_PURCHASED_KEY, true);
			}
			if (!persistentStore.HasKey (GOLD_SPENT_AFTER_PURCHASED_KEY)) {
				persistentStore.SetBool (GOLD_SPENT_AFTER_PURCHASED_KEY, true);
			}
			isCashSpentAfterPurchased = persistentStore.GetBool (CASH_SPENT_AFTER_PURCHASED_KEY, false);
			isGoldSpentAfterPurchased = persistentStore.GetBool (GOLD_SPENT_AFTER_PURCHASED_KEY, false);
			// The prompt flag is not persisted; each run starts with it cleared.
			IsPromptedForIAP = false;
		}

		/// <summary>
		/// Reports "Combo" for combo packs. Otherwise it reports the label of the pack's dominant
		/// powerup through the other overload, e.g. a pack dominated by Radar gives "Radar".
		/// </summary>
		private string GetPowerupType (PowerupsPack item)
		{
			string type = "None";
			if (item.Combo) {
				type = "Combo";
			} else {
				type = GetPowerupType (item.GetDominantPowerup ());
			}
			return type;
		}

		/// <summary>
		/// Maps the three powerup kinds to their analytics labels; any other value falls through to
		/// lowercase "none".
		/// </summary>
		private string GetPowerupType (PowerupType type)
		{
			string result = "none";
			switch (type) {
			case PowerupType.BulletTime:
				result = "Slow Time";
				break;
			case PowerupType.FatalArrow:
				result = "Kill Shot";
				break;
			case PowerupType.Radar:
				result = "Radar";
				break;
			}
			return result;
		}

		/// <summary>
		/// Adds one numbered key for each upgrade aspect that this gear level changes, in a fixed
		/// order: sight, capacity, power, stability. The numbering counts only changed aspects, so
		/// an upgrade that changes capacity and stability yields ".Attribute1" = "capacity" and
		/// ".Attribute2" = "stability". Nothing is added when no aspect changes.
		/// </summary>
		private void AddRecommendedGearAttribute (string gearName, Bow bow, int level,
		                                          Dictionary<string, object> mixpanelProperties)
		{
			BowComponentUpgrade upgrade = bow.GetUpgrade (BowComponentCode.GetComponent (gearName), level);
			int idx = 1;
			if (upgrade.BowSightChanged) {
				mixpanelProperties.Add (".Attribute " + idx, "bowSight");
				idx++;
			}
			if (upgrade.CapacityChanged) {
				mixpanelProperties.Add (".Attribute" + idx, "capacity");
				idx++;
			}
			if (upgrade.PowerChanged) {
				mixpanelProperties.Add (".Attribute" + idx, "power");
				idx++;
			}
			if (upgrade.StabilityChanged) {
				mixpanelProperties.Add (".Attribute" + idx, "stability");
				idx++;
			}
		}

		/// <summary>
		/// Compares each recommended attribute value of the mission with the current bow's value.
		/// Each attribute whose recommendation is higher sets ".Challenge Accepted" to true and
		/// adds "Gear1", "Gear2", … with the attribute id. The flag therefore means the player
		/// started below at least one recommendation; if the bow meets all of them, it stays false
		/// and no Gear keys appear.
		/// </summary>
		private void AddRecommendedGears (Mission mission, Dictionary<string, object> mixpanelProperties)
		{
			Bow bow = Loadout.Instance.CurrentBow;
			Dictionary<BowAttributeCode, BaseValue> recommendedGears = mission.GetRecommendedGears ();
			mixpanelProperties.Add (".Challenge Accepted", false);
			int idx = 1;
			foreach (KeyValuePair<BowAttributeCode, BaseValue> attribute in recommendedGears) {
				BaseValue value = bow.GetAttributeValue (attribute.Key);
				if (attribute.Value.CompareTo (value) > 0) {
					mixpanelProperties [".Challenge Accepted"] = true;
					mixpanelProperties.Add ("Gear" + idx, attribute.Key.Id);
					idx++;
				}
			}
		}

		/// <summary>
		/// Only two failure reasons have their own labels; every other reason is reported as
		/// "Bitten by Zombie".
		/// </summary>
		private string GetMissionFailureReason (FailureReason failureReason)
		{
			string reason = string.Empty;
			if (failureReason == FailureReason.OutOfArrows) {
				reason = "Out of arrows";
			} else if (failureReason == FailureReason.TargetKilledByArrow) {
				reason = "Target killed by arrow";
			} else {
				reason = "Bitten by Zombie";
			}
			return reason;
		}

		/// <summary>
		/// True only when the current bow meets or exceeds every recommended value of the next
		/// trophy-series mission in the last unlocked region. It is false with no equipped bow or
		/// when any recommendation is higher, and an empty recommendation set yields true. The
		/// region and mission are looked up before the bow check.
		/// </summary>
		private bool IsEligibleForNextQuest ()
		{
			bool eligibleForNextQuest = true;
			RegionData region = RegionManager.Instance.GetLastUnlockedRegion ();
			Mission mission = region.TrophySeries.GetNextMission ();
			Bow bow = Loadout.Instance.CurrentBow;
			if (bow == null) {
				return false;
			}
			Dictionary<BowAttributeCode, BaseValue> attributesList = mission.GetRecommendedGears ();
			foreach (KeyValuePair<BowAttributeCode, BaseValue> kp in attributesList) {  
				BaseValue value = bow.GetAttributeValue (kp.Key);
				if (kp.Value.CompareTo (value) > 0) {
					eligibleForNextQuest = false;
					break;
				}
			}
			return eligibleForNextQuest;
		}

		/// <summary>
		/// Events with no properties go straight to Track with only an event name.
		/// </summary>
		private void TrackUserRegisteredEvent ()
		{
			Mixpanel.Track ("User Registered");
		}

		private void TrackSessionStartedEvent ()
		{
			Mixpanel.Track ("Session Started");
		}

		private void TrackComicSkippedEvent ()
		{
			Mixpanel.Track ("Comic Skipped");
		}

		/// <summary>
		/// The tutorial event carries the arrow count passed with the "TutorialCompleted" message.
		/// </summary>
		private void TrackTutorialCompletedEvent (uint arrowsUsed)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Arrows Used", arrowsUsed);
			Mixpanel.Track ("Tutorial Completed", mixpanelProperties);
		}

		private void TrackOptedForPushNotificationsEvent ()
		{
			Mixpanel.Track ("Opted For Push Notification");
		}

		/// <summary>
		/// The four Bought IAP builders share the event name "Bought IAP" and tell pack kinds apart
		/// through ".IAP Type". For a currency pack, the units go under ".Cash Units" or ".Gold
		/// Units" depending on its currency. IsPromptedForIAP and LastVisitedScreen are read before
		/// OnPurchaseVerificationSucceeded clears the prompt flag.
		/// </summary>
		private void TrackBoughtIapCurrencyPackEvent (CurrencyPack pack)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Is IAP Prompted", IsPromptedForIAP);
			mixpanelProperties.Add (".Last Screen", LastVisitedScreen);
			if (pack.CurrencyType == PurchaseCurrency.Cash) {
				mixpanelProperties.Add (".IAP Type", "cash");
				mixpanelProperties.Add (".Cash Units", pack.Units);

			} else {
				mixpanelProperties.Add (".IAP Type", "gold");
				mixpanelProperties.Add (".Gold Units", pack.Units);

			}
			mixpanelProperties.Add (".Amount Spent", (float)pack.PriceInBaseCurrency);
			Mixpanel.Track ("Bought IAP", mixpanelProperties);
		}

		private void TrackBoughtIapComboPackEvent (ComboPack pack)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Is IAP Prompted", IsPromptedForIAP);
			mixpanelProperties.Add (".IAP Type", "Combo");
			mixpanelProperties.Add (".Last Screen", LastVisitedScreen);
			mixpanelProperties.Add (".Cash Units", pack.CashUnits);
			mixpanelProperties.Add (".Gold Units", pack.GoldUnits);
			mixpanelProperties.Add (".Amount Spent", (float)pack.PriceInBaseCurrency);
			Mixpanel.Track ("Bought IAP", mixpanelProperties);
		}

		private void TrackBoughtIapPowerupsPackEvent (PowerupsPack pack)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Is IAP Prompted", IsPromptedForIAP);
			mixpanelProperties.Add (".IAP Type", "Powerup");
			mixpanelProperties.Add (".Last Screen", LastVisitedScreen);
			mixpanelProperties.Add (".Amount Spent", (float)pack.PriceInBaseCurrency);
			mixpanelProperties.Add (".Powerup Type", GetPowerupType (pack));
			Mixpanel.Track ("Bought IAP", mixpanelProperties);
		}

		private void TrackBoughtIapStarterPackEvent (LimitedDurationPack pack)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Is IAP Prompted", IsPromptedForIAP);
			// The type label comes from LimitedPackType, looked up by the pack id, rather than
			// from a fixed string; cash and gold units are sent as int.
			mixpanelProperties.Add (".IAP Type", LimitedPackType.GetPackType (pack.Id).FriendlyName);
			mixpanelProperties.Add (".Last Screen", LastVisitedScreen);
			mixpanelProperties.Add (".Cash Units", (int)pack.CashUnits);
			mixpanelProperties.Add (".Gold Units", (int)pack.GoldUnits);
			mixpanelProperties.Add (".Amount Spent", (float)pack.PriceInBaseCurrency);
			Mixpanel.Track ("Bought IAP", mixpanelProperties);
		}

		private void TrackDidNotBoughtIapEvent ()
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Last Screen", LastVisitedScreen);
			Mixpanel.Track ("Did not buy IAP", mixpanelProperties);

		}

		private void TrackStoreOpenedEvent ()
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Last Screen", LastVisitedScreen);
			Mixpanel.Track ("Store Opened", mixpanelProperties);
		}

		private void TrackBoughtWeaponEvent (string bowName)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Bow Name", bowName);
			Mixpanel.Track ("Bought Bow", mixpanelProperties);
		}

		/// <summary>
		/// Tracks "Upgraded Bow" with the gear, bow and level, plus the numbered attribute keys
		/// from AddRecommendedGearAttribute; the bow must be non-null because its Name and upgrade
		/// data are read.
		/// </summary>
		private void TrackBoughtGearEvent (string gearName, Bow bow, int level,
		                                   PurchaseCurrency purchaseCurrency, bool isGearRecommended)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Is Recommended", isGearRecommended);
			mixpanelProperties.Add (".Gear Name", gearName);
			mixpanelProperties.Add (".Bow Name", bow.Name);
			mixpanelProperties.Add (".Component Level", level);
			AddRecommendedGearAttribute (gearName, bow, level, mixpanelProperties);
			Mixpanel.Track ("Upgraded Bow", mixpanelProperties);		
		}

		private void TrackCashSpentEvent (string virtualGood, uint amountSpent)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Virtual Item", virtualGood);
			mixpanelProperties.Add (".Cash Spent", amountSpent);
			Mixpanel.Track ("Cash Spent", mixpanelProperties);
		}

		private void TrackGoldSpentEvent (string virtualGood, uint amountSpent)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Virtual Item", virtualGood);
			mixpanelProperties.Add (".Gold Spent", amountSpent);
			Mixpanel.Track ("Gold Spent", mixpanelProperties);
		}

		private void TrackEnergyExhaustedEvent ()
		{
			Mixpanel.Track ("Energy Exhausted");
		}

		/// <summary>
		/// Requires GameManager.Instance.lastMission to be set, since its series name and number
		/// are read; the quest number is sent as int.
		/// </summary>
		private void TrackPowerupUsedEvent (PowerupType powerupType)
		{
			Mission currentMission = GameManager.Instance.lastMission;
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Powerup Type", GetPowerupType (powerupType));
			mixpanelProperties.Add(".Series", currentMission.Series.Name);
			mixpanelProperties.Add (".Quest Number", (int)currentMission.Number);
			Mixpanel.Track ("Powerup Used", mixpanelProperties);
		}

		private void TrackVideoWatchedEvent(Dictionary<string, object> mixpanelProperties)
		{
			Mixpanel.Track ("Watched Video", mixpanelProperties);
		}

		/// <summary>
		/// Quest start snapshot: region id, series, type, number and city progression, followed by
		/// the challenge data from AddRecommendedGears.
		/// </summary>
		private void TrackMissionStartedEvent (Mission mission)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".City", mission.Region.Id);
			mixpanelProperties.Add (".Series", mission.Series.Name);
			mixpanelProperties.Add (".Quest Type", mission.Type.Id);
			mixpanelProperties.Add (".Quest Number", (int)mission.Number);
			mixpanelProperties.Add (".City Progression", (int)mission.Region.GetRegionProgression ());
			AddRecommendedGears (mission, mixpanelProperties);
			Mixpanel.Track ("Quest Started", mixpanelProperties);
		}

		/// <summary>
		/// The powerup flags cover only uses since the last OnMissionStarted; ".Failure Reason" is
		/// added only for failed quests.
		/// </summary>
		private void TrackMissionEndedEvent (MissionEndEventArgs e)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".City", e.Mission.Region.Id);
			mixpanelProperties.Add (".Series", e.Mission.Series.Name);
			mixpanelProperties.Add (".Quest Number", (int)e.Mission.Number);
			mixpanelProperties.Add (".City Progression", (int)e.Mission.Region.GetRegionProgression ());
			mixpanelProperties.Add (".Quest Type", e.Mission.Type.Id);
			mixpanelProperties.Add (".Success", e.MissionSuccess);
			mixpanelProperties.Add(".Radar Used", isRadarUsed);
			mixpanelProperties.Add (".Kill Shot Used", isFatalUsed);
			mixpanelProperties.Add (".Slow Time Used", isBullerTimeUsed);

			if (e.MissionSuccess == false) {
				mixpanelProperties.Add (".Failure Reason", GetMissionFailureReason (e.FailureReason));
			}
			Mixpanel.Track ("Quest Ended", mixpanelProperties);
		}

		/// <summary>
		/// Called by the string overloads of OnCashSpent/OnGoldSpent on the first spend of a
		/// currency after a verified IAP delivered it; purchaseCurrency is "cash" or "gold".
		/// </summary>
		private void TrackFirstPurchaseAfterIap (string virtualGood, string purchaseCurrency)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Virtual Item", virtualGood);
			mixpanelProperties.Add (".Currency Used", purchaseCurrency);
			Mixpanel.Track ("First Purchase After IAP", mixpanelProperties);
		}

		private void TrackKamcordVideoShared (string networkName)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Network Name", networkName);
			Mixpanel.Track ("Kamcord Video Uploaded", mixpanelProperties);
		}

		private void TrackKamcordVideoWatched (Mission mission)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Quest Number", mission.Number);
			mixpanelProperties.Add (".City", mission.Region.Id);
			mixpanelProperties.Add (".Series", mission.Series.Name);
			Mixpanel.Track ("Kamcord Video Watched", mixpanelProperties);
		}

		/// <summary>
		/// Triggered from OnScreenEnabled each time the starter pack screen is shown, so repeat
		/// visits are tracked again.
		/// </summary>
		private void TrackStarterPackVisitedEvent ()
		{
			Mixpanel.Track ("Starter Pack Seen");
		}
		/// <summary>
		/// The promocode events use the same ".PC - " keys as the matching profile properties set
		/// in the promocode handlers.
		/// </summary>
		private void TrackGeneratedPromocodeEvent (string promocode)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".PC - Promocode", promocode);
			Mixpanel.Track ("Generated Promocode", mixpanelProperties);
		}

		private void TrackRedeemedPromocodeEvent (string redeemedPromocode)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".PC - Redeemed Code", redeemedPromocode);
			Mixpanel.Track ("Redeemed Code", mixpanelProperties);
		}

		private void TrackPromocodeRedeemedEvent (uint count)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".PC - Redeemed Code", count);
			Mixpanel.Track ("Promocode Reward Received", mixpanelProperties);
		}

		/// <summary>
		/// The source is sent as the enum member's name through ToString, e.g.
		/// GoldReceivedAwardSource.PromocodeRedeem becomes "PromocodeRedeem".
		/// </summary>
		private void TrackGoldRecievedEvent (GoldReceivedAwardSource source, uint goldUnits)
		{
			Dictionary<string, object> mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Gold Units", goldUnits);
			mixpanelProperties.Add (".Gold Source", source.ToString ());
			Mixpanel.Track ("Free Gold Received", mixpanelProperties);
		}

		/// <summary>
		/// The three asset-bundle events carry only the city number and differ only in event name.
		/// </summary>
		private void TrackAssetBundleLoadedPre (int cityNumber)
		{
			Dictionary<string, object> mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".City Number", cityNumber);
			Mixpanel.Track ("Asset Bundles Loaded-Pre", mixpanelProperties);
		}

		private void TrackAssetBundleDownloaded (int cityNumber)
		{
			Dictionary<string, object> mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".City Number", cityNumber);
			Mixpanel.Track ("Asset Bundles Downloaded", mixpanelProperties);
		}

		private void TrackAssetBundleLoadedPost (int cityNumber)
		{
			Dictionary<string, object> mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".City Number", cityNumber);
			Mixpanel.Track ("Asset Bundles Loaded-Post", mixpanelProperties);
		}

		/// <summary>
		/// Sent at most once per event id, because OnOnlineArenaEntered guards it with a persisted
		/// key.
		/// </summary>
		private void TrackOnlineArenaEntered (int cityNumber)
		{
			Dictionary<string, object> mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".City Number", cityNumber);
			Mixpanel.Track("Online Arena Entered" , mixpanelProperties);
		}

		private void TrackOnlineArenaQuestStarted (int tierNumber, int cityNumber, bool isChallengeAccepted)
		{
			Dictionary<string, object> mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".City Number", cityNumber);
			mixpanelProperties.Add (".Tier", tierNumber);
			mixpanelProperties.Add (".Challenge Accepted", isChallengeAccepted);
			Mixpanel.Track ("Online Arena Quest Started", mixpanelProperties);
		}

		/// <summary>
		/// The city is taken from quest.Region.Number here; the boolean flags are supplied by
		/// OnOnlineArenaQuestEnded from the shared powerup state.
		/// </summary>
		private void TrackOnlineArenaQuestEnded (Mission quest, int tierNumber, bool success, 
			bool isChallengeAccepted, bool powerupsUsed, bool radarUsed, bool fatalUsed, bool slowTimeUsed)
		{
			Dictionary<string, object> mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".City Number", quest.Region.Number);
			mixpanelProperties.Add (".Tier", tierNumber);
			mixpanelProperties.Add (".Success", success);
			mixpanelProperties.Add (".Challenge Accepted", isChallengeAccepted);
			mixpanelProperties.Add (".Powerups Used", powerupsUsed);
			mixpanelProperties.Add (".Radar Used", radarUsed);
			mixpanelProperties.Add (".Kill Shot Used", fatalUsed);
			mixpanelProperties.Add (".Slow Time Used", slowTimeUsed);
			Mixpanel.Track ("Online Arena Quest Ended", mixpanelProperties);
		}

		private void TrackOnlineArenaProgressRewardsClaimed (int cityNumber, int tierNumber, int trophies)
		{
			Dictionary<string, object> mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".City Number", cityNumber);
			mixpanelProperties.Add (".Tier", tierNumber);
			mixpanelProperties.Add (".Trophies", trophies);
			Mixpanel.Track ("Progress Reward Claimed", mixpanelProperties);
		}

		private void TrackOnlineArenaEventRewardsClaimed (int cashUnits, int radarUnits, int killshot, int slowTimeUnits)
		{
			Dictionary<string, object> mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Cash Units", cashUnits);
			mixpanelProperties.Add (".Radar Units",radarUnits );
			mixpanelProperties.Add (".Kill Shot Units", killshot);
			mixpanelProperties.Add (".Slow Time Units", slowTimeUnits);
			Mixpanel.Track ("Event Reward Claimed", mixpanelProperties);
		}

		private void TrackSessionEndedEvent ()
		{

		}

		/// <summary>
		/// People Properties
		/// </summary>
		private void SetPropertyFirstTimeUserPlayed (DateTime dateTime)
		{
			// Written once, on the first game start, from OnGameStarted.
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".First Played On", dateTime);
			Mixpanel.People.Set (mixpanelProperties);
		}

		private void SetPropertyOriginalAppVersion (string appVersion)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".App Version", appVersion);
			Mixpanel.People.Set (mixpanelProperties);
		}

		/// <summary>
		/// Besides the profile property, this caches the value in IsUserPaid and persists it with
		/// an explicit Save, so OnGameStarted can restore it on the next launch. It is called with
		/// false on the first run and with true after every verified purchase.
		/// </summary>
		private void SetPropertyPaidUser (bool isPaid)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Paid User", isPaid);
			Mixpanel.People.Set (mixpanelProperties);
			IsUserPaid = isPaid;
			persistentStore.SetBool (PAID_USER_KEY, isPaid);
			persistentStore.Save ();
		}

		private void SetPropertyStartupCashDeposited (uint amount)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Wallet - Initial Cash Deposited", amount);
			Mixpanel.People.Set (mixpanelProperties);
		}

		private void SetPropertyStartupGoldDeposited (uint amount)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Wallet - Initial Gold Deposited", amount);
			Mixpanel.People.Set (mixpanelProperties);
		}

		/// <summary>
		/// The wallet balance setters are refreshed after every earn or spend with the balance read
		/// from Wallet.Instance.
		/// </summary>
		private void SetPropertyCashUserWallet (uint amount)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Wallet - Cash Current State", amount);
			Mixpanel.People.Set (mixpanelProperties);
		}

		private void SetPropertyGoldUserWallet (uint amount)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Wallet - Gold Current State", amount);
			Mixpanel.People.Set (mixpanelProperties);
		}

		private void SetPropertySlowTimeInventoryCount (uint count)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Slow Time Inventory Count", count);
			Mixpanel.People.Set (mixpanelProperties);
		}

		private void SetPropertyFatalInventoryCount (uint count)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Kill Shot Inventory Count", count);
			Mixpanel.People.Set (mixpanelProperties);
		}

		private void SetPropertyRadarInventoryCount (uint count)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Radar Inventory Count", count);
			Mixpanel.People.Set (mixpanelProperties);
		}

		/// <summary>
		/// Each bow snapshot setter does nothing when there is no current bow, or no most-used bow
		/// for the three below.
		/// </summary>
		private void SetPropertyCurrentBowName ()
		{
			Bow currentBow = Loadout.Instance.CurrentBow;
			if (currentBow != null) {
				var mixpanelProperties = new Dictionary<string, object> ();
				mixpanelProperties.Add (".Bow (Current)", currentBow.Name);
				Mixpanel.People.Set (mixpanelProperties);	
			}

		}

		private void SetPropertyCurrentBowUseCount ()
		{
			Bow currentBow = Loadout.Instance.CurrentBow;
			if (currentBow != null) {
				var mixpanelProperties = new Dictionary<string, object> ();
				mixpanelProperties.Add (".Bow (Current) Use Count", currentBow.UseCount);
				Mixpanel.People.Set (mixpanelProperties);	
			}

		}

		private void SetPropertyCurrentBowUpgradePercentage ()
		{
			Bow currentBow = Loadout.Instance.CurrentBow;
			if (currentBow != null) {
				var mixpanelProperties = new Dictionary<string, object> ();
				mixpanelProperties.Add (".Bow (Current) Upgrade %",
				                        Mathf.CeilToInt (currentBow.GetBowUpgradePercentage ()));
				Mixpanel.People.Set (mixpanelProperties);	
			}

		}

		/// <summary>
		/// The most-used bow comes from BowShop.GetMostUsedBow, and each of these three setters
		/// looks it up again.
		/// </summary>
		private void SetPropertyMostUsedBowName ()
		{
			Bow currentBow = BowShop.Instance.GetMostUsedBow ();
			if (currentBow != null) {
				var mixpanelProperties = new Dictionary<string, object> ();
				mixpanelProperties.Add (".Bow (Most Used)", currentBow.Name);
				Mixpanel.People.Set (mixpanelProperties);	
			}

		}

		private void SetPropertyMostUsedBowUseCount ()
		{
			Bow currentBow = BowShop.Instance.GetMostUsedBow ();
			if (currentBow != null) {
				var mixpanelProperties = new Dictionary<string, object> ();
				mixpanelProperties.Add (".Bow (Most Used) Use Count", currentBow.UseCount);
				Mixpanel.People.Set (mixpanelProperties);	
			}

		}

		private void SetPropertyMostUsedBowUpgradePercentage ()
		{
			Bow currentBow = BowShop.Instance.GetMostUsedBow ();
			if (currentBow != null) {
				var mixpanelProperties = new Dictionary<string, object> ();
				mixpanelProperties.Add (".Bow (Most Used) Upgrade %",
				                        Mathf.CeilToInt (currentBow.GetBowUpgradePercentage ()));
				Mixpanel.People.Set (mixpanelProperties);	
			}

		}

		/// <summary>
		/// Recomputes eligibility on every call through IsEligibleForNextQuest; it is called after
		/// gear or bow purchases and non-tutorial quest ends.
		/// </summary>
		private void SetPropertyEligibleForNextQuest ()
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Eligible For Next Quest", IsEligibleForNextQuest ());
			Mixpanel.People.Set (mixpanelProperties);	

		}

		/// <summary>
		/// Writes one property per bow name, e.g. bowName "Hunter" gives ".Bow Hunter" = "Bought";
		/// buying the same bow again rewrites the same key.
		/// </summary>
		private void SetPropertyBowPurchased (string bowName)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Bow " + bowName, "Bought");
			Mixpanel.People.Set (mixpanelProperties);	
		}

		/// <summary>
		/// The key comes from MixpanelProperties.REGION_COMPLETED_PARAM at regionIndex, so an index
		/// with no entry there throws. The value is the local time as a culture-formatted string.
		/// </summary>
		private void SetPropertyRegionCompleted (int regionIndex)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (MixpanelProperties.REGION_COMPLETED_PARAM [regionIndex], DateTime.Now.ToString ());
			Mixpanel.People.Set (mixpanelProperties);	
		}

		private void SetPropertyOptedForPushNotification (bool opted)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Opted For Push Notification", opted);
			Mixpanel.People.Set (mixpanelProperties);	
		}

		private void SetPropertyDeviceToken (string token)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Device Token", token);
			Mixpanel.People.Set (mixpanelProperties);	
		}

		/// <summary>
		/// Reports the last unlocked region's id and its progression as the highest played city and
		/// quest.
		/// </summary>
		private void SetPropertyUserProgression ()
		{
			RegionData lastCompletedRegion = RegionManager.Instance.GetLastUnlockedRegion ();
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Highest Played City", lastCompletedRegion.Id);
			mixpanelProperties.Add (".Highest Played Quest", lastCompletedRegion.GetRegionProgression ());
			Mixpanel.People.Set (mixpanelProperties);	
		}

		private void SetPropertyUserLevel ()
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".User Level",
			                        LevelManager.Instance.CurrentLevel);
			Mixpanel.People.Set (mixpanelProperties);	
		}

		/// <summary>
		/// Sets rather than increments: the property holds the number of the mission just ended,
		/// e.g. mission 5 in region 1's trophy series gives ".C1- Star" = 5.
		/// </summary>
		private void SetPropertyTrophySeriesProgression (Mission mission)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (BuildKeyForTrophySeriesMixpanelProperty (mission), mission.Number);
			Mixpanel.People.Set (mixpanelProperties);	
		}

		private void SetPropertyHuntingSeriesProgression (Mission mission)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (BuildKeyForHuntingSeriesMixpanelProperty (mission), mission.Number);
			Mixpanel.People.Set (mixpanelProperties);	
		}

		private void SetPropertyGeneratedPromocode (string promocode)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".PC - Promocode", promocode);
			Mixpanel.People.Set (mixpanelProperties);	
		}

		private void SetPropertyRedeemedCode (string promocodeRedeemed)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".PC - Redeemed Code", promocodeRedeemed);
			Mixpanel.People.Set (mixpanelProperties);	
		}

		private void SetPropertyTutorialCompleted ()
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Tutorial Completed", true);
			Mixpanel.People.Set (mixpanelProperties);	
		}

		private void SetPropertyFirstEventPlayed (DateTime dateTime)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".First event played", dateTime);
			Mixpanel.People.Set (mixpanelProperties);	
		}

		private void SetPropertyLastEventPlayed (DateTime dateTime)
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Last event played", dateTime);
			Mixpanel.People.Set (mixpanelProperties);	
		}

		/// <summary>
		/// Reads the address from SocialNativeBridge on each call; OnGameStarted calls it on every
		/// start.
		/// </summary>
		private void SetPropertyDeviceEmailId ()
		{
			var mixpanelProperties = new Dictionary<string, object> ();
			mixpanelProperties.Add (".Device EmailId", SocialNativeBridge.GetDeviceEmailId ());
			Mixpanel.People.Set (mixpanelProperties);	
		}

		/// <summary>
		/// People.Increment
		/// </summary>
		private void SetPropertyCashSpent (uint amount)
		{
			// Increment helpers add to numeric profile properties. Spent amounts are cast to int,
			// while earned, purchased and usage amounts are cast to float.
			Mixpanel.People.Increment (".Wallet - Cash Spent", (int)amount);
		}

		private void SetPropertyGoldSpent (uint amount)
		{
			Mixpanel.People.Increment (".Wallet - Gold Spent", (int)amount);
		}

		private void SetPropertyCashEarned (uint amount)
		{
			Mixpanel.People.Increment (".Wallet - Cash Earned", (float)amount);
		}

		private void SetPropertyGoldEarned (uint amount)
		{
			Mixpanel.People.Increment (".Wallet - Gold Earned", (float)amount);
		}

		private void SetPropertyCashPurchased (uint amount)
		{
			Mixpanel.People.Increment (".Wallet - Cash Purchased", (float)amount);
		}

		private void SetPropertyGoldPurchased (uint amount)
		{
			Mixpanel.People.Increment (".Wallet - Gold Purchased", (float)amount);
		}

		/// <summary>
		/// The money-spent totals receive the pack price in base currency, split by pack kind.
		/// </summary>
		private void SetPropertyMoneySpentOnCash (float amount)
		{
			Mixpanel.People.Increment (".IAP - Money spent on cash", amount);
		}

		private void SetPropertyMoneySpentOnGold (float amount)
		{
			Mixpanel.People.Increment (".IAP - Money spent on gold", amount);
		}

		private void SetPropertyMoneySpentOnCombo (float amount)
		{
			Mixpanel.People.Increment (".IAP - Money spent on combos", amount);	
		}

		private void SetPropertyMoneySpentOnPowerups (float amount)
		{
			Mixpanel.People.Increment (".IAP - Money spent on powerups", amount);	
		}

		private void SetPropertySlowTimeUsed (uint amount)
		{
			Mixpanel.People.Increment (".Slow Time Used", (float)amount);	
		}

		private void SetPropertyFatalUsed (uint amount)
		{
			Mixpanel.People.Increment (".Kill Shot Used", (float)amount);	
		}

		private void SetPropertyRadarUsed (uint amount)
		{
			Mixpanel.People.Increment (".Radar Used", (float)amount);	
		}

		private void SetPropertySlowTimePurchased (uint amount)
		{
			Mixpanel.People.Increment (".Slow Time Purchased", (float)amount);	
		}

		private void SetPropertyFatalPurchased (uint amount)
		{
			Mixpanel.People.Increment (".Kill Shot Purchased", (float)amount);	
		}

		private void SetPropertyRadarPurchased (uint amount)
		{
			Mixpanel.People.Increment (".Radar Purchased", (float)amount);	
		}

		/// <summary>
		/// The caller builds the key as ".P-" plus the item title, so each IAP title keeps its own
		/// purchase counter.
		/// </summary>
		private void SetPropertyIapPackPurchased (string packTitle, int amount)
		{
			Mixpanel.People.Increment (packTitle, amount);
		}

		private void SetPropertyEnergyRefilledCount (uint amount)
		{
			Mixpanel.People.Increment (".Full energy refills", (float)amount);	
		}

		/// <summary>
		/// Contract killing missions count plays per city, e.g. a mission in region 2 adds one to
		/// ".C2- Regular".
		/// </summary>
		private void SetPropertyCKSProgression (Mission mission, uint amount)
		{
			Mixpanel.People.Increment (BuildKeyForCKSMixpanelProperty (mission), (float)amount);
		}

		private void SetPropertyArrowRefills (uint arrowRefills)
		{
			Mixpanel.People.Increment (".Arrow Refills", (float)arrowRefills);
		}

		/// <summary>
		/// OnVideoAdWatched calls this with 1 for each watched video.
		/// </summary>
		private void SetPropertyVideoGoldEarned (uint goldEarnced)
		{
			Mixpanel.People.Increment (".Wallet - Gold(Video) Earned", (float)goldEarnced);
		}

		/// <summary>
		/// Collects loss data for every unlocked region into one dictionary and sends it with a
		/// single People.Set. For region 2 the keys are ".C2- Challenge - Losses" (hunting series)
		/// and ".C2- Star - Losses" (trophy series). Each key is added only when the tracker
		/// returns a non-empty string, and locked regions are skipped. Region numbers must be
		/// distinct, since Add throws on a repeated key.
		/// </summary>
		private void SetPropertyLossCounts ()
		{
			Dictionary<string, object> properties = new Dictionary<string, object> ();
			foreach (RegionData region in RegionManager.Instance.GetAllRegions()) {
				if (region.IsLocked) {
					continue;
				}
				string key = ".C" + region.Number + "- Challenge - Losses";
				string lossCountData = MissionLossesTracker.Instance.GetLossCountStringForAnalytics (region, SeriesType.HuntingSeries);
				if (!String.IsNullOrEmpty (lossCountData)) {
					properties.Add (key, lossCountData);
				}
				key = ".C" + region.Number + "- Star - Losses";
				lossCountData = MissionLossesTracker.Instance.GetLossCountStringForAnalytics (region, SeriesType.TrophySeries);
				if (!String.IsNullOrEmpty (lossCountData)) {
					properties.Add (key, lossCountData);
				}
			}
			Mixpanel.People.Set (properties);
		}

		private void SetPropertyPromocodeFreeGold (uint goldCount)
		{
			Mixpanel.People.Increment (".PC - Free Gold", (float)goldCount);
		}

		private void SetPropertyPromocodeRewardReceived (uint count)
		{
			Mixpanel.People.Increment (".PC - Reward Recieved Count", (float)count);
		}

		/// <summary>
		/// Revenue is recorded twice for each purchase: TrackRevenue sends a charge, and this adds
		/// the same price to ".Total Revenue".
		/// </summary>
		private void SetPropertyRevenue (IAPItem item)
		{
			Mixpanel.People.Increment (".Total Revenue", (float)item.PriceInBaseCurrency);
		}

		/// <summary>
		/// Sessions are counted from both OnGameStarted and OnAppWillEnterForeground.
		/// </summary>
		private void SetPropertySession (int amount)
		{
			Mixpanel.People.Increment (".Sessions", amount);
		}

		private void SetPropertyOnlineEvents (int amount)
		{
			Mixpanel.People.Increment (".Online Events", amount);
		}

		private void SetPropertyOnlineQuestsPlayed (int amount)
		{
			Mixpanel.People.Increment (".Online quests played", amount);
		}

		private void SetPropertyOnlineQuestsWon (int amount)
		{
			Mixpanel.People.Increment (".Online quests won", amount);
		}

		private void SetPropertyOnlineQuestsLost (int amount)
		{
			Mixpanel.People.Increment (".Online quests lost", amount);
		}

		/// <summary>
		/// Per-city online counters exist only for cities 1 to 3; OnOnlineArenaQuestStarted picks
		/// one by region number.
		/// </summary>
		private void SetPropertyCityOneQuestsPlayed (int amount)
		{
			Mixpanel.People.Increment (".Online City 1", amount);
		}

		private void SetPropertyCityTwoQuestsPlayed (int amount)
		{
			Mixpanel.People.Increment (".Online City 2", amount);
		}

		private void SetPropertyCityThreeQuestsPlayed (int amount)
		{
			Mixpanel.People.Increment (".Online City 3", amount);
		}

		private void SetPropertyProgressRewardsClaimed (int amount)
		{
			Mixpanel.People.Increment (".Progress rewards", amount);
		}

		private void SetPropertyEventRewardsClaimed (int amount)
		{
			Mixpanel.People.Increment (".Event rewards", amount);
		}

		private void SetPropertyOnlineArenaPowerupsUsed (int amount)
		{
			Mixpanel.People.Increment (".Online Powerups", amount);
		}

		private void SetPropertyOnlineTrophies (int amount)
		{
			Mixpanel.People.Increment (".Online Trophies", amount);
		}

		/// <summary>
		/// Super properties are attached to events tracked afterwards, so ".Paid User" tags later
		/// events as well as the profile property.
		/// </summary>
		private void SetSuperPropertyPaidUser (bool isPaid)
		{
			Mixpanel.RegisterSuperProperties (new Dictionary<string,object>{ 
				{ ".Paid User", isPaid }
			});	
		}

		/// <summary>
		/// Sends the item's price in base currency as a charge on the user's profile.
		/// </summary>
		private void TrackRevenue (IAPItem item)
		{
			Mixpanel.People.TrackCharge ((float)item.PriceInBaseCurrency);
		}

		#region Event Handlers

		/// <summary>
		/// Runs on the "FirstTimeGameStarted" message. The presence of the first-start key marks an
		/// existing user. Only for a new user are the first-played date, paid = false (profile and
		/// super property) and "User Registered" sent. The original app version is likewise written
		/// once. The rest runs on every call: IsUserPaid is restored, a session is counted, and the
		/// inventory counts and device email are refreshed.
		/// </summary>
		private void OnGameStarted ()
		{
			if (!persistentStore.HasKey ("FirstTimeGameStartDate")) {
				persistentStore.SetBool ("FirstTimeGameStartDate", true);
				SetPropertyFirstTimeUserPlayed (DateTime.Now);
				SetPropertyPaidUser (false);
				SetSuperPropertyPaidUser (false);
				TrackUserRegisteredEvent ();
				IsFirstTimeUser = true;
			} else {
				IsFirstTimeUser = false;
			}
			if(!persistentStore.HasKey("original_app_version")){
				SetPropertyOriginalAppVersion (AppInfo.Instance.AppVersion);
				persistentStore.SetBool("original_app_version", true);
			}
			IsUserPaid = persistentStore.GetBool (PAID_USER_KEY, false);
			TrackSessionStartedEvent ();
			SetPropertySession (1);
			SetPropertySlowTimeInventoryCount (PowerupsInventory.Instance.Count (PowerupType.BulletTime));
			SetPropertyFatalInventoryCount (PowerupsInventory.Instance.Count (PowerupType.FatalArrow));
			SetPropertyRadarInventoryCount (PowerupsInventory.Instance.Count (PowerupType.Radar));
			SetPropertyDeviceEmailId ();
		}

		private void OnComicSkipped ()
		{
			TrackComicSkippedEvent ();
		}

		private void OnTutorialCompleted (uint arrowsUsed)
		{
			TrackTutorialCompletedEvent (arrowsUsed);
			SetPropertyTutorialCompleted ();
		}

		private void OnInitialCashDeposited (uint amount)
		{
			SetPropertyStartupCashDeposited (amount);
		}

		private void OnInitialGoldDeposited (uint amount)
		{
			SetPropertyStartupGoldDeposited (amount);
		}

		/// <summary>
		/// Wallet-event overload: adds the spent amount to the running total and reports the
		/// balance read from Wallet.Instance after the spend.
		/// </summary>
		private void OnCashSpent (uint cash, uint cashSpent)
		{
			SetPropertyCashSpent (cashSpent);
			SetPropertyCashUserWallet (Wallet.Instance.Cash);
		}

		/// <summary>
		/// Message overload: tracks the item bought. If a verified cash IAP came since the last
		/// cash spend, it also tracks "First Purchase After IAP" and stores the flag as true again.
		/// For example, after buying a cash pack and then spending on two items, only the first
		/// spend fires it.
		/// </summary>
		private void OnCashSpent (string virtualGood, uint cashSpent)
		{
			TrackCashSpentEvent (virtualGood, cashSpent);
			if (!isCashSpentAfterPurchased) {
				TrackFirstPurchaseAfterIap (virtualGood, "cash");
				persistentStore.SetBool (CASH_SPENT_AFTER_PURCHASED_KEY, true);
				isCashSpentAfterPurchased = true;
			}
		}

		private void OnGoldSpent (uint gold, uint goldSpent)
		{
			SetPropertyGoldSpent (goldSpent);
			SetPropertyGoldUserWallet (Wallet.Instance.Gold);
		}

		/// <summary>
		/// Gold counterpart of the cash message overload, with the same once-per-purchase rule on
		/// the gold flag.
		/// </summary>
		private void OnGoldSpent (string virtualGood, uint goldSpent)
		{
			TrackGoldSpentEvent (virtualGood, goldSpent);
			if (!isGoldSpentAfterPurchased) {
				TrackFirstPurchaseAfterIap (virtualGood, "gold");
				persistentStore.SetBool (GOLD_SPENT_AFTER_PURCHASED_KEY, true);
				isGoldSpentAfterPurchased = true;
			}
		}

		/// <summary>
		/// Earned amounts are added whether or not they came from an IAP; the balance snapshot is
		/// read from Wallet.Instance.
		/// </summary>
		private void OnCashEearned (uint cash, uint cashEarned, bool fromIAP)
		{
			SetPropertyCashEarned (cashEarned);
			SetPropertyCashUserWallet (Wallet.Instance.Cash);		
		}

		private void OnGoldEarned (uint gold, uint goldEarned, bool fromIAP)
		{
			SetPropertyGoldEarned (goldEarned);
			SetPropertyGoldUserWallet (Wallet.Instance.Gold);
		}
		
		/// <summary>
		/// Nothing is reported at purchase time; reporting waits for receipt verification, and the
		/// lambda captures the transaction so the result handler knows which item was bought.
		/// </summary>
		private void OnPurchaseSucceeded (IAPStore store, IAPTransaction transaction)
		{
			IAPReceiptVerifier verifier = IAPReceiptVerifier.BuildVerifier (transaction);
			verifier.StartVerification (verified => OnPurchaseVerificationDone (transaction, verified));
		}

		private void OnPurchaseVerificationDone (IAPTransaction transaction, bool verified)
		{
			if (verified) {
				OnPurchaseVerificationSucceeded (transaction);
			} else {
				OnPurchaseVerificationFailed (transaction);
			}
		}

		/// <summary>
		/// Branches on the exact runtime type through GetType() == typeof(...). A subclass of one
		/// of these pack types matches no branch and gets only the shared paid-user, pack-counter
		/// and revenue updates below.
		/// </summary>
		private void OnPurchaseVerificationSucceeded (IAPTransaction transaction)
		{
			isBoughIap = true;
			IAPItem item = transaction.Item;
			if (item.GetType () == typeof(CurrencyPack)) {
				TrackBoughtIapCurrencyPackEvent ((CurrencyPack)item);
				SetIapProperties ((CurrencyPack)item);
			} else if (item.GetType () == typeof(ComboPack)) {
				TrackBoughtIapComboPackEvent ((ComboPack)item);
				SetIapProperties ((ComboPack)item);
			} else if (item.GetType () == typeof(PowerupsPack)) {
				TrackBoughtIapPowerupsPackEvent ((PowerupsPack)item);
				SetPowerupPackProperties ((PowerupsPack)item);
			} else if (item.GetType () == typeof(LimitedDurationPack)) {
				TrackBoughtIapStarterPackEvent ((LimitedDurationPack)item);
				SetIapProperties ((LimitedDurationPack)item);
			}
			SetSuperPropertyPaidUser (true);
			SetPropertyPaidUser (true);
			// For example, an item titled "Gold Chest" increments ".P-Gold Chest" by one.
			SetPropertyIapPackPurchased (".P-" + item.Title, 1);
			
			// Cleared only after the Bought IAP event above has read it, so the prompt is credited
			// to this one purchase.
			if (IsPromptedForIAP) {
				IsPromptedForIAP = false;
			}
			TrackRevenue (item);
			SetPropertyRevenue (item);
		
		}

		private void SetPowerupPackProperties (PowerupsPack pack)
		{
			SetPropertySlowTimePurchased (pack.BulletTimeUnits);
			SetPropertyFatalPurchased (pack.FatalArrowUnits);
			SetPropertyRadarPurchased (pack.RadarUnits);
			SetPropertyMoneySpentOnPowerups ((float)pack.PriceInBaseCurrency);
			SetPropertySlowTimeInventoryCount (PowerupsInventory.Instance.Count (PowerupType.BulletTime));
			SetPropertyFatalInventoryCount (PowerupsInventory.Instance.Count (PowerupType.FatalArrow));
			SetPropertyRadarInventoryCount (PowerupsInventory.Instance.Count (PowerupType.Radar));
		}

		/// <summary>
		/// Resets the flag of the currency just bought to false, both in memory and in the store,
		/// so the next spend of it fires "First Purchase After IAP". It then adds the price and
		/// units to the matching money-spent and purchased totals.
		/// </summary>
		private void SetIapProperties (CurrencyPack pack)
		{
			if (pack.CurrencyType == PurchaseCurrency.Cash) {
				isCashSpentAfterPurchased = false;
				persistentStore.SetBool (CASH_SPENT_AFTER_PURCHASED_KEY, false);
				SetPropertyMoneySpentOnCash ((float)pack.PriceInBaseCurrency);
				SetPropertyCashPurchased ((uint)pack.Units);
			} else {
				isGoldSpentAfterPurchased = false;
				persistentStore.SetBool (GOLD_SPENT_AFTER_PURCHASED_KEY, false);
				SetPropertyMoneySpentOnGold ((float)pack.PriceInBaseCurrency);
				SetPropertyGoldPurchased ((uint)pack.Units);
			}
		}

		/// <summary>
		/// Combo packs reset a currency flag only when they deliver more than zero of that
		/// currency; both unit totals are incremented even when one of them is zero.
		/// </summary>
		private void SetIapProperties (ComboPack pack)
		{
			if (pack.CashUnits > 0) {
				isCashSpentAfterPurchased = false;
				persistentStore.SetBool (CASH_SPENT_AFTER_PURCHASED_KEY, false);
			}
			if (pack.GoldUnits > 0) {
				isGoldSpentAfterPurchased = false;
				persistentStore.SetBool (GOLD_SPENT_AFTER_PURCHASED_KEY, false);
			}
			SetPropertyMoneySpentOnCombo ((float)pack.PriceInBaseCurrency);
			SetPropertyCashPurchased ((uint)pack.CashUnits);
			SetPropertyGoldPurchased ((uint)pack.GoldUnits);
		}

		/// <summary>
		/// Same reset rule as combo packs, plus powerup purchase totals and fresh inventory counts.
		/// </summary>
		private void SetIapProperties (LimitedDurationPack pack)
		{
			if (pack.CashUnits > 0) {
				isCashSpentAfterPurchased = false;
				persistentStore.SetBool (CASH_SPENT_AFTER_PURCHASED_KEY, false);
			}
			if (pack.GoldUnits > 0) {
				isGoldSpentAfterPurchased = false;
				persistentStore.SetBool (GOLD_SPENT_AFTER_PURCHASED_KEY, false);
			}
			SetPropertyCashPurchased (pack.CashUnits);
			SetPropertyGoldPurchased (pack.GoldUnits);
			SetPropertySlowTimePurchased (pack.BulletTimeUnits);
			SetPropertyFatalPurchased (pack.FatalUnits);
			SetPropertyRadarPurchased (pack.RadarUnits);
			SetPropertySlowTimeInventoryCount (PowerupsInventory.Instance.Count (PowerupType.BulletTime));
			SetPropertyFatalInventoryCount (PowerupsInventory.Instance.Count (PowerupType.FatalArrow));
			SetPropertyRadarInventoryCount (PowerupsInventory.Instance.Count (PowerupType.Radar));
		}

		/// <summary>
		/// Failed verification only logs; no analytics are sent for that transaction.
		/// </summary>
		private void OnPurchaseVerificationFailed (IAPTransaction transaction)
		{
			Debug.Log ("Verification failed");
		}

		/// <summary>
		/// Opening the store tracks "Store Opened" and leaves LastVisitedScreen on the screen the
		/// player came from, which the IAP events then report. Any other screen, the starter pack
		/// screen included, becomes LastVisitedScreen.
		/// </summary>
		private void OnScreenEnabled (string  screenName)
		{
			if (screenName == ScreenCode.IAPScreen.FriendlyName) {
				TrackStoreOpenedEvent ();
			} 
			if (screenName != ScreenCode.IAPScreen.FriendlyName) {
				LastVisitedScreen = screenName;
			} 
			if (screenName == ScreenCode.StarterPackScreen.FriendlyName) {
				TrackStarterPackVisitedEvent ();
			}
		}

		/// <summary>
		/// Closing the store clears isBoughIap, which a verified purchase sets to true.
		/// </summary>
		private void OnScreenDisabled (string  screenName)
		{
			if (screenName == ScreenCode.IAPScreen.FriendlyName) {
				isBoughIap = false;
			}
		}

		private void OnPromptedForIAP ()
		{
			IsPromptedForIAP = true;
		}

		/// <summary>
		/// After a gear upgrade, refreshes both bow snapshots and next-quest eligibility against
		/// the current bow.
		/// </summary>
		private void OnGearBought (string gearName, Bow bow, int level, PurchaseCurrency purchaseCurrency, bool isGearRecommended)
		{
			TrackBoughtGearEvent (gearName, bow, level, purchaseCurrency, isGearRecommended);
			SetPropertyCurrentBowName ();
			SetPropertyCurrentBowUseCount ();
			SetPropertyCurrentBowUpgradePercentage ();
			SetPropertyMostUsedBowName ();
			SetPropertyMostUsedBowUseCount ();
			SetPropertyMostUsedBowUpgradePercentage ();
			SetPropertyEligibleForNextQuest ();
		}

		/// <summary>
		/// Eligibility is recalculated with whatever bow Loadout reports as current.
		/// </summary>
		private void OnWeaponBought (string bowName)
		{
			TrackBoughtWeaponEvent (bowName);
			SetPropertyBowPurchased (bowName);
			SetPropertyEligibleForNextQuest ();
		}

		private void OnRegionCompleted (int regionIndex)
		{
			SetPropertyRegionCompleted (regionIndex);
		}

		private void OnPushNotificationRegistrationSuccess (string deviceToken)
		{
			TrackOptedForPushNotificationsEvent ();
			SetPropertyOptedForPushNotification (true);
			SetPropertyDeviceToken (deviceToken);
		}

		private void OnPushNotificationRegistartionFailure (string errorMessage)
		{
			SetPropertyOptedForPushNotification (false);
		}

		/// <summary>
		/// Every use sets this mission's flag. For slow time, the counter and "Powerup Used" event
		/// are skipped while the first region's hunting series has mission 4 as its next mission,
		/// and for radar while it has mission 3. Kill shot is always counted. Afterwards the
		/// inventory counts for all three kinds are refreshed, whatever the kind used.
		/// </summary>
		private void OnPowerupUsed (PowerupType powerupType)
		{
			switch (powerupType) {
			case PowerupType.BulletTime:
				isBullerTimeUsed = true;
				if (RegionManager.Instance.GetFirstRegion ().HuntingSeries.GetNextMission ().Number != 4) {
					SetPropertySlowTimeUsed (1);	
					TrackPowerupUsedEvent (powerupType);
				}
				break;
			case PowerupType.FatalArrow:
				isFatalUsed = true;
				SetPropertyFatalUsed (1);
				TrackPowerupUsedEvent (powerupType);
				break;
			case PowerupType.Radar:
				isRadarUsed = true;
				if (RegionManager.Instance.GetFirstRegion ().HuntingSeries.GetNextMission ().Number != 3) {
					SetPropertyRadarUsed (1);
					TrackPowerupUsedEvent (powerupType);
                }
				break;
			}
			SetPropertySlowTimeInventoryCount (PowerupsInventory.Instance.Count (PowerupType.BulletTime));
			SetPropertyFatalInventoryCount (PowerupsInventory.Instance.Count (PowerupType.FatalArrow));
			SetPropertyRadarInventoryCount (PowerupsInventory.Instance.Count (PowerupType.Radar));
		}

		/// <summary>
		/// SetOnce leaves an existing "$name" untouched, so a name already set, for example from a
		/// Facebook profile, is not replaced by the gaming network user name.
		/// </summary>
		private void OnGamingNetworkLoggedIn (ISocialPlatform platform)
		{
			Mixpanel.People.SetOnce (new Dictionary<string, object> (){ 
				{ "$name", platform.localUser.userName }
			});

		}

		/// <summary>
		/// Writes per-network keys for every network, e.g. ".FB Email" for Facebook and ". Email"
		/// for any other network, because BuildProfileDataKey gives other networks an empty code.
		/// Facebook also fills the reserved "$name" and "$email" fields. The "Facebook Logged In"
		/// event reuses the same dictionary and is sent once per install, guarded by a persisted
		/// key that is saved immediately.
		/// </summary>
		private void OnUserProfileFetched (UserProfileFetchEventArgs e)
		{
			Dictionary<string, object> mixpanelProperties = new Dictionary<string, object> ();
			
			Cynora.Social.IUserProfile profile = e.Profile;
			
			if (e.Network.NetworkType == SocialNetworkType.Facebook) {
				mixpanelProperties.Add ("$name", profile.Name);
				mixpanelProperties.Add ("$email", profile.Email);
			} 
			mixpanelProperties.Add (BuildProfileDataKey (e.Network, "Name"), profile.Name);
			mixpanelProperties.Add (BuildProfileDataKey (e.Network, "Email"), profile.Email);
			mixpanelProperties.Add (BuildProfileDataKey (e.Network, "AgeRange"), profile.AgeRange);
			mixpanelProperties.Add (BuildProfileDataKey (e.Network, "Gender"), profile.Gender);
			mixpanelProperties.Add (BuildProfileDataKey (e.Network, "UserId"), profile.UserId);
			Mixpanel.People.Set (mixpanelProperties);
			if ((e.Network.NetworkType == SocialNetworkType.Facebook) &&
			    !persistentStore.HasKey(FACEBOOK_LOGIN_REPORTED_KEY)) {
				Mixpanel.Track ("Facebook Logged In", mixpanelProperties);
				persistentStore.SetBool (FACEBOOK_LOGIN_REPORTED_KEY, true);
				persistentStore.Save ();
			}
		}

		/// <summary>
		/// Fires only on the exact value 0, whatever the change amount.
		/// </summary>
		private void OnEnergyChange (int currentEnergy, int amount)
		{
			if (currentEnergy == 0) {
				TrackEnergyExhaustedEvent ();
			}
		}

		private void OnEnergyRefilled ()
		{
			SetPropertyEnergyRefilledCount (1);
		}

		/// <summary>
		/// Each watch adds 1 to the video gold counter, whatever the location. ".Watched Video Ad"
		/// is set only for the store and energy locations; other locations send just the ad
		/// network.
		/// </summary>
		private void OnVideoAdWatched(AdLocation location, string adNetwork)
		{
			
			Dictionary<string,object> mixpanelProperties = new Dictionary<string, object>();
			SetPropertyVideoGoldEarned (1);
			if (location == AdLocation.Store) {
				mixpanelProperties.Add(".Watched Video Ad", ".store");
			} else if (location == AdLocation.Energy) {
				mixpanelProperties.Add(".Watched Video Ad", ".energy");
			}
			mixpanelProperties.Add(".Ad Network", adNetwork);
			TrackVideoWatchedEvent(mixpanelProperties);

		}

		/// <summary>
		/// Only successful shares are tracked, and only the network name is reported.
		/// </summary>
		private void OnKamcordVideoShared (string videoId, string networkName, bool success)
		{
			if (success) {
				TrackKamcordVideoShared (networkName);
			}
		}

		private void OnKamcordVideoWatched (Mission mission)
		{
			TrackKamcordVideoWatched (mission);
		}

		private void OnPromocodeGenerated (string promocode)
		{
			TrackGeneratedPromocodeEvent (promocode);
			SetPropertyGeneratedPromocode (promocode);
		}

		/// <summary>
		/// A redeemed code produces two events, one for the code and a "Free Gold Received" with
		/// source PromocodeRedeem, plus updates to the redeemed-code and free-gold profile
		/// properties.
		/// </summary>
		private void OnPromocodeRedeemed (string redeemedPromocode, uint goldUnits)
		{
			TrackRedeemedPromocodeEvent (redeemedPromocode);
			TrackGoldRecievedEvent (GoldReceivedAwardSource.PromocodeRedeem, goldUnits);
			SetPropertyRedeemedCode (redeemedPromocode);
			SetPropertyPromocodeFreeGold (goldUnits);
		}

		/// <summary>
		/// Reward gold is added to the same ".PC - Free Gold" total as redeemed gold; rewardCount
		/// goes to a separate counter.
		/// </summary>
		private void OnPromocodeRewardReceived (uint rewardCount, uint totalReward)
		{
			TrackGoldRecievedEvent (GoldReceivedAwardSource.PromocodeAward, totalReward);
			SetPropertyPromocodeFreeGold (totalReward);
			SetPropertyPromocodeRewardReceived (rewardCount);
		}

		private void OnAssetBundleLoadedPre (int cityNumber)
		{
			TrackAssetBundleLoadedPre (cityNumber);
		}

		private void OnAssetBundleDownloaded (int cityNumber){
			TrackAssetBundleDownloaded (cityNumber);
		}

		private void OnAssetBundleLoadedPost (int cityNumber)
		{
			TrackAssetBundleLoadedPost (cityNumber);
		}

		/// <summary>
		/// Returning to the foreground counts as a new session through the same two calls
		/// OnGameStarted makes, without the first-run work.
		/// </summary>
		private void OnAppWillEnterForeground ()
		{
			TrackSessionStartedEvent ();
			SetPropertySession (1);
		}

		/// <summary>
		/// The start event is tracked first; then the powerup flags are cleared so they cover only
		/// this mission. No other method clears them.
		/// </summary>
		private void OnMissionStarted (MissionStartEventArgs e)
		{
			Mission mission = e.Mission;
			TrackMissionStartedEvent (mission);
			isRadarUsed = false;
			isFatalUsed = false;
			isBullerTimeUsed = false;
		}

		/// <summary>
		/// Progress is recorded per series type: trophy and hunting series set the ended mission
		/// number per city, contract killing adds one per city, and other series types write no
		/// progression. The profile snapshots are then refreshed; eligibility is skipped for the
		/// tutorial series.
		/// </summary>
		private void OnMissionEnded (MissionEndEventArgs e)
		{
			switch (e.Mission.Series.Type) {
			case SeriesType.TrophySeries:
				SetPropertyTrophySeriesProgression (e.Mission);
				break;
			case SeriesType.HuntingSeries:
				SetPropertyHuntingSeriesProgression (e.Mission);
				break;
			case SeriesType.ContractKillingSeries:
				SetPropertyCKSProgression (e.Mission, 1);
				break;
			}
			TrackMissionEndedEvent (e);
			SetPropertyLossCounts ();
			SetPropertyUserProgression ();
			SetPropertyUserLevel ();
			SetPropertyCurrentBowName ();
			SetPropertyCurrentBowUseCount ();
			SetPropertyCurrentBowUpgradePercentage ();
			SetPropertyMostUsedBowName ();
			SetPropertyMostUsedBowUseCount ();
			SetPropertyMostUsedBowUpgradePercentage ();
			SetPropertyArrowRefills (e.QuestEndStats.ArrowRefills);
			if (e.Mission.Series.Type != SeriesType.TutorialSeries) {
				SetPropertyEligibleForNextQuest ();
			}
		}

		/// <summary>
		/// Counts each event id once per install. The persisted key, e.g.
		/// "Online_Arena_Entered_City_42" for event id "42", suppresses both the event and the
		/// counter on later entries.
		/// </summary>
		void OnOnlineArenaEntered (string eventId, int cityNumber)
		{

			if (!persistentStore.HasKey (BuildKeyForOnlineArenaEntered (eventId))) {
				TrackOnlineArenaEntered (cityNumber);
				SetPropertyOnlineEvents (1);
				persistentStore.SetBool (BuildKeyForOnlineArenaEntered (eventId), true);
				persistentStore.Save ();
			}
		}

		/// <summary>
		/// The first-ever arena play date is written once, guarded by a persisted key; the
		/// last-played date and played count update every time. City numbers other than 1 to 3
		/// update no per-city counter.
		/// </summary>
		void OnOnlineArenaQuestStarted (Mission quest, int tierNumber)
		{
			TrackOnlineArenaQuestStarted (tierNumber, quest.Region.Number, IsChallengeAccepted (quest));
			if (!persistentStore.HasKey ("FirstTimeOnlineArenaPlayed")) {
				SetPropertyFirstEventPlayed (DateTime.Now);
				persistentStore.SetBool ("FirstTimeOnlineArenaPlayed", true);
			}
			SetPropertyLastEventPlayed (DateTime.Now);
			SetPropertyOnlineQuestsPlayed (1);
			switch (quest.Region.Number) {
			case 1:
				SetPropertyCityOneQuestsPlayed (1);
				break;
			case 2:
				SetPropertyCityTwoQuestsPlayed (1);
				break;
			case 3:
				SetPropertyCityThreeQuestsPlayed (1);
				break;
			}
		}

		/// <summary>
		/// The flags are those set by OnPowerupUsed since the last OnMissionStarted.
		/// Convert.ToInt32 turns each flag into 0 or 1, so using radar and slow time gives 2, the
		/// number of kinds used rather than the number of uses. Trophies are added only on a win,
		/// using the amount the game instance reports for this tier and city.
		/// </summary>
		void OnOnlineArenaQuestEnded (Mission quest, int tierNumber, bool success)
		{
			bool powerupsUsed = isRadarUsed || isFatalUsed || isBullerTimeUsed;
			TrackOnlineArenaQuestEnded (quest, tierNumber, success, IsChallengeAccepted (quest), powerupsUsed,
			                            isRadarUsed, isFatalUsed, isBullerTimeUsed);
			int powerupsUsedCount = Convert.ToInt32 (isRadarUsed) 
				+ Convert.ToInt32 (isFatalUsed) + Convert.ToInt32 (isBullerTimeUsed);
			SetPropertyOnlineArenaPowerupsUsed (powerupsUsedCount);
			if (success) {
				SetPropertyOnlineQuestsWon (1);
				SetPropertyOnlineTrophies (OnlineArenaManager.Instance.OnlineArenaGameInstance.GetTrophiesGainedOnWin (tierNumber, 
				                                                                                               quest.Region.Number));
			} else {
				SetPropertyOnlineQuestsLost (1);
			}
		
		}

		/// <summary>
		/// The trophy value is read from OnlineArenaManager's current UserEventRecord at claim
		/// time.
		/// </summary>
		void OnOnlineArenaProgressRewardsClaimed (Mission quest, int tierNumnber)
		{
			TrackOnlineArenaProgressRewardsClaimed (quest.Region.Number, tierNumnber,
			                                        OnlineArenaManager.Instance.UserEventRecord.Tropies);
			SetPropertyProgressRewardsClaimed (1);
		}

		void OnOnlineArenaEventRewardsClaimed (int cashUnits, int radarUnits, int killShotUnits, int slowTimeUnits)
		{
			TrackOnlineArenaEventRewardsClaimed (cashUnits, radarUnits, killShotUnits, slowTimeUnits);
			SetPropertyEventRewardsClaimed (1);
		}

		#endregion

		/// <summary>
		/// Same comparison as AddRecommendedGears, reduced to a flag: returns true at the first
		/// recommended value above the current bow's, and false when none is higher or there are no
		/// recommendations.
		/// </summary>
		bool IsChallengeAccepted (Mission mission)
		{
			Bow bow = Loadout.Instance.CurrentBow;
			Dictionary<BowAttributeCode, BaseValue> recommendedGears = mission.GetRecommendedGears ();
			foreach (KeyValuePair<BowAttributeCode, BaseValue> attribute in recommendedGears) {
				BaseValue value = bow.GetAttributeValue (attribute.Key);
				if (attribute.Value.CompareTo (value) > 0) {
					return true;
				}
			}
			return false;

		}

		string BuildKeyForOnlineArenaEntered(string eventId)
		{
			return "Online_Arena_Entered_City_" + eventId;
		}

		/// <summary>
		/// Builds per-city keys: region 3 gives ".C3- Star" here, and ".C3- Challenge" and ".C3-
		/// Regular" from the two builders below. The loss keys in SetPropertyLossCounts extend the
		/// first two forms.
		/// </summary>
		string BuildKeyForTrophySeriesMixpanelProperty (Mission mission)
		{
			return ".C" + mission.Region.Number + "- Star";
		}

		string BuildKeyForHuntingSeriesMixpanelProperty (Mission mission)
		{
			return ".C" + mission.Region.Number + "- Challenge";
		}

		string BuildKeyForCKSMixpanelProperty (Mission mission)
		{
			return ".C" + mission.Region.Number + "- Regular";
		}

		void BuildKeyForIAPPack (IAPItem item)
		{
		}

		/// <summary>
		/// Facebook maps to the code "FB". Every other network gets an empty code, which leaves a
		/// dot and a space before the name, e.g. ". Gender".
		/// </summary>
		string BuildProfileDataKey (ISocialNetwork network, string baseName)
		{
			string networkCode = string.Empty;
			SocialNetworkType networkType = network.NetworkType;
			switch (networkType) {
			case SocialNetworkType.Facebook:
				networkCode = "FB";
				break;
			default:
				networkCode = string.Empty;
				break;
			}
			return string.Format (".{0} {1}", networkCode, baseName);
		}
	}
}
