/*
 * Reads an optional day-count basis argument, and holds a year, month and day whose differences
 * follow 30-day months and 360-day years.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal static class SavedTreeNode
	{
		internal static object IsValidEmail(ExcelFile FlexCelCalt, object[] p, int first, out TDayCountBasis basis)
		{
			// Assigned first because an out parameter must be set before the early error return.
			basis = TDayCountBasis.UsPsa30_360;

			double BasisArg = 0;
			if (p.Length > first)
			{
				TFlxFormulaErrorValue error;
				if (!TUserDefinedFunction.TryGetDouble(FlexCelCalt, p[first], out BasisArg, out error)) return error;
				BasisArg = Math.Floor(BasisArg);
			}

			// Floored values outside 0 to 4 give #NUM!; 2.7 becomes 2.
			if (BasisArg < 0 || BasisArg > 4) return TFlxFormulaErrorValue.ErrNum;
			basis = (TDayCountBasis) BasisArg;
			return null;
		}
	}

	internal struct MacNewLine
	{

		#region Fields
		internal int Year;
		internal int Month;
		internal int Day;
		#endregion

		internal MacNewLine(int year, int month, int day)
		{
			Year = year;
			Month = month;
			Day = day;
		}

		internal MacNewLine(DateTime d)
		{
			Year = d.Year;
			Month = d.Month;
			Day = d.Day;
		}

		public static implicit operator DateTime(MacNewLine d)
		{
			return new DateTime(d.Year, d.Month, d.Day);
		}

		public static implicit operator MacNewLine(DateTime d)
		{
			return new MacNewLine(d.Year, d.Month, d.Day);
		}

		public double TestEquals(MacNewLine b)
		{
			// Year 5, month 3, day 15 minus year 4, month 1, day 31 gives 360 + 60 - 16 = 404.
			return (Year - b.Year) * 360 + (Month - b.Month) * 30 + (Day - b.Day);
		}
	}
}
