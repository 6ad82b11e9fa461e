/*
 * Turns store purchase callbacks into in-game rewards and alerts. A successful purchase is first
 * receipt-verified asynchronously. Once verified, the item is dispatched by its runtime type to a
 * routine that deposits cash or gold into Wallet, grants a bow, or adds powerups to
 * PowerupsInventory. Outside debug builds, the price is also logged to Facebook app events. Failed
 * purchases and failed verifications show an alert and refresh store assets, while cancellations
 * only show an alert.
 */
namespace Cynora.ProjectZ.IAP
{
    using Cynora.Behaviours;
    using Cynora.GUI.AlertView;
    using Cynora.IAP;

    public class IAPHandler : UnityPersistentSingleton<IAPHandler>
    {
        protected override void Awake()
        {
            base.Awake();
        }

        private void Start()
        {
            IAPManager iapManager = UnityPersistentSingleton<IAPManager>.Instance;
            // This relies on IAPManager's Awake having already built Store. IAPManager also
            // handles PurchaseSucceeded itself and records the item without waiting for the
            // verification below.
            iapManager.Store.RefreshAssets();
            iapManager.Store.PurchaseSucceeded += OnPurchaseSucceeded;
            iapManager.Store.PurchaseFailed += OnPurchaseFailed;
            iapManager.Store.PurchaseCancelled += OnPurchaseCancelled;
        }

        private void OnPurchaseSucceeded(IAPStore store, IAPTransaction transaction)
        {
            IAPReceiptVerifier verifier = IAPReceiptVerifier.BuildVerifier(transaction);
            // Verification is asynchronous. The lambda captures the transaction so the callback
            // can grant the right item.
            verifier.StartVerification((verified) => OnPurchaseVerificationDone(transaction, verified));
        }

        private void OnPurchaseVerificationDone(IAPTransaction transaction, bool verified)
        {
            if (verified)
            {
                OnPurchaseVerificationSucceeded(transaction);
            }
            else
            {
                OnPurchaseVerificationFailed(transaction);
            }
        }

        private void OnPurchaseVerificationSucceeded(IAPTransaction transaction)
        {
            IAPItem item = transaction.Item;
            // Types are matched exactly with GetType, so a subclass of any of these packs matches
            // no branch and grants nothing, though its price is still logged below.
            if (item.GetType() == typeof(CurrencyPack))
            {
                OnCurrencyPackPurchase((CurrencyPack)item);
            }
            else if (item.GetType() == typeof(ComboPack))
            {
                OnComboPackPurchase((ComboPack)item);
            }
            else if (item.GetType() == typeof(PowerupsPack))
            {
                OnPowerupsPackPurchase((PowerupsPack)item);
            }
            else if (item.GetType() == typeof(LimitedDurationPack))
            {
                OnLimitedDurationPackPurchase((LimitedDurationPack)item);
            }

            // Revenue is reported only for non-debug builds with the Facebook SDK initialized, as
            // the item's base-currency price labelled USD.
            if (!UnityPersistentSingleton<AppInfo>.Instance.IsDebug && FB.IsInitialized)
            {
                FB.AppEvents.LogPurchase((float)item.PriceInBaseCurrency, "USD", null);
            }
        }

        private void OnPurchaseVerificationFailed(IAPTransaction transaction)
        {
            UnityPersistentSingleton<AlertView>.Instance.Init(Localization.Get("Transaction Failed"), null, Localization.Get("Ok"));
            UnityPersistentSingleton<IAPManager>.Instance.Store.RefreshAssets();
        }

        private void OnPurchaseFailed(IAPStore store, string message)
        {
            UnityPersistentSingleton<AlertView>.Instance.Init(Localization.Get("Failed to connect to store"), null, Localization.Get("Ok").ToUpper());
            UnityPersistentSingleton<IAPManager>.Instance.Store.RefreshAssets();
        }

        private void OnPurchaseCancelled(IAPStore store, string message)
        {
            UnityPersistentSingleton<AlertView>.Instance.Init
            (
                Localization.Get("Transaction Cancelled"), 
                null, 
                Localization.Get("Ok").ToUpper()
            );
        }

        private void OnCurrencyPackPurchase(CurrencyPack currencyPack)
        {
            // Currency types other than Cash and Gold deposit nothing.
            if (currencyPack.CurrencyType == PurchaseCurrency.Cash)
            {
                Wallet.Instance.DepositCash((uint)currencyPack.Units, fromIAP: true);
            }
            else if (currencyPack.CurrencyType == PurchaseCurrency.Gold)
            {
                Wallet.Instance.DepositGold((uint)currencyPack.Units, fromIAP: true);
            }
        }

        private void OnComboPackPurchase(ComboPack comboPack)
        {
            Wallet.Instance.DepositCash((uint)comboPack.CashUnits, fromIAP: true);
            Wallet.Instance.DepositGold((uint)comboPack.GoldUnits, fromIAP: true);
            // The bow is optional. When present, it is granted through PurchaseForFree instead of
            // being charged.
            if (comboPack.Bow != null)
            {
                PurchaseableManager.Instance.PurchaseForFree(comboPack.Bow.Purchaseable);
            }
        }

        private void OnPowerupsPackPurchase(PowerupsPack powerupsPack)
        {
            PowerupsInventory.Instance.Add(powerupsPack);
            // Broadcast only after the pack has been added to the inventory.
            Messenger.Broadcast<PowerupsPack>("OnPowerupPackPurchased", powerupsPack);
        }

        private void OnLimitedDurationPackPurchase(LimitedDurationPack limitedDurationPack)
        {
            Wallet.Instance.DepositCash(limitedDurationPack.CashUnits, fromIAP: true);
            Wallet.Instance.DepositGold(limitedDurationPack.GoldUnits, fromIAP: true);

            // StarterPackManager listens for this message. Other limited packs grant their
            // contents without broadcasting.
            if (limitedDurationPack.Id == LimitedPackType.StarterPack.Id)
            {
                Messenger.Broadcast("StarterPackPurchased");
            }

            PowerupsInventory.Instance.AddBulletTime(limitedDurationPack.BulletTimeUnits);
            PowerupsInventory.Instance.AddFatal(limitedDurationPack.FatalUnits);
            PowerupsInventory.Instance.AddRadar(limitedDurationPack.RadarUnits);
        }
    }
}
