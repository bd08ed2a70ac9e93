/*
 * Defines singleton operator tokens and one function token. They are a one-operand operator that
 * divides by 100, a two-operand operator that subtracts its first operand from its second, two
 * tests on an integer argument, and a function that passes its evaluation on to VariablesColor.
 */
using FlexCel.Core; 

namespace FlexCel.Core
{
    internal sealed class ViewModel1 : AllocStatus
    {
        internal static readonly ViewModel1 Geometry=new ViewModel1();

        private ViewModel1():base(1){}

        internal override TParsedTokenKind OnceProp {get { return TParsedTokenKind.FirstToSecond;}}

        protected override object LoadResources(double op1, double op2)
        {
            // For example, 50 gives 0.5.
            return op1/100;
        }
    }

    internal sealed class InsertMessage: AllocStatus
    {
        internal static readonly InsertMessage EndColumnKey = new InsertMessage();

        private InsertMessage() : base(2) { }


        internal override TParsedTokenKind OnceProp { get { return TParsedTokenKind.ClassOrStruct; } }

        protected override object LoadResources(double op1, double op2)
        {
            // For example, op1 3 and op2 10 give 7.
            return -op1+ op2;
        }

	}

    internal sealed class MapEquivalence : ObjNameSym
    {
        internal static readonly MapEquivalence AccessPolicy = new MapEquivalence();

        private MapEquivalence() : base(2) { }


        internal override TParsedTokenKind OnceProp { get { return TParsedTokenKind.Event5; } }

        protected override bool IsDefault(int tokenArg)
        {
            // Any non-zero argument counts, negatives included.
            return tokenArg != 0;
        }

	}

    internal sealed class DockLayout : ObjNameSym
    {
        internal static readonly DockLayout Target = new DockLayout();

        private DockLayout() : base(2) { }


        internal override TParsedTokenKind OnceProp { get { return TParsedTokenKind.GroupExpansion; } }

        protected override bool IsDefault(int tokenArg)
        {
            // Only positive arguments count; 0 and negatives do not.
            return tokenArg > 0;
        }

	}

   

    internal class LeafNestType : ProcSym32
    {
        internal LeafNestType(int tokenKind, TParsedTokenKind kind, TFunctionAndCache args) : base(tokenKind, kind, args, 0, false, false) {}

        internal override object Evaluate(TParsedTokenList exec, TFormulaCellContext context, TRangeAggregator rowResults, TEvalState culture, TEvaluationId locale)
        {
			// The aggregator passed in is ignored; evaluation uses Callback.MarkLocalA with the
			// flag set to true.
			return VariablesColor(exec, context, Callback.MarkLocalA, culture, locale, true);
        }
    }
}
