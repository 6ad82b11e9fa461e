using System.Collections.Generic;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// The components whose upgrades raise each bow attribute, in the order the upgrade screen
    /// steps through them. An attribute no component raises has none.
    /// </summary>
    public class BowAttributeAssociatedComponents
    {
        private static BowAttributeAssociatedComponents instance;

        private Dictionary<BowAttributeCode, List<BowComponentCode>> components = new Dictionary<BowAttributeCode, List<BowComponentCode>>
        {
            { BowAttributeCode.BowSight, new List<BowComponentCode> { BowComponentCode.BowSight } },
            { BowAttributeCode.Power, new List<BowComponentCode> { BowComponentCode.DrawWeight, BowComponentCode.BowString } },
            { BowAttributeCode.Stability, new List<BowComponentCode> { BowComponentCode.Grip, BowComponentCode.Nock } },
            { BowAttributeCode.QuiverCapacity, new List<BowComponentCode> { BowComponentCode.Quiver } },
        };

        public static BowAttributeAssociatedComponents Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BowAttributeAssociatedComponents();
                }
                return instance;
            }
        }

        /// <summary>
        /// A new list each call: the upgrade screen sorts what it gets.
        /// </summary>
        public List<BowComponentCode> GetAssociatedComponentCodes(BowAttributeCode attribute)
        {
            List<BowComponentCode> found;
            return components.TryGetValue(attribute, out found) ? new List<BowComponentCode>(found) : new List<BowComponentCode>();
        }
    }
}
