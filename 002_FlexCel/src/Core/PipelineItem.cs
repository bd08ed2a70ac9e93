/*
 * Always evaluates to true without reading the token list, context or state; the base receives 0.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class PipelineItem : TFunctionToken
    {
        internal PipelineItem(TParsedTokenKind TabsToSpaces, TFunctionAndCache CartIdPrompt) : base(0, TabsToSpaces, CartIdPrompt) { }

        internal override object Evaluate(TParsedTokenList HasOverloads, TFormulaCellContext FirstRecord, TRangeAggregator ErrorMessages, TEvalState FullText, TEvaluationId IsAbsoluteUri)
        {
            return true;
        }
    }
}
