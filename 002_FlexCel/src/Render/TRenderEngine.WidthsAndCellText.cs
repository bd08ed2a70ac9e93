/*
 * Part of the render engine that converts worksheet geometry into points and draws single cells.
 * Column widths come from a cached window filled by CacheColWidths or, outside that window,
 * straight from xls. They are scaled by colWidthUnitsPerPoint and zoomFactor, and SumColWidths
 * turns them into the offsets that GetObjectRect, GetCellPoint, StatusOnLeave and ToPhysicalPath
 * use. When rightToLeft is set, those offsets are measured from the right edge instead of the
 * left. ToPhysicalPath sends any cell of a merged range to the range's top-left cell, formats its
 * value and, for empty cells, redraws neighbours whose text may overflow into them.
 */
using FlexCel.Core;
using System;
using System.Globalization;

namespace FlexCel.Render
{
	internal partial class TRenderEngine: IObjectPositionProvider
	{
		#region privateshared
		/// <summary>
		/// Rebuilds the map at index from scratch, walking every merged range in xls with one
		/// shared TCellMergedState until CellMergedNext returns null.
		/// </summary>
		protected void MapMergedCells(TXlsCellRange range, int index)
		{
			spannedCells[index] = new TMergedCellMap();

			TCellMergedState mergedState = TCellMergedState.Init();
			for (;;)
			{
				TXlsCellRange merged = xls.CellMergedNext(ref mergedState);
				if (merged == null) break;

				// Clips the merged range to range; when they don't intersect, left exceeds right
				// or top exceeds bottom and the loops below add nothing.
				int left = Math.Max(merged.Left, range.Left);
				int right = Math.Min(merged.Right, range.Right);
				int top = Math.Max(merged.Top, range.Top);
				int bottom = Math.Min(merged.Bottom, range.Bottom);

				for (int col = left; col <= right; col++)
				{
					for (int row = top; row <= bottom; row++)
					{
						// Each covered cell stores the whole merged range, not the clipped part,
						// so lookups still see its true bounds.
						spannedCells[index][IdMap0.SetSnapshot(row, col)] = merged;
					}
				}
			}
		}
		#endregion
		#region privateperexecutionengine
		/// <summary>
		/// Grows the cached window only when range reaches past it; otherwise the cache is left
		/// untouched and nothing is re-read.
		/// </summary>
		protected void CacheColWidths(TXlsCellRange range)
		{
			int[] oldWidths = cachedColWidths;

			int oldFirstCol = firstCachedCol;
			if (range.Left < firstCachedCol || range.Right > firstCachedCol + cachedColWidths.Length)
			{
				// The new window is the union of old and requested columns. Example: cache
				// starting at 1 with 10 entries and range 5..15 gives firstCachedCol 1, lastCol
				// max(15, 11) = 15 and 15 entries.
				firstCachedCol = Math.Min(oldFirstCol, range.Left);
				int lastCol = Math.Max(range.Right, oldFirstCol + oldWidths.Length);
				cachedColWidths = new int[lastCol - firstCachedCol + 1];

				// Old values are not copied over; every column in the new window is read again
				// from xls.
				for (int col = firstCachedCol; col < firstCachedCol + cachedColWidths.Length; col++)
				{
					cachedColWidths[col - firstCachedCol] = xls.GetColWidth(col, true);
				}
			}
		}

		/// <summary>
		/// Replaces the entry at index with a new TObjectIndex built from row, col and range, then
		/// fills it from xls through AddObjects.
		/// </summary>
		private void  UnboxIfNeeded (int index, TXlsCellRange range, int row, int col)
		{
			cellBlocks[index] = new TObjectIndex(row, col, range);
			cellBlocks[index].AddObjects(xls);
		}
		#endregion
		#region columnwidth

		/// <summary>
		/// Width of the row-heading column: HeadingColWidth when positive, a default of 920 units
		/// when zero, or a measured width when negative.
		/// </summary>
		protected double GetHeadingColWidth (int maxRow)
		{
			const int DefaultColWidth = 920;

			double colWidth = DefaultColWidth;
			if (xls.HeadingColWidth > 0)
				colWidth = xls.HeadingColWidth;

			// Negative HeadingColWidth means the width is measured from the widest digit in the
			// default font.
			if (xls.HeadingColWidth < 0)
			{
				TFlxFont defaultFont = xls.GetDefaultFontNormalStyle;
    			TUIFont uiFont = fontCache.OpenIfClosed(defaultFont, zoomFactor);
                // The measured width is cached in lastWidth against lastIndex, so it is only
                // recomputed when maxRow changes.
                if (lastWidth > 0 && lastIndex == maxRow) return lastWidth;
				// Measures one more character than maxRow has digits. Example: maxRow 1500 has 4
				// digits, so five copies of the widest digit are measured.
				lastWidth = uiFont.GetWidth(new string(GetWidestDigit(uiFont), CountDigits(maxRow) + 1), 72, TFlxReadingOrder.LeftToRight);
                if (lastWidth == 0) FlxMessages.ThrowException(FlxErr.ErrFontInvalid, uiFont.Name);
				lastIndex = maxRow;
                return lastWidth;
			}

			// Fixed widths are converted from column units to points and scaled by zoom and
			// overflowScale; the measured branch above returns without that scaling.
			return colWidth / colWidthUnitsPerPoint * zoomFactor * overflowScale;
		}

		/// <summary>
		/// Returns the digit with the largest measured width; ties keep the earlier digit, and '0'
		/// is returned if every width is zero.
		/// </summary>
		private char GetWidestDigit(TUIFont font)
		{
			char widestChar = '0';
			double maxWidth = 0;
			for (char ch = '0'; ch <= '9'; ch++)
			{
				double width = font.GetWidth(ch.ToString(), 72, TFlxReadingOrder.LeftToRight);
				if (width > maxWidth)
				{
					widestChar = ch;
					maxWidth = width;
				}
			}
			return widestChar;
		}

		/// <summary>
		/// Counts the characters of the decimal text, e.g. 1048576 gives 7.
		/// </summary>
		private int CountDigits(int value)
		{
			return value.ToString().Length;
		}

		/// <summary>
		/// Columns inside the cached window use cachedColWidths; any other column is read directly
		/// from xls, so results are the same either way.
		/// </summary>
		protected double GetColWidthInPoints(int col)
		{
			if (col < firstCachedCol || col - firstCachedCol >= cachedColWidths.Length)
			{
				return xls.GetColWidth(col, true) / colWidthUnitsPerPoint * zoomFactor;
			}
			return cachedColWidths[col - firstCachedCol] / colWidthUnitsPerPoint * zoomFactor;
		}
		#endregion
		#region width
		/// <summary>
		/// Signed width of the columns from firstCol up to but not including lastCol. Example: (3,
		/// 5) gives w3 + w4, (5, 3) gives -(w3 + w4), and equal arguments give 0.
		/// </summary>
		protected double SumColWidths(int firstCol, int lastCol)
		{
			double w = 0;
			for (int i = firstCol; i < lastCol; ++i)
				w += GetColWidthInPoints(i);

			for (int i = firstCol - 1; i >= lastCol; --i)
				w -= GetColWidthInPoints(i);
			return w;
		}
		#endregion

		/// <summary>
		/// Rectangle of the single cell at row and col, placed offsetX and offsetY from cellRect's
		/// left edge, or from its right edge going leftwards when rightToLeft.
		/// </summary>
		private TUIRectangle AttachDragDrop(int row, int col, double offsetY, double offsetX, ref TUIRectangle cellRect, ref TXlsCellRange range)
		{
			if (rightToLeft)
			{
				double colWidth = GetColWidthInPoints(col);
				return new TUIRectangle(
					cellRect.Right - offsetX - colWidth,
					cellRect.Top + offsetY,
					colWidth,
					GetRowHeightInPoints(row));
			}

			return new TUIRectangle(
				cellRect.Left + offsetX,
				cellRect.Top + offsetY,
				GetColWidthInPoints(col),
				GetRowHeightInPoints(row));
		}

		/// <summary>
		/// Converts a client anchor into points inside rect, with range's top-left cell as origin.
		/// Dx is in 1/1024 of the column width and Dy in 1/255 of the row height. Example: Dx1 512
		/// in a 40 pt column adds 20 pt. In right to left output, Col2 gives the left edge and Col1
		/// the right edge.
		/// </summary>
		public TUIRectangle GetObjectRect(TXlsCellRange range, TUIRectangle rect, TClientAnchor anchor)
		{
			if (rightToLeft)
			{
				return TUIRectangle.FromLTRB(
					rect.Right - (SumColWidths(range.Left, anchor.Col2) + anchor.Dx2 * GetColWidthInPoints(anchor.Col2) / 1024),
					rect.Top + GetRowOffsetInPoints(range.Top, anchor.Row1) + anchor.Dy1 * GetRowHeightInPoints(anchor.Row1) / 255,
					rect.Right - (SumColWidths(range.Left, anchor.Col1) + anchor.Dx1 * GetColWidthInPoints(anchor.Col1) / 1024),
					rect.Top + GetRowOffsetInPoints(range.Top, anchor.Row2) + anchor.Dy2 * GetRowHeightInPoints(anchor.Row2) / 255);
			}
			return TUIRectangle.FromLTRB(
				rect.Left + SumColWidths(range.Left, anchor.Col1) + anchor.Dx1 * GetColWidthInPoints(anchor.Col1) / 1024,
				rect.Top + GetRowOffsetInPoints(range.Top, anchor.Row1) + anchor.Dy1 * GetRowHeightInPoints(anchor.Row1) / 255,
				rect.Left + SumColWidths(range.Left, anchor.Col2) + anchor.Dx2 * GetColWidthInPoints(anchor.Col2) / 1024,
				rect.Top + GetRowOffsetInPoints(range.Top, anchor.Row2) + anchor.Dy2 * GetRowHeightInPoints(anchor.Row2) / 255);
		}

		/// <summary>
		/// X is the far edge of col, since the sum includes col itself, measured from rect's left
		/// or, in right to left output, from its right. Y adds the row offset from range.Top. This
		/// method never returns null.
		/// </summary>
		public TPointF? GetCellPoint(TXlsCellRange range, TUIRectangle rect, int row, int col)
		{
			if (rightToLeft)
			{
				return new TPointF(
					rect.Right - SumColWidths(range.Left, col + 1),
					rect.Top + GetRowOffsetInPoints(range.Top, row));
			}
			return new TPointF(
				rect.Left + SumColWidths(range.Left, col + 1),
				rect.Top + GetRowOffsetInPoints(range.Top, row));
		}
		#region pathtophysical


		/// <summary>
		/// Column heading text: the number in current culture when R1C1 is on, otherwise the column
		/// letters.
		/// </summary>
		private TRichString TestNaN (int col)
		{
			return new TRichString(xls.OptionsR1C1 ? col.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(col), ValidateResult.GetStringIndex<TRTFRun>(), xls);
		}


		private TRichString DivideTest (int row)
		{
			return new TRichString(row.ToString(CultureInfo.CurrentCulture), ValidateResult.GetStringIndex<TRTFRun>(), xls);
		}


		/// <summary>
		/// Delegates measurement to TTextWrapper using this engine's canvas, font cache and zoom.
		/// </summary>
		private TUISize ValidateTag (TUIFont font, TTextAndUnicodeInfo text, out double height)
		{
			return TTextWrapper.MeasureText (canvas, fontCache, zoomFactor, font, text, out height);
		}


		/// <summary>
		/// Draws one cell, or header cell when row or col is 0, into cellRect. It handles merged
		/// ranges, reading order and text overflow. Returns early with nothing drawn when
		/// xls is null.
		/// </summary>
		private void ToPhysicalPath (int col, int row, int outputCol, int outputRow, TUIRectangle cellRect, TUIRectangle clipRect, TSpannedCells spillCells, bool render, bool skipMergedCells, AEventAccessor overflowDirection, TPageBlock block)
		{
			if (xls == null)
			{
				return;
			}

			// Cell margin scales with print DPI and zoom; CellMarginFactor is a percentage.
			double margin = xls.CellMarginFactor * PrintDpi * zoomFactor / 100;
			bool wrap = false;
			bool valueFlag = false;
			bool alignFlag = false;

			THFlxAlignment hAlign = THFlxAlignment.general;
			TVFlxAlignment vAlign = TVFlxAlignment.bottom;
			double rotation = 0;
			bool vertical = false;
			bool shrinkToFit = false;
			double valueOffset = 0;
			TUIColor fontColor = Colors.Black;
			TFlxFont font = xls.GetDefaultFont;
			TSubSuperscript linkElement = new TSubSuperscript(TFlxFontStyles.None);
			TAlignSide slot = TAlignSide.EndPoints;

			TVAlignSide quoteFlags = TVAlignSide.InDoubleQuote;
			double indent = 0;
			double leftOffset = 0;
			bool skipText = false;

			TRichString text = new TRichString();

			TFlxReadingOrder readingOrder = TFlxReadingOrder.Context;

            TAdaptativeFormats adaptativeFormat = null;
			bool isMerged = false;
			// Heading cells, where row or col is 0, skip this block and keep the default font,
			// alignment and empty text set above.
			if (row > 0 && col > 0)
			{
                TXlsCellRange mergedRange = GetSpan(row, col, out isMerged);

				if (isMerged && skipMergedCells)
				{
					return;
				}

                // For an unmerged cell whose span reaches past col, the spillCells entries of this
                // row from col up to mergedRange.Right are cleared.
                if (!isMerged && mergedRange.Right > col && spillCells != null)
				{
					for (int spillCol = col; spillCol < mergedRange.Right; spillCol++)
					{						
						spillCells[IdMap0.SetSnapshot(row, spillCol)] = null;
					}
				}

				// In right to left output the cell grows leftwards: the range ends at the right edge
				// of its first column, which lies the columns before col to the right of col.
				if (rightToLeft)
				{
					double rangeRight = cellRect.Right + SumColWidths(mergedRange.Left, col);
					if (mergedRange.Left != mergedRange.Right)
					{
						cellRect.Width = SumColWidths(mergedRange.Left, mergedRange.Right + 1);
					}
					cellRect.X = rangeRight - cellRect.Width;
				}
				else
				{
					// Moves the rectangle left and up to the range's top-left corner and widens it
					// to the whole range. Example: drawing C3 of merged B2:D3 shifts left by B's
					// width and up by row 2's height, then covers columns B..D and rows 2..3.
					if (col > mergedRange.Left)
					{
						cellRect.X -= SumColWidths(mergedRange.Left, col);
					}
					if (mergedRange.Left != mergedRange.Right)
					{
						cellRect.Width = SumColWidths(mergedRange.Left, mergedRange.Right + 1);
					}
				}

				if (row > mergedRange.Top)
				{
					cellRect.Y -= GetRowOffsetInPoints(mergedRange.Top, row);
				}
				if (mergedRange.Top != mergedRange.Bottom)
				{
					cellRect.Height = GetRowOffsetInPoints(mergedRange.Top, mergedRange.Bottom + 1);
				}

				// Only the top-left cell of a merged range draws; any other cell recurses with the
				// enlarged rectangle, and that call finds col and row equal to the range start.
				if (col > mergedRange.Left || row > mergedRange.Top)
				{
					ToPhysicalPath(mergedRange.Left, mergedRange.Top, outputCol, outputRow, cellRect, clipRect, spillCells, render, skipMergedCells, overflowDirection, block);
					return;
				}


				object value = GetDisplayedValue(row, col);
				// Formulas show either their text or their adjusted result, depending on
				// showFormulaText.
				TFormula formula = value as TFormula;
				if (formula != null)
				{
					if (showFormulaText)
					{
						value = formula.Text;
					}
					else
					{
						value = TExcelTypes.AdjustTag(formula.Result);
					}
				}
				TFlxFormat format = GetCellFormat(row, col, isMerged, render, out TDrawingConditionalFormat conditionalFormat);
				readingOrder = format.ReadingOrder;

				InnerRun(value, format, ref valueFlag, ref valueOffset, ref slot);

				wrap = format.WillWrap;
				if (!valueFlag && wrap && !CV_special.Center(format.Format, '\n'))
				{
					wrap = false;
				}

				fontColor = format.Font.Color.ToColor(xls, Colors.Black);
				// Works on a clone of the format's font, which FromOrdinal receives below.
				font = (TFlxFont)format.Font.Clone();

				// Conditional drawing via FromOrdinal runs only when rendering in colour; it sets
				// leftOffset and skipText, which otherwise stay 0 and false.
				if (render && !blackAndWhite)
				{
					FromOrdinal(xls, format, conditionalFormat, font, cellRect, margin, out leftOffset, out skipText);
				}

				linkElement = new TSubSuperscript(format.Font.Style);

				rotation = GetTextRotationAngle(format.Rotation, out vertical, rightToLeft);
				// Shrink to fit is ignored when the format wraps.
				shrinkToFit = format.ShrinkToFit && !format.WillWrap;
				hAlign = format.HAlignment;
				RemoveRecord(hAlign, ref slot, out alignFlag);
				vAlign = format.VAlignment;

				InitObj2(vAlign, rotation, ref quoteFlags);

				// Number formatting may change fontColor; adaptive formats then rewrite the text
				// with their separators before Arabic shaping.
				text = TFlxNumberFormat.FormatValue(value, format.Format, ref fontColor, xls, out bool hasDate, out bool hasTime, out adaptativeFormat);
				if (adaptativeFormat != null && !adaptativeFormat.IsEmpty)
				{
					text = new TRichString(adaptativeFormat.ApplySeparators(text.ToString()));
				}

				text = TTextRenderer.ShapeArabic(text, printOverflow, format.ReadingOrder, arabicShaper);
				if (format.Indent != 0)
				{
					// Indent level times 3 space widths of font 0, times 0.743. Example: level 2
					// with space width 4 gives 17.832; the setting below decides whether zoom
					// applies.
					indent = format.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(xls) * 0.743;

					switch (xls.CellIndentationRendering)
					{
						case TCellIndentationRendering.ScaleIndentationWithPrintScale:
							indent *= zoomFactor;
							break;

						case TCellIndentationRendering.DontScaleIndentationWithPrintScaleExceptWhenPrintHeadings:
							if (xls.PrintHeadings)
							{
								indent *= zoomFactor;
							}
							break;
					}
				}
			}

			// Row headings of rows without automatic height are drawn bold in navy.
			if (col == 0 && row > 0 & !xls.GetAutoRowHeight(row))
			{
				font.Style |= TFlxFontStyles.Bold;
				fontColor = Colors.Navy;
			}

			// Headings use column labels on row 0 and row numbers in column 0; the corner cell
			// keeps empty text.
			if (col == 0 || row == 0)
			{
				slot = TAlignSide.SrcPtrs;
				if (row == 0 && col != 0)
				{
					text = TestNaN(col);
				}
				else if (row != 0)
				{
					text = DivideTest(row);
				}
			}

			// An empty cell draws nothing itself, but neighbours may spill into it, so the nearest
			// non-empty cells to its left and right are redrawn here when their text can overflow.
			if (IsEmptyCell(row, col))
			{
				if (overflowDirection != AEventAccessor.SendingSpeed)
				{
					// Walks back through the row's used-column indexes past empty cells; an index
					// of 0 or less means no neighbour was found.
					int prevIndex = xls.ColToIndex(row, col) - 1;
					while (prevIndex > 0 && IsEmptyCell(row, xls.ColFromIndex(row, prevIndex)))
						prevIndex--;

					if (prevIndex > 0)
					{
						int prevCol = xls.ColFromIndex(row, prevIndex);
						if (CanOverflowRight(row, prevCol))
						{
							// Neighbour bounds are measured from this cell. Example: this cell at
							// x 200, neighbour two columns left, widths 50: left 100, right 150.
							StatusOnLeave(col, ref cellRect, prevCol, out double prevLeft, out double prevRight);

							ToPhysicalPath(prevCol, row, outputCol, outputRow, TUIRectangle.FromLTRB(prevLeft, cellRect.Top, prevRight, cellRect.Bottom), clipRect, spillCells, render, skipMergedCells, overflowDirection, block);
						}
					}
				}

				// Same search to the right, bounded by the row's column count.
				if (overflowDirection != AEventAccessor.Inaccessible)
				{
					int nextIndex = xls.ColToIndex(row, col);
					while (nextIndex > 0 && nextIndex <= xls.ColCountInRow(row) && IsEmptyCell(row, xls.ColFromIndex(row, nextIndex)))
						nextIndex++;

					if (nextIndex > 0 && nextIndex <= xls.ColCountInRow(row))
					{
						int nextCol = xls.ColFromIndex(row, nextIndex);
						if (CanOverflowLeft(row, nextCol))
						{
							StatusOnLeave(col, ref cellRect, nextCol, out double nextLeft, out double nextRight);

							ToPhysicalPath(nextCol, row, outputCol, outputRow, TUIRectangle.FromLTRB(nextLeft, cellRect.Top, nextRight, cellRect.Bottom), clipRect, spillCells, render, skipMergedCells, overflowDirection, block);
						}
					}
				}
				return;
			}

			// Distributed alignment splits half the indent onto each side of the text rectangle.
			double distributedIndent = hAlign == THFlxAlignment.distributed ? indent * 0.5 : 0;

			TUIRectangle textRect = leftOffset > 0 || distributedIndent > 0 ? new TUIRectangle(cellRect.Left + leftOffset + distributedIndent, cellRect.Top, cellRect.Width - leftOffset - 2 * distributedIndent, cellRect.Height) : cellRect;

			// Content cells are wrapped in begin and end tags whenever rendering, even when
			// skipText hides the text.
			if (render && block == TPageBlock.Content)
			{
				canvas.TagCellBegin(outputRow, outputCol);
			}

			if (!skipText)
			{
				TTextAndUnicodeInfo textInfo = new TTextAndUnicodeInfo(text, readingOrder);
				OnPostScavenge(xls, canvas, fontCache, zoomFactor, printOverflow, this, col, row, ref textRect, ref clipRect, spillCells, render, skipMergedCells, margin, wrap, alignFlag, hAlign, vAlign, rotation, vertical, font, ref fontColor, ref linkElement, ref slot, quoteFlags, indent, textInfo, isMerged, valueFlag, valueOffset, adaptativeFormat, shrinkToFit, rightToLeft);
			}
			if (render && block == TPageBlock.Content)
			{
				canvas.TagContentEnd();
			}
		}


		/// <summary>
		/// Bounds of column col measured from firstCol's edge of cellRect; SumColWidths goes
		/// negative when col lies before firstCol, so neighbours on either side work. In right to
		/// left output both edges are mirrored from the right.
		/// </summary>
		private void StatusOnLeave (int firstCol, ref TUIRectangle cellRect, int col, out double left, out double right)
		{
			if (rightToLeft)
			{
				left = cellRect.Right - SumColWidths(firstCol, col + 1);
				right = cellRect.Right - SumColWidths(firstCol, col);
			}
			else
			{
				left = cellRect.Left + SumColWidths(firstCol, col);
				right = cellRect.Left + SumColWidths(firstCol, col + 1);
			}
		}
		#endregion
	}
}
