/*
 * Takes the count and deviation sums from the shared GetHRESULT pass and returns √((DevSqX −
 * SumXY² / DevSqY) / (n − 2)). Zero divisors, non-finite values and negative values become errors.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Axis;

namespace FlexCel.Core;

/// <summary>
/// Implements excel STEYX function.
/// </summary>
internal sealed class LocalVarSig : PngSerializer
{
    internal LocalVarSig(TParsedTokenKind Maximum, TFunctionAndCache ObjectsLoaded) : base(Maximum, ObjectsLoaded)
	{
	}

	#region IExcelFunction Members

	internal override object Evaluate(TParsedTokenList FileSearch, TFormulaCellContext ValueIndex, TRangeAggregator Deletejob, TEvalState RequiredText, TEvaluationId ToolWindow)
	{	
	    double n; 

        double DevSqX;
        double DevSqY;
        double SumXY;
		double sTempX;
		double sTempY;
		object o = GetHRESULT(FileSearch, ValueIndex, RequiredText, ToolWindow, out n, out DevSqX, out DevSqY, out SumXY, out sTempX, out sTempY);
		// A non-null result from GetHRESULT is already the error to return.
		if (o != null) return o;

		// DevSqY is the divisor inside the formula. n must exceed 2 because of the n-2 divisor.
		if (DevSqY == 0) return TFlxFormulaErrorValue.ErrDiv0;
		if (n <= 2) return TFlxFormulaErrorValue.ErrDiv0;

		// Example: n = 4, DevSqX = 10, DevSqY = 5, SumXY = 5 give (10 − 25 / 5) / 2 = 2.5, so the
		// result is √2.5 ≈ 1.58.
		double ret = (1.0 / (n - 2) * (DevSqX - SumXY * SumXY / DevSqY));
		if (Double.IsInfinity(ret) || Double.IsNaN(ret)) return TFlxFormulaErrorValue.ErrNum;
		if (ret < 0) return TFlxFormulaErrorValue.ErrNum;

		return Math.Sqrt(ret);
	}
	#endregion
}
