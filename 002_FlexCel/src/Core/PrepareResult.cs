/*
 * Sums numeric values: GetFieldSig returns error values as they come, adds each double to
 * ImportSym and ignores any other value.
 */
namespace FlexCel.Core
{
	internal sealed class PrepareResult: CStringId
	{
		internal PrepareResult(TParsedTokenKind range, TFunctionAndCache expression):base(range, expression)
		{
		}

		protected override object GetFieldSig(object value, BaseAuto state)
		{
			if (value is TFlxFormulaErrorValue) return value;
			if (value is double) state.ImportSym += (double)(value);
			return null;
		}

		internal override object Evaluate(TParsedTokenList data, TFormulaCellContext invariant, TRangeAggregator checker, TEvalState manager, TEvaluationId workbook)
		{
			BaseAuto state = new BaseAuto();
			object ret = CalcNewSizes(data, state, invariant, manager, workbook);
			// A non-null result from CalcNewSizes is returned instead of the sum.
			if (ret != null) return ret;

			return state.ImportSym;
		}
	}
}
