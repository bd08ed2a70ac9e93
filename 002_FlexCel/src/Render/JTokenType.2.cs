/*
 * Splits a sheet's print ranges into pages, picks the print scale, inserts page breaks to keep
 * rows or columns together, and draws one page at a time. TestOneC runs CheckCache over every
 * range to get each range's printable rectangle and the total page count, using one shared scale
 * when the ranges would otherwise differ. GetForeignKey and CallReadValue then draw the page at
 * the cursor and move the cursor and range index on to the next page. Much of the state is shared
 * through fields: FinishButton holds the current scale, InputType the printable area, and
 * TableHeap the graphics target. Counters are reset by CalcNewSizes before each measurement.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class JTokenType : BranchingType
    {
		#region Private Pagebreaks
		/// <summary>
		/// When NamespaceURI is false it checks the sheet's vertical page breaks, which split
		/// columns; when true it checks the horizontal ones, which split rows. This matches
		/// RouteInvoker in GenerateName, where true means rows.
		/// </summary>
		private bool CreateRouteUrl(int XmlEncode, bool NamespaceURI)
		{
			if (!NamespaceURI)
				return PerfCounter.HasVPageBreak(XmlEncode);
			else
				return PerfCounter.HasHPageBreak(XmlEncode);
		}

		/// <summary>
		/// Walks indexes IsImportant..AddinManager and adds each size to a running total that
		/// starts at Updated. Distance returns the last index that still fits under HandlerEnd, or
		/// stops before a manual break. OpenFailed returns a preferred earlier break point chosen
		/// by the lowest keep-together level, or -1 when the page did not overflow.
		/// </summary>
		private void GenerateName(int IsImportant, out int Distance,  int OnSerializing,  int AddinManager, int ImageId, double Updated, double LogOnProvider, double HandlerEnd, int Sensors, int RequiresSSL, int UserFlags, out int OpenFailed, bool RouteInvoker)
		{
			// -1 means no preferred break point; callers test for a value of 0 or more.
			OpenFailed = -1;
            double NewSize = Updated;
            // Headings take space before any cell. Row pages add RestartEvery(), and column pages
            // add ReleaseContext for the ImageId index.
            if (PerfCounter.PrintHeadings)
            {
                if (RouteInvoker)
                    NewSize += RestartEvery();
                else
                    NewSize += ReleaseContext(ImageId);
            }

			// Adds the sizes of the repeated title indexes Sensors..RequiresSSL first, and stops
			// once the page is already over. If Sensors is greater than RequiresSSL, nothing is
			// added.
			for (int b = Sensors; b <= RequiresSSL; b++)
			{
				NewSize += AddForwarder(b, RouteInvoker);
				if (NewSize > HandlerEnd) break;
			}

			// The default result is that every index up to AddinManager fits on this page.
			Distance = AddinManager;

            int minForceBreak = -1;
            bool breakOK = false;

			for (int c = IsImportant; c <= AddinManager; c++)
			{
				// This check runs before index c is added, so NewSize covers up to c-1. Once it
				// passes Updated + LogOnProvider*UserFlags/100, each c-1 becomes a candidate. For
				// example, with Updated 0, LogOnProvider 500 and UserFlags 80, the threshold is
				// 400. At UserFlags 100 or more, no candidate is collected.
				if (UserFlags < 100 && NewSize > Updated + LogOnProvider * UserFlags / 100.0 && c > IsImportant)
				{
					int bd = RouteInvoker ? PerfCounter.GetKeepRowsTogether(c - 1) : PerfCounter.GetKeepColsTogether(c - 1);
					// Because the test is <=, a tie in keep level moves the candidate to the later
					// index, so the page is filled as much as possible.
					if (minForceBreak == -1 || bd <= minForceBreak)
					{
						minForceBreak = bd;
						OpenFailed = c - 1;
					}

				}

				NewSize += AddForwarder(c, RouteInvoker);
				// The page ends either when index c overflows, or when manual breaks apply in this
				// direction and there is a break after c-1. The c > IsImportant test stops a
				// manual break from producing an empty page.
				if (NewSize > HandlerEnd || ((!PerfCounter.PrintToFit || !GetSearchUrl(RouteInvoker)) && c > IsImportant && CreateRouteUrl(c - 1, RouteInvoker)))
				{
					Distance = c - 1;
					breakOK = true;
					break;
				}
			}

            // If every index fit, no forced break was needed, so any candidate is dropped.
            if (!breakOK)
                OpenFailed = -1;

			// If the very first index overflows, Distance would be IsImportant-1. Clamping it
			// keeps at least one row or column per page, so callers always advance.
			if (Distance < IsImportant) Distance = IsImportant;
		}
		#endregion

        #region Scaling
        /// <summary>
        /// Returns the sheet's print margins, each raised to at least the gap between the paper
        /// rectangle StringC and the printable area InputType. scaleX and scaleY equal Finder, so
        /// each test reduces to margin &lt; gap/100. For example, InputType.Left 50 and
        /// StringC.Left 0 give a minimum left margin of 0.5.
        /// </summary>
        protected TXlsMargins TestOneDouble(TUIRectangle StringC)
		{
			TXlsMargins Margins = PerfCounter.GetPrintMargins();

			double scaleX = Finder;
			double scaleY = Finder;

			if (Margins.Left * scaleX < (InputType.Left - StringC.Left) / 100 * Finder)
				Margins.Left = ((InputType.Left - StringC.Left) / 100 * Finder) / scaleX;
			if (Margins.Top * scaleY < (InputType.Top - StringC.Top) / 100 * Finder)
				Margins.Top = ((InputType.Top - StringC.Top) / 100 * Finder) / scaleY;

			if (Margins.Right * scaleX < (StringC.Right - InputType.Right) / 100 * Finder)
				Margins.Right = ((StringC.Right - InputType.Right) / 100 * Finder) / scaleX;
			if (Margins.Bottom * scaleY < (StringC.Bottom - InputType.Bottom) / 100 * Finder)
				Margins.Bottom = ((StringC.Bottom - InputType.Bottom) / 100 * Finder) / scaleY;

			// Header and footer get the same minimum as the top and bottom margins, taken from the
			// same top and bottom gaps.
			if (Margins.Header * scaleY < (InputType.Top - StringC.Top) / 100 * Finder)
				Margins.Header = ((InputType.Top - StringC.Top) / 100 * Finder) / scaleY;
			if (Margins.Footer * scaleY < (StringC.Bottom - InputType.Bottom) / 100 * Finder)
				Margins.Footer = ((StringC.Bottom - InputType.Bottom) / 100 * Finder) / scaleY;

			return Margins;
		}

		/// <summary>
		/// Sets FinishButton (scale/100) for the range. With PrintToFit, a non-empty page and a
		/// non-empty range, it estimates a percentage from the range's size against the requested
		/// page counts. It then lowers that by 1 until TestNormal reports few enough pages.
		/// Otherwise it uses PrintScale. Either way, the result is clamped to 10..400.
		/// </summary>
		private void Test0Take(TXlsCellRange SpaPackage1, TUIRectangle GetIsSpecified, TUIRectangle NumberScanned, OutliningData TestCollection)
		{
			double scale = 0;

			if (PerfCounter.PrintToFit && NumberScanned.Right > NumberScanned.Left && NumberScanned.Bottom > NumberScanned.Top && SpaPackage1.ColCount > 0 && SpaPackage1.RowCount > 0)
			{	
				// Resets the scale to 1.0 before the range and headings are measured for the
				// estimate.
				FinishButton = 1.0;
	
				double pageVecPos = IsXmlType(SpaPackage1.Left, SpaPackage1.Right);
				double pageVecRotation = UnBind(SpaPackage1.Top, SpaPackage1.Bottom);

				double headerVec = 0;
				double headerHec = 0;

				if (PerfCounter.PrintHeadings)
				{
					headerVec += ReleaseContext(SpaPackage1.Bottom);
					headerHec += RestartEvery();
				}

				// Example: 2 horizontal pages, available width 500, no heading, range width 2000.
				// That gives sx = 100*2*500/2000 = 50%.
				double sx = 100.0;
				if (pageVecPos > 0)
					sx = 100 * PerfCounter.PrintNumberOfHorizontalPages * (NumberScanned.Right - NumberScanned.Left - headerVec) / pageVecPos;
				// Zero requested pages in a direction means no limit there, so that axis stays at
				// 100%.
				if (PerfCounter.PrintNumberOfHorizontalPages == 0) sx = 100.0;

				double sy = 100.0;
				if (pageVecRotation > 0)
					sy = 100 * PerfCounter.PrintNumberOfVerticalPages * (NumberScanned.Bottom - NumberScanned.Top - headerHec) / pageVecRotation;
				if (PerfCounter.PrintNumberOfVerticalPages == 0) sy = 100.0;

				// The smaller axis decides the scale, and fit-to-page never enlarges past 100%.
				scale = Math.Min(sx, sy);
				if (scale > 100.0)
					scale = 100.0;
			
				//this is just guessing an initial value. The real scale will be obtained calling TestNormal
				bool found = false;
				// Estimates of 10 or below skip the search and go straight to the clamp.
				if (scale > 10)
				{
					do
					{
						FinishButton = scale / 100.0;
						// Counters are reset before each trial so that pages counted at an earlier
						// scale do not carry over.
						CalcNewSizes();
                        int total;
                        int width;
						TestNormal(SpaPackage1, NumberScanned, out total, out width, TestCollection);
						// total counts pages across and is compared with the horizontal page
						// count; width counts pages down and is compared with the vertical page
						// count.
						found = (total <= PerfCounter.PrintNumberOfHorizontalPages || PerfCounter.PrintNumberOfHorizontalPages == 0) && (width <= PerfCounter.PrintNumberOfVerticalPages || PerfCounter.PrintNumberOfVerticalPages == 0);
						if (!found) scale--;
						if (scale <= 10) break;
					} while (!found);
				}
			}
			else
				scale = PerfCounter.PrintScale;

			// This also applies to PrintScale, so a stored 500 prints at 400% and 5 prints at 10%.
			if (scale < 10) scale = 10;
			if (scale > 400) scale = 400;
			FinishButton = scale / 100.0;
			CalcNewSizes();
		}

		/// <summary>
		/// Stores the adjusted margins in FailedAttempt. It then returns the paper rectangle,
		/// converted by /100*Finder and inset by each margin times Finder. For example, Left 0,
		/// Finder 72 and a left margin of 0.75 give a left edge of 54.
		/// </summary>
		private TUIRectangle IsSelectedPage(TUIRectangle DefaultFilter)
		{
			FailedAttempt = TestOneDouble(DefaultFilter);

			double scaleX = Finder;
			double scaleY = Finder;
			
			return TUIRectangle.FromLTRB(
				DefaultFilter.Left / 100 * Finder + FailedAttempt.Left * scaleX,
				DefaultFilter.Top / 100 * Finder + FailedAttempt.Top * scaleY,
				DefaultFilter.Right / 100 * Finder - FailedAttempt.Right * scaleX,
				DefaultFilter.Bottom / 100 * Finder - FailedAttempt.Bottom * scaleY);
		}


		/// <summary>
		/// Counts pages down (InterestedIn) and across (Bipart) by walking the range. Enable and
		/// ReadRecordType return the last row or column of each page. The loops rely on that value
		/// being at least the start, so the walk advances. Chart sheets and empty ranges report one
		/// page by one.
		/// </summary>
		private void TestNormal(TXlsCellRange CryptoKeyStore, TUIRectangle ShowBaseTypes, out int Bipart, out int InterestedIn, OutliningData AtLineStart)
		{
			if (PerfCounter.SheetType == TSheetType.Chart)
            {
                Bipart = 1;
                InterestedIn = 1;
                return;
            }

            InterestedIn = 0;
			if (CryptoKeyStore.Top <= CryptoKeyStore.Bottom)
			{
				int row = CryptoKeyStore.Top;

				do
				{
					int nextRow;
					Enable(row, out nextRow, CryptoKeyStore, ShowBaseTypes, AtLineStart);
					InterestedIn++;
					row = nextRow + 1;
				} while (row <= CryptoKeyStore.Bottom);
			}

			Bipart = 0;
			if (CryptoKeyStore.Left <= CryptoKeyStore.Right)
			{
				int col = CryptoKeyStore.Left;

				do
				{
					int nextCol;
					ReadRecordType(col, out nextCol, CryptoKeyStore, ShowBaseTypes, AtLineStart);
					Bipart++;
					col = nextCol + 1;
				} while (col <= CryptoKeyStore.Right);
			}

			if (InterestedIn == 0 || Bipart == 0)
			{
				InterestedIn = 1;
				Bipart = 1;
			}
		}
		#endregion

        #region Threading

		/// <summary>
		/// If ModuleRef is null, a new UnknownType is created; otherwise DumpApiDocs is called on
		/// the existing one.
		/// </summary>
		public void IsReadOnly()
        {
            if (ModuleRef == null)
                ModuleRef = new UnknownType();
            else
                ModuleRef.DumpApiDocs();
        }

        /// <summary>
        /// Replaces ModuleRef with the result of StartDragDrop; nothing happens while it is null.
        /// </summary>
        public void ConstructUri()
        {
            if (ModuleRef != null)
                ModuleRef = ModuleRef.StartDragDrop();
        }

        /// <summary>
        /// Returns the cell ranges to print. A range with every coordinate above 0 is used as
        /// given. Otherwise the active sheet's print area is used, sorted by MetricsLevel. If there
        /// is no print area, or it holds no ranges, the range runs from 1,1 to
        /// NamedArguments,HasStrongName.
        /// </summary>
        public TXlsCellRange[] ReadOffQueue(TXlsCellRange Quoting)
        {
            // The saved value is restored in finally, which also covers the early return for chart
            // sheets.
            bool oldIgnore = PerfCounter.IgnoreFormulaText;
            try
            {
                IsSingleton.IgnoreFormulaText = true;
                if (PerfCounter.SheetType == TSheetType.Chart)
                    return new TXlsCellRange[] { new TXlsCellRange(1, 1, 1, 1) };

                TXlsCellRange range = Quoting;
                if (range.Left <= 0 || range.Right <= 0 || range.Top <= 0 || range.Bottom <= 0)
                {
                    TXlsNamedRange pa = IsSingleton.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, IsSingleton.ActiveSheet);
                    if (pa != null)
                    {
                        TXlsCellRange[] rangeArray = pa.GetRanges(IsSingleton);
                        if (rangeArray == null || rangeArray.Length == 0)
                        {
                            range = new TXlsCellRange(1, 1, NamedArguments, HasStrongName);
                        }
                        else
                        {
                            bool leftToRight = (PerfCounter.PrintOptions & TPrintOptions.LeftToRight) != 0;
                            if (rangeArray.Length > 0)
                            {
                                System.Collections.Generic.IComparer<TXlsCellRange> rc = new MetricsLevel(leftToRight);
                                Array.Sort(rangeArray, rc);
                            }

                            // The loop assigns to r's members, which C# allows only on a reference
                            // type, so these edits change the elements of the returned array.
                            foreach (TXlsCellRange r in rangeArray)
                            {
								//Special case, if we select everything, that is everything nonempty, empty is not printed.
								if (r.Top == 1 && r.Bottom >= FlxConsts.Max_Rows + 1)
									r.Bottom = NamedArguments;
								// Same rule for columns: a range spanning every column is cut to
								// HasStrongName.
								if (r.Left == 1 && r.Right >= FlxConsts.Max_Columns + 1)
									r.Right = HasStrongName;
							}

                            return rangeArray;
                        }
                    }
                    else
                    {
                        range = new TXlsCellRange(1, 1, NamedArguments, HasStrongName);
                    }
                }

                return new TXlsCellRange[] { range };
            }
            finally
            {
                PerfCounter.IgnoreFormulaText = oldIgnore;
            }
        }

        /// <summary>
        /// Loads per-range layout values from the current scale Finder and records CompletionData
        /// as the current range index in Targets. For range 0 it also allocates CompileUnit with
        /// one slot per range (DeviceInfo) and records the range's first column in TestMode, before
        /// HandleRequests processes the range.
        /// </summary>
        private void LookupMethod(TXlsCellRange MetaInfo, int CompletionData, int DeviceInfo)
        {
            QuartzSchema = ExcelMetrics.ColMultDisplay(PerfCounter) * 100.0 / Finder;
            T2CommitPos = ExcelMetrics.RowMultDisplay(PerfCounter) * 100.0 / Finder;
            ImplAttributes = ExcelMetrics.FmlaMult(PerfCounter);
            MaxCopyTime = PerfCounter.SheetIsRightToLeft;

            Targets = CompletionData;
            Postpend.LoggerNameTest();

            if (CompletionData == 0)
            {
                CompileUnit = new DockGroupType[DeviceInfo];
                FieldMarshal = Tracer.PhaseOne<int>();
                TestMode = MetaInfo.Left;
            }

            HandleRequests(MetaInfo);
        }

        /// <summary>
        /// Lets TestOneInt32 skip the row-break pass when the workbook reports no rows kept
        /// together.
        /// </summary>
        private bool GetParameter()
        {
            return IsSingleton.HasKeepRowsTogether();
        }

        /// <summary>
        /// The column counterpart of GetParameter, guarding the column-break pass.
        /// </summary>
        private bool LoadViewModel()
        {
            return IsSingleton.HasKeepColsTogether();
        }

        /// <summary>
        /// Inserts automatic page breaks so rows or columns kept together are not split. It uses
        /// scale ByteArray, and shrinks the page to IsMono percent; for example, 50 halves both
        /// height and width. Chart sheets are left alone. A direction that is fitted to pages is
        /// skipped, because manual breaks are not honoured there.
        /// </summary>
        public void TestOneInt32(int Sensitive, TUIRectangle ValueIUser, TUIRectangle TimeoutDefault, int IsMono, TXlsCellRange FalseBool, int PresetBorder, int ExtentWidth, double ByteArray)
        {
            FinishButton = ByteArray;
            if (PerfCounter.SheetType == TSheetType.Chart)
                return;

            OutliningData HidePlaceholderRow = DoFind(FalseBool);
            InputType = TimeoutDefault;
            LookupMethod(FalseBool, PresetBorder, ExtentWidth);

            AddRef(FalseBool, PresetBorder);
            TUIRectangle StrongKeyStore = IsSelectedPage(ValueIUser);

            if (IsMono != 100)
            {
                StrongKeyStore.Height *= IsMono / 100.0;
                StrongKeyStore.Width *= IsMono / 100.0;
            }

            if (!PerfCounter.PrintToFit || !GetSearchUrl(true))
            {
                if (GetParameter())
                {
                    int row = FalseBool.Top;
                    do
                    {
                        int nextBreakRow;
                        OnRealized(row, out nextBreakRow, FalseBool, StrongKeyStore, HidePlaceholderRow, Sensitive, out int minRows);

                        // A minRows of 0 or more is an earlier break point found for
                        // keep-together. No break is inserted after the range's last row, but the
                        // walk still resumes right after minRows.
                        if (minRows >= 0)
                        {
                            if (minRows < FalseBool.Bottom)
                                PerfCounter.InsertHPageBreak(minRows);

                            nextBreakRow = minRows;
                        }

                        row = nextBreakRow + 1;
                    } while (row <= FalseBool.Bottom);
                }
            }

            if (!PerfCounter.PrintToFit || !GetSearchUrl(false))
            {
                if (LoadViewModel())
                {
                    int col = FalseBool.Left;
                    do
                    {
                        int nextBreakCol;
                        GetGridFS(col, out nextBreakCol, FalseBool, StrongKeyStore, HidePlaceholderRow, Sensitive, out int minCols);
                        // Same handling for columns: a vertical break goes after minCols unless
                        // minCols is the last column.
                        if (minCols >= 0)
                        {
                            if (minCols < FalseBool.Right)
                                PerfCounter.InsertVPageBreak(minCols);
                            nextBreakCol = minCols;
                        }

                        col = nextBreakCol + 1;
                    } while (col <= FalseBool.Right);
                }
            }
        }

        /// <summary>
        /// Same as TestOneC, but the smallest scale used is discarded.
        /// </summary>
        public void TestOutInline(IFlxGraphics Remove, TUIRectangle TimeDefault, TUIRectangle Database, TXlsCellRange[] IsCapped, out TUIRectangle[] MaxColor, out int WebMethod, out TXlsCellRange KeyVals)
        {
            TestOneC(Remove, TimeDefault, Database, IsCapped, out MaxColor, out WebMethod, out KeyVals, out _);
        }

        /// <summary>
        /// Computes the printable page rectangle for each range in DbPath, the total page count in
        /// DataForSpan, and the first range's top-left start in TabsToSpaces. DifferentProp returns
        /// the smallest scale used. If the ranges get different scales, a second pass recomputes
        /// everything at that smallest scale. For example, scales 0.8 and 0.6 cause a rerun of both
        /// at 0.6.
        /// </summary>
        public void TestOneC(IFlxGraphics AddedItems, TUIRectangle NancyEngine, TUIRectangle BlargMinus2, TXlsCellRange[] StartColor, out TUIRectangle[] DbPath, out int DataForSpan, out TXlsCellRange TabsToSpaces, out double DifferentProp)
        {
            DataForSpan = 0;
            TabsToSpaces = null;

            CalcNewSizes();
            DbPath = new TUIRectangle[StartColor.Length];
            CompileUnit = new DockGroupType[StartColor.Length];
            TestFileInput = new BundleObject[StartColor.Length];

            ScaleFactor.GetPrime(IsSingleton, LeftBound);

            DifferentProp = -1;
            bool isDifferent = false;
            int ItemCount = 0;
            foreach (TXlsCellRange r in StartColor)
            {
                CalcNewSizes();
                // Once the scales differ, the last argument turns false, so later ranges in the
                // first pass are not counted; the second pass counts them.
                CheckCache(AddedItems, NancyEngine, BlargMinus2, out TUIRectangle PaperS, r, out int rowsPrinted, out TXlsCellRange rowsAndCols, ItemCount, StartColor.Length, -1, !isDifferent);
                // This compares against the smallest scale so far, before that minimum is updated.
                if (DifferentProp >= 0 && FinishButton != DifferentProp)
                    isDifferent = true;
                if (DifferentProp < 0 || FinishButton < DifferentProp)
                    DifferentProp = FinishButton;
                DataForSpan += rowsPrinted;
                if (ItemCount == 0)
                {
                    TabsToSpaces = rowsAndCols;
                }
                DbPath[ItemCount] = PaperS;
                ItemCount++;
            }

            //retest with same scales
            if (isDifferent)
            {
                ItemCount = 0;
                DataForSpan = 0;
                TabsToSpaces = null;
                foreach (TXlsCellRange r in StartColor)
                {
                    CalcNewSizes();
                    CheckCache(AddedItems, NancyEngine, BlargMinus2, out TUIRectangle PaperS, r, out int rowsPrinted, out TXlsCellRange rowsAndCols, ItemCount, StartColor.Length, DifferentProp, true);
                    DataForSpan += rowsPrinted;
                    if (ItemCount == 0)
                    {
                        TabsToSpaces = rowsAndCols;
                    }
                    DbPath[ItemCount] = PaperS;
                    ItemCount++;
                }
            }

            // Throws when no range yields a page.
            if (DataForSpan == 0)
                FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
        }

        /// <summary>
        /// Resets three counters. Callers run it before each measurement or retry, so a new page
        /// walk starts from these values.
        /// </summary>
        private void CalcNewSizes()
        {
            MaxResults = 0;
            AllVersion = -1;
            Chaser = 0;
        }


        /// <summary>
        /// Prepares shared state for range Person: outline data, printable area IsDeferred,
        /// graphics target RangeStop and layout values. It computes the page rectangle IssueDate,
        /// then either picks a scale through Test0Take (CorFunction &lt; 0) or forces CorFunction.
        /// When CurrentMember is true it also returns the page count and the range's top-left, and
        /// records the first page's size for index TrueBool.
        /// </summary>
        private void CheckCache(IFlxGraphics RangeStop, TUIRectangle TrimTo, TUIRectangle IsDeferred, out TUIRectangle IssueDate, TXlsCellRange Person, out int HasAwait, out TXlsCellRange StepRanges, int TrueBool, int SomeString, double CorFunction, bool CurrentMember)
        {
            OutliningData HidePlaceholderRow = DoFind(Person);
            InputType = IsDeferred;
            TableHeap = RangeStop;

            LookupMethod(Person, TrueBool, SomeString);
            AddRef(Person, TrueBool);

            // IssueDate depends on Finder and the margins, not on FinishButton, so it can be
            // computed before the scale is chosen.
            IssueDate = IsSelectedPage(TrimTo);

            if (CorFunction < 0)
            {
                Test0Take(Person, TrimTo, IssueDate, HidePlaceholderRow);
            }
            else
                FinishButton = CorFunction;

            if (CurrentMember)
            {
                TestNormal(Person, IssueDate, out int total, out int width, HidePlaceholderRow);
                // Pages across times pages down; for example, 3 across and 4 down give 12 pages.
                HasAwait = total * width;
                StepRanges = new TXlsCellRange();
                StepRanges.Left = Person.Left;
                StepRanges.Top = Person.Top;

                // Gets the bottom row and right column of the first page, so ComposeEmail receives
                // its row and column counts.
                ToJsonBytes(Person.Top, Person.Left, out int pageBottom, out int pageRight, Person, IssueDate, HidePlaceholderRow);
                ComposeEmail(TrueBool, Person, pageBottom - Person.Top + 1, pageRight - Person.Left + 1);
            }
            else
            {
                HasAwait = 0;
                StepRanges = new TXlsCellRange();
            }
        }


        /// <summary>
        /// MyCookie is the index of the range being printed. It must be below the number of page
        /// rectangles, or an internal error is thrown before drawing.
        /// </summary>
        public void GetForeignKey(IFlxGraphics ExecutingQuery, TUIRectangle PapePolicies, TXlsCellRange[] Elements, int BaseIdentifier, TUIRectangle[] MessageHandler, int DefaultIntent, bool Dockerfile, TXlsCellRange GroupByAlias, ref int MyCookie)
        {
            if (MyCookie >= MessageHandler.Length)
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            CallReadValue(ExecutingQuery, PapePolicies, Elements, BaseIdentifier, MessageHandler[MyCookie], DefaultIntent, Dockerfile, GroupByAlias, ref MyCookie);
        }

        /// <summary>
        /// Draws the page whose top-left is at Create in range ReadBufferFull, then moves Create to
        /// the next page. When ReadRole is false it only measures and advances, so pages can be
        /// skipped. Reference style and formula-text settings are restored on exit, including on
        /// the early return for a chart sheet with no charts.
        /// </summary>
        private void CallReadValue(IFlxGraphics Firstname, TUIRectangle ClientState, TXlsCellRange[] SnapshotAge, int EntireSurface, TUIRectangle ModulesFolder, int ServerVersion, bool ReadRole, TXlsCellRange Create, ref int ReadBufferFull)
        {
            // Without print settings it returns without advancing the cursor.
            if (PerfCounter == null)
                return;

            Targets = ReadBufferFull;

            TXlsCellRange SpaPackage = SnapshotAge[ReadBufferFull];
            TReferenceStyle oldStype = IsSingleton.FormulaReferenceStyle;
            bool oldIgnoreFormulaText = IsSingleton.IgnoreFormulaText;
            try
            {
                if (IsSingleton.OptionsR1C1)
                {
                    IsSingleton.FormulaReferenceStyle = TReferenceStyle.R1C1;
                }
                else
                {
                    IsSingleton.FormulaReferenceStyle = TReferenceStyle.A1;
                }
                IsSingleton.IgnoreFormulaText = !PerfCounter.ShowFormulaText;

                OutliningData TestCollection = DoFind(SpaPackage);

                TableHeap = Firstname;
                TableHeap.ResetCurrentTag();
                Canceled = PerfCounter.PrintGridLines;
                Flickr = PerfCounter.PrintBlackAndWhite;
                AllGraphs = PerfCounter.ShowFormulaText;
                ConstantIdsVar = PerfCounter.GridLinesColor.ToColor(IsSingleton, Colors.LightGray);
                MaxCopyTime = PerfCounter.SheetIsRightToLeft;

                TableHeap.CreateSFormat();
                try
                {
                    // PaperM is the drawing area grown by OutputLock on each side.
                    TUIRectangle PaperM = TUIRectangle.FromLTRB(ModulesFolder.Left - OutputLock, ModulesFolder.Top - OutputLock, ModulesFolder.Right + OutputLock, ModulesFolder.Bottom + OutputLock);
                    // PaperS0 converts ClientState with the same /100*Finder factor used for the
                    // page rectangle.
                    TUIRectangle PaperS0 = new TUIRectangle(ClientState.Left / 100.0 * Finder, ClientState.Top / 100 * Finder, ClientState.Width / 100 * Finder, ClientState.Height / 100 * Finder);

                    bool rangeOK = SpaPackage.ColCount > 0 && SpaPackage.RowCount > 0;

                    // Fills in the cursor's Bottom and Right with the last row and column that fit
                    // on this page. Later steps depend on them, including the cursor advance.
                    ToJsonBytes(Create.Top, Create.Left, out Create.Bottom, out Create.Right, SpaPackage, ModulesFolder, TestCollection);
                    if (ReadRole)
                    {
                        // This call is paired with AfterSelf in the inner finally, so it is
                        // balanced even when the chart branch returns early.
                        Postpend.ReadOperator(Create);
                        try
                        {
                            if (HttpGone)
                                GetStore(ModulesFolder);

                            ToChar(PaperS0, EntireSurface, ServerVersion, PaperM, PaperS0);

                            if (PerfCounter.SheetType == TSheetType.Chart)
                            {
                                TShapeProperties so = new TShapeProperties();
                                so.ShapeOptions = new TShapeOptionList();
                                if (IsSingleton.ChartCount < 1) return;
                                TableHeap.TagContentBegin(SentimentScore.EndOfArray);
                                {

                                    TUIRectangle PaperSEff = ModulesFolder;
                                    // The chart is drawn into the page grown by 7.2 on each side.
                                    PaperSEff.Inflate(7.2, 7.2);
                                    RatioOps dg = new RatioOps(TableHeap, IsSingleton, so, new SparkleLogger(PatternMatcher.Schema, 0), ModulesFolder, PaperSEff, 1, TClippingStyle.None, RememberMeText, CompletedTask, Flickr);
                                    ScaleFactor ss = new ScaleFactor(PerfCounter, TableHeap, ModuleRef, FinishButton, MdFamily, RememberMeText, CompletedTask, this, PaperSEff, LeftBound);
                                    ss.GetProxyType(dg, 1, ModuleRef, false);
                                }
                                TableHeap.TagContentEnd();
                            }
                            else
                            {
                                // headerHec is the vertical space of the column headings
                                // (RestartEvery). headerVec is the horizontal space of the row
                                // headings, measured for the range's last row as in Test0Take.
                                double headerVec = 0;
                                double headerHec = 0;
                                if (PerfCounter.PrintHeadings)
                                {
                                    headerHec = RestartEvery();
                                    headerVec = ReleaseContext(SpaPackage.Bottom);
                                }

                                double alignmentHeight = 0;
                                // When repeated title rows apply to this page, their height runs
                                // from ValueDocument to the title end +1, which is used as an
                                // exclusive bound. It is capped at the page height so the titles
                                // cannot push the cells off the page.
                                if (TestCollection.ScaleScalar(Create.Top) > 0)
                                {
                                    alignmentHeight = UnBind(TestCollection.ValueDocument, TestCollection.TestDistinctS(Create.Top) + 1);
                                    if (alignmentHeight > ModulesFolder.Height)
                                        alignmentHeight = ModulesFolder.Height;
                                }

                                double alignmentWidth = 0;
                                if (TestCollection.HasAggregates(Create.Left) > 0)
                                {
                                    alignmentWidth = IsXmlType(TestCollection.RightThumb, TestCollection.GetReplies(Create.Left) + 1);
                                    if (alignmentWidth > ModulesFolder.Width)
                                        alignmentWidth = ModulesFolder.Width;
                                }

                                // Centering uses half the leftover space. For example, a page
                                // height of 700 and content of 500 give an offset of 100. A
                                // positive InputType offset is then subtracted, scaled like the
                                // page.
                                double verticalCentered = 0;
                                if (PerfCounter.PrintVCentered)
                                {
                                    verticalCentered = headerHec + alignmentHeight + UnBind(Create.Top, Create.Bottom + 1);
                                    verticalCentered = (ModulesFolder.Bottom - ModulesFolder.Top - verticalCentered) / 2;
                                }
                                if (InputType.Top > 0)
                                    verticalCentered -= InputType.Top / 100 * Finder;

                                double horizontalCentered = 0;
                                if (PerfCounter.PrintHCentered)
                                {
                                    horizontalCentered = headerVec + alignmentWidth + IsXmlType(Create.Left, Create.Right + 1);
                                    horizontalCentered = (ModulesFolder.Right - ModulesFolder.Left - horizontalCentered) / 2;
                                }
                                if (InputType.Left > 0)
                                    horizontalCentered -= InputType.Left / 100 * Finder;

                                double evenTopMargin = ModulesFolder.Top + headerHec + verticalCentered;

                                TUIRectangle HeadingRect, ARect, LeftColumnRect, TopRowRect;
                                double bottom, right;
                                TXlsCellRange rangeA, AnotherCol, LowerRow;
                                double clientRight;
                                FakeRegistry header;

                                // For right-to-left sheets the layout is mirrored: the headings
                                // and title columns sit on the right and the cells extend to the
                                // left.
                                if (MaxCopyTime)
                                {
                                    double rightWithoutHeader = ModulesFolder.Right - headerVec - horizontalCentered;
                                    HeadingRect = TUIRectangle.FromLTRB(rightWithoutHeader - alignmentWidth - TagKey, evenTopMargin, rightWithoutHeader, evenTopMargin + alignmentHeight + TagKey);
                                    ARect = TUIRectangle.FromLTRB(ModulesFolder.Left - headerVec - horizontalCentered, evenTopMargin + alignmentHeight,
                                                                  rightWithoutHeader - alignmentWidth, ModulesFolder.Bottom + headerHec + verticalCentered);
                                    LeftColumnRect = TUIRectangle.FromLTRB(ModulesFolder.Left - headerVec - horizontalCentered, evenTopMargin,
                                                                           rightWithoutHeader - alignmentWidth, evenTopMargin + alignmentHeight + TagKey);
                                    TopRowRect = TUIRectangle.FromLTRB(rightWithoutHeader - alignmentWidth - TagKey, evenTopMargin + alignmentHeight,
                                                                       rightWithoutHeader, ModulesFolder.Bottom + headerHec + verticalCentered);
                                }
                                else
                                {
                                    double leftWithoutHeader = ModulesFolder.Left + headerVec + horizontalCentered;
                                    HeadingRect = TUIRectangle.FromLTRB(leftWithoutHeader, evenTopMargin, leftWithoutHeader + alignmentWidth + TagKey, evenTopMargin + alignmentHeight + TagKey);
                                    ARect = TUIRectangle.FromLTRB(leftWithoutHeader + alignmentWidth, evenTopMargin + alignmentHeight, ModulesFolder.Right + headerVec + horizontalCentered, ModulesFolder.Bottom + headerHec + verticalCentered);
                                    LeftColumnRect = TUIRectangle.FromLTRB(leftWithoutHeader + alignmentWidth, evenTopMargin, ModulesFolder.Right + headerVec + horizontalCentered, evenTopMargin + alignmentHeight + TagKey);
                                    TopRowRect = TUIRectangle.FromLTRB(leftWithoutHeader, evenTopMargin + alignmentHeight, leftWithoutHeader + alignmentWidth + TagKey, ModulesFolder.Bottom + headerHec + verticalCentered);
                                }
                                //Process Headings
                                int bottomRow = TestCollection.TestDistinctS(Create.Top);
                                int rightColumn = TestCollection.GetReplies(Create.Left);

                                // The corner where title rows meet title columns; the next two
                                // ranges are the title rows over this page's columns and this
                                // page's rows beside the title columns.
                                rangeA = new TXlsCellRange(TestCollection.ValueDocument, TestCollection.RightThumb, bottomRow, rightColumn);
                                AnotherCol = new TXlsCellRange(TestCollection.ValueDocument, Create.Left, bottomRow, Create.Right);
                                LowerRow = new TXlsCellRange(Create.Top, TestCollection.RightThumb, Create.Bottom, rightColumn);

                                clientRight = ModulesFolder.Left + ModulesFolder.Right;
                                header = new FakeRegistry();

                                SignIn(ModulesFolder, horizontalCentered, verticalCentered, Create, TestCollection, SpaPackage.Bottom, IsSingleton.PrintHeadings, null, null, out bottom, out right);
                                TUIRectangle pageRect = MakeType(ModulesFolder, clientRight, horizontalCentered, verticalCentered, bottom, right, alignmentWidth + headerVec, alignmentHeight + headerHec);
                                ScaleFactor ss = new ScaleFactor(PerfCounter, TableHeap, ModuleRef, FinishButton, MdFamily, RememberMeText, CompletedTask, this, pageRect, LeftBound);

                                // The same four areas are processed twice, first with the flag
                                // true and then with false, in the same order. Every area finishes
                                // the first pass before any area starts the second.
                                if (rangeA.RowCount > 0 && rangeA.ColCount > 0)
                                    FuncForWrapper(rangeOK, HeadingRect, rangeA, true, header, ss, true, SavedAdorner.BusyWatch);
                                if (AnotherCol.RowCount > 0)
                                    FuncForWrapper(rangeOK, LeftColumnRect, AnotherCol, true, header, ss, true, SavedAdorner.BrushSize);
                                if (LowerRow.ColCount > 0)
                                    FuncForWrapper(rangeOK, TopRowRect, LowerRow, true, header, ss, true, SavedAdorner.Subscribed);
                                FuncForWrapper(rangeOK, ARect, Create, true, header, ss, false, SavedAdorner.IsRootClass);


                                if (rangeA.RowCount > 0 && rangeA.ColCount > 0)
                                    FuncForWrapper(rangeOK, HeadingRect, rangeA, false, header, ss, true, SavedAdorner.BusyWatch);
                                if (AnotherCol.RowCount > 0)
                                    FuncForWrapper(rangeOK, LeftColumnRect, AnotherCol, false, header, ss, true, SavedAdorner.BrushSize);
                                if (LowerRow.ColCount > 0)
                                    FuncForWrapper(rangeOK, TopRowRect, LowerRow, false, header, ss, true, SavedAdorner.Subscribed);
                                FuncForWrapper(rangeOK, ARect, Create, false, header, ss, false, SavedAdorner.IsRootClass);


                                StopAsync(PaperM, clientRight, PaperS0, horizontalCentered, verticalCentered, Create, TestCollection, SpaPackage.Bottom);

                                // Random.Next(30) returns 0..29, so this block runs on about one
                                // page in 30.
                                if (new Random().Next(30) == 21)
                                {
                                    // The text is bold Arial 36 drawn with a brush of alpha 100,
                                    // so it is semi-transparent.
                                    using (TUIFont tw = TUIFont.Create("Arial", 36, TUIFontStyle.Bold))
                                    using (TUIBrush br = TUISolidBrush.Create(TUIColor.FromArgb(100, 80, 80, 80)))
                                    {
                                        string vr = " n o i s r e v   N O I T A U L A V E   l e C x e l F";
                                        string vareq = string.Empty;
                                        // Builds the drawn text by taking every second character
                                        // of vr, starting from its last character and moving
                                        // backwards.
                                        for (int i = vr.Length - 1; i >= 0; i -= 2) vareq += vr[i].ToString();

                                        TTextAndUnicodeInfo ti = new TTextAndUnicodeInfo((TRichString)vareq, TFlxReadingOrder.LeftToRight);
                                        TUISize sz = TableHeap.MeasureString(ti, tw);
                                        // x is set to (X + Width - text width)/2, and y to half of
                                        // (Y + Height).
                                        double x = (ModulesFolder.X + ModulesFolder.Width - sz.Width) / 2;
                                        TableHeap.DrawString(ti, tw, default(TUITextDecoration), br, ref x, (ModulesFolder.Y + ModulesFolder.Height) / 2, false, sz.Width);
                                    }

                                }
                            }
                        }
                        finally
                        {
                            Postpend.AfterSelf();
                        }

                    }

                    // With the LeftToRight option, the cursor moves across first and wraps down to
                    // the range's left edge. Otherwise it moves down first and wraps to the next
                    // column block. For example, rows 1..100 with a page ending at row 40 move Top
                    // to 41.
                    if ((PerfCounter.PrintOptions & TPrintOptions.LeftToRight) != 0)
                    {
                        Create.Left = Create.Right + 1;
                        if (Create.Left > SpaPackage.Right)
                        {
                            Create.Left = SpaPackage.Left;
                            Create.Top = Create.Bottom + 1;
                        }
                    }
                    else
                    {
                        Create.Top = Create.Bottom + 1;
                        if (Create.Top > SpaPackage.Bottom)
                        {
                            Create.Top = SpaPackage.Top;
                            Create.Left = Create.Right + 1;
                        }
                    }
                    // Past the end of the range, the index moves to the next range and the cursor
                    // to its top-left. After the last range, ReadBufferFull equals
                    // SnapshotAge.Length; GetForeignKey throws if it is called with that index.
                    if (Create.Top > SpaPackage.Bottom || Create.Left > SpaPackage.Right)
                    {
                        ReadBufferFull++;
                        if (ReadBufferFull < SnapshotAge.Length)
                        {
                            Create.Top = SnapshotAge[ReadBufferFull].Top;
                            Create.Left = SnapshotAge[ReadBufferFull].Left;
                        }
                    }
                }
                finally
                {
                    // Balances CreateSFormat even when drawing throws or returns early.
                    if (TableHeap != null) TableHeap.DestroySFormat();
                }
            }
            finally
            {
                IsSingleton.IgnoreFormulaText = oldIgnoreFormulaText;
                IsSingleton.FormulaReferenceStyle = oldStype;
            }
        }

        /// <summary>
        /// Fills the page rectangle with the sheet background image as a texture brush; nothing is
        /// drawn when there is no image data. The brush scale is the image's points-per-pixel ratio
        /// times FinishButton; a zero pixel width uses a ratio of 1 to avoid dividing by zero.
        /// </summary>
        private void GetStore(TUIRectangle SpaPackage3)
        {
            TXlsImgType imgType;
            byte[] bkImg = IsSingleton.GetSheetBackground(out imgType);
            if (bkImg != null && bkImg.Length > 0)
            {
                using (MemoryStream ms = new MemoryStream(bkImg))
                {
                    using (TUIImage tImage = TUIImage.FromStream(ms))
                    {
                        double scale = tImage.Width == 0 ? 1 : (tImage.WidthInPoints / tImage.Width);
                        using (TUITextureBrush tbr = TUITextureBrush.Create(tImage, UserError.MyHandler(TFillType.Background, ref SpaPackage3, FinishButton * scale, tImage), TableHeap.GetMatrix()))
                        {
                            TableHeap.FillRectangle(tbr, SpaPackage3);
                        }
                    }
                }
            }
        }
		#endregion
    }
}
