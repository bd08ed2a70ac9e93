/*
 * Holds a year, month and day that convert implicitly to and from DateTime, and measures the gap
 * between two dates as if every month had 30 days and every year 360.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal struct Date360
	{
		internal int Year;
		internal int Month;
		internal int Day;

		internal Date360(int aYear, int aMonth, int aDay)
		{
			Year = aYear;
			Month = aMonth;
			Day = aDay;
		}

		internal Date360(DateTime aDate)
		{
			Year = aDate.Year;
			Month = aDate.Month;
			Day = aDate.Day;
		}

		public static implicit operator DateTime (Date360 aDate)
		{
			 // The DateTime constructor throws for a triple that is not a real calendar date, such
			 // as day 30 in February.
			 return new DateTime(aDate.Year, aDate.Month, aDate.Day); 
		}

		public static implicit operator Date360 (DateTime aDate)
		{
			 return new Date360(aDate.Year, aDate.Month, aDate.Day); 
		}

		public double DaysSince (Date360 Other)
		{
			// Days are not clamped, so 2020-03-31 minus 2020-02-28 gives 0*360 + 1*30 + 3 = 33.
			return (Year - Other.Year) * 360 + (Month - Other.Month) * 30 + (Day - Other.Day); 
	}
		
	}
}
