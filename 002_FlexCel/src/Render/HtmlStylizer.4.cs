/*
 * Draws a rendered sheet range: the row and column headings with their grid outline, each cell and
 * merged-cell fragment row by row, and the resolved border of each cell edge. VerifyNotRegex
 * creates one pen and font, and CreateCtor walks the columns and then the rows, adding up their
 * sizes and calling back into GetAction and CronSchedule for each heading. TranslateTake sets the
 * clip area, decides whether anything needs drawing, then draws cells through GetHttpMethod or
 * Replace7 and finally the object and comment layers. The border helpers compare a cell's own
 * border with its neighbour's opposite border, keep the heavier style, and clear edges that lie
 * inside a merged range.
 */
using System;
using System.IO;
using FlexCel.Core;


namespace FlexCel.Render
{
	internal partial class HtmlStylizer : ErrorModel
	{
        /// <summary>
        /// Draws the heading row, the heading column and the outline around them. The pen lives
        /// only inside the using block, so the two local callbacks that capture it must run before
        /// the block ends.
        /// </summary>
        private void VerifyNotRegex(TUIRectangle printArea, double tableWidth, TUIRectangle clipRect, double curColumnSplitWidth, double curRowSplitHeight, TXlsCellRange cr, MemberMapping headerBound, int horCellOffset)
		{
            bool printHeadings = AlphaBlending.PrintHeadings;
            TFlxFont fHeading = AlphaBlending.GetDefaultFontNormalStyle;

            // All heading labels use the workbook's default normal-style font, converted once here
            // and shared by every heading.
            TUIFont headingFont = TState.VisitNewLine(fHeading, Confidential);
            TUITextDecoration headingUnderline = ExcelFont.ConvertTextDecoration(fHeading);

			using (TUIPen headingPen = TUIPen.Create(Colors.Black, Confidential))
			{
				headingPen.Width = DefaultLines;

				// Callback for CreateCtor: draws one column heading between x1 and x2, passing
				// along the captured pen, font and underline.
				void DrawGrid(double x1, double x2, int col)
				{
					GetAction(printArea, tableWidth, curRowSplitHeight, x1, x2, headingPen, col, headingFont, headingUnderline);
				}

				// Callback for CreateCtor: draws one row heading between y1 and y2.
				void DrawHeaders(double y1, double y2, int row)
				{
					CronSchedule(printArea, tableWidth, curColumnSplitWidth, horCellOffset, y1, y2, headingPen, row, headingFont, headingUnderline);
				}

				// Returns the right edge after the last column and the bottom edge after the last
				// row, and draws each heading along the way when headings are on.
				CreateCtor(printArea, curColumnSplitWidth, curRowSplitHeight, cr, headerBound, horCellOffset, printHeadings, DrawGrid, DrawHeaders, out var latestSourceColWidth, out var latestSourceTableHeight);

				if (printHeadings || AlphaBlending.PrintGridLines)
				{
					// Each heading call narrows the clip to its own cell, so the clip must be
					// reset to the whole area before the separator lines and the outline are
					// drawn.
					AssetLinks.SetClipReplace(clipRect);
				}

				if (printHeadings)
				{
					// startX is the left edge of the heading column and endX its right edge; both
					// pass through PopulateStream, so they can end up in mirrored order.
					double startX = PopulateStream(printArea.Left + curColumnSplitWidth, tableWidth);
					double endX = PopulateStream(printArea.Left + curColumnSplitWidth + IsStaticClass(horCellOffset) + DefaultLines, tableWidth);

					// The first line runs down the right side of the heading column to the table
					// bottom. The second runs under the heading row, from the heading column's
					// left edge to the right edge of the last column.
					AssetLinks.DrawLine(headingPen, endX, printArea.Top + curRowSplitHeight, PopulateStream(printArea.Left + IsStaticClass(horCellOffset) + DefaultLines + curColumnSplitWidth, tableWidth), latestSourceTableHeight);
					AssetLinks.DrawLine(headingPen, startX, printArea.Top + curRowSplitHeight + SkipName() + DefaultLines, PopulateStream(latestSourceColWidth, tableWidth), printArea.Top + SkipName() + DefaultLines + curRowSplitHeight);
				}

				if (printHeadings || AlphaBlending.PrintGridLines)
				{
					// With both border offsets at zero, the rectangle spans from the split offsets
					// to the accumulated right and bottom edges, so the outline encloses both
					// headings and the cells.
					TUIRectangle textRect = TestMoveLeft(printArea, tableWidth, curColumnSplitWidth, curRowSplitHeight, latestSourceColWidth, latestSourceTableHeight, 0, 0);

					AssetLinks.DrawRectangle(headingPen, textRect.Left, textRect.Top, textRect.Width, textRect.Height);
				}
			}
		}

		/// <summary>
		/// Advances x across the columns and then y down the rows, starting past the heading column
		/// or heading row when headings are printed. Indexes before the range start are repeated
		/// header columns or rows. Example: with cr.Left = 10 and GetOffset(10) = 2, c runs 8, 9,
		/// 10…; c = 8 maps to headerBound.NotEqual + 0 and c = 9 to NotEqual + 1, and then the
		/// range's own columns follow.
		/// </summary>
		private void CreateCtor(TUIRectangle printArea, double curColumnSplitWidth, double curRowSplitHeight, TXlsCellRange cr, MemberMapping headerBound, int horCellOffset, bool printHeadings, Action<double, double, int> drawGrid, Action<double, double, int> drawHeaders, out double latestSourceColWidth, out double latestSourceTableHeight)
		{
			latestSourceColWidth = printHeadings ? IsStaticClass(horCellOffset) : 0;
			latestSourceColWidth += printArea.Left + DefaultLines + curColumnSplitWidth;

			for (int c = cr.Left - headerBound.GetOffset(cr.Left); c <= cr.Right; c++)
			{
				int cell = c;

				bool outside = c < cr.Left;

				if (outside)
				{
					cell = headerBound.NotEqual + (c - cr.Left + headerBound.GetOffset(cr.Left));
				}

				// Each column adds its width to the running edge. The callback receives the old
				// and new edges, so every heading gets exactly the span of its column.
				double newLatestSourceColWidth = latestSourceColWidth + ConvertToShort(cell);

				if (printHeadings)
				{
					drawGrid?.Invoke(latestSourceColWidth, newLatestSourceColWidth, cell);
				}

				latestSourceColWidth = newLatestSourceColWidth;
			}

			// Same walk for rows, using EnqueuWorkItem and TargetsByLevel for the repeated rows
			// and UrlRegex for each row height.
			latestSourceTableHeight = printHeadings ? SkipName() : 0;
			latestSourceTableHeight += printArea.Top + DefaultLines + curRowSplitHeight;

			for (int r = cr.Top - headerBound.EnqueuWorkItem(cr.Top); r <= cr.Bottom; r++)
			{
				int row = r;

				bool outside = r < cr.Top;

				if (outside)
				{
					row = headerBound.TargetsByLevel + (r - cr.Top + headerBound.EnqueuWorkItem(cr.Top));
				}

				double newLatestSourceTableHeight = latestSourceTableHeight + UrlRegex(row);

				if (printHeadings)
				{
					drawHeaders?.Invoke(latestSourceTableHeight, newLatestSourceTableHeight, row);
				}

				latestSourceTableHeight = newLatestSourceTableHeight;
			}
		}

        /// <summary>
        /// Draws one row heading: a separator line at the row's top and, if the row is tall enough,
        /// its number centered in the heading column. The clip is widened by one line width
        /// vertically so the separator is not cut off.
        /// </summary>
        private void CronSchedule(TUIRectangle printArea, double tableWidth, double curColumnSplitWidth, int horCellOffset, double rowHeightAcum, double newTblHeight, TUIPen headingPen, int rowHeading, TUIFont headingFont, TUITextDecoration headingUnderline)
		{
            double x1 = PopulateStream(printArea.Left + curColumnSplitWidth, tableWidth);
            double x2 = PopulateStream(printArea.Left + curColumnSplitWidth + IsStaticClass(horCellOffset) + DefaultLines, tableWidth);

			AssetLinks.SetClipReplace(SetToolTip(x1, rowHeightAcum - DefaultLines, x2, newTblHeight + DefaultLines));
			AssetLinks.DrawLine(headingPen, x1, rowHeightAcum, x2, rowHeightAcum);
			// Rows no more than 0.072 high get only the separator line, not a label, which keeps
			// numbers from being squeezed into near-hidden rows.
			if (newTblHeight - rowHeightAcum > 0.07200000000000001)
			{
				AssetLinks.SetClipReplace(SetToolTip(x1, rowHeightAcum, x2, newTblHeight));
				// Row headings always show the plain row number, formatted with the current
				// culture.
				TTextAndUnicodeInfo s = new TTextAndUnicodeInfo(rowHeading.ToString(System.Globalization.CultureInfo.CurrentCulture), TFlxReadingOrder.Context);
				double tw = AssetLinks.MeasureString(s,
					headingFont, new TPointF(0, 0), null).Width;
				double twAll = FpSave ? -tw : tw; //I do this conditional instead of simply using "tw", because if I re-measure the string later, it might have some sub-pixel rendering and display slighlty different, specially in east asian languages.

				// Centers the label horizontally. Example: with a heading column 30 wide and text
				// 10 wide, the text starts 10 past the column's left edge before mapping; twAll is
				// negated when FpSave is set so the offset still centers on the flipped axis.
				double tx = PopulateStream(printArea.Left + curColumnSplitWidth + (IsStaticClass(horCellOffset) - twAll) / 2, tableWidth);

				// tx is passed by reference to DrawString, and the y given is the bottom edge of
				// the row.
				AssetLinks.DrawString(s, headingFont, headingUnderline, AssetLinks.BrushesBlack, ref tx,
					newTblHeight, false, tw);
			}
		}

        /// <summary>
        /// Draws one column heading: a vertical line at the column's left edge spanning the heading
        /// row and, if the column is wider than 0.072, its label centered between the two edges.
        /// </summary>
        private void GetAction(TUIRectangle printArea, double tableWidth, double curRowSplitHeight, double colWidthAcum, double newColWidth, TUIPen headingPen, int colHeading, TUIFont headingFont, TUITextDecoration headingUnderline)
		{
			double lineX = PopulateStream(colWidthAcum, tableWidth);
            AssetLinks.SetClipReplace(SetToolTip(PopulateStream(colWidthAcum - DefaultLines, tableWidth), printArea.Top + curRowSplitHeight, PopulateStream(newColWidth + DefaultLines, tableWidth), printArea.Top + curRowSplitHeight + SkipName() + DefaultLines));
			AssetLinks.DrawLine(headingPen, lineX, printArea.Top + curRowSplitHeight, lineX, printArea.Top + curRowSplitHeight + SkipName() + DefaultLines);
			if (newColWidth - colWidthAcum > 0.07200000000000001)
			{
				AssetLinks.SetClipReplace(SetToolTip(lineX, printArea.Top + curRowSplitHeight, PopulateStream(newColWidth, tableWidth), printArea.Top + curRowSplitHeight + SkipName() + DefaultLines));
				// The label is the column number in R1C1 mode; otherwise it is the letter form
				// from EncodeColumn.
				TTextAndUnicodeInfo s = new TTextAndUnicodeInfo(ManagedType.OptionsR1C1 ? colHeading.ToString(System.Globalization.CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(colHeading), TFlxReadingOrder.Context);
				double tw = AssetLinks.MeasureString(s,
					headingFont, new TPointF(0, 0), null).Width;
				double twAll = FpSave ? -tw : tw; //I do this conditional instead of simply using "tw", because if I re-measure the string later, it might have some sub-pixel rendering and display slighlty different, specially on east asian languages.

				// Centers the text in the midpoint of the column. Example: a column from 100 to
				// 160 with text 20 wide gives (100 + 160 − 20) / 2 = 120, so the text covers
				// 120..140.
				double tx = PopulateStream((colWidthAcum + newColWidth - twAll) / 2, tableWidth);

				AssetLinks.DrawString(s, headingFont, headingUnderline, AssetLinks.BrushesBlack, ref tx,
					printArea.Top + curRowSplitHeight + SkipName(), false, tw);
			}
        }

		/// <summary>
		/// The width is the distance from the split offset to the accumulated right edge, minus
		/// borderR. When FpSave is set, the left edge is moved back by that same width, so the
		/// rectangle reaches leftward from the mapped start point.
		/// </summary>
		private TUIRectangle TestMoveLeft(TUIRectangle printArea, double tableWidth, double curColumnSplitWidth, double curRowSplitHeight, double latestSourceColWidth, double latestSourceTableHeight, double borderR, double borderB)
		{
			double borderOffset = latestSourceColWidth - printArea.Left - curColumnSplitWidth;
			double adjustLeft = FpSave ? borderOffset - borderR : 0;

			return new TUIRectangle(
				PopulateStream(printArea.Left + curColumnSplitWidth + borderR, tableWidth) - adjustLeft,
				printArea.Top + curRowSplitHeight + borderB,
				borderOffset - borderR,
				latestSourceTableHeight - printArea.Top - curRowSplitHeight - borderB);
		}

		/// <summary>
		/// Swaps the x values when they arrive reversed, as mirrored coordinates can, so FromLTRB
		/// always gets left ≤ right. The y values are not swapped, so callers must pass y1 ≤ y2.
		/// </summary>
		private TUIRectangle SetToolTip(double x1, double y1, double x2, double y2)
		{
			if (x1 > x2)
			{
				return TUIRectangle.FromLTRB(x2, y1, x1, y2);
			}

			return TUIRectangle.FromLTRB(x1, y1, x2, y2);
		}

		/// <summary>
		/// Draws the cells in visCells inside cellBounds. The clip is cellBounds grown by one line
		/// width on each side. visibleBoundsRect is capped at the real size of the visible columns
		/// and rows (their end indexes are exclusive, hence the +1) and is anchored to the right
		/// edge when FpSave is set.
		/// </summary>
		protected void TranslateTake(bool CausesDirty, TUIRectangle cellBounds, TXlsCellRange visCells, bool leaveSpaceForBorders, SharedSteps customSizes, ParentMenuAuto customLayout, bool noFilter, LeafShort headers)
		{
			TUIRectangle clipRect = TUIRectangle.FromLTRB(cellBounds.Left - DefaultLines, cellBounds.Top - DefaultLines, cellBounds.Right + DefaultLines, cellBounds.Bottom + DefaultLines);
			TUIRectangle visibleBoundsRect;
			if (FpSave)
			{
				double w = Math.Min(clipRect.Width, VisitRepeat(visCells.Left, visCells.Right + 1));
				visibleBoundsRect = new TUIRectangle(clipRect.Right - w, clipRect.Top, w, Math.Min(clipRect.Height, PageDown(visCells.Top, visCells.Bottom + 1)));
			}
			else
			{
				visibleBoundsRect = new TUIRectangle(
					clipRect.Left, clipRect.Top, Math.Min(clipRect.Width, VisitRepeat(visCells.Left, visCells.Right + 1)), Math.Min(clipRect.Height, PageDown(visCells.Top, visCells.Bottom + 1)));
			}

			// Since && binds tighter than ||, nothing is drawn either when CausesDirty is false or
			// when the range is a single cell on a sheet with no stored cells.
			bool nd = !CausesDirty || visCells.RowCount <= 1 && visCells.ColCount <= 1 && CtorNullMember();

			//we have to set the clip rectangle to the border, or things will look bad when a bold border is drawn
			AssetLinks.SetClipReplace(clipRect);
			TUIRectangle visibleRect = cellBounds;

			if (!nd)
			{
				// In this path the header section tag is opened before the cells are drawn and
				// closed only if OnLoaded actually opened one.
				if (leaveSpaceForBorders)
				{
					ParseAstType(visCells, cellBounds);
					bool header = OnLoaded(headers);
					EmptyIndexer(ref cellBounds, visCells, customSizes, ref visibleBoundsRect, headers);
					if (header)
					{
						AssetLinks.TagContentEnd();
					}
				}
				else
				{
					// In this path Replace7 draws the cells and reports the total height and the
					// widest row-heading width. When headings are shown, the area used by the
					// later layers is limited to that size and anchored right when FpSave is set.
					double longestRowHeadWidth = 0;
					double totalTableHeight = 0;
					AssetLinks.SetClipReplace(TUIRectangle.Inflate(clipRect, ImportedTypes, ImportedTypes));
					Replace7(visCells, cellBounds, customSizes, out totalTableHeight, out longestRowHeadWidth, noFilter);
					if (AdminPass || AlphaBlending.PrintHeadings)
					{
						if (FpSave)
						{
							visibleRect = new TUIRectangle(
								cellBounds.Right - longestRowHeadWidth, cellBounds.Top, longestRowHeadWidth, totalTableHeight);
						}
						else
						{
							visibleRect = new TUIRectangle(
								cellBounds.Left, cellBounds.Top, longestRowHeadWidth, totalTableHeight);
						}
						AssetLinks.SetClipReplace(visibleRect);
					}
				}
			}
			// Objects are drawn in two passes: first the normal layer, then the comment layer,
			// which ResourceExists skips unless comments print as displayed.
			if (!leaveSpaceForBorders)
			{
				ResourceExists(visCells, visibleRect, customLayout, false);
				ResourceExists(visCells, visibleRect, customLayout, true);
				SomeCoolValue(visCells, visibleRect);
				TestMapSingle(visCells, visibleRect);
			}
		}

		/// <summary>
		/// Scans from the last row up to row 1 and returns false as soon as any row holds a cell.
		/// An empty sheet then depends on the result of ObjectParse for the format of row 1.
		/// </summary>
		private bool CtorNullMember()
		{
			for (int r = ManagedType.RowCount; r >= 1; r--)
			{
				if (ManagedType.ColCountInRow(r) > 0) return false;
			}

			return !ObjectParse(AlphaBlending.GetFormat(AlphaBlending.GetRowFormat(1)));
		}

		/// <summary>
		/// Opens a tagged content section that matches the header kind. The return value tells the
		/// caller whether it must close that section.
		/// </summary>
		private bool OnLoaded(LeafShort headers)
		{
			switch (headers)
			{
				case LeafShort.IUnknown:
					AssetLinks.TagContentBegin(QueryCommand.TypeNamePrefix, "Header rows");
					return true;
				case LeafShort.CommandAction:
					AssetLinks.TagContentBegin(QueryCommand.BrushSize, "Header columns");
					return true;
				case LeafShort.UselessOption1:
					AssetLinks.TagContentBegin(QueryCommand.PARTIAL, "Header rows and columns");
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// ObjectCount + 1 &gt; 1 is the same as having at least one object. Objects come from the
		/// OpAssociations lookup, filtered by the range, when it exists. Otherwise every object is
		/// collected, each tagged with its 1-based index through OrderHelper.
		/// </summary>
		private void ResourceExists(TXlsCellRange cellRange, TUIRectangle Destination, ParentMenuAuto InBuf, bool DrawLayer)
		{
			if (DrawLayer && ManagedType.PrintComments != TPrintComments.AsDisplayed) return;

			if (AlphaBlending.ObjectCount + 1 > 1) //+1 is for the form
			{
                MatchMode oc;
                if (OpAssociations != null)
				{
					oc = OpAssociations[Alignment].ShowAll(cellRange.Top, cellRange.Left, cellRange.Bottom, cellRange.Right);
				}
				else
				{
					oc = new MatchMode();
					for (int i = 1; i <= AlphaBlending.ObjectCount; i++)
					{
						TShapeProperties sh = AlphaBlending.GetObjectProperties(i, true);
						sh.OrderHelper = i;
						oc.GetReadLock(sh);
					}
				}
				InBuf.ToDouble(AlphaBlending, oc, cellRange, Destination, Destination, false, DrawLayer);
			}
		}

		/// <summary>
		/// Only forwards to GetHttpMethod; the visible cell range is passed by value here.
		/// </summary>
		private void EmptyIndexer(ref TUIRectangle cellBounds, TXlsCellRange visCells, SharedSteps customSizes, ref TUIRectangle visibleRect, LeafShort headers)
		{
			GetHttpMethod(ref cellBounds, visCells, customSizes, ref visibleRect, headers);
		}

		/// <summary>
		/// Used on the first visible row. A merged range that begins above r is drawn once from its
		/// top-left cell, provided its left column is visible. hColDrawn is then set to its right
		/// column, so the caller skips the other columns it covers.
		/// </summary>
		private void GetBoolean(ref TUIRectangle cellBounds, ref TXlsCellRange visCells, SharedSteps customSizes, ref TUIRectangle visibleRect, int r, int c, ref int hColDrawn, LeafShort headers)
		{
			bool overlap;
			TXlsCellRange mergedCells = Exactly(r, c, out overlap);

			if (mergedCells != null && mergedCells.Top < r)
			{
				//Draw top part of merged cell
				if (mergedCells.Left >= visCells.Left)
				{
					TUIRectangle r1 = UpperBound(mergedCells.Top, mergedCells.Left, ref cellBounds, ref visCells);
					FindIdMember(mergedCells.Left, mergedCells.Top, c, r, r1, visibleRect, customSizes, true, false, CSharp542.SEALED, headers);

				}
				hColDrawn = mergedCells.Right;
			}
		}

		/// <summary>
		/// Used on the first visible column when it is not column 1. A multi-cell merge that starts
		/// left of or above (r, c) is drawn from its origin, except one that starts above the
		/// visible top and inside the visible columns, because GetBoolean handles that case.
		/// hRowDrawn jumps to the merge bottom so later rows inside it are skipped.
		/// </summary>
		private void GetCaptureNode(ref TUIRectangle cellBounds, ref TXlsCellRange visCells, SharedSteps customSizes, ref TUIRectangle visibleRect, int r, int c, ref int hRowDrawn, LeafShort headers)
		{
			bool overlap;
			TXlsCellRange mergedCells = Exactly(r, c, out overlap);

			if (mergedCells != null && (mergedCells.Top != mergedCells.Bottom || mergedCells.Left != mergedCells.Right))
			{

				if (mergedCells.Left < c || mergedCells.Top < r)
				{
					if (mergedCells.Top >= visCells.Top || mergedCells.Left < visCells.Left) //Do not draw here the region we are going to draw over.
					{
						TUIRectangle r1 = UpperBound(mergedCells.Top, mergedCells.Left, ref cellBounds, ref visCells);
						FindIdMember(mergedCells.Left, mergedCells.Top, c, r, r1, visibleRect, customSizes, true, false, CSharp542.UserIdProperty, headers);
					}
				}

				hRowDrawn = mergedCells.Bottom;
			}
			else
			{
				// A single cell is drawn here only when AdjustForScale is true. HexValue draws the
				// opposite case, so no cell is drawn by both.
				if (AdjustForScale(r, c))
				{
					TUIRectangle r1 = UpperBound(r, c, ref cellBounds, ref visCells);
					FindIdMember(c, r, c, r, r1, visibleRect, customSizes, true, true, CSharp542.UserIdProperty, headers);
				}
			}
		}

		/// <summary>
		/// Used on the last visible column. Multi-cell merges are only skipped, with hRowDrawn
		/// moved to their bottom row; single cells for which AdjustForScale is true are drawn.
		/// </summary>
		private void AnalyzeNode(ref TUIRectangle cellBounds, ref TXlsCellRange visCells, SharedSteps customSizes, ref TUIRectangle visibleRect, int r, int c, ref int hRowDrawn, LeafShort headers)
		{
			bool overlap;
			TXlsCellRange mergedCells = Exactly(r, c, out overlap);

			if (mergedCells != null)
			{
				if (mergedCells.Top != mergedCells.Bottom || mergedCells.Left != mergedCells.Right) //A similar case is covered while drawing Merged Cells
				{
					hRowDrawn = mergedCells.Bottom;
					return;
				}
			}

			if (AdjustForScale(r, c))
			{
				TUIRectangle r1 = UpperBound(r, c, ref cellBounds, ref visCells);
				FindIdMember(c, r, c, r, r1, visibleRect, customSizes, true, true, CSharp542.Application, headers);
			}
		}

		/// <summary>
		/// For each row it handles merges at the left edge, then the row's stored cells, then
		/// merges at the right edge. skipLeft and skipTop hold the bottom row of the last merge
		/// handled, so rows inside that merge are not handled again.
		/// </summary>
		private void GetHttpMethod(ref TUIRectangle cellBounds, TXlsCellRange visCells, SharedSteps customSizes, ref TUIRectangle visibleRect, LeafShort headers)
		{
			double top = cellBounds.Top;

			int skipLeft = -1;
			int skipTop = -1;

			for (int r = visCells.Top; r <= visCells.Bottom; r++)
			{
				double tlw = 0;
				// The tag id is read before the row is drawn, so TagRow can group everything the
				// row emitted; rows are tagged only when headers has value 0.
				int tagID = AssetLinks.CurrentTagId;

				//Draw merged cells
				if (visCells.Left > 1 && r > skipLeft)
				{
					GetCaptureNode(ref cellBounds, ref visCells, customSizes, ref visibleRect, r, visCells.Left, ref skipLeft, headers);
				}

				HexValue(ref cellBounds, visCells, customSizes, ref visibleRect, r, top, ref tlw, headers);

				//Draw merged cells
				if (r > skipTop)
				{
					AnalyzeNode(ref cellBounds, ref visCells, customSizes, ref visibleRect, r, visCells.Right, ref skipTop, headers);
				}

				if (headers == 0)
				{
					AssetLinks.TagRow(r - visCells.Top, tagID);
				}

				// top is the top edge of the current row. The loop ends after drawing a row whose
				// top is already below cellBounds.Bottom, and the height is added only after that
				// check.
				if (top > cellBounds.Bottom) break;
				top += UrlRegex(r);
			}
		}

		/// <summary>
		/// Walks only the cells stored in row r, through their column indexes. lLeft grows by the
		/// width of each column passed over. Example: with visCells.Left = 3 and cells at columns 3
		/// and 6, nothing is added for 3, and the widths of 3, 4 and 5 are added before 6 is
		/// placed. The final loop adds the rest, from lastCol through visCells.Right.
		/// </summary>
		private void HexValue(ref TUIRectangle cellBounds, TXlsCellRange visCells, SharedSteps customSizes, ref TUIRectangle visibleRect, int r, double top, ref double lLeft, LeafShort headers)
		{
			int firstColIndex = ManagedType.ColToIndex(r, visCells.Left);
			int lastColIndex = ManagedType.ColToIndex(r, visCells.Right);

			int lastCol = visCells.Left;

			int skipTop = -1;

			for (int i = firstColIndex; i <= lastColIndex; i++)
			{
				int c = ManagedType.ColFromIndex(r, i);
				if (c <= visCells.Right && c >= visCells.Left)
				{
					if (r > 1 && r == visCells.Top && c > skipTop)
					{
						GetBoolean(ref cellBounds, ref visCells, customSizes, ref visibleRect, r, c, ref skipTop, headers);
					}

					for (int ix = lastCol; ix < c; ix++)
					{
						lLeft += ConvertToShort(ix);
					}

					lastCol = c;
					if (c >= visCells.Left && c <= visCells.Right && !AdjustForScale(r, c))
					{
						TUIRectangle r1;
						if (FpSave)
						{
							// When FpSave is set, the cell rectangle is measured leftward from the
							// right edge of cellBounds instead of rightward from its left edge.
							r1 = TUIRectangle.FromLTRB(cellBounds.Right - (lLeft + ConvertToShort(c)), top, cellBounds.Right - lLeft, top + UrlRegex(r));
						}
						else
						{
							r1 = TUIRectangle.FromLTRB(cellBounds.Left + lLeft, top, cellBounds.Left + (lLeft + ConvertToShort(c)), top + UrlRegex(r));
						}
						FindIdMember(c, r, c, r, r1, visibleRect, customSizes, true, false, CSharp542.SEALED, headers);
					}
				}
			}

			for (int i = lastCol; i <= visCells.Right; i++)
			{
				lLeft += ConvertToShort(i);
			}
		}

		/// <summary>
		/// Maps border styles to pen dash patterns. Medium and slanted variants share the dash
		/// pattern of the thin style; hair, thin, medium, thick and double all fall through to
		/// solid.
		/// </summary>
		private static TUIDashStyle ThrowProtocol(TFlxBorderStyle border)
		{
			switch (border)
			{
				case TFlxBorderStyle.Dash_dot:
				case TFlxBorderStyle.Medium_dash_dot:
				case TFlxBorderStyle.Slanted_dash_dot:
					return TUIDashStyle.DashDot;
				case TFlxBorderStyle.Dash_dot_dot:
				case TFlxBorderStyle.Medium_dash_dot_dot:
					return TUIDashStyle.LongDashDotDot;
				case TFlxBorderStyle.Dashed:
				case TFlxBorderStyle.Medium_dashed:
					return TUIDashStyle.Dash;
				case TFlxBorderStyle.Dotted:
					return TUIDashStyle.Dot;
				default:
					return TUIDashStyle.Solid;
			}
		}

		/// <summary>
		/// Picks one side of a border set by index; the diagonal is never selected here.
		/// </summary>
		private static TFlxOneBorder AtomHat1(TFlxBorders borders, Model7 borderIndex)
		{

			switch (borderIndex)
			{
				case Model7.CommandLine:
					return borders.Left;

				case Model7.Csharp3:
					return borders.Top;

				case Model7.IdNumber:
					return borders.Right;

				case Model7.InlineI:
					return borders.Bottom;

			}

			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return borders.Left;
		}

		/// <summary>
		/// Ranks border styles by visual weight for GetWriter: None is 0 and Double is the highest
		/// at 13. Unknown styles count as None.
		/// </summary>
		private static int GetIntOptional(TFlxBorderStyle border)
		{
			switch (border)
			{
				case TFlxBorderStyle.None: return 0;
				case TFlxBorderStyle.Hair: return 1;
				case TFlxBorderStyle.Thin: return 2;
				case TFlxBorderStyle.Dotted: return 3;
				case TFlxBorderStyle.Dashed: return 4;
				case TFlxBorderStyle.Dash_dot: return 5;
				case TFlxBorderStyle.Dash_dot_dot: return 6;
				case TFlxBorderStyle.Medium: return 7;
				case TFlxBorderStyle.Medium_dashed: return 8;
				case TFlxBorderStyle.Medium_dash_dot: return 9;
				case TFlxBorderStyle.Medium_dash_dot_dot: return 10;
				case TFlxBorderStyle.Slanted_dash_dot: return 11;
				case TFlxBorderStyle.Thick: return 12;
				case TFlxBorderStyle.Double: return 13;
				default: return 0;
			}
		}

		/// <summary>
		/// Resolves a shared edge between a cell and its neighbour at (row, col). A null format
		/// means the cell lies outside mergedCells, so only the neighbour's border counts. A
		/// neighbour outside the range is ignored. Example: own Top is Thin (2) and the neighbour's
		/// Bottom is Medium (7), so Medium is returned; on a tie the cell's own border wins.
		/// </summary>
		private TFlxOneBorder GetWriter(TFlxFormat format, int row, int col, TXlsCellRange mergedCells, Model7 borderIndex1, Model7 borderIndex2)
		{

			if (format == null)
			{
				if (row < mergedCells.Top || row > mergedCells.Bottom || col < mergedCells.Left || col > mergedCells.Right) return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);

				return AtomHat1(ReadList(row, col, false).Borders, borderIndex2);
			}

			TFlxOneBorder b1 = AtomHat1(format.Borders, borderIndex1);


			if (row < mergedCells.Top || row > mergedCells.Bottom || col < mergedCells.Left || col > mergedCells.Right) return b1;

			TFlxOneBorder b2 = AtomHat1(ReadList(row, col, false).Borders, borderIndex2);

			if (GetIntOptional(b2.Style) > GetIntOptional(b1.Style)) return b2;

			return b1;

		}

		private TFlxBorders KeyDown3(int row, int col, TXlsCellRange mergedCells)
		{
			bool hasFill;
			return SwitchMode(row, col, false, mergedCells, out hasFill);
		}

		/// <summary>
		/// Builds the resolved borders for one cell, with mergedCells used as the bounds where
		/// formats are read. When skipBottomRight is set, Bottom and Right stay at their defaults.
		/// Diagonals and hasFill come only from the cell's own format. ReadVersion then clears the
		/// edges inside a merge.
		/// </summary>
		private TFlxBorders SwitchMode(int row, int col, bool skipBottomRight, TXlsCellRange mergedCells, out bool hasFill)
		{
			TFlxBorders doubleBorders = new TFlxBorders();

			TFlxFormat cellFormat;

			if (row < mergedCells.Top || row > mergedCells.Bottom || col < mergedCells.Left || col > mergedCells.Right)
			{
				cellFormat = null;
			}
			else
			{
				cellFormat = ReadList(row, col, false);
			}

			doubleBorders.Top = GetWriter(cellFormat, row - 1, col, mergedCells, Model7.Csharp3, Model7.InlineI);
			doubleBorders.Left = GetWriter(cellFormat, row, col - 1, mergedCells, Model7.CommandLine, Model7.IdNumber);
			if (!skipBottomRight)
			{
				doubleBorders.Bottom = GetWriter(cellFormat, row + 1, col, mergedCells, Model7.InlineI, Model7.Csharp3);
				doubleBorders.Right = GetWriter(cellFormat, row, col + 1, mergedCells, Model7.IdNumber, Model7.CommandLine);
			}
			if (cellFormat != null)
			{
				doubleBorders.DiagonalStyle = cellFormat.Borders.DiagonalStyle;
				doubleBorders.Diagonal = cellFormat.Borders.Diagonal;

				hasFill = cellFormat.FillPattern.Pattern > TFlxPatternStyle.None;

			}
			else
			{
				hasFill = false;
			}

			ReadVersion(row, col, doubleBorders);

			return doubleBorders;
		}

		/// <summary>
		/// If the cell is inside a merged range, removes the borders that lie inside that range.
		/// </summary>
		private void ReadVersion(int r, int c, TFlxBorders borders)
		{
			TXlsCellRange source = null;
			bool ContainedOrAdjacent = false;
			// The lookup allows one row and one column past the sheet limits, so neighbours just
			// beyond the last row or column can still be passed in.
			if (r <= FlxConsts.Max_Rows + 1 && c <= FlxConsts.Max_Columns + 1) source = Exactly(r, c, out ContainedOrAdjacent);

			if (source != null && ContainedOrAdjacent)
			{
				if (r > source.Top) borders.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if (r < source.Bottom) borders.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if (c > source.Left) borders.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
				if (c < source.Right) borders.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
			}
		}

		/// <summary>
		/// Returns the space a border needs: zero for none, otherwise the style's width scaled by
		/// 0.36 minus NoCodecs × Confidential. A double border uses the thin width plus
		/// ExpiredMessage.
		/// </summary>
		private double AddPrefix(TFlxBorders defBorders, Model7 borderType)
		{
			TFlxOneBorder b = AtomHat1(defBorders, borderType);
			if (b.Style == TFlxBorderStyle.None) return 0;

			if (b.Style == TFlxBorderStyle.Double)
			{
				return ToJson(TFlxBorderStyle.Thin) * 0.36000 - NoCodecs * Confidential + ExpiredMessage;
			}

			return ToJson(b.Style) * 0.36000 - NoCodecs * Confidential;
		}

		/// <summary>
		/// Line width in units of Confidential: hair and none give one sixth, the medium and
		/// slanted styles give 2, thick gives 3, and every other style, double included, gives 1.
		/// </summary>
		private double ToJson(TFlxBorderStyle border)
		{
			switch (border)
			{
				case TFlxBorderStyle.None:
				case TFlxBorderStyle.Hair:
					return 0.16666666666666666 * Confidential;
				case TFlxBorderStyle.Medium:
				case TFlxBorderStyle.Medium_dashed:
				case TFlxBorderStyle.Medium_dash_dot:
				case TFlxBorderStyle.Medium_dash_dot_dot:
				case TFlxBorderStyle.Slanted_dash_dot:
					return 2 * Confidential;
				case TFlxBorderStyle.Thick:
					return 3 * Confidential;
				default:
					return Confidential;
			}
		}

		/// <summary>
		/// The color is left alone when NumSizes is set, and the dash style is assigned only when
		/// it changes. The width is scaled by InstanceExpr as a percentage. Example: a Thick border
		/// with Confidential = 1 and InstanceExpr = 150 gives 3 × 150 / 100 = 4.5.
		/// </summary>
		private void AddCandidate(TUIPen pen, TUIColor color, TFlxBorderStyle border)
		{
			if (!NumSizes && pen.Color != color) pen.Color = color;

			TUIDashStyle canvasDashStyle = ThrowProtocol(border);
			if (pen.DashStyle != canvasDashStyle) pen.DashStyle = canvasDashStyle;

			double width = ToJson(border);
			pen.Width = width * InstanceExpr / 100.0;
		}

	}
}
