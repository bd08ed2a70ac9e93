/*
 * Reads an optional day-count basis argument at the given index and floors it. It returns an Excel
 * error object on failure and null on success; an absent argument leaves the basis at US PSA
 * 30/360.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	static class FlushTimeMeter
	{
		internal static object RemoveSegment(ExcelFile CodeColumn, object[] BirthdayDT, int ResetPeriod, out TDayCountBasis CreateDirs)
		{
			CreateDirs = TDayCountBasis.UsPsa30_360;
			double val = 0;
			if (BirthdayDT.Length > ResetPeriod)
			{
				TFlxFormulaErrorValue err;
				if (!TUserDefinedFunction.TryGetDouble(CodeColumn, BirthdayDT[ResetPeriod], out val, out err)) return err;
				val = Math.Floor(val);
			}

			// Floored values 0 to 4 map straight onto the enum, so 2.7 becomes basis 2; anything
			// else is ErrNum.
			if (val< 0 || val > 4)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}

			CreateDirs = (TDayCountBasis)((int)val);
			return null;
		}
	}
}
