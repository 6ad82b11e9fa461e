/*
 * Checks app-level behaviour: lifecycle events relayed through Messenger, looping music with a
 * mute that persists in the data folder, and how UIWindowNavigator and UIWindow.Show treat pushed
 * and popped windows. ThreeScreens is registered in EngineHost.Scenes so that Game.Launch can
 * build it and FindObjectOfType can fetch its panels.
 */
using System.Collections.Generic;
using Cynora.GUI.nGUI;
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class UISceneTests
    {
        // A test scene of three screens, built by the stand-in as UIScene's panels are.
        public class ThreeScreens : MonoBehaviour
        {
            public UIPanel panStart;
            public UIPanel panMainMenu;
            public UIPanel panIAP;
        }

        [Fact]
        public void PauseAndForegroundEventsReachTheirListenersOncePerChange()
        {
            Game.Launch(Game.NewDataFolder(), "UIScene");
            EngineHost.RunFor(0.1f);
            var heard = new List<string>();
            // The lambda captures the foreach variable, which C# 5 and later make fresh on each
            // pass, so each listener records its own event name.
            foreach (string name in new[] { "AppPausing", "AppPaused", "AppResuming", "AppResumed", "AppDidEnterBackground", "AppWillEnterForeground" })
                Messenger.AddListener(name, () => heard.Add(name));

            // The repeats are deliberate: pause(false) while already running and a second
            // pause(true) must add nothing, so the expected list holds each event exactly once.
            EngineHost.ApplicationPause(false);
            EngineHost.ApplicationPause(true);
            EngineHost.ApplicationPause(true);
            // Background and foreground notices arrive as UnitySendMessage calls to
            // AppStateManager, between the pause and the resume.
            EngineHost.UnitySendMessage("AppStateManager", "OnAppDidEnterBackground", "");
            EngineHost.UnitySendMessage("AppStateManager", "OnAppWillEnterForeground", "");
            EngineHost.ApplicationPause(false);

            Assert.Equal(new[] { "AppPausing", "AppPaused", "AppDidEnterBackground", "AppWillEnterForeground", "AppResuming", "AppResumed" }, heard);
        }

        [Fact]
        public void TheMusicLoopsUntilMutedAndTheSavedMuteKeepsItSilentAfterARestart()
        {
            string data = Game.NewDataFolder();
            Game.Launch(data, "UIScene");
            var theme = new AudioClip { name = "mainUIthemeClip" };
            AudioSource source = AudioManager.Instance.GetComponent<AudioSource>();

            AudioManager.Instance.PlayClip(theme, true);
            Assert.True(AudioManager.Instance.IsPlaying);
            Assert.Same(theme, source.clip);
            Assert.True(source.loop);

            // SetAudioState(true) mutes, which stops the looping clip at once.
            AudioManager.Instance.SetAudioState(true);
            Assert.False(AudioManager.Instance.IsPlaying);

            // Relaunching on the same data folder loads the saved mute, so a new PlayClip stays
            // silent.
            Game.Launch(data, "UIScene");
            AudioManager.Instance.PlayClip(theme, true);
            Assert.False(AudioManager.Instance.IsPlaying);
        }

        [Fact]
        public void ShowLeavesThePushedWindowAndAPoppedWindowIsNoLongerLeft()
        {
            EngineHost.Scenes["ThreeScreens"] = new[] { typeof(ThreeScreens) };
            Game.Launch(Game.NewDataFolder(), "ThreeScreens");
            var screens = Object.FindObjectOfType<ThreeScreens>();
            var play = new GameObject("Play");
            play.transform.parent = screens.panStart.transform;
            play.AddComponent<UIWindowNavigator>().window = screens.panMainMenu;
            // Panels in this scene start inactive until something shows them.
            Assert.False(screens.panStart.gameObject.activeSelf);

            UIWindow.Show(screens.panStart);
            // The navigator sits under panStart, and its OnClick shows panMainMenu and hides
            // panStart.
            play.SendMessage("OnClick");
            Assert.False(screens.panStart.gameObject.activeSelf);
            Assert.True(screens.panMainMenu.gameObject.activeSelf);

            UIWindow.PushWindow(screens.panMainMenu);
            UIWindow.Show(screens.panIAP);
            Assert.False(screens.panMainMenu.gameObject.activeSelf);
            Assert.True(screens.panIAP.gameObject.activeSelf);

            // The earlier Show hid the main menu, so it is reactivated by hand before the pop to
            // test whether the next Show still hides it.
            screens.panMainMenu.gameObject.SetActive(true);
            UIWindow.PopWindow(screens.panMainMenu);
            UIWindow.Show(screens.panIAP);
            Assert.True(screens.panMainMenu.gameObject.activeSelf);
        }
    }
}
