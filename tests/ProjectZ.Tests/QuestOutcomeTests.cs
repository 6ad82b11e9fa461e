// Each quest type's outcome, from the start through the player's typed lines: the tutorial's
// survivor, the first hunt's bait, and the first city's contract quests (a saved game at its fifth
// hunt, the contract group's saved pick naming the quest) played to their end.
using System.Collections.Generic;
using System.IO;
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class QuestOutcomeTests
    {
        // Their places in the first city's second contract group (contracts 3 to 8).
        private const int Safehouse = 2, Scientist = 3, SupplyCollector = 4, Refugees = 5;

        private readonly List<string> heard = new List<string>();
        private MissionEndEventArgs ended;

        // From the start to the begin-mission button, pressed: a first launch's tutorial mission, a
        // player past it the first hunt (challenge quest), or with a contract pick the regular quest.
        private Mission Play(int? contract = null, bool tutorial = false)
        {
            heard.Clear();
            ended = null;
            if (tutorial)
            {
                Game.StartTutorialMission(Listen);
                return GameManager.Instance.lastMission;
            }
            string data = Game.NewDataFolder();
            if (contract.HasValue)
                File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"Ints\":{\"city1_hunting_currentMission\":3,\"city1_contract_Group_1_currentMission\":" + contract + "}}");
            Game.LaunchToUIScene(data);
            Loadout.Instance.CurrentBow = BowShop.Instance.DefaultBow;
            Game.Touch("press playButtonWidget OnClick", "press wdtBtnNext OnClick");
            EngineHost.RunFor(1f);
            if (UIRootController.Instance.panStarQuestPopupScreen.gameObject.activeSelf) Game.Touch("press panStarQuestPopupScreen OnBtnDismissPress");
            Game.Touch(contract.HasValue ? "press btnRegularQuestPlay OnClick" : "press btnChallengeQuestPlay OnClick");
            EngineHost.RunFor(6f);
            Listen();
            Game.BeginMission();
            return GameManager.Instance.lastMission;
        }

        // What the quest's humans and its end broadcast, written down.
        private void Listen()
        {
            foreach (string name in new[] { "TargetKilled", "RefugeeKilled" })
                Messenger.AddListener<TargetDeathEventArgs>(name, e => heard.Add(name + " " + e.DeathReason));
            foreach (string name in new[] { "TargetActivityFinished", "RefugeeReachedSafety" })
                Messenger.AddListener(name, () => heard.Add(name + ", zombies alive: " + Game.Zombies().Count));
            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", e => ended = e);
        }

        private void RunToEnd(float seconds = 40f)
        {
            for (float t = 0f; ended == null && t < seconds; t += 0.5f) EngineHost.RunFor(0.5f);
            Assert.NotNull(ended);
        }

        // Every zombie killed as it comes, until the spawns are done.
        private void KillAll()
        {
            for (float t = 0f; ended == null && t < 20f; t += 0.5f)
            {
                foreach (ZombieLegacyController zombie in Game.Zombies()) zombie.Hit(new ZombieHitInfo { damage = zombie.Health, damagedPart = ZombiePart.Head });
                EngineHost.RunFor(0.5f);
            }
            Assert.True(ended.MissionSuccess);
        }

        // The first zombie brought up to the human the quest protects (on its right, where the
        // refugees run).
        private void Attack(string tag)
        {
            Game.Zombies()[0].transform.position = GameObject.FindGameObjectWithTag(tag).transform.position + new Vector3(1.5f, 0f, 0f);
            RunToEnd(10f);
            Assert.False(ended.MissionSuccess);
        }

        private void AssertLost(string mission, string reason)
        {
            Assert.Equal(mission, ended.Mission.Id);
            Assert.Equal(FailureReason.TargetKilledByZombie, ended.FailureReason);
            Assert.Contains(reason, heard);
        }

        [Fact]
        public void TheSurvivorQuestIsWonWhenItsZombiesAreDeadAndLostWithTheSurvivor()
        {
            Assert.Equal(MissionType.Survivor, Play(tutorial: true).Type);
            KillAll();

            Play(tutorial: true);
            Attack(Tags.Survivor);
            AssertLost("city1-tutorial-1", "TargetKilled KilledByZombie");
        }

        [Fact]
        public void TheBaitQuestIsWonWhenItsZombiesAreDeadAndLostWithTheBaitOrTheArrows()
        {
            Assert.Equal(MissionType.Bait, Play().Type);
            KillAll();
            // The game-over screen's Next leads back to the quests, the hunt moved on.
            EngineHost.RunFor(6f);
            Game.Touch("press wdtButtons OnBtnNextPress");
            EngineHost.RunFor(1f);
            UIRootController root = UIRootController.Instance;
            Assert.True(root.panLevelSelectionScreen.gameObject.activeSelf);
            Assert.Equal("(2/6)", root.panLevelSelectionScreen.GetComponent<UIQuestScreenController>().wdtCities[0].GetComponentInChildren<UIChallengeQuestController>().lbQuestProgression.text);

            Play();
            Attack(Tags.Bait);
            AssertLost("city1-hunting-1", "TargetKilled KilledByZombie");

            // Out of arrows, the player gives up on the screen that offers more.
            Play();
            ArcherController archer = UnityEngine.Object.FindObjectOfType<ArcherController>();
            archer.arrowsLeft = 1;
            Assert.StartsWith("holding", ProjectZ.Host.Program.Touch("hold Shoot"));
            EngineHost.RunFor(0.3f);
            Assert.StartsWith("released", ProjectZ.Host.Program.Touch("release Shoot"));
            EngineHost.RunFor(1f);
            Assert.True(UIRootController.Instance.panRanOutOfArrowsScreen.gameObject.activeSelf);
            Game.Touch("press panRanOutOfArrowsScreen OnBtnDismissPress");
            RunToEnd(2f);
            Assert.False(ended.MissionSuccess);
            Assert.Equal(FailureReason.OutOfArrows, ended.FailureReason);
        }

        [Fact]
        public void TheSafehouseQuestIsWonWhenItsZombiesAreDeadAndLostWhenTheyBreachIt()
        {
            Assert.Equal(MissionType.Safehouse, Play(Safehouse).Type);
            KillAll();

            Play(Safehouse);
            Attack(Tags.Safehouse);
            AssertLost("city1-contract-5", "TargetKilled KilledByZombie");
        }

        // The scientist takes both samples (7 s each) and walks to its final target while the
        // zombies are still on their way; with the starter pack's offer already running, the
        // game-over screen's Next leads back to the quests.
        [Fact]
        public void TheScientistQuestIsWonAtTheFinalTargetAfterTheSamplesAndLostWithTheScientist()
        {
            Assert.Equal(MissionType.Scientist, Play(Scientist).Type);
            float start = Time.time;
            RunToEnd();
            Assert.True(ended.MissionSuccess);
            Assert.Equal(new[] { "TargetActivityFinished, zombies alive: 2" }, heard);
            Assert.True(Time.time - start > 14f);
            StarterPackManager.Instance.ActivateStarterPack();
            EngineHost.RunFor(6f);
            Game.Touch("press wdtButtons OnBtnNextPress");
            Assert.True(UIRootController.Instance.panLevelSelectionScreen.gameObject.activeSelf);

            Play(Scientist);
            Attack(Tags.Scientist);
            AssertLost("city1-contract-6", "TargetKilled KilledByZombie");
        }

        [Fact]
        public void TheSupplyCollectorQuestIsWonWhenItsZombiesAreDeadAndLostWithTheCollector()
        {
            Assert.Equal(MissionType.SupplyCollector, Play(SupplyCollector).Type);
            KillAll();

            Play(SupplyCollector);
            Attack(Tags.SupplyCollector);
            AssertLost("city1-contract-7", "TargetKilled KilledByZombie");
        }

        [Fact]
        public void TheRefugeesQuestIsWonWhenEveryRefugeeReachesSafetyAndLostWithOne()
        {
            Assert.Equal(MissionType.ChasingRefugees, Play(Refugees).Type);
            RunToEnd();
            Assert.True(ended.MissionSuccess);
            Assert.Equal(new[] { "RefugeeReachedSafety, zombies alive: 2", "RefugeeReachedSafety, zombies alive: 2" }, heard);

            Play(Refugees);
            Attack(Tags.Refugee);
            AssertLost("city1-contract-8", "RefugeeKilled KilledByZombie");
        }
    }
}
