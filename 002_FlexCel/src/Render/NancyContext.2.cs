/*
 * Splits a sheet's print ranges into pages and renders those pages onto a drawing canvas.
 * Interpolate drives pagination: for each range, MinusEq applies margins (StartManually,
 * RunActions), picks a zoom either from the print-to-fit settings (Test2142Case2) or from a given
 * value, and counts pages with EscapeTest. If the ranges end up with different zooms, they are all
 * redone at the smallest one. InsertNonce writes keep-together breaks into the sheet, and
 * AddModifiers draws one page and then moves the shared Tenant cursor and range index on. The zoom
 * in TrialsCount and the offsets in Mta2sta are fields read by later calls, so per-range setup
 * must run before any page walk.
 */
#region Using directives


using System;
using FlexCel.Core;
using System.IO;
using System.Drawing.Printing;
using System.Drawing.Imaging;

#endregion









namespace FlexCel.Render
{
	internal partial class NancyContext: ServiceRemoved
	{
		/// <summary>
		/// Finds where the page starting at NullableInt ends, along rows when IsBsonSymbol is true
		/// and along columns otherwise. The last index goes to LoggingRules, and a preferred
		/// earlier break chosen by keep-together level goes to DefaultOffset. The page ends before
		/// the index that pushes Used past ImExplicit, or before an index where ReadScopedCode
		/// holds, unless fit-to-page with GetExtension is in effect.
		/// </summary>
		private void TestSort(int NullableInt, out int LoggingRules, int LoggedInUser, int WriteTimeout, int DeletedSize, double Following, 
			double ImageName, double ImExplicit, int TrueExpression, int Medium, int LastEvent, out int DefaultOffset, bool IsBsonSymbol)
		{
			DefaultOffset = -1;
			double Used = Following;
			// Headings take space first: AfterScenario when paging rows,
			// TranslatedAdd(DeletedSize) otherwise. These are the same sizes AddModifiers uses for
			// its vertical and horizontal heading offsets.
			if (Committing.PrintHeadings)
			{
				if (IsBsonSymbol) Used += AfterScenario();
				else Used += TranslatedAdd(DeletedSize);
			}

			// Indexes TrueExpression to Medium are added before the page's own indexes. This loop
			// stops as soon as they alone pass ImExplicit.
			for (int i = TrueExpression; i <= Medium; i++) 
			{
				Used += VariablesNames(i, IsBsonSymbol);
				if (Used > ImExplicit) break;
			}
			LoggingRules = WriteTimeout;
			double best = -1;
			bool found = false;
			for (int i = NullableInt; i <= WriteTimeout; i++)
			{
				// Break candidates are only weighed once Used passes LastEvent percent of
				// ImageName beyond Following. For example, Following 0, ImageName 1000 and
				// LastEvent 80 allow only indexes reached after Used exceeds 800. A LastEvent of
				// 100 or more turns this off.
				if (LastEvent < 100.0 && Used > Following + ImageName * LastEvent / 100.0 && i > NullableInt)
				{
					int keep = -1;
					if (IsBsonSymbol) keep = Committing.GetKeepRowsTogether(i -1);
					else keep = Committing.GetKeepColsTogether(i - 1);
			
					// The lowest keep-together value wins. Because the test is <=, a later index
					// with an equal value replaces an earlier one, so the candidate stays as late
					// as possible.
					if (best == -1 || keep <= best)
					{
						best = keep;
						DefaultOffset = i - 1;
					}
				}

				Used += VariablesNames(i, IsBsonSymbol);
				if (Used > ImExplicit  || ((!Committing.PrintToFit || !GetExtension(IsBsonSymbol)) && i > NullableInt && ReadScopedCode(i - 1, IsBsonSymbol)))
				{
					LoggingRules = i - 1;
					found = true;
					break;
				}
			}
		
			// A candidate only counts when the page actually ended inside the loop; if the whole
			// span fits, no earlier break is offered.
			if (!found) DefaultOffset = -1;
			// Guarantees at least one row or column per page, even when the first index alone
			// exceeds ImExplicit.
			if (LoggingRules < NullableInt) LoggingRules = NullableInt;
		}

		/// <summary>
		/// Returns the sheet's print margins, raised so that none is smaller than the gap between
		/// SomeStrings and Mta2sta on that side divided by 100. With a positive ConfigItems the
		/// factors cancel; for example, Mta2sta.Left 50 and SomeStrings.Left 0 lift a left margin
		/// of 0.3 to 0.5. Header follows the top gap and footer the bottom gap.
		/// </summary>
		protected TXlsMargins StartManually(TUIRectangle SomeStrings)
		{
			TXlsMargins res = Committing.GetPrintMargins();

			double pdfc = ConfigItems;
			double pdfc_t = ConfigItems;

			if (res.Left * pdfc < (Mta2sta.Left - SomeStrings.Left) / 100 * ConfigItems) res.Left = (Mta2sta.Left - SomeStrings.Left) / 100 * ConfigItems / pdfc;
			if (res.Top * pdfc_t < (Mta2sta.Top - SomeStrings.Top) / 100 * ConfigItems) res.Top = (Mta2sta.Top - SomeStrings.Top) / 100 * ConfigItems / pdfc_t;
			if (res.Right * pdfc < (SomeStrings.Right - Mta2sta.Right) / 100 * ConfigItems) res.Right = (SomeStrings.Right - Mta2sta.Right) / 100 * ConfigItems / pdfc;
			if (res.Bottom * pdfc_t < (SomeStrings.Bottom - Mta2sta.Bottom) / 100 * ConfigItems) res.Bottom = (SomeStrings.Bottom - Mta2sta.Bottom) / 100 * ConfigItems / pdfc_t;

			if (res.Header * pdfc_t < (Mta2sta.Top - SomeStrings.Top) / 100 * ConfigItems) res.Header = (Mta2sta.Top - SomeStrings.Top) / 100 * ConfigItems / pdfc_t;
			if (res.Footer * pdfc_t < (SomeStrings.Bottom - Mta2sta.Bottom) / 100 * ConfigItems) res.Footer = (SomeStrings.Bottom - Mta2sta.Bottom) / 100 * ConfigItems / pdfc_t;

			return res;
		}
		/// <summary>
		/// Chooses the print-to-fit zoom and stores it in TrialsCount as a fraction, where 1 means
		/// 100%. A first guess comes from page space versus sheet size; that value is then tried
		/// and lowered one percent at a time, counting pages with EscapeTest, until it fits or
		/// reaches 10. Without fit-to-page, or with an empty range or page, PrintScale is used
		/// instead.
		/// </summary>
		private void Test2142Case2(TXlsCellRange DefaultCreator, TUIRectangle RatingCount, TUIRectangle AddressFamily, ProjectionTask ReadProperty)
		{
			double res = 0;
			if (Committing.PrintToFit && AddressFamily.Right > AddressFamily.Left && AddressFamily.Bottom > AddressFamily.Top &&
				DefaultCreator.ColCount > 0 && DefaultCreator.RowCount > 0)
			{
				TrialsCount = 1;
				double tw = LowerBound(DefaultCreator.Left, DefaultCreator.Right);
				double th = PrepareAsync(DefaultCreator.Top, DefaultCreator.Bottom);
				double headerSize = 0;
				double hHeadersSize = 0;
				if (Committing.PrintHeadings)
				{
					headerSize = TranslatedAdd(DefaultCreator.Bottom);		
					hHeadersSize = AfterScenario();
				}
				
				// For example, 1 page wide with 500 of width, 20 of row headings and tw 960 gives
				// a = 100*1*480/960 = 50. A page count of 0 means no limit in that direction, so
				// that direction stays at 100.
				double a = 100.0;
				if (tw > 0) a = 100 * Committing.PrintNumberOfHorizontalPages * (AddressFamily.Right - AddressFamily.Left - headerSize) / tw;
				if (Committing.PrintNumberOfHorizontalPages == 0) a = 100;
				double b = 100.0;
				if (th > 0) b = 100 * Committing.PrintNumberOfVerticalPages * (AddressFamily.Bottom - AddressFamily.Top - hHeadersSize) / th;
				if (Committing.PrintNumberOfVerticalPages == 0) b = 100;
				res = Math.Min(a, b);
				// Fit-to-page only shrinks, so the guess is never above 100.
				if (res > 100) res = 100;

                // The ratio ignores how rows and columns fall across page edges, so the guess is
                // checked by real pagination and lowered until both page counts are within their
                // limits.
                if (res > 10)
                {
                    bool fits = false;
                    do
                    {
                        TrialsCount = res / 100;
                        ClearTrialsInfo();
                        int w;
                        int h;
                        EscapeTest(DefaultCreator, AddressFamily, out w, out h, ReadProperty);
                        fits = (w <= Committing.PrintNumberOfHorizontalPages || Committing.PrintNumberOfHorizontalPages == 0) &&
                            (h <= Committing.PrintNumberOfVerticalPages || Committing.PrintNumberOfVerticalPages == 0);

                        if (!fits)
                        {
                            res--;
                        }
                    } while (res > 10 && !fits);
                }
			}
			else res = Committing.PrintScale;

			// The 10–400 clamp applies to both branches, so an out-of-range PrintScale is limited
			// too. The final fraction is then applied and the cached trial data cleared.
			if (res < 10) res = 10;
			if (res > 400) res = 400;
			TrialsCount = res / 100.0;
			ClearTrialsInfo();
		}

		/// <summary>
		/// Stores the adjusted margins in Loader and returns the printable rectangle: OpCounters
		/// divided by 100 and scaled by ConfigItems, shrunk on each side by margin times
		/// ConfigItems.
		/// </summary>
		private TUIRectangle RunActions(TUIRectangle OpCounters)
		{
			Loader = StartManually(OpCounters);
			double pdfc = ConfigItems;
			double pdfc_t = ConfigItems;
			// With ConfigItems c, a page Right of 850 and a right margin of 0.75 give 8.5c - 0.75c
			// = 7.75c.
			return TUIRectangle.FromLTRB(
				OpCounters.Left / 100 * ConfigItems + Loader.Left * pdfc,
				OpCounters.Top /100 * ConfigItems + Loader.Top * pdfc_t,
				OpCounters.Right /100 * ConfigItems - Loader.Right * pdfc,
				OpCounters.Bottom / 100 * ConfigItems - Loader.Bottom * pdfc_t);
		}

		/// <summary>
		/// Counts pages across (ContentPreview) and down (ThreadExecutor) at the current zoom. It
		/// asks ThrowIfFrozen and ReadAsJson where the page starting at an index ends, then
		/// continues from the next index. Progress relies on those calls returning an end no
		/// smaller than their start.
		/// </summary>
		private void EscapeTest(TXlsCellRange IsAnsiClass, TUIRectangle SectionType, out int ContentPreview, out int ThreadExecutor, ProjectionTask AnythingElse)
		{
		
			// A chart sheet always counts as a single page.
			if (Committing.SheetType == TSheetType.Chart)
			{
				ContentPreview = 1;
				ThreadExecutor = 1;
				return;
			}
			
			ThreadExecutor = 0;
			if (IsAnsiClass.Top <= IsAnsiClass.Bottom) 
			{
				int r = IsAnsiClass.Top; 
				do
				{
					int lastRow;
					ThrowIfFrozen(r, out lastRow, IsAnsiClass, SectionType, AnythingElse);
					ThreadExecutor++;
					r = lastRow + 1;
				}
				while(r <= IsAnsiClass.Bottom);
			}
			
			ContentPreview = 0;
			if (IsAnsiClass.Left <= IsAnsiClass.Right) 
			{
				int c = IsAnsiClass.Left;
				do
				{
					int lastCol;
					ReadAsJson(c, out lastCol, IsAnsiClass, SectionType, AnythingElse);
					ContentPreview++;
					c = lastCol + 1;
				}
				while(c <= IsAnsiClass.Right);
			}
			
			// An empty range in either direction still reports one page each way.
			if (ThreadExecutor == 0 || ContentPreview == 0)
			{
				ThreadExecutor = 1;
				ContentPreview = 1;
			}
		}

		/// <summary>
		/// Creates PropertyTest when it is null; otherwise keeps the existing instance and calls
		/// OutputJson1 on it.
		/// </summary>
		public void Errmsg()
		{
			if (PropertyTest == null) PropertyTest = new BigDecimalOps();
			else PropertyTest.OutputJson1();
		}
	
		/// <summary>
		/// Leaves a null PropertyTest alone; otherwise replaces it with the value GetServer
		/// returns.
		/// </summary>
		public void JTokenToString()
		{
			if (PropertyTest != null) PropertyTest = PropertyTest.GetServer();
		}

		/// <summary>
		/// Returns the ranges to print. WatermarkColor is used when all four of its coordinates are
		/// positive. Otherwise the sheet's Print_Area ranges are used, or 1,1 to
		/// Expires,OptionalValue when there is no usable print area.
		/// </summary>
		public TXlsCellRange [] GetValues(TXlsCellRange WatermarkColor)
		{	
			// IgnoreFormulaText is forced on while the print area is read. The value captured here
			// is written back in finally on every exit, including the early returns.
			bool oldIgnoreFormulaText = Committing.IgnoreFormulaText;
			try
			{
				HasFile.IgnoreFormulaText = true;

				if (Committing.SheetType == TSheetType.Chart)
					return new TXlsCellRange[]{new TXlsCellRange(1, 1, 1, 1)};

				TXlsCellRange range = WatermarkColor;
				// Any non-positive coordinate means no explicit range was given.
				if (range.Left <= 0 || range.Right <= 0 || range.Top <= 0 || range.Bottom <= 0)
				{
					TXlsNamedRange nr = HasFile.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, HasFile.ActiveSheet);
					if (nr != null) 
					{
						TXlsCellRange[] res =nr.GetRanges(HasFile);
						if (res == null || res.Length == 0)
						{
							range = new TXlsCellRange(1, 1, Expires, OptionalValue);	
						}
						else
						{
							bool left2Right = (Committing.PrintOptions & TPrintOptions.LeftToRight) != 0;
							// The sort order comes from SYMTYPE and depends on the LeftToRight
							// print option.
							if (res.Length != 0) Array.Sort(res, new SYMTYPE(left2Right));
							// TXlsCellRange is a class, so changing r changes the array entries.
							// Whole-column or whole-row areas ending past the sheet maximum are
							// cut to Expires rows or OptionalValue columns.
							foreach (TXlsCellRange r in res) 
							{
								if (r.Top == 1 && r.Bottom >= FlxConsts.Max_Rows + 1) r.Bottom = Expires;
								if (r.Left == 1 && r.Right >= FlxConsts.Max_Columns + 1) r.Right = OptionalValue;
							}
							return res;
						}
					}
					else
					{
						range = new TXlsCellRange(1, 1, Expires, OptionalValue);
					}
				}
				return new TXlsCellRange[]{range};
			}
			finally
			{
				Committing.IgnoreFormulaText = oldIgnoreFormulaText;
			}
		}

		/// <summary>
		/// Per-range setup run before pagination or drawing. It caches the column and row size
		/// factors scaled by 100/ConfigItems, the formula factor, the right-to-left flag and the
		/// range index, clears TypedByRef's selection, and registers the range with AddSourceFile.
		/// </summary>
		private void Test2142(TXlsCellRange NotRequired, int IsSecure, int IsInDesignTime)
		{
			KeepAlive = ExcelMetrics.ColMultDisplay(Committing) * 100/ ConfigItems;
			NullHandle = ExcelMetrics.RowMultDisplay(Committing) * 100 / ConfigItems;
			Figure = ExcelMetrics.FmlaMult(Committing);
			IpLeft = Committing.SheetIsRightToLeft;
			ExpectedOutput = IsSecure;
			
			TypedByRef.UnselectAll();
			// Only range index 0 reallocates DataFlowTasks, sized by the total range count, and
			// resets Prepares2 and LastStatus; later ranges keep what was created for the first.
			if (IsSecure == 0)
			{
				DataFlowTasks = new BrowserFixture[IsInDesignTime];
				Prepares2 = CustomLanguage.AppendLabel<int>();
				LastStatus = NotRequired.Left;
			}
			AddSourceFile(NotRequired);
		}

		/// <summary>
		/// Whether the workbook has keep-rows-together data; this gates the row pass in
		/// InsertNonce.
		/// </summary>
		private bool WrapMessage()
		{
			return HasFile.HasKeepRowsTogether();
		}

		/// <summary>
		/// Whether the workbook has keep-columns-together data; this gates the column pass in
		/// InsertNonce.
		/// </summary>
		private bool EmptyIsNull()
		{
			return HasFile.HasKeepColsTogether();
		}

		/// <summary>
		/// Writes real page breaks into the sheet so that keep-together rows and columns are
		/// respected. It sets the zoom to IsMasterResult and prepares the range and printable
		/// rectangle as MinusEq does. Then it walks the pages and inserts a break wherever
		/// LookupSubject or Autofac report a preferred earlier end.
		/// </summary>
		public void InsertNonce(int InnerException, TUIRectangle RequiredInput, TUIRectangle TargetElement, int VirtualMember, TXlsCellRange Compress, 
			int Artist, int InitialCatalog, double IsMasterResult)			
		{
			TrialsCount = IsMasterResult;
			if (Committing.SheetType == TSheetType.Chart) return;
			ProjectionTask AttachTestData = Initialize(Compress);	
			Mta2sta = TargetElement;

			Test2142(Compress, Artist, InitialCatalog);	
			HandleCommand(Compress, Artist);
			TUIRectangle SourcePage = RunActions(RequiredInput);
			// VirtualMember is a percentage of the printable area; for example, 90 shrinks both
			// width and height to 0.9 of their size.
			if (VirtualMember != 100)
			{
				SourcePage.Height *= VirtualMember / 100.0;
				SourcePage.Width *= VirtualMember / 100.0;
			}
		
			// The two unbraced ifs nest. The row pass runs only when keep-rows-together data
			// exists and fit-to-page with GetExtension(true) is not in effect.
			if (!Committing.PrintToFit || !GetExtension(true))
			if (WrapMessage())
			{
				int i = Compress.Top;
				do
				{		
					int lastRow;
					int nextKeepTogether;
					LookupSubject(i, out lastRow, Compress, SourcePage, AttachTestData, InnerException, out nextKeepTogether);
		
					// A break is inserted only before Compress.Bottom. Either way, the next page
					// starts right after the chosen row.
					if (nextKeepTogether >= 0) 
					{
						if (nextKeepTogether < Compress.Bottom) Committing.InsertHPageBreak(nextKeepTogether);
						lastRow = nextKeepTogether;
					}

					i = lastRow + 1;
				}
				while (i <= Compress.Bottom);
			}
		
			// Same walk across columns, inserting vertical breaks before Compress.Right.
			if (!Committing.PrintToFit || !GetExtension(false))
			if(EmptyIsNull())
			{
				int i = Compress.Left;
				do
				{		
					int lastCol;
					int nextKeepTogether;
					Autofac(i, out lastCol, Compress, SourcePage, AttachTestData, InnerException, out nextKeepTogether);
			
					if (nextKeepTogether >= 0) 
					{
						if (nextKeepTogether < Compress.Right) Committing.InsertVPageBreak(nextKeepTogether);
						lastCol = nextKeepTogether;
					}

					i = lastCol + 1;
				}
				while (i <= Compress.Right);
			}
		}


		/// <summary>
		/// Same as Interpolate, but the chosen zoom is discarded.
		/// </summary>
		public void GetLineEnd(SeatQuantity CrossStreet, TUIRectangle Flags32, TUIRectangle AddedItems, TXlsCellRange[] CuisinesIndian, 
			out TUIRectangle[] HasSecurity, out int MarkMap, out TXlsCellRange Sublocation)
		{
			double trials;
			Interpolate(CrossStreet, Flags32, AddedItems, CuisinesIndian, out HasSecurity, out MarkMap, out Sublocation, out trials);
		}

		/// <summary>
		/// Paginates every print range. It returns each range's printable rectangle in Tomorrow,
		/// the total page count in CommandType, the first page of the first range in
		/// BookRestaurant, and the zoom in Active. An empty range list or a zero total throws
		/// ErrNoPagesToPrint.
		/// </summary>
		public void Interpolate(SeatQuantity Supported, TUIRectangle Decimal1, TUIRectangle FilePath, TXlsCellRange[] WriteCount3, 
			out TUIRectangle[] Tomorrow, out int CommandType, out TXlsCellRange BookRestaurant, out double Active)			
		{
		
			CommandType = 0;
		
			BookRestaurant = null;
			ClearTrialsInfo();
			Tomorrow = new TUIRectangle[WriteCount3.Length];
			DataFlowTasks = new BrowserFixture[WriteCount3.Length];
			AfterInsertion = new XmlMockAdapter[WriteCount3.Length];
			int ind = 0;
			Active = -1;
			bool needRecalc = false;
			foreach (TXlsCellRange r in WriteCount3)
			{
				ClearTrialsInfo();
				int res;
				TXlsCellRange range;
				TUIRectangle sourceRect2;
				// Passing -1.0 lets MinusEq pick each range's zoom. Once needRecalc is set, later
				// ranges skip page counting, because everything is redone in the second pass.
				MinusEq(Supported, Decimal1, FilePath , out sourceRect2, r, out res, out range, ind, WriteCount3.Length, -1.0, !needRecalc);
				// Active keeps the smallest zoom seen, and any range whose zoom differs from an
				// earlier one forces a second pass. For example, zooms 0.8 then 0.7 leave Active
				// at 0.7 with needRecalc set.
				if (Active >= 0 && TrialsCount != Active) needRecalc = true;
				if (Active < 0 || TrialsCount < Active) Active = TrialsCount;

				CommandType += res;
				if (ind == 0) BookRestaurant = range;
				Tomorrow[ind] = sourceRect2;
				ind++;
			}

			// The second pass applies the shared smallest zoom to every range and rebuilds the
			// counts and first page from scratch, so all ranges print at one scale.
			if (needRecalc)
			{
				ind = 0;
				CommandType = 0;
				BookRestaurant = null;
				foreach (TXlsCellRange r in WriteCount3)
				{
					ClearTrialsInfo();
					int res;
					TXlsCellRange range;
					TUIRectangle sourceRect2;
					MinusEq(Supported, Decimal1, FilePath, out sourceRect2, r, out res, out range, ind, WriteCount3.Length, Active, true);
					CommandType += res;
					if (ind == 0) BookRestaurant = range;
					Tomorrow[ind] = sourceRect2;
					ind++;
				}
			}

			if (CommandType == 0)
			{
				FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
			}
		}

		/// <summary>
		/// Resets cached trial values. Test2142Case2 calls this after each zoom change, and
		/// Interpolate calls it before each range.
		/// </summary>
		private void ClearTrialsInfo()
		{
			Annotation = 0;
			SegmentChunks = -1;
			MaxToken = 0;
		}		
		
		/// <summary>
		/// Sets up one print range: Initialize, offsets, canvas, per-range state and the printable
		/// rectangle Creates. The zoom is then computed when IsFooBarred is negative and taken as
		/// given otherwise. With Verifier set, it also counts pages into Iterations and puts the
		/// range's top-left cell in StartTags; without it, both come back empty.
		/// </summary>
		private void MinusEq(SeatQuantity ExitToken, TUIRectangle RelyingParty, TUIRectangle SecureTcpPort, out TUIRectangle Creates, 
			TXlsCellRange MimeType, out int Iterations, out TXlsCellRange StartTags, int SomeBoolean, int Studio, double IsFooBarred, bool Verifier)			
		{
			ProjectionTask attachInfo = Initialize(MimeType);	
			Mta2sta = SecureTcpPort;
			ZeroPosition = ExitToken;
			Test2142(MimeType, SomeBoolean, Studio);
			HandleCommand(MimeType, SomeBoolean);
			Creates = RunActions(RelyingParty);
			
			if (IsFooBarred < 0) Test2142Case2(MimeType, RelyingParty, Creates, attachInfo);
			else TrialsCount = IsFooBarred;
			
			if  (Verifier)
			{
				int w;
				int h;
				EscapeTest(MimeType, Creates, out w, out h, attachInfo);
				Iterations = w * h;
				StartTags = new TXlsCellRange();
				StartTags.Left = MimeType.Left;
				StartTags.Top = MimeType.Top;
				int ry, rx;
				ToMongoCommit(MimeType.Top, MimeType.Left, out ry, out rx, MimeType, Creates, attachInfo);

				// ry and rx are the last row and column of the first page. The checked block turns
				// an overflow in the counts into an OverflowException rather than a wrapped value.
				checked
				{
					MovePrevious(SomeBoolean, MimeType, ry - MimeType.Top + 1, rx - MimeType.Left + 1);
				}
			}
			else
			{
				Iterations = 0;
				StartTags = new TXlsCellRange();
			}
		}
	
		/// <summary>
		/// Draws the page for range Original through AddModifiers, using that range's printable
		/// rectangle, after checking the index is below the rectangle count.
		/// </summary>
		public void WithModel(SeatQuantity AsLocalTime, TUIRectangle MetaWriteRole, TXlsCellRange[] IsExpando, int TaskContent, TUIRectangle[] IsAvailable,
			int FromAssetPath, bool AcceptUrl, TXlsCellRange Guilty, ref int Original)
		{	
			if (Original >= IsAvailable.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
			AddModifiers(AsLocalTime, MetaWriteRole, IsExpando, TaskContent, IsAvailable[Original], FromAssetPath, AcceptUrl, Guilty, ref Original);				
		}

		/// <summary>
		/// Renders the page whose top-left cell is in Tenant, taken from range FakeEvents, then
		/// moves Tenant and FakeEvents on to the next page. Tenant's bottom and right are
		/// recomputed here. When QuotedValue is false nothing is drawn, but the cursor still
		/// advances.
		/// </summary>
		private void AddModifiers(SeatQuantity ReadRole, TUIRectangle LogOnMode, TXlsCellRange[] SerializedType, int ContainerType, TUIRectangle SequentialId,
			int DumbName, bool QuotedValue, TXlsCellRange Tenant, ref int FakeEvents)
		{
			// When Committing is null, the method returns before changing anything, leaving Tenant
			// and FakeEvents untouched.
			if(Committing == null) return;

			ExpectedOutput = FakeEvents;
			TXlsCellRange Range = SerializedType[FakeEvents];
			TReferenceStyle PageMargins = HasFile.FormulaReferenceStyle;
			bool oldIgnoreFormulaText = HasFile.IgnoreFormulaText;
			try
			{
				// Formula text follows the workbook's R1C1 option while drawing; the previous
				// style is restored in the outer finally.
				if (HasFile.OptionsR1C1)
				{
					HasFile.FormulaReferenceStyle = TReferenceStyle.R1C1;
				}
				else
				{
					HasFile.FormulaReferenceStyle = TReferenceStyle.A1;
				}
				HasFile.IgnoreFormulaText = !Committing.ShowFormulaText;
                
				ProjectionTask attachInfo =  Initialize(Range);
				ZeroPosition = ReadRole;
				ZeroPosition.UrlForNew();
				Filesystem = Committing.PrintGridLines;
				LassoPolygon = Committing.PrintBlackAndWhite;
				UsingClauses = Committing.ShowFormulaText;
				IsLocal = Committing.GridLinesColor.ToColor(HasFile, Colors.LightGray);
				IpLeft = Committing.SheetIsRightToLeft;
				ZeroPosition.ListEvents();

				try
				{
					// clipRect is the page grown by ParentModels on every side; destRect is
					// LogOnMode divided by 100 and scaled by ConfigItems.
					TUIRectangle clipRect = TUIRectangle.FromLTRB(SequentialId.Left - ParentModels, SequentialId.Top - ParentModels, SequentialId.Right + ParentModels, SequentialId.Bottom + ParentModels);
					TUIRectangle destRect = new TUIRectangle(LogOnMode.Left / 100 * ConfigItems,  LogOnMode.Top / 100 * ConfigItems, 
						LogOnMode.Width / 100 * ConfigItems, LogOnMode.Height/ 100 * ConfigItems);

					bool hasCells = Range.ColCount > 0 && Range.RowCount > 0;

					// Fills Tenant.Bottom and Tenant.Right with the last row and column that fit
					// on this page.
					ToMongoCommit(Tenant.Top, Tenant.Left, out Tenant.Bottom, out Tenant.Right, Range, SequentialId, attachInfo);

					if (QuotedValue)
					{
                        TypedByRef.GetTimestamp(Tenant);
                        try
                        {
                            if (TheProperty) ShowTaskTest(SequentialId);

                            AsInsert(destRect, ContainerType, DumbName, clipRect, destRect);

                            if (Committing.SheetType == TSheetType.Chart)
                            {
                                TShapeProperties chartProps = new TShapeProperties();
                                chartProps.ShapeOptions = new TShapeOptionList();
                                // With no chart, the method returns here after the finally blocks
                                // run, without advancing Tenant.
                                if (HasFile.ChartCount < 1) return;

                                ZeroPosition.AnchorDeleted(PUTAttribute.TableNotFound, null);
                                TUIRectangle chartRect = SequentialId;
                                // The chart area is grown by 7.2 on each side before drawing.
                                chartRect.Inflate(7.2, 7.2);
                                ClassOverrides chartStatus = new ClassOverrides(ZeroPosition, HasFile, chartProps, new ResultPair(VisualLineText.ReplaceWith, 0), SequentialId, chartRect, 1, TClippingStyle.None, StatsPeriodSec, BuiltinType, LassoPolygon);
                                OcticonImage chartProxy = new OcticonImage(Committing, ZeroPosition, PropertyTest, TrialsCount, OutputStates, StatsPeriodSec, BuiltinType, this, chartRect);
                                chartProxy.DefineProxy(chartStatus, 1, PropertyTest, false);
                                ZeroPosition.InvocableRule();
                            }
                            else
                            {
                                double headerSize = 0;
                                double hHeadersSize = 0;
                                if (Committing.PrintHeadings)
                                {
                                    headerSize = AfterScenario();
                                    hHeadersSize = TranslatedAdd(Range.Bottom);
                                }

                                // Rows from Placed through the row ExactInference gives for this
                                // page form a band drawn above the data, capped at the page
                                // height. The column band is built the same way across.
                                double rowsPageBreakSize = 0;
                                if (attachInfo.LogLevelTest(Tenant.Top) > 0)
                                {
                                    rowsPageBreakSize = PrepareAsync(attachInfo.Placed, attachInfo.ExactInference(Tenant.Top) + 1);
                                    if (rowsPageBreakSize > SequentialId.Height)
                                        rowsPageBreakSize = SequentialId.Height;
                                }

                                double columnsPageBreakSize = 0;
                                if (attachInfo.EndOpenWrite(Tenant.Left) > 0)
                                {
                                    columnsPageBreakSize = LowerBound(attachInfo.DocA2, attachInfo.IsStale(Tenant.Left) + 1);
                                    if (columnsPageBreakSize > SequentialId.Width)
                                        columnsPageBreakSize = SequentialId.Width;
                                }

                                // Centering splits the unused height evenly: a page 700 high
                                // holding 500 of headings, title rows and page rows gets an offset
                                // of 100. The top offset from Mta2sta is subtracted whether or not
                                // centering is on.
                                double offsetYCentered = 0;
                                if (Committing.PrintVCentered)
                                {
                                    offsetYCentered = headerSize + rowsPageBreakSize + PrepareAsync(Tenant.Top, Tenant.Bottom + 1);
                                    offsetYCentered = (SequentialId.Bottom - SequentialId.Top - offsetYCentered) / 2;
                                }
                                if (Mta2sta.Top > 0)
                                    offsetYCentered -= Mta2sta.Top / 100 * ConfigItems;

                                double offsetXCentered = 0;
                                if (Committing.PrintHCentered)
                                {
                                    offsetXCentered = hHeadersSize + columnsPageBreakSize +
                                        LowerBound(Tenant.Left, Tenant.Right + 1);
                                    offsetXCentered = (SequentialId.Right - SequentialId.Left - offsetXCentered) / 2;
                                }
                                if (Mta2sta.Left > 0)
                                    offsetXCentered -= Mta2sta.Left / 100 * ConfigItems;

                                // dataShift is where the title rows start vertically.
                                double dataShift = SequentialId.Top + headerSize + offsetYCentered;
                                TUIRectangle tlRect;
                                TUIRectangle dtsRect;
                                TUIRectangle csRect;
                                TUIRectangle vbrRect;
                                // Right-to-left sheets anchor the headings and title columns at
                                // the right edge and lay the data to their left. IsExplicitImpl
                                // extends each title region beyond its measured size.
                                if (IpLeft)
                                {
                                    double a = SequentialId.Right - hHeadersSize - offsetXCentered;
                                    tlRect = TUIRectangle.FromLTRB(a - columnsPageBreakSize - IsExplicitImpl, dataShift, a, dataShift + rowsPageBreakSize + IsExplicitImpl);
                                    dtsRect = TUIRectangle.FromLTRB(SequentialId.Left - hHeadersSize - offsetXCentered, dataShift + rowsPageBreakSize, a - columnsPageBreakSize, SequentialId.Bottom + headerSize + offsetYCentered);
                                    csRect = TUIRectangle.FromLTRB(SequentialId.Left - hHeadersSize - offsetXCentered, dataShift, a - columnsPageBreakSize, dataShift + rowsPageBreakSize + IsExplicitImpl);
                                    vbrRect = TUIRectangle.FromLTRB(a - columnsPageBreakSize - IsExplicitImpl, dataShift + rowsPageBreakSize, a, SequentialId.Bottom + headerSize + offsetYCentered);
                                }
                                else
                                {
                                    double a = SequentialId.Left + hHeadersSize + offsetXCentered;
                                    tlRect = TUIRectangle.FromLTRB(a, dataShift, a + columnsPageBreakSize + IsExplicitImpl, dataShift + rowsPageBreakSize + IsExplicitImpl);
                                    dtsRect = TUIRectangle.FromLTRB(a + columnsPageBreakSize, dataShift + rowsPageBreakSize, SequentialId.Right + hHeadersSize + offsetXCentered, SequentialId.Bottom + headerSize + offsetYCentered);
                                    csRect = TUIRectangle.FromLTRB(a + columnsPageBreakSize, dataShift, SequentialId.Right + hHeadersSize + offsetXCentered, dataShift + rowsPageBreakSize + IsExplicitImpl);
                                    vbrRect = TUIRectangle.FromLTRB(a, dataShift + rowsPageBreakSize, a + columnsPageBreakSize + IsExplicitImpl, SequentialId.Bottom + headerSize + offsetYCentered);
                                }

                                int lastStreetLine = attachInfo.ExactInference(Tenant.Top);
                                int lastStreetLineNumber = attachInfo.IsStale(Tenant.Left);

                                // toprc is the corner where title rows meet title columns, topc is
                                // the title rows over this page's columns, and rhcc is this page's
                                // rows beside the title columns.
                                TXlsCellRange toprc = new TXlsCellRange(attachInfo.Placed, attachInfo.DocA2, lastStreetLine, lastStreetLineNumber);
                                TXlsCellRange topc = new TXlsCellRange(attachInfo.Placed, Tenant.Left, lastStreetLine, Tenant.Right);
                                TXlsCellRange rhcc = new TXlsCellRange(Tenant.Top, attachInfo.DocA2, Tenant.Bottom, lastStreetLineNumber);

                                double middlex = SequentialId.Left + SequentialId.Right;
                                NotMatcher fstinner = new NotMatcher();
                                double hdropx, hdropy;
                                EmitBranchable(SequentialId, offsetXCentered, offsetYCentered, Tenant, attachInfo, Range.Bottom, HasFile.PrintHeadings, null, null, out hdropx, out hdropy);
                                TUIRectangle astatus = AllocConsole(SequentialId, middlex, offsetXCentered, offsetYCentered, hdropx, hdropy, columnsPageBreakSize + hHeadersSize, rowsPageBreakSize + headerSize);
                                OcticonImage fMessageProxy = new OcticonImage(Committing, ZeroPosition, PropertyTest, TrialsCount, OutputStates, StatsPeriodSec, BuiltinType, this, astatus);
                                // Every region goes through the pass with the fourth argument true
                                // before any region goes through the pass with false. Title
                                // regions are skipped when empty; the data region never is.
                                if (toprc.RowCount > 0 && toprc.ColCount > 0)
                                    VerifyBsonType(hasCells, tlRect, toprc, true, fstinner, fMessageProxy, true, AdhocOutliner.FilePath);
                                if (topc.RowCount > 0)
                                    VerifyBsonType(hasCells, csRect, topc, true, fstinner, fMessageProxy, true, AdhocOutliner.Writing);
                                if (rhcc.ColCount > 0)
                                    VerifyBsonType(hasCells, vbrRect, rhcc, true, fstinner, fMessageProxy, true, AdhocOutliner.ReplyMessage);
                                VerifyBsonType(hasCells, dtsRect, Tenant, true, fstinner, fMessageProxy, false, AdhocOutliner.IncrementRole);
                                if (toprc.RowCount > 0 && toprc.ColCount > 0)
                                    VerifyBsonType(hasCells, tlRect, toprc, false, fstinner, fMessageProxy, true, AdhocOutliner.FilePath);
                                if (topc.RowCount > 0)
                                    VerifyBsonType(hasCells, csRect, topc, false, fstinner, fMessageProxy, true, AdhocOutliner.Writing);
                                if (rhcc.ColCount > 0)
                                    VerifyBsonType(hasCells, vbrRect, rhcc, false, fstinner, fMessageProxy, true, AdhocOutliner.ReplyMessage);
                                VerifyBsonType(hasCells, dtsRect, Tenant, false, fstinner, fMessageProxy, false, AdhocOutliner.IncrementRole);

                                StartRender(clipRect, middlex, destRect, offsetXCentered, offsetYCentered, Tenant, attachInfo, Range.Bottom);
                            }
                        }
                        finally
                        {
                            TypedByRef.RenameTeam();
                        }
					}

					// With LeftToRight, pages go across first; otherwise they go down first. For
					// example, range columns 1–20 with a page of columns 11–20 makes Left 21,
					// which wraps to Left 1 and sets Top to one past this page's bottom.
					if ((Committing.PrintOptions & TPrintOptions.LeftToRight) != 0)
					{
						Tenant.Left = Tenant.Right + 1;
						if (Tenant.Left > Range.Right)
						{
							Tenant.Left = Range.Left;
							Tenant.Top = Tenant.Bottom + 1;
						}
					}
					else
					{
						Tenant.Top = Tenant.Bottom + 1;
						if (Tenant.Top > Range.Bottom)
						{
							Tenant.Top = Range.Top;
							Tenant.Left = Tenant.Right + 1;
						}
					}

					// Past the end of the range, FakeEvents moves to the next range, and Tenant
					// starts at that range's top-left when one exists. The caller sees both
					// changes.
					if (Tenant.Top > Range.Bottom || Tenant.Left > Range.Right)
					{
						FakeEvents ++;
						if (FakeEvents < SerializedType.Length)
						{
							Tenant.Top = SerializedType[FakeEvents].Top;
							Tenant.Left = SerializedType[FakeEvents].Left;
						}
					}
				}
				finally
				{
					// Runs on ZeroPosition even when drawing throws.
					if (ZeroPosition != null) ZeroPosition.GetInt32();
				}
			}
			finally
			{
				HasFile.IgnoreFormulaText = oldIgnoreFormulaText;
				HasFile.FormulaReferenceStyle = PageMargins;
			}
		}

		/// <summary>
		/// Fills TokenAccessKey with the sheet background image as a texture, when the sheet has
		/// one.
		/// </summary>
		private void ShowTaskTest(TUIRectangle TokenAccessKey)
		{
            TXlsImgType ItsImage;
            byte[] chartImg = HasFile.GetSheetBackground(out ItsImage);
			if (chartImg != null && chartImg.Length > 0)
			{
				using (MemoryStream stream = new MemoryStream(chartImg))
				using(TUIImage img = TUIImage.FromStream(stream))
				{
					if (img != null)
					{
						// scale converts pixels to points, falling back to 1 for a zero-width
						// image, and is then multiplied by the zoom. TokenAccessKey is passed by
						// ref, so Nominate can adjust the area before the fill uses it.
						double scale = (img.Width == 0) ? 1 : img.WidthInPoints / img.Width;
						using (TUITextureBrush brush = TUITextureBrush.Create(img, DockBar.Nominate(TFillType.Background, ref TokenAccessKey, TrialsCount * scale, img)  , ZeroPosition.AddProfile()))
						{
							ZeroPosition.GetEndOfRun(brush, TokenAccessKey);
						}					
					}
				}			
			}
		}	
	}

	
}
