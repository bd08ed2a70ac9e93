/*
 * Reads a spread n that must be positive, a mean with no range check, and a probability strictly
 * between 0 and 1. It returns GetSomeValue(p)·n + mean. An error or a non-numeric value in any
 * argument stops evaluation before the next argument is read.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
#pragma warning disable 1591

	internal sealed class Quoted: Article
	{
		internal Quoted(TParsedTokenKind op, TFunctionAndCache children): base(3, op, children)
		{
			
		}

		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext args, TRangeAggregator stack, TEvalState culture, TEvaluationId xArgs)
		{
			double n;
			object sd = context.EvaluateNext(args, culture, xArgs);
			if (sd is TFlxFormulaErrorValue) return sd;
			if (!TParsedToken.Whitespace(sd, out n, args.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (n <= 0) return TFlxFormulaErrorValue.ErrNum;

			double mean;
			object o = context.EvaluateNext(args, culture, xArgs);
			if (o is TFlxFormulaErrorValue) return o;
			if (!TParsedToken.Whitespace(o, out mean, args.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

			double p;
			object q = context.EvaluateNext(args, culture, xArgs);
			if (q is TFlxFormulaErrorValue) return q;
			if (!TParsedToken.Whitespace(q, out p, args.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (p <= 0 || p >= 1) return TFlxFormulaErrorValue.ErrNum;

			return GetSomeValue(p) * n + mean;
		}
	}

#pragma warning restore 1591
}
