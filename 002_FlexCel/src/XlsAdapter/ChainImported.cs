/*
 * Moves sheet data to and from fixed-width text. ConfirmtName cuts each input line into fields by
 * a list of widths and stores them in consecutive cells through RestRequest. CanBeCloned writes
 * each row of a range as padded columns. With formats on, it also follows alignment, lets text
 * overflow into empty neighbours and handles merged cells. ScriptData and FindProperty reduce a
 * format and a value type to left, center or right, and WriteTrace writes the padding for that
 * choice.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class ChainImported
    {
        /// <summary>
        /// Each line read becomes the next row, starting at CaretOffset, and its fields fill
        /// columns from DefaultTimeout. A false result from either RestRequest call ends the whole
        /// import, not just the current line.
        /// </summary>
        internal static void ConfirmtName(TextReader MailAddress, ExcelFile IsEverAssigned, int[] ObjectIdType, int CaretOffset, int DefaultTimeout, ColumnImportType[] HasNext, string[] Nullreal)
        {
            string[] sheetNames = null;
            // In virtual mode only the current sheet is read. The start event must answer with
            // that same sheet name, or nothing is imported.
            if (IsEverAssigned.VirtualMode)
            {
                sheetNames = new string[] { IsEverAssigned.SheetName };
                VirtualCellStartReadingEventArgs caea = new VirtualCellStartReadingEventArgs(IsEverAssigned);
                IsEverAssigned.OnVirtualCellStartReading(IsEverAssigned, caea);
                if (caea.NextSheet != sheetNames[0]) return; //This event must set NextSheet to the current sheet when using virtual mode.
            }

            // One below CaretOffset because the loop increments the row before using it.
            int row = CaretOffset - 1;
            IntRect ir = new IntRect(MailAddress);
            string TheField;
            while ((TheField = ir.InputTypes()) != null)
            {
                row++;
                int ValueColumn = DefaultTimeout;

                int Start = 0;
                for (int i = 0; i < ObjectIdType.Length; i++)
                {
                    if (TheField.Length <= Start) break;
                    // The last field takes whatever is left. With widths {3,5}, the line "abcd"
                    // gives "abc" and "d", and the line "ab" gives only "ab".
                    int Count = Math.Min(ObjectIdType[i], TheField.Length - Start);
                    string Field = TheField.Substring(Start, Count);
                    Start += Count;

                    if (HasNext != null && i < HasNext.Length)
                    {
                        switch (HasNext[i])
                        {
                            // A skipped field still consumes its characters but does not advance
                            // the target column.
                            case ColumnImportType.Skip:
                                continue;

                            case ColumnImportType.Text:
                                if (!RestRequest.AsInt32Test(IsEverAssigned, row, ValueColumn, Field.ToString(), sheetNames)) return;
                                ValueColumn++;
                                continue;
                        }
                    }

                    // Columns with no import type, or beyond the end of HasNext, go through
                    // RenewLease with Nullreal.
                    if (!RestRequest.RenewLease(IsEverAssigned, row, ValueColumn, Field.ToString(), Nullreal, sheetNames)) return;
                    ValueColumn++;
                }
            }

        }

        /// <summary>
        /// Writes one line per row. With no range, the whole active sheet is used, starting at row
        /// 1 and column 1. Setting ValueProvider includes hidden rows and columns. Setting
        /// BuiltInClient turns on format-aware layout.
        /// </summary>
        internal static void CanBeCloned(TextWriter IsConditional, ExcelFile IsStaticCache, TXlsCellRange ErrorImagePath, int[] TestStreamName, int HasRows, bool ValueProvider, bool BuiltInClient)
        {
            if (ErrorImagePath == null) ErrorImagePath = new TXlsCellRange(1, 1, IsStaticCache.RowCount, IsStaticCache.GetColCount(IsStaticCache.ActiveSheet, false));

            for (int r = ErrorImagePath.Top; r <= ErrorImagePath.Bottom; r++)
            {
                if (!ValueProvider && IsStaticCache.GetRowHidden(r)) continue;

                // RightField carries overflow or merged text to later columns. iSpaces holds blank
                // width not yet written. InMerged, HTail and TTail keep the state of an open
                // merged block.
                int Count = 0;
                double defWidth = IsStaticCache.GetColWidth(ErrorImagePath.Left);
                string RightField = string.Empty;
                int iSpaces = 0;
                bool InMerged = false;

                THFlxAlignment HTail = THFlxAlignment.general;
                TCellType TTail = TCellType.Unknown;

                int TotalTail = 0;

                for (int c = ErrorImagePath.Left; c <= ErrorImagePath.Right; c++)
                {
                    if (!ValueProvider && IsStaticCache.GetColHidden(c)) continue;
                    string s = IsStaticCache.GetStringFromCell(r, c).ToString();
                    TFlxFormat f = null;
                    if (BuiltInClient) f = IsStaticCache.GetCellVisibleFormatDef(r, c);

                    if (string.IsNullOrEmpty(s)) s = RightField;

                    int colw;
                    if (TestStreamName == null)
                    {
                        // The first column gets HasRows characters and the others scale by their
                        // width. For example, HasRows 10, a first column of 2000 and this column
                        // at 3000 give round(10*3000/2000) = 15.
                        if (HasRows > 0)
                        {
                            if (defWidth <= 0) //The first column has no width.
                                colw = 0;
                            else
                                colw = (int)Math.Round(((double)HasRows) * IsStaticCache.GetColWidth(c) / defWidth);
                        }
                        else
                            colw = s.Length;
                    }
                    else
                    {
                        // Entries are used per visible column, so hidden columns use none. When
                        // the list runs out, the rest of the row is dropped.
                        if (Count >= TestStreamName.Length) break;
                        colw = TestStreamName[Count];
                    }

                    Count++;
                    // TotalTail is the width of the whole merged span, which centering uses.
                    if (InMerged)
                        TotalTail += colw;
                    else
                        TotalTail = colw;

                    // Blank width waits so that later centered or right text can use it. Blanks
                    // left at the end of a row are never written.
                    if (s.Length == 0)
                        iSpaces += colw;
                    else
                    {
                        THFlxAlignment hal = THFlxAlignment.left;
                        TCellType ctype;

                        if (InMerged)
                        {
                            hal = HTail;
                            ctype = TTail;
                        }
                        else
                        {
                            object v = IsStaticCache.GetCellValue(r, c);
                            TFormula tf = v as TFormula;
                            // A formula is classified by its result.
                            if (tf != null) v = TExcelTypes.ArrayShort(tf.Result);

                            ctype = TExcelTypes.ObjectToCellType(v);
                            // The format sets the alignment only when no overflow is pending, so
                            // overflow text stays left aligned.
                            if (BuiltInClient && f != null && RightField.Length == 0) hal = ScriptData(ctype, f);
                        }

                        if (hal == THFlxAlignment.left)
                        {
                            IsConditional.Write(new string(' ', iSpaces));
                        }
                        else
                        {
                            // For centered or right text, a merged block is gathered up to its
                            // last column. Its widths go into iSpaces, and its first cell's text
                            // is kept in RightField.
                            TXlsCellRange r1 = IsStaticCache.CellMergedBounds(r, c);
                            InMerged = r1.Right > c;
                            if (r1.Right > c)
                            {
                                iSpaces += colw;
                                if (c != r1.Left) continue;
                                RightField = s;
                                HTail = hal;
                                TTail = ctype;
                                continue;
                            }

                            if (r1.Right > r1.Left)
                            {
                                s = RightField;
                                RightField = string.Empty;
                            }
                            HTail = THFlxAlignment.left;
                            TTail = TCellType.Unknown;
                            InMerged = false;
                            // Pending blank width joins this field, so the text can extend left
                            // over empty cells.
                            colw += iSpaces;
                        }

                        iSpaces = 0;
                        if (s.Length > colw)
                        {
                            // When the text is too wide, a right-aligned number becomes a row of
                            // '#' and right-aligned text keeps its last colw characters. Anything
                            // else is cut to its first colw characters.
                            if (BuiltInClient && hal == THFlxAlignment.right)
                            {
                                if (ctype == TCellType.Number)
                                    IsConditional.Write(new string('#', colw));
                                else
                                    IsConditional.Write(s.Substring(s.Length - colw));
                            }
                            else
                                IsConditional.Write(s.Substring(0, colw));

                            // The cut-off rest is carried on to fill the empty cells that follow.
                            if (BuiltInClient && hal != THFlxAlignment.right) RightField = s.Substring(colw);
                        }
                        else
                        {
                            int SpaceToWrite = colw - s.Length;
                            if (BuiltInClient && RightField.Length == 0) SpaceToWrite = WriteTrace(IsConditional, hal, s.Length, colw, TotalTail);

                            IsConditional.Write(s);
                            IsConditional.Write(new string(' ', SpaceToWrite));
                            RightField = string.Empty;
                        }
                    }
                }

                if (BuiltInClient && RightField.Length > 0) IsConditional.Write(RightField);
                RightField = string.Empty;
                IsConditional.Write(FlexCel.Core.ActionCallBase.FireTimestamp);
            }
        }

        /// <summary>
        /// Writes the leading spaces and returns how many trailing spaces are still owed. Centering
        /// works within the rightmost OpenRecent characters. For example, field 10, span 6 and
        /// length 2 give pad 2: 6 spaces before the text and 2 after. Text longer than the span is
        /// right aligned.
        /// </summary>
        private static int WriteTrace(TextWriter IntValues, THFlxAlignment ImportFromFile, int FormId, int Artist, int OpenRecent)
        {
            int Available = Artist - FormId;
            switch (ImportFromFile)
            {
                case THFlxAlignment.center:
                    int pad = (OpenRecent - FormId) / 2;
                    if (pad < 0)
                    {
                        IntValues.Write(new string(' ', Available));
                        return 0;
                    }
                    IntValues.Write(new string(' ', Artist - OpenRecent + pad));
                    return OpenRecent - pad - FormId;


                case THFlxAlignment.right:
                    IntValues.Write(new string(' ', Available));
                    return 0;

                default:
                    return Available;
            }
        }

        /// <summary>
        /// Center across selection counts as center, and general depends on the value type. Any
        /// other alignment is treated as left.
        /// </summary>
        public static THFlxAlignment ScriptData(TCellType GlobalReadLock, TFlxFormat CurrentObject)
        {
            switch (CurrentObject.HAlignment)
            {
                case THFlxAlignment.general:
                    return FindProperty(GlobalReadLock);

                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    return THFlxAlignment.center;

                case THFlxAlignment.right:
                    return THFlxAlignment.right;

                default:
                    return THFlxAlignment.left;
            }
        }

        /// <summary>
        /// Booleans and errors are centered, text and unknown values go left, and numbers and all
        /// other types go right.
        /// </summary>
        private static THFlxAlignment FindProperty(TCellType SpecialFolders)
        {
            switch (SpecialFolders)
            {
                case TCellType.Bool:
                case TCellType.Error:
                    return THFlxAlignment.center;

                case TCellType.String:
                case TCellType.Unknown:
                    return THFlxAlignment.left;

                case TCellType.Number:
                    return THFlxAlignment.right;

                default:
                    return THFlxAlignment.right;
            }
        }
    }

}
