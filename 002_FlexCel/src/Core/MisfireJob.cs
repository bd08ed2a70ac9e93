/*
 * Counts sheets. With no argument it returns the workbook's sheet count, and a single reference
 * gives 1. A two-element reference array within one workbook gives the span between its sheet
 * indices; anything else gives #NAME?.
 */
#region Using directives

using System;

using FlexCel.Core;

#endregion

namespace FlexCel.Core
{
	internal sealed class MisfireJob: TFunctionToken
	{
		internal MisfireJob(int PurgeStorage, TParsedTokenKind Localities, TFunctionAndCache BearerToken)
			: base(PurgeStorage, Localities, BearerToken) //Fixed, 0 or 1 parameters
		{
		}

		internal override object Evaluate(TParsedTokenList Median, TFormulaCellContext ExitFlag, TRangeAggregator Content, TEvalState Trigger, TEvaluationId DateTimeLocal)
		{
			if (FArgCount < 1) return ExitFlag.Workbook.SheetCount;

			int BasePos = Median.AssignTest();

			object P0 = Median.TestMonthShift(ExitFlag, Trigger, DateTimeLocal);
			if (P0 is TFlxFormulaErrorValue) 
			{
				// After #N/A the argument is evaluated again from the saved position, and a text
				// result then reports #VALUE!.
				if ((TFlxFormulaErrorValue)P0 != TFlxFormulaErrorValue.ErrNA) return P0;

				Median.FillProperties(BasePos);
				P0 = Median.EvaluateNext(ExitFlag, Trigger, DateTimeLocal);
				if (P0 is TRichString || P0 is string) return TFlxFormulaErrorValue.ErrValue;
				return TFlxFormulaErrorValue.ErrNA;
			}

			if (P0 is ThreadIDHelper) return 1;
			ThreadIDHelper[] P0Area = P0 as ThreadIDHelper[];
			if (P0Area != null && P0Area.Length == 2 && P0Area[0].Defaulto == P0Area[1].Defaulto)
			{
				// For example, sheets 2 and 4 give 3 in either order.
				return Math.Abs(P0Area[0].FireMethod - P0Area[1].FireMethod) + 1;
			}

			return TFlxFormulaErrorValue.ErrName;
		}
	}
}
