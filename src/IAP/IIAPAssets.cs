using System.Collections.Generic;

namespace Cynora.IAP
{
	/// <summary>
	/// The items a store sells.
	/// </summary>
	public interface IIAPAssets
	{
		List<IAPItem> AllItems { get; }

		/// <summary>
		/// Null when no item has the identifier.
		/// </summary>
		IAPItem GetItem(string productIdentifier);
	}
}
