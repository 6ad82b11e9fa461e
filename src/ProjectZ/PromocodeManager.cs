/*
 * Keeps the player's referral promocode, its redeemed flag and the first social-network user id in
 * the persistent store, and drives PromocodeProvider with them. Start sets up the provider and
 * loads the stored state. Once a user id is stored, Start asks for pending rewards, and also asks
 * for a promocode if none is saved yet. Provider callbacks write their results back to the store,
 * refresh the cached userIds and promocodes, credit gold to the Wallet, show alerts, and raise the
 * three availability events or Messenger broadcasts. A profile fetch supplies the user id the
 * first time, which unlocks the promocode and redeem-status queries. An app resume repeats the
 * reward and gift requests.
 */
using UnityEngine;
using Cynora.Promocode;
using Cynora.Persistence;
using System;
using System.Collections;
using System.Collections.Generic;
using Cynora.Utils;
using Cynora.Behaviours;
using Cynora.GUI.AlertView;
using Cynora.Social;

namespace Cynora.ProjectZ {
	public class PromocodeManager : UnityPersistentSingleton<PromocodeManager> {
		private const string GAME_ID_KEY = "DAU";
		/// <summary>
		/// Base of the store keys. BuildKeyForPromocode appends a dot and the enum name, giving
		/// PromocodeManager.Promocode.ReferralUsers for the referral type.
		/// </summary>
		private const string PROMOCODE_KEY = "PromocodeManager.Promocode";
		private const string PROMOCODE_REDEEMED_KEY = "PromocodeManager.Redeemed";

		/// <summary>
		/// Store key for the first social-network user id seen. SetSocialNetworkId writes it only
		/// while it is absent, so later ids never replace it.
		/// </summary>
		private const string FIRST_SOCIAL_NETWORK_LOGIN_ID_KEY = "PromocodeManage.FirstFacebookLoginKey";

		private IPersistentStore persistentStore;

		/// <summary>
		/// User ids sent with every provider request. SetUserIds fills it from the store by
		/// inserting at the front.
		/// </summary>
		private List<string> userIds = new List<string>();

		/// <summary>
		/// Promocodes cached by the integer value of PromocodeType. Only ReferralUsers is filled,
		/// by SetPromocodes.
		/// </summary>
		private Dictionary<int, string> promocodes = new Dictionary<int, string>();

		public event Action<PromocodeManager> PromocodeAvalaible;
		public event Action<PromocodeManager> UserIdAvailable;
		public event Action<PromocodeManager> PromocodeRedeemedInfoAvailable;

		/// <summary>
		/// These properties read the store directly rather than the caches, so they need
		/// persistentStore, which Start assigns.
		/// </summary>
		public bool IsPromocodeAvalaible
		{
			get
			{
				return persistentStore.HasKey (BuildKeyForPromocode (PromocodeType.ReferralUsers));
			}
		}

		public bool IsUserIdAvailable {
			get {
				return persistentStore.HasKey (FIRST_SOCIAL_NETWORK_LOGIN_ID_KEY);
			}
		}

		public bool IsPromocodeRedeemedInfoAvailable {
			get {
				return persistentStore.HasKey (BuildKeyForPromocodeRedeemed (PromocodeType.ReferralUsers));
			}
		}


		public string Promocode
		{
			get
			{
				return persistentStore.GetString (BuildKeyForPromocode(PromocodeType.ReferralUsers), string.Empty);
			}
		}

		public bool IsPromocodeRedeemed {
			get {
				return persistentStore.GetBool (BuildKeyForPromocodeRedeemed(PromocodeType.ReferralUsers), false);
			}
		}

		/// <summary>
		/// Gold amounts taken from the server's gift list. Both stay 0 until OnGiftsReceived calls
		/// SetGiftValues.
		/// </summary>
		public uint ShareGoldReward { get; private set; }

		public uint RedeemGoldReward { get; private set; }

		public List<string> GetUserIds() {
			return userIds;
		}

		/// <summary>
		/// Throws KeyNotFoundException for a type that SetPromocodes has not filled, so callers
		/// should check IsPromocodeAvalaible first.
		/// </summary>
		public string GetPromocode(PromocodeType promocodeType) {
			return promocodes [(int)promocodeType];
		}

		/// <summary>
		/// The provider is set up before any use of PromocodeProvider.Instance, and the store is
		/// fetched before the availability properties below read it.
		/// </summary>
		private void Start ()
		{
			InitPromocodeWithGame ();
			persistentStore = PersistentStoreFactory.GetPersistentStore ();
			RegisterForCallbacks ();
			PromocodeProvider.Instance.GetGifts ();

			// Without a stored user id there is nothing to query with. The id arrives later
			// through OnNetworkProfileFetchSucceeded.
			if (IsUserIdAvailable) {
				SetUserIds ();
				PromocodeProvider.Instance.GetPendingRewards (userIds);

				if (!IsPromocodeAvalaible) {
					PromocodeProvider.Instance.QueryPromocode (userIds, PromocodeType.ReferralUsers);
				}
			}

			// Fills the cache from a promocode saved in an earlier run. A query answered later
			// fills it through OnQueryPromocodeSucceeded instead.
			if (IsPromocodeAvalaible) {
				SetPromocodes ();
			}
		}

		private void InitPromocodeWithGame() {
			// Debug builds map to the BuildType value 1 and all other builds to 0. The base URL
			// comes from the promocodeBaseURL config entry, and the as cast gives null if that
			// entry is not a string.
			BuildType buildType = (BuildType)(AppInfo.Instance.IsDebug ? 1 : 0);
			string prodUrl = GeneralConfig.Instance.Config["promocodeBaseURL"] as string;

			PromocodeProvider.InitWithGame(GAME_ID_KEY, buildType, prodUrl);
		}

		/// <summary>
		/// Connects the Messenger app and social events and the provider's result events to the
		/// handlers below. Start calls it once.
		/// </summary>
		private void RegisterForCallbacks ()
		{
			Messenger.AddListener<SocialNetworkLoginEventArgs> ("SocialNetworkLogInSucceeded", OnSocialLogInSucceeded);
			Messenger.AddListener<UnityEngine.SocialPlatforms.ISocialPlatform> ("SocialGamingNetworkLogInSucceeded", OnSocialLogInSucceeded);
			Messenger.AddListener ("AppResumed", OnAppResumed);
			Messenger.AddListener ("AppPaused", OnAppPaused);
			Messenger.AddListener<UserProfileFetchEventArgs>("SocialNetworkUserProfileFetchSucceeded", OnNetworkProfileFetchSucceeded);
			PromocodeProvider.Instance.PromocodeQuerySucceeded += OnQueryPromocodeSucceeded;
			PromocodeProvider.Instance.PromocodeQueryFailed += OnQueryRomocodeFailed;
			PromocodeProvider.Instance.RedeemStatusSucceeded += OnRedeemStatusSucceeded;
			PromocodeProvider.Instance.RedeemSucceeded += OnRedeemSucceeded;
			PromocodeProvider.Instance.RewardSucceeded += OnRewardSucceeded;
			PromocodeProvider.Instance.GiftsFetchSucceeded += OnGiftsReceived;
		}

		private void SetUserIds() {
			string firstUserId = persistentStore.GetString (FIRST_SOCIAL_NETWORK_LOGIN_ID_KEY, string.Empty);
			// Inserting at index 0 puts the first-login id ahead of any ids already in the list.
			userIds.Insert(0, firstUserId);
		}

		private void SetPromocodes() {
			promocodes [(int)PromocodeType.ReferralUsers] = persistentStore.GetString(BuildKeyForPromocode(PromocodeType.ReferralUsers), string.Empty);
		}

		/// <summary>
		/// The defaults of 10 and 3 apply only when the method is called without arguments.
		/// OnGiftsReceived always passes both.
		/// </summary>
		private void SetGiftValues(uint shareGoldReward = 10, uint redeemGoldReward = 3) {
			ShareGoldReward = shareGoldReward;
			RedeemGoldReward = redeemGoldReward;
		}

		private void OnSocialLogInSucceeded(SocialNetworkLoginEventArgs e) {

		}

		private void OnSocialLogInSucceeded(UnityEngine.SocialPlatforms.ISocialPlatform user) {
			Debug.Log ("Social Network Login Succeeded:" + user.localUser.id);
		}

		private void OnNetworkProfileFetchSucceeded(UserProfileFetchEventArgs e) {
			Debug.Log ("OnNetworkProfileFetchSucceeded");
			// Every profile fetch is passed on as a GPlus id.
			SetSocialNetworkId (e.Profile.UserId, SocialNetworkType.GPlus);
		}

		/// <summary>
		/// Stores the id only on the first login and raises UserIdAvailable only then. The
		/// promocode and redeem-status queries run on every call until their results are stored, so
		/// a later login retries whichever is still missing.
		/// </summary>
		private void SetSocialNetworkId(string userId, SocialNetworkType networkType) {
			if (!persistentStore.HasKey (FIRST_SOCIAL_NETWORK_LOGIN_ID_KEY)) {
				Debug.Log ("Set GPlus userIds");
				persistentStore.SetString (FIRST_SOCIAL_NETWORK_LOGIN_ID_KEY, userId);
				persistentStore.Save ();
				SetUserIds ();
				RaiseUserIdAvailable ();
			}

			if (!persistentStore.HasKey (BuildKeyForPromocode (PromocodeType.ReferralUsers))) {
				PromocodeProvider.Instance.QueryPromocode (userIds, PromocodeType.ReferralUsers);
			}

			if (!persistentStore.HasKey (BuildKeyForPromocodeRedeemed (PromocodeType.ReferralUsers))) {

				PromocodeProvider.Instance.GetRedeemStatus (userIds);
			}
		}
		
		/// <summary>
		/// Replies without a promocode field are ignored. Otherwise the code is saved first,
		/// because SetPromocodes reads it back from the store into the cache, and only then are
		/// listeners told.
		/// </summary>
		private void OnQueryPromocodeSucceeded(List<string> userIds, Hashtable promocodeData) {
			if (promocodeData.ContainsKey((object)"promocode")) {
				string promocode = promocodeData[(object)"promocode"] as string;
				persistentStore.SetString (BuildKeyForPromocode (PromocodeType.ReferralUsers), promocode);
				persistentStore.Save();
				SetPromocodes ();
				RaisePromocodeAvailable ();
				Messenger.Broadcast<string> ("GeneratedPromocode", promocode);
			}
		}

		/// <summary>
		/// The server's error message is used as a localization key for the alert text.
		/// </summary>
		private void OnQueryRomocodeFailed(List<string> userIds, string errorMessage) {
			UnityPersistentSingleton<AlertView>.Instance.Init (Localization.Get(errorMessage), null, Localization.Get("Cancel"));
		}

		/// <summary>
		/// Each gift may carry a rewards list. Each entry credits rewardCount times the gift's gold
		/// (3 rewards of a 5-gold gift deposit 15), and each entry gets its own alert and
		/// PromocodeRedeemed broadcast.
		/// </summary>
		private void OnRewardSucceeded(List<string> userIds, ArrayList gifts) {
			foreach (Hashtable gift in gifts) {
				if (gift.ContainsKey ("rewards")) {
					ArrayList rewards = gift ["rewards"] as ArrayList;
					foreach (Hashtable rewardAndGift in rewards) {
						Hashtable reward = rewardAndGift ["reward"] as Hashtable;
						uint rewardCount = Convert.ToUInt32(reward ["rewardCount"]);
						Hashtable giftData = reward ["gift"] as Hashtable;
						uint gold = Convert.ToUInt32(giftData ["gold"]);
						uint earnedGold = rewardCount * gold;
						Wallet.Instance.DepositGold(earnedGold, false);
						string earnedGoldMessage = string.Format(Localization.Get(LocalizationKeys.EARNED_GOLD_KEY), earnedGold);
						UnityPersistentSingleton<AlertView>.Instance.Init (earnedGoldMessage, (AlertView.OnButtonClick)null, Localization.Get("Claim Reward"));

						Messenger.Broadcast ("PromocodeRedeemed", rewardCount, gold);
					}
				}
			}
		}

		/// <summary>
		/// Only entries whose promocodeType equals ReferralUsers are stored, and the event is
		/// raised once for each such entry.
		/// </summary>
		private void OnRedeemStatusSucceeded(List<string> userIds, ArrayList redeemStatus) {
			foreach (Hashtable data in redeemStatus) {
				int promocodeType = Convert.ToInt32 (data ["promocodeType"]);
				if (promocodeType == (int)PromocodeType.ReferralUsers) {
					bool isRedeemed = Convert.ToBoolean (data ["isRedeemed"]);
					persistentStore.SetBool (BuildKeyForPromocodeRedeemed (PromocodeType.ReferralUsers), isRedeemed);
					RaisePromocodeRedeemInfoAvailable ();
				}
			}
		}
		
		/// <summary>
		/// Credits the gift's gold, shows the alert, marks the referral promocode as redeemed, then
		/// broadcasts the redeemed code and the amount.
		/// </summary>
		private void OnRedeemSucceeded(List<string> userIds, Hashtable data) {
			Hashtable gift = data ["gift"] as Hashtable;
			uint gold = Convert.ToUInt32(gift ["gold"]);
			string redeemedPromocode = data ["promocode"] as string;
			Wallet.Instance.DepositGold(gold, false);
			string earnedGoldMessage = string.Format(Localization.Get(LocalizationKeys.EARNED_GOLD_KEY), gold);
			UnityPersistentSingleton<AlertView>.Instance.Init (earnedGoldMessage, (AlertView.OnButtonClick)null, Localization.Get("Claim Reward"));
			persistentStore.SetBool (BuildKeyForPromocodeRedeemed (PromocodeType.ReferralUsers), true);
			Messenger.Broadcast ("RedeemedPromocode", redeemedPromocode, gold);
		}
				
		/// <summary>
		/// When several entries carry a gift, the amounts from the last one are the ones kept.
		/// </summary>
		private void OnGiftsReceived(ArrayList gifts) {
			foreach(Hashtable giftData in gifts) {
				if (giftData.Contains("gift")) {
					Hashtable gift = giftData["gift"] as Hashtable;
					Hashtable sharingUserGift = gift["sharingUser"] as Hashtable;
					uint sharingGold = Convert.ToUInt32(sharingUserGift["gold"]);
					Hashtable redeemingUserGift = gift["redeemingUser"] as Hashtable;
					uint redeemingGold = Convert.ToUInt32(redeemingUserGift["gold"]);
					SetGiftValues(sharingGold, redeemingGold);
				}
			}
		}

		private void OnAppPaused ()
		{
		}

		/// <summary>
		/// Rewards need a user id but gifts do not, so gifts are refreshed on every resume.
		/// </summary>
		private void OnAppResumed ()
		{
			Debug.Log ("OnAppResumed");
			if (IsUserIdAvailable) {
				PromocodeProvider.Instance.GetPendingRewards (userIds);
			}

			PromocodeProvider.Instance.GetGifts ();
		}

		private void RaisePromocodeAvailable ()
		{
			DelegateUtils.SafeInvokeHandlers (PromocodeAvalaible, new object[] { this });
		}

		private void RaiseUserIdAvailable() {
			DelegateUtils.SafeInvokeHandlers(UserIdAvailable, new object[] {this});
		}

		private void RaisePromocodeRedeemInfoAvailable() {
			DelegateUtils.SafeInvokeHandlers(PromocodeRedeemedInfoAvailable, new object[] {this});
		}

		/// <summary>
		/// Adding a char to a string appends that character, so the result is the base key, a dot
		/// and the enum name.
		/// </summary>
		private string BuildKeyForPromocode(PromocodeType promocodeType) {
			return PROMOCODE_KEY + '.' + promocodeType.ToString ();
		}

		private string BuildKeyForPromocodeRedeemed(PromocodeType promocodeType) {
			return PROMOCODE_REDEEMED_KEY + '.' + promocodeType.ToString ();
		}
	}
}
