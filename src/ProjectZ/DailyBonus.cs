/*
 * Turns one day's bonus Hashtable into amounts per BonusType. The day entry is dropped, and every
 * other key is mapped to a BonusType with its value converted to int. DailyBonus pairs such a
 * Bonus with its day number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Cynora.ProjectZ
{
	public class Bonus
	{
		private const string CASH = "cash";
		private const string GOLD = "gold";
		private const string POWERUP_RADAR = "powerupRadar";
		private const string POWERUP_SLOW_TIME = "powerupSlowTime";
		private const string POWERUP_FATAL = "powerupFatal";
		private const string ENERGY = "energy";
		private const string DAY = "day";

		private static Dictionary<string, int> tm;

		private IDictionary<BonusType, int> availableBonus = new Dictionary<BonusType, int> ();

		public Bonus (Hashtable data) {
			MapBonusToBonusType(data);
		}

		public List<BonusType> AvailableBonusTypes { 
			get  { return availableBonus.Keys.ToList(); } 
		}
		
		/// <summary>
		/// Throws KeyNotFoundException for a type the data did not contain, so check
		/// AvailableBonusTypes first.
		/// </summary>
		public int GetAmountOfBonus (BonusType type) { return availableBonus[type]; }

		private void MapBonusToBonusType (Hashtable data) {
			if (data.ContainsKey(DAY)) {
				// Removing day changes the caller's Hashtable.
				data.Remove(DAY);
			}
			foreach (string key in data.Keys) {
				// Unknown keys, including energy, map to None. Several such keys collapse into one
				// None entry, and the last value wins.
				availableBonus[Map(key)] = Convert.ToInt32(data[key]);
			}
		}

		private static BonusType Map(string key) {
			BonusType type = BonusType.None;
			switch (key) {
				case CASH: type = BonusType.Cash; break;
				case GOLD: type = BonusType.Gold; break;
				case POWERUP_SLOW_TIME: type = BonusType.PowerupSlowTime; break;
				case POWERUP_RADAR: type = BonusType.PowerupRadar; break;
				case POWERUP_FATAL: type = BonusType.PowerupFatal; break;
			}
			return type;
		}
	}

	public class DailyBonus
	{
		public DailyBonus (int day, Bonus bonus) {
			this.Day = day;
			this.Bonus = bonus;
		}

		public int Day { get; protected set; }
		public Bonus Bonus { get; protected set; }
	}
}
