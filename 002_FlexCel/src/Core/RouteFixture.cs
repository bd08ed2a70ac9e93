/*
 * Pairs the two arrays cell by cell and allows equal cell counts in different shapes. Each cell
 * stores (second − first)² / first, and the unflagged cells are summed. Half the degrees of
 * freedom and half the sum then go to MockVimHost.FindEnumValue.
 */
using System;
using FlexCel.Render;
using FlexCel.Axis;

namespace FlexCel.Core;

/// <summary>
/// Implements excel CHISQ.TEST function.
/// </summary>
internal sealed class RouteFixture : SomeResult
{
    internal RouteFixture(TParsedTokenKind Unfold, TFunctionAndCache UserSetupUrl) : base(2, Unfold, UserSetupUrl, true)
	{
	}

	protected override double ResetsDefaults(double FilteredItems)
	{
		return FilteredItems;
	}

	protected override double CustomIndex(double InputProperty, double ViewDispatcher)
	{
		return (ViewDispatcher - InputProperty) * (ViewDispatcher - InputProperty) / InputProperty;
	}

	#region IExcelFunction Members

	internal override object Evaluate(TParsedTokenList RoleName, TFormulaCellContext MyCollection, TRangeAggregator OffLabel, TEvalState LibraryVersion, TEvaluationId Tagger)
	{
		double[,] tempAr = null;
		bool[,] allow = null;
		object o = LessOrEqual(RoleName, MyCollection, LibraryVersion, Tagger, ref allow, ref tempAr);
		if (o != null) return o;
		double result = 0;
		int nRows = tempAr.GetLength(0);
		int nCols = tempAr.GetLength(1);
		for (int i = 0; i < nRows; i++)
		{
			for (int j = 0; j < nCols; j++)
			{
				if (!allow[i,j])
					result += tempAr[i, j];
			}
		}

        // A zero first value makes a term infinite, which shows up here as an infinite sum.
        if (Double.IsInfinity(result)) return TFlxFormulaErrorValue.ErrDiv0;
        // An all-zero sum over more than one cell returns 1 without reaching the lookup.
        if (result == 0 && (nRows > 1 || nCols > 1)) return 1.0;

        double df;
		if (nRows <= 1)
		{
			if (nCols > 1)
			{
				df = nCols - 1;
			}
			else
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
		}
		else if (nCols <= 1)
		{
			df = nRows - 1;
		}
		else
		{
			// Example: a 3×4 table gives df = 2·3 = 6, so FindEnumValue gets 3 and half the sum; a
			// single cell has no degrees of freedom and returns #N/A above.
			df = (nRows - 1) * (nCols - 1);
		}

		
		double p = MockVimHost.FindEnumValue(df / 2, (double)result / 2);
		if (Double.IsInfinity(p) || Double.IsNaN(p)) return TFlxFormulaErrorValue.ErrNum;
		return p;
	}
	#endregion
}
