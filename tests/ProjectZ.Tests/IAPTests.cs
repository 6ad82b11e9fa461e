/*
 * Exercises the in-app store opened from the status bar. It covers the listed prices and amounts,
 * purchases that end cancelled or fail the receipt check, the crediting after a verified purchase,
 * and the starter pack's timed offer. Billing calls are read back from GoogleIAB's call log, and
 * screen text from the scene's labels by object name. Crediting is reached by invoking the
 * handler's private verification-done method through reflection with a built transaction, with no
 * billing round trip.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using Cynora.GUI.AlertView;
using Cynora.IAP;
using Cynora.ProjectZ;
using Cynora.ProjectZ.IAP;
using UnityEngine;
using Xunit;

namespace ProjectZ.Tests
{
    public class IAPTests
    {
        /// <summary>
        /// Collects the text of every UILabel with the given object name, in the order
        /// FindObjectsOfType returns them. The price and amount asserts rely on that order matching
        /// the order of the packs.
        /// </summary>
        private static string[] Shown(string label)
        {
            return Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().Where(l => l.name == label).Select(l => l.text).ToArray();
        }

        private static string AlertTitle
        {
            // Reads the title of the alert view in the scene; with no alert open, the cast yields
            // null and the access throws.
            get { return ((AlertViewController)Object.FindObjectOfType(typeof(AlertViewController))).lbTitle.text; }
        }

        [Fact]
        public void TheStoreListsItsPacksWithTheGamesPricesAndABuyEndsCancelledWithTheWalletUnchanged()
        {
            Game.LaunchToUIScene();
            // Launching already queries the billing inventory, with the combo pack's product id
            // among those asked for.
            Assert.Contains(GoogleIAB.Log.Calls, c => c.StartsWith("GoogleIAB.queryInventory") && c.Contains("com.cynora.projectz.combo1"));

            Game.Touch("press panStatusBarScreen OnButtonIAPPress", "press panIAPScreen OnButtonCashMenuPress");
            Assert.Equal(new[] { "$0.99", "$4.99", "$9.99" }, Shown("Label - Cost"));
            Assert.Equal(new[] { "1,000", "6,000", "15,000" }, Shown("Label - Units"));
            // The second cost container is the 6,000-cash pack, which appears as cash2 in the log
            // below. Because PurchasesPaid is not set here, the purchase ends cancelled by the
            // user.
            Game.Touch("press Container - Cost#2 OnClick");
            Assert.Equal("Transaction Cancelled", AlertTitle);

            // The alert is dismissed with its own button before the next menu is pressed.
            Game.Touch("press prefabOneBtnAlertView(Clone) OnBtnOneClick", "press panIAPScreen OnComboOfferMenuPress");
            Assert.Equal(new[] { "COMBO_PACK_1" }, Shown("Label - Name"));
            Game.Touch("press com.cynora.projectz.combo1 OnClick");
            Assert.Equal(new[] { "10,000", "200", "$9.99" }, new[] { Shown("lbCashUnits")[0], Shown("lbGoldUnits")[0], Shown("lbPackCost")[0] });
            Game.Touch("press panComboOffferScreen OnPurchaseButtonPress");

            Assert.Equal("Transaction Cancelled", AlertTitle);
            // Exactly two purchase attempts are logged, in this order, both cancelled, so nothing
            // is credited.
            Assert.Equal(new[] { "GoogleIAB.purchaseProduct com.cynora.projectz.cash2: cancelled by the user", "GoogleIAB.purchaseProduct com.cynora.projectz.combo1: cancelled by the user" },
                GoogleIAB.Log.Calls.Where(c => c.Contains("purchaseProduct")));
            Assert.Equal((100u, 5u), (Wallet.Instance.Cash, Wallet.Instance.Gold));
            Assert.Empty(IAPManager.Instance.PurchasedItems);
        }

        [Fact]
        public void APaidPurchaseStillFailsTheReceiptCheckAndCreditsNothing()
        {
            Game.LaunchToUIScene();
            // With PurchasesPaid set, the product is paid for and consumed. The receipt check
            // still fails, so the wallet keeps its 100 cash and 5 gold.
            GoogleIAB.PurchasesPaid = true;

            Game.Touch("press panStatusBarScreen OnButtonIAPPress", "press panIAPScreen OnButtonGoldMenuPress", "press Container - Cost#3 OnClick");

            Assert.Contains("GoogleIAB.consumeProduct com.cynora.projectz.gold3", GoogleIAB.Log.Calls);
            Assert.Equal("Transaction Failed", AlertTitle);
            Assert.Equal((100u, 5u), (Wallet.Instance.Cash, Wallet.Instance.Gold));
        }

        // Behind the receipt check: the handler's verification-done path handed a verified purchase.
        [Theory]
        [InlineData("com.cynora.projectz.cash2", 6100u, 5u, 0u)]
        [InlineData("com.cynora.projectz.gold2", 100u, 305u, 0u)]
        [InlineData("com.cynora.projectz.combo1", 10100u, 205u, 0u)]
        [InlineData("com.cynora.projectz.powerups1", 100u, 5u, 2u)]
        public void AVerifiedPackCreditsWhatItHoldsOnce(string product, uint cash, uint gold, uint eachPowerup)
        {
            // The expected values add each pack to the first launch's 100 cash and 5 gold. cash2
            // gives 6,000 (6100), and gold2 gives 300 (305). combo1 gives 10,000 cash, 200 gold
            // and the compound bow. powerups1 gives two of each of the three powerups.
            Game.LaunchToUIScene();
            IAPItem item = IAPManager.Instance.Assets.GetItem(product);
            // The transaction is built already in the Purchased state, so the handler treats it as
            // a completed purchase.
            IAPTransaction purchase = IAPTransaction.Build(item, "order-1", 1, IAPTransactionState.Purchased);

            // Passing true marks the verification as passed; frames then run so the crediting
            // lands before the asserts.
            typeof(IAPHandler).GetMethod("OnPurchaseVerificationDone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(IAPHandler.Instance, new object[] { purchase, true });
            EngineHost.RunFor(0.2f);

            Assert.Equal((cash, gold), (Wallet.Instance.Cash, Wallet.Instance.Gold));
            foreach (PowerupType powerup in new[] { PowerupType.BulletTime, PowerupType.FatalArrow, PowerupType.Radar })
                Assert.Equal(eachPowerup, PowerupsInventory.Instance.Count(powerup));
            // Only the combo pack may unlock the compound bow; every other pack must leave it
            // unpurchased.
            Assert.Equal(product == "com.cynora.projectz.combo1", PurchaseableManager.Instance.GetPurchaseState(BowShop.Instance.GetBow("compound-bow").Purchaseable) == PurchaseState.Purchased);
        }

        [Fact]
        public void TheStarterPackOfferStartsWhenClosedCountsDownAndExpires()
        {
            string data = Game.NewDataFolder();
            UIRootController root = Game.LaunchToUIScene(data);
            Game.Touch("press panStatusBarScreen OnButtonIAPPress", "press panIAPScreen OnBtnStarterPackPress");
            // Dismissing the starter pack's screen, priced at $2.99, is what starts the offer.
            Assert.Equal("$2.99", Shown("lbPackCost").Single());
            Game.Touch("press panStarterPackScreen OnBtnDismissPress");
            Assert.Equal(StarterPackState.Active, StarterPackManager.Instance.State);

            Game.Touch("press panStatusBarScreen OnStarterPackBarPress");
            EngineHost.RunFor(1.2f);
            // About a second into the two-hour countdown, the label reads 01h 59m 5x; the last
            // digit is left open to allow for frame timing.
            Assert.StartsWith("01h 59m 5", Shown("lbTimeRemaining").Single());

            // The pack's in-game timer as saved, with a second of its two hours left.
            string ids = PlayerPrefs.GetString("timerStore.activated.ids");
            // The timer store keeps its activated ids joined by '|', each with its own JSON entry;
            // the starter pack's entry is found by its content.
            string key = ids.Split('|').Select(id => "timerStore.activated.timer." + id).First(k => PlayerPrefs.GetString(k).Contains("starter-pack-1"));
            var timer = (Hashtable)MiniJSON.jsonDecode(PlayerPrefs.GetString(key));
            // 7199 s elapsed out of the 7200 s in two hours leaves one second. The edit is saved
            // before the relaunch, so the new launch reads it and still finds the pack active.
            timer["elapsedTime"] = 7199;
            PlayerPrefs.SetString(key, MiniJSON.jsonEncode(timer));
            PlayerPrefs.Save();

            root = Game.LaunchToUIScene(data);
            Assert.Equal(StarterPackState.Active, StarterPackManager.Instance.State);
            // The last second runs out in real time, so the pack expires and the status bar hides
            // its starter pack bar.
            EnergyTests.RunRealTime(1.5);
            Assert.Equal(StarterPackState.Expired, StarterPackManager.Instance.State);
            Assert.False(root.panStatusBarScreen.GetComponent<UIStatusBarController>().wdtStarterPackBar.gameObject.activeSelf);
        }
    }
}
