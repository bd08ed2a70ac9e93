/*
 * Lays out worksheet cells and draws them, for printing and for image export. It finds the used
 * area and the print ranges, picks a zoom that fits the requested page counts, and splits each
 * range into pages. For each page it draws the fills, the cell text (including text that spills
 * into empty neighbours), borders, headings, headers and footers, objects, hyperlinks and comments
 * through the SC_ACTION_TYPE renderer in fRenderer. Shared state lives in fields: the workbook
 * xls, Scale, the per-range merged-cell maps and shape caches indexed by CurrentRange, a
 * column-width cache, and heading-size caches that ResetHeadingCache clears whenever Scale
 * changes. PrecedenceTest creates the font cache that every measurement needs, and TestDelete ends
 * its use; the static helpers TryMoveNext, FromDirectory and SetWeights run that pairing
 * themselves. Layout coordinates are points, with PointsPerInch at 72.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;
using System.IO;

namespace FlexCel.Render
{
    /// <summary>
    /// Keeps all layout state for one sheet in instance fields, so one instance works on one sheet
    /// and one set of print ranges at a time.
    /// </summary>
    internal class TextEngine : SearchPane
    {
        /// <summary>
        /// Workbook being rendered. Most members use it without a null check; only DrawCell,
        /// DrawPage and GetPrintTitles return early when it is null.
        /// </summary>
        protected ExcelFile xls;
        /// <summary>
        /// Copied from ShowFormulaText by DrawPage and RenderImage. When true, formula cells show
        /// their formula text and never count as text cells for overflow.
        /// </summary>
        protected bool fShowFormulas;
        /// <summary>
        /// ColMult and RowMult are divisors set by InitRange that turn raw column widths and row
        /// heights into points before Scale is applied, as in ListOfT: GetColWidth(col) / ColMult *
        /// Scale.
        /// </summary>
        protected double ColMult;
        protected double RowMult;
        /// <summary>
        /// Set by InitRange from ExcelMetrics.FmlaMult. Both overflow checks refuse when it is
        /// below 0.9, and Positive multiplies the fixed heading column width by it.
        /// </summary>
        protected double FmlaMult;
        /// <summary>
        /// Bit mask tested for Headers, Footers, Hyperlynks and Comments, and passed on to the
        /// OrderBy object drawer.
        /// </summary>
        protected THidePrintObjects fHideObjectsMask;
        protected bool fPrintBackground;
        protected SC_ACTION_TYPE fRenderer;
        /// <summary>
        /// Zoom factor, where 1 is 100%. CalcScale clamps it to 0.1 through 4. Every size helper
        /// multiplies by it, so cached heading sizes must be reset whenever it changes.
        /// </summary>
        protected double Scale;
        /// <summary>
        /// Printable bounds, in the same hundredths-of-an-inch units as the page bounds, judging by
        /// the /100d * PointsPerInch conversions. ResizeItem raises the margins to them and
        /// DrawPage shifts the drawing origin by their top-left offset.
        /// </summary>
        protected TUIRectangle FExternalBounds;
        protected bool fGridLines;
        /// <summary>
        /// Font cache created by PrecedenceTest. Every FindTypeMapFor call reads it without a null
        /// check, so it must exist before any measuring or drawing.
        /// </summary>
        protected FindByCommand rpl;
        /// <summary>
        /// Holds one entry per format index: true when that format has a fill pattern or any
        /// border. CacheFormats fills it and IsFormatNeeded reads it.
        /// </summary>
        private bool[] ChangedFormats;
        /// <summary>
        /// Format lookup cache. InitRange calls GetResultsAs on it, and drawing is bracketed by
        /// TestBeginArray and TimeEncode.
        /// </summary>
        protected AXmlObject FormatCache;
        protected TUIColor fGridLinesColor;
        protected bool fRightToLeft;
        /// <summary>
        /// Index of the print range being laid out or drawn. It selects the entries of MergedCells
        /// and ShapeCaches.
        /// </summary>
        private int CurrentRange;
        /// <summary>
        /// cachedWidths[i] holds the raw width of column FirstCachedCol + i. ListOfT asks xls
        /// directly for any column outside that window.
        /// </summary>
        private int FirstCachedCol;
        private int[] cachedWidths;
        /// <summary>
        /// One map per print range, from a cell key made by SomeEndpoints.EmitOperation to the
        /// merged range covering that cell. CanInlineInto builds it, clipped to the print range.
        /// </summary>
        private TFChunkDb[] MergedCells;
        /// <summary>
        /// One entry per print range, built by PrepareRange. When the array itself is null,
        /// DrawObjects collects every object in the sheet instead.
        /// </summary>
        private GlowBlendOp[] ShapeCaches;
        /// <summary>
        /// Print margins in inches after ResizeItem has raised them. They give the print area and
        /// the header and footer baselines.
        /// </summary>
        protected TXlsMargins FInnerMargins;
        internal const double PointsPerInch = 72d;
        /// <summary>
        /// Pixel-based sizes in points. Border and clip code adds them unscaled, or scaled through
        /// DoubleExtraWidth and DoubleWidth where zoom matters.
        /// </summary>
        internal const double HalfPixel = 0.72;
        internal const double OnePixel = 1.44;
        private bool fPositionMode;
        private const double QuarterPixel = 0.18;
        /// <summary>
        /// prevHeaderWidth and prevWRow cache Positive's measured width for one row number.
        /// ResetHeadingCache sets them to 0 and -1.
        /// </summary>
        private double prevHeaderWidth;
        private int prevWRow;
        /// <summary>
        /// Measured heading row height; 0 means it has not been measured at the current Scale.
        /// </summary>
        private double cachedHeadingHeight;
        /// <summary>
        /// Passed to AdHocHandler.ClearSkip for every cell text that DrawCell prepares.
        /// </summary>
        private readonly StringMapper TextCache = new StringMapper(8);

        /// <summary>
        /// Starts at 100% so the size helpers work before CalcScale runs. FormatCache is created
        /// here because InitRange and the drawing code call it without a null check.
        /// </summary>
        public TextEngine()
        {
            Scale = 1;
            FormatCache = new AXmlObject();
        }

        /// <summary>
        /// Goes through the property setters, which only store the three values.
        /// </summary>
        public TextEngine(ExcelFile xls, THidePrintObjects fHideObjectsMask, bool fPrintBackground)
            : this()
        {
            SelectionPath = xls;
            OutputValues = fHideObjectsMask;
            IsRecurContext = fPrintBackground;
        }

        ///<summary>
        ///Gets or sets the ExcelFile that is providing the data to the renderer.
        ///</summary> 
        public ExcelFile SelectionPath
        {
            get{ return xls;}
            set{ xls = value;}
        }

        /// <summary>
        /// Each read runs CalcRowCount again, scanning rows, merged ranges and objects. ReadMinKey
        /// may read it twice per range.
        /// </summary>
        public int ReflectionName
        {
            get
            {
                return CalcRowCount();
            }
        }

        /// <summary>
        /// Each read runs CalcColCount again. That call lays out text through fRenderer and changes
        /// Scale for a while, so a renderer must already be set.
        /// </summary>
        public int EncodedValue
        {
            get
            {
                return CalcColCount();
            }
        }

        /// <summary>
        /// Only stores the renderer. FromDirectory and SetWeights call it before ReadMinKey,
        /// because CalcColCount uses fRenderer.
        /// </summary>
        public void AcquireChunk(SC_ACTION_TYPE renderer)
        {
            fRenderer = renderer;
        }

        /// <summary>
        /// Which objects will be hidden when Rendering the report.
        /// </summary>
        public THidePrintObjects OutputValues
        {
            get { return fHideObjectsMask; }
            
            set{ fHideObjectsMask = value;}
        }

        /// <summary>
        /// When true, DrawPage paints the sheet background image over the print area before
        /// anything else.
        /// </summary>
        public bool IsRecurContext
        {
            get { return fPrintBackground; }
            set { fPrintBackground = value; }
        }

        /// <summary>
        /// Passed on to text layout, header and footer text, and object drawing.
        /// </summary>
        public bool PositionMode
        {
            get { return fPositionMode; }
            set { fPositionMode = value; }
        }

        /// <summary>
        /// Distance from the centre line to each stroke of a double border: 0.72 points at 100%,
        /// 0.36 at 50%.
        /// </summary>
        double DoubleExtraWidth
        {
            get
            {
                return HalfPixel * Scale;
            }
        }

        /// <summary>
        /// One scaled pixel. It is the gap between double diagonal strokes and the amount
        /// AdjustForDiagonal cuts from a double line's end.
        /// </summary>
        double DoubleWidth
        {
            get
            {
                return OnePixel * Scale;
            }
        }

        /// <summary>
        /// Reads the parsed Print_Titles tokens and fills the title bands in titles. Only the first
        /// area token decides the result.
        /// </summary>
        protected static void TextInput(NancyModule tokens, OrderStatusDto titles)
        {
            tokens.ToCSharp();
            // Stops when ReadMeta reports the end of the token stream.
            while (!tokens.ReadMeta())
            {
                AccessDialect token = tokens.OnMoveCaret();
                // Tokens whose SendMessage result is IsPersistent, and NodeEvent tokens, are
                // skipped. Any other token must be a HeightTreeNode area, otherwise parsing stops
                // and titles keep what they already hold.
                if (AccessDialect.SendMessage(token.OnceProp) != XshdElement.IsPersistent && !(token is NodeEvent))
                {
                    HeightTreeNode area = token as HeightTreeNode;
                    if (area == null || area.CheckOut()) return;

                    // An area that does not span every row (0 to Max_Rows) is taken as title rows.
                    // Its bounds are stored one higher, so an area reporting 0..2 gives rows 1..3.
                    // Only a full-height area can reach the column branch.
                    if (area.ExitThread(0) != 0 || area.GenerateInc(0) != FlxConsts.Max_Rows)
                    {
                        titles.Forced = area.ExitThread(0) + 1;
                        titles.Member = area.GenerateInc(0) + 1;
                    }
                    else if (area.ThisCall(0) != 0 || area.SetConstructor(0) != FlxConsts.Max_Columns)
                    {
                        titles.Isconst = area.ThisCall(0) + 1;
                        titles.NumStloc = area.SetConstructor(0) + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the title bands for the active sheet. It returns (2, 1, 2, 1) when there is no
        /// workbook or no Print_Titles name, and TextInput overwrites only the band it finds.
        /// </summary>
        private OrderStatusDto GetPrintTitles(TXlsCellRange range)
        {
            if (xls == null) return new OrderStatusDto(2, 1, 2, 1);

            // Formula text is switched off while the name is parsed, and the finally block
            // restores it even if parsing throws.
            bool saveIgnore = xls.IgnoreFormulaText;
            try
            {
                xls.IgnoreFormulaText = true;
                TXlsNamedRange titlesName = xls.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, xls.ActiveSheet);
                if (titlesName == null) return new OrderStatusDto(2, 1, 2, 1);

                NancyModule tokens = titlesName.GetSpanStack(xls, 1);
                OrderStatusDto result = new OrderStatusDto(2, 1, 2, 1);
                TextInput(tokens, result);
                return result;
            }
            finally
            {
                xls.IgnoreFormulaText = saveIgnore;
            }
        }

        /// <summary>
        /// Resolves automatic or indexed Excel colors against the workbook, with black as the
        /// fallback.
        /// </summary>
        TUIColor GetPenColor(TExcelColor x)
        {
            return x.ToColor(xls, Colors.Black);
        }

        /// <summary>
        /// All format lookups go through FormatCache. cf receives the conditional formatting to
        /// draw, if any.
        /// </summary>
        private TFlxFormat GetFormatAt(int row, int col, bool isMerged, bool useConditional, out TDrawingConditionalFormat cf)
        {
            return FormatCache.Contains(xls, row, col, isMerged, useConditional, out cf);
        }

        /// <summary>
        /// Used for borders and fills of neighbouring cells. It always asks for conditional formats
        /// and treats the cell as unmerged.
        /// </summary>
        TFlxFormat GetNeighborFormatAt(int row, int col)
        {
            TDrawingConditionalFormat cf;
            return GetFormatAt(row, col, false, true, out cf);
        }

        /// <summary>
        /// Decides whether a cell's value can spill into neighbours. Strings and unknown values
        /// can. A formula can only when formulas are hidden and its result is a string. Numbers,
        /// booleans and errors never can.
        /// </summary>
        private bool IsTextCell(int row, int col)
        {
            object value = GetVisibleCellValue(row, col);
            TCellType cellType = TExcelTypes.ObjectToCellType(value);
            switch (cellType)
            {
                case TCellType.String:
                case TCellType.Unknown:
                    return true;

                case TCellType.Formula:
                    TFormula formula = value as TFormula;
                    if (formula == null) return false;
                    if (fShowFormulas) return false;
                    return TExcelTypes.ObjectToCellType(formula.Result) == TCellType.String;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Every check that returns false blocks the overflow: reduced FmlaMult, a true EnsureChars
        /// for the far-side alignment, a non-text value, or the cell or its right neighbour lying
        /// inside a merged range.
        /// </summary>
        private bool CanOverflowRight(int row, int col)
        {
            if (FmlaMult < 0.9) return false;
            // In right-to-left sheets "right" is the visual direction, so the alignment passed to
            // EnsureChars swaps.
            THFlxAlignment align = fRightToLeft ? THFlxAlignment.left : THFlxAlignment.right;
            if (xls.EnsureChars(row, col, align)) return false;
            if (!IsTextCell(row, col)) return false;
            if (LoadReferences(row, col)) return false;
            if (LoadReferences(row, col + 1)) return false;
            return true;
        }

        /// <summary>
        /// Mirror of CanOverflowRight, checking the left neighbour instead.
        /// </summary>
        private bool CanOverflowLeft(int row, int col)
        {
            if (FmlaMult < 0.9) return false;
            THFlxAlignment align = fRightToLeft ? THFlxAlignment.right : THFlxAlignment.left;
            if (xls.EnsureChars(row, col, align)) return false;
            if (!IsTextCell(row, col)) return false;
            if (LoadReferences(row, col)) return false;
            if (LoadReferences(row, col - 1)) return false;
            return true;
        }

        /// <summary>
        /// Must run before IsFormatNeeded is used. It rebuilds the flag array for every format in
        /// the workbook, so its cost grows with the format count.
        /// </summary>
        private void CacheFormats()
        {
            ChangedFormats = new bool[xls.FormatCount];
            for (int i = ChangedFormats.Length - 1; i >= 0; i--)
            {
                TFlxFormat fmt = xls.GetFormat(i);
                ChangedFormats[i] = HasVisibleFormat(fmt);
            }
        }

        static bool HasVisibleFormat(TFlxFormat fmt)
        {
           return  fmt.FillPattern.Pattern != TFlxPatternStyle.None
                || fmt.Borders.Top.Style != TFlxBorderStyle.None || fmt.Borders.Left.Style != TFlxBorderStyle.None 
                || fmt.Borders.Right.Style != TFlxBorderStyle.None || fmt.Borders.Bottom.Style != TFlxBorderStyle.None
                || fmt.Borders.DiagonalStyle != TFlxDiagonalBorder.None;
        }

        /// <summary>
        /// Any index outside the array reports false. That includes the -1 left in xf when
        /// GetCellValueIndexed does not set a format.
        /// </summary>
        bool IsFormatNeeded(int f)
        {
            if (f < 0 || f >= ChangedFormats.Length) return false;
            return ChangedFormats[f];
        }

        /// <summary>
        /// Walks every merged range through the CellMergedNext state until it returns null. Both
        /// bounds grow to cover a range's right and bottom edges, wherever the range starts.
        /// Example: lastRow 10, lastCol 3 and a merge over rows 12..15, columns 2..4 give 15 and 4.
        /// </summary>
        private void ExtendWithMergedCells(ref int lastRow, ref int lastCol)
        {
            TCellMergedState ms = TCellMergedState.Init();
            while (true)
            {
                TXlsCellRange merged = xls.CellMergedNext(ref ms);
                if (merged == null) break;
                if (lastCol < merged.Right) lastCol = merged.Right;
                if (lastRow < merged.Bottom) lastRow = merged.Bottom;
            }
        }

        /// <summary>
        /// Scans rows from the bottom and skips zero-height rows. Within a row it walks stored
        /// cells right to left and stops at the first visible column that has a value or a visible
        /// format and lies right of the best so far. Returns 0 for an empty sheet.
        /// </summary>
        private int GetLastUsedCol()
        {
            int result = 0;
            for (int r = xls.RowCount; r > 0; r--)
            {
                if (xls.GetRowHeight(r, true) == 0) continue;
                for (int cIndex = xls.ColCountInRow(r); cIndex > 0; cIndex--)
                {
                    int xf = -1;
                    if (xls.GetCellValueIndexed(r, cIndex, ref xf) != null || IsFormatNeeded(xf))
                    {
                        int col = xls.ColFromIndex(r, cIndex);
                        if (!xls.GetColHidden(col) && col > result)
                        {
                            result = col;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A shape that has its own anchor adds only that anchor. Group children are visited, by
        /// 1-based index, only when the parent has none.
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
        /// Finds the last printable column: the last used column, widened by merged ranges, by text
        /// spilling past it, and by printed object anchors. A chart sheet is one page wide, so it
        /// returns 1.
        /// </summary>
        private int CalcColCount()
        {
            if (xls.SheetType == TSheetType.Chart) return 1;

            // BindConvert is paired with Shorthand in the outer finally, because DrawCell below
            // lays out text through the renderer.
            fRenderer.BindConvert();
            try
            {
                double saveScale = Scale;
                try
                {
                    // Measured at 100% so the result does not depend on the current zoom. The
                    // inner finally restores Scale.
                    Scale = 1;
                    // A one-row range covering every column caches all column widths and resets
                    // MergedCells to one slot at index 0.
                    InitRange(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);
                    // The spill walk below may not go past this column, the rightmost one with
                    // non-zero width.
                    int lastVisibleCol = GetLastVisibleCol();
                    TUIRectangle bounds = fRenderer.CacheManager;
                    // Must come before GetLastUsedCol, which reads IsFormatNeeded.
                    CacheFormats();
                    int lastCol = GetLastUsedCol();
                    // Only lastCol is used afterwards; lastRow just satisfies
                    // ExtendWithMergedCells.
                    int lastRow = FlxConsts.Max_Rows;
                    ExtendWithMergedCells(ref lastRow, ref lastCol);
                    // The merged map must cover every row up to lastCol + 1 so that DrawCell's
                    // merge and overflow checks work during the spill walk.
                    CanInlineInto(new TXlsCellRange(1, 1, xls.RowCount, lastCol + 1), 0);

                    if (lastCol > 0)
                    {
                        double x1 = 0;
                        // x1..x2 is the horizontal span of lastCol, measured from column 1.
                        for (int c = 1; c < lastCol; c++) x1 += ListOfT(c);
                        double x2 = x1 + ListOfT(lastCol);
                        double y1 = 0;
                        double y2 = 0;
                        int rowCount = xls.RowCount;
                        if (rowCount > 0)
                        {
                            // y1..y2 is the vertical band of row r, built from row heights at
                            // 100%.
                            y2 = y1 + xls.GetRowHeight(1, true) / RowMult;
                            StringsFixture spilled = new StringsFixture();
                            bool done = false;
                            for (int r = 1; r <= rowCount; r++)
                            {
                                // Empty and zero-height rows cannot hold spilling text, but the
                                // row band still moves past them.
                                if (xls.IsEmptyRow(r) || xls.GetRowHeight(r, true) == 0)
                                {
                                    y1 = y2;
                                    if (r < rowCount) y2 += xls.GetRowHeight(r + 1, true) / RowMult;
                                    continue;
                                }
                                do
                                {
                                    TUIRectangle cellRect = TUIRectangle.FromLTRB(x1, y1, x2, y2);
                                    // draw is false, so nothing is painted; the layout only
                                    // records in spilled which cell edges the text crosses.
                                    // Inaccessible makes DrawCell skip the search to the right, so
                                    // only text flowing rightward is followed.
                                    DrawCell(lastCol, r, lastCol, r, cellRect, bounds, spilled, false, false, AEventAccessor.Inaccessible, ModuleReader.FirstName);
                                    done = true;
                                    // If text crosses the right edge of lastCol and visible
                                    // columns remain, lastCol moves right and the same row is laid
                                    // out again. One long string can push lastCol several columns.
                                    if (lastCol < lastVisibleCol && spilled.ContainsKey(SomeEndpoints.EmitOperation(r, lastCol)))
                                    {
                                        x1 = x2;
                                        double w = 0;
                                        // Advances at least one column, and keeps going while the
                                        // column reached has zero width and is itself marked as
                                        // spilled. The width found is then added to x2.
                                        for (; w == 0 && lastCol < lastVisibleCol && spilled.ContainsKey(SomeEndpoints.EmitOperation(r, lastCol)); lastCol++, w = ListOfT(lastCol)) { }
                                        x2 += w;
                                        done = false;
                                    }
                                } while (!done);

                                y1 = y2;
                                if (r < rowCount) y2 += xls.GetRowHeight(r + 1, true) / RowMult;
                            }
                        }
                    }

                    // Printed, visible, non-comment objects push lastCol to the right column of
                    // any of their anchors.
                    int objCount = xls.ObjectCount;
                    for (int i = 1; i <= objCount; i++)
                    {
                        TShapeProperties shape = xls.GetObjectProperties(i, false);
                        if (shape.Print && shape.Visible && shape.ObjectType != TObjectType.Comment)
                        {
                            List<TClientAnchor> anchors = new List<TClientAnchor>();
                            CollectAnchors(anchors, shape);
                            foreach (TClientAnchor anchor in anchors)
                            {
                                if (anchor != null && anchor.Col2 > lastCol) lastCol = anchor.Col2;
                            }
                        }
                    }
                    return lastCol;
                }
                finally
                {
                    Scale = saveScale;
                }
            }
            finally
            {
                fRenderer.Shorthand();
            }
        }

        /// <summary>
        /// Walks down from Max_Columns + 1 to the first column with non-zero width. Returns 0 when
        /// every column is hidden.
        /// </summary>
        private int GetLastVisibleCol()
        {
            int col = FlxConsts.Max_Columns + 1;
            for (; col > 0 && ListOfT(col) == 0; col--) { }
            return col;
        }

        /// <summary>
        /// A row counts when it has height and either its row format has a fill or border, or it
        /// has a value or visible format in a non-hidden column.
        /// </summary>
        private bool RowHasData(int row)
        {
            if (xls.GetRowHeight(row, true) == 0) return false;
            if (IsFormatNeeded(xls.GetRowFormat(row))) return true;
            for (int cIndex = xls.ColCountInRow(row); cIndex > 0; cIndex--)
            {
                int xf = -1;
                if (xls.GetCellValueIndexed(row, cIndex, ref xf) != null || IsFormatNeeded(xf))
                {
                    int col = xls.ColFromIndex(row, cIndex);
                    if (!xls.GetColHidden(col)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the last printable row: trims empty rows from the bottom, then extends by merged
        /// ranges and printed object anchors. Chart sheets report 1.
        /// </summary>
        private int CalcRowCount()
        {
            if (xls.SheetType == TSheetType.Chart) return 1;

            int lastRow = xls.RowCount;
            CacheFormats();
            for (; lastRow > 0 && !RowHasData(lastRow); lastRow--) { }
            // lastCol is set to the maximum and then ignored; ExtendWithMergedCells is only used
            // here to grow lastRow.
            int lastCol = FlxConsts.Max_Columns;
            ExtendWithMergedCells(ref lastRow, ref lastCol);

            int objCount = xls.ObjectCount;
            for (int i = 1; i <= objCount; i++)
            {
                TShapeProperties shape = xls.GetObjectProperties(i, false);
                if (shape.Print && shape.Visible && shape.ObjectType != TObjectType.Comment)
                {
                    List<TClientAnchor> anchors = new List<TClientAnchor>();
                    CollectAnchors(anchors, shape);
                    foreach (TClientAnchor anchor in anchors)
                    {
                        if (anchor != null && anchor.Row2 > lastRow) lastRow = anchor.Row2;
                    }
                }
            }
            return lastRow;
        }

        private object GetVisibleCellValue(int row, int col)
        {
            return GetCellValueAt(row, col, true);
        }

        /// <summary>
        /// Returns the value that should be drawn at a cell, or null when nothing should appear
        /// there.
        /// </summary>
        private object GetCellValueAt(int row, int col, bool centerAcross)
        {
            bool isMerged;
            TXlsCellRange range = UnmapProperty(row, col, centerAcross, out isMerged);
            // Only the top-left cell of a merged or centre-across range carries the value. The
            // other cells read as empty, so the text is drawn once.
            if (row != range.Top || col != range.Left) return null;
            // A hidden column or zero-height row hides the value, unless the cell is merged, since
            // the merged range may still show through cells that are not hidden.
            if (xls.GetColHidden(col) || xls.GetRowHeight(row, true) == 0)
            {
                if (!isMerged) return null;
            }
            return xls.GetCellValue(row, col);
        }

        private bool IsEmptyCell(int row, int col)
        {
            return IsEmptyCellAt(row, col, true);
        }

        /// <summary>
        /// Coordinates outside the sheet count as not empty, which stops every overflow scan at the
        /// edges. Empty strings and empty rich strings count as empty. A formula with an empty
        /// result does not, since its value is a TFormula.
        /// </summary>
        private bool IsEmptyCellAt(int row, int col, bool centerAcross)
        {
            if (row <= 0 || col <= 0 || row > FlxConsts.Max_Rows + 1 || col > FlxConsts.Max_Columns + 1) return false;
            object value = GetCellValueAt(row, col, centerAcross);
            return value == null || (value is string || value is TRichString) && value.ToString().Length == 0;
        }

        /// <summary>
        /// Zero-height rows and zero-width columns count like centre-across cells when a
        /// centre-across range grows to the right.
        /// </summary>
        private bool IsHiddenOrCenterAcross(int row, int col)
        {
            if (xls.GetRowHeight(row, true) <= 0 || xls.GetColWidth(col, true) <= 0) return true;
            return xls.TheLastRoute(row, col) == THFlxAlignment.center_across_selection;
        }

        private TXlsCellRange GetMergedRange(int row, int col, out bool isMerged)
        {
            return UnmapProperty(row, col, true, out isMerged);
        }

        /// <summary>
        /// True when the cell is covered by a merged range in the current range's map. The map only
        /// knows cells inside the range given to CanInlineInto.
        /// </summary>
        public bool LoadReferences(int row, int col)
        {
            return MergedCells[CurrentRange].ContainsKey(SomeEndpoints.EmitOperation(row, col));
        }

        /// <summary>
        /// Returns the range whose top-left cell owns the cell's content: the merged range, or for
        /// centre-across alignment a widened single-row range. Otherwise it is the cell itself.
        /// </summary>
        public TXlsCellRange UnmapProperty(int row, int col, bool centerAcross, out bool isMerged)
        {
            TXlsCellRange result = null;
            isMerged = false;
            // Heading cells in row 0 or column 0 never merge, so they are returned as single cells
            // without a lookup.
            if (row == 0 || col == 0) return new TXlsCellRange(row, col, row, col);

            // The map's range is cloned so callers can move its edges without changing the shared
            // map entry.
            isMerged = MergedCells[CurrentRange].TryGetValue(SomeEndpoints.EmitOperation(row, col), out result);
            if (!isMerged) result = new TXlsCellRange(row, col, row, col);
            else result = (TXlsCellRange)result.Clone();

            // Centre-across widening only applies at the top-left cell of the current range, and
            // only when the caller asks for it.
            if (centerAcross && xls.TheLastRoute(row, col) == THFlxAlignment.center_across_selection && result.Top == row && result.Left == col)
            {
                // Walks left over empty neighbours that are also centre-across. The widened left
                // edge is kept only when the walk stops at a non-empty cell. Example: C empty, B
                // empty and centre-across, A holding text: the left edge moves from C to B. If A
                // were empty too and the walk ended there, the edge would return to C.
                if (IsEmptyCellAt(row, result.Left, false))
                {
                    int firstLeft = result.Left;
                    bool emptyLeft = IsEmptyCellAt(row, result.Left - 1, false);
                    while (result.Left > 1 && emptyLeft && GetNeighborFormatAt(row, result.Left - 1).HAlignment == THFlxAlignment.center_across_selection)
                    {
                        result.Left--;
                        emptyLeft = IsEmptyCellAt(row, result.Left - 1, false);
                    }
                    if (emptyLeft) result.Left = firstLeft;
                }

                // lastCol is the last stored column in the row. The right edge only grows while it
                // is at most that column and the next cell is empty and hidden or centre-across.
                int colCount = xls.ColCountInRow(row);
                int lastCol = 0;
                if (colCount > 0) lastCol = xls.ColFromIndex(row, colCount);

                while (result.Right <= lastCol && IsEmptyCellAt(row, result.Right + 1, false) && IsHiddenOrCenterAcross(row, result.Right + 1))
                {
                    result.Right++;
                }
            }
            return result;
        }

        /// <summary>
        /// Heading row height in points. If the workbook sets none, 250 raw units are used. A
        /// negative setting measures the default font instead and caches the result until
        /// ResetHeadingCache.
        /// </summary>
        protected double WriteEndObject()
        {
            double headerHeight = 250;
            if (xls.HeadingRowHeight > 0) headerHeight = xls.HeadingRowHeight;

            if (xls.HeadingRowHeight < 0)
            {
                if (cachedHeadingHeight > 0) return cachedHeadingHeight;
                TFlxFont xf = xls.GetDefaultFontNormalStyle;
                TUIFont fi = rpl.FindTypeMapFor(xf, Scale);
                cachedHeadingHeight = fi.GetHeight(72);
                return cachedHeadingHeight;
            }

            // Example: a heading height of 250 with RowMult 20 and Scale 1 gives 12.5 points.
            return headerHeight / RowMult * Scale;
        }

        /// <summary>
        /// Row height in points at the current zoom. Hidden rows give 0.
        /// </summary>
        protected double VisitSequence(int row)
        {
            return xls.GetRowHeight(row, true) / RowMult * Scale;
        }

        /// <summary>
        /// Signed height of rows row1..row2-1. When row2 &lt; row1 it returns minus the height of
        /// rows row2..row1-1, so offsets can be measured in either direction.
        /// </summary>
        protected double AddWhitespace(int row1, int row2)
        {
            double r = 0;
            for (int t = row1; t < row2; t++) r += xls.GetRowHeight(t, true) / RowMult * Scale;
            for (int t = row1 - 1; t >= row2; t--) r -= xls.GetRowHeight(t, true) / RowMult * Scale;
            return r;
        }

        /// <summary>
        /// Builds the merged-cell map for one print range. It must follow InitRange, which sizes
        /// MergedCells when rangeIndex is 0.
        /// </summary>
        protected void CanInlineInto(TXlsCellRange CellRange, int RangeIndex)
        {
            MergedCells[RangeIndex] = new TFChunkDb();

            TCellMergedState ms = TCellMergedState.Init();

            while (true)
            {
                TXlsCellRange merged = xls.CellMergedNext(ref ms);
                if (merged == null) break;

                // Each merged range is clipped to CellRange, so cells outside get no entry. A
                // merge fully outside gives left > right or top > bottom and adds nothing.
                int left = Math.Max(merged.Left, CellRange.Left);
                int right = Math.Min(merged.Right, CellRange.Right);
                int top = Math.Max(merged.Top, CellRange.Top);
                int bottom = Math.Min(merged.Bottom, CellRange.Bottom);

                for (int c = left; c <= right; c++)
                    for (int r = top; r <= bottom; r++)
                    {
                        // Every covered cell maps to the same unclipped range object;
                        // UnmapProperty clones it before handing it out.
                        MergedCells[RangeIndex][SomeEndpoints.EmitOperation(r, c)] = merged;
                    }
            }
        }

        /// <summary>
        /// Widens the column-width cache to the union of the cached window and CellRange. Example:
        /// cache 5..14 (length 10) and a request for 3..20 give FirstCachedCol 3, length 18,
        /// covering 3..20.
        /// </summary>
        protected void LoggerTest(TXlsCellRange CellRange)
        {
            int[] oldWidths = cachedWidths;
            int oldFirst = FirstCachedCol;

            if (CellRange.Left < FirstCachedCol || CellRange.Right > FirstCachedCol + cachedWidths.Length)
            {
                FirstCachedCol = Math.Min(oldFirst, CellRange.Left);
                int lastCol = Math.Max(CellRange.Right, oldFirst + oldWidths.Length);
                cachedWidths = new int[lastCol - FirstCachedCol + 1];

                for (int i = FirstCachedCol; i < FirstCachedCol + cachedWidths.Length; i++) cachedWidths[i - FirstCachedCol] = xls.GetColWidth(i, true);
            }
        }

        /// <summary>
        /// Sized to the first page's rows and columns from PrepareRange, then filled from the
        /// workbook's objects.
        /// </summary>
        private void CacheShapes(int rangeIndex, TXlsCellRange range, int rowCount, int colCount)
        {
            ShapeCaches[rangeIndex] = new GlowBlendOp(rowCount, colCount, range);
            ShapeCaches[rangeIndex].TestOkMissing(xls);
        }

        /// <summary>
        /// Width of the row-heading column in points. If the workbook sets none, 920 raw units are
        /// used. A negative setting measures enough digits for the row number passed in.
        /// </summary>
        protected double Positive(int row)
        {
            double headerWidth = 920;
            if (xls.HeadingColWidth > 0) headerWidth = xls.HeadingColWidth;

            if (xls.HeadingColWidth <0)
            {
                TFlxFont xf = xls.GetDefaultFontNormalStyle;
                TUIFont fi = rpl.FindTypeMapFor(xf, Scale);

                // Cached only for the same row number, since a different row can have a different
                // digit count.
                if (prevHeaderWidth > 0 && prevWRow == row) return prevHeaderWidth;

                // Measures digits + 1 copies of the widest digit. Row 132 with widest digit d
                // measures "dddd".
                prevHeaderWidth = fi.GetWidth((new string(GetLongestNumber(fi), FindNumberSize(row) + 1)), 72, TFlxReadingOrder.LeftToRight);
                prevWRow = row;
                return prevHeaderWidth;
            }

            // Example: 920 / ColMult(40) * Scale(1) * FmlaMult(1) = 23 points.
            return headerWidth / ColMult * Scale * FmlaMult;
        }

        /// <summary>
        /// Gets the longest number using this font metrics. (Simple approach, assuming that all numbers are at least as wide as their number of digits. 
        /// Ex: "7" is at least as wide as "1". This was found to be true for all fonts.
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        private char GetLongestNumber(TUIFont fi)
        {
            char longestDig = '0';
            double longestWidth = 0;

            // The strict comparison keeps the earlier digit on a tie, so '0' wins when all digits
            // are equally wide.
            for (char d = '0'; d <= '9'; d++)
            {
                double width = fi.GetWidth(d.ToString(), 72, TFlxReadingOrder.LeftToRight);
                if (width > longestWidth)
                {
                    longestDig = d;
                    longestWidth = width;
                }
            }
            return longestDig;
        }

        /// <summary>
        /// Gets the number of digits of an int. Example: FindNumberSize(0)=1, FindNumberSize(9)=1, FindNumberSize(132)=3.
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private int FindNumberSize(int num)
        {
            
            return num.ToString().Length;
        }

        /// <summary>
        /// Column width in points at the current zoom. It reads the cache inside the cached window
        /// and asks xls outside it.
        /// </summary>
        protected double ListOfT(int col)
        {
            if (col < FirstCachedCol || col - FirstCachedCol >= cachedWidths.Length) return xls.GetColWidth(col, true) / ColMult * Scale;
            return cachedWidths[col - FirstCachedCol] / ColMult * Scale;
        }

        /// <summary>
        /// Signed width of columns col1..col2-1, the column counterpart of AddWhitespace. Example:
        /// ParseName(3, 5) = w3 + w4 and ParseName(5, 3) = -(w4 + w3).
        /// </summary>
        protected double ParseName(int col1, int col2)
        {
            double r = 0;
            for (int t = col1; t < col2; t++) r += ListOfT(t);
            for (int t = col1 - 1; t >= col2; t--) r -= ListOfT(t);
            return r;
        }

        /// <summary>
        /// Rectangle of one cell inside a range drawn at rect. In right-to-left sheets x is
        /// measured back from rect.Right, so the range's first column sits at the right edge.
        /// </summary>
        private TUIRectangle CellRect(int row, int col, ref TUIRectangle rect, ref TXlsCellRange range)
        {
            if (fRightToLeft)
            {
                double ColWidth = ListOfT(col);
                return new TUIRectangle(rect.Right - ParseName(range.Left, col) - ColWidth, rect.Top + AddWhitespace(range.Top, row), ColWidth, VisitSequence(row));
            }
            return new TUIRectangle(rect.Left + ParseName(range.Left, col), rect.Top + AddWhitespace(range.Top, row), ListOfT(col), VisitSequence(row));

        }

        /// <summary>
        /// Converts an object anchor to page coordinates. The code treats Dx as 1/1024 of the
        /// anchor column's width and Dy as 1/255 of the anchor row's height. Right-to-left sheets
        /// swap the columns so the rectangle stays left-to-right.
        /// </summary>
        public TUIRectangle ShortenThis(TXlsCellRange range, TUIRectangle bounds, TClientAnchor anchor)
        {
            if (fRightToLeft) return TUIRectangle.FromLTRB(bounds.Right - (ParseName(range.Left, anchor.Col2) + anchor.Dx2 * ListOfT(anchor.Col2) / 1024.0),
                    bounds.Top + AddWhitespace(range.Top, anchor.Row1) + anchor.Dy1 * VisitSequence(anchor.Row1)
                        / 255.0,
                    bounds.Right - (ParseName(range.Left, anchor.Col1) + anchor.Dx1 * ListOfT(anchor.Col1)
                        / 1024.0),
                    bounds.Top + AddWhitespace(range.Top, anchor.Row2)
                        + anchor.Dy2 * VisitSequence(anchor.Row2) / 255);

            return TUIRectangle.FromLTRB(bounds.Left + ParseName(range.Left, anchor.Col1)
                + anchor.Dx1 * ListOfT(anchor.Col1) / 1024.0,
                bounds.Top + AddWhitespace(range.Top, anchor.Row1)
                + anchor.Dy1 * VisitSequence(anchor.Row1) / 255,
                bounds.Left + ParseName(range.Left, anchor.Col2)
                + anchor.Dx2 * ListOfT(anchor.Col2) / 1024d,
                bounds.Top + AddWhitespace(range.Top, anchor.Row2) +
                anchor.Dy2 * VisitSequence(anchor.Row2) / 255);
        }

        /// <summary>
        /// Converts Excel rotation to a signed angle. 0..90 pass through, 91..180 become 90 -
        /// rotation (135 gives -45), and 255 means vertical stacked text with angle 0. In
        /// right-to-left sheets the sign flips except at exactly 90 and 180, so 45 gives -45.
        /// </summary>
        internal static double DropCollection(int rotation, out bool vertical, bool rightToLeft)
        {
            vertical = rotation == 255;
            double l = rightToLeft && rotation!= 90 && rotation != 180 ? -1 : 1;
            if (rotation < 0) return 0;
            if (rotation <= 90) return l * rotation;
            if (rotation <= 180) return l * (90 - rotation);
            return 0;
        }

        /// <summary>
        /// In R1C1 mode the heading shows the column number, otherwise TCellAddress.EncodeColumn of
        /// it.
        /// </summary>
        private TRichString GetColHeaderText(int col)
        {
            return new TRichString(xls.OptionsR1C1 ? col.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(col), new TRTFRun[0], xls);
        }

        private TRichString GetRowHeaderText(int row)
        {
            return new TRichString(row.ToString(CultureInfo.CurrentCulture), new TRTFRun[0], xls);
        }

        /// <summary>
        /// Thin wrapper so header and footer code measures text with this instance's renderer, font
        /// cache and Scale.
        /// </summary>
        private TUISize MeasureText(TUIFont font, Create text, out double ascent)
        {
            return TypeOfMember.InsertImpl(fRenderer, rpl, Scale, font, text, out ascent);
        }


        /// <summary>
        /// Lays out one cell and, when draw is true, paints it. When the cell is inside a merged
        /// range it recurses to the range's top-left cell. When the cell is empty it recurses to a
        /// neighbouring text cell that can spill into it. drawCol and drawRow stay those of the
        /// original cell so the renderer's bracketing refers to it.
        /// </summary>
        private void DrawCell(int col, int row, int drawCol, int drawRow, TUIRectangle cellRect, TUIRectangle clipRect, StringsFixture spilled, bool draw, bool skipMerged, AEventAccessor overflowDir, ModuleReader section)
        {
            // Nothing can be drawn without a workbook; the defaults below are not used.
            if (xls == null) return;

            // Cell margin in points. Example: CellMarginFactor 5 at Scale 1 gives 5 * 72 / 100 =
            // 3.6.
            double cellMargin = xls.CellMarginFactor * PointsPerInch * Scale / 100d;
            bool willWrap = false;
            bool isString = false;
            bool isGeneralAlign = false;

            THFlxAlignment hAlign = THFlxAlignment.general;
            TVFlxAlignment vAlign = TVFlxAlignment.bottom;
            double rotation = 0;
            bool vertical = false;
            bool shrinkToFit = false;
            double numValue = 0;
            TUIColor fontColor = Colors.Black;
            // These defaults are what heading cells (row or column 0) use, since they skip the
            // block below.
            TFlxFont font = xls.GetDefaultFont;
            MyWrapper fontStyles = new MyWrapper(TFlxFontStyles.None);
            HtmlStylizer textAlign = HtmlStylizer.NButton;
            Errors vTextAlign = Errors.PositionStack;
            double indent = 0;
            double iconSpace = 0;
            bool hideValues = false;
            TRichString text = new TRichString();
            TFlxReadingOrder readingOrder = TFlxReadingOrder.Context;
            
            TAdaptativeFormats adaptiveFormats = null;
            bool isMerged = false;
            TUIRectangle textRect;
            if (row > 0 && col > 0)
            {
                TXlsCellRange Mg = GetMergedRange(row, col, out isMerged);
                // With skipMerged set, merged cells are left to the caller, as DrawLeftEdge does
                // for empty edge cells.
                if (isMerged & skipMerged) return;

                // A widened range that is not merged comes from centre-across. Its inner columns
                // are marked as spilled so DrawVerticalBorders skips the grid lines inside it.
                if (!isMerged && Mg.Right > col && spilled != null) for (int c = col; c < Mg.Right; c++) spilled[SomeEndpoints.EmitOperation(row, c)] = null; 
                if (fRightToLeft)
                {
                    if (Mg.Left != Mg.Right) cellRect.Width = ParseName(Mg.Left, Mg.Right + 1);
                    if (col < Mg.Right) cellRect.X -= ParseName(col + 1, Mg.Right + 1);
                }
                else
                {
                    // cellRect arrives as the cell's own rectangle. It is moved back to the merged
                    // range's left edge and widened to the whole range; the right-to-left branch
                    // above does the mirror image.
                    if (col > Mg.Left) cellRect.X -= ParseName(Mg.Left, col);
                    if (Mg.Left != Mg.Right) cellRect.Width = ParseName(Mg.Left, Mg.Right + 1);
                }
                if (row > Mg.Top) cellRect.Y -= AddWhitespace(Mg.Top, row);
                if (Mg.Top != Mg.Bottom) cellRect.Height = AddWhitespace(Mg.Top, Mg.Bottom + 1);

                // A cell inside a merged range is drawn through the range's top-left cell, with
                // the rectangle already grown to the full range.
                if (col > Mg.Left || row > Mg.Top)
                {
                    //The cell is inside a merged range, so the merged range is drawn from its top-left cell.
                    DrawCell(Mg.Left, Mg.Top, drawCol, drawRow, cellRect, clipRect, spilled, draw, skipMerged, overflowDir, section);
                    return;
                }
            
                object cellValue = GetVisibleCellValue(row, col) ;
                TFormula formula = cellValue as TFormula;
                if (formula != null)
                {
                    // Formulas draw their text when formulas are shown, otherwise their cached
                    // result.
                    if (fShowFormulas) cellValue = formula.Text;
                    else cellValue = formula.Result;
                }
                TDrawingConditionalFormat cf;

                // Conditional formats are applied only when drawing, since the draw flag is passed
                // as useConditional.
                TFlxFormat format = GetFormatAt(row, col, isMerged, draw, out cf);                

                readingOrder = format.ReadingOrder;
                AtomHat1(cellValue, format, ref isString, ref numValue, ref textAlign);

                willWrap = format.WillWrap;
                // Wrapping only applies to strings, or to values whose number format contains a
                // line break.
                if (!isString && willWrap && !format.Format.Contains("\n")) willWrap = false;
                
                fontColor = format.Font.Color.ToColor(xls, Colors.Black);
                font = (TFlxFont)format.Font.Clone();
                
                if (draw) DrawConditionalFormat(xls, format, cf, font, cellRect, cellMargin, out iconSpace, out hideValues);

                fontStyles = new MyWrapper(format.Font.Style);
                
                rotation = DropCollection(format.Rotation, out vertical, fRightToLeft);

                // Shrink-to-fit is ignored for wrapped cells.
                shrinkToFit = format.ShrinkToFit && !format.WillWrap;
                hAlign = format.HAlignment;
                // Runs after AtomHat1, so an explicit left, centre or right alignment overrides
                // the default for the value's type; general alignment keeps it.
                ProcessReceive(hAlign, ref textAlign, out isGeneralAlign);
                vAlign = format.VAlignment;
                ResetDbType(vAlign, rotation, ref vTextAlign);

                bool hasDate, hasTime;
                // FormatValue may change fontColor through ref, for number formats that carry
                // their own color.
                text = TFlxNumberFormat.FormatValue(cellValue, format.Format, ref fontColor, xls, out hasDate, out hasTime, out adaptiveFormats);
                if (adaptiveFormats != null && !adaptiveFormats.IsEmpty) text = new TRichString(adaptiveFormats.ApplySeparators(text.ToString()));
                text = AdHocHandler.ClearSkip(text, PositionMode, format.ReadingOrder, TextCache);

                // Example: Indent 2 gives 2 * 3 * the width of a space in font 0 * 0.743.
                if (format.Indent != 0) indent = format.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(xls) * 0.743;
            }

            // Row headings of rows where GetAutoRowHeight is false are drawn bold and navy.
            if (col == 0 && row > 0 & !xls.GetAutoRowHeight(row))
            {
                font.Style |= TFlxFontStyles.Bold;
                fontColor = Colors.Navy;
            }

            // Heading cells are centred and show the column letters or number, or the row number.
            if (col == 0 || row == 0)
            {
                textAlign = HtmlStylizer.Event7;
                if (row == 0 && col != 0) text = GetColHeaderText(col);
                else if (row != 0) text = GetRowHeaderText(row);
            }

            // An empty cell has nothing of its own to draw, but a neighbour's text may flow into
            // it. The cell is laid out again from that neighbour, and then the method returns.
            if (IsEmptyCell(row, col))
            {
                // Unless the caller limited the search to the right (SendingSpeed), it steps back
                // through the row's stored cells to the nearest non-empty one on the left.
                if (overflowDir != AEventAccessor.SendingSpeed)
                {
                    int index = xls.ColToIndex(row, col) - 1;
                    for (; index > 0 && IsEmptyCell(row, xls.ColFromIndex(row, index)); index--) { }
                    if (index > 0)
                    {
                        int textCol = xls.ColFromIndex(row, index);
                        // If that cell can spill right, it is drawn with its own rectangle, placed
                        // relative to this cell by GetOverflowBounds, and its text layout may then
                        // extend over this cell.
                        if (CanOverflowRight(row, textCol))
                        {
                            double x1, x2;
                            GetOverflowBounds(col, ref cellRect, textCol, out x1, out x2);
                            DrawCell(textCol, row, drawCol, drawRow, TUIRectangle.FromLTRB(x1, cellRect.Top, x2, cellRect.Bottom), clipRect, spilled, draw, skipMerged, overflowDir, section);
                        }
                    }
                }
            
                // Unless the caller limited the search to the left (Inaccessible), it looks for
                // the nearest stored non-empty cell on the right whose text can spill left.
                if (overflowDir != AEventAccessor.Inaccessible)
                {
                    int index = xls.ColToIndex(row, col);
                    for (; index > 0 && index <= xls.ColCountInRow(row) && IsEmptyCell(row, xls.ColFromIndex(row, index)); index++) { }
                    if (index > 0 && index <= xls.ColCountInRow(row))
                    {
                        int textCol = xls.ColFromIndex(row, index);
                        if (CanOverflowLeft(row, textCol))
                        {
                            double x1, x2;
                            GetOverflowBounds(col, ref cellRect, textCol, out x1, out x2);
                            DrawCell(textCol, row, drawCol, drawRow, TUIRectangle.FromLTRB(x1, cellRect.Top, x2, cellRect.Bottom), clipRect, spilled, draw, skipMerged, overflowDir, section);
                        }
                    }
                }
                return;
            }

            // An icon-set icon takes room at the left of the cell, so the text rectangle starts
            // after it.
            textRect = iconSpace > 0 ? new TUIRectangle(cellRect.Left + iconSpace, cellRect.Top, cellRect.Width - iconSpace, cellRect.Height): cellRect;
                      
            // Cells of the body section are bracketed by Escape and GetNodeSeq on the renderer,
            // keyed by the original drawRow and drawCol.
            if (draw && section == ModuleReader.FirstName) fRenderer.Escape(drawRow, drawCol);

            // A data bar or icon set may ask to hide the value; the cell then shows only the
            // graphic.
            if (!hideValues)
            {
                Create textToDraw = new Create(text, readingOrder);
                ImplicitCast(xls, fRenderer, rpl, Scale, PositionMode, this, col, row,
                    ref textRect, ref clipRect, spilled, draw, skipMerged, cellMargin, willWrap, isGeneralAlign, hAlign, vAlign,
                    rotation, vertical, font, ref fontColor, ref fontStyles, ref textAlign, vTextAlign, indent, textToDraw,
                    isMerged, isString, numValue, adaptiveFormats, shrinkToFit, fRightToLeft);
            }

            if (draw && section == ModuleReader.FirstName) fRenderer.GetNodeSeq();
        }

        /// <summary>
        /// Gives the horizontal span of textCol relative to the rectangle of col. Example,
        /// left-to-right: col 5 at Left 100, columns 3 and 4 each 20 wide, textCol 3 gives x1 = 100
        /// - 40 = 60 and x2 = 100 - 20 = 80.
        /// </summary>
        private void GetOverflowBounds(int col, ref TUIRectangle rect, int textCol, out double x1, out double x2)
        {
            if (fRightToLeft)
            {
                x1 = rect.Right - ParseName(col, textCol + 1);
                x2 = rect.Right - ParseName(col, textCol);
            }
            else
            {
                x1 = rect.Left + ParseName(col, textCol);
                x2 = rect.Left + ParseName(col, textCol + 1);
            }
        }

        /// <summary>
        /// Mirrors x for right-to-left sheets. flipWidth is left + right of the area being
        /// mirrored, so with an area of 50..550, x = 100 becomes 500.
        /// </summary>
        private double FlipX(double x, double flipWidth)
        {
            if (!fRightToLeft) return x;
            return flipWidth - x;
        }

        /// <summary>
        /// Draws data bars and icons under the cell text. Icons are drawn only for unrotated cells.
        /// hideValues becomes true if either element asks to hide the value.
        /// </summary>
        private void DrawConditionalFormat(ExcelFile workbook, TFlxFormat format, TDrawingConditionalFormat cf, TFlxFont font, TUIRectangle cellRect, double cellMargin, out double iconSpace, out bool hideValues)
        {
            iconSpace = 0;
            hideValues = false;
            if (cf == null) return;

            if (cf.DataBar.HasDataBar)
            {
                if (!hideValues) hideValues = cf.DataBar.HideValues;
                DrawDataBar(cf, cellRect);
            }

            if (cf.IconSet.HasIcon && format.Rotation == 0)
            {
                if (!hideValues) hideValues = cf.IconSet.HideValues;
                DrawIcon(format, cf, font, cellRect, out iconSpace);
            }
        }

        /// <summary>
        /// The bar is placed by cf.DataBar.Rectangle, read as fractions of the cell inset by 1
        /// point on each side. Example: a cell 102 wide and a fraction width of 0.5 give a bar 50
        /// wide.
        /// </summary>
        private void DrawDataBar(TDrawingConditionalFormat cf, TUIRectangle cellRect)
        {
            double halfIndent = 1;
            TUIRectangle dbr = cf.DataBar.Rectangle;
            double dbWidth = (cellRect.Width - halfIndent * 2) * dbr.Width;
            if (dbWidth < 0) return;
            
            // A zero-width bar still draws its axis when an axis color exists; without one there
            // is nothing to show.
            if (cf.DataBar.AxisColor.IsEmpty && dbWidth == 0) return;

            double dbHeight = (cellRect.Height - halfIndent * 2) * dbr.Height;
            if (dbHeight <= 0) return;

            TUIRectangle dbRect = new TUIRectangle(cellRect.Left + halfIndent + (cellRect.Width - halfIndent * 2) * dbr.Left, cellRect.Top + halfIndent + (cellRect.Height - halfIndent * 2) * dbr.Top, dbWidth, dbHeight);
            
            // The drawing is clipped to the cell so bars and axis cannot leak into neighbours.
            fRenderer.SetFinalize(cellRect);
            if (dbWidth > 0)
            {
                using (TUIPen p = GetDataBarPen(cf.DataBar.BorderColor))
                using (TUIBrush br = GetDataBarBrush(dbRect, cf.DataBar.FillColor, cf.DataBar.IsGradient, cf.DataBar.IsRightToLeft))
                {
                    fRenderer.ProcessObject(p, br, dbRect.Left, dbRect.Top, dbRect.Width, dbRect.Height);
                }
            }

            if (!cf.DataBar.AxisColor.IsEmpty)
            {
                using (TUIPen axis = TUIPen.Create(cf.DataBar.AxisColor, .8))
                {
                    axis.DashStyle = TUIDashStyle.Dash;
                    // The dashed axis sits at the bar rectangle's right edge for right-to-left
                    // bars and at its left edge otherwise.
                    double axisX = cf.DataBar.IsRightToLeft ? cf.DataBar.Rectangle.Right : cf.DataBar.Rectangle.Left;
                    double x = cellRect.Left + halfIndent + (cellRect.Width - 2 * halfIndent) * axisX;
                    fRenderer.CharLeft(axis, x, cellRect.Top, x, cellRect.Bottom);
                }
            }

        }

        /// <summary>
        /// An empty color gives a null pen, which the using statement accepts.
        /// </summary>
        private TUIPen GetDataBarPen(TUIColor color)
        {
            if (color.IsEmpty) return null;
            return TUIPen.Create(color, 1.0 / 2.0);
        }

        /// <summary>
        /// Gradient bars fade from the fill color to white, reversed for right-to-left bars. An
        /// empty color gives no brush.
        /// </summary>
        private TUIBrush GetDataBarBrush(TUIRectangle rect, TUIColor color, bool isGradient, bool rightToLeft)
        {
            if (color.IsEmpty) return null;
            if (isGradient)
            {
                if (rightToLeft) return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(255, 255, 255), color, 0, false);
                else return TUILinearGradientBrush.Create(rect, color, TUIColor.FromArgb(255, 255, 255), 0, false);
            }
            else
                return TUISolidBrush.Create(color);
        }

        /// <summary>
        /// The icon is square, its side being the font's line height minus a 1.5-point margin on
        /// each side. It sits at the top, middle or bottom following the vertical alignment.
        /// iconSpace returns the width the text must skip.
        /// </summary>
        private void DrawIcon(TFlxFormat format ,TDrawingConditionalFormat cf, TFlxFont font, TUIRectangle cellRect, out double iconSpace)
        {
            TUIFont fi = rpl.FindTypeMapFor(font, Scale);
            
            double iconMargin = 1.5;
            double adjIconsize = fRenderer.GetEventRecord(Create.NullableOf, fi, null).Height  - 2 * iconMargin;
            double iconTop = cellRect.Top + iconMargin;
            double iconLeft = cellRect.Left + iconMargin;
            switch (format.VAlignment)
            {
                case TVFlxAlignment.center:
                    iconTop = (cellRect.Top + cellRect.Bottom - adjIconsize) / 2.0;
                    break;
                case TVFlxAlignment.bottom:
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    iconTop = cellRect.Bottom - adjIconsize - iconMargin;
                    break;
            }

            fRenderer.SetFinalize(cellRect);
            
            new FakeBehavior(fRenderer).AssertMany(new TUIRectangle(iconLeft, iconTop, adjIconsize, adjIconsize), cf.IconSet.Icon.IconSet, cf.IconSet.Icon.IconNumber);
            iconSpace = adjIconsize + 2 * iconMargin;
        }

        /// <summary>
        /// Sets defaults from the value's type: booleans and errors centred, numbers right, strings
        /// left unless Create.SayHello returns true for them, other types right. numValue is set
        /// only for numbers whose format is empty, "@" or General, and AsHandled uses it to shorten
        /// digits.
        /// </summary>
        public static void AtomHat1(object value, TFlxFormat format, ref bool isString, ref double numValue, ref HtmlStylizer textAlign)
        {
            TCellType cellType = TExcelTypes.ObjectToCellType(value);
            switch (cellType)
            {
                case TCellType.Bool:
                case TCellType.Error:
                    textAlign = HtmlStylizer.Event7;
                    return;

                case TCellType.String:
                case TCellType.Unknown:
                    string richText = (string)(value as TRichString);
                    string s;
                    if (richText != null) s = richText;
                    else s = value as string;

                    if (s != null && Create.SayHello(s, true)) textAlign = HtmlStylizer.XamlNamespace;
                    else textAlign = HtmlStylizer.NButton;
                    isString = true;
                    return;

                case TCellType.Number:
                    if (format.Format == null || format.Format.Length == 0 || format.Format == "@" || string.Equals(format.Format, "general", StringComparison.OrdinalIgnoreCase))
                    {
                        numValue = Convert.ToDouble(value, CultureInfo.CurrentCulture);
                    }
                    textAlign = HtmlStylizer.XamlNamespace;
                    return;

                default:
                    textAlign = HtmlStylizer.XamlNamespace;
                    return;
            }
        }

        /// <summary>
        /// Vertical text alignment. Justify and distributed act like top only when the text is not
        /// rotated; otherwise the caller's value stays.
        /// </summary>
        internal static void ResetDbType(TVFlxAlignment vAlign, double rotation, ref Errors vTextAlign)
        {
            switch (vAlign)
            {
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    if (rotation == 0) vTextAlign = Errors.AutoHideDelay;
                    break;

                case TVFlxAlignment.top:
                    vTextAlign = Errors.AutoHideDelay;
                    break;

                case TVFlxAlignment.center:
                    vTextAlign = Errors.Position1;
                    break;

                case TVFlxAlignment.bottom:
                    vTextAlign = Errors.PositionStack;
                    break;
            }
        }

        /// <summary>
        /// Maps horizontal alignment to the text-alignment value. General sets isGeneral and leaves
        /// the type default from AtomHat1; fill, justify and other alignments also leave it
        /// unchanged.
        /// </summary>
        internal static void ProcessReceive(THFlxAlignment hAlign, ref HtmlStylizer textAlign, out bool isGeneral)
        {
            isGeneral = false;
            switch (hAlign)
            {
                case THFlxAlignment.left:
                    textAlign = HtmlStylizer.NButton;
                    break;

                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    textAlign = HtmlStylizer.Event7;
                    break;

                case THFlxAlignment.right:
                    textAlign = HtmlStylizer.XamlNamespace;
                    break;

                case THFlxAlignment.general:
                    isGeneral = true;
                    break;
            }
        }

        /// <summary>
        /// Fills the width with '#'. Example: width 40 and a '#' 6 wide give 6 marks. A '#'
        /// measuring zero width gives 15 marks.
        /// </summary>
        private static RouterNode MakeHashes(SC_ACTION_TYPE renderer, FindByCommand fontCache, double scale, TUIFont font, double width)
        {
            Create hash = new Create((TRichString)"#", TFlxReadingOrder.Context);
            double ascent;
            TUISize hashSize = TypeOfMember.InsertImpl(renderer, fontCache, scale, font, hash, out ascent);
            int count = hashSize.Width == 0 ? 15 : (int)(width / hashSize.Width);
            if (count < 0) count = 0;
            return new RouterNode(new Create(new TRichString(new string('#', count)), TFlxReadingOrder.Context), false, hashSize.Width * count, hashSize.Height, null);
        }

        /// <summary>
        /// Shortens a number that does not fit. It binary-searches the "G" precision from 1 to 16
        /// significant digits for the longest text that fits inside width minus both margins.
        /// Example: G8 fits, so G12 is tried next; G12 does not, so G10 is tried. A value of 0,
        /// which is also what callers pass when AtomHat1 left numValue unset, goes straight to hash
        /// marks.
        /// </summary>
        public static RouterNode AsHandled(SC_ACTION_TYPE renderer, FindByCommand fontCache, double scale, TUIFont font, double value, double width, double cellMargin)
        {
            if (value == 0) return MakeHashes(renderer, fontCache, scale, font, width);

            TUISize bestSize = new TUISize(0, 0);
            Create best = null;
            int hi = 15;
            int lo = 0;
            while (lo <= hi)
            {
                int mid = (hi + lo) / 2;
                Create candidate = new Create(new TRichString(value.ToString("G" + (mid + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture)), TFlxReadingOrder.Context);
                double ascent;
                TUISize size = TypeOfMember.InsertImpl(renderer, fontCache, scale, font, candidate, out ascent);
                if (size.Width > width - 2 * cellMargin)
                {
                    hi = mid - 1;
                }
                else
                {
                    best = candidate;
                    bestSize = size;
                    lo = mid + 1;
                }
            }

            if (best != null) return new RouterNode(best, false, bestSize.Width, bestSize.Height, null);
            return MakeHashes(renderer, fontCache, scale, font, width);
        }

        /// <summary>
        /// Lays out a cell's text, applies shrink-to-fit or number shortening, lets unwrapped text
        /// spread into empty neighbours, and finally draws it when draw is set. It is static so it
        /// can run with the renderer and engine passed in.
        /// </summary>
        internal static void ImplicitCast(ExcelFile workbook, SC_ACTION_TYPE renderer, FindByCommand fontCache, double scale, bool positionMode, SearchPane engine, int col, int row,
            ref TUIRectangle cellRect, ref TUIRectangle clipRect, StringsFixture spilled, bool draw, bool skipMerged, double cellMargin, bool willWrap, bool isGeneralAlign,
            THFlxAlignment hAlign, TVFlxAlignment vAlign, double rotation, bool vertical, TFlxFont font, ref TUIColor fontColor, ref MyWrapper fontStyles,
            ref HtmlStylizer textAlign, Errors vTextAlign, double indent, Create text, bool isMerged, bool isString, double numValue,
            TAdaptativeFormats adaptiveFormats, bool shrinkToFit, bool rightToLeft)
        {
            TUIFont fontInfo = fontCache.FindTypeMapFor(font, fontStyles.UsingString * scale);
            TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);
            double sinAlpha = Math.Sin(rotation * Math.PI / 180);
            double cosAlpha = Math.Cos(rotation * Math.PI / 180);

            TUISize textExtent;
            OPWrapper1 lines;
            Health lineInfo;
            // Adaptive formats are passed to layout only when drawing.
            TAdaptativeFormats formats = draw ? adaptiveFormats : null;
            double shrinkFactor = 1;

            // The indent is cut from the left of the cell before layout.
            TUIRectangle textBounds = new TUIRectangle(cellRect.Left + indent, cellRect.Top, cellRect.Width - indent, cellRect.Height);
            AdHocHandler.GetDescription(renderer, fontCache, scale, textBounds, cellMargin, willWrap, rotation, vertical, text, fontInfo, formats, out textExtent, out lines, out lineInfo);
            // Layout produced no lines, so there is nothing to draw or mark as spilled.
            if (lines.Count <= 0) return;

            if (lines.Count == 1)
            {
                if (shrinkToFit || !isString)
                {
                    double maxWidth = cellRect.Width;
                    // For rotated text the room along the baseline comes from the cell height and
                    // the angle. Example: at 90 degrees, sin is 1 and cos is 0, so maxWidth equals
                    // the cell height.
                    if (rotation != 0) maxWidth = cellRect.Height / Math.Abs(sinAlpha) - lines[0].Comment * cosAlpha / Math.Abs(sinAlpha);

                    if (lines[0].ReadBytes > maxWidth)
                    {
                        if (shrinkToFit)
                        {
                            if (lines[0].ReadBytes > 0) shrinkFactor = (maxWidth - 2 * cellMargin) / lines[0].ReadBytes;
                            if (shrinkFactor > 1) shrinkFactor = 1;
                            lines[0].ReadBytes *= shrinkFactor;
                            lines[0].Comment *= shrinkFactor;
                            textExtent.Width *= shrinkFactor;
                            textExtent.Height *= shrinkFactor;
                        }
                        else
                        {
                            // A number too wide for its cell is replaced by fewer digits or by
                            // hash marks instead of spilling.
                            lines[0] = AsHandled(renderer, fontCache, scale, fontInfo, numValue, maxWidth, cellMargin);
                        }
                    }
                }
            }

            double[] xPositions, yPositions;
            TUIRectangle textRect = AdHocHandler.JoinInto(out xPositions, out yPositions, text, vTextAlign, ref textAlign, indent, rotation, cellRect, cellMargin, textExtent, isGeneralAlign, vertical, sinAlpha, cosAlpha, lines, workbook.Linespacing, vAlign, rightToLeft);

            // Callers that skip merged cells get layout only; wrapped, merged or shrunk text is
            // left for the pass that owns it.
            if ((willWrap | isMerged | shrinkToFit) & skipMerged) return;

            TUIRectangle contentRect = new TUIRectangle(cellRect.Left + cellMargin, cellRect.Top, cellRect.Width - 2 * cellMargin, cellRect.Height);
            // Only single-cell, unwrapped, unshrunk text can spread sideways, and only for real
            // columns.
            if (!willWrap && !isMerged && col >= 0 && !shrinkToFit)
            {
                engine.AsAddSetting(col, row, spilled, textAlign, ref contentRect, ref textRect);
            }

            if (draw && text.Standalone > 0)
            {
                AdHocHandler.HandleLineEnd(workbook, renderer, fontCache, scale, positionMode, ref cellRect, ref clipRect, ref contentRect, ref textRect, cellMargin, hAlign, vAlign, rotation, fontColor, fontStyles, text, textExtent, lines, fontInfo, decoration, lineInfo, xPositions, yPositions, shrinkFactor);
            }
        }

        /// <summary>
        /// Grows cellRect over empty neighbours while textRect still sticks out past it, to the
        /// right and then to the left. Each crossed cell edge is recorded in spilled, which later
        /// suppresses grid lines.
        /// </summary>
        public void AsAddSetting(int col, int row, StringsFixture spilled, HtmlStylizer textAlign, ref TUIRectangle cellRect, ref TUIRectangle textRect)
        {
            int c = col + 1;
            // Text aligned to the side it would grow toward never spreads that way. In
            // left-to-right sheets right-aligned text (XamlNamespace, the value ProcessReceive
            // uses for right) does not spread right.
            HtmlStylizer blockedAlign = fRightToLeft ? HtmlStylizer.NButton : HtmlStylizer.XamlNamespace;
            if (textAlign != blockedAlign && CanOverflowRight(row, col))
            {
                // The walk also stops when it leaves the cached width window or the sheet, or
                // meets a non-empty cell or a merged cell.
                for (; TextOverflows(ref textRect, ref cellRect, fRightToLeft) && c < cachedWidths.Length + FirstCachedCol && c >= FirstCachedCol && c <= FlxConsts.Max_Columns + 1 && IsEmptyCell(row, c); c++)
                {
                    if (LoadReferences(row, c)) break;
                    double w = ListOfT(c);
                    cellRect.Width += w;
                    if (fRightToLeft) cellRect.X -= w;
                    // The key is the cell left of the one just absorbed, whose right edge the text
                    // now crosses.
                    if (spilled != null) spilled[SomeEndpoints.EmitOperation(row, c - 1)] = null;
                }
            }

            c = col - 1;
            blockedAlign = fRightToLeft ? HtmlStylizer.XamlNamespace : HtmlStylizer.NButton;
            if (textAlign != blockedAlign && CanOverflowLeft(row, col))
            {
                for (; TextOverflows(ref textRect, ref cellRect, !fRightToLeft) && c < cachedWidths.Length + FirstCachedCol && c >= FirstCachedCol && c <= FlxConsts.Max_Columns + 1 && IsEmptyCell(row, c); c--)
                {
                    if (LoadReferences(row, c)) break;
                    double w = ListOfT(c);
                    cellRect.Width += w;
                    if (!fRightToLeft) cellRect.X -= w;
                    // When growing left, the absorbed cell's own right edge is the one crossed, so
                    // it is recorded.
                    if (spilled != null) spilled[SomeEndpoints.EmitOperation(row, c)] = null;
                }
            }
        }

        /// <summary>
        /// toLeft checks the left side; otherwise the right side. Right-to-left sheets swap the
        /// sides they pass.
        /// </summary>
        private bool TextOverflows(ref TUIRectangle textRect, ref TUIRectangle cellRect, bool toLeft)
        {
            if (toLeft) return textRect.Left < cellRect.Left;
            return textRect.Right > cellRect.Right;
        }

        /// <summary>
        /// Finds the last row and last column of the page starting at (row, col). keepPercent 100
        /// turns the keep-together logic off, so keepBreak is discarded.
        /// </summary>
        protected void GetCodePage(int row, int col, out int lastRow, out int lastCol, TXlsCellRange range, TUIRectangle printArea, OrderStatusDto titles)
        {
            int keepBreak;
            CalcRowPage(row, out lastRow, range, printArea, titles, 100, out keepBreak);
            CalcColPage(col, out lastCol, range, printArea, titles, 100, out keepBreak);
        }

        private void NextRowPage(int row, out int lastRow, TXlsCellRange range, TUIRectangle printArea, OrderStatusDto titles)
        {
            int keepBreak;
            CalcRowPage(row, out lastRow, range, printArea, titles, 100, out keepBreak);
        }

        private void NextColPage(int col, out int lastCol, TXlsCellRange range, TUIRectangle printArea, OrderStatusDto titles)
        {
            int keepBreak;
            CalcColPage(col, out lastCol, range, printArea, titles, 100, out keepBreak);
        }

        /// <summary>
        /// Row paging: title rows come from titles.Forced..ExecuteAsPost(row). The heading-row
        /// argument does nothing for rows.
        /// </summary>
        private void CalcRowPage(int row, out int lastRow, TXlsCellRange range, TUIRectangle printArea, OrderStatusDto titles, int keepPercent, out int keepBreak)
        {
            CalcPageEnd(row, out lastRow, range.Top, range.Bottom, range.Bottom, printArea.Top, printArea.Height, printArea.Bottom, titles.Forced, titles.ExecuteAsPost(row), keepPercent, out keepBreak, true);
        }

        /// <summary>
        /// Column paging passes range.Bottom as the heading row, so the row-heading width is sized
        /// for the largest row number in the range.
        /// </summary>
        private void CalcColPage(int col, out int lastCol, TXlsCellRange range, TUIRectangle printArea, OrderStatusDto titles, int keepPercent, out int keepBreak)
        {
            CalcPageEnd(col, out lastCol, range.Left, range.Right, range.Bottom, printArea.Left, printArea.Width, printArea.Right, titles.Isconst, titles.BuildBehavior(col), keepPercent, out keepBreak, false);
        }

        private double GetSize(int index, bool isRow)
        {
            if (!isRow) return ListOfT(index);
            return VisitSequence(index);
        }

        private bool FitsToPages(bool isRow)
        {
            if (!isRow) return xls.PrintNumberOfHorizontalPages != 0;
            return xls.PrintNumberOfVerticalPages != 0;
        }

        private bool HasPageBreak(int index, bool isRow)
        {
            if (!isRow) return xls.HasVPageBreak(index);
            return xls.HasHPageBreak(index);
        }

        /// <summary>
        /// Walks forward from first, adding item sizes until the page is full or a manual break
        /// applies, and returns the last item that fits in last. Example: start 0, end 100, no
        /// headings or titles, rows of 30: after the fourth row pos is 120 &gt; 100, so last is
        /// first + 2.
        /// </summary>
        private void CalcPageEnd(int first, out int last, int rangeFirst, int rangeLast, int headingRow, double start, double size, double end, int titleFirst, int titleLast, int keepPercent, out int keepBreak, bool isRow)
        {
            keepBreak = -1;
            double pos = start;
            // The heading band and the repeated title rows or columns take room on every page
            // before any data.
            if (xls.PrintHeadings)
            {
                if (isRow) pos += WriteEndObject();
                else pos += Positive(headingRow);
            }

            for (int i = titleFirst; i <= titleLast; i++) pos += GetSize(i, isRow);

            last = rangeLast;
            int minKeep = -1;
            bool broken = false;
            for (int i = first; i <= rangeLast; i++)
            {
                // Once pos passes keepPercent of the page, each later boundary is a candidate
                // break. The one with the lowest keep level wins, and the last one wins among
                // equals because of <=.
                if (keepPercent < 100 && pos > start + size * keepPercent / 100d && i > first)
                {
                    int keepLevel = isRow ? xls.GetKeepRowsTogether(i - 1) : xls.GetKeepColsTogether(i - 1);
                    if (minKeep == -1 || keepLevel <= minKeep)
                    {
                        minKeep = keepLevel;
                        keepBreak = i - 1;
                    }
                }

                pos += GetSize(i, isRow);
                // Manual page breaks apply unless fit-to-pages is active in this direction. i >
                // first means a page always holds at least its first item.
                if (pos > end || (!xls.PrintToFit || !FitsToPages(isRow)) && i > first && HasPageBreak(i - 1, isRow))
                {
                    last = i - 1;
                    broken = true;
                    break;
                }
            }

            // keepBreak only counts when the page really breaks; on the last page it is discarded.
            if (!broken) keepBreak = -1;
            // An item larger than a whole page still makes a one-item page, so paging always moves
            // forward.
            if (last < first) last = first;
        }

        /// <summary>
        /// Raises each margin to at least the gap between the page and the printable bounds, both
        /// in hundredths of an inch. Example: printable bounds 25 units in from the page's left
        /// raise a left margin of 0.2 inch to 0.25.
        /// </summary>
        protected TXlsMargins ResizeItem(TUIRectangle pageBounds)
        {
            TXlsMargins margins = xls.GetPrintMargins();
            double xScale = PointsPerInch;
            double yScale = PointsPerInch;
            if (margins.Left * xScale < (FExternalBounds.Left - pageBounds.Left) / 100d * PointsPerInch) margins.Left = (FExternalBounds.Left - pageBounds.Left) / 100d * PointsPerInch / xScale;
            if (margins.Top * yScale < (FExternalBounds.Top - pageBounds.Top) / 100d * PointsPerInch) margins.Top = (FExternalBounds.Top - pageBounds.Top) / 100d * PointsPerInch / yScale;
            if (margins.Right * xScale < (pageBounds.Right - FExternalBounds.Right) / 100d * PointsPerInch) margins.Right = (pageBounds.Right - FExternalBounds.Right) / 100d * PointsPerInch / xScale;
            if (margins.Bottom * yScale < (pageBounds.Bottom - FExternalBounds.Bottom) / 100d * PointsPerInch) margins.Bottom = (pageBounds.Bottom - FExternalBounds.Bottom) / 100d * PointsPerInch / yScale;
            if (margins.Header * yScale < (FExternalBounds.Top - pageBounds.Top) / 100d * PointsPerInch) margins.Header = (FExternalBounds.Top - pageBounds.Top) / 100d * PointsPerInch / yScale;
            if (margins.Footer * yScale < (pageBounds.Bottom - FExternalBounds.Bottom) / 100d * PointsPerInch) margins.Footer = (pageBounds.Bottom - FExternalBounds.Bottom) / 100d * PointsPerInch / yScale;
            return margins;
        }

        /// <summary>
        /// With fit-to-pages on, it estimates a zoom from the requested page counts, then lowers it
        /// one percent at a time until the pages really fit. Otherwise it uses PrintScale. The
        /// result is clamped to 10..400%.
        /// </summary>
        private void CalcScale(TXlsCellRange range, TUIRectangle pageBounds, TUIRectangle printArea, OrderStatusDto titles)
        {
            double zoom = 0;
            if (xls.PrintToFit && printArea.Right > printArea.Left && printArea.Bottom > printArea.Top && range.ColCount > 0 && range.RowCount > 0)
            {
                // Sizes are measured at 100% so the estimate is a plain ratio.
                Scale = 1;
                double width = ParseName(range.Left, range.Right);
                double height = AddWhitespace(range.Top, range.Bottom);
                double headingWidth = 0;
                double headingHeight = 0;
                if (xls.PrintHeadings)
                {
                    headingWidth += Positive(range.Bottom);
                    headingHeight += WriteEndObject();
                }

                double zoomX = 100;
                // Example: 1 page across, 540 points of print area, no headings and 1000 points of
                // columns give zoomX 54. A page count of 0 means no limit in that direction.
                if (width > 0) zoomX = 100 * xls.PrintNumberOfHorizontalPages * (printArea.Right - printArea.Left - headingWidth) / width;
                if (xls.PrintNumberOfHorizontalPages == 0) zoomX = 100;

                double zoomY = 100;
                if (height > 0) zoomY = 100 * xls.PrintNumberOfVerticalPages * (printArea.Bottom - printArea.Top - headingHeight) / height;
                if (xls.PrintNumberOfVerticalPages == 0) zoomY = 100;

                // Fit-to-pages only shrinks; the zoom never goes above 100 here.
                zoom = Math.Min(zoomX, zoomY);
                if (zoom > 100) zoom = 100;

                bool fits = false;
                if (zoom > 10)
                {
                    // Each attempt sets Scale, clears the heading caches that depend on it, and
                    // counts real pages, since headings, titles and breaks change the estimate.
                    do
                    {
                        Scale = zoom / 100;
                        ResetHeadingCache();
                        int hPages, vPages;
                        CountPages(range, printArea, out hPages, out vPages, titles);
                        fits = (hPages <= xls.PrintNumberOfHorizontalPages || xls.PrintNumberOfHorizontalPages == 0) && (vPages <= xls.PrintNumberOfVerticalPages || xls.PrintNumberOfVerticalPages == 0);
                        if (!fits) zoom--;
                        if (!(zoom > 10)) break;
                    } while (!fits);
                }
            }
            else
            {
                // Without fit-to-pages, PrintScale is used, subject to the same clamp below.
                zoom = xls.PrintScale;
            }

            if (zoom < 10) zoom = 10;
            if (zoom > 400) zoom = 400;
            // Scale is set again after clamping, and the heading caches are cleared to match it.
            Scale = zoom / 100;
            ResetHeadingCache();
        }

        /// <summary>
        /// Converts page bounds to points and subtracts the margins. Example: a page 850 wide with
        /// 0.75-inch side margins gives 54..558 points.
        /// </summary>
        private TUIRectangle GetPrintArea(TUIRectangle pageBounds)
        {
            FInnerMargins = ResizeItem(pageBounds);
            return TUIRectangle.FromLTRB(
                pageBounds.Left / 100d * PointsPerInch + FInnerMargins.Left * PointsPerInch,
                pageBounds.Top / 100d * PointsPerInch + FInnerMargins.Top * PointsPerInch,
                pageBounds.Right / 100d * PointsPerInch - FInnerMargins.Right * PointsPerInch,
                pageBounds.Bottom / 100d * PointsPerInch - FInnerMargins.Bottom * PointsPerInch);
        }

        /// <summary>
        /// Counts pages by walking row pages down and column pages across with the same page-end
        /// logic used for drawing. A chart sheet is one page, and an empty range still counts as
        /// one page each way.
        /// </summary>
        private void CountPages(TXlsCellRange range, TUIRectangle printArea, out int hPages, out int vPages, OrderStatusDto titles)
        {
            if (xls.SheetType == TSheetType.Chart)
            {
                hPages = 1;
                vPages = 1;
                return;
            }

            vPages = 0;
            if (range.Top <= range.Bottom)
            {
                int row = range.Top;
                do
                {
                    int lastRow;
                    NextRowPage(row, out lastRow, range, printArea, titles);
                    vPages++;
                    row = lastRow + 1;
                } while (row <= range.Bottom);
            }

            hPages = 0;
            if (range.Left <= range.Right)
            {
                int col = range.Left;
                do
                {
                    int lastCol;
                    NextColPage(col, out lastCol, range, printArea, titles);
                    hPages++;
                    col = lastCol + 1;
                } while (col <= range.Right);
            }

            if (vPages == 0 || hPages == 0)
            {
                vPages = 1;
                hPages = 1;
            }
        }

        /// <summary>
        /// Creates the font cache on first use; a later call calls GetFileSize on the existing one.
        /// </summary>
        public void PrecedenceTest()
        {
            if (rpl == null) rpl = new FindByCommand();
            else rpl.GetFileSize();
        }

        /// <summary>
        /// Replaces the font cache with what SameSign returns.
        /// </summary>
        public void TestDelete()
        {
            if (rpl != null) rpl = rpl.SameSign();
        }

        /// <summary>
        /// Returns the ranges to print. A range with any non-positive coordinate means the sheet's
        /// Print_Area name, or the used area when there is no such name. Formula text is switched
        /// off meanwhile and restored in finally.
        /// </summary>
        public TXlsCellRange[] ReadMinKey(TXlsCellRange area)
        {
            bool saveIgnore = xls.IgnoreFormulaText;
            try
            {
                xls.IgnoreFormulaText = true;
                // Chart sheets print as a single 1x1 range.
                if (xls.SheetType == TSheetType.Chart) return new TXlsCellRange[]{new TXlsCellRange(1, 1, 1, 1)};
            
                TXlsCellRange cr = area;

                if (cr.Left <= 0 || cr.Right <= 0 || cr.Top <= 0 || cr.Bottom <= 0)
                {
                    TXlsNamedRange nr = xls.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, xls.ActiveSheet);
                    if (nr != null)
                    {
                        TXlsCellRange[] ranges = nr.GetRanges(xls);
                        // A print-area name that yields no ranges falls back to the used area.
                        if (ranges == null || ranges.Length == 0) cr = new TXlsCellRange(1, 1, ReflectionName, EncodedValue);
                        else
                        {
                            bool fLeftToRight = (xls.PrintOptions & TPrintOptions.LeftToRight) != 0;
                            if (ranges.Length > 0)
                            {
                                IComparer<TXlsCellRange> comparer = new MoneyFormatter(fLeftToRight);
                                // Ranges are ordered by MoneyFormatter, given whether the
                                // LeftToRight print option is set.
                                Array.Sort(ranges, comparer);
                            }

                            foreach (TXlsCellRange r in ranges)
                            {
                                // Whole-column or whole-row references are cut to the used area.
                                // Example: columns A:C spanning every row end at ReflectionName
                                // instead.
                                if (r.Top == 1 && r.Bottom >= FlxConsts.Max_Rows + 1) r.Bottom = ReflectionName;
                                if (r.Left == 1 && r.Right >= FlxConsts.Max_Columns + 1) r.Right = EncodedValue;
                            }                            
                            return ranges;
                        }
                    }
                    else cr = new TXlsCellRange(1, 1, ReflectionName, EncodedValue); //for print area in entire sheet.
                }

                return new TXlsCellRange[]{cr};
            }
            finally
            {
                xls.IgnoreFormulaText = saveIgnore;
            }
        }

        /// <summary>
        /// Reads the range of cells to print, and caches column widths.
        /// </summary>
        private void InitRange(TXlsCellRange CellRange, int rangeIndex, int rangeCount)
        {
            // These multipliers are recomputed on every call from xls through ExcelMetrics, so
            // they follow the current workbook.
            ColMult = ExcelMetrics.ColMultDisplay(xls) * 100d / PointsPerInch;
            RowMult = ExcelMetrics.RowMultDisplay(xls) * 100d / PointsPerInch;
            FmlaMult = ExcelMetrics.FmlaMult(xls);

            fRightToLeft = xls.SheetIsRightToLeft;

            // Later map lookups (LoadReferences, UnmapProperty) use this index, so CanInlineInto
            // must be called for it too.
            CurrentRange = rangeIndex;
            FormatCache.GetResultsAs();

            // Range 0 starts a new layout: it allocates one merged map per range and empties the
            // width cache. Later indexes keep and widen them, so index 0 must come first.
            if (rangeIndex == 0)
            {
                MergedCells = new TFChunkDb[rangeCount];
                cachedWidths = new int[0];
                FirstCachedCol = CellRange.Left;
            }

            LoggerTest(CellRange);
        }

        private bool HasKeepRows()
        {
            return xls.HasKeepRowsTogether();
        }

        private bool HasKeepCols()
        {
            return xls.HasKeepColsTogether();
        }

        /// <summary>
        /// Inserts page breaks into the workbook so that rows and columns marked to keep together
        /// are not split. The same paging runs with keepPercent, and a break is placed wherever
        /// CalcPageEnd reports one. It changes the workbook, not just the layout.
        /// </summary>
        public void PopulateList(int keepPercent, TUIRectangle pageBounds, TUIRectangle printableBounds, int pagePercent, TXlsCellRange range, int rangeIndex, int rangeCount, double scale)
        {
            Scale = scale;
            if (xls.SheetType == TSheetType.Chart) return;

            OrderStatusDto titles = GetPrintTitles(range);
            FExternalBounds = printableBounds;
            InitRange(range, rangeIndex, rangeCount);
            CanInlineInto(range, rangeIndex);
            TUIRectangle printArea = GetPrintArea(pageBounds);
            // Example: pagePercent 90 shrinks the print area to 90% in both directions, so breaks
            // come earlier than the real page would need.
            if (pagePercent != 100)
            {
                printArea.Height *= pagePercent / 100d;
                printArea.Width *= pagePercent / 100d;
            }

            // Keep-together breaks are only inserted where manual paging applies, not when
            // fit-to-pages controls this direction.
            if (!xls.PrintToFit || !FitsToPages(true))
            {
                if (HasKeepRows())
                {
                    int row = range.Top;
                    do
                    {
                        int lastRow, keepBreak;
                        CalcRowPage(row, out lastRow, range, printArea, titles, keepPercent, out keepBreak);
                        if (keepBreak >= 0)
                        {
                            // No break is inserted after the range's last row. Paging continues
                            // from the break either way.
                            if (keepBreak < range.Bottom) xls.InsertHPageBreak(keepBreak);
                            lastRow = keepBreak;
                        }
                        row = lastRow + 1;
                    } while (row <= range.Bottom);
                }
            }

            if (!xls.PrintToFit || !FitsToPages(false))
            {
                if (HasKeepCols())
                {
                    int col = range.Left;
                    do
                    {
                        int lastCol, keepBreak;
                        CalcColPage(col, out lastCol, range, printArea, titles, keepPercent, out keepBreak);
                        if (keepBreak >= 0)
                        {
                            if (keepBreak < range.Right) xls.InsertVPageBreak(keepBreak);
                            lastCol = keepBreak;
                        }
                        col = lastCol + 1;
                    } while (col <= range.Right);
                }
            }
        }

        /// <summary>
        /// Same as SelectOverload, for callers that do not need the minimum scale.
        /// </summary>
        public void AddError(SC_ACTION_TYPE renderer, TUIRectangle pageBounds, TUIRectangle printableBounds, TXlsCellRange[] ranges, out TUIRectangle[] printAreas, out int totalPages, out TXlsCellRange firstPage)
        {
            double minScale;
            SelectOverload(renderer, pageBounds, printableBounds, ranges, out printAreas, out totalPages, out firstPage, out minScale);
        }

        /// <summary>
        /// Prepares every print range, returns their print areas, the total page count and the
        /// first page. If the ranges end up with different zooms, a second pass lays them all out
        /// again at the smallest one so the whole document prints at one zoom. No pages at all
        /// throws ErrNoPagesToPrint.
        /// </summary>
        public void SelectOverload(SC_ACTION_TYPE renderer, TUIRectangle pageBounds, TUIRectangle printableBounds, TXlsCellRange[] ranges, out TUIRectangle[] printAreas, out int totalPages, out TXlsCellRange firstPage, out double minScale)
        {
            totalPages = 0;
            firstPage = null;
            ResetHeadingCache();
            printAreas = new TUIRectangle[ranges.Length];
            // One merged map and one shape cache per range, indexed by the range's position.
            MergedCells = new TFChunkDb[ranges.Length];
            ShapeCaches = new GlowBlendOp[ranges.Length];
            int index = 0;
            minScale = -1;
            bool differentScales = false;

            foreach (TXlsCellRange range in ranges)
            {
                ResetHeadingCache();
                int pages;
                TXlsCellRange first;
                TUIRectangle printArea;
                // Once scales differ, later ranges skip counting pages, because the second pass
                // recounts everything.
                PrepareRange(renderer, pageBounds, printableBounds, out printArea, range, out pages, out first, index, ranges.Length, -1, !differentScales);
                if (minScale >= 0 && Scale != minScale) differentScales = true;
                if (minScale < 0 || Scale < minScale) minScale = Scale;
                totalPages += pages;
                if (index == 0) firstPage = first;
                printAreas[index] = printArea;
                index++;
            }

            if (differentScales)
            {
                index = 0;
                totalPages = 0;
                firstPage = null;
                foreach (TXlsCellRange range in ranges)
                {
                    ResetHeadingCache();
                    int pages;
                    TXlsCellRange first;
                    TUIRectangle printArea;
                    // Second pass at the fixed minimum scale, always counting pages.
                    PrepareRange(renderer, pageBounds, printableBounds, out printArea, range, out pages, out first, index, ranges.Length, minScale, true);
                    totalPages += pages;
                    if (index == 0) firstPage = first;
                    printAreas[index] = printArea;
                    index++;
                }
            }

            if (totalPages == 0) FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
        }

        /// <summary>
        /// Must run whenever Scale changes, since both cached heading sizes were measured at the
        /// old zoom.
        /// </summary>
        private void ResetHeadingCache()
        {
            prevHeaderWidth = 0;
            prevWRow = -1;
            cachedHeadingHeight = 0;
        }

        /// <summary>
        /// Sets up one print range: titles, renderer, widths, merged map, print area and scale.
        /// When countPages is set it also counts pages, returns the first page's top-left, and
        /// sizes the shape cache to that first page.
        /// </summary>
        private void PrepareRange(SC_ACTION_TYPE renderer, TUIRectangle pageBounds, TUIRectangle printableBounds, out TUIRectangle printArea, TXlsCellRange range, out int pageCount, out TXlsCellRange firstPage, int rangeIndex, int rangeCount, double fixedScale, bool countPages)
        {
            OrderStatusDto titles = GetPrintTitles(range);
            FExternalBounds = printableBounds;
            fRenderer = renderer;
            InitRange(range, rangeIndex, rangeCount);
            CanInlineInto(range, rangeIndex);
            printArea = GetPrintArea(pageBounds);
            // A negative fixedScale means this range computes its own zoom.
            if (fixedScale < 0) CalcScale(range, pageBounds, printArea, titles);
            else Scale = fixedScale;

            if (countPages)
            {
                int hPages, vPages;
                CountPages(range, printArea, out hPages, out vPages, titles);
                pageCount = hPages * vPages;
                firstPage = new TXlsCellRange();
                firstPage.Left = range.Left;
                firstPage.Top = range.Top;
                int lastRow, lastCol;
                GetCodePage(range.Top, range.Left, out lastRow, out lastCol, range, printArea, titles);
                CacheShapes(rangeIndex, range, lastRow - range.Top + 1, lastCol - range.Left + 1);
                return;
            }

            // Without counting, the page count is 0 and firstPage is an empty range, so
            // SelectOverload's first pass only keeps the scale.
            pageCount = 0;
            firstPage = new TXlsCellRange();
        }

        /// <summary>
        /// Draws one page of the range at rangeIndex, using the print area computed for that range.
        /// An index past the print areas throws ErrInternal.
        /// </summary>
        public void PassThruArray(SC_ACTION_TYPE renderer, TUIRectangle pageBounds, TXlsCellRange[] ranges, int pageNumber, TUIRectangle[] printAreas, int totalPages, bool draw, TXlsCellRange page, ref int rangeIndex)
        {
            if (rangeIndex >= printAreas.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);
            DrawPage(renderer, pageBounds, ranges, pageNumber, printAreas[rangeIndex], totalPages, draw, page, ref rangeIndex);
        }

        /// <summary>
        /// Draws, or only measures when draw is false, the page whose top-left is in page. It then
        /// moves page to the next page's top-left, and moves rangeIndex on when the range is
        /// finished; the caller's page object sees these changes.
        /// </summary>
        private void DrawPage(SC_ACTION_TYPE renderer, TUIRectangle pageBounds, TXlsCellRange[] ranges, int pageNumber, TUIRectangle printArea, int totalPages, bool draw, TXlsCellRange page, ref int rangeIndex)
        {
            if (xls == null) return;

            CurrentRange = rangeIndex;
            TXlsCellRange range = ranges[rangeIndex];
            // Reference style and formula text settings are changed for drawing and restored in
            // the outer finally.
            TReferenceStyle saveRefStyle = xls.FormulaReferenceStyle;
            bool saveIgnore = xls.IgnoreFormulaText;
            try
            {
                if (xls.OptionsR1C1) xls.FormulaReferenceStyle = TReferenceStyle.R1C1;
                else xls.FormulaReferenceStyle = TReferenceStyle.A1;
                xls.IgnoreFormulaText = !xls.ShowFormulaText;

                OrderStatusDto titles = GetPrintTitles(range);
                fRenderer = renderer;
                fRenderer.GetActions();
                fGridLines = xls.PrintGridLines;
                fShowFormulas = xls.ShowFormulaText;
                fGridLinesColor = xls.GridLinesColor.ToColor(xls, Colors.LightGray);
                fRightToLeft = xls.SheetIsRightToLeft;

                // BindConvert is paired with Shorthand in the inner finally.
                fRenderer.BindConvert();
                try
                {
                    // The clip is widened by half a pixel each way so border lines on the print
                    // area's edge are not cut in half.
                    TUIRectangle clipRect = TUIRectangle.FromLTRB(printArea.Left - HalfPixel, printArea.Top - HalfPixel, printArea.Right + HalfPixel, printArea.Bottom + HalfPixel);
                    TUIRectangle pageRect = new TUIRectangle(pageBounds.Left / 100d * PointsPerInch, pageBounds.Top / 100d * PointsPerInch, pageBounds.Width / 100d * PointsPerInch, pageBounds.Height / 100d * PointsPerInch);
                    OrderBy objects = new OrderBy(xls, fRenderer, rpl, Scale, fHideObjectsMask, PositionMode, this);
                    bool hasCells = range.ColCount > 0 && range.RowCount > 0;
                    // Writes the page's last row and column into page, which the page advance at
                    // the end relies on.
                    GetCodePage(page.Top, page.Left, out page.Bottom, out page.Right, range, printArea, titles);

                    if (draw)
                    {
                        FormatCache.TestBeginArray(page);
                        try
                        {
                            if (IsRecurContext) DrawSheetBackground(printArea);
                            // Headers and footers are drawn first, then the clip is restored to
                            // clipRect.
                            DrawHeadersAndFooters(pageRect, pageNumber, totalPages, clipRect, pageRect);

                            if (xls.SheetType == TSheetType.Chart)
                            {
                                TShapeProperties chartProps = new TShapeProperties();
                                chartProps.ShapeOptions = new TShapeOptionList();
                                // A chart sheet without charts draws nothing; the finally blocks
                                // still restore state.
                                if (xls.ChartCount < 1) return;

                                fRenderer.MinusEq(Statement.SubFactories, null);
                                AttrRegSym chart = new AttrRegSym(fRenderer, xls, chartProps, new OrderDTO(BehaviorSpec.MissCount, 0), printArea, 1, TClippingStyle.None);
                                objects.TypeListEquals(chart, 1, rpl, false);
                                fRenderer.GetNodeSeq();
                            }
                            else
                            {
                                double headingHeight = 0;
                                double headingWidth = 0;
                                if (xls.PrintHeadings)
                                {
                                    headingHeight = WriteEndObject();
                                    headingWidth = Positive(range.Bottom);
                                }

                                double titleHeight = 0;
                                // Title rows and columns repeat only on pages where titles apply,
                                // with heights and widths taken from the title bands.
                                if (titles.FromMemtable(page.Top) > 0) titleHeight = AddWhitespace(titles.Forced, titles.ExecuteAsPost(page.Top) + 1);
                                double titleWidth = 0;
                                if (titles.ToEnumerable(page.Left) > 0) titleWidth = ParseName(titles.Isconst, titles.BuildBehavior(page.Left) + 1);

                                double vOffset = 0;
                                // Centring splits the free space evenly. Example: 500 points of
                                // print area and 420 of content give a 40-point offset.
                                if (xls.PrintVCentered)
                                {
                                    vOffset = headingHeight + titleHeight + AddWhitespace(page.Top, page.Bottom + 1);
                                    vOffset = (printArea.Bottom - printArea.Top - vOffset) / 2;
                                }
                                // Drawing coordinates are shifted back by the printable bounds'
                                // top-left offset, in points.
                                if (FExternalBounds.Top > 0) vOffset -= FExternalBounds.Top / 100d * PointsPerInch;

                                double hOffset = 0;
                                if (xls.PrintHCentered)
                                {
                                    hOffset = headingWidth + titleWidth + ParseName(page.Left, page.Right + 1);
                                    hOffset = (printArea.Right - printArea.Left - hOffset) / 2;
                                }
                                if (FExternalBounds.Left > 0) hOffset -= FExternalBounds.Left / 100d * PointsPerInch;

                                double top = printArea.Top + headingHeight + vOffset;
                                // Sum of print area left and right, used by FlipX to mirror x for
                                // right-to-left sheets.
                                double flipWidth = printArea.Left + printArea.Right;

                                TUIRectangle cornerRect, bodyRect, topRect, leftRect;
                                // In right-to-left sheets titles sit at the right and the body
                                // extends left. The corner and title rectangles get one extra
                                // pixel so their edge borders meet the body's.
                                if (fRightToLeft)
                                {
                                    double right = printArea.Right - headingWidth - hOffset;
                                    cornerRect = TUIRectangle.FromLTRB(right - titleWidth - OnePixel, top, right, top + titleHeight + OnePixel);
                                    bodyRect = TUIRectangle.FromLTRB(printArea.Left - headingWidth - hOffset, top + titleHeight, right - titleWidth, printArea.Bottom + headingHeight + vOffset);
                                    topRect = TUIRectangle.FromLTRB(printArea.Left - headingWidth - hOffset, top, right - titleWidth, top + titleHeight + OnePixel);
                                    leftRect = TUIRectangle.FromLTRB(right - titleWidth - OnePixel, top + titleHeight, right, printArea.Bottom + headingHeight + vOffset);
                                }
                                else
                                {
                                    double left = printArea.Left + headingWidth + hOffset;
                                    cornerRect = TUIRectangle.FromLTRB(left, top, left + titleWidth + OnePixel, top + titleHeight + OnePixel);
                                    bodyRect = TUIRectangle.FromLTRB(left + titleWidth, top + titleHeight, printArea.Right + headingWidth + hOffset, printArea.Bottom + headingHeight + vOffset);
                                    topRect = TUIRectangle.FromLTRB(left + titleWidth, top, printArea.Right + headingWidth + hOffset, top + titleHeight + OnePixel);
                                    leftRect = TUIRectangle.FromLTRB(left, top + titleHeight, left + titleWidth + OnePixel, printArea.Bottom + headingHeight + vOffset);
                                }

                                int titleLastRow = titles.ExecuteAsPost(page.Top);
                                int titleLastCol = titles.BuildBehavior(page.Left);
                                TXlsCellRange cornerRange = new TXlsCellRange(titles.Forced, titles.Isconst, titleLastRow, titleLastCol);
                                TXlsCellRange topRange = new TXlsCellRange(titles.Forced, page.Left, titleLastRow, page.Right);
                                TXlsCellRange leftRange = new TXlsCellRange(page.Top, titles.Isconst, page.Bottom, titleLastCol);
                                // One spilled set is shared by every region and both passes, so
                                // the border pass knows which edges text crossed.
                                StringsFixture spilled = new StringsFixture();

                                // First pass: fills and text of the corner, top titles, left
                                // titles and body. Borders and objects come in the second pass, so
                                // they lie over text from every region.
                                if (cornerRange.RowCount > 0 && cornerRange.ColCount > 0) FromInt64(hasCells, cornerRect, cornerRange, true, spilled, objects, true, ModuleReader.UnprotectThunk);
                                if (topRange.RowCount > 0) FromInt64(hasCells, topRect, topRange, true, spilled, objects, true, ModuleReader.TheCache);
                                if (leftRange.ColCount > 0) FromInt64(hasCells, leftRect, leftRange, true, spilled, objects, true, ModuleReader.ViewCode);
                                FromInt64(hasCells, bodyRect, page, true, spilled, objects, false, ModuleReader.FirstName);

                                if (cornerRange.RowCount > 0 && cornerRange.ColCount > 0) FromInt64(hasCells, cornerRect, cornerRange, false, spilled, objects, true, ModuleReader.UnprotectThunk);
                                if (topRange.RowCount > 0) FromInt64(hasCells, topRect, topRange, false, spilled, objects, true, ModuleReader.TheCache);
                                if (leftRange.ColCount > 0) FromInt64(hasCells, leftRect, leftRange, false, spilled, objects, true, ModuleReader.ViewCode);
                                FromInt64(hasCells, bodyRect, page, false, spilled, objects, false, ModuleReader.FirstName);

                                // Row and column headings, grid outline and separator lines are
                                // drawn last, on top of everything else.
                                DrawHeadings(clipRect, flipWidth, pageRect, hOffset, vOffset, page, titles, range.Bottom);
                            }
                        }
                        finally
                        {
                            FormatCache.TimeEncode();
                        }
                    }

                    // With the LeftToRight print option pages go across first, then down;
                    // otherwise down first, then across.
                    if ((xls.PrintOptions & TPrintOptions.LeftToRight) != 0)
                    {
                        page.Left = page.Right + 1;
                        if (page.Left > range.Right)
                        {
                            page.Left = range.Left;
                            page.Top = page.Bottom + 1;
                        }
                    }
                    else
                    {
                        page.Top = page.Bottom + 1;
                        if (page.Top > range.Bottom)
                        {
                            page.Top = range.Top;
                            page.Left = page.Right + 1;
                        }
                    }

                    // When the page runs past the range, the next range starts at its own
                    // top-left. rangeIndex may then equal ranges.Length, which PassThruArray
                    // rejects on the next call.
                    if (page.Top > range.Bottom || page.Left > range.Right)
                    {
                        rangeIndex++;
                        if (rangeIndex < ranges.Length)
                        {
                            page.Top = ranges[rangeIndex].Top;
                            page.Left = ranges[rangeIndex].Left;
                        }
                    }
                }
                finally
                {
                    if (fRenderer != null) fRenderer.Shorthand();
                }
            }
            finally
            {
                xls.IgnoreFormulaText = saveIgnore;
                xls.FormulaReferenceStyle = saveRefStyle;
            }
        }

        /// <summary>
        /// Tiles the sheet's background image over rect. imgScale converts image pixels to points
        /// so the tiling follows Scale.
        /// </summary>
        private void DrawSheetBackground(TUIRectangle rect)
        {
            TXlsImgType imgType;
            byte[] data = xls.GetSheetBackground(out imgType);
            if (data != null && data.Length != 0)
            {
                using (MemoryStream ms = new MemoryStream(data))
                using (TUIImage img = TUIImage.FromStream(ms))
                {
                    double imgScale = img.Width == 0 ? 1 : img.WidthInPoints / img.Width;
                    using (TUITextureBrush br = TUITextureBrush.Create(img, Response.NoPrefix(TFillType.Background, ref rect, Scale * imgScale, img), fRenderer.TextSpecBasics()))
                    {
                        fRenderer.ToReading(br, rect);
                    }
                }
            }
        }

        /// <summary>
        /// Draws column and row headings with their separator lines, then the outer grid rectangle.
        /// Title columns and rows are included before the page's own ones, and every x goes through
        /// FlipX for right-to-left sheets.
        /// </summary>
        private void DrawHeadings(TUIRectangle clipRect, double flipWidth, TUIRectangle pageRect, double hOffset, double vOffset, TXlsCellRange page, OrderStatusDto titles, int lastRow)
        {
            bool printHeadings = xls.PrintHeadings;
            TFlxFont headingFont = xls.GetDefaultFontNormalStyle;
            TUIFont fi = rpl.FindTypeMapFor(headingFont, Scale);
            TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(headingFont);

            using (TUIPen pen = TUIPen.Create(Colors.Black))
            {
                pen.Width = HalfPixel;
                // With headings, the first column starts after the row-heading column.
                double x = printHeadings ? Positive(lastRow) : 0;
                x += clipRect.Left + HalfPixel + hOffset;

                // With T = titles.ToEnumerable(page.Left), the first T iterations are title
                // columns. Example: page.Left 10, T 2, titles starting at column 1: c = 8 maps to
                // column 1 and c = 9 to column 2.
                for (int c = page.Left - titles.ToEnumerable(page.Left); c <= page.Right; c++)
                {
                    int col = c;
                    if (c < page.Left) col = titles.Isconst + (c - page.Left + titles.ToEnumerable(page.Left));

                    double nextX = x + ListOfT(col);
                    if (printHeadings)
                    {
                        double lineX = FlipX(x, flipWidth);
                        fRenderer.SetFinalize(OrderedRect(FlipX(x - HalfPixel, flipWidth), clipRect.Top + vOffset, FlipX(nextX + HalfPixel, flipWidth), clipRect.Top + vOffset + WriteEndObject() + HalfPixel));
                        fRenderer.CharLeft(pen, lineX, clipRect.Top + vOffset, lineX, clipRect.Top + vOffset + WriteEndObject() + HalfPixel);

                        // Columns narrower than a tenth of a half pixel, i.e. hidden ones, get a
                        // separator but no label.
                        if (nextX - x > 0.1 * HalfPixel)
                        {
                            fRenderer.SetFinalize(OrderedRect(lineX, clipRect.Top + vOffset, FlipX(nextX, flipWidth), clipRect.Top + vOffset + WriteEndObject() + HalfPixel));
                            Create colText = new Create((TRichString)(xls.OptionsR1C1 ? col.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(col)), TFlxReadingOrder.Context);
                            double textWidth = fRenderer.WithFallback(colText, fi, new TPointF(0, 0), null).Width;
                            double signedWidth = fRightToLeft ? -textWidth : textWidth;
                            // The label is centred in the column; the signed width keeps it
                            // centred after mirroring.
                            double textX = FlipX((x + nextX - signedWidth) / 2, flipWidth);
                            fRenderer.OnMouseDown(colText, fi, decoration, fRenderer.Operands, ref textX, clipRect.Top + vOffset + WriteEndObject(), false, textWidth, null);
                        }
                    }
                    x = nextX;
                }

                double y = printHeadings ? WriteEndObject() : 0;
                y += clipRect.Top + HalfPixel + vOffset;

                for (int r = page.Top - titles.FromMemtable(page.Top); r <= page.Bottom; r++)
                {
                    int row = r;
                    // Same mapping as for columns: the first FromMemtable(page.Top) rows are title
                    // rows starting at titles.Forced.
                    if (r < page.Top) row = titles.Forced + (r - page.Top + titles.FromMemtable(page.Top));

                    double nextY = y + VisitSequence(row);
                    if (printHeadings)
                    {
                        double x1 = FlipX(clipRect.Left + hOffset, flipWidth);
                        double x2 = FlipX(clipRect.Left + hOffset + Positive(lastRow) + HalfPixel, flipWidth);
                        fRenderer.SetFinalize(OrderedRect(x1, y - HalfPixel, x2, nextY + HalfPixel));
                        fRenderer.CharLeft(pen, x1, y, x2, y);

                        if (nextY - y > 0.1 * HalfPixel)
                        {
                            fRenderer.SetFinalize(OrderedRect(x1, y, x2, nextY));
                            Create rowText = new Create((TRichString)row.ToString(CultureInfo.CurrentCulture), TFlxReadingOrder.Context);
                            double textWidth = fRenderer.WithFallback(rowText, fi, new TPointF(0, 0), null).Width;
                            double signedWidth = fRightToLeft ? -textWidth : textWidth;
                            double textX = FlipX(clipRect.Left + hOffset + (Positive(lastRow) - signedWidth) / 2, flipWidth);
                            fRenderer.OnMouseDown(rowText, fi, decoration, fRenderer.Operands, ref textX, nextY, false, textWidth, null);
                        }
                    }
                    y = nextY;
                }

                if (printHeadings || xls.PrintGridLines) fRenderer.SetFinalize(pageRect);

                if (printHeadings)
                {
                    double x1 = FlipX(clipRect.Left + hOffset, flipWidth);
                    double x2 = FlipX(clipRect.Left + hOffset + Positive(lastRow) + HalfPixel, flipWidth);
                    // Vertical line separating the row-heading column from the cells.
                    fRenderer.CharLeft(pen, x2, clipRect.Top + vOffset, FlipX(clipRect.Left + Positive(lastRow) + HalfPixel + hOffset, flipWidth), y);
                    // Horizontal line separating the column-heading band from the cells.
                    fRenderer.CharLeft(pen, x1, clipRect.Top + vOffset + WriteEndObject() + HalfPixel, FlipX(x, flipWidth), clipRect.Top + WriteEndObject() + HalfPixel + vOffset);
                }

                if (printHeadings || xls.PrintGridLines)
                {
                    // Outer rectangle around headings and cells, mirrored in right-to-left sheets
                    // by shifting it left by its own width.
                    double gridWidth = x - clipRect.Left - hOffset;
                    double rtlShift = fRightToLeft ? gridWidth : 0;
                    fRenderer.AsObservable(pen, FlipX(clipRect.Left + hOffset, flipWidth) - rtlShift, clipRect.Top + vOffset, gridWidth, y - clipRect.Top - vOffset);
                }
            }
        }

        /// <summary>
        /// Normalises x so FlipX results can build a rectangle whatever the sheet direction.
        /// </summary>
        private TUIRectangle OrderedRect(double x1, double y1, double x2, double y2)
        {
            if (x1 > x2) return TUIRectangle.FromLTRB(x2, y1, x1, y2);
            return TUIRectangle.FromLTRB(x1, y1, x2, y2);
        }

        /// <summary>
        /// Draws one region (body, title band or corner). With drawCells it paints fills and text;
        /// without it, borders, then objects, hyperlinks and comments, so a region needs both
        /// calls.
        /// </summary>
        protected void FromInt64(bool hasCells, TUIRectangle rect, TXlsCellRange range, bool drawCells, StringsFixture spilled, OrderBy objects, bool extendGrid, ModuleReader section)
        {
            // Clip half a pixel outside rect so edge borders are not halved.
            TUIRectangle clip = TUIRectangle.FromLTRB(rect.Left - HalfPixel, rect.Top - HalfPixel, rect.Right + HalfPixel, rect.Bottom + HalfPixel);
            TUIRectangle usedRect;
            if (fRightToLeft)
            {
                double w = Math.Min(clip.Width, ParseName(range.Left, range.Right + 1));
                usedRect = new TUIRectangle(clip.Right - w, clip.Top, w, Math.Min(clip.Height, AddWhitespace(range.Top, range.Bottom + 1)));
            }
            else
            {
                usedRect = new TUIRectangle(clip.Left, clip.Top, Math.Min(clip.Width, ParseName(range.Left, range.Right + 1)), Math.Min(clip.Height, AddWhitespace(range.Top, range.Bottom + 1)));
            }

            // Regions without cells, or a single-cell range in an empty sheet, skip fills, text
            // and borders. Objects may still be drawn.
            bool skip = !hasCells || range.RowCount <= 1 && range.ColCount <= 1 && IsSheetEmpty();
            fRenderer.SetFinalize(clip);
            TUIRectangle objectRect = rect;
            if (!skip)
            {
                if (drawCells)
                {
                    // Fills go first so text lands on top of them.
                    DrawBackgrounds(range, rect);
                    bool inSection = BeginSection(section);
                    DrawCells(ref rect, range, spilled, ref usedRect, section);
                    if (inSection) fRenderer.GetNodeSeq();
                }
                else
                {
                    double gridHeight = 0;
                    double gridWidth = 0;
                    // Borders get one more pixel of clip than text, so lines on the edge are drawn
                    // whole.
                    fRenderer.SetFinalize(TUIRectangle.Inflate(clip, OnePixel, OnePixel));
                    OnNavigatedTo(range, rect, spilled, out gridHeight, out gridWidth, extendGrid);
                    // With grid lines or headings, objects are clipped to the drawn grid's extent
                    // rather than the whole region.
                    if (fGridLines || xls.PrintHeadings)
                    {
                        if (fRightToLeft) objectRect = new TUIRectangle(rect.Right - gridWidth, rect.Top, gridWidth, gridHeight);
                        else objectRect = new TUIRectangle(rect.Left, rect.Top, gridWidth, gridHeight);
                        fRenderer.SetFinalize(objectRect);
                    }
                }
            }

            if (!drawCells)
            {
                DrawObjects(range, objectRect, objects);
                DrawHyperlinks(range, objectRect);
                DrawComments(range, objectRect);
            }
        }

        /// <summary>
        /// Empty means no stored cells in any row, and row 1's row format has no fill or border.
        /// </summary>
        private bool IsSheetEmpty()
        {
            int rowCount = xls.RowCount;
            for (int r = 1; r <= rowCount; r++)
            {
                if (xls.ColCountInRow(r) > 0) return false;
            }
            return !HasVisibleFormat(xls.GetFormat(xls.GetRowFormat(1)));
        }

        /// <summary>
        /// Opens a labelled renderer section for title regions and returns true so the caller can
        /// close it. The body opens none here.
        /// </summary>
        private bool BeginSection(ModuleReader section)
        {
            switch (section)
            {
                case ModuleReader.TheCache:
                    fRenderer.MinusEq(Statement.TypeLevel, "Header rows");
                    return true;

                case ModuleReader.ViewCode:
                    fRenderer.MinusEq(Statement.FnDo4, "Header columns");
                    return true;

                case ModuleReader.UnprotectThunk:
                    fRenderer.MinusEq(Statement.TrackedCommits, "Header rows and columns");
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Uses the range's shape cache when there is one; otherwise lists every object with its
        /// index stored in Capture.
        /// </summary>
        private void DrawObjects(TXlsCellRange range, TUIRectangle rect, OrderBy objects)
        {
            if (xls.ObjectCount > 0)
            {
                ReaderBase shapes = null;
                if (ShapeCaches != null)
                {
                    shapes = ShapeCaches[CurrentRange].BuildClaims(range.Top, range.Left, range.Bottom, range.Right);
                }
                else
                {
                    shapes = new ReaderBase();
                    for (int i = 1; i <= xls.ObjectCount; i++)
                    {
                        TShapeProperties props = xls.GetObjectProperties(i, true);
                        props.Capture = i;
                        shapes.GetPrevNode(props);
                    }
                }
                objects.ReadAux(xls, shapes, range, rect, false);
            }
        }

        private void DrawCells(ref TUIRectangle rect, TXlsCellRange range, StringsFixture spilled, ref TUIRectangle clipRect, ModuleReader section)
        {
            DrawRows(ref rect, range, spilled, ref clipRect, section);
        }

        /// <summary>
        /// On the first row of a page (not sheet row 1), a merged range that starts above the page
        /// is drawn from its top-left cell so its text still shows. lastMergedCol stops the same
        /// range being drawn again for its other columns.
        /// </summary>
        private void DrawMergedAbove(ref TUIRectangle rect, ref TXlsCellRange range, StringsFixture spilled, ref TUIRectangle clipRect, int row, int col, ref int lastMergedCol, ModuleReader section)
        {
            bool isMerged;
            TXlsCellRange mg = GetMergedRange(row, col, out isMerged);
            if (mg != null && mg.Top < row)
            {
                if (mg.Left >= range.Left)
                {
                    TUIRectangle cellRect = CellRect(mg.Top, mg.Left, ref rect, ref range);
                    DrawCell(mg.Left, mg.Top, col, row, cellRect, clipRect, spilled, true, false, AEventAccessor.HasRepeat, section);
                }
                lastMergedCol = mg.Right;
            }
        }

        /// <summary>
        /// At a page's left edge, merged ranges crossing the edge are drawn from their top-left
        /// cell. An empty edge cell looks left for text flowing into the page. lastMergedRow skips
        /// rows already covered.
        /// </summary>
        private void DrawLeftEdge(ref TUIRectangle rect, ref TXlsCellRange range, StringsFixture spilled, ref TUIRectangle clipRect, int row, int col, ref int lastMergedRow, ModuleReader section)
        {
            bool isMerged;
            TXlsCellRange mg = GetMergedRange(row, col, out isMerged);
            if (mg != null && (mg.Top != mg.Bottom || mg.Left != mg.Right))
            {
                if (mg.Left < col || mg.Top < row)
                {
                    // The range is drawn when it starts inside the page vertically, or when it
                    // begins left of the page; otherwise DrawMergedAbove already handled it.
                    if (mg.Top >= range.Top || mg.Left < range.Left)
                    {
                        TUIRectangle mergedRect = CellRect(mg.Top, mg.Left, ref rect, ref range);
                        DrawCell(mg.Left, mg.Top, col, row, mergedRect, clipRect, spilled, true, false, AEventAccessor.Inaccessible, section);
                    }
                }
                lastMergedRow = mg.Bottom;
                return;
            }

            if (IsEmptyCell(row, col))
            {
                TUIRectangle cellRect = CellRect(row, col, ref rect, ref range);
                DrawCell(col, row, col, row, cellRect, clipRect, spilled, true, true, AEventAccessor.Inaccessible, section);
            }
        }

        /// <summary>
        /// At the right edge, merged ranges are skipped. An empty edge cell looks only to the right
        /// (SendingSpeed) for text flowing left into the page.
        /// </summary>
        private void DrawRightEdge(ref TUIRectangle rect, ref TXlsCellRange range, StringsFixture spilled, ref TUIRectangle clipRect, int row, int col, ref int lastMergedRow, ModuleReader section)
        {
            bool isMerged;
            TXlsCellRange mg = GetMergedRange(row, col, out isMerged);
            if (mg != null && (mg.Top != mg.Bottom || mg.Left != mg.Right))
            {
                lastMergedRow = mg.Bottom;
                return;
            }

            if (IsEmptyCell(row, col))
            {
                TUIRectangle cellRect = CellRect(row, col, ref rect, ref range);
                DrawCell(col, row, col, row, cellRect, clipRect, spilled, true, true, AEventAccessor.SendingSpeed, section);
            }
        }

        /// <summary>
        /// Draws rows top to bottom. Left-edge and right-edge handling runs before and after each
        /// row, and lastLeftRow and lastRightRow skip rows already covered by a merged range.
        /// </summary>
        private void DrawRows(ref TUIRectangle rect, TXlsCellRange range, StringsFixture spilled, ref TUIRectangle clipRect, ModuleReader section)
        {
            double y = rect.Top;
            int row = range.Top;
            int lastLeftRow = -1;
            int lastRightRow = -1;
            for (; row <= range.Bottom; row++)
            {
                double x = 0;
                // State captured before the row, handed back through DefWindowProc after body rows
                // together with the row's index within the page.
                int savedState = fRenderer.WindowCommands;
                if (range.Left > 1 && row > lastLeftRow)
                {
                    DrawLeftEdge(ref rect, ref range, spilled, ref clipRect, row, range.Left, ref lastLeftRow, section);
                }

                DrawRow(ref rect, range, spilled, ref clipRect, row, y, ref x, section);

                if (row > lastRightRow)
                {
                    DrawRightEdge(ref rect, ref range, spilled, ref clipRect, row, range.Right, ref lastRightRow, section);
                }

                if (section == ModuleReader.FirstName) fRenderer.DefWindowProc(row - range.Top, savedState);
                y += VisitSequence(row);
            }
        }

        /// <summary>
        /// Walks the row's stored cells, not every column. x adds the widths of the columns skipped
        /// between stored cells, so empty columns cost nothing.
        /// </summary>
        private void DrawRow(ref TUIRectangle rect, TXlsCellRange range, StringsFixture spilled, ref TUIRectangle clipRect, int row, double y, ref double x, ModuleReader section)
        {
            int firstIndex = xls.ColToIndex(row, range.Left);
            int lastIndex = xls.ColToIndex(row, range.Right);
            int lastCol = range.Left;
            int lastMergedCol = -1;
            for (int index = firstIndex; index <= lastIndex; index++)
            {
                int col = xls.ColFromIndex(row, index);
                // Stored cells outside the page are skipped, but the walk continues, since indexes
                // outside the range map back into it.
                if (col > range.Right || col < range.Left) continue;

                // Merged ranges from above are only checked on the page's first row, once per
                // column past the last one handled.
                if (row > 1 && row == range.Top && col > lastMergedCol)
                {
                    DrawMergedAbove(ref rect, ref range, spilled, ref clipRect, row, col, ref lastMergedCol, section);
                }

                for (int c = lastCol; c < col; c++) x += ListOfT(c);
                lastCol = col;

                if (col >= range.Left && col <= range.Right && !IsEmptyCell(row, col))
                {
                    TUIRectangle cellRect;
                    // Right-to-left sheets measure x back from rect.Right.
                    if (fRightToLeft) cellRect = TUIRectangle.FromLTRB(rect.Right - (x + ListOfT(col)), y, rect.Right - x, y + VisitSequence(row));
                    else cellRect = TUIRectangle.FromLTRB(rect.Left + x, y, rect.Left + (x + ListOfT(col)), y + VisitSequence(row));

                    DrawCell(col, row, col, row, cellRect, clipRect, spilled, true, false, AEventAccessor.HasRepeat, section);
                }
            }

            for (int c = lastCol; c <= range.Right; c++) x += ListOfT(c);
        }

        /// <summary>
        /// Maps Excel border styles to dash patterns; all other styles, including Hair, Thin,
        /// Medium, Thick and Double, are solid.
        /// </summary>
        private static TUIDashStyle GetDashStyle(TFlxBorderStyle style)
        {
            switch (style)
            {
                case TFlxBorderStyle.Dash_dot:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Slanted_dash_dot:
                    return TUIDashStyle.DashDot;

                case TFlxBorderStyle.Dash_dot_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                    return TUIDashStyle.DashDotDot;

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
        /// Maps the side value to the border of that side. Any other value throws ErrInternal.
        /// </summary>
        private static TFlxOneBorder GetBorder(TFlxBorders i,MemberInfoDto side)
        {
            switch (side)
            {
                case MemberInfoDto.SenderFactory:
                    return i.Left;

                case MemberInfoDto.Projections:
                    return i.Top;

                case MemberInfoDto.OrigSize:
                    return i.Right;

                case MemberInfoDto.TrimmedLength:
                    return i.Bottom;

                default:
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                    return i.Left;
            }

        }

        /// <summary>
        /// Ranking used when two cells share an edge: higher wins. Example: Thin is 2 and Medium is
        /// 7, so a shared edge shows Medium.
        /// </summary>
        private static int BorderWeight(TFlxBorderStyle style)
        {
            switch (style)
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
        /// Decides one edge of a cell shared with the neighbour at (row, col). fmt is null when the
        /// cell is outside range; the neighbour's facing border is then used if the neighbour is
        /// inside, otherwise no border.
        /// </summary>
        private TFlxOneBorder GetSharedBorder(TFlxFormat fmt, int row, int col,  TXlsCellRange range, MemberInfoDto side, MemberInfoDto neighborSide)
        {
            if (fmt == null)
            {
                if (row < range.Top || row > range.Bottom || col < range.Left || col > range.Right)
                    return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);

                return GetBorder(GetNeighborFormatAt(row, col).Borders, neighborSide);
            }

            TFlxOneBorder f = GetBorder(fmt.Borders, side);

            // A neighbour outside the range does not compete; the cell's own border stands.
            if (row < range.Top || row > range.Bottom || col < range.Left || col > range.Right) return f;

            TFlxOneBorder g = GetBorder(GetNeighborFormatAt(row, col).Borders, neighborSide);

            //use always the largest border
            if (BorderWeight(g.Style) > BorderWeight(f.Style)) return g;
            return f;
        }

        private TFlxBorders GetBorders(int row, int col, TXlsCellRange range)
        {
            bool hasFill;
            return GetCellBorders(row, col, false, range, out hasFill);
        }

        /// <summary>
        /// Computes a cell's four borders after resolving shared edges with neighbours. onlyTopLeft
        /// computes just top and left, which is all the sweeps in DrawHorizontalBorders and
        /// DrawVerticalBorders read. hasFill reports a fill pattern.
        /// </summary>
        private TFlxBorders GetCellBorders(int row, int col, bool onlyTopLeft, TXlsCellRange range, out bool hasFill)
        {
            TFlxBorders Borders = new TFlxBorders();

            TFlxFormat fmt;
            if (row < range.Top || row > range.Bottom || col < range.Left || col > range.Right) fmt = null;
            else fmt = GetNeighborFormatAt(row, col);
            
            Borders.Top = GetSharedBorder(fmt, row - 1, col, range, MemberInfoDto.Projections, MemberInfoDto.TrimmedLength);
            Borders.Left = GetSharedBorder(fmt, row, col - 1, range, MemberInfoDto.SenderFactory, MemberInfoDto.OrigSize);

            if (!onlyTopLeft)
            {
                Borders.Bottom = GetSharedBorder(fmt, row + 1, col, range, MemberInfoDto.TrimmedLength, MemberInfoDto.Projections);
                Borders.Right = GetSharedBorder(fmt, row, col + 1, range, MemberInfoDto.OrigSize, MemberInfoDto.SenderFactory);
            }

            if (fmt != null)
            {
                Borders.DiagonalStyle = fmt.Borders.DiagonalStyle;
                Borders.Diagonal = fmt.Borders.Diagonal;
                hasFill = fmt.FillPattern.Pattern > TFlxPatternStyle.None;
            }
            else
            {
                hasFill = false;
            }

            // Borders inside a merged range are removed so only its outline remains.
            RemoveMergedBorders(row, col, Borders);
            return Borders;
        }

        /// <summary>
        /// Clears every edge of the cell that lies inside its merged range. Example: in a 2x2 merge
        /// the top-left cell keeps only its top and left borders.
        /// </summary>
        private void RemoveMergedBorders(int row, int col, TFlxBorders borders)
        {
            TXlsCellRange Mg = null;
            bool isMerged = false;
            if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1) Mg = GetMergedRange(row, col, out isMerged);
            
            if (Mg != null && isMerged)
            {
                if (row > Mg.Top) borders.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                if (row < Mg.Bottom) borders.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);

                if (col > Mg.Left) borders.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                if (col < Mg.Right) borders.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
            }
        }

        /// <summary>
        /// How far a crossing border reaches past the centre line: half the pen width minus a
        /// quarter pixel. At Scale 1: Thin 0.36 - 0.18 = 0.18, Thick 1.08 - 0.18 = 0.90, Hair 0.06
        /// - 0.18 = -0.12. A double border adds a half pixel, giving 0.90.
        /// </summary>
        private double GetBorderWidth(TFlxBorders borders, MemberInfoDto side)
        {
            TFlxOneBorder Start = GetBorder(borders, side);
            if (Start.Style == TFlxBorderStyle.None) return 0;
            if (Start.Style == TFlxBorderStyle.Double) return GetPenWidth(TFlxBorderStyle.Thin) * 0.36 - QuarterPixel * Scale + DoubleExtraWidth;
            return GetPenWidth(Start.Style) * 0.36 - QuarterPixel * Scale;
        }

        /// <summary>
        /// Pen width in units of 0.72 points at 100%. SetupPen multiplies by 0.72, so Thin draws
        /// 0.72, Medium 1.44 and Thick 2.16.
        /// </summary>
        private double GetPenWidth(TFlxBorderStyle style)
        {
            switch (style)
            {
                case TFlxBorderStyle.None:
                case TFlxBorderStyle.Hair:
                    return 1.0 / 6 * Scale;

                case TFlxBorderStyle.Medium:
                case TFlxBorderStyle.Medium_dashed:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                case TFlxBorderStyle.Slanted_dash_dot:
                    return 2 * Scale;

                case TFlxBorderStyle.Thick:
                    return 3 * Scale;

                default:
                    return Scale;
            }
        }

        /// <summary>
        /// Color and dash style are only assigned when they change.
        /// </summary>
        private void SetupPen(TUIPen pen, TUIColor color, TFlxBorderStyle style)
        {
            if (pen.Color != color) pen.Color = color;
            var DashStyle = GetDashStyle(style);
            if (pen.DashStyle != DashStyle) pen.DashStyle = DashStyle;

            double w = GetPenWidth(style);
            pen.Width = w * PointsPerInch / 100;
        }

        /// <summary>
        /// Works out how far a line's end should extend to meet the crossing border: size1 from
        /// this cell, size2 from the cell one offset away across the line, maxSize the larger. With
        /// inside set, all three become negative so the end pulls back instead. Double borders on
        /// both sides cut a pixel so the doubles are not counted twice.
        /// </summary>
        private void CalcBorderEnds(int row, int col, int rowOffset, int colOffset, TXlsCellRange range, MemberInfoDto side, MemberInfoDto nextSide, TFlxBorderStyle lineStyle, bool inside, out TFlxBorders borders1, out double size1, out TFlxBorders borders2, out double size2, out double maxSize)
        {
            borders1 = GetBorders(row, col, range);
            size1 = GetBorderWidth(borders1, side);

            borders2 = null;

            // The neighbour is looked up only when it lies inside the sheet; otherwise size2
            // copies size1.
            if (row + rowOffset >= 1 && row + rowOffset <= FlxConsts.Max_Rows + 1 &&
                col + colOffset >= 1 && col + colOffset <= FlxConsts.Max_Columns + 1)
                borders2 = GetBorders(row + rowOffset, col + colOffset, range);

            size2 = size1;
            if (borders2 != null) size2 = GetBorderWidth(borders2, side);

            maxSize = Math.Max(size2, size1);

            if (inside)
            {
                // Example at Scale 1 with a Thin crossing border: 0.18 becomes -0.18 - 0.36 =
                // -0.54.
                maxSize = -maxSize - 0.36 * Scale;
                size2 = -size2 - 0.36 * Scale;
                size1 = -size1 - 0.36 * Scale;
                return;
            }

            bool firstDouble = GetBorder(borders1, side).Style == TFlxBorderStyle.Double;
            bool secondDouble = borders2 != null && GetBorder(borders2, side).Style == TFlxBorderStyle.Double;

            //if we found one that has a double border, and the other one doesn't, we should also take into account the next one.
            bool NextAlsoDouble = false;
            // If exactly one of the two cells has a double border, the next cell along is checked
            // too, unless this line is itself double.
            if (lineStyle != TFlxBorderStyle.Double && (firstDouble ^ secondDouble))
            {
                NextAlsoDouble = NextIsDouble(row, col, range, side, nextSide); 
            }

            //don't double count the size if both are double.
            if ((firstDouble && secondDouble) || (firstDouble && NextAlsoDouble) || (secondDouble && NextAlsoDouble))
            {
                // Two half pixels, i.e. one full scaled pixel, come off every end size.
                double twoPixels = DoubleExtraWidth + DoubleExtraWidth;
                maxSize -= twoPixels;
                size2 -= twoPixels;
                size1 -= twoPixels;
            }
        }

        /// <summary>
        /// Checks whether the cell one step toward direction has a double border on side.
        /// Coordinates outside the sheet give false.
        /// </summary>
        private bool NextIsDouble(int row, int col, TXlsCellRange range, MemberInfoDto direction, MemberInfoDto side)
        {
            int i = 0;
            int j = 0;
            switch (direction)
            {
                case MemberInfoDto.SenderFactory: //Left
                    j = -1;
                    break;

                case MemberInfoDto.OrigSize: //Right
                    j = +1;
                    break;

                case MemberInfoDto.Projections: //Top
                    i = -1;
                    break;

                case MemberInfoDto.TrimmedLength: //Bottom
                    i = +1;
                    break;
            }
            
            if (row + i >= 1 && row + i <= FlxConsts.Max_Rows + 1 &&
                col + j >= 1 && col + j <= FlxConsts.Max_Columns + 1)
                return GetBorder(GetBorders(row + i, col + j, range),side).Style == TFlxBorderStyle.Double;

            return false;
        }

        /// <summary>
        /// When only one of the two crossing cells has a double border, both strokes of the double
        /// line use the double side's size, one of them shortened by a pixel, so they meet the two
        /// strokes across.
        /// </summary>
        private void AdjustDoubleEnds(TFlxBorders borders1, TFlxBorders borders2, MemberInfoDto side, ref double size1, ref double size2)
        {
            bool firstDouble = GetBorder(borders1, side).Style == TFlxBorderStyle.Double;
            bool secondDouble = borders2 != null && GetBorder(borders2, side).Style == TFlxBorderStyle.Double;

            if (firstDouble && !secondDouble)
            {
                double directdown = DoubleExtraWidth + DoubleExtraWidth;
                size2 = size1;
                size1 = size1 - directdown;
            }
            else if (!firstDouble && secondDouble)
            {
                double directdown = DoubleExtraWidth + DoubleExtraWidth;
                size1 = size2;
                size2 = size2 - directdown;
            }

        }

        /// <summary>
        /// Shortens a double line's end by one pixel where a double diagonal of the matching
        /// direction reaches that corner. In merged cells this only applies at the merged range's
        /// own corner; other sides throw ErrInternal.
        /// </summary>
        private void AdjustForDiagonal(int row, int col, TFlxBorders borders, TFlxDiagonalBorder diagonal, MemberInfoDto vSide, MemberInfoDto hSide, ref double size)
        {
            if (borders == null) return;
            if (borders.DiagonalStyle != TFlxDiagonalBorder.Both && borders.DiagonalStyle != diagonal) return;
            
            if (borders.Diagonal.Style == TFlxBorderStyle.Double)
            {
                TXlsCellRange Mg = null;
                bool isMerged = false;
                if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1) Mg = GetMergedRange(row, col, out isMerged);
                if (Mg != null && isMerged)
                {
                    switch (hSide)
                    {
                        case MemberInfoDto.SenderFactory: //Left
                            if (col != Mg.Left) return;
                            break;

                        case MemberInfoDto.OrigSize: //Right
                            if (col != Mg.Right) return;
                            break;

                        default:
                            FlxMessages.ThrowException(FlxErr.ErrInternal);
                            break;
                    }

                    switch (vSide)
                    {
                        case MemberInfoDto.Projections: //Top
                            if (row != Mg.Top) return;
                            break;

                        case MemberInfoDto.TrimmedLength: //Bottom
                            if (row != Mg.Bottom) return;
                            break;

                        default:
                            FlxMessages.ThrowException(FlxErr.ErrInternal);
                            break;
                    }
                }

                size -= DoubleWidth;
            }
        }

        /// <summary>
        /// Draws one border segment from (x1, y1) to (x2, y2), extending or trimming its ends to
        /// join the crossing borders. A double style draws two strokes offset by DoubleExtraWidth,
        /// each end adjusted for neighbouring doubles and diagonals.
        /// </summary>
        private void DrawBorderLine(int row1, int col1, int row2, int col2, int offset, TXlsCellRange range, MemberInfoDto side, TUIPen pen, TUIColor color, TFlxBorderStyle style , double x1, double y1, double x2, double y2, bool horizontal, bool startInside, bool endInside, double flipWidth)
        {
            SetupPen(pen, color, style);

            if (horizontal)
            {
                TFlxBorders startBorder;
                double startHeight1;

                TFlxBorders startBorderS;
                double startSizeS, startSizeE;

                // For horizontal lines the right end looks at right borders of col2 and the left
                // end at left borders of col1; offset picks the row across the line.
                CalcBorderEnds(row2, col2, offset, 0, range, MemberInfoDto.OrigSize, side, style, endInside,
                    out startBorder, out startHeight1, out startBorderS, out startSizeS, out startSizeE);

                TFlxBorders endBorder;
                double endHeight1;

                TFlxBorders endBorderS;
                double endSizeS, endSizeE;

                CalcBorderEnds(row1, col1, offset, 0, range, MemberInfoDto.SenderFactory, side, style, startInside,
                    out endBorder, out endHeight1, out endBorderS, out endSizeS, out endSizeE);

                if (style == TFlxBorderStyle.Double)
                {
                    AdjustDoubleEnds(endBorder, endBorderS, MemberInfoDto.SenderFactory, ref endHeight1, ref endSizeS);
                    AdjustDoubleEnds(startBorder, startBorderS, MemberInfoDto.OrigSize, ref startHeight1, ref startSizeS);

                    AdjustForDiagonal(row2, col1, endBorder, TFlxDiagonalBorder.DiagDown, MemberInfoDto.Projections, MemberInfoDto.SenderFactory, ref endHeight1);
                    AdjustForDiagonal(row2, col2, startBorder, TFlxDiagonalBorder.DiagUp, MemberInfoDto.Projections, MemberInfoDto.OrigSize, ref startHeight1);

                    AdjustForDiagonal(row2 - 1, col1, endBorderS, TFlxDiagonalBorder.DiagUp, MemberInfoDto.TrimmedLength, MemberInfoDto.SenderFactory, ref endSizeS);
                    AdjustForDiagonal(row2 - 1, col2, startBorderS, TFlxDiagonalBorder.DiagDown, MemberInfoDto.TrimmedLength, MemberInfoDto.OrigSize, ref startSizeS);

                    // The two strokes sit at y ± DoubleExtraWidth; each uses its own end sizes.
                    fRenderer.CharLeft(pen, FlipX(x1 - endSizeS, flipWidth), y1 + offset * DoubleExtraWidth, FlipX(x2 + startSizeS, flipWidth), y2 + offset * DoubleExtraWidth);

                    fRenderer.CharLeft(pen, FlipX(x1 - endHeight1, flipWidth), y1 - offset * DoubleExtraWidth, FlipX(x2 + startHeight1, flipWidth), y2 - offset * DoubleExtraWidth);
                }
                else fRenderer.CharLeft(pen, FlipX(x1 - endSizeE, flipWidth), y1, FlipX(x2 + startSizeE, flipWidth), y2);
            }
            else
            {
                TFlxBorders endBorderB;
                double endHeightB1;

                TFlxBorders endBorderSB;
                double endSizeSB, endSizeEB;

                // Vertical lines: the bottom end looks at bottom borders of row2 and the top end
                // at top borders of row1; offset picks the column across the line.
                CalcBorderEnds(row2, col2, 0, offset, range, MemberInfoDto.TrimmedLength, side, style, endInside,
                    out endBorderB, out endHeightB1, out endBorderSB, out endSizeSB, out endSizeEB);

                TFlxBorders startBorderB;
                double startHeightB1;

                TFlxBorders startBorderSB;
                double startSizeSB, startSizeEB;

                CalcBorderEnds(row1, col1, 0, offset, range, MemberInfoDto.Projections, side, style,startInside,
                    out startBorderB, out startHeightB1, out startBorderSB, out startSizeSB, out startSizeEB);


                if (style == TFlxBorderStyle.Double)
                {
                    AdjustDoubleEnds(startBorderB, startBorderSB, MemberInfoDto.Projections, ref startHeightB1, ref startSizeSB);
                    AdjustDoubleEnds(endBorderB, endBorderSB, MemberInfoDto.TrimmedLength, ref endHeightB1,  ref endSizeSB);

                    AdjustForDiagonal(row1, col2, startBorderB, TFlxDiagonalBorder.DiagDown, MemberInfoDto.Projections, MemberInfoDto.SenderFactory, ref startHeightB1);
                    AdjustForDiagonal(row2, col2, endBorderB, TFlxDiagonalBorder.DiagUp, MemberInfoDto.TrimmedLength, MemberInfoDto.SenderFactory, ref endHeightB1);

                    AdjustForDiagonal(row1, col2 - 1, startBorderSB, TFlxDiagonalBorder.DiagUp, MemberInfoDto.Projections, MemberInfoDto.OrigSize, ref startSizeSB);
                    AdjustForDiagonal(row2, col2 - 1, endBorderSB, TFlxDiagonalBorder.DiagDown, MemberInfoDto.TrimmedLength, MemberInfoDto.OrigSize, ref endSizeSB);

                    fRenderer.CharLeft(pen, FlipX(x1 - offset * DoubleExtraWidth, flipWidth), y1 - startHeightB1, FlipX(x2 - offset * DoubleExtraWidth, flipWidth), y2 + endHeightB1);

                    fRenderer.CharLeft(pen, FlipX(x1 + offset * DoubleExtraWidth, flipWidth), y1 - startSizeSB, FlipX(x2 + offset * DoubleExtraWidth, flipWidth), y2 + endSizeSB);
                }
                else
                    fRenderer.CharLeft(pen, FlipX(x1, flipWidth), y1 - startSizeEB, FlipX(x2, flipWidth), y2 + endSizeEB);
            }
        }

        /// <summary>
        /// Each end of a double diagonal moves in by a half pixel along each axis where the corner
        /// cell has a double border there, so the diagonal strokes stop at the inner line.
        /// </summary>
        private void GetDiagonalOffsets(TXlsCellRange range, int row1, int col1, int row2, int col2, bool diagUp, out double startX, out double endX, out double startY, out double endY)
        {
            TFlxBorders startBorder = GetBorders(row1, col1, range);
            TFlxBorders endBorder = GetBorders(row2, col2, range);

            startX = 0;
            endX = 0;
            startY = 0;
            endY = 0;
            
            if (startBorder != null)
            {
                if (diagUp) { if (startBorder.Bottom.Style == TFlxBorderStyle.Double) startY = DoubleExtraWidth; }
                else { if (startBorder.Top.Style == TFlxBorderStyle.Double) startY = DoubleExtraWidth; }
                if (startBorder.Left.Style == TFlxBorderStyle.Double) startX = DoubleExtraWidth;	
            }

            if (endBorder != null )
            {
                if (diagUp) { if (endBorder.Top.Style == TFlxBorderStyle.Double) endY = DoubleExtraWidth; }
                else { if (endBorder.Bottom.Style == TFlxBorderStyle.Double) endY = DoubleExtraWidth; }
                if (endBorder.Right.Style == TFlxBorderStyle.Double) endX = DoubleExtraWidth;
            }

        }

        /// <summary>
        /// Draws a double diagonal as two parallel strokes a pixel apart. With both diagonals the
        /// four strokes are joined through points near the centre, so the doubles cross cleanly.
        /// </summary>
        private void DrawDoubleDiagonal(TUIPen pen, TFlxBorders borders, double x1, double y1, double x2, double y2, TXlsCellRange range, TXlsCellRange cellRange)
        {
            switch (borders.DiagonalStyle)
            {
                case TFlxDiagonalBorder.DiagDown:
                    {
                        double startX, endX, startY, endY;
                        GetDiagonalOffsets(range, cellRange.Top, cellRange.Left, cellRange.Bottom, cellRange.Right, false, out startX, out endX, out startY, out endY);

                        fRenderer.CharLeft(pen, x1 + DoubleWidth + startX, y1 + startY, x2 - endX, y2 - DoubleWidth - endY);
                        fRenderer.CharLeft(pen, x1 + startX, y1 + DoubleWidth + startY, x2 - DoubleWidth - endX, y2 - endY);
                    }
                    break;

                case TFlxDiagonalBorder.Both:
                    {
                        double startX, endX, startY, endY;
                        GetDiagonalOffsets(range, cellRange.Top, cellRange.Left, cellRange.Bottom, cellRange.Right, false, out startX, out endX, out startY, out endY);
                        TPointF down1 = new TPointF(x1 + DoubleWidth + startX, y1 + startY);
                        TPointF down2 = new TPointF(x2 - endX, y2 - DoubleWidth - endY);
                        TPointF down3 = new TPointF(x1 + startX, y1 + DoubleWidth + startY);
                        TPointF down4 = new TPointF(x2 - DoubleWidth - endX, y2 - endY);

                        GetDiagonalOffsets(range, cellRange.Bottom, cellRange.Left, cellRange.Top, cellRange.Right, true, out startX, out endX, out startY, out endY);
                        TPointF up1 = new TPointF(x1 + DoubleWidth + startX, y2 - startY);
                        TPointF up2 = new TPointF(x2 - endX, y1 + DoubleWidth + endY);
                        TPointF up3 = new TPointF(x1 + startX, y2 - DoubleWidth - startY);
                        TPointF up4 = new TPointF(x2 - DoubleWidth - endX, y1 + endY);

                        TPointF center = new TPointF((x1 + x2) / 2, (y1 + y2) / 2);
                        double dx = 0;
                        double dy = 0;

                        double m = 0;
                        // m is the diagonal's slope; the centre offsets depend on it. Example: a
                        // square cell has m = 1, so dx = dy = DoubleWidth. A zero-width cell
                        // leaves both at 0.
                        if (x2 - x1 > 0) m = (y2 - y1) / (x2 - x1);
                        if (m != 0)
                        {
                            dx = DoubleWidth * (1 + 1 / m) / 2;
                            dy = DoubleWidth * (1 + m) / 2;
                        }

                        fRenderer.SetTagCache(pen, new TPointF[]{down1, new TPointF(center.X, center.Y - dy), up4});
                        fRenderer.SetTagCache(pen, new TPointF[]{down3, new TPointF(center.X - dx, center.Y), up3});

                        fRenderer.SetTagCache(pen, new TPointF[]{up1, new TPointF(center.X, center.Y + dy), down4});
                        fRenderer.SetTagCache(pen, new TPointF[]{down2, new TPointF(center.X + dx, center.Y), up2});

                    }
                    break;

                case TFlxDiagonalBorder.DiagUp:
                    {
                        double startX, endX, startY, endY;
                        GetDiagonalOffsets(range, cellRange.Bottom, cellRange.Left, cellRange.Top, cellRange.Right, true, out startX, out endX, out startY, out endY);

                        fRenderer.CharLeft(pen, x1 + DoubleWidth + startX, y2 - startY, x2 - endX, y1 + DoubleWidth + endY);
                        fRenderer.CharLeft(pen, x1 + startX, y2 - DoubleWidth - startY, x2 - DoubleWidth - endX, y1 + endY);
                    }
                    break;
            }

        }

        /// <summary>
        /// Draws a cell's diagonal across its whole merged range, once, from the range's top-left
        /// cell.
        /// </summary>
        private void DrawDiagonal(TUIPen pen, TFlxBorders borders, double x, double y, int row, int col, TXlsCellRange range, TXlsCellRange cellRange)
        {
            if (borders == null || borders.DiagonalStyle == TFlxDiagonalBorder.None) return;

            //Only draw the diagonals in the range once.
            if (row != cellRange.Top || col != cellRange.Left) return;

            double xRight = x + ParseName(cellRange.Left, cellRange.Right + 1);
            double xBottom = y + AddWhitespace(cellRange.Top, cellRange.Bottom + 1);

            SetupPen(pen, GetPenColor(borders.Diagonal.Color), borders.Diagonal.Style);
            if (borders.Diagonal.Style != TFlxBorderStyle.Double)
            {
                switch (borders.DiagonalStyle)
                {
                    case TFlxDiagonalBorder.DiagDown:
                        
                        fRenderer.CharLeft(pen, x, y, xRight, xBottom);
                        break;
                    
                    case TFlxDiagonalBorder.Both:
                        fRenderer.CharLeft(pen, x, y, xRight, xBottom);
                        fRenderer.CharLeft(pen, x, xBottom, xRight, y);
                        break;

                    case TFlxDiagonalBorder.DiagUp:
                        fRenderer.CharLeft(pen, x, xBottom, xRight, y);
                        break;
                }

                return;
            }

            DrawDoubleDiagonal(pen, borders, x, y, xRight, xBottom, range, cellRange);
        }

     
        /// <summary>
        /// Decides whether a horizontal run must end at this cell, or whether its end should meet a
        /// thicker vertical border. diagonalState carries whether the previous cell had a double
        /// diagonal other than a pure down one. prevCell and prevLeftCell hold the left and top
        /// styles recorded for earlier cells.
        /// </summary>
        static bool CheckHorizontalJoin(TFlxBorders borders, ref Launchpad prevCell, ref Launchpad prevLeftCell, bool usePrevTop, ref bool diagonalState, out bool thicker)
        {
            thicker = false;
            bool old = diagonalState;
            diagonalState = borders.DiagonalStyle != TFlxDiagonalBorder.None && borders.DiagonalStyle != TFlxDiagonalBorder.DiagDown && borders.Diagonal.Style == TFlxBorderStyle.Double;
            if (old) return true;
            if (borders.Left.Style == TFlxBorderStyle.Double) return true;
            if (prevCell.ErrorHandlers == TFlxBorderStyle.Double) return true;
            if (borders.DiagonalStyle != TFlxDiagonalBorder.None && borders.DiagonalStyle != TFlxDiagonalBorder.DiagUp && borders.Diagonal.Style == TFlxBorderStyle.Double) return true;

            // Example: Left Medium (7) against Top Thin (2) gives thicker = true, so the line end
            // joins the heavier crossing line.
            int w = usePrevTop ? BorderWeight(prevLeftCell.OrderList) : BorderWeight(borders.Top.Style);
            thicker = BorderWeight(borders.Left.Style) > w || BorderWeight(prevCell.ErrorHandlers) > w;

            return thicker;
        }

        /// <summary>
        /// Vertical counterpart of CheckHorizontalJoin, with the roles of left and top swapped.
        /// </summary>
        static bool CheckVerticalJoin(TFlxBorders borders, ref Launchpad prevTopCell, ref Launchpad prevCell, bool usePrevLeft, ref bool diagonalState, out bool thicker)
        {
            thicker = false;
            bool old = diagonalState;
            diagonalState = borders.DiagonalStyle != TFlxDiagonalBorder.None && borders.DiagonalStyle != TFlxDiagonalBorder.DiagDown && borders.Diagonal.Style == TFlxBorderStyle.Double;
            if (old) return true;
            if (borders.Top.Style == TFlxBorderStyle.Double) return true;
            if (prevCell.OrderList == TFlxBorderStyle.Double) return true;
            if (borders.DiagonalStyle != TFlxDiagonalBorder.None && borders.DiagonalStyle != TFlxDiagonalBorder.DiagUp && borders.Diagonal.Style == TFlxBorderStyle.Double) return true;

            int w = usePrevLeft ? BorderWeight(prevTopCell.ErrorHandlers) : BorderWeight(borders.Left.Style);
            thicker = BorderWeight(borders.Top.Style) > w || BorderWeight(prevCell.OrderList) > w;
            return thicker;
        }
      

        /// <summary>
        /// Draws all borders and grid lines of range in rect, and returns the extent the grid
        /// covered.
        /// </summary>
        internal void OnNavigatedTo(TXlsCellRange range, TUIRectangle rect, StringsFixture spilled, out double height, out double width, bool extendGrid)
        {
            using (TUIPen p = TUIPen.Create(Colors.Black))
            {
                DrawHorizontalBorders(range, rect, p, extendGrid);
                double by;
                double bx;
                DrawVerticalBorders(range, rect, rect.Right, p, spilled, extendGrid, out by, out bx);
                height = by - rect.Top;
                width = bx - rect.Left;
            }
        }

        /// <summary>
        /// For each row boundary from range.Top to range.Bottom + 1 it sweeps the columns, joining
        /// consecutive cells with the same color and style into one segment. A segment is flushed
        /// when the style changes, a join forces a break, or drawing stops.
        /// </summary>
        private void DrawHorizontalBorders(TXlsCellRange range, TUIRectangle rect, TUIPen pen, bool extendGrid)
        {
            int row = range.Top;
            int col = 0;

            double y = rect.Top;
            double x = rect.Left;

            // colFilled remembers whether the cell above had a fill, since a grid line is hidden
            // when the cell on either side of it is filled.
            bool[] colFilled = new bool[range.ColCount + 1];
            // prevTops[offset] records the left and top styles last seen in each column; index 0
            // stands for the column before the range.
            Launchpad[] prevTops = new Launchpad[range.ColCount + 1];

            for (; row <= range.Bottom + 1; row++)
            {
                col = range.Left;
                x = rect.Left;
                double startX = x;

                int startCol = col;

                bool drawing = false;
                TUIColor color = Colors.White;
                TFlxBorderStyle style = TFlxBorderStyle.None;
                bool startJoin = false;

                int lastCol = Math.Min(range.Right, FlxConsts.Max_Columns + 1);
                bool diagonalState = false;
                
                // The sweep runs one column past the end, so the last segment is always flushed.
                for (; col <= lastCol + 1; col++)
                {
                    TXlsCellRange Mg = null;
                    bool isMerged;
                    if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1) Mg = GetMergedRange(row, col, out isMerged);

                    TUIColor newColor = fGridLinesColor;
                    TFlxBorderStyle newStyle = TFlxBorderStyle.Hair;

                    bool draw = false;
                    bool forceBreak = false;
                    bool endJoin = false;

                    //borders
                    TFlxBorders Borders = null;
                    Launchpad prevTop = new Launchpad();
                    if (col <= lastCol)
                    {
                        bool hasFill;
                        TFlxBorders cellBorders = GetCellBorders(row, col, true, range, out hasFill);
                        Borders = cellBorders;
                        int offset = col - range.Left + 1;
                        prevTop = prevTops[offset];
                        prevTops[offset].ErrorHandlers = cellBorders.Left.Style;
                        prevTops[offset].OrderList = cellBorders.Top.Style;

                        DrawDiagonal(pen, cellBorders, x, y, row, col, range, Mg);

                        // Compares with the previous column's record to decide whether the segment
                        // must break here.
                        forceBreak = CheckHorizontalJoin(cellBorders, ref prevTop, ref prevTops[offset - 1], true, ref diagonalState, out endJoin);

                        bool gridLine = fGridLines;
                        if (hasFill || colFilled[col - range.Left]) gridLine = false;
                        colFilled[col - range.Left] = hasFill;

                        // extendGrid also draws the grid line below the last row; the first
                        // boundary, range.Top, never gets one.
                        int lastGridRow = extendGrid ? range.Bottom + 1: range.Bottom;

                        draw = gridLine && row > range.Top && !(row > lastGridRow);
                        newStyle = cellBorders.Top.Style;

                        if (newStyle != TFlxBorderStyle.None)
                        {
                            newColor = GetPenColor(cellBorders.Top.Color);
                            // A real border is always drawn, in its own color, even where grid
                            // lines are off or hidden by fills.
                            draw = true;
                        }
                    }
                    else draw = false;

                    //Special case: Adjacent merges of different size. In this case the common borders will be lost and we should never draw them.
                    if (Mg != null && Mg.Top < row) draw = false;

                    // | and || are mixed here, so forceBreak always counts, whatever the color and
                    // style comparison gives.
                    bool changed = (newColor != color || !(newStyle == style)) | forceBreak;
                    if (drawing && (!draw || changed))
                    {
                        DrawBorderLine(row, startCol, row, col - 1, -1, range, MemberInfoDto.Projections, pen, color, style, startX, y, x, y, true, startJoin, endJoin, rect.Left + rect.Right);
                    }

                    // A new segment starts at this column's x, and its start join is worked out
                    // again without changing diagonalState.
                    if (draw && (!drawing || changed))
                    {
                        startX = x;
                        startCol = col;

                        bool diagonalJunk = false;
                        if (Borders != null) CheckHorizontalJoin(Borders, ref prevTop, ref prevTops[col - range.Left + 1 - 1], false, ref diagonalJunk, out startJoin);
                    }

                    drawing = draw;
                    color = newColor;
                    style = newStyle;

                    if (col <= range.Right) x += ListOfT(col);
                }

                if (row <= range.Bottom) y += VisitSequence(row);
            }
        }

        /// <summary>
        /// Vertical counterpart of DrawHorizontalBorders, sweeping rows for each column boundary.
        /// Grid lines are also hidden where text spilled across the edge. y and x return where the
        /// sweeps ended, which gives OnNavigatedTo the grid size.
        /// </summary>
        private void DrawVerticalBorders(TXlsCellRange range, TUIRectangle rect, double rightEdge, TUIPen pen, StringsFixture spilled, bool extendGrid, out double y, out double x)
        {
            int col = range.Left;
            int row = 0;

            x = rect.Left;
            y = rect.Top;

            bool[] rowFilled = new bool[range.RowCount + 1];
            Launchpad[] prevLefts = new Launchpad[range.RowCount + 1];

            for (; col <= range.Right + 1; col++)
            {
                row = range.Top;

                y = rect.Top;
                double startY = y;

                int startRow = row;

                bool drawing = false;
                TUIColor color = Colors.White;
                TFlxBorderStyle style = TFlxBorderStyle.None;
                bool startJoin = false;

                int lastRow = Math.Min(range.Bottom, FlxConsts.Max_Rows + 1);
                bool diagonalState = false;

                for (; row <= lastRow + 1; row++)
                {
                    TXlsCellRange Mg = null;
                    bool isMerged;
                    if (col <= FlxConsts.Max_Columns + 1 && row <= FlxConsts.Max_Rows + 1) Mg = GetMergedRange(row, col, out isMerged);

                    TUIColor newColor = fGridLinesColor;
                    TFlxBorderStyle newStyle = TFlxBorderStyle.Hair;

                    bool draw = false;
                    bool forceBreak = false;
                    bool endJoin = false;

                    //borders
                    TFlxBorders Borders = null;
                    Launchpad prevLeft = new Launchpad();
                    if (row <= lastRow)
                    {
                        bool hasFill;
                        TFlxBorders cellBorders = GetCellBorders(row, col, true, range, out hasFill);
                        Borders = cellBorders;
                        int offset = row - range.Top + 1;
                        prevLeft = prevLefts[offset];
                        prevLefts[offset].ErrorHandlers = cellBorders.Left.Style;
                        prevLefts[offset].OrderList = cellBorders.Top.Style;

                        forceBreak = CheckVerticalJoin(cellBorders, ref prevLefts[offset - 1], ref prevLeft, true, ref diagonalState, out endJoin);

                        bool gridLine = fGridLines;

                        if (hasFill || rowFilled[row - range.Top]) gridLine = false;
                        rowFilled[row - range.Top] = hasFill;

                        int lastGridCol = extendGrid ? range.Right + 1 : range.Right;
                        draw = gridLine && col > range.Left && !(col > lastGridCol);

                        newStyle = cellBorders.Left.Style;
                        if (newStyle != TFlxBorderStyle.None)
                        {
                            newColor = GetPenColor(cellBorders.Left.Color);
                            draw = true;
                        }

                        // spilled records text crossing the right edge of column col - 1, which is
                        // this line, so the grid line is dropped; real borders are dropped too if
                        // set.
                        if (col > 1 && draw && spilled.ContainsKey(SomeEndpoints.EmitOperation(row, col - 1))) draw = false;
                    }
                    else draw = false;
                    
                    //Special case: Adjacent merges of different size. In this case the common borders will be lost and we should never draw them.
                    if (Mg != null && Mg.Left < col) draw = false;

                    bool changed = (newColor != color || !(newStyle == style)) | forceBreak;
                    if (drawing && (!draw || changed))
                    {
                        DrawBorderLine(startRow, col, row - 1, col, -1, range, MemberInfoDto.SenderFactory, pen, color, style, x, startY, x, y, false, startJoin, endJoin, rect.Left + rect.Right);
                    }

                    if (draw && (!drawing || changed))
                    {
                        startY = y;
                        startRow = row;

                        bool diagonalJunk = false;
                        if (Borders != null) CheckVerticalJoin(Borders, ref prevLefts[row - range.Top + 1 - 1], ref prevLeft, false, ref diagonalJunk, out startJoin);
                    }

                    drawing = draw;
                    color = newColor;
                    style = newStyle;

                    if (row <= range.Bottom) y += VisitSequence(row);
                    
                }

                if (col <= range.Right) x += ListOfT(col);
            }
        }


        /// <summary>
        /// Draws, or only measures, the header or footer image at one position. Its bottom sits on
        /// y and it starts at x + currentWidth. currentWidth and lineHeight grow so text after the
        /// image continues beside it.
        /// </summary>
        public static void NamedRegister1(ExcelFile workbook, SC_ACTION_TYPE renderer, THeaderAndFooterKind kind, THeaderAndFooterPos position, bool draw, double x, double y, ref double currentWidth, ref double lineHeight, double scale)
        {
            try
            {
                THeaderOrFooterImageProperties p = workbook.GetHeaderOrFooterImageProperties(kind, position);
                if (p == null || p.Anchor == null) return;
                
                // The anchor size is divided by 96 and multiplied by 72. Example: 96 gives 72
                // points at scale 1.
                double width = p.Anchor.Width / 96.0 * PointsPerInch * scale;
                double height = p.Anchor.Height / 96.0 * PointsPerInch * scale;
                
                TUIRectangle r = new TUIRectangle(x + currentWidth, y - height, width, height);

                currentWidth += width;
                if (height > lineHeight) lineHeight = height;
                
                TXlsImgType it = TXlsImgType.Unknown;
                using (MemoryStream imageStream = new MemoryStream())
                {
                    workbook.GetHeaderOrFooterImage(kind, position, ref it, imageStream);
                    // The image is decoded only when drawing; measuring just reserves its size.
                    if (imageStream != null && draw)
                    {
                        OptionsDialog.GetActionGroup(renderer, p.CropArea, p.TransparentColor, p.Brightness, p.Contrast, p.Gamma, TUIColor.Empty, p.BiLevel, p.Grayscale, r, imageStream, false, false);
                    }
                }
            }
            catch (FileNotFoundException ex)
            {
                // A missing image file is not fatal; it is only reported through FlexCelTrace when
                // tracing is on.
                if (FlexCelTrace.MimeType) FlexCelTrace.TestSkip(new TRenderErrorDrawingImageError(ex.Message));
            }
        }

        /// <summary>
        /// Renders one header or footer section by splitting it at '&amp;' codes and line breaks.
        /// It is called twice: with draw false it creates and fills lineWidths, lineHeights and
        /// lineAscents; with draw true it uses them to align each line and its baseline. Font
        /// changes persist to the following chunks.
        /// </summary>
        private void DrawHeaderFooterSection(THeaderAndFooterKind kind, THeaderAndFooterPos position, int pageNumber, int totalPages, string section, bool draw, double x, double y, ref double[] lineWidths, ref double[] lineHeights, ref double[] lineAscents, THFlxAlignment align, double scale)
        {
            DateTime now = DateTime.Now;
             
            TFlxFont font = xls.GetDefaultFont;
            string defaultFontName = font.Name;
            TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);
            TUIFont fontInfo = rpl.FindTypeMapFor(font, scale);

            TUIColor fFontColor = Colors.Black;

            // The trailing '&' ensures the last chunk ends at a code, so the search below finds
            // it.
            string text = section + "&";

            string s = string.Empty;

            int i = 0;
            bool underline = false;
            bool doubleUnderline = false;
            bool subscript = false;
            bool superscript = false;
            bool italic = false;
            bool bold = false;
            bool strikeout = false;

            // The measuring pass creates the arrays with room for 10 lines; more are added as
            // needed.
            if(!draw)
            {
                lineWidths = new double[10];
                lineHeights = new double[10];
                lineAscents = new double[10];
            }

            double yOffset = 0;
            double currentWidth = 0;
            double lineHeight = 0;

            int skip = 0;
            int currLine = 0;
            
            do
            {
                double currX = x;
                
                // Right and centre sections start left of x by the line's measured width, or by
                // half of it.
                if (align == THFlxAlignment.right) currX = x - lineWidths[currLine];
                else if (align == THFlxAlignment.center) currX = x - lineWidths[currLine]/2;

                int offset = text.IndexOfAny(new char[] { '&', '\n' }, i + skip);
                if (offset < 0) return;
                skip = 0;

                // s holds text produced by a field code (page number, date and so on), drawn in
                // front of the literal text that follows.
                Create chunk = new Create(new TRichString(s + text.Substring(i, offset - i), new TRTFRun[0], xls), TFlxReadingOrder.Context);
                double ascent = 0;
                
                TUIFont chunkFont = fontInfo;
                // Subscript and superscript use a font two thirds the size. Example: Size20 300
                // becomes 200.
                if (superscript | subscript)
                {
                    TFlxFont smallFont = (TFlxFont)font.Clone();
                    smallFont.Size20 = (int)Math.Round(smallFont.Size20 / 1.5);

                    chunkFont = rpl.FindTypeMapFor(smallFont, scale);
                }
                TUISize os = MeasureText(chunkFont, chunk, out ascent);
                if (lineAscents[currLine] < ascent)
                    lineAscents[currLine] = ascent;

                if (draw)
                {
                    double fontOff = 0;
                    // Subscript moves text down by the small font's height / 2.5; superscript
                    // moves it up by height / 1.5.
                    if(subscript)
                    {
                        TUISize ss = fRenderer.GetEventRecord(Create.NullableOf, chunkFont, null);
                        fontOff = ss.Height/2.5;
                    }
                    if (superscript)
                    {
                        fontOff = -fRenderer.GetEventRecord(Create.NullableOf, chunkFont, null).Height/1.5;

                    }

                    // Chunks with smaller ascent are moved down so every chunk of a line shares
                    // the tallest baseline.
                    double ascentDiff = lineAscents[currLine] - ascent;
                    double textX = currX + fRenderer.EmitToField(currentWidth, chunk.WriteUserEvent());

                    AdHocHandler.TestOutMerge(xls, fRenderer, rpl, scale, chunkFont, decoration, fFontColor, textX, lineWidths[currLine], y + yOffset - ascentDiff, fontOff, AdHocHandler.OnLoad(chunk, PositionMode, xls, chunkFont, decoration, fFontColor, 1 / scale), 0, 0, null, 1);

                }

                s = string.Empty;
                currentWidth += os.Width;

                if (!draw)
                {
                    lineWidths[currLine] = currentWidth;
                }

                if (os.Height > lineHeight)
                {
                    lineHeight = os.Height;
                }

                if (!draw) lineHeights[currLine] = lineHeight;

                i = offset + 1;

                // A line break moves down by the next line's measured height times the workbook
                // line spacing, and starts a new line at width 0.
                if (text[i - 1] == '\n')
                {

                    if (currLine + 1 < lineHeights.Length) yOffset += lineHeights[currLine + 1] * xls.Linespacing;
                    currentWidth = 0;
                    lineHeight = 0;

                    currLine++;
                    // The line arrays grow by 10 when a section has more lines than they hold.
                    if (currLine >= lineWidths.Length)
                    {
                        double[] aux = new double[lineWidths.Length + 10];
                        Array.Copy(lineWidths, 0, aux, 0, lineWidths.Length);
                        lineWidths = aux;

                        aux = new double[lineHeights.Length + 10];
                        Array.Copy(lineHeights, 0, aux, 0, lineHeights.Length);
                        lineHeights = aux;

                        aux = new double[lineAscents.Length + 10];
                        Array.Copy(lineAscents, 0, aux, 0, lineAscents.Length);
                        lineAscents = aux;
                    }
                    
                }
                else if (i < text.Length)
                {
                    // The character after '&' is a code. Toggles flip on repeat: "&U" turns single
                    // underline on, a second "&U" turns it off.
                    if (text[i] == 'U')
                    {
                        if (underline)
                        {
                            font.Underline = TFlxUnderline.None;
                            decoration = decoration.WithUnderline(TUIUnderline.None);
                        }
                        else
                        {
                            font.Underline = TFlxUnderline.Single;
                            decoration = decoration.WithUnderline(TUIUnderline.Single);
                        }
                        doubleUnderline = false; underline = !underline; i++;
                    }
                    else if (text[i] == 'E')
                    {
                        // "&E" toggles double underline and cancels single underline.
                        if (doubleUnderline && !underline)
                        {
                            font.Underline = TFlxUnderline.None;
                            decoration = decoration.WithUnderline(TUIUnderline.None);
                        }
                        else
                        {
                            font.Underline = TFlxUnderline.Double;
                            decoration = decoration.WithUnderline(TUIUnderline.Double);
                        }

                        underline = false; doubleUnderline = !doubleUnderline; i++;
                    }
                    else if (text[i] == 'S')
                    {
                        if (strikeout)
                        {
                            font.Style &= ~TFlxFontStyles.StrikeOut;
                            decoration = decoration.WithStrikeout(TUIStrikeout.None);
                        }
                        else
                        {
                            font.Style |= TFlxFontStyles.StrikeOut;
                            decoration = decoration.WithStrikeout(TUIStrikeout.Single);
                        }
                        strikeout = !strikeout; i++;
                    }
                    else if (text[i] == 'B' || text[i] == 'b')
                    {
                        if (bold)
                        {
                            font.Style &= ~TFlxFontStyles.Bold;
                        }
                        else
                        {
                            font.Style |= TFlxFontStyles.Bold;
                        }
                        fontInfo = rpl.FindTypeMapFor(font, scale);
                        bold = !bold; i++;
                    }
                    else if (text[i] == 'I' || text[i] == 'i')
                    {
                        if (italic)
                        {
                            font.Style &= ~TFlxFontStyles.Italic;
                        }
                        else
                        {
                            font.Style |= TFlxFontStyles.Italic;
                        }
                        fontInfo = rpl.FindTypeMapFor(font, scale);
                        italic = !italic; i++;

                    }
                    else if (text[i] == 'Y')
                    {
                        // Subscript and superscript exclude each other.
                        subscript = !subscript; superscript = false; i++;
                    }
                    else if (text[i] == 'X')
                    {
                        superscript = !superscript; subscript = false; i++;
                    }
                    else if (text[i] == 'G')
                    {
                        // "&G" places the section's image in line with the text.
                        NamedRegister1(xls, fRenderer, kind, position, draw, currX, y + yOffset, ref currentWidth, ref lineHeight, scale);
                        if (!draw)
                        {
                            lineWidths[currLine] = currentWidth;
                            lineHeights[currLine] = lineHeight;
                        }
                        i++;
                    }
                    else if (text[i] == '"')
                    {
                        // A font in quotes: "&"Name,Variant"". A name of "-" keeps the default
                        // font. Bold and Italic in the variant set those styles, and their absence
                        // clears them.
                        i++;
                        offset = text.IndexOf('"', i);
                        if (offset >= 0)
                        {
                            string fontName = string.Empty;
                            string fontVariant = string.Empty;

                            int comma = text.IndexOf(',', i, offset - i);

                            if (comma >= 0)
                            {
                                fontName = text.Substring(i, comma - i);
                                fontVariant = text.Substring(comma + 1, offset - comma - 1);
                                if (fontName != null && fontName.Trim() == "-") fontName = defaultFontName;
                            }
                            else fontName = text.Substring(i, offset - i);

                            if (fontVariant.IndexOf("Bold", StringComparison.Ordinal) >= 0)
                            {
                                bold = true;
                                font.Style |= TFlxFontStyles.Bold;
                            }
                            else
                            {
                                font.Style &= ~TFlxFontStyles.Bold;
                                bold = false;
                            }

                            if (fontVariant.IndexOf("Italic", StringComparison.Ordinal) >= 0)
                            {
                                font.Style |= TFlxFontStyles.Italic;
                                italic = true;
                            }
                            else
                            {
                                font.Style &= ~TFlxFontStyles.Italic;
                                italic = false;
                            }

                            font.Name = fontName;
                            fontInfo = rpl.FindTypeMapFor(font, scale);
                            i = offset + 1;
                        }
                    }

                    else if (text[i] >= '0' && text[i] <= '9')
                    {
                        // Digits set the size in points. Example: "&14" gives Size20 280.
                        int newSize = 0;
                        do
                        {
                            newSize = newSize * 10 + text[i] - '0';
                            i++;
                        } while (i < text.Length && text[i] >= '0' && text[i] <= '9');

                        font.Size20 = newSize * 20;
                        fontInfo = rpl.FindTypeMapFor(font, scale);
                    }
                    else if (text[i] == 'K')
                    {
                        // THtmlColors.WriteCommit parses the color after "&K" and moves i past it.
                        font.Color = THtmlColors.WriteCommit(text, ref i);
                        fFontColor = font.Color.ToColor(xls);
                    }
                    else if (text[i] == '&')
                    {
                        // "&&" prints one '&': skip makes the next search start after the second
                        // '&', so it stays in the following chunk's text.
                        skip = 1;
                    }
                    else if (text[i] == 'A')
                    {
                        i++;
                        s = xls.SheetName;
                    }
                    else if (text[i] == 'D')
                    {
                        i++;
                        s = now.Date.ToShortDateString();
                    }
                    else if (text[i] == 'T')
                    {
                        i++;
                        s = now.ToShortTimeString();
                    }
                    else if (text[i] == 'P')
                    {
                        i++;
                        // The first page number setting shifts the count. Example: first page
                        // number 5 and pageNumber 1 print 5.
                        s = ((xls.PrintFirstPageNumber.HasValue? xls.PrintFirstPageNumber.Value-1: 0) + pageNumber).ToString(CultureInfo.CurrentCulture);
                    }
                    else if (text[i] == 'N')
                    {
                        i++;
                        s = totalPages.ToString(CultureInfo.CurrentCulture);
                    }
                    else if (text[i] == 'F')
                    {
                        i++;
                        s = Path.GetFileName(xls.ActiveFileName);
                    }
                    else if (text[i] == 'Z')
                    {
                        i++;
                        // The full directory of the active file with a trailing separator, or
                        // nothing when there is no file name.
                        s = string.IsNullOrEmpty(xls.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(xls.ActiveFileName)) + Path.DirectorySeparatorChar;
                    }
                    else //unknown.
                    {
                        // Unknown codes are dropped.
                        i++;
                    }
                }                

            } while (i < text.Length);
        }

        /// <summary>
        /// Headers put the first baseline one line height below y. Footers move up by the heights
        /// of every line after the first, so the last line ends at y.
        /// </summary>
        private static double GetFirstLineOffset(double[] lineHeights, bool fromBottom)
        {
            if (lineHeights == null || lineHeights.Length == 0) return 0;

            if (fromBottom)
            {
                double aux = 0;
                for (int i = 1; i < lineHeights.Length; i++)
                {
                    aux += lineHeights[i];
                }
                return -aux;
            }

            return lineHeights[0];
        }

        /// <summary>
        /// Splits the text into left, centre and right sections with FillPageHeaderOrFooter. Each
        /// is measured and then drawn at its own anchor: the left and right margins or the centre.
        /// firstPosition is 0 for headers and 3 for footers; the three positions follow it.
        /// </summary>
        protected void GetContent(THeaderAndFooterKind kind, int firstPosition, TUIRectangle rect, double marginLeft, string text, int pageNumber, int totalPages, double y, bool fromBottom, double scale, double sideMargin)
        {

            string sLeftPart = string.Empty;
            string sMidPart = string.Empty;
            string sRightPart = string.Empty;

            xls.FillPageHeaderOrFooter(text, ref sLeftPart, ref sMidPart, ref sRightPart);

            double PAx = rect.Left + sideMargin - marginLeft;

            double[] lineWidths = null;
            double[] lineHeights = null;
            double[] lineAscents = null;
            // The arrays are shared by reference between the two passes of each section, so
            // measuring must come right before drawing.
            DrawHeaderFooterSection(kind, (THeaderAndFooterPos)firstPosition, pageNumber, totalPages, sLeftPart, false, 0, 0, ref lineWidths, ref lineHeights, ref lineAscents, THFlxAlignment.left, scale);
            DrawHeaderFooterSection(kind, (THeaderAndFooterPos)firstPosition, pageNumber, totalPages, sLeftPart, true, PAx, y + GetFirstLineOffset(lineHeights, fromBottom), ref lineWidths, ref lineHeights, ref lineAscents, THFlxAlignment.left, scale);
            DrawHeaderFooterSection(kind, (THeaderAndFooterPos)(firstPosition + 1), pageNumber, totalPages, sMidPart, false, 0, 0, ref lineWidths, ref lineHeights, ref lineAscents, THFlxAlignment.center, scale);
            DrawHeaderFooterSection(kind, (THeaderAndFooterPos)(firstPosition + 1), pageNumber, totalPages, sMidPart, true, (rect.Right + rect.Left) / 2 - marginLeft, y + GetFirstLineOffset(lineHeights, fromBottom), ref lineWidths, ref lineHeights, ref lineAscents, THFlxAlignment.center, scale);
            DrawHeaderFooterSection(kind, (THeaderAndFooterPos)(firstPosition + 2), pageNumber, totalPages, sRightPart, false, 0, 0, ref lineWidths, ref lineHeights, ref lineAscents, THFlxAlignment.right, scale);
            DrawHeaderFooterSection(kind, (THeaderAndFooterPos)(firstPosition + 2), pageNumber, totalPages, sRightPart, true, rect.Right - sideMargin - marginLeft, y + GetFirstLineOffset(lineHeights, fromBottom), ref lineWidths, ref lineHeights, ref lineAscents, THFlxAlignment.right, scale);
        }

        /// <summary>
        /// Draws the header and footer for this page, unless both are empty or hidden by the mask.
        /// The header baseline sits at the header margin and the footer baseline that far above the
        /// page bottom. The clip is always restored to clipRect.
        /// </summary>
        private void DrawHeadersAndFooters(TUIRectangle pageRect, int pageNumber, int totalPages, TUIRectangle clipRect, TUIRectangle headerClip)
        {
            try
            {
                THeaderAndFooter hf = xls.GetPageHeaderAndFooter();
                string header = hf.GetHeader(pageNumber);
                string footer = hf.GetFooter(pageNumber);
                THeaderAndFooterKind kind = hf.GetHeaderAndFooterKind(pageNumber);
                if (footer.Length == 0 && header.Length == 0) return;

                fRenderer.SetFinalize(headerClip);

                double mLeft = FExternalBounds.Left > 0 ? FExternalBounds.Left / 100.0 * PointsPerInch : 0;
                double mTop = FExternalBounds.Top > 0 ? FExternalBounds.Top / 100.0 * PointsPerInch : 0;

                TUIRectangle PrintRows = pageRect;
                // With AlignMargins the sections follow the cell area's width instead of the whole
                // page.
                if (hf.AlignMargins)
                {
                    PrintRows.X = clipRect.X;
                    PrintRows.Width = clipRect.Width;
                }

                double sca = hf.ScaleWithDoc ? Scale : 1;

                // Without AlignMargins the side sections are placed 54 points in from the page
                // edges.
                double mAdjustWithFit = hf.AlignMargins ? 0 : 54;

                if ((fHideObjectsMask & THidePrintObjects.Headers) == 0)
                {
                    fRenderer.MinusEq(Statement.Jabber, null);
                    GetContent(kind, 0, PrintRows, mLeft, header, pageNumber, totalPages, pageRect.Top + FInnerMargins.Header * PointsPerInch - mTop, false, sca, mAdjustWithFit);
                    fRenderer.GetNodeSeq();
                }
                if ((fHideObjectsMask & THidePrintObjects.Footers) == 0)
                {
                    fRenderer.MinusEq(Statement.ResourceXsd, null);
                    GetContent(kind, 3, PrintRows, mLeft, footer, pageNumber, totalPages, pageRect.Top + pageRect.Height - FInnerMargins.Footer * PointsPerInch - mTop, true, sca, mAdjustWithFit);
                    fRenderer.GetNodeSeq();
                }
            }
            finally
            {
                fRenderer.SetFinalize(clipRect);
            }
        }

        /// <summary>
        /// Gradients only join cells in the same table that have the same gradient, so one gradient
        /// can span the table. Other fills join when pattern, background and foreground colors
        /// match.
        /// </summary>
        private bool SameFill(int row1, int col1, int row2, int col2, TFlxFormat fmt1, TFlxFormat fmt2)
        {
            if (fmt1.FillPattern.Pattern == TFlxPatternStyle.Gradient)
            {
                TTableDefinition td = xls.GetTableAtCell(xls.ActiveSheet, row1, col1);
                return td != null && td.Range.Contains(row2, col2) && fmt1.FillPattern.Pattern == fmt2.FillPattern.Pattern && fmt1.FillPattern.Gradient.Equals(fmt2.FillPattern.Gradient);
            }

            return (fmt1.FillPattern.Pattern == fmt2.FillPattern.Pattern && fmt1.FillPattern.BgColor == fmt2.FillPattern.BgColor && fmt1.FillPattern.FgColor == fmt2.FillPattern.FgColor);
        }


        /// <summary>
        /// From col, collects a run of cells in the row with the same fill, stepping over whole
        /// merged ranges, and stops at blocks already painted. col returns one past the run, capped
        /// at lastCol + 1. A merged gradient range forms its own run.
        /// </summary>
        private void FindFillRun(LetFnExpr doneBlocks, int lastCol, int row, ref int col, out TFlxFormat format, out TXlsCellRange cellRange, out TXlsCellRange firstRange)
        {
            bool isMerged;
            cellRange = GetMergedRange(row, col, out isMerged);

            firstRange = cellRange;
            format = GetNeighborFormatAt(cellRange.Top, cellRange.Left);
            bool v = IsMergedGradient(format, cellRange);

            col = cellRange.Right + 1;

            bool e = !v;

            while ( col <= lastCol && e)
            {
                if (doneBlocks.GetXML(row, col)) break;
                cellRange = GetMergedRange(row, col, out isMerged);

                TFlxFormat f = GetNeighborFormatAt(cellRange.Top, cellRange.Left);
                IsMergedGradient(f, cellRange);

                if (SameFill(firstRange.Top, firstRange.Left, cellRange.Top, cellRange.Left, format, f))
                    col = cellRange.Right + 1;
                else
                    e = false;
            }

            if (col > lastCol + 1)
                col = lastCol + 1;
        }


        /// <summary>
        /// A merged gradient range is painted as one block so the gradient spans it.
        /// </summary>
        static bool IsMergedGradient(TFlxFormat format, TXlsCellRange range)
        {
            return (range.ColCount > 1 || range.RowCount > 1) && format.FillPattern.Pattern == TFlxPatternStyle.Gradient;
        }

        /// <summary>
        /// Grows the run found in this row downward while each next row has the same fill ending at
        /// the same column, and sums their heights. It registers the block in doneBlocks so later
        /// rows skip it. colCount is the block's width in columns.
        /// </summary>
        private void GetFillBlock(LetFnExpr doneBlocks, TXlsCellRange range, int row, int col, out TFlxFormat format, out TUISize size, out int colCount)
        {
            double height = VisitSequence(row);
            int endCol = col;
            int endRow;
            TXlsCellRange ts, org;
            FindFillRun(doneBlocks, range.Right, row, ref endCol, out format, out ts, out org);

            if (IsMergedGradient(format, org))
            {
                endCol = org.Right + 1;
                endRow = org.Bottom + 1;
                height = AddWhitespace(row, endRow);
            }
            else
            {
                for (endRow = row + 1; endRow <= range.Bottom; endRow++)
                {
                    int tCol = col;
                    TFlxFormat newfmt;
                    TXlsCellRange newTc;
                    FindFillRun(doneBlocks, endCol - 1, endRow, ref tCol, out newfmt, out ts, out newTc);
                    if (SameFill(org.Top, org.Left, newTc.Top, newTc.Left, format, newfmt) && tCol == endCol)
                    {
                        height += VisitSequence(endRow);
                        continue;
                    }
                    break;
                }
            }
            double width = ParseName(col, endCol);

            doneBlocks.GetCheckSum(row, col, endRow, endCol);
            colCount = endCol - col;
            size = new TUISize(width, height);

        }

        /// <summary>
        /// Paints fills block by block, so large areas with the same fill become single rectangles
        /// with no seams. Cells inside a block painted from an earlier row are skipped.
        /// </summary>
        private void DrawBackgrounds(TXlsCellRange range, TUIRectangle rect)
        {
            int row = range.Top;
            double yPos = rect.Top;

            LetFnExpr doneBlocks = new LetFnExpr();

            AliasedMember lastTable = null;

            while (row <= range.Bottom)
            {
                int col = range.Left;
                double xPos = 0;
                while (col <= range.Right)
                {
                    int cached_index;
                    if (doneBlocks.ReleaseReader(row, col, out cached_index))
                    {
                        TXlsCellRange ts2 = doneBlocks[cached_index];
                        xPos += ParseName(col, ts2.Right + 1);
                        col = ts2.Right + 1;
                    }
                    else
                    {
                        TFlxFormat fmt;
                        TUISize blockSize;
                        int colCount;

                        GetFillBlock(doneBlocks, range, row, col, out fmt, out blockSize, out colCount);

                        if (fmt.FillPattern.Pattern != TFlxPatternStyle.None)
                        {
                            TExcelColor fBgColor = fmt.FillPattern.BgColor;
                            TExcelColor fFgColor = fmt.FillPattern.FgColor;
                            TUIColor defaultFg = Colors.Black;
                            // For a solid pattern the missing foreground color defaults to white,
                            // for other patterns to black.
                            if (fmt.FillPattern.Pattern == TFlxPatternStyle.Solid) defaultFg = Colors.White;

                            TUIColor fgCcolor = fFgColor.ToColor(xls, defaultFg);
                            TUIColor BgColor = fBgColor.ToColor(xls, Colors.White);

                            TUIRectangle sc = GetFillRect(ref rect, yPos, xPos, ref blockSize);
                            TUIRectangle lastScr = sc;

                            // Gradient fills are stretched over the whole table they sit in, so
                            // each block shows its part of one gradient.
                            if (fmt.FillPattern.Pattern == TFlxPatternStyle.Gradient) GetTableRect(row, col, colCount, ref lastScr, ref lastTable);

                            using (TUIBrush br = RavenCommit.IsAllUpperCase(fmt.FillPattern.Pattern, fgCcolor, BgColor, fmt.FillPattern.Gradient, lastScr, xls))
                            {
                                fRenderer.ToReading(br, sc);
                            }

                        }
                        col = col + colCount;
                        xPos += blockSize.Width;
                    }
                }
                yPos += VisitSequence(row);
                row++;
                // Tells doneBlocks the sweep has moved to the next row.
                doneBlocks.ReadXmlContent(row);
            }
        }

        /// <summary>
        /// Replaces rect with the rectangle of the table containing the cell, reusing the last
        /// table found while cells stay inside it. Cells outside any table keep their own
        /// rectangle.
        /// </summary>
        private void GetTableRect(int row, int col, int colCount, ref TUIRectangle rect, ref AliasedMember lastTable)
        {
            if (lastTable != null && lastTable.StreamDeleter.Contains(row, col))
            {
                rect = lastTable.ObjectArray;
                return;
            }

            TTableDefinition td = xls.GetTableAtCell(xls.ActiveSheet, row, col);

            if (td != null)
            {
                double X = fRightToLeft ? rect.Left + ParseName(td.Range.Right + 1, col + colCount) : rect.Left + ParseName(col, td.Range.Left);

                rect = new TUIRectangle(X, rect.Top + 
                    AddWhitespace(row, td.Range.Top), 
                    ParseName(td.Range.Left, td.Range.Right + 1), 
                    AddWhitespace(td.Range.Top, td.Range.Bottom + 1));
                lastTable = new AliasedMember(td.Range, rect);
            }
        }

        /// <summary>
        /// Right-to-left sheets measure x back from rect.Right.
        /// </summary>
        private TUIRectangle GetFillRect(ref TUIRectangle rect, double y, double x, ref TUISize size)
        {
            if (fRightToLeft)
                return new TUIRectangle(rect.Right - x - size.Width, y, size.Width, size.Height);

            return new TUIRectangle(rect.Left + x, y, size.Width, size.Height);
        }

        /// <summary>
        /// Adds a link area for each hyperlink overlapping the page, clipped to it. Links to the
        /// current workbook are skipped, and backslashes in the text become forward slashes.
        /// </summary>
        private void DrawHyperlinks(TXlsCellRange range, TUIRectangle rect)
        {
            if ((fHideObjectsMask & THidePrintObjects.Hyperlynks) != 0) return;

            xls.LoopHyperLinks(range, false, (link, linkRange) =>
           {
               int u = Math.Max(linkRange.Left, range.Left);
               int q = Math.Min(linkRange.Right, range.Right);
               int i = Math.Max(linkRange.Top, range.Top);
               int j = Math.Min(linkRange.Bottom, range.Bottom);

               if (u <= q && i <= j && link.LinkType != THyperLinkType.CurrentWorkbook )
               {
                   fRenderer.TryAddRule(rect.Left + ParseName(range.Left, u), rect.Top + AddWhitespace(range.Top, i), ParseName(u, q + 1), AddWhitespace(i, j + 1), link.Text.Replace('\\', '/'), link.Hint);
               }
           });
        }

        /// <summary>
        /// Adds a comment area for each comment in the page, covering the comment cell's merged
        /// range clipped to the page.
        /// </summary>
        private void DrawComments(TXlsCellRange range, TUIRectangle rect)
        {
            if ((fHideObjectsMask & THidePrintObjects.Comments) != 0) return;
            int j = Math.Min(range.Bottom, xls.CommentRowCount());
            for (int i = range.Top; i <= j; i++)
            {
                for (int z = 1; z <= xls.CommentCountRow(i); z++)
                {
                    TRichString c = xls.GetCommentRow(i, z);
                    int commentCol = xls.GetCommentRowCol(i, z);
                    if (commentCol < range.Left || commentCol > range.Right) continue;

                    TXlsCellRange merge = xls.CellMergedBounds(i, commentCol);
                    int l = Math.Max(merge.Left, range.Left);
                    int q = Math.Min(merge.Right, range.Right);
                    int t = Math.Max(merge.Top, range.Top);
                    int b = Math.Min(merge.Bottom, range.Bottom);

                    if (l <= q && t <= b)
                    {
                        fRenderer.OperatorPlus(rect.Left + ParseName(range.Left, l), rect.Top + AddWhitespace(range.Top, t), ParseName(l, q + 1), AddWhitespace(t, b + 1), c.ToString(CultureInfo.CurrentCulture));
                    }
                }
            }
        }


        /// <summary>
        /// Draws a block of cells into a bitmap at the given resolution, with no headings, titles
        /// or page layout. It uses the engine's current Scale.
        /// </summary>
        private TUIImage RenderImage(ExcelFile workbook, int row1, int col1, int row2,
            int col2, bool drawBackground, double resolution, TUISmoothingMode smoothing,
            TUIInterpolationMode interpolation, bool antiAliasText, bool transparent, bool drawBorders, ModuleReader section)
        {
            SelectionPath = workbook;
            TXlsCellRange bounds = new TXlsCellRange(row1, col1, row2, col2);
            InitRange(bounds, 0, 1);
            CanInlineInto(bounds, 0);
            fGridLines = workbook.PrintGridLines;
            fRightToLeft = xls.SheetIsRightToLeft;
            fShowFormulas = workbook.ShowFormulaText;
            fGridLinesColor = workbook.GridLinesColor.ToColor(xls, Colors.LightGray);

            TUIRectangle rect = new TUIRectangle(0, 0, ParseName(col1, col2 + 1), AddWhitespace(row1, row2 + 1));
            // Pixel size from points. Example: 144 points at 96 pixels per inch gives 192 pixels.
            int pixelWidth = (int)Math.Round(rect.Width * resolution / PointsPerInch);
            int pixelHeight = (int)Math.Round(rect.Height * resolution / PointsPerInch);
            TUIColor bkgnd = drawBackground && !transparent ? Colors.White : TUIColor.Empty;

            using (AssemblyToken imageRenderer = AssemblyToken.TestOneDouble(resolution, smoothing, antiAliasText, interpolation, bkgnd, pixelWidth, pixelHeight))
            {
                fRenderer = imageRenderer.Containing();
                fRenderer.BindConvert();
                try
                {
                    // One extra point each way so the right and bottom edges fit in the image.
                    TUIRectangle r = new TUIRectangle(0, 0, rect.Width + 1, rect.Height + 1);
                    FormatCache.TestBeginArray(bounds);
                    try
                    {
                        TUIRectangle cellRect = new TUIRectangle(0, 0, 0, 0);

                        if (drawBackground)
                        {
                            // Fills are drawn without smoothing, so adjacent blocks do not show
                            // seams; the caller's smoothing returns afterwards.
                            imageRenderer.FixedToken = TUISmoothingMode.None;
                            try
                            {
                                DrawBackgrounds(bounds, r);
                            }
                            finally
                            {
                                imageRenderer.FixedToken = smoothing;
                            }
                        }

                        StringsFixture spilled = new StringsFixture();
                        for (int row = row1; row <= row2; row++)
                        {
                            // Zero-height rows are skipped entirely; cellRect's Y only moves for
                            // drawn rows.
                            if (xls.GetRowHeight(row, true) == 0) continue;
                            cellRect.Height = VisitSequence(row);

                            for (int col = col1; col <= col2; col++)
                            {
                                cellRect.Width = ListOfT(col);
                                if (!IsEmptyCell(row, col))
                                {
                                    DrawCell(col, row, col, row, cellRect, rect, spilled, true, false, AEventAccessor.HasRepeat, section);
                                }
                                cellRect.X += cellRect.Width;
                            }

                            cellRect.X = 0;
                            cellRect.Y += cellRect.Height;
                        }

                        // drawBorders also draws the objects in the block.
                        if (drawBorders)
                        {
                            double bottomSize, topSize;
                            OnNavigatedTo(bounds, rect, spilled, out bottomSize, out topSize, false);
                            OrderBy tp = new OrderBy(xls, fRenderer, rpl, Scale, THidePrintObjects.None, PositionMode, this);
                            DrawObjects(bounds, rect, tp);
                        }
                    }
                    finally
                    {
                        FormatCache.TimeEncode();
                    }
                }
                finally
                {
                    fRenderer.Shorthand();
                }

                return imageRenderer.SerializeList();
            }
            
        }

        #region Public
        /// <summary>
        /// Creates a one-off engine at the given scale, sets up its font cache and renders the
        /// block to an image.
        /// </summary>
        public static TUIImage TryMoveNext(ExcelFile workbook, int row1, int col1, int row2, int col2, bool drawBackground, double resolution, TUISmoothingMode smoothing, TUIInterpolationMode interpolation, bool antiAliasText, double scale, bool transparent, bool drawBorders)
        {
            TextEngine r = new TextEngine();
            r.Scale = scale;

            r.PrecedenceTest();
            try
            {
                return r.RenderImage(workbook, row1, col1, row2, col2, drawBackground, resolution, 
                    smoothing, interpolation, antiAliasText, transparent, drawBorders, ModuleReader.FirstName);
            }
            finally
            {
                r.TestDelete();
            }
        }

        /// <summary>
        /// Returns the printed size in points of the cell block at the print zoom CalcScale
        /// computes, optionally adding the left/right and top/bottom print margins.
        /// </summary>
        public static TUIRectangle FromDirectory(ExcelFile workbook, int row1, int col1, int row2, int col2, bool includeMargins)
        {
            TextEngine r = new TextEngine();
            using (SystemStart f = new SystemStart())
            {
                r.AcquireChunk(f.InstanceEvents);

                r.SelectionPath = workbook;
                r.PrecedenceTest();
                try
                {
                    TXlsCellRange cr = new TXlsCellRange(row1, col1, row2, col2);
                    // Out-of-range coordinates in the request give the print area or used area, as
                    // ReadMinKey decides.
                    TXlsCellRange FileChunk = r.ReadMinKey(cr)[0];

                    r.InitRange(FileChunk, 0, 1);
                    r.CanInlineInto(FileChunk, 0);
                    OrderStatusDto titles = r.GetPrintTitles(FileChunk);

                    // Page bounds come from the paper size, and the same rectangle serves as the
                    // printable bounds.
                    TUIRectangle pageBounds = PostUser(workbook);
                    r.FExternalBounds = pageBounds;
                    TUIRectangle printArea = r.GetPrintArea(pageBounds);

                    r.CalcScale(FileChunk, pageBounds, printArea, titles);

                    double w = 0;
                    double h = 0;
                    if (includeMargins)
                    {
                        TXlsMargins m = workbook.GetPrintMargins();
                        w = (m.Left + m.Right) * PointsPerInch;
                        h = (m.Top + m.Bottom) * PointsPerInch;
                    }
                        return new TUIRectangle(0, 0, w + r.ParseName(FileChunk.Left, FileChunk.Right + 1), h + r.AddWhitespace(FileChunk.Top, FileChunk.Bottom + 1));
                }
                finally
                {
                    r.TestDelete();
                }
            }
        }

        /// <summary>
        /// Inserts keep-together page breaks for every print range. The first pass finds the
        /// smallest print zoom among the ranges; the second passes that zoom to PopulateList for
        /// each range, so breaks match how the sheet prints.
        /// </summary>
        internal static void SetWeights(ExcelFile workbook, int keepPercent, TUIRectangle pageBounds, TUIRectangle printableBounds, int pagePercent)
        {
            TextEngine r = new TextEngine();
            using (SystemStart f = new SystemStart())
            {
                r.AcquireChunk(f.InstanceEvents);

                r.SelectionPath = workbook;
                r.PrecedenceTest();
                try
                {
                    TXlsCellRange[] cr = r.ReadMinKey(new TXlsCellRange(-1, -1, -1, -1));
                    // Missing bounds default to the paper size, and missing printable bounds to
                    // the whole page.
                    if (pageBounds.Width <= 0 || pageBounds.Height <= 0) pageBounds = TextEngine.PostUser(workbook);
                    if (printableBounds.Width <= 0 || printableBounds.Height <= 0) printableBounds = pageBounds;

                    int len = 0;
                    double maxScale = -1;

                    foreach (TXlsCellRange TheRange in cr)
                    {
                        OrderStatusDto titles = r.GetPrintTitles(TheRange);

                        r.FExternalBounds = printableBounds;
                        r.InitRange(TheRange, len, cr.Length);
                        r.CanInlineInto(TheRange, len);

                        TUIRectangle printArea = r.GetPrintArea(pageBounds);

                        r.ResetHeadingCache();
                        r.CalcScale(TheRange, pageBounds, printArea, titles);
                        if (maxScale < 0 || r.Scale < maxScale) maxScale = r.Scale;
                        len++;
                    }

                    // No ranges means no scale was found, which throws ErrInternal.
                    if (maxScale < 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
                    
                    len = 0;
                    foreach (TXlsCellRange TheRange in cr)
                    {
                        r.PopulateList(keepPercent, pageBounds, printableBounds, pagePercent, TheRange, len, cr.Length, maxScale);
                        len++;
                    }
                }
                finally
                {
                    r.TestDelete();
                }
            }
        }

        /// <summary>
        /// Paper size as a rectangle at the origin, with width and height swapped for landscape.
        /// </summary>
        internal static TUIRectangle PostUser(ExcelFile workbook)
        {
            TPaperDimensions PaperSize = workbook.PrintPaperDimensions;

            if (workbook.PrintLandscape)
            {
                double aux = PaperSize.Width;
                PaperSize.Width = PaperSize.Height;
                PaperSize.Height = aux;
            }
            return new TUIRectangle(0, 0, PaperSize.Width, PaperSize.Height);
        }
        #endregion
        /// <summary>
        /// Shallow copy: reference-type fields such as the caches, arrays, font cache and renderer
        /// are shared with the original.
        /// </summary>
        internal TextEngine GetPointInLine()
        {
            return (TextEngine)MemberwiseClone();
        }
    }
    
}
