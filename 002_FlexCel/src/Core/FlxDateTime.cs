using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// Converts between dates and the serial numbers that spreadsheets store them as. In the 1900
	/// date system, 1 is 1900-01-01 and 60 is the day 1900-02-29, which never existed but is kept
	/// for compatibility; in the 1904 date system, 0 is 1904-01-01. The fraction of a serial number
	/// is the time of day.
	/// </summary>
	public static class FlxDateTime
	{
		#region Constants
		// Days between the base of the 1900 system and 1904-01-01.
		private const double Days1904 = 1462;

		// The first serial number of the 1900 system where serials and OLE automation dates agree
		// (1900-03-01). Before it the 1900 system is one day behind, because of its 1900-02-29.
		private const double FirstSameAsOADate = 61;

		// The range that DateTime.FromOADate accepts.
		private const double MinOADate = -657435.0;
		private const double MaxOADate = 2958466.0;

		private const string IsoFormat = "yyyy-MM-ddTHH:mm:ss";
		#endregion

		#region Serial numbers to dates
		/// <summary>
		/// Converts a serial number to a date. Serial numbers out of the range of dates throw.
		/// </summary>
		public static DateTime FromOADate(double serial, bool dates1904)
		{
			DateTime result;
			if (!TryFromOADate(serial, dates1904, out result))
				throw new ArgumentOutOfRangeException("serial", serial, "Not a valid date.");
			return result;
		}

		/// <summary>
		/// Converts a serial number to a date.
		/// </summary>
		/// <returns>False when the number is out of the range of dates.</returns>
		public static bool TryFromOADate(double serial, bool dates1904, out DateTime result)
		{
			result = DateTime.MinValue;
			if (double.IsNaN(serial) || double.IsInfinity(serial)) return false;

			double oa = ToOleDate(serial, dates1904);
			if (oa <= MinOADate || oa >= MaxOADate) return false;
			result = DateTime.FromOADate(oa);
			return true;
		}

		/// <summary>
		/// True when the serial number is a date that can be shown: not negative and not past 9999-12-31.
		/// </summary>
		public static bool IsValidDate(double serial, bool dates1904)
		{
			DateTime dt;
			return serial >= 0 && TryFromOADate(serial, dates1904, out dt);
		}

		private static double ToOleDate(double serial, bool dates1904)
		{
			if (dates1904) return serial + Days1904;
			// Serials before 60 are one day behind the OLE dates. 60 (1900-02-29) can't be a date,
			// and reads as 1900-02-28.
			if (serial < 60) return serial + 1;
			return serial;
		}
		#endregion

		#region Dates to serial numbers
		/// <summary>
		/// Converts a date to a serial number. Dates before the start of the date system throw.
		/// </summary>
		public static double ToOADate(DateTime date, bool dates1904)
		{
			double result;
			if (!TryToOADate(date, dates1904, out result))
				throw new ArgumentOutOfRangeException("date", date, "The date is before the start of the date system.");
			return result;
		}

		/// <summary>
		/// Converts a date to a serial number.
		/// </summary>
		/// <returns>False when the date comes before the start of the date system.</returns>
		public static bool TryToOADate(DateTime date, bool dates1904, out double result)
		{
			result = SerialOf(date, dates1904);

			if (result < 0)
			{
				result = 0;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Converts a date to a serial number. With <paramref name="checkRange"/> false a date before the
		/// start of the date system gives a negative serial instead of throwing; a time with no date
		/// (a DateTime in year 1) is its fraction of a day either way.
		/// </summary>
		public static double ToOADate(DateTime date, bool dates1904, bool checkRange)
		{
			if (checkRange) return ToOADate(date, dates1904);
			return SerialOf(date, dates1904);
		}

		private static double SerialOf(DateTime date, bool dates1904)
		{
			double oa = date.ToOADate();
			// A time with no date (a DateTime on the first day of year 1, as a time text parses) is its fraction of a day.
			if (date.Ticks < TimeSpan.TicksPerDay) return oa;
			if (dates1904) return oa - Days1904;
			if (oa < FirstSameAsOADate) return oa - 1;
			return oa;
		}
		#endregion

		#region ISO 8601
		/// <summary>
		/// Writes a date in universal time as ISO 8601, as "2020-01-31T10:00:00Z".
		/// </summary>
		public static string ToISO8601(DateTime date)
		{
			return date.ToUniversalTime().ToString(IsoFormat, CultureInfo.InvariantCulture) + "Z";
		}

		/// <summary>
		/// Writes a serial number as an ISO 8601 date with no time zone, as "2020-01-31T10:00:00".
		/// </summary>
		public static string ToISO8601Local(double serial, bool dates1904)
		{
			return FromOADate(serial, dates1904).ToString(IsoFormat, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Reads an ISO 8601 date, as files store dates, and returns its serial number. A date with
		/// a time zone is read in that zone and turned into local time.
		/// </summary>
		public static double FromISO8601(string text, bool dates1904)
		{
			DateTime dt = DateTime.Parse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			if (dt.Kind == DateTimeKind.Utc) dt = dt.ToLocalTime();
			return ToOADate(dt, dates1904);
		}

		// The file readers read ISO 8601 dates under these names.
		internal static double CreateLayer(string text, bool dates1904) { return FromISO8601(text, dates1904); }
		internal static double LoadFromLiquid(string text, bool dates1904) { return FromISO8601(text, dates1904); }
		internal static double TransactionEnd(string text, bool dates1904) { return FromISO8601(text, dates1904); }
		internal static double SetWatermark(string text, bool dates1904) { return FromISO8601(text, dates1904); }
		#endregion
	}
}
