/*
 * Formats dates as PDF date strings and supplies the current local time.
 */
using System;

namespace FlexCel.Pdf
{
	internal static class Handlers
	{
		#region Internal Methods
		internal static string DeleteWikiPage(DateTime dt)
		{
			// zz gives the signed hour offset and the minutes come from the local offset, so an
			// offset of +05:30 yields +05'30'.
			return dt.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(System.TimeZoneInfo.Local.GetUtcOffset(dt).Minutes).ToString("00", System.Globalization.CultureInfo.InvariantCulture) + "\\')", System.Globalization.CultureInfo.InvariantCulture);
		}

		internal static DateTime AddBookmark()
		{
			return DateTime.Now;
		}
		#endregion
	}
}
