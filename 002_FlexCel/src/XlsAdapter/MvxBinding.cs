using System;
using FlexCel.Core;
using System.IO;
#if (COMPACTFRAMEWORK)
#endif

namespace FlexCel.XlsAdapter
{
	static class MvxBinding
	{
		#region MissingJson
		internal static void MissingJson(TextReader inStream, ExcelFile workbook, int[] columnWidths, int firstRow, int firstCol, ColumnImportType[] columnFormats, string[] dateFormats)
		{
			#region Init
			string[] overrideOutput = null;
			if (workbook.VirtualMode)
			{
				overrideOutput = new string[] {workbook.SheetName};
				VirtualCellStartReadingEventArgs args = new VirtualCellStartReadingEventArgs(workbook);
				workbook.OnVirtualCellStartReading(workbook, args);
				if (args.NextSheet != overrideOutput[0]) return;
			}

			int currentRow = checked(firstRow - 1);
			ReaderBase r =new ReaderBase(inStream);
			#endregion

			while(true)
			{
				string currentLine = r.Indenting();
				if (currentLine == null) return;

				#region ProcessLine
				currentRow = checked(currentRow + 1);
				int visualColumn = firstCol;
				int lineIndex = 0;
				for (int i = 0; i < columnWidths.Length; i = checked(i + 1))
				{
					if (currentLine.Length <= lineIndex) 
						break; //No more data, do not insert any more columns.

					int columnLength = Math.Min(columnWidths[i], checked(currentLine.Length - lineIndex));
					string fieldStringArray = currentLine.Substring(lineIndex, columnLength);
					lineIndex = checked(lineIndex + columnLength);

					if (columnFormats != null && i < columnFormats.Length)
					{
						switch (columnFormats[i])
						{
							case ColumnImportType.Skip:
								continue; //do nothing. 
							case ColumnImportType.Text:
								if (!FuncUtil.GetXrdsUrl(workbook, currentRow, visualColumn, fieldStringArray.ToString(), overrideOutput)) return;
								visualColumn = checked(visualColumn + 1);
								continue;
							default:
								if (!FuncUtil.Adjust(workbook, currentRow, visualColumn, fieldStringArray.ToString(), dateFormats, overrideOutput)) return;
								visualColumn = checked(visualColumn + 1);
								continue;
						}						
					}

					if (!FuncUtil.Adjust(workbook, currentRow, visualColumn, fieldStringArray.ToString(), dateFormats, overrideOutput)) return;
					visualColumn = checked(visualColumn + 1);
				}
				#endregion
			}
		}
		#endregion

		#region SaveAsText
		internal static void DrawPolygonal(TextWriter outStream, ExcelFile workbook, TXlsCellRange range, int[] fixedColumnWidths, int charactersForFirstColumn, bool exportHidden, bool keepAlignment, string lineEnd)
		{
			if (range == null) range = new TXlsCellRange(1, 1, workbook.RowCount, workbook.GetColCount(workbook.ActiveSheet, false));
			int sheetRowcount = range.Bottom; for (int row = range.Top; row <= sheetRowcount; row = checked(row + 1))
			{
				if (exportHidden || !workbook.GetRowHidden(row))
				{
					#region Init
					int colIndex = 0;
					double firstColWidth = workbook.GetColWidth(range.Left);
					string prevText = string.Empty;
					int deletedChars = 0;
					bool forceLeftAlign = false;
					THFlxAlignment cellHAlignment = THFlxAlignment.general;
					TCellType cellType = TCellType.Unknown;
					int shift = 0;
					#endregion

					for (int col = range.Left; col <= range.Right; col = checked(col + 1))
					{
						if (exportHidden || !workbook.GetColHidden(col))
						{
							string text = workbook.GetStringFromCell(row, col, true).ToString();
							TFlxFormat fmt = null;
							if (keepAlignment) fmt = workbook.GetCellVisibleFormatDef(row, col);
							if (String.IsNullOrEmpty(text)) text = prevText;

							#region ColWidth
							int finalColWidth = 0;
							if (fixedColumnWidths == null)
							{
								if (charactersForFirstColumn <= 0) finalColWidth = text.Length;
								else
								{
									if (firstColWidth <= 0) finalColWidth = 0;
									else
										finalColWidth = checked((int)Math.Round(charactersForFirstColumn * (double)workbook.GetColWidth(col) / firstColWidth));
								}
							}
							else
							{
								if (colIndex >= fixedColumnWidths.Length) break;
								finalColWidth = fixedColumnWidths[colIndex];
							}
							colIndex = checked(colIndex + 1);
							if (forceLeftAlign) shift = checked(shift + finalColWidth);
							else shift = finalColWidth;
							#endregion

							#region UnmergeCell
							if (text.Length == 0)
							{
								deletedChars = checked(deletedChars + finalColWidth);
							}
							else
							{
								THFlxAlignment colHAlignment = THFlxAlignment.left;
								TCellType colCellType;
								if (forceLeftAlign)
								{
									colHAlignment = cellHAlignment;
									colCellType = cellType;
								}
								else
								{
									object r = workbook.GetCellValue(row, col);
									TFormula formula = r as TFormula;
									if (formula != null) r = TExcelTypes.OnResumed(formula.Result);
									colCellType = TExcelTypes.ObjectToCellType(r);
									if (keepAlignment && fmt != null && prevText.Length == 0) colHAlignment = ExtractDate(colCellType, fmt);
								}

								if (colHAlignment == THFlxAlignment.left)
									outStream.Write(new string(' ', deletedChars));
								else
								{
									TXlsCellRange mergedBounds = workbook.CellMergedBounds(row, col);
									forceLeftAlign = mergedBounds.Right > col;
									if (mergedBounds.Right > col)
									{
										deletedChars = checked(deletedChars + finalColWidth);
										if (col != mergedBounds.Left) continue;
										prevText = text;
										cellHAlignment = colHAlignment;
										cellType = colCellType;
										continue;
									}
									if (mergedBounds.Right > mergedBounds.Left) //If merged blank, do not process previously saved text.
									{
										text = prevText;
										prevText = string.Empty;
									}
									cellHAlignment = THFlxAlignment.left;
									cellType = TCellType.Unknown;
									forceLeftAlign = false;
									finalColWidth = checked(finalColWidth + deletedChars);
								}
								deletedChars = 0;
								#endregion

								#region FillPadding
								if (text.Length > finalColWidth)
								{
									if (keepAlignment && colHAlignment == THFlxAlignment.right)
									{
										if (colCellType == TCellType.Number)
											outStream.Write(new string('#', finalColWidth));
										else
											outStream.Write(text.Substring(checked(text.Length - finalColWidth)));
									}
									else
										outStream.Write(text.Substring(0, finalColWidth));

									if (keepAlignment && colHAlignment != THFlxAlignment.right)
									{
										prevText = text.Substring(finalColWidth);
									}
								}
								else
								{
									int finalSpace = checked(finalColWidth - text.Length);
									if (keepAlignment && prevText.Length == 0) finalSpace = WriteLeadingSpaces(outStream, colHAlignment, text.Length, finalColWidth, shift);
									outStream.Write(text);
									outStream.Write(new string(' ', finalSpace));
									prevText = string.Empty;
								}
								#endregion
							}
						}
					} //col

					#region Cleanup
					if (keepAlignment && prevText.Length > 0)
						outStream.Write(prevText);

					prevText = string.Empty;
					outStream.Write(lineEnd);
					#endregion
				}
			} //row
		}

		#region Helpers
		private static int WriteLeadingSpaces(TextWriter outStream, THFlxAlignment alignment, int textLength, int colWidth, int totalWidth)
		{
			int finalSpace = checked(colWidth - textLength);
			switch (alignment)
			{
				case THFlxAlignment.center:
					int left = checked(totalWidth - textLength) / 2;
					if (left < 0)
					{
						outStream.Write(new string(' ', finalSpace));
						return 0;
					}
					outStream.Write(new string(' ', checked(colWidth - totalWidth + left)));
					return checked(totalWidth - left - textLength);
				case THFlxAlignment.right:
					outStream.Write(new string(' ', finalSpace));
					return 0;
				default:
					return finalSpace;
			}
		}

		public static THFlxAlignment ExtractDate(TCellType cellType, TFlxFormat format)
		{
			switch (format.HAlignment)
			{
				case THFlxAlignment.general:
					return GetGeneralAlignment(cellType);
				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					return THFlxAlignment.center;
				case THFlxAlignment.right:
					return THFlxAlignment.right;
				default:
					return THFlxAlignment.left;
			}
		}

		private static THFlxAlignment GetGeneralAlignment(TCellType cellType)
		{
			switch (cellType)
			{
				case TCellType.Bool:
				case TCellType.Error:
					return THFlxAlignment.center;
				case TCellType.String:
				case TCellType.Unknown:
					return THFlxAlignment.left;
				case TCellType.Number:
				default:
					return THFlxAlignment.right;
			}
		}
		#endregion
		#endregion
	}
}
