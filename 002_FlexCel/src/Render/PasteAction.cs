/*
 * Measures a worksheet for rendering: it finds the last printed row and column, converts column
 * widths, row heights, drawing anchors and heading sizes into drawing units, and works out which
 * range each merged or center-across cell covers. Sizes read from the workbook are divided by
 * widthUnitScale or heightUnitScale and multiplied by xScale; in right-to-left mode, x positions
 * are measured back from bounds.Right. The merged-cell maps in mergedCells are filled by
 * CalcMergedCells and read through currentMergedIndex by IsMerged and GetMergedCell. IsUsedFormat
 * reads the usedFormat table, so InitUsedFormat must run before FindLastUsedCol or ContainsCell.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Render
{
    internal partial class PasteAction : PinnedType
    {

        /// <summary>
        /// Workbook that every measurement reads; the Workbook property reads and writes this same
        /// field.
        /// </summary>
        [Borrower]
        protected ExcelFile xls;
        protected bool skipFormulaResults;
        /// <summary>
        /// Divisor that turns a raw workbook column width into points before xScale is applied; see
        /// CurrentColWidth.
        /// </summary>
        protected double widthUnitScale;
        /// <summary>
        /// Divisor that turns a raw workbook row height into points before xScale is applied; see
        /// RowHeight.
        /// </summary>
        protected double heightUnitScale;
        /// <summary>
        /// Below 0.9, CanOverflowRight and CanOverflowLeft refuse any spill; fixed heading widths
        /// are also multiplied by it.
        /// </summary>
        protected double widthRatio;
        protected THidePrintObjects hidePrintObjects;
        protected bool center;
        protected IFlxGraphics g;
        /// <summary>
        /// Multiplier applied to every converted size; the constructor sets it to 1 and CalcLastCol
        /// forces it to 1 while measuring.
        /// </summary>
        protected double xScale;
        protected TUIRectangle printAreaPosition;
        protected bool allColumns;
        protected bool allRows;

        [Borrower]
        protected Provenance provenance;


        /// <summary>
        /// One flag per format index, true when that format has a fill pattern or any border; built
        /// by InitUsedFormat.
        /// </summary>
        private bool[] usedFormat;

        [Borrower]
        protected StageEntry formatCache;

        protected TUIColor gridColor;
        protected bool rightToLeft;

        /// <summary>
        /// Selects which map in mergedCells IsMerged and GetMergedCell consult.
        /// </summary>
        private int currentMergedIndex;
        /// <summary>
        /// First column held in cachedColWidths; entry i holds the raw width of column
        /// cachedFirstCol + i.
        /// </summary>
        private int cachedFirstCol;
        private int[] cachedColWidths;

        /// <summary>
        /// Each map sends a packed (row, col) key to the whole merged range covering that cell;
        /// CalcMergedCells fills one slot at a time.
        /// </summary>
        [ValueBorrower]
        private MotionBlurData[] mergedCells;

        [ValueBorrower]
        private SelectionLayer[] autofitCol;

        protected TXlsMargins margins;
        internal const double PointsPerInch = 72;
        internal const double PointsPerCm = 0.72;
        internal const double PointsPerCmH = 1.44;

        bool alternateMode;
        bool reserved;
        const double textMargin = 0.18;
        /// <summary>
        /// Cached automatic heading width, valid only while headingColWidthFor equals the maxValue
        /// it was measured for.
        /// </summary>
        private double headingColWidth;
        private int headingColWidthFor;
        /// <summary>
        /// Cached automatic heading row height; 0 means it has not been measured yet.
        /// </summary>
        private double autoRowHeight;
        private readonly Dictionary<int, OwinConstants> objectCache = new Dictionary<int, OwinConstants>();
        private readonly CV_LABEL_TYPE labelBuffer = new CV_LABEL_TYPE(8);

        /// <summary>
        /// xScale starts at 1 so sizes are unscaled until it is changed, and formatCache exists
        /// before GetDrawingFormat can run.
        /// </summary>
        public PasteAction()
        {
            xScale = 1;
            formatCache = new StageEntry();
        }

        /// <summary>
        /// Chains to the parameterless constructor so its defaults are in place before the
        /// properties are set.
        /// </summary>
        public PasteAction(ExcelFile aXls, THidePrintObjects aHidePrintObjects, bool aCenter, bool aReserved) : this()
        {
            Workbook = aXls;
            HidePrintObjects = aHidePrintObjects;
            Center = aCenter;
            Reserved = aReserved;
        }

        public ExcelFile Workbook
        {
            get { return xls; }
            set { xls = value; }
        }

        /// <summary>
        /// Recomputed on every read by scanning rows, merged ranges and objects; nothing is cached.
        /// </summary>
        public int LastRow
        {
            get { return CalcLastRow(); }
        }

        public int LastCol
        {
            get { return CalcLastCol(); }
        }

        public void SetGraphics(IFlxGraphics aGraphics)
        {
            g = aGraphics;
        }

        public THidePrintObjects HidePrintObjects
        {
            get { return hidePrintObjects; }
            set { hidePrintObjects = value; }
        }

        public bool Center
        {
            get { return center; }
            set { center = value; }
        }

        public bool Reserved
        {
            get { return reserved; }
            set { reserved = value; }
        }

        public bool AlternateMode
        {
            get { return alternateMode; }
            set { alternateMode = value; }
        }

        private double ScaledPointsPerCm
        {
            get { return PointsPerCm * xScale; }
        }

        private double ScaledPointsPerCmH
        {
            get { return PointsPerCmH * xScale; }
        }

        /// <summary>
        /// Walks tokens until SimpleRuleTest reports the end, skipping tokens that match TypeLayout
        /// or are DockItemStatus. It returns at the first token that is not a SessionState or whose
        /// GetPoints6 is true. For each area, a ExecuteRedo(0)/DefineMethod(0) pair other than 0
        /// and Max_Rows is stored plus one in ChunkEdge and Microsoft; for example, 0 and 2 give 1
        /// and 3. Otherwise, a ConcatTrees(0)/ProcessConnect(0) pair other than 0 and Max_Columns
        /// is stored plus one in AliasRole and TaskContentML.
        /// </summary>
        protected static void ReadPrintTitles(ChangePassword tokens, HslColor result)
        {
            tokens.FindProperty();
            while (!tokens.SimpleRuleTest())
            {
                NotFound token = tokens.ResetImports();
                if (NotFound.NancyEngine(token.IsNotId) == OAuthProvider.TypeLayout || token is DockItemStatus) continue;

                SessionState area = token as SessionState;
                if (area == null || area.GetPoints6()) return;

                if (area.ExecuteRedo(0) != 0 || area.DefineMethod(0) != FlxConsts.Max_Rows)
                {
                    result.ChunkEdge = area.ExecuteRedo(0) + 1;
                    result.Microsoft = area.DefineMethod(0) + 1;
                }
                else if (area.ConcatTrees(0) != 0 || area.ProcessConnect(0) != FlxConsts.Max_Columns)
                {
                    result.AliasRole = area.ConcatTrees(0) + 1;
                    result.TaskContentML = area.ProcessConnect(0) + 1;
                }
            }
        }

        /// <summary>
        /// Returns the same default HslColor when there is no workbook, when the sheet has no
        /// Print_Titles name, and as the starting value before the tokens are read.
        /// </summary>
        private HslColor GetPrintTitles(TXlsCellRange range)
        {
            if (xls == null) return new HslColor(2, 1, 2, 1);
            bool oldIgnoreFormulaText = xls.IgnoreFormulaText;
            // IgnoreFormulaText is switched on only for the lookup, and the finally block restores
            // the old value even if reading the name throws.
            try
            {
                Workbook.IgnoreFormulaText = true;
                TXlsNamedRange printTitles = xls.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, xls.ActiveSheet);
                if (printTitles == null) return new HslColor(2, 1, 2, 1);

                ChangePassword tokens = printTitles.Static(Workbook, 1);
                HslColor result = new HslColor(2, 1, 2, 1);
                ReadPrintTitles(tokens, result);
                return result;
            }
            finally
            {
                xls.IgnoreFormulaText = oldIgnoreFormulaText;
            }
        }

        /// <summary>
        /// Resolves the color against this workbook; Colors.Black is the default handed to ToColor.
        /// </summary>
        private TUIColor ToUIColor(TExcelColor color)
        {
            return color.ToColor(Workbook, Colors.Black);
        }

        private TFlxFormat GetDrawingFormat(int row, int col, bool merged, bool applyConditional, out TDrawingConditionalFormat conditionalFormat)
        {
            return formatCache.DoneAsync(xls, row, col, merged, applyConditional, out conditionalFormat);
        }

        /// <summary>
        /// Always asks for conditional formats to be applied and discards the conditional-format
        /// detail.
        /// </summary>
        private TFlxFormat GetFormatForCell(int row, int col, bool merged)
        {
            TDrawingConditionalFormat conditionalFormat;
            return GetDrawingFormat(row, col, merged, true, out conditionalFormat);
        }

        /// <summary>
        /// Reads through GetCellToWrite, so cells covered by a merge (other than the top-left) do
        /// not count as text. A formula counts as text only when formula results are not skipped
        /// and its cached result is a string.
        /// </summary>
        private bool IsTextCell(int row, int col)
        {
            object value = GetCellToWrite(row, col);
            TCellType cellType = TExcelTypes.ObjectToCellType(value);
            switch (cellType)
            {
                case TCellType.String:
                case TCellType.Unknown:
                    return true;

                case TCellType.Formula:
                    TFormula formula = value as TFormula;
                    if (formula == null) return false;
                    if (skipFormulaResults) return false;
                    return TExcelTypes.ObjectToCellType(formula.Result) == TCellType.String;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Text may spill into the next column only when widthRatio is at least 0.9, TupleSelect
        /// returns false for right alignment (left in right-to-left mode), the cell holds text, and
        /// neither it nor its right neighbour is merged.
        /// </summary>
        private bool CanOverflowRight(int row, int col)
        {
            if (widthRatio < 0.9) return false;
            THFlxAlignment alignment = rightToLeft ? THFlxAlignment.left : THFlxAlignment.right;
            if (Workbook.TupleSelect(row, col, alignment)) return false;
            if (!IsTextCell(row, col)) return false;
            if (IsMerged(row, col)) return false;
            if (IsMerged(row, col + 1)) return false;
            return true;
        }

        /// <summary>
        /// Mirror of CanOverflowRight: it checks the opposite alignment and the left neighbour,
        /// column - 1.
        /// </summary>
        private bool CanOverflowLeft(int row, int col)
        {
            if (widthRatio < 0.9) return false;
            THFlxAlignment alignment = rightToLeft ? THFlxAlignment.right : THFlxAlignment.left;
            if (Workbook.TupleSelect(row, col, alignment)) return false;
            if (!IsTextCell(row, col)) return false;
            if (IsMerged(row, col)) return false;
            if (IsMerged(row, col - 1)) return false;
            return true;
        }

        /// <summary>
        /// Must run before IsUsedFormat is called, because it sizes the table to the workbook's
        /// current format count.
        /// </summary>
        private void InitUsedFormat()
        {
            usedFormat = new bool[xls.FormatCount];
            for (int i = usedFormat.Length - 1; i >= 0; i--)
            {
                TFlxFormat fmt = xls.GetFormat(i);
                usedFormat[i] = NonTrivialFormat(fmt);
            }
        }

        /// <summary>
        /// Only fills and borders, including the diagonal, make a format count; a font or number
        /// format alone does not, so a blank cell that is only bold does not extend the printed
        /// area.
        /// </summary>
        private static bool NonTrivialFormat(TFlxFormat fmt)
        {
            return fmt.FillPattern.Pattern != TFlxPatternStyle.None
                || fmt.Borders.Top.Style != TFlxBorderStyle.None
                || fmt.Borders.Left.Style != TFlxBorderStyle.None
                || fmt.Borders.Right.Style != TFlxBorderStyle.None
                || fmt.Borders.Bottom.Style != TFlxBorderStyle.None
                || fmt.Borders.DiagonalStyle != TFlxDiagonalBorder.None;
        }

        private bool IsUsedFormat(int fmt)
        {
            // Indexes outside the table count as unused, including the -1 left in f when a cell
            // reports no format.
            if (fmt < 0 || fmt >= usedFormat.Length) return false;
            return usedFormat[fmt];
        }

        /// <summary>
        /// Grows lastRow and lastCol to the bottom and right of every merged range. A range that
        /// reaches past the last sheet column or row is counted only if it starts in the second
        /// half of the sheet. For example, a merge running from column 3 to the sheet edge leaves
        /// lastCol alone, while one starting beyond the midpoint moves lastCol to its right edge.
        /// </summary>
        private void ExtendWithMergedCells(ref int lastRow, ref int lastCol)
        {
            TCellMergedState state = TCellMergedState.Init();
            while (true)
            {
                TXlsCellRange merged = xls.CellMergedNext(ref state);
                if (merged == null) break;

                if (lastCol < merged.Right)
                {
                    //Ranges spanning to the last column only count if they start in the second half.
                    if (merged.Right < FlxConsts.Max_Columns + 1 || merged.Left > (FlxConsts.Max_Columns + 1) / 2) lastCol = merged.Right;
                }

                if (lastRow < merged.Bottom)
                {
                    if (merged.Bottom >= FlxConsts.Max_Rows + 1 && merged.Top <= (FlxConsts.Max_Rows + 1) / 2) continue;
                    lastRow = merged.Bottom;
                }
            }
        }

        /// <summary>
        /// Scans rows from bottom to top, skipping zero-height rows, and scans each row's stored
        /// cells from right to left. The first cell with a value or a used format in a visible
        /// column beyond the current result sets the result and ends that row. If the rightmost
        /// such cell is in a hidden column, the scan keeps moving left. Returns 0 when nothing
        /// qualifies.
        /// </summary>
        private int FindLastUsedCol()
        {
            int result = 0;
            for (int r = xls.RowCount; r > 0; r--)
            {
                if (xls.GetRowHeight(r, true) == 0) continue;
                for (int c = xls.ColCountInRow(r); c > 0; c--)
                {
                    int f = -1;
                    if (xls.GetCellValueIndexed(r, c, ref f) != null || IsUsedFormat(f))
                    {
                        int c1 = xls.ColFromIndex(r, c);
                        if (!xls.GetColHidden(c1) && c1 > result)
                        {
                            result = c1;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A shape with its own anchor contributes only that anchor; otherwise its children
        /// (counted from 1) are searched recursively, so a group yields the anchors of its anchored
        /// descendants.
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
        /// A chart sheet always reports 1. Otherwise the last column starts at the last used
        /// column, extended by merged ranges. Each visible non-empty row then has its last cell
        /// passed to MergeTo2; while that cell's text is recorded in spannedCells, lastCol moves
        /// right, capped by the last column with nonzero width. Printable, visible objects can push
        /// it further through their anchors.
        /// </summary>
        private int CalcLastCol()
        {
            if (xls.SheetType == TSheetType.Chart) return 1;
            g.CreateSFormat();
            try
            {
                double oldScale = xScale;
                try
                {
                    // Measurement is done at scale 1; the outer finally restores the caller's
                    // xScale.
                    xScale = 1;
                    ToGdkColor(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);
                    // Last column with nonzero width; spilling text is never allowed to extend
                    // lastCol past it.
                    int lastUsedCol = FindLastCol();
                    TUIRectangle clipBounds = g.ClipBounds;

                    InitUsedFormat();
                    int lastCol = FindLastUsedCol();
                    int lastRow = FlxConsts.Max_Rows;
                    // lastRow starts at Max_Rows, so only lastCol can change here; the row result
                    // is discarded.
                    ExtendWithMergedCells(ref lastRow, ref lastCol);
                    // Merged cells are mapped one column past lastCol, so the neighbour that spill
                    // checks look at is included.
                    CalcMergedCells(new TXlsCellRange(1, 1, xls.RowCount, lastCol + 1), 0);

                    if (lastCol > 0)
                    {
                        // x1 is the left edge of lastCol, the sum of the widths of columns 1 to
                        // lastCol - 1.
                        double x1 = 0;
                        for (int c = 1; c < lastCol; c++)
                        {
                            x1 += CurrentColWidth(c);
                        }
                        double x2 = x1 + CurrentColWidth(lastCol);

                        double y1 = 0;
                        double y2 = 0;
                        int rc = xls.RowCount;
                        if (rc > 0)
                        {
                            // y1 and y2 bound the current row; heights are only divided by
                            // heightUnitScale, since xScale is forced to 1 here.
                            y2 = y1 + xls.GetRowHeight(1, true) / heightUnitScale;

                            TcpStats spannedCells = new TcpStats();
                            bool cellPrinted = false;

                            for (int r = 1; r <= rc; r++)
                            {
                                // Empty or hidden rows only move the row band down.
                                if (xls.IsEmptyRow(r) || xls.GetRowHeight(r, true) == 0)
                                {
                                    y1 = y2;
                                    if (r < rc) y2 += xls.GetRowHeight(r + 1, true) / heightUnitScale;
                                    continue;
                                }
                                // Repeats for the same row whenever lastCol grew, so the newly
                                // added column is tested for spill as well.
                                do
                                {
                                    TUIRectangle cellBounds = TUIRectangle.FromLTRB(x1, y1, x2, y2);

                                    MergeTo2(lastCol, r, lastCol, r, cellBounds, clipBounds, spannedCells, false, false, SortBy.Adapters, EraserTool.InvalidMd5);

                                    cellPrinted = true;
                                    if (lastCol < lastUsedCol && spannedCells.ContainsKey(EqualityUtil.FormatInteger(r, lastCol)))
                                    {
                                        double w = 0;
                                        // Each spilled column is added in turn; x1 moves to the
                                        // left edge of the last added column so the next pass
                                        // measures only that column.
                                        while (lastCol < lastUsedCol && spannedCells.ContainsKey(EqualityUtil.FormatInteger(r, lastCol)))
                                        {
                                            lastCol++;
                                            x1 = x2 + w;
                                            w += CurrentColWidth(lastCol);
                                        }
                                        // Example: old x2 = 100 and two added columns 10 and 20
                                        // wide give x1 = 110 and x2 = 130, the bounds of the
                                        // newest column.
                                        x2 += w;
                                        cellPrinted = false;
                                    }
                                }
                                while (!cellPrinted);

                                y1 = y2;
                                if (r < rc) y2 += xls.GetRowHeight(r + 1, true) / heightUnitScale;
                            }
                        }

                    }

                    int objectCount = xls.ObjectCount;
                    for (int i = 1; i <= objectCount; i++)
                    {
                        TShapeProperties sp = xls.GetObjectProperties(i, false);
                        // Skips objects that are not printable or not visible, and comments unless
                        // comments are printed as displayed; && binds tighter than ||, so the
                        // comment test is one combined clause.
                        if (!sp.IsPrintable || !sp.Visible || sp.ObjectType == TObjectType.Comment && xls.PrintComments != TPrintComments.AsDisplayed) continue;
                        List<TClientAnchor> clientAnchors = new List<TClientAnchor>();
                        CollectAnchors(clientAnchors, sp);

                        foreach (TClientAnchor ca in clientAnchors)
                        {
                            if (ca != null && ca.Col2 > lastCol) lastCol = ca.Col2;
                        }
                    }

                    return lastCol;
                }
                finally
                {
                    xScale = oldScale;
                }
            }
            finally
            {
                // Paired with CreateSFormat at the top of the method and runs even when measuring
                // throws.
                g.DestroySFormat();
            }

        }

        /// <summary>
        /// Counts down from Max_Columns + 1 to the first column whose width is nonzero; returns 0
        /// when every column is hidden.
        /// </summary>
        private int FindLastCol()
        {
            int result = FlxConsts.Max_Columns + 1;
            while (result > 0 && CurrentColWidth(result) == 0) result--;
            return result;
        }

        /// <summary>
        /// A zero-height row never counts. A row format with a fill or border counts even without
        /// any cells; otherwise the row needs a cell with a value or a used format in a visible
        /// column.
        /// </summary>
        private bool ContainsCell(int row)
        {
            if (xls.GetRowHeight(row, true) == 0) return false;

            if (IsUsedFormat(xls.GetRowFormat(row))) return true;
            for (int c = xls.ColCountInRow(row); c > 0; c--)
            {
                int f = -1;
                if (xls.GetCellValueIndexed(row, c, ref f) != null || IsUsedFormat(f))
                {
                    int c1 = xls.ColFromIndex(row, c);
                    if (!xls.GetColHidden(c1)) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A chart sheet reports 1. Otherwise it calls InitUsedFormat first, because ContainsCell
        /// depends on it, then moves up from RowCount to the last row that ContainsCell. Merged
        /// ranges and printable object anchors (Row2) can then push the result further down.
        /// </summary>
        private int CalcLastRow()
        {
            if (xls.SheetType == TSheetType.Chart) return 1;

            int lastRow = xls.RowCount;
            InitUsedFormat();
            while (lastRow > 0 && !ContainsCell(lastRow)) lastRow--;

            int lastCol = FlxConsts.Max_Columns;
            // lastCol starts at Max_Columns, so only lastRow can change; the column result is
            // discarded.
            ExtendWithMergedCells(ref lastRow, ref lastCol);

            for (int o = xls.ObjectCount, i = 1; i <= o; i++)
            {
                TShapeProperties sp = xls.GetObjectProperties(i, false);
                if (!sp.IsPrintable || !sp.Visible || sp.ObjectType == TObjectType.Comment && Workbook.PrintComments != TPrintComments.AsDisplayed) continue;
                List<TClientAnchor> clientAnchors = new List<TClientAnchor>();
                CollectAnchors(clientAnchors, sp);

                foreach (TClientAnchor ca in clientAnchors)
                {
                    if (ca == null) continue;
                    if (ca.Row2 > lastRow) lastRow = ca.Row2;
                }
            }

            return lastRow;
        }

        private object GetCellToWrite(int row, int col)
        {
            return GetMergedCellValue(row, col, true);
        }

        /// <summary>
        /// Only the top-left cell of a merged or center-across range returns a value, so that value
        /// is drawn once. A cell in a hidden column or zero-height row returns null unless it is
        /// merged; the second if is reached only when the first condition holds.
        /// </summary>
        [return: Alias("TCellValue")]
        private object GetMergedCellValue(int row, int col, bool centerAcross)
        {
            bool isMerged;
            TXlsCellRange merged = GetMergedCell(row, col, centerAcross, out isMerged);

            if (row != merged.Top || col != merged.Left) return null;
            if (xls.GetColHidden(col) || xls.GetRowHeight(row, true) == 0) if (!isMerged) return null;
            return xls.GetCellValue(row, col);
        }

        private bool CellIsEmpty(int row, int col)
        {
            return CellIsEmpty(row, col, true);
        }

        /// <summary>
        /// Coordinates outside 1 to Max + 1 report not empty, which stops the center-across walks
        /// at the sheet edges. Only null and zero-length strings or rich strings count as empty; a
        /// formula is never empty here.
        /// </summary>
        private bool CellIsEmpty(int row, int col, bool centerAcross)
        {
            if (row <= 0 || col <= 0 || row > FlxConsts.Max_Rows + 1 || col > FlxConsts.Max_Columns + 1) return false;
            object value = GetMergedCellValue(row, col, centerAcross);
            return value == null || (value is string || value is TRichString) && value.ToString().Length == 0;
        }

        private bool IsHiddenOrCenterAcross(int row, int col)
        {
            // Hidden rows or columns count as well, so a center-across span passes over them.
            if (xls.GetRowHeight(row, true) <= 0 || xls.GetColWidth(col, true) <= 0) return true;
            return Workbook.OpenBrace(row, col) == THFlxAlignment.center_across_selection;
        }

        private TXlsCellRange GetMergedCell(int row, int col, out bool isMerged)
        {
            return GetMergedCell(row, col, true, out isMerged);
        }

        /// <summary>
        /// Looks only in the current map, so cells outside the range last given to CalcMergedCells
        /// report false.
        /// </summary>
        public bool IsMerged(int row, int col)
        {
            return mergedCells[currentMergedIndex].ContainsKey(EqualityUtil.FormatInteger(row, col));
        }

        public TXlsCellRange GetMergedCell(int row, int col, bool centerAcross, out bool isMerged)
        {
            TXlsCellRange result = null;
            isMerged = false;
            // Row or column 0 returns a single-cell range that is not merged.
            if (row == 0 || col == 0) return new TXlsCellRange(row, col, row, col);

            isMerged = mergedCells[currentMergedIndex].TryGetValue(EqualityUtil.FormatInteger(row, col), out result);
            if (!isMerged) result = new TXlsCellRange(row, col, row, col);
            else result = (TXlsCellRange)result.Clone();

            // Center-across widening applies only when the cell itself uses that alignment and is
            // the range's top-left cell.
            if (centerAcross && Workbook.OpenBrace(row, col) == THFlxAlignment.center_across_selection && result.Top == row && result.Left == col)
            {
                // From an empty start cell, the walk moves left over empty center-across cells.
                // The widened left edge is kept only if the walk stopped next to a non-empty cell;
                // reaching column 1 or a cell with a different format puts Left back at firstCol.
                if (CellIsEmpty(row, result.Left, false))
                {
                    int firstCol = result.Left;
                    bool leftIsEmpty = CellIsEmpty(row, result.Left - 1, false);
                    while (result.Left > 1 && leftIsEmpty && GetFormatForCell(row, result.Left - 1, isMerged).HAlignment == THFlxAlignment.center_across_selection)
                    {
                        result.Left--;
                        leftIsEmpty = CellIsEmpty(row, result.Left - 1, false);
                    }
                    if (leftIsEmpty) result.Left = firstCol;
                }

                // lastCol is the column of the row's last stored cell, or 0 when the row has none,
                // in which case the right-hand walk does not run.
                int colCount = xls.ColCountInRow(row);
                int lastCol = 0;
                if (colCount > 0) lastCol = xls.ColFromIndex(row, colCount);

                // Example: Right = 1 with the last stored cell in column 3, and columns 2 and 3
                // empty and center-across: Right reaches 3, and column 4 is still checked once
                // because 3 <= 3.
                while (result.Right <= lastCol && CellIsEmpty(row, result.Right + 1, false) && IsHiddenOrCenterAcross(row, result.Right + 1))
                {
                    result.Right++;
                }
            }

            return result;
        }

        /// <summary>
        /// Uses 250 raw units unless the workbook sets a positive height. A negative height means
        /// automatic: the default font's height at 72 dpi, cached in autoRowHeight, with
        /// ErrFontInvalid thrown if it measures 0. A fixed height is converted like a row: 250 with
        /// heightUnitScale 20 and xScale 1 gives 12.5.
        /// </summary>
        protected double GetHeadingRowHeight()
        {
            double result = 250;
            if (Workbook.HeadingRowHeight > 0) result = Workbook.HeadingRowHeight;
            if (Workbook.HeadingRowHeight < 0)
            {
                if (autoRowHeight > 0) return autoRowHeight;
                TFlxFont fnt = xls.GetDefaultFontNormalStyle;
                TUIFont f = provenance.GetOrDefault(fnt, xScale);
                autoRowHeight = f.GetHeight(72);
                if (autoRowHeight == 0) FlxMessages.ThrowException(FlxErr.ErrFontInvalid, f.Name);
                return autoRowHeight;
            }
            return result / heightUnitScale * xScale;
        }

        protected double RowHeight(int row)
        {
            return xls.GetRowHeight(row, true) / heightUnitScale * xScale;
        }

        /// <summary>
        /// Signed distance from the top of row1 to the top of row2; only one loop runs. Rows 3 to 5
        /// give h3 + h4; rows 5 to 3 give -(h3 + h4).
        /// </summary>
        protected double RowsHeightForNew(int row1, int row2)
        {
            double result = 0;
            for (int r = row1; r < row2; r++)
            {
                result += xls.GetRowHeight(r, true) / heightUnitScale * xScale;
            }

            for (int r = row1 - 1; r >= row2; r--)
            {
                result -= xls.GetRowHeight(r, true) / heightUnitScale * xScale;
            }

            return result;
        }

        /// <summary>
        /// Replaces the map in the given slot, which must already exist in mergedCells. Every cell
        /// of each merge, clipped to range, is keyed to the whole unclipped merge, so a lookup
        /// returns the full range even for a clipped cell. Merges outside range produce empty
        /// loops.
        /// </summary>
        protected void CalcMergedCells(TXlsCellRange range, int index)
        {
            mergedCells[index] = new MotionBlurData();
            TCellMergedState state = TCellMergedState.Init();
            while (true)
            {
                TXlsCellRange merged = xls.CellMergedNext(ref state);
                if (merged == null) break;

                int left = Math.Max(merged.Left, range.Left);
                int right = Math.Min(merged.Right, range.Right);
                int top = Math.Max(merged.Top, range.Top);
                int bottom = Math.Min(merged.Bottom, range.Bottom);
                for (int c = left; c <= right; c++)
                {
                    for (int r = top; r <= bottom; r++)
                    {
                        mergedCells[index][EqualityUtil.FormatInteger(r, c)] = merged;
                    }
                }
            }
        }

        /// <summary>
        /// The window only grows, to the union of the old window and range, and all widths in it
        /// are read again from the workbook. Example: old first column 1 with 10 entries and range
        /// 5 to 20 give first column 1 and 20 entries.
        /// </summary>
        protected void CacheColWidths(TXlsCellRange range)
        {
            int[] oldWidths = cachedColWidths;
            int oldFirstCol = cachedFirstCol;
            if (range.Left < cachedFirstCol || range.Right > cachedFirstCol + cachedColWidths.Length)
            {
                cachedFirstCol = Math.Min(oldFirstCol, range.Left);
                int lastCol = Math.Max(range.Right, oldFirstCol + oldWidths.Length);
                cachedColWidths = new int[lastCol - cachedFirstCol + 1];

                for (int c = cachedFirstCol; c < cachedFirstCol + cachedColWidths.Length; c++)
                {
                    cachedColWidths[c - cachedFirstCol] = xls.GetColWidth(c, true);
                }
            }
        }

        /// <summary>
        /// Fills slot id with a SelectionLayer built from the bounds and range, then calls
        /// MiDarkGreen with the workbook.
        /// </summary>
        private void InitAutofit(int id, TXlsCellRange aRange, int minValue, int maxValue)
        {
            autofitCol[id] = new SelectionLayer(minValue, maxValue, aRange);
            autofitCol[id].MiDarkGreen(Workbook);
        }

        /// <summary>
        /// Uses 920 raw units unless the workbook sets a positive width. A negative width means
        /// automatic: the width of (digits in maxValue + 1) copies of the font's widest digit,
        /// cached per maxValue. For example, maxValue 1000 measures 5 copies. The automatic width
        /// skips widthUnitScale and widthRatio.
        /// </summary>
        protected double GetHeadingColWidth(int maxValue)
        {
            double result = 920;
            if (Workbook.HeadingColWidth > 0) result = Workbook.HeadingColWidth;
            if (Workbook.HeadingColWidth < 0)
            {
                TFlxFont fnt = xls.GetDefaultFontNormalStyle;
                TUIFont f = provenance.GetOrDefault(fnt, xScale);
                if (headingColWidth > 0 && headingColWidthFor == maxValue) return headingColWidth;

                headingColWidth = f.GetWidth(new string(FindBiggest(f), GetColWidthInChars(maxValue) + 1), 72, TFlxReadingOrder.LeftToRight);
                if (headingColWidth == 0) FlxMessages.ThrowException(FlxErr.ErrFontInvalid, f.Name);
                headingColWidthFor = maxValue;
                return headingColWidth;
            }
            return result / widthUnitScale * xScale * widthRatio;
        }

        /// <summary>
        /// The strict &gt; keeps the earlier digit on ties; returns '0' if every digit measures 0.
        /// </summary>
        private char FindBiggest(TUIFont f)
        {
            char result = '0';
            double maxWidth = 0;
            for (char c = '0'; c <= '9'; c++)
            {
                double wx = f.GetWidth(c.ToString(), 72, TFlxReadingOrder.LeftToRight);
                if (wx > maxWidth)
                {
                    result = c;
                    maxWidth = wx;
                }
            }
            return result;
        }

        private int GetColWidthInChars(int colWidth)
        {
            return colWidth.ToString().Length;
        }

        /// <summary>
        /// Reads the cached width inside the window and the workbook width outside it; both are
        /// converted the same way.
        /// </summary>
        protected double CurrentColWidth(int c)
        {
            if (c < cachedFirstCol || c - cachedFirstCol >= cachedColWidths.Length) return xls.GetColWidth(c, true) / widthUnitScale * xScale;
            return cachedColWidths[c - cachedFirstCol] / widthUnitScale * xScale;
        }

        /// <summary>
        /// Signed horizontal distance from the left edge of column c to the left edge of col2,
        /// computed like RowsHeightForNew.
        /// </summary>
        protected double FindWidth(int c, int col2)
        {
            double x1 = 0;
            for (int cc = c; cc < col2; cc++)
            {
                x1 += CurrentColWidth(cc);
            }
            for (int cc = c - 1; cc >= col2; cc--)
            {
                x1 -= CurrentColWidth(cc);
            }

            return x1;
        }

        /// <summary>
        /// dx and dy are offsets from the bounds' top-left corner; in right-to-left mode the cell's
        /// right edge sits dx in from bounds.Right.
        /// </summary>
        TUIRectangle CellRect(int r, int col, double dy, double dx, ref TUIRectangle bounds, ref TXlsCellRange range)
        {
            if (rightToLeft)
            {
                double x = CurrentColWidth(col);
                return new TUIRectangle(bounds.Right - dx - x, bounds.Top + dy, x, RowHeight(r));
            }
            else return new TUIRectangle(bounds.Left + dx, bounds.Top + dy, CurrentColWidth(col), RowHeight(r));

        }

        /// <summary>
        /// Dx offsets are in 1/1024 of the anchor column's width and Dy offsets in 1/255 of the
        /// row's height, measured from range.Left and range.Top. Example: Dx1 = 512 on a 40-point
        /// column adds 20. In right-to-left mode Col2 gives the left edge and Col1 the right, so
        /// left stays below right.
        /// </summary>
        public TUIRectangle AnchorRect(TXlsCellRange range, TUIRectangle bounds, TClientAnchor anch)
        {
            TUIRectangle x;
            if (rightToLeft)
            {
                x = TUIRectangle.FromLTRB(bounds.Right - (FindWidth(range.Left, anch.Col2) + anch.Dx2 * CurrentColWidth(anch.Col2) / 1024),
                    bounds.Top + RowsHeightForNew(range.Top, anch.Row1) + anch.Dy1 * RowHeight(anch.Row1) / 255,
                    bounds.Right - (FindWidth(range.Left, anch.Col1) + anch.Dx1 * CurrentColWidth(anch.Col1) / 1024),
                    bounds.Top + RowsHeightForNew(range.Top, anch.Row2) + anch.Dy2 * RowHeight(anch.Row2) / 255);
            }
            else x = TUIRectangle.FromLTRB(bounds.Left + FindWidth(range.Left, anch.Col1) + anch.Dx1 * CurrentColWidth(anch.Col1) / 1024,
                bounds.Top + RowsHeightForNew(range.Top, anch.Row1) + anch.Dy1 * RowHeight(anch.Row1) / 255,
                bounds.Left + FindWidth(range.Left, anch.Col2) + anch.Dx2 * CurrentColWidth(anch.Col2) / 1024,
                bounds.Top + RowsHeightForNew(range.Top, anch.Row2) + anch.Dy2 * RowHeight(anch.Row2) / 255);

            return x;
        }


        /// <summary>
        /// Returns the right edge of column c (the left edge of c + 1) and the top of row r,
        /// mirrored from bounds.Right in right-to-left mode; the result is never null.
        /// </summary>
        public TPointF? FindCellPosition(TXlsCellRange range, TUIRectangle bounds, int r, int c)
        {
            if (rightToLeft)
            {
                return new TPointF(bounds.Right - FindWidth(range.Left, c + 1),
                    bounds.Top + RowsHeightForNew(range.Top, r));
            }
            else return new TPointF(bounds.Left + FindWidth(range.Left, c + 1),
                bounds.Top + RowsHeightForNew(range.Top, r));
        }

        /// <summary>
        /// 255 only sets vertical and returns 0. Angles 0 to 90 return the angle, 91 to 180 return
        /// 90 minus it, and anything else returns 0. forWidth flips the sign except at 90 and 180.
        /// Examples: 135 gives -45, and 45 when forWidth is set; 30 with forWidth gives -30.
        /// </summary>
        static internal double FindRotatedHeight(int rotation, out bool vertical, bool forWidth)
        {
            vertical = rotation == 255;
            double nom = forWidth && rotation != 90 && rotation != 180 ? -1 : 1;
            if (rotation < 0) return 0;
            if (rotation <= 90) return nom * rotation;
            if (rotation <= 90 + 90) return nom * (90 - rotation);
            return 0;
        }

        /// <summary>
        /// In R1C1 mode the heading is the column number in the current culture; otherwise it is
        /// TCellAddress.EncodeColumn's text.
        /// </summary>
        private TRichString GetColumnHeading(int column)
        {
            return new TRichString(Workbook.OptionsR1C1 ? column.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(column), PersonalInfo.ToHttpCall<TRTFRun>(), xls);
        }

    }
}
