/*
 * Tests the bow shop, the upgrade screen, the weapon swap list, the unmet-recommendation screen,
 * and the powerup suggestions that follow repeated losses. Most tests start from Start, which
 * launches to the UI scene, gives the listed bows for free and equips the first of them. Screens
 * are then driven by name through Game.Touch. Losses are not played out: Lose broadcasts the
 * MissionEnded message with hand-made statistics, and PowerupSuggestionsManager reacts to it.
 * Persistence is checked with Game.Restart on the same data folder, after which singletons such as
 * BowShop have to be looked up again.
 */
using System.Collections.Generic;
using System.Linq;
using Cynora.ProjectZ;
using Cynora.Types;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class GearTests
    {
        /// <summary>
        /// The second button of the two-button alert is the one that confirms a purchase or quit.
        /// </summary>
        private const string Confirm = "press prefabTwoBtnAlertView(Clone) OnBtnTwoClick";

        // From the start, the tutorial done and the given bows owned, the first of them equipped.
        private static UIRootController Start(params string[] ownedBows)
        {
            UIRootController root = Game.LaunchToUIScene();
            foreach (string id in ownedBows)
                PurchaseableManager.Instance.PurchaseForFree(BowShop.Instance.GetBow(id).Purchaseable);
            Loadout.Instance.CurrentBow = BowShop.Instance.GetBow(ownedBows[0]);
            return root;
        }

        [Fact]
        public void TheShopFromTheMainMenuListsTheBowsAndSellsOneOnlyForMoneyTheWalletHolds()
        {
            UIRootController root = Start("hunter-bow");
            var shop = root.panShopScreen.GetComponent<UIShopScreenController>();
            Bow recurve = BowShop.Instance.GetBow("recurve-bow");
            Game.Touch("press playButtonWidget OnClick", "press wdtBtnBowShop OnClick");
            Assert.True(shop.gameObject.activeSelf);
            Assert.Equal(new[] { "BOW_HUNTER_NAME", "BOW_RECURVE_NAME", "BOW_COMPOUND_NAME" },
                Enumerable.Range(0, shop.grdBow.transform.childCount).Select(i => shop.grdBow.transform.GetChild(i).GetComponentInChildren<UILabel>().text));

            // The second bow in the grid is the recurve. With the 5 gold of a new game it cannot
            // be bought for 40, so the in-app purchase pop-up opens and nothing changes hands.
            Game.Touch("press wdtBow(Clone)#2 OnClick", "press panShopScreen OnPurchaseByGoldButtonPress");
            Assert.Equal("40", shop.lbGoldValue.text);
            Assert.True(root.panIAPPopUpScreen.gameObject.activeSelf);
            Assert.Equal(5u, Wallet.Instance.Gold);
            Assert.DoesNotContain(recurve, Loadout.Instance.OwnedBows);

            root.panIAPPopUpScreen.gameObject.SetActive(false);
            // 5 + 40 = 45 gold. The purchase takes 40 of it, which is why 5 remains afterwards.
            Wallet.Instance.DepositGold(40);
            Game.Touch("press panShopScreen OnPurchaseByGoldButtonPress", Confirm);
            Assert.Equal(5u, Wallet.Instance.Gold);
            Assert.Contains(recurve, Loadout.Instance.OwnedBows);
            Assert.True(shop.buttonEquip.gameObject.activeSelf);
            Game.Touch("press panShopScreen OnEquipButtonPress");
            Assert.Same(recurve, Loadout.Instance.CurrentBow);
            Assert.True(shop.buttonCurrentelyEquipped.gameObject.activeSelf);
        }

        [Fact]
        public void OnTheUpgradeScreenANextLevelIsPaidAndRaisesTheBowALowerOneLowersItAndTheTopIsNotPassed()
        {
            UIRootController root = Start("hunter-bow");
            Bow bow = Loadout.Instance.CurrentBow;
            var layout = root.panUpgradeScreen.GetComponent<UIUpgradeScreenLayoutController>();
            Game.Touch("press playButtonWidget OnClick", "press btnUpgrade OnClick");
            Assert.Equal("1+1", layout.lbBowSightValue.text);
            Assert.Equal("5", layout.lbGoldPrice.text);

            // The first bow-sight level costs 5, exactly the starting gold, so gold drops to 0
            // once the confirmation is pressed.
            Game.Touch("press panUpgradeScreen OnPurchaseByGoldButtonPress", Confirm);
            Assert.Equal(0u, Wallet.Instance.Gold);
            Assert.Equal(2, bow.BowSight.Pins.Current);
            Assert.Equal("2+1", layout.lbBowSightValue.text);

            // Moving two levels down and equipping lowers the pins to 1. The assertion below also
            // expects the last activated upgrade to read 1.
            Game.Touch("press panUpgradeScreen OnButtonLevelDownPress", "press panUpgradeScreen OnButtonLevelDownPress", "press panUpgradeScreen OnEquipButtonPress");
            Assert.Equal(1, bow.BowSight.Pins.Current);
            Assert.Equal(1, bow.GetLastActivatedUpgrade(BowComponentCode.BowSight));

            // Grip is chosen first, then three level-up presses are made. The screen ends on LEVEL
            // 3, as the test's name says the top should not be passed.
            Game.Touch("press grip OnClick", "press panUpgradeScreen OnButtonLevelUpPress", "press panUpgradeScreen OnButtonLevelUpPress", "press panUpgradeScreen OnButtonLevelUpPress");
            Assert.Equal("LEVEL 3", layout.lbLevel.text);
            Assert.Equal("1+1.5", layout.lbStabilityValue.text);
        }

        [Fact]
        public void TheWeaponSwapScreenListsTheOwnedBowsEachTimeItOpens()
        {
            UIRootController root = Start("hunter-bow", "recurve-bow");
            var swap = root.panWeaponSwapScreen.GetComponent<UISwapOutWeaponScreenController>();
            // The screen is opened twice and the same list is required both times, so entries
            // added on one opening must not pile up on the next. The frame after each SetActive
            // lets the screen react to being enabled or disabled.
            foreach (int opening in new[] { 1, 2 })
            {
                root.panWeaponSwapScreen.gameObject.SetActive(true);
                EngineHost.Frame();
                Assert.Equal(Loadout.Instance.OwnedBows, Enumerable.Range(0, swap.gridBowComponents.transform.childCount)
                    .Select(i => swap.gridBowComponents.transform.GetChild(i).GetComponent<UIWeaponShopBowSelectController>().bow));
                root.panWeaponSwapScreen.gameObject.SetActive(false);
                EngineHost.Frame();
            }
        }

        [Fact]
        public void AnotherOwnedBowChosenInTheShopBecomesTheCurrentOneAfterARestartToo()
        {
            Start("hunter-bow", "compound-bow");
            // The third bow in the grid is the compound. The restart below reloads from the same
            // data folder to show that the choice was saved.
            Game.Touch("press playButtonWidget OnClick", "press wdtBtnBowShop OnClick", "press wdtBow(Clone)#3 OnClick", "press panShopScreen OnEquipButtonPress");
            Assert.Equal("compound-bow", Loadout.Instance.CurrentBow.Id);

            Game.Restart(EngineHost.DataFolder);
            Assert.Equal("compound-bow", Loadout.Instance.CurrentBow.Id);
        }

        [Fact]
        public void AMissionAskingForMoreThanTheBowHasShowsTheUnmetValuesAndLeadsToTheirUpgrade()
        {
            UIRootController root = Start("hunter-bow");
            // The first mission in any region whose recommended Power is above 1 exceeds the Power
            // of a new bow. First throws if no such mission exists.
            Mission mission = RegionManager.Instance.GetAllRegions().SelectMany(region => region.HuntingSeries.missions)
                .First(m => m.GetRecommendedGears().TryGetValue(BowAttributeCode.Power, out BaseValue power) && power.CompareTo(new IntBackedValue(1)) > 0);
            var screen = root.panRecommendationsNotMetScreen.GetComponent<UIRecommendationNotMetScreenController>();
            screen.SetMission(mission, GameType.Offline);
            root.panRecommendationsNotMetScreen.gameObject.SetActive(true);

            Assert.True(screen.wdtRecommendedGears[0].gameObject.activeSelf);
            // Only the first recommendation row is shown for this mission: the Power it asks for,
            // next to the bow's current value of 1.
            Assert.False(screen.wdtRecommendedGears[1].gameObject.activeSelf);
            Assert.Equal("POWER", screen.lbGearName[0].text);
            Assert.Equal(mission.GetRecommendedGears()[BowAttributeCode.Power].ToString(), screen.lbRecommendedValues[0].text);
            Assert.Equal("1", screen.lbCurrentValues[0].text);

            Game.Touch("press panRecommendationsNotMetScreen OnButtonUpgradePress");
            Assert.True(root.panUpgradeScreen.gameObject.activeSelf);
            Assert.Equal("1+1", root.panUpgradeScreen.GetComponent<UIUpgradeScreenLayoutController>().lbPowerValue.text);
        }

        private static void Lose(Mission mission, ZombieType killer = null, bool damagedLeft = false, PowerupType? used = null)
        {
            // The mission-end statistics carry the powerups used, a single zombie entry whose
            // Damaged flag is set from damagedLeft, and the killer's entry, or null when no killer
            // is given. Each call counts as one failed run of the mission.
            var stats = new QuestEndStats(0, 0, 0, new HashSet<PowerupType>(used.HasValue ? new[] { used.Value } : new PowerupType[0]),
                new List<QuestEndZombieStats> { new QuestEndZombieStats { Damaged = damagedLeft } },
                killer == null ? null : new QuestEndZombieStats { ZombieType = killer });
            Messenger.Broadcast("MissionEnded", new MissionEndEventArgs(mission, false, FailureReason.TargetKilledByZombie, stats));
        }

        [Fact]
        public void EveryThirdLossOfAMissionSuggestsAPowerupToBuyOrForOneOwnedATip()
        {
            Game.LaunchToUIScene();
            var manager = PowerupSuggestionsManager.Instance;
            Mission mission = RegionManager.Instance.GetFirstRegion().HuntingSeries.GetNextMission();
            // Two losses of the same mission give no suggestion yet. The third one does, and being
            // killed by a sprinter leads to BulletTime, which the player does not own, so it is
            // offered for purchase.
            Lose(mission, ZombieType.SprinterMaleZombie);
            Lose(mission, ZombieType.SprinterMaleZombie);
            Assert.Equal(SuggestionType.None, manager.IsSuggestionAvailable);
            Lose(mission, ZombieType.SprinterMaleZombie);
            Assert.Equal(SuggestionType.Purchase, manager.IsSuggestionAvailable);
            Assert.Equal(PowerupType.BulletTime, manager.GetSuggestedPowerup());

            manager.ClearSuggestion();
            // With a fatal arrow in the inventory, the suggestion after three losses that leave a
            // damaged zombie behind is FatalArrow. Because it is already owned, it comes as a tip
            // instead of a purchase.
            PowerupsInventory.Instance.AddFatal(1);
            Lose(mission, damagedLeft: true);
            Lose(mission, damagedLeft: true);
            Lose(mission, damagedLeft: true);
            Assert.Equal(SuggestionType.Tip, manager.IsSuggestionAvailable);
            Assert.Equal(PowerupType.FatalArrow, manager.GetSuggestedPowerup());
        }

        [Fact]
        public void TheSuggestionFollowsHowTheMissionWasLostAndMovesOnFromOneAlreadyUsed()
        {
            Game.LaunchToUIScene();
            var manager = PowerupSuggestionsManager.Instance;
            List<Mission> missions = RegionManager.Instance.GetFirstRegion().HuntingSeries.missions;
            // Losses with no killer and no damaged zombie lead to Radar. A fat female killer leads
            // to BulletTime even though Radar was used in those losses.
            for (int i = 0; i < 3; i++) Lose(missions[0]);
            Assert.Equal(PowerupType.Radar, manager.GetSuggestedPowerup());
            for (int i = 0; i < 3; i++) Lose(missions[0], ZombieType.FatFemaleZombie, used: PowerupType.Radar);
            Assert.Equal(PowerupType.BulletTime, manager.GetSuggestedPowerup());
            // Suggested before and used in the last loss: the next rule's powerup instead.
            for (int i = 0; i < 3; i++) Lose(missions[0], ZombieType.FatFemaleZombie, used: PowerupType.BulletTime);
            Assert.Equal(PowerupType.Radar, manager.GetSuggestedPowerup());

            // A win, or a loss of another mission, starts the count again.
            manager.ClearSuggestion();
            // The single loss of missions[0] followed by two of missions[1] leaves missions[1] at
            // two losses, so no suggestion. After the win, one more loss again stays below three.
            Lose(missions[0]);
            Lose(missions[1]);
            Lose(missions[1]);
            Assert.Equal(SuggestionType.None, manager.IsSuggestionAvailable);
            Messenger.Broadcast("MissionEnded", new MissionEndEventArgs(missions[1], true, FailureReason.None, new QuestEndStats(0, 0, 0, new HashSet<PowerupType>(), new List<QuestEndZombieStats>(), null)));
            Lose(missions[1]);
            Assert.Equal(SuggestionType.None, manager.IsSuggestionAvailable);
        }

        [Fact]
        public void ABowsAttributesAreItsMinimumPlusTheEquippedLevelsDeltasKeptAcrossARestart()
        {
            // A fresh folder makes sure the recurve has no upgrades from earlier tests.
            Game.Restart(Game.NewDataFolder());
            Bow bow = BowShop.Instance.GetBow("recurve-bow");
            Assert.Equal(2, bow.Power.Current);
            Assert.Equal(0f, bow.GetBowUpgradePercentage());

            // The four activations add up to 2+1+1+3 = 7 levels, and the percentage asserted below
            // is 7 of 18 times 100. The bow-string level is activated without being equipped.
            bow.ActivateUpgrade(BowComponentCode.DrawWeight, 2, true);
            bow.ActivateUpgrade(BowComponentCode.BowString, 1, false);
            bow.ActivateUpgrade(BowComponentCode.Grip, 1, true);
            bow.ActivateUpgrade(BowComponentCode.Quiver, 3, true);
            Assert.Equal(4, bow.Power.Current);
            Assert.Equal(2f, bow.Stability.Current);
            Assert.Equal(32, bow.Quiver.Capacity.Current);
            Assert.Equal(0, bow.GetAttributeValue(BowAttributeCode.Stability).CompareTo(new FloatBackedValue(2f)));
            Assert.Equal(0, bow.GetMaxAttributeValue(BowAttributeCode.Power).CompareTo(new IntBackedValue(8)));
            Assert.Equal(7 * 100f / 18, bow.GetBowUpgradePercentage());

            // Equipping a lower draw-weight level lowers Power from 4 to 3. Level 2 stays
            // activated, so it can be equipped again without buying it.
            bow.EquipUpgrade(BowComponentCode.DrawWeight, 1);
            Assert.Equal(3, bow.Power.Current);
            Assert.True(bow.IsUpgradeActivated(BowComponentCode.DrawWeight, 2));
            Assert.False(bow.IsUpgradeActivated(BowComponentCode.DrawWeight, 3));

            // After the restart the bow is fetched again. Both the equipped level 1 and the
            // activated level 2 have to come back from the saved data.
            Game.Restart(EngineHost.DataFolder);
            bow = BowShop.Instance.GetBow("recurve-bow");
            Assert.Equal(3, bow.Power.Current);
            Assert.Equal(1, bow.GetLastEquippedLevel(BowComponentCode.DrawWeight));
            Assert.Equal(2, bow.GetLastActivatedUpgrade(BowComponentCode.DrawWeight));
        }
    }
}
