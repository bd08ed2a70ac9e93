/*
 * Reads the optional day-count basis argument at position pos, floors it and accepts only 0 to 4;
 * a conversion error is passed back as is, anything out of range gives #NUM, and null means the
 * out parameter holds the basis.
 */
using System;

using FlexCel.Core;

namespace FlexCel.AddinFunctions;

internal static class AnchorSegment
{
	internal static object? ClassStart(ExcelFile xls, object[] args, int pos, out TDayCountBasis daycountBasis)
    {
        daycountBasis = TDayCountBasis.UsPsa30_360;
        double totalSeconds = 0;
		if (args.Length > pos)
		{
			if (!TUserDefinedFunction.TryGetDouble(xls, args[pos], out totalSeconds, out TFlxFormulaErrorValue error2))
			{
				return error2;
			}
			// Flooring happens before the range check, so 4.9 becomes 4 and is accepted, while
			// -0.5 becomes -1 and is rejected.
			totalSeconds = Math.Floor(totalSeconds);
		}
		if (totalSeconds < 0 || totalSeconds > 4)
		{
			return TFlxFormulaErrorValue.ErrNum;
		}
		daycountBasis = (TDayCountBasis)(int)totalSeconds;
		return null;
	}
}
