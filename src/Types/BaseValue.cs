namespace Cynora.Types
{
    /// <summary>
    /// A bow attribute value, whole (IntBackedValue) or fractional (FloatBackedValue). Values of
    /// either kind compare by number: IntBackedValue(3) is below FloatBackedValue(3.5f).
    /// </summary>
    public abstract class BaseValue
    {
        protected abstract float Number { get; }

        public int CompareTo(BaseValue other)
        {
            return Number.CompareTo(other.Number);
        }
    }
}
