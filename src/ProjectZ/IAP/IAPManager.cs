/*
 * Owns the store and its asset catalogue, and keeps a persisted set of the items the store
 * reported as purchased or restored, saved as Android product identifiers joined by "|". Awake
 * must build Assets before loading that set, because loading matches saved identifiers against
 * Assets.AllItems.
 */
namespace Cynora.ProjectZ.IAP
{
    using Cynora.Behaviours;
    using Cynora.IAP;
    using Cynora.Persistence;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class IAPManager : UnityPersistentSingleton<IAPManager>
    {
        protected HashSet<IAPItem> purchasedItems = new HashSet<IAPItem>();
        private const string PURCHASED_ITEMS_KEY = "iapManager.purchasedItems";
        private const string SEPARATOR = "|";

        private IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();

        protected override void Awake()
        {
            base.Awake();
            this.Assets = new IAPAssets();
            this.Store = new IAPStoreAndroidImpl(this.Assets, AndroidKeys.LicenseKey);
            LoadPurchasedItems();
            // Subscribing before RefreshAssets means that any success event raised from the
            // refresh onward is recorded.
            this.Store.PurchaseSucceeded += HandlePurchaseSucceeded;
            this.Store.RefreshAssets();
        }

        public IAPAssets Assets { get; private set; }

        public IAPStore Store { get; private set; }

        public List<IAPItem> PurchasedItems
        {
            // Returns a new list on each call, so callers cannot change the internal set.
            get { return purchasedItems.ToList(); }
        }

        public bool HasBeenPurchased(IAPItem item)
        {
            // Membership follows IAPItem's equality and hash code.
            return purchasedItems.Contains(item);
        }

        private void LoadPurchasedItems()
        {
            string purchasedItemsString = this.persistentStore.GetString(PURCHASED_ITEMS_KEY, String.Empty);
            List<string> purchasedItemIdentifiers = purchasedItemsString.Split(SEPARATOR.ToCharArray()).ToList();
            foreach (IAPItem item in this.Assets.AllItems)
            {
                string identifier;
                identifier = item.AndroidProductIdentifier;

                // Saved identifiers that match no catalogue item are dropped, and the next save
                // writes only the set. For example, stored "a|b" with only a in the catalogue
                // loads {a} and later saves "a".
                if (purchasedItemIdentifiers.Contains(identifier))
                {
                    this.purchasedItems.Add(item);
                }
            }
        }

        private void SavePurchasedItems()
        {
            string purchasedItemsString = String.Join(SEPARATOR, this.purchasedItems.Select(
                i =>
                {
                    return i.AndroidProductIdentifier;
                }).ToArray());

            this.persistentStore.SetString(PURCHASED_ITEMS_KEY, purchasedItemsString);
        }

        private void HandlePurchaseSucceeded(IAPStore store, IAPTransaction transaction)
        {
            // Other transaction states are ignored. The set is rewritten to the store on every
            // recorded purchase.
            if (transaction.State == IAPTransactionState.Purchased
                || transaction.State == IAPTransactionState.Restored)
            {
                this.purchasedItems.Add(transaction.Item);
                SavePurchasedItems();
            }
        }
    }
}
