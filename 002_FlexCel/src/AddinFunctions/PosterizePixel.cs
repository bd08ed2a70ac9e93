/*
 * Reads an optional day-count basis at the given parameter index, defaulting to UsPsa30_360. A
 * non-number returns its error, a value outside 0 to 4 after flooring returns ErrNum, and success
 * returns null.
 */
namespace FlexCel.AddinFunctions
{
    using System;
    using FlexCel.Core;
   
    internal static class PosterizePixel
    {
        internal static Object WriteMeta(ExcelFile xls, object[] parameters, int index, out TDayCountBasis basis)
        {
            basis = TDayCountBasis.UsPsa30_360;
            double v = 0;

            if (parameters.Length > index)
            {
                TFlxFormulaErrorValue err;
                if (!TUserDefinedFunction.TryGetDouble(xls, parameters[index], out v, out err)) return err;
                // Flooring makes 3.7 mean 3, while -0.5 floors to -1 and is rejected below.
                v = Math.Floor(v);
            }

            if (v < 0 || v > 4) return TFlxFormulaErrorValue.ErrNum;

            basis = (TDayCountBasis)(int)v;
            return null;
        }
    }
}
