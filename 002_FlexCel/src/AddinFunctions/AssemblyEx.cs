/*
 * Collects holiday dates for a count between two dates. The constructor orders the bounds and
 * keeps a per-weekday flag array. Process then gets each holiday as a serial number, drops its
 * time fraction and files it as in range or out of range. Callers test dates with GetVisualPos and
 * FindOrderSeats, and read AllModes as the number of distinct in-range holidays that are not on a
 * flagged weekday.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class AssemblyEx : IUserDefinedFunctionAggregator
	{
		ExcelFile xls;
		DateTime StartDate;
		DateTime EndDate;
		Dictionary<DateTime, DateTime> holidaysInRange = new Dictionary<DateTime, DateTime>();
		Dictionary<DateTime, DateTime> holidaysOutOfRange = new Dictionary<DateTime, DateTime>();

		internal bool[] InsertionIndex;

		public AssemblyEx(ExcelFile aXls, DateTime date1, DateTime date2, bool[] weekendDays)
		{
			xls = aXls;
			if (date1 <= date2)
			{
				StartDate = date1;
				EndDate = date2;
			}
			else
			{
				StartDate = date2;
				EndDate = date1;
			}

			// Indexed by DayOfWeek (Sunday 0 to Saturday 6), so it needs at least seven entries.
			InsertionIndex = weekendDays;
		}


		#region IUserDefinedFunctionAggregator Members

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;

			DateTime d;
			if (value < 0 || !FlxDateTime.TryFromOADate(Math.Floor(value), xls.OptionsDates1904, out d))
			{
				error = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			if (d < StartDate || d > EndDate) 
			{
				holidaysOutOfRange[d] = d;
				return true;
			}

			// A flagged weekday or a repeated date returns here, so Add never meets a duplicate
			// key.
			if (GetVisualPos(d)) 
				return true;
			
			holidaysInRange.Add(d, d);
			return true;
		}

		#endregion

		public bool GetVisualPos(DateTime date)
		{
			return GetLoginUrl(date) || holidaysInRange.ContainsKey(date);
		}

		public bool GetLoginUrl(DateTime date)
		{
			return InsertionIndex[(int)date.DayOfWeek];
		}

		public bool FindOrderSeats(DateTime date)
		{
			return holidaysOutOfRange.ContainsKey(date);
		}

		public int AllModes { get { return holidaysInRange.Count; } }
	}
}
