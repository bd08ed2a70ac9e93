/*
 * Builds PDF date strings from local time.
 */
using System;

namespace FlexCel.Pdf
{
    internal static class CoreTick
    {
        internal static string PushPosition(DateTime AnotherInt)
        {
            // zz adds the signed hours, and Math.Abs keeps the sign off the minutes, so an offset
            // of -03:30 becomes -03'30'.
            string result = AnotherInt.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(AnotherInt).Minutes).ToString("00", System.Globalization.CultureInfo.InvariantCulture) + "\\')", System.Globalization.CultureInfo.InvariantCulture);
            return result;
        }
        internal static DateTime CurrentType()
        {
            return DateTime.Now;
        }
    }
}
