namespace Cynora.ProjectZ
{
    /// <summary>
    /// NotPurchased is the default for an id with no saved purchase.
    /// </summary>
    public enum PurchaseState
    {
        NotPurchased,
        Purchased
    }
}
