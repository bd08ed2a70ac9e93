/*
 * Works out how a sheet's print ranges fall onto pages and then renders one page at a time.
 * CreatePoco picks the ranges to print: the given range, the Print_Area name, or the area from A1
 * to IsToken and EmptyMember. CreateCustom measures each range through VisitSelect, which sets the
 * margins and printable area, fits a scale with StatusMessage8 and counts pages with BadInput; if
 * the ranges end up at different scales, it measures them all again at the smallest one.
 * RenderBody and GetPattern then draw the page held in the page range and move it on, stepping
 * CurrentRange to the next range when one is finished. The scale (ActionType), the printable area
 * (ModifyRoutes) and the margins (FireInstanceId) live in shared fields, so the setup calls must
 * run before any measuring or drawing.
 */
using System;
using System.IO;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class PasteAction : PinnedType
    {
        #region Calculating sizes
        /// <summary>
        /// Finds the last row or column that fits in the available size, starting at startIndex.
        /// </summary>
        private void HomogenizeImpl(int startIndex, out int endIndex, int pageIndex, int lastIndex, int headingIndex, double initialSize, double availableSize, double maxSize, int titleStart, int titleEnd, int fitPercent, out int keepTogetherBreak, bool isRows)
        {
            // keepTogetherBreak stays -1 unless a boundary past the fit threshold was seen and the
            // content really overflowed the page.
            keepTogetherBreak = -1;
            // usedSize is counted in the same units as maxSize. Headings and repeated titles are
            // charged before any content, so they reduce the room left for the content.
            double usedSize = initialSize;
            if (ParamCount.PrintHeadings)
            {
                // For rows, the heading band's height comes from TestDeepClone; for columns,
                // Length(headingIndex) gives the heading width.
                if (isRows)
                {
                    usedSize += TestDeepClone();
                }
                else
                {
                    usedSize += Length(headingIndex);
                }
            }

            for (int i = titleStart; i <= titleEnd; i++)
            {
                usedSize += GetIssues(i, isRows);
                if (usedSize > maxSize) break;
            }

            // This default stands when nothing overflows, so everything up to lastIndex fits on
            // this page.
            endIndex = lastIndex;
            int bestLevel = -1;
            bool found = false;
            for (int i = startIndex; i <= lastIndex; i++)
            {
                // Once usedSize passes the fitPercent share of the available space, each boundary
                // after i-1 becomes a candidate break. Example: initialSize 20, availableSize 500
                // and fitPercent 80 give a threshold of 420. A fitPercent of 100 or more turns
                // this off, and the start item is never a candidate.
                if (fitPercent < 100 && usedSize > initialSize + availableSize * fitPercent / 100.0 && i > startIndex)
                {
                    int level = isRows ? ParamCount.GetKeepRowsTogether(i - 1) : ParamCount.GetKeepColsTogether(i - 1);
                    // The lowest keep-together level wins. Because the test is <=, the latest
                    // boundary wins among equal levels, which fills the page as far as the levels
                    // allow.
                    if (bestLevel == -1 || level <= bestLevel)
                    {
                        bestLevel = level;
                        keepTogetherBreak = i - 1;
                    }
                }

                usedSize += GetIssues(i, isRows);
                // && binds tighter than ||. The page ends before i when adding i overflows
                // maxSize. Outside fit-to-page mode (PrintToFit off, or TestRegex(isRows) false),
                // it also ends when GetPersonLists(i - 1, isRows) is true for a previous item.
                if (usedSize > maxSize || (!ParamCount.PrintToFit || !TestRegex(isRows)) && i > startIndex && GetPersonLists(i - 1, isRows))
                {
                    endIndex = i - 1;
                    found = true;
                    break;
                }
            }

            // When the rest of the range fit without overflow, no keep-together break is reported,
            // since no split is needed.
            if (!found) keepTogetherBreak = -1;
            // A row or column bigger than the page still gets a page of its own, so callers always
            // advance by at least one.
            if (endIndex < startIndex) endIndex = startIndex;
        }
        #endregion

        #region Page setup
        /// <summary>
        /// Returns the sheet margins, enlarged where they are smaller than the unprintable area of the page.
        /// </summary>
        protected TXlsMargins EncodeTypeName(TUIRectangle paperBounds)
        {
            // The sheet's margins are the starting point; each one is only ever raised here, never
            // lowered.
            TXlsMargins margins = ParamCount.GetPrintMargins();
            double xScale = TheEncoding;
            double yScale = TheEncoding;
            // Each margin, scaled to points, is compared with the gap between the paper edge and
            // the printable area, which is given in hundredths of an inch. Example: paper left 0
            // and printable left 25 make a gap of 0.25, so a left margin of 0.2 becomes 0.25.
            if (margins.Left * xScale < (ModifyRoutes.Left - paperBounds.Left) / 100 * TheEncoding)
            {
                margins.Left = (ModifyRoutes.Left - paperBounds.Left) / 100 * TheEncoding / xScale;
            }
            if (margins.Top * yScale < (ModifyRoutes.Top - paperBounds.Top) / 100 * TheEncoding)
            {
                margins.Top = (ModifyRoutes.Top - paperBounds.Top) / 100 * TheEncoding / yScale;
            }
            if (margins.Right * xScale < (paperBounds.Right - ModifyRoutes.Right) / 100 * TheEncoding)
            {
                margins.Right = (paperBounds.Right - ModifyRoutes.Right) / 100 * TheEncoding / xScale;
            }
            if (margins.Bottom * yScale < (paperBounds.Bottom - ModifyRoutes.Bottom) / 100 * TheEncoding)
            {
                margins.Bottom = (paperBounds.Bottom - ModifyRoutes.Bottom) / 100 * TheEncoding / yScale;
            }
            // Header and footer distances get the same minimum as the top and bottom margins,
            // using the top and bottom gaps.
            if (margins.Header * yScale < (ModifyRoutes.Top - paperBounds.Top) / 100 * TheEncoding)
            {
                margins.Header = (ModifyRoutes.Top - paperBounds.Top) / 100 * TheEncoding / yScale;
            }
            if (margins.Footer * yScale < (paperBounds.Bottom - ModifyRoutes.Bottom) / 100 * TheEncoding)
            {
                margins.Footer = (paperBounds.Bottom - ModifyRoutes.Bottom) / 100 * TheEncoding / yScale;
            }
            return margins;
        }

        private void StatusMessage8(TXlsCellRange rng, TUIRectangle PrintBounds, TUIRectangle PrintTextRect, HslColor titles)
        {
            // zoom is a percentage. It ends up clamped to 10..400 and stored as ActionType = zoom
            // / 100.
            double zoom = 0;

            // Fit-to-page is only worked out when the text rectangle has a positive size and the
            // range is not empty; otherwise the sheet's PrintScale is used.
            if (ParamCount.PrintToFit && PrintTextRect.Right > PrintTextRect.Left && PrintTextRect.Bottom > PrintTextRect.Top
                && rng.ColCount > 0 && rng.RowCount > 0)
            {
                ActionType = 1;
                // The full width and height of the range feed a first estimate of the zoom.
                double areaW = Intern(rng.Left, rng.Right);
                double areaH = EndpointForNew(rng.Top, rng.Bottom);
                double titlesInAreaW = 0;
                double titlesInAreaH = 0;
                if (ParamCount.PrintHeadings)
                {
                    titlesInAreaW += Length(rng.Bottom);
                    titlesInAreaH += TestDeepClone();
                }

                double MAX_ZOOM_W = 100;
                // Estimate of the zoom that squeezes the area into the requested pages. Example: 2
                // horizontal pages, 600 usable points and an area 1500 wide give 100 * 2 * 600 /
                // 1500 = 80. A page count of 0 means no limit in that direction, so it stays at
                // 100.
                if (areaW > 0) MAX_ZOOM_W = 100 * ParamCount.PrintNumberOfHorizontalPages 
                    * (PrintTextRect.Right - PrintTextRect.Left - titlesInAreaW) / areaW;
                if (ParamCount.PrintNumberOfHorizontalPages == 0) MAX_ZOOM_W = 100;
                double MAX_ZOOM_H = 100;
                if (areaH > 0) MAX_ZOOM_H = 100 * ParamCount.PrintNumberOfVerticalPages 
                    * (PrintTextRect.Bottom - PrintTextRect.Top - titlesInAreaH) / areaH;
                if (ParamCount.PrintNumberOfVerticalPages == 0) MAX_ZOOM_H = 100;

                // The smaller of the two zooms lets both directions fit, and the cap at 100 means
                // fitting never enlarges.
                zoom = Math.Min(MAX_ZOOM_W, MAX_ZOOM_H);
                if (zoom > 100) zoom = 100;

                bool foundZoom = false;

                // The estimate ignores where page breaks land. Pages are therefore counted with
                // BadInput at each zoom, and the zoom drops one percent at a time until both
                // counts are within the limits or it reaches 10.
                if (zoom > 10)
                {
                    do
                    {
                        ActionType = zoom / 100;
                        // PartialScope resets Accuracy, Compressed and DataGrid after each change
                        // of ActionType, before the pages are counted again.
                        PartialScope();

                        int pageCountW;
                        int pageCountH;

                        BadInput(rng, PrintTextRect, out pageCountW, out pageCountH, titles);

                        foundZoom = ((pageCountW <= ParamCount.PrintNumberOfHorizontalPages || ParamCount.PrintNumberOfHorizontalPages == 0) &&
                           (pageCountH <= ParamCount.PrintNumberOfVerticalPages || ParamCount.PrintNumberOfVerticalPages == 0));
                        if (!foundZoom) zoom--;
                    }
                    while (!(zoom <= 10 || foundZoom));
                }
            }
            else
            {
                // When not fitting to pages, the sheet's own scale is used as it is.
                zoom = ParamCount.PrintScale;
            }

            // Both paths are clamped to 10..400, including a PrintScale outside that range.
            if (zoom < 10)
            {
                zoom = 10;
            }

            if (zoom > 400)
            {
                zoom = 400;
            }

            // The final scale is stored and the same three fields are reset for the measuring that
            // follows.
            ActionType = zoom / 100;
            PartialScope();
        }

        /// <summary>
        /// Returns the area where cells are printed, in points, after applying the sheet margins.
        /// </summary>
        /// <param name="PrintRect">Page bounds in hundredths of an inch.</param>
        private TUIRectangle TestFrozenCopy(TUIRectangle PrintRect)
        {
            // The margins are kept in FireInstanceId for later use. Example: a page 850 hundredths
            // wide with 0.7 side margins spans from 0.7 * TheEncoding to 7.8 * TheEncoding.
            FireInstanceId = EncodeTypeName(PrintRect);
            double xScale = TheEncoding;
            double yScale = TheEncoding;
            return TUIRectangle.FromLTRB(PrintRect.Left / 100 * TheEncoding + FireInstanceId.Left * xScale, 
                PrintRect.Top / 100 * TheEncoding + FireInstanceId.Top * yScale, 
                PrintRect.Right / 100 * TheEncoding - FireInstanceId.Right * xScale, 
                PrintRect.Bottom / 100 * TheEncoding - FireInstanceId.Bottom * yScale); 
        }

        /// <summary>
        /// Determines the number of horizontal and vertical pages to print, given a scale and a print area in points.
        /// </summary>
        /// <param name="RowsToPrint">Rows to print</param>
        /// <param name="PrintBounds">Area to print, in points.</param>
        /// <param name="pageCountWidth">Number of horizontal pages that will be printed.</param>
        /// <param name="pageCountHeight">Number of vertical pages that will be printed.</param>
        /// <param name="titles">Titles repeated in every page.</param>
        private void BadInput(TXlsCellRange RowsToPrint, TUIRectangle PrintBounds, out int pageCountWidth, out int pageCountHeight, HslColor titles)
        {
            // A chart sheet always prints as a single page.
            if (ParamCount.SheetType == TSheetType.Chart)
            {
                pageCountWidth = 1;
                pageCountHeight = 1;
                return;
            }

            pageCountHeight = 0;
            // Rows are walked page by page: SetQueue returns the last row that fits on a page
            // starting at r, and the next page begins after it. Example: rows 1..120 with pages
            // ending at 50 and 100 count as 3 pages.
            if (RowsToPrint.Top <= RowsToPrint.Bottom)
            {
                int r = RowsToPrint.Top;
                do
                {
                    int rbottom;
                    SetQueue(r, out rbottom, RowsToPrint, PrintBounds, titles);
                    pageCountHeight++;
                    r = rbottom + 1;
                }
                while (r <= RowsToPrint.Bottom);
            }

            pageCountWidth = 0;

            // Columns are counted the same way, with OnDelete giving the last column of each page.
            if (RowsToPrint.Left <= RowsToPrint.Right)
            {
                int c = RowsToPrint.Left;
                do
                {
                    int cRight;
                    OnDelete(c, out cRight, RowsToPrint, PrintBounds, titles);
                    pageCountWidth++;
                    c = cRight + 1;
                }
                while (c <= RowsToPrint.Right);
            }

            // An empty range in either direction counts zero pages there; it is reported as a
            // single page so that callers always get one page.
            if (pageCountHeight == 0 || pageCountWidth == 0)
            {
                pageCountHeight = 1;
                pageCountWidth = 1;
            }
        }

        public void GetPort()
        {
            // The first call creates InitialStart; later calls update the existing one through
            // UpdateTreeFrom.
            if (InitialStart == null)
            {
                InitialStart = new Provenance();
                return;
            }
            InitialStart.UpdateTreeFrom();
        }

        public void GetFirst()
        {
            // Replaces InitialStart with what GetScriptSite returns, and does nothing when GetPort
            // was never called.
            if (InitialStart != null)
            {
                InitialStart = InitialStart.GetScriptSite();
            }
        }

        /// <summary>
        /// Returns a range with all the used cells in the sheet.
        /// </summary>
        public TXlsCellRange[] AddUser()
        {
            // IgnoreFormulaText is saved here and put back in the finally block, even if building
            // the range throws.
            bool oldIsCheck = ParamCount.IgnoreFormulaText;
            try
            {
                Surname.IgnoreFormulaText = true;
                // One range from A1 to row IsToken and column EmptyMember.
                return new TXlsCellRange[] { new TXlsCellRange(1, 1, IsToken, EmptyMember) };
            }
            finally
            {
                ParamCount.IgnoreFormulaText = oldIsCheck;
            }
        }

        /// <summary>
        /// Returns the list of ranges to print.
        /// </summary>
        public TXlsCellRange[] CreatePoco(TXlsCellRange range)
        {
            bool oldIsCheck = ParamCount.IgnoreFormulaText;
            try
            {
                Surname.IgnoreFormulaText = true;
                // A chart sheet gets a one-cell range, so the page loop still runs once.
                if (ParamCount.SheetType == TSheetType.Chart)
                {
                    return new TXlsCellRange[] { new TXlsCellRange(1, 1, 1, 1) };        
                }

                TXlsCellRange printRange = range;
                // Any coordinate that is 0 or negative means no range was given. The active
                // sheet's Print_Area is used instead, or A1 to IsToken/EmptyMember when there is
                // no such name or it resolves to no ranges.
                if (printRange.Left <= 0 || printRange.Right <= 0 || printRange.Top <= 0 || printRange.Bottom <= 0)
                {
                    TXlsNamedRange pr = Surname.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, Surname.ActiveSheet);
                    if (pr != null)
                    {
                        TXlsCellRange[] printAreaRange = pr.GetRanges(Surname, Surname.ActiveSheet);

                        if (printAreaRange == null || printAreaRange.Length == 0)
                        {
                            printRange = new TXlsCellRange(1, 1, IsToken, EmptyMember);
                        }
                        else
                        {
                            #region Sort ranges
                            // The sort order follows the LeftToRight print option, so the ranges
                            // come out in page order.
                            bool leftToRight = (ParamCount.PrintOptions & TPrintOptions.LeftToRight) != 0;

                            //Sorts the ranges so pages are ordered as they should be.
                            if (printAreaRange.Length != 0) Array.Sort(printAreaRange, new ArgReader(leftToRight));
                            #endregion

                            // Full-row or full-column references are cut to the used extent: a
                            // range from row 1 reaching Max_Rows + 1 or more gets Bottom =
                            // IsToken, and likewise for columns. The ranges are changed in place
                            // inside the returned array.
                            foreach (TXlsCellRange r in printAreaRange)
                            {
                                if (r.Top == 1 && r.Bottom >= FlxConsts.Max_Rows + 1)
                                {
                                    r.Bottom = IsToken;
                                }

                                if (r.Left == 1 && r.Right >= FlxConsts.Max_Columns + 1)
                                {
                                    r.Right = EmptyMember;
                                }
                            }

                            return printAreaRange;
                        }
                    }
                    else
                    {
                        printRange = new TXlsCellRange(1, 1, IsToken, EmptyMember);
                    }
                }

                // A given range with all coordinates positive is returned unchanged.
                return new TXlsCellRange[] { printRange };
            }
            finally
            {
                ParamCount.IgnoreFormulaText = oldIsCheck;
            }
        }

        private void ToGdkColor(TXlsCellRange RowsToPrint, int printIndex, int printCount)
        {
            // Column and row multipliers are converted with * 100 / TheEncoding, and the formula
            // multiplier goes into Child1.
            Timers = ExcelMetrics.ColMultDisplay(ParamCount) * 100 / TheEncoding;
            HttpEndpoint = ExcelMetrics.RowMultDisplay(ParamCount) * 100 / TheEncoding;
            Child1 = ExcelMetrics.FmlaMult(ParamCount);
            InputVariables = ParamCount.SheetIsRightToLeft;
            PartialContent = printIndex;
            SdkVersion.OnResponse();

            // Only the first range (printIndex 0) allocates ClassLayouts with one slot per range
            // and records SendsEnqueued; later ranges reuse them.
            if (printIndex == 0)
            {
                ClassLayouts = new MotionBlurData[printCount];
                WholeWord = PersonalInfo.ToHttpCall<int>();
                SendsEnqueued = RowsToPrint.Left;
            }

            // ConvertEntity runs last, after all the fields above are set.
            ConvertEntity(RowsToPrint);
        }

        private bool FindTool()
        {
            return Surname.HasKeepRowsTogether();
        }

        private bool GetSetMethod()
        {
            return Surname.HasKeepColsTogether();
        }

        /// <summary>
        /// Inserts the page breaks needed to keep together the rows and columns marked as such.
        /// </summary>
        public void ExitWriteLock(int keepTogetherPercent, TUIRectangle paperBounds, TUIRectangle printableArea, int pageSizePercent, TXlsCellRange range, int printIndex, int printCount, double scale)
        {
            // The scale is set before anything else. Chart sheets get no page breaks.
            ActionType = scale;
            if (ParamCount.SheetType == TSheetType.Chart)
            {
                return;
            }

            HslColor titles = IsFalse(range);
            // ModifyRoutes must be set before TestFrozenCopy, because the margin check in
            // EncodeTypeName reads it.
            ModifyRoutes = printableArea;
            ToGdkColor(range, printIndex, printCount);
            WriteTypeID(range, printIndex);
            TUIRectangle printRect = TestFrozenCopy(paperBounds);
            // pageSizePercent scales the usable rectangle, so breaks are placed for a smaller or
            // larger page. Example: 90 turns a width of 600 into 540.
            if (pageSizePercent != 100)
            {
                printRect.Height *= pageSizePercent / 100.0;
                printRect.Width *= pageSizePercent / 100.0;
            }

            // Row breaks are only inserted outside fit-to-page mode for rows, and only when the
            // sheet has rows marked to keep together.
            if (!ParamCount.PrintToFit || !TestRegex(true))
            {
                if (FindTool())
                {
                    int row = range.Top;
                    do
                    {
                        int lastRow;
                        int breakRow;
                        // AddObject returns the last row that fits on a page starting at row, plus
                        // breakRow, which is a keep-together break or -1.
                        AddObject(row, out lastRow, range, printRect, titles, keepTogetherPercent, out breakRow);
                        // A chosen break becomes a horizontal page break unless it is the range's
                        // last row, where the range ends anyway. The next page starts right after
                        // it. Example: a page fitting rows 1..60 with a break at 55 inserts a
                        // break at 55 and continues at 56.
                        if (breakRow >= 0)
                        {
                            if (breakRow < range.Bottom)
                            {
                                ParamCount.InsertHPageBreak(breakRow);
                            }
                            lastRow = breakRow;
                        }
                        row = lastRow + 1;
                    }
                    while (row <= range.Bottom);
                }
            }

            // Columns follow the same pattern, with GetAdapter and vertical page breaks.
            if (!ParamCount.PrintToFit || !TestRegex(false))
            {
                if (GetSetMethod())
                {
                    int col = range.Left;
                    do
                    {
                        int lastCol;
                        int breakCol;
                        GetAdapter(col, out lastCol, range, printRect, titles, keepTogetherPercent, out breakCol);
                        if (breakCol >= 0)
                        {
                            if (breakCol < range.Right)
                            {
                                ParamCount.InsertVPageBreak(breakCol);
                            }
                            lastCol = breakCol;
                        }
                        col = lastCol + 1;
                    }
                    while (col <= range.Right);
                }
            }
        }

        /// <summary>
        /// Calculates the page settings for the ranges to print.
        /// </summary>
        public void SetFontFamily(IFlxGraphics g, TUIRectangle PrintRect, TUIRectangle PageBordersText, TXlsCellRange[] RangesToPrint, out TUIRectangle[] Rectangles, out int PageCount, out TXlsCellRange MaxRange)
        {
            // Same as CreateCustom, but the resulting scale is dropped.
            double scale;
            CreateCustom(g, PrintRect, PageBordersText, RangesToPrint, out Rectangles, out PageCount, out MaxRange, out scale);
        }

        /// <summary>
        /// Calculates the page settings for the ranges to print, and the scale used to print them.
        /// </summary>
        public void CreateCustom(IFlxGraphics g, TUIRectangle PrintRect, TUIRectangle PageBordersText, TXlsCellRange[] RangesToPrint, out TUIRectangle[] Rectangles, out int PageCount, out TXlsCellRange MaxRange, out double Scale)
        {
            PageCount = 0;
            MaxRange = null;
            PartialScope();
            // There is one rectangle, layout slot and SelectionLayer slot per range, filled in
            // order by ind.
            Rectangles = new TUIRectangle[RangesToPrint.Length];
            ClassLayouts = new MotionBlurData[RangesToPrint.Length];
            CallCache = new SelectionLayer[RangesToPrint.Length];
            // Called once, before any range is measured.
            ExecutionState.SetTimeToLive(Surname, LuisActions);

            int ind = 0;
            // A negative Scale means no range has been measured yet.
            Scale = -1;
            bool scaleChanged = false;
            foreach (TXlsCellRange range in RangesToPrint)
            {
                PartialScope();
                int lpPageCount;
                TXlsCellRange lpMaxRange;
                TUIRectangle lpRectangle;

                // First pass: ScaleIn is -1, so each range fits its own scale. After a change of
                // scale is seen, later ranges skip page counting (calcPages false), because the
                // second pass counts all of them again.
                VisitSelect(g, PrintRect, PageBordersText, out lpRectangle, range, out lpPageCount, out lpMaxRange, ind, RangesToPrint.Length, -1, !scaleChanged);
                // Scale keeps the smallest scale so far, and scaleChanged records that some range
                // differed. Example: 0.8 and then 0.6 gives Scale 0.6 with scaleChanged true.
                if (Scale >= 0 && ActionType != Scale)
                {
                    scaleChanged = true;
                }
                if (Scale < 0 || ActionType < Scale)
                    Scale = ActionType;
                PageCount += lpPageCount;
                // MaxRange always describes the first range only.
                if (ind == 0)
                {
                    MaxRange = lpMaxRange;
                }
                Rectangles[ind] = lpRectangle;
                ind++;
            }

            // Second pass: every range is measured again at the shared smallest scale, with pages
            // counted, so PageCount and Rectangles match what is printed.
            if (scaleChanged)
            {
                ind = 0;
                PageCount = 0;
                MaxRange = null;
                foreach (TXlsCellRange range in RangesToPrint)
                {
                    PartialScope();
                    int lpPageCount;
                    TXlsCellRange lpMaxRange;
                    TUIRectangle lpRectangle;

                    VisitSelect(g, PrintRect, PageBordersText, out lpRectangle, range, out lpPageCount, out lpMaxRange, ind, RangesToPrint.Length, Scale, true);
                    PageCount += lpPageCount;
                    if (ind == 0)
                    {
                        MaxRange = lpMaxRange;
                    }
                    Rectangles[ind] = lpRectangle;
                    ind++;
                }
            }

            // Nothing to print is an error rather than an empty result.
            if (PageCount == 0)
                FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
        }

        private void PartialScope()
        {
            // These are reset before each range and after every scale change, so no value carries
            // over from an earlier measurement.
            Accuracy = 0;
            Compressed = -1;
            DataGrid = 0;
        }

        private void VisitSelect(IFlxGraphics gIn, TUIRectangle PrintBounds, TUIRectangle PageBorderText, out TUIRectangle PrintRect, TXlsCellRange RowsToPrint,
            out int PageCount, out TXlsCellRange MaxRange, int printIndex, int printCount, double ScaleIn, bool calcPages)
        {
            // Shared fields are set before ToGdkColor, WriteTypeID and TestFrozenCopy run.
            HslColor titles = IsFalse(RowsToPrint);
            ModifyRoutes = PageBorderText;
            Checkpointer = gIn;
            ToGdkColor(RowsToPrint, printIndex, printCount);
            WriteTypeID(RowsToPrint, printIndex);
            PrintRect = TestFrozenCopy(PrintBounds);

            // A negative ScaleIn asks for fit-to-page scaling; any other value is used directly as
            // the scale.
            if (ScaleIn < 0)
            {
                StatusMessage8(RowsToPrint, PrintBounds, PrintRect, titles);
            }
            else
            {
                ActionType = ScaleIn;
            }

            if (calcPages)
            {
                int pageCountW;
                int pageCountH;
                BadInput(RowsToPrint, PrintRect, out pageCountW, out pageCountH, titles);
                // Total pages are horizontal times vertical; for example, 3 across and 2 down make
                // 6.
                PageCount = pageCountW * pageCountH;
                MaxRange = new TXlsCellRange();
                MaxRange.Left = RowsToPrint.Left;
                MaxRange.Top = RowsToPrint.Top;
                int lastRow;
                int lastCol;
                // TestPublic gives the last row and column of the first page, and FindMember
                // records that page's size. Example: a range from row 5 whose first page ends at
                // row 44 records 40 rows.
                TestPublic(RowsToPrint.Top, RowsToPrint.Left, out lastRow, out lastCol, RowsToPrint, PrintRect, titles);
                FindMember(printIndex, RowsToPrint, lastRow - RowsToPrint.Top + 1, lastCol - RowsToPrint.Left + 1);
                return;
            }

            // Without page counting, the range adds zero pages and an empty MaxRange.
            PageCount = 0;
            MaxRange = new TXlsCellRange();
        }
        #endregion

        #region Printing
        /// <summary>
        /// Renders the current page and advances to the next one.
        /// </summary>
        public void RenderBody(IFlxGraphics g, TUIRectangle PageBorderText, TXlsCellRange[] RangesToPrint, int PageNumber, TUIRectangle[] Rectangles, int PageCount, bool DrawContent, TXlsCellRange PageRange, ref int CurrentRange)
        {
            // CurrentRange must index Rectangles. Once every range is finished it equals the
            // length, and this call raises an internal error.
            if (CurrentRange >= Rectangles.Length)
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            GetPattern(g, PageBorderText, RangesToPrint, PageNumber, Rectangles[CurrentRange], PageCount, DrawContent, PageRange, ref CurrentRange);
        }

        private void GetPattern(IFlxGraphics gIn, TUIRectangle PageBorderText, TXlsCellRange[] RangesToPrint, int PageNumber, TUIRectangle PrintBounds, int PageCount, bool DrawContent, TXlsCellRange rng, ref int CurrentRange)
        {
            // With no ParamCount nothing is drawn and CurrentRange does not advance.
            if (ParamCount == null) return;

            PartialContent = CurrentRange;
            TXlsCellRange printRange = RangesToPrint[CurrentRange];

            // The formula reference style and IgnoreFormulaText are saved here and restored in the
            // outer finally block.
            TReferenceStyle oldref = Surname.FormulaReferenceStyle;
            bool oldIgnore = Surname.IgnoreFormulaText;
            try
            {
                if (Surname.OptionsR1C1)
                {
                    Surname.FormulaReferenceStyle = TReferenceStyle.R1C1;
                }
                else
                {
                    Surname.FormulaReferenceStyle = TReferenceStyle.A1;
                }
                // Formula text is shown only when the sheet prints formulas.
                Surname.IgnoreFormulaText = !ParamCount.ShowFormulaText;
                HslColor titles = IsFalse(printRange);
                Checkpointer = gIn;
                Checkpointer.ResetCurrentTag();
                OnNext = ParamCount.PrintGridLines;
                Automatic = ParamCount.PrintBlackAndWhite;
                OriginalAsset = ParamCount.ShowFormulaText;
                CopyFailed = ParamCount.GridLinesColor.ToColor(Surname, Colors.LightGray);
                InputVariables = ParamCount.SheetIsRightToLeft;

                // CreateSFormat is paired with DestroySFormat in the inner finally block.
                Checkpointer.CreateSFormat();
                try
                {
                    // printBounds is PrintBounds grown by Locals on every side. It goes to
                    // FirstMatch and AllColumns, while the cells use the unexpanded PrintBounds.
                    TUIRectangle printBounds = TUIRectangle.FromLTRB(PrintBounds.Left - Locals, 
                        PrintBounds.Top - Locals, PrintBounds.Right + Locals, 
                        PrintBounds.Bottom + Locals);
                    // The page borders are converted from hundredths of an inch to points, and the
                    // same rectangle is passed twice to FirstMatch.
                    TUIRectangle pageBordersPoints = new TUIRectangle(
                        PageBorderText.Left / 100 * TheEncoding,
                        PageBorderText.Top / 100 * TheEncoding,
                        PageBorderText.Width / 100 * TheEncoding,
                        PageBorderText.Height / 100 * TheEncoding);
                    bool hasCells = printRange.ColCount > 0 && printRange.RowCount > 0;
                    // Starting from rng.Top and rng.Left, TestPublic writes this page's last row
                    // and column into rng. rng is therefore both the page being drawn and the
                    // cursor that is advanced below.
                    TestPublic(rng.Top, rng.Left, out rng.Bottom, out rng.Right, printRange, PrintBounds, titles);
                    // With DrawContent false the page's extent is still worked out and advanced,
                    // so pages can be skipped without drawing them.
                    if (DrawContent)
                    {
                        // Gather is paired with FindType in the finally block.
                        SdkVersion.Gather(rng);
                        try
                        {
                            if (OnOverflow) OutlineMethod(PrintBounds);
                            FirstMatch(pageBordersPoints, PageNumber, PageCount, printBounds, pageBordersPoints);

                            if (ParamCount.SheetType == TSheetType.Chart)
                            {
                                TShapeProperties shapeProps = new TShapeProperties();
                                shapeProps.ShapeOptions = new TShapeOptionList();
                                // With no chart there is nothing to draw; the finally blocks still
                                // restore the shared state.
                                if (Surname.ChartCount < 1) return;

                                Checkpointer.TagContentBegin(CustomFrame.IsAttached, null);
                                TUIRectangle chartBounds = PrintBounds;
                                // The chart is given 7.2 points of extra room on each side of
                                // PrintBounds.
                                chartBounds.Inflate(7.2, 7.2);
                                OrderStatusDto shapeData = new OrderStatusDto(Checkpointer, Surname, shapeProps, new ToDoLU(AXmlElement.Overridable, 0), PrintBounds, chartBounds, 1, TClippingStyle.None, ModeKind, ReceivedEvents, Automatic);
                                ExecutionState interpreter = new ExecutionState(ParamCount, Checkpointer, InitialStart, ActionType, ReferenceId,
                                    ModeKind, ReceivedEvents, this, chartBounds, LuisActions);
                                interpreter.GetInnermost(shapeData, 1, InitialStart, false);
                                Checkpointer.TagContentEnd();
                            }
                            else
                            {
                                double bw = 0;
                                double bh = 0;
                                // With headings on, bw shifts the content down (TestDeepClone) and
                                // bh shifts it across (Length).
                                if (ParamCount.PrintHeadings)
                                {
                                    bw = TestDeepClone();
                                    bh = Length(printRange.Bottom);
                                }

                                double headerTopH = 0;
                                // Title rows are only reserved when titles.MsgtryPkg(rng.Top) > 0.
                                // Their height runs from ChunkEdge to OuterJoin(rng.Top) and is
                                // capped at the page height.
                                if (titles.MsgtryPkg(rng.Top) > 0)
                                {
                                    headerTopH = EndpointForNew(titles.ChunkEdge, titles.OuterJoin(rng.Top) + 1);
                                    if (headerTopH > PrintBounds.Height) headerTopH = PrintBounds.Height;
                                }

                                double headerLeftW = 0;
                                if (titles.SetterMethod(rng.Left) > 0)
                                {
                                    headerLeftW = Intern(titles.AliasRole, titles.CheckIdle(rng.Left) + 1);
                                    if (headerLeftW > PrintBounds.Width) headerLeftW = PrintBounds.Width;
                                }

                                double vertContentSize = 0;
                                // Centering moves the content by half the leftover space. Example:
                                // a height of 700 with 500 used moves it down 100. The printable
                                // area's top offset in points is then subtracted whenever it is
                                // positive, even without centering.
                                if (ParamCount.PrintVCentered)
                                {
                                    vertContentSize = bw + headerTopH + EndpointForNew(rng.Top, rng.Bottom + 1);
                                    vertContentSize = (PrintBounds.Bottom - PrintBounds.Top - vertContentSize) / 2;
                                }
                                if (ModifyRoutes.Top > 0)
                                {
                                    vertContentSize -= ModifyRoutes.Top / 100 * TheEncoding;
                                }

                                double horContentSize = 0;
                                // Horizontal centering works the same way, with heading width,
                                // title columns and page columns, then the left offset.
                                if (ParamCount.PrintHCentered)
                                {
                                    horContentSize = bh + headerLeftW + Intern(rng.Left, rng.Right + 1);
                                    horContentSize = (PrintBounds.Right - PrintBounds.Left - horContentSize) / 2;
                                }
                                if (ModifyRoutes.Left > 0)
                                {
                                    horContentSize -= ModifyRoutes.Left / 100 * TheEncoding;
                                }

                                // Content starts below the top edge, the heading band and the
                                // centering offset.
                                double ContentTop = PrintBounds.Top + bw + vertContentSize;
                                TUIRectangle RectCorner;
                                TUIRectangle RectDown;
                                TUIRectangle RectUp;
                                TUIRectangle RectLeft;

                                // Right-to-left: ContentLeft is measured from the right edge, so
                                // the title columns sit at the right and the body extends to the
                                // left.
                                if (InputVariables)
                                {
                                    double ContentLeft = PrintBounds.Right - bh - horContentSize;
                                    RectCorner = TUIRectangle.FromLTRB(ContentLeft - headerLeftW - ForPattern, ContentTop, ContentLeft, ContentTop + headerTopH + ForPattern);
                                    RectDown = TUIRectangle.FromLTRB(PrintBounds.Left - bh - horContentSize, ContentTop + headerTopH, ContentLeft - headerLeftW, PrintBounds.Bottom + bw + vertContentSize);
                                    RectUp = TUIRectangle.FromLTRB(PrintBounds.Left - bh - horContentSize, ContentTop, ContentLeft - headerLeftW, ContentTop + headerTopH + ForPattern);
                                    RectLeft = TUIRectangle.FromLTRB(ContentLeft - headerLeftW - ForPattern, ContentTop + headerTopH, ContentLeft, PrintBounds.Bottom + bw + vertContentSize);
                                }
                                else
                                {
                                    // Left-to-right: corner at the top left, title rows to its
                                    // right, title columns below it, body below and to the right.
                                    // The corner, up and left rectangles reach ForPattern past
                                    // their share into the next area.
                                    double ContentLeft = PrintBounds.Left + bh + horContentSize;
                                    RectCorner = TUIRectangle.FromLTRB(ContentLeft, ContentTop, ContentLeft + headerLeftW + ForPattern, ContentTop + headerTopH + ForPattern);
                                    RectDown = TUIRectangle.FromLTRB(ContentLeft + headerLeftW, ContentTop + headerTopH, PrintBounds.Right + bh + horContentSize, PrintBounds.Bottom + bw + vertContentSize);
                                    RectUp = TUIRectangle.FromLTRB(ContentLeft + headerLeftW, ContentTop, PrintBounds.Right + bh + horContentSize, ContentTop + headerTopH + ForPattern);
                                    RectLeft = TUIRectangle.FromLTRB(ContentLeft, ContentTop + headerTopH, ContentLeft + headerLeftW + ForPattern, PrintBounds.Bottom + bw + vertContentSize);
                                }

                                // The corner takes title rows by title columns, up takes title
                                // rows by page columns, and left takes page rows by title columns.
                                int titleBottomRow = titles.OuterJoin(rng.Top);
                                int titleRightCol = titles.CheckIdle(rng.Left);
                                TXlsCellRange cornerRange = new TXlsCellRange(titles.ChunkEdge, titles.AliasRole, titleBottomRow, titleRightCol);
                                TXlsCellRange upRange = new TXlsCellRange(titles.ChunkEdge, rng.Left, titleBottomRow, rng.Right);
                                TXlsCellRange leftRange = new TXlsCellRange(rng.Top, titles.AliasRole, rng.Bottom, titleRightCol);

                                double windowCenter = PrintBounds.Left + PrintBounds.Right;
                                TcpStats priorityRows = new TcpStats();

                                double usedHeight;
                                double usedWidth;
                                // GetWriteLock reports the height and width used, and
                                // StackAnalysis builds from them the rectangle given to the
                                // interpreter.
                                GetWriteLock(PrintBounds, horContentSize, vertContentSize, rng, titles, printRange.Bottom, Surname.PrintHeadings, null, null, out usedHeight, out usedWidth);

                                TUIRectangle recClick = StackAnalysis(PrintBounds, windowCenter, horContentSize, vertContentSize, usedHeight, usedWidth, headerLeftW + bh, headerTopH + bw);

                                ExecutionState interpreter = new ExecutionState(ParamCount, Checkpointer, InitialStart, ActionType, ReferenceId,
                                    ModeKind, ReceivedEvents, this, recClick, LuisActions);

                                // Every area is passed with true before any is passed with false,
                                // so the second pass over one area comes after the first pass over
                                // all of them. Corner needs both title rows and columns, up needs
                                // title rows, left needs title columns; the body always runs.
                                if (cornerRange.RowCount > 0 && cornerRange.ColCount > 0)
                                {
                                    AddOptions(hasCells, RectCorner, cornerRange, true, priorityRows, interpreter, true, EraserTool.Darken);
                                }
                                if (upRange.RowCount > 0)
                                {
                                    AddOptions(hasCells, RectUp, upRange, true, priorityRows, interpreter, true, EraserTool.LocalHost);
                                }
                                if (leftRange.ColCount > 0)
                                {
                                    AddOptions(hasCells, RectLeft, leftRange, true, priorityRows, interpreter, true, EraserTool.Delete1);
                                }
                                AddOptions(hasCells, RectDown, rng, true, priorityRows, interpreter, false, EraserTool.InvalidMd5);

                                if (cornerRange.RowCount > 0 && cornerRange.ColCount > 0)
                                {
                                    AddOptions(hasCells, RectCorner, cornerRange, false, priorityRows, interpreter, true, EraserTool.Darken);
                                }
                                if (upRange.RowCount > 0)
                                {
                                    AddOptions(hasCells, RectUp, upRange, false, priorityRows, interpreter, true, EraserTool.LocalHost);
                                }
                                if (leftRange.ColCount > 0)
                                {
                                    AddOptions(hasCells, RectLeft, leftRange, false, priorityRows, interpreter, true, EraserTool.Delete1);
                                }
                                AddOptions(hasCells, RectDown, rng, false, priorityRows, interpreter, false, EraserTool.InvalidMd5);

                                // AllColumns runs after all cells, with the expanded printBounds.
                                AllColumns(printBounds, windowCenter, pageBordersPoints, horContentSize, vertContentSize, rng, titles, printRange.Bottom);
                            }
                        }
                        finally
                        {
                            SdkVersion.FindType();
                        }
                    }

                    // LeftToRight moves to the next page on the right and wraps to the left column
                    // one band down. Example: columns 1..30 with a page ending at column 12
                    // continue at 13; ending at 30 returns to column 1 with Top = Bottom + 1.
                    if ((ParamCount.PrintOptions & TPrintOptions.LeftToRight) != 0)
                    {
                        rng.Left = rng.Right + 1;
                        if (rng.Left > printRange.Right)
                        {
                            rng.Left = printRange.Left;
                            rng.Top = rng.Bottom + 1;
                        }
                    }
                    else
                    {
                        // The default order goes down first, then returns to the top one band to
                        // the right.
                        rng.Top = rng.Bottom + 1;
                        if (rng.Top > printRange.Bottom)
                        {
                            rng.Top = printRange.Top;
                            rng.Left = rng.Right + 1;
                        }
                    }
                    // When the cursor leaves the range, CurrentRange moves on. If another range
                    // exists, rng starts at its top-left corner; otherwise CurrentRange equals
                    // RangesToPrint.Length.
                    if (rng.Top > printRange.Bottom || rng.Left > printRange.Right)
                    {
                        CurrentRange++;
                        if (CurrentRange < RangesToPrint.Length)
                        {
                            rng.Top = RangesToPrint[CurrentRange].Top;
                            rng.Left = RangesToPrint[CurrentRange].Left;
                        }
                    }
                }
                finally
                {
                    if (Checkpointer != null) Checkpointer.DestroySFormat();
                }
            }
            finally
            {
                Surname.IgnoreFormulaText = oldIgnore;
                Surname.FormulaReferenceStyle = oldref;
            }
        }

        private void OutlineMethod(TUIRectangle MarkerPage)
        {
            TXlsImgType imgType;
            // A missing or empty background image draws nothing.
            byte[] imageData = Surname.GetSheetBackground(out imgType);
            if (imageData != null && imageData.Length != 0)
            {
                using (MemoryStream ms = new MemoryStream(imageData))
                using (TUIImage im = TUIImage.FromStream(ms))
                {
                    // Points per pixel; a zero width uses 1 and avoids dividing by zero.
                    double ImageScaleFactorInPoint = im.Width == 0 ? 1 : im.WidthInPoints / im.Width;
                    // The texture is scaled by ActionType times points per pixel. UpdateInfo gets
                    // MarkerPage by reference, and the stream, image and brush are disposed by the
                    // using blocks.
                    using (TUITextureBrush tb = TUITextureBrush.Create(im,
                        BlackBranch.UpdateInfo(TFillType.Background, ref MarkerPage, ActionType * ImageScaleFactorInPoint, im), Checkpointer.GetMatrix()
                        ))
                    {
                        Checkpointer.FillRectangle(tb, MarkerPage);
                    }
                }
            }
        }
        #endregion
    }
}
