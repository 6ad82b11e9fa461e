namespace Cynora.IAP
{
	/// <summary>
	/// Consumables (currency, powerups) are consumed after each purchase so they can be bought
	/// again; non-consumables are bought once.
	/// </summary>
	public enum IAPItemType
	{
		Consumable,
		NonConsumable
	}
}
