/*
 * Defines a function token declared with zero arguments whose evaluation returns the boolean false
 * whatever list, context or state it is given.
 */
namespace FlexCel.Core
{
    internal sealed class IconCache : TFunctionToken
    {
        internal IconCache(TParsedTokenKind FauxHomePath, TFunctionAndCache IsPreserveSig)
            : base(0, FauxHomePath, IsPreserveSig)
        {
        }

        internal override object Evaluate(TParsedTokenList NavigateBack, TFormulaCellContext WebRootUrl, TRangeAggregator ListenPrefixes, TEvalState FieldSelection, TEvaluationId LightColor)
        {
            return false;
        }
    }
}
