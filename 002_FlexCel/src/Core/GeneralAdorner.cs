/*
 * Formula function node that delegates to the base WriteEnd helper with Evaluator.CenterThumb and
 * false as the final flag, and does not use the aggregator passed in.
 */
namespace FlexCel.Core
{
	#region Conditional
	internal sealed class GeneralAdorner : PropertyKey
	{
		internal GeneralAdorner(int a, TParsedTokenKind b, TFunctionAndCache c):
			base(a, b, c, 0, true, false)
		{
		}

		internal override object Evaluate(TParsedTokenList rdLink, TFormulaCellContext RequestEventStreamId, TRangeAggregator AngularJs, TEvalState DontNotify, TEvaluationId JFieldType)
		{
			return WriteEnd(rdLink, RequestEventStreamId, Evaluator.CenterThumb, DontNotify, JFieldType, false);
		}
	}
	#endregion
}
