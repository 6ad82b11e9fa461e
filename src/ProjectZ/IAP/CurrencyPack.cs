/*
 * In-app purchase item that grants a number of cash or gold units. Each pack built lowers a
 * shared, static units-per-base-currency rate for its currency to the smallest value seen.
 * GetDiscountPercentage compares a pack's units with that rate times its rounded price.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Cynora.ProjectZ.IAP
{
    public class CurrencyPack : Cynora.IAP.IAPItem
    {
        public static int BaseToGold { get; private set; }
        public static int BaseToCash { get; private set; }

        /// <summary>
        /// int.MaxValue until the first pack of that currency is built, so any real rate replaces
        /// it.
        /// </summary>
        static CurrencyPack()
        {
            BaseToCash = int.MaxValue;
            BaseToGold = int.MaxValue;
        }

        public CurrencyPack(Hashtable data) : base(data)
        {
            Initialize(data);
            // Must follow Initialize, which sets the type and units the rate is computed from.
            UpdateConversionRates(this);
        }

        public PurchaseCurrency CurrencyType { get; private set; }
        public int Units { get; private set; }

        public int GetDiscountPercentage()
        {
            int baseValue = 0;

            if (CurrencyType == PurchaseCurrency.Cash)
            {
                // Example: a price of 9.99 rounds to 10; with BaseToCash at 100 the base value is
                // 1000, so a 1200-unit pack gives (1200 - 1000) / 1000, which is 20 percent.
                baseValue = Mathf.RoundToInt(Convert.ToSingle(PriceInBaseCurrency)) * BaseToCash;
            }
            else if (CurrencyType == PurchaseCurrency.Gold)
            {
                baseValue = Mathf.RoundToInt(Convert.ToSingle(PriceInBaseCurrency)) * BaseToGold;
            }

            int difference = Units - baseValue;
            int discountPercentage = Mathf.RoundToInt(((float)difference / (float)baseValue) * 100f);

            return discountPercentage;
        }

        private void Initialize(Hashtable data)
        {
            // Any currencyType other than "cash" is treated as Gold.
            CurrencyType = (data["currencyType"] as string).Equals("cash") ? PurchaseCurrency.Cash : PurchaseCurrency.Gold;
            Units = Convert.ToInt32(data["units"]);
        }

        private static void UpdateConversionRates(CurrencyPack pack)
        {
            if (pack.CurrencyType == PurchaseCurrency.Cash)
            {
                UpdateCashConversionRate(pack);
            }
            else if (pack.CurrencyType == PurchaseCurrency.Gold)
            {
                UpdateGoldConversionRate(pack);
            }
        }

        private static void UpdateCashConversionRate(CurrencyPack pack)
        {
            // Units is divided by a float, so the division is not truncated: 550 units at 4.99
            // gives 550 / 5 = 110.
            int conversion = Mathf.RoundToInt(pack.Units / Mathf.Round(Convert.ToSingle(pack.PriceInBaseCurrency)));

            if (BaseToCash > conversion)
            {
                BaseToCash = conversion;
            }
        }

        private static void UpdateGoldConversionRate(CurrencyPack pack)
        {
            int conversion = Mathf.RoundToInt(pack.Units / Mathf.Round(Convert.ToSingle(pack.PriceInBaseCurrency)));

            if (BaseToGold > conversion)
            {
                BaseToGold = conversion;
            }
        }
    }
}
