/*
 * Maps each bow attribute code to the UI sprite name shown for it, using a fixed five-entry table.
 */
namespace Cynora.ProjectZ
{
	using System.Collections.Generic;

	public class BowAttributeIconManager
	{

		static Dictionary<BowAttributeCode, string> BowAttributeSprites = 
			new Dictionary<BowAttributeCode, string>()
		{
			{ BowAttributeCode.BowSight, "img_icon_bowsight" }, 
			{ BowAttributeCode.Flashlight, "img_bow_attribute" }, 
			{ BowAttributeCode.Power, "img_icon_power" }, 
			{ BowAttributeCode.QuiverCapacity, "img_icon_capacity" }, 
			{ BowAttributeCode.Stability, "img_icon_stability" }
		};

		public static string GetAttributeSpriteName(BowAttributeCode bowAttributeCode)
		{
			// The indexer throws KeyNotFoundException for any code outside the table.
			return BowAttributeSprites[bowAttributeCode];
		}
	}
}
