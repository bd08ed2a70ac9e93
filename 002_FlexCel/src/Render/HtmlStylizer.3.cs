/*
 * Splits a sheet's print ranges into pages and draws them one page at a time. HasScore chooses the
 * ranges: the given one, the sorted Print_Area ranges, or the used area. NoColumnMapper runs each
 * range through OnActionUndone, which works out margins and the printable rectangle (BindDouble,
 * CopyItemsTo), picks a zoom (GetFakeEvents) and counts pages (BogusReturn); if the ranges end up
 * with different zooms, every range is laid out again at the smallest one. AskTaskContent inserts
 * page breaks that keep rows or columns together, using AddArgs to find where each page ends.
 * Sequence then draws one page per call and moves a shared cursor range and range index forward.
 * Confidential holds the zoom factor and is shared by all these steps, and FetchOptions must reset
 * the per-pass fields before each layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class HtmlStylizer : ErrorModel
	{
		#region Fields
        /// <summary>
        /// Column version of the page-end search: it passes the range's horizontal bounds, the
        /// rectangle's horizontal extent and the repeated-column span (rt.NotEqual to rt.Collation
        /// of the column) to AddArgs with EndDate false, so column sizes, vertical breaks and
        /// keep-columns-together levels are used.
        /// </summary>
        private void AddNonceRow(int IsAllDay, out int WriterSettings, TXlsCellRange CountyName, TUIRectangle IsAutoLayout, MemberMapping NonSerialized, int ExplainEndKey, out int ZipFileName)
		{
            AddArgs(IsAllDay, out WriterSettings, CountyName.Left, CountyName.Right, CountyName.Bottom, IsAutoLayout.Left, IsAutoLayout.Width, IsAutoLayout.Right, NonSerialized.NotEqual, NonSerialized.Collation(IsAllDay), ExplainEndKey, out ZipFileName, false);
		}

		/// <summary>
		/// Size of one row or column at the current zoom. True goes to UrlRegex and false to
		/// ConvertToShort, matching the row checks (true) and column checks (false) in AddArgs.
		/// </summary>
		private double ListEvents(int PreviousNodes, bool HttpSession)
		{
            if (!HttpSession) return ConvertToShort(PreviousNodes);
			else return UrlRegex(PreviousNodes);
		}

        /// <summary>
        /// True when fit-to-pages limits this direction, meaning a nonzero page count: vertical
        /// pages when ReferenceCount is true, horizontal pages when it is false. Callers ignore
        /// manual breaks and keep-together passes only in a direction that is being fitted.
        /// </summary>
        private bool MoveViewDown(bool ReferenceCount)
        {
            if (!ReferenceCount) return AlphaBlending.PrintNumberOfHorizontalPages != 0;
            else return AlphaBlending.PrintNumberOfVerticalPages != 0;
        }

        /// <summary>
        /// Checks for a manual break after the given index: a horizontal break after a row when
        /// AddressFamily is true, a vertical break after a column when it is false.
        /// </summary>
        private bool TestQueryIn(int HttpBadGateway, bool AddressFamily)
        {
            if (!AddressFamily) return AlphaBlending.HasVPageBreak(HttpBadGateway);
            else return AlphaBlending.HasHPageBreak(HttpBadGateway);
        }

        #endregion // Fields

        #region AdjustRows

        /// <summary>
        /// Finds the last row or column, starting at IndexFilePath, that fits before the far edge
        /// OpenFileImpl, and returns it in Timezone. The size starts at the page's near edge
        /// ServerCount, then adds headings and the repeated span ThreadExecutor..DispatchIntent.
        /// Interceptor gets a preferred earlier break chosen by keep-together level once the page
        /// is more than LastMember percent full. For example, with ServerCount 0, SubtypeId 500 and
        /// LastMember 80, each index that starts after the size passes 400 becomes a candidate.
        /// </summary>
        private void AddArgs(int IndexFilePath, out int Timezone, int HeaderView, int FilterChain, int Whatever, double ServerCount, double SubtypeId, double OpenFileImpl, int ThreadExecutor, int DispatchIntent, int LastMember, out int Interceptor, bool EndDate)
        {
            // -1 means no keep-together break was chosen.
            Interceptor = -1;
            double Size = ServerCount;
            if (AlphaBlending.PrintHeadings)
            {
                // Heading space is added before any cells. Rows use SkipName, and columns use
                // IsStaticClass with the range's bottom row.
                if (EndDate) Size += SkipName();
                else Size += IsStaticClass(Whatever);
            }

            // Repeated rows or columns take space on every page. Adding stops early once they
            // alone overflow.
            for (int i = ThreadExecutor; i <= DispatchIntent; i++)
            {
                Size += ListEvents(i, EndDate);
                if (Size > OpenFileImpl) break;
            }

            // If nothing overflows, the page reaches the end of the range.
            Timezone = FilterChain;
            int BestBreak = -1;
            bool LastRowOk = false;
            for (int i = IndexFilePath; i <= FilterChain; i++)
            {
                // The i > IndexFilePath check keeps at least one row or column on the page before
                // a break is considered.
                if (LastMember < 100 && Size > ServerCount + SubtypeId * LastMember / 100.0 && i > IndexFilePath)
                {
                    int CurBreak = EndDate ? AlphaBlending.GetKeepRowsTogether(i - 1) : AlphaBlending.GetKeepColsTogether(i - 1);
                    // The lowest keep-together level wins. On a tie the later index wins, so the
                    // page is filled as far as it can be.
                    if (BestBreak == -1 || CurBreak <= BestBreak)
                    {
                        BestBreak = CurBreak;
                        Interceptor = i - 1;
                    }
                }

                Size += ListEvents(i, EndDate);
                // && binds tighter than ||, so the page ends either on overflow, or on a manual
                // break after i-1 when this direction is not being fitted. The page then ends at
                // i-1, which is one before the start if the very first item overflows.
                if (Size > OpenFileImpl || (!AlphaBlending.PrintToFit || !MoveViewDown(EndDate)) && (i > IndexFilePath && TestQueryIn(i - 1, EndDate)))
                {
                    Timezone = i - 1;
                    LastRowOk = true;
                    break;
                }
            }
            // A keep-together break only applies when the page actually ended early. If the whole
            // rest of the range fits, no break is needed.
            if (!LastRowOk) Interceptor = -1;

            // Every page holds at least one row or column, even one larger than the page.
            if (Timezone < IndexFilePath) Timezone = IndexFilePath;
        }


        /// <summary>
        /// Returns the print margins, enlarged where needed so they cover at least the space outside the printing area.
        /// </summary>
        /// <param name="DateTimeNull">Printable area.</param>
        /// <returns></returns>
        protected TXlsMargins CopyItemsTo(TUIRectangle DateTimeNull)
        {
            // HorScale and VerScale both equal InstanceExpr, so each test reduces to margin <
            // difference / 100. For example, a gap of 50 between Graph.Left and the area's left
            // edge raises the left margin to at least 0.5.
            TXlsMargins res = AlphaBlending.GetPrintMargins();

            double HorScale = InstanceExpr;
            double VerScale = InstanceExpr;

            if (res.Left * HorScale < (Graph.Left - DateTimeNull.Left) / 100.0 * InstanceExpr) res.Left = ((Graph.Left - DateTimeNull.Left) / 100.0 * InstanceExpr) / HorScale;
            if (res.Top * VerScale < (Graph.Top - DateTimeNull.Top) / 100.0 * InstanceExpr) res.Top = ((Graph.Top - DateTimeNull.Top) / 100.0 * InstanceExpr) / VerScale;
            if (res.Right * HorScale < (DateTimeNull.Right - Graph.Right) / 100.0 * InstanceExpr) res.Right = ((DateTimeNull.Right - Graph.Right) / 100.0 * InstanceExpr) / HorScale;
            if (res.Bottom * VerScale < (DateTimeNull.Bottom - Graph.Bottom) / 100.0 * InstanceExpr) res.Bottom = ((DateTimeNull.Bottom - Graph.Bottom) / 100.0 * InstanceExpr) / VerScale;

            // The header is held to the same top gap as the top margin, and the footer to the same
            // bottom gap as the bottom margin.
            if (res.Header * VerScale < (Graph.Top - DateTimeNull.Top) / 100.0 * InstanceExpr) res.Header = ((Graph.Top - DateTimeNull.Top) / 100.0 * InstanceExpr) / VerScale;
            if (res.Footer * VerScale < (DateTimeNull.Bottom - Graph.Bottom) / 100.0 * InstanceExpr) res.Footer = ((DateTimeNull.Bottom - Graph.Bottom) / 100.0 * InstanceExpr) / VerScale;
            return res;
        }

        #endregion // AdjustRows

        #region GetFakeEvents


        /// <summary>
        /// Calculates the proper scaling for printing while fitting pages.
        /// </summary>
        /// <param name="LineHeight">Rows and Columns to print in zero based coordinates.</param>
        /// <param name="IsRetryable">Printable area in points.</param>
        /// <param name="SecondsRunning">Printable area in points excluding margins.</param>
        /// <param name="AdjustTime">This indexes indicate the edges of all the cells in points.</param>
        private void GetFakeEvents(TXlsCellRange LineHeight, TUIRectangle IsRetryable, TUIRectangle SecondsRunning, MemberMapping AdjustTime)
        {
            // Stays 0 only until one of the branches below assigns it.
            double scale = 0;

            // Fitting is attempted only for a non-empty range and a positive printable area.
            // Otherwise the sheet's fixed PrintScale is used.
            if (AlphaBlending.PrintToFit && SecondsRunning.Right > SecondsRunning.Left && SecondsRunning.Bottom > SecondsRunning.Top
                && LineHeight.ColCount > 0 && LineHeight.RowCount > 0)
            {
                // Sizes are measured at a zoom factor of 1, so the ratios below are percentages of
                // full size.
                Confidential = 1;
                double HorSize = VisitRepeat(LineHeight.Left, LineHeight.Right);
                double VerSize = PageDown(LineHeight.Top, LineHeight.Bottom);

                double HorExtra = 0;
                double VerExtra = 0;
                if (AlphaBlending.PrintHeadings)
                {
                    HorExtra += IsStaticClass(LineHeight.Bottom);
                    VerExtra += SkipName();
                }
                double hScale = 100;
                // For example, 2 horizontal pages, a width of 500, 20 of heading space and a
                // content width of 1200 give 100*2*480/1200 = 80.
                if (HorSize > 0) hScale = 100 * AlphaBlending.PrintNumberOfHorizontalPages * (SecondsRunning.Right - SecondsRunning.Left - HorExtra) / HorSize;
                // A page count of 0 leaves that direction unconstrained, so it does not limit the
                // zoom.
                if (AlphaBlending.PrintNumberOfHorizontalPages == 0) hScale = 100;

                double vScale = 100;
                if (VerSize > 0) vScale = 100 * AlphaBlending.PrintNumberOfVerticalPages * (SecondsRunning.Bottom - SecondsRunning.Top - VerExtra) / VerSize;
                if (AlphaBlending.PrintNumberOfVerticalPages == 0) vScale = 100;

                scale = Math.Min(hScale, vScale);
                if (scale > 100) scale = 100; //Don't add pages due to Rounding

                bool foundGoodScale = false;
                // The estimate ignores where pages actually break. This loop lays out at each
                // trial zoom and steps down by 1 until BogusReturn's page counts fit, stopping
                // once the scale falls to 10.
                if (scale > 10)
                {
                    do
                    {
                        Confidential = scale / 100.0;
                        // Each trial layout needs the per-pass fields reset first.
                        FetchOptions();
                        BogusReturn(LineHeight, SecondsRunning, out int LogOpts, out int LogRequests, AdjustTime);
                        foundGoodScale = (LogOpts <= AlphaBlending.PrintNumberOfHorizontalPages || AlphaBlending.PrintNumberOfHorizontalPages == 0) &&
                            (LogRequests <= AlphaBlending.PrintNumberOfVerticalPages || AlphaBlending.PrintNumberOfVerticalPages == 0);
                        if (!foundGoodScale) scale--;
                        // The loop can exit at 10 without a fitting scale. The clamp below then
                        // keeps the scale at 10.
                        if (scale <= 10) break;
                    } while (!foundGoodScale);
                }
            }
            else
                scale = AlphaBlending.PrintScale;

            // The final zoom is clamped to 10..400 percent and stored in Confidential as a factor,
            // so 80 becomes 0.8.
            if (scale < 10) scale = 10;
            if (scale > 400) scale = 400; //This is what Excel does.
            Confidential = scale / 100.0;
            FetchOptions();
        }

        /// <summary>
        /// Calculates the print margins and returns the printable area in points excluding margins.
        /// </summary>
        /// <param name="JobInstance">Printable area.</param>
        private TUIRectangle BindDouble(TUIRectangle JobInstance)
        {
            // Stores the adjusted margins in IntentPrefix. The area is converted by
            // /100*InstanceExpr and each side is moved inward by its margin times InstanceExpr.
            // For example, if InstanceExpr were 72, a left edge of 0 with a margin of 0.5 becomes
            // 36.
            IntentPrefix = CopyItemsTo(JobInstance);
            double HorScale = InstanceExpr;
            double VerScale = InstanceExpr;
            return TUIRectangle.FromLTRB(
                JobInstance.Left / 100.0 * InstanceExpr + IntentPrefix.Left * HorScale,
                JobInstance.Top / 100.0 * InstanceExpr + IntentPrefix.Top * VerScale,
                JobInstance.Right / 100.0 * InstanceExpr - IntentPrefix.Right * HorScale,
                JobInstance.Bottom / 100.0 * InstanceExpr - IntentPrefix.Bottom * VerScale);
        }

        #endregion //GetFakeEvents


        #region SlideTowards
       /// <summary>
        /// Calculates the page breaks for the passed rectangle range.
        /// </summary>
        /// <param name="LineHeight">Rows and Columns to print in zero based coordinates.</param>
        /// <param name="SecondsRunning">Printable area in points excluding margins.</param>
        /// <param name="AdjustTime">This indexes indicate the edges of all the cells in points.</param>
        private void BogusReturn(TXlsCellRange LineHeight, TUIRectangle SecondsRunning, out int ILRange, out int ViewType, MemberMapping AdjustTime)
		{
            // A chart sheet always prints as one page across and one page down.
            if (AlphaBlending.SheetType == TSheetType.Chart)
			{
                ILRange = 1;
				ViewType = 1;
				return;
			}

			// Counts row bands: each SubscribeToAll call returns the last row on the page, and the
			// next page starts on the row after it. Columns are counted the same way below.
			ViewType = 0;
			if (LineHeight.Top <= LineHeight.Bottom)
			{
				int r = LineHeight.Top;
				do
				{
					SubscribeToAll(r, out int lastRow, LineHeight, SecondsRunning, AdjustTime);
					++ViewType;
					r = lastRow + 1;
				} while (r <= LineHeight.Bottom);
			}
            ILRange = 0;
			if (LineHeight.Left <= LineHeight.Right)
			{
				int c = LineHeight.Left;
				do
				{
					FromAssemblies(c, out int lastCol, LineHeight, SecondsRunning, AdjustTime);
					++ILRange;
					c = lastCol + 1;
				} while (c <= LineHeight.Right);
			}

            // An empty range still reports one page in each direction.
            if (ViewType == 0 || ILRange == 0)
            {
                ViewType = 1;
                ILRange = 1;
            }
		}
		#endregion //SlideTowards

        #region HasScore
        public void ReadUInt64()
        {
            // The first call only creates TState. Later calls call ReadChar on the existing
            // object.
            if (TState == null)
            {
                TState = new InsertsEntity();
                return;
            }
            TState.ReadChar();
        }

        public void IsChangeIntent()
        {
            // Replaces TState with the object returned by ExecuteAsGet. Nothing happens while it
            // is null.
            if (TState != null) TState = TState.ExecuteAsGet();
        }

        /// <summary>
        /// Returns an array of ranges to be printed.
        /// </summary>
        /// <remarks>If the range is not defined,it returns a range with a="A1:last non blank cell in the spreadsheet".</remarks>
        public TXlsCellRange[] HasScore(TXlsCellRange MainBus)
        {
            // The flag saved here is restored in the finally block, which also runs on the early
            // returns.
            bool saveFormula = AlphaBlending.IgnoreFormulaText;
            try
            {
                ManagedType.IgnoreFormulaText = true;
                if (AlphaBlending.SheetType == TSheetType.Chart)
                {
                    return new TXlsCellRange[] { new TXlsCellRange(1, 1, 1, 1) };
                }

                TXlsCellRange r = MainBus;

                // Any coordinate at or below 0 means no explicit range, so the sheet's Print_Area
                // name on the active sheet is used instead.
                if (r.Left <= 0 || r.Right <= 0 || r.Top <= 0 || r.Bottom <= 0)
                {
                    TXlsNamedRange printRange = ManagedType.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, ManagedType.ActiveSheet);
                    if (printRange != null)
                    {
                        TXlsCellRange[] res = printRange.GetRanges(ManagedType, ManagedType.ActiveSheet);
                        if (res == null || res.Length == 0)
                        {
                            // A Print_Area that yields no ranges falls back to A1 through
                            // ItemsRemoved rows and InsertBanner columns.
                            r = new TXlsCellRange(1, 1, ItemsRemoved, InsertBanner);
                        }
                        else
                        {
                            // The LeftToRight print option decides the order in which the
                            // SC_ACTION_TYPE comparer sorts the areas.
                            bool ltr = (AlphaBlending.PrintOptions & TPrintOptions.LeftToRight) != 0;
                            if (res.Length > 0)
                            {
                                IComparer<TXlsCellRange> comp = new SC_ACTION_TYPE(ltr);
                                Array.Sort(res, comp);
                            }

                            foreach (TXlsCellRange i in res)
                            {
                                // Whole-column or whole-row references are clipped to the used
                                // extent. The foreach assigns to members of the elements, so the
                                // array entries themselves are changed.
                                if (i.Top == 1 && i.Bottom >= FlxConsts.Max_Rows + 1) i.Bottom = ItemsRemoved;
                                if (i.Left == 1 && i.Right >= FlxConsts.Max_Columns + 1) i.Right = InsertBanner;
                            }

                            return res;
                        }
                    }
                    else
                    {
                        r = new TXlsCellRange(1, 1, ItemsRemoved, InsertBanner);
                    }
                }
                // An explicit range is returned as given, in a one-element array.
                return new[] { r };
            }
            finally
            {
                AlphaBlending.IgnoreFormulaText = saveFormula;
            }
        }
        #endregion //HasScore

        #region BuildClaims Variables

        private void BuildClaims(TXlsCellRange ListenPort, int IsCLSCompliant, int Coffeescript)
        {
            // Display multipliers divided by InstanceExpr and multiplied by 100. They are
            // recomputed for every range because zoom and sheet settings can differ.
            OrderSeats = ExcelMetrics.ColMultDisplay(AlphaBlending) * 100.0 / InstanceExpr;
            HasCancelled = ExcelMetrics.RowMultDisplay(AlphaBlending) * 100.0 / InstanceExpr;

            IfKeywordRole = ExcelMetrics.FmlaMult(AlphaBlending);

            FpSave = AlphaBlending.SheetIsRightToLeft;
            Alignment = IsCLSCompliant;
            VerboseLogging.GoToState();

            // Per-job state is created only for the first range (index 0), so later ranges add to
            // it instead of replacing it. CursorZoomPan gets one slot per range.
            if (IsCLSCompliant == 0)
            {
                CursorZoomPan = new TypeInfoSpecs[Coffeescript];
                VERSIONS = Combinator.SetItemsSource<int>();
                DrawingSurface = ListenPort.Left;
            }

            IsAbstract(ListenPort);
        }
        #endregion //BuildClaims Variables

        #region IsWebsite
        private bool SpinCpu()
		{
			// Lets callers skip the keep-rows-together pass when no row asks for it.
			return ManagedType.HasKeepRowsTogether();
		}

		private bool MDCTest2()
		{
			return ManagedType.HasKeepColsTogether();
		}



        /// <summary>
        /// This is an internal API. DO NOT USE IT.
        /// </summary>
        public void AskTaskContent(int WithException, TUIRectangle ValuePlusOne, TUIRectangle XmlSerializer, int LockHandler, TXlsCellRange TomorrowLower, int ExtentHeight, int PoolCount, double PixelGrid)
		{
			// The zoom is taken as given here. Chart sheets have no cell breaks, so the method
			// returns right after setting it.
			Confidential = PixelGrid;
			if (AlphaBlending.SheetType == TSheetType.Chart) return;

			MemberMapping rt = GetCompilation(TomorrowLower);

			Graph = XmlSerializer;
			BuildClaims(TomorrowLower, ExtentHeight, PoolCount);
			InitOngoing(TomorrowLower, ExtentHeight);

			TUIRectangle irectPoints = BindDouble(ValuePlusOne);

			// Shrinks the usable area by a percentage. For example, 90 keeps 0.9 of the width and
			// height, so breaks come earlier.
			if (LockHandler != 100)
			{
				irectPoints.Height *= LockHandler / 100.0;
				irectPoints.Width *= LockHandler / 100.0;
			}

            // Breaks are placed only in a direction that is not being fitted to a page count,
            // because fitting would otherwise change the zoom these breaks depend on.
            if (!AlphaBlending.PrintToFit || !MoveViewDown(true))
            {
                if (SpinCpu())
                {
                    int r = TomorrowLower.Top;
                    do
                    {
                        AppendToString(r, out int rowEnd, TomorrowLower, irectPoints, rt, WithException, out int br);
                        if (br >= 0)
                        {
                            // A break after the range's last row would add nothing. The page still
                            // ends at br, so the next page starts just after it.
                            if (br < TomorrowLower.Bottom) AlphaBlending.InsertHPageBreak(br);
                            rowEnd = br;
                        }
                        r = rowEnd + 1;
                    } while (r <= TomorrowLower.Bottom);
                }
            }
            if (!AlphaBlending.PrintToFit || !MoveViewDown(false))
            {
                if (MDCTest2())
                {
                    int c = TomorrowLower.Left;
                    do
                    {
                        AddNonceRow(c, out int colEnd, TomorrowLower, irectPoints, rt, WithException, out int br);
                        if (br >= 0)
                        {
                            if (br < TomorrowLower.Right) AlphaBlending.InsertVPageBreak(br);
                            colEnd = br;
                        }
                        c = colEnd + 1;
                    } while (c <= TomorrowLower.Right);
                }
            }
        }
        #endregion //IsWebsite

        #region ImagesAvailable
        /// <summary>
        /// This is an internal API. DO NOT USE IT.
        /// </summary>
        public void TestAndNull(IFlxGraphics TimeSeconds, TUIRectangle KeyVals, TUIRectangle TypeKeyword, TXlsCellRange[] TitlebarHeight, 
			out TUIRectangle[] TextContent, out int FormattingMode, out TXlsCellRange DummyDataTable)
		{
			// Same as NoColumnMapper, with the chosen zoom discarded.
			NoColumnMapper(TimeSeconds, KeyVals, TypeKeyword, TitlebarHeight, out TextContent, out FormattingMode, out DummyDataTable, out _);
		}

        /// <summary>
        /// This is an internal API. DO NOT USE IT.
        /// </summary>
        public void NoColumnMapper(IFlxGraphics MatchIndex, TUIRectangle GotDefault, TUIRectangle NextPage, TXlsCellRange[] Property3,
			out TUIRectangle[] DatabaseReset, out int AuthorName, out TXlsCellRange ExitToken, out double DatePlaced)
		{
            // DatePlaced at -1 means no zoom has been seen yet. It ends as the smallest zoom
            // across all ranges.
            AuthorName = 0;
            ExitToken = null;
 			DatePlaced = -1;

            FetchOptions();

			// One output rectangle and one per-range state slot for each range, filled in order by
			// index.
			DatabaseReset = new TUIRectangle[Property3.Length];
			CursorZoomPan = new TypeInfoSpecs[Property3.Length];
			OpAssociations = new ConferenceDao[Property3.Length];

            ParentMenuAuto.GetCoClass(ManagedType, PairRegex);
			int index = 0;
			
			bool noFit = false;
			foreach (TXlsCellRange rects in Property3)
			{
				FetchOptions();
				// Passing -1 lets each range compute its own zoom. Pages are counted only while
				// all zooms so far agree, because a mismatch forces the second pass anyway.
				OnActionUndone(MatchIndex, GotDefault, NextPage,  out TUIRectangle rect, rects, out int count, out TXlsCellRange useRange, index, Property3.Length, -1, !noFit);
				if (DatePlaced >= 0 && Confidential != DatePlaced)
				{
					noFit = true;
				}
				// Keeps the minimum. For example, zooms 0.8 then 0.6 leave DatePlaced at 0.6 and
				// set noFit, so every range is laid out again at 0.6.
				if (DatePlaced < 0 || Confidential < DatePlaced) DatePlaced = Confidential;

				AuthorName += count;
				if (index == 0) ExitToken = useRange;
				DatabaseReset[index] = rect;
				index++;
			}


			// The second pass fixes the zoom and always counts pages, so the totals and the first
			// range's result are rebuilt from scratch.
			if (noFit)
			{
				index = 0;
                AuthorName = 0;
				ExitToken = null;
				foreach (TXlsCellRange rects in Property3)
				{
					FetchOptions();
					OnActionUndone(MatchIndex, GotDefault, NextPage,  out TUIRectangle rect, rects, out int count, out TXlsCellRange useRange, index, Property3.Length, DatePlaced, true);
					AuthorName += count;
					if (index == 0) ExitToken = useRange;
					DatabaseReset[index] = rect;
					index++;
				}
			}


            // No printable pages across all ranges is an error, not an empty result.
            if (AuthorName == 0) FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
        }

        /// <summary>
        /// Clears the per-layout fields. Every caller runs it before a new layout or zoom change so
        /// values from an earlier pass do not carry over.
        /// </summary>
        private void FetchOptions()
        {
            AddMore = 0d;
            OriginalEnd = -1;
            DecodeOnceOnly = 0d;
        }

        private void OnActionUndone(IFlxGraphics AppContainer, TUIRectangle Immediate, TUIRectangle DirectDelegate, out TUIRectangle Contexts, TXlsCellRange FillColor, out int IsDocumentType, out TXlsCellRange TypeAttr, int IsAssembly, int TimeToLive, double MapPathsToWeb, bool TraceOutput)
		{
            MemberMapping rt = GetCompilation(FillColor);

            Graph = DirectDelegate;
            AssetLinks = AppContainer;

            BuildClaims(FillColor, IsAssembly, TimeToLive);
            InitOngoing(FillColor, IsAssembly);

            Contexts = BindDouble(Immediate);

            // A negative zoom means it is computed by fitting; otherwise the caller's shared zoom
            // is used as is.
            if (MapPathsToWeb < 0)
                GetFakeEvents(FillColor, Immediate, Contexts, rt);
            else Confidential = MapPathsToWeb;

            if (TraceOutput)
			{
				BogusReturn(FillColor, Contexts, out int rowPages, out int columnPages, rt);

                // checked makes a page count too large for int throw OverflowException instead of
                // wrapping.
                IsDocumentType = checked(rowPages * columnPages);
                TypeAttr = new TXlsCellRange();
				TypeAttr.Left = FillColor.Left;
				TypeAttr.Top = FillColor.Top;

				// Finds the last row and column of the first page. The +1 turns inclusive bounds
				// into counts, so Top 1 and r 40 give 40 rows.
				UnloadClass(FillColor.Top, FillColor.Left, out int r, out int c, FillColor, Contexts, rt);
                checked
                {
                    ReadInt64(IsAssembly, FillColor, (r - FillColor.Top) + 1, (c - FillColor.Left) + 1);
                }
			}
			else
			{
                // When counting is skipped, the range reports no pages and an empty range.
                IsDocumentType = 0;
				TypeAttr = new TXlsCellRange();
			}
        }
		#endregion

		#region Sequence
        /// <summary>
        /// This is an internal API. DO NOT USE IT.
        /// </summary>
        public void Sequence(IFlxGraphics MyName, TUIRectangle CaseSensitive, TXlsCellRange[] RenderContext, int BodyRegion, TUIRectangle[] TenantId, int JobType, bool LearnMoreLink, TXlsCellRange AsToken, ref int IsPreserveSig)
		{
			// IsPreserveSig is the caller's current range index. Once StopHovering has moved it
			// past the last range, another call throws here.
			if (IsPreserveSig >= TenantId.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
			StopHovering(MyName, CaseSensitive, RenderContext, BodyRegion, TenantId[IsPreserveSig], JobType, LearnMoreLink, AsToken, ref IsPreserveSig);
		}

        /// <summary>
        /// Draws the page whose top-left is in SafeMode, then moves SafeMode and TrueExpr to the
        /// next page. The caller keeps both between calls, so pages come out in order across all
        /// ranges.
        /// </summary>
        private void StopHovering(IFlxGraphics IsFaulted, TUIRectangle CompiledRegex, TXlsCellRange[] AnimalProperty, int WindowIsOpen, TUIRectangle Subtype, int ReadOutEvents, bool SendEmails, TXlsCellRange SafeMode, ref int TrueExpr)
		{
			if (AlphaBlending == null) return;
			Alignment = TrueExpr;

			TXlsCellRange virtualRect = AnimalProperty[TrueExpr];

			// Formula display settings are changed for drawing and restored in the outer finally,
			// even when drawing fails.
			var oldR1C1 = ManagedType.FormulaReferenceStyle;
			var oldIgnore = ManagedType.IgnoreFormulaText;
			try
			{
                if (ManagedType.OptionsR1C1) ManagedType.FormulaReferenceStyle = TReferenceStyle.R1C1;
                else ManagedType.FormulaReferenceStyle = TReferenceStyle.A1;
                ManagedType.IgnoreFormulaText = !AlphaBlending.ShowFormulaText;

				MemberMapping rt = GetCompilation(virtualRect);

                AssetLinks = IsFaulted;
                // CreateSFormat is paired with DestroySFormat in the finally below.
                AssetLinks.ResetCurrentTag();

                AdminPass = AlphaBlending.PrintGridLines;
                NumSizes = AlphaBlending.PrintBlackAndWhite;
                ObjectToID = AlphaBlending.ShowFormulaText;
                ReaderPosition = AlphaBlending.GridLinesColor.ToColor((IFlexCelPalette)ManagedType, Colors.LightGray);
                FpSave = AlphaBlending.SheetIsRightToLeft;

                AssetLinks.CreateSFormat();
				try
				{
                    // Grid lines are drawn slightly outside the page area, DefaultLines on each
                    // side, so the edge lines are not clipped.
                    TUIRectangle gridLinesRect = TUIRectangle.FromLTRB(Subtype.Left - DefaultLines, Subtype.Top - DefaultLines, Subtype.Right + DefaultLines, Subtype.Bottom + DefaultLines);
                    TUIRectangle pointsRect = new TUIRectangle(CompiledRegex.Left / 100.0 * InstanceExpr, CompiledRegex.Top / 100.0 * InstanceExpr, CompiledRegex.Width / 100.0 * InstanceExpr, CompiledRegex.Height / 100.0 * InstanceExpr);

					bool dataRange = virtualRect.ColCount > 0 && virtualRect.RowCount > 0;

                    // Fills the page's bottom row and right column from its top-left cell.
                    UnloadClass(SafeMode.Top, SafeMode.Left, out SafeMode.Bottom, out SafeMode.Right, virtualRect, Subtype, rt);

                    // With SendEmails false nothing is drawn, but the cursor still advances, which
                    // skips a page.
                    if (SendEmails)
					{
                        // SetWithBuffer is paired with GetBaseMembers in the finally below.
                        VerboseLogging.SetWithBuffer(SafeMode);
						try
						{

                            if (SpaMassage) CreateBuffer(Subtype);

                            GetServer(pointsRect, WindowIsOpen, ReadOutEvents, gridLinesRect, pointsRect);

                            TUIRectangle visibleRangePixels;
                            if (AlphaBlending.SheetType == TSheetType.Chart)
							{
								TShapeProperties sp = new TShapeProperties();
								sp.ShapeOptions = new TShapeOptionList();
                                // Returning here still runs both finally blocks, which end the
                                // buffer and restore the formula settings.
                                if (ManagedType.ChartCount < 1) return;
                                AssetLinks.TagContentBegin(QueryCommand.OsFlavor, null);

                                visibleRangePixels = Subtype;
                                // The chart is drawn into the page rectangle grown by 7.2 on every
                                // side.
                                visibleRangePixels.Inflate(7.2, 7.2);
                                PathPrepender prepender = new PathPrepender(AssetLinks, ManagedType, sp, new Backreference(MyController.MetadataHeader, 0), Subtype, visibleRangePixels, 1, TClippingStyle.None, SensorType, IdProperty, NumSizes);
                                ParentMenuAuto isx = new ParentMenuAuto(AlphaBlending, AssetLinks, TState, Confidential, Macros, SensorType, IdProperty, this, visibleRangePixels, PairRegex);
                                isx.SplitName(prepender, 1, TState, false);

								AssetLinks.TagContentEnd();
							}
							else
							{
                                // xHeadings is added to vertical positions and yHeadings to
                                // horizontal ones.
                                double xHeadings = 0;
                                double yHeadings = 0;
							    if (AlphaBlending.PrintHeadings)
							    {
								    xHeadings = SkipName();
								    yHeadings = IsStaticClass(virtualRect.Bottom);
							    }

							    double vertical = 0;
							    // Repeated rows take their height from rt's first repeated row up
							    // to the repeat end for this page, capped at the page height.
							    if (rt.EnqueuWorkItem(SafeMode.Top) > 0)
							    {
								    vertical = PageDown(rt.TargetsByLevel, rt.MakeOptions(SafeMode.Top) + 1);
								    if (vertical > Subtype.Height) vertical = Subtype.Height;
							    }

							    double horizontal = 0;
							    if (rt.GetOffset(SafeMode.Left) > 0)
							    {
								    horizontal = VisitRepeat(rt.NotEqual, rt.Collation(SafeMode.Left) + 1);
								    if (horizontal > Subtype.Width) horizontal = Subtype.Width;
							    }

							    double ys = 0;
							    if (AlphaBlending.PrintVCentered)
							    {
								    ys = xHeadings + vertical + PageDown(SafeMode.Top, SafeMode.Bottom + 1);
								    // Centering splits the leftover space evenly. For example, a
								    // page height of 700 and content of 500 give an offset of 100.
								    ys = (Subtype.Bottom - Subtype.Top - ys) / 2;
							    }
                                if (Graph.Top > 0) ys -= Graph.Top / 100.0 * InstanceExpr;

                                double xs = 0;
							    if (AlphaBlending.PrintHCentered)
							    {
								    xs = yHeadings + horizontal + VisitRepeat(SafeMode.Left, SafeMode.Right + 1);
								    xs = (Subtype.Right - Subtype.Left - xs) / 2;
							    }
                                if (Graph.Left > 0) xs -= Graph.Left / 100.0 * InstanceExpr;


                                double yPos = Subtype.Top + xHeadings + ys;
                                TUIRectangle RepeatRectWithComp;
                                TUIRectangle repeatRowRight;
                                TUIRectangle refreshBegin;
                                TUIRectangle RepeatColBottom;
							    // For right-to-left sheets x is measured from the right edge, so
							    // the repeated columns sit on the right and the body extends to
							    // the left.
							    if (FpSave)
							    {
								    double xPos = Subtype.Right - yHeadings - xs;
								    // Four areas are laid out: the corner where repeated rows and
								    // columns meet, the repeated-row band, the repeated-column
								    // band and the body. ImportedTypes widens the repeated areas
								    // so they overlap their neighbours.
								    RepeatRectWithComp = TUIRectangle.FromLTRB(xPos - horizontal - ImportedTypes, yPos, xPos , yPos + vertical + ImportedTypes);
								    repeatRowRight = TUIRectangle.FromLTRB(Subtype.Left - yHeadings - xs, yPos + vertical, xPos - horizontal, Subtype.Bottom + xHeadings + ys);
								    refreshBegin = TUIRectangle.FromLTRB(Subtype.Left - yHeadings - xs, yPos, xPos - horizontal, yPos + vertical + ImportedTypes);
								    RepeatColBottom = TUIRectangle.FromLTRB(xPos - horizontal - ImportedTypes, yPos + vertical, xPos, Subtype.Bottom + xHeadings + ys);
							    }
							    else
							    {
								    double xPos = Subtype.Left + yHeadings + xs;
								    RepeatRectWithComp = TUIRectangle.FromLTRB(xPos, yPos, xPos + horizontal + ImportedTypes, yPos + vertical + ImportedTypes);
								    repeatRowRight = TUIRectangle.FromLTRB(xPos + horizontal, yPos + vertical, Subtype.Right + yHeadings + xs, Subtype.Bottom + xHeadings + ys);
								    refreshBegin = TUIRectangle.FromLTRB(xPos + horizontal, yPos, Subtype.Right + yHeadings + xs, yPos + vertical + ImportedTypes);
								    RepeatColBottom = TUIRectangle.FromLTRB(xPos, yPos + vertical, xPos + horizontal + ImportedTypes, Subtype.Bottom + xHeadings + ys);
							    }

							    int fromRow = rt.MakeOptions(SafeMode.Top);
							    int fromCol = rt.Collation(SafeMode.Left);
                                TXlsCellRange RepeatRowWithTop = new TXlsCellRange(rt.TargetsByLevel, rt.NotEqual, fromRow, fromCol);
							    TXlsCellRange repeatRow = new TXlsCellRange(rt.TargetsByLevel, SafeMode.Left, fromRow, SafeMode.Right);
							    TXlsCellRange repeatCol = new TXlsCellRange(SafeMode.Top, rt.NotEqual, SafeMode.Bottom, fromCol);

                                double horWidth = Subtype.Left + Subtype.Right;
                                SharedSteps rss = new SharedSteps();

                                CreateCtor(Subtype, xs, ys, SafeMode, rt, virtualRect.Bottom, ManagedType.PrintHeadings, null, null, out double vHeight, out double hWidth);

							    TUIRectangle correctRect = TestMoveLeft(Subtype, horWidth, xs, ys, vHeight, hWidth, horizontal + yHeadings, vertical + xHeadings);
                                ParentMenuAuto hel  = new ParentMenuAuto(AlphaBlending, AssetLinks, TState, Confidential, Macros, SensorType, IdProperty, this, correctRect, PairRegex);

							    // Each area is drawn twice, first with the flag true and then
							    // false, in the same order. The shared SharedSteps and
							    // ParentMenuAuto carry state from the first pass into the second.
							    if (RepeatRowWithTop.RowCount > 0 && RepeatRowWithTop.ColCount> 0) TranslateTake(dataRange, RepeatRectWithComp, RepeatRowWithTop, true, rss, hel, true, LeafShort.UselessOption1);
							    if (repeatRow.RowCount > 0) TranslateTake(dataRange, refreshBegin, repeatRow, true, rss, hel, true, LeafShort.IUnknown);
							    if (repeatCol.ColCount > 0) TranslateTake(dataRange, RepeatColBottom, repeatCol, true, rss, hel, true, LeafShort.CommandAction);
                                TranslateTake(dataRange, repeatRowRight, SafeMode, true, rss, hel, false, LeafShort.UserUpdated);

							    if (RepeatRowWithTop.RowCount > 0 && RepeatRowWithTop.ColCount > 0) TranslateTake(dataRange, RepeatRectWithComp, RepeatRowWithTop, false, rss, hel, true, LeafShort.UselessOption1);
							    if (repeatRow.RowCount > 0) TranslateTake(dataRange, refreshBegin, repeatRow, false, rss, hel, true, LeafShort.IUnknown);
							    if (repeatCol.ColCount > 0) TranslateTake(dataRange, RepeatColBottom, repeatCol, false, rss, hel, true, LeafShort.CommandAction);
							    TranslateTake(dataRange, repeatRowRight, SafeMode, false, rss, hel, false, LeafShort.UserUpdated);

                                VerifyNotRegex(gridLinesRect, horWidth, pointsRect, xs, ys, SafeMode, rt, virtualRect.Bottom);
							}

						}
						finally
						{
                            VerboseLogging.GetBaseMembers();
						}
					}

					// With LeftToRight the cursor moves across then down: columns 1-10 printed
					// next gives Left 11, and past the range's right edge it wraps back to the
					// left and moves down. Otherwise it moves down then across.
					if ((AlphaBlending.PrintOptions & TPrintOptions.LeftToRight) != 0)
					{
						SafeMode.Left = SafeMode.Right + 1;
						if (SafeMode.Left > virtualRect.Right)
						{
							SafeMode.Left = virtualRect.Left;
							SafeMode.Top = SafeMode.Bottom + 1;
						}
					}
					else
					{
						SafeMode.Top = SafeMode.Bottom + 1;
						if (SafeMode.Top > virtualRect.Bottom)
						{
							SafeMode.Top = virtualRect.Top;
							SafeMode.Left = SafeMode.Right + 1;
						}
					}

					// When the range is finished the index moves to the next range and the cursor
					// goes to its top-left. After the last range the index equals the array
					// length.
					if (SafeMode.Top > virtualRect.Bottom || SafeMode.Left > virtualRect.Right)
					{
						TrueExpr++;
						if (TrueExpr < AnimalProperty.Length)
						{
							SafeMode.Top = AnimalProperty[TrueExpr].Top;
							SafeMode.Left = AnimalProperty[TrueExpr].Left;
						}
					}
				}
				finally
				{
					if (AssetLinks != null) AssetLinks.DestroySFormat();
				}
			}
			finally
			{
				ManagedType.IgnoreFormulaText = oldIgnore;
				ManagedType.FormulaReferenceStyle = oldR1C1;
			}
		}

        private void CreateBuffer(TUIRectangle CompleteCalled)
        {
            TXlsImgType tp;
            byte[] b = ManagedType.GetSheetBackground(out tp);
            if (b != null && b.Length > 0)
            {
                using MemoryStream ms = new MemoryStream(b);
                {
                    using TUIImage bimg = TUIImage.FromStream(ms);                    
                    // Points per pixel of the background image, with 1 used when the width is 0 to
                    // avoid dividing by zero. The brush scales the image by this value times the
                    // zoom.
                    double scale = bimg.Width == 0 ? 1 : bimg.WidthInPoints / bimg.Width;

                    using TUITextureBrush ib = TUITextureBrush.Create(bimg, CSharp779.DeleteArea(TFillType.Background, ref CompleteCalled, Confidential * scale, bimg), AssetLinks.GetMatrix());
                    AssetLinks.FillRectangle(ib, CompleteCalled);
                }
            }
        }
        #endregion
    }
}
