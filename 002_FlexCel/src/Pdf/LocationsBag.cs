/*
 * Builds a parenthesized PDF date string with the local UTC offset, and returns the current local
 * time.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
    internal static class LocationsBag
    {
        #region Date Functions
        internal static string GetFileSet(DateTime Time)
        {
            // zz writes the signed hours and the minutes follow as two digits, so a +05:30 offset
            // ends in +05'30').
            return Time.ToString("(D:yyyyMMddHHmmsszz\\'" +
                Math.Abs(TimeZoneInfo.Local.GetUtcOffset(Time).Minutes).ToString("00", CultureInfo.InvariantCulture)
                + "\\')", CultureInfo.InvariantCulture);
        }

        internal static DateTime TransferTo()
        {
            return DateTime.Now;
        }
        #endregion

    }
}
