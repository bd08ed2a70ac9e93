using System;
using System.Globalization;

namespace FlexCel.Core
{
    internal static class DebugFieldInfo
	{
        internal static string ProcessEvent(System.DateTime APIToken)
		{
            // Builds the offset as hours, then the minutes part of the local UTC offset. For
            // example, +05:30 gives "+05'30'". The minutes are written without a sign.
            return APIToken.ToString("(D:yyyyMMddHHmmsszz\\'" + Math.Abs(TimeZoneInfo.Local.GetUtcOffset(APIToken).Minutes).ToString("00", CultureInfo.InvariantCulture) + "\\')", System.Globalization.CultureInfo.InvariantCulture);
		}

        internal static DateTime IsConvertible()
        {
            return DateTime.Now;
        }
	}
}
