/*
 * Holds a whole bow attribute value; comparisons widen it to float through Number.
 */
namespace Cynora.Types
{
    public class IntBackedValue : BaseValue
    {
        private readonly int value;

        public IntBackedValue(int value)
        {
            this.value = value;
        }

        protected override float Number { get { return value; } }

        public override string ToString()
        {
            // Prints with no decimal part.
            return value.ToString();
        }
    }
}
