/*
 * Named Chartboost ad locations, each created from a fixed name when the class is first used.
 */
using ChartboostSDK;

namespace Cynora.ProjectZ
{
    public static class ChartboostLocations
    {
        public static CBLocation QuestOver = CBLocation.locationFromName("QuestOver");
        public static CBLocation MainMenuCrossPromotion = CBLocation.locationFromName("MainMenuCrossPromotion");
        public static CBLocation IAPStoreFreeGold = CBLocation.locationFromName("IAPStoreFreeGold");
        public static CBLocation BonusVideo = CBLocation.locationFromName("BonusVideo");
    }
}
