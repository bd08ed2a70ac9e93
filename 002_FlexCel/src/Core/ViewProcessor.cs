/*
 * Returns √((sumSqY − sumXY² / sumSqX) / (n − 2)), the standard error of y about the least-squares
 * line, from RootAuto.SetModifiers' sums; x 1, 2, 3 with y 1, 3, 2 gives √((2 − 0.5) / 1) ≈ 1.225.
 */
using System;
using System.Security.Cryptography;
using System.Drawing.Imaging;

namespace FlexCel.Core
{
    internal sealed class ViewProcessor : RootAuto
    {
        internal ViewProcessor(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(funcDef, tokenClass)
        {
        }

        internal override object Evaluate(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, TRangeAggregator token, TEvalState calcState, TEvaluationId calcStack)
        {
            double count; double sumSqY; double sumSqX; double sumXY; double meanY; double meanX;
            object error = SetModifiers(fmla, fmlaCtx, calcState, calcStack, out count, out sumSqY, out sumSqX, out sumXY, out meanY, out meanX);
            if (error != null) return error;

            if (sumSqX == 0d) { return TFlxFormulaErrorValue.ErrDiv0; }
            // With two or fewer pairs, n − 2 is zero or negative.
            if (count <= 2d) { return TFlxFormulaErrorValue.ErrDiv0; }
            double variance = (1d / (count - 2d)) * (sumSqY - sumXY * sumXY / sumSqX);
            if (double.IsInfinity(variance) || double.IsNaN(variance)) { return TFlxFormulaErrorValue.ErrNum; }
            // Rounding can leave the residual sum slightly below zero when the points lie almost
            // exactly on the line.
            if (variance < 0)
            {
                return TFlxFormulaErrorValue.ErrNum;
            }
            return System.Math.Sqrt(variance);
        }
    }
}
