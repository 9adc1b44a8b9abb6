/*
 * Holds a whole-circle bearing as decimal degrees. DValue wraps every stored value into [0, 360),
 * the SValue setter reads typed or drawing text, and the SValue getter formats through
 * Calcs.FormatBearing. Minus signs and letters in the text are ignored.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MiscloseApp
{
	[Serializable]
	public class Bearing
	{
		private double dValue;

		// whole-circle bearing in decimal degrees, 0 <= b < 360
		public double DValue
		{
			get { return dValue; }
			// C# % keeps the dividend's sign, so a second pass is needed: -90 gives -90 + 360 =
			// 270, and 450 gives 90.
			set { dValue = ((value % 360) + 360) % 360; }
		}

		// one number is D.MMSS, several are degrees, minutes and seconds
		public string SValue
		{
			get { return Calcs.FormatBearing(dValue); }
			set
			{
				MatchCollection numbers = Regex.Matches(value ?? "", @"\d+(\.\d+)?");
				if (numbers.Count == 0)
				{
					throw new FormatException("No bearing in \"" + value + "\"");
				}
				if (numbers.Count == 1)
				{
					// "45.3015" gives 45 + 30/60 + 15/3600, and any digits past the fourth become
					// fractional seconds.
					string[] parts = numbers[0].Value.Split('.');
					string mmss = (parts.Length > 1 ? parts[1] : "").PadRight(4, '0');
					DValue = double.Parse(parts[0]) + double.Parse(mmss.Substring(0, 2)) / 60
						+ double.Parse(mmss.Substring(2, 2) + "." + mmss.Substring(4), CultureInfo.InvariantCulture) / 3600;
					return;
				}
				double degrees = 0;
				// With several numbers, the first three are taken as degrees, minutes and seconds,
				// and the rest are dropped.
				for (int i = 0; i < numbers.Count && i < 3; i++)
				{
					degrees += double.Parse(numbers[i].Value, CultureInfo.InvariantCulture) / Math.Pow(60, i);
				}
				DValue = degrees;
			}
		}
	}
}
