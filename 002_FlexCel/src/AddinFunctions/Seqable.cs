/*
 * Reads an optional day-count basis argument from a function argument list and checks it.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal static class Seqable
    {
        /// <summary>
        /// Returns null on success, or the error value to give back. A missing argument counts as
        /// 0, and 2.7 floors to basis 2; anything outside 0..4 gives ErrNum.
        /// </summary>
        internal static object GetBasis(ExcelFile workbook, object[] args, int argIndex, out TDayCountBasis basis)
        {
            basis = TDayCountBasis.UsPsa30_360;
            double c = 0;
            if (args.Length > argIndex && !TUserDefinedFunction.TryGetDouble(workbook, args[argIndex], out c, out TFlxFormulaErrorValue errorValue)) return errorValue;
            c = Math.Floor(c);

            if (c < 0 || c > 4) return TFlxFormulaErrorValue.ErrNum;
            basis = (TDayCountBasis)c;
            return null;
        }
    }
}
