// Stand-in for the Google in-app billing plugin's GoogleIABManager: the events through which the
// GoogleIAB stand-in answers. Their handlers are dropped when the engine starts afresh, as in a
// new process.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    /// <summary>
    /// Nothing here raises this or queryInventoryFailedEvent, so their handlers never run in this
    /// stub; the plugin raises them when billing is unsupported or an inventory query fails.
    /// </summary>
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    static GoogleIABManager()
    {
        EngineHost.Started += () =>
        {
            billingSupportedEvent = null; billingNotSupportedEvent = null; queryInventorySucceededEvent = null; queryInventoryFailedEvent = null;
            purchaseSucceededEvent = null; purchaseFailedEvent = null; consumePurchaseSucceededEvent = null; consumePurchaseFailedEvent = null;
        };
    }

    internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
    internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
    internal static void RaisePurchaseFailed(string message, int response) { purchaseFailedEvent?.Invoke(message, response); }
    internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
    internal static void RaiseConsumePurchaseFailed(string message) { consumePurchaseFailedEvent?.Invoke(message); }
}
