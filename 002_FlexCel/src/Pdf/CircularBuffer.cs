/*
 * Formats a DateTime as a PDF date string and supplies the current local time to pass to it.
 */
using System;
using FlexCel.Core;
using System.Globalization;
using FlexCel.XlsAdapter;
using FlexCel.Render;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
    internal static class CircularBuffer
    {
        #region Tools
        #region Mandolin.cs (Tool)
        internal static string AddChildUnsafe(DateTime Date)
        {
            // zz gives the signed offset hours, and the minutes come from the offset's Minutes
            // part with Abs removing its sign, so an offset of -03:30 ends the text with
            // "-03'30')".
            return Date.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(Date).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", CultureInfo.InvariantCulture);
        }

        internal static DateTime ConstructedBy()
        {
            return DateTime.Now;
        }
        #endregion
        #endregion
    }
}
