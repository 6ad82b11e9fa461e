/*
 * Checks the status bar, refill-energy and out-of-arrows screens against the wallet and the energy
 * manager. Each case launches to UIScene with the first launch's 100 cash, 5 gold and a full bar
 * of 10. Buttons are pressed by SendMessage on the panel objects, so each handler runs at once and
 * its result can be asserted right away. The one exception is the cash label, which is checked
 * after a second of frames. Each spending case has a counterpart with too little gold, where the
 * gold pop-up opens and the energy, arrows and gold stay as they were.
 */
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class EconomyScreenTests
    {
        [Fact]
        public void TheStatusBarShowsTheWalletAndEnergyFromTheStartAndFollowsASpend()
        {
            UIRootController root = Game.LaunchToUIScene();
            var bar = root.panStatusBarScreen.GetComponent<UIStatusBarController>();

            Assert.True(root.panStatusBarScreen.gameObject.activeSelf);
            Assert.Equal("100", bar.lbCash.text);
            Assert.Equal("5", bar.lbGold.text);
            Assert.Equal("10", bar.lbCurrentEnergy.text);
            Assert.Equal("FULL", bar.lbEnergyTimer.text);

            Wallet.Instance.WithdrawCash(30);
            // The cash label follows the wallet only once frames run; 1.1 s of engine time is
            // enough for it to show 100 − 30 = 70.
            EngineHost.RunFor(1.1f);
            Assert.Equal("70", bar.lbCash.text);
        }

        [Fact]
        public void AMissionStartConsumesItsEnergyAndTheBarShowsWhatIsLeft()
        {
            UIRootController root = Game.LaunchToUIScene();
            Mission mission = RegionManager.Instance.GetFirstRegion().HuntingSeries.GetNextMission();
            Assert.True(mission.Energy > 0);

            GameManager.Instance.PrepareMission(mission, GameType.Offline);

            // PrepareMission alone takes the mission's energy; the mission does not have to start
            // for the manager and the bar to drop.
            Assert.Equal(10 - mission.Energy, EnergyManager.Instance.CurrentEnergyUnits);
            Assert.Equal((10 - mission.Energy).ToString(), root.panStatusBarScreen.GetComponent<UIStatusBarController>().lbCurrentEnergy.text);
        }

        [Fact]
        public void TheEnergyButtonOpensTheRefillScreenWithItsHeaderAndItsGoldRefillFillsTheBar()
        {
            UIRootController root = Game.LaunchToUIScene();
            // Spending 7 leaves 3 units. Depositing 10 brings gold to 15, so a refill costing 10
            // leaves the 5 asserted below.
            EnergyManager.Instance.ConsumeEnergy(7);
            Wallet.Instance.DepositGold(10);

            root.panStatusBarScreen.gameObject.SendMessage("OnButtonEnergyPress");
            var refill = root.panRefillEnergyScreen.GetComponent<UIRefillEnergyScreenController>();
            Assert.True(root.panRefillEnergyScreen.gameObject.activeSelf);
            Assert.Equal("GET MORE STAMINA!", refill.lbHeader.text);

            root.panRefillEnergyScreen.gameObject.SendMessage("OnBtnRefillPress");
            // After a successful buy, the bar is full again and the refill screen closes.
            Assert.Equal(10, EnergyManager.Instance.CurrentEnergyUnits);
            Assert.Equal(5u, Wallet.Instance.Gold);
            Assert.False(root.panRefillEnergyScreen.gameObject.activeSelf);
        }

        [Fact]
        public void WithTooLittleGoldTheRefillButtonOpensTheGoldPopUpAndChangesNothing()
        {
            UIRootController root = Game.LaunchToUIScene();
            // With no deposit, the wallet holds only 5 gold, short of the refill's 10. The button
            // therefore opens the pop-up and the energy stays at 3.
            EnergyManager.Instance.ConsumeEnergy(7);
            root.panStatusBarScreen.gameObject.SendMessage("OnButtonEnergyPress");

            root.panRefillEnergyScreen.gameObject.SendMessage("OnBtnRefillPress");

            Assert.True(root.panIAPPopUpScreen.gameObject.activeSelf);
            Assert.Equal(3, EnergyManager.Instance.CurrentEnergyUnits);
            Assert.Equal(5u, Wallet.Instance.Gold);
        }

        // The archer of a mission with the default bow, out of arrows (the HUD stays hidden: its own
        // parts, such as its controls introduction and text prefab, are not set up here).
        private static ArcherController ArcherOutOfArrows(UIRootController root)
        {
            Loadout.Instance.CurrentBow = BowShop.Instance.DefaultBow;
            var archer = new GameObject("Archer").AddComponent<ArcherController>();
            // Starting at zero means the arrows after a buy equal the refill's Amount exactly.
            archer.arrowsLeft = 0;
            root.panRanOutOfArrowsScreen.GetComponent<UIRanOutOfArrowsController>().SetZombieCount(3);
            root.panRanOutOfArrowsScreen.gameObject.SetActive(true);
            return archer;
        }

        [Fact]
        public void BuyingTheArrowRefillAddsItsArrowsToTheArcherAndTakesItsGold()
        {
            UIRootController root = Game.LaunchToUIScene();
            ArcherController archer = ArcherOutOfArrows(root);
            CapacityIncrement refill = VirtualGoodManager.Instance.CapacityRefill;

            root.panRanOutOfArrowsScreen.gameObject.SendMessage("OnPlayOnButtonPress");

            // BowReady shows that the archer can shoot again once the arrows are added.
            Assert.Equal(refill.Amount, archer.arrowsLeft);
            Assert.True(archer.BowReady);
            Assert.Equal(5u - refill.Cost.Gold, Wallet.Instance.Gold);
            Assert.False(root.panRanOutOfArrowsScreen.gameObject.activeSelf);
        }

        [Fact]
        public void WithTooLittleGoldTheArrowRefillIsRefusedAndNothingChanges()
        {
            UIRootController root = Game.LaunchToUIScene();
            // Withdrawing all 5 gold makes any refill cost unaffordable.
            Wallet.Instance.WithdrawGold(5);
            ArcherController archer = ArcherOutOfArrows(root);

            root.panRanOutOfArrowsScreen.gameObject.SendMessage("OnPlayOnButtonPress");

            Assert.Equal(0, archer.arrowsLeft);
            Assert.Equal(0u, Wallet.Instance.Gold);
            Assert.True(root.panIAPPopUpScreen.gameObject.activeSelf);
            // The out-of-arrows screen stays open under the gold pop-up, so the player can still
            // choose.
            Assert.True(root.panRanOutOfArrowsScreen.gameObject.activeSelf);
        }
    }
}
