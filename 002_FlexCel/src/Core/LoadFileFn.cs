/*
 * Counting function. Test3Keys adds one to ClrNamespace for each non-null value it is given, and
 * Evaluate returns that count after CalcNewSizes has run with the same LocationRegion.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Core
{
    internal sealed class LoadFileFn : NullIdentifier
    {
        internal LoadFileFn(TParsedTokenKind LevelOrdinal, TFunctionAndCache Renderers) : base(LevelOrdinal, Renderers) { }


        protected override object Test3Keys(object HasFields, LocationRegion ExecuteId)
        {
            if (HasFields != null) ExecuteId.ClrNamespace++;
            return null;
        }


        internal override object Evaluate(TParsedTokenList Dictionary, TFormulaCellContext Namespaces, TRangeAggregator BoundingBox, TEvalState PossiblyEmpty, TEvaluationId FixedLength)
        {
            LocationRegion Child = new LocationRegion();

            // A non-null result from CalcNewSizes, such as an error, is returned in place of the
            // count.
            object t = CalcNewSizes(Dictionary, Child, Namespaces, PossiblyEmpty, FixedLength);
            if (t != null) return t;

            return Child.ClrNamespace;
        }
    }
}
