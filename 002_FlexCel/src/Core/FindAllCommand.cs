/*
 * Evaluates three arguments in order from the token list: a whole-number size of at least 1, a
 * positive spread and a probability strictly between 0 and 1. The first error or range violation
 * is returned at once. Otherwise the result is TestBAsA of half the probability, negated and
 * scaled by the spread over the square root of the size.
 */
using System;
using FlexCel.Render;
using FlexCel.Axis;

namespace FlexCel.Core;

/// <summary>
/// Implements excel CONFIDENCE function.
/// </summary>
internal sealed class FindAllCommand : StaticContent
{
    internal FindAllCommand(TParsedTokenKind ContentPreview, TFunctionAndCache ToolToolBar) : base(3, ContentPreview, ToolToolBar)
	{
	}

	#region IExcelFunction Members

	internal override object Evaluate(TParsedTokenList Products, TFormulaCellContext Metrics, TRangeAggregator PadCharacter, TEvalState MiddleName, TEvaluationId FirstInWins)
	{
		int sz;
		object o = Products.EvaluateNext(Metrics, MiddleName, FirstInWins);
		if (o is TFlxFormulaErrorValue) return o;
		TFlxFormulaErrorValue error;
		if (!TParsedToken.SpecTestSub(o, out sz, out error)) return error;
		if (sz < 1) return TFlxFormulaErrorValue.ErrNum;

		double stdDev;
		o = Products.EvaluateNext(Metrics, MiddleName, FirstInWins);
		if (o is TFlxFormulaErrorValue) return o;
		if (!TParsedToken.TryHandleChar(o, out stdDev, Metrics.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
		if (stdDev <= 0) return TFlxFormulaErrorValue.ErrNum;

		double alpha;
		o = Products.EvaluateNext(Metrics, MiddleName, FirstInWins);
		if (o is TFlxFormulaErrorValue) return o;
		if (!TParsedToken.TryHandleChar(o, out alpha, Metrics.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
		if (alpha <= 0 || alpha >= 1) return TFlxFormulaErrorValue.ErrNum;

		// Example: spread 2 and size 4 give a factor of 2 / √4 = 1, so the result is just the
		// negated TestBAsA(alpha / 2).
		return -TestBAsA(alpha/2) * stdDev / Math.Sqrt(sz);
	}
	#endregion
}
