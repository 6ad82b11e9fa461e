/*
 * Holds string constants naming events, and the value sometimes differs from the identifier, as
 * with BOUGHT_GEAR_EVENT holding "Upgraded Bow" and MISSOIN_STARTED_EVENT holding "Quest Started".
 * Callers receive only the string value, so editing a value changes the name produced, while
 * renaming an identifier does not.
 */
namespace Cynora.ProjectZ
{
	public class MixpanelEvents {
		/// <summary>
		/// Because these are const, each value is compiled into every caller, so a changed value
		/// reaches callers only after they are rebuilt.
		/// </summary>
		public const string USER_REGISTERED_EVENT        = "User Registered";
		public const string SESSION_STARTED_EVENT        = "Session Started";
		public const string COMIC_SKIPPED_EVENT          = "Comic Skipped";
		public const string SESSION_ENDED_EVENT          = "Session Ended";
		public const string BOUGHT_IAP_EVENT             = "Bought IAP";
		public const string DID_NOT_BUY_IAP_EVENT        = "Did not buy IAP";
		public const string BOUGHT_GEAR_EVENT            = "Upgraded Bow";
		public const string CHALLENGE_ACCEPTED_EVENT     = "Challenge Accepted";
		/// <summary>
		/// BOUGHT_WAEPON_EVENT and BOUGHT_GEAR_EVENT are separate names, "Bought Bow" and "Upgraded
		/// Bow".
		/// </summary>
		public const string BOUGHT_WAEPON_EVENT          = "Bought Bow";
		public const string PURCHASED_AFTER_IAP_EVENT    = "First Purchase After IAP";
		public const string MISSOIN_STARTED_EVENT        = "Quest Started";
		public const string MISSION_ENDED_EVENT          = "Quest Ended";
		public const string OPTED_FOR_PUSH_NOTIFICATION_EVENT = "Opted For Push Notification";
		public const string CASH_SPENT_EVENT = "Cash Spent";
		public const string GOLD_SPENT_EVENT = "Gold Spent";
		public const string TUTORIAL_COMPLETED_EVENT = "Tutorial Completed";
		public const string ENERGY_EXHAUSTED_EVENT = "Energy Exhausted";
		public const string WATCHED_VIDEO_EVENT = "Watched Video";
		public const string POWERUP_USED_EVENT = "Powerup Used";
		public const string KAMCORD_VIDEO_SHARED_EVENT = "Kamcord Video Uploaded";
		public const string KAMCORD_VIDEO_WATCHED_EVENT = "Kamcord Video Watched";
		public const string STARTER_PACK_VISITED_EVENT = "Starter Pack Seen";

		/// <summary>
		/// Event names carry no leading dot, unlike the keys in MixpanelProperties, so a name such
		/// as "Cash Spent" stays distinct from the property ".Cash Spent".
		/// </summary>
		public const string PROMOCODE_GENERATED_CODE_EVENT = "Generated Promocode";
		public const string PROMOCODE_REDEEMED_CODE_EVENT = "Redeemed Code";
		public const string FREE_GOLD_RECEIVED_EVENT = "Free Gold Received";
		public const string PROMOCODE_REWARD_RECEIVED_EVENT = "Promocode Reward Received";

		public const string STORE_OPENED_EVENT = "Store Opened";

		public const string ASSET_BUNDLE_LOADED_PRE_EVENT = "Asset Bundles Loaded-Pre";
		public const string ASSET_BUNDLE_DOWNLOADED_EVENT = "Asset Bundles Downloaded";
		public const string ASSET_BUNDLE_LOADED_POST_EVENT = "Asset Bundles Loaded-Post";

        /// <summary>
        /// The two reward-claim values below, "Progress Reward Claimed" and "Event Reward Claimed",
        /// have no arena wording in the text itself.
        /// </summary>
        public const string ONLINE_ARENA_ENTERED_EVENT = "Online Arena Entered";
        public const string ONLINE_ARENA_QUEST_STARTED_EVENT = "Online Arena Quest Started";
        public const string ONLINE_ARENA_QUEST_ENDED_EVENT = "Online Arena Quest Ended";
        public const string ONLINE_ARENA_PROGRESS_REWARDS_CLAIMED_EVENT = "Progress Reward Claimed";
        public const string ONLINE_ARENA_EVENT_REWARDS_CLAIMED_EVENT = "Event Reward Claimed";
    }
}
