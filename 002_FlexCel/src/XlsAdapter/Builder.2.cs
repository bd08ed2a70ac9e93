/*
 * Imports delimited text into a workbook and exports a cell range as delimited text. TestToArray
 * reads characters from a UsingStatement, splitting fields on the delimiter and rows on CR, LF or
 * CRLF. It sends each field to Supports, which keeps it as text, or to ParseUri, which converts
 * it, as columnFormats says. In virtual mode neither one writes cells: each raises
 * OnVirtualCellRead and stops the import once the handler leaves NextSheet null or empty.
 * MatchProperty writes cells row by row, quoting values that hold the delimiter, a double quote or
 * a line break.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class Builder
    {
        internal static void TestToArray(TextReader reader, ExcelFile workbook, char delimiter, char quoteChar, int firstRow, int firstCol, ColumnImportType[] columnFormats, string[] dateFormats)
        {
            string[] sheetNames = null;

            // Virtual mode reads only the active sheet; if the start handler sets NextSheet to
            // anything else, nothing is imported.
            if (workbook.VirtualMode)
            {
                sheetNames = new string[] { workbook.SheetName };
                VirtualCellStartReadingEventArgs e = new VirtualCellStartReadingEventArgs(workbook);
                workbook.OnVirtualCellStartReading(workbook, e);
                if (e.NextSheet != sheetNames[0]) return;
            }

            int Row = firstRow;
            int Column = firstCol;

            UsingStatement parser = new UsingStatement(reader);
            StringBuilder value = new StringBuilder();

            // ch holds the current character, or -1 at end of input; the Read helpers return with
            // ch on the character that ended the field.
            int ch = parser.Returns();
            while (ch >= 0)
            {
                if (ch == quoteChar)
                {
                    ReadQuoted(parser, value, quoteChar, ref ch);
                }
                else if (ch == delimiter)
                {
                    // A delimiter after a field, or between two delimiters, only moves to the next
                    // column, so empty fields write no cell.
                    Column++;
                    ch = parser.Returns();
                    continue;
                }
                else if (ch == 0xa)
                {
                    Column = firstCol;
                    Row++;
                    ch = parser.Returns();
                    continue;
                }
                else if (ch == 0xd)
                {
                    // A CR ends the row and swallows a following LF, so CRLF counts as one line
                    // break.
                    Column = firstCol;
                    Row++;
                    ch = parser.Returns();
                    if (ch != 0xa) continue;
                    ch = parser.Returns();
                    continue;
                }
                else
                {
                    ReadUnquoted(parser, delimiter, value, ref ch);
                }

                // columnFormats is indexed from firstCol, and columns past its end use the
                // converting path; Skip reads the field but stores nothing.
                if (columnFormats != null && Column - firstCol < columnFormats.Length)
                {
                    switch (columnFormats[Column - firstCol])
                    {
                        case Core.ColumnImportType.Skip:
                            break;

                        case Core.ColumnImportType.Text:
                            if (!Supports(workbook, Row, Column, value.ToString(), sheetNames))
                                return;
                            break;

                        default:
                            if (!ParseUri(workbook, Row, Column, value.ToString(), dateFormats, sheetNames))
                                return;
                            break;
                    }
                }
                else
                {
                    if (!ParseUri(workbook, Row, Column, value.ToString(), dateFormats, sheetNames)) return;
                }
            }
        }

        /// <summary>
        /// Stores value as plain text, or in virtual mode reports it with XF -1 through
        /// OnVirtualCellRead. Returns false when the handler leaves NextSheet null or empty, which
        /// stops the import.
        /// </summary>
        internal static bool Supports(ExcelFile workbook, int row, int col, string value, string[] sheetNames)
        {
            if (workbook.VirtualMode)
            {
                VirtualCellReadEventArgs r = new VirtualCellReadEventArgs(new CellValue(workbook.ActiveSheet, row, col, value, -1), sheetNames[0], sheetNames);
                workbook.OnVirtualCellRead(workbook, r);
                return !(string.IsNullOrEmpty(r.NextSheet));
            }
            else
            {
                workbook.SetCellValue(row, col, value);
            }

            return true;
        }

        /// <summary>
        /// Converts value using dateFormats. In virtual mode, ConvertString picks the value and
        /// sets its format in XF, and a DateTime result is converted with the workbook's 1904 date
        /// setting before the event is raised.
        /// </summary>
        internal static bool ParseUri(ExcelFile workbook, int row, int col, string value, string[] dateFormats, string[] sheetNames)
        {
            if (workbook.VirtualMode)
            {
                int XF = 0;
                CellValue cVal = new CellValue(workbook.ActiveSheet, row, col, workbook.ConvertString(new TRichString(value), ref XF, dateFormats), -1);
                if (cVal.Value is DateTime) cVal.Value = TExcelTypes.ConvertToAllowedObject(cVal.Value, workbook.OptionsDates1904);
                cVal.XF = XF;
                VirtualCellReadEventArgs r = new VirtualCellReadEventArgs(cVal, sheetNames[0], sheetNames);
                workbook.OnVirtualCellRead(workbook, r);
                return !(string.IsNullOrEmpty(r.NextSheet));
            }
            else
            {
                workbook.SetCellFromString(row, col, value, dateFormats);
            }

            return true;
        }

        internal static void MatchProperty(TextWriter writer, ExcelFile workbook, char delimiter, TXlsCellRange range, bool exportHidden)
        {
            // A null range exports from cell 1,1 to the last row and used column of the active
            // sheet.
            if (range == null) range = new TXlsCellRange(1, 1, workbook.RowCount, workbook.GetColCount(workbook.ActiveSheet, false));
            for (int row = range.Top; row <= range.Bottom; row++)
            {
                // Hidden rows and columns are left out unless exportHidden is set.
                if (!exportHidden && workbook.GetRowHidden(row)) continue;
                for (int col = range.Left; col <= range.Right; col++)
                {
                    if (!exportHidden && workbook.GetColHidden(col)) continue;
                    string s = workbook.GetStringFromCell(row, col).ToString();

                    // Such values are quoted with inner quotes doubled, so a"b is written as
                    // "a""b".
                    if (s.IndexOf(delimiter) >= 0 || s.IndexOf('\"') >= 0 || (s.IndexOf('\r') >= 0) || (s.IndexOf('\n') >= 0))
                    {
                        s = Quote(s, "\"");
                    }

                    writer.Write(s);

                    if (col < range.Right)
                    {
                        writer.Write(delimiter);
                    }
                    else
                    {
                        writer.Write(FlexCel.Core.XmlSerializer.ContainerName);
                    }
                }
            }
        }

        internal static void CtorFull(TextWriter writer, ExcelFile workbook, char delimiter, bool exportHidden)
        {
            MatchProperty(writer, workbook, delimiter, null, exportHidden);
        }

        private static string Quote(string text, string quote)
        {
            return quote + text.Replace(quote, quote + quote) + quote;
        }

        /// <summary>
        /// Reads a quoted field, starting after the opening quote. A doubled quote adds one quote,
        /// and a single quote followed by any other character ends the field with ch on that
        /// character. Example: "a""b", gives a"b with ch on the comma.
        /// </summary>
        private static void ReadQuoted(UsingStatement parser, StringBuilder value, char quoteChar, ref int ch)
        {
            bool escaped = false;
            value.Length = 0;
            while (ch >= 0)
            {
                ch = parser.Returns();
                if (ch < 0) return;
                if (ch != quoteChar && escaped) return;
                if (escaped || ch != quoteChar) value.Append((char)ch);
                escaped = (ch == quoteChar && !escaped);
            }
        }

        /// <summary>
        /// Reads from the current character until a delimiter, CR, LF or end of input; any quotes
        /// inside are kept as written.
        /// </summary>
        private static void ReadUnquoted(UsingStatement parser, char delimiter, StringBuilder value, ref int ch)
        {
            value.Length = 0;
            value.Append((char)ch);
            while (ch >= 0)
            {
                ch = parser.Returns();
                if (ch == delimiter || ch == 13 || ch == 10 || ch < 0) return;
                value.Append((char)ch);
            }
        }
    }
}
