using System;

namespace Cynora.Utils
{
    /// <summary>
    /// A dotted numeric version such as "1.2.10", compared part by part as numbers: 1.2.10 is
    /// above 1.2.9, and a missing part counts as 0, so 1.2 equals 1.2.0.
    /// </summary>
    public abstract class AbstractVersionCode<T> : IComparable<T> where T : AbstractVersionCode<T>
    {
        private readonly int[] parts;

        protected AbstractVersionCode(string versionCode)
        {
            string[] items = versionCode.Split('.');
            parts = new int[items.Length];
            for (int i = 0; i < items.Length; i++) {
                parts[i] = int.Parse(items[i].Trim());
            }
        }

        public int CompareTo(T other)
        {
            int count = Math.Max(parts.Length, other.parts.Length);
            for (int i = 0; i < count; i++) {
                int mine = i < parts.Length ? parts[i] : 0;
                int theirs = i < other.parts.Length ? other.parts[i] : 0;
                if (mine != theirs) {
                    return mine.CompareTo(theirs);
                }
            }
            return 0;
        }
    }
}
