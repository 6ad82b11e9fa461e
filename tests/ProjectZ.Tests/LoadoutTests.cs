/*
 * Checks that a shop bow stays unowned after a gold purchase made before any deposit and becomes
 * owned after one made once its cost is deposited, and that the equipped bow is kept across a
 * relaunch on the same data folder.
 */
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class LoadoutTests
    {
        [Fact]
        public void ABoughtBowIsOwnedAndTheEquippedBowIsKeptAcrossARestart()
        {
            string data = Game.NewDataFolder();
            Game.Launch(data);
            EngineHost.RunFor(0.5f);
            Assert.Null(Loadout.Instance.CurrentBow);
            Bow bow = BowShop.Instance.GetBow("compound-bow");
            Assert.DoesNotContain(bow, Loadout.Instance.OwnedBows);

            BowShop.Instance.PurchaseBow(bow, PurchaseCurrency.Gold);
            Assert.DoesNotContain(bow, Loadout.Instance.OwnedBows);
            // Depositing exactly the bow's gold cost is what lets the second, identical purchase
            // succeed.
            Wallet.Instance.DepositGold(bow.Cost.Gold);
            BowShop.Instance.PurchaseBow(bow, PurchaseCurrency.Gold);
            Assert.Contains(bow, Loadout.Instance.OwnedBows);
            Loadout.Instance.CurrentBow = bow;

            Game.Launch(data);
            // After the relaunch the saved bow resolves to the very instance the shop hands out
            // for its id.
            Assert.Same(BowShop.Instance.GetBow("compound-bow"), Loadout.Instance.CurrentBow);
            Loadout.Instance.CurrentBow = null;
            Assert.Null(Loadout.Instance.CurrentBow);
        }
    }
}
