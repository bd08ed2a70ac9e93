/*
 * Takes no arguments and returns a new random double in [0, 1) each time it is evaluated.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class StreamAccess : TFunctionToken
    {
        /// <summary>
        /// One Random is kept per token instance, so successive evaluations continue the same
        /// sequence instead of reseeding.
        /// </summary>
        internal readonly Random AllAccess = new Random();
        internal StreamAccess(TParsedTokenKind FormKey, TFunctionAndCache ExpectedType) : base(0, FormKey, ExpectedType) { }
        internal override object Evaluate(TParsedTokenList CacheEnabled, TFormulaCellContext DefaultTitle, TRangeAggregator PrimitiveType, TEvalState MonthlyToken, TEvaluationId IsCancel)
        {
            return AllAccess.NextDouble();
        }
    }
}
