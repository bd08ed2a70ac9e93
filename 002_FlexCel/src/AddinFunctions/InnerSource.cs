/*
 * Reads the optional day-count basis at index: a missing argument means 0, and a present one is
 * floored, so 2.7 gives basis 2. Returns null on success, else the error to report, #NUM! for
 * anything outside 0 to 4.
 */
using System;
using FlexCel.Core;

using BindingFlags = System.Reflection.BindingFlags;
using System.Xml.Serialization;

namespace FlexCel.AddinFunctions
{
		internal static class InnerSource
		{
			internal static object AssertDynamic(ExcelFile xls, object[] args, int index, out TDayCountBasis basis)
			{
				basis = TDayCountBasis.UsPsa30_360;

				double value = 0;
				if (args.Length > index)
				{
					TFlxFormulaErrorValue FormulaErrorValue;
					if (!TUserDefinedFunction.TryGetDouble(xls, args[index], out value, out FormulaErrorValue))
						return FormulaErrorValue;
					value = Math.Floor(value);
				}
				if (value < 0 || value > 4) 
					return TFlxFormulaErrorValue.ErrNum;

				basis = (TDayCountBasis)(int)value;
				return null;
			}
		}
}
