/*
 * A function token that takes no arguments and, whatever its context, evaluates to the Boolean
 * false.
 */
namespace FlexCel.Core
{
	internal sealed class GetState : TFunctionToken
	{
		internal GetState(TParsedTokenKind Insertions, TFunctionAndCache DelaySign): base(0, Insertions, DelaySign)
		{
		}

		internal override object Evaluate(TParsedTokenList Failed, TFormulaCellContext LowerDashes, TRangeAggregator Chrome, TEvalState Quantity, TEvaluationId DownloadPath)
		{
			return false;
		}
	}
}
