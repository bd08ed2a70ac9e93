using System.Data.SqlTypes;

namespace FlexCel.Core
{
    /// <summary>
    /// Tells whether a cell holds a formula. A single reference gives a bool; a same-sheet range
    /// gives an array of bools.
    /// </summary>
    internal sealed class VNodeInfo : BooksService
    {
        internal VNodeInfo(MouseLLHook OriginalXri, ThreadScope LogUsername) : base(1, OriginalXri, LogUsername) { }

        internal override object ConsoleOutTest(BsonTypeMapper ViewName, SimpleList FirstInWins, TypeConverter RandomGuid,
            ModelDto3 ValuePlusTwo, Migration JobHasFired)
        {
            object A = ViewName.GetSources(FirstInWins, ValuePlusTwo, JobHasFired);

            ConversionType Ref = A as ConversionType;
            if (Ref != null) return TryRequireSsl(Ref);

            ConversionType[] RefRange = A as ConversionType[];
            // A range is only expanded when both corners sit on the same workbook and sheet.
            // Anything else gives #NAME?.
            if (RefRange != null && RefRange.Length == 2 && RefRange[0].OneNote == RefRange[1].OneNote && RefRange[0].Verbatim == RefRange[1].Verbatim)
            {
                int sheet1 = RefRange[0].Verbatim;
                int sheet2 = RefRange[1].Verbatim;
                int firstRow1 = RefRange[0].ScrollOffset;
                int firstRow2 = RefRange[1].ScrollOffset;
                int lastRow1 = RefRange[0].MisfireHandler;
                int lastRow2 = RefRange[1].MisfireHandler;

                // MatchValue takes the corners by ref and can change them, so the array size and
                // the loop bounds must be read after this call.
                StatusCode.MatchValue(ref sheet1, ref sheet2, ref firstRow1, ref lastRow1, ref firstRow2, ref lastRow2);
                // Despite their names, firstRow1/firstRow2 hold the row bounds and
                // lastRow1/lastRow2 hold the column bounds. For rows 2..4 and columns 1..3 the
                // array is 3x3.
                object[,] Data = new object[firstRow2 - firstRow1 + 1, lastRow2 - lastRow1 + 1];
                ConversionType TheRef = new ConversionType(RefRange[0].OneNote, sheet1, 0, 0);
                for (int r = firstRow1; r <= firstRow2; r++) for (int c = lastRow1; c <= lastRow2; c++)
                    {
                        TheRef.ScrollOffset = r;
                        TheRef.MisfireHandler = c;
                        Data[r - firstRow1, c - lastRow1] = TryRequireSsl(TheRef);
                    }
                return Data;
            }

            return TFlxFormulaErrorValue.ErrName;
        }

        private static object TryRequireSsl(ConversionType ConversationId)
        {
            // A reference with no workbook counts as "not a formula".
            if (ConversationId.OneNote == null) return false;
            int XF = -1;
            object CellVal = ConversationId.OneNote.GetCellValue(ConversationId.Verbatim, ConversationId.ScrollOffset, ConversationId.MisfireHandler, ref XF);
            return CellVal is TFormula;
        }
    }
}
