/*
 * Formats a DateTime as a PDF date string that ends in the local zone offset, so +05:30 gives
 * +05'30'). It also returns the current local time.
 */
using System;
using System.Globalization;

namespace FlexCel.Pdf
{
    static class GatesSample
    {
        internal static string InvocableRule(DateTime Manifest)
        {
            return Manifest.ToString("(D:yyyyMMddHHmmsszz\\'"
                + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(Manifest).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')",
               CultureInfo.InvariantCulture);
        }

        internal static DateTime AddCollection()
        {
            return DateTime.Now;
        }
    }
}
