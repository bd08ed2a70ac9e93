/*
 * Reorders the lines of a cell range, either rows or columns, based on key values read from each
 * line. ReplaceAll recalculates the workbook and builds one Model6 per line that holds the line
 * number and its key cells. It passes that list to SparkleUser.CreateTag and then hands it to
 * ApplyOrder, which reads entry i as naming the line whose contents must end up at range.Top + i.
 * ApplyOrder walks the resulting permutation cycle by cycle through one temporary line inserted
 * after the range, moving each line once with MoveRange, and removes that line when done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class MainModule
    {
        /// <summary>
        /// Caps the number of key cells read per line when no key list is given; a 20-column range
        /// ordered by rows compares only its first 8 cells.
        /// </summary>
        const int MaxDefaultKeys = 8;

        #region Common
        internal static void ReplaceAll(ExcelFile xls, TXlsCellRange range, bool byRows, int[] keys, TSortOrder[] sortOrder, IComparer comparer, bool moveOption)
        {
            // Recalculates first so that formula cells give current values when the keys are read
            // below.
            xls.Recalc(false);

            Resizer items = new Resizer();

            if (byRows)
            {
                FillRowKeys(items, xls, range, keys, sortOrder, comparer);
            }
            else
            {
                FillColumnKeys(items, xls, range, keys, sortOrder, comparer);
            }

            SparkleUser.CreateTag<Model6>(items);
            // ApplyOrder reads items by position: the TextProvider of entry i is the line whose
            // contents must move to range.Top + i.
            ApplyOrder(items, xls, range, byRows, moveOption);
        }

        static void FillRowKeys(Resizer items, ExcelFile xls, TXlsCellRange range, int[] keyColumns, TSortOrder[] sortOrder, IComparer comparer)
        {
            for (int Row = range.Top; Row <= range.Bottom; Row++)
            {
                object[] keys;
                // Without a key list, the keys are the row's first cells starting at range.Left,
                // at most MaxDefaultKeys of them; with a list, its entries are absolute sheet
                // column numbers, not offsets into the range.
                if (keyColumns == null)
                {
                    int count = range.ColCount;
                    if (count > MaxDefaultKeys) count = MaxDefaultKeys;
                    keys = new object[count];
                    for (int i = 0; i < keys.Length; i++)
                    {
                        keys[i] = xls.GetCellValue(Row, range.Left + i);
                    }
                }
                else
                {
                    keys = new object[keyColumns.Length];
                    for (int i = 0; i < keyColumns.Length; i++)
                    {
                        keys[i] = xls.GetCellValue(Row, keyColumns[i]);
                    }
                }

                items.Add(new Model6(Row, keys, sortOrder, comparer, xls.OptionsDates1904));
            }
        }

        /// <summary>
        /// Mirrors FillRowKeys with rows and columns swapped; keyRows holds absolute row numbers.
        /// </summary>
        static void FillColumnKeys(Resizer items, ExcelFile xls, TXlsCellRange range, int[] keyRows, TSortOrder[] sortOrder, IComparer comparer)
        {
            for (int Column = range.Left; Column <= range.Right; Column++)
            {
                object[] keys;

                if (keyRows == null)
                {
                    int count = range.RowCount;
                    if (count > MaxDefaultKeys) count = MaxDefaultKeys;
                    keys = new object[count];
                    for (int i = 0; i < keys.Length; i++)
                    {
                        keys[i] = xls.GetCellValue(range.Top + i, Column);
                    }
                }
                else
                {
                    keys = new object[keyRows.Length];
                    for (int i = 0; i < keyRows.Length; i++)
                    {
                        keys[i] = xls.GetCellValue(keyRows[i], Column);
                    }
                }

                items.Add(new Model6(Column, keys, sortOrder, comparer, xls.OptionsDates1904));
            }
        }

        static void ApplyOrder(Resizer items, ExcelFile xls, TXlsCellRange range, bool byRows, bool moveOption)
        {
            if (!byRows)
            {
                // After transposing, Top and Bottom are the first and last column, so the rest of
                // the method can treat both directions as lines from Top to Bottom.
                range = range.Transpose();
            }


            int pos = range.Top;
            // Leading lines that are already in place are skipped; if every line is, the sheet is
            // left untouched and no temporary line is added.
            pos = SkipSorted(items, range, pos);
            
            if (pos > range.Bottom)
            {
                return;
            }

            // fr is the line just past the range, where a blank line is inserted to hold one
            // line's contents while a cycle is rotated.
            int fr = range.Bottom+1;

            if (byRows)
            {
                xls.InsertAndCopyRange(new TXlsCellRange(fr, range.Left, fr, range.Right), fr, range.Left, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
            }
            else
            {
                xls.InsertAndCopyRange(new TXlsCellRange(range.Left, fr,range.Right, fr), range.Left, fr, 1, TFlxInsertMode.ShiftRangeRight, TRangeCopyMode.None);
            }


            // The loop stops once pos reaches the last line, because if every earlier line holds
            // its own data, the last one must as well.
            do
            {
                MoveCycle(items, xls, range, byRows, pos, fr, moveOption);
                int ini = pos;
                pos = SkipSorted(items, range, pos);
                if (ini == pos)
                {
                    // A pass that places no line would loop forever, so it is raised as an
                    // internal error.
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                }
            } while (pos < range.Bottom);

            // Removes the temporary line, which is empty again because every cycle ends by moving
            // its contents back out.
            if (byRows)
            {
                xls.DeleteRange(new TXlsCellRange(fr, range.Left, fr, range.Right), TFlxInsertMode.ShiftRangeDown);
            }
            else
            {
                xls.DeleteRange(new TXlsCellRange(range.Left, fr, range.Right, fr), TFlxInsertMode.ShiftRangeRight);
            }
        }

        /// <summary>
        /// Returns the first position at or after pos whose entry's TextProvider differs from pos,
        /// or range.Bottom + 1 when all remaining lines are in place.
        /// </summary>
        static int SkipSorted(Resizer items, TXlsCellRange range, int pos)
        {
            while (pos <= range.Bottom)
            {
                if (items[pos - range.Top].TextProvider != pos)
                {
                    break;
                }
                pos++;
            }
            return pos;
        }

        /// <summary>
        /// Rotates one cycle: the start line goes to tempPos, each freed slot is filled from the
        /// line its entry names, and the cycle closes by moving tempPos into the last freed slot.
        /// Each filled entry's TextProvider is set to its own position so that SkipSorted treats it
        /// as done. Example with Top 1, Bottom 3, TextProvider [2,3,1] and tempPos 4: the moves are
        /// 1→4, 2→1, 3→2, 4→3.
        /// </summary>
        static void MoveCycle(Resizer items, ExcelFile xls, TXlsCellRange range, bool byRows, int start, int tempPos, bool moveOption)
        {
            int ps = start - range.Top;

            int idxFrom = -1;
            int idxTo = tempPos;

            int jtarget = start;

            while (true)
            {
                // A move of a line onto itself means the cycle bookkeeping is inconsistent.
                if (jtarget == idxTo) FlxMessages.ThrowException(FlxErr.ErrInternal);
                MoveLine(xls, range, byRows, jtarget, idxTo, moveOption);
                if (idxFrom >= 0)
                {
                    items[idxFrom].TextProvider = idxTo;
                }
                
                int old = jtarget;
                // ps equals items.Count only when jtarget was tempPos, because tempPos - range.Top
                // is the item count; so the cycle ends right after the temporary line has been
                // moved back.
                if (ps == items.Count) break;
                jtarget = items[ps].TextProvider;
                // The start line's contents now sit in tempPos, so the entry that asks for start
                // takes them from there.
                if (jtarget == start)
                {
                    jtarget = tempPos;
                }
                idxFrom = ps;
                ps = jtarget - range.Top;
                idxTo = old;
            }
        }

        static void MoveLine(ExcelFile xls, TXlsCellRange range, bool byRows, int source, int dest, bool moveOption)
        {
            if (byRows)
            {
                // The destination is always a slot vacated earlier in the cycle or the blank
                // temporary line.
                xls.MoveRange(new TXlsCellRange(source, range.Left, source, range.Right), dest, range.Left, TFlxInsertMode.NoneDown, moveOption);
            }
            else
            {
                xls.MoveRange(new TXlsCellRange(range.Left, source, range.Right, source), range.Left, dest, TFlxInsertMode.NoneDown, moveOption);
            }
        }
        #endregion

    }
}
