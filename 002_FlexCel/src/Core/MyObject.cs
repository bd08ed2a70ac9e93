/*
 * A function token declared with zero arguments. Its evaluation reads nothing from the token list
 * and always returns #N/A.
 */
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    internal sealed class MyObject : TFunctionToken
    {
        internal MyObject(TParsedTokenKind InMainThread, TFunctionAndCache IsCSSHack) : base(0, InMainThread, IsCSSHack) { }

        internal override object Evaluate(TParsedTokenList HasBeenSet, TFormulaCellContext CreateStream, TRangeAggregator CommandSuffix, 
            TEvalState SelectedFolder, TEvaluationId Value2fff)
        {
            return TFlxFormulaErrorValue.ErrNA;
        }
    }
}
