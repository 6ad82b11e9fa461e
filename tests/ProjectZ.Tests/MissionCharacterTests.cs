// The characters of a mission scene, from a fresh data folder's start to the tutorial mission:
// the archer, its bow and arrows, the zombies and the survivor, through the player's typed lines.
using System.Collections.Generic;
using System.Linq;
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class MissionCharacterTests
    {
        private readonly List<string> heard = new List<string>();

        // The tutorial mission under way, with what it broadcasts written down.
        private ArcherController StartTutorialMission()
        {
            return Game.StartTutorialMission(() =>
            {
                foreach (string name in new[] { "ArrowReleased", "OutOfArrows", "KillCamStart", "KillCamEnd" })
                    if (name.StartsWith("KillCam")) Messenger.AddListener<KillCamOptions>(name, o => heard.Add(name + " " + o.simResult.DamageInfo.damagedPart));
                    else Messenger.AddListener(name, () => heard.Add(name));
                Messenger.AddListener<TargetDeathEventArgs>("TargetKilled", e => heard.Add("TargetKilled " + e.DeathReason));
            });
        }

        [Fact]
        public void TheTutorialMissionPlacesTheArcherWithAFullQuiverAndItsZombiesSpawnAndWalk()
        {
            ArcherController archer = StartTutorialMission();
            Assert.Equal(GameObject.FindGameObjectWithTag(Tags.ArcherMarker).transform.position, archer.transform.position);
            Assert.Equal(Loadout.Instance.CurrentBow.Quiver.Capacity.Current, archer.arrowsLeft);
            List<ZombieLegacyController> zombies = Game.Zombies();
            Assert.Equal(2, zombies.Count);
            float before = zombies[0].transform.position.z;
            EngineHost.RunFor(1f);
            Assert.True(zombies[0].transform.position.z < before - 1f);
            EngineHost.RunFor(5f);
            Assert.Equal(3, Game.Zombies().Count);
        }

        [Fact]
        public void DrawingAndReleasingShootsAnArrowUntilTheQuiverIsEmpty()
        {
            ArcherController archer = StartTutorialMission();
            int arrows = archer.arrowsLeft;
            Game.Shoot();
            Assert.Equal(arrows - 1, archer.arrowsLeft);
            Assert.Contains("ArrowReleased", heard);
            Assert.DoesNotContain("OutOfArrows", heard);
            archer.arrowsLeft = 1;
            Game.Shoot();
            Assert.Equal(0, archer.arrowsLeft);
            Assert.Contains("OutOfArrows", heard);
            heard.Clear();
            Game.Shoot();
            Assert.DoesNotContain("ArrowReleased", heard);
        }

        // Far off, the level shot meets a zombie's head: the kill cam follows it to the kill. Close
        // by, it meets the body: the zombie only loses the arrow's damage, without a kill cam.
        [Fact]
        public void AHeadShotKillsWithTheKillCamAndABodyHitOnlyDamages()
        {
            StartTutorialMission();
            ZombieLegacyController far = Game.Zombies()[0];
            Game.Shoot();
            Assert.Equal("KillCamStart Head", heard.Last());
            EngineHost.RunFor(4f);
            Assert.False(far.Alive);
            Assert.Contains("KillCamEnd Head", heard);

            ZombieLegacyController near = Game.Zombies()[0];
            near.transform.position = new Vector3(0f, 0f, 6f);
            heard.Clear();
            Game.Shoot();
            EngineHost.RunFor(0.5f);
            Assert.DoesNotContain("KillCamStart None", heard);
            Assert.Equal(near.InitialHealth - Loadout.Instance.CurrentBow.Power.Current, near.Health);
            Assert.True(near.Alive);

            // A dead zombie takes no more hits; a fatal body hit kills it.
            near.Hit(new ZombieHitInfo { damage = near.Health, damagedPart = ZombiePart.None });
            Assert.False(near.Alive);
            near.Hit(new ZombieHitInfo { damage = 1f, damagedPart = ZombiePart.Head });
            Assert.Equal(0f, near.Health);
        }

        [Fact]
        public void AZombieThatReachesTheSurvivorKillsIt()
        {
            StartTutorialMission();
            ZombieLegacyController zombie = Game.Zombies()[0];
            zombie.transform.position = GameObject.FindGameObjectWithTag(Tags.Survivor).transform.position + new Vector3(0f, 0f, 1.5f);
            EngineHost.RunFor(3f);
            Assert.Equal(new[] { "TargetKilled KilledByZombie" }, heard.Where(h => h.StartsWith("Target")));
        }

        [Fact]
        public void PausingStopsTheCharactersAndResumingGoesOn()
        {
            ArcherController archer = StartTutorialMission();
            ZombieLegacyController zombie = Game.Zombies()[0];
            Game.Touch("press panHUDScreen OnPauseButtonPress");
            Vector3 paused = zombie.transform.position;
            EngineHost.RunFor(2f);
            Assert.Equal(paused, zombie.transform.position);
            Game.Shoot();
            Assert.DoesNotContain("ArrowReleased", heard);
            Game.Touch("press panGamePauseScreen OnButtonResumePress");
            EngineHost.RunFor(1f);
            Assert.True(zombie.transform.position.z < paused.z);
            Game.Shoot();
            Assert.Contains("ArrowReleased", heard);
        }

        // The device is judged high end (shadows, effects, alpha, 2x anti-aliasing); a level saved
        // by an earlier tutorial is applied at once.
        [Fact]
        public void TheQualityManagerTakesItsSettingsFromTheDeviceClassAndTheSavedLevel()
        {
            Game.Restart(Game.NewDataFolder());
            PlayerPrefs.SetInt("GameQualityManager.QualityLevel", 2);
            var quality = new GameObject("quality").AddComponent<GameQualityManager>();
            Assert.Equal(CoarseDeviceCapabilityModel.HighEnd, quality.CoarseDeviceCapabilityModel);
            Assert.True(quality.ShadowSupported && quality.FXSuppported && quality.AlphaSupported);
            Assert.Equal(2, QualitySettings.antiAliasing);
            Assert.Equal(2, QualitySettings.GetQualityLevel());
        }
    }
}
