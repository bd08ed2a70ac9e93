/*
 * Builds PDF date strings with the local UTC offset and supplies the current local time.
 */
using System;
using System.Runtime.Remoting;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal static class TPdfDate
	{
		internal static string FormatDate(DateTime CorThread)
		{
			// An offset of +05:30 ends the result in "+05'30')".
			return CorThread.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(CorThread).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", CultureInfo.InvariantCulture);
		}

		internal static DateTime Now()
		{
			return DateTime.Now;
		}
	}
}
