/*
 * Drives region and mission series through End, which records a mission's result and broadcasts
 * MissionEnded, and checks what each series offers next, trophy completion, region unlocking,
 * contract groups, the series health override and the tutorial states. Most tests restart on the
 * same data folder before asserting, so the progress they check has been saved and reloaded.
 */
using System;
using Cynora.Behaviours;
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class MissionProgressionTests
    {
        /// <summary>
        /// Looked up again on each use, so after Game.Restart it is the reloaded region, not one
        /// from before the restart.
        /// </summary>
        private static RegionData FirstRegion { get { return RegionManager.Instance.GetFirstRegion(); } }

        // As GameManager ends a mission: the series hears the result, then "MissionEnded" goes out.
        private static void End(Mission mission, bool success)
        {
            mission.SetSuccess(success);
            Messenger.Broadcast("MissionEnded", new MissionEndEventArgs(mission, success, FailureReason.None, null));
        }

        [Fact]
        public void AFreshPlayerGetsTheFirstMissionsAndAWinAdvancesTheSeriesAcrossRestarts()
        {
            string data = Game.NewDataFolder();
            Game.Restart(data);

            Assert.False(FirstRegion.IsLocked);
            Assert.Equal("city1-tutorial-1", FirstRegion.TutorialSeries.GetNextMission().Id);
            Assert.Equal("city1-trophy-1", FirstRegion.TrophySeries.GetNextMission().Id);
            Mission first = FirstRegion.HuntingSeries.GetNextMission();
            Assert.Equal("city1-hunting-1", first.Id);

            End(first, true);
            Assert.Equal("city1-hunting-2", FirstRegion.HuntingSeries.GetNextMission().Id);

            // Restarting on the same folder still offers mission 2, and one won hunting mission
            // counts as region progression 1.
            Game.Restart(data);
            Assert.Equal("city1-hunting-2", FirstRegion.HuntingSeries.GetNextMission().Id);
            Assert.Equal(1u, FirstRegion.GetRegionProgression());
        }

        [Fact]
        public void AFailedMissionKeepsTheSeriesWhereItWas()
        {
            string data = Game.NewDataFolder();
            Game.Restart(data);

            // A loss on a fresh player; after the restart the series still offers mission 1.
            End(FirstRegion.HuntingSeries.GetNextMission(), false);
            Game.Restart(data);

            Assert.Equal("city1-hunting-1", FirstRegion.HuntingSeries.GetNextMission().Id);
        }

        [Fact]
        public void FinishingTheTrophySeriesAndUnlockingTheNextRegionShowInRegionManager()
        {
            string data = Game.NewDataFolder();
            Game.Restart(data);
            Assert.Equal("city1", RegionManager.Instance.GetLastUnlockedRegion().Id);
            Assert.True(RegionManager.Instance.GetRegion("city2").IsLocked);

            // city1's trophy series is completed by two wins: after the first it is not yet
            // complete.
            End(FirstRegion.TrophySeries.GetNextMission(), true);
            Assert.False(FirstRegion.TrophySeries.IsCompleted);
            End(FirstRegion.TrophySeries.GetNextMission(), true);
            Assert.True(FirstRegion.TrophySeries.IsCompleted);
            // Unlocking is its own call; after it and the restart, city2 is the last unlocked
            // region while city3 stays locked.
            RegionManager.Instance.UnlockNextRegion();

            Game.Restart(data);
            Assert.True(FirstRegion.TrophySeries.IsCompleted);
            // Once completed, the series still names its last mission, city1-trophy-2, as next.
            Assert.Equal("city1-trophy-2", FirstRegion.TrophySeries.GetNextMission().Id);
            Assert.Equal("city2", RegionManager.Instance.GetLastUnlockedRegion().Id);
            Assert.True(RegionManager.Instance.GetRegion("city3").IsLocked);
        }

        [Fact]
        public void ContractKillingOpensItsNextGroupWhenTheHuntingSeriesReachesItsMissionNumber()
        {
            string data = Game.NewDataFolder();
            Game.Restart(data);
            Mission contract = FirstRegion.ContractKillingSeries.GetNextMission();
            Assert.Equal("city1-contract-1", contract.Id);

            // A win draws another mission of the same group: with two, the other one.
            End(contract, true);
            Assert.Equal("city1-contract-2", FirstRegion.ContractKillingSeries.GetNextMission().Id);

            // The second group opens at hunting mission 3.
            End(FirstRegion.HuntingSeries.GetNextMission(), true);
            // After these two wins the hunting series stands at mission 3, so the contract check
            // after the restart draws city1-contract-3.
            End(FirstRegion.HuntingSeries.GetNextMission(), true);
            Game.Restart(data);
            Assert.Equal("city1-contract-3", FirstRegion.ContractKillingSeries.GetNextMission().Id);
        }

        [Fact]
        public void AMissionWithoutARequiredKeyFailsToLoad()
        {
            Game.Restart(Game.NewDataFolder());
            // The unaltered hunting-1 file; each case below renames one key so the constructor
            // cannot find it.
            string json = Resources.Load<TextAsset>("Data/Regions/city1/hunting/hunting-1").text;

            // A missing zombies key surfaces as NullReferenceException and a missing version key
            // as ArgumentNullException; the test pins these exact exception types.
            Assert.Throws<NullReferenceException>(() => new Mission(json.Replace("\"zombies\"", "\"noZombies\""), FirstRegion, FirstRegion.HuntingSeries));
            Assert.Throws<ArgumentNullException>(() => new Mission(json.Replace("\"version\"", "\"noVersion\""), FirstRegion, FirstRegion.HuntingSeries));
        }

        [Fact]
        public void TheSeriesHealthOverrideAppliesOnlyToMissionsInItsRange()
        {
            Game.Restart(Game.NewDataFolder());
            NormalSeries hunting = FirstRegion.HuntingSeries;

            // city1's hunting series sets plumber zombies to 4 in missions 2 to 3; the files say 2.
            Assert.Equal(new[] { 2f, 4f, 4f, 2f, 2f }, hunting.missions.ConvertAll(m => m.ZombieInfos[0].Health));
            // Worked: missions 2 and 3 (indexes 1 and 2) read 4 for the first zombie entry and the
            // rest keep 2, while the second entry in mission 2 keeps 3, so only the first entry's
            // kind is overridden.
            Assert.Equal(3f, hunting.missions[1].ZombieInfos[1].Health);
        }

        [Fact]
        public void TheTutorialStartsPendingAndEachWonMissionMovesItOnUntilDone()
        {
            string data = Game.NewDataFolder();
            Game.Restart(data);
            TutorialManager tutorial = UnityPersistentSingleton<TutorialManager>.Instance;
            EngineHost.Frame();
            Assert.Equal(TutorialState.Pending, tutorial.CurrentTutorialState);

            Mission mission = FirstRegion.TutorialSeries.GetNextMission();
            // The same tutorial mission is ended twice: a loss already moves Pending to
            // ControlsIntro, and the win that follows moves it to Archery.
            End(mission, false);
            Assert.Equal(TutorialState.ControlsIntro, tutorial.CurrentTutorialState);
            End(mission, true);
            Assert.Equal(TutorialState.Archery, tutorial.CurrentTutorialState);

            Game.Restart(data);
            // The singleton is fetched again after the restart, and a frame is run before its
            // state is read, as at the start.
            tutorial = UnityPersistentSingleton<TutorialManager>.Instance;
            EngineHost.Frame();
            Assert.Equal(TutorialState.Archery, tutorial.CurrentTutorialState);
            // Ten hunting wins from Archery reach Done; only the end state is asserted, not the
            // steps on the way.
            for (int i = 0; i < 10; i++) End(FirstRegion.HuntingSeries.GetNextMission(), true);
            Assert.Equal(TutorialState.Done, tutorial.CurrentTutorialState);
        }
    }
}
