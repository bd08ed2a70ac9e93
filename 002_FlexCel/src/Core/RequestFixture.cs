/*
 * Returns sumXY² / sumSqY / sumSqX, the squared correlation, from the centred sums of
 * RootAuto.SetModifiers; x 1, 2, 3 with y 1, 3, 2 gives 1 / 2 / 2 = 0.25.
 */
using System.Security.Cryptography;

namespace FlexCel.Core
{
    internal sealed class RequestFixture : RootAuto
    {
        internal RequestFixture(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(funcDef, tokenClass)
        {
        }

        internal override object Evaluate(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, TRangeAggregator token, TEvalState calcState, TEvaluationId calcStack)
        {
            double count; double sumSqY; double sumSqX; double sumXY; double meanY; double meanX;
            object error = SetModifiers(fmla, fmlaCtx, calcState, calcStack, out count, out sumSqY, out sumSqX, out sumXY, out meanY, out meanX);
            if (error != null) return error;

            // A constant series on either side leaves a zero divisor, so the result is #DIV/0!.
            if (sumSqY == 0d || sumSqX == 0d) { return TFlxFormulaErrorValue.ErrDiv0; }
            double result = sumXY * sumXY / sumSqY / sumSqX;
            // Overflow while squaring shows as infinity or NaN and becomes #NUM!.
            if (double.IsInfinity(result) || double.IsNaN(result)) { return TFlxFormulaErrorValue.ErrNum; }
            return result;
       }
    }
}
