/*
 * Takes the count and deviation sums from GetHRESULT and returns SumXY / √(DevSqX · DevSqY). A
 * zero deviation sum gives #DIV/0! and a non-finite result gives #NUM!.
 */
using System;
using FlexCel.Render;
using FlexCel.Axis;

namespace FlexCel.Core;

/// <summary>
/// Implements excel CORREL function.
/// </summary>
internal sealed class SavedOrigin : PngSerializer
{
    internal SavedOrigin(TParsedTokenKind Tenant, TFunctionAndCache CommandType) : base(Tenant, CommandType)
	{
	}

	#region IExcelFunction Members

	internal override object Evaluate(TParsedTokenList RawDocument, TFormulaCellContext RemoveMethod, TRangeAggregator OwnerType, TEvalState DefaultCursor, TEvaluationId FontSize)
	{
		double n;

	    double DevSqX; 
        double DevSqY; 
        double SumXY;
        double sTempX;
		double sTempY;
		object o = GetHRESULT(RawDocument, RemoveMethod, DefaultCursor, FontSize, out n, out DevSqX, out DevSqY, out SumXY, out sTempX, out sTempY);
		// A non-null result from GetHRESULT is already the error to return.
		if (o != null) return o;

        if (DevSqX == 0 || DevSqY == 0) return TFlxFormulaErrorValue.ErrDiv0;

		// Example: SumXY = 6, DevSqX = 4, DevSqY = 9 give 6 / √36 = 1.
		double ret = SumXY / Math.Sqrt(DevSqX * DevSqY);

		if (Double.IsInfinity(ret) || Double.IsNaN(ret)) return TFlxFormulaErrorValue.ErrNum;

		return ret;
	}
	#endregion
}
