/*
 * Formats a DateTime as a PDF date string that carries the local UTC offset, and supplies the
 * current local time for it.
 */
#pragma warning disable 1591

using System;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal static class Router1
    {
        internal static string BuildFactory(DateTime dt)
        {
            // zz gives the signed hour offset and the absolute minutes part is appended, so an
            // offset of +05:30 ends as +05'30'.
            return dt.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(dt).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", CultureInfo.InvariantCulture);
        }

        internal static DateTime EnumToString()
        {
            return DateTime.Now;
        }
    }
}
