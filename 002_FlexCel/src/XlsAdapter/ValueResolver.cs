/*
 * Reads fixed-width text into cells and writes a cell range out as space-padded fixed-width text.
 * CheckOut takes one line at a time and cuts it by the given field widths, passing each piece to
 * the same storing helpers the delimited reader uses. BuildDoc sizes each visible column and pads
 * or cuts each value to fit. With formatted text it also aligns values through AddCompileUnit and
 * LoadNameIndex, letting long text spill into empty cells to its right or across merged cells.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Helper methods for the TXt2Xls class.
	/// </summary>
	internal static class ValueResolver
	{
		//This is the state machine that parses the file.
		internal static void CheckOut(TextReader tr, ExcelFile xls, int[] delims, int startRow, int startColumn, ColumnImportType[] columnImport, string[] routeAddress)
		{
			string[] newSheetName = null;

            if (xls.VirtualMode)
            {
                newSheetName = new string[]{xls.SheetName};
                VirtualCellStartReadingEventArgs ea = new VirtualCellStartReadingEventArgs(xls);
                xls.OnVirtualCellStartReading(xls, ea);
                if (ea.NextSheet != newSheetName[0])
                {
                    return;
                }
            }

			// actualRow starts one above startRow because it is increased before each record is
			// stored, and SpecAdd returning null ends the loop.
			int actualRow = startRow - 1;
			TokenRole ds = new TokenRole(tr); 

			while (true)
			{
				string nextRecord = ds.SpecAdd();
				if (nextRecord == null) break;
				actualRow++;
				int actualCol = startColumn;
				int start = 0;
				for (int i = 0; i < delims.Length; i++)
				{
					if (nextRecord.Length <= start) break;

					// delims holds field widths. The last piece is shortened to what is left, and
					// text beyond the sum of the widths is ignored. For example, widths {3,2,4}
					// split "abcdefg" into "abc", "de" and "fg"; a shorter record simply yields
					// fewer fields.
					int len = Math.Min(delims[i], nextRecord.Length - start);
					string s = nextRecord.Substring(start, len);
					start += len;

                    // Unlike the delimited reader, a skipped field takes no column here, so the
                    // next stored field moves left into its place.
                    if (columnImport != null && i < columnImport.Length)
                    {
                        switch (columnImport[i])
                        {
                            case ColumnImportType.Skip:
                                continue;
                            case ColumnImportType.Text:
                                if (!UnaryMutator.TestEnumName(xls, actualRow, actualCol, s.ToString(), newSheetName)) return;
                                actualCol++;
                                continue;
                            default:
                                if (!UnaryMutator.TestIfContext(xls, actualRow, actualCol, s.ToString(), routeAddress, newSheetName)) return;
                                actualCol++;
                                continue;
                        }
                    }

                    if (!UnaryMutator.TestIfContext(xls, actualRow, actualCol, s.ToString(), routeAddress, newSheetName)) return;
					actualCol++;
				}
			}
		}

    
		internal static void BuildDoc(TextWriter tw, ExcelFile xls, TXlsCellRange area, int[] widths, int charsPerTwip, bool showHidden, bool showFormattedText, string endOfLine)
		{
			if (area == null)
			{
				area = new TXlsCellRange(1, 1, xls.RowCount, xls.GetColCount(xls.ActiveSheet, false));
			}
			for (int row = area.Top; row <= area.Bottom; row++)
			{
				if (!showHidden && xls.GetRowHidden(row)) continue;
				int alteredVal = 0;
				double colWidth = xls.GetColWidth(area.Left);
				string prevValue = String.Empty;
				int spacingBefore = 0;
				bool overflow = false;
				THFlxAlignment overflowAlign = THFlxAlignment.general;
				TCellType overflowType = TCellType.Unknown;
				int sizeAccum = 0;
				for (int col = area.Left; col <= area.Right; col++)
				{
					if (!showHidden && xls.GetColHidden(col)) continue;
					//Read a cell.
					string value = xls.GetStringFromCell(row, col, true).ToString();
                    TFlxFormat frm = null;
                    if (showFormattedText)
                    {
                        frm = xls.GetCellVisibleFormatDef(row, col);
                    }

					// An empty cell continues text that spilled from the previous cell; a cell with its own value
					// cuts that text off and is aligned as itself.
					if (string.IsNullOrEmpty(value))
						value = prevValue;
					else if (!overflow) prevValue = String.Empty;

					//Calculate how much space it  takes.
					int cellCharLen = 0;
					if (widths == null) 
					{
						// With neither widths nor charsPerTwip, each cell is as wide as its own
						// text, so values are written with no padding.
						if (charsPerTwip <= 0)
						{
							cellCharLen = value.Length;
						}
						else
						{
							if (colWidth <= 0.0)
							{
								cellCharLen = 0;
							}
							else
							{
								// The first column is the yardstick. For example, with
								// charsPerTwip 10, a first column of 2000 and this column at 3000,
								// the width is round(10 * 3000 / 2000) = 15 characters.
								cellCharLen = (int)Math.Round(charsPerTwip * (double)xls.GetColWidth(col) / colWidth);
							}
						}
					}
					else
					{
						// Explicit widths are used one per visible column, and once they run out
						// the rest of the row is dropped.
						if (alteredVal >= widths.Length) break;
						cellCharLen = widths[alteredVal];
					}

					alteredVal++;
					if (overflow) //This is an overflowing label, don't recompute sizeaccum. We already got it in the first cell.
					{
						sizeAccum += cellCharLen;	
					}
					else
						sizeAccum = cellCharLen;

					if (value.Length == 0) //The label will start over in this column, write all the space used in the current cell and continue with the next one
					{						//Continueing is a bit faster than recursion, and it will not happen in almost all tables.
						spacingBefore += cellCharLen;
						continue;
					}

					// Alignment stays left unless formatted text is requested and no spilled text
					// is being continued. An overflow keeps the alignment and type taken at its
					// first cell.
					THFlxAlignment align = THFlxAlignment.left;
					TCellType t;
					if (overflow)
					{
						align = overflowAlign;
						t = overflowType;
					}
					else
					{
						object o = xls.GetCellValue(row, col);
						if (o is TFormula fm) o = TExcelTypes.AdjustTag(fm.Result);
						t = TExcelTypes.ObjectToCellType(o); 
						if (showFormattedText && frm != null && prevValue.Length == 0)
						{
							align = LoadNameIndex(t, frm);
						}
					}
					
					// Left-aligned text gets the pending space from earlier empty cells written in
					// front of it; other alignments fold that space into the width instead.
					if (align == THFlxAlignment.left) tw.Write(new string(' ', spacingBefore));
					else
					{
						//Check if the label starts in this cell or earlier.
						TXlsCellRange bounds = xls.CellMergedBounds(row, col);
						// overflow means a merged range goes on to the right of this cell. Its
						// text is written only at the range's last column, sized over the whole
						// span.
						overflow = bounds.Right > col;
						if (bounds.Right > col) //This is an overflow cell.
						{
							spacingBefore += cellCharLen;
							if (col == bounds.Left) //Overflow label starts here, read format
							{
								prevValue = value;
								overflowAlign = align;
								overflowType = t;
							}

							continue; //Don't write anything but spacing.
						}
						else //It is not an overflow cell, but the previous was. 
						{
							if (bounds.Right > bounds.Left)
							{
								value = prevValue;
								prevValue = string.Empty;
							}
							overflowAlign = THFlxAlignment.left;
							overflowType = TCellType.Unknown;
							overflow = false;
							// Adding spacingBefore makes the width cover the earlier cells of the
							// span, and any empty cells before it, so the alignment applies across
							// all of them.
							cellCharLen += spacingBefore;
						}
					}
					spacingBefore = 0;
					if (value.Length > cellCharLen)
					{
						if (showFormattedText && align == THFlxAlignment.right) //Cut from left instead of right.
						{
							if (t == TCellType.Number)
							{
								tw.Write(new string('#', cellCharLen));
							}
							else
							{
								tw.Write(value.Substring(value.Length-cellCharLen));
							}
						}
						else
							tw.Write(value.Substring(0, cellCharLen));

						// The cut-off rest of non-right-aligned text is kept to spill into the
						// following empty cells, or it is written after the row ends.
						if (showFormattedText && align != THFlxAlignment.right) prevValue = value.Substring(cellCharLen);
					}
					else
					{
						int compileUnit = cellCharLen - value.Length;
						// AddCompileUnit writes the leading spaces for the alignment and returns
						// the trailing count; text that is already spilling stays left-aligned.
						if (showFormattedText && prevValue.Length == 0) compileUnit = AddCompileUnit(tw, align, value.Length, cellCharLen, sizeAccum);

						tw.Write(value);
						tw.Write(new string(' ', compileUnit));

						prevValue = string.Empty;
					}
				}
				if (showFormattedText && prevValue.Length > 0)
				{
					tw.Write(prevValue);
				}
				prevValue = String.Empty;
				tw.Write(endOfLine);
			}
		}

		/// <summary>
		/// Splits the free space cellLen - stringLen into leading and trailing spaces. Centering
		/// works within the span sizeAccum, and the extra cellLen - sizeAccum spaces go in front.
		/// For example, cellLen 10, sizeAccum 10 and a text of 4 give 3 spaces before and return 3
		/// for after. Right alignment puts all the space before; left returns it all.
		/// </summary>
		private static int AddCompileUnit(TextWriter tw, THFlxAlignment align, int stringLen, int cellLen, int sizeAccum)
		{
			int compileUnit = cellLen - stringLen;			
			switch (align)
			{
				case THFlxAlignment.center:
					int initialCompileUnit = (sizeAccum - stringLen) / 2;
					if (initialCompileUnit < 0) {tw.Write(new string(' ', compileUnit)); return 0;};
                    tw.Write(new string(' ', (cellLen - sizeAccum) + initialCompileUnit));
					return sizeAccum - initialCompileUnit - stringLen;
				
				case THFlxAlignment.right:
					tw.Write(new string(' ', compileUnit));
					return  0;
				default:
					return compileUnit;
			}
		}

		/// <summary>
		/// Maps a format's horizontal alignment to left, center or right. General depends on the
		/// value type: booleans and errors are centered, strings and unknown values go left, and
		/// numbers and other types go right. Both center kinds give center, and any other alignment
		/// gives left.
		/// </summary>
		public static THFlxAlignment LoadNameIndex(TCellType t, TFlxFormat frm)
		{
			switch (frm.HAlignment)
			{
				case THFlxAlignment.general:
					return ModifyRoute(t);

				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					return THFlxAlignment.center;

				case THFlxAlignment.right:
					return THFlxAlignment.right;

				default:
					return THFlxAlignment.left;
			}
		}

		private static THFlxAlignment ModifyRoute(TCellType t)
		{
			switch(t)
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
