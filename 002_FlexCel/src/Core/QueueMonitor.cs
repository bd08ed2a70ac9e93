/*
 * Counts the rows in a single argument. For a reference, the count comes from the spread of its
 * two corners, and for an array it is the array's first dimension.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class QueueMonitor : TFunctionToken
    {
        internal QueueMonitor(TParsedTokenKind ResponseCodec, TFunctionAndCache DataSubtype): base(1, ResponseCodec, DataSubtype)
        {
        }

        internal override object Evaluate(TParsedTokenList UseV1MD5, TFormulaCellContext MatchCaseText, TRangeAggregator ImageName, TEvalState DeletedSize, TEvaluationId RequestedSeats)
        {
            TCellRef a1 = null;
            TCellRef a2 = null;
            object[,] ra = null;
            // The value 0xFF from Listen means success, and any other value is returned as the
            // error.
            var res = TParsedToken.Listen(UseV1MD5, MatchCaseText, DeletedSize, RequestedSeats, out a1, out a2, out ra, true);
            if (res != (TFlxFormulaErrorValue)0xFF) return res;

            if (a1 != null && a2 != null)
            {
                // Corners whose Defaulto objects differ by reference, or whose FireMethod values
                // differ, give #REF!.
                if (!ReferenceEquals(a1.Defaulto, a2.Defaulto) || a1.FireMethod != a2.FireMethod) return TFlxFormulaErrorValue.ErrRef;
                // GetterRole 3 and 7 give 1 + 4 = 5, and the order of the corners does not matter.
                return 1 + Math.Abs(a2.GetterRole - a1.GetterRole);
            }
            {
                if (ra == null) return TFlxFormulaErrorValue.ErrRef;
                return ra.GetLength(0); //Rows
            }

        }
    }
}
