/*
 * Reports whether cells hold formulas. A single-cell reference gives one boolean, and a range on
 * one sheet gives an array of booleans with one entry per cell. Anything else, including ranges
 * that span sheets or workbooks, gives #NAME?.
 */
using System.Data.SqlTypes;

namespace FlexCel.Core
{
    internal sealed class VNodeInfo : TFunctionToken
    {
        internal VNodeInfo(TParsedTokenKind OriginalXri, TFunctionAndCache LogUsername) : base(1, OriginalXri, LogUsername) { }

        internal override object Evaluate(TParsedTokenList ViewName, TFormulaCellContext FirstInWins, TRangeAggregator RandomGuid,
            TEvalState ValuePlusTwo, TEvaluationId JobHasFired)
        {
            object A = ViewName.TestMonthShift(FirstInWins, ValuePlusTwo, JobHasFired);

            TCellRef Ref = A as TCellRef;
            if (Ref != null) return TryRequireSsl(Ref);

            TCellRef[] RefRange = A as TCellRef[];
            if (RefRange != null && RefRange.Length == 2 && RefRange[0].Defaulto == RefRange[1].Defaulto && RefRange[0].FireMethod == RefRange[1].FireMethod)
            {
                int sheet1 = RefRange[0].FireMethod;
                int sheet2 = RefRange[1].FireMethod;
                int firstRow1 = RefRange[0].GetterRole;
                int firstRow2 = RefRange[1].GetterRole;
                int lastRow1 = RefRange[0].Scrollable;
                int lastRow2 = RefRange[1].Scrollable;

                // SendRunnerPage receives the sheet, row and column values of both corners. The
                // array size and loops below rely on the first corner's row and column (firstRow1,
                // lastRow1) not exceeding the second's after this call. For example, B2:C4 gives a
                // 3x2 array.
                TParsedToken.SendRunnerPage(ref sheet1, ref sheet2, ref firstRow1, ref lastRow1, ref firstRow2, ref lastRow2);
                object[,] Data = new object[firstRow2 - firstRow1 + 1, lastRow2 - lastRow1 + 1];
                // One TCellRef is reused: its row and column are set for each cell before the
                // check, and TryRequireSsl only reads its fields.
                TCellRef TheRef = new TCellRef(RefRange[0].Defaulto, sheet1, 0, 0);
                for (int r = firstRow1; r <= firstRow2; r++) for (int c = lastRow1; c <= lastRow2; c++)
                    {
                        TheRef.GetterRole = r;
                        TheRef.Scrollable = c;
                        Data[r - firstRow1, c - lastRow1] = TryRequireSsl(TheRef);
                    }
                return Data;
            }

            return TFlxFormulaErrorValue.ErrName;
        }

        private static object TryRequireSsl(TCellRef ConversationId)
        {
            // A reference without a Defaulto gives false. Otherwise OnLoggedIn reads the cell
            // value, and the result is true only when that value is a TFormula.
            if (ConversationId.Defaulto == null) return false;
            int XF = -1;
            object CellVal = ConversationId.Defaulto.OnLoggedIn(ConversationId.FireMethod, ConversationId.GetterRole, ConversationId.Scrollable, ref XF);
            return CellVal is TFormula;
        }
    }
}
