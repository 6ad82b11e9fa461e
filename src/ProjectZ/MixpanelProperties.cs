/*
 * Holds string constants used as property keys, and every value starts with a dot. All are const
 * strings except REGION_COMPLETED_PARAM, an array with one key per region selected by zero-based
 * index. Identifiers and values often differ in wording: REGION_PARAM holds ".City",
 * MISSION_NUMBER_PARAM holds ".Quest Number" and WEAPON_NAME_PARAM holds ".Bow Name". A search for
 * a key must therefore use its value.
 */
namespace Cynora.ProjectZ
{
	public class MixpanelProperties {
		/// <summary>
		/// This is static readonly because an array cannot be const; indexes 0 to 2 pick ".Region1
		/// Completed" to ".Region3 Completed", and an index of 3 or more throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static readonly string[] REGION_COMPLETED_PARAM     = new string[] { ".Region1 Completed", ".Region2 Completed", ".Region3 Completed" }; 
		/// <summary>
		/// LAST_SCREEN_VISTED_PARAM holds ".Last Screen", and TUTORIAL_COMPLETED_PARAM matches the
		/// event name TUTORIAL_COMPLETED_EVENT apart from its leading dot.
		/// </summary>
		public const string FIRST_PLAYED_ON_PARAM                  = ".First Played On";
		public const string IAP_TYPE_PARAM                         = ".IAP Type";
		public const string IS_IAP_PROMPTED_PARAM                  = ".Is IAP Prompted";
		public const string LAST_SCREEN_VISTED_PARAM               = ".Last Screen";
		public const string TUTORIAL_COMPLETED_PARAM               = ".Tutorial Completed";
		public const string TOTAL_REVENUE_PARAM                    = ".Total Revenue";
		public const string IS_GEAR_RECOMMENDED_PARAM              = ".Is Recommended";
		public const string GEAR_NAME_PARAM                        = ".Gear Name";
		/// <summary>
		/// REGION_PARAM and REGION_PROGRESSION_PARAM use "City" in their values, as do
		/// HIGHEST_PLAYED_REGION_PARAM and CITY_NUMBER_PARAM further down.
		/// </summary>
		public const string REGION_PARAM                           = ".City";
		public const string SERIES_TYPE_PARAM                      = ".Series";
		/// <summary>
		/// MISSION_NUMBER_PARAM and MISSION_TYPE_PARAM carry "Quest" in their values, while
		/// MISSION_FAILURE_REASON_PARAM, MISSION_GROUP_ID_PARAM and MISSION_SUCCESS_PARAM do not.
		/// </summary>
		public const string MISSION_NUMBER_PARAM                   = ".Quest Number";
		public const string MISSION_TYPE_PARAM                     = ".Quest Type";
		public const string MISSION_FAILURE_REASON_PARAM           = ".Failure Reason";
		public const string ATTRIBUTES_PARAM                       = ".Attributes";
		public const string MISSION_GROUP_ID_PARAM                 = ".Group Id";
		public const string REGION_PROGRESSION_PARAM               = ".City Progression";
		public const string WEAPON_NAME_PARAM                      = ".Bow Name";
		public const string WEAPON_COMPONENT_LEVEL_PARAM           = ".Component Level";
		/// <summary>
		/// FIRST_PURCHASE_AFTER_IAP_PARAM holds only ".Purchase", a shorter value than its
		/// identifier.
		/// </summary>
		public const string FIRST_PURCHASE_AFTER_IAP_PARAM         = ".Purchase";
		public const string MISSION_SUCCESS_PARAM                  = ".Success";
		public const string CHALLENGE_ACCEPTED_PARAM               = ".Challenge Accepted";
		/// <summary>
		/// The most-used and current bow keys form matching triples of name, use count and upgrade
		/// percentage, differing only in the word in parentheses.
		/// </summary>
		public const string MOST_USED_BOW_PARAM                    = ".Bow (Most Used)";
		public const string MOST_USED_BOW_USE_COUNT_PARAM          = ".Bow (Most Used) Use Count";
		public const string MOST_USED_BOW_UPGRADE_PERCENTAGE_PARAM = ".Bow (Most Used) Upgrade %";
		public const string CURRENT_BOW_PARAM                      = ".Bow (Current)";
		public const string CURRENT_BOW_USE_COUNT_PARAM            = ".Bow (Current) Use Count";
		public const string CURRENT_BOW_UPGRADE_PERCENTAGE_PARAM   = ".Bow (Current) Upgrade %";

		/// <summary>
		/// MONEY_SPENT_ON_OTHER_PARAM holds "combos" in its value, not "other".
		/// </summary>
		public const string MONEY_SPENT_ON_CASH_PARAM     = ".IAP - Money spent on cash";
		public const string MONEY_SPENT_ON_GOLD_PARAM     = ".IAP - Money spent on gold";
		public const string MONEY_SPENT_ON_OTHER_PARAM    = ".IAP - Money spent on combos";
		public const string MONEY_SPENT_ON_POWERUPS_PARAM = ".IAP - Money spent on powerups";

		/// <summary>
		/// Wallet keys share the ".Wallet - " prefix, so GOLD_SPENT_PARAM and CASH_SPENT_PARAM
		/// differ from VIRTUAL_ITEM_GOLD_SPENT_PARAM and VIRTUAL_ITEM_CASH_SPENT_PARAM below, whose
		/// values lack that prefix.
		/// </summary>
		public const string GOLD_EARNED_PARAM           = ".Wallet - Gold Earned";
		public const string GOLD_VIDEO_EARNED_PARAM     = ".Wallet - Gold(Video) Earned";
		public const string CASH_EARNED_PARAM           = ".Wallet - Cash Earned";
		public const string GOLD_SPENT_PARAM            = ".Wallet - Gold Spent";
		public const string CASH_SPENT_PARAM            = ".Wallet - Cash Spent";
		public const string GOLD_PURCHASED_PARAM        = ".Wallet - Gold Purchased";
		public const string CASH_PURCHASED_PARAM        = ".Wallet - Cash Purchased";
		public const string USER_WALLET_CASH_PARAM      = ".Wallet - Cash Current State"; 
		public const string USER_WALLET_GOLD_PARAM      = ".Wallet - Gold Current State";
		public const string INITIAL_CASH_DEPOSITED_PARAM = ".Wallet - Initial Cash Deposited";
		public const string INITIAL_GOLD_DEPOSITED_PARAM = ".Wallet - Initial Gold Deposited";

		public const string VIRTUAL_ITEM_PARAM         = ".Virtual Item";
		/// <summary>
		/// These two values, ".Gold Spent" and ".Cash Spent", match the event names
		/// GOLD_SPENT_EVENT and CASH_SPENT_EVENT apart from the leading dot.
		/// </summary>
		public const string VIRTUAL_ITEM_GOLD_SPENT_PARAM = ".Gold Spent";
		public const string VIRTUAL_ITEM_CASH_SPENT_PARAM = ".Cash Spent";
		public const string CURRENCY_USED_PARAM = ".Currency Used";
		public const string RADAR_POWERUP_PURCHASED_PARAM = ".Radar Purchased";
		/// <summary>
		/// FATAL and BULLET_TIME identifiers hold "Kill Shot" and "Slow Time" in their values; the
		/// purchased, used and inventory-count groups all follow this mapping.
		/// </summary>
		public const string FATAL_POWERUP_PURCHASED_PARAM = ".Kill Shot Purchased";
		public const string BULLET_TIME_POWERUP_PURCHASED_PARAM = ".Slow Time Purchased";

		public const string POWERUPS_USED_PARAM = ".Powerups Used";
		public const string RADAR_POWERUP_USED_PARAM = ".Radar Used";
		public const string FATAL_POWERUP_USED_PARAM = ".Kill Shot Used";
		public const string BULLET_TIME_POWERUP_USED_PARAM = ".Slow Time Used";

		public const string RADAR_POWERUP_CURRENT_COUNT_PARAM = ".Radar Inventory Count";
		public const string FATAL_POWERUP_CURRENT_COUNT_PARAM = ".Kill Shot Inventory Count";
		public const string BULLET_TIME_POWERUP_CURRENT_COUNT_PARAM = ".Slow Time Inventory Count";
		public const string POWERUP_PACK_TYPE_PARAM = ".Powerup Type";

		public const string HIGHEST_PLAYED_REGION_PARAM = ".Highest Played City";
		public const string HIGHEST_PLAYED_MISSION_PARAM = ".Highest Played Quest";

		public const string OPTED_FOR_PUSH_NOTIFICATION_PARAM = ".Opted For Push Notification";

		public const string PAID_USER_PARAM = ".Paid User";
		public const string USER_LEVEL_PARAM = ".User Level";
		public const string ENERGY_LEFT_PARAM = ".Energy Left";
		public const string UPGRADE_IMPORTING_PARAM = ".Upgrade Importing"; 

		/// <summary>
		/// The unit keys use the value wording in their identifiers, KILL_SHOT and SLOW_TIME,
		/// rather than FATAL and BULLET_TIME.
		/// </summary>
		public const string CASH_UNITS_PARAM            = ".Cash Units";
		public const string GOLD_UNITS_PARAM            = ".Gold Units";
		public const string RADAR_UNITS_PARAM           = ".Radar Units";
		public const string KILL_SHOT_UNITS_PARAM       = ".Kill Shot Units";
		public const string SLOW_TIME_UNITS_PARAM       = ".Slow Time Units";
		/// <summary>
		/// IAP_PRICE_PARAM holds ".Amount Spent", which is a different key from every
		/// MONEY_SPENT_ON value above.
		/// </summary>
		public const string IAP_PRICE_PARAM             = ".Amount Spent";
		public const string DEVICE_TOKEN_PARAM          = ".Device Token";

		public const string TUTORIAL_ARROWS_USED_PARAM = ".Arrows Used";

		public const string IS_ELIGIBLE_FOR_NEXT_QUEST_PARAM = ".Eligible For Next Quest";
		public const string FULL_ENERGY_REFILLED_PARAM = ".Full energy refills";
		public const string WATCHED_VIDEO_PARAM = ".Watched Video Ad";
		public const string ORIGINAL_APP_VERSION_PARAM = ".App Version";
		public const string KAMCORD_VIDEO_SHARED_NETWORK_NAME_PARAM = ".Network Name";
		public const string ARROW_REFILLS_PARAM = ".Arrow Refills";

		public const string PROMOCODE_GENERATED_PARAM = ".PC - Promocode";
		public const string PROMOCODE_REDEEM_CODE_PARAM = ".PC - Redeemed Code";
		public const string PROMOCODE_FREE_GOLD_PARAM = ".PC - Free Gold";
		/// <summary>
		/// Promocode keys share the ".PC - " prefix.
		/// </summary>
		public const string PROMOCODE_REWARD_RECEIVED_COUNT_PARAM = ".PC - Reward Recieved Count";

		public const string GOLD_RECEIVED_SOURCE_PARAM = ".Gold Source";
		public const string VIDEO_AD_NETWORK_PARAM = ".Ad Network";

		public const string CITY_NUMBER_PARAM = ".City Number";
		public const string SESSIONS_PARAM = ".Sessions";
		public const string DEVICE_EMAIL_ID = ".Device EmailId";

		/// <summary>
		/// Online arena values carry no shared prefix. So ONLINE_ARENA_EVENT_TROPHIES_PARAM
		/// ".Trophies" and ONLINE_TROPHIES_PARAM ".Online Trophies" are distinct keys.
		/// ONLINE_ARENA_POWERUPS_USED_PARAM ".Online Powerups" and POWERUPS_USED_PARAM ".Powerups
		/// Used" are distinct keys as well.
		/// </summary>
		public const string ONLINE_ARENA_EVENTS_PLAYED_PARAM = ".Online Events";
		public const string ONLINE_ARENA_TIER_PARAM = ".Tier";
		public const string ONLINE_ARENA_FIRST_EVENT_PLAYED_PARAM = ".First event played";
		public const string ONLINE_ARENA_LAST_EVENT_PLAYED_PARAM = ".Last event played";
		public const string ONLINE_ARENA_QUESTS_PLAYED_PARAM = ".Online quests played";
        public const string ONLINE_ARENA_QUESTS_WON_PARAM = ".Online quests won";
        public const string ONLINE_ARENA_QUESTS_LOST_PARAM = ".Online quests lost";
        /// <summary>
        /// One key per online city, numbered 1 to 3 like the entries of REGION_COMPLETED_PARAM.
        /// </summary>
        public const string ONLINE_ARENA_ONLINE_CITY_1_PARAM = ".Online City 1";
        public const string ONLINE_ARENA_ONLINE_CITY_2_PARAM = ".Online City 2";
        public const string ONLINE_ARENA_ONLINE_CITY_3_PARAM = ".Online City 3";
        public const string ONLINE_ARENA_EVENT_TROPHIES_PARAM = ".Trophies";
        public const string ONLINE_ARENA_PROGRESS_REWARDS_PARAM = ".Progress rewards";
        public const string ONLINE_ARENA_EVENT_REWARDS_PARAM = ".Event rewards";
        public const string ONLINE_ARENA_POWERUPS_USED_PARAM = ".Online Powerups";
        /// <summary>
        /// ONLINE_ARENA_USER_HIGHEST_TIER_PARAM ".Highest Tier" is a separate key from
        /// ONLINE_ARENA_TIER_PARAM ".Tier".
        /// </summary>
        public const string ONLINE_ARENA_USER_HIGHEST_TIER_PARAM = ".Highest Tier";

        public const string ONLINE_TROPHIES_PARAM = ".Online Trophies";
    }
}
