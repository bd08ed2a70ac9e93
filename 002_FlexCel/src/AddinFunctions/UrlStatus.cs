using System;
using FlexCel.Core;

using BindingFlags = System.Reflection.BindingFlags;

namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// A struct that represents a date for fast calculations.
	/// </summary>
	internal struct UrlStatus
		{
	
			/// <summary>
			/// Creates a new date.
			/// </summary>
			/// <param name="year">Year.</param>
			/// <param name="month">Month.</param>
			/// <param name="day">Day.</param>
			internal UrlStatus(int year, int month, int day)
			{
				Pinned = year;
				MethodLists = month;
				DateOnly = day;
			}

			/// <summary>
			/// Creates a new date from a DateTime.
			/// </summary>
			internal UrlStatus(System.DateTime date)
			{
				Pinned = date.Year;
				MethodLists = date.Month;
				DateOnly = date.Day;
			}

			/// <summary>
			/// Converts this date to a DateTime.
			/// </summary>
			public static implicit operator System.DateTime(UrlStatus value)
			{
				// Throws when the stored fields do not form a real calendar date, such as a 30/360
				// day of 30 in February.
				return new System.DateTime(value.Pinned, value.MethodLists, value.DateOnly);
			}

			/// <summary>
			/// Converts a DateTime to this date.
			/// </summary>
			public static implicit operator UrlStatus(System.DateTime date)
			{
				return new UrlStatus(date.Year, date.Month, date.Day);
			}

			/// <summary>
			/// Subtracts two dates and return the difference of days using north american thirty day month output.  
			/// </summary>
			/// <param name="endDate">A Date Value.</param>
			/// <returns>Number of days between the two dates.</returns>
			/// <remarks>360 days per year, 30 days per month.</remarks>
			public double AddNullValue(UrlStatus endDate)
			{
				// Each year counts 360 days and each month 30, so 2024-03-31 minus 2024-02-28
				// gives 30*1 + 3 = 33; callers adjust day 31 before calling.
				return 360 * (Pinned - endDate.Pinned) + 30 * (MethodLists - endDate.MethodLists) + (DateOnly - endDate.DateOnly);
			}

			internal int Pinned, MethodLists, DateOnly;
	}
}
