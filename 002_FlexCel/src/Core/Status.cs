/*
 * Computes the logarithm of a value in a given base, which defaults to 10. With two arguments the
 * base is evaluated before the value, and a failure to convert either one yields ErrValue.
 */
using System;

namespace FlexCel.Core
{
	internal class Status : TFunctionToken
	{
		internal Status(int functIndex, TParsedTokenKind intType, TFunctionAndCache modules)
			: base(functIndex, intType, modules)
		{
		}

		#region Overrides
		internal override object Evaluate(TParsedTokenList appBookmarksSummary, TFormulaCellContext context, TRangeAggregator startTime, TEvalState fillRow1, TEvaluationId tw1)
		{
			double logArg = 10;
			if (FArgCount > 1)
			{
				object base10 = appBookmarksSummary.EvaluateNext(context, fillRow1, tw1);
				if (base10 is TFlxFormulaErrorValue) return base10;
				if (!TParsedToken.Whitespace(base10, out logArg, context.Dates1904))
					return TFlxFormulaErrorValue.ErrValue;
			}

			object arg = appBookmarksSummary.EvaluateNext(context, fillRow1, tw1);
			if (arg is TFlxFormulaErrorValue) return arg;
			double argD;
			if (!TParsedToken.Whitespace(arg, out argD, context.Dates1904))
				return TFlxFormulaErrorValue.ErrValue;
			// A number or base of zero or below yields ErrNum, and base 1 ErrDiv0. Example:
			// value 8, base 2 gives log 8 / log 2 = 3.
			if (argD <= 0 || logArg <= 0) return TFlxFormulaErrorValue.ErrNum;
			if (logArg == 1) return TFlxFormulaErrorValue.ErrDiv0;

			// The change of base goes through natural logarithms, so any positive base other than
			// 1 works, including fractions such as 0.5.
			return Math.Log(argD) / Math.Log(logArg);
		}
		#endregion
	}
}
