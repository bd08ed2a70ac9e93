/*
 * Makes two passes over the same arguments. The first pass, using Evaluator.ReadingMode, yields a
 * sum and a count whose quotient is meanX. The second pass hands meanX to a CV_int aggregator and
 * returns that pass's total divided by its count.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
#pragma warning disable 1591

	internal sealed class Reversible: HookProc
	{
		internal Reversible(int arity, TParsedTokenKind op, TFunctionAndCache children): base(arity, op, children) {}

		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext args, TRangeAggregator stack, TEvalState culture, TEvaluationId xArgs)
		{
			int st = context.AssignTest();
			TValueAndCount num = AtomDollar4(FArgCount, context, args, Evaluator.ReadingMode, culture, xArgs, false);
			if (num.InsideGrip)
			{
				return num.Custom;
			}
			if (num.Count <= 0)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}

			double meanX = num.Value / num.Count;

			// Restores the position saved by AssignTest, so the second pass reads the same
			// arguments again.
			context.FillProperties(st);
			TValueAndCount denom = AtomDollar4(FArgCount, context, args, new CV_int(meanX, false), culture, xArgs, false);
			if (denom.InsideGrip)
			{
				return denom.Custom;
			}
			if (denom.Count <= 0)
			{
				return TFlxFormulaErrorValue.ErrDiv0;
			}

			return denom.Value / denom.Count;
		}
	}

#pragma warning restore 1591
}
