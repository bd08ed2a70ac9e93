/*
 * Collects date serials passed to Process as holidays inside the inclusive range d1..d2; the
 * constructor orders the bounds so that d1 ≤ d2. Dates whose day has its WeekDay flag set are not
 * stored, and neither are repeats. Dates outside the range go to a separate set that
 * AutoFromLoMdHi queries, and ZOrder gives the number of stored holidays.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;

#pragma warning disable 1591, 0162

namespace FlexCel.AddinFunctions
{
	internal class Weather : IUserDefinedFunctionAggregator
	{
		private ExcelFile xls;
		DateTime d1;
		DateTime d2;
		private Dictionary<DateTime,DateTime> holidays = new Dictionary<DateTime, DateTime>();
		private Dictionary<DateTime, DateTime> holidaysOutOfRange = new Dictionary<DateTime, DateTime>();
		
		internal bool[] WeekDay;


		public Weather(ExcelFile xls, DateTime d1, DateTime d2, bool[] weekDay)
		{
			this.xls = xls;
			if (d1 <= d2)
			{
				this.d1 = d1;
				this.d2 = d2;
			}
			else
			{
				this.d1 = d2;
				this.d2 = d1;
			}
			this.WeekDay = weekDay;
		}

		public bool Process(double num, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			DateTime num2;
			// Fractional parts are dropped, and a negative or unconvertible serial stops the
			// aggregation with ErrNum.
			if (num < 0 || !FlxDateTime.TryFromOADate(Math.Floor(num), xls.OptionsDates1904, out num2))
			{
				error = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			if (num2 < d1 || num2 > d2)
			{
				holidaysOutOfRange[num2] = num2;
				return true;
			}

			if (Clear2(num2))
			{
				return true;
			}
			else
			{
				holidays.Add(num2, num2);
			}

			return true;				
		}

		public bool Clear2(DateTime d)
		{
			return BindLanguage(d) || holidays.ContainsKey(d);
		}

		public bool BindLanguage(DateTime d)
		{
			// WeekDay is indexed by DayOfWeek with Sunday as 0, so it needs at least seven
			// entries.
			return WeekDay[(int)d.DayOfWeek];
		}

		public bool AutoFromLoMdHi(DateTime d)
		{
			return holidaysOutOfRange.ContainsKey(d);
		}

		public int ZOrder
		{
			get
			{
				return holidays.Count;
			}
		}
	}
}
