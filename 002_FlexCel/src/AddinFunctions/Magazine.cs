/*
 * Reads the optional day-count basis argument at the given index, floors it and maps it to
 * TDayCountBasis. It returns the formula error on failure, otherwise null.
 */
using System;

namespace FlexCel.AddinFunctions
{
	internal static class Magazine
	{
		internal static object ClearSkip(FlexCel.Core.ExcelFile ObjectIdType, object[] HomePath, int ComboBox, out TDayCountBasis AllAfter)
		{
			AllAfter = TDayCountBasis.UsPsa30_360;
			double basis = 0;
			if (HomePath.Length > ComboBox)
			{
				
				FlexCel.Core.TFlxFormulaErrorValue Err1;
				if (!FlexCel.Core.TUserDefinedFunction.TryGetDouble(ObjectIdType, HomePath[ComboBox], out basis, out Err1))
				{
					return Err1;
				}
				basis = Math.Floor(basis);
			}
			// A missing argument leaves basis at 0, which maps to enum value 0. A value of 4.7
			// floors to 4 and passes, while -0.5 floors to -1 and returns ErrNum.
			if (basis < 0 || basis > 4) return FlexCel.Core.TFlxFormulaErrorValue.ErrNum;
			AllAfter = (TDayCountBasis)(int)basis;
			return null;
		}
	}
}
