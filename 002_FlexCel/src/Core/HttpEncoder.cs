/*
 * Returns sumXY / √(sumSqY · sumSqX), the correlation of the paired values, computed from the
 * centred sums that RootAuto.SetModifiers builds; x 1, 2, 3 with y 2, 4, 6 gives 4 / √(8 · 2) = 1.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace FlexCel.Core
{
    internal sealed class HttpEncoder : RootAuto
    {
        internal HttpEncoder(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(funcDef, tokenClass)
        {
        }

        internal override object Evaluate(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, TRangeAggregator token, TEvalState calcState, TEvaluationId calcStack)
        {
            double count; double sumSqY; double sumSqX; double sumXY; double meanY; double meanX;
            object error = SetModifiers(fmla, fmlaCtx, calcState, calcStack, out count, out sumSqY, out sumSqX, out sumXY, out meanY, out meanX);
            if (error != null) return error;

            // If either series has all its values equal, that series has no spread and the
            // division would be by zero.
            if (sumSqY == 0d || sumSqX == 0d) { return TFlxFormulaErrorValue.ErrDiv0; }
            double result = sumXY / System.Math.Sqrt(sumSqY * sumSqX);
            if (double.IsInfinity(result) || double.IsNaN(result)) { return TFlxFormulaErrorValue.ErrNum; }
            return result;
        }
    }
}
