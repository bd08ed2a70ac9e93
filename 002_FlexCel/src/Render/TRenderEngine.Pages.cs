/*
 * Lays out and draws one printed page of a worksheet, then moves on to the cell block the next
 * page will cover. ReadTimePrompt checks the range index and passes the matching page rectangle to
 * TrickyCast4. TrickyCast4 switches the workbook's formula display settings for the page and
 * restores them afterwards, finds which cells fit, and, when draw is set, paints either the
 * sheet's chart or the cells. For cells it places four blocks: the repeated title corner, the
 * title rows, the title columns and the body. It draws them in two passes, then adds headings and
 * the grid frame through CompareSelect. GetPrecedence walks the printed columns and rows to find
 * their positions, passing each column to ExecuteHooks and each row to UpdateLevels.
 */
using FlexCel.Core;
using System;
using System.Globalization;
namespace FlexCel.Render
{
    internal partial class TRenderEngine :IObjectPositionProvider
    {
		/// <summary>
		/// Draws one page. rangeIndex picks both the print range and its paint rectangle, so an
		/// index past paintRects raises the internal error here rather than an index exception.
		/// TrickyCast4 may then advance rangeIndex through the ref.
		/// </summary>
		public void ReadTimePrompt(IFlxGraphics canvas, TUIRectangle margins, 
            TXlsCellRange[] ranges, int pageNumber, TUIRectangle[] paintRects, 
            int totalPages, bool draw, TXlsCellRange paintRange, ref int rangeIndex)
		{
            if (rangeIndex >= paintRects.Length)
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }

            TrickyCast4(canvas, margins, ranges, pageNumber, 
                paintRects[rangeIndex], totalPages, draw, 
                paintRange, ref rangeIndex);
		}

        /// <summary>
        /// Renders the page whose top-left cell is paintRange.Top and paintRange.Left inside
        /// ranges[rangeIndex]; the bottom and right edges are computed here, not taken from the
        /// caller. With draw false it still measures and advances, and only the painting is
        /// skipped. When the print range runs out, rangeIndex moves to the next range and
        /// paintRange starts at that range's top-left cell.
        /// </summary>
        private void TrickyCast4(IFlxGraphics canvas, TUIRectangle margins,
            TXlsCellRange[] ranges, int pageNumber, TUIRectangle paintRect,
            int totalPages, bool draw, TXlsCellRange paintRange, 
            ref int rangeIndex)
        {
			// Without a workbook nothing is measured or advanced, so rangeIndex keeps its value.
			if (xls == null) return;

            spanIndex = rangeIndex;

            TXlsCellRange printRange = ranges[rangeIndex];

			// Both settings are changed for this page and put back in the outer finally, so the
			// workbook gets the caller's values back even if drawing throws.
			TReferenceStyle rrs = xls.FormulaReferenceStyle;
			bool ignoreText = xls.IgnoreFormulaText;
            try
            {
                if (xls.OptionsR1C1) xls.FormulaReferenceStyle = TReferenceStyle.R1C1;
                 else xls.FormulaReferenceStyle = TReferenceStyle.A1;

                // Formula text is ignored unless the sheet is set to show formulas.
                xls.IgnoreFormulaText = !xls.ShowFormulaText;

				// The print titles are the repeated rows and columns; they are drawn beside the
				// body on every page they apply to.
				TPrintTitles MyDims = GetPrintTitles(printRange);

				// These per-page options are stored in fields that the drawing helpers below
				// share.
				this.canvas = canvas;
                canvas.ResetCurrentTag();
                printGridLines = xls.PrintGridLines;
                blackAndWhite = xls.PrintBlackAndWhite;
                showFormulaText = xls.ShowFormulaText;
                gridLineColor = xls.GridLinesColor.ToColor(xls, Colors.LightGray);
                rightToLeft = xls.SheetIsRightToLeft;

                // CreateSFormat is paired with DestroySFormat in the finally, which runs on every
                // exit, including the early return for a chart sheet with no charts.
                canvas.CreateSFormat();
                try
                {
                    // r is paintRect grown by CellMargin on every side. For example, CellMargin 1 and
                    // a rect spanning 10..100 gives 9..101, so edge lines are not clipped.
                    TUIRectangle r = TUIRectangle.FromLTRB(paintRect.Left - CellMargin, paintRect.Top - CellMargin, paintRect.Right + CellMargin, paintRect.Bottom + CellMargin);
                    // Margins are held in hundredths and scaled by PrintDpi. For example, a
                    // left margin of 50 with PrintDpi 72 gives 36.
                    TUIRectangle mh = new TUIRectangle((double)margins.Left / 100 * PrintDpi, (double)margins.Top / 100 * PrintDpi,
                        (double)margins.Width / 100 * PrintDpi, (double)margins.Height / 100 * PrintDpi);
                    // A print range with zero rows or columns reaches Separator1 as hasData false.
                    bool hasData = printRange.ColCount > 0 && printRange.RowCount > 0;

                    // Computes paintRange.Bottom and paintRange.Right, the last row and column of
                    // this page, from the current Top and Left, the print range, the paint
                    // rectangle and the titles.
                    OnBufferClosed(paintRange.Top, paintRange.Left, out paintRange.Bottom, out paintRange.Right, printRange, paintRect, MyDims);

                    if (draw)
                    {
                        // The format cache is set for this page's range and is closed by
                        // CompareTo1 in the finally, even if drawing fails.
                        cellFormatCache.OnReset(paintRange);
                        try
                        {
                            // The background goes in first so everything drawn after lies on top
                            // of it.
                            if (repeatedHeadingsApply) DrawSheetBackground(paintRect);
                            SetAclImpl(mh, pageNumber, totalPages, r, mh);

                            if (xls.SheetType == TSheetType.Chart)
                            {
                                TShapeProperties shp = new TShapeProperties();
                                shp.ShapeOptions = new TShapeOptionList();
                                // A chart sheet with no charts returns here, before paintRange and
                                // rangeIndex are advanced.
                                if (xls.ChartCount < 1) return;
                                canvas.TagContentBegin(AdHocHandler.IListGeneric, null);
                                TUIRectangle rr = paintRect;
                                // The chart area is inflated by ten CellMargin on each side, more
                                // than the sheet frame uses.
                                rr.Inflate(CellMargin * 10, CellMargin * 10);
                                // Two rectangles are given to the chart renderer: the page
                                // rectangle and the inflated one.
                                TChartRenderer hfs = new TChartRenderer(canvas, xls, shp, new TShadowPass(TShadowMode.Invariant, 0), paintRect, rr, 1, TClippingStyle.None, printOverflow, fitToPage, blackAndWhite);

                                TSheetObjectRenderer he = new TSheetObjectRenderer(xls, canvas, fontCache, zoomFactor, showObjects, printOverflow, fitToPage, this, rr, columnCache);
                                he.DrawChartObjects(hfs, 1, fontCache, false);
                                canvas.TagContentEnd();
                            }
                            else
                            {
                                // The row-number column and the column-letter row take room ahead
                                // of the cells; both stay zero when headings do not print.
                                double headingsHeight = 0;
                                double headingsWidth = 0;
                                if (xls.PrintHeadings)
                                {
                                    headingsHeight = GetHeadingRowHeight();
                                    // The heading column width is computed from printRange.Bottom,
                                    // the last row of the whole print range.
                                    headingsWidth = GetHeadingColWidth(printRange.Bottom);
                                }

                                //Text at top
                                double tth = 0;
                                // tth is the height of the repeated title rows above
                                // paintRange.Top, capped at the page height. For example, title
                                // rows 600 high on a rect 500 high give 500.
                                if (MyDims.RowCountBefore(paintRange.Top) > 0)
                                {
                                    tth = GetRowOffsetInPoints(MyDims.FirstRow, checked(MyDims.LastRowBefore(paintRange.Top) + 1));

                                    if (tth > paintRect.Height)
                                    {
                                        tth = paintRect.Height;
                                    }
                                }

                                double hstws = 0;
                                // hstws is the width of the repeated title columns left of
                                // paintRange.Left, capped at the page width in the same way.
                                if (MyDims.ColCountBefore(paintRange.Left) > 0)
                                {
                                    hstws = SumColWidths(MyDims.FirstCol, checked(MyDims.LastColBefore(paintRange.Left) + 1));
                                    if (hstws > paintRect.Width)
                                    {
                                        hstws = paintRect.Width;
                                    }
                                }

                                double verticalCentering = 0;
                                // For example, a rect 500 high with headings 15, titles 20 and
                                // body rows 365 uses 400, leaving (500 - 400) / 2 = 50 above. If
                                // the content is taller than the rect, the value becomes negative.
                                if (xls.PrintVCentered)
                                {
                                    //Real Height
                                    verticalCentering = headingsHeight + tth + GetRowOffsetInPoints(paintRange.Top, checked(paintRange.Bottom + 1));

                                    //Center Real Height remmining to the used height
                                    verticalCentering = (paintRect.Bottom - paintRect.Top - verticalCentering) / 2;
                                }

                                // The top offset in pageVisibleBounds, in hundredths scaled by
                                // PrintDpi, is subtracted whether or not centering is on.
                                if (pageVisibleBounds.Top > 0) verticalCentering -= pageVisibleBounds.Top / 100 * PrintDpi;

                                double horizontalCentering = 0;
                                if (xls.PrintHCentered)
                                {
                                    //Real width
                                    horizontalCentering = headingsWidth + hstws + SumColWidths(paintRange.Left, checked(paintRange.Right + 1));

                                    //Center Real Width remmining to the used width
                                    horizontalCentering = (paintRect.Right - paintRect.Left - horizontalCentering) / 2;
                                }

                                if (pageVisibleBounds.Left > 0) horizontalCentering -= pageVisibleBounds.Left / 100 * PrintDpi;

								// The body and title rows start below the headings and the
								// vertical centering offset.
								double topOffset = paintRect.Top + headingsHeight + verticalCentering;

                                // rec1 is the title corner, rec3 the title rows over the body,
                                // rec4 the title columns beside it, and rec2 the body.
                                TUIRectangle rec1, rec2, rec3, rec4;
                                if (rightToLeft)
                                {
                                    // In right-to-left the blocks are laid out from the right
                                    // edge, with the title columns to the right of the body.
                                    double ssright = paintRect.Right - headingsWidth - horizontalCentering;

                                    // rec1, rec3 and rec4 reach DoubleCellMargin past the title
                                    // block so they overlap the edge they share with the cells.
                                    rec1 = TUIRectangle.FromLTRB(ssright - hstws - DoubleCellMargin, topOffset, ssright, topOffset + tth + DoubleCellMargin);
                                    rec2 = TUIRectangle.FromLTRB(paintRect.Left - headingsWidth - horizontalCentering, topOffset + tth, ssright - hstws,
                                        paintRect.Bottom + headingsHeight + verticalCentering);
                                    rec3 = TUIRectangle.FromLTRB(paintRect.Left - headingsWidth - horizontalCentering, topOffset, ssright - hstws, topOffset + tth + DoubleCellMargin);
                                    rec4 = TUIRectangle.FromLTRB(ssright - hstws - DoubleCellMargin, topOffset + tth, ssright, paintRect.Bottom + headingsHeight + verticalCentering);
                                }
                                else
                                {
                                    // In left-to-right the title columns sit left of the body,
                                    // starting after the headings and centering offset.
                                    double ssleft = paintRect.Left + headingsWidth + horizontalCentering;

                                    rec1 = TUIRectangle.FromLTRB(ssleft, topOffset, ssleft + hstws + DoubleCellMargin, topOffset + tth + DoubleCellMargin);
                                    rec2 = TUIRectangle.FromLTRB(ssleft + hstws, topOffset + tth, paintRect.Right + headingsWidth + horizontalCentering,
                                        paintRect.Bottom + headingsHeight + verticalCentering);
                                    rec3 = TUIRectangle.FromLTRB(ssleft + hstws, topOffset, paintRect.Right + headingsWidth + horizontalCentering, topOffset + tth + DoubleCellMargin);
                                    rec4 = TUIRectangle.FromLTRB(ssleft, topOffset + tth, ssleft + hstws + DoubleCellMargin, paintRect.Bottom + headingsHeight + verticalCentering);
                                }

                                // The title ranges end just before the body's first row and
                                // column. The checks at the Separator1 calls skip any range with
                                // no rows or columns.
                                int lastTopRow = MyDims.LastRowBefore(paintRange.Top);
                                int firstLeftCol = MyDims.LastColBefore(paintRange.Left);
                                TXlsCellRange topLeft = new TXlsCellRange(MyDims.FirstRow, MyDims.FirstCol, lastTopRow, firstLeftCol);
                                TXlsCellRange top = new TXlsCellRange(MyDims.FirstRow, paintRange.Left, lastTopRow, paintRange.Right);
                                TXlsCellRange left = new TXlsCellRange(paintRange.Top, MyDims.FirstCol, paintRange.Bottom, firstLeftCol);

                                // odd is Left plus Right; it is the value passed to every MirrorX
                                // call for this page.
                                double odd = paintRect.Left + paintRect.Right;
                                TSpannedCells aFont = new TSpannedCells();

                                double ww, bb;
                                // This pass only measures, with null callbacks. ww and bb become
                                // the right and bottom edges of the printed columns and rows.
                                GetPrecedence(paintRect, horizontalCentering, verticalCentering, paintRange, MyDims, printRange.Bottom, xls.PrintHeadings, null, null, out ww, out bb);

                                // zz is built from the measured edges and the title and heading
                                // sizes, and bounds the objects drawn by toStatement.
                                TUIRectangle zz = TestBsonMaxKey(paintRect, odd, horizontalCentering, verticalCentering, ww, bb, hstws + headingsWidth, tth + headingsHeight);

                                TSheetObjectRenderer toStatement = new TSheetObjectRenderer(xls, canvas, fontCache, zoomFactor, showObjects, printOverflow, fitToPage, this, zz, columnCache);

                                // Each block is drawn twice, first with the fourth argument true
                                // and then with it false. All four blocks finish the first pass
                                // before any block starts the second. Only the body is drawn with
                                // the seventh argument false.
                                if (topLeft.RowCount > 0 && topLeft.ColCount > 0) Separator1(hasData, rec1, topLeft, true, aFont, toStatement, true, TPageBlock.CbProlog);
                                if (top.RowCount > 0) Separator1(hasData, rec3, top, true, aFont, toStatement, true, TPageBlock.OverrideOnly);
                                if (left.ColCount > 0) Separator1(hasData, rec4, left, true, aFont, toStatement, true, TPageBlock.ViaWiFiNetwork);
                                Separator1(hasData, rec2, paintRange, true, aFont, toStatement, false, TPageBlock.STRUCT);

                                if (topLeft.RowCount > 0 && topLeft.ColCount > 0) Separator1(hasData, rec1, topLeft, false, aFont, toStatement, true, TPageBlock.CbProlog);
                                if (top.RowCount > 0) Separator1(hasData, rec3, top, false, aFont, toStatement, true, TPageBlock.OverrideOnly);
                                if (left.ColCount > 0) Separator1(hasData, rec4, left, false, aFont, toStatement, true, TPageBlock.ViaWiFiNetwork);
                                Separator1(hasData, rec2, paintRange, false, aFont, toStatement, false, TPageBlock.STRUCT);

                                // Headings, grid lines and the outer frame are drawn last, over
                                // the cells, using the same centering as the blocks.
                                CompareSelect(r,  odd, mh, horizontalCentering, verticalCentering, paintRange, MyDims, printRange.Bottom);
                            }
                        }
                        finally
                        {
                            // Runs even when drawing throws, so the format cache set up by OnReset
                            // is always closed.
                            cellFormatCache.CompareTo1();
                        }
                    }

                    // Moves paintRange on for the next page. By default it goes down first: for a
                    // print range of rows 1..100 and columns 1..20, a page of rows 81..100 and
                    // columns 1..10 gives Top 101. That is past Bottom, so Top returns to 1 and
                    // Left becomes 11. LeftToRight steps across the columns first instead.
                    if ((xls.PrintOptions & TPrintOptions.LeftToRight) != 0)
                    {
                        paintRange.Left = checked(paintRange.Right + 1);
                        if (paintRange.Left > printRange.Right)
                        {
                            paintRange.Left = printRange.Left;
                            paintRange.Top = checked(paintRange.Bottom + 1);
                        }
                    }
                    else
                    {
                        paintRange.Top = checked(paintRange.Bottom + 1);
                        if (paintRange.Top > printRange.Bottom)
                        {
                            paintRange.Top = printRange.Top;
                            paintRange.Left = checked(paintRange.Right + 1);
                        }
                    }

                    // Once the range is used up in either direction, rangeIndex moves on. If
                    // another range exists, paintRange starts at its top-left cell; otherwise
                    // rangeIndex equals ranges.Length.
                    if (paintRange.Top > printRange.Bottom || paintRange.Left > printRange.Right)
                    {
                        rangeIndex++;
                        if (rangeIndex < ranges.Length)
                        {
                            paintRange.Top = ranges[rangeIndex].Top;
                            paintRange.Left = ranges[rangeIndex].Left;
                        }
                    }
                    return;
                }
                finally {canvas?.DestroySFormat();}
            }
            finally {xls.IgnoreFormulaText = ignoreText; 
            xls.FormulaReferenceStyle = rrs;}
        }

		/// <summary>
		/// Fills rect with the sheet's background picture through a texture brush, doing nothing
		/// when there is none. The scale is the image's points per pixel, set to 1 when the pixel
		/// width is zero so nothing divides by zero. For example, 200 pixels and 150 points give
		/// 0.75, which is multiplied by zoomFactor. GetTextureScale takes rect by ref, so the
		/// rectangle filled is the one it leaves.
		/// </summary>
		private void DrawSheetBackground(TUIRectangle rect)
		{
            TXlsImgType imgType;
            byte[] bgImageBytes = xls.GetSheetBackground(out imgType);
            if (bgImageBytes != null && bgImageBytes.Length > 0)
            {
                using (var ms = new System.IO.MemoryStream(bgImageBytes))
                using (TUIImage img = TUIImage.FromStream(ms))
                {
                    double scale = (img.Width == 0) ? 1 : img.WidthInPoints / img.Width;
                    using (TUITextureBrush br = TUITextureBrush.Create(img, TBaseObjectRenderer.GetTextureScale(TFillType.Background, ref rect, zoomFactor*scale, img), canvas.GetMatrix()))
                    {
                        canvas.FillRectangle(br, rect);
                    }
                }
            }
        }

		/// <summary>
		/// Draws headings and the outer frame over the cells. A GetPrecedence pass positions every
		/// column and row; only when headings print does it send each column to ExecuteHooks and
		/// each row to UpdateLevels, with the default font at the current zoom and a black pen
		/// CellMargin wide. It then clips to clipRect and draws the two heading separator lines.
		/// When headings or grid lines print, it also draws a rectangle round the printed area,
		/// ending at the measured rightX and bottomY.
		/// </summary>
		private void CompareSelect(TUIRectangle rect, double odd, 
            TUIRectangle clipRect, double horizontalCentering, double verticalCentering, TXlsCellRange range, 
            TPrintTitles dims, int lastRow)
		{
            bool printHeadings = xls.PrintHeadings;
            TFlxFont defaultFont = xls.GetDefaultFontNormalStyle;
            TUIFont Local_AFont = fontCache.OpenIfClosed(defaultFont, zoomFactor);
            TUITextDecoration Local_ATextDecoration = ExcelFont.ConvertTextDecoration(defaultFont);

            using (TUIPen Local_APen = TUIPen.Create(Colors.Black, zoomFactor))
            {
                Local_APen.Width = CellMargin;

				GetPrecedence(rect, horizontalCentering, verticalCentering, range, dims, lastRow, printHeadings, 
                (x1, x2, col) =>
                {ExecuteHooks(rect, odd, verticalCentering, x1, x2, Local_APen, col, Local_AFont, Local_ATextDecoration); }, 
                (y1, y2, row) =>
                {UpdateLevels(rect, odd, horizontalCentering, lastRow, y1, y2, Local_APen, row, Local_AFont, Local_ATextDecoration); },
                out double rightX, out double bottomY);
                
                if (printHeadings || xls.PrintGridLines)
                {
                    // The clip set by each row heading is replaced here, so the lines below are
                    // clipped only to clipRect.
                    canvas.SetClipReplace(clipRect);
                }

                if (printHeadings)
                {
                    // Vertical line after the row-number column, then the horizontal line under
                    // the column-letter row. Both go through MirrorX with odd, which is Left
                    // plus Right.
                    double left = MirrorX(rect.Left + horizontalCentering, odd);
                    double right = MirrorX(rect.Left + horizontalCentering + GetHeadingColWidth(lastRow) + CellMargin, odd);
                    canvas.DrawLine(Local_APen, right, rect.Top + verticalCentering,
                        MirrorX(rect.Left + GetHeadingColWidth(lastRow) + CellMargin + horizontalCentering, odd),
                         bottomY);
					canvas.DrawLine(Local_APen, left, rect.Top + verticalCentering + GetHeadingRowHeight() + CellMargin,
						 MirrorX(rightX, odd),
						     rect.Top + GetHeadingRowHeight() + CellMargin + verticalCentering);
                }

                if (printHeadings || xls.PrintGridLines)
                {
                    // Zero extra sizes are passed here, unlike the call in TrickyCast4, so the
                    // frame is built only from the measured edges.
                    TUIRectangle r = TestBsonMaxKey(rect, odd, horizontalCentering, verticalCentering, rightX, bottomY, 0, 0);
                    canvas.DrawRectangle(Local_APen, r.Left, r.Top, r.Width, r.Height);
                }
            }
		}

        /// <summary>
        /// Walks the columns and then the rows of range, title columns and rows first, adding each
        /// width or height to a running edge. rightX and bottomY end as the right and bottom edges.
        /// The callbacks receive each item's start and end coordinates and its sheet index, but
        /// only when printHeadings is true; with null callbacks the call only measures. For
        /// example, Left 0, CellMargin 1, no headings and no centering, with columns 50 and 60
        /// wide, give rightX 1, then 51, then 111.
        /// </summary>
        private void GetPrecedence(TUIRectangle rect, double horizontalCentering, double verticalCentering, TXlsCellRange range, 
            TPrintTitles dims, int lastRow, bool printHeadings, Action<double, double, int> onColumn, 
            Action<double, double, int> onRow, out double rightX, out double bottomY)
        {
            // Columns start after the row-heading width (only when headings print), plus CellMargin
            // and the centering.
            rightX = printHeadings ? GetHeadingColWidth(lastRow) : 0;
            rightX += (rect.Left + CellMargin + horizontalCentering);
            // The loop starts before range.Left, one step for each repeated title column. Those
            // steps map onto the title block starting at FirstCol. For example, with Left 10,
            // two titles and FirstCol 1, col 8 maps to 1, col 9 to 2, and then 10 onward are
            // used as they are.
            for (int col = checked(range.Left - dims.ColCountBefore(range.Left)); col <= range.Right; col = checked(col + 1))
            {
                int ncol = col;
                if (col < range.Left) ncol = dims.FirstCol + (col - range.Left + dims.ColCountBefore(range.Left));

                // Each column's edge is the previous edge plus its width, so the callback always
                // gets adjacent start and end positions.
                double nwidth = rightX + GetColWidthInPoints(ncol);

                if (printHeadings) onColumn?.Invoke(rightX, nwidth, ncol);

                rightX = nwidth;
            }

            // Rows follow the same rule, using the heading height and the repeated title rows from
            // FirstRow.
            bottomY = printHeadings ? GetHeadingRowHeight() : 0;
            bottomY += (rect.Top + CellMargin + verticalCentering);
            // Rows use the same mapping: with Top 50, three title rows and FirstRow 1, rows 47, 48
            // and 49 become 1, 2 and 3.
            for (int row = checked(range.Top - dims.RowCountBefore(range.Top)); row <= range.Bottom; row = checked(row + 1))
            {
                int nrow = row;
                if (row < range.Top) nrow = checked(dims.FirstRow + (row - range.Top + dims.RowCountBefore(range.Top)));

                double nheight = bottomY + GetRowHeightInPoints(nrow);

                if (printHeadings) onRow?.Invoke(bottomY, nheight, nrow);
                
				bottomY = nheight;
            }
        }

        /// <summary>
        /// Draws one row heading: a line across the heading column at the row's top edge y1, then,
        /// if the row is taller than 0.072, the row number in the current culture. The number is
        /// centred in the heading column and drawn at y2, the row's lower edge. Rows of 0.072 or
        /// less get only the line.
        /// </summary>
        private void UpdateLevels(TUIRectangle rect, double odd, double horizontalCentering,
            int lastRow, double y1, double y2, TUIPen pen, 
            int row, TUIFont font, TUITextDecoration decoration)
        {
            double left = MirrorX(rect.Left + horizontalCentering, odd);
            double right = MirrorX(rect.Left + horizontalCentering + GetHeadingColWidth(lastRow) + CellMargin, odd);
			// The clip band is widened by CellMargin above and below so the separator line at y1 is
			// not cut off.
			canvas.SetClipReplace(TranslateAny(left, y1 - CellMargin, right, y2 + CellMargin));
			canvas.DrawLine(pen, left, y1, right, y1);
			
			if (y2 - y1 > 0.072)
			{
				// The second clip is exactly the row band, so the number cannot spill into a
				// neighbouring row.
				canvas.SetClipReplace(TranslateAny(left, y1, right, y2));
				TTextAndUnicodeInfo s = new TTextAndUnicodeInfo(row.ToString(CultureInfo.CurrentCulture), TFlxReadingOrder.Context);
				double mw = canvas.MeasureString(s, font, new TPointF(0, 0), null).Width;
				// tw is negated in right-to-left, so the shift (width - tw) / 2 becomes (width +
				// mw) / 2 before MirrorX is applied.
				double tw = rightToLeft ? -mw: mw;

				double tl = MirrorX(rect.Left + horizontalCentering + (GetHeadingColWidth(lastRow) - tw) / 2, odd);
				// tl is passed by ref, so DrawString may change it.
				canvas.DrawString(s, font, decoration, canvas.BrushesBlack, ref tl, y2, false, mw, null);
			}
        }
    }
}
