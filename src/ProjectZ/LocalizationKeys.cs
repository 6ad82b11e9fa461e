/*
 * Holds the lookup keys passed to Localization.Get, for example LEVEL_KEY, which the upgrade
 * screen uses to build its level label.
 */
namespace Cynora.ProjectZ
{
    public class LocalizationKeys
    {
        /// <summary>
        /// The fields are static but neither const nor readonly, so any code can reassign them at
        /// runtime, and each lookup uses whatever value the field holds at that moment.
        /// </summary>
        public static string DISCOUNT_KEY = "DISCOUNT";
        public static string LOCATE_ZOMBIE_KEY = "Locate zombie";
        public static string LOCATE_ANOTHER_ZOMBIE_KEY = "LOCATE ANOTHER ZOMBIE";
        public static string QUEST_COMPLETED_KEY = "QUEST COMPLETED";
        public static string QUEST_FAILED_KEY = "QUEST FAILED";
        public static string MORE_FREE_KEY = "MORE FREE";
        public static string LEVEL_KEY = "LEVEL";
        public static string ARROWS_GET_KEY = "ARROWS_GET";
        public static string ZOMBIES_LEFT_KEY = "ZOMBIES_LEFT";
        public static string ZOMBIE_LEFT_KEY = "ZOMBIE_LEFT";
        public static string NEED_MORE_GOLD_KEY = "NEED_MORE_GOLD";
        public static string NEED_MORE_CASH_KEY = "NEED_MORE_CASH";
        public static string KATE_DAILOGUE_1_KEY = "KATE_DIALOGUE_1";
        public static string KATE_DAILOGUE_2_KEY = "KATE_DIALOGUE_2";
        public static string KATE_DAILOGUE_3_KEY = "KATE_DIALOGUE_3";
        public static string KATE_DAILOGUE_4_KEY = "KATE_DIALOGUE_4";
        public static string LOGIN_WITH_NETWORK_KEY = "LOGIN_WITH_NETWORK";
        public static string SHARE_CODE_TEXT_KEY = "SHARE_CODE_TEXT";
        public static string SHARE_GOLD_TEXT_KEY = "SHARE_GOLD_TEXT";
        public static string GENERAL_DIALOGUE_1_KEY = "GENERAL_DIALOGUE_1";
        public static string SCIENTIST_DIALOGUE_1_KEY = "SCIENTIST_DIALOGUE_1";
        /// <summary>
        /// Here the value differs from the field name, so search the localization data by the
        /// value, not by the name.
        /// </summary>
        public static string STAMINA_IS_FULL_KEY = "STAMINA_FULL_INST";
        public static string STAMINA_REFILL_INST_KEY = "STAMINA_REFILL_INST";
        public static string CITY_UNLOCK_INST_KEY = "CITY_UNLOCK_INST";
        public static string CITY_DOWNLOAD_INST_KEY = "CITY_DOWNLOAD_INST";
        public static string LOADING_KEY = "LOADING";
        public static string DOWNLOADING_UPDATE_KEY = "DOWNLOADING_UPDATE";
        /// <summary>
        /// Some values are English phrases with spaces and mixed case rather than upper-case
        /// identifiers. The value, not the field name, must match the entry in the localization
        /// data exactly.
        /// </summary>
        public static string CITY_UNLOCKED_KEY = "You've unlocked CITY";
        public static string RECOMMENDED_VALUE_KEY = "Recommended Value is";
        public static string UPGRADE_GEAR_KEY = "Upgrade Gear";
        public static string KAMCORD_VIDEO_TITLE_KEY = "KAMCORD_VIDEO_TITLE";
        public static string DOWNLOADING_CITY_INST_KEY = "DOWNLOADING_CITY_INST";
        public static string DOWNLOAD_SIZE_INST_KEY = "DOWNLOAD_SIZE_INST";
        public static string CITY_DOWNLOAD_KEY = "CITY_DOWNLOAD";
        public static string EARNED_GOLD_KEY = "EARNED_GOLD";
        public static string GEAR_ARRIVED_KEY = "GEAR_ARRIVED";
        public static string CONNECTING_TO_SERVER_KEY = "Connecting to server";
        public static string RECOMMENDED_BOW_INST_KEY = "Recommended bow instruction";
    }
}
