/*
 * Buys the arrow refill with gold straight through the purchase manager. From the starting 5 gold,
 * the first purchase succeeds and leaves 5 minus its cost. A second purchase is refused for lack
 * of gold, so the cost must be more than what is left.
 */
using Cynora.ProjectZ;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class ArrowRefillTests
    {
        [Fact]
        public void TheArrowRefillIsBoughtWithItsGoldCostAsOftenAsTheWalletPays()
        {
            Game.Launch(Game.NewDataFolder());
            EngineHost.RunFor(0.5f);
            CapacityIncrement refill = VirtualGoodManager.Instance.CapacityRefill;

            Assert.Equal(10, refill.Amount);
            Assert.Equal(PurchaseAttemptResult.Success, PurchaseableManager.Instance.Purchase(refill.Purchaseable, PurchaseCurrency.Gold));
            Assert.Equal(5u - refill.Cost.Gold, Wallet.Instance.Gold);
            Assert.Equal(PurchaseAttemptResult.NotEnoughGold, PurchaseableManager.Instance.Purchase(refill.Purchaseable, PurchaseCurrency.Gold));
        }
    }
}
