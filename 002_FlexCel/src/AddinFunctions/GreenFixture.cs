/*
 * Aggregator that sorts incoming date serials against a date range and a per-weekday flag table.
 * Process floors each serial to a day and files dates outside the range in toNonHolidays. It adds
 * dates inside the range to toHolidays only when their weekday flag is false and they are not
 * already there. ReturnToken gives that count, and the public test methods check a date against
 * the same data.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class GreenFixture : IUserDefinedFunctionAggregator
    {
        Dictionary <DateTime, DateTime> toHolidays = new Dictionary<DateTime,DateTime>();
        Dictionary <DateTime, DateTime> toNonHolidays = new Dictionary<DateTime,DateTime>();

		ExcelFile Xls;
		DateTime MinResultRange;
		DateTime MaxResultRange;

		internal bool[] Working;

		public GreenFixture (ExcelFile Xls, DateTime M, DateTime N, bool[] Works)
		{
			this.Xls = Xls;
			
			// Accepts the bounds in either order, so the range check in Process can compare
			// against a true minimum and maximum.
			if (M<=N)
			{
				MinResultRange=M;
				MaxResultRange=N;
			}
			else 
			{
				MinResultRange=N;
				MaxResultRange=M;
			}

			Working=Works;
		}


        public bool Process(double I, out TFlxFormulaErrorValue ErrorCode)
        {
            ErrorCode = TFlxFormulaErrorValue.ErrNA;
            DateTime dt;
            // Negative or unconvertible serials stop with ErrNum and false; Math.Floor drops the
            // time of day, so each key is a whole day.
            if (I<0 || !FlxDateTime.TryFromOADate(Math.Floor(I), Xls.OptionsDates1904, out dt))
            {
                ErrorCode = TFlxFormulaErrorValue.ErrNum;
                return false;
            }
			if (dt<MinResultRange || dt>MaxResultRange) 
			{
				toNonHolidays[dt] = dt;
				return true;
			}

			// Dates already present are skipped here, which keeps the Dictionary.Add below from
			// throwing on a duplicate key.
			if (WeakSeparator(dt)) return true;
            toHolidays.Add(dt,dt);
			return true;
        }

		public bool WeakSeparator(DateTime d)
		{
			return ToIPEndPoint(d) || toHolidays.ContainsKey(d);
		}

		public bool ToIPEndPoint(DateTime d)
		{
			// Indexed by DayOfWeek, 0 for Sunday through 6 for Saturday, so Working needs at least
			// seven entries.
			return Working[(int)d.DayOfWeek];
		}

		public bool TypeForward3(DateTime d)
		{
			return toNonHolidays.ContainsKey(d);
		}

        public int ReturnToken
        {
            get
            {
                return toHolidays.Count;
            }
        }
	}
}
