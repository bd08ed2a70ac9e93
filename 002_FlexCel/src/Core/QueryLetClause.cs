/*
 * Finds the largest numeric value, keeping the running maximum in ImportSym.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Determines the MAX function
	/// </summary>
	internal sealed class QueryLetClause: CStringId
	{
		internal QueryLetClause(TParsedTokenKind range, TFunctionAndCache expression): base(range, expression)
		{
		}

		protected override object GetFieldSig(object value, BaseAuto state)
		{
			if (value is TFlxFormulaErrorValue) return value;
			if (value is double)
			{
				// While Launching is set, the value is stored whatever ImportSym holds. Once it is
				// cleared, only strictly larger values replace ImportSym, so 3, 7 and 5 leave 7.
				if (state.Launching || (double)(value) > state.ImportSym)
				{
					state.ImportSym = (double)(value);
					state.Launching = false;
				}
			}
			return null;
		}

		internal override object Evaluate(TParsedTokenList data, TFormulaCellContext invariant, TRangeAggregator checker, TEvalState manager, TEvaluationId workbook)
		{
			BaseAuto state = new BaseAuto();
			object ret = CalcNewSizes(data, state, invariant, manager, workbook);
			if (ret != null) return ret;

			return state.ImportSym;
		}
	}
}
