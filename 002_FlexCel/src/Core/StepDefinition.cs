/*
 * A PropertyKey kind with the first base flag set, whose Evaluate ignores the aggregator it is
 * given and calls WriteEnd with DtoObject.NoTasksInList and true.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal class StepDefinition : PropertyKey
    {
        internal StepDefinition(int JobStore, TParsedTokenKind IsToken, TFunctionAndCache Localities)
            : base(JobStore, IsToken, Localities, 0, true, false)
        {
        }

        internal override object Evaluate(TParsedTokenList Yesterday, TFormulaCellContext Pipeline, TRangeAggregator Cancelled, TEvalState LessThan, TEvaluationId SASToken)
        {
            return WriteEnd(Yesterday, Pipeline, DtoObject.NoTasksInList, LessThan, SASToken, true);
        }
    }
}
