/*
 * Evaluates an exponential distribution from three arguments read in order: a cumulative flag, a
 * rate n that must be positive, and a point p that must not be negative. An error in any argument
 * is returned at once, before later arguments are evaluated.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
#pragma warning disable 1591

	internal sealed class CecilMdbAddin: Article
	{
		internal CecilMdbAddin(TParsedTokenKind op, TFunctionAndCache children): base(3, op, children)
		{
			
		}

		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext args, TRangeAggregator stack, TEvalState culture, TEvaluationId xArgs)
		{
			bool accumulate;
			object cumulativeArg = context.EvaluateNext(args, culture, xArgs);
			if (cumulativeArg is TFlxFormulaErrorValue) return cumulativeArg;
			if (!TParsedToken.UpdateSeats(cumulativeArg, out accumulate)) return TFlxFormulaErrorValue.ErrValue;
			
			double n;
			object o = context.EvaluateNext(args, culture, xArgs);
			if (o is TFlxFormulaErrorValue) return o;
			if (!TParsedToken.Whitespace(o, out n, args.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (n <= 0) return TFlxFormulaErrorValue.ErrNum;
			
			double p;
			object q = context.EvaluateNext(args, culture, xArgs);
			if (q is TFlxFormulaErrorValue) return q;
			if (!TParsedToken.Whitespace(q, out p, args.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (p < 0) return TFlxFormulaErrorValue.ErrNum;

			// With n = 2 and p = 0.5, the cumulative form gives 1 − e^−1 ≈ 0.632 and the density
			// gives 2·e^−1 ≈ 0.736.
			return accumulate 
				? 1 - Math.Exp(-n * p)
				: n * Math.Exp(-n * p);
		}
	}

#pragma warning restore 1591
}
