// The host's table for the screens of a mission being played: the HUD with its
// powerup buttons, radar and off-screen zombie marks, the game-over screen with its parts (the
// outcome, the reward, the buttons, the music), the level-up, powerups, powerup reward and loading
// screens, and the session recorder in UIScene.
using System.Linq;
using UnityEngine;
using Cynora.ProjectZ;

namespace ProjectZ.Host
{
    public static partial class Program
    {
        private static void RegisterMissionScreens()
        {
            EngineHost.Scenes["UIScene"] = EngineHost.Scenes["UIScene"].Concat(new[] { typeof(QuestSessionRecorder) }).ToArray();
            EngineHost.FieldComponents[(typeof(UIRootController), "panHUDScreen")] = new[] { typeof(UIHUDScreenController), typeof(UIHUDPowerupsController) };
            EngineHost.FieldComponents[(typeof(UIHUDScreenController), "panZombieInfoHUD")] = new[] { typeof(UIZombieOffScreenIndicator) };
            EngineHost.FieldComponents[(typeof(UIHUDPowerupsController), "radarObject")] = new[] { typeof(RadarController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panGameOverScreen")] = new[] { typeof(UIGameOverScreenBaseController), typeof(UIGameOverScreenAudioController) };
            EngineHost.FieldComponents[(typeof(UIGameOverScreenBaseController), "wdtMissionOutcome")] = new[] { typeof(UIGameOverScreenMissionOutcome) };
            EngineHost.FieldComponents[(typeof(UIGameOverScreenBaseController), "txrRewardBox")] = new[] { typeof(UIGameOverScreenRewardController) };
            EngineHost.FieldComponents[(typeof(UIGameOverScreenBaseController), "wdtButtons")] = new[] { typeof(UIGameOverScreenButtonsController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panLevelUpPopUpScreen")] = new[] { typeof(UILevelUpScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panPowerupsScreen")] = new[] { typeof(UIPowerupsScreenBaseController) };
            EngineHost.FieldComponents[(typeof(UIPowerupsScreenBaseController), "wdtPopupTip")] = new[] { typeof(UIPowerupsScreenTipsController) };
            EngineHost.FieldComponents[(typeof(UIPowerupsScreenBaseController), "wdtPopupIAP")] = new[] { typeof(UIPowerupsScreenIAPController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panPowerupRewardScreen")] = new[] { typeof(UIPowerupAwardScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panLoadingScreen")] = new[] { typeof(UILoadingScreenController) };
        }

        // The radar the powerup finds under the UI root by its tag, hidden until it is used; the UI
        // root by the scene's name, with the HUD's zombie-info panel as its child, and the 2D UI
        // camera by its tag (the humans' markers look them up).
        private static void LinkMissionScreens(UIRootController root)
        {
            GameObject radar = root.panHUDScreen.GetComponent<UIHUDPowerupsController>().radarObject;
            radar.tag = Tags.Radar;
            radar.SetActive(false);
            root.name = "UI Root (2D)";
            UIPanel zombieInfo = root.panHUDScreen.GetComponent<UIHUDScreenController>().panZombieInfoHUD;
            zombieInfo.transform.parent = root.transform;
            zombieInfo.name = "Panel - Zombie Info HUD";
            NGUITools.AddChild(root.gameObject).AddComponent<Camera>().tag = Tags.UICamera2D;
        }
    }
}
