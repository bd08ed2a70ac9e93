/*
 * Holds a year, month and day that convert implicitly to and from DateTime, and subtracts two such
 * dates on a 30/360 basis.
 */
using System;

using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	#region Date
	internal struct TDateParts
	{
		#region Members
		internal int Day;
		internal int Year;
		internal int Month;
		#endregion

		internal TDateParts(int year, int month, int day)
		{
			Year = year;
			Month = month;
			Day = day;
		}

		internal TDateParts(DateTime d)
		{
			Year = d.Year;
			Month = d.Month;
			Day = d.Day;
		}

		#region Conversions

		public static implicit operator DateTime(TDateParts d)
		{
			// The DateTime constructor throws if the parts are not a valid date, such as day 31 in
			// April.
			return new DateTime(d.Year, d.Month, d.Day);
		}

		public static implicit operator TDateParts(DateTime d)
		{
			return new TDateParts(d.Year, d.Month, d.Day);
		}
		#endregion

		#region Direct Calendar Arithmetic

		///<summary>
		///Returns this-d2 in days, counting 30 days for each month and 360 days for each year.
		///</summary>
		public double Days360Diff(TDateParts d2)
		{
			// No end-of-month adjustment is made: 31 March minus 28 February of the same year
			// gives 30 + 3 = 33.
			double retVal = (this.Year - d2.Year)*360
				+ (Month - d2.Month)*30
				+ (Day - d2.Day);
			
			return retVal;
		}
		#endregion

	}
	#endregion
}
