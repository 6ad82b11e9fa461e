/*
 * Checks purchases through the purchaseable manager against the wallet. Each test starts a new
 * game on a fresh data folder, registers items built from a type and a cost table, then compares
 * each attempt's result, the items' purchase states and the wallet's cash and gold. Both tests
 * rely on a fresh game's starting balance of 100 cash and 5 gold.
 */
using System;
using System.Collections;
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class SpendingTests
    {
        // The purchaseable manager lives for the whole process, so each item gets its own id.
        private static Purchaseable Register(string type, Hashtable cost)
        {
            // A new Guid per call keeps ids apart from items registered by earlier tests in the
            // same process.
            var purchaseable = new Purchaseable(new Hashtable { { "id", "item-" + Guid.NewGuid().ToString("N") }, { "type", type } });
            // The cost table lists the currencies that can pay; a currency missing from it is
            // refused for this item, as the second test shows.
            PurchaseableManager.Instance.RegisterPurchaseable(purchaseable, Cost.CreateFromConfigData(cost));
            return purchaseable;
        }

        // The first launch grants 100 cash and 5 gold.
        private static void StartGame()
        {
            Game.Launch(Game.NewDataFolder());
            // Half a second of frames lets start-up grant the starting money before a test reads
            // the wallet.
            EngineHost.RunFor(0.5f);
        }

        [Fact]
        public void BuyingTakesTheCostAndANonConsumableIsBoughtOnce()
        {
            StartGame();
            PurchaseableManager manager = PurchaseableManager.Instance;
            Purchaseable bow = Register("nonconsumable", new Hashtable { { "cash", 30 }, { "gold", 2 } });
            Purchaseable arrows = Register("consumable", new Hashtable { { "gold", 4 } });

            // Paid in cash: 100 - 30 = 70 cash, with gold untouched.
            Assert.Equal(PurchaseAttemptResult.Success, manager.Purchase(bow, PurchaseCurrency.Cash));
            // A non-consumable already bought is refused before any payment, even in the other
            // currency.
            Assert.Equal(PurchaseAttemptResult.AlreadyPurchased, manager.Purchase(bow, PurchaseCurrency.Gold));
            Assert.Equal(PurchaseState.Purchased, manager.GetPurchaseState(bow));
            // The arrows cost 4 gold: 5 - 4 = 1, so the second buy fails for lack of gold, while a
            // consumable can be bought again as long as the money lasts.
            Assert.Equal(PurchaseAttemptResult.Success, manager.Purchase(arrows, PurchaseCurrency.Gold));
            Assert.Equal(PurchaseAttemptResult.NotEnoughGold, manager.Purchase(arrows, PurchaseCurrency.Gold));

            Assert.Equal(70u, Wallet.Instance.Cash);
            Assert.Equal(1u, Wallet.Instance.Gold);
        }

        [Fact]
        public void APurchaseTheWalletCannotPayOrTheItemDoesNotAcceptChangesNothing()
        {
            StartGame();
            PurchaseableManager manager = PurchaseableManager.Instance;
            Purchaseable goldOnly = Register("nonconsumable", new Hashtable { { "gold", 1 } });
            Purchaseable cashOnly = Register("nonconsumable", new Hashtable { { "cash", 1 } });
            // One more than the starting balance in each currency: 101 cash and 6 gold.
            Purchaseable dear = Register("nonconsumable", new Hashtable { { "cash", 101 }, { "gold", 6 } });

            Assert.Equal(PurchaseAttemptResult.CashNotSupported, manager.Purchase(goldOnly, PurchaseCurrency.Cash));
            Assert.Equal(PurchaseAttemptResult.GoldNotSupported, manager.Purchase(cashOnly, PurchaseCurrency.Gold));
            Assert.Equal(PurchaseAttemptResult.NotEnoughCash, manager.Purchase(dear, PurchaseCurrency.Cash));
            Assert.Equal(PurchaseAttemptResult.NotEnoughGold, manager.Purchase(dear, PurchaseCurrency.Gold));

            // Failed attempts take no money and mark nothing as purchased.
            Assert.Equal(100u, Wallet.Instance.Cash);
            Assert.Equal(5u, Wallet.Instance.Gold);
            Assert.Equal(PurchaseState.NotPurchased, manager.GetPurchaseState(goldOnly));
            Assert.Equal(PurchaseState.NotPurchased, manager.GetPurchaseState(dear));
        }
    }
}
