// A mission played to its end from the start (the tutorial mission of a fresh data folder): the
// HUD, the outcomes and their screens, the reward, the series, levels, pause and quit, powerups and
// the session record.
using System.Collections.Generic;
using System.Linq;
using Cynora.Behaviours;
using Cynora.ProjectZ;
using ProjectZ.Server;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class MissionPlayTests
    {
        private readonly List<MissionEndEventArgs> ended = new List<MissionEndEventArgs>();

        private ArcherController StartTutorialMission(System.Action setup = null)
        {
            return Game.StartTutorialMission(() =>
            {
                Messenger.AddListener<MissionEndEventArgs>("MissionEnded", ended.Add);
                setup?.Invoke();
            });
        }

        private static UIRootController Root { get { return Object.FindObjectOfType<UIRootController>(); } }

        private static UIGameOverScreenBaseController GameOver { get { return Root.panGameOverScreen.GetComponent<UIGameOverScreenBaseController>(); } }

        // Head shots at the tutorial's three zombies as they come (the third spawns 5 s in).
        private static void KillEveryZombie()
        {
            for (int i = 0; i < 3; i++)
            {
                Game.Shoot();
                EngineHost.RunFor(3.5f);
            }
        }

        [Fact]
        public void TheHUDShowsTheArrowsAndTheZombiesLeft()
        {
            ArcherController archer = StartTutorialMission();
            var hud = Root.panHUDScreen.GetComponent<UIHUDScreenController>();
            Assert.Equal("3/3", hud.lbZombieCount.text);
            Game.Shoot();
            EngineHost.RunFor(3f);
            Assert.Equal((archer.arrowsLeft).ToString(), hud.lbCapacity.text);
            Assert.Equal("2/3", hud.lbZombieCount.text);
        }

        // The survivor's marker under the HUD root, with its role.
        [Fact]
        public void TheHUDMarksTheHumanWithItsRoleOnceTheMissionStarts()
        {
            StartTutorialMission();
            UIFollowTarget marker = HUDRoot.go.GetComponentsInChildren<UIFollowTarget>().Single(follow => follow.target.tag == Tags.Survivor);
            Assert.Equal("HUMAN", marker.GetComponentInChildren<UILabel>().text);
        }

        // Level 2 needs 100 XP; a win gives 50.
        [Fact]
        public void ASuccessShowsItsOutcomeAndRewardCreditsTheWalletAdvancesTheSeriesAndLevelsUp()
        {
            StartTutorialMission(() => PlayerPrefs.SetInt("Current_XP", 50));
            KillEveryZombie();
            EngineHost.RunFor(8f);
            Assert.True(ended.Single().MissionSuccess);
            var outcome = GameOver.wdtMissionOutcome.GetComponent<UIGameOverScreenMissionOutcome>();
            Assert.Equal("QUEST COMPLETED", outcome.lbMissionOutcome.text);
            Assert.Equal("THE SURVIVOR MADE IT.", outcome.lbMissionOutcomeMessage.text);
            var reward = GameOver.txrRewardBox.GetComponent<UIGameOverScreenRewardController>();
            Assert.Equal(new[] { "20", "30", "50" }, new[] { reward.lbMissionReward.text, reward.lbHeadshotReward.text, reward.lbTotalReward.text });
            Assert.Equal(150u, Wallet.Instance.Cash);
            Assert.Equal(2, LevelManager.Instance.CurrentLevel);
            Assert.True(Root.panLevelUpPopUpScreen.gameObject.activeSelf);

            // A new launch keeps it: the tutorial has moved on, so the start screen comes up.
            string folder = EngineHost.DataFolder;
            Game.Restart(folder);
            Assert.Equal(1, PlayerPrefs.GetInt("currentTutorial"));
            Assert.Equal(150u, Wallet.Instance.Cash);
        }

        [Fact]
        public void RunningOutOfArrowsAndGivingUpFailsWithoutAdvancingTheSeries()
        {
            ArcherController archer = StartTutorialMission();
            archer.arrowsLeft = 1;
            Game.Shoot();
            EngineHost.RunFor(3f);
            Assert.True(Root.panRanOutOfArrowsScreen.gameObject.activeSelf);
            Game.Touch("press panRanOutOfArrowsScreen OnBtnDismissPress");
            EngineHost.RunFor(2f);
            Assert.Equal(FailureReason.OutOfArrows, ended.Single().FailureReason);
            Assert.Equal("QUEST FAILED", GameOver.wdtMissionOutcome.GetComponent<UIGameOverScreenMissionOutcome>().lbMissionOutcome.text);
            Assert.Equal(0, PlayerPrefs.GetInt("currentTutorial"));
            // A loss pays the mission's fail reward and 10 a head shot.
            EngineHost.RunFor(6f);
            Assert.Equal(100u + 5u + 10u, Wallet.Instance.Cash);
        }

        // The tutorial sends two zombies at once and a third 5 s of play later; a pause holds
        // the schedule.
        [Fact]
        public void ZombiesSpawnOnTheirScheduleInPlayTime()
        {
            StartTutorialMission();
            var spawner = Object.FindObjectOfType<ZombieSpawnManager>();
            Assert.Equal(2, Game.Zombies().Count);
            Assert.Equal(new[] { 1, 1 }, new[] { spawner.SpawnsLeft, spawner.ZombiesLeft });
            Game.Touch("press panHUDScreen OnPauseButtonPress");
            EngineHost.RunFor(10f);
            Assert.Equal(2, Game.Zombies().Count);
            Game.Touch("press panGamePauseScreen OnButtonResumePress");
            EngineHost.RunFor(3.5f);
            Assert.Equal(3, Game.Zombies().Count);
            Assert.Equal(0, spawner.ZombiesLeft);
        }

        // A win gives 50 XP; a level is gained at most once a mission, the XP kept at its threshold
        // (level 3 needs 250, level 4 400).
        [Fact]
        public void AWinLevelsUpOnceAtItsThresholdAndKeepsTheXPThere()
        {
            string folder = Game.NewDataFolder();
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "PlayerPrefs.json"), "{\"Ints\":{\"userLevel\":2,\"Current_XP\":240}}");
            Game.LaunchToUIScene(folder);
            int levelUps = 0;
            Messenger.AddListener("LevelUp", () => levelUps++);
            Mission hunt = RegionManager.Instance.GetFirstRegion().HuntingSeries.GetNextMission();
            var stats = new QuestEndStats(0, 0, 0, new HashSet<PowerupType>(), new List<QuestEndZombieStats>(), null);
            Messenger.Broadcast("MissionEnded", new MissionEndEventArgs(hunt, true, FailureReason.None, stats));
            Assert.Equal((3, 250, 1), (LevelManager.Instance.CurrentLevel, PlayerPrefs.GetInt("Current_XP"), levelUps));
            Messenger.Broadcast("MissionEnded", new MissionEndEventArgs(hunt, true, FailureReason.None, stats));
            Messenger.Broadcast("MissionEnded", new MissionEndEventArgs(hunt, false, FailureReason.Quit, stats));
            Assert.Equal((3, 300, 1), (LevelManager.Instance.CurrentLevel, PlayerPrefs.GetInt("Current_XP"), levelUps));
        }

        [Fact]
        public void QuittingFromThePauseScreenEndsTheMissionAsQuit()
        {
            StartTutorialMission();
            Game.Touch("press panHUDScreen OnPauseButtonPress", "press panGamePauseScreen OnButtonQuitPress", "press prefabTwoBtnAlertView(Clone) OnBtnTwoClick");
            EngineHost.RunFor(1f);
            Assert.Equal(FailureReason.Quit, ended.Single().FailureReason);
            Assert.True(Root.panGameOverScreen.gameObject.activeSelf);
        }

        // Each powerup button takes one unit: bullet time slows the zombies while the archer aims,
        // the fatal arrow kills with a body hit, the radar shows the zombies.
        [Fact]
        public void ThePowerupsTakenFromTheInventoryWorkAsTheirCodeSays()
        {
            StartTutorialMission(() => { PowerupsInventory.Instance.AddBulletTime(1); PowerupsInventory.Instance.AddFatal(1); PowerupsInventory.Instance.AddRadar(1); });
            ZombieLegacyController zombie = Game.Zombies()[0];
            Game.Touch("press panHUDScreen OnBtnBulletTimePress");
            Assert.Equal(0u, PowerupsInventory.Instance.Count(PowerupType.BulletTime));
            ProjectZ.Host.Program.Touch("hold Shoot");
            float before = zombie.transform.position.z;
            EngineHost.RunFor(1f);
            Assert.InRange(before - zombie.transform.position.z, 0.3f * 1.5f - 0.05f, 0.3f * 1.5f + 0.05f);
            ProjectZ.Host.Program.Touch("release Shoot");
            EngineHost.RunFor(4f);

            Game.Touch("press panHUDScreen OnBtnFatalPress");
            ZombieLegacyController near = Game.Zombies()[0];
            near.transform.position = new Vector3(0f, 0f, 6f);
            Game.Shoot();
            EngineHost.RunFor(3f);
            Assert.False(near.Alive);

            Game.Touch("press panHUDScreen OnBtnRadarPress");
            var radar = Root.panHUDScreen.GetComponent<UIHUDPowerupsController>().radarObject;
            Assert.True(radar.activeInHierarchy);
            Assert.Equal(new uint[] { 0, 0, 0 }, new[] { PowerupType.BulletTime, PowerupType.FatalArrow, PowerupType.Radar }.Select(PowerupsInventory.Instance.Count));
        }

        // The controls introduction (tutorial step TAP_THE_SCREEN) in the first hunt: the look-around
        // hint, then after the slider the aim hint, a zombie being in the main camera's view. Its
        // mission won, the bow is taken away and the step is buying a weapon: Next leads to the
        // induction screen.
        [Fact]
        public void TheControlsIntroductionEndsWithNoBowAndNextLeadsToBuyingOne()
        {
            Game.LaunchToUIScene(tutorial: TutorialState.TAP_THE_SCREEN);
            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", ended.Add);
            Loadout.Instance.CurrentBow = BowShop.Instance.DefaultBow;
            Game.BeginFirstHunt();
            UIControlsIntroduction intro = Root.panHUDScreen.GetComponent<UIHUDScreenController>().controlsIntroduction;
            Assert.True(intro.wdtLookAroundInst.gameObject.activeSelf);
            Game.Touch("press controlsIntroduction OnHorizontalSliderPressed");
            Assert.Equal((false, false, true), (intro.wdtLookAroundInst.gameObject.activeSelf, intro.wdtLocateZombie.gameObject.activeSelf, intro.wdtAimInst.gameObject.activeSelf));

            for (int i = 0; i < 3; i++)
            {
                Game.Shoot();
                EngineHost.RunFor(3.5f);
            }
            EngineHost.RunFor(2f);
            Assert.True(ended.Single().MissionSuccess);
            Assert.Null(Loadout.Instance.CurrentBow);
            Assert.Equal(TutorialState.BuyWeapon, TutorialManager.Instance.CurrentTutorialState);
            Game.Touch("press wdtButtons OnBtnNextPress");
            Assert.True(Root.panInductionScreen.gameObject.activeSelf);
        }

        // The radar, on once the tutorial's three zombies are out (placed apart, the last found the
        // nearest): a blip for each live zombie and for the survivor; the zombie with the least time
        // to the survivor (distance over speed) blinks, its blip alone going dark.
        [Fact]
        public void TheRadarShowsEachLiveZombieAndTheHumanAndBlinksTheOneWithTheLeastTimeToItsTarget()
        {
            StartTutorialMission(() => PowerupsInventory.Instance.AddRadar(1));
            EngineHost.RunFor(5.5f);
            List<ZombieLegacyController> zombies = Game.Zombies();
            for (int i = 0; i < zombies.Count; i++)
            {
                zombies[i].name = "zombie" + i;
                zombies[i].transform.position = new Vector3(0f, 0f, 30f - 10f * i);
            }
            Game.Touch("press panHUDScreen OnBtnRadarPress");
            GameObject survivor = GameObject.FindGameObjectWithTag(Tags.Survivor);
            ZombieLegacyController first = zombies.OrderBy(z => Vector3.Distance(z.transform.position, survivor.transform.position)
                / (z.GetComponent<ZombieLegacyLocomotionController>().speed * z.GetComponent<ZombieLegacyLocomotionController>().speedMultiplier)).First();

            var radar = Root.panHUDScreen.GetComponent<UIHUDPowerupsController>().radarObject.GetComponent<RadarController>();
            UISprite[] blips = radar.blipsContainer.GetComponentsInChildren<UISprite>();
            Assert.Equal(zombies.Select(z => "blip-" + z.name).Append("blip-" + survivor.name).OrderBy(name => name), blips.Select(blip => blip.name).OrderBy(name => name));
            var dark = new HashSet<string>();
            for (int i = 0; i < 30; i++)
            {
                EngineHost.Frame();
                dark.UnionWith(blips.Where(blip => blip.alpha == 0f).Select(blip => blip.name));
            }
            Assert.Equal(new[] { "blip-" + first.name }, dark);
        }

        // The first hunt, chosen on the mission screen, quit at once: its session reaches the
        // server; a target lost tells its own reason.
        [Fact]
        public void AHuntFromTheMissionScreenIsRecordedOnTheServer()
        {
            Game.LaunchToUIScene();
            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", ended.Add);
            using (var server = new GameServer().Start())
            {
                Loadout.Instance.CurrentBow = BowShop.Instance.DefaultBow;
                Game.BeginFirstHunt();
                Assert.Equal(2, Game.Zombies().Count);
                Game.Touch("press panHUDScreen OnPauseButtonPress", "press panGamePauseScreen OnButtonQuitPress", "press prefabTwoBtnAlertView(Clone) OnBtnTwoClick");
                for (int i = 0; i < 200 && server.SessionRecords.Count == 0; i++)
                {
                    EngineHost.Frame();
                    System.Threading.Thread.Sleep(10);
                }
                var record = (System.Collections.Hashtable)MiniJSON.jsonDecode(server.SessionRecords.Single());
                var metadata = (System.Collections.Hashtable)record["metadata"];
                Assert.Equal(new object[] { 1, 1, false }, new[] { metadata["cityNumber"], metadata["questNumber"], metadata["questSuccess"] });
            }
            Assert.Equal(FailureReason.Quit, ended.Single().FailureReason);
        }

        [Fact]
        public void APowerupAwardIsShownAndKept()
        {
            Game.LaunchToUIScene();
            Root.panPowerupRewardScreen.gameObject.SetActive(true);
            Game.Restart(EngineHost.DataFolder);
            Assert.Equal(new uint[] { 3, 3, 3 }, new[] { PowerupType.BulletTime, PowerupType.FatalArrow, PowerupType.Radar }.Select(PowerupsInventory.Instance.Count));
        }
    }
}
