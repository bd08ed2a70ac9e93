/*
 * Works out the layout facts a sheet renderer needs: how far visible content reaches in rows and
 * columns, which cells belong to merged or center-across ranges, and where cells and anchored
 * objects fall in points. Sizes come from the workbook in its own units, divided by colDisplayDpi
 * or displayDpi and multiplied by scale, and column widths can be served from the array that
 * EnsureColWidths fills. Merged-cell lookups read mergedCells[activeMergedCells], so
 * InitMergedCells must fill that slot before ForController, DoTiming or the spill checks run. Both
 * last-visible searches call GenerateData first, which rebuilds the format table that
 * HasValueFormats reads, and LastVisibleCol also needs graphics set through EmptyComment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Calculates the used range, merged cells and the positions of cells and objects of a sheet for rendering.
    /// </summary>
    internal partial class HtmlStylizer : ErrorModel
    {
        /// <summary>
        /// Workbook that every query reads; GetPrintTitles changes its IgnoreFormulaText flag only
        /// for the duration of the call and then restores it.
        /// </summary>
        [Borrower]
        protected ExcelFile xls;
        protected bool showFormulas;
        /// <summary>
        /// Divisor that turns workbook column widths into points, used by ColWidth and
        /// GetHeadingColWidth.
        /// </summary>
        protected double colDisplayDpi;
        /// <summary>
        /// Divisor that turns workbook row heights into points, used by RowHeight, RowsHeight,
        /// GetHeadingRowHeight and the row walk in LastVisibleCol.
        /// </summary>
        protected double displayDpi;
        /// <summary>
        /// Below 0.9 both spill checks refuse to spill; it also multiplies a fixed heading column
        /// width.
        /// </summary>
        protected double widthScale;
        protected THidePrintObjects hideObjects;
        protected bool useRegexText;
        protected IFlxGraphics graphics;
        protected double scale;
        protected TUIRectangle clipRect;
        protected bool printGridLines;
        protected bool printHeadings;
        [Borrower]
        protected InsertsEntity fontCache;
        /// <summary>
        /// Indexed by format number; true when that format draws a fill or a border. Rebuilt by
        /// GenerateData from the current workbook.
        /// </summary>
        private bool[] allFormats;
        [Borrower]
        protected OPWrapper1 formatCache;
        protected TUIColor gridLineColor;
        protected bool rightToLeft;
        /// <summary>
        /// Selects which mergedCells slot ForController and DoTiming look in.
        /// </summary>
        private int activeMergedCells;
        /// <summary>
        /// Column number held in xlsColWidths[0]; columns outside the array are read from the
        /// workbook instead.
        /// </summary>
        private int xlsFirstColWidth;
        private int[] xlsColWidths;
        [ValueBorrower]
        private TypeInfoSpecs[] mergedCells;
        [ValueBorrower]
        private ConferenceDao[] rangeCaches;
        protected TXlsMargins margins;
        internal const double PointsPerInch = 72d;
        /// <summary>
        /// 0.72 points is one hundredth of an inch at 72 points per inch; the thick width is twice
        /// that.
        /// </summary>
        internal const double ThinLineWidth = 0.72;
        internal const double ThickLineWidth = 1.44;
        private bool chartFontToDefaultFamily;
        private bool canvasFontSans;
        private const double HairLineWidth = 0.18;
        /// <summary>
        /// Measured heading sizes; zero means not measured yet, and cachedHeadingColRow records the
        /// lastRow the width was measured for.
        /// </summary>
        private double cachedHeadingColWidth;
        private int cachedHeadingColRow;
        private double cachedHeadingRowHeight;
        private readonly Dictionary<int, TrieUriRouter> routersBySheet = new Dictionary<int, TrieUriRouter>();
        private readonly PlainScript scriptBuilder = new PlainScript(8);

        /// <summary>
        /// Creates a new HtmlStylizer.
        /// </summary>
		public HtmlStylizer()
		{
            // Starting at 1 leaves measurements unscaled until a caller changes scale.
            scale = 1;
            formatCache = new OPWrapper1();
		}

        /// <summary>
        /// Creates a new HtmlStylizer.
        /// </summary>
        /// <param name="xls">An ExcelFile with the workbook to be transformed.</param>
        /// <param name="hideObjects">Objects that should be hidden.</param>
        /// <param name="useRegexText">Initial value for SpaMassage.</param>
        /// <param name="canvasFontSans">Initial value for IdProperty.</param>
		public HtmlStylizer(ExcelFile xls, THidePrintObjects hideObjects, bool useRegexText, bool canvasFontSans)
            : this()
		{
			this.xls = xls;
			this.hideObjects = hideObjects;
			this.useRegexText = useRegexText;
			this.canvasFontSans = canvasFontSans;
		}

        /// <summary>
        /// Excel file being transformed.
        /// </summary>
		public ExcelFile ManagedType
		{
			get {return xls;}
			set {xls = value;}
		}

        /// <summary>
        /// Returns the last row that has visible content in the current sheet.
        /// </summary>
		public int ItemsRemoved
		{
			// Not stored: every read rescans the sheet through LastVisibleRow.
			get { return LastVisibleRow(); }
		}

        /// <summary>
        /// Returns the last column that has visible content in the current sheet.
        /// </summary>
		public int InsertBanner
		{
			// Not stored: every read rescans the sheet and needs graphics set beforehand.
			get {return LastVisibleCol();}
		}

        /// <summary>
        /// Sets the graphics object used to measure the cells.
        /// </summary>
        /// <param name="graphics">An IFlxGraphics that will be used for rendering.</param>
		public void EmptyComment(IFlxGraphics graphics)
		{
			// Must be called before InsertBanner is read, because LastVisibleCol calls
			// CreateSFormat and ClipBounds on this object.
			this.graphics = graphics;
		}

        /// <summary>
        /// Determines which objects should be hidden.
        /// </summary>
        public THidePrintObjects ClientPassword
		{
			get {return hideObjects;}
			set {hideObjects = value;}
		}

		public bool SpaMassage
		{
			get {return useRegexText;}
			set {useRegexText = value;}
		}

		public bool IdProperty
		{
			get {return canvasFontSans;}
			set {canvasFontSans = value;}
		}

		public bool SensorType
		{
			get {return chartFontToDefaultFamily;}
			set {chartFontToDefaultFamily = value;}
		}

		private double ThinLine
		{
			// Follows the current scale; with scale 2 a thin line is 1.44 points.
			get {return ThinLineWidth * scale;}
		}

		private double ThickLine
		{
			get {return ThickLineWidth * scale;}
		}

		/// <summary>
		/// Reads token after token until Tokenize reports the end. An area token whose CanBind() is
		/// false is examined: if its ClearChanges(0)/SetRequestSync(0) pair is anything but 0 and
		/// FlxConsts.Max_Rows, the two values plus one go to TargetsByLevel and CanSetText;
		/// otherwise, if the ApplyCookies(0)/Search1(0) pair is anything but 0 and Max_Columns,
		/// they go plus one to NotEqual and Indented. For example, ClearChanges 0 and
		/// SetRequestSync 2 give 1 and 3. Any other token type, or a bindable area, ends the read
		/// and keeps what was stored so far.
		/// </summary>
		protected static void ReadPrintTitles(TimerData tokens, MemberMapping printTitles)
		{
			tokens.Test2793();

			while (!tokens.Tokenize())
			{
				ConvCast token = tokens.AddFolder();

				// Tokens of these two kinds are skipped without ending the read.
				if (ConvCast.MoveToRVA(token.IsEverAssigned) == Hresult.Opportunities) continue;
				if (token is NoWritersMatch) continue;

				HelpActions area = token as HelpActions;

				if (area != null && !area.CanBind())
				{
					if (area.ClearChanges(0) != 0 || area.SetRequestSync(0) != FlxConsts.Max_Rows)
					{
						printTitles.TargetsByLevel = area.ClearChanges(0) + 1;
						printTitles.CanSetText = area.SetRequestSync(0) + 1;
					}
					else
					{
						if (area.ApplyCookies(0) != 0 || area.Search1(0) != FlxConsts.Max_Columns)
						{
							printTitles.NotEqual = area.ApplyCookies(0) + 1;
							printTitles.Indented = area.Search1(0) + 1;
						}
					}
				}
				else
					return;
			}
		}

        /// <summary>
        /// Returns MemberMapping(2, 1, 2, 1) when there is no workbook or the active sheet has no
        /// print-titles name; otherwise that same starting value is filled in by ReadPrintTitles.
        /// </summary>
        private MemberMapping GetPrintTitles(TXlsCellRange range)
		{
			if (xls == null)
			{
				return new MemberMapping(2,1, 2,1);
			}

			bool oldValue = xls.IgnoreFormulaText;

			try
			{
				// IgnoreFormulaText stays true only while the name is read; the finally block
				// restores the old value even if reading throws.
				this.xls.IgnoreFormulaText = true;

				TXlsNamedRange printTitlesName = xls.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, xls.ActiveSheet);

				if (printTitlesName == null) return new MemberMapping(2, 1, 2, 1);

				TimerData tokens = printTitlesName.ReadSemantics(this.xls, 1);
				MemberMapping printTitles = new MemberMapping(2, 1, 2, 1);

				ReadPrintTitles(tokens, printTitles);

				return printTitles;
			}
			finally
			{
				xls.IgnoreFormulaText = oldValue;
			}
		}

		private TUIColor GetColor(TExcelColor color)
		{
			return color.ToColor(this.xls, Colors.Black);
		}

		/// <summary>
		/// Format lookup goes through formatCache, which also hands back the conditional-format
		/// engine for the cell.
		/// </summary>
		private TFlxFormat GetCellFormat(int row, int col, bool isMerged, bool useConditionalFormats, out TDrawingConditionalFormat cfEngine)
		{
			return this.formatCache.WriteInternal(
				this.xls,
				row,
				col,
				isMerged,
				useConditionalFormats,
				out cfEngine);
		}

		private TFlxFormat GetFormat(int row, int col, bool isMerged)
		{
			TDrawingConditionalFormat ignore;
			// Always asks for conditional formats and discards the engine.
			return GetCellFormat(row, col, isMerged, true, out ignore);
		}

		/// <summary>
		/// Strings and unknown values count as text. A formula counts only when formulas are not
		/// being shown and its cached result is a string; numbers, booleans and errors never do.
		/// The value comes through GetCellValue, so cells inside a merged or center-across range
		/// other than its first cell are judged on a null value.
		/// </summary>
		private bool IsTextCell(int row, int col)
		{
			object value = GetCellValue(row, col);
			switch (TExcelTypes.ObjectToCellType(value))
			{
				case TCellType.String:
				case TCellType.Unknown:
					return true;

				case TCellType.Formula:
					TFormula formula = value as TFormula;
					if (formula == null) return false;
					if (showFormulas) return false;
					return TExcelTypes.ObjectToCellType(formula.Result) == TCellType.String;

				default:
					return false;
			}
		}

		private bool CanSpillRight(int row, int col)
		{
            // Spilling is switched off entirely when columns are drawn at less than 90% width.
            if (widthScale < 0.9) return false;
			// In right-to-left sheets the alignment passed to GetTypeCode is mirrored, so a cell
			// spilling toward the next column is tested with left alignment.
			THFlxAlignment hori = this.rightToLeft ? THFlxAlignment.left : THFlxAlignment.right;
			if (xls.GetTypeCode(row, col, hori)) return false;
			if (!IsTextCell(row, col)) return false;
			// A cell that is merged, or whose right neighbour is merged, never spills right.
			if (ForController(row, col)) return false;
			if (ForController(row, col + 1)) return false;

			return true;
		}

		/// <summary>
		/// Mirror of CanSpillRight: the alignment checked is flipped and the neighbour tested for
		/// merging is col - 1.
		/// </summary>
		private bool CanSpillLeft(int row, int col)
		{
			if (widthScale < 0.9) return false;
			THFlxAlignment hori = this.rightToLeft ? THFlxAlignment.right : THFlxAlignment.left;

			if (xls.GetTypeCode(row, col, hori)) return false;

			if (!IsTextCell(row, col)) return false;
			if (ForController(row, col)) return false;
			if (ForController(row, col - 1)) return false;

			return true;
		}

		/// <summary>
		/// Must run before HasValueFormats is used, and again whenever the workbook's format list
		/// changes.
		/// </summary>
		private void GenerateData()
		{
			allFormats = new bool[this.xls.FormatCount];

			for (int i = allFormats.Length - 1; i >= 0; i--)
			{
				TFlxFormat fmt = this.xls.GetFormat(i);
				allFormats[i] = HasVisibleFormat(fmt);
			}
		}

		/// <summary>
		/// Only a fill pattern or a border, diagonal included, makes a format visible; fonts and
		/// number formats alone do not.
		/// </summary>
		private static bool HasVisibleFormat(TFlxFormat fmt)
		{
		    return fmt.FillPattern.Pattern != TFlxPatternStyle.None || fmt.Borders.Top.Style != 0 ||
                       fmt.Borders.Left.Style != 0 || fmt.Borders.Right.Style != 0 ||
                       fmt.Borders.Bottom.Style != 0 || (int)fmt.Borders.DiagonalStyle != 0;
		}

		private bool HasValueFormats(int format)
		{
			// Indexes outside the table, such as the -1 a caller starts xf with, count as not
			// visible.
			if (format < 0 || format >= allFormats.Length) return false;
			return allFormats[format];
		}

		/// <summary>
		/// Grows maxRow and maxCol to the bottom-right corner of every merged range in the sheet
		/// and never shrinks them; callers pass Max_Rows or Max_Columns for the axis they don't
		/// need.
		/// </summary>
		private void MinMax(ref int maxRow, ref int maxCol)
		{
			TCellMergedState mergedState = TCellMergedState.Init();

			while (true)
			{
				TXlsCellRange merged = xls.CellMergedNext(ref mergedState);
				if (merged == null) break;

				if (maxCol < merged.Right) maxCol = merged.Right;
				if (maxRow < merged.Bottom) maxRow = merged.Bottom;
			}
		}

		/// <summary>
		/// Walks rows bottom-up, skipping zero-height and empty rows, and inside each row walks
		/// stored cells from the right. A cell counts when it has a value or a visible format and
		/// its column is not hidden. For example, a row with cells stored in columns 2, 5 and 9,
		/// column 9 hidden, gives maxCol 5 unless another row already reached further.
		/// </summary>
		private int FindMaxCol()
		{
			int maxCol = 0;

			for (int iRow = xls.RowCount; iRow > 0; iRow--)
			{
				if (xls.GetRowHeight(iRow, true) == 0 || xls.ColCountInRow(iRow) == 0) continue;

				for (int iCol = xls.ColCountInRow(iRow); iCol > 0; iCol--)
				{
					int xf = -1;
					if (xls.GetCellValueIndexed(iRow, iCol, ref xf) != null|| HasValueFormats(xf))
					{
						int actualCol = xls.ColFromIndex(iRow, iCol);
						if (xls.GetColHidden(actualCol)) continue;

						if (actualCol > maxCol)
						{
							maxCol = actualCol;
							break;
						}
					}
				}
			}
			return maxCol;
		}

		/// <summary>
		/// A shape with its own anchor contributes just that anchor; a shape without one is
		/// searched through children 1..ChildrenCount, so anchors of nested group members are
		/// collected at any depth.
		/// </summary>
		private static void CollectAnchors(List<TClientAnchor> anchors, TShapeProperties shape)
		{
            if (shape.Anchor != null)
            {
                anchors.Add(shape.Anchor);
                return;
            }

            for (int i = 1; i <= shape.ChildrenCount; i++)
            {
                CollectAnchors(anchors, shape.Children(i));
            }
		}

        /// <summary>
        /// Chart sheets always report column 1. Otherwise the search starts from the last column
        /// with a value or visible format, widens to cover merged ranges, then extends while the
        /// row measurement reports content continuing into the next column, and finally widens to
        /// the right column of every printed object's anchor. scale is forced to 1 for the
        /// measurement and restored afterwards, and CreateSFormat is always paired with
        /// DestroySFormat.
        /// </summary>
        private int LastVisibleCol()
        {
            if (xls.SheetType == TSheetType.Chart) return 1;
            graphics.CreateSFormat();

            try
            {
                double oldScale = scale;
                try
                {
                    scale = 1;

                    BuildClaims(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);

                    int lastColWithWidth = LastColWithWidth();
                    TUIRectangle clipBounds = graphics.ClipBounds;

                    GenerateData();

                    #region Find max col
                    int maxCol = FindMaxCol();

                    int rowAux = FlxConsts.Max_Rows;
                    MinMax(ref rowAux, ref maxCol);

                    // Merged data goes into slot 0 and reaches one column past maxCol, so the
                    // neighbour of the last column is known to ForController.
                    InitMergedCells(new TXlsCellRange(1, 1, xls.RowCount, maxCol + 1), 0);
                    #endregion

                    double lastY;

                    #region Auto width doc
                    if (maxCol > 0)
                    {

                        // Left edge of maxCol is the sum of the widths of columns 1..maxCol-1;
                        // with widths 10 and 20 points and maxCol 3 it is 30.
                        double offsettedColStart = 0;
                        for (int i = 1; i < maxCol; i++)
                        {
                            offsettedColStart += ColWidth(i);
                        }
                        double offsettedColEnd = offsettedColStart + ColWidth(maxCol);

                        double currentY = 0;
                        lastY = 0;
                        int rowsCount = xls.RowCount;
                        if (rowsCount > 0)
                        {
                            // currentY and lastY are the top and bottom of row i; heights are
                            // divided by displayDpi without scale, since scale is 1 here.
                            lastY = currentY + xls.GetRowHeight(1, true) / displayDpi;  
                            SharedSteps crs = new SharedSteps();
                            bool readCells = false;

                            for (int i = 1; i <= rowsCount; i++)
                            {
                                // Empty or hidden rows only move the vertical band down to the
                                // next row.
                                if (xls.IsEmptyRow(i) || xls.GetRowHeight(i, true) == 0)
                                {
                                    currentY = lastY;
                                    if (i < rowsCount) lastY += xls.GetRowHeight(i + 1, true) / displayDpi;
                                    continue;
                                }

                                // The current row is measured again each time maxCol moves, until
                                // the measurement no longer reports content for row i at maxCol or
                                // no columns with width remain.
                                do
                                {
                                    TUIRectangle itemClip = TUIRectangle.FromLTRB(offsettedColStart, currentY, offsettedColEnd, lastY);

                                    FindIdMember(maxCol, i, maxCol, i, itemClip, clipBounds, crs,
                                        false, false, CSharp542.UserIdProperty, LeafShort.UserUpdated);

                                    readCells = true;


                                    if (maxCol < lastColWithWidth && crs.ContainsKey(PartitionKind.RaiseCompleted(i, maxCol)))
                                    {
                                        double nextExtraWidth = 0;

                                        // Each step adds one column and shifts the clip's left
                                        // edge to the start of the newly added column; after the
                                        // loop the right edge is moved by the total added width,
                                        // so the next measurement covers only the new columns.
                                        while (maxCol < lastColWithWidth && crs.ContainsKey(PartitionKind.RaiseCompleted(i, maxCol)))
                                        {
                                            maxCol++;
                                            offsettedColStart = offsettedColEnd + nextExtraWidth;
                                            nextExtraWidth += ColWidth(maxCol);
                                        }
                                        offsettedColEnd += nextExtraWidth;
                                        readCells = false;
                                    }
                                }
                                while (!readCells);

                                currentY = lastY;
                                if (i < rowsCount) lastY += xls.GetRowHeight(i + 1, true) / displayDpi;
                            }
                        }

                    }
                    #endregion

                    #region Add shapes.

                    // Only objects that print and are visible count; comments count only when the
                    // workbook prints them as displayed.
                    int shapeCount = xls.ObjectCount;
                    for (int i = 1; i <= shapeCount; i++)
                    {
                        TShapeProperties shape = xls.GetObjectProperties(i, false);
                        if (!shape.Print) continue;

                        if (!shape.Visible) continue;

                        if (shape.ObjectType == TObjectType.Comment && xls.PrintComments != TPrintComments.AsDisplayed) continue;

                        List<TClientAnchor> zOrders = new List<TClientAnchor>();
                        CollectAnchors(zOrders, shape);

                        foreach (TClientAnchor anchor in zOrders)
                        {
                            if (anchor == null) continue;

                            if (anchor.Col2 > maxCol) maxCol = anchor.Col2;
                        }
                    }

                    #endregion

                    return maxCol;

                }
                finally
                {
                    scale = oldScale;
                }
            }
			finally 
			{
				graphics.DestroySFormat();
			}
        }

        /// <summary>
        /// Scans from column Max_Columns + 1 leftwards to the first column whose width is not zero;
        /// returns 0 when every column has zero width.
        /// </summary>
        private int LastColWithWidth()
        {
            int rightCol = FlxConsts.Max_Columns + 1;
            while (rightCol > 0 && ColWidth(rightCol) == 0) rightCol--;
            return rightCol;
        }

        /// <summary>
        /// A hidden row never has content. A row format with a fill or border counts even with no
        /// cells; otherwise the first stored cell from the right with a value or visible format in
        /// a visible column decides.
        /// </summary>
        private bool RowHasContent(int row)
        {
            if (xls.GetRowHeight(row, true) == 0) return false;
            if (HasValueFormats(xls.GetRowFormat(row))) return true;

            for (int iCol = xls.ColCountInRow(row); iCol > 0; iCol--)
            {
                int xf = -1;
                if (xls.GetCellValueIndexed(row, iCol, ref xf) != null || HasValueFormats(xf))
                {
                    int actualCol = xls.ColFromIndex(row, iCol);
                    if (xls.GetColHidden(actualCol)) continue;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Chart sheets always report row 1. Otherwise trailing rows without content are dropped,
        /// then the result grows to the bottom of merged ranges and to the bottom row of each
        /// printed, visible object's anchor.
        /// </summary>
        private int LastVisibleRow()
        {
            if (xls.SheetType == TSheetType.Chart) return 1;

            int maxRow = xls.RowCount;
            GenerateData();

            while (maxRow > 0 && !RowHasContent(maxRow)) maxRow--;

            int colAux = FlxConsts.Max_Columns;
            MinMax(ref maxRow, ref colAux);

            // i holds the object count for the whole loop and iiShape is the 1-based object index.
            for (int i = xls.ObjectCount, iiShape = 1; iiShape <= i; iiShape++)
            {
                TShapeProperties shape = xls.GetObjectProperties(iiShape, false);
                if (!shape.Print) continue;

                if (!shape.Visible) continue;

                if (shape.ObjectType == TObjectType.Comment && xls.PrintComments != TPrintComments.AsDisplayed) continue;

                List<TClientAnchor> zOrders = new List<TClientAnchor>();
                CollectAnchors(zOrders, shape);

                foreach (TClientAnchor anchor in zOrders)
                {
                    if (anchor == null) continue;

                    if (anchor.Row2 > maxRow) maxRow = anchor.Row2;
                }
            }

            return maxRow;
        }

        private object GetCellValue(int row, int col)
		{
			return GetCellValue(row, col, true);
		}


        /// <summary>
        /// Only the top-left cell of a merged or center-across range yields a value; any other cell
        /// yields null. A cell in a hidden column or zero-height row also yields null unless it is
        /// merged, so a merged range whose first cell is hidden still keeps its value.
        /// </summary>
        [return: Alias("TCellValue")]
        private object GetCellValue(int row, int col, bool extendCenterAcross)
		{
			bool isMerged;
			TXlsCellRange range = DoTiming(row, col, extendCenterAcross, out isMerged);

			if (row != range.Top || col != range.Left) return null;
            if (xls.GetColHidden(col) || xls.GetRowHeight(row, true) == 0)
			{
				if (!isMerged) return null;
			}

            return xls.GetCellValue(row, col);
		}

		private bool IsEmptyCell(int row, int col)
		{
			return IsEmptyCell(row, col, true);
		}

		/// <summary>
		/// Coordinates outside the sheet, row 0 and column 0 included, report not empty, which
		/// stops the extension loops in DoTiming at the sheet edges. Empty strings and empty rich
		/// strings count as empty.
		/// </summary>
		private bool IsEmptyCell(int row, int col, bool extendCenterAcross)
		{
            if (row <= 0 || col <= 0 || row > FlxConsts.Max_Rows + 1 || col > FlxConsts.Max_Columns + 1) return false;
            object val = GetCellValue(row, col, extendCenterAcross);
			return (val == null || ((val is string || val is TRichString) && val.ToString().Length == 0));
		}

		private bool IsCenterAcrossCell(int row, int col)
		{
			// Hidden rows and columns count as center-across, so an extension run passes over
			// them.
			if (xls.GetRowHeight(row, true) <= 0 || xls.GetColWidth(col, true) <= 0) return true;
            return xls.AddAfterStop(row, col) == THFlxAlignment.center_across_selection;
		}

        /// <summary>
        /// Same as DoTiming with center-across extension always on.
        /// </summary>
        private TXlsCellRange GetMergedRange(int row, int col, out bool isMerged)
		{
			return DoTiming(row, col, true, out isMerged);
		}

        /// <summary>
        /// Returns true if the cell is part of a merged range.
        /// </summary>
        /// <param name="row">Row of the cell.</param>
        /// <param name="col">Column of the cell.</param>
        public bool ForController(int row, int col)
        {
            // Looks only in the active slot, so a cell merged in the workbook reports false until
            // InitMergedCells has covered it.
            return mergedCells[activeMergedCells].ContainsKey(PartitionKind.RaiseCompleted(row, col));
        }

        /// <summary>
        /// Returns the merged cell range for a specific cell. If this cell is not merged, will return a new Range with the same cell only.
        /// </summary>
        /// <param name="row">Row of the cell on the worksheet.</param>
        /// <param name="col">Col of the cell on the worksheet.</param>
        /// <param name="extendCenterAcross">If true, cells centered across selection are extended to the cells they cover.</param>
        /// <param name="isMerged">Returns true if the cell is part of a merged range.</param>
        /// <returns>Range containing the cell plus merged cells.</returns>
        public TXlsCellRange DoTiming(int row, int col, bool extendCenterAcross, out bool isMerged)
        {

            TXlsCellRange merged = null;
            isMerged = false;

            if (row == 0 || col == 0)
            {
                return new TXlsCellRange(row, col, row, col);
            }

            isMerged = mergedCells[activeMergedCells].TryGetValue(PartitionKind.RaiseCompleted(row, col), out merged);
			if (!isMerged)
			{
				merged = new TXlsCellRange(row, col, row, col);
			}
			else
			{
				merged = (TXlsCellRange)merged.Clone(); 
			}

            if (extendCenterAcross && xls.AddAfterStop(row, col) == THFlxAlignment.center_across_selection && merged.Top == row && merged.Left == col)
            {
                // Leftward extension starts only from an empty cell and walks over empty
                // center-across neighbours. It is kept only if it stops at a non-empty cell: with
                // D empty, C empty and center-across and B holding text, Left becomes C; if B were
                // empty too, Left goes back to D.
                if (IsEmptyCell(row, merged.Left, false))
                {
                    int origCol = merged.Left;

                    bool prevIsEmpty = IsEmptyCell(row, merged.Left - 1, false);
                    while (merged.Left > 1 && prevIsEmpty && GetFormat(row, merged.Left - 1, isMerged).HAlignment == THFlxAlignment.center_across_selection)
                    {
                        merged.Left--;
                        prevIsEmpty = IsEmptyCell(row, merged.Left - 1, false);
                    }
                    if (prevIsEmpty) merged.Left = origCol; 
                }

                // endCol is the column of the last stored cell in the row, or 0 when the row has
                // none.
                int endCellValueIndex = xls.ColCountInRow(row);
                int endCol;
                if (endCellValueIndex > 0) endCol = xls.ColFromIndex(row, endCellValueIndex);
                else endCol = 0;

                while (merged.Right <= endCol && IsEmptyCell(row, merged.Right + 1, false) && IsCenterAcrossCell(row, merged.Right + 1)) merged.Right++; //Autoflow.

            }
            return merged;
        }

        /// <summary>
        /// Height of the column headings.
        /// </summary>
        /// <returns>Size of the heading in points.</returns>
		protected double GetHeadingRowHeight()
        {
            double size = 250;
			if (xls.HeadingRowHeight > 0) size = xls.HeadingRowHeight;
			if (xls.HeadingRowHeight < 0)
			{
				if (cachedHeadingRowHeight > 0) return cachedHeadingRowHeight;
			
				TFlxFont flxHeadingFont = xls.GetDefaultFontNormalStyle;
				TUIFont font = fontCache.VisitNewLine(flxHeadingFont, scale);
				cachedHeadingRowHeight = font.GetHeight(72);
				if (cachedHeadingRowHeight == 0) FlxMessages.ThrowException(FlxErr.ErrFontInvalid, font.Name);
                return cachedHeadingRowHeight;
            }

            return size / displayDpi * scale;
        }

        /// <summary>
        /// Size of a specific Row, considering displayDpi.
        /// </summary>
        /// <param name="row">Row to get.</param>
        /// <returns>Size of the row in points.</returns>
		protected double RowHeight(int row)
        {
            // Hidden rows give 0.
            return xls.GetRowHeight(row, true) / displayDpi * scale;
        }

        /// <summary>
        /// Cumulative Height of rows from firstRow to lastRow (not included).
        /// </summary>
        /// <param name="firstRow">First Row to calculate.</param>
        /// <param name="lastRow">Row where the calculation stops.</param>
        /// <returns>Cumulative Height of all rows, in points.</returns>
		protected double RowsHeight(int firstRow, int lastRow)
        {
            // Signed: when lastRow is before firstRow, rows lastRow..firstRow-1 are subtracted, so
            // RowsHeight(5, 3) is minus the heights of rows 3 and 4.
            double total = 0;
            for (int i = firstRow; i < lastRow; i++) total += xls.GetRowHeight(i, true) / displayDpi * scale;
            for (int i = firstRow - 1; i >= lastRow; i--) total -= xls.GetRowHeight(i, true) / displayDpi * scale;
            return total;
        }

        /// <summary>
        /// Initializes the merged cells structure.
        /// </summary>
        /// <param name="range">Range of cells to add.</param>
		/// <param name="index">Index of the structure to fill.</param>
        protected void InitMergedCells(TXlsCellRange range, int index)
        {
            // The slot is replaced, not merged into, so ranges from an earlier fill disappear.
            mergedCells[index] = new TypeInfoSpecs();

            TCellMergedState mergedState = TCellMergedState.Init();

            while (true)
            {
                TXlsCellRange merged = xls.CellMergedNext(ref mergedState);
                if (merged == null) break;

                // Each merged range is clipped to range; a range fully outside gives start greater
                // than end and adds nothing. Every covered cell maps to the whole unclipped merged
                // range.
                int startCol = Math.Max(merged.Left, range.Left);
                int endCol = Math.Min(merged.Right, range.Right);
                int startRow = Math.Max(merged.Top, range.Top);
                int endRow = Math.Min(merged.Bottom, range.Bottom);

                for (int col = startCol; col <= endCol; col++)
                {
                    for (int row = startRow; row <= endRow; row++)
                    {
                        mergedCells[index][PartitionKind.RaiseCompleted(row, col)] = merged;
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure the xlsColWidths array can hold the widths for the columns in the range and that it is filled up.
        /// </summary>
        /// <param name="range">Columns that need the width.</param>
        protected void EnsureColWidths(TXlsCellRange range)
		{
			// Requires xlsColWidths to be non-null. When range is not inside the cached span, the
			// array is rebuilt to cover both the old span and range, and all entries are read
			// again from the workbook. With first column 1, length 10 and range 5..20, it becomes
			// columns 1..20, length 20.
			int[] oldWidths = xlsColWidths;
			int oldFirst = xlsFirstColWidth;

			if (range.Left < xlsFirstColWidth || range.Right > xlsFirstColWidth + xlsColWidths.Length)
			{
				xlsFirstColWidth = Math.Min(oldFirst, range.Left);
				int last = Math.Max(range.Right , oldFirst + oldWidths.Length);
				xlsColWidths = new int[last - xlsFirstColWidth + 1];
				for (int i = xlsFirstColWidth; i < xlsFirstColWidth + xlsColWidths.Length; i++)
				{
					xlsColWidths[i - xlsFirstColWidth] = xls.GetColWidth(i, true);
				}
			}
		}

		private void InitRangeCache(int index, TXlsCellRange range, int firstIndex, int lastIndex)
		{
			// Builds the cache for this slot and immediately fills its midpoints from the
			// workbook.
			rangeCaches[index] = new ConferenceDao(firstIndex, lastIndex, range);
			rangeCaches[index].CacheMidpoints(xls);
		}

        /// <summary>
        /// Width of the row headings.
        /// </summary>
		/// <param name="lastRow">Last row that will be shown, used to know how many digits the heading needs.</param>
		/// <returns>Size of the heading in points.</returns>
		protected double GetHeadingColWidth(int lastRow)
		{
			// A positive HeadingColWidth is used, zero keeps the 920 default, and both are
			// converted with colDisplayDpi, scale and widthScale. A negative value measures the
			// widest digit repeated once more than lastRow has digits: lastRow 1500 measures five
			// characters. The result is cached per lastRow.
			double size = 920;
			if (xls.HeadingColWidth > 0) size = xls.HeadingColWidth;
			if (xls.HeadingColWidth < 0)
			{
				TFlxFont flxHeadingFont = xls.GetDefaultFontNormalStyle;
				TUIFont font = fontCache.VisitNewLine(flxHeadingFont, scale);
				if (cachedHeadingColWidth > 0 && cachedHeadingColRow == lastRow) return cachedHeadingColWidth;

				cachedHeadingColWidth = font.GetWidth(new string(WidestDigit(font), DigitCount(lastRow) + 1), 72, TFlxReadingOrder.LeftToRight);
				// A zero measured width raises ErrFontInvalid.
				if (cachedHeadingColWidth == 0) FlxMessages.ThrowException(FlxErr.ErrFontInvalid, font.Name);
				cachedHeadingColRow = lastRow;
				return cachedHeadingColWidth;
			}

			return size / colDisplayDpi * scale * widthScale;
		}

		/// <summary>
		/// Ties keep the earlier digit, so '0' is returned when all digits measure the same.
		/// </summary>
		private char WidestDigit(TUIFont font)
		{
			char widest = '0';
			double maxWidth = 0;
			for (char c = '0'; c <= '9'; c++)
			{
				double width = font.GetWidth(c.ToString(), 72, TFlxReadingOrder.LeftToRight);
				if (width > maxWidth)
				{
					widest = c;
					maxWidth = width;
				}
			}
			return widest;
		}

		private int DigitCount(int value)
		{
			// A negative value counts its minus sign as well.
			return value.ToString().Length;
		}

        /// <summary>
        /// Width of a column in points.
        /// </summary>
		protected double ColWidth(int col)
		{
			// Columns outside the cached array are read from the workbook on every call.
			if (col < xlsFirstColWidth || col - xlsFirstColWidth >= xlsColWidths.Length)
			{
				return xls.GetColWidth(col, true) / colDisplayDpi * scale;
			}
			return xlsColWidths[col - xlsFirstColWidth] / colDisplayDpi * scale;
		}

        /// <summary>
        /// Cumulative width of columns from firstCol to lastCol (not included).
        /// </summary>
		protected double ColsWidth(int firstCol, int lastCol)
		{
			// Signed like RowsHeight: a lastCol before firstCol subtracts the widths of columns
			// lastCol..firstCol-1.
			double total = 0;
			for (int i = firstCol; i < lastCol; i++) total += ColWidth(i);
			for (int i = firstCol - 1; i >= lastCol; i--) total -= ColWidth(i);
			return total;
		}

        /// <summary>
        /// Returns the rectangle of a cell.
        /// </summary>
		private TUIRectangle GetCellRect(int row, int col, ref TUIRectangle bounds, ref TXlsCellRange range)
		{
			// Offsets are measured from range.Left and range.Top. Right-to-left sheets measure
			// from bounds.Right and subtract the column's own width, so the rectangle's left edge
			// still comes first.
			if (rightToLeft)
			{
                double wid = ColWidth(col);
				return new TUIRectangle(bounds.Right - ColsWidth(range.Left, col) - wid, bounds.Top + RowsHeight(range.Top, row),
					wid, RowHeight(row));
            }
			else
			{
                return new TUIRectangle(bounds.Left + ColsWidth(range.Left, col), bounds.Top + RowsHeight(range.Top, row),
					ColWidth(col), RowHeight(row));
			}
		}

        /// <summary>
        /// Returns the area covered by an anchor.
        /// </summary>
		public TUIRectangle GetScriptSite(TXlsCellRange range, TUIRectangle bounds, TClientAnchor anchor)
        {
            // Dx offsets are in 1024ths of the column width and Dy offsets in 255ths of the row
            // height: Dx1 512 in a 20-point column starts 10 points into it. In right-to-left
            // sheets Col2 gives the left edge and Col1 the right edge.
            if (rightToLeft)
            {
                return TUIRectangle.FromLTRB(bounds.Right - (ColsWidth(range.Left, anchor.Col2) + (double)anchor.Dx2 * ColWidth(anchor.Col2) / 1024), 
					bounds.Top + RowsHeight(range.Top, anchor.Row1) + (double)anchor.Dy1 * RowHeight(anchor.Row1) / 255, 
					bounds.Right - (ColsWidth(range.Left, anchor.Col1) + (double)anchor.Dx1 * ColWidth(anchor.Col1) / 1024), 
					bounds.Top + RowsHeight(range.Top, anchor.Row2) + (double)anchor.Dy2 * RowHeight(anchor.Row2) / 255);
            }
            else
            {
                return TUIRectangle.FromLTRB(bounds.Left + ColsWidth(range.Left, anchor.Col1) + (double)anchor.Dx1 * ColWidth(anchor.Col1) / 1024, 
					bounds.Top + RowsHeight(range.Top, anchor.Row1) + (double)anchor.Dy1 * RowHeight(anchor.Row1) / 255,
					bounds.Left + ColsWidth(range.Left, anchor.Col2) + (double)anchor.Dx2 * ColWidth(anchor.Col2) / 1024, 
					bounds.Top + RowsHeight(range.Top, anchor.Row2) + (double)anchor.Dy2 * RowHeight(anchor.Row2) / 255);
            }
        }

        /// <summary>
        /// Returns the coordinates of a cell in the same system as GetScriptSite.
        /// </summary>
        /// <param name="range">Range being rendered.</param>
        /// <param name="bounds">Area where the range is rendered.</param>
        /// <param name="row">Row of the cell.</param>
        /// <param name="col">Column of the cell.</param>
        public TPointF? ParseOrderBy(TXlsCellRange range, TUIRectangle bounds, int row, int col)
        {
            // The point is the far edge of col (it measures to col + 1) at the top of row;
            // right-to-left sheets mirror it from bounds.Right.
            if (rightToLeft)
            {
                return new TPointF(bounds.Right - ColsWidth(range.Left, col + 1), bounds.Top + RowsHeight(range.Top, row));
            }
            else
            {
                return new TPointF(bounds.Left + ColsWidth(range.Left, col + 1), bounds.Top + RowsHeight(range.Top, row));
            }
        }

        /// <summary>
        /// Returns the angle of rotated text in degrees from an Excel rotation.
        /// </summary>
		/// <param name="angle">The rotation as stored by Excel.</param>
		/// <param name="vertical">Returns true if the text is vertical.</param>
		/// <param name="downwards">Angles are positive down instead of up.</param>
        internal static double GetTextAngle(int angle, out bool vertical, bool downwards)
        {
            // 255 marks vertical text and returns angle 0.
            vertical = angle == 255;

            // With downwards, angles other than 90 and 180 change sign: 45 gives -45, while 90
            // stays 90.
            double factor = downwards && angle != 90 && angle != 180? -1 : 1;

            if (angle < 0) return 0;

            if (angle <= 90) return factor * angle;
            // 91..180 map to negative angles: 135 gives -45 and 180 gives -90. Values above 180,
            // 255 included, and negative values give 0.
            if (angle <= 180) return factor * (90 - angle); 
            
            return 0; 

        }

		private TRichString GetColHeading(int col)
		{
			// R1C1 mode shows the column number in the current culture; otherwise the column
			// letters from EncodeColumn.
			return new TRichString(xls.OptionsR1C1? col.ToString(CultureInfo.CurrentCulture): TCellAddress.EncodeColumn(col), Combinator.SetItemsSource<TRTFRun>(), xls);
		}
	}

}
