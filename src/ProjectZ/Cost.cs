using System.Collections;
using System;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Represents the cost of a given purchaseable in terms of a set of available currencies.
	/// </summary>
	public class Cost
	{

		public Cost (uint cash, uint gold, bool cashApplicable, bool goldApplicable)
		{
			Cash = cash;
			Gold = gold;
			CashApplicable = cashApplicable;
			GoldApplicable = goldApplicable;
		}

		public static Cost CreateFromConfigData (Hashtable costData)
		{
			// A missing key becomes -1, meaning that currency is not accepted, and its amount is
			// stored as 0. For example, {"gold": 25} gives Gold 25 and GoldApplicable true, with
			// Cash 0 and CashApplicable false. An explicit -1 also means not accepted, and other
			// negatives make Convert.ToUInt32 throw.
			int cash = costData.ContainsKey ("cash") ? Convert.ToInt32 (costData ["cash"]) : -1;
			int gold = costData.ContainsKey ("gold") ? Convert.ToInt32 (costData ["gold"]) : -1;
			bool cashApplicable = (cash != -1);
			bool goldApplicable = (gold != -1);
			uint cashCost = cashApplicable ? Convert.ToUInt32 (cash) : 0;
			uint goldCost = goldApplicable ? Convert.ToUInt32 (gold) : 0;

			return new Cost (cashCost, goldCost, cashApplicable, goldApplicable);
		}

		/// <summary>
		/// Determines whether this instance of Cost is applicable for a transaction through cash.
		/// </summary>
		/// <returns><c>true</c> if this instance is cash applicable; otherwise, <c>false</c>.</returns>
		public bool CashApplicable { get; protected set; }

		/// <summary>
		/// Determines whether this instance of Cost is applicable for a transaction through gold.
		/// </summary>
		/// <returns><c>true</c> if this instance is gold applicable; otherwise, <c>false</c>.</returns>
		public bool GoldApplicable { get; protected set; }

		/// <summary>
		/// Gets the cash component of this cost.
		/// </summary>
		/// <value>The cash.</value>
		public uint Cash { get; protected set; }

		/// <summary>
		/// Gets the gold component of this cost.
		/// </summary>
		/// <value>The gold.</value>
		public uint Gold { get; protected set; }
	}
}
