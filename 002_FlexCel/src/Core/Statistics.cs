/*
 * Evaluates an exponential density or cumulative probability. It reads a boolean flag, then lambda
 * (> 0), then x (≥ 0). It returns 1 − e^(−λx) when the flag is true and λ·e^(−λx) otherwise.
 */
using System;
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
    internal sealed class Statistics : StringExpr
    {
        internal Statistics(TParsedTokenKind env, TFunctionAndCache options) 
            : base(3, env, options)
        {
        }

        internal override object Evaluate(TParsedTokenList mapper, TFormulaCellContext sheet, TRangeAggregator expr,
            TEvalState parent, TEvaluationId stack)
        {
            object result;

            bool cumulative;
            result = mapper.EvaluateNext(sheet, parent, stack);
            if (result is TFlxFormulaErrorValue) return result;
            // UpdateSeats converts the flag; a value it cannot convert is #VALUE!.
            if (!TParsedToken.UpdateSeats(result, out cumulative))return FlxFormulaErrorValue.ErrValue;
            
            double lambda;
            result = mapper.EvaluateNext(sheet, parent, stack);
            if (result is TFlxFormulaErrorValue) return result;
            if (!TParsedToken.Whitespace(result, out lambda, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;
            if (lambda <= 0) return FlxFormulaErrorValue.ErrNum;

            double x;
            result = mapper.EvaluateNext(sheet, parent, stack);
            if (result is TFlxFormulaErrorValue) return result;
            if (!TParsedToken.Whitespace(result, out x, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;
            if (x < 0) return FlxFormulaErrorValue.ErrNum;

            // Example: lambda 2, x 0.5 gives a cumulative value of 1 − e^−1 ≈ 0.632 and a density
            // of 2·e^−1 ≈ 0.736.
            if (cumulative)
            {
                return 1 - Math.Exp(-lambda*x);
            }
            
            return lambda * Math.Exp(-lambda*x);
        }
    }
}
