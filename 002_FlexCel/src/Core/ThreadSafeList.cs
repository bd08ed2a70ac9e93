/*
 * Builds a date serial from three arguments in day, month, year order, and returns ErrNum whenever
 * one of them fails to convert to an int or the date leaves the DateTime range. Month and day are
 * added as offsets from 1 January, so out-of-range values roll over into other months and years.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class ThreadSafeList : PosConverter
	{
		internal ThreadSafeList(SourceMethod NodeView, LabelMarker MaxPageSize): base(3, NodeView, MaxPageSize)
		{
		}

		protected override object IsLiteralMatch(double[] BooleanValue, bool Contact)
		{
			TFlxFormulaErrorValue errorValue;

			int day;
			if (!ReadAllResult.TestMinUtc(BooleanValue[0], out day, out errorValue)) return TFlxFormulaErrorValue.ErrNum;

			int month;
			if (!ReadAllResult.TestMinUtc(BooleanValue[1], out month, out errorValue)) return TFlxFormulaErrorValue.ErrNum;

			int year;
			if (!ReadAllResult.NoHeadersTest(BooleanValue[2], out year, out errorValue)) return TFlxFormulaErrorValue.ErrNum;

			// Example: a year of 99 becomes 1999, and then month 14 with day 1 lands on 1 February
			// 2000.
			if (year < 1900) year += 1900;
			if (year >= DateTime.MinValue.Year && year <= DateTime.MaxValue.Year)
			{
				DateTime dt = new DateTime(year, 1, 1);
				try
				{
					dt = dt.AddMonths(month - 1);
					dt = dt.AddDays(day - 1);
				}
				catch (ArgumentOutOfRangeException)
				{
					return TFlxFormulaErrorValue.ErrNum;
				}
				return FlxDateTime.ToOADate(dt, Contact);
			}
			return TFlxFormulaErrorValue.ErrNum;
		}
	}
}
