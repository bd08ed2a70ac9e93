/*
 * Lays out a worksheet's print ranges into pages, chooses the print scale, inserts keep-together
 * page breaks, and draws each page through the drawing target held in EpochNumber: cells, fills,
 * borders, gridlines, headings, titles, shapes, headers and footers. Callers first get the ranges
 * from ToGenerator, then ReadUnicode counts pages and fixes the scale, and then each IsFailed call
 * draws one page while moving a shared cursor range to the next one. GetSpans6 and CookieCulture
 * reuse the same page-break walk to insert breaks into the file, while JobResumed and ConstructUri
 * render or measure a single range. Most methods share instance state: the scale Event8, a
 * column-width cache, the merged-cell dictionaries chosen by CloudSetup, and heading-size caches
 * that DispatchCommit clears whenever the scale changes. OnNavigatedTo must run for a range before
 * TestOneC and before any width or height lookup for that range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Helper class that lays out a sheet in pages and draws it.
    /// </summary>
    internal class DocumentScript: Attendee
    {

        /// <summary>
        /// The dpi this class assumes.
        /// </summary>
        internal const double TheRequest = 72.0;

        /// <summary>
        /// Base offset in points. IsDebugEnabled multiplies it by the scale to space double lines.
        /// It is also used unscaled to inflate clip rectangles, as the heading pen width and as the
        /// padding of heading rectangles.
        /// </summary>
        internal const double NewSlot = 0.72;

        /// <summary>
        /// Larger offset. EncodedName scales it for double diagonals and diagonal line ends.
        /// Unscaled, it widens the title-corner rectangles and the border clip in ReadyForText.
        /// </summary>
        internal const double Indexer = 1.44;

        /// <summary>
        /// Multiplied by the scale and subtracted from every line-end extension in EndExecute.
        /// </summary>
        private const double Cloner = 0.18;

        /// <summary>
        /// Workbook being laid out; every read goes to its active sheet. Only CheckCounts, GetEntry
        /// and Subsumes test it for null, so the other members need it set first.
        /// </summary>
        protected ExcelFile Composer;
        /// <summary>
        /// Copied from ShowFormulaText in GetEntry and ExecuteSync. When set, formula cells draw
        /// their formula string, and ResetLastError stops treating them as text that may overflow.
        /// </summary>
        protected bool CreateIndexes;
        /// <summary>
        /// Divisor that turns a stored column width into points: ColMultDisplay * 100 / 72, set in
        /// OnNavigatedTo. Width / ScanInterval * Event8 is the drawn width.
        /// </summary>
        protected double ScanInterval;
        /// <summary>
        /// Row counterpart of ScanInterval. Stored heights are divided by it before the scale is
        /// applied.
        /// </summary>
        protected double Clustered;
        /// <summary>
        /// Factor from ExcelMetrics.FmlaMult, set per range. It multiplies fixed heading widths,
        /// and a value below 0.9 turns off text overflow in TestSort and SubscribeCore.
        /// </summary>
        protected double InsertColumns;
        /// <summary>
        /// Flags for output left out of printing, tested with bit masks: headers, footers,
        /// hyperlinks and comments.
        /// </summary>
        protected THidePrintObjects ButtonReset;

        protected bool InNsSymbol;
        /// <summary>
        /// Drawing target that every draw call goes through. GetEntry replaces it per page and
        /// ExecuteSync per image. Its SetLength and RemoveAt calls are always paired in try/finally
        /// blocks.
        /// </summary>
        protected LeafCmplx128 EpochNumber;

        /// <summary>
        /// 1 means 100 percent. RemoveOrThrow keeps it between 0.1 and 4, and OpenWebsite forces it
        /// to 1 while measuring overflow.
        /// </summary>
        protected double Event8; //Scale, to resize column widths outside the function.
        /// <summary>
        /// Printable area of the paper, in the same hundredths-of-an-inch units as the paper
        /// rectangle. GetSentences3 widens margins to stay inside it, and GetEntry and GetClassID
        /// subtract its origin from page positions.
        /// </summary>
        protected TUIRectangle NotMaster;
        /// <summary>
        /// Whether gridlines print; copied from PrintGridLines for each page or image.
        /// </summary>
        protected bool IsRaisingEvent;

        /// <summary>
        /// Font cache that turns workbook fonts into drawing fonts at a given scale. TestQueryNin
        /// creates or resets it, and ClickHandler replaces it.
        /// </summary>
        protected CsrfToken Setters;

        /// <summary>
        /// True for each format index whose format has a fill or any border, so a blank cell using
        /// it still counts as used. SaveAsync rebuilds it.
        /// </summary>
        bool[] AddressOf;
        /// <summary>
        /// Reads effective cell formats, conditional ones included. InSearch3 runs in
        /// OnNavigatedTo, and GetNextSegment and GetBrush bracket every drawing pass.
        /// </summary>
        protected InsertCommand FloatRE;
        /// <summary>
        /// Passed unchanged to RequestHeaders.FromObjectUri for every drawn cell.
        /// </summary>
        private readonly ConstantCast Button = new ConstantCast(8);

        /// <summary>
        /// Gridline colour, with light gray as the fallback, resolved per page or image.
        /// </summary>
        protected TUIColor CompletedDel;
        /// <summary>
        /// Right-to-left sheet flag. When set, columns are laid out leftwards from the right edge
        /// and heading and border x values are mirrored by GenerateValue.
        /// </summary>
        protected bool SymbolReader;

        /// <summary>
        /// Index of the print range being processed. It selects the TrueBlock dictionary and the
        /// DoubleOBjNull list used by every lookup.
        /// </summary>
        int CloudSetup;
        /// <summary>
        /// First column held in the width cache Something.
        /// </summary>
        private int EventName = 0;
        /// <summary>
        /// Cached stored widths for columns EventName to EventName + Length - 1. CheckVersion reads
        /// it, and MakeDelete grows it.
        /// </summary>
        private int[] Something;
        /// <summary>
        /// One dictionary per print range, mapping a packed (row, column) key to the merged range
        /// that covers that cell. TestOneC fills it.
        /// </summary>
        private DictionaryKey[] TrueBlock;
        /// <summary>
        /// Object lists per print range, built by LoadList during paged printing. When it is null,
        /// as in image export, GetMemberValue scans every shape instead.
        /// </summary>
        Launchpad3[] DoubleOBjNull;

        /// <summary>
        /// Margins from the last GetRegisterSet call; GetClassID uses their header and footer
        /// distances.
        /// </summary>
        protected TXlsMargins TokenLength;

        /// <summary>
        /// Starts at scale 1 with a new format reader. The workbook, drawing target and font cache
        /// must still be set before any layout call.
        /// </summary>
        public DocumentScript()
        {
            Event8 = 1.0; //Scale, to resize column widths outside the function
            FloatRE = new InsertCommand();
        }

        /// <summary>
        /// Sets the workbook, the hidden-object flags and the background flag through their
        /// properties.
        /// </summary>
        public DocumentScript(ExcelFile MaxRecursions, THidePrintObjects SubNarf, bool IsErrorEnabled):this()
        {
            IsSynthetic = MaxRecursions;
            MailAddress = SubNarf;
            CronExpression = IsErrorEnabled;
        }

        /// <summary>
        /// The ExcelFile with the report
        /// </summary>
        public ExcelFile IsSynthetic
        {
            get {return Composer;}
            set {Composer = value;}
        }

        /// <summary>
        /// Last row and last column to print, recomputed on every read. StateValue rebuilds range
        /// index 0 through OnNavigatedTo and TestOneC, so reading it replaces that part of the
        /// per-range state.
        /// </summary>
        public int StateStack { get { return UrlFor(); } }
        public int StateValue { get { return OpenWebsite(); } }
        /// <summary>
        /// Sets the drawing target used by the measuring and drawing helpers.
        /// </summary>
        public void HttpUrl3(LeafCmplx128 Stylizer)
        {
            EpochNumber = Stylizer;
        }

        /// <summary>
        /// Objects that will not be printed.
        /// </summary>
        public THidePrintObjects MailAddress
        {
            get { return ButtonReset; }
            set { ButtonReset = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the sheet background image is drawn.
        /// </summary>
        public bool CronExpression
        {
            get { return InNsSymbol; }
            set { InNsSymbol = value; }
        }

        private bool BitwiseOrRole;

        /// <summary>
        /// Gets or sets a value indicating if formulas displayed on cells should be translated to the current culture.
        /// True by default in Excel, but not in FlexCel. 
        /// </summary>
        public bool ParamTypes
        {
            get { return BitwiseOrRole; }
            set { BitwiseOrRole = value; }
        }

        /// <summary>
        /// Int32N caches the heading column width for the row number stored in RoleId, and
        /// EnqueuedKeys caches the measured heading row height; 0 means nothing is cached.
        /// DispatchCommit clears all three.
        /// </summary>
        private double Int32N;
        int RoleId;
        private double EnqueuedKeys;

        /// <summary>
        /// Spacing for double lines at the current scale.
        /// </summary>
        double IsDebugEnabled {get {return NewSlot * Event8;}}
        /// <summary>
        /// Spacing for double diagonals and diagonal line ends at the current scale.
        /// </summary>
        double EncodedName {get {return Indexer * Event8;}}

        #region Helper Methods
        #region Read from Excel

        /// <summary>
        /// Reads the rows and columns to repeat from the print titles formula.
        /// </summary>
        protected static void ReadTokenFrom(MySqlDialect IsWrapper, JobStoreCMT LongValue)
        {
            // ParseNextToken is called once before the loop. The loop then takes one token from
            // SetState per pass until Loader() reports true.
            IsWrapper.ParseNextToken();

            while (!IsWrapper.Loader())
            {
                XshdKeywords Token = IsWrapper.SetState();

                // Tokens whose parameter maps to LongLiteral.CurrentModule are skipped, and so are
                // Modifier tokens on the next line. Only DispatchReader tokens decide the result.
                if (XshdKeywords.WriteAsJson(Token.Parameter) == LongLiteral.CurrentModule) continue;
                if (Token is Modifier) continue;


                // A DispatchReader that passes CSharpName() is read. Any other token, or one
                // failing that check, ends the parse, so only the leading references count and
                // later ones are ignored.
                DispatchReader t = Token as DispatchReader;
                if (t != null && !t.CSharpName())
                {
                    // When the first pair of values does not span 0 to FlxConsts.Max_Rows, the
                    // reference gives title rows. Otherwise, when the second pair does not span 0
                    // to FlxConsts.Max_Columns, it gives title columns. Values are stored plus
                    // one, so a pair 0 and 1 becomes rows 1 to 2. A reference spanning both fully
                    // sets nothing.
                    if (t.GetSetMethod(0) != 0 || t.ForService(0) != FlxConsts.Max_Rows)
                    {
                        LongValue.LastPrepareId = t.GetSetMethod(0) + 1;
                        LongValue.NFileSizeLow = t.ForService(0) + 1;
                    }
                    else if (t.GetValue2(0) != 0 || t.MoveOffsetTo(0) != FlxConsts.Max_Columns)
                    {
                        LongValue.CorModule = t.GetValue2(0) + 1;
                        LongValue.BehaviorIds = t.MoveOffsetTo(0) + 1;
                    }
                }
                else
                    return;
            }

        }

        /// <summary>
        /// Reads the print titles of the active sheet and clips them to ViewLocator. With no file,
        /// no print-titles name or no usable token, the result is the untouched default built from
        /// (2, 1, 2, 1).
        /// </summary>
        private JobStoreCMT Subsumes(TXlsCellRange ViewLocator)
        {
            if (Composer == null) return new JobStoreCMT(2, 1, 2, 1);

            // IgnoreFormulaText is forced on while the name is read, and the finally block
            // restores it even on the early return below.
            bool OldIgnore = Composer.IgnoreFormulaText;
            try
            {
                IsSynthetic.IgnoreFormulaText = true;

                TXlsNamedRange r = Composer.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, Composer.ActiveSheet);
                if (r == null) return new JobStoreCMT(2, 1, 2, 1);

                MySqlDialect IsWrapper = r.GetMimeType(IsSynthetic, 1);

                JobStoreCMT LongValue = new JobStoreCMT(2, 1, 2, 1);

                ReadTokenFrom(IsWrapper, LongValue);

                // Title rows and columns are clipped to the range. Example: for a range over rows
                // 5 to 40, titles 1 to 3 become 5 to 3, an empty span because the first row is
                // past the last.
                if (LongValue.LastPrepareId < ViewLocator.Top) LongValue.LastPrepareId = ViewLocator.Top;
                if (LongValue.NFileSizeLow > ViewLocator.Bottom) LongValue.NFileSizeLow = ViewLocator.Bottom;
                if (LongValue.CorModule < ViewLocator.Left) LongValue.CorModule = ViewLocator.Left;
                if (LongValue.BehaviorIds > ViewLocator.Right) LongValue.BehaviorIds = ViewLocator.Right;


                return LongValue;
            }
            finally
            {
                Composer.IgnoreFormulaText = OldIgnore;
            }
        }

        /// <summary>
        /// Resolves a workbook colour through the file, with black passed as the fallback.
        /// </summary>
        private TUIColor ToUInt(TExcelColor FormatterType)
        {
            return FormatterType.ToColor(IsSynthetic, Colors.Black);
        }

        /// <summary>
        /// Effective format of a cell as FloatRE resolves it. PrivateData receives the
        /// conditional-format drawing data, and the two flags are passed through unchanged.
        /// </summary>
        private TFlxFormat FromAll(int CountChanged, int Breakpoint,
            bool MoveLayerDown, bool BodyEnd, out TDrawingConditionalFormat PrivateData)
        {
            return FloatRE.ReadInt64(Composer, CountChanged, Breakpoint, MoveLayerDown, BodyEnd, out PrivateData);
        }

        /// <summary>
        /// Format lookup used by borders, fills and cell runs. The cell is treated as not merged,
        /// the second flag is true and the conditional drawing data is dropped.
        /// </summary>
        private TFlxFormat CloseMethod(int OptionalInt,int HttpSource)
        {
            TDrawingConditionalFormat PrivateData;

            return FromAll(OptionalInt, HttpSource, false, true, out PrivateData);
        }


        /// <summary>
        /// Tells whether the value a cell shows is text, the only kind of value TestSort and
        /// SubscribeCore let overflow. Strings and unknown values count. A formula counts only when
        /// formula text is not shown and its result is a string; with CreateIndexes set, formula
        /// cells return false.
        /// </summary>
        private bool ResetLastError(int MainModule, int ValueToCompare)
        {
            object InputValue = ReadOverrides(MainModule, ValueToCompare);
            switch(TExcelTypes.ObjectToCellType(InputValue))
            {
                case TCellType.String:
                case TCellType.Unknown:
                    return true;

                case TCellType.Formula:
                    TFormula Formula = InputValue as TFormula;
                    if (Formula != null)
                    {
                        if (CreateIndexes) return false;
                        return TExcelTypes.ObjectToCellType(Formula.Result) == TCellType.String;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Decides whether the cell's text may overflow toward higher columns. Overflow is refused
        /// when InsertColumns is below 0.9, when ParseInt32 answers true for the alignment (left on
        /// right-to-left sheets, right otherwise), when the value is not text, or when the cell or
        /// column FieldOfView + 1 is inside a merged range.
        /// </summary>
        private bool TestSort(int RenderResult, int FieldOfView)
        {
            if (InsertColumns < 0.9) return false;

            THFlxAlignment HorizontalAlignment = SymbolReader ? THFlxAlignment.left : THFlxAlignment.right;
            if (IsSynthetic.ParseInt32(RenderResult, FieldOfView, HorizontalAlignment)) return false;

            if (!ResetLastError(RenderResult, FieldOfView)) return false;
            if (RemoveInstance(RenderResult, FieldOfView)) return false;
            if (RemoveInstance(RenderResult, FieldOfView + 1)) return false;

            return true;
        }

        /// <summary>
        /// Mirror of TestSort for overflow toward lower columns. The alignments are swapped, and
        /// the merged check covers the cell and column PrecedingQuery - 1.
        /// </summary>
        private bool SubscribeCore(int Millis, int PrecedingQuery)
        {
            if (InsertColumns < 0.9) return false;

            THFlxAlignment HorizontalAlignment = SymbolReader ? THFlxAlignment.right : THFlxAlignment.left;
            if (IsSynthetic.ParseInt32(Millis, PrecedingQuery, HorizontalAlignment)) return false;

            if (!ResetLastError(Millis, PrecedingQuery)) return false;
            if (RemoveInstance(Millis, PrecedingQuery)) return false;
            if (RemoveInstance(Millis, PrecedingQuery - 1)) return false;

            return true;
        }

        /// <summary>
        /// Rebuilds AddressOf for every format in the file; it must run before StartPayment,
        /// WriteArray or Alternating. Example: a format with only a bottom border marks its index
        /// true, so a blank cell using it still pushes out the last printed column.
        /// </summary>
        void SaveAsync()
        {
            AddressOf = new bool[Composer.FormatCount];
            for (int Index = AddressOf.Length - 1; Index >= 0; Index--)
            {
                TFlxFormat Format = Composer.GetFormat(Index);
                AddressOf[Index] = Format.FillPattern.Pattern != TFlxPatternStyle.None ||
                    Format.Borders.Top.Style != TFlxBorderStyle.None ||
                    Format.Borders.Left.Style != TFlxBorderStyle.None ||
                    Format.Borders.Right.Style != TFlxBorderStyle.None ||
                    Format.Borders.Bottom.Style != TFlxBorderStyle.None ||
                    Format.Borders.DiagonalStyle != TFlxDiagonalBorder.None;
            }
        }

        /// <summary>
        /// An index of -1, the value callers start with, or an index past the end of AddressOf
        /// returns false.
        /// </summary>
        private bool StartPayment(int CurrentPC)
        {
            if (CurrentPC < 0 || CurrentPC >= AddressOf.Length) return false;
            return AddressOf[CurrentPC];
        }

        /// <summary>
        /// Raises Department to the largest bottom row and RequiredList to the rightmost column
        /// over every merged range of the sheet, so a merge is never cut off by the used-area
        /// limits. Values only grow, so a caller that passes FlxConsts.Max_Rows or
        /// FlxConsts.Max_Columns keeps that side unchanged.
        /// </summary>
        void ConvertToInt(ref int Department, ref int RequiredList)
        {
            TCellMergedState State = TCellMergedState.Init();

            while (true)
            {
                TXlsCellRange Payload = Composer.CellMergedNext(ref State);
                if (Payload == null) break;
                if (RequiredList < Payload.Right) RequiredList = Payload.Right;
                if (Department < Payload.Bottom) Department = Payload.Bottom;
            }
        }

        /// <summary>
        /// Finds the rightmost visible column holding a value, or a cell whose format has a fill or
        /// border, over rows with non-zero height. In each row the stored cells are walked from the
        /// last index down, so the first one that qualifies is that row's rightmost used column.
        /// Example: row 2 uses columns 1 and 7 and row 5 uses column 3, which gives 7.
        /// </summary>
        private int WriteArray()
        {
            int b = 0;
            for (int Row = Composer.RowCount; Row > 0; Row--)
            {
                if (Composer.GetRowHeight(Row, true) == 0) continue;
                for (int j = Composer.ColCountInRow(Row); j > 0; j--)
                {
                    int Index = -1;
                    object CellValue = Composer.GetCellValueIndexed(Row, j, ref Index);
                    if (CellValue == null && !StartPayment(Index)) continue;
                    int Col = Composer.ColFromIndex(Row, j);
                    if (Composer.GetColHidden(Col)) continue;

                    if (Col > b)
                    {
                        b = Col;
                        break;
                    }
                }
            }

            return b;

        }

        /// <summary>
        /// Collects shape anchors depth first. A shape with its own anchor is added and its
        /// children are not visited; a shape without one contributes the anchors of its children,
        /// numbered from 1.
        /// </summary>
        static void ReadTypes(List<TClientAnchor> QuotedName, TShapeProperties TotalBytes)
        {
            if (TotalBytes.Anchor != null)
            {
                QuotedName.Add(TotalBytes.Anchor);
                return;
            }

            for (int i = 1; i <= TotalBytes.ChildrenCount; i++)
            {
                ReadTypes(QuotedName, TotalBytes.Children(i));
            }
        }

        /// <summary>
        /// Returns the last column to print. It starts from the last used column, moves right while
        /// text in that column overflows into the next ones, and is then pushed further by merged
        /// ranges and by the right edge of printable shapes. Chart sheets always give 1.
        /// </summary>
        private int OpenWebsite()
        {
            if (Composer.SheetType == TSheetType.Chart) return 1;

            // SetLength here and RemoveAt in the finally block are paired, so RemoveAt runs even
            // when an exception leaves the block.
            EpochNumber.SetLength();
            try
            {
                // Sets up metrics, the right-to-left flag and a width cache over row 1 and every
                // column up to FlxConsts.Max_Columns + 1, as range index 0 with a single
                // dictionary slot.
                OnNavigatedTo(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);


                // Last column whose width is not zero; the overflow extension below never goes
                // past it.
                int LastWidthCol = SkipAssembly();
                TUIRectangle PageRect = EpochNumber.AnyChar; //Original Style of the page
                SaveAsync();
                int b = WriteArray();

                int MaxRow = FlxConsts.Max_Rows;
                // MaxRow starts at FlxConsts.Max_Rows, so only the column side of the merged scan
                // matters here.
                ConvertToInt(ref MaxRow, ref b);
                // Merged ranges are stored for every row and one column past b. RemoveInstance and
                // ContextFactory can then answer for the neighbour column that the overflow checks
                // look at.
                TestOneC(new TXlsCellRange(1, 1, Composer.RowCount, b + 1), 0);

                // Coordinates in this block are unscaled points, because Event8 is forced to 1 for
                // every measuring call. ColLeft and ColRight bound column b.
                if (b > 0)
                {
                    double ColLeft = 0;
                    for (int c = 1; c < b; c++)
                    {
                        ColLeft += CheckVersion(c);
                    }

                    double ColRight = ColLeft + CheckVersion(b);
                    double RowTop = 0;
                    double RowBottom = 0;


                    int RowCount = Composer.RowCount;
                    if (RowCount > 0)
                    {
                        // RowTop and RowBottom bound the current row. The height of row i + 1 is
                        // added at the end of each pass, so the band always matches row i.
                        RowBottom += Composer.GetRowHeight(1, true) / Clustered;
                        DebuggerTarget Spilled = new DebuggerTarget();
                        bool Done = false;

                        for (int i = 1; i <= RowCount; i++)
                        {
                            // Empty or hidden rows cannot spill text and are skipped, but the row
                            // band still moves down.
                            if (Composer.IsEmptyRow(i) || Composer.GetRowHeight(i, true) == 0)
                            {
                                RowTop = RowBottom;
                                if (i < RowCount)
                                    RowBottom += Composer.GetRowHeight(i + 1, true) / Clustered;
                                continue;
                            }

                            do
                            {

                                // Measures what reaches column b of row i. ColorJob.Calendars
                                // limits the search for neighbour text to the left. Political is
                                // false, so UnpackPointer paints nothing and InactiveIf only
                                // records covered cells in Spilled.
                                TUIRectangle CellRect = TUIRectangle.FromLTRB(ColLeft, RowTop, ColRight, RowBottom);
                                double OldScale = Event8;
                                try
                                {
                                    Event8 = 1.0; //no need to correct rect1 now.
                                    CheckCounts(b, i, b, i, CellRect, PageRect, Spilled, false, false, ColorJob.Calendars, FragmentData.Always);
                                }
                                finally
                                {
                                    Event8 = OldScale;
                                }


                                Done = true;
                                // Spilled holds (i, b) once text has run out of column b to its
                                // right. b then moves past zero-width columns while their keys are
                                // still set, ColRight grows by the first non-zero width found, and
                                // the row is measured again. Example: text from column 4 running
                                // through hidden column 5 into column 6, 40 points wide, makes b 6
                                // and widens the band by 40. b carries over to later rows.
                                if (b < LastWidthCol && Spilled.ContainsKey(EventLogTarget.TestAsDouble(i, b)))
                                {
                                    ColLeft = ColRight;
                                    double j = 0;
                                    for (; j == 0 && (b < LastWidthCol && Spilled.ContainsKey(EventLogTarget.TestAsDouble(i, b))); b++, j = CheckVersion(b))
                                    {
                                    }
                                    ColRight += j;
                                    Done = false;
                                }

                            } while (!Done);

                            RowTop = RowBottom;
                            if (i < RowCount)
                                RowBottom += Composer.GetRowHeight(i + 1, true) / Clustered;
                        }
                    }

                }

                
                int Obj;
                int ObjCount = Composer.ObjectCount;
                // Only printable, visible shapes that are not comments count. Every anchor in a
                // group can push b out to its Col2.
                for (Obj = 1; Obj <= ObjCount; Obj++)
                {
                    TShapeProperties s = Composer.GetObjectProperties(Obj, false);
                    if (!s.Print || !s.Visible || (s.ObjectType == TObjectType.Comment)) continue;

                    List<TClientAnchor> Anchors = new List<TClientAnchor>();
                    ReadTypes(Anchors, s); //finds all anchors

                    foreach (TClientAnchor Anchor in Anchors)
                    {
                        if (Anchor != null && Anchor.Col2 > b) b = Anchor.Col2;
                    }
                }

                return b;
            }
            finally
            {
                EpochNumber.RemoveAt();
            }
        }

        /// <summary>
        /// Walks down from FlxConsts.Max_Columns + 1 to the first column with non-zero width, and
        /// returns 0 when every column has zero width. Widths come through CheckVersion, so the
        /// cache is used where it covers.
        /// </summary>
        int SkipAssembly()
        { 
            int b = FlxConsts.Max_Columns + 1;
            for (; b > 0 && CheckVersion(b) == 0; b--)
            {
            }

            return b;
        }

        /// <summary>
        /// Whether a row shows anything. It needs non-zero height, and then either a row format
        /// with a fill or border, or a visible column holding a value or such a format. UrlFor
        /// calls it from the bottom up.
        /// </summary>
        private bool Alternating(int OtherId)
        {
            if (Composer.GetRowHeight(OtherId, true) == 0) return false;
            if (StartPayment(Composer.GetRowFormat(OtherId))) return true;
            for (int ColIndex = Composer.ColCountInRow(OtherId); ColIndex > 0; ColIndex--)
            {
                int Index = -1;
                object CellValue = Composer.GetCellValueIndexed(OtherId, ColIndex, ref Index);
                if (CellValue == null && !StartPayment(Index)) continue;

                int EventId = Composer.ColFromIndex(OtherId, ColIndex);
                if (Composer.GetColHidden(EventId)) continue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Last row to print: the last row Alternating accepts, raised by merged ranges and by the
        /// bottom anchor row of printable shapes. Chart sheets give 1. A sheet where no row
        /// qualifies gives 0 unless merges or shapes raise it.
        /// </summary>
        private int UrlFor()
        {
            if (Composer.SheetType == TSheetType.Chart) return 1;

            int b = Composer.RowCount;
            SaveAsync();

            for (; b > 0 && !Alternating(b); b--)
            {}

            int MaxCol = FlxConsts.Max_Columns;
            // MaxCol starts at FlxConsts.Max_Columns, so only the row side of the merged scan
            // matters here.
            ConvertToInt(ref b, ref MaxCol);

            int Obj, ObjCount = Composer.ObjectCount;
            for (Obj = 1; Obj <= ObjCount; Obj++)
            {
                TShapeProperties Shape = Composer.GetObjectProperties(Obj, false);
                if (!Shape.Print || !Shape.Visible || (Shape.ObjectType == TObjectType.Comment)) continue;

                List<TClientAnchor> Anchors = new List<TClientAnchor>();
                ReadTypes(Anchors, Shape); //finds all anchors

                foreach (TClientAnchor Anchor in Anchors)
                {
                    if (Anchor != null && Anchor.Row2 > b) b = Anchor.Row2;
                }
            }

            return b;

        }

        /// <summary>
        /// Cell value as printed, with centre-across expansion on.
        /// </summary>
        private object ReadOverrides(int RequireSsl, int Matching)
        {
            return GetNextFolding(RequireSsl, Matching, true);
        }

        /// <summary>
        /// Returns the value a cell shows on paper. A cell that belongs to a merged or
        /// centre-across range but is not its top-left gives null. A cell in a hidden column or
        /// zero-height row gives null unless it is merged, so a merge that starts in a hidden line
        /// still shows its text.
        /// </summary>
        private object GetNextFolding(int SetOnly, int Interfaces, bool OpenRecent)
        {
            bool IsMerged;
            TXlsCellRange Range = ContextFactory(SetOnly, Interfaces, OpenRecent, out IsMerged);
            if (SetOnly != Range.Top || Interfaces != Range.Left) return null; //cell is merged


            if (
                Composer.GetColHidden(Interfaces) || Composer.GetRowHeight(SetOnly, true) == 0)
                if (!IsMerged) return null;

            return Composer.GetCellValue(SetOnly, Interfaces);
        }

        /// <summary>
        /// Blank test used by the overflow and edge checks.
        /// </summary>
        private bool ReadChar(int IfMatchETag, int HasScopes)
        {
            return DoSquare(IfMatchETag, HasScopes, true);
        }

        /// <summary>
        /// True when the cell shows nothing: no value, or an empty string or rich string.
        /// Coordinates at or below 0, or past the sheet limits plus one, return false. That makes
        /// the left and right scans in CheckCounts stop at the sheet edge.
        /// </summary>
        private bool DoSquare(int TypeLoadHelper, int FillSelection, bool NotIncluded)
        {
            //we don't want to return false if r < topVisibleRow or c < leftVisibleCol because this cell might go into view.
            if (TypeLoadHelper <= 0 || FillSelection <= 0 || TypeLoadHelper > FlxConsts.Max_Rows + 1
                || FillSelection > FlxConsts.Max_Columns + 1)
                return false;

            object Value = GetNextFolding(TypeLoadHelper, FillSelection, NotIncluded);
            return Value == null || ((Value is string || Value is TRichString) && Value.ToString().Length == 0);
        }

        /// <summary>
        /// A cell can join a centre-across run when its row or column is hidden, or when it is
        /// centre-across itself.
        /// </summary>
        private bool HasProperties(int SourceTypes, int LastCallToGo)
        {
            if (
                Composer.GetRowHeight(SourceTypes, true) <= 0 ||
                Composer.GetColWidth(LastCallToGo, true) <= 0
                ) return true;

            return IsSynthetic.CountAggregate(SourceTypes, LastCallToGo) == THFlxAlignment.center_across_selection;
        }
        #endregion
        #region Read from Dictionaries

        /// <summary>
        /// Merged or centre-across range covering the cell, with expansion on. The out flag is true
        /// only for ranges found in the merged dictionary.
        /// </summary>
        private TXlsCellRange GetPayLoad(int CopyMerged, int TranslationKey, out bool TheTextBox)
        {
            return ContextFactory(CopyMerged, TranslationKey, true, out TheTextBox);
        }

        /// <summary>
        /// True when the cell lies in a merged range stored for the current print range;
        /// centre-across runs are not stored. TestOneC must have run for CloudSetup.
        /// </summary>
        public bool RemoveInstance(int Passives, int AccessorSecond)
        {
            return TrueBlock[CloudSetup].ContainsKey(EventLogTarget.TestAsDouble(Passives, AccessorSecond));
        }

        /// <summary>
        /// Returns a range the caller may change. A row or column of 0 (a heading cell) gives that
        /// single cell, a stored merged range is cloned, and any other cell gives itself.
        /// InferenceScore is true only for stored merged ranges, never for centre-across growth.
        /// </summary>
        public TXlsCellRange ContextFactory(int HasPublicKey, int NonceContext, bool NormalizedUri, out bool InferenceScore)
        {
            TXlsCellRange payLoad = null;

            InferenceScore = false;
            if (HasPublicKey == 0 || NonceContext == 0)
                return new TXlsCellRange(HasPublicKey, NonceContext, HasPublicKey, NonceContext);

            InferenceScore = TrueBlock[CloudSetup].TryGetValue(EventLogTarget.TestAsDouble(HasPublicKey, NonceContext), out payLoad);

            if (!InferenceScore) 
                payLoad = new TXlsCellRange(HasPublicKey, NonceContext, HasPublicKey, NonceContext);
            else
                payLoad = (TXlsCellRange)payLoad.Clone(); //We don't want to reuse the saved range because the caller might modify it.


            //If the row is centered across selection, all cells in the row have to return a merged cell, so we have to do this
            //or else we will print things weird.
            if (NormalizedUri)
            {
                // A centre-across cell grows right while the next column is blank and either
                // hidden or centre-across, but not past one column beyond the row's last stored
                // cell. Example: row 3 has cells in columns 1 to 3, column 1 holds centre-across
                // text and columns 2 and 3 are blank centre-across. Right goes 1, 2, 3 and stops
                // there unless column 4 is hidden.
                if (IsSynthetic.CountAggregate(HasPublicKey, NonceContext) == THFlxAlignment.center_across_selection)
                {
                    int ColCount = Composer.ColCountInRow(HasPublicKey);
                    int LastCol = 0;
                    if (ColCount > 0) LastCol = Composer.ColFromIndex(HasPublicKey, ColCount);

                    for (; payLoad.Right <= LastCol && DoSquare(HasPublicKey, payLoad.Right + 1, false) && HasProperties(HasPublicKey, payLoad.Right + 1); payLoad.Right++)
                    {}
                }
            }

            return payLoad;
        }
        #endregion

        /// <summary>
        /// Returns the height of the row headings.
        /// </summary>
        protected double ToCode()
        {
            // Heading row height in points at the current scale. A positive HeadingRowHeight is
            // used as given and 0 falls back to 250; both pass through the row divisor and Event8.
            // A negative value measures the default font once at 72 dpi, with the scale applied
            // through the font, and keeps the result in EnqueuedKeys until DispatchCommit.
            double Height = 250;
            if (IsSynthetic.HeadingRowHeight > 0) Height = IsSynthetic.HeadingRowHeight;
            if (IsSynthetic.HeadingRowHeight < 0)
            {
                if (EnqueuedKeys > 0) return EnqueuedKeys;

                TFlxFont f = Composer.GetDefaultFontNormalStyle;
                TUIFont HeadingFont = Setters.GetActiveChain(f, Event8);
                EnqueuedKeys = HeadingFont.GetHeight(72);
                return EnqueuedKeys;
            }

            return Height / Clustered * Event8;
        }

        protected double ReadForType(int IsRunning)
        {
            // Drawn height of one row; rows reporting height 0 give 0.
            return Composer.GetRowHeight(IsRunning, true) / Clustered * Event8;
        }

        protected double ValidateTag(int IsXrds, int ReadBufferFull)
        {
            // Signed distance between the tops of two rows. Rows from IsXrds to ReadBufferFull - 1
            // are added; when ReadBufferFull is smaller, rows ReadBufferFull to IsXrds - 1 are
            // subtracted. Example: (3, 5) gives h3 + h4, (5, 3) gives -(h3 + h4) and equal rows
            // give 0. This lets callers place a merged cell that starts above an area.
            double Result = 0;
            for (int i = IsXrds; i < ReadBufferFull; i++)
            {
                Result += Composer.GetRowHeight(i, true) / Clustered * Event8;
            }

            for (int i = IsXrds - 1; i >= ReadBufferFull; i--)
            {
                Result -= Composer.GetRowHeight(i, true) / Clustered * Event8;
            }

            return Result;
        }


        /// <summary>
        /// Stores the merged cell ranges that intersect the given range.
        /// </summary>
        protected void TestOneC(TXlsCellRange Typename, int IsDelegate)
        {
            // Replaces dictionary IsDelegate. Each cell where a merged range overlaps Typename is
            // mapped to the whole merged range, not the clipped part. Example: merge B2:D4 and a
            // range starting at column C store cells C2 to D4, all pointing to B2:D4, so a lookup
            // at C3 still finds column B. TrueBlock must already have a slot at that index.
            TrueBlock[IsDelegate] = new DictionaryKey();

            TCellMergedState State = TCellMergedState.Init();
            while (true)
            {
                TXlsCellRange Payload = Composer.CellMergedNext(ref State);
                if (Payload == null) break;
                int FirstCol = Math.Max(Payload.Left, Typename.Left); //intersection
                int LastCol = Math.Min(Payload.Right, Typename.Right);
                int FirstRow = Math.Max(Payload.Top, Typename.Top);
                int LastRow = Math.Min(Payload.Bottom, Typename.Bottom);

                for (int c = FirstCol; c <= LastCol; c++)
                {
                    for (int r = FirstRow; r <= LastRow; r++)
                    {
                        TrueBlock[IsDelegate][EventLogTarget.TestAsDouble(r, c)] = Payload;
                    }
                }
            }
        }

		protected void MakeDelete(TXlsCellRange OpCounters)
		{
            // Widens the cached widths so they cover OpCounters. When the range starts left of the
            // cache or ends past it, the cache is rebuilt over the union and every width is read
            // again from the file. Example: after OnNavigatedTo empties the cache at column 1, a
            // range over columns 1 to 10 gives EventName 1 and ten widths.
            int[] IsArray = Something;
            int n1 = EventName;

			if (OpCounters.Left < EventName || OpCounters.Right > EventName + Something.Length)
			{
                EventName = Math.Min(n1, OpCounters.Left);
                int n2 = Math.Max(OpCounters.Right, n1 + IsArray.Length);
                Something = new int[n2 - EventName + 1];
				for (int i = EventName; i < EventName + Something.Length; i++)
				{
                    Something[i - EventName] = Composer.GetColWidth(i, true);
				}
			}
		}

        private void LoadList(int PauseRequested, TXlsCellRange InnerSteps, int DeleteLayer, int BindableWidth)
        {
            // Builds the object list for print range PauseRequested from the range and the given
            // row and column counts, then lets it read the file. GetMemberValue queries it for
            // each page of that range.
            DoubleOBjNull[PauseRequested] = new Launchpad3(DeleteLayer, BindableWidth, InnerSteps);
            DoubleOBjNull[PauseRequested].TestMapRegex(IsSynthetic);
        }

        /// <summary>
        /// Returns the width of the column headings.
        /// </summary>
        protected double MergeDoc(int EscapedValue)
        {
            // Heading column width in points at the current scale. A positive HeadingColWidth is
            // used as given and 0 falls back to 920, both through the column divisor, Event8 and
            // InsertColumns. A negative value measures the widest digit repeated one more time
            // than the digits of EscapedValue, the last row number to label, and caches it by that
            // number. Example: for row 1500, five copies of the widest digit are measured.
            double Width = 920;
            if (IsSynthetic.HeadingColWidth > 0) Width = IsSynthetic.HeadingColWidth;

            if (IsSynthetic.HeadingColWidth < 0)
            {
                TFlxFont f = Composer.GetDefaultFontNormalStyle;
                TUIFont HeadingFont = Setters.GetActiveChain(f, Event8);

                if (Int32N > 0 && RoleId == EscapedValue)
                    return Int32N;

                Int32N = HeadingFont.GetWidth(new string(TestIfContext(HeadingFont), IsListType(EscapedValue) + 1), 72, TFlxReadingOrder.LeftToRight);
                RoleId = EscapedValue;
                return Int32N;
            }

            return Width / ScanInterval * Event8 * InsertColumns;
        }

        private char TestIfContext(TUIFont ModuleName)
        {
            // Widest decimal digit in the font at 72 dpi. On a tie the lower digit stays, because
            // only a strictly wider one replaces it.
            char FooMode = '0';
            double MaxWidth = 0;

            for (char j = '0'; j <= '9'; j++)
            {
                double Width = ModuleName.GetWidth(j.ToString(),72, TFlxReadingOrder.LeftToRight);
                if (Width > MaxWidth)
                {
                    FooMode = j;
                    MaxWidth = Width;
                }
            }

            return FooMode;
        }


        //fast version for uni-character.
        private int IsListType(int IsInternal)
        {
            // Digit count through the string length, so 1500 gives 4; a negative number would
            // include its minus sign.
            return IsInternal.ToString().Length;
        }

        //get the width of the index1 column
        protected double CheckVersion(int RuntimeValue)
        {
            // Drawn width of one column at the current scale. It comes from the cache when the
            // column lies inside it, and from the file otherwise; zero-width columns give 0.
            if (RuntimeValue >= EventName && RuntimeValue - EventName < Something.Length)
            {
                return Something[RuntimeValue - EventName] / ScanInterval * Event8;
            }

            return Composer.GetColWidth(RuntimeValue, true) / ScanInterval * Event8;
        }

        /// <summary>
        /// Gets the width of a range of columns
        /// </summary>
        protected double Matching(int EmployerIds, int DummyProp)
        {
            // Signed distance between the left edges of two columns, built like ValidateTag: (2,
            // 4) gives w2 + w3, and (4, 2) gives -(w2 + w3).
            double Result = 0;

            for (int c = EmployerIds; c < DummyProp; c++)
            {
                Result += CheckVersion(c);
            }

            for (int c = EmployerIds - 1; c >= DummyProp; c--)
            {
                Result -= CheckVersion(c);
            }

            return Result;
        }

        #endregion
        #region GridLines

        private TUIRectangle TruncateAfter(int HasLoadError, int TotalBytesSent, ref TUIRectangle AllEndpoints,
            ref TXlsCellRange ResponseNonce)
        {
            // Rectangle of the cell at row HasLoadError and column TotalBytesSent, when range
            // ResponseNonce starts at the top-left of AllEndpoints. On right-to-left sheets the
            // columns run leftwards from the right edge. Cells above or left of the range get
            // negative offsets through the signed sums.
            if (SymbolReader)
            {
                double j = CheckVersion(TotalBytesSent);
                return new TUIRectangle(AllEndpoints.Right - Matching(ResponseNonce.Left, TotalBytesSent) - j,
                    AllEndpoints.Top + ValidateTag(ResponseNonce.Top, HasLoadError),
                    j,
                    ReadForType(HasLoadError));
            }

            return new TUIRectangle(AllEndpoints.Left + Matching(ResponseNonce.Left, TotalBytesSent),
                AllEndpoints.Top + ValidateTag(ResponseNonce.Top, HasLoadError),
                CheckVersion(TotalBytesSent),
                ReadForType(HasLoadError)
                );
        }

        #endregion

        #region AddAnchor
        /// <summary>
        /// Returns the rectangle for an anchor, not checking if the anchor is to be printed or not.
        /// </summary>
        public TUIRectangle LastError(TXlsCellRange ProfileName, TUIRectangle SkipLockedRows, TClientAnchor OnlyInC)
        {
            // Rectangle of a shape anchor inside a drawn range. Dx offsets are fractions of their
            // column width out of 1024, and Dy offsets are fractions of their row height out of
            // 255. Example: Dx1 = 512 in a 60-point column adds 30 points. On right-to-left sheets
            // the left edge comes from Col2 and the right edge from Col1, both measured from the
            // rectangle's right.
            if (SymbolReader)
            {
                return TUIRectangle.FromLTRB(
                    SkipLockedRows.Right - (Matching(ProfileName.Left, OnlyInC.Col2) + OnlyInC.Dx2 * CheckVersion(OnlyInC.Col2) / 1024),
                    SkipLockedRows.Top + ValidateTag(ProfileName.Top, OnlyInC.Row1) + OnlyInC.Dy1 * ReadForType(OnlyInC.Row1) / 255,
                    SkipLockedRows.Right - (Matching(ProfileName.Left, OnlyInC.Col1) + OnlyInC.Dx1 * CheckVersion(OnlyInC.Col1) / 1024),
                    SkipLockedRows.Top + ValidateTag(ProfileName.Top, OnlyInC.Row2) + OnlyInC.Dy2 * ReadForType(OnlyInC.Row2) / 255);
            }

            return TUIRectangle.FromLTRB(
                SkipLockedRows.Left + Matching(ProfileName.Left, OnlyInC.Col1) + OnlyInC.Dx1 * CheckVersion(OnlyInC.Col1) / 1024,
                SkipLockedRows.Top + ValidateTag(ProfileName.Top, OnlyInC.Row1) + OnlyInC.Dy1 * ReadForType(OnlyInC.Row1) / 255,
                SkipLockedRows.Left + Matching(ProfileName.Left, OnlyInC.Col2) + OnlyInC.Dx2 * CheckVersion(OnlyInC.Col2) / 1024,
                SkipLockedRows.Top + ValidateTag(ProfileName.Top, OnlyInC.Row2) + OnlyInC.Dy2 * ReadForType(OnlyInC.Row2) / 255
                );
        }
        #endregion

        #region DrawText
        internal static double WrapXml(int ConnectFailure, out bool OutputCache, bool CustomerÆøå)
        {
            // Rotation 0 to 90 stays as is, and 91 to 180 becomes 90 minus the value, so 135 gives
            // -45. Negative values, values past 180 and the stacked value all give 0. The
            // right-to-left flag flips the sign except for exactly 90 and 180, so 135 then gives
            // 45.
            OutputCache = ConnectFailure == 255; //stacked

            double j = CustomerÆøå && ConnectFailure != 90 && ConnectFailure != 180 ? -1 : 1;

            if (ConnectFailure < 0) return 0;
            if (ConnectFailure <= 90) return j * ConnectFailure;
            if (ConnectFailure <= 180) return j * (90 - ConnectFailure);
            return 0;
        }

        private TRichString DelegateName(int CorAppDomain2)
        {
            // Column heading label: the number in R1C1 mode, the column letters otherwise.
            string Text = IsSynthetic.OptionsR1C1 ? CorAppDomain2.ToString(CultureInfo.CurrentCulture) :
                TCellAddress.EncodeColumn(CorAppDomain2);
            return new TRichString(Text, new TRTFRun[0], Composer);
        }

        private TRichString WriteModuleTo(int IsMacro)
        {
            // Row heading label in the current culture.
            return new TRichString(IsMacro.ToString(CultureInfo.CurrentCulture), new TRTFRun[0], Composer);

        }
        #endregion

        #region DrawConditionalFormats

        /// <summary>
        /// Returns the size of the text for the specified font.
        /// </summary>
        private TUISize TestTwelve(TUIFont AssetFilenames, Int128 SupportedTypes, out double MessagesSent)
        {
            // Measures text at the current scale with the same helper used for cell text. Descent
            // is returned so header and footer fragments can share a baseline.
            return PngSerializer.BuildAnyQuery(EpochNumber, Setters, Event8, AssetFilenames, SupportedTypes, out MessagesSent);
        }


        #endregion

        #region CommonRec

        /// <summary>
        /// Draws a cell.
        /// </summary>
        private void CheckCounts(int InputProperty, int IsAlive, int Verifier, int BlobString, TUIRectangle QuoteName, TUIRectangle YadisLocation, DebuggerTarget CheckpointTag, bool Political, bool CurrentView, ColorJob SpawnKind, FragmentData ServiceUris)
        {
            // No file means nothing to draw. The defaults below still apply to heading cells when
            // a file exists.
            if (Composer == null) return;

            // Inner cell margin in points. Example: a CellMarginFactor of 2 at scale 1 gives 2 *
            // 72 / 100 = 1.44.
            double scaleFactor = IsSynthetic.CellMarginFactor * TheRequest * Event8/100.0;
            // These defaults are what heading cells (row or column 0) keep, because only real
            // cells replace them below.
            bool WillWrap = false;
            bool IsText = false;
            bool IsGeneralAlign = false;
            THFlxAlignment HAlign = THFlxAlignment.general;
            TVFlxAlignment VAlign = TVFlxAlignment.bottom;
            double Rotation = 0;
            bool Stacked = false;
            bool ShrinkToFit = false;
            double NumericValue = 0;
            TUIColor FeColor = Colors.Black;
            TFlxFont fnt = Composer.GetDefaultFont;
            CielFixture FontStyle = new CielFixture(TFlxFontStyles.None);
            DestinationFoo TextAlign = DestinationFoo.LinkHtml;
            ParserContext Orientation = ParserContext.Rsclean;
            double TextPaddingCorrection = 0;
            double IconWidth = 0;
            bool HideValues = false;
            TRichString CellText = new TRichString();
            TFlxReadingOrder ReadingOrder = TFlxReadingOrder.Context;
            
            TAdaptativeFormats cf = null;
            bool CellMerged = false;
            
            // Real cells first find the merged or centre-across range they belong to. With
            // CurrentView set, a merged cell is not drawn at all.
            if (IsAlive > 0 && InputProperty > 0)
            {
                TXlsCellRange Payload = GetPayLoad(IsAlive, InputProperty, out CellMerged);
                if (CellMerged && CurrentView) return;
                // Centre-across runs are not in the merged dictionary, so the cells a run covers
                // are marked in CheckpointTag here. TestNestedOr then skips the vertical gridlines
                // inside the run.
                if (!CellMerged && Payload.Right > InputProperty && CheckpointTag != null)
                {
                    for (int d = InputProperty; d < Payload.Right; d++)
                        CheckpointTag[EventLogTarget.TestAsDouble(IsAlive, d)] = null;
                }

                // The rectangle grows to the whole range. Horizontally it moves left by the
                // columns before this one, or on right-to-left sheets by the columns after it;
                // vertically it moves up by the rows above.
                if (SymbolReader)
                {
                    if (Payload.Left != Payload.Right)
                        QuoteName.Width = Matching(Payload.Left, Payload.Right + 1);
                    if (InputProperty < Payload.Right)
                        QuoteName.X -= Matching(InputProperty + 1, Payload.Right + 1);
                }
                else
                {
                    if (InputProperty > Payload.Left)
                        QuoteName.X -= Matching(Payload.Left, InputProperty);
                    if (Payload.Left != Payload.Right)
                        QuoteName.Width = Matching(Payload.Left, Payload.Right + 1);
                }

                if (IsAlive > Payload.Top)
                    QuoteName.Y -= ValidateTag(Payload.Top, IsAlive);
                if (Payload.Top != Payload.Bottom)
                    QuoteName.Height = ValidateTag(Payload.Top, Payload.Bottom + 1);

                //We got the bounds of the mergedcell, but if we are painting the second cell
                // we return, since we proccessed that in the first one.
                if (InputProperty > Payload.Left || IsAlive > Payload.Top)
                {
                    // The top-left cell gets the already grown rectangle. Being at the origin, it
                    // does not move the rectangle again.
                    CheckCounts(Payload.Left, Payload.Top, Verifier, BlobString, QuoteName, YadisLocation, 
                        CheckpointTag, Political, CurrentView, SpawnKind, ServiceUris);
                    return;
                }

                object CellValue = ReadOverrides(IsAlive, InputProperty);
                TFormula Formula = CellValue as TFormula;
                // With formula text shown the formula string is drawn; otherwise its cached result
                // is.
                if (Formula != null)
                {
                    if (CreateIndexes)
                        CellValue = Formula.Text;
                    else
                        CellValue = Formula.Result;
                }

                TDrawingConditionalFormat PrivateData;
                TFlxFormat Format = FromAll(IsAlive, InputProperty, CellMerged, Political, out PrivateData);
                ReadingOrder = Format.ReadingOrder;

                // SetPrelight sets the alignment default from the value type before the format's
                // own horizontal alignment is applied.
                SetPrelight(CellValue, Format, ref IsText, ref NumericValue, ref TextAlign);

                WillWrap = Format.WillWrap;
                // Non-text values only wrap when their number format itself contains a line break.
                if (!IsText)
                {
                    if (WillWrap && !Format.Format.Contains("\n")) WillWrap = false;
                }

                FeColor = Format.Font.Color.ToColor(IsSynthetic, Colors.Black);
                // A copy of the font is used, so later style changes do not touch the format.
                fnt = (TFlxFont)Format.Font.Clone();

                // Data bars and icons are drawn before the text. They may hide the value and
                // reserve IconWidth on the left.
                if (Political) GetBaseImage(IsSynthetic, Format, PrivateData, fnt, QuoteName, scaleFactor,
                                out IconWidth, out HideValues);

                FontStyle = new CielFixture(Format.Font.Style);

                Rotation = WrapXml(Format.Rotation, out Stacked, SymbolReader);
            
                // Shrinking is ignored when the format also wraps.
                ShrinkToFit = Format.ShrinkToFit && !Format.WillWrap;

                HAlign = Format.HAlignment;
                // An explicit horizontal alignment overrides the type default. General keeps the
                // default and sets IsGeneralAlign.
                AutoRegister(HAlign, ref TextAlign, out IsGeneralAlign);

                VAlign = Format.VAlignment;
                OnMouseDown(VAlign, Rotation, ref Orientation);

                bool Created, Converted;
                // The number format may change the text colour. cf carries adaptive parts whose
                // separators are applied on the next line.
                CellText = TFlxNumberFormat.FormatValue(CellValue, Format.Format, ref FeColor, Composer, out Created, out Converted, out cf);

                if (cf != null && !cf.IsEmpty) CellText = new TRichString(cf.ApplySeparators(CellText.ToString()));

                CellText = RequestHeaders.FromObjectUri(CellText, ParamTypes, Format.ReadingOrder, Button);

                // Each indent level adds a fixed multiple of the default font's space width to the
                // left padding.
                if (Format.Indent != 0)
                    TextPaddingCorrection = Format.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(IsSynthetic) * 0.743;
            }

            // Row headings of rows whose height is not automatic are drawn bold and navy.
            if (InputProperty == 0 && IsAlive > 0 && !IsSynthetic.GetAutoRowHeight(IsAlive))
            {
                fnt.Style |= TFlxFontStyles.Bold;
                FeColor = Colors.Navy;
            }

            // Headings are centred. The corner cell (0, 0) keeps empty text.
            if (InputProperty == 0 || IsAlive == 0)
            {
                TextAlign = DestinationFoo.ScriptHtml;

                if (IsAlive == 0 && InputProperty != 0) CellText = DelegateName(InputProperty);
                else if (IsAlive != 0) CellText = WriteModuleTo(IsAlive);
            }

            // A blank cell draws no text of its own, but text from a neighbour may run into it.
            // ReadChar is false for headings, so they skip this block.
            if (ReadChar(IsAlive, InputProperty))
            {
                //Look to the left for text that overflows into this cell.
                if (SpawnKind != ColorJob.WwwForm)
                {
                    // Unless only the right side is wanted, the nearest non-blank stored cell to
                    // the left is found. If TestSort lets it overflow, that cell is drawn in its
                    // own rectangle, computed relative to this one, so the part of its text that
                    // reaches here is painted.
                    int LeftIndex;
                    for (LeftIndex = IsSynthetic.ColToIndex(IsAlive, InputProperty) - 1;
                        LeftIndex > 0 && ReadChar(IsAlive, IsSynthetic.ColFromIndex(IsAlive, LeftIndex));
                        LeftIndex--)
                    {
                    }

                    if (LeftIndex > 0)
                    {
                        int LeftCol = IsSynthetic.ColFromIndex(IsAlive, LeftIndex);
                        if (TestSort(IsAlive, LeftCol))
                        {
                            double LeftX1, LeftX2;
                            WriteOid(InputProperty, ref QuoteName, LeftCol, out LeftX1, out LeftX2);
                            CheckCounts(LeftCol, IsAlive, Verifier, BlobString, TUIRectangle.FromLTRB(LeftX1, QuoteName.Top,
                                LeftX2, QuoteName.Bottom), YadisLocation, CheckpointTag, Political, CurrentView, SpawnKind, ServiceUris);
                        }

                    }
                }

                //Look to the right for text that overflows into this cell.
                if (SpawnKind != ColorJob.Calendars)
                {
                    // Unless only the left side is wanted, the nearest non-blank stored cell at or
                    // after this column is found, within the row's cell count. If SubscribeCore
                    // lets it overflow leftwards, it is drawn the same way.
                    int RightIndex;
                    for (RightIndex = IsSynthetic.ColToIndex(IsAlive, InputProperty);
                        RightIndex > 0 && (RightIndex <= IsSynthetic.ColCountInRow(IsAlive)) && ReadChar(IsAlive, IsSynthetic.ColFromIndex(IsAlive, RightIndex));
                        RightIndex++)
                    {
                    }

                    if (RightIndex > 0 && RightIndex <= IsSynthetic.ColCountInRow(IsAlive))
                    {
                        int RightCol = IsSynthetic.ColFromIndex(IsAlive, RightIndex);
                        if (SubscribeCore(IsAlive, RightCol))
                        {
                            double RightX1, RightX2;
                            WriteOid(InputProperty, ref QuoteName, RightCol, out RightX1, out RightX2);
                            CheckCounts(RightCol, IsAlive, Verifier, BlobString,
                                TUIRectangle.FromLTRB(RightX1, QuoteName.Top, RightX2, QuoteName.Bottom), YadisLocation, CheckpointTag, Political, CurrentView, SpawnKind, ServiceUris);
                        }
                    }
                }

                // The blank cell is finished once its neighbours have been drawn.
                return;
            }

            // An icon from a conditional format takes IconWidth from the left of the text area.
            TUIRectangle TextRect = IconWidth > (double)0 ? new TUIRectangle(QuoteName.Left + IconWidth, QuoteName.Top, QuoteName.Width - IconWidth, QuoteName.Height) : QuoteName;

            // When painting the main data, ProcessNext with row and column here and ShouldBeSelect
            // after the text enclose each cell's output on the drawing target.
            if(Political && ServiceUris == FragmentData.Always)
                EpochNumber.ProcessNext(BlobString, Verifier);

            if (!HideValues)
            {
                // The text and its reading order are wrapped together for the layout helpers.
                Int128 TextToDraw = new Int128(CellText, ReadingOrder);


                UnpackPointer(Composer, EpochNumber, Setters, Event8, ParamTypes, this, InputProperty, IsAlive, ref TextRect,
                    ref YadisLocation, CheckpointTag,
                    Political, CurrentView, scaleFactor, WillWrap, IsGeneralAlign,
                    HAlign, VAlign, Rotation, Stacked, fnt, ref FeColor, ref FontStyle, ref TextAlign, Orientation,
                    TextPaddingCorrection, TextToDraw, CellMerged, IsText, NumericValue, cf, ShrinkToFit, SymbolReader);
            }
            if (Political && ServiceUris == FragmentData.Always)
                EpochNumber.ShouldBeSelect();
        }


        private void WriteOid(int JsonEncode, ref TUIRectangle BuiltinTypes,
             int IsUnrealized, out double IsDesktopWin32, out double RouteIterator)
        {
            // Horizontal bounds of column IsUnrealized when the given rectangle is column
            // JsonEncode. Example: current column 5, other column 3, each column 50 points wide:
            // x1 = Left - 100 and x2 = Left - 50. On right-to-left sheets the same offsets are
            // taken leftwards from the right edge.
            if (SymbolReader)
            {
                IsDesktopWin32 = BuiltinTypes.Right - Matching(JsonEncode, IsUnrealized + 1);
                RouteIterator = BuiltinTypes.Right - Matching(JsonEncode, IsUnrealized);
            }
            else
            {
                IsDesktopWin32 = BuiltinTypes.Left + Matching(JsonEncode, IsUnrealized);
                RouteIterator = BuiltinTypes.Left + Matching(JsonEncode, IsUnrealized + 1);
            }
        }
        private double GenerateValue(double IsAutoInc, double TopFrames)
        {
            // On right-to-left sheets TopFrames is left plus right of the area, so x maps to
            // TopFrames - x. Example: area 0 to 500, x = 120 becomes 380.
            if (!SymbolReader) return IsAutoInc;
            return TopFrames - IsAutoInc;
        }

        //Must be called BEFORE cropping
        private void GetBaseImage(ExcelFile SerializedType, TFlxFormat HasChildNodes, TDrawingConditionalFormat WordNavigator, 
            TFlxFont NextTableName, TUIRectangle LogToConsole, double Handled, out double VerifiedEmail, out bool Ordered)
        {
            // Draws the data bar and icon of a cell's conditional format. With no conditional data
            // nothing is drawn and nothing is hidden. Either feature can hide the value, icons
            // only appear for unrotated text, and VerifiedEmail receives the width the icon takes.
            VerifiedEmail = 0;
            Ordered = false;
            if (WordNavigator == null) return;

            if (WordNavigator.DataBar.HasDataBar)
            {
                if(!Ordered) Ordered = WordNavigator.DataBar.HideValues;
                ToQueryString(WordNavigator, LogToConsole);
            }

            if (WordNavigator.IconSet.HasIcon && HasChildNodes.Rotation == 0)
            {
                if (!Ordered) Ordered = WordNavigator.IconSet.HideValues;
                SetName(HasChildNodes, WordNavigator, NextTableName, LogToConsole, out VerifiedEmail);
            }
        }

        private void ToQueryString(TDrawingConditionalFormat IsArbiterOnly, TUIRectangle Counter2)
        {
            // Draws a data bar inside the cell with a 1-point margin; DataBar.Rectangle gives the
            // bar as fractions of the inner area. Example: a 52-point cell with Left 0.25 and
            // Width 0.5 has an inner width of 50, so the bar starts 13.5 points in and is 25
            // points wide. A zero-width bar still draws its axis, and nothing is drawn when the
            // height is not positive.
            double Margin = 1;
            TUIRectangle r = IsArbiterOnly.DataBar.Rectangle;
            double BarWidth = (Counter2.Width - Margin * 2) * r.Width;
            if (BarWidth < 0) return;

            TUIColor AxisColor = IsArbiterOnly.DataBar.AxisColor;
            if (AxisColor.IsEmpty && BarWidth == 0) return;

            double BarHeight = (Counter2.Height - Margin * 2) * r.Height;
            if (BarHeight <= 0) return;

            TUIRectangle BarRect = new TUIRectangle(Counter2.Left + Margin + (Counter2.Width - Margin * 2) * r.Left,
                Counter2.Top + Margin + (Counter2.Height - Margin * 2) * r.Top, BarWidth, BarHeight);

            EpochNumber.ForwardTo(Counter2);

            if (BarWidth > 0)
            {
                using (TUIPen BorderPen = ValuesFor(IsArbiterOnly.DataBar.BorderColor))
                using (TUIBrush FillBrush = AddBeforeStart(BarRect, IsArbiterOnly.DataBar.FillColor,
                         IsArbiterOnly.DataBar.IsGradient, IsArbiterOnly.DataBar.IsRightToLeft))
                {
                    EpochNumber.Repeat1(BorderPen, FillBrush, BarRect.Left, BarRect.Top, BarRect.Width, BarRect.Height);
                }
            }

            // The axis is a dashed vertical line over the full cell height, at the rectangle's
            // left fraction, or at its right fraction for right-to-left bars.
            if (!IsArbiterOnly.DataBar.AxisColor.IsEmpty)
            {
                using (TUIPen AxisPen = TUIPen.Create(IsArbiterOnly.DataBar.AxisColor, 0.8))
                {
                    AxisPen.DashStyle = TUIDashStyle.Dash;
                    double AxisEdge;

                    if (!IsArbiterOnly.DataBar.IsRightToLeft)
                    {
                        AxisEdge = IsArbiterOnly.DataBar.Rectangle.Left;
                    }
                    else
                        AxisEdge = IsArbiterOnly.DataBar.Rectangle.Right;

                    double AxisPos = AxisEdge;
                    double AxisX = Counter2.Left + Margin + (Counter2.Width - 2 * Margin) * AxisPos;



                    EpochNumber.WrapComment(AxisPen, AxisX, Counter2.Top, AxisX, Counter2.Bottom);
                }
            }
        }

        private TUIPen ValuesFor(TUIColor Throttle)
        {
            // Border pen for the bar, or null when no border colour is set.
            if (Throttle.IsEmpty) return null;
            return TUIPen.Create(Throttle, 0.5);
        }

        private TUIBrush AddBeforeStart(TUIRectangle AsBsonMinKey, TUIColor IncrementValue, bool MaxPageSize, bool IntendedFiles)
        {
            // Bar fill: none for an empty colour, otherwise a solid brush, or a gradient between
            // the colour and white whose direction follows the bar's direction.
            if (IncrementValue.IsEmpty) return null;

            if (MaxPageSize)
            {
                if (IntendedFiles)
                {
                    return TUILinearGradientBrush.Create(AsBsonMinKey, TUIColor.FromArgb(255, 255, 255),
                        IncrementValue, 0.0, false);
                }
                else
                {
                    return TUILinearGradientBrush.Create(AsBsonMinKey, IncrementValue,
                        TUIColor.FromArgb(255, 255, 255), 0.0, false);
                }
            }

            return TUISolidBrush.Create(IncrementValue);
        }

        private void SetName(TFlxFormat ScriptPack, TDrawingConditionalFormat UniversalTime, TFlxFont Insertions, TUIRectangle ShowRoot, out double MediaPath)
        {
            // Places a square icon at the cell's left margin. Its side is the height of a text
            // measure in the cell font minus two 1.5-point margins. MediaPath returns the side
            // plus both margins, so the text starts after it. Example: a measured height of 15
            // gives a 12-point icon with 15 points reserved.
            TUIFont IconFont = Setters.GetActiveChain(Insertions, Event8);

            double Margin = 1.5;

            double IconSize = EpochNumber.TestFalseFalse(Int128.SpinOutHigh, IconFont, null).Height - 2 * Margin;
            double IconTop = ShowRoot.Top + Margin;
            double IconLeft = ShowRoot.Left + Margin;

            // Centre places the icon midway; bottom, justify and distributed put it one margin
            // above the bottom; top keeps the top margin.
            switch (ScriptPack.VAlignment)
            {
                case TVFlxAlignment.center:
                    IconTop = (ShowRoot.Top + ShowRoot.Bottom - IconSize) / 2;
                    break;

                case TVFlxAlignment.bottom:
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    IconTop = ShowRoot.Bottom - IconSize - Margin;
                    break;

                case TVFlxAlignment.top:
                    break;
            }
            EpochNumber.ForwardTo(ShowRoot);
            TUIRectangle IconRect = new TUIRectangle(IconLeft, IconTop, IconSize, IconSize);
            new DockContainer(EpochNumber).NotifyHit(IconRect, UniversalTime.IconSet.Icon.IconSet, UniversalTime.IconSet.Icon.IconNumber);
            MediaPath = IconSize + 2 * Margin;

        }

        public static void SetPrelight(object Placement, TFlxFormat EqualsKeyword, ref bool KeepRule, ref double LoginName, ref DestinationFoo InfoLink)
        {
            // Sets the default alignment and flags from the value type, with the mapping shown in
            // AutoRegister. Booleans and errors are centred, numbers and other types go right, and
            // strings go left unless Int128.ShouldEqual accepts the text, which puts them right.
            // Only strings set KeepRule. A number keeps its value in LoginName only when its
            // format is empty, text (@) or general, so TestMySql10 can later cut its digits.
            TCellType RecentEvents = TExcelTypes.ObjectToCellType(Placement);
            switch (RecentEvents)
            {
                case TCellType.Bool:
                case TCellType.Error:
                    InfoLink = DestinationFoo.ScriptHtml;
                    break;

                case TCellType.String:
                case TCellType.Unknown:
                    string Text;
                    string RichText = (string)(Placement as TRichString);
                    if (RichText != null) Text = RichText;
                    else Text = Placement as string;

                    if (Text != null && Int128.ShouldEqual(Text, true)) InfoLink = DestinationFoo.LastModified;
                    else InfoLink = DestinationFoo.LinkHtml;
                    KeepRule = true;
                    break;

                case TCellType.Number:
                    if (EqualsKeyword.Format == null || EqualsKeyword.Format.Length == 0 || EqualsKeyword.Format == "@"
                        || String.Equals(EqualsKeyword.Format, "general", StringComparison.OrdinalIgnoreCase))
                    {
                        LoginName = Convert.ToDouble(Placement, CultureInfo.CurrentCulture);
                    }
                    InfoLink = DestinationFoo.LastModified;
                    break;

                default:
                    InfoLink = DestinationFoo.LastModified;
                    break;
            }
        }

        internal static void OnMouseDown(TVFlxAlignment TreeNodes, double HasOverloads, ref ParserContext OptAttributes)
        {
            // Top maps to Fullname, centre to Ampersand and bottom to Rsclean. Justify and
            // distributed map to Fullname only for unrotated text; otherwise the passed value
            // stays.
            switch (TreeNodes)
            {
                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    if (HasOverloads == 0)
                    {
                        OptAttributes = ParserContext.Fullname;
                    }
                    break;

                case TVFlxAlignment.top:
                    OptAttributes = ParserContext.Fullname;
                    break;

                case TVFlxAlignment.center:
                    OptAttributes = ParserContext.Ampersand;
                    break;

                case TVFlxAlignment.bottom:
                    OptAttributes = ParserContext.Rsclean;
                    break;
            }
        }

        internal static void AutoRegister(THFlxAlignment JobFiles, ref DestinationFoo DoubleNull, out bool ParentGroup)
        {
            // Left, centre (centre across selection included) and right set the text alignment.
            // General sets ParentGroup and keeps the type default from SetPrelight; other
            // alignments keep it as well.
            ParentGroup = false;
            switch (JobFiles)
            {
                case THFlxAlignment.left:
                    DoubleNull = DestinationFoo.LinkHtml;
                    break;

                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    DoubleNull = DestinationFoo.ScriptHtml;
                    break;

                case THFlxAlignment.right:
                    DoubleNull = DestinationFoo.LastModified;
                    break;

                case THFlxAlignment.general:
                    ParentGroup = true;
                    break;
            }
        }
        private static ReadingMode AsImage(LeafCmplx128 IsJson, CsrfToken IsConstrained, double OffLabel, TUIFont PreviousChar, double FillColor)
        {
            // Fills the width with '#' signs. The count is the width divided by one sign's width;
            // it is 15 when a sign measures 0 wide, and never below 0. Example: 40 points and a
            // 6-point sign give six signs, 36 points wide.
            Int128 Hash = new Int128((TRichString)"#", TFlxReadingOrder.Context);
            double Descent;
            
            TUISize HashSize = PngSerializer.BuildAnyQuery(IsJson, IsConstrained, OffLabel, PreviousChar, Hash, out Descent);
            int n = HashSize.Width == 0? 15: (int)(FillColor/HashSize.Width);
            if (n < 0) n = 0;

            return new ReadingMode(new Int128(new TRichString(new string('#', n)), TFlxReadingOrder.Context),
                false, HashSize.Width * n, HashSize.Height, null);
        }

        /// <summary>
        /// Returns the number formatted with as many digits as fit in the given width, or "#" signs if it doesn't fit.
        /// </summary>
        public static ReadingMode TestMySql10(LeafCmplx128 CanDragDrop, CsrfToken TheString2, double ReverseOrder,
            TUIFont LockHandler, double ExpiredMessage, double TiltFactor, double ABoolean)
        {
            // Zero is not shortened and always gets the '#' fill.
            if (ExpiredMessage == 0d) return AsImage(CanDragDrop, TheString2, ReverseOrder, LockHandler, TiltFactor);

            TUISize BestSize = new TUISize(0, 0);
            Int128 Best = null;
            // Binary search on significant digits. Mid runs over 0 to 15 and formats with G(Mid +
            // 1), keeping the longest text narrower than TiltFactor minus two margins. This
            // assumes more digits never measure narrower. Example: a 50-point cell with 2-point
            // margins has a 46-point limit; the first try is G8, then the search halves up or
            // down. If even one digit does not fit, '#' signs are used.
            int High = 15;
            int Depth = 0;

            while (Depth <= High)
            {
                int Mid = (High + Depth)/2;

                string Text = ExpiredMessage.ToString("G" + (Mid + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);

                Int128 Candidate = new Int128(new TRichString(Text), TFlxReadingOrder.Context);
                double Descent;

                TUISize Size = PngSerializer.BuildAnyQuery(CanDragDrop, TheString2, ReverseOrder, LockHandler,
                    Candidate, out Descent);
                
                if (Size.Width > TiltFactor - 2 * ABoolean )
                {
                    High = Mid - 1;
                }
                else
                {
                    Best = Candidate;
                    BestSize = Size;
                    Depth = Mid + 1;
                }
            }

            if (Best != null) return new ReadingMode(Best, false, BestSize.Width, BestSize.Height, null);

            return AsImage(CanDragDrop, TheString2, ReverseOrder, LockHandler, TiltFactor);
        }

        /// <summary>
        /// Draws the text of a cell in a rectangle, taking care of rotation, wrapping, shrinking and overflow into neighbor cells.
        /// </summary>
        internal static void UnpackPointer(ExcelFile ZipCode, LeafCmplx128 CanSplit, CsrfToken KeyRemapMode, double InnerContent,
            bool PrimaryAddress, Attendee BodyString, int Translate, int DecimalValue,
            ref TUIRectangle IsChildContext, ref TUIRectangle HostScreen, DebuggerTarget InitialType, 
            bool LoadedTriggers, bool PipelineItems, double CallZone,
            bool PrimaryKey, bool RequestUrl, THFlxAlignment CanBeSet, TVFlxAlignment Projections, double Relations,
            bool HasNext, TFlxFont InnerValidator, ref TUIColor KeepFileOpen,
            ref CielFixture ResourceFiles, ref DestinationFoo PingWindow, ParserContext IsBsonSymbol, double GlobalSettings, Int128 AutoPostBack,
            bool Siblings, bool IsAttached, double IsExpando, TAdaptativeFormats SwitchSections,bool SemicolonToken, bool Strict)
        {
            TUIFont DeleteToken = KeyRemapMode.GetActiveChain(InnerValidator, ResourceFiles.DefaultMode * InnerContent);

            // Sine and cosine of the rotation feed the fit test below and the line placement in
            // WhenAny.
            double FloatVersion = Math.Sin(Relations*Math.PI/180);
            double CosAlpha = Math.Cos(Relations*Math.PI/180);

            // Adaptive formats only take part when painting.
            TAdaptativeFormats Formats = LoadedTriggers ? SwitchSections : null;


            double FoundationPath = 1.0;
            // The indent padding moves the text area's left edge right and narrows it by the same
            // amount.
            TUIRectangle PaddedRect = new TUIRectangle(IsChildContext.Left + GlobalSettings, IsChildContext.Top,
                IsChildContext.Width - GlobalSettings, IsChildContext.Height);
            TUISize TextSize; Iterator Lines; DefaultMaker LineInfo;
            // ToRegex lays the text out into lines and measures it; no lines ends the call.
            RequestHeaders.ToRegex(CanSplit, KeyRemapMode, InnerContent, PaddedRect,
                CallZone, PrimaryKey, Relations, HasNext, AutoPostBack, DeleteToken, Formats,
                out TextSize, out Lines, out LineInfo);

            if (Lines.Count <= 0) return;

            if (Lines.Count == 1 && (SemicolonToken || !IsAttached)) //If we are doing more than one line, trust painting area
            {
                // A single line that is shrunk, or is not text, gets a width test. The available
                // width is the cell width, or for rotated text the height over the absolute sine
                // minus the line height times cosine over sine. Example: at 90 degrees in a
                // 60-point-high cell the available width is 60.
                double Reimburse = IsChildContext.Width;
                if (Relations != 0)
                {
                    double Layers = IsChildContext.Height / Math.Abs(FloatVersion);

                    Reimburse = Layers - Lines[0].StringHeap*CosAlpha/Math.Abs(FloatVersion);
                }

                // When too wide, shrink-to-fit scales the line and the text size by the available
                // width minus both margins over the line width, capped at 1. Otherwise the line is
                // replaced by a shorter number or '#' signs from TestMySql10. Example: a 120-point
                // line with 58 points available and 2-point margins scales by 0.45.
                if (Lines[0].Gen0Size > Reimburse)
                {
                    if (SemicolonToken)
                    {
                        if (Lines[0].Gen0Size > 0.0)
                            FoundationPath = (Reimburse - 2*CallZone)/Lines[0].Gen0Size;

                        if (FoundationPath > 1) FoundationPath = 1;
                        Lines[0].Gen0Size *= FoundationPath;
                        Lines[0].StringHeap *= FoundationPath;
                        TextSize.Width *= FoundationPath;
                        TextSize.Height *= FoundationPath;
                    }
                    else
                        Lines[0] = TestMySql10(CanSplit, KeyRemapMode, InnerContent,
                            DeleteToken, IsExpando, Reimburse, CallZone);
                }
            }

            double[] XOffsets; double[] YOffsets;

            // WhenAny computes the per-line offsets and the rectangle the text really covers, and
            // may update the text alignment.
            TUIRectangle definedRect = RequestHeaders.WhenAny(out XOffsets, out YOffsets, AutoPostBack, IsBsonSymbol, ref PingWindow,
                GlobalSettings, Relations, IsChildContext, CallZone, TextSize, RequestUrl,
                HasNext, FloatVersion, CosAlpha, Lines, ZipCode.Linespacing, Projections, Strict);
            // Wrapped, merged and shrunk text never overflows, so when CurrentView asks only for
            // overflowing text these cells stop here.
            if (PrimaryKey || Siblings || SemicolonToken)
            {
                if (PipelineItems) return;
            }

            // Clipping starts as the cell less the margin on both sides.
            TUIRectangle ClipRect = new TUIRectangle(IsChildContext.Left + CallZone, IsChildContext.Top,
                IsChildContext.Width - 2*CallZone, IsChildContext.Height);
            
            // Only single-line, unmerged, unshrunk text in a real column may grow its clip into
            // blank neighbours through InactiveIf, which also records the cells it covers.
            if (!PrimaryKey && !Siblings && Translate >= 0 && !SemicolonToken)
            {
                BodyString.InactiveIf(Translate, DecimalValue, InitialType, PingWindow, ref ClipRect,
                    ref definedRect);
            }

            // Painting only happens when LoadedTriggers is set and there is text; measuring calls
            // end after InactiveIf.
            if (LoadedTriggers && AutoPostBack.CounterName > 0)
                RequestHeaders.RemoveItemAt(ZipCode, CanSplit, KeyRemapMode, InnerContent, PrimaryAddress,
                    ref IsChildContext, ref HostScreen, ref ClipRect, ref definedRect, CallZone, CanBeSet, Projections, Relations,
                     KeepFileOpen, ResourceFiles, AutoPostBack, TextSize, Lines,
                    DeleteToken, LineInfo, XOffsets, YOffsets, FoundationPath);
        }

        /// <summary>
        /// Detects if there are merged cells, non blank cells or cells with conditional formatting that pass the given endpoints.
        /// The specified endpoints might end between joint cells and this will adjust the leftMost, rightMost... variables.
        /// </summary>
        public void InactiveIf(int MovementType, int TestClient, DebuggerTarget MethodCount, DestinationFoo Nested, ref TUIRectangle EmailValidator,
                ref TUIRectangle HasRows)
        {
            // Grows the clip EmailValidator over blank neighbours while the laid-out text HasRows
            // still sticks out on that side. The first pass grows toward higher columns and the
            // second toward lower ones. Each pass is skipped when the alignment equals the value
            // cast from 0 or 2 (swapped on right-to-left sheets), or when TestSort or
            // SubscribeCore refuses the overflow.
            int Spot = MovementType + 1;
            DestinationFoo FormOther = (DestinationFoo)(SymbolReader ? 0 : 2);

            if (Nested != FormOther)
            {
                // Each step adds the next column's width and, on the side that grows leftwards on
                // screen, moves X left. It stops at a merged cell, a non-blank cell, the edge of
                // the width cache or the sheet limit. The cell before Spot is marked, so the
                // origin column is marked as soon as text reaches its right neighbour.
                if (TestSort(TestClient, MovementType))
                    while (DelayBind(ref HasRows, ref EmailValidator, SymbolReader) && (Spot < Something.Length + EventName
                        && Spot >= EventName && Spot <= FlxConsts.Max_Columns + 1 && ReadChar(TestClient, Spot)) )
                    {
                        if (RemoveInstance(TestClient, Spot)) break;
                        double ColWidth;
                        ColWidth = CheckVersion(Spot);
                        EmailValidator.Width += ColWidth;
                        if (SymbolReader)
                            EmailValidator.X -= ColWidth;

                        if (MethodCount != null)
                            MethodCount[EventLogTarget.TestAsDouble(TestClient, Spot - 1)] = null;
                        Spot++;
                    }
            }

            Spot = MovementType - 1;

            DestinationFoo OtherAlign = (DestinationFoo)(SymbolReader ? 2 : 0);

            if (Nested != OtherAlign)
            {
                // Leftward pass. Here Spot itself is marked, so the origin column is never marked
                // by this pass.
                if (SubscribeCore(TestClient, MovementType))
					while (DelayBind(ref HasRows, ref EmailValidator, !SymbolReader) && (Spot < Something.Length + EventName && Spot >= EventName && Spot <= FlxConsts.Max_Columns + 1 && ReadChar(TestClient, Spot)))
                    {
                        if (RemoveInstance(TestClient, Spot)) break;
                        double PrevColWidth;
                        PrevColWidth = CheckVersion(Spot);

                        EmailValidator.Width += PrevColWidth;
                        if (!SymbolReader)
                        {
                            EmailValidator.X -= PrevColWidth;
                        }
                        if (MethodCount != null)
                            MethodCount[EventLogTarget.TestAsDouble(TestClient, Spot)] = null;
                        Spot--;                    
                    }
            }
        }

		private bool DelayBind(ref TUIRectangle LineHeight, ref TUIRectangle CurrentTool, bool Tagger)
		{
			// True while the text still passes the clip on the left (Tagger) or on the right.
			if (Tagger) return LineHeight.Left < CurrentTool.Left;
			return LineHeight.Right > CurrentTool.Right;
		}

        /// <summary>
        /// Finds the last row and column that fit in the page starting at the given cell.
        /// </summary>
        protected void AppendVDir(int JoinType, int ReadSymbols, out int EmittedEvents, out int Mapped3,
            TXlsCellRange HasFiles, TUIRectangle Flags64, JobStoreCMT Factory)
        {
            // Finds where a page starting at row JoinType and column ReadSymbols ends.
            // Keep-together is set to 100 percent, so no earlier break is suggested and that
            // result is dropped.
            int Unused;
            TranslateTake(JoinType, out EmittedEvents, HasFiles, Flags64, Factory, 100, out Unused);
            GetContentType(ReadSymbols, out Mapped3, HasFiles, Flags64, Factory, 100, out Unused);
        }

        private void AddHtml(int ClientState, out int ExpandedIcon, TXlsCellRange Capabilities, TUIRectangle CustomState, JobStoreCMT CreatedOnUtc)
        {
            int Unused;
            // Row-only version of AppendVDir, used for page counting.
            TranslateTake(ClientState, out ExpandedIcon, Capabilities, CustomState, CreatedOnUtc, 100, out Unused);
        }

        private void GetParentPanel(int OptionalInput, out int HasGet, TXlsCellRange LocationsBag, TUIRectangle StartsWithAny, JobStoreCMT DBProvider)
        {
            int Unused;
            // Column-only version of AppendVDir, used for page counting.
            GetContentType(OptionalInput, out HasGet, LocationsBag, StartsWithAny, DBProvider, 100, out Unused);
        }


        private void TranslateTake(int CurrentProcess, out int AXFormats, TXlsCellRange IsThreadSafe, TUIRectangle OtherIds, JobStoreCMT ChildPopup, int CreatedAt,
            out int Symbols)
        {
            // Row direction of BeforeAfter. The page spans its top to bottom; the repeated titles
            // run from the first title row to the last one valid for a page starting at
            // CurrentProcess; CreatedAt is the keep-together percent.
            BeforeAfter(CurrentProcess, out AXFormats,
                IsThreadSafe.Top, IsThreadSafe.Bottom, IsThreadSafe.Bottom, OtherIds.Top, OtherIds.Height, OtherIds.Bottom,
                ChildPopup.LastPrepareId, ChildPopup.UpdateReserved(CurrentProcess), CreatedAt, out Symbols, true);
        }

        private void GetContentType(int ShellVersion, out int SaveAs, TXlsCellRange AddressFamily, TUIRectangle Annotations, JobStoreCMT HasClrType, int ZipFileName,
            out int EventCategory)
        {

            // Column direction. The range's bottom row is passed, so the row heading width matches
            // the widest row number.
            BeforeAfter(ShellVersion, out SaveAs,
                AddressFamily.Left, AddressFamily.Right, AddressFamily.Bottom, Annotations.Left, Annotations.Width, Annotations.Right,
                HasClrType.CorModule, HasClrType.GetSources(ShellVersion), ZipFileName, out EventCategory, false);
        }

        private double ShouldContain(int IsArbiter, bool UserName)
        {
            // Size of one line in the direction being walked: row height or column width.
            if (UserName) return ReadForType(IsArbiter);
            return CheckVersion(IsArbiter);
        }

        private bool SetMetaInfo(bool MaxColor)
        {
            // Whether the sheet is fit to a fixed number of pages in that direction, vertical for
            // rows.
            if (MaxColor) return Composer.PrintNumberOfVerticalPages != 0;
            return Composer.PrintNumberOfHorizontalPages != 0;

        }

        private bool ApplyRectangle(int ValuePlusTwo, bool States)
        {
            // Whether a manual page break follows that row or column.
            if (States) return Composer.HasHPageBreak(ValuePlusTwo);
            return Composer.HasVPageBreak(ValuePlusTwo);
        }

        private void BeforeAfter(int ModelResult, out int AutoHideDelay, int OAuthChannel, int FinalValue, int RequestToken, double FlowDirection,
             double UsingToken, double BirthdayDT, int WrittenEvents, int TitleLast, int IndexValue, out int TestRegister, bool IsBoundary)
        {
            // Finds the last row or column (IsBoundary selects rows) on a page starting at
            // ModelResult. The running edge a starts at the page start, adds the heading and the
            // repeated titles, then each line. The page ends before the line that passes the page
            // end, or at a manual break. Example: page from 0 to 100, 30-point rows, no headings
            // or titles, start 1: rows 1 to 3 reach 90, row 4 reaches 120, so the page ends at 3.
            TestRegister = -1;
            

            double a = FlowDirection;

            if (Composer.PrintHeadings)
            {
                if (IsBoundary)
                    a += ToCode();
                else
                    a += MergeDoc(RequestToken);
            }
            int i;

            for (i = WrittenEvents; i <= TitleLast; i++)
            {
                a += ShouldContain(i, IsBoundary);
            }

            AutoHideDelay = FinalValue;

            // Once the page is fuller than IndexValue percent, every line end is a candidate for a
            // keep-together break. The lowest keep level wins, and later lines win ties. Example:
            // at 50 percent on a 100-point page of 30-point rows, rows 2 and 3 become candidates.
            int HardEnds = -1;
            bool FoundABreak = false;

            for (int d = ModelResult; d <= FinalValue; d++)
            {
                if (IndexValue < 100 && a > FlowDirection + UsingToken * IndexValue / 100 && d > ModelResult)
                {
                    int KeepLevel = IsBoundary ? Composer.GetKeepRowsTogether(d - 1) : Composer.GetKeepColsTogether(d - 1);

                    if (HardEnds == -1 || KeepLevel <= HardEnds)
                    {
                        HardEnds = KeepLevel;
                        TestRegister = d - 1;
                    }
                }

                a += ShouldContain(d, IsBoundary);

                // Manual breaks count only when the sheet is not fit to a number of pages in this
                // direction. && binds tighter than ||, so passing the page end always breaks.
                if (a > BirthdayDT || (!Composer.PrintToFit || !SetMetaInfo(IsBoundary)) && (d > ModelResult && ApplyRectangle(d - 1, IsBoundary)))
                {
                    AutoHideDelay = d - 1;
                    FoundABreak = true;
                    break;
                }
            }

            // A keep-together candidate only matters when the page really broke; when the rest
            // fits, TestRegister is -1.
            if (!FoundABreak) TestRegister = -1;

            // A page always holds at least its first line, even one taller than the page, so every
            // page walk advances.
            if (AutoHideDelay < ModelResult) AutoHideDelay = ModelResult;
        }

        protected TXlsMargins GetSentences3(TUIRectangle Layouts)
        {
            // Returns the file's print margins, widened where the printable area NotMaster lies
            // inside Layouts. Margins are in inches and rectangles in hundredths of an inch, so
            // both are compared in points. Example: a printable area 25 units from the paper's
            // left and a 0.1 inch left margin: 7.2 points is less than 18, so the margin becomes
            // 0.25. Header and footer distances follow the top and bottom edges.
            TXlsMargins Printout = Composer.GetPrintMargins();

            //If margins are too small, we print inside the crop area, so we have to shrink margins.
            double c = TheRequest; double wd = TheRequest; 

            if (Printout.Left * c < (NotMaster.Left - Layouts.Left) / 100 * TheRequest)
                Printout.Left = (NotMaster.Left - Layouts.Left) / 100 * TheRequest / c;
            if (Printout.Top * wd < (NotMaster.Top - Layouts.Top) / 100 * TheRequest)
                Printout.Top = (NotMaster.Top - Layouts.Top) / 100 * TheRequest / wd;

            if (Printout.Right * c < (Layouts.Right - NotMaster.Right) / 100 * TheRequest)
                Printout.Right = (Layouts.Right - NotMaster.Right) / 100 * TheRequest / c;
            if (Printout.Bottom * wd < (Layouts.Bottom - NotMaster.Bottom) / 100 * TheRequest)
                Printout.Bottom = (Layouts.Bottom - NotMaster.Bottom) / 100 * TheRequest / wd;

            if (Printout.Header * wd < (NotMaster.Top - Layouts.Top) / 100 * TheRequest)
                Printout.Header = (NotMaster.Top - Layouts.Top) / 100 * TheRequest / wd;
            if (Printout.Footer * wd < (Layouts.Bottom - NotMaster.Bottom) / 100 * TheRequest)
                Printout.Footer = (Layouts.Bottom - NotMaster.Bottom) / 100 * TheRequest / wd;

            return Printout;

        }

        /// <summary>
        /// Calculates current scale and print rectangle.
        /// </summary>
        private void RemoveOrThrow(TXlsCellRange DateTime2, TUIRectangle AgeSpecified, TUIRectangle IsImported, JobStoreCMT FnMode)
        {
            // Sets Event8 for a range. With fit-to-page, a first guess is the smaller of the two
            // ratios of page size minus headings over range size, times pages, capped at 100
            // percent; a direction with 0 pages does not limit it. The guess then drops 1 percent
            // at a time until the page count fits or reaches 10. Otherwise PrintScale is used.
            // Example: 1000 points wide on a 500-point page, one page wide, gives 50.
            double g = 0.0;
            if ((Composer.PrintToFit) && (IsImported.Right > IsImported.Left)
                && (IsImported.Bottom > IsImported.Top) && DateTime2.ColCount > 0 && DateTime2.RowCount > 0)
            {

                // The sizes for the first guess are taken at scale 1.
                Event8 = 1; //scale

                double RangeWidth = Matching(DateTime2.Left, DateTime2.Right); //Excel size of selection
                double RangeHeight = ValidateTag(DateTime2.Top, DateTime2.Bottom); //excel size.

                double HeadingWidth = 0;
                double HeadingHeight = 0;
                if (Composer.PrintHeadings)
                {
                    HeadingWidth += MergeDoc(DateTime2.Bottom);
                    HeadingHeight += ToCode();
                }

                double HScale = 100;
                if (RangeWidth > 0)
                    HScale = 100 * (Composer.PrintNumberOfHorizontalPages) * (IsImported.Right - IsImported.Left - HeadingWidth) / RangeWidth;

                
                if (Composer.PrintNumberOfHorizontalPages == 0) HScale = 100;

                double VScale = 100;
                if (RangeHeight > 0)
                    VScale = 100 * (Composer.PrintNumberOfVerticalPages) * (IsImported.Bottom - IsImported.Top - HeadingHeight) / RangeHeight;

                if (Composer.PrintNumberOfVerticalPages == 0) VScale = 100;


                g = Math.Min(HScale, VScale);
                if (g > 100) g = 100;

                bool Fits = false;
                if (g > 10)
                {
                    do
                    {
                        Event8 = g / 100;
                        // Heading sizes are cached per scale, so the caches are cleared before
                        // pages are counted again.
                        DispatchCommit();
                        int hPages, vPages;
                        TryReadNext(DateTime2, IsImported, out hPages, out vPages, FnMode);


                        Fits = (hPages <= Composer.PrintNumberOfHorizontalPages || Composer.PrintNumberOfHorizontalPages == 0) &&
                            (vPages <= Composer.PrintNumberOfVerticalPages || Composer.PrintNumberOfVerticalPages == 0);

                        if (!Fits) g -= 1;
                        if (g <= 10) break;
                    } while (!Fits);
                }
            }
            else
                g = Composer.PrintScale;

            // Any scale, fitted or given, ends up between 10 and 400 percent.
            if (g < 10) g = 10;
            if (g > 400) g = 400;

            Event8 = g / 100;
            DispatchCommit();
        }

        private TUIRectangle GetRegisterSet(TUIRectangle Architecture)
        {
            // Page rectangle in points: the paper rectangle converted from hundredths of an inch,
            // less the margins from GetSentences3, which are kept in TokenLength for headers and
            // footers.
            TokenLength = GetSentences3(Architecture);

            TUIRectangle Result;
            double XMult = TheRequest; double YMult = TheRequest; 
            Result = TUIRectangle.FromLTRB(
                Architecture.Left / 100 * TheRequest + TokenLength.Left * XMult,
                Architecture.Top / 100 * TheRequest + TokenLength.Top * YMult,
                Architecture.Right / 100 * TheRequest - TokenLength.Right * XMult,
                Architecture.Bottom / 100 * TheRequest - TokenLength.Bottom * YMult);

            return Result;
        }

        private void TryReadNext(TXlsCellRange ValueIndex, TUIRectangle IsReadonly, out int Account, out int ReadWriteProp, JobStoreCMT Opened)
        {
            // Counts pages across and down by walking page ends with AddHtml for rows and
            // GetParentPanel for columns. A chart sheet, or a range with no rows or no columns,
            // counts as 1 by 1. Each step starts after the previous page's last line, and
            // BeforeAfter never ends a page before its first line, so both loops finish.
            if (Composer.SheetType == TSheetType.Chart)
            {
                Account = 1;
                ReadWriteProp = 1;
                return;
            }

            ReadWriteProp = 0;
            if (ValueIndex.Top <= ValueIndex.Bottom)
            {
                int Row = ValueIndex.Top;
                do
                {

                    int MaxLines;
                    AddHtml(Row, out MaxLines, ValueIndex, IsReadonly, Opened);
                    ReadWriteProp = ReadWriteProp + 1;
                    Row = MaxLines + 1;
                } while (Row <= ValueIndex.Bottom);
            }

            Account = 0;
            if (ValueIndex.Left <= ValueIndex.Right)
            {
                int Col = ValueIndex.Left;

                do
                {
                    int CharCount2;
                    GetParentPanel(Col, out CharCount2, ValueIndex, IsReadonly, Opened);
                    Account = Account + 1;
                    Col = CharCount2 + 1;

                } while (Col <= ValueIndex.Right);
            }

            if (ReadWriteProp == 0 || Account == 0)
            {
                ReadWriteProp = 1;
                Account = 1;
            }
        }

        public void TestQueryNin()
        {
            // Makes the font cache ready: it is created when missing and reset with BuildFactory
            // otherwise.
            if (Setters == null) Setters = new CsrfToken();
            else
                Setters.BuildFactory();
        }

        public void ClickHandler()
        {
            // Replaces the font cache with what AddKeyword returns. The static helpers call this
            // in finally after TestQueryNin.
            if (Setters != null) Setters = Setters.AddKeyword();
        }

        /// <summary>
        /// Whether the file marks any rows, and on the next line any columns, to be kept together.
        /// </summary>
        private bool GetPopDelta() { return IsSynthetic.HasKeepRowsTogether(); }
        private bool AddNoGCObject() { return IsSynthetic.HasKeepColsTogether(); }
        #endregion

        #region Prepare

        public TXlsCellRange[] ToGenerator(TXlsCellRange BlargPlus3)
        {
            // Returns the ranges to print. Chart sheets give A1 only. A range with any coordinate
            // at or below 0 means the print area is used. Its ranges are sorted with CodeAction,
            // honouring left-to-right print order, and whole-row or whole-column references are
            // cut to the printed extent. With no print area, or one without ranges, rows 1 to
            // StateStack and columns 1 to StateValue are used. Any other range is returned as
            // given.
            bool OldIgnore = Composer.IgnoreFormulaText;
            try
            {
                IsSynthetic.IgnoreFormulaText = true;
                if (Composer.SheetType == TSheetType.Chart)
                    return (new TXlsCellRange[] { new TXlsCellRange(1, 1, 1, 1) });

                TXlsCellRange Range = BlargPlus3;
                if (Range.Left <= 0 || Range.Right <= 0 || Range.Top <= 0 || Range.Bottom <= 0)
                {
                    TXlsNamedRange PrintArea = IsSynthetic.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Area), -1, IsSynthetic.ActiveSheet);
                    if (PrintArea != null)
                    {
                        TXlsCellRange[] Ranges = PrintArea.GetRanges(IsSynthetic);
                        if (Ranges == null || Ranges.Length == 0)
                            Range = new TXlsCellRange(1, 1, StateStack, StateValue);
                        else
                        {
                            bool LeftToRight = (Composer.PrintOptions & TPrintOptions.LeftToRight) != 0;
                            IComparer<TXlsCellRange> Comparer;
                            if (Ranges.Length > 0)
                            {
                                Comparer = new CodeAction(LeftToRight);
                                Array.Sort(Ranges, Comparer);
                            }

                            foreach (TXlsCellRange Tuple in Ranges)
                            {
                                // Example: a print area A:C runs from row 1 to FlxConsts.Max_Rows
                                // + 1, so its bottom becomes the last printed row.
                                if (Tuple.Top == 1 && Tuple.Bottom >= FlxConsts.Max_Rows + 1)
                                    Tuple.Bottom = StateStack;

                                if (Tuple.Left == 1 && Tuple.Right >= FlxConsts.Max_Columns + 1)
                                    Tuple.Right = StateValue;
                            }
                            return Ranges;
                        }
                    }
                    else
                        Range = new TXlsCellRange(1, 1, StateStack, StateValue);
                }

                return new TXlsCellRange[] { Range };
            }
            finally
            {
                Composer.IgnoreFormulaText = OldIgnore;
            }
        }
        #endregion
        #region Print

        #region Helper functions

        private void OnNavigatedTo(TXlsCellRange CanExecute, int TargetResult, int NewLineChars)
        {
            // Prepares per-range state: the unit divisors from the display metrics, the
            // formula-width factor, the right-to-left flag, the range index and the format reader.
            // Index 0 starts a new set of ranges: TrueBlock gets NewLineChars slots and the width
            // cache is emptied at the range's left column. The cache is then widened over the
            // range, so later indexes only add columns.
            ScanInterval = ExcelMetrics.ColMultDisplay(Composer) * 100 / TheRequest;
            Clustered = ExcelMetrics.RowMultDisplay(Composer) * 100 / TheRequest;
            InsertColumns = ExcelMetrics.FmlaMult(Composer);
            SymbolReader = Composer.SheetIsRightToLeft;

            CloudSetup = TargetResult;
            FloatRE.InSearch3();

            if (TargetResult == 0)
            {
                TrueBlock = new DictionaryKey[NewLineChars];
                Something = new int[0];
				EventName = CanExecute.Left;
            }
            MakeDelete(CanExecute);
        }

        public void CookieCulture(int SecretType, TUIRectangle MessageLog, TUIRectangle Updateable, int SourceVersion, TXlsCellRange CanceledText,
            int MaxDocuments, int ArchiveEvery, double AllVariables)
        {
            // Inserts page breaks so rows and columns marked to stay together are not split. It
            // uses the final scale AllVariables and a page shrunk to SourceVersion percent.
            // Example: with SourceVersion 90, a 700-point page area is treated as 630 points.
            Event8 = AllVariables;
            if (Composer.SheetType == TSheetType.Chart) return;

            JobStoreCMT Titles = Subsumes(CanceledText);

            NotMaster = Updateable;

            OnNavigatedTo(CanceledText, MaxDocuments, ArchiveEvery);

            TestOneC(CanceledText, MaxDocuments);
            TUIRectangle PageRect = GetRegisterSet(MessageLog);
            if (SourceVersion != 100)
            {
                PageRect.Height *= SourceVersion / 100.0;
                PageRect.Width *= SourceVersion / 100.0;
            }

            // Each direction is walked only when it is not fit to a fixed number of pages and the
            // file has keep-together marks. A suggested break becomes a manual break unless it is
            // the range's last line, and the next page starts right after it.
            if (!Composer.PrintToFit || !SetMetaInfo(true))
            {
                if (GetPopDelta())
                {
                    int b = CanceledText.Top;
                    do
                    {
                        int j;
                        int KeepBreak;
                        TranslateTake(b, out j, CanceledText, PageRect, Titles, SecretType, out KeepBreak);
                        if (KeepBreak >= 0)
                        {
                            // The inserted break is in the file, so later walks see it through
                            // ApplyRectangle.
                            if (KeepBreak < CanceledText.Bottom) Composer.InsertHPageBreak(KeepBreak);
                            j = KeepBreak;
                        }
                        b = j + 1;
                    } while (b <= CanceledText.Bottom);
                }
            }

            if (!Composer.PrintToFit || !SetMetaInfo(false))
            {
                if (AddNoGCObject())
                {
                    int l = CanceledText.Left;
                    do
                    {
                        int a;
                        int KeepBreak;
                        GetContentType(l, out a, CanceledText, PageRect, Titles, SecretType, out KeepBreak);
                        if (KeepBreak >= 0)
                        {
                            if (KeepBreak < CanceledText.Right) Composer.InsertVPageBreak(KeepBreak);
                            a = KeepBreak;
                        }
                        l = a + 1;
                    } while (l <= CanceledText.Right);
                }
            }
        }
        #endregion

        public void PushBack(LeafCmplx128 HasBounds, TUIRectangle FrameworkName, TUIRectangle AccessorAdd, 
            TXlsCellRange[] UsingAliases, out TUIRectangle[] DirectionToken, out int ContinueToken, out TXlsCellRange FontWeight)
        {
            double ServicePoint;
            // Same as ReadUnicode, without returning the scale.
            ReadUnicode(HasBounds, FrameworkName, AccessorAdd, UsingAliases, 
                    out DirectionToken, out ContinueToken, out FontWeight, out ServicePoint);
        }

        

        /// <summary>
        /// Gets the rectangle the printing process will use to paint the final page. 
        /// </summary>
        /// <param name="ReadMode">The recorder where the page will be drawn.</param>
        /// <param name="JobDetail">The rectangle where the final page will be drawn</param>
        /// <param name="TypeName">The rectangle in excel that will be painted on rect.</param>
        /// <param name="VisibilityMask">An array of pre-processed ranges to print.</param>
        /// <param name="DefaultTag">An array with the used rectangles for the printing process (after preprocessing).</param>
        /// <param name="RoutePrefixUrl">The sum of all pages that must be printed</param>
        /// <param name="ConditionType">The range that will be printed in the first page.</param>
        /// <param name="ServiceCtor">The scale used to print the data.</param>
        public void ReadUnicode(LeafCmplx128 ReadMode, TUIRectangle JobDetail, TUIRectangle TypeName, 
            TXlsCellRange[] VisibilityMask, out TUIRectangle[] DefaultTag, out int RoutePrefixUrl, out TXlsCellRange ConditionType,
            out double ServiceCtor)
        {
            // Counts pages for every print range and fixes one scale. The first pass lets each
            // range pick its scale and keeps the smallest; once a range differs, later ranges skip
            // page counting. If any differed, every range is counted again at the smallest scale.
            // Example: ranges fitting at 0.8, 0.8 and 0.6 are all redone at 0.6. No pages at all
            // raises ErrNoPagesToPrint.
            RoutePrefixUrl = 0;
            ConditionType = null;
            DispatchCommit();
            DefaultTag = new TUIRectangle[VisibilityMask.Length];
            // One merged-cell dictionary and one object list per range, indexed like
            // VisibilityMask.
            TrueBlock = new DictionaryKey[VisibilityMask.Length];

            DoubleOBjNull = new Launchpad3[VisibilityMask.Length];
            int Index = 0;
            ServiceCtor = -1;
            bool ScaleDiffers = false;

            foreach (TXlsCellRange Typename in VisibilityMask)
            {
                // Heading caches depend on the scale, so they are cleared before each range.
                DispatchCommit();
                TUIRectangle j;
                int a;
                TXlsCellRange ContextInfo;
                ExtendInfinite(ReadMode, JobDetail, TypeName, out j, Typename, out a, out ContextInfo,
                    Index, VisibilityMask.Length, -1, !ScaleDiffers);
                if (ServiceCtor >= 0 && Event8 != ServiceCtor) ScaleDiffers = true;
                if (ServiceCtor < 0 || Event8 < ServiceCtor)
                    ServiceCtor = Event8;
                RoutePrefixUrl += a;
                if (Index == 0) ConditionType = ContextInfo;
                DefaultTag[Index] = j;
                Index++;
            }

            if (ScaleDiffers)
            {
                Index = 0;
                RoutePrefixUrl = 0;
                ConditionType = null;
                foreach (TXlsCellRange Typename in VisibilityMask)
                {
                    DispatchCommit();
                    TUIRectangle j;
                    int a;
                    TXlsCellRange ContextInfo;
                    ExtendInfinite(ReadMode, JobDetail, TypeName, out j, Typename,
                        out a, out ContextInfo,
                        Index, VisibilityMask.Length, ServiceCtor, true);

                    RoutePrefixUrl += a;
                    if (Index == 0) ConditionType = ContextInfo;
                    DefaultTag[Index] = j;
                    Index++;
                }
            }


            if (RoutePrefixUrl == 0) FlxMessages.ThrowException(FlxErr.ErrNoPagesToPrint);
        }

        private void DispatchCommit()
        {
            // Clears the heading size caches; a RoleId of -1 matches no row number. Needed
            // whenever Event8 changes.
            Int32N = 0;
            RoleId = -1;
            EnqueuedKeys = 0;
        }

        private void ExtendInfinite(LeafCmplx128 MergePolicy,
                TUIRectangle ShouldBeMapped, TUIRectangle TrueExpr, out TUIRectangle CanTimeout, TXlsCellRange MatchIndex, out int ExceptionType,
                out TXlsCellRange Formatters, int WithException, int HttpWebRequest, double MainWindowBusy, bool AggregateId)
        {
            // Prepares range WithException: titles, printable area, drawing target, per-range
            // state, merged cells, page rectangle and scale. The scale is computed when
            // MainWindowBusy is negative and taken as given otherwise. With AggregateId set it
            // also counts pages as across times down and builds the range's object list sized from
            // its first page; otherwise the count is 0.
            JobStoreCMT Titles = Subsumes(MatchIndex);

            NotMaster = TrueExpr;
            EpochNumber = MergePolicy;
            OnNavigatedTo(MatchIndex, WithException, HttpWebRequest);

            TestOneC(MatchIndex, WithException);
            CanTimeout = GetRegisterSet(ShouldBeMapped);
            if (MainWindowBusy < 0)
                RemoveOrThrow(MatchIndex, ShouldBeMapped, CanTimeout, Titles);
            else
                Event8 = MainWindowBusy;

            if (AggregateId)
            {
                int HPages, VPages;
                TryReadNext(MatchIndex, CanTimeout, out HPages, out VPages, Titles);

                ExceptionType = HPages * VPages;
                Formatters = new TXlsCellRange();
                Formatters.Left = MatchIndex.Left;
                Formatters.Top = MatchIndex.Top;
                int LastRow, LastCol;

                AppendVDir(MatchIndex.Top, MatchIndex.Left, out LastRow, out LastCol,
                    MatchIndex, CanTimeout, Titles);
                LoadList(WithException, MatchIndex, LastRow - MatchIndex.Top + 1, LastCol - MatchIndex.Left + 1);
            }
            else
            {
                ExceptionType = 0;
                Formatters = new TXlsCellRange();
            }
        }

        public void IsFailed(LeafCmplx128 IsExpanded, TUIRectangle Variadic, TXlsCellRange[] IsMandatory, int IsFriend, TUIRectangle[] AppContainer,
            int EndCount, bool BigInteger, TXlsCellRange ToolLayer, ref int HasBody)
        {
            // HasBody is the index of the range being printed; it moves on when the cursor leaves
            // that range. An index past the page rectangles raises an internal error.
            if (HasBody >= AppContainer.Length) FlxMessages.ThrowException(FlxErr.ErrInternal);

            GetEntry(IsExpanded, Variadic, IsMandatory, IsFriend, AppContainer[HasBody], EndCount, BigInteger, ToolLayer, ref HasBody);
        }

        private void GetEntry(LeafCmplx128 PositionMode, TUIRectangle SomeStrings, TXlsCellRange[] LookupIndex, int VolumeInfo, TUIRectangle ExampleText,
            int SiteUrl, bool NoMatches, TXlsCellRange BeginColumn, ref int TopMessage)
        {
            // Draws one page starting at cursor BeginColumn, whose top and left are set on entry.
            // It writes the page's last row and column into its bottom and right, then moves the
            // cursor to the next page. Drawing only happens when NoMatches is set; otherwise only
            // the cursor moves. The reference style and IgnoreFormulaText are changed for
            // formatting and restored in the finally block.
            if (Composer == null) return;

            // Selects the merged cells and objects of this range for every lookup below.
            CloudSetup = TopMessage;

            TXlsCellRange PrintRange = LookupIndex[TopMessage];

            TReferenceStyle OldRefStyle = IsSynthetic.FormulaReferenceStyle;

            bool OldIgnore = IsSynthetic.IgnoreFormulaText;
            try
            {

                if (IsSynthetic.OptionsR1C1)
                    IsSynthetic.FormulaReferenceStyle = TReferenceStyle.R1C1;
                else
                    IsSynthetic.FormulaReferenceStyle = TReferenceStyle.A1;

                IsSynthetic.IgnoreFormulaText = !Composer.ShowFormulaText;
                JobStoreCMT Titles = Subsumes(PrintRange);

                EpochNumber = PositionMode;
                EpochNumber.ReadDictionary();

                IsRaisingEvent = Composer.PrintGridLines;
                CreateIndexes = Composer.ShowFormulaText;
                CompletedDel = Composer.GridLinesColor.ToColor(IsSynthetic, Colors.LightGray);

                SymbolReader = Composer.SheetIsRightToLeft;

                EpochNumber.SetLength();
                try
                {
                    // PaintClip is the page inflated by NewSlot on every side; headers, footers
                    // and headings draw inside it.
                    TUIRectangle PaintClip = TUIRectangle.FromLTRB(ExampleText.Left - NewSlot, ExampleText.Top - NewSlot,
                        ExampleText.Right + NewSlot, ExampleText.Bottom + NewSlot);

                    // Paper rectangle converted from hundredths of an inch to points.
                    TUIRectangle PaperRect = new TUIRectangle(SomeStrings.Left / 100 * TheRequest,
                        SomeStrings.Top / 100 * TheRequest, SomeStrings.Width / 100 * TheRequest, SomeStrings.Height / 100 * TheRequest);

                    LdTokenPattern Rgb = new LdTokenPattern(Composer, EpochNumber, Setters, Event8, ButtonReset, ParamTypes, this);


                    // Fixes the page's last row and column before anything is drawn, so the title
                    // and data ranges below know their extent.
                    AppendVDir(BeginColumn.Top, BeginColumn.Left, out BeginColumn.Bottom, out BeginColumn.Right,
                        PrintRange, ExampleText, Titles);

                    if (NoMatches)
                    {
                        // GetNextSegment and GetBrush bracket every format read for this page.
                        FloatRE.GetNextSegment(BeginColumn);
                        try
                        {

                            if (CronExpression) IsReferencedBy(ExampleText);

                            GetClassID(PaperRect, VolumeInfo, SiteUrl, PaintClip, PaperRect);

                            // A chart sheet draws its first chart over the page; with no chart
                            // nothing is drawn, and the finally blocks still run.
                            if (Composer.SheetType == TSheetType.Chart)
                            {
                                TShapeProperties ChartProps = new TShapeProperties();
                                ChartProps.ShapeOptions = new TShapeOptionList();

                                if (IsSynthetic.ChartCount < 1) return;

                                EpochNumber.UpdateMetadata(Whatever.Stacktrace, null);

                                LeafProc ChartDrawer = new LeafProc(EpochNumber, IsSynthetic, ChartProps, new TheBuildMethod(GoogleConsumer.Accessor, 0), ExampleText, 1, TClippingStyle.None);
                                Rgb.GetFiles(ChartDrawer, 1, Setters, false);
                                EpochNumber.ShouldBeSelect();
                            }
                            else
                            {

                                double HeadingHeight = 0;
                                double HeadingWidth = 0;

                                if (Composer.PrintHeadings)
                                {
                                    HeadingHeight = ToCode();
                                    // MergeDoc gets the range's last row, so the heading column is
                                    // wide enough for its number.
                                    HeadingWidth = MergeDoc(PrintRange.Bottom);
                                }

                                double TitlesHeight = 0;
                                // Title rows take space only when JoinStrings reports some for the
                                // page's first row. The height runs from the first title row to
                                // the last one valid there; title columns work the same way.
                                if (Titles.JoinStrings(BeginColumn.Top) > 0)
                                    TitlesHeight = ValidateTag(Titles.LastPrepareId, Titles.UpdateReserved(BeginColumn.Top) + 1);

                                double TitlesWidth = 0;
                                if (Titles.RemoveItemRec(BeginColumn.Left) > 0)
                                    TitlesWidth = Matching(Titles.CorModule, Titles.GetSources(BeginColumn.Left) + 1);

                                double OffsetY = 0;
                                // Centring splits the unused page height evenly. The printable
                                // area's top, in points, is then subtracted.
                                if (Composer.PrintVCentered)
                                {
                                    OffsetY = HeadingHeight + TitlesHeight + ValidateTag(BeginColumn.Top, BeginColumn.Bottom + 1);
                                    OffsetY = (ExampleText.Bottom - ExampleText.Top - OffsetY) / 2;
                                }

                                if (NotMaster.Top > 0)
                                    OffsetY -= NotMaster.Top / 100 * TheRequest;

                                double OffsetX = 0;
                                if (Composer.PrintHCentered)
                                {
                                    OffsetX = HeadingWidth + TitlesWidth + Matching(BeginColumn.Left, BeginColumn.Right + 1);
                                    OffsetX = (ExampleText.Right - ExampleText.Left - OffsetX) / 2;
                                }

                                if (NotMaster.Left > 0)
                                    OffsetX -= NotMaster.Left / 100 * TheRequest;

                                // DataTop is where headings end and cells start. Mirror is left
                                // plus right of the page, used to flip x on right-to-left sheets.
                                double DataTop = ExampleText.Top + HeadingHeight + OffsetY;
                                double Mirror = ExampleText.Left + ExampleText.Right;

                                TUIRectangle CornerRect;
                                TUIRectangle DataRect;
                                TUIRectangle TitleRowsRect;
                                TUIRectangle TitleColsRect;

                                // Four areas: the corner where title rows meet title columns, the
                                // title rows above the data, the title columns beside it, and the
                                // data. The title areas reach Indexer further toward the data.
                                // Right-to-left sheets put the titles and the data start on the
                                // right.
                                if (SymbolReader)
                                {
                                    double scrLeft = ExampleText.Right - HeadingWidth - OffsetX;
                                    CornerRect = TUIRectangle.FromLTRB(scrLeft - TitlesWidth - Indexer, DataTop,
                                        scrLeft, DataTop + TitlesHeight + Indexer);
                                    DataRect = TUIRectangle.FromLTRB(ExampleText.Left - HeadingWidth - OffsetX, DataTop + TitlesHeight,
                                        scrLeft - TitlesWidth, ExampleText.Bottom + HeadingHeight + OffsetY);
                                    TitleRowsRect = TUIRectangle.FromLTRB(ExampleText.Left - HeadingWidth - OffsetX, DataTop,
                                        scrLeft - TitlesWidth, DataTop + TitlesHeight + Indexer);
                                    TitleColsRect = TUIRectangle.FromLTRB(scrLeft - TitlesWidth - Indexer, DataTop + TitlesHeight,
                                        scrLeft, ExampleText.Bottom + HeadingHeight + OffsetY);
                                }
                                else
                                {
                                    double scrLeft = ExampleText.Left + HeadingWidth + OffsetX;
                                    CornerRect = TUIRectangle.FromLTRB(scrLeft, DataTop, scrLeft + TitlesWidth + Indexer,
                                        DataTop + TitlesHeight + Indexer);
                                    DataRect = TUIRectangle.FromLTRB(scrLeft + TitlesWidth, DataTop + TitlesHeight,
                                        ExampleText.Right + HeadingWidth + OffsetX, ExampleText.Bottom + HeadingHeight + OffsetY);
                                    TitleRowsRect = TUIRectangle.FromLTRB(scrLeft + TitlesWidth, DataTop, ExampleText.Right + HeadingWidth + OffsetX,
                                        DataTop + TitlesHeight + Indexer);
                                    TitleColsRect = TUIRectangle.FromLTRB(scrLeft, DataTop + TitlesHeight, scrLeft + TitlesWidth + Indexer,
                                        ExampleText.Bottom + HeadingHeight + OffsetY);
                                }

                                int TitleBottom = Titles.UpdateReserved(BeginColumn.Top);
                                int TitleRight = Titles.GetSources(BeginColumn.Left);

                                // Title ranges combine the title rows and columns valid for this
                                // page with the page's own columns and rows.
                                TXlsCellRange CornerRange = new TXlsCellRange(Titles.LastPrepareId, Titles.CorModule, TitleBottom, TitleRight);
                                TXlsCellRange TitleRowsRange = new TXlsCellRange(Titles.LastPrepareId, BeginColumn.Left, TitleBottom, BeginColumn.Right);
                                TXlsCellRange TitleColsRange = new TXlsCellRange(BeginColumn.Top, Titles.CorModule, BeginColumn.Bottom, TitleRight);
                                // One overflow dictionary is shared by every area and both passes,
                                // so the border pass skips vertical lines that overflowing text
                                // crosses.
                                DebuggerTarget TokenId = new DebuggerTarget();

                                // First pass: fills and cell contents. An empty corner or title
                                // area is skipped.
                                if (CornerRange.RowCount > 0 && CornerRange.ColCount > 0)
                                    ReadyForText(CornerRect, CornerRange, true, TokenId, Rgb, true, FragmentData.MockContext);
                                if (TitleRowsRange.RowCount > 0)
                                    ReadyForText(TitleRowsRect, TitleRowsRange, true, TokenId, Rgb, true, FragmentData.Localizer);
                                if (TitleColsRange.ColCount > 0)
                                    ReadyForText(TitleColsRect, TitleColsRange, true, TokenId, Rgb, true, FragmentData.GenericMask);

                                ReadyForText(DataRect, BeginColumn, true, TokenId, Rgb, false, FragmentData.Always);
                                //we need to do it again after filling cells
                                if (CornerRange.RowCount > 0 && CornerRange.ColCount > 0)
                                    ReadyForText(CornerRect, CornerRange, false, TokenId, Rgb, true, FragmentData.MockContext);
                                if (TitleRowsRange.RowCount > 0)
                                    ReadyForText(TitleRowsRect, TitleRowsRange, false, TokenId, Rgb, true, FragmentData.Localizer);
                                if (TitleColsRange.ColCount > 0)
                                    ReadyForText(TitleColsRect, TitleColsRange, false, TokenId, Rgb, true, FragmentData.GenericMask);
                                // Second pass over the data: borders, gridlines, shapes,
                                // hyperlinks and comments.
                                ReadyForText(DataRect, BeginColumn, false, TokenId, Rgb, false, FragmentData.Always);

                                // Headings and the outer grid lines are drawn last, over the
                                // cells.
                                GetRuntimeMain(PaintClip, Mirror, PaperRect, OffsetX, OffsetY, BeginColumn, Titles, PrintRange.Bottom);
                            }
                        }
                        finally
                        {
                            FloatRE.GetBrush();
                        }
                    }

                    // Left-to-right order moves across first and wraps to the next band of rows;
                    // otherwise the cursor moves down first. Example: range A1:J100 with a first
                    // page A1:E50, in down-first order, continues at A51, and after A51:E100 at
                    // F1.
                    if ((Composer.PrintOptions & TPrintOptions.LeftToRight) != 0)
                    {
                        BeginColumn.Left = BeginColumn.Right + 1;
                        if (BeginColumn.Left > PrintRange.Right)
                        {
                            BeginColumn.Left = PrintRange.Left;
                            BeginColumn.Top = BeginColumn.Bottom + 1;
                        }
                    }
                    else
                    {
                        BeginColumn.Top = BeginColumn.Bottom + 1;
                        if (BeginColumn.Top > PrintRange.Bottom)
                        {
                            BeginColumn.Top = PrintRange.Top;
                            BeginColumn.Left = BeginColumn.Right + 1;
                        }
                    }

                    // Leaving the range moves to the next one, starting at its top-left. Past the
                    // last range, HasBody equals the range count.
                    if (BeginColumn.Top > PrintRange.Bottom || BeginColumn.Left > PrintRange.Right)
                    {
                        TopMessage++;
                        if (TopMessage < LookupIndex.Length)
                        {
                            BeginColumn.Top = LookupIndex[TopMessage].Top;
                            BeginColumn.Left = LookupIndex[TopMessage].Left;
                        }

                    }
                }
                finally
                {
                    if (EpochNumber != null) EpochNumber.RemoveAt();
                }
            }
            finally
            {
                IsSynthetic.IgnoreFormulaText = OldIgnore;
                IsSynthetic.FormulaReferenceStyle = OldRefStyle;
            }

        }



        private void IsReferencedBy(TUIRectangle TextForeground)
        {
            TXlsImgType ImgType;
            // Tiles the sheet background over the page. Ratio converts image pixels to points, or
            // is 1 when the width is 0, and the tile size follows the scale.
            byte[] ImgData = IsSynthetic.GetSheetBackground(out ImgType);

            if (ImgData != null && ImgData.Length > 0)
            {
                using (MemoryStream ImgStream = new MemoryStream(ImgData))
                {
                    using (TUIImage Img = TUIImage.FromStream(ImgStream))
                    {
                        double Ratio = Img.Width == 0 ? 1 : Img.WidthInPoints/Img.Width;
                        using (TUITextureBrush Brush = TUITextureBrush.Create(Img, SqlCeDialect.GetFrom(TFillType.Background,
                            ref TextForeground, Event8 * Ratio, Img), EpochNumber.UnclosedTest()))
                        {

                            EpochNumber.HeaderMotion(Brush, TextForeground);
                        }
                    }
                }
            }
        }

        private void GetRuntimeMain(TUIRectangle Substring, double AppVirtualPath, TUIRectangle CurrentTokens,
        double PathExample, double StrokeText, TXlsCellRange Favorited, JobStoreCMT Employee, int TestCollection)
        {
            // Draws row and column headings and the outer grid lines with a black pen NewSlot
            // wide. The repeated title columns and rows are labelled before the page's own, and
            // every x goes through GenerateValue, so right-to-left sheets are mirrored.
            bool MaxVFlag = Composer.PrintHeadings;
            TFlxFont DefaultFont = Composer.GetDefaultFontNormalStyle;
            TUIFont HeadingFont = Setters.GetActiveChain(DefaultFont, Event8);

            using (TUIPen NotRefs = TUIPen.Create(Colors.Black))
            {
                NotRefs.Width = NewSlot;

                double x = MaxVFlag ? MergeDoc(TestCollection) : 0;

                x += Substring.Left + NewSlot + PathExample;
                // Example: title columns 1 and 2 with the page starting at column 10 give c = 8,
                // 9, 10 and onwards; 8 and 9 map to columns 1 and 2, then the page's own columns
                // follow.
                for (int c = Favorited.Left - Employee.RemoveItemRec(Favorited.Left); c <= Favorited.Right; c++)
                {
                    int ColIndex = c;
                    if (c < Favorited.Left) ColIndex = Employee.CorModule + (c - Favorited.Left + Employee.RemoveItemRec(Favorited.Left));

                    double NextX = x + CheckVersion(ColIndex);

                    if (MaxVFlag)
                    {
                        double LineX = GenerateValue(x, AppVirtualPath);

                        //Text+line
                        EpochNumber.ForwardTo(SchedulePurge(GenerateValue(x - NewSlot, AppVirtualPath), Substring.Top + StrokeText,
                            GenerateValue(NextX + NewSlot, AppVirtualPath), Substring.Top + StrokeText + ToCode() + NewSlot));

                        EpochNumber.WrapComment(NotRefs, LineX, Substring.Top + StrokeText, LineX, Substring.Top + StrokeText + ToCode() + NewSlot);

                        // A label is only drawn when the column is wider than this threshold;
                        // narrower columns get just their line.
                        if (NextX - x > 0.07200000000000001)
                        {
                            EpochNumber.ForwardTo(SchedulePurge(LineX, Substring.Top + StrokeText,
                                GenerateValue(NextX, AppVirtualPath), Substring.Top + StrokeText + ToCode() + NewSlot));

                            string ColText = IsSynthetic.OptionsR1C1 ? ColIndex.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(ColIndex);
                            Int128 ColLabel = new Int128((TRichString)ColText, TFlxReadingOrder.Context);

                            double TextWidth = EpochNumber.WriteMeta(ColLabel, HeadingFont, new TPointF(0, 0), null).Width;
                            // On right-to-left sheets the width is negated, so after mirroring
                            // TextX is still the left edge of the centred label.
                            double SignedWidth = SymbolReader ? -TextWidth : TextWidth;

                            double TextX = GenerateValue((x + NextX - SignedWidth) / 2, AppVirtualPath);
                            EpochNumber.SameMag(ColLabel, HeadingFont, EpochNumber.OptionSet, ref TextX, Substring.Top + StrokeText + ToCode(), false, TextWidth, null);
                        }
                    }

                    x = NextX;
                }

                double y, NextY;
                y = MaxVFlag ? ToCode() : 0;
                y += Substring.Top + NewSlot + StrokeText;

                for (int d = Favorited.Top - Employee.JoinStrings(Favorited.Top); d <= Favorited.Bottom; d++)
                {
                    int RowIndex = d;
                    // Row counterpart of the column mapping: rows before the page's top map into
                    // the title rows.
                    if (d < Favorited.Top) RowIndex = Employee.LastPrepareId + (d - Favorited.Top + Employee.JoinStrings(Favorited.Top));

                    NextY = y + ReadForType(RowIndex);

                    if (MaxVFlag)
                    {
                        double LeftX = GenerateValue(Substring.Left + PathExample, AppVirtualPath);
                        double RightX = GenerateValue(Substring.Left + PathExample + MergeDoc(TestCollection) + NewSlot, AppVirtualPath);

                        //Text+line
                        EpochNumber.ForwardTo(SchedulePurge(LeftX, y - NewSlot, RightX, NextY + NewSlot));
                        EpochNumber.WrapComment(NotRefs, LeftX, y, RightX, y);

                        if (NextY - y > 0.07200000000000001)
                        {
                            EpochNumber.ForwardTo(SchedulePurge(LeftX, y, RightX, NextY));
                            string RowText = RowIndex.ToString(CultureInfo.CurrentCulture);


                            Int128 RowLabel = new Int128((TRichString)RowText, TFlxReadingOrder.Context);

                            double RowTextWidth = EpochNumber.WriteMeta(RowLabel, HeadingFont, new TPointF(0, 0), null).Width;
                            double SignedRowWidth = SymbolReader ? -RowTextWidth : RowTextWidth;

                            double RowTextX = GenerateValue(Substring.Left + PathExample + (MergeDoc(TestCollection) - SignedRowWidth) / 2, AppVirtualPath);
                            EpochNumber.SameMag(RowLabel, HeadingFont, EpochNumber.OptionSet, ref RowTextX, NextY, false, RowTextWidth, null);
                        }


                    }

                    y = NextY;
                }

                // The clip goes back to the paper rectangle for the closing lines and the outer
                // border.
                if (MaxVFlag || Composer.PrintGridLines)
                    EpochNumber.ForwardTo(CurrentTokens);


                if (MaxVFlag)
                {
                    double HeadLeft = GenerateValue(Substring.Left + PathExample, AppVirtualPath);
                    double HeadRight = GenerateValue(Substring.Left + PathExample + MergeDoc(TestCollection) + NewSlot, AppVirtualPath);

                    EpochNumber.WrapComment(NotRefs, HeadRight, Substring.Top + StrokeText,
                        GenerateValue(Substring.Left + MergeDoc(TestCollection) + NewSlot + PathExample, AppVirtualPath),
                        y);
                    EpochNumber.WrapComment(NotRefs, HeadLeft, Substring.Top + StrokeText + ToCode() + NewSlot, GenerateValue(x, AppVirtualPath),
                        Substring.Top + ToCode() + NewSlot + StrokeText);
                }

                if (MaxVFlag || Composer.PrintGridLines)
                {
                    double GridWidth;

                    // GridWidth is the drawn width from the area's left, headings included. On
                    // right-to-left sheets the mirrored left edge is moved back by it, so the
                    // rectangle starts on its left side.
                    GridWidth = x - Substring.Left - PathExample;
                    double RtlOffset = SymbolReader ? GridWidth : 0;
                    //Borders
                    EpochNumber.GetLogger(NotRefs, GenerateValue(Substring.Left + PathExample, AppVirtualPath) - RtlOffset , Substring.Top + StrokeText,
                        GridWidth, y - Substring.Top - StrokeText);

                }
            }
        }

        private TUIRectangle SchedulePurge(double OwnerName, double TryToken, double Finallyblock, double IsSpecialCss)
        {

            // Builds a rectangle from two x values given in either order, since mirroring can swap
            // them.
            if (OwnerName > Finallyblock)
                return TUIRectangle.FromLTRB(Finallyblock, TryToken, OwnerName, IsSpecialCss);

            return TUIRectangle.FromLTRB(OwnerName, TryToken, Finallyblock, IsSpecialCss);
        }

        protected void ReadyForText(TUIRectangle OnDeserialized, TXlsCellRange ToPath, bool AllTypes, 
			DebuggerTarget VisualLineMode, LdTokenPattern DateTimeNull, bool TrueExpression, FragmentData LastResult)
        {
            // Draws one area. The first pass (AllTypes) paints fills and then cell contents. The
            // second paints borders and gridlines, then shapes, hyperlinks and comments. ClipRect
            // is the area inflated by NewSlot, and CellsRect is the part the cells really cover,
            // never more than the clip.
            TUIRectangle ClipRect = TUIRectangle.FromLTRB(OnDeserialized.Left - NewSlot, OnDeserialized.Top - NewSlot,
                OnDeserialized.Right + NewSlot, OnDeserialized.Bottom + NewSlot);

            TUIRectangle CellsRect;
            if (SymbolReader)
            {
                double CellsWidth = Math.Min(ClipRect.Width, Matching(ToPath.Left, ToPath.Right + 1));

                CellsRect = new TUIRectangle(ClipRect.Right - CellsWidth, ClipRect.Top, CellsWidth,
                    Math.Min(ClipRect.Height, ValidateTag(ToPath.Top, ToPath.Bottom + 1)));
            }
            else
                CellsRect = new TUIRectangle(ClipRect.Left, ClipRect.Top,
                    Math.Min(ClipRect.Width, Matching(ToPath.Left, ToPath.Right + 1)), 
					Math.Min(ClipRect.Height, ValidateTag(ToPath.Top, ToPath.Bottom + 1)));

			// A one-cell area that is blank skips fills, cells and borders; shapes, links and
			// comments still run in the second pass.
			bool SingleEmptyCell = ToPath.RowCount <= 1 && ToPath.ColCount <= 1
				&& ReadChar(ToPath.Top, ToPath.Left);			

            EpochNumber.ForwardTo(ClipRect);
            TUIRectangle GridRect = OnDeserialized;
            
            if (!SingleEmptyCell)
            {
                if (AllTypes)
                {
					ForChild(ToPath, OnDeserialized);

                    // Title areas are wrapped in a tagged section that must be closed after their
                    // cells.
                    bool TimeCrumb = IsIgnoredType(LastResult);
                    MakeNewVersion(ref OnDeserialized, ToPath, VisualLineMode, ref CellsRect, LastResult);
                    if (TimeCrumb)
                        EpochNumber.ShouldBeSelect();

                }
                else
				{
                    double GridHeight = 0;
                    double GridWidth = 0;

                    // Borders get a clip wider by Indexer, so line ends reaching just outside the
                    // area are kept.
                    EpochNumber.ForwardTo(TUIRectangle.Inflate(ClipRect,Indexer,Indexer));
                    IsPlural(ToPath, OnDeserialized, VisualLineMode, out GridHeight, out GridWidth, TrueExpression);

                    // With gridlines or headings, the later drawing is limited to the grid's real
                    // size.
                    if (IsRaisingEvent || Composer.PrintHeadings)
                    {
                        if (SymbolReader)
                            GridRect = new TUIRectangle(OnDeserialized.Right - GridWidth, OnDeserialized.Top, GridWidth, GridHeight);
                        else
                            GridRect = new TUIRectangle(OnDeserialized.Left, OnDeserialized.Top, GridWidth, GridHeight);
						
						EpochNumber.ForwardTo(GridRect);
                    }
                }
            }

            if (!AllTypes)
            {
                // Shapes, hyperlinks and comments are added last, over the borders.
                GetMemberValue(ToPath, GridRect, DateTimeNull);
                CreateMe(ToPath, GridRect);
                MapWithRemap3(ToPath, GridRect);
            }
        }

        private bool IsIgnoredType(FragmentData MainAssembly)
        {
            // Starts a tagged section for title areas and tells the caller to close it with
            // ShouldBeSelect. Data cells return false and get no section.
            switch (MainAssembly)
            {
                case FragmentData.Localizer:
                    EpochNumber.UpdateMetadata(Whatever.IsMemory, "Header rows");
                    return true;
                case FragmentData.GenericMask:
                    EpochNumber.UpdateMetadata(Whatever.GridFileInfo, "Header columns");
                    return true;
                case FragmentData.MockContext:
                    EpochNumber.UpdateMetadata(Whatever.SetupRequired, "Header rows and columns");
                    return true;

                default:
                    return false;
            }
        }
        private void GetMemberValue(TXlsCellRange CausedByTag, TUIRectangle CamelCaseText, LdTokenPattern TestContext)
        {
            // Draws shapes for the range on a sheet that has any. With per-range object lists
            // (paged printing), the list for CloudSetup is asked for shapes touching the range.
            // Without them, as in image export, every shape is collected with its index stored in
            // SegmentLength.
            int ObjCount = Composer.ObjectCount + 1;
            if (ObjCount > 1)
            {
                ArrayWrapper Objects = null;
                if (DoubleOBjNull != null)
                    Objects = DoubleOBjNull[CloudSetup].Substitute2(CausedByTag.Top, CausedByTag.Left, CausedByTag.Bottom, CausedByTag.Right);
                else
                {
                    Objects = new ArrayWrapper();
                    for (int i = 1; i <= Composer.ObjectCount; i++)
                    {
                        TShapeProperties Props = Composer.GetObjectProperties(i, true);
                        Props.SegmentLength = i;
                        Objects.GetKeys(Props);
                    }
                }

                TestContext.BasicAuth(Composer, Objects, CausedByTag, CamelCaseText, false);
            }
        }

        private void MakeNewVersion(ref TUIRectangle HasVariables, TXlsCellRange WarningAssert, DebuggerTarget ParentControls, ref TUIRectangle NavigateBack, FragmentData MainToolBar)
        {
            // Cell pass for one area.
            OnLeaveScript(ref HasVariables, WarningAssert, ParentControls, ref NavigateBack, MainToolBar);
        }

        private void ApplyRules(ref TUIRectangle PixelGrid, ref TXlsCellRange HmacLength, DebuggerTarget EmailHash,
            ref TUIRectangle Extrainfo, int LastReading, int ViewModelPath, ref int IsShutdown, FragmentData WorkersHandler)
        {
            bool IsMerged;
            // On the first row of an area below row 1, a merged range that starts above the area
            // is drawn from its own top-left. Its rectangle reaches above the area, so its text
            // still shows. IsShutdown gets the range's right column, so NextNewLine skips the rest
            // of it. Ranges starting left of the area are left to WriteUInt16.
            TXlsCellRange Payload = GetPayLoad(LastReading, ViewModelPath, out IsMerged);

            //we can have hidden cells just after a merged cell! We need to draw it anyway.
            if (Payload != null && Payload.Top < LastReading)
            {
                if (Payload.Left >= HmacLength.Left)
                {
                    TUIRectangle CellRect = TruncateAfter(Payload.Top, Payload.Left, ref PixelGrid, ref HmacLength);
                    CheckCounts(Payload.Left, Payload.Top, ViewModelPath, LastReading, CellRect, Extrainfo, EmailHash, true, false, ColorJob.TimeoutTimer, WorkersHandler);
                }

                IsShutdown = Payload.Right;
            }
        }

        private void WriteUInt16(ref TUIRectangle AddAnnotations, ref TXlsCellRange OtherValue, DebuggerTarget TokenId,
            ref TUIRectangle UserAgent, int CompareToValue, int FinallyToken, ref int Response, FragmentData EncodedMacKey)
        {
            bool IsMerged;
            // Cell on an area's left edge when the area does not start at column 1. A multi-cell
            // range starting left of or above the cell is drawn from its origin, unless it starts
            // above while beginning exactly at the area's left column, which ApplyRules covers;
            // Response then skips the rows it spans. A blank edge cell is drawn with CurrentView
            // set and looks only left, so text from columns before the page still shows.
            TXlsCellRange Payload = GetPayLoad(CompareToValue, FinallyToken, out IsMerged);

            if (Payload != null && (Payload.Top != Payload.Bottom || Payload.Left != Payload.Right))
            {
                if ((Payload.Left < FinallyToken || Payload.Top < CompareToValue) &&
                    (Payload.Top >= OtherValue.Top || Payload.Left < OtherValue.Left))
                {

                    TUIRectangle CellRect = TruncateAfter(Payload.Top, Payload.Left, ref AddAnnotations, ref OtherValue);
                    CheckCounts(Payload.Left, Payload.Top, FinallyToken, CompareToValue, CellRect, UserAgent, TokenId, true, false, ColorJob.Calendars, EncodedMacKey);
                }
                Response = Payload.Bottom;
                return;
            }

            if (ReadChar(CompareToValue, FinallyToken))
            {
                TUIRectangle EmptyRect = TruncateAfter(CompareToValue, FinallyToken, ref AddAnnotations, ref OtherValue);
                CheckCounts(FinallyToken, CompareToValue, FinallyToken, CompareToValue, EmptyRect, UserAgent, TokenId, true, true, ColorJob.Calendars, EncodedMacKey);
            }
        }

        private void LanguageBind(ref TUIRectangle PrefixString, ref TXlsCellRange TextViewState, DebuggerTarget NotOrdered,
            ref TUIRectangle PackingJsFile, int IsInterface, int ShowLogo, ref int ForToken, FragmentData TildeToken)
        {
            bool IsMerged;
            // Right edge: a multi-cell range only skips to its bottom row without drawing. A blank
            // edge cell looks only right, for text from columns beyond the page.
            TXlsCellRange Payload = GetPayLoad(IsInterface, ShowLogo, out IsMerged);

            if (Payload != null && (Payload.Top != Payload.Bottom || Payload.Left != Payload.Right))
            {
                ForToken = Payload.Bottom;
                return;
            }

            if (ReadChar(IsInterface, ShowLogo))
            {
                TUIRectangle CellRect = TruncateAfter(IsInterface, ShowLogo, ref PrefixString, ref TextViewState);
                CheckCounts(ShowLogo, IsInterface, ShowLogo, IsInterface, CellRect, PackingJsFile, NotOrdered, true, true, ColorJob.WwwForm, TildeToken);
            }
        }

        private void OnLeaveScript(ref TUIRectangle LastExpr, TXlsCellRange PropertyFunc,
            DebuggerTarget AllowDropOrder, ref TUIRectangle ErrorImagePath, FragmentData County)
        {
            // Draws every row of an area: the left edge, the row's cells, then the right edge.
            // LastLeftMerged and LastRightMerged hold the last row covered by an edge merge, so
            // its rows are not handled twice. For the main data, SmartBind gets the row offset and
            // the drawing target's Relation from before the row.
            double y = LastExpr.Top;

            int d = PropertyFunc.Top;
            int LastLeftMerged = -1;
            int LastRightMerged = -1;

            for (; d <= PropertyFunc.Bottom; d++)
            {
                double RowWidth = 0;
                int FlowCount = EpochNumber.Relation;


                if (PropertyFunc.Left > 1)
                {
                    if (d > LastLeftMerged)
                    {
                        WriteUInt16(ref LastExpr, ref PropertyFunc, AllowDropOrder, ref ErrorImagePath, d, PropertyFunc.Left, ref LastLeftMerged, County);
                    }
                }
                NextNewLine(ref LastExpr, PropertyFunc, AllowDropOrder, ref ErrorImagePath, d, y, ref RowWidth, County);

                if (d > LastRightMerged)
                {
                    LanguageBind(ref LastExpr, ref PropertyFunc, AllowDropOrder, ref ErrorImagePath, d, PropertyFunc.Right, ref LastRightMerged, County);
                }

                if (County == FragmentData.Always) EpochNumber.SmartBind(d - PropertyFunc.Top, FlowCount);

                y += ReadForType(d);
            }

        }


        private void NextNewLine(ref TUIRectangle MasterTable, TXlsCellRange Aggregator, DebuggerTarget FooValueBar, ref TUIRectangle MyString,
            int IsEmptyChanged, double Queries, ref double KeepTemp, FragmentData ShouldIgnore)
        {
            // Draws the non-blank stored cells of one row; blank cells are covered by their
            // neighbours' overflow. KeepTemp adds the width of every column passed, so cells land
            // at the right x, and ends at the whole area width from its left column. Example: area
            // columns 2 to 6 with cells in 3 and 5: column 3 is drawn at Left + w2 and column 5 at
            // Left + w2 + w3 + w4.
            int FirstIndex = IsSynthetic.ColToIndex(IsEmptyChanged, Aggregator.Left);
            int LastIndex = IsSynthetic.ColToIndex(IsEmptyChanged, Aggregator.Right);
            int LastCol = Aggregator.Left;
            int LastMerged = -1;

            for (int e = FirstIndex; e <= LastIndex; e++)
            {
                int Col = IsSynthetic.ColFromIndex(IsEmptyChanged, e);
                if (Col <= Aggregator.Right && Col >= Aggregator.Left)
                {
                    // Only the area's first row checks for merges that start above it.
                    if ((IsEmptyChanged > 1) && (IsEmptyChanged == Aggregator.Top) && (Col > LastMerged))
                    {
                        ApplyRules(ref MasterTable, ref Aggregator, FooValueBar, ref MyString, IsEmptyChanged, Col, ref LastMerged, ShouldIgnore);
                    }

                    for (int c = LastCol; c < Col; c++)
                    {
                        KeepTemp += CheckVersion(c);
                    }
                    LastCol = Col;

                    if (
                        Col >= Aggregator.Left && Col <= Aggregator.Right &&
                        !ReadChar(IsEmptyChanged, Col))
                    {
                        TUIRectangle CellRect;

                        if (SymbolReader)
                            CellRect = TUIRectangle.FromLTRB(
                                MasterTable.Right - (KeepTemp + CheckVersion(Col)), Queries,
                                MasterTable.Right - KeepTemp, Queries + ReadForType(IsEmptyChanged));
                        else
                            CellRect = TUIRectangle.FromLTRB(
                                MasterTable.Left + KeepTemp, Queries,
                                MasterTable.Left + (KeepTemp + CheckVersion(Col)), Queries + ReadForType(IsEmptyChanged));

                        CheckCounts(Col, IsEmptyChanged, Col, IsEmptyChanged, CellRect, MyString, FooValueBar, true, false, ColorJob.TimeoutTimer, ShouldIgnore);
                    }
                }
            }
            for (int d = LastCol; d <= Aggregator.Right; d++)
            {
                KeepTemp += CheckVersion(d);
            }

        }
        #endregion

        #region Borders

        #region Read
        private static TUIDashStyle MaxAggregate(TFlxBorderStyle Applies)
        {

            // Dash pattern per border style; every other style, thin and double included, is
            // solid.
            switch (Applies)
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

        private static TFlxOneBorder AsDictionary(TFlxBorders SizeOfToken, ListBuilder Scores)
        {
            // Condition selects left, CONTINUE top, TheName right and TypeMemberRole bottom;
            // anything else raises an internal error.
            switch (Scores)
            {
                case ListBuilder.Condition: return SizeOfToken.Left;
                case ListBuilder.CONTINUE: return SizeOfToken.Top;
                case ListBuilder.TheName: return SizeOfToken.Right;
                case ListBuilder.TypeMemberRole: return SizeOfToken.Bottom;
				default:
					FlxMessages.ThrowException(FlxErr.ErrInternal);
					return SizeOfToken.Left;
            }
        }

        private static int ReadFor(TFlxBorderStyle FooValue)
        {

            // Weight rank of a border style, used when two cells define the same edge; the higher
            // rank wins. Double (13) beats Thick (12), and None is 0.
            switch (FooValue)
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
                default:
                    return 0;
            }

        }

        private TFlxOneBorder GetOrDefault(TFlxFormat TypeCount, int Remote, int DateProperty, TXlsCellRange SampleSize, ListBuilder HasArglist, ListBuilder LastLine)
        {
            // Border for one side of a cell, merged with the facing side LastLine of the neighbour
            // across that edge. When the cell is outside the range (TypeCount null), only an
            // in-range neighbour can give a border. Otherwise the neighbour wins only with a
            // heavier rank. Example: an own bottom Thin (2) against the lower cell's top Medium
            // (7) gives Medium.
            if (TypeCount == null)
            {
                if (Remote < SampleSize.Top || Remote > SampleSize.Bottom || DateProperty < SampleSize.Left || DateProperty > SampleSize.Right)
                    return new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);

                TFlxFormat Format = CloseMethod(Remote, DateProperty);
                return AsDictionary(Format.Borders, LastLine);
            }

            TFlxOneBorder Border = AsDictionary(TypeCount.Borders, HasArglist);

            if (Remote < SampleSize.Top || Remote > SampleSize.Bottom || DateProperty < SampleSize.Left || DateProperty > SampleSize.Right)
                return Border;

            TFlxFormat RemoteFormat = CloseMethod(Remote, DateProperty);
            TFlxOneBorder RemoteBorder = AsDictionary(RemoteFormat.Borders, LastLine);
            if (ReadFor(RemoteBorder.Style) > ReadFor(Border.Style))
                return RemoteBorder;

            return Border;
        }

        private TFlxBorders TryHandleRedo(int UserStackFrame, int ParamType, TXlsCellRange NaughtyStuff)
        {
            bool Unused;
            return TestCleanup(UserStackFrame, ParamType, false, NaughtyStuff, out Unused);
        }


        #endregion
        #region Borders Code
        private TFlxBorders TestCleanup(int SubJoinQuery, int PaymentId, bool PresetBorder, TXlsCellRange SubProperty1, out bool Assistant)
        {
            // Combines the borders seen at a cell. With PresetBorder set, as the grid drawing
            // uses, only top and left are combined, since each inner edge is drawn once as the top
            // or left of a cell. Diagonals and the fill flag come from the cell's own format, and
            // inner edges of merged ranges are cleared at the end.
            TFlxBorders Result = new TFlxBorders();

            TFlxFormat TopFormat;
            //We could be keeping borders in a col, row or cells in the middle of a merged cell, or hidden borders.
            if (SubJoinQuery < SubProperty1.Top || SubJoinQuery > SubProperty1.Bottom
                || PaymentId < SubProperty1.Left || PaymentId > SubProperty1.Right)
            {
                TopFormat = null;
            }
            else
            {
                TopFormat = CloseMethod(SubJoinQuery, PaymentId);
            }


            Result.Top = GetOrDefault(TopFormat, SubJoinQuery - 1, PaymentId, SubProperty1, ListBuilder.CONTINUE, ListBuilder.TypeMemberRole);
            Result.Left = GetOrDefault(TopFormat, SubJoinQuery, PaymentId - 1, SubProperty1, ListBuilder.Condition, ListBuilder.TheName);

            if (!PresetBorder)
            {
            Result.Bottom = GetOrDefault(TopFormat, SubJoinQuery + 1, PaymentId, SubProperty1, ListBuilder.TypeMemberRole, ListBuilder.CONTINUE);
            Result.Right = GetOrDefault(TopFormat, SubJoinQuery, PaymentId + 1, SubProperty1, ListBuilder.TheName, ListBuilder.Condition);
            }


            if (TopFormat != null)
            {
                Result.DiagonalStyle = TopFormat.Borders.DiagonalStyle;
                Result.Diagonal = TopFormat.Borders.Diagonal;
                Assistant = TopFormat.FillPattern.Pattern > TFlxPatternStyle.None;
            }
            else
                Assistant = false;

            CopyUpTo(SubJoinQuery, PaymentId, Result);
            return Result;
        }

        private void CopyUpTo(int ReadEncoding, int FormIndex, TFlxBorders MaxVersion)
        {
            // Removes edges inside a merged range. Example: for merge B2:C3, cell C2 loses its
            // left edge (column 3 is past B) and its bottom edge (row 2 is above 3) but keeps its
            // top and right. Cells past the sheet limits are not looked up.
            TXlsCellRange Payload = null;
            bool IsMerged = false;
			if (ReadEncoding <= FlxConsts.Max_Rows + 1 && FormIndex <= FlxConsts.Max_Columns + 1)
			{
				Payload = GetPayLoad(ReadEncoding, FormIndex, out IsMerged);
			}
            if (Payload != null)
            {
                if (IsMerged)
                {
                    if (ReadEncoding > Payload.Top)
                    {
                        MaxVersion.Top = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    }
                    if (ReadEncoding < Payload.Bottom)
                    {
                        MaxVersion.Bottom = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    }
                    if (FormIndex > Payload.Left)
                    {
                        MaxVersion.Left = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    }
                    if (FormIndex < Payload.Right)
                    {
                        MaxVersion.Right = new TFlxOneBorder(TFlxBorderStyle.None, TExcelColor.Automatic);
                    }
                }
            }
        }


        private double EndExecute(TFlxBorders BaseString, ListBuilder LastSendTime)
        {
            // How far a line end moves at a joint to meet the perpendicular border on the given
            // side. No border gives 0; otherwise it is a share of the style weight minus Cloner
            // times the scale, and a double adds IsDebugEnabled to a thin weight. Example: Medium
            // at scale 1 gives 2 * 0.36 - 0.18 = 0.54.
            TFlxOneBorder OneBorder = AsDictionary(BaseString, LastSendTime);
            if (OneBorder.Style == TFlxBorderStyle.None) return 0;
            if (OneBorder.Style == TFlxBorderStyle.Double) return GetArgs(TFlxBorderStyle.Thin) * 0.36 - Cloner * Event8 + IsDebugEnabled;

            return GetArgs(OneBorder.Style) * 0.36 - Cloner * Event8;
        }

        private double GetArgs(TFlxBorderStyle CommitCalled)
        {
            // Line weight by style, times the scale: 1/6 for hair and none, 2 for the medium
            // styles and slanted dash-dot, 3 for thick and 1 for the rest, double included.
            switch (CommitCalled)
            {
                case TFlxBorderStyle.None:
                case TFlxBorderStyle.Hair:
                    return 1.0/6 * Event8;

                case TFlxBorderStyle.Medium:
                case TFlxBorderStyle.Medium_dashed:
                case TFlxBorderStyle.Medium_dash_dot:
                case TFlxBorderStyle.Medium_dash_dot_dot:
                case TFlxBorderStyle.Slanted_dash_dot:
                    return 2 * Event8;

                case TFlxBorderStyle.Thick:
                    return 3 * Event8;

                default:
                    return 1 * Event8;
            }
        }


        private void GetResource(TUIPen JustAInt32, TUIColor IsDefinition, TFlxBorderStyle Component1)
        {
            // Colour and dash are only assigned when they change. The width is the style weight
            // times 72 over 100, so thin at scale 1 gives 0.72.
            if (JustAInt32.Color != IsDefinition) JustAInt32.Color = IsDefinition;
            TUIDashStyle Dash = MaxAggregate(Component1);
            if (JustAInt32.DashStyle != Dash) JustAInt32.DashStyle = Dash;
            double Width = GetArgs(Component1);
            JustAInt32.Width = Width * TheRequest / 100;
        }

        private void ExecuteCommand(int ChunkSize, int IsBinary, int SendCalls,
            int PInvokeInfo, TXlsCellRange Frames, ListBuilder IsMono, ListBuilder OutputStream, TFlxBorderStyle CanAccept, bool ObjectsToParse,
            out TFlxBorders TableEndpoint, out double BodyExpression, out TFlxBorders Repeatinterval, out double SelectedThread,
            out double ReturnToUrl)
        {

            // End offset of a line at one joint. The cell at ChunkSize, IsBinary and the cell
            // SendCalls rows and PInvokeInfo columns away both touch the joint; their borders on
            // side IsMono give BodyExpression and SelectedThread, and ReturnToUrl is the larger. A
            // line overlapping heavier perpendicular borders (ObjectsToParse) gets negated values
            // that shorten it. Otherwise, double borders meeting at the joint pull the ends back
            // by twice IsDebugEnabled.
            TableEndpoint = TryHandleRedo(ChunkSize, IsBinary, Frames);
            BodyExpression = EndExecute(TableEndpoint, IsMono);
            Repeatinterval = null;

            // The second cell is only read when it lies on the sheet; otherwise the first cell's
            // offset stands alone.
            if (ChunkSize + SendCalls >= 1 && ChunkSize + SendCalls <= FlxConsts.Max_Rows + 1 &&
                IsBinary + PInvokeInfo >= 1 && IsBinary + PInvokeInfo <= FlxConsts.Max_Columns + 1)
            {
                Repeatinterval = TryHandleRedo(ChunkSize + SendCalls, IsBinary + PInvokeInfo, Frames);
            }

            SelectedThread = BodyExpression;
            if (Repeatinterval != null) SelectedThread = EndExecute(Repeatinterval, IsMono);

            ReturnToUrl = Math.Max(SelectedThread, BodyExpression);

            if (ObjectsToParse)
            {
                ReturnToUrl = -ReturnToUrl - 0.36 * Event8;
                SelectedThread = -SelectedThread - 0.36 * Event8;
                BodyExpression = -BodyExpression - 0.36 * Event8;
            }
            else
            {
                bool FirstDouble, SecondDouble, NeighborDouble;
                double Eps;

                TFlxOneBorder FirstBorder = AsDictionary(TableEndpoint, IsMono);
                FirstDouble = FirstBorder.Style == TFlxBorderStyle.Double;
                SecondDouble = Repeatinterval != null && AsDictionary(Repeatinterval, IsMono).Style == TFlxBorderStyle.Double;
                NeighborDouble = false;
                // When exactly one of the two cells has a double on that side, the next cell along
                // the line decides whether a double continues there.
                if (CanAccept != TFlxBorderStyle.Double && (FirstDouble ^ SecondDouble))
                    NeighborDouble = TestPlugins(ChunkSize, IsBinary, Frames, IsMono, OutputStream);

                if ((FirstDouble && SecondDouble || FirstDouble && NeighborDouble || SecondDouble && NeighborDouble))
                {
                    Eps = 2 * IsDebugEnabled; //this epsilon is needed
                    ReturnToUrl = ReturnToUrl - Eps;
                    SelectedThread = SelectedThread - Eps;
                    BodyExpression = BodyExpression - Eps;
                }
            }
        }

        private bool TestPlugins(int ModuleType, int CurrentSize, TXlsCellRange InMemorySize, ListBuilder UnexpectedType, ListBuilder MyCookie)
        {
            // Whether the neighbour in direction UnexpectedType (left, right, up or down) has a
            // double border on side MyCookie; neighbours off the sheet give false.
            int b = 0;
            int j = 0;
            switch (UnexpectedType)
            {
                case ListBuilder.Condition: j = -1; break;
                case ListBuilder.TheName: j = 1; break;
                case ListBuilder.CONTINUE: b = -1; break;
                case ListBuilder.TypeMemberRole: b = 1; break;
            }

            if (ModuleType + b >= 1 && ModuleType + b <= FlxConsts.Max_Rows + 1 &&
                CurrentSize + j >= 1 && CurrentSize + j <= FlxConsts.Max_Columns + 1)
            {
                TFlxBorders Borders = TryHandleRedo(ModuleType + b, CurrentSize + j, InMemorySize);
                return AsDictionary(Borders, MyCookie).Style == TFlxBorderStyle.Double;
            }
            return false;
        }

        private void JoinKeywordFor(TFlxBorders WriteCallCount, TFlxBorders ModifierTokens, ListBuilder LocalInstance, ref double IsUnreachable, ref double RollbackCalled)
        {
            // When only one of the two cells at a joint has a double border on the side, its pair
            // of end offsets is shifted by twice IsDebugEnabled, so the two strokes of the double
            // end at different places.
            bool IsDouble, NextIsDouble;
            TFlxOneBorder Border = AsDictionary(WriteCallCount, LocalInstance);
            IsDouble = Border.Style == TFlxBorderStyle.Double;
            NextIsDouble = ModifierTokens != null && AsDictionary(ModifierTokens, LocalInstance).Style == TFlxBorderStyle.Double;

            //This displaces the finish of the double border line if the next cell doesn't have a double line then.
            if (IsDouble && !NextIsDouble)
            {
                double Eps = 2 * IsDebugEnabled; //this epsilon is needed
                RollbackCalled = IsUnreachable;
                IsUnreachable = IsUnreachable - Eps;
            }
            else if (NextIsDouble && !IsDouble)
            {
                double Eps = 2 * IsDebugEnabled; //this epsilon is needed
                IsUnreachable = RollbackCalled;
                RollbackCalled = RollbackCalled - Eps;
            }
        }

        private void IsDataReader(int Configurates, int MultiMedia, TFlxBorders FlipVertical, TFlxDiagonalBorder Ruleset, ListBuilder BaseClassValue, ListBuilder HasLayoutInfo, ref double IsVirtualCall)
        {
            // Moves a line end back by EncodedName when the cell has a double diagonal in the
            // given direction, or in both. For a merged range this only applies at the range's own
            // matching corner, and an unexpected side raises an internal error.
            if (FlipVertical == null) return;

            if (FlipVertical.DiagonalStyle == TFlxDiagonalBorder.Both || FlipVertical.DiagonalStyle == Ruleset)
            {
                if (FlipVertical.Diagonal.Style == TFlxBorderStyle.Double)
                {
                    TXlsCellRange Payload = null;
                    bool IsMerged = false;
                    if (Configurates <= FlxConsts.Max_Rows + 1 && MultiMedia <= FlxConsts.Max_Columns + 1)
                        Payload = GetPayLoad(Configurates, MultiMedia, out IsMerged);

                    if (Payload != null)
                    {
                        if (IsMerged)
                        {
                            switch (HasLayoutInfo)
                            {
                                case ListBuilder.Condition:
                                    if (MultiMedia != Payload.Left) return;
                                    break;

                                case ListBuilder.TheName:
                                    if (MultiMedia != Payload.Right) return;
                                    break;

                                default:
                                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                                    break;
                            }
                            switch (BaseClassValue)
                            {
                                case ListBuilder.CONTINUE:
                                    if (Configurates != Payload.Top) return;
                                    break;

                                case ListBuilder.TypeMemberRole:
                                    if (Configurates != Payload.Bottom) return;
                                    break;

                                default:
                                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                                    break;
                            }
                        }
                    }

                    IsVirtualCall = IsVirtualCall - EncodedName; //this epsilon is needed
                    return;
                }
            }
        }

        //For [r,c] to [r + xxxx, c + yyyy]
        private void AssertRunning(int Children, int Friends, int UseProperties,
            int Metrics, int IsResuming, TXlsCellRange ErrorMessages, ListBuilder AsGuid, TUIPen Combine, TUIColor ZoomIn, TFlxBorderStyle TextBrush,
            double OptionValues, double ShortcutKey, double UpdateMillis, double CurrentQueue, bool HasWarnings, bool NumPages, bool SignReturnTo, double TheBool1)
        {
            // Draws one run of border from cell (Children, Friends) to (UseProperties, Metrics),
            // between points (OptionValues, ShortcutKey) and (UpdateMillis, CurrentQueue),
            // mirrored about TheBool1. HasWarnings selects a horizontal run, with IsResuming as
            // the step to the row above; otherwise the run is vertical and IsResuming steps to the
            // left column. A double style draws two parallel lines IsDebugEnabled to either side,
            // each with its own end offsets; other styles draw one line with the larger offsets.
            GetResource(Combine, ZoomIn, TextBrush); //set color and thickness

            if (HasWarnings) //Inverse, bottom to top
            {
                TFlxBorders EndBorders, EndNextBorders, StartBorders, StartNextBorders;
                double EndWidth, StartMaxWidth, EndNextWidth, StartWidth, EndMaxWidth, StartNextWidth;


                ExecuteCommand(UseProperties, Metrics, IsResuming, 0, ErrorMessages, ListBuilder.TheName,
                    AsGuid, TextBrush, SignReturnTo, out EndBorders, out EndWidth, out EndNextBorders, out EndNextWidth, out EndMaxWidth);
                ExecuteCommand(Children, Friends, IsResuming, 0, ErrorMessages, ListBuilder.Condition,
                    AsGuid, TextBrush, NumPages, out StartBorders, out StartWidth, out StartNextBorders, out StartNextWidth, out StartMaxWidth);

                if (TextBrush == TFlxBorderStyle.Double)
                {
                    JoinKeywordFor(StartBorders, StartNextBorders, ListBuilder.Condition, ref StartWidth, ref StartNextWidth);
                    JoinKeywordFor(EndBorders, EndNextBorders, ListBuilder.TheName, ref EndWidth, ref EndNextWidth);

                    IsDataReader(UseProperties, Friends, StartBorders, TFlxDiagonalBorder.DiagDown, ListBuilder.CONTINUE, ListBuilder.Condition, ref StartWidth);
                    IsDataReader(UseProperties, Metrics, EndBorders, TFlxDiagonalBorder.DiagUp, ListBuilder.CONTINUE, ListBuilder.TheName, ref EndWidth);
                    IsDataReader(UseProperties - 1, Friends, StartNextBorders, TFlxDiagonalBorder.DiagUp, ListBuilder.TypeMemberRole, ListBuilder.Condition, ref StartNextWidth);
                    IsDataReader(UseProperties - 1, Metrics, EndNextBorders, TFlxDiagonalBorder.DiagDown, ListBuilder.TypeMemberRole, ListBuilder.TheName, ref EndNextWidth);

                    EpochNumber.WrapComment(Combine, GenerateValue(OptionValues - StartNextWidth, TheBool1),
                        ShortcutKey + IsResuming * IsDebugEnabled,
                        GenerateValue(UpdateMillis + EndNextWidth, TheBool1), CurrentQueue + IsResuming * IsDebugEnabled);

                    EpochNumber.WrapComment(Combine, GenerateValue(OptionValues - StartWidth, TheBool1), ShortcutKey - IsResuming * IsDebugEnabled,
                        GenerateValue(UpdateMillis + EndWidth, TheBool1), CurrentQueue - IsResuming * IsDebugEnabled);
                }
                else
                    EpochNumber.WrapComment(Combine, GenerateValue(OptionValues - StartMaxWidth, TheBool1), ShortcutKey,
                        GenerateValue(UpdateMillis + EndMaxWidth, TheBool1), CurrentQueue);
            }
            else //Top to bottom
            {
                TFlxBorders EndBorders, EndNextBorders, StartBorders, StartNextBorders;
                double EndWidth, StartMaxWidth, EndNextWidth, StartWidth, EndMaxWidth, StartNextWidth;


                ExecuteCommand(UseProperties, Metrics, 0, IsResuming, ErrorMessages, ListBuilder.TypeMemberRole,
                    AsGuid, TextBrush, SignReturnTo, out EndBorders, out EndWidth, out EndNextBorders, out EndNextWidth, out EndMaxWidth);
                ExecuteCommand(Children, Friends, 0, IsResuming, ErrorMessages, ListBuilder.CONTINUE,
                    AsGuid, TextBrush, NumPages, out StartBorders, out StartWidth, out StartNextBorders, out StartNextWidth, out StartMaxWidth);

                if (TextBrush == TFlxBorderStyle.Double)
                {
                    JoinKeywordFor(StartBorders, StartNextBorders, ListBuilder.CONTINUE, ref StartWidth, ref StartNextWidth);
                    JoinKeywordFor(EndBorders, EndNextBorders, ListBuilder.TypeMemberRole, ref EndWidth, ref EndNextWidth);

                    IsDataReader(Children, Metrics, StartBorders, TFlxDiagonalBorder.DiagDown, ListBuilder.CONTINUE, ListBuilder.Condition, ref StartWidth);
                    IsDataReader(UseProperties, Metrics, EndBorders, TFlxDiagonalBorder.DiagUp, ListBuilder.TypeMemberRole, ListBuilder.Condition, ref EndWidth);
                    IsDataReader(Children, Metrics - 1, StartNextBorders, TFlxDiagonalBorder.DiagUp, ListBuilder.CONTINUE, ListBuilder.TheName, ref StartNextWidth);
                    IsDataReader(UseProperties, Metrics - 1, EndNextBorders, TFlxDiagonalBorder.DiagDown, ListBuilder.TypeMemberRole, ListBuilder.TheName, ref EndNextWidth);

                    EpochNumber.WrapComment(Combine, GenerateValue(OptionValues - IsResuming * IsDebugEnabled, TheBool1),
                        ShortcutKey - StartWidth,
                        GenerateValue(UpdateMillis - IsResuming * IsDebugEnabled, TheBool1), CurrentQueue + EndWidth);
                    EpochNumber.WrapComment(Combine, GenerateValue(OptionValues + IsResuming * IsDebugEnabled, TheBool1), ShortcutKey - StartNextWidth,
                        GenerateValue(UpdateMillis + IsResuming * IsDebugEnabled, TheBool1), CurrentQueue + EndNextWidth);
                }
                else
                    EpochNumber.WrapComment(Combine, GenerateValue(OptionValues, TheBool1), ShortcutKey - StartMaxWidth,
                        GenerateValue(UpdateMillis, TheBool1), CurrentQueue + EndMaxWidth);
            }
        }

        private void RepeatTest2(TXlsCellRange PageRanges, int AsRegex, int MenuCategory, int FixedToken,
            int IsUnix, bool InvalidUri, out double AsLocalTime, out double Param2, out double IsVariadic, out double StorageSize)
        {
            // For a double diagonal between a start and an end cell, reports which nearby borders
            // are double. It checks the start cell's left and its top (its bottom with
            // InvalidUri), and the end cell's right and its bottom (its top with InvalidUri). Each
            // one found gives IsDebugEnabled, so the diagonal ends just inside it.
            TFlxBorders StartBorders = TryHandleRedo(AsRegex, MenuCategory, PageRanges);
            TFlxBorders EndBorders = TryHandleRedo(FixedToken, IsUnix, PageRanges);

            AsLocalTime = 0;
            Param2 = 0;
            IsVariadic = 0;
            StorageSize = 0;

            if (StartBorders != null)
            {
                if (InvalidUri)
                {
                    if (StartBorders.Bottom.Style == TFlxBorderStyle.Double)
                        IsVariadic = IsDebugEnabled;
                }
                else if (StartBorders.Top.Style == TFlxBorderStyle.Double)
                    IsVariadic = IsDebugEnabled;

                if (StartBorders.Left.Style == TFlxBorderStyle.Double)
                    AsLocalTime = IsDebugEnabled;
            }

            if (EndBorders != null)
            {
                if (InvalidUri)
                {
                    if (EndBorders.Top.Style == TFlxBorderStyle.Double)
                        StorageSize = IsDebugEnabled;
                }
                else if (EndBorders.Bottom.Style == TFlxBorderStyle.Double)
                    StorageSize = IsDebugEnabled;

                if (EndBorders.Right.Style == TFlxBorderStyle.Double)
                    Param2 = IsDebugEnabled;
            }
        }

        private void CreateForIL(TUIPen ShouldReset, TFlxBorders MessageLength, double Expired,
            double Numbers, double AllNodes, double TypeToValidate, TXlsCellRange MemberNames, TXlsCellRange EmptyTemplate)
        {
            // Draws a double diagonal as two parallel lines EncodedName apart, with their ends
            // pulled in by RepeatTest2. Both diagonals together become four bent lines meeting
            // near the centre, offset by dx and dy so the crossing stays open. Example: in a
            // square cell the slope is 1, so dx and dy both equal EncodedName.
            switch (MessageLength.DiagonalStyle)
            {
                case TFlxDiagonalBorder.None:
                    break;

                case TFlxDiagonalBorder.DiagDown:
                    {
                        double btrEpsilon, tlEpsilon;
                        double trEpsilon, blEpsilon;
                        RepeatTest2(MemberNames, EmptyTemplate.Top, EmptyTemplate.Left,
                            EmptyTemplate.Bottom, EmptyTemplate.Right, false,
                            out btrEpsilon, out trEpsilon, out blEpsilon, out tlEpsilon);

                        EpochNumber.WrapComment(ShouldReset, Expired + EncodedName + btrEpsilon,
                            Numbers + blEpsilon,
                            AllNodes - trEpsilon,
                            TypeToValidate - EncodedName - tlEpsilon);

                        EpochNumber.WrapComment(ShouldReset, Expired + btrEpsilon,
                            Numbers + EncodedName + blEpsilon,
                            AllNodes - EncodedName - trEpsilon, TypeToValidate - tlEpsilon);
                    }
                    break;

                case TFlxDiagonalBorder.Both:
                    {
                        double e1, e2, e3, e4;
                        TPointF p1, p2, p3, p4;

                        RepeatTest2(MemberNames, EmptyTemplate.Top, EmptyTemplate.Left,
                            EmptyTemplate.Bottom, EmptyTemplate.Right, false,
                            out e1, out e2, out e3, out e4);

                        p1 = new TPointF(Expired + EncodedName + e1, Numbers + e3);
                        p2 = new TPointF(AllNodes - e2, TypeToValidate - EncodedName - e4);

                        p3 = new TPointF(Expired + e1, Numbers + EncodedName + e3);
                        p4 = new TPointF(AllNodes - EncodedName - e2, TypeToValidate - e4);

                        RepeatTest2(MemberNames, EmptyTemplate.Bottom, EmptyTemplate.Left,
                        EmptyTemplate.Top, EmptyTemplate.Right, true,
                        out e1, out e2, out e3, out e4);

                        TPointF q1, q2, q3, q4;
                        q1 = new TPointF(Expired + EncodedName + e1, TypeToValidate - e3);
                        q2 = new TPointF(AllNodes - e2, Numbers + EncodedName + e4);


                        q3 = new TPointF(Expired + e1, TypeToValidate - EncodedName - e3);
                        q4 = new TPointF(AllNodes - EncodedName - e2, Numbers + e4);


                        TPointF Center = new TPointF((Expired + AllNodes) / 2, (Numbers + TypeToValidate) / 2);
                        double dx = 0;
                        double dy = 0;
                        double Slope = 0;
                        if (AllNodes - Expired > 0)
                        {
                            Slope = (TypeToValidate - Numbers) / (AllNodes - Expired);
                        }
                        // A zero slope, or a cell with no width, leaves dx and dy at 0.
                        if (Slope != 0)
                        {
                            dx = EncodedName * (1 + 1 / Slope) / 2;
                            dy = EncodedName * (1 + Slope) / 2;
                        }

                        EpochNumber.IsInMemory(ShouldReset, new TPointF[] { p1, new TPointF(Center.X, Center.Y - dy), q4 });
                        EpochNumber.IsInMemory(ShouldReset, new TPointF[] { p3, new TPointF(Center.X - dx, Center.Y), q3 });
                        EpochNumber.IsInMemory(ShouldReset, new TPointF[] { q1, new TPointF(Center.X, Center.Y + dy), p4 });
                        EpochNumber.IsInMemory(ShouldReset, new TPointF[] { p2, new TPointF(Center.X + dx, Center.Y), q2 });
                    }
                    break;


                case TFlxDiagonalBorder.DiagUp:
                    {
                        double u1, u2, u3, u4;
                        RepeatTest2(MemberNames, EmptyTemplate.Bottom, EmptyTemplate.Left,
                            EmptyTemplate.Top, EmptyTemplate.Right, true,
                            out u1, out u2, out u3, out u4);


                        EpochNumber.WrapComment(ShouldReset, Expired + EncodedName + u1,
                            TypeToValidate - u3,
                            AllNodes - u2,
                            Numbers + EncodedName + u4);

                        EpochNumber.WrapComment(ShouldReset, Expired + u1,
                            TypeToValidate - EncodedName - u3,
                            AllNodes - EncodedName - u2,
                            Numbers + u4);
                    }
                    break;

            }
        }

        private void TestDateOnly(TUIPen SmtpServer, TFlxBorders Permissions, double AFloat, double CurrentHealth, int BaseStream, int StartPoint,
            TXlsCellRange Suspended, TXlsCellRange EndCharacters)
        {
            // Draws a cell's diagonal once, from the top-left cell of its merged range across the
            // whole range; the other cells of the range return early. Single styles draw straight
            // lines, and doubles go to CreateForIL.
            if (Permissions == null || Permissions.DiagonalStyle == TFlxDiagonalBorder.None)
                return;

            if (BaseStream != EndCharacters.Top || StartPoint != EndCharacters.Left)
                return;

            double RightX;
            double BottomY;
            RightX = AFloat + Matching(EndCharacters.Left, EndCharacters.Right + 1);
            BottomY = CurrentHealth + ValidateTag(EndCharacters.Top, EndCharacters.Bottom + 1);

            GetResource(SmtpServer, ToUInt(Permissions.Diagonal.Color), Permissions.Diagonal.Style);

            if (Permissions.Diagonal.Style != TFlxBorderStyle.Double)
            {
                switch (Permissions.DiagonalStyle)
                {
                    case TFlxDiagonalBorder.DiagDown:
                        EpochNumber.WrapComment(SmtpServer, AFloat, CurrentHealth, RightX, BottomY);
                        break;

                    case TFlxDiagonalBorder.Both:
                        EpochNumber.WrapComment(SmtpServer, AFloat, CurrentHealth, RightX, BottomY);
                        EpochNumber.WrapComment(SmtpServer, AFloat, BottomY, RightX, CurrentHealth);
                        break;

                    case TFlxDiagonalBorder.DiagUp:
                        EpochNumber.WrapComment(SmtpServer, AFloat, BottomY, RightX, CurrentHealth);
                        break;
                }
            }
            else
                CreateForIL(SmtpServer, Permissions, AFloat, CurrentHealth, RightX, BottomY, Suspended, EndCharacters);
        }

        private static bool ValidState(TFlxBorders LanguageParser, ref SparkleUser NumberOfHits, ref SparkleUser ResponseFlag,
            bool HasStackTrace, ref bool UsedNamespaces, out bool FloatRect)
        {
            // For a horizontal run at the top of a cell, decides whether the run must break here
            // and whether vertical lines at this joint are heavier (FloatRect). It breaks after a
            // cell with a double DiagUp or Both diagonal, which UsedNamespaces carries on; at a
            // double left border of this cell or of the cell above; and at a double DiagDown or
            // Both diagonal here. Heavier means ranked above the left neighbour's top, or above
            // this cell's top when HasStackTrace is false.
            FloatRect = false;
            bool WasDiagonal = UsedNamespaces;
            UsedNamespaces = LanguageParser.DiagonalStyle != TFlxDiagonalBorder.None &&
                LanguageParser.DiagonalStyle != TFlxDiagonalBorder.DiagDown && LanguageParser.Diagonal.Style == TFlxBorderStyle.Double;

            if (WasDiagonal)
                return true;

            if (LanguageParser.Left.Style == TFlxBorderStyle.Double)
                return true;

            if (NumberOfHits.HalfDown == TFlxBorderStyle.Double)
                return true;

            if (LanguageParser.DiagonalStyle != TFlxDiagonalBorder.None
                && LanguageParser.DiagonalStyle != TFlxDiagonalBorder.DiagUp
                && LanguageParser.Diagonal.Style == TFlxBorderStyle.Double)
                return true;

            int Level = HasStackTrace ? ReadFor(ResponseFlag.DbConfig) : ReadFor(LanguageParser.Top.Style);

            FloatRect = (ReadFor(LanguageParser.Left.Style) > Level ||
            ReadFor(NumberOfHits.HalfDown) > Level);

            return FloatRect;
        }

        private static bool SetOwnerThread(TFlxBorders Combiner, ref SparkleUser IsObjectId, ref SparkleUser ShowModuleName, bool HasOverrides,
            ref bool SelectionLayer, out bool ExcludePaths)
        {
            // Vertical counterpart of ValidState for a run at a cell's left. It breaks after a
            // cell above with a double DiagUp or Both diagonal, at a double top border of this
            // cell or of its left neighbour, and at a double DiagDown or Both diagonal here.
            // Heavier means ranked above the left border of the cell above, or above this cell's
            // left when HasOverrides is false.
            ExcludePaths = false;
            bool WasDiagonal = SelectionLayer;
            SelectionLayer = Combiner.DiagonalStyle != TFlxDiagonalBorder.None &&
                Combiner.DiagonalStyle != TFlxDiagonalBorder.DiagDown && Combiner.Diagonal.Style == TFlxBorderStyle.Double;

            if (WasDiagonal)
                return true;

            if (Combiner.Top.Style == TFlxBorderStyle.Double)
                return true;

            if (ShowModuleName.DbConfig == TFlxBorderStyle.Double)
                return true;

            if (Combiner.DiagonalStyle != TFlxDiagonalBorder.None
                && Combiner.DiagonalStyle != TFlxDiagonalBorder.DiagUp
                && Combiner.Diagonal.Style == TFlxBorderStyle.Double)
                return true;

            int Level = HasOverrides ? ReadFor(IsObjectId.HalfDown) : ReadFor(Combiner.Left.Style);
            ExcludePaths = (ReadFor(Combiner.Top.Style) > Level ||
            ReadFor(ShowModuleName.DbConfig) > Level);

            return ExcludePaths;
        }

        internal void IsPlural(TXlsCellRange IgnoreProxy, TUIRectangle StringProperty,
            DebuggerTarget ZoomToWindow, out double HandlerDef, out double ButtonToolTip, bool DebugModule)
        {
            // Draws every horizontal run and then every vertical run of a range, recolouring one
            // pen per run. The grid's height and width come from where the vertical walk ends.
            using (TUIPen NotRefs = TUIPen.Create(Colors.Black))
            {
                WriteCodedRID(IgnoreProxy, StringProperty, NotRefs, DebugModule);
                double MaxY, MaxX;
                TestNestedOr(IgnoreProxy, StringProperty, StringProperty.Right, NotRefs, ZoomToWindow, DebugModule,
                    out MaxY, out MaxX);

                HandlerDef = MaxY - StringProperty.Top;
                ButtonToolTip = MaxX - StringProperty.Left;
            }
        }

        private void WriteCodedRID(TXlsCellRange AlsoInPath, TUIRectangle SomeMethod, TUIPen IncludeDeleted, bool ResponseUri)
        {
            // Walks every row of the range plus the one below it, so the range's bottom edge is
            // drawn as that row's top. Each row walks one column past the end, so the last run is
            // flushed. A run joins adjacent cells whose top edge has the same colour and style,
            // and ends at a change, a gap or a split from ValidState. EndMethod holds the previous
            // row's fill flags, and IsObjectIds holds each column's left and top styles.
            int Row = AlsoInPath.Top;
            int Col = 0;
            double y = SomeMethod.Top;
            double x = SomeMethod.Left;

            bool[] EndMethod = new bool[AlsoInPath.ColCount + 1];
            SparkleUser[] IsObjectIds = new SparkleUser[AlsoInPath.ColCount + 1];

            while (Row <= AlsoInPath.Bottom + 1)
            {
                Col = AlsoInPath.Left;
                x = SomeMethod.Left;
                double StartX = x;
                int StartCol = Col;
                bool StartOverlaps = false;
                TUIColor LastColor = Colors.White;
                TFlxBorderStyle LastStyle = TFlxBorderStyle.None;
                bool Drawing = false;
                int LastCol = Math.Min(AlsoInPath.Right, FlxConsts.Max_Columns + 1);
                bool DiagonalPending = false;

                while (Col <= LastCol + 1)
                {
                    TXlsCellRange Payload = null;
                    bool IsMerged;
                    if (Row <= FlxConsts.Max_Rows + 1 && Col <= FlxConsts.Max_Columns + 1)
                        Payload = GetPayLoad(Row, Col, out IsMerged);

                    TUIColor BorderColor = CompletedDel;
                    TFlxBorderStyle BorderStyle = TFlxBorderStyle.Hair;
                    bool Draw = false;
                    bool MustSplit = false;
                    bool Overlaps = false;
                    TFlxBorders Combiner = null;
                    SparkleUser Previous = default(SparkleUser);
                    if (Col <= LastCol)
                    {
                        bool HasFill;
                        Combiner = TestCleanup(Row, Col, true, AlsoInPath, out HasFill);
                        int q = Col - AlsoInPath.Left + 1;
                        Previous = IsObjectIds[q];
                        IsObjectIds[q].HalfDown = Combiner.Left.Style;
                        IsObjectIds[q].DbConfig = Combiner.Top.Style;

                        TestDateOnly(IncludeDeleted, Combiner, x, y, Row, Col, AlsoInPath, Payload);
                        MustSplit = ValidState(Combiner, ref Previous, ref IsObjectIds[q - 1], true, ref DiagonalPending, out Overlaps);

                        bool GridLine = IsRaisingEvent;

                        // Gridlines are skipped on the edge between a filled cell and the cell
                        // above it when either is filled; an explicit border is drawn anyway.
                        if (HasFill || EndMethod[Col - AlsoInPath.Left])
                            GridLine = false;

                        EndMethod[Col - AlsoInPath.Left] = HasFill;

                        int LastRow;
                        if (!ResponseUri)
                            LastRow = AlsoInPath.Bottom;
                        else
                            LastRow = AlsoInPath.Bottom + 1;

                        // Gridlines start below the range's first row. The edge after the last row
                        // is included only when ResponseUri is set.
                        Draw = GridLine && (Row > AlsoInPath.Top) && (Row <= LastRow);

                        BorderStyle = Combiner.Top.Style;
                        if (BorderStyle != TFlxBorderStyle.None)
                        {
                            BorderColor = ToUInt(Combiner.Top.Color);
                            Draw = true;
                        }
                    }
                    else
                        Draw = false;

                    // A cell inside a merge, below the merge's top, has no top edge.
                    if (Payload != null && Payload.Top < Row)
                        Draw = false;


                    bool Flush;
                    // A run continues only through cells with the same colour and style that
                    // ValidState does not split.
                    if (BorderColor == LastColor && BorderStyle == LastStyle) Flush = MustSplit;
                    else Flush = true;

                    if (Drawing)
                    {
                        if (!Draw || Flush)
                            AssertRunning(Row, StartCol, Row, Col - 1, -1, AlsoInPath,
                                ListBuilder.CONTINUE, IncludeDeleted, LastColor, LastStyle, StartX, y, x, y,
                                true, StartOverlaps, Overlaps, SomeMethod.Left + SomeMethod.Right);
                    }

                    if (Draw)
                    {
                        if (!Drawing || Flush)
                        {
                            StartX = x;
                            StartCol = Col;
                            bool UnusedDiagonal = false;
                            if (Combiner != null)
                                ValidState(Combiner, ref Previous, ref IsObjectIds[Col - AlsoInPath.Left + 1 - 1], false, ref UnusedDiagonal, out StartOverlaps);
                        }
                    }

                    Drawing = Draw;
                    LastColor = BorderColor;
                    LastStyle = BorderStyle;
                    if (Col <= AlsoInPath.Right)
                        x = x + CheckVersion(Col);
                    Col++;
                }

                if (Row <= AlsoInPath.Bottom)
                    y = y + ReadForType(Row);
                Row++;
            }
        }
            
        private void TestNestedOr(TXlsCellRange FixedLength, TUIRectangle IsFire, double IsFinal, TUIPen SequentialId,
            DebuggerTarget IsAtLineBegin, bool ForeignKeys, out double Postpend, out double ColorInLow)
        {
            // Column-by-column counterpart of WriteCodedRID for vertical lines. At the end,
            // ColorInLow and Postpend are the right and bottom edges of the grid.
            int Col = FixedLength.Left;
            int Row = 0;
            ColorInLow = IsFire.Left;
            Postpend = IsFire.Top;

            bool[] EndMethod = new bool[FixedLength.RowCount + 1];
            SparkleUser[] IsObjectIds = new SparkleUser[FixedLength.RowCount + 1];

            while (Col <= FixedLength.Right + 1)
            {
                Row = FixedLength.Top;
                Postpend = IsFire.Top;
                double StartY = Postpend;
                int StartRow = Row;
                bool StartOverlaps = false;
                TUIColor LastColor = Colors.White;
                TFlxBorderStyle LastStyle = TFlxBorderStyle.None;
                bool Drawing = false;
                int LastRow = Math.Min(FixedLength.Bottom, FlxConsts.Max_Rows + 1);
                bool DiagonalPending = false;

                while (Row <= LastRow + 1)
                {
                    TXlsCellRange Payload = null;
                    bool IsMerged;
                    if (Col <= FlxConsts.Max_Columns + 1 && Row <= FlxConsts.Max_Rows + 1)
                        Payload = GetPayLoad(Row, Col, out IsMerged);

                    TUIColor BorderColor = CompletedDel;
                    TFlxBorderStyle BorderStyle = TFlxBorderStyle.Hair;
                    bool Draw = false;
                    bool MustSplit = false;
                    bool Overlaps = false;
                    TFlxBorders Combiner = null;
                    SparkleUser Previous = default(SparkleUser);
                    if (Row <= LastRow)
                    {
                        bool HasFill;
                        Combiner = TestCleanup(Row, Col, true, FixedLength, out HasFill);
                        int q = Row - FixedLength.Top + 1;
                        Previous = IsObjectIds[q];
                        IsObjectIds[q].HalfDown = Combiner.Left.Style;
                        IsObjectIds[q].DbConfig = Combiner.Top.Style;

                        MustSplit = SetOwnerThread(Combiner, ref IsObjectIds[q - 1], ref Previous, true, ref DiagonalPending, out Overlaps);

                        bool GridLine = IsRaisingEvent;
                        if (HasFill || EndMethod[Row - FixedLength.Top])
                            GridLine = false;

                        EndMethod[Row - FixedLength.Top] = HasFill;

                        int MaxRecursions;
                        if (!ForeignKeys)
                            MaxRecursions = FixedLength.Right;
                        else
                            MaxRecursions = FixedLength.Right + 1;

                        // Gridlines start right of the range's first column. The edge after the
                        // last column is included only when ForeignKeys is set.
                        Draw = GridLine && (Col > FixedLength.Left && !(Col > MaxRecursions));

                        BorderStyle = Combiner.Left.Style;
                        if (BorderStyle != TFlxBorderStyle.None)
                        {
                            BorderColor = ToUInt(Combiner.Left.Color);
                            Draw = true;
                        }

                        if (Col > 1)
                        {
                            // A line is dropped where text from the column to its left ran over
                            // it, as recorded in the overflow dictionary.
                            if (Draw && IsAtLineBegin.ContainsKey(EventLogTarget.TestAsDouble(Row, Col - 1)))
                                Draw = false;
                        }
                    }
                    else
                        Draw = false;

                    if (Payload != null && Payload.Left < Col)
                        Draw = false;


                    bool Flush;
                    if (BorderColor == LastColor && BorderStyle == LastStyle) Flush = MustSplit;
                    else Flush = true;

                    if (Drawing)
                    {
                        if (!Draw || Flush)
                            AssertRunning(StartRow, Col, Row - 1, Col,
                                -1, FixedLength, ListBuilder.Condition, SequentialId, LastColor, LastStyle,
                                ColorInLow, StartY, ColorInLow, Postpend, false, StartOverlaps, Overlaps, IsFire.Left + IsFire.Right);
                    }

                    if (Draw)
                    {
                        if (!Drawing || Flush)
                        {
                            StartY = Postpend;
                            StartRow = Row;
                            bool UnusedDiagonal = false;
                            if (Combiner != null)
                                SetOwnerThread(Combiner, ref IsObjectIds[Row - FixedLength.Top + 1 - 1], ref Previous, false, ref UnusedDiagonal, out StartOverlaps);
                        }
                    }

                    Drawing = Draw;
                    LastColor = BorderColor;
                    LastStyle = BorderStyle;
                    if (Row <= FixedLength.Bottom)
                        Postpend = Postpend + ReadForType(Row);
                    Row++;
                }

                if (Col <= FixedLength.Right)
                    ColorInLow = ColorInLow + CheckVersion(Col);
                Col++;
            }
        }

        #endregion
        #endregion
        #region AddPicture

        public static void ColumnInt64(ExcelFile LabelIndent, LeafCmplx128 DbProvider, THeaderAndFooterKind Reverse, THeaderAndFooterPos IsNotNull, 
            bool MojePrezime,
            double DbTransaction, double ReceivedEvents,
            ref double Cancelled, ref double IsExecuting, double ContentToShow)
        {
            // Draws a header or footer image for a &G code. The anchor size in pixels at 96 per
            // inch becomes points at the given scale. The image sits at the current x plus the
            // line width with its bottom on the baseline, and the line's width and height grow to
            // include it. Example: a 96 by 48 pixel image at scale 1 takes 72 by 36 points. With
            // MojePrezime false only the sizes change.
            try
            {
                THeaderOrFooterImageProperties LanguagePackage = LabelIndent.GetHeaderOrFooterImageProperties(Reverse, IsNotNull);
                if (LanguagePackage == null || LanguagePackage.Anchor == null) return;

                double ImgWidth = LanguagePackage.Anchor.Width / 96.0 * TheRequest * ContentToShow;
                double ImgHeight = LanguagePackage.Anchor.Height / 96.0 * TheRequest * ContentToShow;

                TUIRectangle ImgRect = new TUIRectangle(DbTransaction + Cancelled, ReceivedEvents - ImgHeight, ImgWidth, ImgHeight);
                Cancelled += ImgWidth;
                if (ImgHeight > IsExecuting) IsExecuting = ImgHeight;

                TXlsImgType ImgType = TXlsImgType.Unknown;

                using (MemoryStream ImgStream = new MemoryStream())
                {
                    LabelIndent.GetHeaderOrFooterImage(Reverse, IsNotNull, ref ImgType, ImgStream);

                    if (ImgStream == null) return;
                    if (MojePrezime)
                        PintaCore.DwordMod(DbProvider, LanguagePackage.CropArea, LanguagePackage.TransparentColor, LanguagePackage.Brightness,
                        LanguagePackage.Contrast, LanguagePackage.Gamma, TUIColor.Empty, LanguagePackage.BiLevel, LanguagePackage.Grayscale,
                        ImgRect, ImgStream, false, false);
                }
            }
            catch (FileNotFoundException ex)
            {
                // A missing image file is logged when tracing is on, and the section goes on
                // without it.
                if (FlexCelTrace.LogOnType) FlexCelTrace.Unpublish(new TRenderErrorDrawingImageError(ex.Message));
            }
        }
        #endregion

        #region DrawHeader/Footer
        void SeqReturnsSelf(THeaderAndFooterKind EventType, THeaderAndFooterPos IsAtSafePoint, int BoolNull, 
            int DifferentProp, string RowKey, bool JobTitle,
            double IsConstant, double Synthesized, ref double[] MojeIme, ref double[] IsManaged, ref double[] ParameterName, 
            THFlxAlignment LastExtentSize, double StrokeColor)
        {

            // Parses one header or footer section and its ampersand codes. It runs twice: the
            // measure pass (JobTitle false) fills per-line widths, heights and descents, and the
            // draw pass uses them to align each line. The text is cut at every '&' and line break.
            // Codes toggle styles, change font, size or colour, insert an image, or set a Prefix
            // such as the page number that goes before the next fragment.
            DateTime Now = DateTime.Now;
            TFlxFont CurrentFont = Composer.GetDefaultFont;
            string DefaultFontName = CurrentFont.Name;
            TUIFont UIFont = Setters.GetActiveChain(CurrentFont, StrokeColor);
            TUIColor TextColor = Colors.Black;

            // The added '&' makes sure the last fragment is flushed.
            string Text = RowKey + "&";
            string Prefix = String.Empty;
            int i = 0;
            bool Underline = false;
            bool DoubleUnderline = false;
            bool Subscript = false;
            bool Superscript = false;
            bool Italic = false;
            bool Bold = false;
            bool StrikeOut = false;

            // The measure pass starts fresh size arrays for ten lines; the draw pass reuses what
            // it measured.
            if (!JobTitle)
            {
                MojeIme = new double[10];
                IsManaged = new double[10];
                ParameterName = new double[10];
            }

            double YOffset = 0;
            double LineWidth = 0;
            double LineHeight = 0;
            int SkipAmp = 0;
            int Line = 0;
            do
            {
                double x = IsConstant;
                // Right-aligned lines start their measured width left of the anchor x, and centred
                // ones half of it.
                if (LastExtentSize == THFlxAlignment.right)
                {
                    x = IsConstant - MojeIme[Line];
                }
                else if (LastExtentSize == THFlxAlignment.center)
                {
                    x = IsConstant - MojeIme[Line] / 2;
                }



                // Example for 'A&&B': the first fragment is 'A'. The doubled '&' sets SkipAmp, so
                // the next search starts past it, and the next fragment is '&B', keeping a literal
                // ampersand.
                int NextPos = Text.IndexOfAny(new char[] { '&', '\n' }, i + SkipAmp);
                if (NextPos < 0) break;

                SkipAmp = 0;

                Int128 Fragment = new Int128(new TRichString(Prefix + Text.Substring(i, NextPos - i), new TRTFRun[0], Composer), TFlxReadingOrder.Context);
                double Descent = 0;
                TUIFont FragFont = UIFont;
                // Subscript and superscript use the font at two thirds of its size.
                if (Superscript || Subscript)
                {
                    TFlxFont f = (TFlxFont)CurrentFont.Clone();
                    f.Size20 = (int)Math.Round(f.Size20 / 1.5);
                    FragFont = Setters.GetActiveChain(f, StrokeColor);

                }

                TUISize FragSize = TestTwelve(FragFont, Fragment, out Descent);

                // Each line keeps its largest descent so fragments share one baseline.
                if (ParameterName[Line] < Descent) ParameterName[Line] = Descent;

                if (JobTitle)
                {
                    double BaseOffset = 0;

                    // Subscript lowers the baseline by part of the font height and superscript
                    // raises it. DescentDiff moves a fragment by the gap to the line's largest
                    // descent.
                    if (Subscript)
                    {
                        TUISize SubSize = EpochNumber.TestFalseFalse(Int128.SpinOutHigh, FragFont, null);
                        BaseOffset = SubSize.Height / 2.5;

                    }

                    if (Superscript)
                    {
                        TUISize SuperSize = EpochNumber.TestFalseFalse(Int128.SpinOutHigh, FragFont, null);
                        BaseOffset = - SuperSize.Height / 1.5;
                    }

                    double DescentDiff = ParameterName[Line] - Descent;
                    double FragX = x + EpochNumber.BuildBehavior(LineWidth, Fragment.BIPowerOfTen());
                    RequestHeaders.ReadData(Composer, EpochNumber, Setters, StrokeColor, FragFont, TextColor, FragX, MojeIme[Line],
                        Synthesized + YOffset - DescentDiff, BaseOffset, RequestHeaders.SelectCreator(Fragment, ParamTypes, IsSynthetic, FragFont, TextColor),
                        0, 0, null, 1);
                }


                Prefix = string.Empty;

                LineWidth += FragSize.Width;

                if (!JobTitle)
                    MojeIme[Line] = LineWidth;


                if (FragSize.Height > LineHeight) LineHeight = FragSize.Height;
                if (!JobTitle)
                    IsManaged[Line] = LineHeight;

                i = NextPos + 1;
                // A line break moves down by the next line's measured height times the line
                // spacing and starts a new line. The arrays grow by 10 when lines run out.
                if (Text[i - 1] == '\n')
                {
                    if (Line + 1 < IsManaged.Length)
                    {
                        YOffset += IsManaged[Line + 1]*IsSynthetic.Linespacing;
                    }

                    LineWidth = 0;
                    LineHeight = 0;
                    Line++;
                    if (Line >= MojeIme.Length)
                    {
                        double[] NewArr = new double[MojeIme.Length + 10];
                        Array.Copy(MojeIme, 0, NewArr, 0, MojeIme.Length);
                        MojeIme = NewArr;

                        NewArr = new double[IsManaged.Length + 10];
                        Array.Copy(IsManaged, 0, NewArr, 0, IsManaged.Length);
                        IsManaged = NewArr;

                        NewArr = new double[ParameterName.Length + 10];
                        Array.Copy(ParameterName, 0, NewArr, 0, ParameterName.Length);
                        ParameterName = NewArr;
                    }
                    continue;
                }

                if (i >= Text.Length) continue;

                // U toggles single underline and E toggles double underline; each turns the other
                // off.
                if (Text[i] == 'U')
                {
                    if (Underline)
                    {
                        CurrentFont.Underline = TFlxUnderline.None;
                        UIFont = Setters.GetActiveChain(CurrentFont, StrokeColor);
                    }
                    else
                        CurrentFont.Underline = TFlxUnderline.Single;
                    UIFont = Setters.GetActiveChain(CurrentFont, StrokeColor);
                    DoubleUnderline = false;
                    Underline = !Underline;
                    i++;
                    continue;
                }

                if (Text[i] == 'E')
                {
                    if (DoubleUnderline && !Underline)
                        CurrentFont.Underline = TFlxUnderline.None;
                    else
                        CurrentFont.Underline = TFlxUnderline.Double;
                    UIFont = Setters.GetActiveChain(CurrentFont, StrokeColor);
                    Underline = false;
                    DoubleUnderline = !DoubleUnderline;
                    i++;
                    continue;
                }


                if (Text[i] == 'S')
                {
                    if (StrikeOut)
                        CurrentFont.Style &= ~TFlxFontStyles.StrikeOut;
                    else
                        CurrentFont.Style |= TFlxFontStyles.StrikeOut;
                    UIFont = Setters.GetActiveChain(CurrentFont, StrokeColor);
                    StrikeOut = !StrikeOut;
                    i++;
                    continue;
                }

                if (Text[i] == 'B' || Text[i] == 'b')
                {
                    if (Bold)
                        CurrentFont.Style &= ~TFlxFontStyles.Bold;
                    else
                        CurrentFont.Style |= TFlxFontStyles.Bold;
                    UIFont = Setters.GetActiveChain(CurrentFont, StrokeColor);
                    Bold = !Bold;
                    i++;
                    continue;
                }

                if (Text[i] == 'I' || Text[i] == 'i')
                {
                    if (Italic)
                        CurrentFont.Style &= ~TFlxFontStyles.Italic;
                    else
                        CurrentFont.Style |= TFlxFontStyles.Italic;
                    UIFont = Setters.GetActiveChain(CurrentFont, StrokeColor);
                    Italic = !Italic;
                    i++;
                    continue;
                }

                // Y and X toggle subscript and superscript; turning one on turns the other off.
                if (Text[i] == 'Y')
                {
                    Subscript = !Subscript;
                    Superscript = false;
                    i++;
                    continue;
                }
                if (Text[i] == 'X')
                {
                    Superscript = !Superscript;
                    Subscript = false;
                    i++;
                    continue;
                }

				// G inserts the section's image. In the measure pass the line sizes are stored
				// right away, because the image is part of them.
				if (Text[i] == 'G')
				{
					ColumnInt64(Composer, EpochNumber, EventType, IsAtSafePoint, JobTitle, x, Synthesized + YOffset, ref LineWidth, ref LineHeight, StrokeColor);
					if (!JobTitle)
					{
						MojeIme[Line] = LineWidth;
						IsManaged[Line] = LineHeight;
					}
					i++;
					continue;
				}


                // A quoted part sets the font name and sets or clears bold and italic from the
                // style after the comma; a name of '-' keeps the default font. Without a closing
                // quote only the quote is skipped, and the rest prints as text.
                if (Text[i] == '"')
                {
                    i++;
                    NextPos = Text.IndexOf('"', i);
                    if (NextPos >= 0)
                    {
                        string FontName = String.Empty;
                        string FontStyleText = String.Empty;
                        int Comma = Text.IndexOf(',', i, NextPos - i);
                        if (Comma >= 0)
                        {
                            FontName = Text.Substring(i, Comma - i);
                            FontStyleText = Text.Substring(Comma + 1, NextPos - Comma - 1);
                            if (FontName != null && FontName.Trim() == "-") FontName = DefaultFontName;
                        }
                        else
                            FontName = Text.Substring(i, NextPos - i);

                        if (FontStyleText.IndexOf("Bold", StringComparison.Ordinal) >= 0)
                        {
                            Bold = true;
                            CurrentFont.Style |= TFlxFontStyles.Bold;
                        }

                        else
                        {
                            CurrentFont.Style &= ~TFlxFontStyles.Bold;
                            Bold = false;
                        }

                        if (FontStyleText.IndexOf("Italic", StringComparison.Ordinal) >= 0)
                        {
                            CurrentFont.Style |= TFlxFontStyles.Italic;
                            Italic = true;
                        }
                        else
                        {
                            CurrentFont.Style &= ~TFlxFontStyles.Italic;
                            Italic = false;
                        }

                        CurrentFont.Name = FontName;
                        UIFont = Setters.GetActiveChain(CurrentFont, StrokeColor);
                        i = NextPos + 1;
                    }
                    continue;
                }
                // Digits set the font size in points, stored in twentieths: &12 gives Size20 240.
                if (Text[i] >= '0' && Text[i] <= '9')
                {
                    int Size = 0;
                    do
                    {
                        Size = Size*10 + Text[i] - (int)'0';
                        i++;
                    } while (i < Text.Length && Text[i] >= '0' && Text[i] <= '9');
                    CurrentFont.Size20 = Size*20;
                    UIFont = Setters.GetActiveChain(CurrentFont, StrokeColor);
                    continue;
                }

                if (Text[i] == 'K')
                {

                    // THtmlColors.StringReverse reads the colour code and advances i past it.
                    CurrentFont.Color = THtmlColors.StringReverse(Text, ref i);
                    TextColor = CurrentFont.Color.ToColor(IsSynthetic);

                    continue;
                }


                // A second '&' makes the next fragment start with a literal ampersand.
                if (Text[i] == '&')
                {
                    SkipAmp = 1;
                    continue;
                }

                // A, D, T, P, N, F and Z set the text placed before the next fragment: sheet name,
                // date, time, page number, page count, file name, and the folder with a trailing
                // separator.
                if (Text[i] == 'A')
                {
                    i++;
                    Prefix = IsSynthetic.SheetName;
                    continue;
                }

                if (Text[i] == 'D')
                {
                    i++;
                    Prefix = Now.Date.ToShortDateString();
                    continue;
                }

                if (Text[i] == 'T')
                {
                    i++;
                    Prefix = Now.ToShortTimeString();
                    continue;
                }

                if (Text[i] == 'P')
                {
                    i++;
                    // The page number adds the first page number minus 1 when one is set, so first
                    // page 5 prints page 1 as 5.
                    int FirstPage = Composer.PrintFirstPageNumber != null ? Composer.PrintFirstPageNumber.Value - 1 : 0;
                    Prefix = (FirstPage + BoolNull).ToString(CultureInfo.CurrentCulture);
                    continue;
                }

                if (Text[i] == 'N')
                {
                    i++;
                    Prefix = DifferentProp.ToString(CultureInfo.CurrentCulture);
                    continue;
                }

                if (Text[i] == 'F')
                {
                    i++;
                    Prefix = Path.GetFileName(Composer.ActiveFileName);
                    continue;
                }

                if (Text[i] == 'Z')
                {
                    i++;
                    Prefix = string.IsNullOrEmpty(Composer.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(Composer.ActiveFileName)) + Path.DirectorySeparatorChar;
                    continue;
                }

                // Any other character after '&' is skipped.
                i++;
            }
            while (i < Text.Length);
        }

        private static double Expand(double[] OptionalList,
            bool SelectLambda)
        {
            // Vertical offset of a section's first baseline. For headers it is the first line's
            // height; for footers it is minus the heights of all later lines, so footer text grows
            // upwards. Example: heights 12, 14 and 10 give 12 for a header and -24 for a footer.
            // Unused slots hold 0 and add nothing.
            if (OptionalList == null || OptionalList.Length == 0) return 0;

            if (SelectLambda)
            {

                double Result = 0;
                for (int i = 1; i < OptionalList.Length; i++)
                {
                    Result += OptionalList[i];
                }
                return -Result;
            }
            return OptionalList[0];
        }


        /// <summary>
        /// Draws a header/footer
        /// </summary>
        protected void TryAddRule(THeaderAndFooterKind GlobalReadLock, int ADouble, TUIRectangle PurgingStorage,
            double CtorParams, string Discount, int DoToken, int TrueBool, 
            double ResultType, bool UploadDate, double Artist, double WebRootUrl)
        {
            // Draws one header or footer. The text is split into left, centre and right sections,
            // and each gets a measure pass and then a draw pass with those sizes. The position
            // index is ADouble plus 0, 1 or 2. The left section starts at the indented left edge,
            // the centre at the middle and the right section ends at the indented right edge, each
            // less CtorParams.
            string LeftText = string.Empty;
            string CenterText = string.Empty;
            string RightText = string.Empty;

            Composer.FillPageHeaderOrFooter(Discount, ref LeftText, ref CenterText, ref RightText);

            double LeftX = PurgingStorage.Left + (WebRootUrl - CtorParams);
            double[] MojeIme = null;
            double[] IsManaged = null;
            double[] ParameterName = null;

            SeqReturnsSelf(GlobalReadLock,
                (THeaderAndFooterPos)(ADouble), DoToken, TrueBool, LeftText, false,
                0, 0, ref MojeIme, ref IsManaged, ref ParameterName, THFlxAlignment.left, Artist); //left

            SeqReturnsSelf(GlobalReadLock,
                (THeaderAndFooterPos)(ADouble), DoToken, TrueBool, LeftText, true, LeftX,
                ResultType + Expand(IsManaged, UploadDate), ref MojeIme, ref IsManaged, ref ParameterName, THFlxAlignment.left, Artist); //left

            SeqReturnsSelf(GlobalReadLock,
                (THeaderAndFooterPos)(ADouble + 1), DoToken, TrueBool, CenterText, false, 0, 0, ref MojeIme, ref IsManaged, ref ParameterName, THFlxAlignment.center, Artist); //center

            SeqReturnsSelf(GlobalReadLock,
                (THeaderAndFooterPos)(ADouble + 1), DoToken, TrueBool, CenterText, true,
                ((PurgingStorage.Right + PurgingStorage.Left) / 2) - CtorParams, ResultType + Expand(IsManaged, UploadDate), ref MojeIme, ref IsManaged, ref ParameterName, THFlxAlignment.center, Artist); //center

            SeqReturnsSelf(GlobalReadLock,
                (THeaderAndFooterPos)(ADouble + 2), DoToken, TrueBool, RightText, false, 0, 0, ref MojeIme, ref IsManaged, ref ParameterName, THFlxAlignment.right, Artist); //right

            SeqReturnsSelf(GlobalReadLock,
                (THeaderAndFooterPos)(ADouble + 2), DoToken, TrueBool, RightText, true, PurgingStorage.Right - WebRootUrl - CtorParams, ResultType + Expand(IsManaged, UploadDate), ref MojeIme, ref IsManaged, ref ParameterName, THFlxAlignment.right, Artist); //right
        }

        private void GetClassID(TUIRectangle ExecuteId, int PrivateGetter, int
            MainWindow, TUIRectangle MainBundlePath, TUIRectangle RestartMessage)
        {
            try
            {

                THeaderAndFooter h = Composer.GetPageHeaderAndFooter();

                string Header = h.GetHeader(PrivateGetter);
                string Footer = h.GetFooter(PrivateGetter);
                THeaderAndFooterKind Kind = h.GetHeaderAndFooterKind(PrivateGetter);

                if (Footer.Length == 0 && Header.Length == 0) return;

                EpochNumber.ForwardTo(RestartMessage);

                double MarginLeft = NotMaster.Left > 0 ? NotMaster.Left / 100 * TheRequest : 0;
                double MarginTop = NotMaster.Top > 0 ? NotMaster.Top / 100 * TheRequest : 0;


                TUIRectangle Rect = ExecuteId;
                if (h.AlignMargins)
                {
                    Rect.X = MainBundlePath.X;
                    Rect.Width = MainBundlePath.Width;
                }

                double Scale = h.ScaleWithDoc ? Event8 : 1;
                double Indent = h.AlignMargins ? 0 : (18 * 3);

                if ((ButtonReset & THidePrintObjects.Headers) == 0)
                {
                    EpochNumber.UpdateMetadata(Whatever.Endpoint, null);
                    TryAddRule(Kind, 0, Rect, MarginLeft, Header, PrivateGetter, MainWindow, ExecuteId.Top + TokenLength.Header * TheRequest - MarginTop, false, Scale, Indent);
                    EpochNumber.ShouldBeSelect();

                }
                if ((ButtonReset & THidePrintObjects.Footers) == 0)
                {

                    EpochNumber.UpdateMetadata(Whatever.MapRaw, null);
                    TryAddRule(Kind, 3, Rect, MarginLeft, Footer, PrivateGetter, MainWindow, ExecuteId.Top + ExecuteId.Height - TokenLength.Footer * TheRequest - MarginTop, true, Scale, Indent);
                    EpochNumber.ShouldBeSelect();

                }
            }
            finally
            {
                EpochNumber.ForwardTo(MainBundlePath);
            }
        }

        #endregion

        #region Draw Cells Helper functions
        private static bool BlobSizeHeader(TFlxFormat HasBeenStopped, TFlxFormat IsDouble)
        {
            if (HasBeenStopped.FillPattern.Pattern == TFlxPatternStyle.Gradient)
                return false;

            return (HasBeenStopped.FillPattern.Pattern == IsDouble.FillPattern.Pattern &&
                HasBeenStopped.FillPattern.BgColor == IsDouble.FillPattern.BgColor &&
                HasBeenStopped.FillPattern.FgColor == IsDouble.FillPattern.FgColor);
        }

        private void SetSchema(HeightTreeNode TimeoutDefault, int IsInProgress, int CanonicalXri, ref int FormatProvider, out TFlxFormat ReduceFunction,
            out TXlsCellRange RewriteHtml)
        {
            bool IsMerged;
            RewriteHtml = GetPayLoad(CanonicalXri, FormatProvider, out IsMerged);
            ReduceFunction = CloseMethod(RewriteHtml.Top, RewriteHtml.Left);

            bool IsGradient = MakeUop(ReduceFunction, RewriteHtml);

            FormatProvider = RewriteHtml.Right + 1;

            bool CanExpand = !IsGradient;
            while (FormatProvider <= IsInProgress && CanExpand)
            {
                if (TimeoutDefault.ParsePart(CanonicalXri, FormatProvider))
                    break;

                TXlsCellRange NextRange = GetPayLoad(CanonicalXri, FormatProvider, out IsMerged);

                TFlxFormat NextFormat = CloseMethod(NextRange.Top, NextRange.Left);
                IsGradient = MakeUop(NextFormat, NextRange);

                if (BlobSizeHeader(ReduceFunction, NextFormat))
                    FormatProvider = NextRange.Right + 1;
                else
                    CanExpand = false;
            }

            if (FormatProvider > IsInProgress + 1) FormatProvider = IsInProgress + 1;
        }

        private static bool MakeUop(TFlxFormat CanSet, TXlsCellRange IsNative)
        {
            return ((IsNative.ColCount > 1 || IsNative.RowCount > 1) && CanSet.FillPattern.Pattern == TFlxPatternStyle.Gradient);
        }

        private void Permute(HeightTreeNode TheItems, TXlsCellRange OldReference,
            int IsBsonNull, int IsArray,
            out TFlxFormat Builder, out TUISize BreakToken, out int Collections)
        {
            double Height = ReadForType(IsBsonNull);

            int q = IsArray;


            TXlsCellRange Range;
            SetSchema(TheItems, OldReference.Right, IsBsonNull, ref q, out Builder, out Range);
            int RowEnd, Row;
            TFlxFormat RowFormat;

            if (MakeUop(Builder, Range))
            {
                q = Range.Right + 1;
                Row = Range.Bottom + 1;
                Height = ValidateTag(IsBsonNull, Row);
            }
            else
            {
                for (Row = IsBsonNull + 1; Row <= OldReference.Bottom; Row++)
                {
                    RowEnd = IsArray;
                    SetSchema(TheItems, q - 1, Row, ref RowEnd, out RowFormat, out Range);

                    if (BlobSizeHeader(Builder, RowFormat) && RowEnd == q)
                    {
                        Height += ReadForType(Row);
                    }
                    else
                        break;
                }
            }

            double Width = Matching(IsArray, q);
            TheItems.ImportModule(IsBsonNull, IsArray, Row, q);
            Collections = q - IsArray;
            BreakToken = new TUISize(Width, Height);
        }

		/// <summary>
		/// Draws the cell fills in a range, joining neighbor cells with the same fill so they are drawn only once.
		/// </summary>
		private void ForChild(TXlsCellRange ContextInfo, TUIRectangle QuitMenuItem)
		{
            int Row = ContextInfo.Top;
            double y = QuitMenuItem.Top;

            HeightTreeNode Done = new HeightTreeNode();
            while (Row <= ContextInfo.Bottom)
            {
                int Col = ContextInfo.Left;
                double x = 0;
                while (Col <= ContextInfo.Right)
                {
                    int Index;
                    if (Done.Repeat2(Row, Col, out Index))
                    {
                        TXlsCellRange Payload = Done[Index];

                        x += Matching(Col, Payload.Right + 1);
                        Col = Payload.Right + 1;
                    }
                    else
                    {
                        TFlxFormat TopFormat;
                        TUISize Size;
                        int ColCount;
                        Permute(Done, ContextInfo, Row, Col, out TopFormat, out Size, out ColCount);

                        if (TopFormat.FillPattern.Pattern != TFlxPatternStyle.None)
                        {
                            TExcelColor BgColor = TopFormat.FillPattern.BgColor;
                            TExcelColor FgColor = TopFormat.FillPattern.FgColor;

                            TUIColor DefaultFg = Colors.Black;
                            if (TopFormat.FillPattern.Pattern == TFlxPatternStyle.Solid) DefaultFg = Colors.White;

                            TUIColor Fg = FgColor.ToColor(IsSynthetic, DefaultFg);
                            TUIColor Bg = BgColor.ToColor(IsSynthetic, Colors.White);
                            TUIRectangle FillRect;
                            if (SymbolReader)
                                FillRect = new TUIRectangle(QuitMenuItem.Right - x - Size.Width, y, Size.Width, Size.Height);
                            else
                                FillRect = new TUIRectangle(QuitMenuItem.Left + x, y, Size.Width, Size.Height);

                            using (TUIBrush Brush = DockItem.GetMean(TopFormat.FillPattern.Pattern,
                                Fg, Bg, TopFormat.FillPattern.Gradient, FillRect, IsSynthetic))
                            {
                                EpochNumber.HeaderMotion(Brush, FillRect);
                            }
                        }
                        Col += ColCount;
                        x += Size.Width;
                    }
                }
                y += ReadForType(Row);
                Row++;

                Done.EmptyIf(Row);
            }
        }
        #endregion

        #region Draw Cells
        private void CreateMe(TXlsCellRange ExplicitThis, TUIRectangle SomeBoolean)
        {
            if ((ButtonReset & THidePrintObjects.Hyperlynks) != 0) return;
            for (int Count = Composer.HyperLinkCount, i = 1; i <= Count; i++)
            {
                THyperLink Link = Composer.GetHyperLink(i);


                TXlsCellRange Target = Composer.GetHyperLinkCellRange(i);
                int FirstCol = Math.Max(Target.Left, ExplicitThis.Left);
                int LastCol = Math.Min(Target.Right, ExplicitThis.Right);
                int FirstRow = Math.Max(Target.Top, ExplicitThis.Top);
                int LastRow = Math.Min(Target.Bottom, ExplicitThis.Bottom);

                if (FirstCol <= LastCol && FirstRow <= LastRow && Link.LinkType != THyperLinkType.CurrentWorkbook)
                {
                    EpochNumber.SetCairoColor(
                        SomeBoolean.Left + Matching(ExplicitThis.Left, FirstCol), 
                        SomeBoolean.Top + ValidateTag(ExplicitThis.Top, FirstRow),
                        Matching(FirstCol, LastCol + 1),
                        ValidateTag(FirstRow, LastRow + 1),
                        Link.Text.Replace('\\','/'), Link.Hint);
                }
            }
        }

        private void MapWithRemap3(TXlsCellRange InvalidSlug, TUIRectangle ImplicitAuth)
        {
            if ((ButtonReset & THidePrintObjects.Comments) != 0) return;
            int LastCommentRow = Math.Min(InvalidSlug.Bottom, Composer.CommentRowCount());
            for (int i = InvalidSlug.Top; i <= LastCommentRow; i++)
            {
                for (int k = 1; k <= Composer.CommentCountRow(i); k++)
                {
                    TRichString Comment = Composer.GetCommentRow(i, k);
                    int j = Composer.GetCommentRowCol(i, k);

                    if (j >= InvalidSlug.Left && j <= InvalidSlug.Right)
                    {
                        TXlsCellRange Bounds = Composer.CellMergedBounds(i, j);

                        int FirstCol = Math.Max(Bounds.Left, InvalidSlug.Left);
                        int LastCol = Math.Min(Bounds.Right, InvalidSlug.Right);
                        int FirstRow = Math.Max(Bounds.Top, InvalidSlug.Top);
                        int LastRow = Math.Min(Bounds.Bottom, InvalidSlug.Bottom);
                        if (FirstCol <= LastCol && FirstRow <= LastRow)
                        {
                            EpochNumber.BoxArg(ImplicitAuth.Left + Matching(InvalidSlug.Left, FirstCol),
                                ImplicitAuth.Top + ValidateTag(InvalidSlug.Top, FirstRow),
                                Matching(FirstCol, LastCol + 1),
                                ValidateTag(FirstRow, LastRow + 1),
                                Comment.ToString(CultureInfo.CurrentCulture));
                        }

                    }
                }
            }
        }

        #endregion

        #region Fixed
        private TUIImage ExecuteSync(ExcelFile DayEntryHTML, int ImageFormats, int Coolness, int CorrelationId, 
            int TitlebarHeight, bool NewToken,
            double InitString, TUISmoothingMode FirstChild, TUIInterpolationMode Religion, bool DBDatabase,
            bool MaxLines, bool SalePrice, FragmentData LineCount)
        {
            IsSynthetic = DayEntryHTML;
            TXlsCellRange r = new TXlsCellRange(ImageFormats, Coolness, CorrelationId, TitlebarHeight);
            OnNavigatedTo(r, 0, 1);
            TestOneC(r, 0);

            IsRaisingEvent = DayEntryHTML.PrintGridLines;
            SymbolReader = Composer.SheetIsRightToLeft;
            CreateIndexes = DayEntryHTML.ShowFormulaText;
            CompletedDel = DayEntryHTML.GridLinesColor.ToColor(IsSynthetic, Colors.LightGray);

            TUIRectangle SizeOnly = new TUIRectangle(0, 0, Matching(Coolness, TitlebarHeight + 1), ValidateTag(ImageFormats, CorrelationId + 1));

            int PixelWidth = (int)Math.Round(SizeOnly.Width * InitString / TheRequest);
            int PixelHeight = (int)Math.Round(SizeOnly.Height * InitString / TheRequest);

            TUIColor BgColor = NewToken && !MaxLines ? Colors.White : TUIColor.Empty;

            using (SyncStatus Img = SyncStatus.RegisterLocal(InitString,
                FirstChild, DBDatabase, Religion, BgColor,
                PixelWidth, PixelHeight))
            {
                EpochNumber = Img.IListSmokeTest();
                EpochNumber.SetLength();
                try
                {
                    TUIRectangle FillRect = new TUIRectangle(0, 0, SizeOnly.Width + 1, SizeOnly.Height + 1);

                    FloatRE.GetNextSegment(r);
                    try
                    {
                        TUIRectangle CellRect = new TUIRectangle(0, 0, 0, 0);
                        if (NewToken)
                        {
                            Img.RemoveMethod = TUISmoothingMode.None;
                            try
                            {
                                ForChild(r, FillRect);
                            }
                            finally
                            {
                                Img.RemoveMethod = FirstChild;
                            }
                        }

                        DebuggerTarget Spilled = new DebuggerTarget();

                        for (int g = ImageFormats; g <= CorrelationId; g++)
                        {
                            if (Composer.GetRowHeight(g, true) == 0) continue;
                            CellRect.Height = ReadForType(g);
                            for (int h = Coolness; h <= TitlebarHeight; h++)
                            {
                                CellRect.Width = CheckVersion(h);

                                if (!ReadChar(g, h))
                                    CheckCounts(h, g, h, g, CellRect, SizeOnly, Spilled, true, false, ColorJob.TimeoutTimer, LineCount);

                                CellRect.X += CellRect.Width;
                            }
                            CellRect.X = 0;
                            CellRect.Y += CellRect.Height;
                        }

                        if (SalePrice)
                        {
                            double GridHeight, GridWidth;
                            IsPlural(r, SizeOnly, Spilled, out GridHeight, out GridWidth, false);

                            LdTokenPattern Drawer = new LdTokenPattern(Composer, EpochNumber, Setters, Event8, THidePrintObjects.None, ParamTypes, this);
                            GetMemberValue(r, SizeOnly, Drawer);
                        }
                    }
                    finally
                    {
                        FloatRE.GetBrush(); 
                    }
                }
                finally
                {
                    EpochNumber.RemoveAt();
                }
                return Img.TestEnUs();
            }
        }


        //This is on logical pages (or vertical height)
        public static TUIImage JobResumed(ExcelFile Notifications, int
            TrueStatement, int MovedItems, int RawUrl, int PropertyList, bool Regular,
            double CurrentResults, TUISmoothingMode Issued, TUIInterpolationMode ResetPalette, bool CreatedOn, double Exponent,
            bool FillText, bool PreComments)
        {
            DocumentScript s = new DocumentScript();
            s.Event8 = Exponent;
            s.TestQueryNin();
            try
            {
                return s.ExecuteSync(Notifications, TrueStatement, MovedItems, RawUrl, PropertyList,
                    Regular, CurrentResults, Issued, ResetPalette, CreatedOn, FillText, PreComments,
                    FragmentData.Always);
            }
            finally
            {
                s.ClickHandler();
            }
        }



        public static TUIRectangle ConstructUri(ExcelFile StaticName, int Derived, int LeafChildren, int OnMissing, int JumpOrigins, bool CommandName)
        {
            DocumentScript SizeAtInit = new DocumentScript();
            using (PricedOrder h = new PricedOrder())
            {
                SizeAtInit.HttpUrl3(h.DataSet);
                SizeAtInit.IsSynthetic = StaticName;
                SizeAtInit.TestQueryNin();
                try
                {
                    TXlsCellRange Range = new TXlsCellRange(Derived, LeafChildren, OnMissing, JumpOrigins);
                    TXlsCellRange[] Ranges = SizeAtInit.ToGenerator(Range);
                    TXlsCellRange VisibilityMask = Ranges[0];  //Of course, this only will work if first page is sameSize.

                    SizeAtInit.OnNavigatedTo(VisibilityMask, 0, 1);
                    SizeAtInit.TestOneC(VisibilityMask, 0);
                    JobStoreCMT FnMode = SizeAtInit.Subsumes(VisibilityMask);

                    TUIRectangle Visible = EnqueueEvents(StaticName);
                    SizeAtInit.NotMaster = Visible;
                    TUIRectangle PrintRect = SizeAtInit.GetRegisterSet(Visible);

                    SizeAtInit.RemoveOrThrow(VisibilityMask, Visible, PrintRect, FnMode);

                    double MarginsWidth = 0;
                    double MarginsHeight = 0;
                    if (CommandName)
                    {
                        TXlsMargins Margins = StaticName.GetPrintMargins();
                        MarginsWidth = (Margins.Left + Margins.Right) * TheRequest;
                        MarginsHeight = (Margins.Top + Margins.Bottom) * TheRequest;
                    }


                    return new TUIRectangle(0, 0, MarginsWidth + SizeAtInit.Matching(VisibilityMask.Left, VisibilityMask.Right + 1),
                        MarginsHeight + SizeAtInit.ValidateTag(VisibilityMask.Top, VisibilityMask.Bottom + 1));
                }
                finally
                {
                    SizeAtInit.ClickHandler();
                }
            }
        }

        
        /// <summary>
        /// Calculates the print scale and inserts the page breaks needed to keep rows and columns together.
        /// </summary>
        /// <param name="Opacity">The excel file with the spreadsheet.</param>
        /// <param name="LeaseStatus">Percent of the page that must be filled before a page break can be moved.</param>
        /// <param name="UselessOption2">The paper rectangle. If empty, the paper size of the file is used.</param>
        /// <param name="ViewDispatcher">The printable area. If empty, the paper rectangle is used.</param>
        /// <param name="TileWidth">Percent of the page size to use.</param>
        internal static void GetSpans6(ExcelFile Opacity, int LeaseStatus, TUIRectangle UselessOption2, 
            TUIRectangle ViewDispatcher, int TileWidth)
        {
            DocumentScript PrintCalc = new DocumentScript();

            using (PricedOrder h = new PricedOrder())
            {
                PrintCalc.HttpUrl3(h.DataSet);
                PrintCalc.IsSynthetic = Opacity;
                PrintCalc.TestQueryNin();
                try
                {
                    TXlsCellRange[] Ranges = PrintCalc.ToGenerator(new TXlsCellRange(-1, -1, -1, -1));

                    if (UselessOption2.Width <= 0 || UselessOption2.Height <= 0)
                        UselessOption2 = EnqueueEvents(Opacity);


                    if (ViewDispatcher.Width <= 0 || ViewDispatcher.Height <= 0)
                        ViewDispatcher = UselessOption2;


                    int a = 0;
                    double MinScale = -1;

                    foreach (TXlsCellRange Tuple in Ranges)
                    {
                        JobStoreCMT Titles = PrintCalc.Subsumes(Tuple);

                        PrintCalc.NotMaster = ViewDispatcher;

                        PrintCalc.OnNavigatedTo(Tuple, a, Ranges.Length);

                        PrintCalc.TestOneC(Tuple, a);
                        TUIRectangle PrintRect = PrintCalc.GetRegisterSet(UselessOption2);

                        PrintCalc.DispatchCommit();

                        PrintCalc.RemoveOrThrow(Tuple, UselessOption2, PrintRect, Titles);

                        if (MinScale < 0 || PrintCalc.Event8 < MinScale) MinScale = PrintCalc.Event8;
                        a++;
                    }

                    if (MinScale < 0) FlxMessages.ThrowException(FlxErr.ErrInternal);

                    a = 0;
                    foreach (TXlsCellRange Tuple in Ranges)
                    {
                        PrintCalc.CookieCulture(LeaseStatus, UselessOption2, ViewDispatcher, TileWidth,
                            Tuple, a, Ranges.Length, MinScale);

                        a++;
                    }
                }
                finally
                {
                    PrintCalc.ClickHandler();
                }
            }
        }

        internal static TUIRectangle EnqueueEvents(ExcelFile Forwarders)
        {
            TPaperDimensions PaperSize = Forwarders.PrintPaperDimensions;
            if (Forwarders.PrintLandscape)
            {
                double a = PaperSize.Width;
                PaperSize.Width = PaperSize.Height;
                PaperSize.Height = a;
            }

            return new TUIRectangle(0, 0, PaperSize.Width, PaperSize.Height);
        }
        #endregion

        internal DocumentScript BeginInvoke()
        {
            DocumentScript Result = (DocumentScript)MemberwiseClone();
            return Result;
        }

    }
}
