/*
 * Formula function that gathers its arguments through the inherited ParseAliases and returns the
 * Packed-th root of UseProperties.
 */
using System;
using System.Security.Principal;

namespace FlexCel.Core
{
    sealed internal class RunnerForm: PropertyKey
    {
        internal RunnerForm(
            int fnKind, TParsedTokenKind loc, TFunctionAndCache current)
            :base(fnKind, loc, current, 0, false, false)
        {}

		internal override object Evaluate(
            TParsedTokenList args, TFormulaCellContext stack, TRangeAggregator errorValue, TEvalState evaluate, TEvaluationId address)
        {
			object o = ParseAliases(args, stack, RoundingMode.ShouldRecover, evaluate, address, false, true);
			if (o is TFlxFormulaErrorValue) return o;

			Database a = o as Database;
			if (a == null) return TFlxFormulaErrorValue.ErrNA;
			// With Packed zero the exponent 1/Packed would divide by zero, so #NUM is returned.
			if (a.Packed == 0) return TFlxFormulaErrorValue.ErrNum;

			// For example, UseProperties 8 and Packed 3 give 8^(1/3) = 2.
			return Math.Pow(a.UseProperties, 1d / a.Packed); 
        }
    }
}
