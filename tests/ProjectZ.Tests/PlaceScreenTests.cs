/*
 * Tests the path from the start screen to a mission: the level selection with its locked cities
 * and regions, a city's quest card, spending energy to play, the trophy series after a won star
 * quest, and the settings, options, credits and story screens. ToLevelSelection launches with the
 * default bow, presses Play and Next, waits a second, and dismisses the star quest pop-up that
 * shows on arrival. Card finds a component inside a city's widget on the quest screen. Expected
 * values are read from the live RegionData and Mission objects where possible, so the tests follow
 * the game's data rather than fixed text.
 */
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    // Choosing where to play, from the start screen through typed touches.
    public class PlaceScreenTests
    {
        /// <summary>
        /// Index 0 is the first city, which is the one open to a new player.
        /// </summary>
        private static RegionData City(int index) { return RegionManager.Instance.GetAllRegions()[index]; }

        // A player past the tutorial with the default bow, from the start screen's play button and
        // the main menu's Next to the level-selection screen, the star quest pop-up dismissed.
        private static UIRootController ToLevelSelection()
        {
            UIRootController root = Game.LaunchToUIScene();
            Loadout.Instance.CurrentBow = BowShop.Instance.DefaultBow;
            Game.Touch("press playButtonWidget OnClick", "press wdtBtnNext OnClick");
            // The star quest pop-up appears only after the screen has had time to open, so one
            // second is run before it is dismissed.
            EngineHost.RunFor(1f);
            Game.Touch("press panStarQuestPopupScreen OnBtnDismissPress");
            return root;
        }

        private static T Card<T>(UIRootController root, int city) where T : Component
        {
            // GetComponentInChildren returns null when the card is not of that kind. That is how
            // the tests tell a ready city card from a locked one.
            return root.panLevelSelectionScreen.GetComponent<UIQuestScreenController>().wdtCities[city].GetComponentInChildren<T>();
        }

        [Fact]
        public void PlayLeadsToTheLevelSelectionWhereLockedCitiesAndRegionsSayWhatUnlocksThem()
        {
            UIRootController root = ToLevelSelection();

            Assert.True(root.panLevelSelectionScreen.gameObject.activeSelf);
            Assert.NotNull(Card<UICityReadyWidgetController>(root, 0));
            foreach (int city in new[] { 1, 2 })
            {
                var page = root.panLevelSelectionScreen.GetComponent<UIQuestScreenController>().wdtCities[city].GetComponent<UICityWidgetController>();
                Assert.True(Card<UICityUnreadyWidgetContoller>(root, city).sprtCityLocked.gameObject.activeSelf);
                Assert.Equal(LocalizationKeys.CITY_UNLOCK_INST_KEY, page.lbInstruction.text);
            }
            var region2 = root.panLevelSelectionScreen.GetComponent<UIMissionScreenController>().wdtTwo.GetComponent<UIRegionController>();
            Assert.True(region2.sprtLocked.gameObject.activeSelf);
            Assert.Equal("LOCKED", region2.lbComingSoon.text);

            Game.Touch("press regionMap2 OnClick");
            var maps = root.panLevelSelectionScreen.GetComponent<UILevelSelectionScreenController>();
            Assert.Equal("Old Town", maps.lbRegionName.text);
            Assert.Equal("You must complete the trophy series of all previous regions to unlock this region", maps.lbMissionObjective.text);
            // The disabled collider means the play button on the locked region's map cannot
            // receive a press at all.
            Assert.False(maps.wdtPlayButton.GetComponent<BoxCollider>().enabled);
        }

        [Fact]
        public void ACityShowsItsQuestsWithObjectiveGearAndEnergyAndTheStarAndGearPopUps()
        {
            UIRootController root = Game.LaunchToUIScene();
            Loadout.Instance.CurrentBow = BowShop.Instance.DefaultBow;
            Game.Touch("press playButtonWidget OnClick", "press wdtBtnNext OnClick");
            EngineHost.RunFor(1f);
            var star = root.panStarQuestPopupScreen.GetComponent<UIStarQuestPopupScreenController>();
            Assert.True(star.gameObject.activeSelf);
            Assert.Equal("Kill 3 zombies before they reach the bait.", star.lbQuestObjective.text);
            // Pressing city 2 and then city 1 checks that the grid centres on the last city
            // pressed.
            Game.Touch("press panStarQuestPopupScreen OnBtnDismissPress", "press wdtCity2 OnClick", "press wdtCity1 OnClick");

            Assert.Equal("wdtCity1", root.panLevelSelectionScreen.GetComponent<UIQuestScreenController>().parentGrid.GetComponent<UICenterOnChild>().centeredObject.name);
            var challenge = Card<UIChallengeQuestController>(root, 0);
            Mission hunting = City(0).HuntingSeries.GetNextMission();
            // The objective is the mission's unformatted text with its zombie count filled in, so
            // the assertion holds for whatever the first hunt is.
            Assert.Equal(string.Format(hunting.Objective.TextUnformatted, hunting.ZombieCount), challenge.lbQuestObjective.text);
            Assert.Equal(hunting.Energy.ToString(), challenge.lbQuestStaminRequired.text);
            Assert.Equal("(1/6)", challenge.lbQuestProgression.text);
            Assert.Equal(new[] { "img_icon_power", "img_icon_capacity" }, new[] { challenge.sprtRecommendedGearIcon[0].spriteName, challenge.sprtRecommendedGearIcon[1].spriteName });
            Assert.Equal("img_icon_check", challenge.sprtRecommendedGearState[0].spriteName);
            // This mission recommends two gears, power and capacity. Power is marked as met for
            // the default bow, and the third gear slot stays hidden.
            Assert.False(challenge.wdtRecommendedGear[2].gameObject.activeSelf);

            Game.Touch("press wdtRecommendedGear0 OnClick");
            var value = challenge.wdtRecommendedGear[0].GetComponentInChildren<UIRecommendeGearValueWidgetController>();
            Assert.Equal(LocalizationKeys.RECOMMENDED_VALUE_KEY.ToUpper(), value.lbRecommendedValue.text);
        }

        [Fact]
        public void PlayWithEnoughEnergySpendsItAndLoadsTheMissionScene()
        {
            UIRootController root = ToLevelSelection();
            Mission hunting = City(0).HuntingSeries.GetNextMission();

            Game.Touch("press btnChallengeQuestPlay OnClick");
            EngineHost.RunFor(2f);

            // A new player starts with 10 energy units, and playing spends the mission's energy
            // cost. The two seconds allow the mission scene to load.
            Assert.Equal(10 - hunting.Energy, EnergyManager.Instance.CurrentEnergyUnits);
            Assert.Same(hunting, GameManager.Instance.lastMission);
            Assert.Equal(hunting.Scene.Name, Application.loadedLevelName);
        }

        [Fact]
        public void PlayWithTooLittleEnergyOpensTheRefillScreenWithTheNotEnoughHeader()
        {
            UIRootController root = ToLevelSelection();
            // All the current energy is consumed, so any mission cost is out of reach. Play then
            // opens the refill screen and the UI scene stays loaded.
            EnergyManager.Instance.ConsumeEnergy(EnergyManager.Instance.CurrentEnergyUnits);

            Game.Touch("press btnChallengeQuestPlay OnClick");

            Assert.True(root.panRefillEnergyScreen.gameObject.activeSelf);
            Assert.Equal("NOT ENOUGH STAMINA!", root.panRefillEnergyScreen.GetComponent<UIRefillEnergyScreenController>().lbHeader.text);
            Assert.Equal("UIScene", Application.loadedLevelName);
        }

        [Fact]
        public void AWonStarQuestMovesTheSeriesOnShowsTheCityPopUpOnceAndTheLastOneUnlocksTheNextCity()
        {
            UIRootController root = ToLevelSelection();
            var trophyScreen = root.panTrophySeriesScreen.GetComponent<UIRegionTrophySeriesController>();
            var region1 = root.panLevelSelectionScreen.GetComponent<UIMissionScreenController>().wdtOne.GetComponent<UIRegionController>();

            // As a won star quest ends: the mission hides the level selection, the series hears the
            // result, then the game-over screen's Next hands it to the trophy series screen.
            Mission first = City(0).TrophySeries.GetNextMission();
            // The level selection is hidden first, as a mission would hide it. The trophy screen
            // is then given the won mission in its post-mission state.
            root.panLevelSelectionScreen.gameObject.SetActive(false);
            first.SetSuccess(true);
            trophyScreen.SetData(first, UIRegionTrophySeriesController.TrophySeriesScreenState.PostMission);
            Game.Touch("press panTrophySeriesScreen OnClick");
            // Winning the first star quest shows the city intro pop-up.
            Assert.True(root.panCity3IntroPopup.gameObject.activeSelf);
            Assert.True(root.panCity3IntroPopup.GetComponent<UICity3PopupController>().IsShown);
            Game.Touch("press panCity3IntroPopup OnBtnDismissPress");
            EngineHost.RunFor(1f);
            Assert.True(root.panLevelSelectionScreen.gameObject.activeSelf);
            Assert.Equal("(2/2)", region1.lbTrophySeriesMissionsCompleted.text);

            // GetNextMission now returns the series' remaining mission, because the first one was
            // marked as won.
            Mission last = City(0).TrophySeries.GetNextMission();
            last.SetSuccess(true);
            root.panLevelSelectionScreen.gameObject.SetActive(false);
            trophyScreen.SetData(last, UIRegionTrophySeriesController.TrophySeriesScreenState.PostMission);
            root.panLevelSelectionScreen.gameObject.SetActive(true);
            EngineHost.RunFor(1f);
            Assert.False(City(1).IsLocked);
            // Two animation-complete events are sent before the region-unlocked widget is
            // expected. The city intro pop-up must not show a second time.
            Game.Touch("press panTrophySeriesScreen OnAnimationComplete", "press panTrophySeriesScreen OnAnimationComplete");
            Assert.True(trophyScreen.wdtRegionUnlocked.gameObject.activeSelf);
            Assert.False(root.panCity3IntroPopup.gameObject.activeSelf);
            Game.Touch("press panTrophySeriesScreen OnViewButtonPress");
            EngineHost.RunFor(1f);
            // After View, the second city's card no longer carries the locked sprite.
            Assert.False(Card<UICityUnreadyWidgetContoller>(root, 1).sprtCityLocked.gameObject.activeSelf);
        }

        [Fact]
        public void AStarQuestPlayedFromItsRegionMapOpensTheTrophyScreenWhoseBackgroundTapStartsIt()
        {
            UIRootController root = ToLevelSelection();
            Game.Touch("press regionMap1 OnClick", "press regionMap1 OnBtnTrophySeriesPress", "press panLevelSelectionScreen OnBtnPlayMissionPress");

            var trophyScreen = root.panTrophySeriesScreen.GetComponent<UIRegionTrophySeriesController>();
            Assert.True(trophyScreen.gameObject.activeSelf);
            // The background collider has to be enabled, since tapping the background is what
            // starts the mission.
            Assert.True(trophyScreen.txrBg.GetComponent<BoxCollider>().enabled);
            Game.Touch("press panTrophySeriesScreen OnClick");
            EngineHost.RunFor(2f);
            // The star mission has not been won, so GetNextMission still returns the mission that
            // was just started, and its scene is the one that should be loaded.
            Assert.Equal(City(0).TrophySeries.GetNextMission().Scene.Name, Application.loadedLevelName);
        }

        [Fact]
        public void SettingsAndOptionsKeepWhatIsChangedAndCreditsAndStoryOpenAndClose()
        {
            UIRootController root = Game.LaunchToUIScene();
            bool mute = AudioManager.Instance.GetAudioState();
            // Settings is left and opened again, so the music state is read back from a reopened
            // screen and not from the one that was just tapped.
            Game.Touch("press btnSettings OnClick", "press panSettingsScreen OnMusicButtonPress", "press btnBack OnClick", "press btnSettings OnClick");
            Assert.Equal(!mute, AudioManager.Instance.GetAudioState());
            var settings = root.panSettingsScreen.GetComponent<UISettingsScreenController>();
            Assert.Equal(!mute, settings.wdtMusicOffButton.gameObject.activeSelf);

            Game.Touch("press btnOptions OnClick");
            // Program.Touch answers with text that starts with "typed" when typing into a label
            // worked. The options screen reads the city id and the quest number from these two
            // labels.
            foreach (string line in new[] { "type lbChallengeQuestCityId " + City(0).Id, "type lbChallengeQuest 3" })
                Assert.StartsWith("typed", ProjectZ.Host.Program.Touch(line));
            Game.Touch("press panOptionsScreen OnBtnChallengeQuestPress", "press btnBack OnClick");
            // After the challenge-quest option, the first city's next hunting mission is expected
            // to be number 2.
            Assert.Equal(2u, City(0).HuntingSeries.GetNextMission().Number);

            Game.Touch("press btnCredits OnClick");
            Assert.Equal("Version 1.0.0", root.panCreditsScreen.GetComponent<UICreditsScreenController>().lbVersion.text);
            Game.Touch("press btnBack OnClick", "press btnStory OnClick");
            Assert.True(root.panStoryPage1Screen.gameObject.activeSelf);
            // Six taps take the story through its pages until it closes and the main menu shows
            // again.
            for (int tap = 0; tap < 6; tap++) Game.Touch("press panStoryPage1Screen OnTap");
            Assert.False(root.panStoryPage1Screen.gameObject.activeSelf);
            Assert.True(root.panMainMenuScreen.gameObject.activeSelf);
        }
    }
}
