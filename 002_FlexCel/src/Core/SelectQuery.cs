/*
 * Returns exp(seed + x·z), where z = GetLastEpochs(lambda) is the point at which SetLifetime
 * reaches lambda. Three arguments are read in turn: x must be positive, and lambda must lie
 * strictly between 0 and 1.
 */
using System;
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
    internal sealed class SelectQuery : StringExpr
    {
        internal SelectQuery(TParsedTokenKind env, TFunctionAndCache options)
            : base(3, env, options)
        {
        }

        internal override object Evaluate(TParsedTokenList mapper, TFormulaCellContext sheet, TRangeAggregator expr,
            TEvalState parent, TEvaluationId stack)
        {
            object result;
            double x, seed, lambda;

            result = mapper.EvaluateNext(sheet, parent, stack);
            if (result is TFlxFormulaErrorValue) return result;
            if (!TParsedToken.Whitespace(result, out x, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;
            // x of zero or below returns #NUM!; the float literal compares as 0.0.
            if (x <= 0f) return FlxFormulaErrorValue.ErrNum;

            result = mapper.EvaluateNext(sheet, parent, stack);
            if (result is TFlxFormulaErrorValue) return result;
            if (!TParsedToken.Whitespace(result, out seed, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;

            result = mapper.EvaluateNext(sheet, parent, stack);
            if (result is TFlxFormulaErrorValue) return result;
            if (!TParsedToken.Whitespace(result, out lambda, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;

            // Both endpoints 0 and 1 are rejected before GetLastEpochs runs.
            if (lambda <= 0 || lambda >= 1) return FlxFormulaErrorValue.ErrNum;

            double newy = GetLastEpochs(lambda);

            return Math.Exp(seed + x * newy);
        }
    }
}
