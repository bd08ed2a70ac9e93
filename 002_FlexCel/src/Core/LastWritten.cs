/*
 * Sorts a block of cells in place, either by rows or by columns. ExtensionTest4 recalculates the
 * workbook and trims the range to the used lines. It then reads one key entry per line into a
 * WhereChildC list and passes that list to IndexEntry.TestMaxLocal. ApplyOrder then treats the
 * list's order as the target: entry k names the line that must end at position Top+k. Lines are
 * moved cycle by cycle through one scratch line inserted outside the range, so a cycle of n lines
 * costs n+1 moves. BasicBehavior holds a line's keys and compares them, and DebugFieldInfo is the
 * default value comparer.
 */
using System;
using System.Collections;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal static class LastWritten
    {
        #region Static


        /// <summary>
        /// sortIndex holds sheet column numbers (row mode) or sheet row numbers (column mode).
        /// sortOrder applies per key. A null comparer picks the default by the workbook's 1904 date
        /// setting, while useDates1900 is only passed on to each line move.
        /// </summary>
        internal static void ExtensionTest4(ExcelFile exportF, TXlsCellRange range, bool rows, int[] sortIndex, TSortOrder[] sortOrder, IComparer comparer, bool useDates1900)
        {
            exportF.Recalc(false);
            // Lines past the used ones are empty and stay last, so the sort ends at the used ones and a range of whole
            // columns or rows leaves room for the scratch line after it.
            if (rows && range.Bottom > exportF.RowCount) range = new TXlsCellRange(range.Top, range.Left, Math.Max(range.Top, exportF.RowCount), range.Right);
            if (!rows && range.Right > exportF.ColCount) range = new TXlsCellRange(range.Top, range.Left, range.Bottom, Math.Max(range.Left, exportF.ColCount));
            WhereChildC FNewData = new WhereChildC();

            if (rows)
            {
                LoadRowKeys(FNewData, exportF, range, sortIndex, sortOrder, comparer);
            }
            else
            {
                LoadColumnKeys(FNewData, exportF, range, sortIndex, sortOrder, comparer);
            }

            // After this call ApplyOrder reads the list's order as the final one, while each entry
            // still records in SourceCopy the line it was read from.
            IndexEntry.TestMaxLocal(FNewData);
            ApplyOrder(FNewData, exportF, range, rows, useDates1900);
        }

        private static void LoadRowKeys(WhereChildC indexs, ExcelFile exportF, TXlsCellRange range, int[] sortIndex, TSortOrder[] sortOrder, IComparer comparer)
        {
            // One entry is added per row in row order, so before any move entry k has SourceCopy
            // equal to Top+k.
            for (int i = range.Top; i <= range.Bottom; i++)
            {
                object[] sortValues;
                if (sortIndex == null)
                {
                    int cols = range.ColCount;
                    // Without explicit keys, a row is keyed by its first cells, capped at 8. For a
                    // 20-column range starting at column 3, only columns 3 to 10 are compared, in
                    // that order.
                    if (cols > 8) cols = 8;
                    sortValues = new object[cols];

                    for (int j = 0; j < sortValues.Length; j++)
                    {
                        sortValues[j] = exportF.GetCellValue(i, range.Left + j);
                    }
                }
                else
                {
                    sortValues = new object[sortIndex.Length];
                    for (int j = 0; j < sortIndex.Length; j++)
                    {
                        // sortIndex values are absolute sheet columns, not offsets from
                        // range.Left.
                        sortValues[j] = exportF.GetCellValue(i, sortIndex[j]);
                    }
                }

                indexs.Add(new BasicBehavior(i, sortValues, sortOrder, comparer, exportF.OptionsDates1904));
            }

        }
        private static void LoadColumnKeys(WhereChildC indexs, ExcelFile exportF, TXlsCellRange range, int[] sortIndex, TSortOrder[] sortOrder, IComparer comparer)
        {
            // Mirrors LoadRowKeys with the roles swapped: one entry per column, with keys read
            // down the column from range.Top (at most 8) or from the sheet rows listed in
            // sortIndex.
            for (int i = range.Left; i <= range.Right; i++)
            {
                object[] sortValues;
                if (sortIndex == null)
                {
                    int cols = range.RowCount;
                    if (cols > 8) cols = 8;
                    sortValues = new object[cols];

                    for (int j = 0; j < sortValues.Length; j++)
                    {
                        sortValues[j] = exportF.GetCellValue(range.Top + j, i);
                    }
                }
                else
                {
                    sortValues = new object[sortIndex.Length];
                    for (int j = 0; j < sortIndex.Length; j++)
                    {
                        sortValues[j] = exportF.GetCellValue(sortIndex[j], i);
                    }
                }

                indexs.Add(new BasicBehavior(i, sortValues, sortOrder, comparer, exportF.OptionsDates1904));
            }

        }

        private static void ApplyOrder(WhereChildC indexs, ExcelFile exportF, TXlsCellRange cellRange, bool rows, bool useDates1900)
        {
            // After transposing, Top and Bottom are the first and last line in both modes, and
            // Left and Right are the span across a line. The insert and delete calls below swap
            // the coordinates back for columns.
            if (!rows) cellRange = cellRange.Transpose();

            int top = cellRange.Top;
            top = SkipSorted(indexs, cellRange, top);
            // Nothing is inserted when every entry is already at its own position.
            if (top > cellRange.Bottom) return;

            // A spare line is inserted as scratch space for moving lines around a cycle, and deleted at the end. It goes
            // as many lines past the used ones as the range has, so that no reference of a line moved through it (offset
            // by the move, as a copy does) lands on it when it is deleted; only where the sheet has no room, just past the range.
            int arrRow = Math.Max(cellRange.Bottom, rows ? exportF.RowCount : exportF.ColCount) + cellRange.RowCount + 1;
            if (arrRow > (rows ? FlxConsts.Max_Rows : FlxConsts.Max_Columns) + 1) arrRow = cellRange.Bottom + 1;
            // Inserts one empty line at arrRow across the range's span, shifting later cells down
            // or right, to hold a line while a cycle is rotated.
            if (rows)
                exportF.InsertAndCopyRange(new TXlsCellRange(arrRow, cellRange.Left, arrRow, cellRange.Right), arrRow, cellRange.Left, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
            else
                exportF.InsertAndCopyRange(new TXlsCellRange(cellRange.Left, arrRow, cellRange.Right, arrRow), cellRange.Left, arrRow, 1, TFlxInsertMode.ShiftRangeRight, TRangeCopyMode.None);


            // Each pass resolves the cycle that starts at the first misplaced position, then
            // advances past positions now in place. The loop stops at Bottom because one misplaced
            // line cannot remain alone.
            do
            {
                MoveCycle(indexs, exportF, cellRange, rows, top, arrRow, useDates1900);
                int oldTop = top;
                top = SkipSorted(indexs, cellRange, top);
                // If a cycle leaves the first misplaced position unchanged, the loop raises an
                // internal error instead of repeating forever.
                if (oldTop == top) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            while (top < cellRange.Bottom);


            // Removes the scratch line over the same span, shifting back what the insert shifted.
            if (rows)
                exportF.DeleteRange(new TXlsCellRange(arrRow, cellRange.Left, arrRow, cellRange.Right), TFlxInsertMode.ShiftRangeDown);
            else
                exportF.DeleteRange(new TXlsCellRange(cellRange.Left, arrRow, cellRange.Right, arrRow), TFlxInsertMode.ShiftRangeRight);

        }

        /// <summary>
        /// Returns the first position from top whose entry did not come from that position, or
        /// Bottom+1 if all are in place. Positions before top are not checked again.
        /// </summary>
        private static int SkipSorted(WhereChildC indexs, TXlsCellRange cellRange, int top)
        {
            for (; top <= cellRange.Bottom; top++)
            {
                if (indexs[top - cellRange.Top].SourceCopy != top) break;
            }

            return top;
        }

        private static void MoveCycle(WhereChildC indexs, ExcelFile exportF, TXlsCellRange cellRange, bool rows, int index, int nextIndex, bool useDates1900)
        {
            int globalIndex = index - cellRange.Top;
            int reset = -1;

            //Move From Child to Child.
            int startIndex = nextIndex;
            int finalIndex = index;
            while (true)
            {
                // A move onto its own line means the index list is inconsistent, so this raises an
                // internal error.
                if (finalIndex == startIndex) FlxMessages.ThrowException(FlxErr.ErrInternal);
                MoveLine(exportF, cellRange, rows, finalIndex, startIndex, useDates1900);
                if (reset >= 0)
                {
                    indexs[reset].SourceCopy = startIndex;//We store the new position of the value.

                }

                int oldFinalIndex = finalIndex;

                if (oldFinalIndex == nextIndex) break; //Last one (the scratch line), finish.
                // The hole just emptied is filled from the source recorded for that position. When
                // that source is the cycle's start, its content now sits in the scratch line, so
                // it is taken from there.
                finalIndex = indexs[globalIndex].SourceCopy;
                if (finalIndex == index) finalIndex = nextIndex;

                reset = globalIndex;
                globalIndex = finalIndex - cellRange.Top;
                startIndex = oldFinalIndex;
            }
        }

        /// <summary>
        /// Moves one line's cells across the range's span with NoneDown, so no other cells shift.
        /// The target is always the scratch line or a line already emptied by the cycle.
        /// </summary>
        private static void MoveLine(ExcelFile exportF, TXlsCellRange range, bool rows, int finalIndex, int startIndex, bool useDates1900)
        {
            if (rows)
                exportF.MoveRange(new TXlsCellRange(finalIndex, range.Left, finalIndex, range.Right), startIndex, range.Left, TFlxInsertMode.NoneDown, useDates1900);
            else
                exportF.MoveRange(new TXlsCellRange(range.Left, finalIndex, range.Right, finalIndex), range.Left, startIndex, TFlxInsertMode.NoneDown, useDates1900);
        }
        #endregion
    }

    internal class BasicBehavior: IComparable<BasicBehavior>
    {
        #region Private Members
        /// <summary>
        /// Holds the line this entry's content came from. MoveCycle rewrites it to where the
        /// content now sits, so it equals the entry's position once that line is in place.
        /// </summary>
        internal int SourceCopy;
        internal object[] TaggerKey;
        private readonly TSortOrder[] SortOrder;
        internal IComparer LastChange;
        #endregion

        #region Constructors
        internal BasicBehavior(int sourceIndex, object[] keys, TSortOrder[] sortOrder, IComparer comparer, bool dates1904)
        {
            SourceCopy = sourceIndex;
            TaggerKey = keys;
            // A formula cell sorts by its result, which the recalculation before the sort made current.
            for (int i = 0; i < keys.Length; i++) if (keys[i] is TFormula) keys[i] = ((TFormula)keys[i]).Result;
            SortOrder = sortOrder;
            if (comparer == null)
            {
                // The default comparer reads dates with the same 1904 setting the workbook uses.
                if (dates1904) LastChange = DebugFieldInfo.GlobalMarkC;
                else LastChange = DebugFieldInfo.PInvokeMethod;
            }
            else
            {
                LastChange = comparer;
            }
        }
        #endregion

        #region IComparable<BasicBehavior> Members
        public int CompareTo(BasicBehavior other)
        {
            // A null entry sorts before any entry.
            if (other == null) return 1;

            // Entries with more keys sort later. Within one sort all entries have the same key
            // count, so this only matters across sorts.
            if (TaggerKey.Length > other.TaggerKey.Length) return 1;
            if (TaggerKey.Length < other.TaggerKey.Length) return -1;

            for (int i = 0; i < TaggerKey.Length; i++)
            {
                int ce = LastChange.Compare(TaggerKey[i], other.TaggerKey[i]);

                // Descending reverses the result only when both keys are non-null. With the
                // default comparer, blank cells therefore stay after values in either order, and
                // keys past SortOrder's length sort ascending.
                if (TaggerKey[i] != null && other.TaggerKey[i] != null && SortOrder != null && i < SortOrder.Length && SortOrder[i] == TSortOrder.Descending)
                    ce = 0 - ce;

                if (ce != 0) return ce;
            }

            return 0;
        }
        #endregion
    }

    #region Other Classes
    internal class WhereChildC: System.Collections.Generic.List<BasicBehavior>
    {
        public WhereChildC()
            : base()
        {
        }
    }

    /// <summary>
    /// Default key comparer. Both instances are shared and differ only in the date system used when
    /// converting values.
    /// </summary>
    internal class DebugFieldInfo : IComparer
    {
        internal static readonly DebugFieldInfo PInvokeMethod = new DebugFieldInfo(false);
        internal static readonly DebugFieldInfo GlobalMarkC = new DebugFieldInfo(true);
        private readonly bool Dates1904;

        internal DebugFieldInfo(bool dates1904)
        {
            Dates1904 = dates1904;
        }

        #region IComparer Members

        /// <summary>
        /// Orders any values first, then formula error values, then blanks. Two errors compare by
        /// their own order.
        /// </summary>
        public int Compare(object x, object y)
        {
            x = TExcelTypes.ConvertToAllowedObject(x, Dates1904);
            y = TExcelTypes.ConvertToAllowedObject(y, Dates1904);

            if (x == null)
            {
                if (y == null) return 0;
                return 1;
            }
            if (y == null) return -1;

            if (x is TFlxFormulaErrorValue)
            {
                if (y is TFlxFormulaErrorValue)
                {
                    return ((TFlxFormulaErrorValue)x).CompareTo((TFlxFormulaErrorValue)y);
                }

                return 1;
            }

            if (y is TFlxFormulaErrorValue) return -1;

            TFlxFormulaErrorValue checksum;
            int c = TParsedToken.Splice(x, y, out checksum);
            // The result from TParsedToken.Splice counts only when it reports no error value;
            // otherwise the two keys are treated as equal.
            if (checksum == TFlxFormulaErrorValue.None) return c;
            return 0;
        }

        #endregion
    }
    #endregion
}
