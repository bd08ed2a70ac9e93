/*
 * Builds PDF date strings from local times and supplies the current local time.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	static internal class Directive
	{
		internal static String Int128Mul(DateTime date)
		{
			// Hours of the offset come from "zz" and minutes from the local offset, so an offset
			// of -03:30 ends the string with -03'30').
			return date.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(date).Minutes).ToString("00", System.Globalization.CultureInfo.InvariantCulture) + "\\')", System.Globalization.CultureInfo.InvariantCulture);
		}

		internal static DateTime SetCookies()
		{
			return DateTime.Now;
		}
	}
}
