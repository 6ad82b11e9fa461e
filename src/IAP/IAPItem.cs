using System;
using System.Collections;
using System.Globalization;

namespace Cynora.IAP
{
	/// <summary>
	/// An item sold through the app store, read from the game's data. Its price shows in US
	/// dollars until the store answers with its own price for the player.
	/// </summary>
	public abstract class IAPItem
	{
		protected IAPItem(Hashtable data)
		{
			Id = data["id"] as string;
			AndroidProductIdentifier = data["androidProductIdentifier"] as string;
			Type = data["type"] as string == "nonconsumable" ? IAPItemType.NonConsumable : IAPItemType.Consumable;
			Title = data["title"] as string;
			ImagePath = data["imagePath"] as string;
			PriceInBaseCurrency = Convert.ToDecimal(data["priceInBaseCurrency"], CultureInfo.InvariantCulture);
			Price = "$" + PriceInBaseCurrency.ToString(CultureInfo.InvariantCulture);
		}

		public string Id { get; private set; }

		public string AndroidProductIdentifier { get; private set; }

		/// <summary>
		/// The identifier on this platform's store (Android).
		/// </summary>
		public string ProductIdentifier { get { return AndroidProductIdentifier; } }

		public IAPItemType Type { get; private set; }

		/// <summary>
		/// A localization key.
		/// </summary>
		public string Title { get; private set; }

		public string ImagePath { get; private set; }

		/// <summary>
		/// The price in US dollars, e.g. 4.99.
		/// </summary>
		public decimal PriceInBaseCurrency { get; private set; }

		/// <summary>
		/// The price as shown to the player.
		/// </summary>
		public string Price { get; private set; }

		public void Update(GoogleSkuInfo skuInfo)
		{
			if (!string.IsNullOrEmpty(skuInfo.price))
			{
				Price = skuInfo.price;
			}
		}
	}
}
