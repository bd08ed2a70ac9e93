/*
 * Counts sheets. With no argument it gives the workbook's sheet count, and a single reference
 * counts as 1. A two-corner reference within one workbook spans both sheets inclusive, so sheets 2
 * and 4 give 3. Other values give #NAME?.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class BusRun : TFunctionToken
	{
		internal BusRun(int n, TParsedTokenKind m, TFunctionAndCache au): base(n, m, au)
		{
		}

		internal override object Evaluate(TParsedTokenList fmt, TFormulaCellContext ch, TRangeAggregator vp, TEvalState r, TEvaluationId f)
		{
			if (FArgCount < 1)
				return (double)ch.Workbook.SheetCount;

			int missingArgs = fmt.AssignTest();

			object a1 = fmt.TestMonthShift(ch, r, f);
            
            TCellRef addr1;
			if ((a1 is TFlxFormulaErrorValue))
			{
				if (((TFlxFormulaErrorValue)a1) != TFlxFormulaErrorValue.ErrNA)
					return a1;

				// The position is rewound so the failed reference argument can be re-read as a
				// value. Text then gives #VALUE! and anything else #N/A.
				fmt.FillProperties(missingArgs);
				a1 = fmt.EvaluateNext(ch, r, f);
				if (a1 is string || a1 is TRichString)		
                    return TFlxFormulaErrorValue.ErrValue;
                return TFlxFormulaErrorValue.ErrNA;
			}
			else if ((addr1 = a1 as TCellRef) != null)
				return 1d;
			else if (a1 is TCellRef[])
			{
				TCellRef[] addr12 = (TCellRef[])a1;
				if (addr12.Length == 2 && addr12[0].Defaulto == addr12[1].Defaulto)
					return (double)(Math.Abs(addr12[0].FireMethod - addr12[1].FireMethod) + 1);
			}
			return TFlxFormulaErrorValue.ErrName;
		}
	}
}
