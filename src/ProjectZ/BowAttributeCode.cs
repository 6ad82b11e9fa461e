using System.Collections.Generic;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Closed set of bow attributes keyed by Id, the name used in mission data ("recommendedGear")
    /// and by the UI widgets. An unknown id throws KeyNotFoundException.
    /// </summary>
    public class BowAttributeCode
    {
        public static readonly BowAttributeCode BowSight = new BowAttributeCode("bowSight");
        public static readonly BowAttributeCode Power = new BowAttributeCode("power");
        public static readonly BowAttributeCode QuiverCapacity = new BowAttributeCode("capacity");
        public static readonly BowAttributeCode Stability = new BowAttributeCode("stability");
        public static readonly BowAttributeCode Flashlight = new BowAttributeCode("flashlight");

        private static Dictionary<string, BowAttributeCode> attributes;

        private BowAttributeCode(string id)
        {
            Id = id;
            if (attributes == null)
                attributes = new Dictionary<string, BowAttributeCode>();
            attributes.Add(id, this);
        }

        public string Id { get; private set; }

        public static BowAttributeCode GetAttribute(string id)
        {
            return attributes[id];
        }
    }
}
