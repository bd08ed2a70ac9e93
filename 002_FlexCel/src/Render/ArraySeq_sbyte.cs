/*
 * Lays out and paints a worksheet for printing and for image export. It works out the last row and
 * column that need output and the ranges to print, picks a fit-to-page zoom, splits each range
 * into pages from accumulated row heights and column widths, and draws fills, cell text, borders
 * and diagonals, headings, headers and footers, objects, hyperlinks and comments through the
 * SimpleProperty in StatsLock. The steps share instance state instead of passing it around:
 * GetUsing sets the unit divisors, the right-to-left flag and the column-width cache; BindText
 * fills the per-range map of merged cells; CustomMarshal1 yields the repeated title rows and
 * columns; and BlobNotFound holds the zoom that the size helpers multiply by. Callers set the
 * workbook, call IsEmpty before rendering and call GetIdentifier afterwards, as SetRhc, ApplyWith
 * and GetDocumentId do. Cell painting funnels through ShouldBeNull, which sends merged cells to
 * their top-left cell and lets text spill into empty neighbours.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;
using System.Linq;
using System.Globalization;
namespace FlexCel.Render
{
	/// <summary>
	/// AddAnnotation receives an instance of this class as its CommandA argument and calls
	/// EvalException on it. That lets the text layout code ask this class to widen a cell's text
	/// rectangle over empty neighbouring columns.
	/// </summary>
	internal class ArraySeq_sbyte : CommandA
	{
		/// <summary>
		/// Workbook being rendered. The SomeInt property reads and writes this same field, and the
		/// code below uses both names for it. Most methods assume it is set; only ShouldBeNull,
		/// TestNotGT and CustomMarshal1 check it for null.
		/// </summary>
		protected ExcelFile UnsafeScope;
		#region Properties
		/// <summary>
		/// Plain accessor for UnsafeScope. Setting it does not reset the cached widths, merge maps
		/// or zoom, so GetUsing and BindText must run again after the workbook changes.
		/// </summary>
		public ExcelFile SomeInt
		{
			get
			{
				return UnsafeScope;
			}
			set
			{
				UnsafeScope = value;
			}
		}
		/// <summary>
		/// Last row that needs printing. It is recomputed by a full sheet scan in OnValidate on
		/// every read.
		/// </summary>
		public int MaxStackSize
		{
			get
			{
				
				return OnValidate();
				
			}
		}
		
		/// <summary>
		/// Last column that needs printing. Each read runs the full measurement in Split2,
		/// including text spill for every used row.
		/// </summary>
		public int Dialect
		{
			get
			{
				
				return Split2();
				
				
			}
		}
		
		/// <summary>
		/// Sets the drawing target that every paint and measure call in this class goes through.
		/// The static entry points pass the target of a LoggedEndpoint here before anything is
		/// measured.
		/// </summary>
		public void LogCustomEvent(SimpleProperty County)
		{
			StatsLock = County;
		}
		
		#endregion

		
		/// <summary>
		/// Starts at zoom 1 (100%) with a fresh format cache. The workbook, the hidden-object flags
		/// and the drawing target still have to be assigned before use.
		/// </summary>
		public ArraySeq_sbyte()
		{
			BlobNotFound = 1;
			CustomList = new NoWritersMatch();
		}

		/// <summary>
		/// Also stores the workbook, the set of printed items to hide and the LastPoint flag.
		/// LastPoint makes TestNotGT paint the sheet background image.
		/// </summary>
		public ArraySeq_sbyte(ExcelFile IsDeclared, THidePrintObjects RankCodeKey, bool Dispatcher) : this()
		{
			SomeInt = IsDeclared;
			Uptime = RankCodeKey;
			LastPoint = Dispatcher;
		}


		

		/// <summary>
		/// Conversions below use this to turn hundredths of an inch into points as value / 100 *
		/// Expanded, so 50 hundredths become 36 points.
		/// </summary>
		internal const double Expanded = 72.0; //points per inch.
		/// <summary>
		/// Used as the heading pen width and as the inflation of the printable and cell boxes.
		/// Multiplied by zoom in ResponseUri, it is also the gap used for double borders.
		/// </summary>
		internal const double EndCol = 0.72; //0.01 inches
		/// <summary>
		/// Width of the extra strip added to the corner and heading rectangles in TestNotGT and of
		/// the clip inflation in MaybeBox. Through RequestedScope it is also the spacing of double
		/// diagonal lines.
		/// </summary>
		internal const double StateText = 1.44; //0.02 inches


		/// <summary>
		/// True when formula text is printed instead of results. ErrorMsg and ShouldBeNull then
		/// handle formula cells by their text rather than their computed value.
		/// </summary>
		protected bool ModifierNone;
		/// <summary>
		/// Divisor that turns stored column widths into points at 100%. GetUsing sets it to
		/// ColMultDisplay * 100 / 72, and IsNull divides by it before applying the zoom.
		/// </summary>
		protected double NoopEnvelope;
		/// <summary>
		/// The matching divisor for row heights. GetUsing sets it from RowMultDisplay, and
		/// EndDelete, TryGetViewData and ProjectionsGet use it.
		/// </summary>
		protected double Viewport3D;
		/// <summary>
		/// Holds ExcelMetrics.FmlaMult for the workbook. Below 0.9, SetText and GetMetaInfo refuse
		/// any text spill, and CheckIsFrozen scales fixed heading widths by it.
		/// </summary>
		protected double CachedLength;
		
		/// <summary>
		/// Flags for printed items to suppress. FindConverter tests Headers and Footers,
		/// GetIndentation tests Hyperlynks and TestUnaryMinus tests Comments.
		/// </summary>
		protected THidePrintObjects HasPredicate = THidePrintObjects.None;
		/// <summary>
		/// Backing field of LastPoint. When true, TestNotGT paints the sheet background image
		/// before headers and cells.
		/// </summary>
		protected bool Fourth;
		/// <summary>
		/// Backing field of MaxSideLength. It is only forwarded unchanged to PerformCut,
		/// LeafDefArg, AddAnnotation and BaseDirTest.
		/// </summary>
		private bool InputDocument;
		
	


		/// <summary>
		/// Changes take effect on the next page painted, since FindConverter, GetIndentation and
		/// TestUnaryMinus read the flags each time.
		/// </summary>
		public THidePrintObjects Uptime
		{
			get {return HasPredicate;}
			set {HasPredicate = value;}
		}

		public bool LastPoint
		{
			get {return Fourth;}
			set {Fourth = value;}
		}

		public bool MaxSideLength
		{
			get {return InputDocument;}
			set {InputDocument = value;}
		}
	


		#region Methods




        /// <summary>
        /// Drawing target for all output. Work on it starts with RestoreAsync or DependencyFor and
        /// ends with Equality in a finally block, and ClearAsync opens labelled sections that
        /// FindValueIndex closes.
        /// </summary>
        protected SimpleProperty StatsLock;
        /// <summary>
        /// Subtracted, scaled by zoom, from the half pen width in AddBinding. A thin border at zoom
        /// 1 therefore yields 0.36 - 0.18 = 0.18 points.
        /// </summary>
        private const double TextBuffer = 0.18;
        /// <summary>
        /// Zoom factor, 1.0 for 100%. ExitAppDomain sets it for fit-to-page, LoadStopped and
        /// GetBlock set it from a given value, and Split2 resets it to 1 for a while. The width,
        /// height and font-size helpers multiply by it.
        /// </summary>
        protected double BlobNotFound = 1.0;

        /// <summary>
        /// Rectangle in hundredths of an inch that Negative compares against the page to raise the
        /// margins. Its positive Left and Top, converted to points, are also subtracted from the
        /// centring offsets and from the header and footer origin.
        /// </summary>
        protected TUIRectangle RootLocations;
        /// <summary>
        /// Whether gridlines are printed. The border walkers use it to decide whether a hair line
        /// is drawn where a cell has no border of its own.
        /// </summary>
        protected bool IgnoredField;
        /// <summary>
        /// Font cache that turns a TFlxFont and a zoom into a TUIFont through GetJson. IsEmpty
        /// creates or resets it, and GetIdentifier replaces it with the result of SetJMCStatus.
        /// </summary>
        protected ReduceProduct Lifted;

        /// <summary>
        /// Cache of cell formats read through CleanUp. GetUsing calls GetSlice on it, and painting
        /// wraps its work between ToNullableType and TestObject.
        /// </summary>
        protected NoWritersMatch CustomList;
        /// <summary>
        /// Gridline colour, light grey when the workbook colour is automatic. Each gridline segment
        /// starts with this colour.
        /// </summary>
        protected TUIColor DefaultMessage;

		/// <summary>
		/// True for right-to-left sheets. X positions are then measured from the right edge of the
		/// area, and AddToBookmarks mirrors coordinates around the area's centre.
		/// </summary>
		protected bool Nextpage;

		/// <summary>
		/// Index of the print range being processed. It selects the slot of detailBefore and
		/// customNormals that WithAnnotation, Aggregate and GetValidTypes read.
		/// </summary>
		private int LockObj;
		/// <summary>
		/// Column number stored at index 0 of TcpPortDescr.
		/// </summary>
		private int HTTOPRIGHT;
		/// <summary>
		/// Column widths in workbook units for columns from HTTOPRIGHT onward, filled by
		/// OpenViewStream so IsNull need not ask the workbook for each column. EvalException also
		/// uses its bounds to stop spilling.
		/// </summary>
		private int[] TcpPortDescr;
		/// <summary>
		/// One map per print range, from a cell key (TaskStrings.Cascade of row and column) to the
		/// merged range covering that cell. BindText builds it.
		/// </summary>
		private PopType[] detailBefore;
		/// <summary>
		/// One object lookup per print range, built by FindBlob in LoadStopped. When the array is
		/// null, GetValidTypes builds the list from every object instead.
		/// </summary>
		private BlobBehaviors[] customNormals;
		/// <summary>
		/// Margins in inches produced by Negative for the current page. FindConverter places the
		/// header and footer with its Header and Footer values.
		/// </summary>
		protected TXlsMargins TableCount;

		/// <summary>
		/// Cached width of the row-heading column in points, valid for the row number in
		/// OptionsRequest. OnDismissed clears it whenever the zoom may change.
		/// </summary>
		private double AssetReference;
		/// <summary>
		/// Row number whose digit count produced AssetReference; -1 after OnDismissed.
		/// </summary>
		private int OptionsRequest;
		/// <summary>
		/// Cached height of the column-heading row when it follows the default font; 0 means not
		/// yet computed.
		/// </summary>
		private double PersonsName;
		/// <summary>
		/// Passed unchanged to PerformCut for every cell's formatted text.
		/// </summary>
		private readonly EmittedLinkTo Preferred = new EmittedLinkTo(8);

        /// <summary>
        /// Gap between the two strokes of a double border at the current zoom: 0.72 points at 100%,
        /// 1.08 at 150%.
        /// </summary>
        private double ResponseUri
        {
            get { return EndCol * BlobNotFound; }
        }
	
		/// <summary>
		/// Spacing of double diagonal strokes at the current zoom: 1.44 points at 100%, 2.88 at
		/// 200%.
		/// </summary>
		private double RequestedScope
		{
			get{return StateText * BlobNotFound;}

		}
		
		/// <summary>
		/// Opens a labelled section on the drawing target for the three title areas of a page, and
		/// returns true when it did so MaybeBox closes it with FindValueIndex after painting.
		/// Normal cells (TheArguments) and any other value open nothing and return false.
		/// </summary>
		private bool AnyIsHiddenBy(ListBuilder MainWindow)
		{
			switch (MainWindow)
			{
				case ListBuilder.ScrollInfo:
					StatsLock.ClearAsync(InsideBehavior.Policy, "Header rows");
					return true;

				case ListBuilder.ThrowOnStop:
					StatsLock.ClearAsync(InsideBehavior.Button, "Header columns");
					return true;


				case ListBuilder.RequestToken:
					StatsLock.ClearAsync(InsideBehavior.Bitmask, "Header rows and columns");
					return true;

				case ListBuilder.TheArguments:
				default:
					return false;
			} 
		}

		/// <summary>
		/// Scans the tokens of the Print_Titles formula and records the rows and columns it repeats
		/// into QuotedName. Tokens whose ReadLocals(EventFilter) equals FavoriteColor are skipped,
		/// and so are ParentMenuAuto tokens. Any other token that is not an EnumeratorSeq, or whose
		/// CreateLines is true, ends the scan and keeps whatever was found so far.
		/// </summary>
		protected static void WithOverrides(EventBus CommandRunner, LocalVarSig QuotedName)
		{
			// TestMapDouble is called before the first Projected, and the loop ends when
			// AddTypeMembers returns true.
			CommandRunner.TestMapDouble();
			while (!CommandRunner.AddTypeMembers())
			{
				FileActions Cell = CommandRunner.Projected();
				if (FileActions.ReadLocals(Cell.EventFilter) != TryFinally.FavoriteColor && !(Cell is ParentMenuAuto))
				{
					EnumeratorSeq Range = Cell as EnumeratorSeq;
					if (Range != null && !Range.CreateLines())
					{
						// A reference whose row bounds are not the full 0..Max_Rows span is taken
						// as title rows. For example, row bounds 0 and 2 give NoMatch 1 and
						// FieldInits 3, because adding 1 turns the bounds into the numbering the
						// rest of the class uses.
						if (Range.Changes(0) != 0 || Range.TestSizeAndAll(0) != FlxConsts.Max_Rows)
						{
							QuotedName.NoMatch = Range.Changes(0) + 1;
							QuotedName.FieldInits = Range.TestSizeAndAll(0) + 1;
						}
						else if (Range.BuildCache(0) != 0 || Range.TestSetFields(0) != FlxConsts.Max_Columns)
						{
							// A reference spanning every row but not every column is taken as
							// title columns and fills BoxedTrue and ProperName. A reference
							// covering the whole sheet sets neither pair.
							QuotedName.BoxedTrue = Range.BuildCache(0) + 1;
							QuotedName.ProperName = Range.TestSetFields(0) + 1;
						}
					}
					else
					{
						// An unexpected token kind stops the scan rather than being skipped.
						return;
					}
				}
			}
		}
        /// <summary>
        /// Returns the title rows and columns of the active sheet's Print_Titles name, clipped so
        /// they never start above or left of the printed range and never end below or right of it.
        /// With no workbook or no such name, the LocalVarSig(2,1,2,1) default comes back unchanged.
        /// </summary>
        private LocalVarSig CustomMarshal1(TXlsCellRange IsBase)
        {
            if (UnsafeScope == null) return new LocalVarSig(2, 1, 2, 1);
            // IgnoreFormulaText is forced on while the name is evaluated and restored in the
            // finally block, so the caller's setting survives even when evaluation throws.
            bool ignoreFmlas = UnsafeScope.IgnoreFormulaText;
            try
            {
                SomeInt.IgnoreFormulaText = true;
                TXlsNamedRange NarfName = UnsafeScope.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, UnsafeScope.ActiveSheet);

                if (NarfName == null) return new LocalVarSig(2, 1, 2, 1);

                // NewSet turns the name's definition into the token stream that WithOverrides
                // walks.
                var QuotedName = NarfName.NewSet(SomeInt, 1);
                LocalVarSig Returns = new LocalVarSig(2, 1, 2, 1);
                WithOverrides(QuotedName, Returns);
                // Clamping example: title rows 1..3 printed with a range 5..40 become NoMatch 5
                // and FieldInits 3.
                if (Returns.NoMatch < IsBase.Top) Returns.NoMatch = IsBase.Top;
                if (Returns.FieldInits > IsBase.Bottom) Returns.FieldInits = IsBase.Bottom;
                if (Returns.BoxedTrue < IsBase.Left) Returns.BoxedTrue = IsBase.Left;
                if (Returns.ProperName > IsBase.Right) Returns.ProperName = IsBase.Right;

                return Returns;
            }
            finally
            {
                UnsafeScope.IgnoreFormulaText = ignoreFmlas;
            }
        }

        /// <summary>
        /// Converts a workbook colour to a drawing colour, with black for automatic colours.
        /// </summary>
        private TUIColor FromName(TExcelColor BirthdayDate)
        {
            return BirthdayDate.ToColor(SomeInt, Colors.Black);
        }

        /// <summary>
        /// Reads a cell's format through the CustomList cache. The two flags are forwarded as
        /// given, and the conditional drawing data (data bars, icon sets) comes back through the
        /// out parameter.
        /// </summary>
        private TFlxFormat ResolveTypeRef(int IsByRef, int IsUnpausing, bool HostName, bool EndDate, out TDrawingConditionalFormat SkipLockedRows)
        {
            return CustomList.CleanUp(UnsafeScope, IsByRef, IsUnpausing, HostName, EndDate, out SkipLockedRows);

        }

        /// <summary>
        /// Format lookup used by the border code: merged flag false, second flag true, conditional
        /// drawing data discarded.
        /// </summary>
        private TFlxFormat PrintInteger(int IsoDateLocal, int AsString)
        {
            TDrawingConditionalFormat ignored;
            return ResolveTypeRef(IsoDateLocal, AsString, false, true, out ignored);
        }





        //returns true if cell has a string (should be used with pre calculated values).
        private bool ErrorMsg(int Modulo, int Verify)
        {
            // Uses the value that accounts for center-across-selection runs. A cell that is not
            // the top-left of its merged or centred run yields null and so is not a string.
            object val = IsDefault(Modulo, Verify);
            switch (TExcelTypes.ObjectToCellType(val))
            {
                case TCellType.String:
                    return true;

                // Formulas follow their cached result, except when formula text is printed: then
                // formula cells never count as strings. A formula-typed value that is not a
                // TFormula falls through to false.
                case TCellType.Formula:
                    TFormula fmla = val as TFormula;
                    if (fmla != null)
                    {
                        if (ModifierNone) return false;
                        return TExcelTypes.ObjectToCellType(fmla.Result) == TCellType.String;
                    }
                    break;

                // Values of unknown type are treated like strings so they can spill too.
                case TCellType.Unknown:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tells whether a cell's text may spill into cells with higher column numbers. It needs
        /// FmlaMult of at least 0.9, MetadataHeaps false for the alignment on that side, a string
        /// value, and neither this cell nor the next column inside a merged range.
        /// </summary>
        private bool SetText(int NotLike, int SendQueueSize)
        {
            if (CachedLength < 0.9) return false;
            // MetadataHeaps is asked with right alignment on left-to-right sheets and left
            // alignment on right-to-left ones; a true answer blocks the spill.
            THFlxAlignment xAlign = Nextpage ? THFlxAlignment.left : THFlxAlignment.right;

            if (SomeInt.MetadataHeaps(NotLike, SendQueueSize, xAlign)) return false;
            if (!ErrorMsg(NotLike, SendQueueSize)) return false;

            // A merged cell, or a merged cell right after this one, never takes spilled text.
            if (WithAnnotation(NotLike, SendQueueSize)) return false;
            if (WithAnnotation(NotLike, SendQueueSize + 1)) return false;

            return true;
        }

        /// <summary>
        /// Mirror of SetText for spilling toward lower column numbers. The blocking alignment is
        /// swapped, and the merged check looks at the previous column instead of the next.
        /// </summary>
        private bool GetMetaInfo(int TitleCaps, int KeyToken)
        {
            if (CachedLength < 0.9) return false;
            THFlxAlignment xAlign = Nextpage ? THFlxAlignment.right : THFlxAlignment.left;

            if (SomeInt.MetadataHeaps(TitleCaps, KeyToken, xAlign)) return false;
            if (!ErrorMsg(TitleCaps, KeyToken)) return false;

            if (WithAnnotation(TitleCaps, KeyToken)) return false;
            if (WithAnnotation(TitleCaps, KeyToken - 1)) return false;

            return true;
        }

        /// <summary>
        /// Precomputes, for each format index, whether the format makes an otherwise empty cell
        /// visible: any fill pattern, any of the four borders, or a diagonal. IsElseIf and
        /// AutoFromLoMdHi read it through ExampleWithout, so this must run before them.
        /// </summary>
        private void TestBsonString()
        {
            hasBorders = new bool[UnsafeScope.FormatCount];
            for (int i = hasBorders.Length - 1; i >= 0; i--)
            {
                TFlxFormat fmt = UnsafeScope.GetFormat(i);
                hasBorders[i] = fmt.FillPattern.Pattern != TFlxPatternStyle.None
                    || fmt.Borders.Top.Style != TFlxBorderStyle.None
                    || fmt.Borders.Left.Style != TFlxBorderStyle.None
                    || fmt.Borders.Right.Style != TFlxBorderStyle.None
                    || fmt.Borders.Bottom.Style != TFlxBorderStyle.None
                    || fmt.Borders.DiagonalStyle != TFlxDiagonalBorder.None;
            }
        }
        /// <summary>
        /// Indexed by format number and rebuilt by TestBsonString each time the used range is
        /// measured.
        /// </summary>
        bool[] hasBorders;

        private bool ExampleWithout(int MinimumLength)
        {
            // Out-of-range indexes, including the -1 left when GetCellValueIndexed supplies no
            // format, count as not visible.
            if (MinimumLength < 0 || MinimumLength >= hasBorders.Length) return false;
            return hasBorders[MinimumLength];
        }

        /// <summary>
        /// Grows the row and column bounds so every merged range fits inside them. Values are only
        /// raised, so a bound passed in at Max_Rows or Max_Columns stays unchanged.
        /// </summary>
        private void ListAllAsync(ref int IsUserDefined, ref int Changed)
        {
            TCellMergedState mergedState = TCellMergedState.Init();
            while (true)
            {
                TXlsCellRange cr = UnsafeScope.CellMergedNext(ref mergedState);
                if (cr == null) break;

                if (Changed < cr.Right) Changed = cr.Right;
                if (IsUserDefined < cr.Bottom) IsUserDefined = cr.Bottom;
            }

        }

        /// <summary>
        /// Finds the rightmost column that holds a value or a visible format in any visible row.
        /// Rows are walked bottom to top and each row's stored cells right to left, cells in hidden
        /// columns are skipped, and the first qualifying cell that beats the current maximum ends
        /// that row's scan.
        /// </summary>
        private int IsElseIf()
        {
            int cols = 0;

            for (int i = UnsafeScope.RowCount; i > 0; i--)
            {
                // Rows with zero height are hidden and contribute nothing.
                if (UnsafeScope.GetRowHeight(i, true) == 0) continue;
                for (int j = UnsafeScope.ColCountInRow(i); j > 0; j--)
                {
                    int values = -1;
                    // values receives the cell's format index, so a blank cell with a fill or
                    // border still counts.
                    if (UnsafeScope.GetCellValueIndexed(i, j, ref values) != null || ExampleWithout(values))
                    {
                        int col = UnsafeScope.ColFromIndex(i, j);
                        if (UnsafeScope.GetColHidden(col)) continue;

                        if (col > cols)
                        {
                            cols = col;
                            break;
                        }
                    }
                }
            }


            return cols;
        }

        /// <summary>
        /// Collects the anchors that place a shape on the sheet. A shape with its own anchor adds
        /// it and stops; one without recurses into children 1..ChildrenCount.
        /// </summary>
        private static void SetupBase(List<TClientAnchor> BarValue, TShapeProperties ShowMinimized)
        {
            if (ShowMinimized.Anchor != null)
            {
                BarValue.Add(ShowMinimized.Anchor);
                return;
            }

            for (int i = 1; i <= ShowMinimized.ChildrenCount; i++) SetupBase(BarValue, ShowMinimized.Children(i));
        }


        /// <summary>
        /// Computes the last column to print; a chart sheet prints as one column. Otherwise it
        /// takes the rightmost used column and widens it for merged ranges. It then lays out the
        /// last column's text in each used row to see whether it spills further right, and finally
        /// widens for printable, visible, non-comment objects. Measurement runs at zoom 1, and the
        /// caller's zoom is restored in the finally block.
        /// </summary>
        private int Split2()
        {
            if (UnsafeScope.SheetType == TSheetType.Chart) return 1;

            // RestoreAsync starts the drawing-target session that the outer finally ends with
            // Equality; the measuring calls below run inside it.
            StatsLock.RestoreAsync();
            try
            {

                // Zoom is saved here and restored in the inner finally, so callers see no change
                // even though the layout below runs at 1.
                double zoom = BlobNotFound;
                try
                {
                    BlobNotFound = 1;
                    // Sets up the width cache and merge-map slot 0 with a one-row range across
                    // every column, so BeginResize and IsNull can read widths for the whole sheet.
                    GetUsing(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);

                    // Last column with non-zero width; spilling text is not followed past it.
                    int maxColCount = BeginResize();
                    // Rectangle taken from the drawing target and handed to ShouldBeNull as its
                    // second rectangle.
                    TUIRectangle OriginalAssets = StatsLock.Values6;

                    TestBsonString();
                    // Rightmost used visible column; 0 when the sheet has no such cell.
                    int cols = IsElseIf();

                    // Rows start at the maximum, so ListAllAsync only widens the column count; the
                    // row value is discarded.
                    int rows = FlxConsts.Max_Rows;
                    ListAllAsync(ref rows, ref cols);

                    // Rebuilds the merge map for rows 1..RowCount and one column past the current
                    // last column, so a merged range touching that column is seen by the spill
                    // test.
                    BindText(new TXlsCellRange(1, 1, UnsafeScope.RowCount, cols + 1), 0);

                    if (cols > 0)
                    {
                        double leftPos = 0, rightPos = 0, topPos = 0, bottomPos = 0;
                        // leftPos and rightPos bound the current last column in points at zoom 1.
                        // For example, with columns 1..3 of 48 points each and column 4 of 60
                        // points, leftPos is 144 and rightPos 204.
                        for (int i = 1; i < cols; i++)
                        {
                            leftPos += IsNull(i);
                        }
                        rightPos = leftPos + IsNull(cols);

                        int maxRow = UnsafeScope.RowCount;
                        if (maxRow > 0)
                        {
                            // bottomPos starts at the height of row 1. From then on, topPos and
                            // bottomPos advance one row at a time.
                            bottomPos = topPos + UnsafeScope.GetRowHeight(1, true) / Viewport3D;

                            // Collects keys of cells whose right gridline is dropped because text
                            // flows over them. A key for (row, cols) means text in that row
                            // reached past column cols.
                            DTOObject Behaviors = new DTOObject();
                            bool isFirstCell = false;

                            for (int i = 1; i <= maxRow; i++)
                            {
                                // Empty and hidden rows cannot produce spilling text.
                                if (UnsafeScope.IsEmptyRow(i)) continue;
                                if (UnsafeScope.GetRowHeight(i, true) == 0) continue;


                                do
                                {	//we use do twice to treat changes in font size when a string wraps.
                                    TUIRectangle Longitude = TUIRectangle.FromLTRB(leftPos, topPos, rightPos, bottomPos);


                                    // Lays out the cell at (row, cols) in measuring mode, with no
                                    // painting and merged cells not skipped. An empty cell
                                    // searches only leftwards for text that spills into it; a
                                    // non-empty cell records its own spill to the right.
                                    ShouldBeNull(cols,i,cols, i, Longitude, OriginalAssets, Behaviors, 
                                        false, false, ErrorPipeline.DataCrc, ListBuilder.TheArguments);
                                    // Assumes the row is finished unless the spill check below
                                    // moves the box.
                                    isFirstCell = true;

                                    //Many strings can overflow to adjacent cells
                                    if (cols < maxColCount && Behaviors.ContainsKey(TaskStrings.Cascade(i, cols)))
                                    {
                                        // Text crossed the right edge of the last column: the
                                        // layout box moves right and the do loop measures the row
                                        // again from the new column.
                                        leftPos = rightPos;
                                        double nextWidth = 0;
                                        // Advances cols past the spilled-over column and any
                                        // zero-width columns after it. It stops at the first
                                        // column with width, at maxColCount, or when no spill key
                                        // exists. Example: keys for columns 4 and 5, column 5
                                        // hidden and column 6 48 points wide move cols 4→5→6, and
                                        // rightPos grows by 48.
                                        for (; nextWidth == 0 && cols < maxColCount && Behaviors.ContainsKey(TaskStrings.Cascade(i, cols)); cols++, nextWidth = IsNull(cols))
                                        {
                                        }

                                        rightPos += nextWidth;
                                        isFirstCell = false;
                                    }


                                } while (!isFirstCell);

                                // Moves to the next row's band; the next row's height is added
                                // only while rows remain.
                                topPos = bottomPos;
                                if (i < maxRow) bottomPos += UnsafeScope.GetRowHeight(i + 1, true) / Viewport3D;

                            }
                        }
                    }

                    //Add space for objects
                    int objCount = UnsafeScope.ObjectCount;
                    // Objects can push the printed area past the last used cell. Only printable,
                    // visible shapes other than comments count, using the largest Col2 of any
                    // anchor in the shape or its children.
                    for (int i = 1; i <= objCount; i++)
                    {
                        TShapeProperties shProp = UnsafeScope.GetObjectProperties(i, false);
                        if (!shProp.Print || !shProp.Visible || shProp.ObjectType == TObjectType.Comment) continue;
                        List<TClientAnchor> Absolutes = new List<TClientAnchor>();
                        SetupBase(Absolutes, shProp);
                        foreach (TClientAnchor anchor in Absolutes)
                        {
                            if (anchor != null && anchor.Col2 > cols) cols = anchor.Col2;
                        }


                    }



                    return cols;
                }
                finally
                {
                    // Restores the caller's zoom even when measurement throws.
                    BlobNotFound = zoom;
                }
            }
            finally
            {
                // Ends the session started by RestoreAsync above.
                StatsLock.Equality();
            }

        }

        /// <summary>
        /// Walks down from Max_Columns + 1 to the last column whose width is not zero, returning 0
        /// if every column has zero width. The widths come from the cache GetUsing filled for the
        /// full row.
        /// </summary>
        private int BeginResize()
        {
            int maxColCount = FlxConsts.Max_Columns + 1;
            while (maxColCount > 0 && IsNull(maxColCount) == 0.0) maxColCount--;
            return maxColCount;

        }

        /// <summary>
        /// True when the row is visible and either its row format shows a fill or border, or some
        /// visible column holds a value or a visible format. OnValidate uses it to find the last
        /// printed row.
        /// </summary>
        private bool AutoFromLoMdHi(int OnFound)
        {
            if (UnsafeScope.GetRowHeight(OnFound, true) == 0) return false;
            if (ExampleWithout(UnsafeScope.GetRowFormat(OnFound))) return true;
            for (int j = UnsafeScope.ColCountInRow(OnFound); j > 0; j--)
            {
                int values = -1;
                if (UnsafeScope.GetCellValueIndexed(OnFound, j, ref values) != null || ExampleWithout(values))
                {
                    int col = UnsafeScope.ColFromIndex(OnFound, j);
                    if (UnsafeScope.GetColHidden(col)) continue;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Computes the last row to print; a chart sheet prints as one row. Otherwise it is the
        /// last row that passes AutoFromLoMdHi, widened for merged ranges and for the Row2 of
        /// printable, visible, non-comment objects. Unlike Split2 it measures no text.
        /// </summary>
        private int OnValidate()
        {
            if (UnsafeScope.SheetType == TSheetType.Chart) return 1;


            int rows = UnsafeScope.RowCount;
            // The visible-format table must exist before the downward scan with AutoFromLoMdHi
            // that follows.
            TestBsonString();
            while (rows > 0 && !AutoFromLoMdHi(rows)) rows--;

            // Columns start at the maximum, so ListAllAsync only widens the row count; the column
            // value is discarded.
            int columns = FlxConsts.Max_Columns;
            ListAllAsync(ref rows, ref columns);

            //Add space for objects
            int objCount = UnsafeScope.ObjectCount;
            for (int i = 1; i <= objCount; i++)
            {
                TShapeProperties shProp = UnsafeScope.GetObjectProperties(i, false);
                if (!shProp.Print || !shProp.Visible || shProp.ObjectType == TObjectType.Comment) continue;
                List<TClientAnchor> Absolutes = new List<TClientAnchor>();
                SetupBase(Absolutes, shProp);
                foreach (TClientAnchor anchor in Absolutes)
                {
                    if (anchor != null && anchor.Row2 > rows) rows = anchor.Row2;
                }
            }							


            return rows;
        }

        /// <summary>
        /// Cell value with center-across-selection runs taken into account; see GuessType.
        /// </summary>
        private object IsDefault(int OptionIndex, int Company) { return GuessType(OptionIndex, Company, true); }

        /// <summary>
        /// Returns the value to print for a cell, or null when the cell is not the first cell of
        /// its merged or centred run. Cells in hidden rows or columns also give null unless they
        /// start a merged range, so a merged area keeps its text when its first row or column is
        /// hidden.
        /// </summary>
        private object GuessType(int SmtpServer, int CodeValue1, bool ImportPaths)
        {
            bool DataTokens;
            TXlsCellRange cr = Aggregate(SmtpServer, CodeValue1, ImportPaths, out DataTokens);
            // Every other cell of a merged range reads as empty, so the painters skip it and draw
            // the text once from the top-left.
            if (SmtpServer != cr.Top || CodeValue1 != cr.Left) return null;

            if (UnsafeScope.GetColHidden(CodeValue1) || UnsafeScope.GetRowHeight(SmtpServer, true) == 0) 
			{
				if (!DataTokens) return null; //We only use the cell value in this case if it is a merged cell start.
			}
			
            return UnsafeScope.GetCellValue(SmtpServer, CodeValue1);
        }

        /// <summary>
        /// Emptiness test that follows center-across-selection runs.
        /// </summary>
        private bool GetDiagnostics(int DataForSpan, int Attendee) { return GetConfigFile(DataForSpan, Attendee, true); }
		
        /// <summary>
        /// True when the cell shows nothing: no value, a covered cell of a merged range, or an
        /// empty string or rich string. Positions outside 1..Max+1 report false, so spill loops
        /// stop at the sheet edge instead of treating it as empty.
        /// </summary>
        private bool GetConfigFile(int RotationX, int DownloadPath, bool HandlerFactory)
        {
            if (RotationX <= 0 || DownloadPath <= 0 || RotationX > FlxConsts.Max_Rows + 1 || DownloadPath > FlxConsts.Max_Columns + 1) return false;
            object val = GuessType(RotationX, DownloadPath, HandlerFactory);
            return (val == null) || ((val is string || val is TRichString ) && val.ToString().Length == 0);
        }

        /// <summary>
        /// Whether a center-across-selection run may extend over this cell. Hidden rows and columns
        /// always allow it; otherwise the cell must itself be aligned center-across-selection.
        /// </summary>
        private bool AddRequired(int ManagedType, int SchedulerName)
        {
            if (UnsafeScope.GetRowHeight(ManagedType, true) <= 0 || UnsafeScope.GetColWidth(SchedulerName, true) <= 0) return true; //hidden cells can't overflow this cell.
            return SomeInt.ErrorInImport(ManagedType, SchedulerName) == THFlxAlignment.center_across_selection;
        }

        /// <summary>
        /// Merged or centred range of a cell, with the centre extension enabled.
        /// </summary>
        private TXlsCellRange RemoveKey(int InExpression, int IListProperty, out bool Prefixes)
        {
            return Aggregate(InExpression, IListProperty, true, out Prefixes);
        }

        #region Vars
        /// <summary>
        /// True when the cell belongs to a merged range in the current print range's map. BindText
        /// must already have filled slot LockObj.
        /// </summary>
        public bool WithAnnotation(int TimedOut, int AddAnnotations)
        {
            return detailBefore[LockObj].ContainsKey(TaskStrings.Cascade(TimedOut, AddAnnotations));
        }




        /// <summary>
        /// Returns a new range object for the merged range covering the cell, or a one-cell range,
        /// and reports in DataTokens whether the cell is merged. With Headliner set and the cell
        /// aligned center-across-selection, the range grows right over empty cells that AddRequired
        /// accepts. Growth stops once Right passes the last stored cell of the row.
        /// </summary>
        public TXlsCellRange Aggregate(int LookupIndex, int DatabasePath, bool Headliner, out bool DataTokens)
        {
            TXlsCellRange cr = null;
            DataTokens = false;
            // Row 0 and column 0 are heading positions and are never merged.
            if (LookupIndex == 0 || DatabasePath == 0) return new TXlsCellRange(LookupIndex, DatabasePath, LookupIndex, DatabasePath);


            DataTokens = detailBefore[LockObj].TryGetValue(TaskStrings.Cascade(LookupIndex, DatabasePath), out cr);
            if (!DataTokens)
            {
                cr = new TXlsCellRange(LookupIndex, DatabasePath, LookupIndex, DatabasePath);
            }
            else
            {
                // Cloned so callers can change Right or other bounds without altering the shared
                // merge map.
                cr = (TXlsCellRange)cr.Clone();
            }

            // Example: A5 centred across selection, B5 and C5 empty and centred, D5 holding a
            // value as the row's last stored cell. Right grows 1→2→3 and stops at D5, so the text
            // is centred over A5:C5.
            if (Headliner && SomeInt.ErrorInImport(LookupIndex, DatabasePath) == THFlxAlignment.center_across_selection)
            {

                int HasPasswordCol;
                int lastColInRow = UnsafeScope.ColCountInRow(LookupIndex);
                if (lastColInRow > 0)
                {
                    HasPasswordCol = UnsafeScope.ColFromIndex(LookupIndex, lastColInRow);
                }
                else
                {
                    HasPasswordCol = 0;
                }



                // A row with no stored cells (HasPasswordCol 0) is never widened, since Right is
                // at least 1.
                while (cr.Right <= HasPasswordCol && GetConfigFile(LookupIndex, cr.Right + 1, false) && AddRequired(LookupIndex, cr.Right + 1))
                {
                    cr.Right++;
                }

            }

            return cr;
        }




        /// <summary>
        /// Height in points of the column-heading row. A positive HeadingRowHeight is used as given
        /// and 0 falls back to 250 units; both are converted by Viewport3D and zoom. A negative
        /// value means the default font's height at the current zoom, cached in PersonsName until
        /// OnDismissed.
        /// </summary>
        protected double ProjectionsGet()
        {
            double result = 25 * 10;
            if (SomeInt.HeadingRowHeight > 0) result = SomeInt.HeadingRowHeight;
            if (SomeInt.HeadingRowHeight < 0)
            {
                if (PersonsName > 0) return PersonsName;

                TFlxFont NormalFont = UnsafeScope.GetDefaultFontNormalStyle;
                // GetJson is given the zoom, so the measured height already includes it.
                TUIFont UIFont = Lifted.GetJson(NormalFont, BlobNotFound);

                PersonsName = UIFont.GetHeight(72); //Get height in points, not pixels, so '*zoom' is not there.
                return PersonsName;
            }

            return result / Viewport3D * BlobNotFound;
        }

        /// <summary>
        /// Row height in points at the current zoom. Callers treat a zero height as a hidden row.
        /// </summary>
        protected double EndDelete(int Stacktrace) { return UnsafeScope.GetRowHeight(Stacktrace, true) / Viewport3D * BlobNotFound; }

        /// <summary>
        /// Signed vertical distance in points from the top of row SystemCore to the top of row
        /// XrdsAutoAnswer at the current zoom. Rows in between are added going down and subtracted
        /// going up, and only one loop runs. Example: rows 3 and 4 of 15 and 20 give
        /// TryGetViewData(3,5) = 35 and TryGetViewData(5,3) = -35.
        /// </summary>
        protected double TryGetViewData(int SystemCore, int XrdsAutoAnswer)
        {
            double pos = 0;
            for (int i = SystemCore; i < XrdsAutoAnswer; i++)
            {
                pos += UnsafeScope.GetRowHeight(i, true) / Viewport3D * BlobNotFound;
            }
            for (int i = SystemCore - 1; i >= XrdsAutoAnswer; i--)
            {
                pos -= UnsafeScope.GetRowHeight(i, true) / Viewport3D * BlobNotFound;
            }

            return pos;
        }

        /// <summary>
        /// Fills merge-map slot YadisLocation for an area. Each merged range is clipped to the
        /// area, and each cell of the clipped part is keyed to the whole unclipped range, so a
        /// merged cell starting outside the area is still recognised. The slot is replaced, not
        /// merged with an earlier map.
        /// </summary>
        protected void BindText(TXlsCellRange SendCalls, int YadisLocation)
        {
            detailBefore[YadisLocation] = new PopType();
            TCellMergedState mergedState = TCellMergedState.Init();
            while (true)
            {
                TXlsCellRange cr = UnsafeScope.CellMergedNext(ref mergedState);
                if (cr == null) break;

                int lastRow = Math.Min(cr.Bottom, SendCalls.Bottom);
                int lastCol = Math.Min(cr.Right, SendCalls.Right);
                int firstCol = Math.Max(cr.Left, SendCalls.Left);
                int firstRow = Math.Max(cr.Top, SendCalls.Top);

                for (int i = firstCol; i <= lastCol; i++)
                {
                    for (int j = firstRow; j <= lastRow; j++)
                    {
                        detailBefore[YadisLocation][TaskStrings.Cascade(j, i)] = cr;
                    }
                }
            }

        }

        /// <summary>
        /// Widens the column-width cache so it covers the range's columns. When a refill is needed,
        /// the new span is the union of the old span and the range, and all widths are read again
        /// from the workbook. Example: a cache for columns 3..7 and a range 1..10 give HTTOPRIGHT 1
        /// and a 10-entry array.
        /// </summary>
        protected void OpenViewStream(TXlsCellRange StartPoint)
        {
            int[] resp = TcpPortDescr;
            int firstCol = HTTOPRIGHT;

            if (StartPoint.Left < HTTOPRIGHT || StartPoint.Right > HTTOPRIGHT + TcpPortDescr.Length)
            {
                HTTOPRIGHT = Math.Min(firstCol, StartPoint.Left);
                int lastCol = Math.Max(StartPoint.Right, firstCol + resp.Length);
                TcpPortDescr = new int[lastCol - HTTOPRIGHT + 1];

                for (int j = HTTOPRIGHT; j < HTTOPRIGHT + TcpPortDescr.Length; j++)
                {
                    TcpPortDescr[j - HTTOPRIGHT] = UnsafeScope.GetColWidth(j, true);
                }
            }
        }

        /// <summary>
        /// Builds the object lookup for print range XrdsUrl from the first page's row and column
        /// counts and the range, then has it load from the workbook.
        /// </summary>
        private void FindBlob(int XrdsUrl, TXlsCellRange PreviousTool, int HasVariables, int TheProperty)
        {
            customNormals[XrdsUrl] = new BlobBehaviors(HasVariables, TheProperty, PreviousTool);
            customNormals[XrdsUrl].ListViews(SomeInt);
        }

        protected double CheckIsFrozen(int Values2)
        {
            double result = 92 * 10;
            if (SomeInt.HeadingColWidth > 0) result = SomeInt.HeadingColWidth;
            if (SomeInt.HeadingColWidth < 0)
            {
                TFlxFont NormalFont = UnsafeScope.GetDefaultFontNormalStyle;
                TUIFont UIFont = Lifted.GetJson(NormalFont, BlobNotFound);

                if (AssetReference > 0 && OptionsRequest == Values2) return AssetReference;
                AssetReference = UIFont.GetWidth(new string(GetIdString(UIFont), BlobSeekTest(Values2) + 1), 72, TFlxReadingOrder.LeftToRight);
                OptionsRequest = Values2;


                return AssetReference;
            }

            return result / NoopEnvelope * BlobNotFound * CachedLength;
        }

        private char GetIdString(TUIFont BuiltinType)
        {
            char ResultType = '0';
            double maxwidth = 0.0;
            for (char i = '0'; i <= '9'; i++)
            {
                double width = BuiltinType.GetWidth(i.ToString(), 72, TFlxReadingOrder.LeftToRight);
                if (width > maxwidth)
                {
                    ResultType = i;
                    maxwidth = width;
                }
            }
            return ResultType;
        }
        
        private int BlobSeekTest(int LoggingRules) { return LoggingRules.ToString().Length; }

        protected double IsNull(int DisabledMode)
        {
            if (DisabledMode >= HTTOPRIGHT && DisabledMode - HTTOPRIGHT < TcpPortDescr.Length)
                return TcpPortDescr[DisabledMode - HTTOPRIGHT] / NoopEnvelope * BlobNotFound;

            return UnsafeScope.GetColWidth(DisabledMode, true) / NoopEnvelope * BlobNotFound;
        }

        protected double ProcessAlpha(int IncludeDeleted, int PreComments)
        {
            double pos = 0;

            for (int i = IncludeDeleted; i < PreComments; i++)
            {
                pos += IsNull(i);
            }
            for (int i = IncludeDeleted - 1; i >= PreComments; i--)
            {
                pos -= IsNull(i);
            }

            return pos;
        }

        private TUIRectangle MatchMembers(int WorkersHandler, int HeaderView, ref TUIRectangle RawValues, ref TXlsCellRange PushedToken)
        {
            if (Nextpage)
            {
                double cw = IsNull(HeaderView);
                return new TUIRectangle(RawValues.Right - ProcessAlpha(PushedToken.Left, HeaderView) - cw, RawValues.Top + TryGetViewData(PushedToken.Top, WorkersHandler), cw, EndDelete(WorkersHandler));
            }
            return new TUIRectangle(RawValues.Left + ProcessAlpha(PushedToken.Left, HeaderView), RawValues.Top + TryGetViewData(PushedToken.Top, WorkersHandler), IsNull(HeaderView), EndDelete(WorkersHandler));
        }

        
        public TUIRectangle TestAsInt64(TXlsCellRange Hidden, TUIRectangle CaseSensitive, TClientAnchor MaxJsonLength)
        {
            if (Nextpage)
                return TUIRectangle.FromLTRB(
                    CaseSensitive.Right - (ProcessAlpha(Hidden.Left, MaxJsonLength.Col2) + MaxJsonLength.Dx2 * IsNull(MaxJsonLength.Col2) / 1024.0),
                    CaseSensitive.Top + TryGetViewData(Hidden.Top, MaxJsonLength.Row1) + MaxJsonLength.Dy1 * EndDelete(MaxJsonLength.Row1) / 255,
                    CaseSensitive.Right - (ProcessAlpha(Hidden.Left, MaxJsonLength.Col1) + MaxJsonLength.Dx1 * IsNull(MaxJsonLength.Col1) / 1024.0),
                    CaseSensitive.Top + TryGetViewData(Hidden.Top, MaxJsonLength.Row2) + MaxJsonLength.Dy2 * EndDelete(MaxJsonLength.Row2) / 255);
            return TUIRectangle.FromLTRB(
                CaseSensitive.Left + ProcessAlpha(Hidden.Left, MaxJsonLength.Col1) + MaxJsonLength.Dx1 * IsNull(MaxJsonLength.Col1) / 1024.0,
                CaseSensitive.Top + TryGetViewData(Hidden.Top, MaxJsonLength.Row1) + MaxJsonLength.Dy1 * EndDelete(MaxJsonLength.Row1) / 255,
                CaseSensitive.Left + ProcessAlpha(Hidden.Left, MaxJsonLength.Col2) + MaxJsonLength.Dx2 * IsNull(MaxJsonLength.Col2) / 1024.0,
                CaseSensitive.Top + TryGetViewData(Hidden.Top, MaxJsonLength.Row2) + MaxJsonLength.Dy2 * EndDelete(MaxJsonLength.Row2) / 255);
        }

        internal static double ReadType(int MinSize, out bool RecentData, bool EffectiveName)
        {
            RecentData = (MinSize == 255);
            double compensate = EffectiveName && MinSize != 90 && MinSize != 180 ? -1: 1;

			if (MinSize < 0) return 0;
            if (MinSize <= 90) return compensate * MinSize;
            if (MinSize <= 180) return compensate * (90 - MinSize);
            return 0;
        }

        private TRichString InitCollection(int Exceptions)
        {
            return new TRichString(
                SomeInt.OptionsR1C1 ? Exceptions.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(Exceptions),
                new TRTFRun[0], UnsafeScope);
        }

        private TRichString PersistChanges(int AInteger)
        {
            return new TRichString(AInteger.ToString(CultureInfo.CurrentCulture), new TRTFRun[0], UnsafeScope);
        }

        private TUISize IsUnicode(TUIFont PostalCode, Purchase DateFormat, out double Valuefff) { return ExecutionState.MergeLiterals(StatsLock, Lifted, BlobNotFound, PostalCode, DateFormat, out Valuefff); }
        #endregion

        private void ShouldBeNull(int MessageVersion, int ReorderEvents, int FalseStatement, int ReturnTo, TUIRectangle IsEmbeded, TUIRectangle IsDeleted, DTOObject DatabaseReset, 
            bool ContentMd5, bool FoundAsset, ErrorPipeline ColumnNumber, ListBuilder ItemId)
        {
            double margin = Expanded * SomeInt.CellMarginFactor * BlobNotFound / 100;

            bool Decompose = false;
            bool ProductLineChart = false;
            bool Stats = false;

            THFlxAlignment DialectHorizAlign = THFlxAlignment.general;
            TVFlxAlignment DialectVertAlign = TVFlxAlignment.bottom;
            double Collapsing = 0;
            bool packDecomp = false;
            bool packCollapse = false;

            double InitFields = 0;
            TUIColor userOpts = Colors.Black;
            TFlxFont IsCustom = UnsafeScope.GetDefaultFont;

            OwinConstants DomainName = new OwinConstants(TFlxFontStyles.None);
            TabGlyphRun EnumRead = TabGlyphRun.FileIsDirty;

            ArrayBuilder FindWord2 = ArrayBuilder.Locker;

            double indent = 0.0;
            double imagew = 0.0;

            bool hasIconAndText = false;
            TRichString result = new TRichString();
            TFlxReadingOrder Requester = TFlxReadingOrder.Context;
            if (UnsafeScope == null) return;
            TAdaptativeFormats GetRelative = null;
            bool ComObjectActivationState = false;

            TUIRectangle onlyCell;
            if (ReorderEvents > 0 && MessageVersion > 0) //Handle Merge.
            {
                TXlsCellRange cr = RemoveKey(ReorderEvents, MessageVersion, out ComObjectActivationState);
                if (ComObjectActivationState && FoundAsset) return;

                if (!ComObjectActivationState)
                {
                    if (cr.Right > MessageVersion && DatabaseReset != null)
                        for (int i = MessageVersion; i < cr.Right; i++)
                        {
                            DatabaseReset[TaskStrings.Cascade(ReorderEvents, i)] = null;
                        }
                }


                if (Nextpage)
                {
                    if (cr.Left != cr.Right) IsEmbeded.Width = ProcessAlpha(cr.Left, cr.Right + 1);
                    if (MessageVersion < cr.Right) IsEmbeded.X -= ProcessAlpha(MessageVersion + 1, cr.Right + 1);
                }
                else
                {
                    if (MessageVersion > cr.Left) IsEmbeded.X -= ProcessAlpha(cr.Left, MessageVersion);
                    if (cr.Left != cr.Right) IsEmbeded.Width = ProcessAlpha(cr.Left, cr.Right + 1);
                }

                if (ReorderEvents > cr.Top) IsEmbeded.Y -= TryGetViewData(cr.Top, ReorderEvents);
                if (cr.Top != cr.Bottom) IsEmbeded.Height = TryGetViewData(cr.Top, cr.Bottom + 1);

                if (MessageVersion > cr.Left || ReorderEvents > cr.Top)
                {
                    ShouldBeNull(cr.Left, cr.Top, FalseStatement, ReturnTo, IsEmbeded, IsDeleted, DatabaseReset, ContentMd5, FoundAsset, ColumnNumber, ItemId);
                    return;
                }

                object val = IsDefault(ReorderEvents, MessageVersion);

                TFormula fmla = val as TFormula;
                if (fmla != null)
                {
                    if (ModifierNone) val = fmla.Text;
                    else val = fmla.Result;
                }

                TDrawingConditionalFormat Attribute2;
                TFlxFormat fmt2 = ResolveTypeRef(ReorderEvents, MessageVersion, ComObjectActivationState, ContentMd5, out Attribute2);
                Requester = fmt2.ReadingOrder;

                IsInternalCall(val, fmt2, ref Stats, ref InitFields, ref EnumRead);

                Decompose = fmt2.WillWrap; 
                if (!Stats && Decompose && !fmt2.Format.Contains("\n")) Decompose = false;

                userOpts = fmt2.Font.Color.ToColor(SomeInt, Colors.Black);
                IsCustom = (TFlxFont)fmt2.Font.Clone();

                if (ContentMd5)
                {
                    //Get Data for data bars, icon sets, etc.
                    GetBodyBytes(SomeInt, fmt2, Attribute2, IsCustom, IsEmbeded, margin, out imagew, out hasIconAndText);
                }


                DomainName = new OwinConstants(fmt2.Font.Style);
                Collapsing = ReadType(fmt2.Rotation, out packCollapse, Nextpage);
                packDecomp = fmt2.ShrinkToFit && !fmt2.WillWrap;

                DialectHorizAlign = fmt2.HAlignment;
                InferredType(DialectHorizAlign, ref EnumRead, out ProductLineChart);
                DialectVertAlign = fmt2.VAlignment;
                BuildScript(DialectVertAlign, Collapsing, ref FindWord2);

                bool hasDate, hasTime;
                result = TFlxNumberFormat.FormatValue(val, fmt2.Format, ref userOpts, UnsafeScope, out hasDate, out hasTime, out GetRelative);
                if (GetRelative != null && !GetRelative.IsEmpty)
                    result = new TRichString(GetRelative.ApplySeparators(result.ToString()));

                result = OperationBase.PerformCut(result, MaxSideLength, fmt2.ReadingOrder, Preferred);

                if (fmt2.Indent != 0)
                {
                    indent = fmt2.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(SomeInt) * 0.743;
                }
            }


            #region Additional Formatting
            if (MessageVersion == 0 && ReorderEvents > 0 & !SomeInt.GetAutoRowHeight(ReorderEvents))
            {
                IsCustom.Style |= TFlxFontStyles.Bold;
                userOpts = Colors.Navy;
            }

            if (MessageVersion == 0 || ReorderEvents == 0)
            {
                EnumRead = TabGlyphRun.Metadata;
                if (ReorderEvents == 0)
                {
                    if (MessageVersion != 0) result = InitCollection(MessageVersion);
                }
                else
                {
                    result = PersistChanges(ReorderEvents);
                }
            }
            #endregion

            #region Headings
            int prevInVis;
            if (GetDiagnostics(ReorderEvents, MessageVersion))
            {
                if (ColumnNumber != ErrorPipeline.ResizeCursorH)
                {
                    //Left heading
                    prevInVis = UnsafeScope.ColToIndex(ReorderEvents, MessageVersion) - 1;
                    for (; prevInVis > 0 && GetDiagnostics(ReorderEvents, UnsafeScope.ColFromIndex(ReorderEvents, prevInVis)); prevInVis--) { }
                    if (prevInVis > 0)
                    {
                        int prevCell = UnsafeScope.ColFromIndex(ReorderEvents, prevInVis);
                        if (SetText(ReorderEvents, prevCell))
                        {
                            double newLeft, newRight;
                            SameSign(MessageVersion, ref IsEmbeded, prevCell, out newLeft, out newRight);

                            ShouldBeNull(prevCell, ReorderEvents, FalseStatement, ReturnTo,
                                TUIRectangle.FromLTRB(newLeft, IsEmbeded.Top, newRight, IsEmbeded.Bottom), IsDeleted, DatabaseReset, ContentMd5, FoundAsset, ColumnNumber, ItemId);
                        }
                    }
                }

                // Right heading

                if (ColumnNumber != ErrorPipeline.DataCrc)
                {

                    prevInVis = UnsafeScope.ColToIndex(ReorderEvents, MessageVersion);
                    for (; prevInVis > 0 && prevInVis <= UnsafeScope.ColCountInRow(ReorderEvents) && GetDiagnostics(ReorderEvents, UnsafeScope.ColFromIndex(ReorderEvents, prevInVis)); prevInVis++) { }

                    if (prevInVis > 0 && prevInVis <= UnsafeScope.ColCountInRow(ReorderEvents))
                    {
                        int prevCell = UnsafeScope.ColFromIndex(ReorderEvents, prevInVis);
                        if (GetMetaInfo(ReorderEvents, prevCell))
                        {
                            double newLeft, newRight;
                            SameSign(MessageVersion, ref IsEmbeded, prevCell, out newLeft, out newRight);

                            ShouldBeNull(prevCell, ReorderEvents, FalseStatement, ReturnTo,
                                TUIRectangle.FromLTRB(newLeft, IsEmbeded.Top, newRight, IsEmbeded.Bottom), IsDeleted, DatabaseReset, ContentMd5, FoundAsset, ColumnNumber, ItemId);
                        }
                    }

                }
                return;
            }
            #endregion


            
            onlyCell = (imagew > 0) ? new TUIRectangle(IsEmbeded.Left + imagew, IsEmbeded.Top, IsEmbeded.Width - imagew, IsEmbeded.Height) : IsEmbeded;

            if (ContentMd5 && ItemId == ListBuilder.TheArguments) StatsLock.CanParse(ReturnTo, FalseStatement);

            if (!hasIconAndText)
            {
                Purchase drawing = new Purchase(result, Requester);
                AddAnnotation(UnsafeScope, StatsLock, Lifted, BlobNotFound, MaxSideLength, this,
                    MessageVersion, ReorderEvents, ref onlyCell,
                    ref IsDeleted, DatabaseReset, ContentMd5, FoundAsset, margin,
                    Decompose, ProductLineChart, DialectHorizAlign, DialectVertAlign, Collapsing, packCollapse, IsCustom, ref userOpts,
                    ref DomainName, ref EnumRead, FindWord2, indent, drawing, ComObjectActivationState,
                    Stats, InitFields, GetRelative,
                    packDecomp, Nextpage);
            }
            if (ContentMd5 && ItemId == ListBuilder.TheArguments) StatsLock.FindValueIndex();
        }
        private void SameSign(int DefaultOffset, ref TUIRectangle IsCustom, int SourceBarValue, out double NextInChain, out double CompiledType)
        {
            if (Nextpage)
            {
                NextInChain = IsCustom.Right - ProcessAlpha(DefaultOffset, SourceBarValue + 1);
                CompiledType = IsCustom.Right - ProcessAlpha(DefaultOffset, SourceBarValue);
                return;
            }
            NextInChain = IsCustom.Left + ProcessAlpha(DefaultOffset, SourceBarValue);
            CompiledType = IsCustom.Left + ProcessAlpha(DefaultOffset, SourceBarValue + 1);
        }

        private double AddToBookmarks(double NameFullPath, double NumberOfFiles)
        {
            if (!Nextpage)
            {
                return NameFullPath;
            }

            return NumberOfFiles - NameFullPath;

        }


        /// <summary>
        /// Gets ImageW and HasDataImage for Data Bars, and ImageW and secLeft for Icon sets.
        /// </summary>
        private void GetBodyBytes(ExcelFile LastKey, TFlxFormat ColumnType, TDrawingConditionalFormat InnerScheduler, TFlxFont Issuer, TUIRectangle DatabaseSchema, 
			double ShowBaseTypes, out double SourceProjects, out bool WebRootUrl)
        {
			SourceProjects = 0;
            WebRootUrl = false;
            if (InnerScheduler == null) return;

            //Data Bars
            if (InnerScheduler.DataBar.HasDataBar)
            {
                if (!WebRootUrl) WebRootUrl = InnerScheduler.DataBar.HideValues;
				Supports(InnerScheduler, DatabaseSchema);
			}

            //IconSets
            if (InnerScheduler.IconSet.HasIcon && ColumnType.Rotation == 0)
            {
                if (!WebRootUrl) WebRootUrl = InnerScheduler.IconSet.HideValues;
                RemoveAt(ColumnType, InnerScheduler, Issuer, DatabaseSchema, out SourceProjects);
            }
        }


        private void Supports(TDrawingConditionalFormat HistorySize, TUIRectangle EventDate)
        {
            double border = 1;
            TUIRectangle rect = HistorySize.DataBar.Rectangle;
            double w = (EventDate.Width - border * 2) * rect.Width;
            if (w < 0) return;
            if (HistorySize.DataBar.AxisColor.IsEmpty && w == 0) return;
            double h = (EventDate.Height - border * 2) * rect.Height;
            if (h <= 0) return;

            TUIRectangle inner = new TUIRectangle(
                EventDate.Left + border + (EventDate.Width - border * 2) * rect.Left,
                EventDate.Top + border + (EventDate.Height - border * 2) * rect.Top,
                w, h);

            StatsLock.PeekTriggers(EventDate);

            if (w > 0)
            {
                using (TUIPen pen = AddEvents(HistorySize.DataBar.BorderColor))
                using (TUIBrush brush = AddTypeLib(inner, HistorySize.DataBar.FillColor, HistorySize.DataBar.IsGradient, HistorySize.DataBar.IsRightToLeft))
                {
                    StatsLock.AsCombination(pen, brush, inner.Left, inner.Top, inner.Width, inner.Height);
                }
            }

            if (!HistorySize.DataBar.AxisColor.IsEmpty)
            {
                using (TUIPen pen = TUIPen.Create(HistorySize.DataBar.AxisColor, 0.8)) //this is in points!!
                {
                    pen.DashStyle = TUIDashStyle.Dash;
                    double left = HistorySize.DataBar.IsRightToLeft ? HistorySize.DataBar.Rectangle.Right : HistorySize.DataBar.Rectangle.Left;
                    double axisPos = EventDate.Left + border + (EventDate.Width - border * 2) * left;
                    StatsLock.ResolveIn(pen, axisPos, EventDate.Top, axisPos, EventDate.Bottom);
                }
            }
        }

        private TUIPen AddEvents(TUIColor OnDeserialized)
        {
            if (OnDeserialized.IsEmpty) return null;
            var result = TUIPen.Create(OnDeserialized, 0.5); //this is in points!!
            return result;
        }

        private TUIBrush AddTypeLib(TUIRectangle Schema, TUIColor Called, bool GitCommitId, bool InvalidScheme)
        {
            if (Called.IsEmpty) return null;

            if (GitCommitId)
            {
                TUIColor white = TUIColor.FromArgb(255, 255, 255);

                if (InvalidScheme)
                    return TUILinearGradientBrush.Create(Schema, white, Called, 0, false);
                else
                    return TUILinearGradientBrush.Create(Schema, Called, white, 0, false);
            }

            return TUISolidBrush.Create(Called);
        }


        private void RemoveAt(TFlxFormat ObjectId, TDrawingConditionalFormat TimeDefault, TFlxFont CorAppDomain2, TUIRectangle Tracks, out double RequestTraces)
        {
            TUIFont font = Lifted.GetJson(CorAppDomain2, BlobNotFound);
            double border = 1.5; //Points.
            double sz = StatsLock.StartService(Purchase.WwwForm, font, null).Height - 2 * border;

            double top = Tracks.Top + border;
            double left = Tracks.Left + border;
            switch (ObjectId.VAlignment)
            {
                case TVFlxAlignment.center:
                    top = (Tracks.Top + Tracks.Bottom - sz) / 2;
                    break;

                case TVFlxAlignment.bottom:
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    top = Tracks.Bottom - sz - border;
                    break;
            }

            StatsLock.PeekTriggers(Tracks);
            new PintaCanvas(StatsLock).GetQualifier(new TUIRectangle(left, top, sz, sz), TimeDefault.IconSet.Icon.IconSet, TimeDefault.IconSet.Icon.IconNumber);
            RequestTraces = sz + 2 * border;

        }


        


        public static void IsInternalCall(object Business, TFlxFormat JobType, ref bool Flags64, ref double ImageLinks, ref TabGlyphRun Following)
        {
            switch (TExcelTypes.ObjectToCellType(Business))
            {
                case TCellType.Number:
                    if (JobType.Format == null || JobType.Format.Length == 0 || JobType.Format == "@" || String.Equals(JobType.Format, "general", StringComparison.OrdinalIgnoreCase))
                        ImageLinks = Convert.ToDouble(Business, CultureInfo.CurrentCulture);

                    Following = TabGlyphRun.SEButton;

                    break;

                case TCellType.String:
                case TCellType.Unknown:
                    string str = (string)(Business as TRichString);
                    if (str == null) str = Business as string;
                    if (str != null && Purchase.AsReadOnly(str, true)) Following = TabGlyphRun.SEButton;
                    else Following = TabGlyphRun.FileIsDirty;
                    Flags64 = true;
                    break;

                case TCellType.Bool:
                case TCellType.Error:
                    Following = TabGlyphRun.Metadata;
                    break;

                default:
                    Following = TabGlyphRun.SEButton;
                    break;
            }
        }





        internal static void BuildScript(TVFlxAlignment TimeHours, double InToken, ref ArrayBuilder ArgumentTypes)
        {
            switch (TimeHours)
            {
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    if (InToken == 0) ArgumentTypes = ArrayBuilder.CausedBy;
                    break;

                case TVFlxAlignment.top:
                    ArgumentTypes = ArrayBuilder.CausedBy;
                    break;

                case TVFlxAlignment.center:
                    ArgumentTypes = ArrayBuilder.LayoutDvorak;
                    break;

                case TVFlxAlignment.bottom:
                    ArgumentTypes = ArrayBuilder.Locker;
                    break;
            }
        }


        internal static void InferredType(THFlxAlignment Authors, ref TabGlyphRun ConstructorMap, out bool CurrentLayout)
        {
            CurrentLayout = false;
            switch (Authors)
            {
                case THFlxAlignment.left:
                    ConstructorMap = TabGlyphRun.FileIsDirty; break;
                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    ConstructorMap = TabGlyphRun.Metadata; break;
                case THFlxAlignment.right:
                    ConstructorMap = TabGlyphRun.SEButton; break;
                case THFlxAlignment.general:
                    CurrentLayout = true; break;
            }
        }

        private static UsingStatement SetOnInsert(SimpleProperty AcceptChanges, ReduceProduct FormKey, double ListStore, TUIFont BlobEndpoint, double ItemsInflight)
        {
            Purchase tempStr = new Purchase((TRichString)"#", TFlxReadingOrder.Context);
            double descent;
            TUISize s = ExecutionState.MergeLiterals(AcceptChanges, FormKey, ListStore, BlobEndpoint, tempStr, out descent);
            int fit = s.Width == 0 ? 15 : (int)(ItemsInflight / s.Width);
            if (fit < 0) fit = 0;
            return new UsingStatement(new Purchase(new TRichString(new String('#', fit)), TFlxReadingOrder.Context), false, s.Width * fit, s.Height, null);
        }

        public static UsingStatement Unicode(SimpleProperty ColorOutHigh, ReduceProduct PrivateData, double AnotherValue, TUIFont IsNullable, double LabelIndent, double PreferTable, double ThrowToken)
        {
            if (LabelIndent == 0) 
				return SetOnInsert(ColorOutHigh, PrivateData, AnotherValue, IsNullable, PreferTable);

            TUISize Cannot = new TUISize(0, 0);    
            Purchase IsPostBuild = null;

            int FixValues = 15;
                    
            //Binary search from 0 to 15.
            int JsonGet = 0;
            while (JsonGet <= FixValues)
            {
                int half = (FixValues + JsonGet) / 2;
                Purchase tempStr = new Purchase(new TRichString(LabelIndent.ToString("G" + (half + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture)), TFlxReadingOrder.Context);
                double descent;
                TUISize s = ExecutionState.MergeLiterals(ColorOutHigh, PrivateData, AnotherValue,IsNullable, tempStr, out descent);
				
                if (s.Width > PreferTable - 2 * ThrowToken)
                {
                    FixValues = half - 1;
                }
                else
                {
                    IsPostBuild = tempStr;
                    Cannot = s;
                    JsonGet = half + 1;
                }
            }
            if (IsPostBuild != null)
            {
				return new UsingStatement(IsPostBuild, false, Cannot.Width, Cannot.Height, null);
            }

			return SetOnInsert(ColorOutHigh, PrivateData, AnotherValue, IsNullable, PreferTable);
        }

        internal static void AddAnnotation(ExcelFile NamedProperty, SimpleProperty GivenName, ReduceProduct Magenta, double TimeReporter, bool PhotoId, CommandA ComboBox, int MethodCount, int Buffers,
            ref TUIRectangle DateTime2, ref TUIRectangle CatchBlocks, DTOObject NewLineType, bool TheInt2, bool Nearest, double HandlerType, bool FloatValue,
		bool RetryToolTip, THFlxAlignment InputFile, TVFlxAlignment AdapterType, double Executor, bool RequestBody,
            TFlxFont CreationTime, ref TUIColor PaintBrushes, ref OwinConstants Nullreal, ref TabGlyphRun IsWriteable, ArrayBuilder IsPublic, double Personal, Purchase DisposingField,
            bool RawString, bool SliceOffset,
            double InterfaceType, TAdaptativeFormats IsObjectId,
            bool NancyEngine, bool TotalAmount)
        {
            TUIFont font = Magenta.GetJson(CreationTime, Nullreal.OpacitySlider * TimeReporter);
            TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(CreationTime);
            double sin = Math.Sin(Executor * Math.PI / 180);
            double cos = Math.Cos(Executor * Math.PI / 180);
			
            TAdaptativeFormats Symbols = TheInt2 ? IsObjectId : null;
						
            TUISize idealTextSize;
            StreamResponse preedit;
            InstallCommand lastRun;
			
            double NextCommit = 1;
            
            TUIRectangle mod = new TUIRectangle(DateTime2.Left + Personal, DateTime2.Top, DateTime2.Width - Personal, DateTime2.Height);


            //This method returns the size of the text without rotation
            //and the unrotated list of text with each string printed in one line.
            OperationBase.AddSeparators(GivenName, Magenta, TimeReporter, mod, HandlerType, FloatValue, Executor, RequestBody,
                DisposingField, font, Symbols,
                out idealTextSize, out preedit, out lastRun);

            if (preedit.Count <= 0) return;

            if (preedit.Count == 1)
            {
                if (NancyEngine || !SliceOffset)
                {
                    double availWidth = DateTime2.Width;
                    if (Executor != 0)
                    {
                        availWidth = DateTime2.Height / Math.Abs(sin) - preedit[0].SourceBinding * cos / Math.Abs(sin);
                    }

                    if (preedit[0].PermToken > availWidth)
                    {
                        if (NancyEngine)
                        {
                            if (preedit[0].PermToken > 0) NextCommit = (availWidth - 2 * HandlerType) / preedit[0].PermToken;
                            if (NextCommit > 1) NextCommit = 1;

                            preedit[0].PermToken *= NextCommit;
                            preedit[0].SourceBinding *= NextCommit;
                            idealTextSize.Width *= NextCommit;
                            idealTextSize.Height *= NextCommit;
                        }
                        else
                            preedit[0] = Unicode(GivenName, Magenta, TimeReporter, font, InterfaceType, availWidth, HandlerType);
                    }
                }
            }

            double[] SourceProjects;
            double[] EqualityExpress;
            TUIRectangle old = OperationBase.ReadEntryPoint(out SourceProjects, out EqualityExpress, DisposingField, IsPublic, ref IsWriteable, Personal, Executor, DateTime2, HandlerType, idealTextSize, RetryToolTip, RequestBody, sin, cos, preedit, NamedProperty.Linespacing, AdapterType, TotalAmount);

            if ((FloatValue || RawString || NancyEngine) && Nearest) return;

            TUIRectangle maxBounds = new TUIRectangle(DateTime2.Left + HandlerType, DateTime2.Top, DateTime2.Width - (2 * HandlerType), DateTime2.Height);
            //Adjust the placement of the text to make it fit.
            if (!FloatValue && !RawString && MethodCount >= 0 && !NancyEngine)
            {
                ComboBox.EvalException(MethodCount, Buffers, NewLineType, IsWriteable, ref maxBounds, ref old);

            }

            if (TheInt2)
            {
                if (DisposingField.EmptyTemplate > 0)
                {
                    OperationBase.ProcessLine(NamedProperty, GivenName, Magenta, TimeReporter, PhotoId, ref DateTime2, ref CatchBlocks,
                        ref maxBounds, ref old, HandlerType, InputFile, AdapterType, Executor, PaintBrushes, Nullreal,
                        DisposingField, idealTextSize, preedit, font, decoration, lastRun,
                        SourceProjects, EqualityExpress, NextCommit);
                }
            }
        }


		public void EvalException(int  TwitterSearch, int JoinIdentifier, DTOObject CaretOffset, TabGlyphRun FavoriteSiteId, ref TUIRectangle ExtraElements, ref TUIRectangle CollectionName)
		{



            int firstCol = TwitterSearch+1;
            TabGlyphRun shiftToCol = Nextpage ? TabGlyphRun.FileIsDirty : TabGlyphRun.SEButton;

            if (FavoriteSiteId != shiftToCol && SetText(JoinIdentifier, TwitterSearch))
            {
                while (WriteHeader(ref CollectionName, ref ExtraElements, Nextpage) && firstCol < TcpPortDescr.Length + HTTOPRIGHT && firstCol >= HTTOPRIGHT && firstCol <= FlxConsts.Max_Columns + 1 && GetDiagnostics(JoinIdentifier, firstCol))
                {

                    if (WithAnnotation(JoinIdentifier, firstCol)) break;
                    double cw = IsNull(firstCol);
                    ExtraElements.Width += cw;
                    if (Nextpage)
                    {
                        ExtraElements.X -= cw;
                    }

                    if (CaretOffset != null) //Used in MaybeBox, notify no border.
                    {
                        CaretOffset[TaskStrings.Cascade(JoinIdentifier, firstCol - 1)] = null;
                    }
                    firstCol++;
                }
            }


            firstCol = TwitterSearch - 1;
            shiftToCol = Nextpage ? TabGlyphRun.SEButton : TabGlyphRun.FileIsDirty;

            if (FavoriteSiteId != shiftToCol && GetMetaInfo(JoinIdentifier, TwitterSearch))
            {
                while (WriteHeader(ref CollectionName, ref ExtraElements, !Nextpage) && firstCol < TcpPortDescr.Length + HTTOPRIGHT && firstCol >= HTTOPRIGHT && firstCol <= FlxConsts.Max_Columns + 1 && GetDiagnostics(JoinIdentifier, firstCol))
                {

                    if (WithAnnotation(JoinIdentifier, firstCol)) break;
                    double cw = IsNull(firstCol);
                    ExtraElements.Width += cw;
                    if (!Nextpage)
                    {
                        ExtraElements.X -= cw;
                    }
                    if (CaretOffset != null) //Used in MaybeBox, notify no border.
                    {
                        CaretOffset[TaskStrings.Cascade(JoinIdentifier, firstCol)] = null;
                    }
                    firstCol--;
                }
            }

		}

        private bool WriteHeader(ref TUIRectangle TypeOfToken, ref TUIRectangle JobInstance, bool ILRanges)
        {
            if (ILRanges) return (TypeOfToken.Left < JobInstance.Left);
            return (TypeOfToken.Right > JobInstance.Right);
        }

        /// <summary>
        /// Given a top,left cell, extends it to cover all cells fitting in Rect.
        /// </summary>
        protected void ToSingleLine(int NumberToReturn, int QueryOperators, out int LastYYValue, out int DotToken, 
            TXlsCellRange ToolWindow, TUIRectangle HasLayout, LocalVarSig SubNarf)
        {
            int bottom; 
            AsInsert(NumberToReturn, out LastYYValue, ToolWindow, HasLayout, SubNarf, 100, out bottom);
            
            int right; 
            FindWord4(QueryOperators, out DotToken, ToolWindow, HasLayout, SubNarf, 100, out right);
        }

        private void CreateDynamic(int CorEval, out int Redirect, TXlsCellRange OffsetLayer, TUIRectangle BoolPrimitiveN, LocalVarSig BeforeMap)
        {
            int bottom;
            AsInsert(CorEval, out Redirect, OffsetLayer, BoolPrimitiveN, BeforeMap, 100, out bottom);
        }

        private void IsAutoInc(int TestCollection, out int IsReadyForSend, TXlsCellRange FirstRecord, TUIRectangle SymMethod, LocalVarSig NameTable)
        {
            
            int right;
            FindWord4(TestCollection, out IsReadyForSend, FirstRecord, SymMethod, NameTable, 100, out right);
        }


        #region Breaks calculation

        /// <summary>
        /// Given a top,left cell, extends it to cover all cells fitting in Rect, maximizing in Rows and Columns.
        /// </summary>
        private void AsInsert(int DummyDataTable, out int IsInReplace, TXlsCellRange ItemChanged, TUIRectangle CorModule2, LocalVarSig EventParsing, int Optimization, out int NullableInt)
        {

            TestAddSet(DummyDataTable, out IsInReplace, ItemChanged.Top, ItemChanged.Bottom, ItemChanged.Bottom, CorModule2.Top, CorModule2.Height, CorModule2.Bottom, EventParsing.NoMatch, EventParsing.CopyValues(DummyDataTable), Optimization, out NullableInt, true);
        }

        private void FindWord4(int TestStreamName, out int HandlesClause, TXlsCellRange AllStreams, TUIRectangle GetIsSpecified, LocalVarSig DecimalValue, int CacheDiscovery, out int SslSettings)
        {
            TestAddSet(TestStreamName, out HandlesClause, AllStreams.Left, AllStreams.Right, AllStreams.Bottom, GetIsSpecified.Left, GetIsSpecified.Width, GetIsSpecified.Right, DecimalValue.BoxedTrue, DecimalValue.TestCountOne(TestStreamName), CacheDiscovery, out SslSettings, false);
        }

        private double TestContains(int Permanant, bool Capabilities) { return !Capabilities ? IsNull(Permanant) : EndDelete(Permanant); }

        private bool GetSummary(bool AnythingElse) { return !AnythingElse ? (UnsafeScope.PrintNumberOfHorizontalPages != 0) : (UnsafeScope.PrintNumberOfVerticalPages != 0); }

        private bool ConvertUsing(int UserMapper, bool Languages) { return !Languages ? (UnsafeScope.HasVPageBreak(UserMapper)) : (UnsafeScope.HasHPageBreak(UserMapper)); }
		
        private void TestAddSet(int HttpPort, out int OnLabel, int RequestID, int SelectionEnd, int ShowLogo, double BoundType, double ModifierToken, double ImageId, int ILRange, int ModulePath, int HResult, out int ActiveElements, bool RBraceToken)
        {
            ActiveElements = -1;
            double Rows = BoundType;
            if (UnsafeScope.PrintHeadings)
            {
                Rows += RBraceToken ? ProjectionsGet() : CheckIsFrozen(ShowLogo);
            }

            for (int i = ILRange; i <= ModulePath; i++) Rows += TestContains(i, RBraceToken);
            OnLabel = SelectionEnd;
            int minAllModeDisp = -1;
            bool adjust = false;

            for (int i = HttpPort; i <= SelectionEnd; i++)
			{
                if (HResult < 100)
                {
                    if (Rows > BoundType + ModifierToken * HResult / 100.0 && i > HttpPort)
                    {
                        int allModeDisp = RBraceToken ? UnsafeScope.GetKeepRowsTogether(i - 1) : UnsafeScope.GetKeepColsTogether(i - 1);

                        if (minAllModeDisp == -1 || allModeDisp <= minAllModeDisp)
                        {
                            minAllModeDisp = allModeDisp;
                            ActiveElements = i - 1;
                        }
                    }
                }

                Rows += TestContains(i, RBraceToken);

                if (Rows > ImageId || ((!UnsafeScope.PrintToFit || !GetSummary(RBraceToken)) && i > HttpPort && ConvertUsing(i - 1, RBraceToken)))
				{
					OnLabel = i - 1;
					adjust = true;
					break;
				}
			}

			if (!adjust) ActiveElements = -1;
			if (OnLabel < HttpPort) OnLabel = HttpPort;
		}

        protected TXlsMargins Negative(TUIRectangle AsDouble)
        {
            TXlsMargins fitMargins = UnsafeScope.GetPrintMargins();


            if (fitMargins.Left < (RootLocations.Left - AsDouble.Left) / 100) fitMargins.Left = (RootLocations.Left - AsDouble.Left) / 100;
            if (fitMargins.Top < (RootLocations.Top - AsDouble.Top) / 100) fitMargins.Top = (RootLocations.Top - AsDouble.Top) / 100;
            if (fitMargins.Right < (AsDouble.Right - RootLocations.Right) / 100) fitMargins.Right = (AsDouble.Right - RootLocations.Right) / 100;
            if (fitMargins.Bottom < (AsDouble.Bottom - RootLocations.Bottom) / 100) fitMargins.Bottom = (AsDouble.Bottom - RootLocations.Bottom) / 100;
            if (fitMargins.Header < (RootLocations.Top - AsDouble.Top) / 100) fitMargins.Header = (RootLocations.Top - AsDouble.Top) / 100;
            if (fitMargins.Footer < (AsDouble.Bottom - RootLocations.Bottom) / 100) fitMargins.Footer = (AsDouble.Bottom - RootLocations.Bottom) / 100;


            return fitMargins;


        }

		private void ExitAppDomain(TXlsCellRange SmtpPassword, TUIRectangle SubProp, TUIRectangle OnErrorHook, LocalVarSig ToAbsolute)
		{
			double zoom = 0;

            if (UnsafeScope.PrintToFit && OnErrorHook.Right > OnErrorHook.Left && OnErrorHook.Bottom > OnErrorHook.Top 
				&& SmtpPassword.ColCount > 0 && SmtpPassword.RowCount > 0)
			{
				BlobNotFound = 1;
				double totalWidth = ProcessAlpha(SmtpPassword.Left, SmtpPassword.Right);
				double totalHeight = TryGetViewData(SmtpPassword.Top, SmtpPassword.Bottom);

				double widthH = 0;
				double widthV = 0;

				if (UnsafeScope.PrintHeadings)
				{
					widthH += CheckIsFrozen(SmtpPassword.Bottom);
					widthV += ProjectionsGet();
				}

				double zh = 100;
				if (totalWidth > 0) zh = 100 * UnsafeScope.PrintNumberOfHorizontalPages * ((OnErrorHook.Right - OnErrorHook.Left) - widthH) / totalWidth;
				if (UnsafeScope.PrintNumberOfHorizontalPages == 0) zh = 100;

				double zv = 100;
				if (totalHeight > 0) zv = 100 * UnsafeScope.PrintNumberOfVerticalPages * ((OnErrorHook.Bottom - OnErrorHook.Top) - widthV) / totalHeight;
				if (UnsafeScope.PrintNumberOfVerticalPages == 0) zv = 100;
				zoom = Math.Min(zh, zv);


				//Optimize
                if (zoom > 100) zoom = 100;
				bool fits = false;
				if (zoom > 10)
				{
					do
					{
						BlobNotFound = zoom / 100.0;
						OnDismissed();
						int hPages, vPages;
						TestMySql51(SmtpPassword, OnErrorHook, out hPages, out vPages, ToAbsolute);
                        fits = ((hPages <= UnsafeScope.PrintNumberOfHorizontalPages || UnsafeScope.PrintNumberOfHorizontalPages == 0)
                            && (vPages <= UnsafeScope.PrintNumberOfVerticalPages || UnsafeScope.PrintNumberOfVerticalPages == 0));
						if (!fits) zoom -= 1;
						if (zoom <= 10) break;
					} while (!fits);
				}
			}
			else
				zoom = UnsafeScope.PrintScale;

			if (zoom < 10) zoom = 10;
			if (zoom > 400) zoom = 400;
			BlobNotFound = zoom / 100.0;
			OnDismissed();
		}



        /// <summary>
        /// This returns the printable area in points.
        /// </summary>
        private TUIRectangle MapReduce(TUIRectangle AsOfUtc)
        {
			TableCount = Negative(AsOfUtc);
			return TUIRectangle.FromLTRB(
                AsOfUtc.Left / 100 * Expanded + TableCount.Left * Expanded,
                AsOfUtc.Top / 100 * Expanded + TableCount.Top * Expanded,
                (AsOfUtc.Right / 100) * Expanded - TableCount.Right * Expanded,
                (AsOfUtc.Bottom / 100) * Expanded - TableCount.Bottom * Expanded);
        }
		
		private void TestMySql51(TXlsCellRange NaughtyStuff, TUIRectangle OriginalAssets, out int IsMapReduce, out int LastExtentSize, LocalVarSig ContentMD5)
		{
			if (UnsafeScope.SheetType == TSheetType.Chart)
			{
				IsMapReduce = 1;
				LastExtentSize = 1;
				return;
			}
			
			
			
            LastExtentSize = 0;
            if (NaughtyStuff.Top <= NaughtyStuff.Bottom)
            {
				int i = NaughtyStuff.Top;
			do{
			CreateDynamic(i, out i, NaughtyStuff, OriginalAssets, ContentMD5);
                    LastExtentSize++; i++;
			} while (i<=NaughtyStuff.Bottom);
            }
			IsMapReduce = 0;
            if (NaughtyStuff.Left <= NaughtyStuff.Right)
            {
					int i = NaughtyStuff.Left;
			do{
			IsAutoInc(i, out i, NaughtyStuff, OriginalAssets, ContentMD5);
				       IsMapReduce++; i++;
			} while (i<=NaughtyStuff.Right);
            }
			
			
            if (LastExtentSize == 0 || IsMapReduce == 0)
            {
                LastExtentSize = 1;
                IsMapReduce = 1;
            }
		}
		#endregion



		#region Framework init

		public void IsEmpty() 
		{
			if (Lifted == null) Lifted = new ReduceProduct();
			else Lifted.AsUInt64Test();
		}
		public void GetIdentifier() { if (Lifted != null) Lifted = Lifted.SetJMCStatus(); }

		public TXlsCellRange[] SchemaChanged(TXlsCellRange Geometries)
		{
			bool ignoreFmlas = UnsafeScope.IgnoreFormulaText;
			try
			{
				SomeInt.IgnoreFormulaText = true;
				if (UnsafeScope.SheetType == TSheetType.Chart) return new TXlsCellRange[] { new TXlsCellRange(1, 1, 1, 1) };

				TXlsCellRange cr = Geometries;

				if (cr.Left <= 0 || cr.Right <= 0 || cr.Top <= 0 || cr.Bottom <= 0)
				{
					TXlsNamedRange NarfName = SomeInt.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, SomeInt.ActiveSheet);
					if (NarfName != (TXlsNamedRange)null)
					{
					TXlsCellRange[] XlsString = NarfName.GetRanges(SomeInt);

					if (XlsString == null || XlsString.Length == 0) cr = new TXlsCellRange(1, 1, MaxStackSize, Dialect);
					else
					{
						bool ltr = (UnsafeScope.PrintOptions & TPrintOptions.LeftToRight) != 0;
						if (XlsString.Length != 0)
						{
							IComparer<TXlsCellRange> Cmp = new ComLogManager(ltr);
							Array.Sort(XlsString, Cmp);
						}

						foreach (TXlsCellRange ObjReasons in XlsString)
						{
							if (ObjReasons.Top == 1 && ObjReasons.Bottom >= FlxConsts.Max_Rows + 1) ObjReasons.Bottom = MaxStackSize;
							if (ObjReasons.Left == 1 && ObjReasons.Right >= FlxConsts.Max_Columns + 1) ObjReasons.Right = Dialect;
						}
						return XlsString;
					}
					}
					else cr = new TXlsCellRange(1, 1, MaxStackSize, Dialect);
				}
				return new TXlsCellRange[] { cr };
			}
			finally
			{
				UnsafeScope.IgnoreFormulaText = ignoreFmlas;
			}
		}
		#endregion

		#region Functions
		private void GetUsing(TXlsCellRange AsBsonNull, int ADouble, int CacheHits)
		{
			NoopEnvelope = ExcelMetrics.ColMultDisplay(UnsafeScope) * 100 / Expanded;
			Viewport3D = ExcelMetrics.RowMultDisplay(UnsafeScope) * 100 / Expanded;
			CachedLength = ExcelMetrics.FmlaMult(UnsafeScope);
			
			Nextpage = UnsafeScope.SheetIsRightToLeft;

            LockObj = ADouble;
				CustomList.GetSlice();
				
            if (ADouble == 0)
            {
                detailBefore = new PopType[CacheHits];
                TcpPortDescr = new int[0];
                HTTOPRIGHT = AsBsonNull.Left;
            }

            OpenViewStream(AsBsonNull);


			
		}

        private bool Casting()
        {
            return SomeInt.HasKeepRowsTogether();
        }

        private bool Subtraction()
        {
            return SomeInt.HasKeepColsTogether();
        }

		public void GetBlock(int CurrentExtents, TUIRectangle Alignment, TUIRectangle IsPublicAPI, int IsInternal, TXlsCellRange SavePalette, int CurrentPath, int IsFixed, double XriResolver)
		{
			BlobNotFound = XriResolver;
			
			if (UnsafeScope.SheetType == TSheetType.Chart) return;
			
			LocalVarSig Returns = CustomMarshal1(SavePalette);
			
			RootLocations = IsPublicAPI;
			GetUsing(SavePalette, CurrentPath, IsFixed);
			
			
			
			BindText(SavePalette, CurrentPath);

            TUIRectangle maxRect = MapReduce(Alignment);
			if (IsInternal != 100)
				{
					maxRect.Height *= IsInternal / 100.0;
					maxRect.Width *= IsInternal / 100.0;
				}

            int LastByBinding, Attribute1; 

                       
            if (!UnsafeScope.PrintToFit || !GetSummary(true))
            {
                    if (Casting())
			{
				int i = SavePalette.Top;
				do
				{
                        
					AsInsert(i, out LastByBinding, SavePalette, maxRect, Returns, CurrentExtents, out Attribute1);
						if (Attribute1>=0)
						{
							if (Attribute1 < SavePalette.Bottom) UnsafeScope.InsertHPageBreak(Attribute1);
							LastByBinding = Attribute1;
						}

					
                                    
					i = LastByBinding + 1;
				}while (i <= SavePalette.Bottom);
			}
                
            }


            if (!UnsafeScope.PrintToFit || !GetSummary(false))
            {
                    if (Subtraction()) 
			{
				int i = SavePalette.Left;
				do
				{
						FindWord4(i, out LastByBinding, SavePalette, maxRect, Returns, CurrentExtents, out Attribute1);
						if (Attribute1 >= 0)
						{
							if (Attribute1 < SavePalette.Right) UnsafeScope.InsertVPageBreak(Attribute1);
							LastByBinding = Attribute1;
						}

					
					i = LastByBinding + 1;
				}while (i <= SavePalette.Right);
			}
                
            }

		}

        public void ImportAssembly(SimpleProperty ErrorContext, TUIRectangle Deletetrigger, TUIRectangle Expressions, 
			TXlsCellRange[] FontColor, out TUIRectangle[] ReadAs, out int ScriptPack, out TXlsCellRange Database)
		{
			double EscapedValue;
			KeyDown4(ErrorContext, Deletetrigger, Expressions, FontColor, out ReadAs, out ScriptPack, out Database, out EscapedValue);
		}

        public void KeyDown4(SimpleProperty IsHoisted, TUIRectangle GroupHeight, TUIRectangle OrderDate, 
			TXlsCellRange[] SomeCoolValues, out TUIRectangle[] ErrorImagePath, out int Principal, out TXlsCellRange HandlerStart, out double EscapedValue)
		{
			#region init
			Principal = 0;
			HandlerStart = null;
			OnDismissed();
			ErrorImagePath = new TUIRectangle[SomeCoolValues.Length];
			detailBefore = new PopType[SomeCoolValues.Length];
			customNormals = new BlobBehaviors[SomeCoolValues.Length];
			int i;
			#endregion

			i = 0;
			EscapedValue = -1;

			
			bool StatusMode = false;
			foreach (TXlsCellRange Cr in SomeCoolValues)
			{
                OnDismissed();
				int Copypath;
				TXlsCellRange Copyfrom;
				TUIRectangle printArea;

				LoadStopped(IsHoisted, GroupHeight, OrderDate,
					out printArea, Cr, out Copypath, out Copyfrom, i, SomeCoolValues.Length, -1, !StatusMode);
				if (EscapedValue >= 0 && BlobNotFound != EscapedValue) StatusMode = true;
                if (EscapedValue < 0 || BlobNotFound < EscapedValue) EscapedValue = BlobNotFound;
                Principal += Copypath;
				if (i == 0) HandlerStart = Copyfrom;
				ErrorImagePath[i] = printArea;
				i++;
			}

            if (StatusMode)
            {
                i = 0;
                Principal = 0;
                HandlerStart = null;
				
                foreach (TXlsCellRange Cr in SomeCoolValues)
                {
                    OnDismissed();
                    int Copypath;
                    TXlsCellRange Copyfrom;
                    TUIRectangle printArea;

                    LoadStopped(IsHoisted, GroupHeight, OrderDate,
                        out printArea, Cr, out Copypath, out Copyfrom, i, SomeCoolValues.Length, EscapedValue, true);

                    Principal += Copypath;
                    if (i == 0) HandlerStart = Copyfrom;
                    ErrorImagePath[i] = printArea;
                    i++;
                }
            }
			


			if (Principal == 0) FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
			




		}

        private void OnDismissed() { AssetReference = 0; OptionsRequest = -1; PersonsName = 0; }

		private void LoadStopped(SimpleProperty Counter1, TUIRectangle IsArbiterOnly, TUIRectangle UnderlyingName, out TUIRectangle MatchLength, TXlsCellRange SizeOnDisk, out int GroupByAlias, out TXlsCellRange Components, 
		int Author, int IsExpired, double  Frames, bool Dashes)
		{

			LocalVarSig Returns = CustomMarshal1(SizeOnDisk);
			
			RootLocations = UnderlyingName;
			int LastByBinding, Attribute1; 
			StatsLock = Counter1;

			GetUsing(SizeOnDisk, Author, IsExpired);
			BindText(SizeOnDisk, Author);
			
			MatchLength = MapReduce(IsArbiterOnly);
			
			if (Frames < 0)
				ExitAppDomain(SizeOnDisk, IsArbiterOnly, MatchLength, Returns);
			else
				BlobNotFound = Frames;
			
			
			if (Dashes)
			{
				int cols, rows;
				TestMySql51(SizeOnDisk, MatchLength, out rows, out cols, Returns);

				GroupByAlias = rows * cols;

				Components = new TXlsCellRange();
				Components.Left = SizeOnDisk.Left;
				Components.Top = SizeOnDisk.Top;
				ToSingleLine(SizeOnDisk.Top, SizeOnDisk.Left, out LastByBinding, out Attribute1, SizeOnDisk, MatchLength, Returns);
				FindBlob(Author, SizeOnDisk, LastByBinding - SizeOnDisk.Top + 1, Attribute1 - SizeOnDisk.Left + 1);
			}
			else
			{
				GroupByAlias = 0;
				Components = new TXlsCellRange();
			}
		}


		public void TwoProperties(SimpleProperty GuidNull, TUIRectangle LineItems, TXlsCellRange[] NLogDir, int InsertedText, TUIRectangle[] CreatedDate, int EmitEnabled, bool Passwd, TXlsCellRange Standalone, ref int FriendId)
		{
			if (FriendId >= CreatedDate.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
			TestNotGT(GuidNull, LineItems, NLogDir, InsertedText, CreatedDate[FriendId], EmitEnabled, Passwd, Standalone, ref FriendId);
		}

		private void TestNotGT(SimpleProperty SourceFiles, TUIRectangle VisibleFlag, TXlsCellRange[] MethodTable, int HasNestedTypes, TUIRectangle CapturedScopes, int NonceStrength, 
		bool Translations, TXlsCellRange TypeParameters, ref int ZoomCollection)
		{
            if (UnsafeScope == null) return;

			LockObj = ZoomCollection;
			TXlsCellRange OldArea = MethodTable[ZoomCollection];

			TReferenceStyle iRassStyle = SomeInt.FormulaReferenceStyle;
			bool iRassIgnore = SomeInt.IgnoreFormulaText;

			try
			{
				if (SomeInt.OptionsR1C1)
				{
					SomeInt.FormulaReferenceStyle = TReferenceStyle.R1C1;
				}
				else
				{
					SomeInt.FormulaReferenceStyle = TReferenceStyle.A1;
				}	
				
				SomeInt.IgnoreFormulaText = !UnsafeScope.ShowFormulaText;
				LocalVarSig Returns = CustomMarshal1(OldArea);

				StatsLock = SourceFiles;
				StatsLock.DependencyFor();

				IgnoredField = UnsafeScope.PrintGridLines;
				ModifierNone = UnsafeScope.ShowFormulaText;
				DefaultMessage = UnsafeScope.GridLinesColor.ToColor(SomeInt, Colors.LightGray);
				Nextpage = UnsafeScope.SheetIsRightToLeft;

				StatsLock.RestoreAsync();
				try
				{
                    TUIRectangle NewEntry = TUIRectangle.FromLTRB(
                        CapturedScopes.Left - EndCol,
                        CapturedScopes.Top - EndCol,
                        CapturedScopes.Right + EndCol,
                        CapturedScopes.Bottom + EndCol);

                    TUIRectangle CheckName = new TUIRectangle(
                        VisibleFlag.Left / 100 * Expanded,
                        VisibleFlag.Top / 100 * Expanded,
                        VisibleFlag.Width / 100 * Expanded,
                        VisibleFlag.Height / 100 * Expanded);

                    LeafDefArg Args = new LeafDefArg(UnsafeScope, StatsLock, Lifted, BlobNotFound, HasPredicate, MaxSideLength, this);

                    ToSingleLine(TypeParameters.Top, TypeParameters.Left,
                        out TypeParameters.Bottom, out TypeParameters.Right, OldArea, CapturedScopes,Returns);


                    if (Translations)
                    {
                        CustomList.ToNullableType(TypeParameters);
                        #region Print it
                        try
                        {
                            if (LastPoint) LastLine(CapturedScopes);
                            FindConverter(CheckName, HasNestedTypes, NonceStrength, NewEntry, CheckName);



                            if (UnsafeScope.SheetType == TSheetType.Chart)
                            {
                                TShapeProperties newShType = new TShapeProperties();
                                newShType.ShapeOptions = new TShapeOptionList();
                                if (SomeInt.ChartCount < 1) return;

                                StatsLock.ClearAsync(InsideBehavior.Reflect, null);

                                EventC FirstToRemove = new EventC(FixedStatement.OptOut, 0);
                                FakePolicy2 FirstState = new FakePolicy2(StatsLock, SomeInt, newShType, FirstToRemove, CapturedScopes, 1, TClippingStyle.None);


                                Args.GetScopeProps(FirstState, 1, Lifted, false);
                                StatsLock.FindValueIndex();
                            }
                            else
                            {
                                #region Paint Cells
                                double heightH = 0;
                                double heightV = 0;
                                if (UnsafeScope.PrintHeadings)
                                {
                                    heightH = ProjectionsGet();
                                    heightV = CheckIsFrozen(OldArea.Bottom);
                                }

                                double headerHeight = 0;
                                double headerWidth = 0;
                                if (Returns.GetTypeName(TypeParameters.Top) > 0)
                                {
                                    headerHeight = TryGetViewData(Returns.NoMatch, Returns.CopyValues(TypeParameters.Top) + 1);
                                }
                                if (Returns.AddAttributes(TypeParameters.Left) > 0)
                                {
                                    headerWidth = ProcessAlpha(Returns.BoxedTrue, Returns.TestCountOne(TypeParameters.Left) + 1);
                                }
                                double vOffset = 0;

                                if (UnsafeScope.PrintVCentered)
                                {
                                    vOffset = heightH + headerHeight + TryGetViewData(TypeParameters.Top, TypeParameters.Bottom + 1);
                                    vOffset = (CapturedScopes.Bottom - CapturedScopes.Top - vOffset) / 2;
                                }
                                if (RootLocations.Top > 0) vOffset -= RootLocations.Top / 100 * Expanded;

                                double hOffset = 0;
                                if (UnsafeScope.PrintHCentered)
                                {
                                    hOffset = heightV + headerWidth + ProcessAlpha(TypeParameters.Left, TypeParameters.Right + 1);
                                    hOffset = (CapturedScopes.Right - CapturedScopes.Left - hOffset) / 2;
                                }
                                if (RootLocations.Left > 0) hOffset -= RootLocations.Left / 100 * Expanded;


                                double Y = CapturedScopes.Top + heightH + vOffset;

                                double rightWithLines = CapturedScopes.Left + CapturedScopes.Right;

                                TUIRectangle cornerCell;
                                TUIRectangle topHeaderCells;
                                TUIRectangle leftHeaderCells;
                                TUIRectangle cellsToDraw;

                                if (Nextpage)
                                {
                                    double X = CapturedScopes.Right - heightV - hOffset;

                                    cornerCell = TUIRectangle.FromLTRB(X - headerWidth - StateText, Y, X,
                                        Y + headerHeight + StateText);
                                    cellsToDraw = TUIRectangle.FromLTRB(CapturedScopes.Left - heightV - hOffset, Y + headerHeight, X - headerWidth,
                                        CapturedScopes.Bottom + heightH + vOffset);
                                    topHeaderCells = TUIRectangle.FromLTRB(CapturedScopes.Left - heightV - hOffset, Y, X - headerWidth,
                                        Y + headerHeight + StateText);
                                    leftHeaderCells = TUIRectangle.FromLTRB(X - headerWidth - StateText, Y + headerHeight, X,
                                        CapturedScopes.Bottom + heightH + vOffset);
                                }
                                else
                                {
                                    double X = CapturedScopes.Left + heightV + hOffset;

                                    cornerCell = TUIRectangle.FromLTRB(X, Y, X + headerWidth + StateText, Y + headerHeight + StateText);
                                    cellsToDraw = TUIRectangle.FromLTRB(X + headerWidth, Y + headerHeight, CapturedScopes.Right + heightV + hOffset,
                                        CapturedScopes.Bottom + heightH + vOffset);
                                    topHeaderCells = TUIRectangle.FromLTRB(X + headerWidth, Y, CapturedScopes.Right + heightV + hOffset,
                                        Y + headerHeight + StateText);
                                    leftHeaderCells = TUIRectangle.FromLTRB(X, Y + headerHeight, X + headerWidth + StateText,
                                        CapturedScopes.Bottom + heightH + vOffset);
                                }


                                int rows = Returns.CopyValues(TypeParameters.Top);
                                int cols = Returns.TestCountOne(TypeParameters.Left);

                                TXlsCellRange headArea = new TXlsCellRange(Returns.NoMatch, Returns.BoxedTrue, rows, cols);
                                TXlsCellRange colHArea = new TXlsCellRange(Returns.NoMatch, TypeParameters.Left, rows, TypeParameters.Right);
                                TXlsCellRange rowHArea = new TXlsCellRange(TypeParameters.Top, Returns.BoxedTrue, TypeParameters.Bottom, cols);

                                DTOObject NormBorders = new DTOObject();

                                if (headArea.RowCount > 0 && headArea.ColCount > 0) MaybeBox(cornerCell, headArea, true, NormBorders, Args, true, ListBuilder.RequestToken);
                                if (colHArea.RowCount > 0) MaybeBox(topHeaderCells, colHArea, true, NormBorders, Args, true, ListBuilder.ScrollInfo);
                                if (rowHArea.ColCount > 0) MaybeBox(leftHeaderCells, rowHArea, true, NormBorders, Args, true, ListBuilder.ThrowOnStop);
                                MaybeBox(cellsToDraw, TypeParameters, true, NormBorders, Args, false, ListBuilder.TheArguments);

                                if (headArea.RowCount > 0 && headArea.ColCount > 0) MaybeBox(cornerCell, headArea, false, NormBorders, Args, true, ListBuilder.RequestToken);
                                if (colHArea.RowCount > 0) MaybeBox(topHeaderCells, colHArea, false, NormBorders, Args, true, ListBuilder.ScrollInfo);
                                if (rowHArea.ColCount > 0) MaybeBox(leftHeaderCells, rowHArea, false, NormBorders, Args, true, ListBuilder.ThrowOnStop);
                                MaybeBox(cellsToDraw, TypeParameters, false, NormBorders, Args, false, ListBuilder.TheArguments);

                                GetDestPath(NewEntry, rightWithLines, CheckName, hOffset, vOffset, TypeParameters, Returns, OldArea.Bottom);

                                #endregion
                            }
                        }
                        finally
                        {
                            CustomList.TestObject();
                        }
                        #endregion
                    }


                    if ((UnsafeScope.PrintOptions & TPrintOptions.LeftToRight) != 0)
                    {
                        TypeParameters.Left = TypeParameters.Right + 1;
                        if (TypeParameters.Left > OldArea.Right)
                        {
                            TypeParameters.Left = OldArea.Left;
                            TypeParameters.Top = TypeParameters.Bottom + 1;
                        }
                    }
                    else
                    {
                        TypeParameters.Top = TypeParameters.Bottom + 1;
                        if (TypeParameters.Top > OldArea.Bottom)
                        {
                            TypeParameters.Top = OldArea.Top;
                            TypeParameters.Left = TypeParameters.Right + 1;
                        }
                    }
                    
                    if (TypeParameters.Top > OldArea.Bottom || TypeParameters.Left > OldArea.Right)
                    {
                        ZoomCollection++;
                        if (ZoomCollection < MethodTable.Length)
                        {
                            TypeParameters.Top = MethodTable[ZoomCollection].Top;
                            TypeParameters.Left = MethodTable[ZoomCollection].Left;
                        }
                    }



				}
				finally
				{
					if (StatsLock != null)
					{
						StatsLock.Equality();
					}
				}
			}
			finally
			{
				SomeInt.IgnoreFormulaText = iRassIgnore;
				SomeInt.FormulaReferenceStyle = iRassStyle;
			}
		}

		private void LastLine(TUIRectangle IncludeNdc)
		{
			TXlsImgType ImageType;
			byte[] backgroundImage = SomeInt.GetSheetBackground(out ImageType);
			if (backgroundImage != null && backgroundImage.Length > 0)
			{
				using (MemoryStream ms = new MemoryStream(backgroundImage))
				using (TUIImage img = TUIImage.FromStream(ms))
				{
					double dpiFactor = img.Width == 0 ? 1 : img.WidthInPoints / img.Width; //Image may have different dpi than what we use to draw it, but bg is always 96.

					using (TUIBrush brush = TUITextureBrush.Create(img, CheckedExpr.OpenMethod(TFillType.Background, ref IncludeNdc, BlobNotFound * dpiFactor, img), StatsLock.RegisterVar()))
					{
						StatsLock.NewDate(brush, IncludeNdc);
					}
				}
			}
		}

        private void GetDestPath(TUIRectangle MyLookup, double MetadataName, TUIRectangle  ViewportWidth, double FilePath, double UserState, TXlsCellRange  ImExplicit, LocalVarSig NewProxy, int WriteRole)
        {
            bool PrintHeaders = UnsafeScope.PrintHeadings;

            TFlxFont NormalFont = UnsafeScope.GetDefaultFontNormalStyle;
            TUIFont UIFont = Lifted.GetJson(NormalFont, BlobNotFound);
            TUITextDecoration Decoration = ExcelFont.ConvertTextDecoration(NormalFont);

            using (TUIPen boldpen = TUIPen.Create(Colors.Black))
            {
                boldpen.Width = EndCol;
                #region Draw headers
                double X = PrintHeaders ? CheckIsFrozen(WriteRole) : 0;

                X += MyLookup.Left + EndCol + FilePath;

                for (int i = ImExplicit.Left - NewProxy.AddAttributes(ImExplicit.Left); i <= ImExplicit.Right; i++)
                {
                    int idx = i;
                    if (i < ImExplicit.Left) idx = NewProxy.BoxedTrue + (i - ImExplicit.Left + NewProxy.AddAttributes(ImExplicit.Left));

                    double left = X + IsNull(idx);


                    if (PrintHeaders)
                    {
                        double x0 = AddToBookmarks(X, MetadataName);
                        StatsLock.PeekTriggers(EndSession(AddToBookmarks(X - EndCol, MetadataName), MyLookup.Top + UserState, AddToBookmarks(left + EndCol, MetadataName), MyLookup.Top + UserState + ProjectionsGet() + EndCol));
                        StatsLock.ResolveIn(boldpen, x0, MyLookup.Top + UserState, x0, MyLookup.Top + UserState + ProjectionsGet() + EndCol);
                        if (left - X > 0.07200000000000001)
                        {
                            StatsLock.PeekTriggers(EndSession(x0, MyLookup.Top + UserState, AddToBookmarks(left, MetadataName), MyLookup.Top + UserState + ProjectionsGet() + EndCol));

                            Purchase TestMethodAnnotations = new Purchase((TRichString)(SomeInt.OptionsR1C1 ? idx.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(idx)), TFlxReadingOrder.Context);

                            double AsString = StatsLock.LengthWorks(TestMethodAnnotations, UIFont, new TPointF(0, 0), null).Width;
                            double direction = Nextpage ? -1 * AsString : AsString;

                            double Metadata = AddToBookmarks((X + left - direction) / 2, MetadataName);

                            StatsLock.AddDependency(TestMethodAnnotations, UIFont, Decoration, StatsLock.RedirectUrl, ref Metadata, MyLookup.Top + UserState + ProjectionsGet(),
                                false, AsString, null);
                        }
                    }
                    X = left;
                }

                double top = PrintHeaders ? ProjectionsGet() : 0;
                top += MyLookup.Top + EndCol + UserState;

                for (int i = ImExplicit.Top - NewProxy.GetTypeName(ImExplicit.Top); i <= ImExplicit.Bottom; i++)
                {
                    int idx = i;
                    if (i < ImExplicit.Top) idx = NewProxy.NoMatch + (i - ImExplicit.Top + NewProxy.GetTypeName(ImExplicit.Top));

                    double bottom = top + EndDelete(idx);
                    if (PrintHeaders)
                    {
                        double x0 = AddToBookmarks(MyLookup.Left + FilePath, MetadataName);
                        double x1 = AddToBookmarks(MyLookup.Left + FilePath + CheckIsFrozen(WriteRole) + EndCol, MetadataName);

                        StatsLock.PeekTriggers(EndSession(x0, top - EndCol, x1, bottom + EndCol));
                        StatsLock.ResolveIn(boldpen, x0, top, x1, top);
                        if (bottom - top > 0.07200000000000001)
                        {
                            StatsLock.PeekTriggers(EndSession(x0, top, x1, bottom));
                            Purchase TestMethodAnnotations = new Purchase((TRichString)idx.ToString(CultureInfo.CurrentCulture), TFlxReadingOrder.Context);
                            double AsString = StatsLock.LengthWorks(TestMethodAnnotations, UIFont, new TPointF(0, 0), null).Width;
                            double direction = Nextpage ? -1 * AsString : AsString;
                            double Metadata = AddToBookmarks(MyLookup.Left + FilePath + (CheckIsFrozen(WriteRole) - direction) / 2, MetadataName);

                            StatsLock.AddDependency(TestMethodAnnotations, UIFont, Decoration, StatsLock.RedirectUrl, ref Metadata, bottom, false, AsString, null);
                        }
                    }
                    top = bottom;
                }
                #endregion

                if (PrintHeaders || UnsafeScope.PrintGridLines)
                {
                    StatsLock.PeekTriggers(ViewportWidth);
                }

                if (PrintHeaders)
                {
                    double x0 = AddToBookmarks(MyLookup.Left + FilePath, MetadataName);
                    double x1 = AddToBookmarks(MyLookup.Left + FilePath + CheckIsFrozen(WriteRole) + EndCol, MetadataName);

                    StatsLock.ResolveIn(boldpen, x1, MyLookup.Top + UserState, AddToBookmarks(MyLookup.Left + CheckIsFrozen(WriteRole) + EndCol + FilePath, MetadataName), top);
                    StatsLock.ResolveIn(boldpen, x0, MyLookup.Top + UserState + ProjectionsGet() + EndCol, AddToBookmarks(X, MetadataName), MyLookup.Top + ProjectionsGet() + EndCol + UserState);
                    
                }

                if (PrintHeaders || UnsafeScope.PrintGridLines)
                {
                    double p = (X - MyLookup.Left - FilePath);
                    double sw = Nextpage ? p : 0;
                    StatsLock.OnRealized(boldpen, AddToBookmarks(MyLookup.Left + FilePath, MetadataName) - sw, MyLookup.Top + UserState,
                        p, top - MyLookup.Top - UserState);
                }
            }
        }


        private TUIRectangle EndSession(double NextTableName, double UserErrorIcon, double Condition, double FailureReason)
        {
            if (NextTableName > Condition) 
				return TUIRectangle.FromLTRB(Condition, UserErrorIcon, NextTableName, FailureReason);
            return TUIRectangle.FromLTRB(NextTableName, UserErrorIcon, Condition, FailureReason);
        }
        protected void MaybeBox(TUIRectangle SubscriptionId, TXlsCellRange LastEventId, bool Easting, DTOObject Tooltip, LeafDefArg InQueryString, bool ByteProperty, ListBuilder RepeatCount)
        {
            TUIRectangle box = TUIRectangle.FromLTRB(SubscriptionId.Left - EndCol, SubscriptionId.Top - EndCol, SubscriptionId.Right + EndCol, SubscriptionId.Bottom + EndCol);
            TUIRectangle CurrentLayer;
            TUIRectangle AllModes;

            if (Nextpage)
            {
                double w2 = Math.Min(box.Width, ProcessAlpha(LastEventId.Left, LastEventId.Right + 1));
                CurrentLayer = new TUIRectangle(box.Right - w2, box.Top, w2, Math.Min(box.Height, TryGetViewData(LastEventId.Top, LastEventId.Bottom + 1)));
            }
            else
            {
                CurrentLayer = new TUIRectangle(box.Left, box.Top, Math.Min(box.Width, ProcessAlpha(LastEventId.Left, LastEventId.Right + 1)), Math.Min(box.Height, TryGetViewData(LastEventId.Top, LastEventId.Bottom + 1)));
            }

            bool hidden = ((LastEventId.RowCount <= 1 && LastEventId.ColCount <= 1) && GetDiagnostics(LastEventId.Top, LastEventId.Left));
            StatsLock.PeekTriggers(box);


            AllModes = SubscriptionId;
            if (!hidden)
            {
                if (Easting)
                {
                    TestArray(LastEventId, SubscriptionId);
                    bool anyHidden = AnyIsHiddenBy(RepeatCount);
                    WasObserved(ref SubscriptionId, LastEventId, Tooltip, ref CurrentLayer, RepeatCount);

                    if (anyHidden) StatsLock.FindValueIndex();
                }
                else
                {
                    double verticalSize = 0;
                    double horizontalSize = 0;

                    StatsLock.PeekTriggers(TUIRectangle.Inflate(box, StateText, StateText));
                    IsOSSuspended(LastEventId, SubscriptionId, Tooltip, out verticalSize, out horizontalSize, ByteProperty);


                    if (IgnoredField || UnsafeScope.PrintHeadings)
                    {
                        if (Nextpage)
                        {
                            AllModes = new TUIRectangle(SubscriptionId.Right - horizontalSize, SubscriptionId.Top, horizontalSize,
                                verticalSize);
                        }
                        else
                        {
                            AllModes = new TUIRectangle(SubscriptionId.Left, SubscriptionId.Top, horizontalSize,
                                verticalSize);
                        }
                        StatsLock.PeekTriggers(AllModes);
                    }
                }
            }

            if (!Easting)
            {
                GetValidTypes(LastEventId, AllModes, InQueryString);
                GetIndentation(LastEventId, AllModes);
                TestUnaryMinus(LastEventId, AllModes);
            }
        }





        private void GetValidTypes(TXlsCellRange Stylizer, TUIRectangle ShowRoot, LeafDefArg NetworkWrites)
        {
            if (UnsafeScope.ObjectCount + 1 > 1)
            {
                MongoMaxKey ty = null;
                if (customNormals != null)
                {
                    ty = customNormals[LockObj].ReadNDigits(Stylizer.Top, Stylizer.Left, Stylizer.Bottom, Stylizer.Right);
                }
                else
                {
                    ty = new MongoMaxKey();
                    for (int objIdx = 1; objIdx <= UnsafeScope.ObjectCount; objIdx++)
                    {
                        TShapeProperties sp = UnsafeScope.GetObjectProperties(objIdx, true);
                        sp.IsDBNullMethod = objIdx;
                        ty.SetMaxSize(sp);
                    }
                }

                NetworkWrites.HashAssemblies(UnsafeScope, ty, Stylizer, ShowRoot, false);
            }
        }

        private void WasObserved(ref TUIRectangle CurrentLayer, TXlsCellRange StartTag, DTOObject EndRegex, ref TUIRectangle AllModes, ListBuilder Attendance)
        {
            WrapperRefTest(ref CurrentLayer, StartTag, EndRegex, ref AllModes, Attendance);
        }


        private void AtomNonDigits(ref TUIRectangle EnumProperty, ref TXlsCellRange NumberUpdated, DTOObject Caption, ref TUIRectangle RootUrl, int ViewName, int DbProvider, ref int SourcePath, ListBuilder StartsWithAny)
        {
            bool DataTokens;
            TXlsCellRange episodeCell = RemoveKey(ViewName, DbProvider, out DataTokens);

            if (episodeCell != null && episodeCell.Top < ViewName)
            {
                if (episodeCell.Left >= NumberUpdated.Left)
                {
                    TUIRectangle newR = MatchMembers(episodeCell.Top, episodeCell.Left, ref EnumProperty, ref NumberUpdated);
                    ShouldBeNull(episodeCell.Left, episodeCell.Top, DbProvider, ViewName, newR, RootUrl, Caption, true, false, ErrorPipeline.CachedText, StartsWithAny);
                }
                SourcePath = episodeCell.Right;
            }
        }

        private void EventEntry(ref TUIRectangle TypeNames, ref TXlsCellRange BookName, DTOObject InsertSQL, ref TUIRectangle PolicyUrl, int Member1, int SequentialId, ref int Exterior, ListBuilder TitlebarHeight)
        {
            bool DataTokens;
            TXlsCellRange episodeCell = RemoveKey(Member1, SequentialId, out DataTokens);

            if (episodeCell != null && (episodeCell.Top != episodeCell.Bottom || episodeCell.Left != episodeCell.Right))
            {
                if (episodeCell.Left < SequentialId || episodeCell.Top < Member1)
                {
                    if (episodeCell.Top >= BookName.Top || episodeCell.Left < BookName.Left)
                    {
                        TUIRectangle newR = MatchMembers(episodeCell.Top, episodeCell.Left, ref TypeNames, ref BookName);
                        ShouldBeNull(episodeCell.Left, episodeCell.Top, SequentialId, Member1, newR, PolicyUrl, InsertSQL, true, false, ErrorPipeline.DataCrc, TitlebarHeight);
                    }
                }

                Exterior = episodeCell.Bottom;
                return;
            }

            if (GetDiagnostics(Member1, SequentialId))
            {
                TUIRectangle newR = MatchMembers(Member1, SequentialId, ref TypeNames, ref BookName);
                ShouldBeNull(SequentialId, Member1, SequentialId, Member1, newR, PolicyUrl, InsertSQL, true, true, ErrorPipeline.DataCrc, TitlebarHeight);
            }
        }

        private void TestEq1(ref TUIRectangle IsReusable, ref TXlsCellRange IsOnlyOneWord, DTOObject IsStaticCall, ref TUIRectangle DbTransaction, int TypExpression, int BeginColumn, ref int BottomPadding, ListBuilder Ruleset)
        {
            bool DataTokens;
            TXlsCellRange episodeCell = RemoveKey(TypExpression, BeginColumn, out DataTokens);


            if (episodeCell == null || (episodeCell.Top == episodeCell.Bottom && episodeCell.Left == episodeCell.Right))
            {
                if (GetDiagnostics(TypExpression, BeginColumn))
                {
                    TUIRectangle newR = MatchMembers(TypExpression, BeginColumn, ref IsReusable, ref IsOnlyOneWord);
                    ShouldBeNull(BeginColumn, TypExpression, BeginColumn, TypExpression, newR, DbTransaction, IsStaticCall, true, true, ErrorPipeline.ResizeCursorH, Ruleset);
                }
            }
            else
            {
                BottomPadding = episodeCell.Bottom;
            }

        }


        private void WrapperRefTest(ref TUIRectangle VerticalRuler, TXlsCellRange IsDefaultValue, DTOObject TriggerFlags, ref TUIRectangle TagSet, ListBuilder Representation)
        {
            #region vars

            double Top = VerticalRuler.Top;
            int maxbottom1 = -1;
            int maxbottom2 = -1;
            int rowHIndex;

            double vOffset;
            #endregion vars

            rowHIndex = IsDefaultValue.Top;

            while (rowHIndex <= IsDefaultValue.Bottom)
            {
                vOffset = 0;
                int ctMaxAllMode = StatsLock.AcceptTypes;
                #region Print headings
                if (IsDefaultValue.Left > 1)
                {
                    if (rowHIndex > maxbottom1)
                    {
                        EventEntry(ref VerticalRuler, ref IsDefaultValue, TriggerFlags, ref TagSet, rowHIndex, IsDefaultValue.Left, ref maxbottom1, Representation);
                    }
                }

                TryGetFilePath(ref VerticalRuler, IsDefaultValue, TriggerFlags, ref TagSet, rowHIndex, Top, ref vOffset, Representation);

                if (rowHIndex > maxbottom2)
                {
                    TestEq1(ref VerticalRuler, ref IsDefaultValue, TriggerFlags, ref TagSet, rowHIndex, IsDefaultValue.Right, ref maxbottom2, Representation);
                }

                if (Representation == ListBuilder.TheArguments)
                {
                    StatsLock.GetMaximaPair(rowHIndex - IsDefaultValue.Top, ctMaxAllMode);
                }
                #endregion

                Top += EndDelete(rowHIndex);
                rowHIndex++;
            }
        }

        private void TryGetFilePath(ref TUIRectangle BeepCount, TXlsCellRange IsSpecialName, DTOObject EmailValidator, ref TUIRectangle Component1, int OPIdentifier, double PaidDate, ref double NonceContext, ListBuilder IsInCallback)
        {
            #region vars

            int previousCol;
            int idx = -1;

            TUIRectangle maxAllMode;

            int initialCol0;
            int finalCol0;

            #endregion vars
            initialCol0 = SomeInt.ColToIndex(OPIdentifier, IsSpecialName.Left);
            finalCol0 = SomeInt.ColToIndex(OPIdentifier, IsSpecialName.Right);
            previousCol = IsSpecialName.Left;

            for (int j = initialCol0; j <= finalCol0; j++)
            {
                int cl = SomeInt.ColFromIndex(OPIdentifier, j);
                if (cl > IsSpecialName.Right || cl < IsSpecialName.Left) continue;

                #region Print headings
                if (OPIdentifier > 1 && OPIdentifier == IsSpecialName.Top)
                {
                    if (cl > idx)
                    {
                        AtomNonDigits(ref BeepCount, ref IsSpecialName, EmailValidator, ref Component1, OPIdentifier, cl, ref idx, IsInCallback);
                    }
                }

                for (int i = previousCol; i < cl; i++)
                {
                    NonceContext += IsNull(i);
                }
                previousCol = cl;

                if (cl >= IsSpecialName.Left && cl <= IsSpecialName.Right && !GetDiagnostics(OPIdentifier, cl))
                {
                    if (Nextpage)
                    {
                        maxAllMode = TUIRectangle.FromLTRB(BeepCount.Right - (NonceContext + IsNull(cl)), PaidDate, BeepCount.Right - NonceContext, PaidDate + EndDelete(OPIdentifier));
                    }
                    else
                    {
                        maxAllMode = TUIRectangle.FromLTRB(BeepCount.Left + NonceContext, PaidDate, BeepCount.Left + (NonceContext + IsNull(cl)), PaidDate + EndDelete(OPIdentifier));
                    }

                    ShouldBeNull(cl, OPIdentifier, cl, OPIdentifier, maxAllMode, Component1, EmailValidator, true, false, ErrorPipeline.CachedText, IsInCallback);
                }
                #endregion

            }
            for (int i = previousCol; i <= IsSpecialName.Right; i++)
            {
                NonceContext += IsNull(i);
            }
        }

        private static TUIDashStyle ParseAstType(TFlxBorderStyle RegistrantName)
        {
            switch (RegistrantName)
            {
                case TFlxBorderStyle.Dashed:
                case TFlxBorderStyle.Medium_dashed:
                    return TUIDashStyle.Dash;

                case TFlxBorderStyle.Dash_dot:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Slanted_dash_dot:
                    return TUIDashStyle.DashDot;

                case TFlxBorderStyle.Dash_dot_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                    return TUIDashStyle.DashDotDot;

                case TFlxBorderStyle.Dotted:
                    return TUIDashStyle.Dot;

                default:
                    return TUIDashStyle.Solid;
            }
        }


        private static TFlxOneBorder FixParent(TFlxBorders Chrome, SqlCeDialect Ethnicity)
        {
            switch (Ethnicity)
            {
                case SqlCeDialect.LockSlim: return Chrome.Left;
                case SqlCeDialect.UsingScopes: return Chrome.Top;
                case SqlCeDialect.Delegation: return Chrome.Right;
                case SqlCeDialect.YyTable: return Chrome.Bottom;
                default: FlxMessages.ThrowException(FlxErr.ErrInternal); return Chrome.Left;
            }
        }

        /// <summary>
        /// This method is faster than comparing border.Style > borderb.Style because Excel border weights don't coincide with the TFlxBorderStyle enumeration.
        /// </summary>
        private static int ReadElem(TFlxBorderStyle RuntimeVersion)
        {
            switch (RuntimeVersion)
            {
                case TFlxBorderStyle.None:
                    return 0;
                case TFlxBorderStyle.Hair:
                    return 1;
                case TFlxBorderStyle.Thin:
                    return 2;
                case TFlxBorderStyle.Dotted:
                    return 3;
                case TFlxBorderStyle.Dashed:
                    return 4;

                case TFlxBorderStyle.Dash_dot:
                    return 5;
                case TFlxBorderStyle.Dash_dot_dot:
                    return 6;

                case TFlxBorderStyle.Medium:
                    return 7;

                case TFlxBorderStyle.Medium_dashed:
                    return 8;

                case TFlxBorderStyle.Medium_dash_dot:
                    return 9;

                case TFlxBorderStyle.Medium_dash_dot_dot:
                    return 10;

                case TFlxBorderStyle.Slanted_dash_dot:
                    return 11;

                case TFlxBorderStyle.Thick:
                    return 12;

                case TFlxBorderStyle.Double:
                    return 13;
            };

            return 0;
        }

        private TFlxOneBorder ReadXmlIdent(TFlxFormat WhereKeyword, int TokenValidator, int OutputCache, TXlsCellRange Charset, SqlCeDialect IsFooBarred, SqlCeDialect NewRangeStart)
        {
            if (WhereKeyword == null)
            {
                if (TokenValidator < Charset.Top || TokenValidator > Charset.Bottom || OutputCache < Charset.Left || OutputCache > Charset.Right) return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                return FixParent(PrintInteger(TokenValidator, OutputCache).Borders, NewRangeStart);
            }
            TFlxOneBorder result = FixParent(WhereKeyword.Borders, IsFooBarred);

            if (TokenValidator < Charset.Top || TokenValidator > Charset.Bottom || OutputCache < Charset.Left || OutputCache > Charset.Right) return result;

            TFlxOneBorder adjacentBorder = FixParent(PrintInteger(TokenValidator, OutputCache).Borders, NewRangeStart);

            if (ReadElem(adjacentBorder.Style) > ReadElem(result.Style)) return adjacentBorder;

            return result;
        }

        private TFlxBorders CloseOver(int AcceptCharset, int IsLaunchingNew, TXlsCellRange UrlReferrer)
        {
            bool isRepeated;
            return WillFireOn(AcceptCharset, IsLaunchingNew, false, UrlReferrer, out isRepeated);
        }

        private TFlxBorders WillFireOn(int TestProperty1, int AllNodes, bool FilterString, TXlsCellRange NumJobsFired, out bool Transition)
        {
            TFlxBorders result = new TFlxBorders();
            TFlxFormat fmt;

            if (TestProperty1 < NumJobsFired.Top || TestProperty1 > NumJobsFired.Bottom || AllNodes < NumJobsFired.Left || AllNodes > NumJobsFired.Right)
            {
                fmt = null;
            }
            else
            {
                fmt = PrintInteger(TestProperty1, AllNodes);
            }
            result.Top = ReadXmlIdent(fmt, TestProperty1 - 1, AllNodes, NumJobsFired, SqlCeDialect.UsingScopes, SqlCeDialect.YyTable);
            result.Left = ReadXmlIdent(fmt, TestProperty1, AllNodes - 1, NumJobsFired, SqlCeDialect.LockSlim, SqlCeDialect.Delegation);

            if (!FilterString)
            {
                result.Bottom = ReadXmlIdent(fmt, TestProperty1 + 1, AllNodes, NumJobsFired, SqlCeDialect.YyTable, SqlCeDialect.UsingScopes);
                result.Right = ReadXmlIdent(fmt, TestProperty1, AllNodes + 1, NumJobsFired, SqlCeDialect.Delegation, SqlCeDialect.LockSlim);
            }

            if (fmt != null)
            {
                result.DiagonalStyle = fmt.Borders.DiagonalStyle;
                result.Diagonal = fmt.Borders.Diagonal;
                Transition = fmt.FillPattern.Pattern > TFlxPatternStyle.None;
            }
            else
            {
                Transition = false;
            }

            IsSelectedPage(TestProperty1, AllNodes, result);
            return result;
        }

        private void IsSelectedPage(int IsNestedPublic, int FavoriteFlavor, TFlxBorders FloatGlobalId)
        {
            TXlsCellRange ignored = null;
            bool IsOk = false;

            if (IsNestedPublic <= FlxConsts.Max_Rows + 1 && FavoriteFlavor <= FlxConsts.Max_Columns + 1) ignored = RemoveKey(IsNestedPublic, FavoriteFlavor, out IsOk);

            if (ignored != null && IsOk)
            {
                if (IsNestedPublic > ignored.Top) FloatGlobalId.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                if (IsNestedPublic < ignored.Bottom) FloatGlobalId.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                if (FavoriteFlavor > ignored.Left) FloatGlobalId.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                if (FavoriteFlavor < ignored.Right) FloatGlobalId.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
            }
        }

        private double AddBinding(TFlxBorders SelectedText, SqlCeDialect BaseTimeUtc)
        {
            TFlxOneBorder border = FixParent(SelectedText, BaseTimeUtc);
            if (border.Style == TFlxBorderStyle.None) return 0;
            if (border.Style == TFlxBorderStyle.Double) return FillRectangle(TFlxBorderStyle.Thin) * 0.36 - TextBuffer * BlobNotFound + ResponseUri;
            return FillRectangle(border.Style) * 0.36 - TextBuffer * BlobNotFound;
        }

        private double FillRectangle(TFlxBorderStyle Param1)
        {
            switch (Param1)
            {
                case TFlxBorderStyle.None:
                case TFlxBorderStyle.Hair:
                    return 0.5 / 3.0 * BlobNotFound;

                case TFlxBorderStyle.Medium:
                case TFlxBorderStyle.Medium_dashed:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                case TFlxBorderStyle.Slanted_dash_dot:
                    return 2 * BlobNotFound;

                case TFlxBorderStyle.Thick:
                    return 3 * BlobNotFound;

                default:
                    return 1 * BlobNotFound;
            }
        }

        private void AddDirectory(TUIPen ItemsMoved, TUIColor RequestedSeats, TFlxBorderStyle Created)
        {
            if (ItemsMoved.Color != RequestedSeats)
            {
                ItemsMoved.Color = RequestedSeats;
            }

            TUIDashStyle DashStyle = ParseAstType(Created);
            if (ItemsMoved.DashStyle != DashStyle)
            {
                ItemsMoved.DashStyle = DashStyle;
            }

            double width = FillRectangle(Created);
            ItemsMoved.Width = width * Expanded / 100;
        }

        private void TestFindOne(int IsLcid, int SelectedItem, int AllocSize, int HomePath, TXlsCellRange DropDatabase, SqlCeDialect Synthesized, SqlCeDialect Counter7, 
          TFlxBorderStyle StepOver, bool RetrieveRowKey, out TFlxBorders InsertionTime, out double TestString, out TFlxBorders InvalidXri, out double SendCallbacks, out double SqlFilter)
        {
            InsertionTime = CloseOver(IsLcid, SelectedItem, DropDatabase);
            TestString = AddBinding(InsertionTime, Synthesized);
            
            InvalidXri = null;
            if (IsLcid + AllocSize >= 1 && IsLcid + AllocSize <= FlxConsts.Max_Rows + 1 && SelectedItem + HomePath >= 1 && SelectedItem + HomePath <= FlxConsts.Max_Columns + 1)
                InvalidXri = CloseOver(IsLcid + AllocSize, SelectedItem + HomePath, DropDatabase);
            
            SendCallbacks = TestString;
            if (InvalidXri != null) SendCallbacks = AddBinding(InvalidXri, Synthesized);
            SqlFilter = Math.Max(SendCallbacks, TestString);
            
            if (RetrieveRowKey)
            {
                SqlFilter = -SqlFilter - 0.36 * BlobNotFound;
                SendCallbacks = -SendCallbacks - 0.36 * BlobNotFound;
                TestString = -TestString - 0.36 * BlobNotFound;
                return;
            }

            bool di1 = FixParent(InsertionTime, Synthesized).Style == TFlxBorderStyle.Double;
            bool di2 = InvalidXri != null && FixParent(InvalidXri, Synthesized).Style == TFlxBorderStyle.Double;
            bool di3 = false;

            if (StepOver != TFlxBorderStyle.Double && (di1 ^ di2))
            {
                di3 = WordBoundary6(IsLcid, SelectedItem, DropDatabase, Synthesized, Counter7);
            }

            if ((di1 && di2) || (di1 && di3) || (di2 && di3))
            {
                double adjust = 2 * ResponseUri;
                SqlFilter -= adjust;
                SendCallbacks -= adjust;
                TestString -= adjust;
            }
        }

        private bool WordBoundary6(int TestClient, int SourceFooValue, TXlsCellRange RootNamespace, SqlCeDialect ShowHelp, SqlCeDialect OpeningBracket)
        {
            int row = 0;
            int col = 0;
            switch (ShowHelp)
            {
                case SqlCeDialect.LockSlim:
                    col = -1;
                    break;
                case SqlCeDialect.Delegation:
                    col = 1;
                    break;
                case SqlCeDialect.UsingScopes:
                    row = -1;
                    break;
                case SqlCeDialect.YyTable:
                    row = 1;
                    break;

            }

            if (TestClient + row >= 1 && TestClient + row <= FlxConsts.Max_Rows + 1 && SourceFooValue + col >= 1 && SourceFooValue + col <= FlxConsts.Max_Columns + 1)
            {
                return FixParent(CloseOver(TestClient + row, SourceFooValue + col, RootNamespace), OpeningBracket).Style == TFlxBorderStyle.Double;
            }

            return false;
        }

        private void FillList(TFlxBorders DivisibleBy, TFlxBorders Mapped, SqlCeDialect EventType, ref double ExceptionCode, ref double BodyHandler)
        {
            bool faP = FixParent(DivisibleBy, EventType).Style == TFlxBorderStyle.Double;
            bool fbP = Mapped != null && FixParent(Mapped, EventType).Style == TFlxBorderStyle.Double;

            if (faP && !fbP)
            {
                double adjust = 2 * ResponseUri;
                BodyHandler = ExceptionCode;
                ExceptionCode = ExceptionCode - adjust;
                return;
            }

            if (fbP && !faP)
            {
                double adjust = 2 * ResponseUri;
                ExceptionCode = BodyHandler;
                BodyHandler = BodyHandler - adjust;
            }
        }

        private void Test0x0(int Valufffff, int Between, TFlxBorders DbAccessor, TFlxDiagonalBorder IsGranted, SqlCeDialect LessSource, SqlCeDialect MasterStatus, ref double IsEmptyElement)
        {
            if (DbAccessor == null) return;

            if (DbAccessor.DiagonalStyle == TFlxDiagonalBorder.Both || DbAccessor.DiagonalStyle == IsGranted)
            {
                if (DbAccessor.Diagonal.Style == TFlxBorderStyle.Double)
                {
                    TXlsCellRange cr = null;
                    bool DataTokens = false;
                    if (Valufffff <= FlxConsts.Max_Rows + 1 && Between <= FlxConsts.Max_Columns + 1)
                    {
                        cr = RemoveKey(Valufffff, Between, out DataTokens);
                    }


                    if (cr != null && DataTokens)
                    {
                        switch (MasterStatus)
                        {
                            case SqlCeDialect.LockSlim:
                                if (Between != cr.Left) return;
                                break;

                            case SqlCeDialect.Delegation:
                                if (Between != cr.Right) return;
                                break;

                            default:
                                FlxMessages.ThrowException(FlxErr.ErrInternal);
                                break;
                        }

                        switch (LessSource)
                        {
                            case SqlCeDialect.UsingScopes:
                                if (Valufffff != cr.Top) return;
                                break;

                            case SqlCeDialect.YyTable:
                                if (Valufffff != cr.Bottom) return;
                                break;

                            default:
                                FlxMessages.ThrowException(FlxErr.ErrInternal);
                                break;

                        }
                    }

                    IsEmptyElement -= RequestedScope;
                }
            }
        }

        private void TestIntersect(int IsExpanded, int GuidProperty, int TimerService, int Values1, int ProviderTypes, TXlsCellRange MemberName, SqlCeDialect SomeProperty, TUIPen Invoker, 
        TUIColor ShowMinButton, TFlxBorderStyle MasterColumn, double Adapter, double DownloadedPath, double CreatedOnUtc, double RequestGender, bool ExitToken, bool MenuOrder, bool ValueTwo, double  MapValue)
        {
            AddDirectory(Invoker, ShowMinButton, MasterColumn);

            if (ExitToken)
            {
                TFlxBorders rightBorders;
                double rightSz;
                TFlxBorders rightNext;
                double rightNextSz;
                double rightMax;

                TFlxBorders leftBorders;
                double leftSz;
                TFlxBorders leftNext;
                double leftNextSz;
                double leftMax;

                TestFindOne(TimerService, Values1, ProviderTypes, 0, MemberName, SqlCeDialect.Delegation, SomeProperty, MasterColumn, ValueTwo, out rightBorders, out rightSz, out rightNext, out rightNextSz, out rightMax);
                TestFindOne(IsExpanded, GuidProperty, ProviderTypes, 0, MemberName, SqlCeDialect.LockSlim, SomeProperty, MasterColumn, MenuOrder, out leftBorders, out leftSz, out leftNext, out leftNextSz, out leftMax);

                if (MasterColumn == TFlxBorderStyle.Double)
                {
                    FillList(leftBorders, leftNext, SqlCeDialect.LockSlim, ref leftSz, ref leftNextSz);
                    FillList(rightBorders, rightNext, SqlCeDialect.Delegation, ref rightSz, ref rightNextSz);

                    Test0x0(TimerService, GuidProperty, leftBorders, TFlxDiagonalBorder.DiagDown, SqlCeDialect.UsingScopes, SqlCeDialect.LockSlim, ref leftSz);
                    Test0x0(TimerService, Values1, rightBorders, TFlxDiagonalBorder.DiagUp, SqlCeDialect.UsingScopes, SqlCeDialect.Delegation, ref rightSz);
                    Test0x0(TimerService - 1, GuidProperty, leftNext, TFlxDiagonalBorder.DiagUp, SqlCeDialect.YyTable, SqlCeDialect.LockSlim, ref leftNextSz);
                    Test0x0(TimerService - 1, Values1, rightNext, TFlxDiagonalBorder.DiagDown, SqlCeDialect.YyTable, SqlCeDialect.Delegation, ref rightNextSz);

                    StatsLock.ResolveIn(Invoker, AddToBookmarks(Adapter - leftNextSz, MapValue), DownloadedPath + ProviderTypes * ResponseUri, AddToBookmarks(CreatedOnUtc + rightNextSz, MapValue), RequestGender + ProviderTypes * ResponseUri);
                    StatsLock.ResolveIn(Invoker, AddToBookmarks(Adapter - leftSz, MapValue), DownloadedPath - ProviderTypes * ResponseUri, AddToBookmarks(CreatedOnUtc + rightSz, MapValue), RequestGender - ProviderTypes * ResponseUri);
                }
                else
                {
                    StatsLock.ResolveIn(Invoker, AddToBookmarks(Adapter - leftMax, MapValue), DownloadedPath, AddToBookmarks(CreatedOnUtc + rightMax, MapValue), RequestGender);
                }

            }
            else
            {
                TFlxBorders bottomBorders;
                double bottomSz;
                TFlxBorders bottomNext;
                double bottomNextSz;
                double bottomMax;

                TFlxBorders topBorders;
                double topSz;
                TFlxBorders topNext;
                double topNextSz;
                double topMax;

                TestFindOne(TimerService, Values1, 0, ProviderTypes, MemberName, SqlCeDialect.YyTable, SomeProperty, MasterColumn, ValueTwo, out bottomBorders, out bottomSz, out bottomNext, out bottomNextSz, out bottomMax);
                TestFindOne(IsExpanded, GuidProperty, 0, ProviderTypes, MemberName, SqlCeDialect.UsingScopes, SomeProperty, MasterColumn, MenuOrder, out topBorders, out topSz, out topNext, out topNextSz, out topMax);

                if (MasterColumn == TFlxBorderStyle.Double)
                {
                    FillList(topBorders, topNext, SqlCeDialect.UsingScopes, ref topSz, ref topNextSz);
                    FillList(bottomBorders, bottomNext, SqlCeDialect.YyTable, ref bottomSz, ref bottomNextSz);

                    Test0x0(IsExpanded, Values1, topBorders, TFlxDiagonalBorder.DiagDown, SqlCeDialect.UsingScopes, SqlCeDialect.LockSlim, ref topSz);
                    Test0x0(TimerService, Values1, bottomBorders, TFlxDiagonalBorder.DiagUp, SqlCeDialect.YyTable, SqlCeDialect.LockSlim, ref bottomSz);
                    Test0x0(IsExpanded, Values1 - 1, topNext, TFlxDiagonalBorder.DiagUp, SqlCeDialect.UsingScopes, SqlCeDialect.Delegation, ref topNextSz);
                    Test0x0(TimerService, Values1 - 1, bottomNext, TFlxDiagonalBorder.DiagDown, SqlCeDialect.YyTable, SqlCeDialect.Delegation, ref bottomNextSz);

                    StatsLock.ResolveIn(Invoker, AddToBookmarks(Adapter - ProviderTypes * ResponseUri, MapValue), DownloadedPath - topSz, AddToBookmarks(CreatedOnUtc - ProviderTypes * ResponseUri, MapValue), RequestGender + bottomSz);
                    StatsLock.ResolveIn(Invoker, AddToBookmarks(Adapter + ProviderTypes * ResponseUri, MapValue), DownloadedPath - topNextSz, AddToBookmarks(CreatedOnUtc + ProviderTypes * ResponseUri, MapValue), RequestGender + bottomNextSz);

                }
                else
                {
                    StatsLock.ResolveIn(Invoker, AddToBookmarks(Adapter, MapValue), DownloadedPath - topMax, AddToBookmarks(CreatedOnUtc, MapValue), RequestGender + bottomMax);
                }
            }
        }

        private void HandleAsync(TXlsCellRange Schedule, int IsMandatory, int SourceFilePath, int Mapped3, int IsComImport, bool FilteredItems, out double ModeKind, out double Logging, out double UniqueID, out double FormatProvider)
        {
            TFlxBorders di1 = CloseOver(IsMandatory, SourceFilePath, Schedule);
            TFlxBorders di2 = CloseOver(Mapped3, IsComImport, Schedule);

            ModeKind = 0;
            Logging = 0;
            UniqueID = 0;
            FormatProvider = 0;

            if (di1 != null)
            {
                if (FilteredItems)
                {
                    if (di1.Bottom.Style == TFlxBorderStyle.Double)
                        UniqueID = ResponseUri;
                }
                else
                {
                    if (di1.Top.Style == TFlxBorderStyle.Double)
                        UniqueID = ResponseUri;
                }

                if (di1.Left.Style == TFlxBorderStyle.Double)
                    ModeKind = ResponseUri;
            }

            if (di2 != null)
            {
                if (FilteredItems)
                {
                    if (di2.Top.Style == TFlxBorderStyle.Double)
                        FormatProvider = ResponseUri;
                }
                else
                {
                    if (di2.Bottom.Style == TFlxBorderStyle.Double)
                        FormatProvider = ResponseUri;
                }

                if (di2.Right.Style == TFlxBorderStyle.Double)
                    Logging = ResponseUri;
            }
        }

        private void RebuildTree(TUIPen ExtraParam, TFlxBorders Boolean2, double MemberProvider, double Yellow, double ConstantValue, double OpenCount, TXlsCellRange CaretBrush, TXlsCellRange CreationDate)
        {
            #region Variables

            double sz1;
            double sz2;
            double dia1SzR3;
            double diaSz;
            #endregion Variables

            switch (Boolean2.DiagonalStyle)
            {
                case TFlxDiagonalBorder.DiagDown:
                    {

                         HandleAsync(CaretBrush, CreationDate.Top, CreationDate.Left, CreationDate.Bottom, CreationDate.Right, false, out sz1, out sz2, out dia1SzR3, out diaSz);
                         StatsLock.ResolveIn(ExtraParam, MemberProvider + RequestedScope + sz1, Yellow + dia1SzR3, ConstantValue - sz2, OpenCount - RequestedScope - diaSz);
                         StatsLock.ResolveIn(ExtraParam, MemberProvider + sz1, Yellow + RequestedScope + dia1SzR3, ConstantValue - RequestedScope - sz2, OpenCount - diaSz);
                         return;
                    }
                case TFlxDiagonalBorder.Both:
                    {


                         HandleAsync(CaretBrush, CreationDate.Top, CreationDate.Left, CreationDate.Bottom, CreationDate.Right, false, out sz1, out sz2, out dia1SzR3, out diaSz);
                         TPointF A1 = new TPointF(MemberProvider + RequestedScope + sz1, Yellow + dia1SzR3);
                         TPointF A2 = new TPointF(ConstantValue - sz2, OpenCount - RequestedScope - diaSz);
                         TPointF B1 = new TPointF(MemberProvider + sz1, Yellow + RequestedScope + dia1SzR3);
                         TPointF B2 = new TPointF(ConstantValue - RequestedScope - sz2, OpenCount - diaSz);

                         HandleAsync(CaretBrush, CreationDate.Bottom, CreationDate.Left, CreationDate.Top, CreationDate.Right, true, out sz1, out sz2, out dia1SzR3, out diaSz);
                         TPointF C1 = new TPointF(MemberProvider + RequestedScope + sz1, OpenCount - dia1SzR3);
                         TPointF C2 = new TPointF(ConstantValue - sz2, Yellow + RequestedScope + diaSz);
                         TPointF D1 = new TPointF(MemberProvider + sz1, OpenCount - RequestedScope - dia1SzR3);
                         TPointF D2 = new TPointF(ConstantValue - RequestedScope - sz2, Yellow + diaSz);

                         TPointF P = new TPointF((MemberProvider + ConstantValue) / 2, (Yellow + OpenCount) / 2);
                         double minhoriz = 0;
                         double minvert = 0;
                         double ratio = 0;
                         if (ConstantValue - MemberProvider > 0) ratio = (OpenCount - Yellow) / (ConstantValue - MemberProvider);
                         if (ratio != 0)
                         {
                             minhoriz = RequestedScope *
                                 (1 + 1 / ratio) / 2;
                             minvert = RequestedScope * (1 + ratio) / 2;
                         }

                         //Points may be different enough- so we must draw both lines.
                         StatsLock.GroupContains(ExtraParam, new TPointF[] { A1, new TPointF(P.X, P.Y - minvert), D2 });
                         StatsLock.GroupContains(ExtraParam, new TPointF[] { B1, new TPointF(P.X - minhoriz, P.Y), D1 });
                         StatsLock.GroupContains(ExtraParam, new TPointF[] { C1, new TPointF(P.X, P.Y + minvert), B2 });
                         StatsLock.GroupContains(ExtraParam, new TPointF[] { A2, new TPointF(P.X + minhoriz, P.Y), C2 });
                         return;
                    }

                case TFlxDiagonalBorder.DiagUp:
                    {

                         HandleAsync(CaretBrush, CreationDate.Bottom, CreationDate.Left, CreationDate.Top, CreationDate.Right, true, out sz1, out sz2, out dia1SzR3, out diaSz);
                         StatsLock.ResolveIn(ExtraParam, MemberProvider + RequestedScope + sz1, OpenCount - dia1SzR3, ConstantValue - sz2, Yellow + RequestedScope + diaSz);
                         StatsLock.ResolveIn(ExtraParam, MemberProvider + sz1, OpenCount - RequestedScope - dia1SzR3, ConstantValue - RequestedScope - sz2, Yellow + diaSz);
                         return;
                    }
            }
        }




        private void ReadCodeWScope(TUIPen OldProxy, TFlxBorders MemberContext, double ReflectionEx, double FailCounter, int BundleState, int Millis, TXlsCellRange Imports, TXlsCellRange FieldsToSend)
        {
            if (MemberContext == null || MemberContext.DiagonalStyle == TFlxDiagonalBorder.None) return; 
			if (BundleState != FieldsToSend.Top || Millis != FieldsToSend.Left) return; //We only do the diagonal in the area topleft point,

            double Right = ReflectionEx + ProcessAlpha(FieldsToSend.Left, FieldsToSend.Right + 1);
            double Bottom = FailCounter + TryGetViewData(FieldsToSend.Top, FieldsToSend.Bottom + 1);

            AddDirectory(OldProxy, FromName(MemberContext.Diagonal.Color), MemberContext.Diagonal.Style);


            if (MemberContext.Diagonal.Style != TFlxBorderStyle.Double)
            {
                switch (MemberContext.DiagonalStyle)
                {

                    case TFlxDiagonalBorder.DiagDown:
                        StatsLock.ResolveIn(OldProxy, ReflectionEx, FailCounter, Right, Bottom);
                        return;
                    case TFlxDiagonalBorder.Both:
                        StatsLock.ResolveIn(OldProxy, ReflectionEx, FailCounter, Right, Bottom);
                        StatsLock.ResolveIn(OldProxy, ReflectionEx, Bottom, Right, FailCounter);
                        return;
                    case TFlxDiagonalBorder.DiagUp:
                        StatsLock.ResolveIn(OldProxy, ReflectionEx, Bottom, Right, FailCounter);
                        return;
                }

            }
            else
                RebuildTree(OldProxy, MemberContext, ReflectionEx, FailCounter, Right, Bottom, Imports, FieldsToSend);


        }

        private static bool IsCapped(TFlxBorders SelectAll, ref SparkleBubbles SupportsMeta, ref SparkleBubbles MovedItems, bool PackageId, 
            ref bool ShouldBeMapped, out bool Succeeded)
        {
            Succeeded = false;
            bool saDia = ShouldBeMapped;
            ShouldBeMapped = (SelectAll.DiagonalStyle != TFlxDiagonalBorder.None && SelectAll.DiagonalStyle != TFlxDiagonalBorder.DiagDown && SelectAll.Diagonal.Style == TFlxBorderStyle.Double);

            if (saDia) return true;
     
            if (SelectAll.Left.Style == TFlxBorderStyle.Double)
                return true;
           
            if (SupportsMeta.BinFolder == TFlxBorderStyle.Double) 
                return true;

            if (SelectAll.DiagonalStyle != TFlxDiagonalBorder.None && SelectAll.DiagonalStyle != TFlxDiagonalBorder.DiagUp &&
                SelectAll.Diagonal.Style == TFlxBorderStyle.Double)
                return true;

            int Rules = PackageId ? ReadElem(MovedItems.CSByte) : ReadElem(SelectAll.Top.Style);
            Succeeded = ReadElem(SelectAll.Left.Style) > Rules || ReadElem(SupportsMeta.BinFolder) > Rules;
            return Succeeded;
        }

        private static bool PointCount(TFlxBorders RelativeUrl, ref SparkleBubbles ThreadStack, ref SparkleBubbles InlineResults, bool MidName, 
            ref bool ABoolean, out bool Writes)
        {
            Writes = false;
            bool saDia = ABoolean;
        
            ABoolean = (RelativeUrl.DiagonalStyle != TFlxDiagonalBorder.None && RelativeUrl.DiagonalStyle != TFlxDiagonalBorder.DiagDown && RelativeUrl.Diagonal.Style == TFlxBorderStyle.Double);
            if (saDia) return true;
            
            if (RelativeUrl.Top.Style == TFlxBorderStyle.Double)
                return true;
           
            if (InlineResults.CSByte == TFlxBorderStyle.Double) 
                return true;
        
            if (RelativeUrl.DiagonalStyle != TFlxDiagonalBorder.None && RelativeUrl.DiagonalStyle != TFlxDiagonalBorder.DiagUp &&
                RelativeUrl.Diagonal.Style == TFlxBorderStyle.Double)
                return true;
          
            int Rules = MidName ? ReadElem(ThreadStack.BinFolder) : ReadElem(RelativeUrl.Left.Style);
            Writes = ReadElem(RelativeUrl.Top.Style) > Rules || ReadElem(InlineResults.CSByte) > Rules;
            return Writes;
        }

        internal void IsOSSuspended(TXlsCellRange IsModified, TUIRectangle IsGenericType, DTOObject AstNodes, out double ParsedValue, out double IsShuttingDown, bool LockOwners)
        {
			using (TUIPen pen = TUIPen.Create(Colors.Black))
			{
				UnmapMember(IsModified, IsGenericType, pen, LockOwners);
				double dt;
				double dl;

				CreateSibling(IsModified, IsGenericType, IsGenericType.Right, pen, AstNodes, LockOwners, out dt, out dl);

				//dl and dt now are the positions of the out of range border for horizontal and vertical axis.
				ParsedValue = (dt - IsGenericType.Top);
				IsShuttingDown = (dl - IsGenericType.Left);
			}
        }

        private void UnmapMember(TXlsCellRange ServiceCtor, TUIRectangle FindNextText, TUIPen AuthorName, bool Conference)
        {
            int i = ServiceCtor.Top;
            int idx = 0;
            double Top = FindNextText.Top;
            double Left = FindNextText.Left;
            bool[] MappingModel = new bool[ServiceCtor.ColCount + 1];
            SparkleBubbles[] PlaceChanges = new SparkleBubbles[ServiceCtor.ColCount + 1];
            while (i <= ServiceCtor.Bottom + 1)
            {
                idx = ServiceCtor.Left;
                Left = FindNextText.Left;
                double logLeft = Left;
                int logCol = idx;
                bool logIsDia = false;
                TUIColor logColor = Colors.White;
                TFlxBorderStyle logBorder = TFlxBorderStyle.None;
                bool logged = false;

                int col = Math.Min(ServiceCtor.Right, FlxConsts.Max_Columns + 1);
                bool VisiblePrecondition = false;
                while (idx <= col + 1)
                {
                    TXlsCellRange displacedCell = null;
                    bool isHidden;
                    if (i <= FlxConsts.Max_Rows + 1 && idx <= FlxConsts.Max_Columns + 1)
                    {
                        displacedCell = RemoveKey(i, idx, out isHidden);
                    }

                    TUIColor connectingDot = DefaultMessage;
                    TFlxBorderStyle dotBorder = TFlxBorderStyle.Hair;
                    bool visible = false;
                    bool isDia = false;
                    bool isPen = false;
                    TFlxBorders CF = null;
                    #region Cell Borders

                    SparkleBubbles SP;
                    SP = new SparkleBubbles();

                    if (idx <= col)
                    {
                        bool isCoveredCell;
                        TFlxBorders colB = WillFireOn(i, idx, true, ServiceCtor, out isCoveredCell);
                        CF = colB;

                        int colC = idx - ServiceCtor.Left + 1;
                        SP = PlaceChanges[colC];
                        PlaceChanges[colC].BinFolder = colB.Left.Style;
                        PlaceChanges[colC].CSByte = colB.Top.Style;


                        ReadCodeWScope(AuthorName, colB, Left, Top, i, idx, ServiceCtor, displacedCell);

                        isPen = IsCapped(colB, ref SP, ref PlaceChanges[colC - 1], true, ref VisiblePrecondition, out isDia);

                        bool BitOrder = IgnoredField;
                        if (isCoveredCell || MappingModel[idx - ServiceCtor.Left]) BitOrder = false;
                        MappingModel[idx - ServiceCtor.Left] = isCoveredCell;

                        int lastCol = Conference ? ServiceCtor.Bottom + 1 : ServiceCtor.Bottom;
                        visible = BitOrder && (i > ServiceCtor.Top && i <= lastCol);

                        dotBorder = colB.Top.Style;
                        if (dotBorder != TFlxBorderStyle.None)
                        {
                            connectingDot = FromName(colB.Top.Color);
                            visible = true;
                        }
                    }
                    else
                    {
                        visible = false;
                    }
                    if (displacedCell != null && displacedCell.Top < i) visible = false;
                    #endregion Cell Borders


                    bool drawHere = (connectingDot != logColor || dotBorder != logBorder) || isPen;
                    if (logged && (!visible || drawHere))
                    {
                        TestIntersect(i, logCol, i, idx - 1, -1, ServiceCtor, SqlCeDialect.UsingScopes, AuthorName, logColor, logBorder, logLeft, Top, Left, Top, true, logIsDia, isDia, FindNextText.Left + FindNextText.Right);
                    }

                    if (visible && (!logged || drawHere))
                    {
                        logLeft = Left;
                    
                        logCol = idx;
                        bool dir = false;
                        if (CF != null) IsCapped(CF, ref SP, ref PlaceChanges[idx - ServiceCtor.Left + 1 - 1], false, ref dir, out logIsDia);
                    }

                    logged = visible;
                    logColor = connectingDot;
                    logBorder = dotBorder;
                    if (idx <= ServiceCtor.Right) Left += IsNull(idx);
                    idx++;

                }
                if (i <= ServiceCtor.Bottom) Top += EndDelete(i);
                i++;
            }
        }

        private void CreateSibling(TXlsCellRange LastExtent, TUIRectangle Longitude, double Behaviors, TUIPen ClientMode, DTOObject ReturnToUrl, bool RunTicks, out double RawValue, out double RegexValidator)
        {
            int i = LastExtent.Left;
            int idx;

            RegexValidator = Longitude.Left;
            RawValue = Longitude.Top;

            bool[] MappingModel = new bool[LastExtent.RowCount + 1];
            SparkleBubbles[] PlaceChanges = new SparkleBubbles[LastExtent.RowCount + 1];

            while (i <= LastExtent.Right + 1)
            {
                idx = LastExtent.Top;
                RawValue = Longitude.Top;

                double logTop = RawValue;
                int logRow = idx;
                bool logIsDia = false;
                TUIColor logColor = Colors.White;
                TFlxBorderStyle logBorder = TFlxBorderStyle.None;
                bool logged = false;

                int row = Math.Min(LastExtent.Bottom, FlxConsts.Max_Rows + 1);
                bool VisiblePrecondition = false;
                while (idx <= row + 1)
                {
                    TXlsCellRange displacedCell = null;
                    bool isHidden;
                    if (i <= FlxConsts.Max_Columns + 1 && idx <= FlxConsts.Max_Rows + 1)
                    {
                        displacedCell = RemoveKey(idx, i, out isHidden);
                    }

                    TUIColor connectingDot = DefaultMessage;
                    TFlxBorderStyle dotBorder = TFlxBorderStyle.Hair;
                    bool visible = false;
                    bool isDia = false;
                    bool isPen = false;

                    TFlxBorders CF = null;
                    #region Cell Borders
                    SparkleBubbles SP;
                    SP = new SparkleBubbles();

                    if (idx <= row)
                    {
                        bool isCoveredCell;
                        TFlxBorders colB = WillFireOn(idx, i, true, LastExtent, out isCoveredCell);
                        CF = colB;

                        int colC = idx - LastExtent.Top + 1;
                        SP = PlaceChanges[colC];
                        PlaceChanges[colC].BinFolder = colB.Left.Style;
                        PlaceChanges[colC].CSByte = colB.Top.Style;

                        isPen = PointCount(colB, ref PlaceChanges[colC - 1], ref SP, true, ref VisiblePrecondition, out isDia);

                        bool BitOrder = IgnoredField;
                        if (isCoveredCell || MappingModel[idx - LastExtent.Top]) BitOrder = false;
                        MappingModel[idx - LastExtent.Top] = isCoveredCell;

                        int lastCol = RunTicks ? LastExtent.Right + 1 : LastExtent.Right;
                        visible = BitOrder && (i > LastExtent.Left && i <= lastCol);

                        dotBorder = colB.Left.Style;
                        if (dotBorder != TFlxBorderStyle.None)
                        {
                            connectingDot = FromName(colB.Left.Color);
                            visible = true;
                        }

                        if (i > 1 & visible && ReturnToUrl.ContainsKey(TaskStrings.Cascade(idx, i - 1))) visible = false;
                    }
                    else
                    {
                        visible = false;
                    }
                    if (displacedCell != null && displacedCell.Left < i) visible = false;
                    #endregion Cell Borders


                    bool drawHere = (connectingDot != logColor || dotBorder != logBorder) || isPen;
                    if (logged && (!visible || drawHere))
                    {

                        TestIntersect(logRow, i, idx - 1, i, -1, LastExtent, SqlCeDialect.LockSlim, ClientMode, logColor, logBorder, RegexValidator, logTop, RegexValidator, RawValue, false, logIsDia, isDia, Longitude.Left + Longitude.Right);
                    }

                    if (visible && (!logged || drawHere))
                    {
                        logTop = RawValue;
                        logRow = idx;
                        bool dir = false;
                        if (CF != null) PointCount(CF, ref PlaceChanges[idx - LastExtent.Top + 1 - 1], ref SP, false, ref dir, out logIsDia);
                    }

                    logged = visible;
                    logColor = connectingDot;
                    logBorder = dotBorder;
                    if (idx <= LastExtent.Bottom) RawValue += EndDelete(idx);
                    idx++;

                }
                if (i <= LastExtent.Right) RegexValidator += IsNull(i);
                i++;
            }
        }
        #endregion count breaks

        public static void IsClose(ExcelFile CustomerName, SimpleProperty Sender, THeaderAndFooterKind  InputProperty, THeaderAndFooterPos  PageRanges, bool OptionName, 
			double  TotalTime, double  Padding, ref double IsImport, ref double FromAssetPath, double FrameworkName)
        {
            try
            {
                THeaderOrFooterImageProperties imgProp = CustomerName.GetHeaderOrFooterImageProperties(InputProperty, PageRanges);
                if (imgProp == null || imgProp.Anchor == null) return;

                double imgW = imgProp.Anchor.Width / 96.0 * Expanded * FrameworkName;
                double imgH = imgProp.Anchor.Height / 96.0 * Expanded * FrameworkName;

                TUIRectangle imgBounds = new TUIRectangle(TotalTime + IsImport, Padding - imgH, imgW, imgH);
                IsImport += imgW;

                if (imgH > FromAssetPath) FromAssetPath = imgH;

                TXlsImgType ImageType = TXlsImgType.Unknown;
                using (MemoryStream ms = new MemoryStream())
                {
                    CustomerName.GetHeaderOrFooterImage(InputProperty, PageRanges, ref ImageType, ms);
                    if (ms != null && OptionName)
                    {
                        RunOption.Resume(Sender, imgProp.CropArea, imgProp.TransparentColor,
                            imgProp.Brightness, imgProp.Contrast, imgProp.Gamma, TUIColor.Empty, imgProp.BiLevel, imgProp.Grayscale,
							imgBounds, ms, false, false);
                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                if (FlexCelTrace.MainToolBar)
                {
                    FlexCelTrace.ShortDateTest(new TRenderErrorDrawingImageError(ex.Message));
                }
            }
        }

        private void GetJobKeys(THeaderAndFooterKind ReflectedType, THeaderAndFooterPos Wanted, int ColorReference, int ContextFactory, string TextVersion,
		bool IsTrue,
            double  DummyProp, double  ExpirationDate, ref double[] LineContent, ref double[] StorageSize, ref double[] InvokeMethod,  THFlxAlignment Journal, double IsBound)
        {
            DateTime Now = DateTime.Now;

	
            TFlxFont NormalFont = UnsafeScope.GetDefaultFont;
            string FontName = NormalFont.Name;

            TUITextDecoration Decoration = ExcelFont.ConvertTextDecoration(NormalFont);

            TUIFont UIFont = Lifted.GetJson(NormalFont, IsBound);
            TUIColor ForeColor = Colors.Black;
            string text = TextVersion + "&";



            string changeText = String.Empty;

            int llimit = 0;


            bool newunderline = false;
            bool newdoubleunderline = false;


            bool bolden = false;
            bool italician = false;
            bool striken = false;
            bool YSub = false;
            bool XSub = false;

            if (!IsTrue)
            {
                LineContent = new double[10];
                StorageSize = new double[10];
                InvokeMethod = new double[10];
            }

            double top = 0;
            double je = 0;
            double eln = 0;

            int incnul = 0;
            int curLine = 0;

            do //find next
            {
                double MaxIncrease = DummyProp;
                if (Journal == THFlxAlignment.right)
                {
                    MaxIncrease = DummyProp - LineContent[curLine];
                }
                else if (Journal == THFlxAlignment.center)
                {
                    MaxIncrease = DummyProp - LineContent[curLine] / 2;
                }

                int nx = text.IndexOfAny(new char[] { '&', '\n' }, llimit + incnul);
                if (nx < 0) return;
                incnul = 0;

                Purchase tempstr = new Purchase(new TRichString(changeText + text.Substring(llimit, nx - llimit), new TRTFRun[0], UnsafeScope), TFlxReadingOrder.Context);
                double desc = 0;


                TUIFont ShownFont = UIFont;
                if (YSub || XSub)
                {
                    TFlxFont newFnt = (TFlxFont)NormalFont.Clone();
                    newFnt.Size20 = (int)Math.Round(newFnt.Size20 / 1.5); //Excel uses this factors
                    ShownFont = Lifted.GetJson(newFnt, IsBound);
                }

                TUISize s = IsUnicode(ShownFont, tempstr, out desc);

                if (InvokeMethod[curLine] < desc) InvokeMethod[curLine] = desc;
                if (IsTrue)
                {
                    double extray = 0;
                    if (YSub)
                    {
                        TUISize b = StatsLock.StartService(Purchase.WwwForm, ShownFont, null);
                        extray = b.Height / 2.5;
                    }
                    else if (XSub)
                    {
                        TUISize b = StatsLock.StartService(Purchase.WwwForm, ShownFont, null);
                        extray = -b.Height / 1.5;
                    }

                    double offy = InvokeMethod[curLine] - desc;
                    double tfy = (MaxIncrease + StatsLock.EqualityEnum(je, tempstr.Exception2()));

                    OperationBase.CreateMenu(UnsafeScope, StatsLock, Lifted, IsBound, ShownFont, Decoration, ForeColor,
                        tfy, LineContent[curLine], ExpirationDate + top - offy, extray,
                        OperationBase.BaseDirTest(tempstr, MaxSideLength, SomeInt, ShownFont, Decoration, ForeColor,1/IsBound)
                        ,0,0,null,1);


                }

                changeText = String.Empty;
                je += s.Width;

                if (!IsTrue)
                {
                    LineContent[curLine] = je;
                }

                if (s.Height > eln) eln = s.Height;
                if (!IsTrue)
                {
                    StorageSize[curLine] = eln;
                }

                llimit = nx + 1;
                if (text[llimit - 1] == '\n')
                {
                    if (curLine + 1 < StorageSize.Length) top += StorageSize[curLine + 1] * SomeInt.Linespacing;
                    je = 0;
                    eln = 0;

                    curLine++;
                    if (curLine >= LineContent.Length)
                    {
                        double[] tmp = new double[LineContent.Length + 10];
                        Array.Copy(LineContent, 0, tmp, 0, LineContent.Length);
                        LineContent = tmp;

                        tmp = new double[StorageSize.Length + 10];
                        Array.Copy(StorageSize, 0, tmp, 0, StorageSize.Length);
                        StorageSize = tmp;

                        tmp = new double[InvokeMethod.Length + 10];
                        Array.Copy(InvokeMethod, 0, tmp, 0, InvokeMethod.Length);
                        InvokeMethod = tmp;
                    }
                }
                else if (llimit < text.Length)
                {

                    if (text[llimit] == 'U')
                    {
                        if (newunderline)
                        {
                            NormalFont.Underline = TFlxUnderline.None;
                            Decoration = Decoration.WithUnderline(TUIUnderline.None);
                        }
                        else
                        {
                            NormalFont.Underline = TFlxUnderline.Single;
                            Decoration = Decoration.WithUnderline(TUIUnderline.Single);
                        }
                        newdoubleunderline = false;
                        newunderline = !newunderline;
                        llimit++;
                    }
                    else if (text[llimit] == 'E')
                    {
                        if (newdoubleunderline && !newunderline)
                        {
                            NormalFont.Underline = TFlxUnderline.None;
                            Decoration = Decoration.WithUnderline(TUIUnderline.None);
                        }
                        else
                        {
                            NormalFont.Underline = TFlxUnderline.Double;
                            Decoration = Decoration.WithUnderline(TUIUnderline.Double);
                        }
                        newunderline = false;
                        newdoubleunderline = !newdoubleunderline;
                        llimit++;
                    }
                    else if (text[llimit] == 'S')
                    {
                        if (striken)
                        {
                            NormalFont.Style &= ~TFlxFontStyles.StrikeOut;
                            Decoration = Decoration.WithStrikeout(TUIStrikeout.None);
                        }
                        else
                        {
                            NormalFont.Style |= TFlxFontStyles.StrikeOut;
                            Decoration = Decoration.WithStrikeout(TUIStrikeout.Single);
                        }
                        striken = !striken;
                        llimit++;
                    }
                    else if (text[llimit] == 'B' || text[llimit] == 'b')
                    {
                        if (bolden)
                        {
                            NormalFont.Style &= ~TFlxFontStyles.Bold;
                        }
                        else
                        {
                            NormalFont.Style |= TFlxFontStyles.Bold;
                        }
                        UIFont = Lifted.GetJson(NormalFont, IsBound);
                        bolden = !bolden;
                        llimit++;
                    }
                    else if (text[llimit] == 'I' || text[llimit] == 'i')
                    {
                        if (italician)
                        {
                            NormalFont.Style &= ~TFlxFontStyles.Italic;
                        }
                        else
                        {
                            NormalFont.Style |= TFlxFontStyles.Italic;
                        }
                        UIFont = Lifted.GetJson(NormalFont, IsBound);
                        italician = !italician;
                        llimit++;
                    }
                    else if (text[llimit] == 'Y')
                    {

                        YSub = !YSub;
                        XSub = false;
                        llimit++;
                    }
                    else if (text[llimit] == 'X')
                    {
                        XSub = !XSub;
                        YSub = false;
                        llimit++;
                    }
                    else if (text[llimit] == 'G')
                    {
                        IsClose(UnsafeScope, StatsLock, ReflectedType, Wanted, IsTrue, MaxIncrease, ExpirationDate + top, ref je, ref eln, IsBound);

                        if (!IsTrue)
                        {
                            LineContent[curLine] = je;
                            StorageSize[curLine] = eln;
                        }

                        llimit++;
                    }
                    else if (text[llimit] == '"')//font name
                    {
                        llimit++;
                        nx = text.IndexOf('"', llimit);
                        if (nx >= 0)
                        {
                            string fnt = String.Empty;
                            string props = String.Empty;
                            int coma = text.IndexOf(',', llimit, nx - llimit);
                            if (coma >= 0)
                            {
                                fnt = text.Substring(llimit, coma - llimit);
                                props = text.Substring(coma + 1, nx - coma - 1);
                                if (fnt != null && fnt.Trim() == "-") fnt = FontName;

                            }
                            else
                                fnt = text.Substring(llimit, nx - llimit);

                            if (props.IndexOf("Bold", StringComparison.Ordinal) >= 0)
                            {
                                bolden = true;
                                NormalFont.Style |= TFlxFontStyles.Bold;
                            }
                            else
                            {
                                NormalFont.Style &= ~TFlxFontStyles.Bold;
                                bolden = false;
                            }
                            if (props.IndexOf("Italic", StringComparison.Ordinal) >= 0)
                            {
                                NormalFont.Style |= TFlxFontStyles.Italic;
                                italician = true;
                            }
                            else
                            {
                                NormalFont.Style &= ~TFlxFontStyles.Italic;
                                italician = false;
                            }
                            NormalFont.Name = fnt;
                            UIFont = Lifted.GetJson(NormalFont, IsBound);
                            llimit = nx + 1;
                        }

                    }
                    else if (text[llimit] >= '0' && text[llimit] <= '9')//Font size
                    {
                        int size = 0;
                        do
                        {
                            size = size * 10 + text[llimit] - '0';
                            llimit++;
                        } while (llimit < text.Length && text[llimit] >= '0' && text[llimit] <= '9');

                        NormalFont.Size20 = size * 20;
                        UIFont = Lifted.GetJson(NormalFont, IsBound);
                    }
                    else if (text[llimit] == 'K')//Font color
                    {
                        NormalFont.Color = THtmlColors.Route7(text, ref llimit);
                        ForeColor = NormalFont.Color.ToColor(SomeInt);
                    }
                    else if (text[llimit] == '&')
                    {
                        incnul = 1;
                    }
                    else if (text[llimit] == 'A')
                    {
                        llimit++;
                        changeText = SomeInt.SheetName;
                    }
                    else if (text[llimit] == 'D')
                    {
                        llimit++;
                        changeText = Now.Date.ToShortDateString();
                    }
                    else if (text[llimit] == 'T')
                    {
                        llimit++;
                        changeText = Now.ToShortTimeString();
                    }
                    else if (text[llimit] == 'P')
                    {
                        llimit++;
                        changeText = ((UnsafeScope.PrintFirstPageNumber.HasValue ? UnsafeScope.PrintFirstPageNumber.Value - 1 : 0) + ColorReference).ToString(CultureInfo.CurrentCulture);
                    }
                    else if (text[llimit] == 'N')
                    {
                        llimit++;
                        changeText = ContextFactory.ToString(CultureInfo.CurrentCulture);
                    }
                    else if (text[llimit] == 'F')
                    {
                        llimit++;
                        changeText = Path.GetFileName(UnsafeScope.ActiveFileName);
                    }
                    else if (text[llimit] == 'Z')
                    {
                        llimit++;
                        changeText = String.IsNullOrEmpty(UnsafeScope.ActiveFileName) ? String.Empty : Path.GetDirectoryName(Path.GetFullPath(UnsafeScope.ActiveFileName)) + Path.DirectorySeparatorChar;
                    }
                    else
                    {
                        llimit++;
                    }

                }

            } while (llimit < text.Length);


        }

        private static double EndPeekMessage(double[] IsPublic, bool TextLength)
        {
            if (IsPublic == null || IsPublic.Length == 0) return 0;
            if (TextLength)
            {
                double result = 0;
                for (int i = 1; i < IsPublic.Length; i++)
                {
                    result += IsPublic[i];
                }
                return -result;
            }

            return IsPublic[0];
        }

        protected void GetTypeCode(THeaderAndFooterKind PrivateSetter, int CanShutdown, TUIRectangle CommandType, double  SortDirection, string OptionKeyword, 
            int Decimal1, int CompileUnits, double  TheItems, bool CodeColumn, double  IsPartial, double  WhileToken)
        {
            string LastPage = String.Empty;
            string CurrentPage = String.Empty;
            string FirstPage = String.Empty;

            UnsafeScope.FillPageHeaderOrFooter(OptionKeyword, ref FirstPage, ref CurrentPage, ref LastPage);
            double atRight = CommandType.Left + WhileToken - SortDirection;

            double[] je = null;
            double[] eln = null;
            double[] Requests = null;

            GetJobKeys(PrivateSetter, (THeaderAndFooterPos)CanShutdown, Decimal1, CompileUnits,FirstPage, false, 0, 0, ref je, ref eln, ref Requests, THFlxAlignment.left, IsPartial);
            GetJobKeys(PrivateSetter, (THeaderAndFooterPos)CanShutdown, Decimal1, CompileUnits,FirstPage, true, atRight, TheItems + EndPeekMessage(eln, CodeColumn), ref je, ref eln, ref Requests, THFlxAlignment.left, IsPartial);
            GetJobKeys(PrivateSetter, (THeaderAndFooterPos)(CanShutdown + 1), Decimal1, CompileUnits,CurrentPage, false, 0, 0, ref je, ref eln, ref Requests,THFlxAlignment.center, IsPartial);
            GetJobKeys(PrivateSetter, (THeaderAndFooterPos)(CanShutdown + 1), Decimal1, CompileUnits,CurrentPage, true, (CommandType.Right + CommandType.Left) / 2 - SortDirection, TheItems + EndPeekMessage(eln, CodeColumn), ref je, ref eln, ref Requests,THFlxAlignment.center, IsPartial);
            GetJobKeys(PrivateSetter, (THeaderAndFooterPos)(CanShutdown + 2), Decimal1, CompileUnits,LastPage, false, 0, 0, ref je, ref eln, ref Requests,THFlxAlignment.right, IsPartial);
            GetJobKeys(PrivateSetter, (THeaderAndFooterPos)(CanShutdown + 2), Decimal1, CompileUnits,LastPage, true, CommandType.Right - WhileToken - SortDirection, TheItems + EndPeekMessage(eln, CodeColumn), ref je, ref eln, ref Requests,THFlxAlignment.right, IsPartial);

        }
 
		

	
        private void FindConverter(TUIRectangle CopyState, int AddMethod, int ProjectionId, TUIRectangle RotationY, TUIRectangle CurrentChunk)
        {
            try
            {
                THeaderAndFooter hf = UnsafeScope.GetPageHeaderAndFooter();

                string header = hf.GetHeader(AddMethod);
                string footer = hf.GetFooter(AddMethod);
                THeaderAndFooterKind headerAndFooterKind = hf.GetHeaderAndFooterKind(AddMethod);

                if (footer.Length == 0 && header.Length == 0) return;
                StatsLock.PeekTriggers(CurrentChunk);

                double x = 0;
                if (RootLocations.Left > 0) x = RootLocations.Left / 100 * Expanded;

                double y = 0;
                if (RootLocations.Top > 0) y = RootLocations.Top / 100 * Expanded;

                TUIRectangle drHeader = CopyState;
                if (hf.AlignMargins)
                {
                    drHeader.X = RotationY.X;
                    drHeader.Width = RotationY.Width;
                }
                double zoom = hf.ScaleWithDoc ? BlobNotFound : 1;
                double textMargin = hf.AlignMargins ? 0 : 54;

                if ((HasPredicate & THidePrintObjects.Headers) == 0)
                {
                    StatsLock.ClearAsync(InsideBehavior.Secondary, null);
                    GetTypeCode(headerAndFooterKind, 0, drHeader, x, header, AddMethod, ProjectionId, CopyState.Top + TableCount.Header * Expanded - y, false, zoom, textMargin);
                    StatsLock.FindValueIndex();
                }

                if ((HasPredicate & THidePrintObjects.Footers) == 0)
                {
                    StatsLock.ClearAsync(InsideBehavior.LazyTables, null);
                    GetTypeCode(headerAndFooterKind, 3, drHeader, x, footer, AddMethod, ProjectionId, CopyState.Top + CopyState.Height - TableCount.Footer * Expanded - y, true, zoom, textMargin);
                    StatsLock.FindValueIndex();
                }
            }
            finally
            {
                StatsLock.PeekTriggers(RotationY);
            }
        }

		private static bool IsEmptyColor(TFlxFormat OffLabel, TFlxFormat DateTime3)
		{
			if (OffLabel.FillPattern.Pattern == TFlxPatternStyle.Gradient) return false;
			return (OffLabel.FillPattern.Pattern == DateTime3.FillPattern.Pattern &&
				OffLabel.FillPattern.BgColor == DateTime3.FillPattern.BgColor &&
				OffLabel.FillPattern.FgColor == DateTime3.FillPattern.FgColor);
								
		}
        private void Records(UpdateOption ReservedSeats, int EmittedEvents, int MinVersion, ref int Postfixes, out TFlxFormat EraseSelection, out TXlsCellRange CellEditor)
        {
            bool ignored;
            CellEditor = RemoveKey(MinVersion, Postfixes, out ignored);
            EraseSelection = PrintInteger(CellEditor.Top, CellEditor.Left);

            bool cellGrad = EveryNSessions(EraseSelection, CellEditor);

            Postfixes = CellEditor.Right + 1;
            bool col = !cellGrad;
            while (Postfixes <= EmittedEvents && col)
            {
                if (ReservedSeats.DoEscapeTest(MinVersion, Postfixes)) break;
                TXlsCellRange next = RemoveKey(MinVersion, Postfixes, out ignored);
                TFlxFormat fmt;
                fmt = PrintInteger(next.Top, next.Left);
                EveryNSessions(fmt, next);
                if (IsEmptyColor(EraseSelection, fmt)) Postfixes = next.Right + 1;
                else col = false;
            }

            if (Postfixes > EmittedEvents + 1) Postfixes = EmittedEvents + 1;
        }

        private static bool EveryNSessions(TFlxFormat Claims, TXlsCellRange TraceEventType)
        {
            return ((TraceEventType.ColCount > 1 || TraceEventType.RowCount > 1) && Claims.FillPattern.Pattern == TFlxPatternStyle.Gradient);
        }

        private void AddEnumMember(UpdateOption IsAutoLayout, TXlsCellRange Descrption, int CurrentPalette, int EmptyGuid, out TFlxFormat  IsReachable, out TUISize  VisibilityMask, out int  LocalFileName)
        {
            double height = EndDelete(CurrentPalette);
            int right = EmptyGuid;

            TXlsCellRange cr;
            Records(IsAutoLayout, Descrption.Right, CurrentPalette, ref right, out IsReachable, out cr);

            int bottom;

            if (EveryNSessions(IsReachable, cr))
            {
                right = cr.Right + 1;
                bottom = cr.Bottom + 1;
                height = TryGetViewData(CurrentPalette, bottom);
            }
            else
            {
                bottom = CurrentPalette + 1;
                while (bottom <= Descrption.Bottom)
                {
                    int i = EmptyGuid;
                    TFlxFormat fmt;
                    Records(IsAutoLayout, right - 1, bottom, ref i, out fmt, out cr);

                    if (!IsEmptyColor(IsReachable, fmt) || i != right) break;

                    bottom++;
                    height += EndDelete(bottom - 1);
                }
            }
            double width = ProcessAlpha(EmptyGuid, right);

            IsAutoLayout.GetMembersImpl(CurrentPalette, EmptyGuid, bottom, right);
            LocalFileName = right - EmptyGuid;
            VisibilityMask = new TUISize(width, height);
        }

        private void TestArray(TXlsCellRange HasGet, TUIRectangle IsBsonNull)
        {
            int row = HasGet.Top;
            double RawValues = IsBsonNull.Top;

            UpdateOption UpdatedFields = new UpdateOption();
            while (row <= HasGet.Bottom)
            {
                int col = HasGet.Left;
                double PushedToken = 0;
                while (col <= HasGet.Right)
                {

                    int AllCases;
                    if (UpdatedFields.TryDeleteTopic(row, col, out AllCases))
                    {
                        TXlsCellRange Wanted = UpdatedFields[AllCases];
                        PushedToken += ProcessAlpha(col, Wanted.Right + 1);
                        col = Wanted.Right + 1;
                        continue;
                    }

                    TFlxFormat Invoker; TUISize ShowMinButton; int MasterColumn;

                    AddEnumMember(UpdatedFields, HasGet, row, col, out Invoker, out ShowMinButton, out MasterColumn);

                    if (Invoker.FillPattern.Pattern != TFlxPatternStyle.None)
                    {
                        TExcelColor Adapter = Invoker.FillPattern.BgColor;
                        TExcelColor DownloadedPath = Invoker.FillPattern.FgColor;

                        TUIColor CreatedOnUtc = Colors.Black;
                        if (Invoker.FillPattern.Pattern == TFlxPatternStyle.Solid) CreatedOnUtc = Colors.White;

                        TUIColor RequestGender = DownloadedPath.ToColor(SomeInt, CreatedOnUtc);
                        TUIColor MapValue = Adapter.ToColor(SomeInt, Colors.White);
                        TUIRectangle CorModule2;
                        if (Nextpage)
                        {
                            CorModule2 = new TUIRectangle(IsBsonNull.Right - PushedToken - ShowMinButton.Width, RawValues, ShowMinButton.Width, ShowMinButton.Height);
                        }
                        else
                        {
                            CorModule2 = new TUIRectangle(IsBsonNull.Left + PushedToken, RawValues, ShowMinButton.Width, ShowMinButton.Height);
                        }

                        using (TUIBrush ValidateTypea = PosMap.GetHostAddress(Invoker.FillPattern.Pattern, RequestGender, MapValue, Invoker.FillPattern.Gradient, CorModule2, SomeInt))
                        {
                            StatsLock.NewDate(ValidateTypea, CorModule2);
                        }
                    }


                    col += MasterColumn;
                    PushedToken += ShowMinButton.Width;
                }

                RawValues += EndDelete(row);
                row++;
                UpdatedFields.CloseContainer(row);
            }
        }

		private void GetIndentation(TXlsCellRange IsPreserveSig, TUIRectangle LastException)
		{
			
			if ((HasPredicate & THidePrintObjects.Hyperlynks) != 0) return;
			
			for (int i = UnsafeScope.HyperLinkCount, j = 1; j <= i; j++)
			{
				THyperLink hl = UnsafeScope.GetHyperLink(j);
				TXlsCellRange cr = UnsafeScope.GetHyperLinkCellRange(j);
				int FirstCol = Math.Max(cr.Left, IsPreserveSig.Left);
				int LastCol = Math.Min(cr.Right, IsPreserveSig.Right);
				int FirstRow = Math.Max(cr.Top, IsPreserveSig.Top);
				int LastRow = Math.Min(cr.Bottom, IsPreserveSig.Bottom);

				if (FirstCol <= LastCol && FirstRow <= LastRow && hl.LinkType != THyperLinkType.CurrentWorkbook) 
					StatsLock.SendPut(LastException.Left + ProcessAlpha(IsPreserveSig.Left, FirstCol), LastException.Top + TryGetViewData(IsPreserveSig.Top, FirstRow), 
						ProcessAlpha(FirstCol, LastCol + 1), TryGetViewData(FirstRow, LastRow + 1), hl.Text.Replace('\\', '/'), hl.Hint);
			}
		}

		private void TestUnaryMinus(TXlsCellRange ImageName, TUIRectangle OAuthTokens)
		{
			if ((HasPredicate & THidePrintObjects.Comments ) != 0) return;
			for(int bottom = Math.Min(ImageName.Bottom, UnsafeScope.CommentRowCount()), i = ImageName.Top; i <= bottom; i++)
			{
				for (int j = 1; j <= UnsafeScope.CommentCountRow(i); j++)
				{
					TRichString comment = UnsafeScope.GetCommentRow(i, j);
					int col = UnsafeScope.GetCommentRowCol(i, j);
					if (col >= ImageName.Left && col <= ImageName.Right)
					{
						TXlsCellRange cr = UnsafeScope.CellMergedBounds(i, col);
						int firstcol = Math.Max(cr.Left, ImageName.Left);
						int lastcol = Math.Min(cr.Right, ImageName.Right);
						int firstrow = Math.Max(cr.Top, ImageName.Top);
						int lastrow = Math.Min(cr.Bottom, ImageName.Bottom);

						if (firstcol <= lastcol && firstrow <= lastrow)
							StatsLock.GetAncestors(OAuthTokens.Left + ProcessAlpha(ImageName.Left, firstcol), OAuthTokens.Top + TryGetViewData(ImageName.Top, firstrow), 
								ProcessAlpha(firstcol, lastcol + 1), TryGetViewData(firstrow, lastrow + 1), comment.ToString(CultureInfo.CurrentCulture));


					}
				}
			}
		}

        private TUIImage IsATrueValue(ExcelFile IsUnmanaged, int CallCount, int HasReturnLabel, int PreRequestHook, int EncodedName, 
			bool IsExecuting, double LineNumbers, TUISmoothingMode SecretColumn, TUIInterpolationMode AsBsonValue, bool InStandbyMode, 
			bool DBDatabase, bool LogsDirectory, ListBuilder DelegateToken)
        {
			SomeInt = IsUnmanaged;
			TXlsCellRange initArea = new TXlsCellRange(CallCount, HasReturnLabel, PreRequestHook, EncodedName);

            GetUsing(initArea, 0, 1);

            BindText(initArea, 0);




            IgnoredField = IsUnmanaged.PrintGridLines;
            Nextpage = UnsafeScope.SheetIsRightToLeft;
            ModifierNone = IsUnmanaged.ShowFormulaText;
            DefaultMessage = IsUnmanaged.GridLinesColor.ToColor(SomeInt, Colors.LightGray);
            TUIRectangle area = new TUIRectangle(0, 0, ProcessAlpha(HasReturnLabel, EncodedName + 1), TryGetViewData(CallCount, PreRequestHook + 1));
            int width = (int)Math.Round(area.Width * LineNumbers / Expanded);
            int height = (int)Math.Round(area.Height * LineNumbers / Expanded);



            TUIColor IReallyNeedTBackC = IsExecuting && !DBDatabase ? Colors.White : TUIColor.Empty;


			

            using (TypeManager PoBot = TypeManager.SetTextEffects(LineNumbers, 
				SecretColumn, InStandbyMode, AsBsonValue, IReallyNeedTBackC, width, height))
            {

				
				
                StatsLock = PoBot.TestBsonNull();
                StatsLock.RestoreAsync();
                try
                {
                    TUIRectangle CustomDimen = new TUIRectangle(
                        0,
                        0,
                        area.Width + 1,
                        area.Height + 1);


                    CustomList.ToNullableType(initArea);
                    try
                    {

                        TUIRectangle PathName = new TUIRectangle(0, 0, 0, 0);
                        if (IsExecuting)
                        {
                            PoBot.BuildNumber = TUISmoothingMode.None;
                            try
                            {
                                TestArray(initArea, CustomDimen);
                            }
                            finally
                            {
                                PoBot.BuildNumber = SecretColumn;
                            }
                            
                        }

                        DTOObject UsualProp = new DTOObject();
                        for (int i = CallCount; i <= PreRequestHook; i++)
                        {
                            if (UnsafeScope.GetRowHeight(i, true) == 0) continue;
                            PathName.Height = EndDelete(i);
                            for (int j = HasReturnLabel; j <= EncodedName; j++)
                            {
                                PathName.Width = IsNull(j);
                                if (!GetDiagnostics(i, j))
                                    ShouldBeNull(j, i, j, i, PathName, area, UsualProp, true, false, ErrorPipeline.CachedText, DelegateToken);

                                PathName.X += PathName.Width;
                            }
                            PathName.X = 0;
                            PathName.Y += PathName.Height;

                        }

                        if (LogsDirectory)
                        {
                            double et;
                            double el;

                            IsOSSuspended(initArea, area, UsualProp, out et, out el, false);
                            LeafDefArg args = new LeafDefArg(UnsafeScope, StatsLock, Lifted, BlobNotFound, THidePrintObjects.None, MaxSideLength, this);
                            GetValidTypes(initArea, area, args);
                        }


                    }
                    finally
                    {
                        CustomList.TestObject();
                    }

                }
                finally
                {
                    StatsLock.Equality();
                }

                return PoBot.Requires();
            }
        }

        public static TUIImage SetRhc(ExcelFile IsListening, int LocationImage, int PathInfo, int Flushes, int TokenNotFound, bool Latitude,
			double IsStatic, TUISmoothingMode Children, TUIInterpolationMode IfToken, bool PurgeStorage, 
			double ValueToCompare, bool RenderContext, bool MatchCaseText)
        {
            ArraySeq_sbyte ME = new ArraySeq_sbyte();
            ME.BlobNotFound = ValueToCompare;
            ME.IsEmpty();
            try
            {
                TUIImage Result = ME.IsATrueValue(IsListening,LocationImage, PathInfo, Flushes,TokenNotFound, Latitude,IsStatic, Children, IfToken, PurgeStorage, RenderContext, MatchCaseText, ListBuilder.TheArguments);

                return Result;
            }
            finally
            {
                ME.GetIdentifier();
            }
        }

        public static TUIRectangle ApplyWith(ExcelFile UtcNow, int BigNumber, int IsMasterResult, int Scopes, int MinimumValue, bool StatusUrl)
        {
            ArraySeq_sbyte ME = new ArraySeq_sbyte();
            using (LoggedEndpoint tvm = new LoggedEndpoint())
            {
                ME.LogCustomEvent(tvm.NoValue);
                ME.SomeInt = UtcNow;


                ME.IsEmpty();
                try
                {
                    TXlsCellRange init = new TXlsCellRange(BigNumber, IsMasterResult, Scopes, MinimumValue);
                    TXlsCellRange[] Ranges = ME.SchemaChanged(init);
                    TXlsCellRange initArea = Ranges[0];

                    ME.GetUsing(initArea, 0, 1);
                    ME.BindText(initArea, 0);

                    LocalVarSig Returns = ME.CustomMarshal1(initArea);


                    TUIRectangle CustomDimen = CreateIdMap(UtcNow);
                    ME.RootLocations = CustomDimen;
                    TUIRectangle area = ME.MapReduce(CustomDimen);
                    ME.ExitAppDomain(initArea, CustomDimen, area, Returns);






                    double width = 0;
                    double height = 0;
                    if (StatusUrl)
                    {
                        TXlsMargins fitMargins = UtcNow.GetPrintMargins();

                        width = (fitMargins.Left + fitMargins.Right)*Expanded;
                        height = (fitMargins.Top + fitMargins.Bottom) * Expanded;
                    }

                    return new TUIRectangle(
                        0,
                        0,
                        width+ME.ProcessAlpha(initArea.Left, initArea.Right + 1),
                        height+ME.TryGetViewData(initArea.Top, initArea.Bottom + 1));
                }
                finally
                {
                    ME.GetIdentifier();
                }
            }
        }




        internal static void GetDocumentId(ExcelFile CanSeek, int IsInValidState, TUIRectangle HasEvents, TUIRectangle IsCaptured, int CopyFrom)
        {
            ArraySeq_sbyte ME = new ArraySeq_sbyte();
            using (LoggedEndpoint tvm = new LoggedEndpoint())
            {

                ME.LogCustomEvent(tvm.NoValue);
                ME.SomeInt = CanSeek;

                ME.IsEmpty();
                try
                {

                    TXlsCellRange[] Ranges = ME.SchemaChanged(new TXlsCellRange(-1, -1, -1, -1));
                    if (HasEvents.Width <= 0 || HasEvents.Height <= 0) HasEvents = CreateIdMap(CanSeek);
                    if (IsCaptured.Width <= 0 || IsCaptured.Height <= 0) IsCaptured = HasEvents;

                    #region foreach(TXlsCellRange cr in Ranges)
                    {
                        int ctRanges = 0;
                        double ctMinZoom = -1;
                        foreach (TXlsCellRange cr in Ranges)
                        {
                            LocalVarSig Returns = ME.CustomMarshal1(cr);


                            ME.RootLocations = IsCaptured; //Normal margins do NOT apply to vml drawings, we need to use the printarea, not the real margins.


                            ME.GetUsing(cr, ctRanges, Ranges.Length);

                            ME.BindText(cr, ctRanges);

                            TUIRectangle CustomDimen = ME.MapReduce(HasEvents);
                            ME.OnDismissed();
                            ME.ExitAppDomain(cr, HasEvents, CustomDimen, Returns);

                            if (ctMinZoom < 0 || ME.BlobNotFound < ctMinZoom) ctMinZoom = ME.BlobNotFound;
                            ctRanges++;
                        }

                        if (ctMinZoom < 0) FlxMessages.ThrowException(FlxErr.ErrInternal);

                        ctRanges = 0;
                        foreach (TXlsCellRange cr in Ranges)
                        {
                            ME.GetBlock(IsInValidState, HasEvents, IsCaptured,  CopyFrom, cr, ctRanges, Ranges.Length, ctMinZoom);
                            ctRanges++;
                        }
                    }
					#endregion
                }
                finally
                {
                    ME.GetIdentifier();

                }

            }
        }

        internal static TUIRectangle CreateIdMap(ExcelFile DeltaSinceLast)
        {
            TPaperDimensions pd = DeltaSinceLast.PrintPaperDimensions;
            if (DeltaSinceLast.PrintLandscape)
            {
                double aux = pd.Width;
                pd.Width = pd.Height;
                pd.Height = aux;
            }
            return new TUIRectangle(0, 0, pd.Width, pd.Height);
        }

        internal ArraySeq_sbyte CreateProperty() { return (ArraySeq_sbyte)MemberwiseClone(); }
        #endregion
    }
}
