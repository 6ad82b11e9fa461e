using System.Collections;
using System.Collections.Generic;

namespace Cynora.Utils
{
    /// <summary>
    /// Conversions between the Hashtables MiniJSON decodes and typed dictionaries.
    /// </summary>
    public static class DictionaryUtils
    {
        /// <summary>
        /// Keys become strings. A nested Hashtable value is converted too, so a mapping such as
        /// {"dead-zombie": {"dead-zombie-1": "path"}} reads back as IDictionary at both levels;
        /// any other value (ArrayList, string, number) is kept as it is.
        /// </summary>
        public static IDictionary<string, object> HashtableToObjectDictionary(Hashtable table)
        {
            var result = new Dictionary<string, object>();
            foreach (DictionaryEntry entry in table)
            {
                Hashtable nested = entry.Value as Hashtable;
                result[entry.Key.ToString()] = nested != null ? HashtableToObjectDictionary(nested) : entry.Value;
            }
            return result;
        }

        /// <summary>
        /// Builds a dictionary from alternating keys and values: {"a", "1", "b", "2"} gives
        /// a=1, b=2.
        /// </summary>
        public static IDictionary<string, string> StringDictionary(string[] keysAndValues)
        {
            var result = new Dictionary<string, string>();
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                result[keysAndValues[i]] = keysAndValues[i + 1];
            }
            return result;
        }

        /// <summary>
        /// True when both hold the same keys with the same values, or both are null.
        /// </summary>
        public static bool DictionaryEqual(IDictionary<string, string> first, IDictionary<string, string> second)
        {
            if (first == null || second == null)
            {
                return first == second;
            }
            if (first.Count != second.Count)
            {
                return false;
            }
            foreach (KeyValuePair<string, string> entry in first)
            {
                string value;
                if (!second.TryGetValue(entry.Key, out value) || value != entry.Value)
                {
                    return false;
                }
            }
            return true;
        }

        public static Hashtable StringDictionaryToHashtable(this IDictionary<string, string> dictionary)
        {
            var result = new Hashtable();
            foreach (KeyValuePair<string, string> entry in dictionary)
            {
                result[entry.Key] = entry.Value;
            }
            return result;
        }

        /// <summary>
        /// Keys and values are turned into strings; a null value stays null.
        /// </summary>
        public static IDictionary<string, string> HashtableToStringDictionary(this Hashtable table)
        {
            var result = new Dictionary<string, string>();
            foreach (DictionaryEntry entry in table)
            {
                result[entry.Key.ToString()] = entry.Value == null ? null : entry.Value.ToString();
            }
            return result;
        }
    }
}
