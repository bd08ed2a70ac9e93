/*
 * Reads delimited text into cells and writes a cell range back out as delimited text. VisitTag
 * pulls characters from a TokenRole one at a time, hands quoted fields to PopObject and plain
 * fields to Notify, and stores each field through TestEnumName (kept as text) or TestIfContext
 * (converted). In virtual mode those two raise read events instead of setting cells. OnShown walks
 * a row's stored cells by index, fills the gaps with empty fields, and quotes a value with
 * ExpandUrls when DeleteClient finds a character that would break the layout.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Text;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Helper methods for the TXt2Xls class.
	/// </summary>
	internal static class UnaryMutator
	{

		//This is the state machine that parses the file.
		internal static void VisitTag(TextReader tr, ExcelFile xls, char delimiter, char textQualifier,
			int startRow, int startColumn, ColumnImportType[] columnImport, string[] routeAddress)
		{
			string[] newSheetName = null;

			// In virtual mode the start-reading handler chooses the sheet, and if it names any
			// sheet other than the current one, nothing is read.
			if (xls.VirtualMode)
			{
				newSheetName = new string[] { xls.SheetName };
				VirtualCellStartReadingEventArgs ea = new VirtualCellStartReadingEventArgs(xls);
				xls.OnVirtualCellStartReading(xls, ea);
				if (ea.NextSheet != newSheetName[0])
				{
					return;
				}
			}

			int actualRow = startRow;
			int actualCol = startColumn;
			TokenRole ds = new TokenRole(tr);

			StringBuilder sb = new StringBuilder();
			// A negative ch means end of input. The field readers leave the character that ended
			// the field in ch, so this loop handles that delimiter or line break without reading
			// again. A delimiter only moves to the next column, so an empty field writes no cell.
			int ch = ds.TestClose();
			while (ch >= 0)
			{
				if (ch == textQualifier) PopObject(ds, sb, textQualifier, ref ch);
				else if (ch == delimiter)
				{
					actualCol++;
					ch = ds.TestClose();
					continue;
				}
				else if (ch == 10)
				{
					actualCol = startColumn;
					actualRow++;
					ch = ds.TestClose();
					continue;
				}
				else if (ch == 13)
				{
					// A CR followed by LF counts as one line break, so Windows line endings add no
					// blank rows.
					actualCol = startColumn;
					actualRow++;
					ch = ds.TestClose();
					if (ch == 10) ch = ds.TestClose();
					continue;
				}
				else Notify(ds, delimiter, sb, ref ch);

                // Import types are indexed by the field's offset from startColumn. Because columns
                // advance on delimiters, a skipped field still leaves its column empty. Fields
                // past the end of the array get the default conversion.
                if (columnImport != null && actualCol - startColumn < columnImport.Length)
                {
                    switch (columnImport[actualCol - startColumn])
                    {
                        case ColumnImportType.Skip:
                            continue;

                        case ColumnImportType.Text:
                            if (!TestEnumName(xls, actualRow, actualCol, sb.ToString(), newSheetName)) return;
                            continue;

                        default:
                            if (!TestIfContext(xls, actualRow, actualCol, sb.ToString(), routeAddress, newSheetName)) return;
                            continue;
                    }
                }

				if (!TestIfContext(xls, actualRow, actualCol, sb.ToString(), routeAddress, newSheetName)) return;
			}
		}

		internal static bool TestEnumName(ExcelFile xls, int actualRow, int actualCol, string s, string[] newSheetName)
		{
			if (xls.VirtualMode) return DeferredQuery(xls, actualRow, actualCol, s, newSheetName);

			xls.SetCellValue(actualRow, actualCol, s);
			return true;
		}

		private static bool DeferredQuery(ExcelFile xls, int actualRow, int actualCol, 
			string s, string[] newSheetName)
		{
			VirtualCellReadEventArgs ea = new VirtualCellReadEventArgs(new CellValue(xls.ActiveSheet, actualRow, actualCol, s, -1), newSheetName[0], newSheetName);
			xls.OnVirtualCellRead(xls, ea);
			// The read handler ends the import by setting NextSheet to null or empty, and the
			// false return makes VisitTag and CheckOut stop at once.
			return !String.IsNullOrEmpty(ea.NextSheet);
		}


		internal static bool TestIfContext(ExcelFile xls, int actualRow, int actualCol, string s, string[] routeAddress, string[] newSheetName)
		{
			if (xls.VirtualMode) return VisitAccessor(xls, actualRow, actualCol, s, routeAddress, newSheetName);

			xls.SetCellFromString(actualRow, actualCol, s, routeAddress);
			return true;
		}

		
		private static bool VisitAccessor(ExcelFile xls, int actualRow, int actualCol, 
			string s, string[] routeAddress, string[] newSheetName)
		{
			int xf = 0;
			// ConvertString turns the text into a typed value and reports the chosen format
			// through xf, which is then stored on the cell value. Dates are adjusted for the
			// workbook's 1904 setting before the event sees them.
			CellValue cv = new CellValue(xls.ActiveSheet, actualRow, actualCol,
				xls.ConvertString(new TRichString(s), ref xf, routeAddress), -1);

			if (cv.Value is DateTime) cv.Value = TExcelTypes.ConvertToAllowedObject(cv.Value, xls.OptionsDates1904);
			cv.XF = xf;
			VirtualCellReadEventArgs ea = new VirtualCellReadEventArgs(cv, newSheetName[0], newSheetName);
			xls.OnVirtualCellRead(xls, ea);
			return !String.IsNullOrEmpty(ea.NextSheet);
		}

		internal static void OnShown(TextWriter tw, ExcelFile xls, char delimiter, TXlsCellRange area,
			bool showHidden, string endOfLine)
		{
			if (area == null)
			{
				// With no range given, the whole used area of the active sheet is exported,
				// starting at A1.
				area = new TXlsCellRange(1, 1, xls.RowCount, xls.GetColCount(xls.ActiveSheet, false));
			}
			// Hidden columns at the end of the range give no field: the line ends at the last shown one
			// (a range with no shown column gives empty lines).
			int right = area.Right;
			if (!showHidden) while (right > area.Left && xls.GetColHidden(right)) right--;
			area = new TXlsCellRange(area.Top, area.Left, area.Bottom, right);
			bool noField = !showHidden && right >= area.Left && xls.GetColHidden(right);
			for (int row = area.Top; row <= area.Bottom; row++)
			{
				if (!showHidden && xls.GetRowHidden(row)) continue;
				if (noField) { tw.Write(endOfLine); continue; }
				int startCol = area.Left;
				int i = xls.ColToIndex(row, startCol);
				// lastIndex is one past the last stored cell and acts as a sentinel: for it
				// nextCol becomes area.Right, so the gap loop writes delimiters for the trailing
				// empty columns before the final endOfLine.
				int lastIndex = xls.ColCountInRow(row) + 1;
				for (int j = i; j <= lastIndex; j++)
				{
					int nextCol = j == lastIndex? area.Right: xls.ColFromIndex(row, j);
					if (nextCol < area.Left) continue;
					//Don't show if hidden && not showHidden.
					for (int col = startCol; col < nextCol; col++)
					{
						// Each empty column between startCol and nextCol gets one delimiter, and a
						// gap reaching area.Right ends the line instead. For example, if a row's
						// stored cells sit in columns 2 and 4 of range 1 to 4, the row comes out
						// as ",v2,,v4" and then endOfLine.
						if (col > area.Right) break;
						if (!showHidden &&  xls.GetColHidden(col)) continue;
						if (col < area.Right)
						{
							tw.Write(delimiter);
						}
						else
						{
							tw.Write(endOfLine);
						}
					}
					if (nextCol > area.Right) break;
					startCol = nextCol + 1;
					if (j == lastIndex)
					{
						tw.Write(endOfLine);
						break;
					}
					if (!showHidden && xls.GetColHidden(nextCol)) continue;
					//cell writing loop.
					int xf = -1;
					object value = xls.GetCellValueIndexed(row, j, ref xf);
					if (xf < 0) xf = 0; //the object may not be a cell value.
					TUIColor col1 = TUIColor.Empty;
					string s = (string)TFlxNumberFormat.FormatValue(value, xls.GetFormat(xf).Format, ref col1, xls, true);
					// Fields holding the delimiter, a double quote, CR or LF are wrapped in quotes
					// with inner quotes doubled; with ',' the value a"b becomes "a""b".
					if (DeleteClient(delimiter, s))
					{
						s = ExpandUrls(s, "\"");
					}
					
					tw.Write(s);
					if (nextCol < area.Right)
					{
						tw.Write(delimiter);
					}
					else
					{
						tw.Write(endOfLine);
						break;
					}
				}
			}
		}

		private static bool DeleteClient(char delimiter, string s)
		{
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == delimiter || c == '"' || c == '\r' || c == '\n') return true;
			}
			return false;
		}

		internal static void CreateTestPlan(TextWriter tw, ExcelFile xls, char delimiter, bool showHidden, string endOfLine)
		{
			OnShown(tw, xls, delimiter, null, showHidden, endOfLine);
		}


		private static string ExpandUrls(string s, string quote)
		{
			return quote + s.Replace(quote, quote + quote) + quote;
		}

		/// <summary>
		/// Called with ch on the opening qualifier. t marks a qualifier that is not yet resolved: a
		/// second qualifier right after it appends one literal qualifier, and any other character
		/// ends the field and stays in ch. For example, "a""b", yields a"b and returns with ch on
		/// the comma; line breaks inside the quotes stay in the field.
		/// </summary>
		private static void PopObject(TokenRole ds, StringBuilder sb, char textQualifier, ref int ch)
		{
			bool t = false;
			sb.Length = 0;
			while (ch >= 0)
			{
				ch = ds.TestClose();
				if (ch < 0) return;
				if (ch != textQualifier && t) return;
				if (!t && ch == textQualifier) { t = !t; continue; }
				sb.Append((char)ch);
				t = (ch == textQualifier) ^ t;
			}
		}

		/// <summary>
		/// Reads a plain field from the character already in ch up to a delimiter, CR, LF or the
		/// end of input. Qualifiers inside it are kept as ordinary characters.
		/// </summary>
		private static void Notify(TokenRole ds, char delimiter, StringBuilder sb, ref int ch)
		{
			sb.Length = 0;
			sb.Append((char)ch);
			while (ch >= 0)
			{
				ch = ds.TestClose();
				if (ch == delimiter || ch == 13 || ch == 10 || ch < 0) return;
				sb.Append((char)ch);
			}
		}
	}
}
