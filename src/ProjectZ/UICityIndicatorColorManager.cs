using System.Collections.Generic;
using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Each city's colour on the markers that name it; white for a city without one.
	/// </summary>
	public static class UICityIndicatorColorManager
	{
		private static readonly Dictionary<string, Color> cityColors = new Dictionary<string, Color>
		{
			{ "city1", new Color(0.8f, 0.709803939f, 0f) },
			{ "city2", new Color(0.85f, 0.35f, 0.1f) },
			{ "city3", new Color(0.6f, 0.1f, 0.1f) }
		};

		public static Color GetCityColor(string regionId)
		{
			Color color;
			return cityColors.TryGetValue(regionId, out color) ? color : Color.white;
		}
	}
}
