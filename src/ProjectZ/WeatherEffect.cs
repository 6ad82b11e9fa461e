/*
 * Fixed set of weather effects keyed by string id. The static constructor creates each instance,
 * and the private constructor registers it in a dictionary and an ordered list, which Register
 * creates on first use. GetWeatherEffect throws KeyNotFoundException for an unknown id.
 * GetAllWeatherEffects hands out the shared list itself, so a caller that changes it changes the
 * registry.
 */
using System.Collections.Generic;

namespace Cynora.ProjectZ
{
	public class WeatherEffect
	{
		public readonly string Id;

		public static readonly WeatherEffect Rain;
		public static readonly WeatherEffect Lightning;

		private static Dictionary<string, WeatherEffect> weatherEffects;
		private static List<WeatherEffect> weatherEffectsListCache;

		private WeatherEffect(string id)
		{
			this.Id = id;
			Register(this);
		}

		static WeatherEffect()
		{
			Rain = new WeatherEffect("rain");
			Lightning = new WeatherEffect("lightning");
		}

		public static WeatherEffect GetWeatherEffect(string id)
		{
			return weatherEffects[id];
		}

		public static List<WeatherEffect> GetAllWeatherEffects()
		{
			return weatherEffectsListCache;
		}

		private static void Register(WeatherEffect weatherEffect)
		{
			if (weatherEffects == null)
				weatherEffects = new Dictionary<string,WeatherEffect>();

			if (weatherEffectsListCache == null)
				weatherEffectsListCache = new List<WeatherEffect>();

			weatherEffects.Add(weatherEffect.Id, weatherEffect);
			weatherEffectsListCache.Add(weatherEffect);
		}
	}
}
