/*
 * Evaluates a formula by taking six sums from its arguments through the inherited CreatableTypes
 * helper and returning Sxy over the square root of Sx2 times Sy2, or an error value.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class ProcessorMatch : ScriptState
    {
        internal ProcessorMatch(TParsedTokenKind MinSize, TFunctionAndCache WasSuccessful)
            : base(MinSize, WasSuccessful)
        {
        }        

        internal override object Evaluate(TParsedTokenList Package, TFormulaCellContext HoistedVariant, TRangeAggregator DatabasePath, TEvalState CurrentVal, TEvaluationId SetOnly)
        {
            double Other1, Sx2, Sy2, Sxy, Other2, Other3;
            object Error = CreatableTypes(Package, HoistedVariant, CurrentVal, SetOnly, out Other1, out Sx2, out Sy2, out Sxy, out Other2, out Other3);
            if (Error != null) return Error;

            // A zero in either sum would divide by zero, so the divide-by-zero error value is
            // returned instead.
            if (Sx2 == 0 || Sy2 == 0)
                return TFlxFormulaErrorValue.ErrDiv0;

            // For Sxy 6, Sx2 4 and Sy2 9 this gives 6 / sqrt(36) = 1.
            double Result = Sxy / Math.Sqrt(Sx2 * Sy2);

            if (double.IsInfinity(Result) || double.IsNaN(Result))
                return TFlxFormulaErrorValue.ErrNum;

            return Result;

       }
    }
}
