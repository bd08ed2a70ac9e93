namespace FlexCel.Core
{
	/// <summary>
	/// Determines the PRODUCT function
	/// </summary>
	internal sealed class GdkExtensions: CStringId
	{
		internal GdkExtensions(TParsedTokenKind range, TFunctionAndCache expression): base(range, expression)
		{
		}

		protected override object GetFieldSig(object value, BaseAuto state)
		{
			if (value is TFlxFormulaErrorValue) return value;

			if (value is double)
			{
				state.ImportSym *= (double)(value);
				// Clearing Launching records that at least one number was multiplied in.
				state.Launching = false;
			}
			return null;
		}

		internal override object Evaluate(TParsedTokenList data, TFormulaCellContext invariant, TRangeAggregator checker, TEvalState manager, TEvaluationId workbook)
		{
			BaseAuto state = new BaseAuto();
			state.ImportSym = 1; //This is needed so we don't need to add checks on every value.
			object ret = CalcNewSizes(data, state, invariant, manager, workbook);
			if (ret != null) return ret;

			// With no numbers the result is 0, not the seed of 1; for example, 2, 3 and 4 give
			// 1*2*3*4 = 24.
			if (state.Launching) return 0;
			return state.ImportSym;
		}
	}
}
