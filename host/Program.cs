// The host: what Unity does around the game's code. It registers the scene table, loads the first
// scene (a GameObject holding AppStarter) and runs frames in real time.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Cynora.Behaviours;
using Cynora.ProjectZ;
using Cynora.ProjectZ.IAP;
using Cynora.GUI.AlertView;
using Cynora.GUI.nGUI;
using GooglePlayGames;
using ProjectZ.Server;

namespace ProjectZ.Host
{
    public static partial class Program
    {
        public const string FirstScene = "AppStarter";

        // The config server the game names (GeneralConfig) is answered by the server stand-in here.
        public static void PointServersHere()
        {
            EngineHost.HostAddresses["config.game.example"] = "http://127.0.0.1:" + GameServer.DefaultPort;
        }

        // Scene name -> the game's own root components it holds, as far as the code's flow needs.
        public static void RegisterScenes()
        {
            EngineHost.Scenes[FirstScene] = new[] { typeof(AppStarter) };
            // AssetBundleStateScene: the start-up update, and the alert view with its panel and dialog prefabs.
            EngineHost.Scenes["AssetBundleStateScene"] = new[] { typeof(AppInitializer), typeof(AlertView) };
            EngineHost.Companions[typeof(AlertView)] = new[] { typeof(UIPanel) };
            foreach (string prefab in new[] { "prefabOneBtnAlertView", "prefabTwoBtnAlertView", "prefabThreeBtnAlertView", "prefabTwoBtnAlertViewLarge" })
                EngineHost.Prefabs[(typeof(AlertView), prefab)] = new[] { typeof(AlertViewController) };
            EngineHost.Scenes["AppInitializer"] = new Type[0];
            EngineHost.Scenes["MotionComic-Scene1"] = new[] { typeof(TitleSceneController) };
            // UIScene: the tutorial state (read in its Start, before the root's Start asks for it), the
            // root of every panel, the app-state relay, the music player with its audio source and the
            // language setting, the powerup suggestions' count of lost missions, the missions' manager
            // with its prefabs and the quality manager; its screens' panels start hidden until the
            // code shows them.
            EngineHost.Scenes["UIScene"] = new[] { typeof(TutorialManager), typeof(UIRootController), typeof(AppStateManager), typeof(AudioManager), typeof(LocalizationManager), typeof(PowerupSuggestionsManager), typeof(GameManager), typeof(GameQualityManager) };
            EngineHost.Companions[typeof(AudioManager)] = new[] { typeof(AudioSource) };
            EngineHost.HiddenBlanks.Add(typeof(UIPanel));
            // The economy screens' controllers on the panels the root links (status bar, stamina refill,
            // out of arrows, with the HUD and the gold pop-up they hand over to).
            EngineHost.FieldComponents[(typeof(UIRootController), "panStatusBarScreen")] = new[] { typeof(UIStatusBarController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panRefillEnergyScreen")] = new[] { typeof(UIRefillEnergyScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panRanOutOfArrowsScreen")] = new[] { typeof(UIRanOutOfArrowsController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panHUDScreen")] = new[] { typeof(UIHUDScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panIAPPopUpScreen")] = new[] { typeof(UIIAPPopUpScreenController) };
            // The gear screens: main menu, shop, upgrade (with its layout), upgrade activated, weapon
            // swap and recommendations not met, each with the bow preview, grids, lists and
            // buttons its code reaches.
            EngineHost.FieldComponents[(typeof(UIRootController), "panMainMenuScreen")] = new[] { typeof(UIMainMenuController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panShopScreen")] = new[] { typeof(UIShopScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panUpgradeScreen")] = new[] { typeof(UIUpgradeScreenController), typeof(UIUpgradeScreenLayoutController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panUpgradeActivatedScreen")] = new[] { typeof(UIUpgradeActivatedScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panWeaponSwapScreen")] = new[] { typeof(UISwapOutWeaponScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panRecommendationsNotMetScreen")] = new[] { typeof(UIRecommendationNotMetScreenController) };
            foreach (Type screen in new[] { typeof(UIMainMenuController), typeof(UIShopScreenController), typeof(UIUpgradeScreenLayoutController), typeof(UISwapOutWeaponScreenController) })
                foreach (string field in new[] { "uiBowWindowPreview", "uiBowWindowPreviewController" })
                    EngineHost.FieldComponents[(screen, field)] = new[] { typeof(UIBowWindowPreviewController) };
            foreach (var (screen, field) in new[] { (typeof(UIMainMenuController), "wdtBtnBowShop"), (typeof(UIShopScreenController), "buttonPurchaseByCash"), (typeof(UIShopScreenController), "buttonEquip"), (typeof(UIShopScreenController), "wdtBackButton") })
                EngineHost.FieldComponents[(screen, field)] = new[] { typeof(BoxCollider) };
            EngineHost.FieldComponents[(typeof(UIShopScreenController), "grdBow")] = new[] { typeof(UICenterOnChild) };
            EngineHost.FieldComponents[(typeof(UIUpgradeScreenController), "grdComponentParent")] = new[] { typeof(UICenterOnChild) };
            EngineHost.Prefabs[(typeof(UIShopScreenController), "wdtBow")] = new[] { typeof(UIBowHint), typeof(UIButtonMessage), typeof(BoxCollider) };
            EngineHost.FieldCounts[(typeof(UIUpgradeScreenController), "componentsList")] = 6;
            EngineHost.FieldComponents[(typeof(UIUpgradeScreenController), "componentsList")] = new[] { typeof(BowComponentHint), typeof(UIButtonMessage) };
            EngineHost.FieldComponents[(typeof(UIUpgradeScreenController), "recommendedGearValueWidget")] = new[] { typeof(UIRecommendedGearValueWidget) };
            EngineHost.FieldComponents[(typeof(UIUpgradeScreenController), "wdtRecommendedGear")] = new[] { typeof(UIRecommendedGearHint), typeof(TweenPosition) };
            foreach (string field in new[] { "wdtRecommendedGear", "sprtRecommendedGearIcon", "sprtRecommendedGearState" })
                EngineHost.FieldCounts[(typeof(UIUpgradeScreenController), field)] = 4;
            foreach (string field in new[] { "wdtRecommendedGears", "sprtRecommendedGearIcon", "lbRecommendedValues", "lbCurrentValues", "lbGearName" })
                EngineHost.FieldCounts[(typeof(UIRecommendationNotMetScreenController), field)] = 5;
            // Choosing where to play: the level-selection screen (the quest screen) with a page a
            // city in its grid, each page with its ready (quest cards) or unready (locked or to
            // download) container, the page dots, the recommended gear pop-ups and the first
            // city's tutorial marks; the trophy series, star quest, city 3 intro, settings,
            // options, credits and story panels.
            EngineHost.FieldComponents[(typeof(UIRootController), "panLevelSelectionScreen")] = new[] { typeof(UIQuestScreenController), typeof(UIQuestPageController), typeof(UIRecommendedGearValueWidget), typeof(UICityOneTutorialPrefabs), typeof(UIMissionScreenController), typeof(UILevelSelectionScreenController) };
            // Its region maps (UILevelSelectionScreenController's grid, a map a region): a map
            // hands its region's series and a mission to the screen's details and play button.
            EngineHost.FieldComponents[(typeof(UILevelSelectionScreenController), "parentGrid")] = new[] { typeof(UICenterOnChild) };
            EngineHost.FieldCounts[(typeof(UILevelSelectionScreenController), "regionMaps")] = 3;
            EngineHost.FieldComponents[(typeof(UILevelSelectionScreenController), "regionMaps")] = new[] { typeof(UIRegionSeriesController) };
            foreach (string field in new[] { "wdtRecommendedGears", "sprtRecommendedGearIcons", "sprtRecommendedGearStatus" })
                EngineHost.FieldCounts[(typeof(UILevelSelectionScreenController), field)] = 4;
            foreach (string field in new[] { "wdtPlayButton", "wdtHuntingSeries", "wdtTrophySeries", "wdtContractKillingSeries" })
                EngineHost.FieldComponents[(field == "wdtPlayButton" ? typeof(UILevelSelectionScreenController) : typeof(UIRegionSeriesController), field)] = new[] { typeof(BoxCollider) };
            // Its region pages (the first two regions, in UIMissionScreenController's grid): the
            // page that shows a completed trophy series unlocks the next region.
            EngineHost.FieldComponents[(typeof(UIMissionScreenController), "parentScrollView")] = new[] { typeof(UIPanel) };
            EngineHost.FieldComponents[(typeof(UIMissionScreenController), "parentGrid")] = new[] { typeof(UICenterOnChild) };
            EngineHost.FieldCounts[(typeof(UIMissionScreenController), "sprtPageControlCircles")] = 2;
            EngineHost.FieldComponents[(typeof(UIMissionScreenController), "wdtOne")] = new[] { typeof(UIRegionController), typeof(UIRegionOneConstaintsController) };
            EngineHost.FieldComponents[(typeof(UIMissionScreenController), "wdtTwo")] = new[] { typeof(UIRegionController) };
            EngineHost.FieldComponents[(typeof(UIRegionController), "panChildScrollView")] = new[] { typeof(UIScrollView) };
            foreach (string series in new[] { "TrophySeries", "HuntingSeries", "ContractKillingSeries" })
            {
                foreach (string field in new[] { "gearAdvice", "sprtGearIcons", "sprtGearStatus" })
                    EngineHost.FieldCounts[(typeof(UIRegionController), field + series)] = 4;
                EngineHost.FieldComponents[(typeof(UIRegionController), "gearAdvice" + series)] = new[] { typeof(UIRecommendedGearHint) };
                EngineHost.FieldComponents[(typeof(UIRegionController), "wdt" + series)] = new[] { typeof(ScrollViewDirectionSetter) };
            }
            EngineHost.FieldComponents[(typeof(UIQuestScreenController), "parentScrollView")] = new[] { typeof(UIPanel) };
            EngineHost.FieldComponents[(typeof(UIQuestScreenController), "parentGrid")] = new[] { typeof(UICenterOnChild) };
            EngineHost.FieldCounts[(typeof(UIQuestScreenController), "wdtCities")] = 3;
            EngineHost.FieldComponents[(typeof(UIQuestScreenController), "wdtCities")] = new[] { typeof(UICityWidgetController), typeof(UICenterOnClick) };
            EngineHost.Prefabs[(typeof(UICityWidgetController), "prefabCityReady")] = new[] { typeof(UIWidget), typeof(UICityReadyWidgetController) };
            EngineHost.Prefabs[(typeof(UICityWidgetController), "prefabCityUnready")] = new[] { typeof(UIWidget), typeof(UICityUnreadyWidgetContoller) };
            EngineHost.FieldComponents[(typeof(UICityReadyWidgetController), "questScrollView")] = new[] { typeof(UIScrollView) };
            EngineHost.FieldComponents[(typeof(UICityReadyWidgetController), "wdtChallengeQuest")] = new[] { typeof(UIChallengeQuestController), typeof(ScrollViewDirectionSetter), typeof(UIDragScrollView) };
            EngineHost.FieldComponents[(typeof(UICityReadyWidgetController), "wdtRegularQuest")] = new[] { typeof(UIRegularQuestController), typeof(ScrollViewDirectionSetter), typeof(UIDragScrollView) };
            foreach (Type quest in new[] { typeof(UIChallengeQuestController), typeof(UIRegularQuestController) })
            {
                foreach (string field in new[] { "wdtRecommendedGear", "sprtRecommendedGearIcon", "sprtRecommendedGearState" })
                    EngineHost.FieldCounts[(quest, field)] = 4;
                EngineHost.FieldComponents[(quest, "wdtRecommendedGear")] = new[] { typeof(UIRecommendedGearHint), typeof(UIButtonMessage) };
            }
            EngineHost.Prefabs[(typeof(UIRecommendedGearValueWidget), "prefabRecommendedGearValueWidget")] = new[] { typeof(UIRecommendeGearValueWidgetController), typeof(BoxCollider) };
            EngineHost.Prefabs[(typeof(UIRecommendedGearValueWidget), "prefabBowShopWidget")] = new[] { typeof(UIBowShopWidgetController), typeof(BoxCollider) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panTrophySeriesScreen")] = new[] { typeof(UIRegionTrophySeriesController) };
            foreach (string field in new[] { "txrMissionFadeOutIcons", "txrMissionFadeInIcons", "sprtMissionCompleted", "lbSectorName" })
                EngineHost.FieldCounts[(typeof(UIRegionTrophySeriesController), field)] = 5;
            EngineHost.FieldComponents[(typeof(UIRegionTrophySeriesController), "txrMissionFadeOutIcons")] = new[] { typeof(TweenAlpha) };
            EngineHost.FieldComponents[(typeof(UIRegionTrophySeriesController), "txrMissionFadeInIcons")] = new[] { typeof(TweenAlpha) };
            EngineHost.FieldComponents[(typeof(UIRegionTrophySeriesController), "sprtMissionCompleted")] = new[] { typeof(TweenPosition) };
            EngineHost.FieldComponents[(typeof(UIRegionTrophySeriesController), "txrBg")] = new[] { typeof(BoxCollider) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panStarQuestPopupScreen")] = new[] { typeof(UIStarQuestPopupScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panCity3IntroPopup")] = new[] { typeof(UICity3PopupController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panSettingsScreen")] = new[] { typeof(UISettingsScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panOptionsScreen")] = new[] { typeof(UIOptionScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panCreditsScreen")] = new[] { typeof(UICreditsScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panStoryPage1Screen")] = new[] { typeof(UIStoryPage1Controller) };
            EngineHost.FieldComponents[(typeof(UIStoryPage1Controller), "txrBg")] = new[] { typeof(BoxCollider) };
            EngineHost.SceneBuilt -= LinkUIScene;
            EngineHost.SceneBuilt += LinkUIScene;
            RegisterMissionScenes();
            RegisterMissionScreens();
            RegisterStoreAndAds();
            RegisterSocialAndPromocodes();
            RegisterNotificationsAndReporting();
            RegisterArenaScreens();
        }

        // What UIScene's file links between its objects: the buttons that lead from screen to
        // screen (start screen -> main menu -> shop or upgrade screen, shop -> main menu), the bow
        // button of the shop's list, and the upgrade screen's component buttons in its grid.
        private static void LinkUIScene(string scene)
        {
            if (scene != "UIScene") return;
            UIRootController root = UnityEngine.Object.FindObjectOfType<UIRootController>();
            var menu = root.panMainMenuScreen.GetComponent<UIMainMenuController>();
            Navigator(menu.wdtBtnBowShop.transform, null, root.panShopScreen);
            Navigator(menu.wdtUpgradeButtons.transform, "btnUpgrade", root.panUpgradeScreen);
            // The begin-mission screen's button starts the prepared mission and shows the HUD.
            Navigator(root.panBeginMissionScreen.transform, "btnBeginMission", root.panHUDScreen);
            var begin = root.panBeginMissionScreen.transform.Find("btnBeginMission").gameObject.AddComponent<UIButtonMessage>();
            begin.target = UnityEngine.Object.FindObjectOfType<GameManager>().gameObject;
            begin.functionName = "StartPreparedMission";
            LinkMissionPrefabs(begin.target.GetComponent<GameManager>());
            LinkMissionScreens(root);
            var shop = root.panShopScreen.GetComponent<UIShopScreenController>();
            Navigator(shop.wdtBackButton.transform, null, root.panMainMenuScreen);
            shop.wdtBow.GetComponent<UIButtonMessage>().functionName = "OnBowButtonPress";
            foreach (string child in new[] { "Label - Name", "Label - Region Number" })
                NGUITools.AddChild(shop.wdtBow).AddComponent<UILabel>().name = child;
            NGUITools.AddChild(shop.wdtBow).AddComponent<UISprite>().name = "Sprite - Yellow Circle";
            var upgrade = root.panUpgradeScreen.GetComponent<UIUpgradeScreenController>();
            upgrade.GetComponent<UIUpgradeScreenLayoutController>().grdParent = upgrade.grdComponentParent;
            string[] components = { "bowSight", "bowString", "drawWeights", "grip", "nock", "quiver" };
            for (int i = 0; i < components.Length; i++)
            {
                GameObject button = upgrade.componentsList[i];
                button.name = button.GetComponent<BowComponentHint>().bowComponentId = components[i];
                button.transform.parent = upgrade.grdComponentParent.transform;
                button.GetComponent<UIButtonMessage>().target = upgrade.gameObject;
                button.GetComponent<UIButtonMessage>().functionName = "OnComponentButtonClick";
                NGUITools.AddChild(button).AddComponent<UILabel>().name = "Label - " + components[i];
            }
            LinkPlaceScreens(root);
            LinkArenaScreens(root);
        }

        // What UIScene's file links for choosing where to play: the main menu's Next to the
        // level-selection screen, the city pages in its grid (one a city, in order) sharing it
        // with the page dots, the region pages in theirs (with the first region's constraints on
        // its series), the quest cards' play and recommended gear buttons, and the
        // buttons to the settings (on the start screen), options, credits and story pages
        // (on the settings screen) and back.
        private static void LinkPlaceScreens(UIRootController root)
        {
            Navigator(root.panMainMenuScreen.GetComponent<UIMainMenuController>().wdtBtnNext.transform, null, root.panLevelSelectionScreen);
            var quests = root.panLevelSelectionScreen.GetComponent<UIQuestScreenController>();
            root.panLevelSelectionScreen.GetComponent<UIQuestPageController>().parentGrid = quests.parentGrid;
            quests.panChatScreen = root.panChatScreen;
            for (int i = 0; i < quests.wdtCities.Length; i++)
            {
                UIWidget page = quests.wdtCities[i];
                page.transform.parent = quests.parentGrid.transform;
                page.name = "wdtCity" + (i + 1);
                page.GetComponent<UICityWidgetController>().cityId = RegionManager.Instance.GetAllRegions()[i].Id;
            }
            var regions = root.panLevelSelectionScreen.GetComponent<UIMissionScreenController>();
            UIWidget[] pages = { regions.wdtOne, regions.wdtTwo };
            for (int i = 0; i < pages.Length; i++)
            {
                var page = pages[i].GetComponent<UIRegionController>();
                page.transform.parent = regions.parentGrid.transform;
                page.regionId = RegionManager.Instance.GetAllRegions()[i].Id;
                page.regionIndex = i + 1;
                page.panChildScrollView.gameObject.SetActive(true);
            }
            var first = regions.wdtOne.GetComponent<UIRegionController>();
            var constraints = regions.wdtOne.GetComponent<UIRegionOneConstaintsController>();
            constraints.wdtTrophySeries = first.wdtTrophySeries;
            constraints.wdtHuntingSeries = first.wdtHuntingSeries;
            constraints.wdtContractKillingSeries = first.wdtContractKillingSeries;
            var maps = root.panLevelSelectionScreen.GetComponent<UILevelSelectionScreenController>();
            for (int i = 0; i < maps.regionMaps.Length; i++)
            {
                var map = maps.regionMaps[i].GetComponent<UIRegionSeriesController>();
                map.transform.parent = maps.parentGrid.transform;
                map.regionId = RegionManager.Instance.GetAllRegions()[i].Id;
                map.name = "regionMap" + (i + 1);
                map.panLevelSelection = root.panLevelSelectionScreen;
            }
            var ready = quests.wdtCities[0].GetComponent<UICityWidgetController>().prefabCityReady.GetComponent<UICityReadyWidgetController>();
            foreach (UIWidget card in new[] { ready.wdtChallengeQuest, ready.wdtRegularQuest })
            {
                GameObject play = card.GetComponent<UIChallengeQuestController>() != null ? card.GetComponent<UIChallengeQuestController>().wdtPlayBtn.gameObject : NGUITools.AddChild(card.gameObject);
                play.name = card.GetComponent<UIChallengeQuestController>() != null ? "btnChallengeQuestPlay" : "btnRegularQuestPlay";
                var message = play.AddComponent<UIButtonMessage>();
                message.target = card.gameObject;
                message.functionName = "OnBtnPlayPress";
                foreach (UIButtonMessage gear in card.GetComponentsInChildren<UIButtonMessage>(true))
                    if (gear != message)
                    {
                        gear.target = card.gameObject;
                        gear.functionName = "OnBtnRecommendedGearPress";
                    }
            }
            Navigator(root.panStartScreen.transform, "btnSettings", root.panSettingsScreen);
            foreach (var (child, window) in new[] { ("btnOptions", root.panOptionsScreen), ("btnCredits", root.panCreditsScreen), ("btnStory", root.panStoryPage1Screen), ("btnBack", root.panStartScreen) })
                Navigator(root.panSettingsScreen.transform, child, window);
            foreach (UIPanel page in new[] { root.panOptionsScreen, root.panCreditsScreen })
                Navigator(page.transform, "btnBack", root.panSettingsScreen);
        }

        private static void Navigator(Transform button, string child, UIPanel window)
        {
            GameObject go = child == null ? button.gameObject : NGUITools.AddChild(button.gameObject);
            if (child != null) go.name = child;
            go.AddComponent<UIWindowNavigator>().window = window;
        }

        // The store and the ads: the analytics reporter beside AppStarter (its Start hears the first
        // launch's broadcasts), the purchase handler and the ad manager in UIScene (a non-additive
        // load drops the ad manager's message listeners, so it wakes in the last one); the IAP
        // screen with its cash, gold and combo lists and their item prefabs, the combo offer and the
        // starter pack screens.
        private static void RegisterStoreAndAds()
        {
            foreach (var (scene, type) in new[] { (FirstScene, typeof(MixpanelReporter)), ("UIScene", typeof(IAPHandler)), ("UIScene", typeof(AdManager)) })
                EngineHost.Scenes[scene] = EngineHost.Scenes[scene].Append(type).ToArray();
            EngineHost.FieldComponents[(typeof(UIRootController), "panIAPScreen")] = new[] { typeof(UIIAPScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panComboOffferScreen")] = new[] { typeof(UIComboOfferScreenController) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panStarterPackScreen")] = new[] { typeof(UIStarterPackScreenController), typeof(UIStarterPackTimeRemaining) };
            foreach (string list in new[] { "cashScrollView", "goldScrollView" })
                EngineHost.FieldComponents[(typeof(UIIAPScreenController), list)] = new[] { typeof(UICurrencyPackLoader), typeof(UIScrollView) };
            EngineHost.FieldComponents[(typeof(UIIAPScreenController), "comboOfferScrollView")] = new[] { typeof(UIComboPackLoader) };
            EngineHost.Prefabs[(typeof(UICurrencyPackLoader), "currecyPackPrefab")] = new[] { typeof(UIWidget), typeof(UIDragScrollView) };
            EngineHost.Prefabs[(typeof(UIComboPackLoader), "comboPackButtonPrefab")] = new[] { typeof(UIWidget), typeof(UIButtonMessage) };
            EngineHost.SceneBuilt -= LinkStoreAndAds;
            EngineHost.SceneBuilt += LinkStoreAndAds;
        }

        // UIScene's links for the store: the UI camera's tag, the gold list's currency, and the
        // children the list items' code looks up (a pack's labels, icon and buy button).
        private static void LinkStoreAndAds(string scene)
        {
            if (scene != "UIScene") return;
            UIRootController root = UnityEngine.Object.FindObjectOfType<UIRootController>();
            root.UICamera.gameObject.tag = "UICamera";
            var iap = root.panIAPScreen.GetComponent<UIIAPScreenController>();
            iap.goldScrollView.GetComponent<UICurrencyPackLoader>().currencyType = PurchaseCurrency.Gold;
            foreach (UIPanel list in new[] { iap.cashScrollView, iap.goldScrollView })
            {
                GameObject pack = list.GetComponent<UICurrencyPackLoader>().currecyPackPrefab;
                foreach (string child in new[] { "Label - Units", "Label - Discount", "Label - Title" })
                    NGUITools.AddChild(pack).AddComponent<UILabel>().name = child;
                NGUITools.AddChild(pack).AddComponent<UITexture>().name = "Texture - Icon";
                GameObject cost = NGUITools.AddChild(pack);
                cost.name = "Container - Cost";
                cost.AddComponent<UIWidget>();
                cost.AddComponent<UIButtonMessage>();
                NGUITools.AddChild(cost).AddComponent<UILabel>().name = "Label - Cost";
            }
            NGUITools.AddChild(iap.comboOfferScrollView.GetComponent<UIComboPackLoader>().comboPackButtonPrefab).AddComponent<UILabel>().name = "Label - Name";
        }

        // Notifications and reporting. The first scene holds, after AppStarter and the analytics
        // reporter, the tutorial state (FlurryManager reads it after the first frame; UIScene's copy
        // then steps aside as the singleton's duplicate), the notification handler, the push
        // manager, the Flurry, Google Analytics and MAT reporters, the statistics logger, the
        // app-review manager and the receipt logger (the reminder scheduler sits in UIScene, after
        // the player's profile it reads). Test1, the notifications demo, is a first scene of its own
        // (--first-scene Test1). Typed lines: "background" and "foreground" send the app there and
        // back, "click N" is the device reporting notification N as tapped.
        private static void RegisterNotificationsAndReporting()
        {
            EngineHost.Scenes[FirstScene] = EngineHost.Scenes[FirstScene].Concat(new[] { typeof(TutorialManager), typeof(NotificationHandler),
                typeof(Cynora.PushNotifications.PushNotificationManager), typeof(FlurryManager), typeof(GoogleAnalyticsManager),
                typeof(MATReporter), typeof(GameStatisticsLogger), typeof(AppReviewManager), typeof(AppReceiptLogger) }).ToArray();
            EngineHost.Scenes["Test1"] = new[] { typeof(Test1) };
            EngineHost.SceneBuilt -= LinkFirstScene;
            EngineHost.SceneBuilt += LinkFirstScene;
        }

        // The keys the first scene's file gives the Flurry and Google Analytics managers
        // (placeholders, like the code's other YOUR_... keys).
        private static void LinkFirstScene(string scene)
        {
            if (scene != FirstScene) return;
            FlurryManager flurry = UnityEngine.Object.FindObjectOfType<FlurryManager>();
            flurry.flurryAndroidDevKey = "YOUR_FLURRY_ANDROID_DEV_KEY";
            flurry.flurryAndroidLiveKey = "YOUR_FLURRY_ANDROID_LIVE_KEY";
            UnityEngine.Object.FindObjectOfType<GoogleAnalyticsManager>().trackingIdAndroid = "YOUR_GA_TRACKING_ID";
        }

        private static string DeviceTouch(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // The device pauses the player and its Java side tells AppStateManager, as on a phone.
            if (words.Length == 1 && words[0] == "background")
            {
                EngineHost.ApplicationPause(true);
                EngineHost.UnitySendMessage("AppStateManager", "OnAppDidEnterBackground", "");
                return "app sent to the background (no frames run until it comes back)";
            }
            if (words.Length == 1 && words[0] == "foreground")
            {
                EngineHost.UnitySendMessage("AppStateManager", "OnAppWillEnterForeground", "");
                EngineHost.ApplicationPause(false);
                return "app back in the foreground";
            }
            if (words.Length == 2 && words[0] == "click" && int.TryParse(words[1], out int id))
            {
                EngineHost.ClickNotification(id);
                return "notification " + id + " tapped";
            }
            return null;
        }

        // Social sign-in, the player's name, chat and promocodes: the social manager, the
        // player's profile, the promocode manager and the notification scheduler (found by its tag)
        // in UIScene, before the root (the manager hears the sign-in at AppReady); the start,
        // induction, chat, powerup reward and promocode screens carry their controllers, the
        // promocode screen its login and promocode widgets; the promocode service's own server name
        // is this machine's server. The promocode test screen (Sample) is a first scene of its own
        // (--first-scene Sample); its GUI buttons and text fields take typed lines (GuiTouch) and
        // its GUI labels are printed (PrintGUI).
        private static void RegisterSocialAndPromocodes()
        {
            EngineHost.Scenes["UIScene"] = new[] { typeof(SocialManager), typeof(UserProfile), typeof(PromocodeManager), typeof(LocalNotificationScheduler) }.Concat(EngineHost.Scenes["UIScene"]).ToArray();
            EngineHost.Scenes["Sample"] = new[] { typeof(Sample) };
            EngineHost.HostAddresses["promocode.game.example"] = "http://127.0.0.1:" + GameServer.DefaultPort;
            foreach (var (panel, controller) in new[] { ("panStartScreen", typeof(UIStartScreenController)), ("panInductionScreen", typeof(UIInductionScreenController)),
                ("panChatScreen", typeof(UIChatScreenController)), ("panPowerupRewardScreen", typeof(UIPowerupAwardScreenController)), ("panPromocodeScreen", typeof(UIPromocodeScreenBaseController)) })
                EngineHost.FieldComponents[(typeof(UIRootController), panel)] = new[] { controller };
            EngineHost.FieldComponents[(typeof(UIStartScreenController), "playButtonWidget")] = new[] { typeof(UIWindowNavigator), typeof(UIButtonMessage) };
            foreach (var (screen, field) in new[] { (typeof(UIStartScreenController), "sprtGPlusLogIn"), (typeof(UIInductionScreenController), "sprtBtnNext"), (typeof(UIPromocodeWidgetController), "wdtShareBtn") })
                EngineHost.FieldComponents[(screen, field)] = new[] { typeof(BoxCollider) };
            EngineHost.FieldComponents[(typeof(UIPromocodeScreenBaseController), "wdtLogin")] = new[] { typeof(UILogInWidgetController) };
            EngineHost.FieldComponents[(typeof(UIPromocodeScreenBaseController), "wdtPromocode")] = new[] { typeof(UIPromocodeWidgetController) };
            EngineHost.SceneBuilt -= LinkSocialAndPromocodes;
            EngineHost.SceneBuilt += LinkSocialAndPromocodes;
        }

        // UIScene's links: the start screen's play button also sends OnPlayButtonPress to its panel
        // (the tutorial and the induction screen), the notification scheduler's tag, and the login
        // widget hands over to the promocode screen's promocode widget; both widgets start hidden.
        private static void LinkSocialAndPromocodes(string scene)
        {
            if (scene != "UIScene") return;
            UIRootController root = UnityEngine.Object.FindObjectOfType<UIRootController>();
            var play = root.panStartScreen.GetComponent<UIStartScreenController>().playButtonWidget.GetComponent<UIButtonMessage>();
            play.target = root.panStartScreen.gameObject;
            play.functionName = "OnPlayButtonPress";
            UnityEngine.Object.FindObjectOfType<LocalNotificationScheduler>().gameObject.tag = Tags.LocalNotificationScheduler;
            var promocodes = root.panPromocodeScreen.GetComponent<UIPromocodeScreenBaseController>();
            var login = promocodes.wdtLogin.GetComponent<UILogInWidgetController>();
            UnityEngine.Object.DestroyImmediate(login.wdtPromocode.gameObject);
            login.wdtPromocode = promocodes.wdtPromocode;
            promocodes.wdtLogin.gameObject.SetActive(false);
            promocodes.wdtPromocode.gameObject.SetActive(false);
        }

        // A typed line for the engine's GUI, or null: "press TEXT" presses the GUI button with that
        // text, "type X,Y TEXT" fills the GUI text field placed at (X, Y).
        private static string GuiTouch(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string text = line.Trim().Length > 6 ? line.Trim().Substring(6).Trim() : "";
            if (words.Length > 1 && words[0] == "press" && GUI.Press(text)) return "pressed GUI button " + text;
            string[] place = words.Length == 3 && words[0] == "type" ? words[1].Split(',') : new string[0];
            var number = System.Globalization.NumberStyles.Float;
            var invariant = System.Globalization.CultureInfo.InvariantCulture;
            if (place.Length != 2 || !float.TryParse(place[0], number, invariant, out float x) || !float.TryParse(place[1], number, invariant, out float y)) return null;
            return GUI.Fill(x, y, words[2]) ? "typed '" + words[2] + "' into the GUI text field at " + words[1] : "no GUI text field at " + words[1];
        }

        // What the GUI labels now show, when it changed.
        private static void PrintGUI(ref string shown)
        {
            string now = string.Join(" | ", GUI.Labels);
            if (now != shown && now.Length > 0) Console.WriteLine("[gui] " + now);
            shown = now;
        }

        // The player's touches, typed one a line: "press OBJECT METHOD" sends METHOD to the active
        // GameObject named OBJECT, as a button's On Click wired in the scene would; "type OBJECT
        // TEXT" sets the text of the label on it. OBJECT#N picks the N-th active object of that
        // name (as the copies in a list). "hold NAME" and "release NAME" press and let go the input
        // button the code reads through CrossPlatformInput (e.g. Shoot). Returns what was done.
        public static string Touch(string line)
        {
            if (DeviceTouch(line) is string done) return done;
            string gui = GuiTouch(line);
            if (gui != null) return gui;
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 2 && (words[0] == "hold" || words[0] == "release"))
            {
                if (words[0] == "hold") CrossPlatformInput.Held.Add(words[1]); else CrossPlatformInput.Held.Remove(words[1]);
                return (words[0] == "hold" ? "holding " : "released ") + words[1];
            }
            if (words.Length < 3 || (words[0] != "press" && words[0] != "type"))
                return "unknown command '" + line.Trim() + "' (press OBJECT METHOD, type OBJECT TEXT, hold NAME, release NAME)";
            // A pressed object's name may hold spaces (e.g. "Container - Cost"): the method is the last word.
            string text = line.Trim();
            if (words[0] == "press") words = new[] { "press", text.Substring(6, text.LastIndexOf(' ') - 6).Trim(), text.Substring(text.LastIndexOf(' ') + 1) };
            string[] name = words[1].Split('#');
            int index = name.Length > 1 && int.TryParse(name[1], out int n) ? n - 1 : 0;
            var found = new System.Collections.Generic.List<GameObject>();
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
                if (go.name == name[0]) found.Add(go);
            if (index < 0 || index >= found.Count) return "no active object named " + words[1];
            GameObject target = found[index];
            if (words[0] == "press")
            {
                target.SendMessage(words[2], null, SendMessageOptions.DontRequireReceiver);
                return "pressed " + words[1] + " " + words[2] + (found.Count > 1 ? " (" + found.Count + " named " + name[0] + ")" : "");
            }
            UILabel label = target.GetComponent<UILabel>();
            if (label == null) return words[1] + " has no label to type into";
            label.text = words[2];
            return "typed '" + words[2] + "' into " + words[1];
        }

        public static int Main(string[] args)
        {
            double seconds = double.PositiveInfinity;
            bool acceptSignIn = false, noAdFill = false;
            string firstScene = FirstScene, guiShown = "";
            var server = new GameServer();
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ProjectZ");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seconds" && i + 1 < args.Length) seconds = double.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
                else if (args[i] == "--data" && i + 1 < args.Length) data = Path.GetFullPath(args[++i]);
                else if (args[i] == "--sign-in" && i + 1 < args.Length) acceptSignIn = args[++i] == "accept";
                else if (args[i] == "--app-version" && i + 1 < args.Length) EngineHost.AppVersion = args[++i];
                else if (args[i] == "--live-version" && i + 1 < args.Length) server.LiveVersion = args[++i];
                else if (args[i] == "--minimum-version" && i + 1 < args.Length) server.MinimumVersion = args[++i];
                else if (args[i] == "--no-server") server = null;
                else if (args[i] == "--no-ad-fill") noAdFill = true;
                else if (args[i] == "--first-scene" && i + 1 < args.Length) firstScene = args[++i];
                else if (args[i] == "--arena-event" && i + 1 < args.Length) SetArenaEvent(server, args[++i]);
                else
                {
                    Console.Error.WriteLine("usage: ProjectZ.Host [--seconds N] [--data FOLDER] [--sign-in accept|cancel] [--app-version V] [--live-version V] [--minimum-version V] [--no-server] [--no-ad-fill] [--first-scene NAME] [--arena-event SECONDS|none]");
                    return 2;
                }
            }

            Console.WriteLine("[host] data folder " + data);
            server?.Start();
            EngineHost.Init(data);
            FB.AcceptLogin = PlayGamesPlatform.AcceptSignIn = acceptSignIn;
            StandIns.AdCache.NoFill = noAdFill;
            RegisterScenes();
            PointServersHere();
            EngineHost.LoadFirstScene(firstScene);
            foreach (string name in new[] { "OnInitialCashDeposited", "OnInitialGoldDeposited" })
                Messenger.AddListener<uint>(name, amount => Console.WriteLine("[host] heard " + name + " " + amount));
            Messenger.AddListener("FirstTimeGameStarted", () => Console.WriteLine("[host] heard FirstTimeGameStarted"));
            HearMission();

            var labels = new System.Collections.Generic.Dictionary<UILabel, string>();
            var panels = new System.Collections.Generic.HashSet<UIPanel>();
            string scene = Application.loadedLevelName;
            var touches = new System.Collections.Concurrent.ConcurrentQueue<string>();
            new Thread(() => { string line; while ((line = Console.In.ReadLine()) != null) touches.Enqueue(line); }) { IsBackground = true }.Start();
            var clock = Stopwatch.StartNew();
            for (long frame = 1; frame * Time.FrameStep <= seconds; frame++)
            {
                while (touches.TryDequeue(out string touch))
                    if (touch.Trim().Length > 0) Console.WriteLine("[host] " + Touch(touch));
                EngineHost.Frame();
                if (scene != Application.loadedLevelName && (scene = Application.loadedLevelName) == "UIScene")
                    Messenger.AddListener("AppReady", () => Console.WriteLine("[host] heard AppReady"));

                PrintPanels(panels);
                PrintLabels(labels);
                PrintGUI(ref guiShown);
                int wait = (int)(frame * Time.FrameStep * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0) Thread.Sleep(wait);
            }
            Console.WriteLine("[host] stopped after " + seconds + " s in scene " + Application.loadedLevelName
                + "; wallet " + Wallet.Instance.Cash + " cash, " + Wallet.Instance.Gold + " gold; InitialAmountDeposited saved: "
                + PlayerPrefs.HasKey("InitialAmountDeposited"));
            server?.Dispose();
            return 0;
        }

        // Each panel the player now sees or no longer sees.
        private static void PrintPanels(System.Collections.Generic.HashSet<UIPanel> shown)
        {
            var now = new System.Collections.Generic.HashSet<UIPanel>();
            foreach (UIPanel panel in UnityEngine.Object.FindObjectsOfType(typeof(UIPanel))) now.Add(panel);
            foreach (UIPanel panel in now) if (!shown.Contains(panel)) Console.WriteLine("[screen] panel " + panel.name + " shown");
            foreach (UIPanel panel in shown) if (panel && !now.Contains(panel)) Console.WriteLine("[screen] panel " + panel.name + " hidden");
            shown.Clear();
            shown.UnionWith(now);
        }

        // What the player would read: each shown label whose text changed since the last frame.
        private static void PrintLabels(System.Collections.Generic.Dictionary<UILabel, string> shown)
        {
            foreach (UILabel label in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
            {
                if (shown.TryGetValue(label, out string text) && text == label.text) continue;
                shown[label] = label.text;
                if (!string.IsNullOrEmpty(label.text)) Console.WriteLine("[screen] " + label.name + ": " + label.text);
            }
        }
    }
}
