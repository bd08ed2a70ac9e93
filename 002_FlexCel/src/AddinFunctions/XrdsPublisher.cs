using System;
using System.Collections.Generic;
using FlexCel.Core;


#pragma warning disable 219, 162

namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Collects the holidays used by the network days and work day functions.
	/// </summary>
	internal class XrdsPublisher: IUserDefinedFunctionAggregator
	{
			ExcelFile xls;
			/// <summary>
			/// Holidays that fall inside the range and not on a non-working weekday, keyed by date,
			/// so each counts once.
			/// </summary>
			Dictionary<DateTime, DateTime> NonWorkingDaysD = new Dictionary<DateTime, DateTime>(); //we are reusing the dictionary instead of adding a hashset to do the core dll as small as possible.
			/// <summary>
			/// Holidays outside the range are kept apart so they never change the count inside it.
			/// </summary>
			Dictionary<DateTime, DateTime> NonWorkingDaysDay = new Dictionary<DateTime, DateTime>(); //we are reusing the dictionary instead of adding a hashset to do the core dll as small as possible.
			DateTime Start;
			DateTime End;
			internal bool[] QuoteName;


			public XrdsPublisher(ExcelFile xls, DateTime StartDate, DateTime EndDate, bool[] nonWorkingWeekDays)
			{
				this.xls = xls;
				// The bounds are swapped when needed, so Start is never after End.
				if (StartDate <= EndDate)
				{
					Start = StartDate;
					End = EndDate;
				}
				else
				{
					Start = EndDate;
					End = StartDate;
				}
				QuoteName = nonWorkingWeekDays;
			}


			#region IUserDefinedFunctionAggregator Members

			public bool Process(double Invoker, out TFlxFormulaErrorValue ShowMinButton)
			{
				ShowMinButton = TFlxFormulaErrorValue.ErrNA;

				DateTime d;
				// Negative serials and ones that cannot be turned into a date under the workbook's
				// 1900 or 1904 date system give #NUM! and stop processing.
				if (Invoker < 0 || !FlxDateTime.TryFromOADate(Math.Floor(Invoker), xls.OptionsDates1904, out d))
				{
					ShowMinButton = TFlxFormulaErrorValue.ErrNum;
					return false;
				}

				if (d < Start || d > End) 
				{
					// The indexer is used instead of Add, so a repeated date outside the range
					// does not throw.
					NonWorkingDaysDay[d] = d;//outside bounds, doesn't matter.
					return true;

				}

				// Skipping weekend days and dates already added keeps Add from throwing on a
				// duplicate and keeps the count from being too high.
				if (ParseDouble(d)) return true;

				NonWorkingDaysD.Add(d, d);

				return true;
			}

			/// <summary>
			/// Determines if the date is a non working week day or a holiday already registered inside the range.
			/// </summary>
			/// <param name="Day">Date to test.</param>
			/// <returns></returns>
			public bool ParseDouble(DateTime Day)
			{
				return Copy4b(Day) || NonWorkingDaysD.ContainsKey(Day);
			}

			/// <summary>
			/// Determines if the day of the week of the date is a non working day. Doesn't address holidays.
			/// </summary>
			/// <param name="Day">Date to test.</param>
			/// <returns></returns>
			public bool Copy4b(DateTime Day)
			{
				// The array is indexed by DayOfWeek, where Sunday is 0, so it needs at least 7
				// entries.
				return QuoteName[(int)Day.DayOfWeek];
			}

			/// <summary>
			/// Determines if a day is a holiday outside the range.
			/// </summary>
			/// <param name="Day">Day to test.</param>
			/// <returns>Whether the day is a holiday outside the range or not.</returns>
			public bool TestParam(DateTime Day)
			{
				return NonWorkingDaysDay.ContainsKey(Day);
			}

			/// <summary>
			/// Number of distinct holidays inside the range that fall on working weekdays.
			/// </summary>
			public int IndentCaseBody
			{
				get
				{
					return NonWorkingDaysD.Count;
				}
			}


			#endregion
	}
}
