namespace Cynora.ProjectZ {
/// <summary>
/// The two currencies of the Wallet.
/// </summary>
public enum PurchaseCurrency {
    Cash,
    Gold
}
}
