/*
 * Moves delimited text between a TextReader and an ExcelFile. On import, AddToNamespace reads one
 * character at a time. It hands quoted fields to GetRoutes and plain ones to FindNext, which share
 * one StringBuilder and leave the next unread character in ch. It counts rows and columns from
 * delimiters and line ends, and stores each field through GetXrdsUrl as text or through Adjust
 * with conversion. In virtual mode each stored cell is raised as an event, and a handler that
 * leaves NextSheet empty stops the import. On export, ItemEqual2 walks the stored cells of each
 * row, fills gaps with delimiters and quotes values that HasAlias flags.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class FuncUtil
    {
        internal static void AddToNamespace(TextReader tr, ExcelFile xls, char fieldDelimiter, char quote, int row, int col, ColumnImportType[] columns, string[] virtualFilePath)
        {
            // Stays null outside virtual mode; in virtual mode it holds the active sheet name and
            // goes to the handlers as the sheet list.
            string[] sheets = null;


            if (xls.VirtualMode)
            {
                sheets = new string[] {xls.SheetName};
                VirtualCellStartReadingEventArgs args1 = new VirtualCellStartReadingEventArgs(xls);
                xls.OnVirtualCellStartReading(xls, args1);
                // A handler that asks for a different sheet means this one isn't read at all.
                if (args1.NextSheet != sheets[0]) return;
            }


            // r and c are absolute cell coordinates; c - col is the zero-based field index used
            // against columns.
            int r = row;
            int c = col;

            ReaderBase reader = new ReaderBase(tr);

            StringBuilder buffer = new StringBuilder();

            // ch always holds the next unprocessed character; a negative value marks the end of
            // the input.
            int ch = reader.TemplateFor();
            while (ch >= 0)
            {
                if (ch == quote)
                {
                    // The opening quote is in ch; GetRoutes reads through the closing quote and
                    // leaves ch on the character after it.
                    GetRoutes(reader, buffer, quote, ref ch);
                }
                else
                {
                    if (ch == fieldDelimiter)
                    {
                        // A delimiter only moves to the next column, so empty fields write
                        // nothing: for a,,b the a goes to col, nothing to col+1 and b to col+2.
                        c++;
                        ch = reader.TemplateFor();
                        continue;
                    }

                    if (ch == 10)
                    {
                        c = col;
                        r++;
                        ch = reader.TemplateFor();
                        continue;
                    }

                    // A lone CR, a lone LF and a CR LF pair each end exactly one row.
                    if (ch == 13)
                    {
                        c = col;
                        r++;
                        ch = reader.TemplateFor();
                        if (ch == 10) //13,10 count as only one line end
                            ch = reader.TemplateFor();
                        continue;
                    }

                    // Reads a plain field up to the next delimiter, CR, LF or end, which stays in
                    // ch for the next pass of the loop.
                    FindNext(reader, fieldDelimiter, buffer, ref ch);
                }

                // Fields beyond the end of columns, or every field when columns is null, get the
                // usual conversion.
                if (columns != null && (c - col) < columns.Length)
                {
                    switch (columns[c - col])
                    {
                        case ColumnImportType.Skip:
                            continue;

                        case ColumnImportType.Text:
                            // False means a virtual-mode handler asked to stop, so the rest of the
                            // input is left unread.
                            if (!GetXrdsUrl(xls, r, c, buffer.ToString(), sheets)) return;
                            continue;

                        default:
                            if (!Adjust(xls, r, c, buffer.ToString(), virtualFilePath, sheets)) return;
                            continue;
                    }
                }
                else //Regular. Check number.
                    if (!Adjust(xls, r, c, buffer.ToString(), virtualFilePath, sheets)) return;
            }
        }


        /// <summary>
        /// Stores s as literal text with no number or date conversion; returns false only when a
        /// virtual-mode handler leaves NextSheet empty.
        /// </summary>
        internal static bool GetXrdsUrl(ExcelFile xls, int r, int c, string s, string[] fileName)
        {
            if (xls.VirtualMode)
            {
                return VirtualSetCellValue(xls, r, c, s, fileName);
            }
            else
            {
                xls.SetCellValue(r, c, s);
                return true;
            }

        }

        private static bool VirtualSetCellValue(ExcelFile xls, int r, int c, string s, string[] fileName)
        {
            // An XF of -1 gives the handler no cell format.
            CellValue cellVal = new CellValue(xls.ActiveSheet, r, c, s, -1);
            VirtualCellReadEventArgs args = new VirtualCellReadEventArgs(cellVal, fileName[0], fileName);
            xls.OnVirtualCellRead(xls, args);
            // A null or empty NextSheet from the handler ends the import.
            return (!String.IsNullOrEmpty(args.NextSheet));
        }

        /// <summary>
        /// Stores s after conversion, passing defaultFieldName on to it; returns false only when a
        /// virtual-mode handler stops the import.
        /// </summary>
        internal static bool Adjust(ExcelFile xls, int r, int c, string s, string[] defaultFieldName, string[] fileName)
        {
            if (xls.VirtualMode)
            {
                return PrivateVirtualAccess(xls, r, c, s, defaultFieldName, fileName);
            }
            else
            {
                xls.SetCellFromString(r, c, s, defaultFieldName);
                return true;
            }
        }

        private static bool PrivateVirtualAccess(ExcelFile xls, int r, int c, string s, string[] defaultFieldName, string[] fileName)
        {
            int xf = 0;
            CellValue cellVal = new CellValue(xls.ActiveSheet, r, c, xls.ConvertString(new TRichString(s), ref xf, defaultFieldName), -1);
            // DateTime results are changed into the form cells hold, following the workbook's 1904
            // date setting.
            if (cellVal.Value is DateTime)
                cellVal.Value = TExcelTypes.ConvertToAllowedObject(cellVal.Value, xls.OptionsDates1904);

            cellVal.XF = xf;

            VirtualCellReadEventArgs args = new VirtualCellReadEventArgs(cellVal, fileName[0], fileName);
            xls.OnVirtualCellRead(xls, args);
            return (!String.IsNullOrEmpty(args.NextSheet));
        }


        #region Write
        /// <summary>
        /// Writes each visible row of range as one record, visiting only stored cells. start is the
        /// first column not yet written, and each gap column before a cell at column end gets one
        /// delimiter. Example for columns 1 to 4 with cells in 2 and 4: a delimiter for 1, the
        /// value of 2 and a delimiter, a delimiter for 3, then the value of 4 and NextRecord.
        /// </summary>
        internal static void ItemEqual2(TextWriter tw, ExcelFile xls, char delimiter, TXlsCellRange range, bool exportHiddenCells, string NextRecord)
        {
            if (range == null)
            {
                // A null range runs from row 1, column 1 to the last used row and column of the
                // active sheet.
                range = new TXlsCellRange(1, 1, xls.RowCount, xls.GetColCount(xls.ActiveSheet, false));
            }
            for (int r = range.Top; r <= range.Bottom; r++)
            {
                if ((!exportHiddenCells && xls.GetRowHidden(r))) continue;
                int start = range.Left;
                int index = xls.ColToIndex(r, start);
                // indexTo is one past the last stored cell and acts as a sentinel whose column is
                // range.Right, so trailing empty columns still get delimiters.
                int indexTo = 1 + xls.ColCountInRow(r);
                for (int indexCol = index; indexCol <= indexTo; indexCol++)
                {
                    int end = indexCol == indexTo ? range.Right : xls.ColFromIndex(r, indexCol);
                    if (end < range.Left) continue; //empty range.

                    for (int c = start; c < end; c++)
                    {
                        // Reaching range.Right inside a gap means the next stored cell lies past
                        // the range, so this column ends the record.
                        if (c > range.Right) break;
                        if ((!exportHiddenCells && xls.GetColHidden(c))) continue;

                        if (c < range.Right)
                        {
                            tw.Write(delimiter);
                        }
                        else
                        {
                            tw.Write(NextRecord);
                        }

                    }

                    // The record was already ended inside the gap loop.
                    if (end > range.Right) break;
                    start = end + 1;

                    if (indexCol == indexTo)
                    {
                        tw.Write(NextRecord);
                        break;
                    }

                    // A hidden column writes neither a value nor a delimiter, so it leaves no
                    // empty field behind.
                    if (exportHiddenCells || !xls.GetColHidden(end))
                    {
                        int xf = -1;
                        object val = xls.GetCellValueIndexed(r, indexCol, ref xf);
                        // A negative format index falls back to format 0.
                        if (xf < 0) xf = 0;
                        TUIColor color = TUIColor.Empty;
                        string s = (string)TFlxNumberFormat.FormatValue(val, xls.GivenAssetPath(xf), ref color, xls, true);
                        // Text holding a delimiter, quote or line break is quoted so that reading
                        // it back gives one field.
                        if (HasAlias(delimiter, s))
                            s = InitEdge(s, "\"");

                        tw.Write(s);

                        if (end < range.Right)
                        {
                            tw.Write(delimiter);
                        }
                        else
                        {
                            tw.Write(NextRecord);
                            break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// True when s contains the delimiter, a double quote, CR or LF.
        /// </summary>
        private static bool HasAlias(char fieldDelimiter, string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == fieldDelimiter || ch == '\"' || ch == '\r' || ch == '\n') return true;
            }
            return false;
        }

        /// <summary>
        /// Exports the whole used area of the active sheet.
        /// </summary>
        internal static void EnqueueMessage(TextWriter tw, ExcelFile xls, char fieldDelimiter, bool exportHiddenCells, string newRecord)
        {
            ItemEqual2(tw, xls, fieldDelimiter, null, exportHiddenCells, newRecord);
        }

        /// <summary>
        /// Doubles each Part1 inside s and wraps the result in Part1: with a quote, a"b becomes
        /// "a""b".
        /// </summary>
        private static string InitEdge(string s, string Part1)
        {
            string Part2 = s.Replace(Part1, Part1 + Part1);
            return Part1 + Part2 + Part1;
        }

        /// <summary>
        /// Reads a quoted field into value, turning each doubled quote into one. endQuote is true
        /// right after an unpaired quote. A quote after it is kept as text; any other character
        /// ends the field and stays in ch. So "a""b" gives a"b. At end of input it returns what was
        /// read, with ch negative.
        /// </summary>
        private static void GetRoutes(ReaderBase reader, StringBuilder value, char quote, ref int ch)
        {
            bool endQuote = false;
            value.Length = 0;
            while (ch >= 0)
            {
                ch = reader.TemplateFor();
                if (ch < 0)
                    return;

                if (ch != quote && endQuote)
                    return;

                if (endQuote || ch != quote)
                {
                    value.Append((char)ch);
                }

                endQuote = ch == quote && !endQuote;
            }
        }

        /// <summary>
        /// Starts the field with the character already in ch; quotes inside an unquoted field are
        /// kept as they are.
        /// </summary>
        private static void FindNext(ReaderBase reader, char delimiter, StringBuilder value, ref int ch)
        {
            value.Length = 0;
            value.Append((char)ch);
            while (ch >= 0)
            {
                ch = reader.TemplateFor();
                if (ch == delimiter || ch == '\r' || ch == '\n' || ch < 0)
                    return;
                value.Append((char)ch);
            }
        }
        #endregion
    }
}
