/*
 * Parses delimited text one character at a time into cells of an ExcelFile, and writes a sheet
 * range back out as delimited text. On import, MergeLiterals tracks row and column and hands each
 * field to ReadQuoted or ReadUnquoted. It then stores the field as plain text or as a converted
 * value. In virtual mode, cells go to OnVirtualCellRead instead, and an empty NextSheet stops the
 * import. On export, IntDefault walks each row's stored cells, filling gaps with delimiters.
 */
using System;
using System.IO;
using System.Text;

using FlexCel.Core;
using TExcelFile=FlexCel.Core.ExcelFile;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Supplies one character at a time; ParseOption returns -1 at end of input, as TextReader.Read
	/// does.
	/// </summary>
	internal class TopologyClient
	{
		private readonly TextReader reader;
		internal TopologyClient(TextReader f)
		{
			this.reader = f;
		}

		internal int ParseOption()
		{
			return reader.Read();
		}

		internal string TestInnerEnums()
		{
			return reader.ReadLine();
		}
	}

    internal static class IntConstant
    {
        internal static void MergeLiterals(TextReader reader, TExcelFile xls, char delimiter, char qualifier, int startRow, int startColumn, ColumnImportType[] columnTypes, string[] blankAs)
		{
			string[] sheetNames = null;

			// In virtual mode, only the active sheet is offered, and nothing is read unless the
			// start handler picks it as NextSheet.
			if (xls.VirtualMode)
			{
				sheetNames = new string[] {xls.SheetName};
				VirtualCellStartReadingEventArgs tf = new VirtualCellStartReadingEventArgs(xls);
				xls.OnVirtualCellStartReading(xls, tf);
				if (tf.NextSheet != sheetNames[0]) return;
			}

			int row = startRow;
			int col = startColumn;
			TopologyClient sr = new TopologyClient(reader);
			StringBuilder sb = new StringBuilder();

			int c = sr.ParseOption();
			while (c >= 0)
			{
				// After a value is read, c holds the character that ended it, so the next pass
				// handles that character. Empty fields such as ",," only advance col and write no
				// cell, and \r\n counts as one line break.
				if (c == qualifier) ReadQuoted(sr, sb, qualifier, ref c); //Quoted value
				else if (c == delimiter){col++;c = sr.ParseOption(); continue; } //We have already inserted the previous value in this iteration, so we don't need to do it again.
				else if (c == '\n') {col = startColumn; row++; c = sr.ParseOption(); continue;}
				else if (c == '\r') {col = startColumn; row++; c = sr.ParseOption(); if (c == '\n') c = sr.ParseOption(); continue;}
				else //Not quoted
				{
					ReadUnquoted(sr, delimiter, sb, ref c);
				}

				// When columnTypes is null, or the column is past its end, the value goes through
				// the general conversion.
				if (columnTypes != null && (col - startColumn) < columnTypes.Length)
				{
					switch (columnTypes[col - startColumn])
					{
						case ColumnImportType.Skip: continue;
						case ColumnImportType.Text:
							if (!DispatchRead(xls, row, col, sb.ToString(), sheetNames)) return;
							continue;
					}

				}

				// False means a virtual handler cleared NextSheet, which ends the import.
				if (!IsDBNull(xls, row, col, sb.ToString(), blankAs, sheetNames)) return;
			}                
        }

	    internal static bool DispatchRead(TExcelFile xls, int row, int col, string s, string[] sheetNames)
        {
            if (xls.VirtualMode)
            {
                return SetVirtualText(xls, row, col, s, sheetNames);
            }

            xls.SetCellValue(row, col, s);
            return true;

        }

        private static bool SetVirtualText(TExcelFile xls, int row, int col, string s, string[] sheetNames)
        {
			VirtualCellReadEventArgs e = new VirtualCellReadEventArgs(new CellValue(xls.ActiveSheet, row, col, s, -1), sheetNames[0], sheetNames);
			xls.OnVirtualCellRead(xls, e);
			return !string.IsNullOrEmpty(e.NextSheet);
        }

        internal static bool IsDBNull(TExcelFile xls, int row, int col, string s, string[] blankAs, string[] sheetNames)
        {
            if (xls.VirtualMode)
			{
				return SetVirtualValue(xls, row, col, s, blankAs, sheetNames);
			}

			xls.SetCellFromString(row, col, s, blankAs);
			return true;
        }

		private static bool SetVirtualValue(TExcelFile xls, int row, int col, string s, string[] blankAs, string[] sheetNames)
		{
			int xf = 0;
		    // ConvertString can set xf to a format for the value; a DateTime result is converted
		    // using the workbook's 1904 date setting.
		    CellValue value = new CellValue(xls.ActiveSheet, row, col, xls.ConvertString(new TRichString(s), ref xf, blankAs), -1);
			if (value.Value is DateTime)
			{
				value.Value = TExcelTypes.ConvertToAllowedObject(value.Value, xls.OptionsDates1904);
			}

			value.XF = xf;

			VirtualCellReadEventArgs e = new VirtualCellReadEventArgs(value, sheetNames[0], sheetNames);
			xls.OnVirtualCellRead(xls, e);
			return !string.IsNullOrEmpty(e.NextSheet);
		}

	    internal static void IntDefault(TextWriter tw, TExcelFile xls, char delimiter, TXlsCellRange range, bool hidden, string newLine)
        {
            if (range == null)
            {
                // With no range, the used area of the active sheet from cell 1,1 is exported.
                range = new TXlsCellRange(1, 1, xls.RowCount, xls.GetColCount(xls.ActiveSheet, false));
            }

			for (int row = range.Top; row <= range.Bottom; row++)
			{
				if (!hidden && xls.GetRowHidden(row))  continue;

				int firstCol = range.Left;
				int firstIndex = xls.ColToIndex(row, firstCol);
				int count = xls.ColCountInRow(row) + 1; //col count for the row can be 0 when the file is empty or only contains styles for the currentrow. We still need to stop at least once in the loop.
				// The extra index maxIndex stands for range.Right, so trailing empty columns still
				// get delimiters. Example: with range columns 1 to 3 and a single stored cell in
				// column 1, the output is the value followed by two delimiters and then newLine.
				for (int colIndex = firstIndex, maxIndex = count; colIndex <= maxIndex; colIndex++)
				{					
					int col = (colIndex == maxIndex) ? range.Right : xls.ColFromIndex(row, colIndex);
					if (col < range.Left) continue;

					// Unstored columns in the gap get only a separator; reaching range.Right here
					// ends the line when the next stored cell lies beyond the range.
					for (int c = firstCol; c < col; c++)
					{
						if (c > range.Right) break;  //outside the range.
						if (!hidden && xls.GetColHidden(c)) continue;

						if (c < range.Right) tw.Write(delimiter); else tw.Write(newLine);
					}

					if (col > range.Right) break; //outside the range.
					firstCol = col + 1;

					if (colIndex == maxIndex)
					{
						tw.Write(newLine);
						break; 
					}

					// A hidden column with a value writes nothing, not even its delimiter.
					if (!hidden && xls.GetColHidden(col)) continue;
					int xf = -1;
					object v = xls.GetCellValueIndexed(row, colIndex, ref xf);

					if (xf < 0) xf = 0;

					TUIColor fontColor = TUIColor.Empty;
					string str = (string)TFlxNumberFormat.FormatValue(v, xls.ShouldContain(xf), ref fontColor, xls, true);

					// Quoting always uses a double quote and doubles any embedded one, so a"b is
					// written as "a""b".
					if (NeedsQuote(delimiter, str))

						str = QuoteString(str, "\"");
					tw.Write(str);

					if (col < range.Right) tw.Write(delimiter); else {tw.Write(newLine); break;}
				}
			}
        }

		private static bool NeedsQuote(char delimiter, string s)
		{
			foreach(char c in s)
			{
				if (c == delimiter || c == '"' || c == '\r' || c == '\n') return true;
			}
			return false;
		}


	    internal static void UrlEncoded(TextWriter tw, TExcelFile xls, char fieldDelimiter, bool hidden, string newLine)
	    {
            IntDefault(tw, xls, fieldDelimiter, null, hidden, newLine);
        }

	    private static string QuoteString(string s, string quote)
		{
			return quote + s.Replace(quote, quote + quote) + quote;
		}

		/// <summary>
		/// Collects from the current character up to a delimiter, line break or end of input; a
		/// qualifier met here is kept literally, and c is left on the terminator.
		/// </summary>
		private static void ReadUnquoted(TopologyClient sr, char delimiter, StringBuilder sb, ref int c)
		{
			sb.Length = 0;
			sb.Append((char)c);

			while (c >= 0)
			{
				c = sr.ParseOption();
				if (c == delimiter || c == '\r' || c == '\n'|| c < 0) return;
				sb.Append((char)c);
			}
		}


		/// <summary>
		/// c starts on the opening qualifier; two qualifiers in a row add one literal qualifier,
		/// while any other character after a single qualifier ends the value and stays in c.
		/// Delimiters and line breaks inside the quotes are kept, so "a""b", yields a"b with c left
		/// on the comma.
		/// </summary>
		private static void ReadQuoted(TopologyClient sr, StringBuilder sb, char qualifier, ref int c)
		{
			bool lastQuote = false;
			sb.Length = 0;

			while (c >= 0)
			{
				c = sr.ParseOption();
				if (c < 0) return;
				if (c != qualifier)
				{
					if (lastQuote) return;
				}
				if (lastQuote || c != qualifier)
					sb.Append((char)c);

				lastQuote = (c == qualifier && !lastQuote);
			}
		}
    }
}
