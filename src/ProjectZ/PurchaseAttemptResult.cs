namespace Cynora.ProjectZ
{
    /// <summary>
    /// Outcome of a PurchaseableManager purchase; only Success takes the cost from the Wallet.
    /// </summary>
    public enum PurchaseAttemptResult
    {
        Success,
        AlreadyPurchased,
        CashNotSupported,
        GoldNotSupported,
        NotEnoughCash,
        NotEnoughGold,
        IndeterminateFailure
    }
}
