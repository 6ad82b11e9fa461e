/*
 * Drives UIScene through Game and EngineHost and checks what UIRootController does once loaded:
 * which panels it turns on, which clip AudioManager plays, when "AppReady" is broadcast, and how
 * CurrentActiveScreen follows UIWindow pushes and pops. Each test gets a fresh data folder from
 * OpenUIScene, which restarts the game and writes the tutorial pref before the scene loads, so the
 * root sees that state when it starts. The tests then advance frames with EngineHost.RunFor before
 * asserting.
 */
using Cynora.GUI.nGUI;
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class UIRootTests
    {
        // UIScene opened on a data folder where the tutorial is done (or, by default, still pending).
        private static UIRootController OpenUIScene(bool tutorialDone)
        {
            Game.Restart(Game.NewDataFolder());
            // Only the done case writes the pref, so the pending case relies on the fresh data
            // folder having no currentTutorial value.
            if (tutorialDone) PlayerPrefs.SetInt("currentTutorial", (int)TutorialState.Done);
            EngineHost.LoadFirstScene("UIScene");
            return Object.FindObjectOfType<UIRootController>();
        }

        [Fact]
        public void UISceneShowsTheStartScreenAndStatusBarPlaysTheThemeAndAnnouncesAppReadyOnceForGood()
        {
            UIRootController root = OpenUIScene(tutorialDone: true);
            // The listener is added before RunFor so that it counts the broadcast made while the
            // scene starts up.
            int heard = 0;
            Messenger.AddListener("AppReady", () => heard++);
            EngineHost.RunFor(0.5f);

            Assert.True(root.panStartScreen.gameObject.activeSelf && root.panStatusBarScreen.gameObject.activeSelf);
            Assert.False(root.panLoadingScreen.gameObject.activeSelf);
            Assert.True(AudioManager.Instance.IsPlaying);
            Assert.Same(root.mainUIthemeClip, AudioManager.Instance.GetComponent<AudioSource>().clip);
            Assert.Equal(1, heard);

            // A listener added after startup hears exactly one broadcast, the manual one, which
            // shows that loading AppInitializer did not broadcast AppReady again.
            int heardLater = 0;
            Messenger.AddListener("AppReady", () => heardLater++);
            EngineHost.LoadFirstScene("AppInitializer");
            Messenger.Broadcast("AppReady");
            Assert.Equal(1, heardLater);
            // Unity's overloaded == treats a destroyed object as null, so this checks that the
            // root outlived the AppInitializer load.
            Assert.True(root != null);
        }

        [Fact]
        public void WithTheTutorialPendingTheRootPreparesTheFirstRegionsTutorialMissionWithTheDefaultBow()
        {
            UIRootController root = OpenUIScene(tutorialDone: false);
            EngineHost.RunFor(0.1f);

            // With the tutorial pending, the recorded mission must be the next one in the first
            // region's tutorial series, and the default bow must be equipped.
            Mission mission = GameManager.Instance.lastMission;
            Assert.Same(RegionManager.Instance.GetFirstRegion().TutorialSeries, mission.Series);
            Assert.Equal(RegionManager.Instance.GetFirstRegion().TutorialSeries.GetNextMission().Id, mission.Id);
            Assert.Same(BowShop.Instance.DefaultBow, Loadout.Instance.CurrentBow);
            // The loading screen replaces the start and status bar screens that the done case
            // shows.
            Assert.True(root.panLoadingScreen.gameObject.activeSelf);
            Assert.False(root.panStartScreen.gameObject.activeSelf || root.panStatusBarScreen.gameObject.activeSelf);
        }

        [Fact]
        public void CurrentActiveScreenIsTheDeepestActiveScreenAsWindowsArePushedAndPopped()
        {
            UIRootController root = OpenUIScene(tutorialDone: true);
            EngineHost.RunFor(0.1f);
            // Depths 1, 2 and 3 fix the ordering, so CurrentActiveScreen should be the active
            // panel with the highest depth.
            root.panStartScreen.depth = 1;
            root.panMainMenuScreen.depth = 2;
            root.panShopScreen.depth = 3;
            Assert.Same(root.panStartScreen, root.CurrentActiveScreen);

            UIWindow.PushWindow(root.panStartScreen);
            UIWindow.Show(root.panMainMenuScreen);
            Assert.Same(root.panMainMenuScreen, root.CurrentActiveScreen);

            UIWindow.PushWindow(root.panMainMenuScreen);
            UIWindow.Show(root.panShopScreen);
            // Showing the shop while the main menu is pushed hides the main menu, leaving the shop
            // as the only active screen.
            Assert.False(root.panMainMenuScreen.gameObject.activeSelf);
            Assert.Same(root.panShopScreen, root.CurrentActiveScreen);

            // The shop is turned off by hand so that the main menu is the only active screen once
            // it is shown again.
            UIWindow.PopWindow(root.panMainMenuScreen);
            root.panShopScreen.gameObject.SetActive(false);
            UIWindow.Show(root.panMainMenuScreen);
            Assert.Same(root.panMainMenuScreen, root.CurrentActiveScreen);

            // Once popped, the main menu is no longer hidden by Show, so both stay active and the
            // shop wins by depth 3 over 2.
            UIWindow.Show(root.panShopScreen);
            Assert.True(root.panMainMenuScreen.gameObject.activeSelf);
            Assert.Same(root.panShopScreen, root.CurrentActiveScreen);
        }
    }
}
