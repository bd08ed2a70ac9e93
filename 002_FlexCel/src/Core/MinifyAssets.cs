/*
 * Evaluates by handing the token list, context and state to the inherited IntParse, with
 * Evaluator.ConverterType as the aggregator and false as the final flag; the base is built with 0,
 * true, false.
 */
namespace FlexCel.Core
{
    internal sealed class MinifyAssets : PropertyKey
    {
        internal MinifyAssets(int OnLabel, TParsedTokenKind LocalIndex, TFunctionAndCache WrappedProxy)
            : base(OnLabel, LocalIndex, WrappedProxy, 0, true, false)
        {
        }

        internal override object Evaluate(TParsedTokenList Lightness, TFormulaCellContext DefaultCreator, TRangeAggregator DateTimeUtc, TEvalState ModelResult, TEvaluationId StatusLine)
        {
            return IntParse(Lightness, DefaultCreator, Evaluator.ConverterType, ModelResult, StatusLine, false);
        }

    }
}
