/*
 * Maps animation states to clip names, either as one fixed clip or as a clip picked from a pool.
 * Each pick is cached per instance, so a state keeps the same clip for this zombie's lifetime. For
 * pools with locality awareness, a static cache shared by all instances links each registered
 * zombie object to its per-instance cache. New picks then prefer the clip that nearby zombies of
 * the same type use least. A zombie is registered on its first such pick and removed when it is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cynora.ProjectZ
{
    [Serializable]
    public class ZombieLegacyAnimationSingleMapping {
        public ZombieAnimationState state;
        public string animation;
    }

    [Serializable]
    public class ZombieLegacyAnimationMultipleMapping {
        public ZombieAnimationState state;
        public string[] animations;
        public bool localityAwareness = false;
    }

    public class ZombieLegacyAnimationMappings : MonoBehaviour {

        /// <summary>
        /// Distance in world units below which another zombie counts as close by.
        /// </summary>
        private const float CLOSEBY_DISTANCE_THRESHOLD = 15f;

        public ZombieLegacyAnimationSingleMapping[] singleMappings;
        public ZombieLegacyAnimationMultipleMapping[] multipleMappings;

        /// <summary>
        /// The values here are the same dictionary objects as each zombie's animationsCache. Picks
        /// that a zombie makes later therefore become visible to other zombies without updating
        /// this map again.
        /// </summary>
        private static Dictionary<GameObject, Dictionary<ZombieAnimationState, string>> usedAnimationsCache 
            = new Dictionary<GameObject, Dictionary<ZombieAnimationState, string>>();
        
        /** Caching animations because some are picked randomly out of pool - needs to be consistent
         *  Needs to be instance variable to enable calling GetAnimationName with both base and derived mappings
         */
        private Dictionary<ZombieAnimationState, string> animationsCache = new Dictionary<ZombieAnimationState, string>();

        /// <summary>
        /// A state with no mapping caches null too, because the key is stored anyway. It is not
        /// looked up again.
        /// </summary>
        public string GetAnimationName(ZombieAnimationState animationState) {
            if (!animationsCache.ContainsKey (animationState)) {
                animationsCache [animationState] = PickAnimationName (animationState);
            }

            return animationsCache [animationState];
        }

        private string PickAnimationName(ZombieAnimationState animationState) {
            // Single mappings win over pools for the same state. Array.Find returns the first
            // match, so duplicate entries for one state use the earliest.
            ZombieLegacyAnimationSingleMapping singleMapping = Array.Find(singleMappings, m => m.state == animationState);
            if (singleMapping != null) {
                return singleMapping.animation;
            }

            ZombieLegacyAnimationMultipleMapping multipleMapping = Array.Find(multipleMappings, m => m.state == animationState);
            if (multipleMapping != null) {
                if (multipleMapping.localityAwareness) {
                    return PickRandomAnimationConsideringLocality(multipleMapping);
                } else {
                    return PickRandomAnimation(multipleMapping.animations);
                }
            }

            return null;
        }

        private string PickRandomAnimation(string[] animations) {
            // The integer overload of Random.Range excludes its maximum, so the index falls
            // between 0 and Length - 1.
            int animationIndex = UnityEngine.Random.Range(0, animations.Length);
            return animations[animationIndex];
        }

        /* Algorithm: Consider the animations used by the closeby zombies of the same type (distance < threshold)
         * 1. If there are no such zombies, pick the animation following the one used by the last zombie
         ** of the same type, or a random one if there is no such zombie
         * 2. Otherwise, choose the animation that is most rarely used by the closeby zombies 
         ** 2.1. If there are more than one least used animation, the first one found is picked */
        private string PickRandomAnimationConsideringLocality(ZombieLegacyAnimationMultipleMapping mapping) {
            ZombieType myType = this.GetComponent<ZombieLegacyController>().ZombieType;
            Vector3 myPosition = this.transform.position;

            // Once this zombie is registered, it is itself among the keys at distance zero. A
            // second locality-aware state therefore also counts this zombie's own earlier picks.
            List<GameObject> closebyZombies = usedAnimationsCache.Keys.Where(
                z => z.GetComponent<ZombieLegacyController>().ZombieType.Equals(myType)
                    && Vector3.Distance(z.transform.position, myPosition) < CLOSEBY_DISTANCE_THRESHOLD
            ).ToList();

            string selectedAnimation = null;
            if (closebyZombies.Count > 0) {
                Dictionary<string, int> animationFrequencyMap = BuildUsedAnimationFrequencyMap(mapping, closebyZombies);
                selectedAnimation = FindLeastUsedAnimation(animationFrequencyMap);
            } else {
                // "Last" here means last in the dictionary's key enumeration order.
                GameObject lastSimilarZombie = usedAnimationsCache.Keys.ToList().FindLast(
                    z => z.GetComponent<ZombieLegacyController>().ZombieType.Equals(myType));

                if (lastSimilarZombie) {
                    selectedAnimation = SelectNextAnimation(mapping, lastSimilarZombie);
                } else {
                    selectedAnimation = SelectFirstAnimation(mapping);
                }
            }

            // Registration happens after the pick, so the chosen clip appears in the shared map
            // only once GetAnimationName stores it into animationsCache.
            if (!usedAnimationsCache.ContainsKey(this.gameObject)) {
                // needed in order to be able to check this zombie from other zombies
                usedAnimationsCache[this.gameObject] = animationsCache;
            }

            return selectedAnimation;
        }

        private Dictionary<string, int> BuildUsedAnimationFrequencyMap(ZombieLegacyAnimationMultipleMapping mapping, List<GameObject> zombies) {
            Dictionary<string, int> animationFrequencyMap = new Dictionary<string, int>();
            // Every pool clip starts at 0, so a clip no nearby zombie uses can win. For example,
            // with pool A, B, C and nearby picks A, A, B, the counts are A=2, B=1, C=0, and C is
            // chosen.
            foreach (string anim in mapping.animations) {
                animationFrequencyMap[anim] = 0;
            }

            foreach (GameObject zombie in zombies) {
                Dictionary<ZombieAnimationState, string> cachedAnimations = usedAnimationsCache[zombie];
                if (cachedAnimations.ContainsKey(mapping.state)) {
                    animationFrequencyMap[cachedAnimations[mapping.state]]++;
                }
            }

            return animationFrequencyMap;
        }

        /// <summary>
        /// The strict less-than keeps the first minimum in enumeration order when counts tie.
        /// </summary>
        private string FindLeastUsedAnimation(Dictionary<string, int> animationFrequencyMap) {
            string leastUsedAnimation = null;
            int leastUsedFrequency = int.MaxValue;

            foreach (KeyValuePair<string, int> pair in animationFrequencyMap ) {
                if (pair.Value < leastUsedFrequency) {
                    leastUsedFrequency = pair.Value;
                    leastUsedAnimation = pair.Key;
                }
            }

            return leastUsedAnimation;
        }

        /// <summary>
        /// Picks uniformly at random from the pool.
        /// </summary>
        private string SelectFirstAnimation(ZombieLegacyAnimationMultipleMapping mapping) {
            return mapping.animations[UnityEngine.Random.Range(0, mapping.animations.Length)];
        }

        /// <summary>
        /// Cycles to the clip after the one the other zombie used. For example, with pool A, B, C
        /// and last used C, idx is 2 and (2 + 1) % 3 = 0 gives A. A clip not in the pool gives idx
        /// -1 and so index 0.
        /// </summary>
        private string SelectNextAnimation(ZombieLegacyAnimationMultipleMapping mapping, GameObject lastSimilarZombie) {
            Dictionary<ZombieAnimationState, string> lastUsedAnimations = usedAnimationsCache[lastSimilarZombie];
            if (!lastUsedAnimations.ContainsKey(mapping.state)) {
                return SelectFirstAnimation(mapping);
            }

            string lastUsedAnimation = lastUsedAnimations[mapping.state];
            int idx = Array.FindIndex(mapping.animations, anim => anim.Equals(lastUsedAnimation));
            int animationsCount = mapping.animations.Length;
            return mapping.animations[(idx + 1) % animationsCount];
        }

        private void OnDestroy()
        {
            // Unregisters the destroyed object so other zombies no longer query it.
            usedAnimationsCache.Remove(this.gameObject);    
        }
    }
}
