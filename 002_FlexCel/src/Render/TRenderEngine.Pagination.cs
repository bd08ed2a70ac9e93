/*
 * Splits a sheet's print ranges into pages and chooses the zoom used to print them. GetPrintRanges
 * picks the ranges. LoadVimRc3 runs StubFile on each range: StubFile sets up per-range state,
 * computes the printable rectangle and zoom, then counts pages. Tokenise finds where a page ends
 * along one axis, honouring repeated titles, manual breaks and keep-together levels. GetPoints5
 * uses the same walk to insert page breaks that later paging passes then respect. Cached sizes
 * live in shared fields, so MainTeardown must run whenever zoomFactor or the current range
 * changes.
 */
using System;
using System.Linq;
using FlexCel.Core;
using FlexCel.Pdf;



namespace FlexCel.Render
{
    internal partial class TRenderEngine: IObjectPositionProvider
	{
        #region Print Methods

        /// <summary>
        /// Column-direction call of Tokenise: columns run from rcStart to r.Right, the page spans
        /// rf.Left to rf.Right, and the repeated title columns are barcode.FirstCol through
        /// barcode.LastColBefore(rcStart). r.Bottom is passed so the row-heading width can be sized
        /// for the last row.
        /// </summary>
        private void AddInstance(int rcStart, out int rcEnd, TXlsCellRange r, TUIRectangle rf, TPrintTitles barcode, int pageTogether, out int lenp)
        {
            Tokenise(rcStart, out rcEnd, r.Left, r.Right, r.Bottom, rf.Left, rf.Width, rf.Right, barcode.FirstCol, barcode.LastColBefore(rcStart), pageTogether, out lenp, false);
        }

        /// <summary>
        /// ascending selects the axis: true measures row heights and false measures column widths,
        /// both in points at the current zoom.
        /// </summary>
        private double GetLineSizeInPoints(int idx, bool ascending)
        {
            if (ascending) return GetRowHeightInPoints(idx);

            return GetColWidthInPoints(idx);
        }

        /// <summary>
        /// A page count of zero means the fit-to-pages setting does not constrain that axis.
        /// </summary>
        private bool HasFitToPages(bool ascending)
        {
            if (ascending) return xls.PrintNumberOfVerticalPages != 0;

            return xls.PrintNumberOfHorizontalPages != 0;
        }
        private bool HasManualPageBreak(int rcFrom, bool ascending)
        {
            if (ascending) return xls.HasHPageBreak(rcFrom);

            return xls.HasVPageBreak(rcFrom);
        }

        /// <summary>
        /// Walks lines from rcStart and returns in rcEnd the last line that fits before len3p,
        /// starting from offset len2. Headings and repeated titles are counted first. lenp gets a
        /// keep-together cut point, or -1 when there is none. fromCol is not read; toCol is the
        /// last line that may be used.
        /// </summary>
        private void Tokenise(int rcStart, out int rcEnd, int fromCol, int toCol, int toRow, double len2, double len2p, double len3p, int firstRepeat, int lastRepeat, int pageTogether, out int lenp, bool ascending)
        {
            lenp = -1;
            double thislen = len2;
            // Headings take space on every page: the heading row height for rows, or the heading
            // column width sized for toRow for columns.
            if (xls.PrintHeadings)
            {
                if (ascending) thislen += GetHeadingRowHeight();
                else thislen += GetHeadingColWidth(toRow);
            }

            // Repeated title lines are added before the body lines and stop once they alone
            // overflow the page.
            for (int j = firstRepeat; j <= lastRepeat; j++)
            {
                thislen += GetLineSizeInPoints(j, ascending);
                if (thislen > len3p) break;
            }
            rcEnd = toCol;
            int bestPageTogetherCount = -1;
            bool found = false;
            // A cut point is only considered after more than pageTogether percent of the page is
            // used. Example: len2 = 50, len2p = 500 and pageTogether = 80 means lines are checked
            // once thislen exceeds 450. A value of 100 or more turns this off.
            for (int i = rcStart; i <= toCol; i++)
            {
                if (pageTogether < 100 && thislen > len2 + (len2p * pageTogether) / 100 && i > rcStart)
                {
                    #region Check for pageTogether
                    int ptc = ascending ? xls.GetKeepRowsTogether(i - 1) : xls.GetKeepColsTogether(i - 1);
                    // Picks the lowest keep-together level seen so far; with <= a later line wins
                    // a tie, so the page stays as full as possible.
                    if (bestPageTogetherCount == -1 || ptc <= bestPageTogetherCount)
                    {
                        bestPageTogetherCount = ptc;
                        lenp = i - 1;
                    }
                    #endregion
                }

                thislen += GetLineSizeInPoints(i, ascending);
                // The && binds tighter than ||. The page ends on overflow, or on a manual break
                // after line i-1, unless fit-to-pages is active on this axis. Breaks inserted by
                // GetPoints5 are picked up here.
                if (thislen > len3p || (xls.PrintToFit && HasFitToPages(ascending)) == false && (i > rcStart && HasManualPageBreak(i - 1, ascending)))
                {
                    rcEnd = i - 1;
                    found = true;
                    break;
                }
            }
            // When every line up to toCol fits, there is no need to cut early, so any candidate
            // found is dropped.
            if (!found) lenp = -1;
            // Ensures at least one line per page, even one larger than the page, so callers that
            // continue at rcEnd + 1 always move forward.
            if (rcEnd < rcStart) rcEnd = rcStart;
        }
        #endregion

        #region AfterWriteSheet()

        /// <summary>
        /// Raises each margin so it is at least as large as the unprintable gap between the
        /// printable area and the physical page. Margins are in units of PrintDpi and the gaps
        /// are scaled by PrintDpi/100. Header and footer are bounded by the top and bottom gaps.
        /// </summary>
        protected TXlsMargins OnEndOpen(TUIRectangle rPage)
        {
            TXlsMargins m = xls.GetPrintMargins();
            double v = PrintDpi;
            double h = PrintDpi;

            // v and h both equal PrintDpi and cancel, so this compares the margin with gap / 100.
            // Example: a gap of 25 raises a margin of 0.1 to 0.25.
            if (m.Left * v < (pageVisibleBounds.Left - rPage.Left) * PrintDpi / 100) m.Left = ((pageVisibleBounds.Left - rPage.Left) * PrintDpi / 100) / v;
            if (m.Top * h < (pageVisibleBounds.Top - rPage.Top) * PrintDpi / 100) m.Top = ((pageVisibleBounds.Top - rPage.Top) * PrintDpi / 100) / h;
            if (m.Right * v < (rPage.Right - pageVisibleBounds.Right) * PrintDpi / 100) m.Right = ((rPage.Right - pageVisibleBounds.Right) * PrintDpi / 100) / v;
            if (m.Bottom * h < (rPage.Bottom - pageVisibleBounds.Bottom) * PrintDpi / 100) m.Bottom = ((rPage.Bottom - pageVisibleBounds.Bottom) * PrintDpi / 100) / h;

            // Header and footer are checked against the same top and bottom gaps as the top and
            // bottom margins.
            if (m.Header * h < (pageVisibleBounds.Top - rPage.Top) * PrintDpi / 100) m.Header = ((pageVisibleBounds.Top - rPage.Top) * PrintDpi / 100) / h;
            if (m.Footer * h < (rPage.Bottom - pageVisibleBounds.Bottom) * PrintDpi / 100) m.Footer = ((rPage.Bottom - pageVisibleBounds.Bottom) * PrintDpi / 100) / h;

            return m;
        }



        /// <summary>
        /// Picks the print zoom in percent and stores it in zoomFactor as a factor. Example: 75
        /// becomes 0.75. The result always ends up between 10 and 400.
        /// </summary>
        private void ToInt64(TXlsCellRange r, TUIRectangle rClip, TUIRectangle rPage, TPrintTitles barcode)
        {
            double scale = 0;

            // Fit-to-pages only runs with a non-empty page and a non-empty range; otherwise the
            // sheet's own print scale is used.
            if (xls.PrintToFit && rPage.Right > rPage.Left && rPage.Bottom > rPage.Top && r.ColCount > 0 && r.RowCount > 0)
            {
                zoomFactor = 1;
                double maxWidthDoc = SumColWidths(r.Left, r.Right);
                double maxHeightDoc = GetRowOffsetInPoints(r.Top, r.Bottom);

                double headingsWidth = 0;
                double headingsHeight = 0;
                if (xls.PrintHeadings)
                {
                    headingsWidth += GetHeadingColWidth(r.Bottom);
                    headingsHeight += GetHeadingRowHeight();
                }

                //To print to fit in an widthxheight area
                //we have to loop and find the best scale.
                //There is no closed form solution for this, but we have to find the scale (in a closed form) that will
                //make each page fit.
                double buttonWidth = 100;
                if (maxWidthDoc > 0)
                {
                    // First estimate, from the ratio of available width to total width. Example: 2
                    // pages across, 500 points available and columns summing to 2000 give 100 * 2
                    // * 500 / 2000 = 50 percent.
                    buttonWidth = (100 * xls.PrintNumberOfHorizontalPages) * (rPage.Right - rPage.Left - headingsWidth) / maxWidthDoc;
                }
                if (xls.PrintNumberOfHorizontalPages == 0) buttonWidth = 100;

                double buttonHeight = 100;
                if (maxHeightDoc > 0)
                {
                    buttonHeight = (100 * xls.PrintNumberOfVerticalPages) * (rPage.Bottom - rPage.Top - headingsHeight) / maxHeightDoc;
                }
                if (xls.PrintNumberOfVerticalPages == 0) buttonHeight = 100;

                scale = Math.Min(buttonWidth, buttonHeight);

                // Fitting only shrinks, never enlarges beyond 100 percent.
                if (scale > 100) scale = 100;

                if (scale > 10) //less than 10% does not really make sense!
                {
                    //but we may have other conditions in the paging that will break the page before. In low resolutions fonts may round up. So let 
                    //be conservative and reduce the scale until it fits.
                    bool fits = false;
                    do
                    {
                        // Each trial zoom clears cached sizes and counts pages again with SetFont,
                        // stepping down one percent until both page limits are met or 10 is
                        // reached.
                        zoomFactor = (double)scale / 100;
                        MainTeardown();

                        int numHorPag;
                        int numVerPag;
                        SetFont(r, rPage, out numHorPag, out numVerPag, barcode);

                        fits = (numHorPag <= xls.PrintNumberOfHorizontalPages || xls.PrintNumberOfHorizontalPages == 0) && (numVerPag <= xls.PrintNumberOfVerticalPages || xls.PrintNumberOfVerticalPages == 0);

                        if (!fits) scale -= 1;
                    }
                    while (!fits && scale > 10);
                }
            }
            else
            {
                scale = xls.PrintScale;
            }

            // Clamps both the fitted value and PrintScale; an estimate at or below 10 skips the
            // loop and lands here as 10.
            if (scale < 10) scale = 10;
            if (scale > 400) scale = 400;

            zoomFactor = (double)scale / 100;
            // Cached sizes are cleared again so that later measurements use the final zoom.
            MainTeardown();
        }

        private TUIRectangle GetCaretPoint(TUIRectangle rPage)
        {
            // Stores the adjusted margins in printMargins as a side effect, so later code sees the
            // same margins used for this rectangle.
            printMargins = OnEndOpen(rPage);

            double unitw = PrintDpi;
            double unith = PrintDpi;

            // Page coordinates are scaled by PrintDpi / 100, and margins by PrintDpi. Example:
            // with PrintDpi 100, rPage.Left 0 and a left margin of 0.5, rf.Left is 50.
            TUIRectangle rf = TUIRectangle.FromLTRB(
                rPage.Left * PrintDpi / 100 + (printMargins.Left * unitw),
                rPage.Top * PrintDpi / 100 + (printMargins.Top * unith),
                rPage.Right * PrintDpi / 100 - (printMargins.Right * unitw),
                rPage.Bottom * PrintDpi / 100 - (printMargins.Bottom * unith));

            return rf;
        }

        /// <summary>
        /// Counts pages down and across by repeatedly asking SendHelpPage and TestEmptyArray for
        /// the last row or column of the page starting at j or i. Each loop moves forward only if
        /// that end is not before its start.
        /// </summary>
        private void SetFont(TXlsCellRange r, TUIRectangle rPage, out int numHorPag, out int numVerPag, TPrintTitles barcode)
        {
            if (xls.SheetType == TSheetType.Chart)
            {
                numVerPag = 1;
                numHorPag = 1;
                return;
            }

            numVerPag = 0;
            if (r.Top <= r.Bottom)
            {
                int j = r.Top;
                do
                {
                    SendHelpPage(j, out int j2, r, rPage, barcode);
                    numVerPag++;
                    j = j2 + 1;
                } while (j <= r.Bottom);
            }

            numHorPag = 0;
            if (r.Left <= r.Right)
            {
                int i = r.Left;
                do
                {
                    TestEmptyArray(i, out int i2, r, rPage, barcode);
                    numHorPag++;
                    i = i2 + 1;
                } while (i <= r.Right);
            }

            // An empty range on either axis still counts as one page.
            if (numVerPag == 0 || numHorPag == 0)
            {
                numVerPag = 1;
                numHorPag = 1;
            }
        }
        #endregion

        #region Public
        /// <summary>
        /// Creates fontCache on the first call; later calls call HasExtension on the existing
        /// object instead.
        /// </summary>
        public void HasTable()
        {
            if (fontCache == null) fontCache = new InputModel();
            else fontCache.HasExtension();
        }

        public void TryGetKey()
        {
            if (fontCache == null) return; //'Sanity check
            // fontCache is replaced by the object that GetLinePoints returns.
            fontCache = fontCache.GetLinePoints();
        }

        public TXlsCellRange[] TestPassword()
        {
            // LastPrintedRow and LastPrintedCol are read while IgnoreFormulaText is true; the
            // finally restores the caller's setting even if reading them throws.
            bool oldIFT = xls.IgnoreFormulaText;
            try
            {
                xls.IgnoreFormulaText = true;
                return new TXlsCellRange[] { new TXlsCellRange(1, 1, LastPrintedRow, LastPrintedCol) }; //This is only used to estimate speed, so the real print range does not really matter.
            }
            finally
            {
                xls.IgnoreFormulaText = oldIFT;
            }
        }

        public TXlsCellRange[] GetPrintRanges(TXlsCellRange r)
        {
            bool oldIFT = xls.IgnoreFormulaText;
            try
            {
                xls.IgnoreFormulaText = true;

                if (xls.SheetType == TSheetType.Chart) return new TXlsCellRange[] { new TXlsCellRange(1, 1, 1, 1) };
                TXlsCellRange r2 = r;

                // A range with any bound at or below zero means no explicit range was given, so
                // the Print_Area name of the active sheet is used, or the used area if there is
                // none.
                if (r2.Left <= 0 || r2.Right <= 0 || r2.Top <= 0 || r2.Bottom <= 0)
                {
                    var nr = xls.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, xls.ActiveSheet);
                    if (nr != null)
                    {
                        TXlsCellRange[] ranges = nr.GetRanges(xls, xls.ActiveSheet);
                        if (ranges == null || ranges.Length == 0) 
                            r2 = new TXlsCellRange(1, 1, LastPrintedRow, LastPrintedCol);
                        else
                        {
                            // Sorts the print areas with YammerConsumer, using the sheet's
                            // left-to-right print order flag.
                            bool leftToRight = (xls.PrintOptions & TPrintOptions.LeftToRight) != 0;
                            if (ranges.Length > 0) 
								Array.Sort(ranges, new YammerConsumer(leftToRight));

                            foreach (TXlsCellRange rng in ranges)
                            {
                                // Whole-column or whole-row areas are cut to the used area and
                                // changed in place on the returned objects. Example: a print area
                                // of columns A:C has Top 1 and Bottom past Max_Rows, so Bottom
                                // becomes LastPrintedRow.
                                if (rng.Top == 1 && rng.Bottom >= FlxConsts.Max_Rows + 1) rng.Bottom = LastPrintedRow;
                                if (rng.Left == 1 && rng.Right >= FlxConsts.Max_Columns + 1) rng.Right = LastPrintedCol;
                            }
                            return ranges;
                        }
                    }
                    else r2 = new TXlsCellRange(1, 1, LastPrintedRow, LastPrintedCol);
                }

                return new TXlsCellRange[] { r2 };
            }
            finally
            {
                xls.IgnoreFormulaText = oldIFT;
            }
        }

        private void AsToggleValue(TXlsCellRange r, int rfPage, int hoPage)
        {
			// Unit conversions are scaled by 100 / PrintDpi, so they must be recomputed whenever
			// PrintDpi changes.
			colWidthUnitsPerPoint = ExcelMetrics.ColMultDisplay(xls) * 100 / PrintDpi;
			rowHeightScale = ExcelMetrics.RowMultDisplay(xls) * 100 / PrintDpi;
			overflowScale = ExcelMetrics.FmlaMult(xls);

            rightToLeft = xls.SheetIsRightToLeft;

			// rfPage is the index of the current range and hoPage is the number of ranges. Shared
			// arrays are created only at index 0, so range 0 must be set up first; later ranges
			// then fill their own slot.
			spanIndex = rfPage;
            cellFormatCache.LastIndexOf();

			if (rfPage == 0)
			{
				spannedCells = new TMergedCellMap[hoPage];
                cachedColWidths = ValidateResult.GetStringIndex<int>();
				firstCachedCol = r.Left;
			}
            CacheColWidths(r);
		}
		
		private bool HasKeepRowsTogether()
		{
			return xls.HasKeepRowsTogether();
        }
		
		private bool HasKeepColsTogether()
		{
			return xls.HasKeepColsTogether();
        }
		
		/// <summary>
		/// Turns keep-together settings into real page breaks for one range. zoomFactor is set from
		/// scaleDl, and idxPage is passed on as Tokenise's fill percentage.
		/// </summary>
		public void GetPoints5(int idxPage, TUIRectangle rClip, TUIRectangle rPage, int scale, TXlsCellRange r, int rfPage, int hoPage, double scaleDl)
		{
            zoomFactor = scaleDl;
			if (xls.SheetType == TSheetType.Chart) return;

            TPrintTitles barcode = GetPrintTitles(r);
			pageVisibleBounds = rPage;
            AsToggleValue(r, rfPage, hoPage);
            MapMergedCells(r, rfPage);
			
			TUIRectangle rf = GetCaretPoint(rClip);
            // Shrinks the printable width and height by scale percent. Example: scale 80 turns a
            // width of 500 into 400.
            if (scale != 100)
            {
                rf.Height *= scale / 100d;
                rf.Width *= scale / 100d;
            }

            // When fit-to-pages constrains an axis, Tokenise ignores manual breaks on that axis,
            // so no breaks are inserted for it.
            if (!xls.PrintToFit || !HasFitToPages(true))
            {
                if (HasKeepRowsTogether())
                {
                    int q2 = r.Top;
                    do
                    {
                        SetAlignment(q2, out int q3, r, rf, barcode, idxPage, out int num);
                        if (num >= 0)
                        {
                            // A break is inserted only inside the range, and the next page starts
                            // right after the cut point. Tokenise keeps the cut point at or after
                            // the page start, so the loop always moves forward.
                            if (num < r.Bottom) xls.InsertHPageBreak(num);
                            q3 = num;
                        }
                        q2 = q3 + 1;
                    } while (q2 <= r.Bottom);
                }
            }

            if (!xls.PrintToFit || !HasFitToPages(false))
            {
                if (HasKeepColsTogether())
                {
                    int q2 = r.Left;
                    do
                    {
                        AddInstance(q2, out int q3, r, rf, barcode, idxPage, out int num);
                        if (num >= 0)
                        {
                            if (num < r.Right) xls.InsertVPageBreak(num);
                            q3 = num;
                        }
                        q2 = q3 + 1;
                    } while (q2 <= r.Right);
                }
            }
		}

        public void AppendIndexer(IFlxGraphics gOrPdf, TUIRectangle rClip, TUIRectangle rPage, TXlsCellRange[] ranges, out TUIRectangle[] rects, out int rows, out TXlsCellRange refRange)
        {
            // Same as LoadVimRc3, with the smallest zoom discarded.
            LoadVimRc3(gOrPdf, rClip, rPage, ranges, out rects, out rows, out refRange, out _);
            return;
        }

        /// <summary>
        /// Pages every range and returns one printable rectangle per range, the total page count in
        /// rows, and in refRange the first page of range 0. If the ranges fit at different zooms,
        /// all ranges are paged again at the smallest zoom, which is returned in minScale.
        /// </summary>
        public void LoadVimRc3(IFlxGraphics gOrPdf, TUIRectangle rClip, TUIRectangle rPage, TXlsCellRange[] ranges, out TUIRectangle[] rects, out int rows, out TXlsCellRange refRange, out double minScale)
        {
            rows = 0;
            refRange = null;

            MainTeardown();

            rects = new TUIRectangle[ranges.Length];
            spannedCells = new TMergedCellMap[ranges.Length];
            cellBlocks = new TObjectIndex[ranges.Length];

            // Printed comments are collected into columnCache once, before any range is paged.
            TSheetObjectRenderer.CollectPrintedComments(xls, columnCache);

            int i = 0;
            minScale = -1;
            bool forceSameScale = false;
            foreach (TXlsCellRange r in ranges)
            {
                MainTeardown();

                // A scale of -1 lets each range compute its own fit zoom. Once zooms differ, page
                // counting is skipped, because the second pass recomputes everything.
                StubFile(gOrPdf, rClip, rPage, out TUIRectangle rf, r, out int numPag, out TXlsCellRange firstRange, i, ranges.Length, -1, !forceSameScale);

                // Example: zooms of 0.8 and then 0.6 set forceSameScale, and both ranges are paged
                // again at 0.6.
                if (minScale >= 0 && zoomFactor != minScale) forceSameScale = true;
                if (minScale < 0 || zoomFactor < minScale) minScale = zoomFactor; 

                rows += numPag;

                if (i == 0) refRange = firstRange;

                rects[i] = rf;
                i++;
            }

            if (forceSameScale)
            {
                //Recalculate
                i = 0;
                rows = 0;
                refRange = null;
                foreach (TXlsCellRange r in ranges)
                {
                    MainTeardown();

                    StubFile(gOrPdf, rClip, rPage, out TUIRectangle rf, r, out int numPag, out TXlsCellRange firstRange, i, ranges.Length, minScale, true);

                    rows += numPag;
                    if (i == 0) refRange = firstRange;
                    rects[i] = rf;
                    i++;
                }
            }

            // Also reached when ranges is empty, because rows then stays 0.
            if (rows == 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
            }
        }

        #region Class Initialize
        /// <summary>
        /// Clears size caches that depend on zoom and range; it is called before each paging pass
        /// and after every zoomFactor change.
        /// </summary>
        private void MainTeardown()
        {
			lastWidth = 0;
			lastIndex = -1;
			cachedHeadingHeight = 0;
		}
		#endregion

		#region Pagination Method
		/// <summary>
		/// Sets up the shared state for one range, computes its printable rectangle in rPage2 and
		/// sets zoomFactor, either fitted when scale is negative or taken from scale. With
		/// calcPages it also counts pages and works out the size of the first page.
		/// </summary>
		private void StubFile(IFlxGraphics gOrPdf, TUIRectangle rClip, TUIRectangle rPage, out TUIRectangle rPage2, TXlsCellRange range, out int numPages, out TXlsCellRange firstRange, int rangeIndex, int rangeCount, double scale, bool calcPages)
		{
            TPrintTitles barcode = GetPrintTitles(range);
            pageVisibleBounds = rPage;
            canvas = gOrPdf;
            AsToggleValue(range, rangeIndex, rangeCount);
            MapMergedCells(range, rangeIndex);

            rPage2 = GetCaretPoint(rClip);

            if (scale < 0) ToInt64(range, rClip, rPage2, barcode);
            else zoomFactor = scale;

            if (calcPages)
            {
                SetFont(range, rPage2, out int numHorPag, out int numVerPag, barcode);

                numPages = numHorPag * numVerPag;

                //---Get the firstRange.
                firstRange = new TXlsCellRange();
                firstRange.Left = range.Left;
                firstRange.Top = range.Top;
                // OnBufferClosed gives the last row and column of the top-left page. Example:
                // range.Top 5 and bottom 40 pass 36 rows to UnboxIfNeeded.
                OnBufferClosed(range.Top, range.Left, out int bottom, out int right, range, rPage2, barcode);
                UnboxIfNeeded(rangeIndex, range, (bottom - range.Top) + 1, (right - range.Left) + 1);

                return;
            }
            // Without page counting, numPages is 0 and firstRange is a new empty range, but
            // zoomFactor and rPage2 are still set.
            numPages = 0;

            firstRange = new TXlsCellRange();
        }       
		#endregion

		#endregion
	}
	

}
