/*
 * In-app purchase item that bundles an optional bow with amounts of gold and cash, read from one
 * JSON entry after the base class has read the same data.
 */
using Cynora.IAP;
using System;
using System.Collections;

namespace Cynora.ProjectZ.IAP
{
    public class ComboPack : IAPItem
    {
        public ComboPack(Hashtable data) : base(data)
        {
            Initialize(data);
        }
		
		public Bow Bow { get; private set; }		
		public int GoldUnits { get; private set; }
		public int CashUnits { get; private set; }
		public bool Limited { get; private set; }
        public TimeSpan LimitDuration { get; private set; }

        private void Initialize(Hashtable data)
        {
            string bowId = data["bowId"] as string;

			// A missing or empty bowId leaves Bow null.
			if (!string.IsNullOrEmpty(bowId))
			{
				Bow = BowShop.Instance.GetBow(bowId);
			}

            GoldUnits = Convert.ToInt32(data["goldUnits"]);
			CashUnits = Convert.ToInt32(data["cashUnits"]);
			Limited = Convert.ToBoolean(data["limited"]);

			// limitDuration is in seconds, so 86400 gives one day; unlimited packs, and limited
			// ones without the key, get TimeSpan.MaxValue.
			if ((Limited) && (data.ContainsKey("limitDuration")))
			{
                LimitDuration = TimeSpan.FromSeconds(Convert.ToDouble(data["limitDuration"]));
			}
			else
			{
                LimitDuration = TimeSpan.MaxValue;
			}
        }
    }
}
