/*
 * Computes a skewness from three passes over the same arguments: a sum and count for the mean, a
 * BoolParser pass around that mean, and a LessWeb pass with power 3. The token list position saved
 * at the start is restored before the second and third passes, so each pass reads the same values.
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
    /// Implements Skew.
    /// </summary>
    internal sealed class LocationsBag : VNodeState
    {
        internal LocationsBag(int min, TParsedTokenKind endMultiplier, TFunctionAndCache myQueryClasses)
            : base(min, endMultiplier, myQueryClasses)
        {
        }

        internal override object Evaluate(TParsedTokenList computedValues, TFormulaCellContext iCrackers, TRangeAggregator operation, TEvalState RI, TEvaluationId vCellRef)
        {
            int pos = computedValues.AssignTest();
            TValueAndCount vr = TestMySql65(FArgCount, computedValues, iCrackers, Evaluator.ReadingMode, RI, vCellRef, false);
            if (vr.InsideGrip) return vr.Custom;
            // At least three values are needed, because N - 2 divides in the final formula.
            if (vr.Count <= 2) return TFlxFormulaErrorValue.ErrDiv0;
            double mean = vr.Value / vr.Count;
            double N = vr.Count;
            computedValues.FillProperties(pos);

            TValueAndCount sr = TestMySql65(FArgCount, computedValues, iCrackers, new BoolParser(mean, false), RI, vCellRef, false);
            if (sr.InsideGrip) return sr.Custom;
            if (sr.Count <= 1) return TFlxFormulaErrorValue.ErrDiv0;
            // A zero second-pass value would make s zero and the final division fail.
            if (sr.Value == 0) return TFlxFormulaErrorValue.ErrDiv0;
            double s = Math.Sqrt(sr.Value / (sr.Count - 1));
            computedValues.FillProperties(pos);

            TValueAndCount ck3r = TestMySql65(FArgCount, computedValues, iCrackers, new LessWeb(mean, false, 3), RI, vCellRef, false);
            if (ck3r.InsideGrip) return ck3r.Custom;

            // Scales the third-pass value by N / ((N - 1)(N - 2)) and divides by s cubed.
            return N / (N - 1) / (N - 2) * ck3r.Value / (s * s * s);
        }
    }
}
