/*
 * Closed set of limited-pack kinds. The constructor is private and registers each instance by Id,
 * so every instance can be found through GetPackType and appears in GetAllTypes.
 */
namespace Cynora.ProjectZ
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class LimitedPackType
    {
        private static Dictionary<string, LimitedPackType> limitedPackTypes;
        private static List<LimitedPackType> limitedPackTypeListCache;

        public static LimitedPackType StarterPack = new LimitedPackType("starter-pack-1", "Starter Pack");

        public readonly string Id;
        public readonly string FriendlyName;

        private LimitedPackType(string id, string friendlyName)
        {
            this.Id = id;
            this.FriendlyName = friendlyName;
            LimitedPackType.Register(this);
        }

        public static ReadOnlyCollection<LimitedPackType> GetAllTypes()
        {
            // Read-only view over the live list, in registration order.
            return limitedPackTypeListCache.AsReadOnly();
        }

        public static LimitedPackType GetPackType(string id)
        {
            // Throws KeyNotFoundException for an unknown id.
            return limitedPackTypes[id];
        }

        private static void Register(LimitedPackType packType)
        {   
            // The collections are created on first use because Register runs from StarterPack's
            // static initializer during type initialization.
            if (limitedPackTypes == null)
            {
                limitedPackTypes = new Dictionary<string, LimitedPackType>();
            }

            if(limitedPackTypeListCache == null)
            {
                limitedPackTypeListCache = new List<LimitedPackType>();
            }

            // Dictionary.Add throws ArgumentException on a repeated id, so each Id must be unique.
            limitedPackTypes.Add(packType.Id, packType);
            limitedPackTypeListCache.Add(packType);
        }
    }
}
