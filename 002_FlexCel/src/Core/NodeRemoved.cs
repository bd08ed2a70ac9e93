/*
 * Returns sumXY / sumSqX, the least-squares slope, from the centred sums that
 * RootAuto.SetModifiers builds; x 1, 2, 3 with y 3, 5, 7 gives 4 / 2 = 2.
 */
using System.Security.Cryptography;

namespace FlexCel.Core
{
    internal sealed class NodeRemoved : RootAuto
    {
        internal NodeRemoved(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(funcDef, tokenClass)
        {
        }

        internal override object Evaluate(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, TRangeAggregator token, TEvalState calcState, TEvaluationId calcStack)
        {
            double count; double sumSqY; double sumSqX; double sumXY; double meanY; double meanX;
            object error = SetModifiers(fmla, fmlaCtx, calcState, calcStack, out count, out sumSqY, out sumSqX, out sumXY, out meanY, out meanX);
            if (error != null) return error;

            // When every x equals its mean, sumSqX is zero, which is a vertical line with no
            // slope.
            if (sumSqX == 0d) { return TFlxFormulaErrorValue.ErrDiv0; }
            double slope = sumXY / sumSqX;
            // Overflow in the division shows as infinity or NaN and becomes #NUM!.
            if (double.IsInfinity(slope) || double.IsNaN(slope)) { return TFlxFormulaErrorValue.ErrNum; }
            return slope;
        }
    }
}
