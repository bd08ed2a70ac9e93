/*
 * Evaluates a two-argument function: reads an integer n and a fraction alpha, then returns
 * ArrayCreation.PartialReset(n / 2, 1 - alpha, 2).
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class CommandBuilder : TFunctionToken
    {
        internal CommandBuilder(TParsedTokenKind kind, TFunctionAndCache file)
            : base(2, kind, file)
        {
        }

        internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator parent, TEvalState left, TEvaluationId right)
        {
            int n;
            object valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            TFlxFormulaErrorValue formulaErr;
            if (!TParsedToken.SpecTestSub(valx, out n, out formulaErr))
                return formulaErr;

            // n must be at least 1, and alpha must lie in (0, 1]. For n = 5 and alpha = 0.05, the
            // call gets 2.5 and 0.95.
            if (n < 1 || n > 1E10)
                return TFlxFormulaErrorValue.ErrNum;

            double alpha;
            valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!TParsedToken.Whitespace(valx, out alpha, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            if (alpha <= 0 || alpha > 1)
                return TFlxFormulaErrorValue.ErrNum;

            double k = ArrayCreation.PartialReset(n / 2.0, 1 - alpha, 2);
            // An infinite or NaN result becomes ErrNum instead of being returned as a number.
            if (Double.IsInfinity(k) || Double.IsNaN(k))
                return TFlxFormulaErrorValue.ErrNum;

            return k;
        }
    }
}
