namespace Cynora.ProjectZ
{
    /// <summary>
    /// A consumable can be bought again; a non-consumable is kept once purchased.
    /// </summary>
    public enum PurchaseableType
    {
        Consumable,
        NonConsumable
    }
}
