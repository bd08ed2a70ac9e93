/*
 * Evaluates the Weibull distribution from a flag, a scale theta, a shape gamma and a point val. It
 * returns the density when the flag is false and the cumulative value when it is true.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class IsPercentage : DisplayHelper
    {
        internal IsPercentage(TParsedTokenKind kind, TFunctionAndCache file)
            : base(4, kind, file)
        {
        }

        internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator parent, TEvalState left, TEvaluationId right)
        {
            bool cum;
            object valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!TParsedToken.UpdateSeats(valx, out cum))
                return TFlxFormulaErrorValue.ErrValue;

            double theta;
            valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!TParsedToken.Whitespace(valx, out theta, context.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            // theta and gamma must be positive and val must be non-negative; each failure gives
            // ErrNum.
            if (theta <= 0) return TFlxFormulaErrorValue.ErrNum;

            double gamma;
            valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!TParsedToken.Whitespace(valx, out gamma, context.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (gamma <= 0) return TFlxFormulaErrorValue.ErrNum;

            double val;
            valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!TParsedToken.Whitespace(valx, out val, context.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (val < 0) return TFlxFormulaErrorValue.ErrNum;

            // The density is (gamma/theta^gamma)·val^(gamma-1)·e^-(val/theta)^gamma, and the
            // cumulative value is 1 - e^-(val/theta)^gamma, with val = 0 giving 0. For theta = 2,
            // gamma = 1 and val = 2, the cumulative value is 1 - e^-1 ≈ 0.632.
            return !cum ? (gamma / Math.Pow(theta, gamma)) * Math.Pow(val, gamma - 1) * Math.Exp(-Math.Pow(val / theta, gamma)) :
                1 - (val == 0 ? 1 : Math.Exp(-Math.Pow(val / theta, gamma)));
        }
    }
}
