/*
 * Formats a local time as a PDF date string, and supplies the current local time to use with it.
 */
using System;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
internal static class TableUtilities
{
   internal static string UpdatePosition(DateTime HeaderTemplate)
   {
      // zz writes the signed offset hours, and the minutes come from the offset's absolute
      // Minutes, so +05:30 becomes +05'30'.
      return HeaderTemplate.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(HeaderTemplate).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", CultureInfo.InvariantCulture);
   }

   internal static DateTime IsProcedure()
   {
      return DateTime.Now;
   }
}
}
