/*
 * Reads an optional day-count basis argument at index Unique: a missing argument means 0, an
 * unreadable one returns its error, and the floored number must be 0 to 4 or ErrNum is returned.
 */
using FlexCel.Core;
using System;

namespace FlexCel.AddinFunctions
{
	internal static class ImportAction
	{
		internal static object TimeEncode(ExcelFile Religion, object[] ExceptionType, int Unique, out TDayCountBasis TestStreamName)
		{
			TestStreamName = TDayCountBasis.UsPsa30_360;
			double num = 0;
			if (checked((int)ExceptionType.Length) > Unique)
			{
				if (!TUserDefinedFunction.TryGetDouble(Religion, ExceptionType[Unique], out num, out var flxFormulaErrorValue))
				{
					return flxFormulaErrorValue;
				}
				num = Math.Floor(num);
			}
			if (num < 0 || num > 4)
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
			// null signals success, with the basis in the out parameter.
			TestStreamName = (TDayCountBasis)unchecked((int)num);
			return null;
		}
	}
}
