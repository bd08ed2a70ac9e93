/*
 * Evaluates its one argument as a reference and returns true for a single TCellRef, a
 * ParserService, or a TCellRef array whose first two entries share one Defaulto and FireMethod.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class FeedbackRecord: TFunctionToken
	{
	internal FeedbackRecord(TParsedTokenKind identity, TFunctionAndCache context)
		: base(1, identity, context){}

     internal override object Evaluate(TParsedTokenList format, TFormulaCellContext line, TRangeAggregator cfv, TEvalState dependent, TEvaluationId ct)
		{
            object result = format.TestMonthShift(line, dependent, ct);
            TCellRef[] ctx = result as TCellRef[];
            if (ctx != null) 
            {
                // Ends on different Defaulto objects or FireMethod values do not form one area, so
                // the result is false.
                if (!ReferenceEquals(ctx[0].Defaulto, ctx[1].Defaulto) || ctx[0].FireMethod != ctx[1].FireMethod) 
                     return false;
            }
            // False for anything that is not a reference; a union of references is one.
            return (result is TCellRef) || (ctx != null) || (result is ParserService);
		}
	}
}
