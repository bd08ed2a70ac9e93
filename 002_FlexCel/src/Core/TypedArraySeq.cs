/*
 * Product function. Child1 starts at 1, and Test3Keys multiplies in each number it receives,
 * returns error values as they are, and ignores other values.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class TypedArraySeq : NullIdentifier
    {
        internal TypedArraySeq(TParsedTokenKind ToolToolBar, TFunctionAndCache BodyEnd) : base(ToolToolBar, BodyEnd) { }


        protected override object Test3Keys(object Template, LocationRegion IsFire)
        {
            if (Template is TFlxFormulaErrorValue) return Template;
            if (Template is Double)
            {
                IsFire.Child1 *= (Double)Template;
                IsFire.NumExecutions = false;
            }

            return null;
        }


        internal override object Evaluate(TParsedTokenList Relations, TFormulaCellContext Writes, TRangeAggregator IsPInvokeImpl, TEvalState HeaderTemplate, TEvaluationId SetIsSpecified)
        {
            LocationRegion Child = new LocationRegion();
            Child.Child1 = 1;

            object t = CalcNewSizes(Relations, Child, Writes, HeaderTemplate, SetIsSpecified);
            if (t != null) return t;
            // Test3Keys clears NumExecutions when it receives a number, so a flag still set here
            // yields 0 rather than Child1. Example: the numbers 2 and 3 give 6.
            if (Child.NumExecutions) return 0;
            return Child.Child1;
        }
    }
}
