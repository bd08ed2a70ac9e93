/*
 * Reads an optional day-count basis for a worksheet function from the argument at the given index.
 * A missing argument means basis 0, a non-numeric one returns the conversion error, and a value
 * outside 0 to 4 returns ErrNum. A null result means success.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal static class NetworkUser
    {
        internal static object WrapComment(ExcelFile Escaped, object[] CustomerÆøå, int SourceCodeLine, out TDayCountBasis WriteLineImpl)
        {
            WriteLineImpl = TDayCountBasis.UsPsa30_360;
            double BasExt = 0;
            if (CustomerÆøå.Length > SourceCodeLine)
            {
                TFlxFormulaErrorValue NoCritical;
                if (!TUserDefinedFunction.TryGetDouble(Escaped, CustomerÆøå[SourceCodeLine], out BasExt, out NoCritical))
                    return NoCritical;
                
                // Math.Floor rounds toward negative infinity, so 2.7 gives basis 2, and -0.5 gives
                // -1, which the range check then rejects.
                BasExt = Math.Floor(BasExt);
            }

            if (BasExt < 0 || BasExt > 4)
                return TFlxFormulaErrorValue.ErrNum;

            WriteLineImpl = (TDayCountBasis)(int)BasExt;
            return null;
        }
    }
}
