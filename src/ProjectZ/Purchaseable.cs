using System;
using System.Collections;

namespace Cynora.ProjectZ
{
		/// <summary>
		/// Represents an item which can be purchased within the game
		/// </summary>
		public struct Purchaseable
		{
				public Purchaseable (Hashtable purchaseableData)
				{
						id = purchaseableData ["id"] as string;
						// Any type other than exactly "consumable", including a missing one, gives
						// NonConsumable. A missing id leaves Id null.
						type = purchaseableData ["type"] as string == "consumable" ? PurchaseableType.Consumable : PurchaseableType.NonConsumable;
				}

				string id;

				public string Id {
						get {
								return id;
						}
				}

				PurchaseableType type;

				public PurchaseableType Type {
						get {
								return type;
						}
				}
		}
}
