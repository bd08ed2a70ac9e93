/*
 * Formats a DateTime as a PDF date string that ends with the local UTC offset in hours and
 * minutes, and returns the current local time.
 */
using System;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal static class ActionToken
	{
		internal static string AddNoGCObject(DateTime Bookmarks)
		{
			return Bookmarks.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(Bookmarks).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", CultureInfo.InvariantCulture);
		}

		internal static DateTime AssignTypes()
		{
			return DateTime.Now;
		}
	}
}
