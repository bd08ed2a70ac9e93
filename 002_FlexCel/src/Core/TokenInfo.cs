namespace FlexCel.Core
{
    /// <summary>
    /// Formula function token that ignores its arguments and context and always returns pi as a
    /// double.
    /// </summary>
    internal sealed class TokenInfo: TFunctionToken
    {
        internal TokenInfo(TParsedTokenKind IsPublicAPI, TFunctionAndCache Confidence): base(0, IsPublicAPI, Confidence)
        {
        }

        internal override object Evaluate(TParsedTokenList BeginRegex, TFormulaCellContext AuthorAge, TRangeAggregator BasePath, TEvalState Bounds, TEvaluationId IsNestedPublic)
        {
            return 3.141592653589793;
        }
    }
}
