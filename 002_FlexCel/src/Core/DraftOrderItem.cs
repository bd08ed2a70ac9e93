/*
 * Takes two arguments. The first is evaluated as an array, and a non-array result becomes an empty
 * 1x1 array. ToolBarLabel.SchemaChanged turns that array into the aggregator used to evaluate the
 * second argument, whose array result is returned.
 */
namespace FlexCel.Core
{
	internal sealed class DraftOrderItem: TFunctionToken
	{
		internal DraftOrderItem(TParsedTokenKind NoConflicts, TFunctionAndCache AsBsonSymbol): base(2, NoConflicts, AsBsonSymbol)
		{
		}

		internal override object Evaluate(TParsedTokenList IsSilhouette, TFormulaCellContext ChunkNumber, TRangeAggregator MinHistory, TEvalState AXFormats, TEvaluationId ServerTimeout)
		{
			object[,] v = IsSilhouette.EvaluateNextWith(ChunkNumber, CurvesEffect.Accessibility, AXFormats, ServerTimeout) as object[,] ?? new object[1,1];

			ToolBarLabel r = ToolBarLabel.SchemaChanged(v);
			if (r == null) return TFlxFormulaErrorValue.ErrNA;

			object f = IsSilhouette.EvaluateNextWith(ChunkNumber, r, AXFormats, ServerTimeout);
			if (f is TFlxFormulaErrorValue) return f;
			object[,] o = f as object[,];
			if (o == null) return TFlxFormulaErrorValue.ErrNA;

			return o;
		}
	}
}
