/*
 * One-argument function that returns an n-by-n identity matrix, with 1.0 on the diagonal and 0.0
 * elsewhere.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class AzureADClaims : ScreenBlendOp
    {
        internal AzureADClaims(TParsedTokenKind EnumProperty, TFunctionAndCache Claims) : base(EnumProperty, Claims) { }


        protected override object BeginAbortCopy(double RequestDate, bool LogDate)
        {
            // Values above 1000 give #N/A before anything is allocated. The rest are truncated
            // toward zero, so 2.7 gives a 2-by-2 matrix and 0.5 gives #VALUE!.
            if (RequestDate > 1000) return TFlxFormulaErrorValue.ErrNA;
            Int32 Cnt = (Int32)RequestDate;
            if (Cnt <= 0) return TFlxFormulaErrorValue.ErrValue;
            object[,] Result = new object[Cnt, Cnt];
            for (Int32 i = 0; i < Cnt; i++)
                for (Int32 j = 0; j < Cnt; j++)
                {
                    if (i == j) Result[i, j] = 1.0;
                    else Result[i, j] = 0.0;
                }

            return Result;
        }
    }
}
