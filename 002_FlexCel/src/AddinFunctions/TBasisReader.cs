/*
 * Reads the optional day-count basis argument at basisIndex and turns it into a TDayCountBasis. A
 * missing argument means 0, and a numeric argument is floored and must lie from 0 to 4. The method
 * returns the conversion error or ErrNum on failure, and null on success.
 */
#pragma warning disable 1591

using System;
using System.Linq.Expressions;
using FlexCel.Core;

namespace FlexCel.AddinFunctions 
{
    internal static class TBasisReader
    {
        internal static object GetBasis(ExcelFile xls, object[] args, int basisIndex, out TDayCountBasis basis)
        {
            basis = TDayCountBasis.UsPsa30_360;

            double fBasis = 0;

            if (args.Length > basisIndex)
            {
                TFlxFormulaErrorValue err;
                if (!TUserDefinedFunction.TryGetDouble(xls, args[basisIndex], out fBasis, out err))
                    return err;

                // Flooring makes 1.9 select basis 1, while -0.5 floors to -1 and is rejected
                // below.
                fBasis = Math.Floor(fBasis);
            }

            if (fBasis < 0 || fBasis > 4)
                return TFlxFormulaErrorValue.ErrNum;

            basis = (TDayCountBasis)(int)fBasis;
            return null;
        }
    }
}
