/*
 * Converts between fixed-width text and sheet cells. Test2Keys reads lines from a TextReader, cuts
 * each into fields by the widths in Declaration, and writes them into consecutive rows and
 * columns, with per-column handling taken from KeyValue. TestDecode does the reverse: it pads or
 * truncates each cell's text to a column width. When CurrentView is set, it also applies the
 * cell's horizontal alignment and lets overflowing text spill into empty cells to the right.
 * TestMoveTo, AddParam and ParseBoolean supply the alignment rules that TestDecode uses.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal static class Detail
	{
		internal static void Test2Keys(TextReader ExceptionCode, ExcelFile TypeInstance, int[] Declaration, int Northing, int TextVersion, ColumnImportType[] KeyValue, string[] VirtualPaths)
		{
			string[] SheetNames = null;
			// In virtual mode the start-reading event is raised first, and the import stops unless
			// the handler leaves NextSheet equal to the current sheet name.
			if (TypeInstance.VirtualMode)
			{
				SheetNames = new string[] { TypeInstance.SheetName };
				VirtualCellStartReadingEventArgs e = new VirtualCellStartReadingEventArgs(TypeInstance);
				TypeInstance.OnVirtualCellStartReading(TypeInstance, e);
				if (e.NextSheet != SheetNames[0]) return;
			}

			// Set one below the first row because Row is incremented before each line is written.
			int Row = Northing - 1;

			AdHocHandler ah = new AdHocHandler(ExceptionCode);
			while (true)
			{
				string Buffer = ah.OnBufferClosed();
				// A null line ends the import.
				if (Buffer == null) return;
				Row++;
				int Column = TextVersion;
				int j = 0;
				for (int i = 0; i < Declaration.Length; i++)
				{
					// Short lines end early. With widths {3, 5} and the line "abcdefg", the fields
					// are "abc" and "defg", and any further widths are ignored.
					if (Buffer.Length <= j) break;

					int cLen = Math.Min(Declaration[i], Buffer.Length - j);
					string cellValue = Buffer.Substring(j, cLen);
					j += cLen;

					if (KeyValue != null && (i < KeyValue.Length))
					{
						switch(KeyValue[i])
						{
							// A skipped field does not advance Column, so the next kept field
							// lands in the same column.
							case ColumnImportType.Skip:
								continue;
							case ColumnImportType.Text:
								// A false result from either writer ends the whole import, not
								// just the current line.
								if (!DropPlace.GetProvider(TypeInstance, Row, Column, cellValue.ToString(), SheetNames)) return;
								Column++;
								continue;
						}
					}

					// Fields with no KeyValue entry, or with a type other than Skip or Text, are
					// written with VirtualPaths.
					if (!DropPlace.Explain(TypeInstance, Row, Column, cellValue.ToString(), VirtualPaths, SheetNames)) return;
					Column++;
				}
			}
		}

		internal static void TestDecode(TextWriter JobHasFired, ExcelFile Value2,
			TXlsCellRange SpaceId,
			int[] StartsWithAny,
			int ValueIndex,
			bool ViewState,
			bool CurrentView,
			string WhenExpression)
		{
			// A null range means the whole used area of the active sheet, starting at row 1,
			// column 1.
			if (SpaceId == null) 
			{
				SpaceId = new TXlsCellRange(1, 1, Value2.RowCount, Value2.GetColCount(Value2.ActiveSheet, false));
			}

			for (int Row = SpaceId.Top; Row <= SpaceId.Bottom; Row++)
			{
				if (!ViewState && Value2.GetRowHidden(Row)) continue;

				int useStartWithAny = 0;
				// The reference width comes from the range's first column, even when that column
				// is hidden.
				double firstColWidth = Value2.GetColWidth(SpaceId.Left);

				// SpaceStr holds text carried on to later cells: either overflow from a cell that
				// was too narrow, or the text of a merged block waiting for its last column.
				// SpaceToWrite counts the padding owed by preceding empty cells.
				string SpaceStr = string.Empty;
				int SpaceToWrite = 0;
				bool InMerged = false;
				THFlxAlignment MergeAlignment = THFlxAlignment.general;
				TCellType mergedType = TCellType.Unknown;

				int TabAcumulate = 0;

				for (int Col = SpaceId.Left; Col <= SpaceId.Right; Col++)
				{
					if (!ViewState && Value2.GetColHidden(Col)) continue;


					string s = Value2.GetStringFromCell(Row, Col, true).ToString();
					TFlxFormat Fmt = null;
					if (CurrentView) Fmt = Value2.GetCellVisibleFormatDef(Row, Col);

					// Empty cells take the carried text, so overflow continues into them.
					if (string.IsNullOrEmpty(s)) s = SpaceStr;

					int SpaceCol = 0;

					if (StartsWithAny == null)
					{
						// With ValueIndex zero or less, each cell is written at its own length.
						// Otherwise widths scale with column width: ValueIndex 10, a first column
						// of 2000 and this column at 3000 give 15 characters.
						if (ValueIndex <= 0) SpaceCol = s.Length;
						else if (firstColWidth <= (double)0) SpaceCol = 0;
						else SpaceCol = (int)Math.Round((double)ValueIndex * Value2.GetColWidth(Col) / firstColWidth);
					}
					else
					{
						// With explicit widths, the row ends once every listed width has been used
						// by a visible column.
						if (useStartWithAny >= StartsWithAny.Length) break;
						SpaceCol = StartsWithAny[useStartWithAny];
					}
							
					useStartWithAny++;

					if (InMerged)
					{
						TabAcumulate += SpaceCol;
					}
					else
					{
						TabAcumulate = SpaceCol;
					}
					if (s.Length == 0)
					{
						SpaceToWrite += SpaceCol;
						continue;
					}
					
					THFlxAlignment Alignment = THFlxAlignment.left;
					TCellType CellType;

					if (InMerged)
					{
						Alignment = MergeAlignment;
						CellType = mergedType;
					}
					else
					{
						object v = Value2.GetCellValue(Row, Col);
                        if (v is TFormula f) v = TExcelTypes.DualIdentifier(f.Result);
						CellType = TExcelTypes.ObjectToCellType(v);
						if (CurrentView && (Fmt != null) && (SpaceStr.Length == 0)) Alignment = AddParam(CellType, Fmt);
					}

					// Left-aligned text is preceded by the owed padding; other alignments absorb
					// that padding into their width below.
					if (Alignment == THFlxAlignment.left) JobHasFired.Write(new string(' ', SpaceToWrite));
					else
					{
						TXlsCellRange ma = Value2.CellMergedBounds(Row, Col);
						// For a merge extending past this column, the width is accumulated and the
						// first cell's text, alignment and type are kept until the merge's last
						// column.
						InMerged = ma.Right > Col;
						if (ma.Right > Col)
						{
							SpaceToWrite += SpaceCol;
							if (Col != ma.Left) continue;
							SpaceStr = s;
							MergeAlignment = Alignment;
                            mergedType = CellType;
						//don't draw a tab past the merged cells.
							continue;
						}
						else if (ma.Right > ma.Left)
						{
							s = SpaceStr;
							SpaceStr = string.Empty;
						}
						MergeAlignment = THFlxAlignment.left;
						mergedType = TCellType.Unknown;

						InMerged = false;

						// Adding the owed padding to the width makes the text align over the full
						// span.
						SpaceCol = SpaceCol + SpaceToWrite;
					}

					SpaceToWrite = 0;
					if (s.Length > SpaceCol)
					{
						// Text too long for its width is cut. Right-aligned numbers become a run
						// of '#', and right-aligned text keeps its end. Anything else keeps its
						// start, with the rest saved in SpaceStr for the next cells when
						// CurrentView is set.
						if (CurrentView && Alignment == THFlxAlignment.right)
						{
							if (CellType == TCellType.Number) JobHasFired.Write(new string('#', SpaceCol));
							else JobHasFired.Write(s.Substring(s.Length - SpaceCol));
						}
						else JobHasFired.Write(s.Substring(0, SpaceCol));
						if (CurrentView) {if (Alignment != THFlxAlignment.right) SpaceStr = s.Substring(SpaceCol);}
					}
					else
					{
						int TabToWrite = SpaceCol - s.Length;
						// TestMoveTo writes leading padding only when nothing is being carried,
						// and the trailing count it returns is written after the text.
						if (CurrentView && SpaceStr.Length == 0) TabToWrite = TestMoveTo(JobHasFired, Alignment, s.Length, SpaceCol, TabAcumulate);
						JobHasFired.Write(s);
						JobHasFired.Write(new string(' ', TabToWrite));
						SpaceStr = string.Empty;
					}
				}

				// Overflow still pending at the end of the row is written before WhenExpression,
				// which ends each row.
				if (CurrentView && (SpaceStr.Length > 0)) JobHasFired.Write(SpaceStr);
				SpaceStr = string.Empty;

				JobHasFired.Write(WhenExpression);
			}
		}

		/// <summary>
		/// Writes the leading spaces and returns the trailing count for text of length InnerRoot in
		/// a width of SecureTcpPort, centering within FieldHandle. For length 4, width 10 and
		/// FieldHandle 10, hWidth is 3, giving three spaces before and three after. A negative
		/// hWidth puts all the padding first.
		/// </summary>
		static int TestMoveTo(TextWriter FlyWeight, THFlxAlignment Seconds, int InnerRoot, int SecureTcpPort, int FieldHandle)
		{
			int TabToWrite = SecureTcpPort - InnerRoot;
			switch(Seconds)
			{
				case THFlxAlignment.center:
					int hWidth = (FieldHandle - InnerRoot) / 2;
					if (hWidth < 0)
					{
						FlyWeight.Write(new string(' ', TabToWrite));
						return 0;
					}
					FlyWeight.Write(new string(' ', SecureTcpPort - FieldHandle + hWidth));
					return FieldHandle - hWidth - InnerRoot;

				case THFlxAlignment.right:
					FlyWeight.Write(new string(' ', TabToWrite));
					return 0;

				default:
					return TabToWrite;
			}
		}

		/// <summary>
		/// Any alignment not listed is treated as left, and general alignment follows the cell's
		/// value type.
		/// </summary>
		public static THFlxAlignment AddParam(TCellType Amounts, TFlxFormat MenuIcon)
		{
			switch (MenuIcon.HAlignment)
			{
				case THFlxAlignment.general:
					return ParseBoolean(Amounts);

				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					return THFlxAlignment.center;

				case THFlxAlignment.right:
					return THFlxAlignment.right;
			}

			return THFlxAlignment.left;
		}

		/// <summary>
		/// Booleans and errors are centered, strings and unknown values go left, and numbers and
		/// every other type go right.
		/// </summary>
		private static THFlxAlignment ParseBoolean(TCellType FilterStart)
		{
			switch (FilterStart)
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
