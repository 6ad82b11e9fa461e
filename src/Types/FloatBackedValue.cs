/*
 * Holds a fractional bow attribute value, compared by number with IntBackedValue.
 */
namespace Cynora.Types
{
    public class FloatBackedValue : BaseValue
    {
        private readonly float value;

        public FloatBackedValue(float value)
        {
            this.value = value;
        }

        protected override float Number { get { return value; } }

        public override string ToString()
        {
            // Formatted with the current culture.
            return value.ToString();
        }
    }
}
