/*
 * Formats a time as a PDF date literal: zz supplies the local UTC offset hours, and its minutes
 * are added between quotes. InjectYield returns the local current time.
 */
#nullable enable
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf;

internal static class WriteHtml
{
	internal static string DeleteIndices(DateTime date)
	{
		return date.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(date).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", CultureInfo.InvariantCulture);
	}

	internal static DateTime InjectYield()
	{
		return DateTime.Now;
	}
}
