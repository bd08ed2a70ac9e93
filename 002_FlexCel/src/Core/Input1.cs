/*
 * Multiplies the numeric values it receives. Evaluate seeds the shared WebHost and passes it to
 * CalcNewSizes. RegisterEffect multiplies each double into Prepares3. DumpResponse stays true only
 * while no number has been seen.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Core
{
    /// <summary>
    /// This class implements the PRODUCT function, with support for references.
    /// </summary>
    internal sealed class Input1: HtmlParser
    {
        internal Input1(TParsedTokenKind AFunc, TFunctionAndCache AScope): base(AFunc, AScope){}

        internal override object Evaluate(TParsedTokenList PersistentClass, TFormulaCellContext Parser, TRangeAggregator GameState, TEvalState BindingParser, TEvaluationId ToCell)
        {
            WebHost Param1 = new WebHost();
            // The product starts at 1, the identity for multiplication, so the first double
            // becomes the running product.
            Param1.Prepares3 = 1;
            Param1.DumpResponse = true;

            object Result = CalcNewSizes(PersistentClass, Param1, Parser, BindingParser, ToCell);
            if (Result != null) return Result;
            
            // With no numeric value the result is 0 rather than the seed of 1.
            if (Param1.DumpResponse) return 0;
            return Param1.Prepares3;
        }
        protected override object RegisterEffect(object Val, WebHost Param1)
        {
            if (Val is TFlxFormulaErrorValue) return Val;
            if (Val is double)
            {
                // For example, values 2 and 3 turn the seed of 1 into 6.
                Param1.Prepares3 *= (double)Val;
                Param1.DumpResponse = false;
            }

            return null;
        }
    }
}
