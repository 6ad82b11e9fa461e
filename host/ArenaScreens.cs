// The host's table for the online arena and its timed events: the arena's managers in UIScene
// (events and the player's record, the match and its opponent, the event's reward), the arena
// panels with their controllers (tier selection with its ten tiers and quest panel, match-making,
// quest preparation, HUD, game over with its leaderboard and next reward, the claim screens and the
// progress screen's leaderboard), the arena card on each city's quest page with its buttons, and
// the arena's test scene (--first-scene OnlineArenaTest).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Cynora.ProjectZ;
using Cynora.ProjectZ.TimedEvents.OnlineArena;
using ProjectZ.Server;

namespace ProjectZ.Host
{
    public static partial class Program
    {
        private static void RegisterArenaScreens()
        {
            EngineHost.Scenes["UIScene"] = EngineHost.Scenes["UIScene"].Concat(new[] { typeof(OnlineArenaManager), typeof(OnlineArenaGameplayManager), typeof(OnlineArenaEventRewardsManager) }).ToArray();
            EngineHost.Scenes["OnlineArenaTest"] = new[] { typeof(OnlineArenaTest) };
            foreach (var (panel, controllers) in new[] {
                ("panTierSelectionScreen", new[] { typeof(UIOnlineModeMainMenuBaseController), typeof(UITierSelectionBaseController) }),
                ("panOnlineArenaMatchMakingScreen", new[] { typeof(UIOnlineArenaMatchMakingController) }),
                ("panQuestPreparationScreen", new[] { typeof(UIOnlineArenaQuestPreparationScreen) }),
                ("panHUDOnlineArenaScreen", new[] { typeof(UIHUDScreenOnlineArenaController) }),
                ("panGameOverOnlineArenaScreen", new[] { typeof(UIOnlineArenaGameOverScreen) }),
                ("panOnlineArenaClaimRewardScreen", new[] { typeof(UIOnlineArenaClaimRewardScreenController) }),
                ("panOnlineArenaEventRewardClaimScreen", new[] { typeof(UIOnlineArenaEventRewardClaimScreenController) }),
                ("panOnlineArenaProgressScreen", new[] { typeof(UIOnlineArenaLeaderboardController) }) })
                EngineHost.FieldComponents[(typeof(UIRootController), panel)] = controllers;
            EngineHost.FieldComponents[(typeof(UITierSelectionBaseController), "parentObject")] = new[] { typeof(UICenterOnChild) };
            EngineHost.FieldComponents[(typeof(UIOnlineModeMainMenuBaseController), "wdtQuestSpecifications")] = new[] { typeof(UIQuestSpecificationsController) };
            foreach (var (screen, field) in new[] { (typeof(UIOnlineArenaMatchMakingController), "sprtLoadingImage"), (typeof(UIOnlineArenaGameOverScreen), "sprtTrophiesLoading"),
                (typeof(UIOnlineArenaGameOverScreen), "sprtRewardsLoading"), (typeof(UIOnlineArenaLeaderboardController), "sprtLoading") })
                EngineHost.FieldComponents[(screen, field)] = new[] { typeof(TweenRotation) };
            EngineHost.FieldComponents[(typeof(UIOnlineArenaGameOverScreen), "leaderboard")] = new[] { typeof(UIOnlineArenaLeaderboardController) };
            EngineHost.FieldCounts[(typeof(UIOnlineArenaLeaderboardController), "wdtUsers")] = 11;
            EngineHost.FieldComponents[(typeof(UIOnlineArenaLeaderboardController), "wdtUsers")] = new[] { typeof(UIOnlineArenaLeaderboardUserInfo) };
            EngineHost.FieldComponents[(typeof(UIOnlineArenaGameOverScreen), "wdtRewards")] = new[] { typeof(UIRewardsWidgetController) };
            foreach (string field in new[] { "wdtOneReward", "wdtTwoRewards", "wdtThreeRewards", "wdtFourRewards" })
                EngineHost.FieldComponents[(typeof(UIRewardsWidgetController), field)] = new[] { typeof(UIRewardPopupController) };
            foreach (Type screen in new[] { typeof(UIOnlineArenaClaimRewardScreenController), typeof(UIOnlineArenaEventRewardClaimScreenController) })
                EngineHost.FieldComponents[(screen, "rewardPopup")] = new[] { typeof(UIRewardPopupController) };
            foreach (string field in new[] { "sprtRewardIcon", "lbRewardAmount" })
                EngineHost.FieldCounts[(typeof(UIRewardPopupController), field)] = 4;
            EngineHost.FieldComponents[(typeof(UICityReadyWidgetController), "wdtOnlineArenaQuest")] = new[] { typeof(UIOnlineArenaWidgetController), typeof(ScrollViewDirectionSetter), typeof(UIDragScrollView) };
            EngineHost.FieldComponents[(typeof(UIOnlineArenaWidgetController), "wdtPlayBtn")] = new[] { typeof(BoxCollider) };
        }

        // --arena-event SECONDS: the server's running arena event ends that many seconds from now (the
        // next starts a day after); none: the server has no arena event (without a server: nothing).
        private static void SetArenaEvent(GameServer server, string seconds)
        {
            if (server == null) return;
            server.ArenaEvents.Clear();
            if (seconds == "none") return;
            DateTime end = DateTime.UtcNow.AddSeconds(double.Parse(seconds, System.Globalization.CultureInfo.InvariantCulture));
            server.ArenaEvents.Add(("arena-1", DateTime.UtcNow.AddDays(-1), end));
            server.ArenaEvents.Add(("arena-2", end.AddDays(1), end.AddDays(8)));
        }

        // The tier selection's ten tiers ("Container - Tier N", each with its icon, marks and
        // trophy label) in its centred grid; the game over's leaderboard, hidden until the result
        // is recorded; each city page's arena card: its texts and its play, claim, rewards and
        // connect buttons (btnArenaPlay, btnArenaClaim, btnArenaRewards, btnArenaConnect).
        private static void LinkArenaScreens(UIRootController root)
        {
            root.panGameOverOnlineArenaScreen.GetComponent<UIOnlineArenaGameOverScreen>().leaderboard.gameObject.SetActive(false);
            GameObject tiers = root.panTierSelectionScreen.GetComponent<UITierSelectionBaseController>().parentObject;
            for (int n = 1; n <= OnlineArenaGame.MAX_TIER; n++)
            {
                GameObject node = NGUITools.AddChild(tiers);
                node.name = "Container - Tier " + n;
                var tier = node.AddComponent<UITierController>();
                tier.tierNumber = n;
                tier.parentGameObject = tiers;
                foreach (FieldInfo field in typeof(UITierController).GetFields().Where(f => typeof(Component).IsAssignableFrom(f.FieldType)))
                {
                    GameObject part = NGUITools.AddChild(node);
                    part.name = field.Name;
                    field.SetValue(tier, part.AddComponent(field.FieldType));
                }
            }
            foreach (UIWidget city in root.panLevelSelectionScreen.GetComponent<UIQuestScreenController>().wdtCities)
            {
                var arena = city.GetComponent<UICityWidgetController>().prefabCityReady.GetComponent<UICityReadyWidgetController>().wdtOnlineArenaQuest.GetComponent<UIOnlineArenaWidgetController>();
                arena.lbNoEvents.text = "NO EVENTS RIGHT NOW";
                arena.lbNoInternet.text = "CONNECT TO THE INTERNET";
                arena.lbCollectRewards.text = "COLLECT YOUR EVENT REWARDS";
                foreach (var (button, name, method) in new[] { (arena.wdtPlayBtn, "btnArenaPlay", "OnBtnPlayPress"), (arena.wdtClaimBtn, "btnArenaClaim", "OnBtnClaimPress"),
                    (arena.wdtRewardsBtn, "btnArenaRewards", "OnBtnRewardPress"), (arena.wdtConnectBtn, "btnArenaConnect", "OnBtnConnectPress") })
                {
                    button.name = name;
                    var message = button.gameObject.AddComponent<UIButtonMessage>();
                    message.target = arena.gameObject;
                    message.functionName = method;
                }
            }
        }
    }
}
