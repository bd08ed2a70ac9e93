/*
 * Counts cells in a range that spans sheets, rows and columns. With the flag false it counts cells
 * whose type is not Empty; with it true it counts blanks. Action1 walks the stored workbook cells,
 * GetSoundEx merges two partial CorDebugClass results, and CreateInsert applies the same rule to
 * an in-memory array. Action1 checks ColorDict under the operation and range key first, and passes
 * its own result to ColorDict under that key at the end.
 */
using System;

namespace FlexCel.Core
{
    internal class DynamicErasure : TRangeAggregator
    {
        internal static readonly DynamicErasure ForwardReader = new DynamicErasure(false);
        internal static readonly DynamicErasure AttemptTwice = new DynamicErasure(true);
        private readonly bool RUNNING;

        internal DynamicErasure(bool IsInteger)
        {
            RUNNING = IsInteger;
        }

        internal override object Action1(TFormulaCellContext Append, int IsHoisted, int TypeMaps, int LocalVariable, int Yellow, int IsHideBySig, int BookPrice, TEvalState IsUnreachable, TEvaluationId AccelGroup)
        {
            SendRunnerPage(ref IsHoisted, ref TypeMaps, ref LocalVariable, ref Yellow, ref IsHideBySig, ref BookPrice);

            CorDebugClass error = null;
            MessagePart part = new MessagePart(IsHoisted, TypeMaps, LocalVariable, Yellow, IsHideBySig, BookPrice, IsUnreachable);
            LinearStraight op = RUNNING ? LinearStraight.Count : LinearStraight.CountBlank;
            // When ColorDict reports a value for this operation and range, that value is returned
            // and no cells are read.
            if (Append.Workbook.ColorDict.GetTextArea(op, part, out error)) return error;

            CorDebugClass cd;
            long blankCount = 0;
            long rangeCount = 0;
            for (int sheet = IsHoisted; sheet <= TypeMaps; sheet++)
            {
                int sheetLast = Append.Workbook.GetRowCount(sheet);
                for (int row = LocalVariable; row <= IsHideBySig; row++)
                {
                    if (row > sheetLast) break;
                    if (!IsUnreachable.Plain404 || !Append.Workbook.GetRowHidden(sheet, row))
                    {
                        // Stored cells come from right to left, so columns descend and the first
                        // column left of the range ends the row.
                        for (int ic = Append.Workbook.ColToIndex(sheet, row, BookPrice); ic > 0; ic--)
                        {
                            int col = Append.Workbook.ColFromIndex(sheet, row, ic);
                            if (col <= BookPrice && col != 0)
                            {
                                if (col < Yellow) break;
                                rangeCount++;

                                TFlxFormulaErrorValue error0;
                                TCellType tc;
                                double v = Append.Workbook.Adjust(sheet, row, col, ic, IsUnreachable, AccelGroup, out tc, out error0);
                                // A cell is judged when Adjust reports 255, or always when
                                // ImageProperty is off. With StateDef set, such a cell ends the
                                // whole count with ErrNA.
                                if (error0 == (TFlxFormulaErrorValue)255 || !IsUnreachable.ImageProperty)
                                {
                                    if (IsUnreachable.StateDef) return TFlxFormulaErrorValue.ErrNA;
                                    // When RUNNING is true, Empty cells and String cells whose
                                    // value reads 0 count as blank. Otherwise any non-Empty cell
                                    // counts.
                                    if (RUNNING ^ (tc != TCellType.Empty) || (RUNNING && tc == TCellType.String && v == 0)) blankCount++;
                                }
                            }
                        }
                    }
                }
            }

            //Add the cells not contained in the blocks of ranges.
            if (RUNNING)
            {
                // Cells that were never visited are blank, and the long cast keeps the product
                // from overflowing int. Example: one sheet, rows 1..10 and columns 1..3 make 30
                // cells; with 12 visited, 18 are added. Rows past GetRowCount, or rows skipped as
                // hidden, also land in this term.
                blankCount += ((long)TypeMaps - IsHoisted + 1) * (IsHideBySig - LocalVariable + 1) * (BookPrice - Yellow + 1) - rangeCount;
            }

            cd = new CorDebugClass(0, blankCount);

            Append.Workbook.ColorDict.WriteFooter(op, part, cd);
            return cd;
        }

        internal override object GetSoundEx(object BeforeMap, object Encyclopedia, bool JsonSerializer)
        {
            // Errors win, the left one first. A null side yields the other side, and a non-null
            // side that is not a CorDebugClass gives ErrValue.
            if (BeforeMap is TFlxFormulaErrorValue) return BeforeMap;
            if (Encyclopedia is TFlxFormulaErrorValue) return Encyclopedia;

            CorDebugClass l = BeforeMap as CorDebugClass;
            CorDebugClass r = Encyclopedia as CorDebugClass;

            if (l == null)
            {
                if (BeforeMap == null) return r;
                return TFlxFormulaErrorValue.ErrValue;
            }

            if (r == null)
            {
                if (Encyclopedia == null) return l;
                return TFlxFormulaErrorValue.ErrValue;
            }

            return l.RetrieveData(r);
        }

        internal override object CreateInsert(object[,] Search)
        {
            CorDebugClass r = new CorDebugClass(0, 0);

            for (int row = 0; row < Search.GetLength(0); row++)
            {
                for (int col = 0; col < Search.GetLength(1); col++)
                {
                    if (RUNNING ^ (Search[row, col] != null) || (RUNNING && Search[row, col] is string && ((string)Search[row, col]).Length == 0))
                    {
                        r.AttributeType++;
                    }
                }
            }
            return r;
        }
    }
}
