using System.Text;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Writes numbers in other number systems, such as tier numbers in Roman numerals.
	/// </summary>
	public static class NumberSystemUtils
	{
		private static readonly int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		private static readonly string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

		/// <summary>
		/// For example 4 gives "IV" and 14 gives "XIV"; 0 and negative numbers give "".
		/// </summary>
		public static string GetRomanNumber(int number)
		{
			StringBuilder roman = new StringBuilder();
			for (int i = 0; i < values.Length; i++)
			{
				while (number >= values[i])
				{
					roman.Append(numerals[i]);
					number -= values[i];
				}
			}
			return roman.ToString();
		}
	}
}
