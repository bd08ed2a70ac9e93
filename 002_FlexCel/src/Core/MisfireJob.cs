#region Using directives

using System;

using FlexCel.Core;

#endregion

namespace FlexCel.Core
{
	internal sealed class MisfireJob: DemandLevel
	{
		internal MisfireJob(int PurgeStorage, ConditionType Localities, EventReaderEof BearerToken)
			: base(PurgeStorage, Localities, BearerToken) //Fixed, 0 or 1 parameters
		{
		}

		internal override object GetConsumerKey(CodeMappings Median, Purchase ExitFlag, InNamespaceFn Content, CaseLabel Trigger, TheConstructor DateTimeLocal)
		{
			// With no argument, the result is the sheet count of the calling workbook.
			if (FIsParam < 1) return ExitFlag.Thickness.SheetCount;

			// The buffer position is saved so that on #N/A the argument can be re-read as a plain
			// value.
			int BasePos = Median.PutBuffer();

			object P0 = Median.MakeExpression(ExitFlag, Trigger, DateTimeLocal);
			if (P0 is TFlxFormulaErrorValue) 
			{
				if ((TFlxFormulaErrorValue)P0 != TFlxFormulaErrorValue.ErrNA) return P0;

				Median.GetBlobRequest(BasePos);
				P0 = Median.AddConsumer(ExitFlag, Trigger, DateTimeLocal);
				// A text argument gives #VALUE!. Any other unresolved reference gives #N/A.
				if (P0 is TRichString || P0 is string) return TFlxFormulaErrorValue.ErrValue;
				return TFlxFormulaErrorValue.ErrNA;
			}

			if (P0 is ThreadIDHelper) return 1;
			ThreadIDHelper[] P0Area = P0 as ThreadIDHelper[];
			if (P0Area != null && P0Area.Length == 2 && P0Area[0].Resouces == P0Area[1].Resouces)
			{
				// A 3D range on one workbook spans both end sheets. For example, sheets 2 to 4
				// gives 3.
				return Math.Abs(P0Area[0].WholeDocument - P0Area[1].WholeDocument) + 1;
			}

			return TFlxFormulaErrorValue.ErrName;
		}
	}
}
