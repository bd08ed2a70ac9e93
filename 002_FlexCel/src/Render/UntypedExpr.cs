/*
 * Pairs a GuidSerializer with an integer in two mutable fields that the constructor sets, and adds
 * no logic.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class UntypedExpr
    {
        internal GuidSerializer ConfirmMore;
        internal int Modifications;

        internal UntypedExpr(GuidSerializer aSerializer, int aValue)
        {
            ConfirmMore = aSerializer;
            Modifications = aValue;
        }
    }
}
