// Stand-in for the Google in-app billing plugin's GooglePurchase and GoogleSkuInfo: a purchase
// (with the state names the game uses, its data as the store would sign it, and the signature,
// which the stand-in leaves empty: no store key signs it) and a store item (its price as the
// store shows it; the stand-in's store gives none).
public class GooglePurchase
{
    public enum GooglePurchaseState { PURCHASED, CANCELLED, REFUNDED }

    public string productId { get; set; }
    public string orderId { get; set; }
    public GooglePurchaseState purchaseState { get; set; }
    public string originalJson { get; set; }
    public string signature { get; set; }
}

public class GoogleSkuInfo
{
    public string productId { get; set; }
    public string price { get; set; }
}
