/*
 * Receives holiday serial numbers one at a time through Process and sorts them by the Begin–End
 * range. Holidays that fall inside the range and not on a weekend day are kept in one set, and the
 * others in a separate set. The constructor swaps the bounds if needed so Begin is never after
 * End. Callers then query IsWeekendOrHoliday, IsOutOfRangeHoliday and HolidayCount.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Counts the holidays inside a date range that don't fall on a weekend.
	/// </summary>
	internal class HolidayCounter: IUserDefinedFunctionAggregator
	{
		#region IUserDefinedFunctionAggregator Members

		Dictionary<DateTime, DateTime> Holidays = new Dictionary<DateTime, DateTime>();
		Dictionary<DateTime, DateTime> OutOfRangeHolidays = new Dictionary<DateTime, DateTime>();
		ExcelFile xls;
		DateTime Begin;
		DateTime End;
		/// <summary>
		/// Indexed by DayOfWeek, so Sunday is 0 and Saturday is 6, which means at least seven
		/// entries are needed.
		/// </summary>
		internal bool[] WeekendDays;

		public HolidayCounter(ExcelFile xls, DateTime Begin, DateTime End, bool[] WeekendDays)
		{
			this.xls = xls;
			if (Begin <= End)
			{
				this.Begin = Begin;
				this.End = End;
			}
			else
			{
				this.Begin = End;
				this.End = Begin;
			}
			this.WeekendDays = WeekendDays;
		}

		public bool Process(double Val, out TFlxFormulaErrorValue ErrorValue)
		{
			ErrorValue = TFlxFormulaErrorValue.ErrNA;

			DateTime D;
			// The fraction is dropped, so 45000.75 counts as day 45000. Negative or unconvertible
			// values give #NUM.
			if (Val < 0 || !FlxDateTime.TryFromOADate(Math.Floor(Val), xls.OptionsDates1904, out D))
			{
				ErrorValue = TFlxFormulaErrorValue.ErrNum;
				return false;
			}
			if (D < Begin || D > End)
			{
				// Indexer assignment, so a repeated out-of-range date does not throw.
				OutOfRangeHolidays[D] = D;
				return true;
			}

			// This also skips repeats, so the Add below never meets a duplicate key and each
			// weekday holiday counts once.
			if (IsWeekendOrHoliday(D)) return true;

			Holidays.Add(D, D);

			return true;
		}

		public bool IsWeekendOrHoliday(DateTime D)
		{
			return IsWeekend(D) || Holidays.ContainsKey(D);
		}

		public bool IsWeekend(DateTime D)
		{
			return WeekendDays[(int)D.DayOfWeek];
		}

		public bool IsOutOfRangeHoliday(DateTime D)
		{
			return OutOfRangeHolidays.ContainsKey(D);
		}

		public int HolidayCount
		{
			get
			{
				return Holidays.Count;
			}
		}
		#endregion
	}
}
