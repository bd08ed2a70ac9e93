/*
 * Lays out a worksheet for printing. It measures columns and rows in zoomed drawing units, finds
 * the used range, the print titles and the merged ranges, chooses a zoom when printing to fit,
 * finds page breaks, and lays out and draws single cells, including text that overflows into empty
 * neighbours. Fields carry the shared state. SendingLock is the workbook, Html4Colors the zoom,
 * ParamDef, NewBodyPos and Produced are the metrics set by TestHex, MemberRole holds the per-range
 * merged maps built by GetRoDataRVA, and Access with HresizeCursor caches column widths. Callers
 * run TestHex, then GetRoDataRVA, then CreateItems and ApplyMisfire, and only then zoom, paging or
 * cell rendering. The static entry points build a temporary instance and pair SelectTemplate with
 * EnterRunning in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal partial class RecordedEvent: StreamConsumer
	{
        /// <summary>
        /// Multiplier applied to margins and to page rectangles divided by 100 in OnPostScavenge
        /// and ApplyMisfire. It is also the base of the cell margin in ExistingEvent.
        /// </summary>
        internal const double Salt1 = 72d;
        /// <summary>
        /// Width of heading and frame lines and of the heading pen in BoxArg. FormatterType scales
        /// it by the zoom.
        /// </summary>
        internal const double Rethrow = 0.72;
        /// <summary>
        /// Amount used to extend title-block rectangles and to loosen clip areas. CurrentContent
        /// scales it by the zoom.
        /// </summary>
        internal const double Transformers = 1.44;
        private const double MainName = 0.18;

        /// <summary>
        /// Workbook being laid out, set through OverflowAction. Most methods read it without a null
        /// check, so it must be set before anything but the constructor runs.
        /// </summary>
        protected ExcelFile SendingLock;
        /// <summary>
        /// Copy of ShowFormulaText taken when a render starts. When it is true, formulas print
        /// their text and LogData treats them as non-text, so they never overflow.
        /// </summary>
        protected bool NonDBFile;
        /// <summary>
        /// Divisor that turns raw column widths into drawing units. TestHex sets it to the column
        /// display multiplier times 100 over Salt1.
        /// </summary>
        protected double ParamDef;
        /// <summary>
        /// Divisor for raw row heights, set by TestHex in the same way from the row multiplier.
        /// </summary>
        protected double NewBodyPos;
        /// <summary>
        /// Factor from ExcelMetrics.FmlaMult, set by TestHex. Below 0.9, text is never allowed to
        /// overflow, and PutIfAbsent multiplies fixed heading widths by it.
        /// </summary>
        protected double Produced;
        /// <summary>
        /// Flags for printed objects to hide. Headers, footers, hyperlinks and comments are each
        /// skipped when their flag is set.
        /// </summary>
        protected THidePrintObjects FlushTimer;
        /// <summary>
        /// Backing store of HasGetHashCode. When it is true, ForMessage paints the sheet background
        /// image before anything else.
        /// </summary>
        protected bool Invoke;
        /// <summary>
        /// Drawing target for every output call. Page and measure passes bracket their work with
        /// TestOneSymbol and WriteDOSHeader on it.
        /// </summary>
        protected TypedArraySeq PrettyPrinter;
        /// <summary>
        /// Current zoom as a fraction, where 1 means 100%. Every width, height, pen and font size
        /// is multiplied by it, so each change must be followed by AddPartCommand to drop the
        /// cached heading sizes.
        /// </summary>
        protected double Html4Colors;
        /// <summary>
        /// Rectangle whose offset from the page rectangle becomes a minimum margin in
        /// OnPostScavenge. Its Left and Top also shift the content, headings and headers on the
        /// page.
        /// </summary>
        protected TUIRectangle Sections;
        /// <summary>
        /// Whether gridlines are printed, copied from the workbook when a page or image render
        /// starts.
        /// </summary>
        protected bool BehaviorTypes;
        /// <summary>
        /// Font cache shared with the drawing helpers. SelectTemplate creates or refreshes it and
        /// EnterRunning replaces it.
        /// </summary>
        protected ParseMode Addition;
        /// <summary>
        /// One flag per format index, true when that format has a fill or any border, so empty
        /// cells with such a format still count as used. Report2 builds it.
        /// </summary>
        private bool[] Rsclean;
        /// <summary>
        /// Source of cell formats through Distance. ZoomIn and Reverse are called on it in pairs
        /// around the rendering of a range.
        /// </summary>
        protected OrderForm OnKeywordRole;
        /// <summary>
        /// Gridline colour, light grey when the workbook gives none.
        /// </summary>
        protected TUIColor OutputMode;
        /// <summary>
        /// Index of the print range being processed. It selects the MemberRole and IconMargin
        /// entries that every lookup uses.
        /// </summary>
        private int InheritDemand;
        /// <summary>
        /// First column held in Access. TestInt32 subtracts it to index the cache.
        /// </summary>
        private int HresizeCursor;
        /// <summary>
        /// Cached raw widths for the columns from HresizeCursor on. GetBufferSize grows it and
        /// never shrinks it.
        /// </summary>
        private int[] Access;
        /// <summary>
        /// One map per print range, from a cell key to the merged range that covers that cell.
        /// GetRoDataRVA fills it.
        /// </summary>
        private TimeOfDay[] MemberRole;
        /// <summary>
        /// One entry per print range, built by BuildKey from the size of the first page. AddPolicy
        /// asks it for the shapes of a block.
        /// </summary>
        private SafeDictionary[] IconMargin;
        /// <summary>
        /// Margins from OnPostScavenge, stored the last time ApplyMisfire ran. Header and footer
        /// placement reads Header and Footer from it.
        /// </summary>
        protected TXlsMargins FnDo11;
        /// <summary>
        /// Backing store of BodyRegion, passed on to the text conversion and drawing helpers.
        /// </summary>
        private bool ConditionFalse;
        /// <summary>
        /// Cached heading column width for the row number held in Subscriptions. Zero means nothing
        /// is cached.
        /// </summary>
        private double PhysicalPath;
        /// <summary>
        /// Row number whose digit count PhysicalPath was measured for. AddPartCommand sets it to -1
        /// so no row matches.
        /// </summary>
        private int Subscriptions;
        /// <summary>
        /// Cached heading row height measured from the default font. Zero means it has not been
        /// measured.
        /// </summary>
        private double YubicoPanel;

        public RecordedEvent()
        {
            // Zoom starts at 100%. OrderForm must exist because every format lookup goes through
            // it.
            Html4Colors = 1;
            OnKeywordRole = new OrderForm();
        }

        public RecordedEvent(ExcelFile IsBsonDateTime, THidePrintObjects MaxForwards, bool Breakpoints): this()
        {
            OverflowAction = IsBsonDateTime;
            TotalTime = MaxForwards;
            HasGetHashCode = Breakpoints;
        }

        public ExcelFile OverflowAction
        {
            get { return SendingLock; }
            set { SendingLock = value; }
        }

        /// <summary>
        /// Last row holding data, a fill or border, a merged range or a printable shape. It is
        /// computed again on every read.
        /// </summary>
        public int Between
        {
            get { return GetUsedMethods(); }
        }

        /// <summary>
        /// Last column in use, including columns reached by overflowing text. It is computed again
        /// on every read by laying out rows, so a read is costly.
        /// </summary>
        public int Inherited
        {
            get { return OnCodeChanging(); }
        }

        /// <summary>
        /// Sets the drawing target. It must be called before OnCodeChanging or any rendering.
        /// </summary>
        public void IsTestMethod(TypedArraySeq TypeUnderTest)
        {
            PrettyPrinter = TypeUnderTest;
        }

        public THidePrintObjects TotalTime
        {
            get { return FlushTimer; }
            set { FlushTimer = value; }
        }

        public bool HasGetHashCode
        {
            get { return Invoke; }
            set { Invoke = value; }
        }

        public bool BodyRegion
        {
            get { return ConditionFalse; }
            set { ConditionFalse = value; }
        }

        /// <summary>
        /// Rethrow scaled by the zoom: 0.72 at zoom 1, 1.44 at zoom 2.
        /// </summary>
        private double FormatterType
        {
            get { return Rethrow * Html4Colors; }
        }

        /// <summary>
        /// Transformers scaled by the zoom: 1.44 at zoom 1, 0.72 at zoom 0.5.
        /// </summary>
        private double CurrentContent
        {
            get { return Transformers * Html4Colors; }
        }

        /// <summary>
        /// Reads the tokens of the print-titles name and stores the repeated rows and columns in
        /// HasYield. Fields of HasYield that no area sets keep their previous values.
        /// </summary>
        protected static void IsResumeNext(FileScanJob AnyElement, UdtSym HasYield)
        {
            // Resets the token reader to its start before the scan.
            AnyElement.CommonMethods();
            while (!AnyElement.BehaviorFor())
            {
                ConsoleRunner Token = AnyElement.IsUniqueName();
                // Tokens of class BaseTypes and DtoSubObject tokens are skipped without ending the
                // scan.
                if (ConsoleRunner.StopUsingMock(Token.NullPointer) == StockResponses.BaseTypes || Token is DtoSubObject) continue;

                VolumeInfo Area = Token as VolumeInfo;
                // Any other non-area token, or an area for which GetFolder is true, ends the scan
                // with what has been found so far.
                if (Area == null || Area.GetFolder()) return;

                // An area whose row bounds, read at index 0, do not span the whole sheet is a
                // block of repeated rows. The bounds are stored after adding 1. Example: row
                // bounds 0 to 2 give TheRights 1 and Timezone 3.
                if (Area.FillFrom(0) != 0 || Area.IsValidPath(0) != FlxConsts.Max_Rows)
                {
                    HasYield.TheRights = Area.FillFrom(0) + 1;
                    HasYield.Timezone = Area.IsValidPath(0) + 1;
                }
                else if (Area.BeginExecute(0) != 0 || Area.GetContentType(0) != FlxConsts.Max_Columns)
                {
                    // An area that spans all rows but not all columns gives the repeated columns,
                    // stored the same way. An area spanning both whole ranges sets nothing.
                    HasYield.PathName = Area.BeginExecute(0) + 1;
                    HasYield.Normals = Area.GetContentType(0) + 1;
                }
            }
        }

        /// <summary>
        /// Returns the print title rows and columns for the active sheet, clamped to the range
        /// being printed.
        /// </summary>
        private UdtSym CreateItems(TXlsCellRange RequestCount)
        {
            // Without a workbook there are no titles, and the same default is returned as when no
            // print titles are defined.
            if (SendingLock == null) return new UdtSym(2, 1, 2, 1);

            // Formula text is ignored while the name is read. The old setting is restored in the
            // finally block, even when a read throws.
            bool OldIgnoreFormulaText = SendingLock.IgnoreFormulaText;
            try
            {
                OverflowAction.IgnoreFormulaText = true;
                // Print titles are looked up as the internal name that is local to the active
                // sheet.
                TXlsNamedRange PrintTitles = SendingLock.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, SendingLock.ActiveSheet);
                if (PrintTitles == null) return new UdtSym(2, 1, 2, 1);

                FileScanJob Tokens = PrintTitles.ReDraw(OverflowAction, 1);
                UdtSym Result = new UdtSym(2, 1, 2, 1);
                IsResumeNext(Tokens, Result);

                // Titles are clamped to the requested range: the first title row is raised to its
                // top and the last title row lowered to its bottom, and columns the same way.
                // Example: title rows 1 to 3 against a range starting at row 2 become rows 2 to 3.
                if (Result.TheRights < RequestCount.Top) Result.TheRights = RequestCount.Top;
                if (Result.Timezone > RequestCount.Bottom) Result.Timezone = RequestCount.Bottom;
                if (Result.PathName < RequestCount.Left) Result.PathName = RequestCount.Left;
                if (Result.Normals > RequestCount.Right) Result.Normals = RequestCount.Right;
                return Result;
            }
            finally
            {
                SendingLock.IgnoreFormulaText = OldIgnoreFormulaText;
            }
        }

        /// <summary>
        /// Converts a workbook colour, falling back to black when it resolves to no concrete
        /// colour.
        /// </summary>
        private TUIColor ProcessGuards(TExcelColor IsNull)
        {
            return IsNull.ToColor(OverflowAction, Colors.Black);
        }

        /// <summary>
        /// Looks up a cell's format through OnKeywordRole. ExistingEvent passes AppContainer true
        /// for merged cells.
        /// </summary>
        private TFlxFormat AddMap(int IndentXml, int MultipleEntry, bool AppContainer)
        {
            return OnKeywordRole.Distance(SendingLock, IndentXml, MultipleEntry, AppContainer);
        }

        /// <summary>
        /// Format lookup for a cell that is not treated as merged.
        /// </summary>
        private TFlxFormat StartReceiving(int IsOther, int DocumentLength)
        {
            return AddMap(IsOther, DocumentLength, false);
        }

        /// <summary>
        /// True when the cell shows text, the only kind of value that may overflow into neighbours.
        /// Strings and unknown values count. Formulas count only when formula text is not shown and
        /// their result is a string.
        /// </summary>
        private bool LogData(int Placement, int Localization)
        {
            // The value is read through CreateComment, so hidden cells and cells covered by a
            // merge read as null and give false.
            object Value = CreateComment(Placement, Localization);
            switch (TExcelTypes.ObjectToCellType(Value))
            {
                case TCellType.String:
                case TCellType.Unknown:
                    return true;

                case TCellType.Formula:
                    TFormula Fmla = Value as TFormula;
                    if (Fmla != null)
                    {
                        if (NonDBFile) return false;
                        return TExcelTypes.ObjectToCellType(Fmla.Result) == TCellType.String;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Decides whether a cell's text may overflow into the cell on its right. It refuses when
        /// Produced is below 0.9, for right alignment, for wrapping, for rotation 255 (the vertical
        /// flag in Serbian), for non-text values, and when the cell or its right neighbour lies in
        /// a merged range of the current print range.
        /// </summary>
        private bool VaryByPolicies(int GlobalId, int Counter4)
        {
            if (Produced < 0.9) return false;
            TFlxFormat Format = StartReceiving(GlobalId, Counter4);
            if (Format.HAlignment == THFlxAlignment.right || Format.WillWrap || Format.Rotation == 255) return false;
            if (!LogData(GlobalId, Counter4)) return false;
            if (TestAddNull(GlobalId, Counter4)) return false;
            if (TestAddNull(GlobalId, Counter4 + 1)) return false;
            return true;
        }

        /// <summary>
        /// Mirror of VaryByPolicies for overflow to the left. Left alignment refuses, and the
        /// neighbour checked for a merge is the one on the left.
        /// </summary>
        private bool GetParser(int Resolved, int CalculatedSize)
        {
            if (Produced < 0.9) return false;
            TFlxFormat Format = StartReceiving(Resolved, CalculatedSize);
            if (Format.HAlignment == THFlxAlignment.left || Format.WillWrap || Format.Rotation == 255) return false;
            if (!LogData(Resolved, CalculatedSize)) return false;
            if (TestAddNull(Resolved, CalculatedSize)) return false;
            if (TestAddNull(Resolved, CalculatedSize - 1)) return false;
            return true;
        }

        /// <summary>
        /// Rebuilt on each call so that GetLastError matches the workbook's current list of
        /// formats.
        /// </summary>
        private void Report2()
        {
            Rsclean = new bool[SendingLock.FormatCount];
            for (int i = Rsclean.Length - 1; i >= 0; i--)
            {
                TFlxFormat Format = SendingLock.GetFormat(i);
                Rsclean[i] = Format.FillPattern.Pattern != TFlxPatternStyle.None
                    || Format.Borders.Top.Style != TFlxBorderStyle.None
                    || Format.Borders.Left.Style != TFlxBorderStyle.None
                    || Format.Borders.Right.Style != TFlxBorderStyle.None
                    || Format.Borders.Bottom.Style != TFlxBorderStyle.None
                    || Format.Borders.DiagonalStyle != TFlxDiagonalBorder.None;
            }
        }

        /// <summary>
        /// Out-of-range indexes count as unformatted, including the -1 left in XF when a cell has
        /// no format.
        /// </summary>
        private bool GetLastError(int MaxRecursions)
        {
            if (MaxRecursions < 0 || MaxRecursions >= Rsclean.Length) return false;
            return Rsclean[MaxRecursions];
        }

        /// <summary>
        /// Raises the row and column maxima to the bottom and right of every merged range on the
        /// sheet. Values are never lowered.
        /// </summary>
        private void GetProcessID(ref int TimerService, ref int HasLoadError)
        {
            TCellMergedState State = TCellMergedState.Init();
            while (true)
            {
                TXlsCellRange Merged = SendingLock.CellMergedNext(ref State);
                if (Merged == null) return;
                if (HasLoadError < Merged.Right) HasLoadError = Merged.Right;
                if (TimerService < Merged.Bottom) TimerService = Merged.Bottom;
            }
        }

        /// <summary>
        /// Finds the rightmost visible column that has a value, or a fill or border format, in any
        /// visible row. Rows of zero height are skipped. Each row is scanned leftward from its last
        /// stored cell and stops at the first qualifying column beyond the maximum so far.
        /// </summary>
        private int FetchPage()
        {
            int MaxCol = 0;
            for (int Row = SendingLock.RowCount; Row > 0; Row--)
            {
                if (SendingLock.GetRowHeight(Row, true) == 0) continue;
                for (int Index = SendingLock.ColCountInRow(Row); Index > 0; Index--)
                {
                    int XF = -1;
                    object Value = SendingLock.GetCellValueIndexed(Row, Index, ref XF);
                    // XF is filled by the indexed read, so an empty cell with a fill or border
                    // still counts.
                    if (Value != null || GetLastError(XF))
                    {
                        int Col = SendingLock.ColFromIndex(Row, Index);
                        if (!SendingLock.GetColHidden(Col) && Col > MaxCol)
                        {
                            MaxCol = Col;
                            // Cells further left in this row cannot give a larger column, so the
                            // scan moves on to the previous row.
                            break;
                        }
                    }
                }
            }
            return MaxCol;
        }

        /// <summary>
        /// Collects the anchors of a shape tree, depth first. A shape with its own anchor is added
        /// and its children are not visited. Group children are numbered from 1.
        /// </summary>
        private static void Given1(List<TClientAnchor> MapPathsToWeb, TShapeProperties OriginalItems)
        {
            if (OriginalItems.Anchor != null)
            {
                MapPathsToWeb.Add(OriginalItems.Anchor);
                return;
            }
            for (int i = 1; i <= OriginalItems.ChildrenCount; i++)
            {
                Given1(MapPathsToWeb, OriginalItems.Children(i));
            }
        }

        /// <summary>
        /// Returns the last used column. It starts from data, fills and merges, then widens the
        /// result while text in the last column spills further right, laying rows out without
        /// drawing. Finally printable shapes extend it. Chart sheets return 1.
        /// </summary>
        private int OnCodeChanging()
        {
            if (SendingLock.SheetType == TSheetType.Chart) return 1;
            PrettyPrinter.TestOneSymbol();
            try
            {
                // Sets the metrics for the whole width of row 1 as print range 0 of 1. This also
                // resets the merged maps and the width cache.
                TestHex(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);
                // Last column with a non-zero width. Overflow is never followed past it.
                int LastCol = Exactly();
                TUIRectangle PaintBounds = PrettyPrinter.RouteName;
                Report2();
                int MaxCol = FetchPage();
                // MaxRow starts at the sheet limit, so only the column result of GetProcessID
                // matters here.
                int MaxRow = FlxConsts.Max_Rows;
                GetProcessID(ref MaxRow, ref MaxCol);
                // Builds the merged map for all rows and for the columns found so far plus one, so
                // that ObjectEvents and TestAddNull work while rows are measured below.
                GetRoDataRVA(new TXlsCellRange(1, 1, SendingLock.RowCount, MaxCol + 1), 0);

                // For each visible, non-empty row, the cell in the last column is laid out without
                // drawing, to find text that runs past it.
                if (MaxCol > 0)
                {
                    double CellLeft = 0;
                    for (int i = 1; i < MaxCol; i++) CellLeft += TestInt32(i);
                    double CellRight = CellLeft + TestInt32(MaxCol);
                    double CellTop = 0;
                    double CellBottom = 0;
                    int RowCount = SendingLock.RowCount;
                    if (RowCount > 0)
                    {
                        // Rows are tracked as a running top and bottom, so each row's rectangle
                        // costs one height lookup.
                        CellBottom = CellTop + SendingLock.GetRowHeight(1, true) / NewBodyPos;
                        ParameterUtils SpawnedCells = new ParameterUtils();
                        bool Done = false;
                        for (int Row = 1; Row <= RowCount; Row++)
                        {
                            // Empty or hidden rows only move the running position.
                            if (SendingLock.IsEmptyRow(Row) || SendingLock.GetRowHeight(Row, true) == 0)
                            {
                                CellTop = CellBottom;
                                if (Row < RowCount) CellBottom += SendingLock.GetRowHeight(Row + 1, true) / NewBodyPos;
                                continue;
                            }
                            // Lays out the row's cell in column MaxCol. If its text, or text
                            // reaching it from the left, passes the right edge, MaxCol moves right
                            // and the row is laid out again.
                            do
                            {
                                TUIRectangle CellBounds = TUIRectangle.FromLTRB(CellLeft, CellTop, CellRight, CellBottom);
                                double OldZoom = Html4Colors;
                                try
                                {
                                    // Measuring is done at zoom 1, so results match the unscaled
                                    // width sums above. The zoom is restored even if layout
                                    // throws.
                                    Html4Colors = 1;
                                    // With BackTitle false, TerminatePacks lays the text out
                                    // without drawing. DoExecuteAsGet still records in
                                    // SpawnedCells each cell whose right edge the text crosses.
                                    ExistingEvent(MaxCol, Row, MaxCol, Row, CellBounds, PaintBounds, SpawnedCells, false, false, TextboxHelper.Expiration);
                                }
                                finally
                                {
                                    Html4Colors = OldZoom;
                                }
                                Done = true;
                                // A key for (Row, MaxCol) means the text crossed the right edge of
                                // MaxCol. Example: text in column 4 that reaches into column 5
                                // records key (Row, 4), so MaxCol becomes 5.
                                if (MaxCol < LastCol && SpawnedCells.ContainsKey(OAuthReporting.DumpSummary(Row, MaxCol)))
                                {
                                    CellLeft = CellRight;
                                    double NextWidth = 0;
                                    // Zero-width columns are stepped over while the chain of keys
                                    // continues, so the next column laid out has a real width.
                                    while (NextWidth == 0 && MaxCol < LastCol && SpawnedCells.ContainsKey(OAuthReporting.DumpSummary(Row, MaxCol)))
                                    {
                                        MaxCol++;
                                        NextWidth = TestInt32(MaxCol);
                                    }
                                    CellRight += NextWidth;
                                    Done = false;
                                }
                            } while (!Done);
                            CellTop = CellBottom;
                            if (Row < RowCount) CellBottom += SendingLock.GetRowHeight(Row + 1, true) / NewBodyPos;
                        }
                    }
                }

                // Printable, visible shapes other than comments extend the result to the last
                // column their anchors reach.
                int ObjCount = SendingLock.ObjectCount;
                for (int i = 1; i <= ObjCount; i++)
                {
                    TShapeProperties ShapeProps = SendingLock.GetObjectProperties(i, false);
                    if (ShapeProps.Print && ShapeProps.Visible && ShapeProps.ObjectType != TObjectType.Comment)
                    {
                        List<TClientAnchor> Anchors = new List<TClientAnchor>();
                        Given1(Anchors, ShapeProps);
                        foreach (TClientAnchor Anchor in Anchors)
                        {
                            if (Anchor != null && Anchor.Col2 > MaxCol) MaxCol = Anchor.Col2;
                        }
                    }
                }
                return MaxCol;
            }
            finally
            {
                // Closes the drawing bracket opened above on every exit path.
                PrettyPrinter.WriteDOSHeader();
            }
        }

        /// <summary>
        /// Last column with a non-zero width, searching down from one past the sheet limit. Returns
        /// 0 when every column has zero width.
        /// </summary>
        private int Exactly()
        {
            int Col = FlxConsts.Max_Columns + 1;
            while (Col > 0 && TestInt32(Col) == 0) Col--;
            return Col;
        }

        /// <summary>
        /// A row counts as used when it is visible and either its row format has a fill or border,
        /// or some cell in a visible column has a value or such a format.
        /// </summary>
        private bool WhenLoop(int ErrorContext)
        {
            if (SendingLock.GetRowHeight(ErrorContext, true) == 0) return false;
            if (GetLastError(SendingLock.GetRowFormat(ErrorContext))) return true;
            for (int Index = SendingLock.ColCountInRow(ErrorContext); Index > 0; Index--)
            {
                int XF = -1;
                object Value = SendingLock.GetCellValueIndexed(ErrorContext, Index, ref XF);
                if (Value != null || GetLastError(XF))
                {
                    int Col = SendingLock.ColFromIndex(ErrorContext, Index);
                    if (!SendingLock.GetColHidden(Col)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the last used row. It scans up from RowCount to the first used row, then extends
        /// for merged ranges and printable non-comment shapes. Report2 runs first because WhenLoop
        /// reads Rsclean.
        /// </summary>
        private int GetUsedMethods()
        {
            if (SendingLock.SheetType == TSheetType.Chart) return 1;
            int MaxRow = SendingLock.RowCount;
            Report2();
            while (MaxRow > 0 && !WhenLoop(MaxRow)) MaxRow--;

            // MaxCol is passed at the sheet limit, so only the row result of GetProcessID matters
            // here.
            int MaxCol = FlxConsts.Max_Columns;
            GetProcessID(ref MaxRow, ref MaxCol);

            int ObjCount = SendingLock.ObjectCount;
            for (int i = 1; i <= ObjCount; i++)
            {
                TShapeProperties ShapeProps = SendingLock.GetObjectProperties(i, false);
                if (ShapeProps.Print && ShapeProps.Visible && ShapeProps.ObjectType != TObjectType.Comment)
                {
                    List<TClientAnchor> Anchors = new List<TClientAnchor>();
                    Given1(Anchors, ShapeProps);
                    foreach (TClientAnchor Anchor in Anchors)
                    {
                        if (Anchor != null && Anchor.Row2 > MaxRow) MaxRow = Anchor.Row2;
                    }
                }
            }
            return MaxRow;
        }

        /// <summary>
        /// Cell value with centre-across-selection ranges taken into account.
        /// </summary>
        private object CreateComment(int HeaderText, int WasSuccessful)
        {
            return JRawValue(HeaderText, WasSuccessful, true);
        }

        /// <summary>
        /// Returns the value a cell shows. Only the top-left cell of its merged or centre-across
        /// range returns a value; other covered cells give null. A hidden row or column gives null
        /// unless the cell is merged, so a merged block still shows its value when its first row or
        /// column is hidden.
        /// </summary>
        private object JRawValue(int LogDate, int StorageSize, bool RankCode)
        {
            bool IsMerged;
            TXlsCellRange Merged = ObjectEvents(LogDate, StorageSize, RankCode, out IsMerged);
            if (LogDate != Merged.Top || StorageSize != Merged.Left) return null;
            if (SendingLock.GetColHidden(StorageSize) || SendingLock.GetRowHeight(LogDate, true) == 0)
            {
                if (!IsMerged) return null;
            }
            return SendingLock.GetCellValue(LogDate, StorageSize);
        }

        /// <summary>
        /// True when the cell would draw no text.
        /// </summary>
        private bool CreateFile(int Forename, int LoadPalette)
        {
            return GetIndex(Forename, LoadPalette, true);
        }

        /// <summary>
        /// Coordinates outside the sheet, including row or column 0, count as non-empty, which
        /// stops the overflow and centre-across scans at the edges. Null values and zero-length
        /// strings or rich strings count as empty.
        /// </summary>
        private bool GetIndex(int IsEnum, int IsStatic, bool IsMandatory)
        {
            if (IsEnum <= 0 || IsStatic <= 0 || IsEnum > FlxConsts.Max_Rows + 1 || IsStatic > FlxConsts.Max_Columns + 1) return false;
            object Value = JRawValue(IsEnum, IsStatic, IsMandatory);
            return Value == null || (Value is string || Value is TRichString) && Value.ToString().Length == 0;
        }

        /// <summary>
        /// A cell may join a centre-across range when it is hidden (zero height or width) or is
        /// itself aligned centre-across.
        /// </summary>
        private bool EmitEpilogue(int Chunks, int Synthesized)
        {
            if (SendingLock.GetRowHeight(Chunks, true) <= 0 || SendingLock.GetColWidth(Synthesized, true) <= 0) return true;
            return StartReceiving(Chunks, Synthesized).HAlignment == THFlxAlignment.center_across_selection;
        }

        /// <summary>
        /// Merged-range lookup with the centre-across widening switched on.
        /// </summary>
        private TXlsCellRange TestQuantize(int BaseDirectory, int PublicKeyToken, out bool Unacknowledged)
        {
            return ObjectEvents(BaseDirectory, PublicKeyToken, true, out Unacknowledged);
        }

        /// <summary>
        /// True when the cell lies in a merged range recorded for the current print range. Cells
        /// outside that range's area are never recorded.
        /// </summary>
        public bool TestAddNull(int Departures, int QueueId)
        {
            return MemberRole[InheritDemand].ContainsKey(OAuthReporting.DumpSummary(Departures, QueueId));
        }

        /// <summary>
        /// Returns the range a cell belongs to: its merged range, or a single-cell range, possibly
        /// widened for centre-across. ToolLayer is true only when a merge was found in the map.
        /// </summary>
        public TXlsCellRange ObjectEvents(int Permissions, int DbType, bool GrandParent, out bool ToolLayer)
        {
            TXlsCellRange Result = null;
            ToolLayer = false;
            // Row or column 0 are heading cells, which are never merged.
            if (Permissions == 0 || DbType == 0) return new TXlsCellRange(Permissions, DbType, Permissions, DbType);

            // The stored range is cloned so that callers can widen the result without changing the
            // shared map.
            ToolLayer = MemberRole[InheritDemand].TryGetValue(OAuthReporting.DumpSummary(Permissions, DbType), out Result);
            if (!ToolLayer) Result = new TXlsCellRange(Permissions, DbType, Permissions, DbType);
            else Result = (TXlsCellRange)Result.Clone();

            // For centre-across-selection, the range widens rightward over cells that are empty
            // and either hidden or also centre-across. The scan can reach one column past the
            // row's last stored cell. Example: a centred title in A1, with B1 and C1 empty and
            // centre-across, gives A1:C1.
            if (GrandParent && StartReceiving(Permissions, DbType).HAlignment == THFlxAlignment.center_across_selection)
            {
                int ColsInRow = SendingLock.ColCountInRow(Permissions);
                int LastCol = 0;
                if (ColsInRow > 0) LastCol = SendingLock.ColFromIndex(Permissions, ColsInRow);
                while (Result.Right <= LastCol && GetIndex(Permissions, Result.Right + 1, false) && EmitEpilogue(Permissions, Result.Right + 1))
                {
                    Result.Right++;
                }
            }
            return Result;
        }

        /// <summary>
        /// Height of the column-heading strip. A positive HeadingRowHeight is used as given and
        /// zero means 250; both are divided by NewBodyPos and scaled by the zoom. A negative value
        /// means the default font's height at the current zoom, cached in YubicoPanel until
        /// AddPartCommand clears it.
        /// </summary>
        protected double AddPropertyMap()
        {
            double Height = 250;
            if (OverflowAction.HeadingRowHeight > 0) Height = OverflowAction.HeadingRowHeight;
            if (OverflowAction.HeadingRowHeight < 0)
            {
                if (YubicoPanel > 0) return YubicoPanel;
                TFlxFont Font = SendingLock.GetDefaultFontNormalStyle;
                TUIFont UIFont = Addition.GetFullName(Font, Html4Colors);
                YubicoPanel = UIFont.GetHeight(72);
                return YubicoPanel;
            }
            return Height / NewBodyPos * Html4Colors;
        }

        /// <summary>
        /// Height of one row in drawing units at the current zoom. Hidden rows give 0.
        /// </summary>
        protected double TrySetValue1(int OnDeserialized)
        {
            return SendingLock.GetRowHeight(OnDeserialized, true) / NewBodyPos * Html4Colors;
        }

        /// <summary>
        /// Signed distance from the top of row IsProbingOnly to the top of row IsInt32. Rows from
        /// the first up to the one before the second are added; when the second comes first, the
        /// rows between are subtracted. Example: (3, 5) gives h3 + h4, (5, 3) gives -(h3 + h4), and
        /// equal rows give 0.
        /// </summary>
        protected double PragmaWarning(int IsProbingOnly, int IsInt32)
        {
            double Result = 0;
            for (int Row = IsProbingOnly; Row < IsInt32; Row++)
            {
                Result += SendingLock.GetRowHeight(Row, true) / NewBodyPos * Html4Colors;
            }
            for (int Row = IsProbingOnly - 1; Row >= IsInt32; Row--)
            {
                Result -= SendingLock.GetRowHeight(Row, true) / NewBodyPos * Html4Colors;
            }
            return Result;
        }

        /// <summary>
        /// Starts a new map for print range FullText. For every cell of each merged range that lies
        /// inside NameKey, it records the whole merged range. Merges that cross NameKey keep their
        /// full bounds, so cells on a page edge know where the merge really starts.
        /// </summary>
        protected void GetRoDataRVA(TXlsCellRange NameKey, int FullText)
        {
            MemberRole[FullText] = new TimeOfDay();
            TCellMergedState State = TCellMergedState.Init();
            while (true)
            {
                TXlsCellRange Merged = SendingLock.CellMergedNext(ref State);
                if (Merged == null) return;

                int Left = Math.Max(Merged.Left, NameKey.Left);
                int Right = Math.Min(Merged.Right, NameKey.Right);
                int Top = Math.Max(Merged.Top, NameKey.Top);
                int Bottom = Math.Min(Merged.Bottom, NameKey.Bottom);
                for (int Col = Left; Col <= Right; Col++)
                {
                    for (int Row = Top; Row <= Bottom; Row++)
                    {
                        MemberRole[FullText][OAuthReporting.DumpSummary(Row, Col)] = Merged;
                    }
                }
            }
        }

        /// <summary>
        /// Grows the width cache to cover PublicProperty. When the range starts before or ends
        /// after the cache, the new cache spans from the lower start to the higher end and every
        /// width is read again. Example: a cache for columns 5 to 7 and a range 2 to 10 give
        /// HresizeCursor 2 and 9 entries. Access must already exist, which TestHex ensures for
        /// range 0.
        /// </summary>
        protected void GetBufferSize(TXlsCellRange PublicProperty)
        {
            int[] OldWidths = Access;
            int OldFirstCol = HresizeCursor;
            if (PublicProperty.Left < HresizeCursor || PublicProperty.Right > HresizeCursor + Access.Length)
            {
                HresizeCursor = Math.Min(OldFirstCol, PublicProperty.Left);
                int LastCol = Math.Max(PublicProperty.Right, OldFirstCol + OldWidths.Length);
                Access = new int[LastCol - HresizeCursor + 1];
                for (int Col = HresizeCursor; Col < HresizeCursor + Access.Length; Col++)
                {
                    Access[Col - HresizeCursor] = SendingLock.GetColWidth(Col, true);
                }
            }
        }

        /// <summary>
        /// Creates the per-range entry at CurrentHeader from the first page's row and column
        /// counts, then lets it read the workbook.
        /// </summary>
        private void BuildKey(int CurrentHeader, TXlsCellRange SortDirection, int AddressLine1, int InputLength)
        {
            IconMargin[CurrentHeader] = new SafeDictionary(AddressLine1, InputLength, SortDirection);
            IconMargin[CurrentHeader].RunProcess(OverflowAction);
        }

        /// <summary>
        /// Width of the row-heading strip. A positive HeadingColWidth is used as given and zero
        /// means 920; both are divided by ParamDef and scaled by zoom and Produced. A negative
        /// value means a width measured from the digits of AllTargets.
        /// </summary>
        protected double PutIfAbsent(int AllTargets)
        {
            double Width = 920;
            if (OverflowAction.HeadingColWidth > 0) Width = OverflowAction.HeadingColWidth;
            if (OverflowAction.HeadingColWidth < 0)
            {
                TFlxFont Font = SendingLock.GetDefaultFontNormalStyle;
                TUIFont UIFont = Addition.GetFullName(Font, Html4Colors);
                // The cached width is reused only for the same row number, because the label
                // length depends on it.
                if (PhysicalPath > 0 && Subscriptions == AllTargets) return PhysicalPath;
                // The widest digit is measured repeated once more than the row number has digits.
                // Example: row 250 has 3 digits, so four copies of the widest digit are measured.
                PhysicalPath = UIFont.GetWidth(new string(AddLeaseAction(UIFont), GetGamma(AllTargets) + 1), 72);
                Subscriptions = AllTargets;
                return PhysicalPath;
            }
            return Width / ParamDef * Html4Colors * Produced;
        }

        /// <summary>
        /// Widest of the ten digits in this font. On a tie the lower digit is kept.
        /// </summary>
        private char AddLeaseAction(TUIFont BufferedEvents)
        {
            char Widest = '0';
            double MaxWidth = 0;
            for (char Digit = '0'; Digit <= '9'; Digit++)
            {
                double Width = BufferedEvents.GetWidth(Digit.ToString(), 72);
                if (Width > MaxWidth)
                {
                    Widest = Digit;
                    MaxWidth = Width;
                }
            }
            return Widest;
        }

        /// <summary>
        /// Number of characters in the decimal text. A negative number also counts its sign.
        /// </summary>
        private int GetGamma(int IsReusable)
        {
            return IsReusable.ToString().Length;
        }

        /// <summary>
        /// Width of one column in drawing units at the current zoom. Columns outside the cache are
        /// read from the workbook; hidden columns give 0.
        /// </summary>
        protected double TestInt32(int ItemsRemoved)
        {
            if (ItemsRemoved < HresizeCursor || ItemsRemoved - HresizeCursor >= Access.Length)
            {
                return SendingLock.GetColWidth(ItemsRemoved, true) / ParamDef * Html4Colors;
            }
            return Access[ItemsRemoved - HresizeCursor] / ParamDef * Html4Colors;
        }

        protected double RequestStartup(int ParentContext, int WarningsCount)
        {
            double Result = 0;
            for (int Col = ParentContext; Col < WarningsCount; Col++)
            {
                Result += TestInt32(Col);
            }
            for (int Col = ParentContext - 1; Col >= WarningsCount; Col--)
            {
                Result -= TestInt32(Col);
            }
            return Result;
        }

        /// <summary>
        /// Rectangle of the single cell at row UserSetupUrl and column Counter3. It is placed
        /// relative to ToolBar, whose top-left stands for the top-left of range NumberScanned. The
        /// result covers one row and one column; ExistingEvent widens it for merged ranges.
        /// </summary>
        private TUIRectangle ReadOnly(int UserSetupUrl, int Counter3, ref TUIRectangle ToolBar, ref TXlsCellRange NumberScanned)
        {
            return new TUIRectangle(ToolBar.Left + RequestStartup(NumberScanned.Left, Counter3), ToolBar.Top + PragmaWarning(NumberScanned.Top, UserSetupUrl), TestInt32(Counter3), TrySetValue1(UserSetupUrl));
        }

        /// <summary>
        /// Converts a client anchor to a rectangle relative to Deletions, whose corner stands for
        /// the top-left of Component2. Horizontal offsets are in 1024ths of the anchor column's
        /// width and vertical offsets in 255ths of the row's height. Example: Dx1 of 512 in a
        /// column 40 wide adds 20.
        /// </summary>
        public TUIRectangle IsValueClass(TXlsCellRange Component2, TUIRectangle Deletions, TClientAnchor AccessorRemove)
        {
            return TUIRectangle.FromLTRB(
                Deletions.Left + RequestStartup(Component2.Left, AccessorRemove.Col1) + AccessorRemove.Dx1 * TestInt32(AccessorRemove.Col1) / 1024,
                Deletions.Top + PragmaWarning(Component2.Top, AccessorRemove.Row1) + AccessorRemove.Dy1 * TrySetValue1(AccessorRemove.Row1) / 255,
                Deletions.Left + RequestStartup(Component2.Left, AccessorRemove.Col2) + AccessorRemove.Dx2 * TestInt32(AccessorRemove.Col2) / 1024,
                Deletions.Top + PragmaWarning(Component2.Top, AccessorRemove.Row2) + AccessorRemove.Dy2 * TrySetValue1(AccessorRemove.Row2) / 255);
        }

        /// <summary>
        /// Turns a stored rotation into degrees plus a vertical flag. Values 0 to 90 stay as they
        /// are and 91 to 180 become 90 minus the value, so 135 gives -45. 255 sets StartTags and
        /// gives 0, as do negative values and other values above 180.
        /// </summary>
        internal static double Serbian(int AutoDetect, out bool StartTags)
        {
            StartTags = AutoDetect == 255;
            if (AutoDetect < 0) return 0;
            if (AutoDetect <= 90) return AutoDetect;
            if (AutoDetect <= 180) return 90 - AutoDetect;
            return 0;
        }

        /// <summary>
        /// Column heading text: the column number in R1C1 mode, the column letters otherwise.
        /// </summary>
        private TRichString ToName(int Request)
        {
            string Name = OverflowAction.OptionsR1C1 ? Request.ToString(System.Globalization.CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(Request);
            return new TRichString(Name, new TRTFRun[0], SendingLock);
        }

        /// <summary>
        /// Row heading text in the current culture.
        /// </summary>
        private TRichString PreWhen(int Threads)
        {
            return new TRichString(Threads.ToString(System.Globalization.CultureInfo.CurrentCulture), new TRTFRun[0], SendingLock);
        }

        /// <summary>
        /// Measures rich text with the current target, font cache and zoom. The out value comes
        /// from the same measure call.
        /// </summary>
        private TUISize LogErrorEvent(TUIFont BeginLine, TRichString EventHour, out double ParsedOperator)
        {
            return ExplainRequest.VerifyToken(PrettyPrinter, Addition, Html4Colors, BeginLine, EventHour, out ParsedOperator);
        }

        /// <summary>
        /// Lays out one cell and draws it when BackTitle is true. Values1 is the column and
        /// EndpointOrder the row; 0 in either gives a heading cell. ExceptionText is the cell's
        /// rectangle and SchemaSet collects the cells that overflowing text covers. UpVotes limits
        /// which sides are searched for overflowing neighbours. Merged cells are always drawn from
        /// their top-left cell.
        /// </summary>
        private void ExistingEvent(int Values1, int EndpointOrder, int IfToken, int AvatarUrl, TUIRectangle ExceptionText, TUIRectangle RootNode, ParameterUtils SchemaSet, bool BackTitle, bool BlacklistHosts, TextboxHelper UpVotes)
        {
            // Cell margin at the current zoom from the workbook's margin factor. A factor of 100
            // gives Salt1 times the zoom.
            double CellMargin = OverflowAction.CellMarginFactor * Salt1 * Html4Colors / 100;
            bool MultiLine = false;
            bool IsText = false;
            bool IsGeneralAlign = false;
            THFlxAlignment HAlign = THFlxAlignment.general;
            TVFlxAlignment VAlign = TVFlxAlignment.bottom;
            double Rotation = 0;
            bool Vertical = false;
            double NumberValue = 0;
            TUIColor FontColor = Colors.Black;
            TFlxFont CellFont = SendingLock.GetDefaultFont;
            ViewModel3 FontStyle = new ViewModel3(TFlxFontStyles.None);
            TraceLog HJustify = TraceLog.ILOnly;
            LineRange VJustify = LineRange.PageDown;
            double Indent = 0;
            TRichString CellText = new TRichString();
            TFlxReadingOrder ReadingOrder = TFlxReadingOrder.Context;
            // The defaults set above are what heading cells use. Without a workbook, nothing is
            // drawn.
            if (SendingLock == null) return;

            TAdaptativeFormats AdaptFormats = null;
            bool IsMerged = false;

            // Row and column both above 0 mean a real cell. Heading cells skip the value and
            // format lookup.
            if (EndpointOrder > 0 && Values1 > 0)
            {
                TXlsCellRange Merged = TestQuantize(EndpointOrder, Values1, out IsMerged);
                // Callers that draw merged cells through another path pass BlacklistHosts true, so
                // a merge is not drawn twice.
                if (IsMerged && BlacklistHosts) return;

                // A non-merged range wider than one cell comes from centre-across. Its covered
                // cells are marked in SchemaSet so that no gridline is drawn through the text.
                if (!IsMerged && Merged.Right > Values1 && SchemaSet != null)
                {
                    for (int Col = Values1; Col < Merged.Right; Col++)
                    {
                        SchemaSet[OAuthReporting.DumpSummary(EndpointOrder, Col)] = null;
                    }
                }

                // The rectangle is moved and resized to the whole merged range, so text is laid
                // out in the full area even when an inner cell was asked for.
                if (Values1 > Merged.Left) ExceptionText.X -= RequestStartup(Merged.Left, Values1);
                if (Merged.Left != Merged.Right) ExceptionText.Width = RequestStartup(Merged.Left, Merged.Right + 1);
                if (EndpointOrder > Merged.Top) ExceptionText.Y -= PragmaWarning(Merged.Top, EndpointOrder);
                if (Merged.Top != Merged.Bottom) ExceptionText.Height = PragmaWarning(Merged.Top, Merged.Bottom + 1);

                // A request for any cell other than the merge's top-left is redone from the
                // top-left, which holds the value and the format.
                if (Values1 > Merged.Left || EndpointOrder > Merged.Top)
                {
                    ExistingEvent(Merged.Left, Merged.Top, IfToken, AvatarUrl, ExceptionText, RootNode, SchemaSet, BackTitle, BlacklistHosts, UpVotes);
                    return;
                }

                object Value = CreateComment(EndpointOrder, Values1);
                TFormula Fmla = Value as TFormula;
                if (Fmla != null)
                {
                    // With formula text shown, the formula itself is printed; otherwise its cached
                    // result is.
                    if (NonDBFile) Value = Fmla.Text;
                    else Value = Fmla.Result;
                }

                TFlxFormat Format = AddMap(EndpointOrder, Values1, IsMerged);
                ReadingOrder = Format.ReadingOrder;
                // Chooses the default justification from the value type and records the numeric
                // value that is later used to shorten numbers that do not fit.
                SendFile(Value, Format, ref IsText, ref NumberValue, ref HJustify);
                MultiLine = Format.WillWrap;
                // Only text wraps. Numbers and other values stay on one line even when the format
                // sets wrapping.
                if (!IsText) MultiLine = false;

                FontColor = Format.Font.Color.ToColor(OverflowAction, Colors.Black);
                CellFont = (TFlxFont)Format.Font.Clone();
                FontStyle = new ViewModel3(Format.Font.Style);
                Rotation = Serbian(Format.Rotation, out Vertical);
                HAlign = Format.HAlignment;
                SetVisible(HAlign, ref HJustify, out IsGeneralAlign);
                VAlign = Format.VAlignment;
                IsElement(VAlign, Rotation, ref VJustify);

                bool HasDate, HasTime;
                // The number format can change FontColor, for example through a colour section.
                CellText = TFlxNumberFormat.FormatValue(Value, Format.Format, ref FontColor, SendingLock, out HasDate, out HasTime, out AdaptFormats);
                if (AdaptFormats != null && !AdaptFormats.IsEmpty)
                {
                    // When adaptive formats apply, separators are added to the formatted text
                    // before layout.
                    CellText = new TRichString(AdaptFormats.ApplySeparators(CellText.ToString()));
                }
                CellText = RegRel32.WithConversion(CellText, BodyRegion, Format.ReadingOrder);
                if (Format.Indent != 0)
                {
                    // Indent levels become a width based on the default font's space width.
                    Indent = Format.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(OverflowAction) * 0.743;
                }
            }

            // Row headings of rows whose height is not automatic are drawn bold in navy. The
            // single & is the non-short-circuit operator and gives the same result here.
            if (Values1 == 0 && EndpointOrder > 0 & !OverflowAction.GetAutoRowHeight(EndpointOrder))
            {
                CellFont.Style |= TFlxFontStyles.Bold;
                FontColor = Colors.Navy;
            }

            // Heading cells are centred. Column headings get the column name and row headings the
            // row number; the corner cell, with both 0, keeps empty text.
            if (Values1 == 0 || EndpointOrder == 0)
            {
                HJustify = TraceLog.HorzPadding;
                if (EndpointOrder == 0 && Values1 != 0) CellText = ToName(Values1);
                else if (EndpointOrder != 0) CellText = PreWhen(EndpointOrder);
            }

            // An empty cell draws no text of its own, but a neighbour's text may overflow into it.
            // The nearest non-empty stored cell on the left is drawn if it may spill right, unless
            // UpVotes is NormalModeImpl. The nearest on the right is drawn if it may spill left,
            // unless UpVotes is Expiration.
            if (CreateFile(EndpointOrder, Values1))
            {
                if (UpVotes != TextboxHelper.NormalModeImpl)
                {
                    // Walks stored cell indexes leftward past empty cells.
                    int LeftIndex = SendingLock.ColToIndex(EndpointOrder, Values1) - 1;
                    while (LeftIndex > 0 && CreateFile(EndpointOrder, SendingLock.ColFromIndex(EndpointOrder, LeftIndex))) LeftIndex--;
                    if (LeftIndex > 0)
                    {
                        int PrevCol = SendingLock.ColFromIndex(EndpointOrder, LeftIndex);
                        if (VaryByPolicies(EndpointOrder, PrevCol))
                        {
                            // The neighbour's rectangle is offset from this cell's left edge.
                            // Example: seen from column 5, a cell in column 3 with all widths 10
                            // gives RequestStartup(5, 3) = -20, so it spans from -20 to -10.
                            ExistingEvent(PrevCol, EndpointOrder, IfToken, AvatarUrl,
                                TUIRectangle.FromLTRB(ExceptionText.Left + RequestStartup(Values1, PrevCol), ExceptionText.Top, ExceptionText.Left + RequestStartup(Values1, PrevCol + 1), ExceptionText.Bottom),
                                RootNode, SchemaSet, BackTitle, BlacklistHosts, UpVotes);
                        }
                    }
                }

                if (UpVotes != TextboxHelper.Expiration)
                {
                    int RightIndex = SendingLock.ColToIndex(EndpointOrder, Values1);
                    while (RightIndex > 0 && RightIndex <= SendingLock.ColCountInRow(EndpointOrder) && CreateFile(EndpointOrder, SendingLock.ColFromIndex(EndpointOrder, RightIndex))) RightIndex++;
                    if (RightIndex > 0 && RightIndex <= SendingLock.ColCountInRow(EndpointOrder))
                    {
                        int NextCol = SendingLock.ColFromIndex(EndpointOrder, RightIndex);
                        if (GetParser(EndpointOrder, NextCol))
                        {
                            ExistingEvent(NextCol, EndpointOrder, IfToken, AvatarUrl,
                                TUIRectangle.FromLTRB(ExceptionText.Left + RequestStartup(Values1, NextCol), ExceptionText.Top, ExceptionText.Left + RequestStartup(Values1, NextCol + 1), ExceptionText.Bottom),
                                RootNode, SchemaSet, BackTitle, BlacklistHosts, UpVotes);
                        }
                    }
                }
                // Empty cells stop here; only their neighbours were drawn.
                return;
            }

            // When drawing, ColumnInt and TryGetRecord bracket the output of this cell.
            if (BackTitle) PrettyPrinter.ColumnInt(AvatarUrl, IfToken);
            // Lays out the text and, when BackTitle is true, draws it. It also lets the rectangle
            // grow into empty neighbours through DoExecuteAsGet.
            TerminatePacks(SendingLock, PrettyPrinter, Addition, Html4Colors, BodyRegion, this, Values1, EndpointOrder, ref ExceptionText, ref RootNode, SchemaSet, BackTitle, BlacklistHosts,
                CellMargin, MultiLine, IsGeneralAlign, HAlign, VAlign, Rotation, Vertical, CellFont, ref FontColor, ref FontStyle, ref HJustify, VJustify, Indent, CellText,
                IsMerged, IsText, NumberValue, AdaptFormats, ReadingOrder);
            if (BackTitle) PrettyPrinter.TryGetRecord();
        }

        /// <summary>
        /// Chooses the default horizontal justification from the value type. Bools and errors get
        /// HorzPadding, the value SetVisible uses for centring. Strings get ILOnly (left) and set
        /// FirstInWins. Numbers and all other types get NewAlias (right).
        /// </summary>
        public static void SendFile(object AsString, TFlxFormat AllSchedulers, ref bool FirstInWins, ref double LocalInfo, ref TraceLog RequestFormat)
        {
            switch (TExcelTypes.ObjectToCellType(AsString))
            {
                case TCellType.Bool:
                case TCellType.Error:
                    RequestFormat = TraceLog.HorzPadding;
                    return;

                case TCellType.String:
                case TCellType.Unknown:
                    RequestFormat = TraceLog.ILOnly;
                    FirstInWins = true;
                    return;

                case TCellType.Number:
                    // Only numbers whose format is empty, "@" or General keep their raw value,
                    // which ProcessMessage uses to show them with fewer digits. Other numbers
                    // leave LocalInfo at 0 and so turn into '#' marks when they are too wide.
                    if (AllSchedulers.Format == null || AllSchedulers.Format.Length == 0 || AllSchedulers.Format == "@"
                        || string.Equals(AllSchedulers.Format, "general", StringComparison.OrdinalIgnoreCase))
                    {
                        LocalInfo = Convert.ToDouble(AsString, System.Globalization.CultureInfo.CurrentCulture);
                    }
                    RequestFormat = TraceLog.NewAlias;
                    return;

                default:
                    RequestFormat = TraceLog.NewAlias;
                    return;
            }
        }

        /// <summary>
        /// Maps vertical alignment to the line placement value. Justify and distributed act like
        /// top only for unrotated text; alignments not listed leave Postal as it was.
        /// </summary>
        internal static void IsElement(TVFlxAlignment Iterators, double ButtonToolTip, ref LineRange Postal)
        {
            switch (Iterators)
            {
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    if (ButtonToolTip == 0) Postal = LineRange.Enabled;
                    break;

                case TVFlxAlignment.top:
                    Postal = LineRange.Enabled;
                    break;

                case TVFlxAlignment.center:
                    Postal = LineRange.CbThunk;
                    break;

                case TVFlxAlignment.bottom:
                    Postal = LineRange.PageDown;
                    break;
            }
        }

        /// <summary>
        /// Maps horizontal alignment. Left, centre (including centre-across-selection) and right
        /// set SomeProperty. General sets PropertyB and keeps the justification chosen from the
        /// value type. Other alignments change nothing.
        /// </summary>
        internal static void SetVisible(THFlxAlignment StreamsToSend, ref TraceLog SomeProperty, out bool PropertyB)
        {
            PropertyB = false;
            switch (StreamsToSend)
            {
                case THFlxAlignment.left:
                    SomeProperty = TraceLog.ILOnly;
                    break;

                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    SomeProperty = TraceLog.HorzPadding;
                    break;

                case THFlxAlignment.right:
                    SomeProperty = TraceLog.NewAlias;
                    break;

                case THFlxAlignment.general:
                    PropertyB = true;
                    break;
            }
        }

        /// <summary>
        /// Builds a string of '#' that fills CurrentSchemas: the count is that width divided by the
        /// width of one '#', plus one. Example: width 50 with '#' 6 wide gives 9. A '#' of zero
        /// width gives 15, and the count is never below 1.
        /// </summary>
        private static LiteralExpr TestSetWrapped(TypedArraySeq IsReturnValue, ParseMode TextViewState, double BlogDate, TUIFont ClassType, double CurrentSchemas)
        {
            TRichString Hash = new TRichString("#");
            double Descent;
            TUISize HashSize = ExplainRequest.VerifyToken(IsReturnValue, TextViewState, BlogDate, ClassType, Hash, out Descent);
            int HashCount = HashSize.Width == 0 ? 15 : (int)(CurrentSchemas / HashSize.Width) + 1;
            if (HashCount < 1) HashCount = 1;
            return new LiteralExpr(new TRichString(new string('#', HashCount)), false, HashSize.Width * HashCount, HashSize.Height, null);
        }

        /// <summary>
        /// Shortens a number that does not fit, keeping as many significant digits as the width
        /// minus twice the margin Process allows.
        /// </summary>
        public static LiteralExpr ProcessMessage(TypedArraySeq PublicKey, ParseMode IsModifiable, double LocalEndPoint, TUIFont ResourceFiles, double JustAInt32, double TextConvert, double Process)
        {
            // A zero value means no raw number was recorded, so the cell gets '#' marks.
            if (JustAInt32 == 0) return TestSetWrapped(PublicKey, IsModifiable, LocalEndPoint, ResourceFiles, TextConvert);

            TUISize BestSize = new TUISize(0, 0);
            TRichString BestText = null;
            int MaxDigits = 15;
            int MinDigits = 0;
            // Binary search over 1 to 16 significant digits for the longest G-format text that
            // fits. Example: if five digits fit, 3.14159265 prints as G5, "3.1416".
            while (MinDigits <= MaxDigits)
            {
                int Digits = (MaxDigits + MinDigits) / 2;
                string Formatted = JustAInt32.ToString("G" + (Digits + 1).ToString(System.Globalization.CultureInfo.CurrentCulture), System.Globalization.CultureInfo.CurrentCulture);
                TRichString Text = new TRichString(Formatted);
                double Descent;
                TUISize Size = ExplainRequest.VerifyToken(PublicKey, IsModifiable, LocalEndPoint, ResourceFiles, Text, out Descent);
                // Text that is too wide tries fewer digits; text that fits is kept and more digits
                // are tried.
                if (Size.Width > TextConvert - 2 * Process)
                {
                    MaxDigits = Digits - 1;
                }
                else
                {
                    BestText = Text;
                    BestSize = Size;
                    MinDigits = Digits + 1;
                }
            }

            // If even one digit does not fit, '#' marks are used instead.
            if (BestText != null) return new LiteralExpr(BestText, false, BestSize.Width, BestSize.Height, null);
            return TestSetWrapped(PublicKey, IsModifiable, LocalEndPoint, ResourceFiles, TextConvert);
        }

        /// <summary>
        /// Lays out a cell's text and draws it when CanonicalID is true. It splits the text into
        /// lines, shortens single-line values that do not fit, positions the lines, lets unwrapped
        /// text grow into empty neighbours, and then hands everything to the drawing helper.
        /// </summary>
        internal static void TerminatePacks(ExcelFile LChevronToken, TypedArraySeq PresetBorder, ParseMode ByExpressions, double IsReachable, bool StrokeColor, StreamConsumer Detector, int Indexes, int VirtualPaths,
            ref TUIRectangle InvalidDSig, ref TUIRectangle Description, ParameterUtils EndTag, bool CanonicalID, bool LocalTime, double IsOriginalFile, bool InstructFile, bool ReferenceCount,
            THFlxAlignment IsMain, TVFlxAlignment SyncingFolder, double TimeoutDefault, bool CommitPosition, TFlxFont OtherId, ref TUIColor BackingField, ref ViewModel3 PreviousTool,
            ref TraceLog PhysicalPaths, LineRange BlargPlus3, double LoadedSchemas, TRichString Substitution, bool IsProtected, bool Keyslots, double LastRecord, TAdaptativeFormats AllPlans, TFlxReadingOrder IsNested)
        {
            // The font size factor is the style's FormatMap times the zoom.
            TUIFont CellFont = ByExpressions.GetFullName(OtherId, PreviousTool.FormatMap * IsReachable);
            double SinAlpha = Math.Sin(TimeoutDefault * Math.PI / 180);
            double CosAlpha = Math.Cos(TimeoutDefault * Math.PI / 180);

            TUISize TextExtent;
            EventNumber TextLines;
            MockBuilder PartialLines;
            TAdaptativeFormats Formats = CanonicalID ? AllPlans : null;
            // The text area starts after the indent.
            TUIRectangle TextBounds = new TUIRectangle(InvalidDSig.Left + LoadedSchemas, InvalidDSig.Top, InvalidDSig.Width - LoadedSchemas, InvalidDSig.Height);
            // Splits the text into lines and measures them. Adaptive formats are passed only when
            // drawing.
            RegRel32.StubCompiler(PresetBorder, ByExpressions, IsReachable, TextBounds, IsOriginalFile, InstructFile, TimeoutDefault, CommitPosition, Substitution, CellFont, Formats, out TextExtent, out TextLines, out PartialLines);
            // Text with no lines has nothing to draw or extend.
            if (TextLines.Count <= 0) return;

            // A single line of non-text that does not fit is replaced by a shorter number or by
            // '#' marks. For rotated text, the room is the cell height over |sin|, minus the first
            // line's OriginalBounds times cos over |sin|.
            if (!Keyslots && TextLines.Count == 1)
            {
                double MaxWidth = InvalidDSig.Width;
                if (TimeoutDefault != 0)
                {
                    double Diagonal = InvalidDSig.Height / Math.Abs(SinAlpha);
                    MaxWidth = Diagonal - TextLines[0].OriginalBounds * CosAlpha / Math.Abs(SinAlpha);
                }
                if (TextLines[0].Transform > MaxWidth)
                {
                    TextLines[0] = ProcessMessage(PresetBorder, ByExpressions, IsReachable, CellFont, LastRecord, MaxWidth, IsOriginalFile);
                }
            }

            double[] XPositions, YPositions;
            // Works out the line positions and the rectangle the text occupies, and settles the
            // justification.
            TUIRectangle ContainingRect = RegRel32.NoFormatting(out XPositions, out YPositions, Substitution, BlargPlus3, ref PhysicalPaths, LoadedSchemas, TimeoutDefault, InvalidDSig, IsOriginalFile, TextExtent,
                ReferenceCount, CommitPosition, SinAlpha, CosAlpha, TextLines, LChevronToken.Linespacing, SyncingFolder);

            // When LocalTime is set, wrapped or merged cells stop after layout.
            if ((InstructFile || IsProtected) && LocalTime) return;

            // Cell rectangle less the cell margin on both sides.
            TUIRectangle CellRect = new TUIRectangle(InvalidDSig.Left + IsOriginalFile, InvalidDSig.Top, InvalidDSig.Width - 2 * IsOriginalFile, InvalidDSig.Height);
            // Unwrapped, unmerged cells may widen CellRect into empty neighbours so the text is
            // not clipped. This also fills EndTag with the covered cells.
            if (!InstructFile && !IsProtected && Indexes >= 0)
            {
                Detector.DoExecuteAsGet(Indexes, VirtualPaths, EndTag, PhysicalPaths, ref CellRect, ref ContainingRect);
            }

            // Drawing happens only when CanonicalID is true and there is text; otherwise the call
            // only measured and extended.
            if (CanonicalID && Substitution.Length > 0)
            {
                RegRel32.Directives(LChevronToken, PresetBorder, ByExpressions, IsReachable, StrokeColor, ref InvalidDSig, ref Description, ref CellRect, ref ContainingRect, IsOriginalFile,
                    IsMain, SyncingFolder, TimeoutDefault, BackingField, PreviousTool, Substitution, TextExtent, TextLines, CellFont, PartialLines, XPositions, YPositions, IsNested);
            }
        }

        /// <summary>
        /// Widens OffsetWidth, the cell rectangle, into empty neighbours while RotationY, the text
        /// rectangle, still sticks out. Each crossed column boundary is recorded in Reviews.
        /// </summary>
        public void DoExecuteAsGet(int FirstRecord, int NotRequired, ParameterUtils Reviews, TraceLog FriendId, ref TUIRectangle OffsetWidth, ref TUIRectangle RotationY)
        {
            int Col = FirstRecord + 1;
            // Grows right while the text ends past the cell, the next column is inside the width
            // cache and the sheet, and it is empty. Text justified right never grows right.
            if (VaryByPolicies(NotRequired, FirstRecord) && FriendId != TraceLog.NewAlias)
            {
                while (RotationY.Right > OffsetWidth.Right && Col < Access.Length + HresizeCursor && Col >= HresizeCursor
                    && Col <= FlxConsts.Max_Columns + 1 && CreateFile(NotRequired, Col))
                {
                    // A merged cell stops the growth.
                    if (TestAddNull(NotRequired, Col)) break;
                    OffsetWidth.Width += TestInt32(Col);
                    // Marks the cell whose right edge the text now covers, so no vertical gridline
                    // is drawn there. Example: growing from column 3 into 4 marks (row, 3).
                    if (Reviews != null) Reviews[OAuthReporting.DumpSummary(NotRequired, Col - 1)] = null;
                    Col++;
                }
            }

            Col = FirstRecord - 1;
            // Left growth mirrors right growth for text not justified left. Each added column
            // moves the left edge by its width.
            if (GetParser(NotRequired, FirstRecord) && FriendId != TraceLog.ILOnly)
            {
                while (RotationY.Left < OffsetWidth.Left && Col < Access.Length + HresizeCursor && Col >= HresizeCursor
                    && Col <= FlxConsts.Max_Columns + 1 && CreateFile(NotRequired, Col))
                {
                    if (TestAddNull(NotRequired, Col)) return;
                    double Width = TestInt32(Col);
                    OffsetWidth.Width += Width;
                    OffsetWidth.X -= Width;
                    // Here the newly covered cell is marked, which is again the cell to the left
                    // of the crossed boundary.
                    if (Reviews != null) Reviews[OAuthReporting.DumpSummary(NotRequired, Col)] = null;
                    Col--;
                }
            }
        }

        /// <summary>
        /// Last row and last column of a page that starts at the given row and column, with no
        /// keep-together search (threshold 100).
        /// </summary>
        protected void DecodeBlob(int ChildRules, int JobHasFired, out int SASToken, out int PlaParent, TXlsCellRange Install, TUIRectangle Durable, UdtSym CheckpointData)
        {
            int BreakPos;
            EchoEntry(ChildRules, out SASToken, Install, Durable, CheckpointData, 100, out BreakPos);
            TestUtf8(JobHasFired, out PlaParent, Install, Durable, CheckpointData, 100, out BreakPos);
        }

        private void AddUser(int OnLabel, out int CellEditor, TXlsCellRange ExtraParam, TUIRectangle HandlerDef, UdtSym IsDeleted)
        {
            int BreakPos;
            EchoEntry(OnLabel, out CellEditor, ExtraParam, HandlerDef, IsDeleted, 100, out BreakPos);
        }

        private void InvokeCallsNth(int LineTrackers, out int CopyFrom, TXlsCellRange ShowExpander, TUIRectangle IsCapped, UdtSym Contact)
        {
            int BreakPos;
            TestUtf8(LineTrackers, out CopyFrom, ShowExpander, IsCapped, Contact, 100, out BreakPos);
        }

        /// <summary>
        /// Finds the last row of a page that starts at row IsSprite. The page runs from the
        /// rectangle's Top for Height, and the title rows run from TheRights to ProcessError(row).
        /// </summary>
        private void EchoEntry(int IsSprite, out int AuthorSummary, TXlsCellRange DebuggeeState, TUIRectangle JobFiles, UdtSym RChevronToken, int SpecialVersion, out int HandlerFactory)
        {
            HandleApply(IsSprite, out AuthorSummary, DebuggeeState.Top, DebuggeeState.Bottom, DebuggeeState.Bottom, JobFiles.Top, JobFiles.Height, JobFiles.Bottom,
                RChevronToken.TheRights, RChevronToken.ProcessError(IsSprite), SpecialVersion, out HandlerFactory, true);
        }

        /// <summary>
        /// Column counterpart of EchoEntry. It uses the rectangle's Left and Width, and title
        /// columns from PathName to UnmapField(col).
        /// </summary>
        private void TestUtf8(int HasCookies, out int PreviousChar, TXlsCellRange ShowMinButton, TUIRectangle SourceVersion, UdtSym Plugin, int Statistics, out int Formats)
        {
            HandleApply(HasCookies, out PreviousChar, ShowMinButton.Left, ShowMinButton.Right, ShowMinButton.Bottom, SourceVersion.Left, SourceVersion.Width, SourceVersion.Right,
                Plugin.PathName, Plugin.UnmapField(HasCookies), Statistics, out Formats, false);
        }

        /// <summary>
        /// Size of row or column ExplainEndKey: a row when MainBundlePath is true, a column
        /// otherwise.
        /// </summary>
        private double AllDynamic(int ExplainEndKey, bool MainBundlePath)
        {
            if (!MainBundlePath) return TestInt32(ExplainEndKey);
            return TrySetValue1(ExplainEndKey);
        }

        /// <summary>
        /// True when fit-to-page fixes a page count in this direction.
        /// </summary>
        private bool ViewEngine(bool Producers)
        {
            if (!Producers) return SendingLock.PrintNumberOfHorizontalPages != 0;
            return SendingLock.PrintNumberOfVerticalPages != 0;
        }

        /// <summary>
        /// Whether there is a manual page break after row or column IsRemoveOn.
        /// </summary>
        private bool GetMarshalInfo(int IsRemoveOn, bool AccessorSecond)
        {
            if (!AccessorSecond) return SendingLock.HasVPageBreak(IsRemoveOn);
            return SendingLock.HasHPageBreak(IsRemoveOn);
        }

        /// <summary>
        /// Walks rows (Localities true) or columns from ILRanges, adding sizes until the page
        /// overflows or a manual break is reached. DebugMessages receives the last index on the
        /// page, and ResultString a keep-together break point or -1. CanceledText is the page
        /// start, MessageOrdinal its size and MetaReadRole its end; DoIndent to Forwarders are the
        /// titles.
        /// </summary>
        private void HandleApply(int ILRanges, out int DebugMessages, int KeepFileOpen, int DbProvider, int WriteSymbols, double CanceledText, double MessageOrdinal, double MetaReadRole,
            int DoIndent, int Forwarders, int Nonces, out int ResultString, bool Localities)
        {
            ResultString = -1;
            double Position = CanceledText;
            // The heading strip, then the title rows or columns, come before the body on every
            // page.
            if (SendingLock.PrintHeadings)
            {
                if (Localities) Position += AddPropertyMap();
                else Position += PutIfAbsent(WriteSymbols);
            }

            // Titles are added even when this loop's range is empty.
            for (int i = DoIndent; i <= Forwarders; i++)
            {
                Position += AllDynamic(i, Localities);
            }

            DebugMessages = DbProvider;
            int MinKeepLevel = -1;
            bool PageBroken = false;
            for (int i = ILRanges; i <= DbProvider; i++)
            {
                // Once the position passes Nonces percent of the page, every later boundary is a
                // candidate keep-together break. The lowest keep level wins, and among equal
                // levels the latest. Example: Nonces 80 on a page 500 long considers boundaries
                // after 400. Nonces 100 turns the search off.
                if (Nonces < 100 && Position > CanceledText + MessageOrdinal * Nonces / 100 && i > ILRanges)
                {
                    int KeepLevel = Localities ? SendingLock.GetKeepRowsTogether(i - 1) : SendingLock.GetKeepColsTogether(i - 1);
                    if (MinKeepLevel == -1 || KeepLevel <= MinKeepLevel)
                    {
                        MinKeepLevel = KeepLevel;
                        ResultString = i - 1;
                    }
                }

                Position += AllDynamic(i, Localities);
                // The page ends before index i when it overflows, or when a manual break follows
                // i-1, unless fit-to-page fixes the count in this direction. Manual breaks are
                // only honoured from the second index on (i > ILRanges).
                if (Position > MetaReadRole || (!SendingLock.PrintToFit || !ViewEngine(Localities)) && i > ILRanges && GetMarshalInfo(i - 1, Localities))
                {
                    DebugMessages = i - 1;
                    PageBroken = true;
                    break;
                }
            }

            // A keep-together candidate matters only when the page actually broke.
            if (!PageBroken) ResultString = -1;
            // A row or column larger than the page still gets a page of its own, so callers always
            // advance.
            if (DebugMessages < ILRanges) DebugMessages = ILRanges;
        }

        /// <summary>
        /// Raises each margin to at least the gap between Sections and the page rectangle, divided
        /// by 100. The Salt1 factors on both sides cancel. Example: Sections.Left 50 and page Left
        /// 0 give 0.5, so a left margin of 0.3 becomes 0.5. Header and footer follow the top and
        /// bottom gaps.
        /// </summary>
        protected TXlsMargins OnPostScavenge(TUIRectangle RParToken)
        {
            TXlsMargins Margins = SendingLock.GetPrintMargins();
            if (Margins.Left * Salt1 < (Sections.Left - RParToken.Left) / 100 * Salt1)
                Margins.Left = (Sections.Left - RParToken.Left) / 100 * Salt1 / Salt1;
            if (Margins.Top * Salt1 < (Sections.Top - RParToken.Top) / 100 * Salt1)
                Margins.Top = (Sections.Top - RParToken.Top) / 100 * Salt1 / Salt1;
            if (Margins.Right * Salt1 < (RParToken.Right - Sections.Right) / 100 * Salt1)
                Margins.Right = (RParToken.Right - Sections.Right) / 100 * Salt1 / Salt1;
            if (Margins.Bottom * Salt1 < (RParToken.Bottom - Sections.Bottom) / 100 * Salt1)
                Margins.Bottom = (RParToken.Bottom - Sections.Bottom) / 100 * Salt1 / Salt1;
            if (Margins.Header * Salt1 < (Sections.Top - RParToken.Top) / 100 * Salt1)
                Margins.Header = (Sections.Top - RParToken.Top) / 100 * Salt1 / Salt1;
            if (Margins.Footer * Salt1 < (RParToken.Bottom - Sections.Bottom) / 100 * Salt1)
                Margins.Footer = (RParToken.Bottom - Sections.Bottom) / 100 * Salt1 / Salt1;
            return Margins;
        }

        /// <summary>
        /// Chooses and sets the zoom for range MarkerType. With fit-to-page it estimates a zoom,
        /// then lowers it one percent at a time until TryMongo's page counts fit. Otherwise it uses
        /// the sheet's print scale. The result is clamped to 10 to 400 percent.
        /// </summary>
        private void DivisionByZero(TXlsCellRange MarkerType, TUIRectangle SmtpPassword, TUIRectangle HandleSize, UdtSym TopExpression)
        {
            double Zoom = 0;
            // Fit-to-page needs a non-empty printable rectangle and a non-empty range; otherwise
            // the sheet's own scale is used.
            if (SendingLock.PrintToFit && HandleSize.Right > HandleSize.Left && HandleSize.Bottom > HandleSize.Top && MarkerType.ColCount > 0 && MarkerType.RowCount > 0)
            {
                // Sizes for the first estimate are measured at zoom 1.
                Html4Colors = 1;
                double TotalWidth = RequestStartup(MarkerType.Left, MarkerType.Right);
                double TotalHeight = PragmaWarning(MarkerType.Top, MarkerType.Bottom);
                double HeadingWidth = 0;
                double HeadingHeight = 0;
                if (SendingLock.PrintHeadings)
                {
                    HeadingWidth += PutIfAbsent(MarkerType.Bottom);
                    HeadingHeight += AddPropertyMap();
                }

                double ZoomX = 100;
                // The estimate is the zoom at which the content fills the allowed pages. Example:
                // 1 page wide, 500 printable minus headings, and content 1000 wide give 50. A page
                // count of 0 means no limit in that direction.
                if (TotalWidth > 0) ZoomX = 100 * SendingLock.PrintNumberOfHorizontalPages * (HandleSize.Right - HandleSize.Left - HeadingWidth) / TotalWidth;
                if (SendingLock.PrintNumberOfHorizontalPages == 0) ZoomX = 100;

                double ZoomY = 100;
                if (TotalHeight > 0) ZoomY = 100 * SendingLock.PrintNumberOfVerticalPages * (HandleSize.Bottom - HandleSize.Top - HeadingHeight) / TotalHeight;
                if (SendingLock.PrintNumberOfVerticalPages == 0) ZoomY = 100;

                Zoom = Math.Min(ZoomX, ZoomY);
                if (Zoom > 100) Zoom = 100;

                // The estimate ignores titles, breaks and rounding, so the real page counts are
                // checked at each zoom down to 10.
                while (Zoom > 10)
                {
                    Html4Colors = Zoom / 100;
                    // Heading sizes depend on the zoom, so cached values are dropped before each
                    // count.
                    AddPartCommand();
                    int HPages, VPages;
                    TryMongo(MarkerType, HandleSize, out HPages, out VPages, TopExpression);
                    bool Fits = (HPages <= SendingLock.PrintNumberOfHorizontalPages || SendingLock.PrintNumberOfHorizontalPages == 0)
                        && (VPages <= SendingLock.PrintNumberOfVerticalPages || SendingLock.PrintNumberOfVerticalPages == 0);
                    if (Fits) break;
                    Zoom--;
                }
            }
            else
            {
                Zoom = SendingLock.PrintScale;
            }

            // The zoom is clamped and stored as the fraction every measure uses, and caches are
            // cleared again.
            if (Zoom < 10) Zoom = 10;
            if (Zoom > 400) Zoom = 400;
            Html4Colors = Zoom / 100;
            AddPartCommand();
        }

        /// <summary>
        /// Printable rectangle: the page rectangle divided by 100 and multiplied by Salt1, less the
        /// margins times Salt1. Example: a page 850 wide with 0.75 margins spans 54 to 558. The
        /// margins are kept in FnDo11 for headers and footers.
        /// </summary>
        private TUIRectangle ApplyMisfire(TUIRectangle IsDefined)
        {
            FnDo11 = OnPostScavenge(IsDefined);
            return TUIRectangle.FromLTRB(
                IsDefined.Left / 100 * Salt1 + FnDo11.Left * Salt1,
                IsDefined.Top / 100 * Salt1 + FnDo11.Top * Salt1,
                IsDefined.Right / 100 * Salt1 - FnDo11.Right * Salt1,
                IsDefined.Bottom / 100 * Salt1 - FnDo11.Bottom * Salt1);
        }

        /// <summary>
        /// Counts pages down and then across by walking page by page with no keep-together search.
        /// Chart sheets, and ranges that give no page, count as one page each way.
        /// </summary>
        private void TryMongo(TXlsCellRange NullTwo, TUIRectangle MaxDistance, out int Compress, out int TitleBar, UdtSym PathExample)
        {
            if (SendingLock.SheetType == TSheetType.Chart)
            {
                Compress = 1;
                TitleBar = 1;
                return;
            }

            TitleBar = 0;
            int Row = NullTwo.Top;
            while (Row <= NullTwo.Bottom)
            {
                int LastRow;
                AddUser(Row, out LastRow, NullTwo, MaxDistance, PathExample);
                TitleBar++;
                Row = LastRow + 1;
            }

            Compress = 0;
            int Col = NullTwo.Left;
            while (Col <= NullTwo.Right)
            {
                int LastCol;
                InvokeCallsNth(Col, out LastCol, NullTwo, MaxDistance, PathExample);
                Compress++;
                Col = LastCol + 1;
            }

            if (TitleBar == 0 || Compress == 0)
            {
                TitleBar = 1;
                Compress = 1;
            }
        }

        /// <summary>
        /// Prepares the font cache, creating it on first use and refreshing it otherwise. Each call
        /// is paired with EnterRunning.
        /// </summary>
        public void SelectTemplate()
        {
            if (Addition == null)
            {
                Addition = new ParseMode();
                return;
            }
            Addition.AppendHeader();
        }

        public void EnterRunning()
        {
            // Replaces the cache with the object WriteDouble returns.
            if (Addition != null) Addition = Addition.WriteDouble();
        }

        /// <summary>
        /// Returns the ranges to print. A fully positive range is used as given. Otherwise the
        /// print area is used, sorted into print order; without a print area, or with an empty one,
        /// the used range is used. Chart sheets give a single cell.
        /// </summary>
        public TXlsCellRange[] GetDockTarget(TXlsCellRange CanRead)
        {
            bool OldIgnoreFormulaText = SendingLock.IgnoreFormulaText;
            try
            {
                OverflowAction.IgnoreFormulaText = true;
                if (SendingLock.SheetType == TSheetType.Chart) return new TXlsCellRange[] { new TXlsCellRange(1, 1, 1, 1) };

                TXlsCellRange Range = CanRead;
                // A bound of 0 or less in any direction means the print area should be used.
                if (Range.Left <= 0 || Range.Right <= 0 || Range.Top <= 0 || Range.Bottom <= 0)
                {
                    TXlsNamedRange PrintArea = OverflowAction.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, OverflowAction.ActiveSheet);
                    if (PrintArea != null)
                    {
                        TXlsCellRange[] Ranges = PrintArea.GetRanges(OverflowAction);
                        if (Ranges == null || Ranges.Length == 0)
                        {
                            // An empty print area falls back to the used range, as a missing print
                            // area does.
                            Range = new TXlsCellRange(1, 1, Between, Inherited);
                        }
                        else
                        {
                            // Areas are sorted by the sheet's left-to-right print option, so pages
                            // come out in that order.
                            bool LeftToRight = (SendingLock.PrintOptions & TPrintOptions.LeftToRight) != 0;
                            IComparer<TXlsCellRange> Comparer = new PersonError(LeftToRight);
                            Array.Sort(Ranges, Comparer);
                            foreach (TXlsCellRange R in Ranges)
                            {
                                // Whole-column or whole-row areas are trimmed to the used range.
                                // Example: columns A to C become rows 1 to the last used row. The
                                // range objects from GetRanges are changed in place.
                                if (R.Top == 1 && R.Bottom >= FlxConsts.Max_Rows + 1) R.Bottom = Between;
                                if (R.Left == 1 && R.Right >= FlxConsts.Max_Columns + 1) R.Right = Inherited;
                            }
                            return Ranges;
                        }
                    }
                    else
                    {
                        Range = new TXlsCellRange(1, 1, Between, Inherited);
                    }
                }
                return new TXlsCellRange[] { Range };
            }
            finally
            {
                SendingLock.IgnoreFormulaText = OldIgnoreFormulaText;
            }
        }

        /// <summary>
        /// Sets the metrics and the current range index, then widens the width cache for AuthType.
        /// </summary>
        private void TestHex(TXlsCellRange AuthType, int ByteProperty, int RuntimeVersion)
        {
            ParamDef = ExcelMetrics.ColMultDisplay(SendingLock) * 100 / Salt1;
            NewBodyPos = ExcelMetrics.RowMultDisplay(SendingLock) * 100 / Salt1;
            Produced = ExcelMetrics.FmlaMult(SendingLock);
            // Index 0 starts a new pass. The merged-map array gets one slot per range, and the
            // width cache restarts at this range's first column. Later indexes reuse both, so
            // index 0 must come first.
            InheritDemand = ByteProperty;
            OnKeywordRole.UpsertMany();
            if (ByteProperty == 0)
            {
                MemberRole = new TimeOfDay[RuntimeVersion];
                Access = new int[0];
                HresizeCursor = AuthType.Left;
            }
            GetBufferSize(AuthType);
        }

        private bool CacheFileInfo()
        {
            return OverflowAction.HasKeepRowsTogether();
        }

        private bool CanBeEqual()
        {
            return OverflowAction.HasKeepColsTogether();
        }

        /// <summary>
        /// Inserts automatic page breaks that honour keep-together levels for one print range at
        /// zoom Collation. Rows are paged first, then columns. A break is inserted after the chosen
        /// keep-together point whenever one is found, and paging continues from there.
        /// </summary>
        public void IsRedirectable(int RangeValidator, TUIRectangle CorFunction, TUIRectangle SortFly, int IsHealthy, TXlsCellRange EventEntryHTML, int LogWriter, int LocalVariables, double Collation)
        {
            // The zoom comes from the caller, usually the smallest over all ranges.
            Html4Colors = Collation;
            if (SendingLock.SheetType == TSheetType.Chart) return;

            UdtSym Titles = CreateItems(EventEntryHTML);
            Sections = SortFly;
            TestHex(EventEntryHTML, LogWriter, LocalVariables);
            GetRoDataRVA(EventEntryHTML, LogWriter);
            TUIRectangle PrintArea = ApplyMisfire(CorFunction);
            // IsHealthy is a percentage of the printable size; 90 makes pages break at 90% of the
            // area.
            if (IsHealthy != 100)
            {
                PrintArea.Height *= IsHealthy / 100.0;
                PrintArea.Width *= IsHealthy / 100.0;
            }

            // Row breaks are computed only when fit-to-page does not fix a vertical count and the
            // sheet has keep-together levels on rows.
            if (!SendingLock.PrintToFit || !ViewEngine(true))
            {
                if (CacheFileInfo())
                {
                    int Row = EventEntryHTML.Top;
                    do
                    {
                        int LastRow, BreakRow;
                        // RangeValidator is the percentage of the page after which keep-together
                        // candidates are sought.
                        EchoEntry(Row, out LastRow, EventEntryHTML, PrintArea, Titles, RangeValidator, out BreakRow);
                        if (BreakRow >= 0)
                        {
                            // A break after the range's last row would do nothing, so it is not
                            // inserted, but paging still continues from it.
                            if (BreakRow < EventEntryHTML.Bottom) SendingLock.InsertHPageBreak(BreakRow);
                            LastRow = BreakRow;
                        }
                        Row = LastRow + 1;
                    } while (Row <= EventEntryHTML.Bottom);
                }
            }

            if (!SendingLock.PrintToFit || !ViewEngine(false))
            {
                if (CanBeEqual())
                {
                    int Col = EventEntryHTML.Left;
                    do
                    {
                        int LastCol, BreakCol;
                        TestUtf8(Col, out LastCol, EventEntryHTML, PrintArea, Titles, RangeValidator, out BreakCol);
                        if (BreakCol >= 0)
                        {
                            if (BreakCol < EventEntryHTML.Right) SendingLock.InsertVPageBreak(BreakCol);
                            LastCol = BreakCol;
                        }
                        Col = LastCol + 1;
                    } while (Col <= EventEntryHTML.Right);
                }
            }
        }

        /// <summary>
        /// Renders a cell range to an image at zoom IsExpando, using a temporary instance. The font
        /// cache is released even if rendering throws.
        /// </summary>
        public static TUIImage GetLineIndent(ExcelFile ModifierToken, int SourceLevel, int ClientType, int Counter9, int CommitStamp,
            bool AXFormats, double ZOrder, TUISmoothingMode Height, TUIInterpolationMode Advanced, 
            bool TopFrames, double IsExpando)
		{
			RecordedEvent CallsHandler = new RecordedEvent();
			CallsHandler.Html4Colors = IsExpando;
			CallsHandler.SelectTemplate();
			try
			{
				return CallsHandler.DeepEquals(ModifierToken, SourceLevel, ClientType, Counter9, CommitStamp, 
                    AXFormats, ZOrder, Height, Advanced, TopFrames);
			}
			finally
			{
				CallsHandler.EnterRunning();
			}
		}

        /// <summary>
        /// Returns the size of a range as it would print at the zoom DivisionByZero chooses. When
        /// WhenExpression is true, the margins times 72 are added. Only the first print range is
        /// measured.
        /// </summary>
        public static TUIRectangle ToPixbuf(ExcelFile DeletedCount, int TablePrefix, int FontWeight, int TimeAcquiring, int MyCookie, 
            bool WhenExpression)
		{
			RecordedEvent SpecialGroupService = new RecordedEvent();
			// The measuring target is disposed after the calculation.
			using (BarResolver RenderErrorDetector = new BarResolver())
			{
				SpecialGroupService.IsTestMethod(RenderErrorDetector.Widget);
				SpecialGroupService.OverflowAction = DeletedCount;
				SpecialGroupService.SelectTemplate();
				try
				{
					TXlsCellRange Range = new TXlsCellRange(TablePrefix, FontWeight, TimeAcquiring, MyCookie);
					TXlsCellRange ActualRange = SpecialGroupService.GetDockTarget(Range)[0];

					SpecialGroupService.TestHex(ActualRange, 0, 1);
					SpecialGroupService.GetRoDataRVA(ActualRange, 0);
					UdtSym SameEcho = SpecialGroupService.CreateItems(ActualRange);
					TUIRectangle ValueDefault = ReadEntity(DeletedCount);
					SpecialGroupService.Sections = ValueDefault;
					TUIRectangle FlagDefault = SpecialGroupService.ApplyMisfire(ValueDefault);
					SpecialGroupService.DivisionByZero(ActualRange, ValueDefault, FlagDefault, SameEcho);
					double RemoteAddress = 0;
					double PostContent = 0;
					if (WhenExpression)
					{
						TXlsMargins Margin = DeletedCount.GetPrintMargins();
						RemoteAddress = (Margin.Left + Margin.Right) * 72;
						PostContent = (Margin.Top + Margin.Bottom) * 72;
					}

					// Widths and heights are measured at the chosen zoom, not at 100%.
					return new TUIRectangle(0, 0, RemoteAddress + SpecialGroupService.RequestStartup(ActualRange.Left, ActualRange.Right + 1),
						PostContent + SpecialGroupService.PragmaWarning(ActualRange.Top, ActualRange.Bottom + 1));
				}
				finally
				{
					SpecialGroupService.EnterRunning();
				}
			}
		}

        /// <summary>
        /// Inserts automatic page breaks for every print range. A first pass finds each range's
        /// zoom and keeps the smallest; a second pass breaks all ranges at that zoom, so every page
        /// uses the same scale.
        /// </summary>
        internal static void FindToken(ExcelFile ConsumerSecret, int AutoReload, TUIRectangle Venues, TUIRectangle SourceFilePath,
            int TableMappings)
		{
			RecordedEvent OpenIdConnect = new RecordedEvent();
			using (BarResolver NativeMethods = new BarResolver())
			{
				OpenIdConnect.IsTestMethod(NativeMethods.Widget);
				OpenIdConnect.OverflowAction = ConsumerSecret;
				OpenIdConnect.SelectTemplate();
				try
				{
					TXlsCellRange[] Range = OpenIdConnect.GetDockTarget(new TXlsCellRange(-1, -1, -1, -1));

					// A missing page rectangle defaults to the paper size, and a missing Sections
					// rectangle to the page.
					if (Venues.Width <= 0 || Venues.Height <= 0) Venues = ReadEntity(ConsumerSecret);

					if (SourceFilePath.Width <= 0 || SourceFilePath.Height <= 0)
						SourceFilePath = Venues;

					int i = 0;
					double Minimum = -1;
					foreach (TXlsCellRange range in Range)
					{
						UdtSym OriginalCommit = OpenIdConnect.CreateItems(range);
						OpenIdConnect.Sections = SourceFilePath;
						OpenIdConnect.TestHex(range, i, Range.Length);
						OpenIdConnect.GetRoDataRVA(range, i);
						TUIRectangle BackType = OpenIdConnect.ApplyMisfire(Venues);

						OpenIdConnect.AddPartCommand();

						OpenIdConnect.DivisionByZero(range, Venues, BackType, OriginalCommit);

						// Keeps the smallest zoom over all ranges.
						if (Minimum < 0 || OpenIdConnect.Html4Colors < Minimum) Minimum = OpenIdConnect.Html4Colors;
						i++;
					}

					// No ranges means no zoom was found, which raises an internal error.
					if (Minimum < 0) FlxMessages.ThrowException(FlxErr.ErrInternal);
					i = 0;
					foreach (TXlsCellRange range in Range)
					{
						OpenIdConnect.IsRedirectable(AutoReload, Venues, SourceFilePath, TableMappings, range, i, Range.Length, Minimum);

						i++;
					}
				}
				finally
				{
					OpenIdConnect.EnterRunning();
				}
			}
		}

        /// <summary>
        /// Paper size as a rectangle at the origin, with width and height swapped for landscape.
        /// </summary>
        internal static TUIRectangle ReadEntity(ExcelFile HttpsRequired)
		{
			TPaperDimensions Dimensions = HttpsRequired.PrintPaperDimensions;
			if (HttpsRequired.PrintLandscape)
			{
				double Tmp = Dimensions.Width;
				Dimensions.Width = Dimensions.Height;
				Dimensions.Height = Tmp;
			}
			return new TUIRectangle(0, 0, Dimensions.Width, Dimensions.Height);
		}

        /// <summary>
        /// Creates a local copy of this object
        /// </summary>
        /// <returns>A copy of this object.</returns>
        internal RecordedEvent SetParent()
        {
            // MemberwiseClone is shallow: the copy shares the workbook, the drawing target, the
            // font cache and arrays such as MemberRole, Access, Rsclean and IconMargin with the
            // original.
            RecordedEvent Copy = (RecordedEvent)this.MemberwiseClone();
            return Copy;
        }
    }
}
