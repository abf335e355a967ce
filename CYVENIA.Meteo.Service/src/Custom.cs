using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Reading numbers out of instruments' ASCII packets and formatting them back.
	/// </summary>
	public static class Custom
	{
		/// <summary>
		/// Reads count ASCII characters (an optional sign, then digits) as an integer divided by
		/// 10^decimals: "+00853" with 1 decimal gives 85.3.
		/// </summary>
		public static double GetDouble(byte[] buf, int index, int count, int decimals)
		{
			return GetInteger(buf, index, count) / Math.Pow(10, decimals);
		}

		public static double GetDouble(byte[] buf, int index, int count)
		{
			return GetDouble(buf, index, count, 0);
		}

		public static int GetInteger(byte[] buf, int index, int count)
		{
			var s = Encoding.ASCII.GetString(buf, index, count).Trim();
			return int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}

		public static string GetString(this double value, string format, int width)
		{
			return value.ToString(format, CultureInfo.InvariantCulture).PadLeft(width);
		}

		public static string GetString(this int value, int width)
		{
			return value.ToString(CultureInfo.InvariantCulture).PadLeft(width);
		}

		public static byte[] Concat(params byte[][] arrays)
		{
			return arrays.SelectMany(a => a).ToArray();
		}
	}
}
