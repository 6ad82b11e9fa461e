/*
 * Turns one decoded reward table into a dictionary keyed by EventRewardType, keeping each value
 * exactly as it was decoded. Keys are matched as exact strings, and a null table gives an empty
 * dictionary.
 */
using System.Collections.Generic;
using System.Collections;

namespace Cynora.ProjectZ.TimedEvents
{
	public class Rewards
	{
		private const string CASH = "cash";
		private const string GOLD = "gold";
		private const string POWERUP_RADAR = "powerupRadar";
		private const string POWERUP_SLOW_TIME = "powerupSlowTime";
		private const string POWERUP_FATAL = "powerupFatal";
		private const string ENERGY = "energy";
		private const string BOW = "bow";

		private IDictionary<EventRewardType, object> availableRewards = new Dictionary<EventRewardType, object>();

		private static Dictionary<string, int> vn;

		public Rewards (Hashtable data)
		{
			MapRewardToRewardType(data);
		}

		public IDictionary<EventRewardType, object> AvailableRewards 
		{
			get { return availableRewards; }
		}

		private void MapRewardToRewardType(Hashtable data) 
		{
			if(data == null) {
				return;
			}

			foreach(string key in data.Keys) {
				// Every unknown key maps to None, so when several keys are unknown only the last
				// one's value remains under None.
				availableRewards[ConvertJsonKeyToRewardType(key)] = data[key];
			}
		}

		private static EventRewardType ConvertJsonKeyToRewardType(string key)
		{
			// None is the result for any string outside the switch. String cases match
			// case-sensitively, so "Cash" would fall through to None.
			EventRewardType rewardType = EventRewardType.None;

			switch(key) {
				case CASH:
				rewardType = EventRewardType.Cash;
				break;
				case GOLD:
				rewardType = EventRewardType.Gold;
				break;
				case POWERUP_SLOW_TIME:
				rewardType = EventRewardType.PowerupSlowTime;
				break;
				case POWERUP_RADAR:
				rewardType = EventRewardType.PowerupRadar;
				break;
				case POWERUP_FATAL:
				rewardType = EventRewardType.PowerupFatal;
				break;
				case ENERGY:
				rewardType = EventRewardType.Energy;
				break;
				case BOW:
				rewardType = EventRewardType.Bow;
				break;
			}

			return rewardType;
		}
	}
}
