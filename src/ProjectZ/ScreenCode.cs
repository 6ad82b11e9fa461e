/*
 * A fixed set of screen objects, each pairing a code id with a readable name. Every static
 * instance registers itself in a shared list as it is constructed, and GetScreen searches that
 * list by id, so lookups work once the class's static fields have been initialized.
 */
using System.Collections.Generic;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// The screens named in analytics ("ScreenEnabled"/"ScreenDisabled" carry FriendlyName) and in
    /// notification data (which carries Id, read back with GetScreen).
    /// </summary>
    public class ScreenCode
    {
        /// <summary>
        /// Must stay declared above the screen fields: static initializers run in textual order,
        /// and each constructor adds to this list, so if it were declared later it would still be
        /// null then.
        /// </summary>
        private static readonly List<ScreenCode> screens = new List<ScreenCode>();

        public static readonly ScreenCode StartScreen = new ScreenCode("StartScreen", "Start Screen");
        public static readonly ScreenCode MainMenuScreen = new ScreenCode("MainMenuScreen", "Main Menu Screen");
        public static readonly ScreenCode LevelSelectionScreen = new ScreenCode("LevelSelectionScreen", "Level Selection Screen");
        public static readonly ScreenCode BeginMissionScreen = new ScreenCode("BeginMissionScreen", "Begin Mission Screen");
        public static readonly ScreenCode HUDScreen = new ScreenCode("HUDScreen", "HUD Screen");
        public static readonly ScreenCode GamePauseScreen = new ScreenCode("GamePauseScreen", "Game Pause Screen");
        public static readonly ScreenCode GameOverScreen = new ScreenCode("GameOverScreen", "Game Over Screen");
        public static readonly ScreenCode LoadingScreen = new ScreenCode("LoadingScreen", "Loading Screen");
        public static readonly ScreenCode IAPScreen = new ScreenCode("IAPScreen", "IAP Screen");
        public static readonly ScreenCode EnergyRefillScreen = new ScreenCode("EnergyRefillScreen", "Energy Refill Screen");
        public static readonly ScreenCode StarterPackScreen = new ScreenCode("StarterPackScreen", "Starter Pack Screen");
        public static readonly ScreenCode BowShopScreen = new ScreenCode("BowShopScreen", "Bow Shop Screen");
        public static readonly ScreenCode UpgradeScreen = new ScreenCode("UpgradeScreen", "Upgrade Screen");

        /// <summary>
        /// Private, so the thirteen fields above are the only instances and the list holds exactly
        /// them.
        /// </summary>
        private ScreenCode(string id, string friendlyName)
        {
            Id = id;
            FriendlyName = friendlyName;
            screens.Add(this);
        }

        public string Id { get; private set; }

        public string FriendlyName { get; private set; }

        /// <summary>
        /// The screen with this id, or null for an unknown id.
        /// </summary>
        public static ScreenCode GetScreen(string id)
        {
            // Linear search with ordinal, case-sensitive string equality; for example "hudscreen"
            // returns null.
            return screens.Find(screen => screen.Id == id);
        }
    }
}
