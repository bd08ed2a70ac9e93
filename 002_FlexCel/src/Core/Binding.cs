/*
 * Computes the arithmetic mean of the numeric values it receives. Evaluate hands a fresh WebHost
 * to CalcNewSizes, and RegisterEffect keeps the running sum in Prepares3 and the count in
 * NextBehavior. When CalcNewSizes returns null, Evaluate divides sum by count.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class Binding: HtmlParser
    {
        internal Binding(TParsedTokenKind AFunc, TFunctionAndCache AScope): base(AFunc, AScope){}

        internal override object Evaluate(TParsedTokenList PersistentClass, TFormulaCellContext Parser, TRangeAggregator GameState, TEvalState BindingParser, TEvaluationId ToCell)
        {
            WebHost Param1 = new WebHost();
            object Result = CalcNewSizes(PersistentClass, Param1, Parser, BindingParser, ToCell);
            if (Result != null) return Result;

            // No numeric value was counted, so the division would be by zero and #DIV/0! is
            // returned instead.
            if (Param1.NextBehavior == 0) return TFlxFormulaErrorValue.ErrDiv0;
            // For example, values 2 and 4 give Prepares3 6 and NextBehavior 2, so the result is 3.
            return Param1.Prepares3 / Param1.NextBehavior;
        }

        protected override object RegisterEffect(object Val, WebHost State)
        {
            // An error value is handed back unchanged, and it becomes the result.
            if (Val is TFlxFormulaErrorValue) return Val;
            // Values that are neither errors nor doubles change neither the sum nor the count.
            if (Val is double)
            {
                State.NextBehavior++;
                State.Prepares3 += (double)Val;
            }

            return null;
        }
    }
}
