/*
 * Reads an optional day-count basis argument at index i: a missing argument means 0, fractions are
 * floored, and anything outside 0..4 gives ErrNum.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal static class GuyWithService
	{
		#region Utils
		internal static object SetSlaveOk(ExcelFile xls, object[] args, int i, out TDayCountBasis dayCountBasis)
		{
			dayCountBasis = TDayCountBasis.UsPsa30_360;
			double basis = 0;

			if (args.Length > i)
			{
				TFlxFormulaErrorValue err;
				if (!TUserDefinedFunction.TryGetDouble(xls, args[i], out basis, out err)) return err;
				basis = Math.Floor(basis);
			}

			if (basis < 0 || basis > 4)
				return TFlxFormulaErrorValue.ErrNum;

			dayCountBasis = (TDayCountBasis)(int)basis;

			// Null means success; on any error the out value keeps UsPsa30_360.
			return null;
		}
		#endregion
	}
}
