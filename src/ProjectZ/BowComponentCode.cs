using System.Collections.Generic;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Closed set of bow components keyed by Id, the name used in the bows' upgrade data and the
    /// component icons; FriendlyName is the component's localization key. An unknown id throws
    /// KeyNotFoundException.
    /// </summary>
    public class BowComponentCode
    {
        public static readonly BowComponentCode BowSight = new BowComponentCode("bowSight", "BOW SIGHT");
        public static readonly BowComponentCode BowString = new BowComponentCode("bowString", "BOW STRING");
        public static readonly BowComponentCode DrawWeight = new BowComponentCode("drawWeights", "DRAW WEIGHT");
        public static readonly BowComponentCode Grip = new BowComponentCode("grip", "GRIP");
        public static readonly BowComponentCode Nock = new BowComponentCode("nock", "NOCK");
        public static readonly BowComponentCode Quiver = new BowComponentCode("quiver", "QUIVER");

        private static Dictionary<string, BowComponentCode> components;

        private BowComponentCode(string id, string friendlyName)
        {
            Id = id;
            FriendlyName = friendlyName;
            if (components == null)
                components = new Dictionary<string, BowComponentCode>();
            components.Add(id, this);
        }

        public string Id { get; private set; }

        public string FriendlyName { get; private set; }

        public static BowComponentCode GetComponent(string id)
        {
            return components[id];
        }
    }
}
