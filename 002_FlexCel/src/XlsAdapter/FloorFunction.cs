/*
 * Moves cell data between a workbook and fixed-width text. TryGetPairFrom reads lines from a
 * TextReader through RedFixture and cuts each line into pieces using a list of widths. It hands
 * every piece to DebuggerTarget to be stored in the sheet, and stops the whole import as soon as
 * one store returns false. ShortDateTest goes the other way: it writes each row of a range as
 * padded fields and ends each row with a given separator string. When formats are requested,
 * ErrorMessage3 and TraceTransfer choose a cell's horizontal alignment and Iterate writes leading
 * padding, while text that does not fit is carried into the following cells.
 */
using System;
using System.IO;

using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	#region FloorFunction
	internal static class FloorFunction
	{
		#region Delimited Text
		/// <summary>
		/// Rows start at MaxMessageSize and columns at SomeBool. ServerUrl holds the width of each
		/// field in order, CanThrow optionally gives each field an import kind, and EncodedValue is
		/// passed through to every non-text conversion. Fields beyond the end of CanThrow are
		/// imported the same way as fields whose kind is neither Text nor Skip.
		/// </summary>
		internal static void TryGetPairFrom(TextReader MetaObject, ExcelFile OpenImpl, int[] ServerUrl, int MaxMessageSize, int SomeBool, ColumnImportType[] CanThrow, string[] EncodedValue)
		{
            string[] sheets = null;
            // In virtual mode the import targets only the current sheet. Listeners of the start
            // event may set another sheet in NextSheet, and any change makes the method return
            // before reading a single line.
            if (OpenImpl.VirtualMode)
            {
                sheets = new string[1] { OpenImpl.SheetName };
                VirtualCellStartReadingEventArgs args = new VirtualCellStartReadingEventArgs(OpenImpl);
                OpenImpl.OnVirtualCellStartReading(OpenImpl, args);
                if (args.NextSheet != sheets[0]) return;
            }

            // Starts one below the first row because the counter is bumped before each line is
            // stored, so the first line lands on row MaxMessageSize.
            int r = MaxMessageSize - 1;

			RedFixture sr = new RedFixture(MetaObject);
			while(true)
			{
				string s = sr.GetListRoot();
				if (s == null) break;
				
				r++; //don't touch this unless you change TRowData.ImportData to do empty lines itself.

				// c tracks the destination column separately from the field index i, because
				// skipped fields consume text but no column.
				for(int c = SomeBool, sOffset = 0, i = 0; i < ServerUrl.Length; i++)
				{
					// A line shorter than the widths simply ends early, and the remaining columns
					// of that row are left untouched.
					if (s.Length <= sOffset) break;
	
					// The last field may be shorter than its width: widths {3,5} on the line
					// "abcdefg" give "abc" and "defg".
					int CuttedSize = Math.Min(ServerUrl[i], s.Length - sOffset);
					string val = s.Substring(sOffset, CuttedSize);
					sOffset += CuttedSize;

					if (CanThrow != null && i < CanThrow.Length) 
					{
						switch(CanThrow[i])
						{
                            // Skip consumes the field's characters without writing anything or
                            // advancing the column.
                            case ColumnImportType.Skip: continue;
                            case ColumnImportType.Text:
                                // A false result from either store aborts the rest of the import,
                                // not just this line.
                                if (!DebuggerTarget.CacheIndex(OpenImpl, r, c, val.ToString(), sheets)) return;
							    c++;
							    continue;
                            default:
                                if (!DebuggerTarget.ReadAsInt32Int(OpenImpl, r, c, val.ToString(), EncodedValue, sheets)) return;
							    c++;
							    continue;
						}
					}

					if (!DebuggerTarget.ReadAsInt32Int(OpenImpl, r, c, val.ToString(), EncodedValue, sheets)) return;
					c++;
				}
			}
		}
		#endregion

        #region Fixed Width Text
        /// <summary>
        /// CloseAll is the range to print, NewPassword includes hidden rows and columns, IsUsed
        /// applies cell formats for alignment and overflow, and SessionHandle ends each row. Widths
        /// come either from NumberMoved, one per printed column, or are derived from Deselect.
        /// </summary>
        internal static void ShortDateTest(TextWriter IsOverride, ExcelFile RogueProperty, TXlsCellRange CloseAll, int[] NumberMoved, int Deselect, bool NewPassword, bool IsUsed, string SessionHandle)
        {
            //Sheet or range to print
            if (CloseAll == null)
            {
                // The whole-sheet default runs from row 1, column 1 to the last used row and the
                // column count of the active sheet.
                CloseAll = new TXlsCellRange(1, 1, RogueProperty.RowCount, RogueProperty.GetColCount(RogueProperty.ActiveSheet, false));
            }

            //For all rows, print each cell in its own row
            for (int r = CloseAll.Top; r <= CloseAll.Bottom; r++)
            {
                if (!NewPassword && RogueProperty.GetRowHidden(r)) continue;

                // Width of preceding empty cells not yet written. It is emitted as spaces before
                // left-aligned text, or otherwise added to the width of the next text.
                int FillDataWithFormat = 0; //to support center, general and left format

                // Width of the first column of the range, used as the unit when scaling column
                // widths to characters.
                double Seconds = RogueProperty.GetColWidth(CloseAll.Left); 
                // Text still to be printed in the following cells: either the overflow of a cut
                // value or the stored text of a merged range.
                string OverrideProperty = string.Empty;
                int i = 0;
                // True while walking the cells of a merged range to the right of its first cell.
                // PartSpecifier and ProjectType keep that first cell's alignment and type, and
                // TotalContentSize sums the widths across the range.
                bool InCustomAttribute = false;
                THFlxAlignment PartSpecifier = THFlxAlignment.general;
                TCellType ProjectType = TCellType.Unknown;
                int TotalContentSize = 0;

                for (int c = CloseAll.Left; c <= CloseAll.Right; c++)
                {
                    if (!NewPassword && RogueProperty.GetColHidden(c)) continue;

                    string cVal = RogueProperty.GetStringFromCell(r, c, true).ToString();

                    TFlxFormat fmt = null;
                    if (IsUsed) 
                    {
                        fmt = RogueProperty.GetCellVisibleFormatDef(r,c);
                    }

                    //when using the ugly nested if blocks that follow, don't forget we must print the string in 1 of 7 cases:
                    //1) normal cell
                    //2) left cell that continues in right
                    //3) right cell that was empty and continues in the left
                    //4) merged cells where we are in the left
                    //5) Left cell that did not have any content so the mergedcell string prints here.
                    //6) right cell that had content, so the merged cell string is in the left cell	(we must use the bounds in this case)
                    //7) right cell that had empty content, so it follws the left cell (we must use the bounds also in this case)

                    if (string.IsNullOrEmpty(cVal)) cVal = OverrideProperty; //case 3, 7
                    int ColWidth = 0;
                    if (NumberMoved == null)
                    {
                        // With no width list and Deselect not positive, each field is exactly as
                        // wide as its text, so no padding or cutting happens.
                        if (Deselect <= 0 )
                        {
                            ColWidth = cVal.Length;
                        }
                        else if (Seconds <= 0d)
                        {
                            ColWidth = 0;
                        }
                        else
                        {
                            // The first column gets Deselect characters and the others scale by
                            // their width ratio: Deselect 10, first column width 2000 and this
                            // column 3000 give 15.
                            ColWidth = (int)Math.Round(((double)Deselect * ((double)RogueProperty.GetColWidth(c))/Seconds));
                      }
                    }
                    else
                    {
                        // When the width list runs out, the rest of the row is skipped. The
                        // counter i advances only for printed columns.
                        if (i >= NumberMoved.Length) break;
                        ColWidth = NumberMoved[i];
                    }
                    i++;

                    if (InCustomAttribute)
                    {
                        TotalContentSize += ColWidth;
                    }
                    else
                    {
                        TotalContentSize = ColWidth;
                    }


                    // An empty cell with nothing carried in only adds its width to the pending
                    // blank space.
                    if (cVal.Length == 0)  //case 1,2,4
                    {
                        FillDataWithFormat += ColWidth;
                        continue;
                    }

               
                    //Behaves just the same as EXCEL. we use always the left value even if the right cell has a different alignment.
                    THFlxAlignment HJustify = THFlxAlignment.left;
                    TCellType JustCells;
                    if (InCustomAttribute)
                    {
                        HJustify = PartSpecifier;
                        JustCells = ProjectType;
                    }
                    else
                    {
                        object objValue = RogueProperty.GetCellValue(r,c);
                        TFormula form = objValue as TFormula;
                        // A formula is typed by its result, so a formula returning a number counts
                        // as a number.
                        if (form != null) objValue = TExcelTypes.OnLeave1(form.Result);
						JustCells = TExcelTypes.ObjectToCellType(objValue);
                        // Format alignment is looked up only when no overflow text is being
                        // carried in, so carried text stays left-aligned.
                        if (IsUsed && fmt != null && OverrideProperty.Length == 0) HJustify = ErrorMessage3(JustCells, fmt); 
                    }


                    if (HJustify == THFlxAlignment.left)
                    {
                        IsOverride.Write(new string(' ', FillDataWithFormat));
                    }
                    else
                    {
                        // Non-left text is checked against the merged bounds. While the merge
                        // continues to the right, output is deferred and widths accumulate, and
                        // the first cell's text is kept to be printed at the merge's last cell.
                        TXlsCellRange cr = RogueProperty.CellMergedBounds(r,c);
                        InCustomAttribute = cr.Right > c;
 
                        if (cr.Right > c)
                        {
                            FillDataWithFormat += ColWidth;
                            if (c != cr.Left) continue;
                            OverrideProperty = cVal;
                            PartSpecifier = HJustify;
                            ProjectType = JustCells;
                            continue;
                        }
                        else if (cr.Right > cr.Left)
                        {
                            // At the last cell of a merge, the stored text replaces this cell's
                            // own value.
                            cVal = OverrideProperty;
                            OverrideProperty = string.Empty;
                        }
                        // Once a merged or non-left cell is resolved, the state resets so the next
                        // cell starts fresh, and the pending blank width is added to this cell's
                        // width.
                        HJustify = THFlxAlignment.left;
                        ProjectType = TCellType.Unknown;
                        InCustomAttribute = false;

                        //right alignment
                        ColWidth += FillDataWithFormat;
                    }
                    FillDataWithFormat = 0;
                
                    // Text wider than its field is cut. With formats on and no right alignment,
                    // the rest is kept so it can continue in the next cells.
                    if (cVal.Length > ColWidth) 
                    {
                        if (IsUsed && HJustify == THFlxAlignment.right) 
                        {
                            // A number that does not fit is shown as a run of # characters, while
                            // other right-aligned text keeps its rightmost characters.
                            if (JustCells == TCellType.Number)
                            {
                                IsOverride.Write(new string('#', ColWidth));
                            }
                            else
                            {
                                IsOverride.Write(cVal.Substring(cVal.Length - ColWidth));
                            }
                        }
                        else
                        {
                            IsOverride.Write(cVal.Substring(0, ColWidth));
                        }
                        if (IsUsed && HJustify != THFlxAlignment.right) OverrideProperty = cVal.Substring(ColWidth);

                    }
                    else
                    {
                        // Trailing padding. With formats on and nothing carried in, Iterate writes
                        // any leading padding and returns what is left to write after the text.
                        int Entry = ColWidth - cVal.Length;
                        if (IsUsed && OverrideProperty.Length == 0) Entry = Iterate(IsOverride, HJustify, cVal.Length, ColWidth, TotalContentSize);
        
                        IsOverride.Write(cVal);
                        IsOverride.Write(new string(' ', Entry));
                        OverrideProperty = string.Empty;
                    }
                }

                // Overflow still pending at the end of the row is written after the last field so
                // the text is not lost.
                if (IsUsed && OverrideProperty.Length > 0) IsOverride.Write(OverrideProperty);
                OverrideProperty = string.Empty;
                IsOverride.Write(SessionHandle);
            }
        }

        /// <summary>
        /// Writes the leading spaces for text of LogOutput characters in a field of SuperProp
        /// characters, and returns the trailing spaces still due. Centering uses the whole merged
        /// width DefaultVisible: field 10, total 10 and text 4 give r = 3, so 3 spaces go before
        /// and 3 after. A total narrower than the text puts all the padding before.
        /// </summary>
        private static int Iterate(TextWriter IsGeneric, THFlxAlignment Siblings, int LogOutput, int SuperProp, int DefaultVisible)
        {
            int Length = SuperProp - LogOutput;
            switch (Siblings)
            {
                case THFlxAlignment.center:
                    int r = (DefaultVisible - LogOutput) / 2; //justify center
                    if (r < 0)
                    {
                        IsGeneric.Write(new string(' ', Length));
                        return 0;
                    }
                    IsGeneric.Write(new string(' ', SuperProp - DefaultVisible + r));
                    return DefaultVisible - r - LogOutput;

                case THFlxAlignment.right:
                    IsGeneric.Write(new string(' ', Length));
                    return 0;

                default:
                    return Length;
            }
        }

        /// <summary>
        /// Maps a format's horizontal alignment to left, center or right. General alignment depends
        /// on the cell's value type, both center kinds become center, and any other setting counts
        /// as left.
        /// </summary>
        public static THFlxAlignment ErrorMessage3(TCellType IsSealed, TFlxFormat Overview)
        {
            switch (Overview.HAlignment)
            {
                case THFlxAlignment.general:
                    return TraceTransfer(IsSealed);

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
        /// General alignment by type: booleans and errors are centered, strings and unknown values
        /// go left, and numbers and every other type go right.
        /// </summary>
        private static THFlxAlignment TraceTransfer(TCellType DataSize)
        {
            switch (DataSize)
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

    }
    #endregion
}
