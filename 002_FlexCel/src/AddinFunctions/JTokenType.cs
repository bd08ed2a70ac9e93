/*
 * Reads the optional day-count basis argument at position iAddin. The value is floored and
 * defaults to 0 when absent, and values outside 0..4 give #NUM.
 */
using System;

using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal static class JTokenType
	{
		#region Parsing
		internal static object GetDefinition(ExcelFile s, object[] argumentList, int iAddin, out TDayCountBasis basis)
		{
			basis = TDayCountBasis.UsPsa30_360;

			double basisDoubleValue = 0;
			if (argumentList.Length > iAddin)
			{
				TFlxFormulaErrorValue err;
				if (!TUserDefinedFunction.TryGetDouble(s, argumentList[iAddin], out basisDoubleValue, out err)) return err;
				basisDoubleValue = Math.Floor(basisDoubleValue);
			}

			if (basisDoubleValue < 0 || basisDoubleValue > 4) return TFlxFormulaErrorValue.ErrNum;
			basis = (TDayCountBasis)(int)basisDoubleValue;
			// Null means success; otherwise the returned object is the error. For example, 2.7
			// becomes basis 2.
			return null;
		}
		#endregion
	}
}
