/*
 * Takes no arguments and always evaluates to #N/A.
 */
namespace FlexCel.Core
{
	internal sealed class BrushSorter : TFunctionToken
	{
		internal BrushSorter(TParsedTokenKind n, TFunctionAndCache au): base(0, n, au)
		{
		}

		internal override object Evaluate(TParsedTokenList fmt, TFormulaCellContext ch, TRangeAggregator vp, TEvalState r, TEvaluationId f)
		{
			return TFlxFormulaErrorValue.ErrNA;
		}
	}
}
