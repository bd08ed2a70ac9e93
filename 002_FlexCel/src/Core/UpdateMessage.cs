#region

// ReSharper disable RedundantUsingDirective
using FlexCel.Core;
using FlexCel.Report;
using System.IO.Compression;
// ReSharper restore RedundantUsingDirective

#endregion

namespace FlexCel.Core
{
    /// <summary>
    /// Implements Kurt.
    /// </summary>
    internal sealed class UpdateMessage : VNodeState
    {

        internal UpdateMessage(int min, TParsedTokenKind filterRequest, TFunctionAndCache processed)
            : base(min, filterRequest, processed)
        {
        }

        /// <summary>
        /// Makes three passes over the same arguments, restoring the list position before each
        /// later pass. The first gives a sum and count for the mean, the second is a BoolParser
        /// pass whose value over count - 1 is s, and the third is a LessWeb pass with power 4.
        /// </summary>
        internal override object Evaluate(TParsedTokenList computedValues, TFormulaCellContext iCrackers, TRangeAggregator operation, TEvalState RI, TEvaluationId vCellRef)
        {
            int pos = computedValues.AssignTest();
            TValueAndCount vr = TestMySql65(FArgCount, computedValues, iCrackers, Evaluator.ReadingMode, RI, vCellRef, false);
            if (vr.InsideGrip) return vr.Custom;
            // At least four values are needed, because N - 3 divides in the final formula.
            if (vr.Count <= 3) return TFlxFormulaErrorValue.ErrDiv0;
            double mean = vr.Value / vr.Count;
            double N = vr.Count;
            computedValues.FillProperties(pos);

            TValueAndCount sr = TestMySql65(FArgCount, computedValues, iCrackers, new BoolParser(mean, false), RI, vCellRef, false);
            if (sr.InsideGrip) return sr.Custom;
            if (sr.Count <= 1) return TFlxFormulaErrorValue.ErrDiv0;
            if (sr.Value == 0) return TFlxFormulaErrorValue.ErrDiv0;
            // Unlike LocationsBag, no square root is taken here, so s * s in the final formula is
            // this value squared.
            double s = sr.Value / (sr.Count - 1);
            computedValues.FillProperties(pos);

            TValueAndCount k4r = TestMySql65(FArgCount, computedValues, iCrackers, new LessWeb(mean, false, 4), RI, vCellRef, false);
            if (k4r.InsideGrip) return k4r.Custom;
            double k4= k4r.Value;

            // Scales the fourth-power total by N(N + 1) / ((N - 1)(N - 2)(N - 3)) / s^2 and
            // subtracts 3(N - 1)^2 / ((N - 2)(N - 3)).
            return N * (N + 1) / (N - 1) / (N - 2) / (N - 3) * k4 / (s * s) - 3*(N-1)*(N-1)/(N-2)/(N-3);
        }
    }
}
