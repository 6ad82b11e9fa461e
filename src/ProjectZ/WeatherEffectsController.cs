/*
 * Keeps a static registry from each WeatherEffect to the controllers that registered in their own
 * Awake. When a scene instance wakes, it disables every registered controller. It then enables the
 * controllers for each effect named in the last mission's "weather" list, and it disables them all
 * again on destroy. Only controllers that registered before this Awake runs are affected. Because
 * the registry is static, it outlives scene instances, and entries leave it only through
 * deregistration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
    public class WeatherEffectsController : MonoBehaviour
    {

        private static Dictionary<WeatherEffect, List<AbstractWeatherEffectController>> effectControllers
            = new Dictionary<WeatherEffect, List<AbstractWeatherEffectController>>();


        private void Awake()
        {
            DisableEffects();
        
            foreach (WeatherEffect effect in GetQuestWeatherEffects(GameManager.Instance.lastMission))
            {
                EnableEffect(effect);
            }
        }

        private void EnableEffect(WeatherEffect effect)
        {
            // An effect named by the mission that has no registered controller is skipped without
            // error.
            if (!effectControllers.ContainsKey(effect))
                return;

            foreach (AbstractWeatherEffectController controller in effectControllers[effect])
            {
                controller.EnableEffect();
            }
        }

        private void DisableEffects()
        {
            foreach (KeyValuePair<WeatherEffect, List<AbstractWeatherEffectController>> entry in effectControllers)
            {
                foreach (AbstractWeatherEffectController controller in entry.Value)
                {
                    controller.DisableEffect();
                }
            }
        }

        private void OnDestroy()
        {
            DisableEffects();
        }


        public static void RegisterEffectController(WeatherEffect effect, AbstractWeatherEffectController controller)
        {
            // Each call appends, so a controller registered twice is enabled and disabled twice.
            if (effectControllers.ContainsKey(effect))
            {
                effectControllers[effect].Add(controller);
            }
            else
            {
                effectControllers.Add(effect, new List<AbstractWeatherEffectController>() { controller });
            }
        }

        public static void DeregisterEffectController(WeatherEffect effect, AbstractWeatherEffectController controller)
        {
            if (effectControllers.ContainsKey(effect))
            {
                effectControllers[effect].Remove(controller);
                // The key is dropped when its list empties, so ContainsKey in EnableEffect also
                // tests whether any controller exists.
                if (effectControllers[effect].Count == 0)
                    effectControllers.Remove(effect);
            }
        }


        private static IList<WeatherEffect> GetQuestWeatherEffects(Mission quest)
        {
            List<WeatherEffect> result = new List<WeatherEffect>();

            if (quest.MissionSpecifics.ContainsKey("weather"))
            {
                // The value is expected to be an ArrayList of id strings. For example,
                // ["rain","lightning"] yields Rain and Lightning, and an unknown id throws in
                // GetWeatherEffect.
                ArrayList questWeatherEffectsIdList = quest.MissionSpecifics["weather"] as ArrayList;

                foreach (string effectId in questWeatherEffectsIdList)
                {
                    result.Add(WeatherEffect.GetWeatherEffect(effectId));
                }
            }
            return result;
        }
    }
}
