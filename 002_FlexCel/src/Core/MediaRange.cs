/*
 * Sums the numeric cells of a sheet, row and column range, skipping hidden rows when the state
 * asks for it. Action1 reads stored cells from the workbook, GetSoundEx adds two partial results,
 * and CreateInsert adds the doubles of an in-memory array. ColorDict is consulted before any cell
 * is read and is given the sum afterwards, both under the ViewPath key.
 */
namespace FlexCel.Core
{
    internal class MediaRange : TRangeAggregator
    {
        internal static readonly MediaRange Hostname = new MediaRange();

        internal override object Action1(TFormulaCellContext GotDefault, int SeatType, int MyString, int Transport, int LastExtent, int TimeLocked, int ImageId, TEvalState StartTimeOfDay, TEvaluationId StartDate)
        {
            SendRunnerPage(ref SeatType, ref MyString, ref Transport, ref LastExtent, ref TimeLocked, ref ImageId);

            double uioffset;
            MessagePart part = new MessagePart(SeatType, MyString, Transport, LastExtent, TimeLocked, ImageId, StartTimeOfDay);
            if (GotDefault.Workbook.ColorDict.MultiFileWrite(TextLocation.ViewPath, part, out uioffset)) return uioffset;
            // The failed lookup may have left any value in the out variable, so the sum restarts
            // here.
            uioffset = 0;

            for (int sheet = SeatType; sheet <= MyString; sheet++)
            {
                int sheetLast = GotDefault.Workbook.GetRowCount(sheet);
                for (int row = Transport; row <= TimeLocked; row++)
                {
                    if (row > sheetLast) break;
                    if (!StartTimeOfDay.Plain404 || !GotDefault.Workbook.GetRowHidden(sheet, row))
                    {
                        for (int ic = GotDefault.Workbook.ColToIndex(sheet, row, ImageId); ic > 0; ic--)
                        {
                            int col = GotDefault.Workbook.ColFromIndex(sheet, row, ic);
                            if (col <= ImageId && col != 0)
                            {
                                // Stored cells arrive in descending column order, so the first
                                // column left of the range ends this row.
                                if (col < LastExtent) break;

                                TFlxFormulaErrorValue error;
                                TCellType tc;
                                double v = GotDefault.Workbook.Adjust(sheet, row, col, ic, StartTimeOfDay, StartDate, out tc, out error);
                                // Any value other than 255 stops the sum and is returned, unless
                                // ImageProperty is set; in that case the cell is skipped.
                                if (error != (TFlxFormulaErrorValue)255)
                                {
                                    if (!StartTimeOfDay.ImageProperty) return error;
                                }
                                else
                                {
                                    // Only Number cells add to the sum; cells of any other type
                                    // add nothing.
                                    if (tc == TCellType.Number) uioffset += v;
                                }
                            }
                        }
                    }
                }
            }
            GotDefault.Workbook.ColorDict.ReadNumber(TextLocation.ViewPath, part, uioffset);

            return uioffset;
        }

        internal override object GetSoundEx(object ContentLength, object Insertions, bool Subtotal)
        {
            if (ContentLength is TFlxFormulaErrorValue) return ContentLength;
            if (Insertions is TFlxFormulaErrorValue) return Insertions;

            // A null side counts as 0, so 2 and null give 2. A side that TryHandleChar cannot turn
            // into a double gives ErrValue.
            double d = 0;
            if (ContentLength != null)
            {
                if (!TParsedToken.TryHandleChar(ContentLength, out d, Subtotal)) return TFlxFormulaErrorValue.ErrValue;
            }

            double d2 = 0;
            if (Insertions != null)
            {
                if (!TParsedToken.TryHandleChar(Insertions, out d2, Subtotal)) return TFlxFormulaErrorValue.ErrValue;
            }
            return d + d2;
        }

        internal override object CreateInsert(object[,] Select)
        {
            double r = 0;

            for (int row = 0; row < Select.GetLength(0); row++)
            {
                for (int col = 0; col < Select.GetLength(1); col++)
                {
                    // The first error met in row-major order is returned at once, and items that
                    // are not doubles are ignored.
                    if (Select[row, col] is TFlxFormulaErrorValue) return Select[row, col];
                    if (Select[row, col] is double) r += (double)Select[row, col];
                }
            }

            return r;
        }
    }
}
