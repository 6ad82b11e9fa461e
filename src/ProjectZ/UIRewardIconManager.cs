/*
 * Maps each timed-event reward type to the sprite name of its small icon through a static lookup
 * table.
 */
using System.Collections.Generic;

namespace Cynora.ProjectZ
{
	public class UIRewardIconManager
	{
		private static Dictionary<TimedEvents.EventRewardType, string> rewardIconMapper = new Dictionary<TimedEvents.EventRewardType, string>()
		{
			{TimedEvents.EventRewardType.Cash, "img_icon_cash_extreme_small"},
			{TimedEvents.EventRewardType.Gold, "img_icon_gold_extreme_small"},
			{TimedEvents.EventRewardType.PowerupFatal, "img_icon_powerups_fatal_extreme_small"},
			{TimedEvents.EventRewardType.PowerupRadar, "img_icon_powerups_radar_extreme_small"},
			{TimedEvents.EventRewardType.PowerupSlowTime, "img_icon_powerups_slow_time_extreme_small"}
		};

		/// <summary>
		/// Uses the dictionary indexer, so a reward type outside the five mapped entries throws
		/// KeyNotFoundException rather than returning null.
		/// </summary>
		public static string GetIcon(TimedEvents.EventRewardType rewardType)
		{
			return rewardIconMapper[rewardType];
		}
	}
}
