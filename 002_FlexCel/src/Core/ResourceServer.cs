/*
 * Computes the difference between two date serial numbers in a unit named by text, reading the
 * unit, then the end date, then the start date. With line.CurrentSearch set, each argument may be
 * an array: Directive sizes the result and AddRange fills it element by element. Otherwise the
 * scalars go straight to AssertValid, which truncates both dates and does the unit arithmetic
 * shared by both paths.
 */
using System;

namespace FlexCel.Core
{
/// <summary>
/// Returns the difference between two dates in the given unit.
/// </summary>
	internal sealed class ResourceServer: TFunctionToken
	{
	internal ResourceServer(TParsedTokenKind identity, TFunctionAndCache context):
		base(3, identity, context){}

		internal override object Evaluate(TParsedTokenList format, TFormulaCellContext line, TRangeAggregator cfv, TEvalState dependent, TEvaluationId ct)
		{
			if (FArgCount != 3) return TFlxFormulaErrorValue.ErrNA;

			string part = string.Empty;
			object[,] odates;
			object oerror = TParsedToken.EndClearPages(format, line, dependent, ct, ref part, out odates);
			if (oerror != null) return oerror;

			double d0 = 0;
			object[,] odate0;
			oerror = TParsedToken.Without(format, line, dependent, ct, ref d0, out odate0);
			if (oerror != null) return oerror;

			double d1 = 0;
			object[,] odate1;
			// In both paths the first number read is used as the later date and the second as the
			// earlier one.
			oerror = TParsedToken.Without(format, line, dependent, ct, ref d1, out odate1);
			if (oerror != null) return oerror;

			if (line.CurrentSearch)
			{
				int cols = 1;
				int rows = 1;
				if (odates != null)
				{
					cols = odates.GetLength(1);
					rows = odates.GetLength(0);
				}

				// Example: odates 1x3, odate1 2x1 and odate0 2x5 give 2 rows and 3 columns.
				Directive(odate1, ref cols, ref rows);
				Directive(odate0, ref cols, ref rows);

				object[,] res = new object[rows, cols];
				for (int i = 0; i < res.GetLength(0); i++)
					for (int j = 0; j < res.GetLength(1); j++)
					{
						// EnumDiff reads element i,j of each array, and odate1 is passed as the
						// start and odate0 as the end.
						res[i, j] = AddRange(TParsedToken.EnumDiff(odates, i, j), TParsedToken.EnumDiff(odate1, i, j), TParsedToken.EnumDiff(odate0, i, j), line.Dates1904);
						if (dependent.StateDef) return TFlxFormulaErrorValue.ErrNA; //No need to continue calculating.
					}

				return TParsedToken.SetFullName(res);

			}

			return AssertValid(part, d1, d0, line.Dates1904);
		}

		private static void Directive(object[,] odate0, ref int cols, ref int rows)
		{
			if (odate0 != null)
			{
				int c0 = odate0.GetLength(1);
				// A size of 1 never overrides another size, and between two sizes above 1 the
				// smaller is kept.
				if (cols == 1 || cols > c0)
				{
					if (c0 != 1) cols = c0;
				}

				int r0 = odate0.GetLength(0);
				if(rows == 1 || rows > r0)
				{
					if (r0 != 1) rows = r0;
				}
			}
		}

		private object AddRange(object oo, object odCount0, object odCount1, bool isHtml4)
		{
			// The unit becomes text, and each date becomes a number using the 1904 flag passed as
			// isHtml4; a date that does not convert is ErrValue.
			string s = ReactiveList.ValueToText(oo);

			double d0;
			if (!TParsedToken.TryHandleChar(odCount0, out d0, isHtml4)) return TFlxFormulaErrorValue.ErrValue;

			double d1;
			if (!TParsedToken.TryHandleChar(odCount1,out d1, isHtml4)) return TFlxFormulaErrorValue.ErrValue;

			return AssertValid(s, d0, d1, isHtml4);
		}

		private static object AssertValid(string dateMode, double d0, double d1, bool isHtml4)
		{
			// Fractions of a day are dropped first, so 10.9 and 10.1 count as the same day; an end
			// before the start is ErrNum.
			d0 = Math.Truncate(d0);
			d1 = Math.Truncate(d1);
			if (d0 > d1) return TFlxFormulaErrorValue.ErrNum;

			DateTime date0 = FlxDateTime.FromOADate(d0, isHtml4);
			DateTime date1 = FlxDateTime.FromOADate(d1, isHtml4);
			// The unit is matched case-insensitively, and unknown units reach the default case as
			// ErrNum.
			switch(dateMode.ToLowerInvariant())
			{
				case "m":
					return MinAggregate(date0, date1);
				case "d":
					return d1 - d0;
				case "y":
					{
						// Example: from 2020-05-10 to 2023-05-09 the anniversary is not yet
						// reached, so years is 3 - 1 = 2.
						bool beforeAnniversary = date0.Month > date1.Month || (date0.Month == date1.Month && date0.Day > date1.Day);
						int years = checked(date1.Year - date0.Year + (beforeAnniversary ? -1: 0));
						return (double)years;
					}
				case "ym":
					return MinAggregate(date0, date1) % 12;
				case "yd":
					{

						// Moves the end date into the start's year, or into the next year if it
						// falls earlier; a Feb 29 end in a non-leap year rolls over to Mar 1.
						bool day_out_of_range = date0.Month > date1.Month || (date0.Month == date1.Month && date0.Day > date1.Day);
						int newFromYear = day_out_of_range ? checked(date0.Year + 1) : date0.Year;
						date1 = new DateTime(newFromYear, date1.Month, 1).AddDays(date1.Day - 1);
						return (double)(date1 - date0).Days;
					}
				case "md":
					{
						// Moves the end day into the start's month, or the next month when the day
						// is smaller, wrapping December to January of the next year. A day the month
						// lacks rolls over into the next month, as DATE does.
						int newMonth = date0.Day > date1.Day ? checked(date0.Month + 1) : date0.Month;
						if (newMonth > 12) newMonth = 1;
						int newYear = date0.Month > newMonth ? checked(date0.Year + 1) : date0.Year;
						date1 = new DateTime(newYear, newMonth, 1).AddDays(date1.Day - 1);
						return (double)(date1 - date0).Days;
					}
				default:
					return TFlxFormulaErrorValue.ErrNum;
			}
		}

        private static double MinAggregate(DateTime date0, DateTime date1)
        {
            // Counts whole months, one less when the end day is before the start day; for example,
            // Jan 31 to Mar 1 gives 0*12 + 2 - 1 = 1.
            return checked((date1.Year - date0.Year) * 12 + (date1.Month - date0.Month) + ((date0.Day > date1.Day? -1: 0)));
        }
	}
}
