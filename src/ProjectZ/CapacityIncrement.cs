using System;
using System.Collections;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// A bought number of extra arrows, with the cost and the purchaseable it is bought through.
    /// Read from a table with "purchaseable" ({"id", "type"}), "cost" ({"cash"/"gold"}) and
    /// "amount".
    /// </summary>
    public class CapacityIncrement
    {
        public CapacityIncrement(Hashtable data)
        {
            Purchaseable = new Purchaseable(data["purchaseable"] as Hashtable);
            Cost = Cost.CreateFromConfigData(data["cost"] as Hashtable);
            Amount = Convert.ToInt32(data["amount"]);
        }

        public Purchaseable Purchaseable { get; private set; }

        public Cost Cost { get; private set; }

        public int Amount { get; private set; }
    }
}
