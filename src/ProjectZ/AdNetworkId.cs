/*
 * Defines a fixed set of ad network identifiers, each with a config id and a display name, held in
 * a static registry. The private constructor registers every instance as it is created. The static
 * constructor creates the six networks in a set order, and BuildPriorityList later walks them in
 * that order.
 */
using System.Collections.Generic;

namespace Cynora.ProjectZ {
    public class AdNetworkId {
        public readonly string Id;
        public readonly string Name;

        private AdNetworkId(string id, string name) {
            this.Id = id;
            this.Name = name;

            // Register runs while the static constructor is still creating instances, before the
            // registry fields have values, which is why it creates the collections on first use.
            Register(this);
        }

        public static readonly AdNetworkId AdMob;
        public static readonly AdNetworkId Chartboost;
        public static readonly AdNetworkId FBAudienceNetwork;
        public static readonly AdNetworkId MMedia;
        public static readonly AdNetworkId UnityAds;
        public static readonly AdNetworkId Heyzap;

        static AdNetworkId() {
            AdMob = new AdNetworkId("adMob", "AdMob");
            Chartboost = new AdNetworkId("chartboost", "Chartboost");
            FBAudienceNetwork = new AdNetworkId("fbAudienceNetwork", "Facebook Audience Network");
            MMedia = new AdNetworkId("mMedia", "MMedia");
            UnityAds = new AdNetworkId("unityAds", "Unity Ads");
            Heyzap = new AdNetworkId("heyzap", "Heyzap");
        }

        /// <summary>
        /// Keyed by config id. Dictionary.Add in Register throws if two instances share an id.
        /// </summary>
        private static Dictionary<string, AdNetworkId> adNetworkIds;
        private static List<AdNetworkId> adNetworkIdsListCache;

        /// <summary>
        /// Throws KeyNotFoundException for an id that was never registered.
        /// </summary>
        public static AdNetworkId GetAdNetworkId(string id) {
            return adNetworkIds[id];
        }

        /// <summary>
        /// Returns the registry list itself, in creation order, so changes made by a caller would
        /// change the registry.
        /// </summary>
        public static List<AdNetworkId> GetAllAdNetworkIds() {
            return adNetworkIdsListCache;
        }

        private static void Register(AdNetworkId adNetworkId) {
            if (adNetworkIds == null) {
                adNetworkIds = new Dictionary<string, AdNetworkId>();
            }

            if (adNetworkIdsListCache == null) {
                adNetworkIdsListCache = new List<AdNetworkId>();
            }

            adNetworkIds.Add(adNetworkId.Id, adNetworkId);
            adNetworkIdsListCache.Add(adNetworkId);
        }
    }
}
