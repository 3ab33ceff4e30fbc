/*
 * Formats an amount with Vietnamese group separators, shortening very large values to thousands or
 * millions.
 */
using System.Globalization;

public static class LongConverter
{
	public static string ToK(long value)
	{
		// For example, 150,000,000 is above the second threshold, gives 150000 after integer
		// division, and prints as 150.000K. Negative values always take the last branch.
		if (value > 99999999999L)
		{
			long millions = value / 1000000L;

			return millions.ToString ("N0", new CultureInfo ("vi-VN")) + "M";
		}
		else if (value > 99999999L)
		{
			return (value / 1000L).ToString("N0", new CultureInfo("vi-VN")) + "K";
		}
		else
		{
			return value.ToString("N0", new CultureInfo("vi-VN"));
		}
	}
}
