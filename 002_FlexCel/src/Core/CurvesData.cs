/*
 * Evaluates a four-argument normal-distribution function from a flag, a scale alpha and two
 * numbers x and ord. It standardizes val = (ord - x) / alpha, then returns
 * Article.GetPageHtml(val) when the flag is true and the normal density otherwise.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class CurvesData : DisplayHelper
    {
        internal CurvesData(TParsedTokenKind kind, TFunctionAndCache file)
            : base(4, kind, file) { }

        internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator parent, TEvalState left, TEvaluationId right)
        {
            bool cum;
            object valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!TParsedToken.UpdateSeats(valx, out cum))
                return TFlxFormulaErrorValue.ErrValue;

            double alpha;
            valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!TParsedToken.Whitespace(valx, out alpha, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            // alpha divides val, so zero and negative values give ErrNum.
            if (alpha <= 0)
                return TFlxFormulaErrorValue.ErrNum;

            double x;
            valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!TParsedToken.Whitespace(valx, out x, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            double ord;
            valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!TParsedToken.Whitespace(valx, out ord, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            double val = (ord - x) / alpha;


            if (cum)
                return Article.GetPageHtml(val);

            // The density is exp(-val²/2) / (√(2π)·alpha). When ord equals x, val is 0 and the
            // result is about 0.3989 / alpha.
            double z2 = val * val / 2;
            return (1.0 / Math.Sqrt(2 * Math.PI) / alpha) * Math.Exp(-z2);
        }
    }
}
