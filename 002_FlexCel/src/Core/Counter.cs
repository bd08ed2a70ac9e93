/*
 * Function token with no arguments that returns the double-precision value of pi, whatever context
 * or state it is given.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class Counter : TFunctionToken
    {
        internal Counter(TParsedTokenKind IsNull, TFunctionAndCache BirthMonth) : base(0, IsNull, BirthMonth) { }


        internal override object Evaluate(TParsedTokenList OnDeserialized, TFormulaCellContext MatchCase, TRangeAggregator EqualsKeyword, TEvalState ExpiresUtc, TEvaluationId HasSymbols)
        {
            return 3.141592653589793;
        }
    }
}
