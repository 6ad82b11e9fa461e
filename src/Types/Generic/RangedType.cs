using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Cynora.Types.Generic
{
    /// <summary>
    /// Wraps a type that has an upper and lower bound, providing obvious benefits and syntatic sugar
    /// </summary>
    /// <typeparam name="T">the data type</typeparam>
    public struct RangedType<T>
    {
        /// <summary>
        /// Use to create the type with a specified range and a starting current value
        /// </summary>
        /// <param name="minimum">minimum allowed value</param>
        /// <param name="maximum">maximum allowed value</param>
        public RangedType(T minimum, T maximum)
            : this(minimum, maximum, minimum)
        {
        }

        /// <summary>
        /// Use to create the type with a specified range and starting current value
        /// </summary>
        /// <param name="minimum">minimum allowed value</param>
        /// <param name="maximum">maximum allowed value</param>
        /// <param name="current">initial current value</param>
        public RangedType(T minimum, T maximum, T current)
            : this()
        {
            // Minimum and Maximum must be set before the Current setter runs, because it compares
            // against them.
            Minimum = minimum;
            Maximum = maximum;
            this.current = current;
            // The field is assigned directly on the line above, so a value outside the range still
            // becomes current; the setter then has no effect.
            Current = current;
        }

        /// <summary>
        /// Extract from a hashtable into a ranged type, provides a good double of defaults to ensure no errors
        /// Expects a minimum with an key of "min" and a maximum with a key of "max"
        /// </summary>
        /// <typeparam name="U">the data type</typeparam>
        /// <param name="data">a hashtable containing keys for the minimum and maximum values</param>
        /// <param name="defaultMinimum">the default minimum value if "min" is not a key</param>
        /// <param name="defaultMaximum">the default maximum value if "max" is not a key</param>
        /// <returns>a ranged type for the extracted values</returns>
        public static RangedType<U> ExtractFromHashtable<U>(System.Collections.Hashtable data, [Optional] U defaultMinimum, [Optional] U defaultMaximum) where U : IConvertible
        {
            U minimum = data.ContainsKey("min") ? (U)Convert.ChangeType(data["min"], typeof(U)) : defaultMinimum;
            U maximum = data.ContainsKey("max") ? (U)Convert.ChangeType(data["max"], typeof(U)) : defaultMaximum;
            
            // The new range starts with Current equal to the minimum.
            return new RangedType<U>(minimum, maximum);
        }


        /// <summary>
        /// Lower bound of the range type
        /// </summary>
        public T Minimum 
        {
            get;
            private set;
        }

        /// <summary>
        /// Upper bound of the range type
        /// </summary>
        public T Maximum 
        {
            get;
            private set;
        }

        /// <summary>
        /// A value between the upper and lower bound, cannot exceed these bounds when written to
        /// Writing a value outside the range has no effect
        /// </summary>
        public T Current 
        {
            get
            {
                return current;
            }
            set
            {
                // Both bounds are inclusive. With range 0..10 and current 5, setting 11 leaves 5
                // and setting 10 gives 10. T must be comparable, otherwise Comparer<T>.Default
                // throws.
                if (Comparer<T>.Default.Compare(value, Minimum) >= 0 && Comparer<T>.Default.Compare(value, Maximum) <= 0)
                {
                    current = value;
                }
            }
        }

        #region Member fields

        private T current;  ///< current value

        #endregion
    }

}
