/*
 * Defines a function token whose evaluation ignores its arguments and reports ErrBlocked.
 */
using FlexCel.Core;


namespace FlexCel.Core
{
    internal sealed class CustomFrame : TFunctionToken
    {
        public CustomFrame(int aId, TParsedTokenKind aMain, TFunctionAndCache aGetFile)
            : base(aId, aMain, aGetFile)
        {
        }

        internal override object Evaluate(TParsedTokenList aFormulaConverter, TFormulaCellContext aCellAddress, TRangeAggregator aParser, TEvalState aFormulaPrinter, TEvaluationId aArguments)
        {
            // No argument is evaluated before this error is returned.
            return TFlxFormulaErrorValue.ErrBlocked;
        }

    }
}
