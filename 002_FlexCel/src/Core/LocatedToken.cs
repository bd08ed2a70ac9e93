/*
 * Always evaluates to false without reading the token list, context or state; the base receives 0.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class LocatedToken : TFunctionToken
    {
        internal LocatedToken(TParsedTokenKind LastEventId, TFunctionAndCache AcceptCharset) : base(0,LastEventId, AcceptCharset) { }

        internal override object Evaluate(TParsedTokenList GotoToken, TFormulaCellContext OhlohProject, TRangeAggregator LastLine, TEvalState Mention, TEvaluationId WithHeader)
        {
            return false;
        }
    }
}
