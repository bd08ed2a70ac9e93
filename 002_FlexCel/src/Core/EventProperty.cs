/*
 * Evaluates the Poisson distribution for a mean and a count, either as the single probability or
 * as the sum up to the count. Small inputs use the closed form term by term. When the power or the
 * factorial would leave double range, GetInsideThing instead sums relative terms around the mode
 * and normalises them, so no exponential or factorial is ever formed.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class EventProperty: Article
    {
        internal EventProperty(TParsedTokenKind NestingLevel, TFunctionAndCache Suspended): base(3, NestingLevel, Suspended)
        {
        }

        /// <summary>
        /// The term at floor(mean) is taken as 1, and the method walks outward in both directions
        /// until terms fall to 1E-12. Dividing the selected terms by the total gives the
        /// probability, because the common factor cancels. With mean 0, the upward loop stops at
        /// its first term and the downward loop never runs.
        /// </summary>
        private static double GetInsideThing(int DBProvider, double IsInstance, bool RequiredText)
        {
            double sum = 0;
            double selOther = 0;
            double eps = 1E-12;

            int ix = (int) IsInstance;

            sum += 1;
            if (ix == DBProvider) selOther += 1;

            // In the cumulative case every term below the count is also selected, so together with
            // the equality check the selection covers 0 through DBProvider.
            if (RequiredText && ix < DBProvider) selOther += 1;

            //First n
            double prevTerm = 1;
            bool FoundUnderEps = false;
            // Each step multiplies by mean/i, the ratio between consecutive Poisson terms; the
            // cap of 100000 steps above the mode bounds the loop when terms shrink slowly.
            for (int i = (int)(ix + 1); i - ix <= 100000 && !FoundUnderEps; i++)
            {
                double thisTerm = prevTerm * IsInstance / i;
                sum += thisTerm;
                if (i == DBProvider) selOther += thisTerm;
                if (RequiredText && i < DBProvider) selOther += thisTerm;

                if (thisTerm <= eps) FoundUnderEps = true;
                prevTerm = thisTerm;
            }

            //Last n
            prevTerm = 1;
            FoundUnderEps = false;
            for (int i = (int)(ix - 1); i >= 0 && !FoundUnderEps; i--)
            {
                // Walking down, each term is the previous one times (i + 1) / mean, the inverse of
                // the upward ratio.
                double thisTerm = prevTerm * (i + 1) / IsInstance;
                sum += thisTerm;
                if (i == DBProvider) selOther += thisTerm;
                if (RequiredText && i < DBProvider) selOther += thisTerm;
                if (thisTerm <= eps) FoundUnderEps = true;
                prevTerm = thisTerm;
            }
            return selOther / sum;
        }

        private static double FromOrdinal(int IsJson, double RepeatCount, double HeaderFontSize)
        {
            return Math.Exp(-RepeatCount) * Math.Pow(RepeatCount, IsJson) / HeaderFontSize;
        }

        internal override object Evaluate(TParsedTokenList CurrentObject, TFormulaCellContext FormattedPhone, TRangeAggregator HasInterfaces, TEvalState Failed, TEvaluationId IsModifiable)
        {
            object cumObj = CurrentObject.EvaluateNext(FormattedPhone, Failed, IsModifiable);
            if (cumObj is TFlxFormulaErrorValue) return cumObj;
            bool cum;
            if (!TParsedToken.UpdateSeats(cumObj, out cum)) return TFlxFormulaErrorValue.ErrValue;


            object xVar = CurrentObject.EvaluateNext(FormattedPhone, Failed, IsModifiable);
            if (xVar is TFlxFormulaErrorValue) return xVar;
            double x;
            if (!TParsedToken.Whitespace(xVar, out x, FormattedPhone.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (x < 0) return TFlxFormulaErrorValue.ErrNum;

            object kVar = CurrentObject.EvaluateNext(FormattedPhone, Failed, IsModifiable);
            if (kVar is TFlxFormulaErrorValue) return kVar;
            int k;
            TFlxFormulaErrorValue error;
            if (!TParsedToken.SpecTestSub(kVar, out k, out error)) return error;
            if (k < 0) return TFlxFormulaErrorValue.ErrNum;

            // 171! already exceeds double range, and x^k near 10^290 is close to the double limit,
            // so these inputs take the normalised path.
            if (k * Math.Log10(x) >= 290 || k > 170)
            {
                return GetInsideThing(k, x, cum);
            }

            if (cum)
            {
                double sum = 0;
                double fact = 1;
                // fact holds i! when term i is computed: 1, 1, 2, 6 and so on. For mean 2 and
                // count 1, the sum is e^-2 * (1 + 2), about 0.406.
                for (int i = 0; i <= k; i++)
                {
                    sum += FromOrdinal(i, x, fact);
                    fact *= (i + 1);
                }
                return sum;
            }
            return FromOrdinal(k, x, OpenInput.OnResponse(k));
        }
    }
}
