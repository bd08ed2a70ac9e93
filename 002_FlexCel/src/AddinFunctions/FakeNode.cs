/*
 * Reads an optional day-count basis argument at index UseRegex. It returns an error value on
 * failure, or null on success with the basis placed in ControllerType.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal static class FakeNode
    {
        internal static object TestPushEach(ExcelFile Millis, object[] TheCookie, int UseRegex, out TDayCountBasis ControllerType)
        {
            unchecked
            {
                ControllerType = TDayCountBasis.UsPsa30_360;
                double tp = 0.0;
                // When the argument is absent, tp stays 0, which passes the range check and
                // becomes basis 0.
                if (TheCookie.Length > UseRegex)
                {
                    TFlxFormulaErrorValue err;
                    if (!TUserDefinedFunction.TryGetDouble(Millis, TheCookie[UseRegex], out tp, out err)) return err;
                    tp = Math.Floor(tp);
                }

                // Input is floored first, so 4.7 becomes 4 and is accepted. Both 5 and -0.5
                // (floored to -1) give ErrNum.
                if (tp < 0 || tp > 4) return TFlxFormulaErrorValue.ErrNum;
                ControllerType = (TDayCountBasis)(int)tp;
                return null;
            }
        }
    }

}
