/*
 * Reads an optional day-count basis from argument slot VarCallsites and defaults to UsPsa30_360
 * when that slot is absent. It returns null on success, or the formula error to hand back.
 */
using FlexCel.Core;
using System;

namespace FlexCel.AddinFunctions
{
    internal static class CorTokenType
    {
        internal static object ForOpenType(ExcelFile DeltaSinceLast, object[] PreRequest, int VarCallsites, out TDayCountBasis CrossStreet)
        {
            CrossStreet = TDayCountBasis.UsPsa30_360;
            double AbsPath = 0;
            if (PreRequest.Length > VarCallsites && !TUserDefinedFunction.TryGetDouble(DeltaSinceLast, PreRequest[VarCallsites], out AbsPath, out TFlxFormulaErrorValue Autodetected)) return Autodetected;
            // Fractions are truncated, so 2.7 selects basis 2; anything outside 0 to 4 after
            // flooring, such as 5 or -0.5, gives #NUM.
            AbsPath = Math.Floor(AbsPath);
            if (AbsPath < 0 || AbsPath > 4) return TFlxFormulaErrorValue.ErrNum;

            CrossStreet = (TDayCountBasis)(int)AbsPath;
            return null;
        }
    }
}
