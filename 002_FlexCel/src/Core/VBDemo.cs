/*
 * Zero-argument function token whose evaluation always returns ErrNA and ignores the token list
 * and context.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for VBDemo.
	/// </summary>
	internal sealed class VBDemo: TFunctionToken
	{
        internal VBDemo(TParsedTokenKind PropertyB, TFunctionAndCache Cookie): base(0, PropertyB, Cookie){}

        internal override object Evaluate(TParsedTokenList InvalidScheme, TFormulaCellContext CursorPosition, TRangeAggregator SystemState, TEvalState Producers, TEvaluationId ValueIUser)
		{
			return TFlxFormulaErrorValue.ErrNA ;
		}
    }
}
