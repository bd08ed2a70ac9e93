/*
 * Averages numeric values: GetFieldSig adds each double to a sum and a count held in one BaseAuto,
 * and Evaluate divides them. For example, 2, 4 and 9 give 15 / 3 = 5.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Determines the AVERAGE function
	/// </summary>
	internal sealed class DotChildA: CStringId
	{
		internal DotChildA(TParsedTokenKind range, TFunctionAndCache expression): base(range, expression)
		{
		}

		protected override object GetFieldSig(object value, BaseAuto state)
		{
			if (value is TFlxFormulaErrorValue) return value;

			if (value is double)
			{
				// Checked, so an overflowing count throws instead of wrapping.
				state.SpecialName = checked(state.SpecialName + 1);
				state.ImportSym += (double)(value);
			}
			return null;
		}

		internal override object Evaluate(TParsedTokenList data, TFormulaCellContext invariant, TRangeAggregator checker, TEvalState manager, TEvaluationId workbook)
		{
			BaseAuto state = new BaseAuto();
			object ret = CalcNewSizes(data, state, invariant, manager, workbook);
			if (ret != null) return ret;

			// With no doubles counted, this returns a division-by-zero error instead of dividing.
			if (state.SpecialName == 0) return TFlxFormulaErrorValue.ErrDiv0;

			return state.ImportSym / state.SpecialName;
		}
	}
}
