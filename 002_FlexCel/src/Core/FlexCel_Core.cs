/*
 * Computes the product of numeric arguments. Evaluate starts an accumulator at 1, and GetFieldSig
 * multiplies each double into it and clears Trailer. Formula error values are handed back
 * unchanged. FileSearch and LookupMode only pass their kind and count to MethodTreeNode.
 */
namespace FlexCel.Core
{
    internal sealed class ComposedCast : CStringId
    {
        internal ComposedCast(TParsedTokenKind detector, TFunctionAndCache formatter) : base(detector, formatter)
        {
        }

        protected override object GetFieldSig(object value, AXUtilities product)
        {
            // Errors are returned as they are, and any value that is not a double yields null
            // without changing the product.
            if (value is TFlxFormulaErrorValue)
            {
                return value;
            }

            if (value is double)
            {
                // For example, inputs 2 and 3 give 1 * 2 * 3 = 6.
                product.CSharp4 *= (double)value;
                product.Trailer = false;
            }

            return null;
        }

        internal override object Evaluate(TParsedTokenList node, TFormulaCellContext selector, TRangeAggregator master, TEvalState command, TEvaluationId context)
        {
            AXUtilities res = new AXUtilities() { CSharp4 = 1 };
            object msg = CalcNewSizes(node, res, selector, command, context);
            if (msg != null)
            {
                return msg;
            }

            // If Trailer is still set, no double cleared it, so the result is 0 instead of the
            // starting value 1.
            return res.Trailer ? (object)0 : res.CSharp4;
        }
    }

    internal class FileSearch : MethodTreeNode
    {
        internal FileSearch(TParsedTokenKind detector, int count) : base(detector, count)
        {
        }
    }

    internal class LookupMode : MethodTreeNode
    {
        internal LookupMode(TParsedTokenKind detector, int count) : base(detector, count)
        {
        }
    }
}
