/*
 * Returns meanY − meanX · slope, the intercept of the least-squares line, with slope = sumXY /
 * sumSqX taken from RootAuto.SetModifiers; x 1, 2, 3 and y 3, 5, 7 give slope 4 / 2 = 2 and an
 * intercept of 5 − 2 · 2 = 1.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class MvxSetup : RootAuto
    {
        internal MvxSetup(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(funcDef, tokenClass)
        {
        }

        internal override object Evaluate(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, TRangeAggregator token, TEvalState calcState, TEvaluationId calcStack)
        {
            double count; double sumSqY; double sumSqX; double sumXY; double meanY; double meanX;
            object error = SetModifiers(fmla, fmlaCtx, calcState, calcStack, out count, out sumSqY, out sumSqX, out sumXY, out meanY, out meanX);
            if (error != null) return error;

            // When all x values are equal there is no spread in x and no defined slope.
            if (sumSqX == 0d) { return TFlxFormulaErrorValue.ErrDiv0; }
            double slope = sumXY / sumSqX;
            if (double.IsInfinity(slope) || double.IsNaN(slope)) { return TFlxFormulaErrorValue.ErrNum; }
            return meanY - meanX * slope;
        }
    }
}
