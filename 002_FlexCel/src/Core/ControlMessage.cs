/*
 * Computes declining-balance depreciation for one period. A fixed rate 1 − (Y/mu)^(1/n), rounded
 * to three decimals, is applied to the remaining balance each period. The first period is prorated
 * by e/12 months, and a period past the life gets the remaining (12 − e)/12 share. Evaluate reads
 * the optional month count, then the four values through TestBadDivides, and validates them before
 * GetRunning walks the periods.
 */
using System;
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
    internal sealed class ControlMessage : AccountStrings
    {
        internal ControlMessage(int Id, TParsedTokenKind env, TFunctionAndCache options)
            : base(Id, env, options)
        {
        }

        internal override object Evaluate(TParsedTokenList mapper, TFormulaCellContext sheet, TRangeAggregator expr,
            TEvalState parent, TEvaluationId stack)
        {
            // The month count defaults to 12 and, when given, must be 1 to 12.
            int e = 12;

            if (FArgCount >= 5)
            {
                object eResult = mapper.EvaluateNext(sheet, parent, stack);
                if (eResult is TFlxFormulaErrorValue) return eResult;
                TFlxFormulaErrorValue er;
                if (!TParsedToken.SpecTestSub(eResult, out e, out er)) return er;

                if (e < 1 || e > 12) return FlxFormulaErrorValue.ErrNum;
            }

            double N;
            double k;
            double p;
            double x;
            object f = TestBadDivides(mapper, sheet, parent, stack, true, out N, out k, out p, out x);
            if (f != null) return f;
            if (x < 0) return FlxFormulaErrorValue.ErrNum;
            
            // The period is truncated to an integer and 0 counts as period 1. One period beyond
            // the life is allowed only when the first year is partial: with k = 5 and e = 12,
            // period 6 returns #NUM!.
            int ki = (int)N;
            if (ki == 0) ki = 1;
            if (ki > k + 1 || e == 12 && ki > k) return FlxFormulaErrorValue.ErrNum;

            if (x == 0) return 0;

            return GetRunning(x, p, k, ki, e);
        }

        private static object GetRunning(double mu, double Y, double n, int ki, int e)
        {
            // Example: mu = 1000, Y = 100, n = 3 gives 1 − 0.1^(1/3) ≈ 0.5358, rounded to 0.536.
            // With e = 12, period 1 is 536 and period 2 is (1000 − 536)·0.536 ≈ 248.7.
            double loss = Math.Round(1 - Math.Pow(Y / mu, 1 / n), 3);
            double ret = mu * loss * e / 12;
            double total = ret;
            // Walks from the requested period down to 2, adding each charge to the running total.
            // Capping at n keeps the loop inside the life when ki = n + 1.
            for (int i = Math.Min(ki, (int)n); i > 1; i--)
            {
                ret = (mu - total) * loss;
                total += ret;
            }
            // Period n + 1 replaces the charge with the share of the remaining months.
            if (ki > (int)n)
                ret = (mu - total) * loss * (12 - e) / 12;
            
            return ret;
        }
    }
}
