/*
 * Combines two ranges with the same cell count, cell by cell, through PTableHeader. It sums
 * (second - first)^2 / first over the cells where both hold numbers. It then passes half the
 * degrees of freedom and half that sum to FloorFunction.EndOpWithCatch.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class ListDependency : PTableHeader
    {
        internal ListDependency(TParsedTokenKind ValueIUser, TFunctionAndCache Immediate): base(2, ValueIUser, Immediate, true)
        {
        }

        protected override double PrepareMessage(double StartDate)
        {
            return StartDate;
        }
		protected override double ExecuteCount(double LocalSettings, double IsLoaded)
		{
			// Example: a first value of 10 and a second of 12 give (12 - 10)^2 / 10 = 0.4. A zero
			// first value with a non-zero second makes the term infinite, and the sum check turns
			// that into #DIV/0!.
			return (IsLoaded - LocalSettings) * (IsLoaded - LocalSettings) / LocalSettings;
		}

		internal override object Evaluate(TParsedTokenList Param2, TFormulaCellContext FooBar, TRangeAggregator ContentToShow, TEvalState MsDateUtc, TEvaluationId ReservationId)
		{
			double[,] foo = null;
			bool[,] foo1 = null;
			object Error4 = SetOffset(Param2, FooBar, MsDateUtc, ReservationId, ref foo1, ref foo);
			if (Error4 != null) return Error4;

			double Sum = 0;
			int r = foo.GetLength(0);
			int c = foo.GetLength(1);

			for (int i = 0; i < r; i++)
				for (int j = 0; j < c; j++)
				{
					if (!foo1[i, j]) Sum += foo[i,j];
				}
			if (Double.IsInfinity(Sum)) return TFlxFormulaErrorValue.ErrDiv0;
			if (Sum == 0) return TFlxFormulaErrorValue.ErrDiv0;

			// Degrees of freedom come from the shape of the first argument. A 3x2 range gives 2, a
			// single row or column gives its length minus 1, and a 1x1 range gives #N/A.
			double DF = (r - 1) * (c - 1);
			if (r <= 1)
			{
				if (c > 1) DF = c - 1;
				else return TFlxFormulaErrorValue.ErrNA;
			}
			else if (c <= 1) DF = r - 1;

			double Result = FloorFunction.EndOpWithCatch(DF / 2, Sum / 2);
			
			if (Double.IsInfinity(Result) || Double.IsNaN(Result)) return TFlxFormulaErrorValue.ErrNum;

			return Result;
		}
    }
}
