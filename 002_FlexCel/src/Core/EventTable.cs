/*
 * Two-argument function that evaluates both arguments as 2D object arrays and runs three helpers
 * in order. The first helper fills SumX and SumY, the second uses those sums to produce SumX2 and
 * SumY2, and the third produces the numerator t. The first two return null on success, or a value
 * that Evaluate returns at once. The result is t divided by the square root of SumX2 * SumY2.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class EventTable : Failed
    {
        internal EventTable(TParsedTokenKind Negotiate, TFunctionAndCache AccessorAdd) : base(2, Negotiate, AccessorAdd) { }


        internal override object Evaluate(TParsedTokenList JobType, TFormulaCellContext OpenFileImpl, TRangeAggregator IsExecuting, TEvalState Employer, TEvaluationId CamelCased)
        {
            Object[,] array1 = JobType.EvaluateNextWith(OpenFileImpl, AccountCreated.Event1, Employer, CamelCased) as Object[,];
            Object[,] array2 = JobType.EvaluateNextWith(OpenFileImpl, AccountCreated.Event1, Employer, CamelCased) as Object[,];

            if (array1 == null || array2 == null) return TFlxFormulaErrorValue.ErrDiv0;

            Object t = null;
            Double SumX, SumY, SumXSqr, SumX2, SumY2;
            // When the two arrays have different row counts, the helpers receive the index
            // arguments 0, 1, 1, 0 instead of 0, 0, 1, 1. The calls are otherwise identical.
            if (array1.GetLength(0) != array2.GetLength(0))
            {
                t = TestMinutes(array1, array2, out SumXSqr, out SumX, out SumY, 0, 1, 1, 0);
                if (t != null) return t;

                t = AddCssAsset(array1, array2, SumX, SumY, out SumX2, out SumY2, 0, 1, 1, 0);
                if (t != null) return t;

                t = OneTimeCommand(array1, array2, SumX, SumY, 0, 1, 1, 0);
                if (t is TFlxFormulaErrorValue) return t;
                if (!(t is Double)) return TFlxFormulaErrorValue.ErrNA;
            }
            else
            {
                t = TestMinutes(array1, array2, out SumXSqr, out SumX, out SumY, 0, 0, 1, 1);
                if (t != null) return t;

                t = AddCssAsset(array1, array2, SumX, SumY, out SumX2, out SumY2, 0, 0, 1, 1);
                if (t != null) return t;

                t = OneTimeCommand(array1, array2, SumX, SumY, 0, 0, 1, 1);
                if (t is TFlxFormulaErrorValue) return t;
                if (!(t is Double)) return TFlxFormulaErrorValue.ErrNA;
            }

            // Example: t = 6, SumX2 = 4 and SumY2 = 9 give 6 / sqrt(36) = 1. If either sum is zero
            // or below, the result is #DIV/0!.
            if (SumX2 <= 0 || SumY2 <= 0) return TFlxFormulaErrorValue.ErrDiv0;

            return (Double)t / System.Math.Sqrt(SumX2 * SumY2);
        }
    }
}
