/*
 * Formats a DateTime as a PDF date string with the local UTC offset, and returns the current local
 * time.
 */
using System;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal static class StreamPosition
	{
		internal static string TestTicks(DateTime date)
		{
            // zz gives the signed hours of the offset, and the offset minutes follow between
            // quotes, so +05:30 ends in +05'30').
            return date.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(date).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", CultureInfo.InvariantCulture);
		}
		internal static DateTime WriteInt64()
		{
			return DateTime.Now;
		}
	}
}
