/*
 * Reads the optional argument at position basis as a number, floors it and maps 0 to 4 onto
 * TDayCountBasis, returning an error value on failure and null on success.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    /// <summary>
    /// Reads the day count basis argument of a function.
    /// </summary>
    internal static class Router3
    {
        internal static object CreateModel(ExcelFile xls, object[] argData, int basis, out TDayCountBasis fbasis)
        {
            fbasis = TDayCountBasis.UsPsa30_360;

            double dbasis = 0; //default.
            if (argData.Length > basis)
            {
                TFlxFormulaErrorValue error;
                if (!TUserDefinedFunction.TryGetDouble(xls, argData[basis], out dbasis, out error)) return error;
                dbasis = Math.Floor(dbasis);
            }

            // A missing argument stays 0; 4.9 floors to 4 and is accepted, while -0.5 floors to -1
            // and gives #NUM!.
            if (dbasis < 0 || dbasis > 4) return TFlxFormulaErrorValue.ErrNum;
            fbasis = (TDayCountBasis)(int)dbasis;
            return null;
        }
    }
}
