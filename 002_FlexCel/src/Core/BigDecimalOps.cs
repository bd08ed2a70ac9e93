/*
 * Returns a sheet index as a double. With no argument it is the formula's own sheet. A single
 * reference gives its sheet, and a two-corner reference within one workbook gives its first
 * corner's sheet. If reading a reference fails with #N/A, the argument is re-read as a sheet name.
 */
namespace FlexCel.Core
{
	internal sealed class BigDecimalOps : TFunctionToken
	{
		internal BigDecimalOps(int n, TParsedTokenKind m, TFunctionAndCache au): base(n, m, au)
		{
		}

		internal override object Evaluate(TParsedTokenList fmt, TFormulaCellContext ch, TRangeAggregator vp, TEvalState r, TEvaluationId f)
		{
			if (FArgCount < 1)
				return (double)ch.Sheet;  //worksheet where formula is.

			// The token position is saved so the same argument can be evaluated a second time as a
			// plain value.
			int missingArgs = fmt.AssignTest();

			object a1 = fmt.TestMonthShift(ch, r, f);
			TCellRef addr1;
			TCellRef[] addr12;
			if ((a1 is TFlxFormulaErrorValue))
			{
				if (((TFlxFormulaErrorValue)a1) != TFlxFormulaErrorValue.ErrNA)
					return a1;

				fmt.FillProperties(missingArgs);
				a1 = fmt.EvaluateNext(ch, r, f);


				string nm = ReactiveList.ValueToText(a1);
				// A lookup result of zero or less means no such sheet, which is reported as #N/A.
				int result = ch.Workbook.GetSheetIndex(nm, false);

				if (result <= 0)
					return TFlxFormulaErrorValue.ErrNA;
				return (double)result;

			}
			else if ((addr1 = a1 as TCellRef) != null)
				return (double)addr1.FireMethod;
			else if ((addr12 = a1 as TCellRef[]) != null && addr12.Length == 2 && addr12[0].Defaulto == addr12[1].Defaulto)
				return (double)addr12[0].FireMethod;
			else
				return TFlxFormulaErrorValue.ErrName;
		}
	}
}
