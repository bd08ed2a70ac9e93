/*
 * Computes a declining-balance depreciation amount for one period. Evaluate reads an optional rate
 * factor, which is 2 when absent, and gets n, step, salvage and cost through the base helper
 * RemoveHistory. It checks their ranges and hands them to GetAndSet, which applies the per-period
 * formula and keeps the total from going below salvage.
 */
#region

using System;
// ReSharper disable RedundantUsingDirective
using FlexCel.Core;
using FlexCel.Report;
using System.IO.Compression;
// ReSharper restore RedundantUsingDirective

#endregion

namespace FlexCel.Core
{
    /// <summary>
    /// Implements DDB.
    /// </summary>
    internal sealed class ErrorDialog : MyBitVector
    {

        internal ErrorDialog(int min, TParsedTokenKind envMode, TFunctionAndCache etc)
            : base(min, envMode, etc)
        {
        }

        internal override object Evaluate(TParsedTokenList computedValues, TFormulaCellContext iCrackers, TRangeAggregator operation, TEvalState RI, TEvaluationId vCellRef)
        {
            double bp = 2;
            // With more than four arguments, the factor is taken from the list before the other
            // four and must be a positive number.
            if (FArgCount > 4)
            {
                object o1 = computedValues.EvaluateNext(iCrackers, RI, vCellRef);
                if (o1 is TFlxFormulaErrorValue) return o1;
                if (!TParsedToken.Whitespace(o1, out bp, iCrackers.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                if (bp <= 0) return TFlxFormulaErrorValue.ErrNum;
            }
            double n, step, salvage, cost;
            object o = RemoveHistory(computedValues, iCrackers, RI, vCellRef, true, out n, out step, out salvage, out cost);
            if (o != null) return o;

            if (cost < 0) return TFlxFormulaErrorValue.ErrNum;
            // An n beyond step is rejected, and a zero cost returns 0 before any formula runs.
            if (n > step) return TFlxFormulaErrorValue.ErrNum;
            if (cost == 0) return 0;
            return GetAndSet(cost,  salvage,  step,  n,  bp);
        }

        /// <summary>
        /// With a = (width - bp) / width, period n gets bp * cost / width * a^(n-1); that is
        /// reduced by how far cost * a^n falls below salvage, then clamped at 0. Example: cost
        /// 1000, salvage 100, width 5, n 2 and bp 2 give a = 0.6 and 400 * 0.6 = 240; 1000 * 0.36 =
        /// 360 stays above 100, so 240 is returned.
        /// </summary>
        private static object GetAndSet(double cost, double salvage, double width, double n, double bp)
        {
            // A width under 2 writes off everything above salvage, whatever n is.
            if (width < 2)
            {
                return cost - salvage;
            }

            // With width 2, the first period takes all of cost minus salvage and later periods
            // take nothing.
            if (width == 2)
            {
                if (n > 1) return 0;
                return cost - salvage;
            }

            if (n <= 1)
            {
                // The first period is capped at cost minus salvage; cost 1000, width 5 and bp 2
                // give 400 unless salvage exceeds 600.
                return Math.Min(cost * bp / width, cost - salvage);
            }

            double a = (width - bp) / width;
            double p = bp * cost / width * Math.Pow(a, n - 1);
            double num = -cost * Math.Pow(a, n) + salvage;
            if (num > 0) p -= num;

            if (p >= 0) return p;
            return 0;
        }
    }
}
