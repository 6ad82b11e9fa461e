// Stand-in for the Google in-app billing plugin's GoogleIAB: no store is behind it. Billing is
// supported; an inventory query answers with the SKUs asked for and no owned purchases; every
// purchase answers unpaid (purchaseFailedEvent, as a user cancelling) unless a test sets
// PurchasesPaid. Answers come as GoogleIABManager's events. Every call is recorded in Log and
// printed; PurchasesPaid goes back to false when the engine starts afresh.
using System.Collections.Generic;
using System.Linq;
using StandIns;
using UnityEngine;

public static class GoogleIAB
{
    private const int UserCanceledResponse = 1;

    public static readonly CallLog Log = new CallLog("GoogleIAB");

    // The stand-in's setting (not a plugin member): only a test's own call sets it.
    public static bool PurchasesPaid;

    private static int orders;
    private static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();

    static GoogleIAB()
    {
        EngineHost.Started += () => { PurchasesPaid = false; owned.Clear(); };
    }

    public static void init(string publicKey)
    {
        Log.Record("GoogleIAB.init");
        GoogleIABManager.RaiseBillingSupported();
    }

    public static void queryInventory(string[] skus)
    {
        Log.Record("GoogleIAB.queryInventory " + string.Join(",", skus));
        List<GoogleSkuInfo> skuInfos = skus.Select(sku => new GoogleSkuInfo { productId = sku }).ToList();
        GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), skuInfos);
    }

    public static void purchaseProduct(string sku)
    {
        Log.Record("GoogleIAB.purchaseProduct " + sku + (PurchasesPaid ? ": paid" : ": cancelled by the user"));
        if (!PurchasesPaid)
        {
            GoogleIABManager.RaisePurchaseFailed("User canceled", UserCanceledResponse);
            return;
        }
        var purchase = new GooglePurchase { productId = sku, orderId = "stand-in-order-" + (++orders), purchaseState = GooglePurchase.GooglePurchaseState.PURCHASED, signature = "" };
        purchase.originalJson = "{\"orderId\":\"" + purchase.orderId + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0}";
        owned[sku] = purchase;
        GoogleIABManager.RaisePurchaseSucceeded(purchase);
    }

    public static void consumeProduct(string sku)
    {
        Log.Record("GoogleIAB.consumeProduct " + sku);
        if (owned.Remove(sku, out GooglePurchase purchase)) GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
        else GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
    }
}
