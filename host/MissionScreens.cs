// The host's table for the screens of a mission being played: the HUD with its powerup buttons,
// coarse controls, controls introduction, radar and off-screen zombie marks, the game-over screen
// with its parts (the outcome, the reward, the buttons, the music), the level-up, powerups,
// powerup reward and loading screens, and the session recorder in UIScene.
using System.Linq;
using UnityEngine;
using Cynora.ProjectZ;

namespace ProjectZ.Host
{
    public static partial class Program
    {
        // The phone's screen in pixels: the main camera's, and the zombie-info panel's size.
        private const int ScreenWidth = 1280, ScreenHeight = 720;

        private static void RegisterMissionScreens()
        {
            EngineHost.Scenes["UIScene"] = EngineHost.Scenes["UIScene"].Concat(new[] { typeof(QuestSessionRecorder) }).ToArray();
            EngineHost.FieldComponents[(typeof(UIRootController), "panHUDScreen")] = new[] { typeof(UIHUDScreenController), typeof(UIHUDPowerupsController) };
            EngineHost.FieldComponents[(typeof(UIHUDScreenController), "panZombieInfoHUD")] = new[] { typeof(UIZombieOffScreenIndicator) };
            EngineHost.FieldComponents[(typeof(UIHUDScreenController), "wdtCoarseControls")] = new[] { typeof(CoarseControls) };
            EngineHost.FieldComponents[(typeof(UIHUDPowerupsController), "radarObject")] = new[] { typeof(UIWidget), typeof(RadarController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panGameOverScreen")] = new[] { typeof(UIGameOverScreenBaseController), typeof(UIGameOverScreenAudioController) };
            EngineHost.FieldComponents[(typeof(UIGameOverScreenBaseController), "wdtMissionOutcome")] = new[] { typeof(UIGameOverScreenMissionOutcome) };
            EngineHost.FieldComponents[(typeof(UIGameOverScreenBaseController), "txrRewardBox")] = new[] { typeof(UIGameOverScreenRewardController) };
            EngineHost.FieldComponents[(typeof(UIGameOverScreenBaseController), "wdtButtons")] = new[] { typeof(UIGameOverScreenButtonsController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panLevelUpPopUpScreen")] = new[] { typeof(UILevelUpScreenController) };
            foreach (string field in new[] { "lbLevel", "lbGoldReward", "sprtGoldIcon", "sprtContinueButton" })
                EngineHost.FieldComponents[(typeof(UILevelUpScreenController), field)] = new[] { typeof(TweenPosition) };
            foreach (string field in new[] { "lbCurrentLevel", "lbYouHaveEarned" })
                EngineHost.FieldComponents[(typeof(UILevelUpScreenController), field)] = new[] { typeof(TweenAlpha) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panPowerupsScreen")] = new[] { typeof(UIPowerupsScreenBaseController) };
            EngineHost.FieldComponents[(typeof(UIPowerupsScreenBaseController), "wdtPopupTip")] = new[] { typeof(UIPowerupsScreenTipsController) };
            EngineHost.FieldComponents[(typeof(UIPowerupsScreenBaseController), "wdtPopupIAP")] = new[] { typeof(UIPowerupsScreenIAPController) };
            // A combo pack's icon, its texture and its count, one for each powerup type.
            foreach (string field in new[] { "wdtComboPackPowerupIcons", "txrComboPowerupsIcons", "lbComboPowerupsUnits" })
                EngineHost.FieldCounts[(typeof(UIPowerupsScreenIAPController), field)] = 3;
            EngineHost.FieldComponents[(typeof(UIRootController), "panPowerupRewardScreen")] = new[] { typeof(UIPowerupAwardScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panLoadingScreen")] = new[] { typeof(UILoadingScreenController) };
        }

        // The radar the powerup finds under the UI root by its tag, hidden until it is used, with
        // its gauge's width; the controls introduction's hints that its steps show and the
        // powerups screen's pop-ups (each shown with what it offers), hidden; the UI root by the
        // scene's name, with the HUD's zombie-info panel as its child (the screens that hide the
        // markers hold the same panel, and the off-screen marks' anchors sit at its corners), and
        // the 2D UI camera by its tag (the humans' markers look them up).
        private static void LinkMissionScreens(UIRootController root)
        {
            GameObject radar = root.panHUDScreen.GetComponent<UIHUDPowerupsController>().radarObject;
            radar.tag = Tags.Radar;
            radar.GetComponent<UIWidget>().width = 200;
            radar.SetActive(false);
            root.name = "UI Root (2D)";
            UIPanel zombieInfo = root.panHUDScreen.GetComponent<UIHUDScreenController>().panZombieInfoHUD;
            zombieInfo.transform.parent = root.transform;
            zombieInfo.name = "Panel - Zombie Info HUD";
            var outOfArrows = root.panRanOutOfArrowsScreen.GetComponent<UIRanOutOfArrowsController>();
            var powerups = root.panPowerupsScreen.GetComponent<UIPowerupsScreenBaseController>();
            powerups.wdtPopupIAP.gameObject.SetActive(false);
            powerups.wdtPopupTip.gameObject.SetActive(false);
            var powerupsIAP = powerups.wdtPopupIAP.GetComponent<UIPowerupsScreenIAPController>();
            UnityEngine.Object.DestroyImmediate(outOfArrows.panZombieInfoHUD.gameObject);
            UnityEngine.Object.DestroyImmediate(powerupsIAP.panZombieInfoHUD.gameObject);
            outOfArrows.panZombieInfoHUD = powerupsIAP.panZombieInfoHUD = zombieInfo;
            UIControlsIntroduction intro = root.panHUDScreen.GetComponent<UIHUDScreenController>().controlsIntroduction;
            foreach (UIWidget hint in new[] { intro.wdtLocateZombie, intro.wdtAimInst, intro.wdtShootInst })
                hint.gameObject.SetActive(false);
            var marks = zombieInfo.GetComponent<UIZombieOffScreenIndicator>();
            marks.topLeftAnchor.transform.localPosition = new Vector3(-ScreenWidth / 2f, ScreenHeight / 2f, 0f);
            marks.bottomRightAnchor.transform.localPosition = new Vector3(ScreenWidth / 2f, -ScreenHeight / 2f, 0f);
            NGUITools.AddChild(root.gameObject).AddComponent<Camera>().tag = Tags.UICamera2D;
        }
    }
}
