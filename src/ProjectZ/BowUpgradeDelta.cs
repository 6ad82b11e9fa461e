namespace Cynora.ProjectZ
{
    /// <summary>
    /// What a move between two upgrade levels of a component changes in the bow's attributes.
    /// </summary>
    public class BowUpgradeDelta
    {
        public int powerDelta;
        public float stabilityDelta;
        public int bowSightDelta;
        public int capacityDelta;
        public bool hasPowerChanged;
        public bool hasStabilityChanged;
        public bool hasSightChanged;
        public bool hasCapacityChanged;
    }
}
