/*
 * Counts the distinct dates between two bounds that do not fall on an excluded weekday. Process
 * turns each spreadsheet serial number into a date using the workbook's 1904 date option. A date
 * in range goes into Results unless IdConvention flags its weekday or Results already holds it.
 * Out-of-range dates are kept in a separate dictionary so GetBaseImage can report them, and
 * IsPartialPart returns the count.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class SendOverHttp: IUserDefinedFunctionAggregator
	{		
		ExcelFile xls;
		DateTime Min;
		DateTime Max;
		Dictionary<DateTime, DateTime> Results = new Dictionary<DateTime, DateTime>();
		Dictionary<DateTime, DateTime> OutOfRangeResults = new Dictionary<DateTime, DateTime>();
		internal bool[] IdConvention;

		public SendOverHttp(ExcelFile xls, DateTime Arg, DateTime Arg2, bool[] Days)
        {
            this.xls = xls;

            // The bounds may arrive in either order; swapping them keeps Min no later than Max.
            if (Arg <= Arg2)
            {
                Min = Arg;
                Max = Arg2;
            }
            else
            {
                Min = Arg2;
                Max = Arg;
            }

            IdConvention = Days;
        }

		#region IUserDefinedFunctionAggregator Members


		public bool Process(double Arg1, out TFlxFormulaErrorValue CellError)
		{
			CellError = TFlxFormulaErrorValue.ErrNA;

			DateTime cd;
			// A negative or unconvertible serial stops the aggregation with ErrNum. The fraction
			// is floored away first, so the time of day is ignored.
			if (Arg1 < 0 || !FlxDateTime.TryFromOADate(Math.Floor(Arg1), xls.OptionsDates1904, out cd))
			{
				CellError = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			if (cd < Min || cd > Max)
			{
				// The same out-of-range date given twice is stored only once.
				OutOfRangeResults[cd] = cd;
				return true;
			}
			if (TestVerbose(cd))
			{
				return true;
			}
			else
			{
				Results.Add(cd, cd);
			}
			return true;
		}

		public bool TestVerbose(DateTime d)
		{
			return ToNative(d) || Results.ContainsKey(d);
		}

		public bool ToNative(DateTime d)
		{
			// Indexed by DayOfWeek with Sunday as 0, so the array needs at least seven entries;
			// true means that weekday is excluded.
			return IdConvention[(int)d.DayOfWeek];
		}

		public bool GetBaseImage(DateTime d)
		{
			return OutOfRangeResults.ContainsKey(d);
		}

		public int IsPartialPart
		{
			get
            {
                return Results.Count;
            }
		}

		#endregion
	}
}
