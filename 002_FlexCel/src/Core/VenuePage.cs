/*
 * Evaluates a three-argument function that returns Article.GetCertificate(prob) scaled by lambda
 * and shifted by mean.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class VenuePage : DisplayHelper
    {
        internal VenuePage(TParsedTokenKind kind, TFunctionAndCache file)
            : base(3, kind, file) { }

        internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator parent, TEvalState left, TEvaluationId right)
        {
            double lambda;
            object valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!TParsedToken.Whitespace(valx, out lambda, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            // lambda must be positive, and prob must lie strictly between 0 and 1, the same range
            // NamedNode requires for GetCertificate.
            if (lambda <= 0)
                return TFlxFormulaErrorValue.ErrNum;

            double mean;
            valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!TParsedToken.Whitespace(valx, out mean, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;

            double prob;
            valx = args.EvaluateNext(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!TParsedToken.Whitespace(valx, out prob, context.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;
            if (prob <= 0 || prob >= 1)
                return TFlxFormulaErrorValue.ErrNum;

            // For lambda 2 and mean 5, a GetCertificate result g becomes 2g + 5.
            return Article.GetCertificate(prob) * lambda + mean;
        }
    }
}
