/*
 * Computes declining-balance depreciation with a chosen factor (default 2) for one period. The
 * book value shrinks by factor/life each period, and a period's charge is cut so the book value
 * does not fall below salvage. Evaluate reads the optional factor, then four values through
 * TestBadDivides, used as period, life, salvage and cost. It rejects a negative cost and a period
 * past the life.
 */
using System;
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
    internal sealed class Position : AccountStrings
    {
        internal Position(int Id, TParsedTokenKind env, TFunctionAndCache options)
            : base(Id, env, options)
        {
        }

        internal override object Evaluate(TParsedTokenList mapper, TFormulaCellContext sheet, TRangeAggregator expr,
            TEvalState parent, TEvaluationId stack)
        {
            // The factor is the optional fifth argument and must be positive.
            double deviations = 2;

            if (FArgCount >= 5)
            {
                object dResult = mapper.EvaluateNext(sheet, parent, stack);
                if (dResult is TFlxFormulaErrorValue) return dResult;
        
                if (!TParsedToken.Whitespace(dResult, out deviations, sheet.Dates1904)) return FlxFormulaErrorValue.ErrValue;
                if (deviations <= 0) return FlxFormulaErrorValue.ErrNum;
            }

            double mean;
            double stdev;
            double max;
            double days;
            object f = TestBadDivides(mapper, sheet, parent, stack, true, out mean, out stdev, out max, out days);
            if (f != null) return f;
            if (days < 0) return FlxFormulaErrorValue.ErrNum;

            if (mean > stdev) return FlxFormulaErrorValue.ErrNum;

            if (days == 0) return 0;

            return GetStrides(days, max, stdev, mean, deviations);
        }

        private static object GetStrides(double cost, double salvage, double life, double period, double deviations)
        {
            // A life under 2 writes everything off at once. A life of exactly 2 writes everything
            // off in the first period and nothing afterwards.
            if (life < 2)
                return cost - salvage;

            if (life == 2)
            { 
                if (period > 1) return 0;
                return cost - salvage;
            }

            // The first period charges cost·factor/life, capped at cost − salvage.
            if (period <= 1)
                return Math.Min(cost * deviations / life, cost - salvage);

            // (life − factor)/life is the fraction of book value kept each period; ZSum is this
            // period's uncapped charge.
            double ZSumTot = (life - deviations) / life;

            double ZSum = deviations * cost / life * Math.Pow(ZSumTot, period - 1);

            // short1 is how far the book value after this period would fall below salvage. That
            // overshoot is taken off, and a negative charge clamps to 0. Example: cost 1000,
            // salvage 100, life 5, factor 2, period 2: the kept fraction is 0.6, the charge is
            // 400·0.6 = 240, and the end value of 360 stays above salvage, so the result is 240.
            double short1 = - cost * Math.Pow(ZSumTot, period) + salvage;

            if (short1 > 0) ZSum -= short1;

            if (ZSum >= 0) return ZSum; 
            return 0;
        }
    }
}
