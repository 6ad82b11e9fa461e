/*
 * Loads the game's in-app purchase catalogue from four JSON files in Resources: a currency file
 * that holds separate cash and gold lists, plus lists of combo, powerup and limited-duration
 * packs. Each entry becomes a typed item; cash and gold packs are sorted by units in ascending
 * order. All items are gathered into AllItems for lookup by product identifier, and building
 * happens once, in the constructor.
 */
using Cynora.IAP;
using Cynora.ProjectZ.IAP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cynora.ProjectZ.IAP
{
    public class IAPAssets : IIAPAssets
    {
        private const string CURRENCY_PACKS_FILE_PATH = "Data/IAP/currencyPacks";
        private const string COMBO_PACKS_FILE_PATH = "Data/IAP/comboPacks";
        private const string POWERUPS_PACKS_FILE_PATH = "Data/IAP/powerupsPacks";
        private const string LIMITED_DURATION_PACKS_FILE_PATH = "Data/IAP/limitedDurationPacks";

        private static IAPAssets instance;

        public IAPAssets()
        {
            Initialize(CURRENCY_PACKS_FILE_PATH, COMBO_PACKS_FILE_PATH, POWERUPS_PACKS_FILE_PATH,
                LIMITED_DURATION_PACKS_FILE_PATH);
        }

        public List<CurrencyPack> CashPacks { get; private set; }
        public List<CurrencyPack> GoldPacks { get; private set; }
        public List<ComboPack> ComboPacks { get; private set; }
        public List<PowerupsPack> PowerupsPacks { get; private set; }
        public List<LimitedDurationPack> LimitedDurationPacks { get; private set; }
        public List<IAPItem> AllItems { get; private set; }

        /// <summary>
        /// Returns the first item whose identifier matches exactly, or null when none does.
        /// </summary>
        public IAPItem GetItem(string productIdentifier)
        {
            return AllItems.Find(i => i.ProductIdentifier.Equals(productIdentifier));
        }

        private void Initialize(string currencyPacksFilePath, string comboPacksFilePath, string powerupsPacksFilePath, string limitedDurationPacksFilePath)
        {
            // Building the currency packs here also sets CurrencyPack's shared conversion rates,
            // so those rates are final only after both lists are built.
            Hashtable currencyPacks = MiniJSON.jsonDecode(Resources.Load<TextAsset>(currencyPacksFilePath).text) as Hashtable;
            // Both lists come from the same decoded object, under the keys cashPacks and
            // goldPacks.
            CashPacks = BuildCashPacks(currencyPacks);
            GoldPacks = BuildGoldPacks(currencyPacks);

            // These three files hold a top-level JSON array, not an object.
            ArrayList comboPacks = MiniJSON.jsonDecode(Resources.Load<TextAsset>(comboPacksFilePath).text) as ArrayList;
            ComboPacks = BuildComboPacks(comboPacks);

            ArrayList powerupsPacks = MiniJSON.jsonDecode(Resources.Load<TextAsset>(powerupsPacksFilePath).text) as ArrayList;
            PowerupsPacks = BuildPowerupsPacks(powerupsPacks);

            ArrayList limitedDurationPacks = MiniJSON.jsonDecode(Resources.Load<TextAsset>(limitedDurationPacksFilePath).text) as ArrayList;
            LimitedDurationPacks = BuildLimitedDurationPacks(limitedDurationPacks);

            // AllItems lists cash, gold, combo, powerup and then limited-duration packs, so
            // GetItem returns the earliest of repeated identifiers.
            List<IAPItem> allIAPItems = new List<IAPItem>();
            CashPacks.ForEach(item => allIAPItems.Add(item));
            GoldPacks.ForEach(item => allIAPItems.Add(item));
            ComboPacks.ForEach(item => allIAPItems.Add(item));
            PowerupsPacks.ForEach(item => allIAPItems.Add(item));
            LimitedDurationPacks.ForEach(item => allIAPItems.Add(item));
            AllItems = allIAPItems;
        }

        private List<CurrencyPack> BuildCashPacks(Hashtable data)
        {
            List<CurrencyPack> cashPacks = new List<CurrencyPack>();
            ArrayList cashPacksArray = data["cashPacks"] as ArrayList;

            // foreach casts each element to Hashtable, so an entry that is not a JSON object
            // throws InvalidCastException.
            foreach (Hashtable pack in cashPacksArray)
            {
                cashPacks.Add(new CurrencyPack(pack));
            }

            // OrderBy is a stable sort, so packs with equal units keep their file order.
            return cashPacks.OrderBy(p => p.Units).ToList();
        }

        private List<CurrencyPack> BuildGoldPacks(Hashtable data)
        {
            List<CurrencyPack> goldPacks = new List<CurrencyPack>();
            ArrayList goldPacksArray = data["goldPacks"] as ArrayList;

            foreach (Hashtable pack in goldPacksArray)
            {
                goldPacks.Add(new CurrencyPack(pack));
            }

            return goldPacks.OrderBy(p => p.Units).ToList();
        }

        private List<ComboPack> BuildComboPacks(ArrayList data)
        {
			List<ComboPack> comboPacks = new List<ComboPack>();
	        
			// Combo, powerup and limited-duration lists keep the order of their files.
			foreach (Hashtable pack in data)
			{
				comboPacks.Add(new ComboPack(pack));
			}
			
			return comboPacks;
        }
        
		private List<PowerupsPack> BuildPowerupsPacks(ArrayList data)
		{
			List<PowerupsPack> powerupsPacks = new List<PowerupsPack>();
			
			foreach (Hashtable pack in data)
			{
				powerupsPacks.Add(new PowerupsPack(pack));
			}
			
			return powerupsPacks;
		}

		private List<LimitedDurationPack> BuildLimitedDurationPacks(ArrayList data)
		{
			List<LimitedDurationPack> limitedDurationPacks = new List<LimitedDurationPack>();
			
			foreach (Hashtable pack in data)
			{
				limitedDurationPacks.Add(new LimitedDurationPack(pack));
			}
			
			return limitedDurationPacks;
		}
    }
}
