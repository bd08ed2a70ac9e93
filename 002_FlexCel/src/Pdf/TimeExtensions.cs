/*
 * Formats times as PDF date strings; a local offset of +05:30 gives a string ending in +05'30').
 */
using System;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal static class TimeExtensions
	{
		internal static string BadInput(DateTime CreatingStream)
		{
			return CreatingStream.ToString(@"(D:yyyyMMddHHmmsszz\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(CreatingStream).Minutes).ToString("00", CultureInfo.InvariantCulture) + @"\')", CultureInfo.InvariantCulture);
		}

		internal static DateTime GetStreamCount()
		{
			return DateTime.Now;
		}
	}
}
