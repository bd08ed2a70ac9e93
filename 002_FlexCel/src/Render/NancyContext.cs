/*
 * Measures a worksheet for printing: it finds the last row and column that hold printable content,
 * and turns row heights, column widths, object anchors and merged ranges into scaled rectangles.
 * SetRhc and SendPhone build that extent from cells with values or a fill or border, merged ranges
 * and printable drawing objects, and SendPhone also widens the column extent where CastTest marks
 * cells past the last column. Merged cells live in slot-indexed maps from each covered cell to its
 * full range; ProcessEnum, OnCodeChanging and MatchProperty read them. Sizes go through ParsePaths
 * and TranslateTake, which divide by KeepAlive or NullHandle and multiply by TrialsCount, and
 * column widths can be cached by AddSourceFile. OnCreated fills the per-format cache that
 * GetMyself reads, so both extent methods call it before scanning cells.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
    partial class NancyContext : ServiceRemoved
    {
        [Borrower]
        protected ExcelFile Committing;
        protected bool UsingClauses;
        /// <summary>
        /// Divisor that turns raw column widths into output units in ParsePaths and TranslatedAdd.
        /// </summary>
        protected double KeepAlive;
        /// <summary>
        /// Divisor that turns raw row heights, and the default heading height, into output units.
        /// </summary>
        protected double NullHandle;
        /// <summary>
        /// Multiplied into the default heading column width; below 0.90 it also makes
        /// ForbiddenIfNot and BaseCtorCall return false at once.
        /// </summary>
        protected double Figure;
        protected THidePrintObjects OutputStates;

        protected bool DarkBlue;
        protected SeatQuantity ZeroPosition;
        /// <summary>
        /// Scale factor multiplied into every width and height computed here; the constructor sets
        /// it to 1, and SendPhone forces it to 1 while measuring and restores it afterwards.
        /// </summary>
        protected double TrialsCount;
        protected TUIRectangle Mta2sta;
        protected bool Filesystem;
        protected bool LassoPolygon;
        [Borrower]
        protected BigDecimalOps PropertyTest;
        /// <summary>
        /// Per-format flags, indexed by format index, telling whether the format paints a fill or
        /// any border; filled by OnCreated and read through GetMyself.
        /// </summary>
        private bool[] CapturedName;

        [Borrower]
        protected ConsoleLogger TypedByRef;

        protected TUIColor IsLocal;

        /// <summary>
        /// When set, cell and anchor rectangles are mirrored from the right edge, and the neighbour
        /// and alignment checks in ForbiddenIfNot and BaseCtorCall swap sides.
        /// </summary>
        protected bool IpLeft;

        /// <summary>
        /// Slot of DataFlowTasks that OnCodeChanging and ProcessEnum read.
        /// </summary>
        private int ExpectedOutput;
        /// <summary>
        /// LastStatus is the first column held in the Prepares2 width cache; Prepares2[i] holds the
        /// raw width of column LastStatus + i.
        /// </summary>
        private int LastStatus;
        private int[] Prepares2;
        /// <summary>
        /// Merged-cell maps filled by HandleCommand: each maps a key made by Topics.LoadFullName
        /// from row and column to the full merged range that covers that cell.
        /// </summary>
        [NoopLogger]
        private BrowserFixture[] DataFlowTasks;

        [NoopLogger]
        private XmlMockAdapter[] AfterInsertion;

        protected TXlsMargins Loader;

        internal const double ConfigItems = 72.0;
        internal const double ParentModels = 0.72;
        internal const double IsExplicitImpl = 1.44;
    

        private readonly LoggerImpl LogicalTime = new LoggerImpl(8);
        private bool Midpoints;
        private bool Distribution;
    
        private const double ContinuePrompt = 0.18;

        /// <summary>
        /// Cache for the measured heading column width: Annotation holds the width and
        /// SegmentChunks the number it was measured for.
        /// </summary>
        private double Annotation;
        private int SegmentChunks;
        /// <summary>
        /// Cache for the measured heading row height; zero means not yet measured.
        /// </summary>
        private double MaxToken;


        public NancyContext()
        {
            // A scale of 1 leaves all sizes unscaled until a caller changes it.
            this.TrialsCount = 1;
            this.TypedByRef = new ConsoleLogger();
        }

        /// <summary>
        /// Chains to the default constructor, so the scale and TypedByRef are set before the file
        /// and flags are assigned.
        /// </summary>
        public NancyContext(ExcelFile Favorited, THidePrintObjects IconForeground, bool Extension, bool Orderings): this()
        {
            this.HasFile = Favorited;
            this.FastDecode = IconForeground;
            this.TheProperty = Extension;
            this.BuiltinType = Orderings;
        }


        public ExcelFile HasFile
        {
            get { return this.Committing; }
            set { this.Committing = value; }
        }


        /// <summary>
        /// Returns the number of pages or rows  in <see cref="HasFile"/> to print.
        /// </summary>
        public int Expires
        {
            get 
            { 
                // Each read recomputes the extent through SetRhc, which rescans every row.
                return this.SetRhc(); 
            }
        }

        /// <summary>
        /// Returns the number of pages or columns in <see cref="HasFile"/> to print.
        /// </summary>
        public int OptionalValue
        {
            get 
            {
                // Each read reruns SendPhone, which also rebuilds merged-cell map 0.
                return this.SendPhone(); 
            }
        }

        /// <summary>
        /// ZeroPosition has to be set before OptionalValue is read, since SendPhone calls into it
        /// for every sheet that is not a chart.
        /// </summary>
        public void NormalizeCase(SeatQuantity TopFrames)
        {
            this.ZeroPosition = TopFrames;
        }

    

        public THidePrintObjects FastDecode
        {
            get { return this.OutputStates; }
            set { this.OutputStates = value; }
        }

        public bool TheProperty
        {
            get { return this.DarkBlue; }
            set { this.DarkBlue = value; }
        }  


        public bool BuiltinType
        {
            get { return this.Distribution; }
            set { this.Distribution = value; }
        } 


        public bool StatsPeriodSec
        {
            get { return this.Midpoints; }
            set { this.Midpoints = value; }
        }

        private double ProxyType
        {
            get { return ParentModels * this.TrialsCount; }
        }

        private double ProcessId
        {
            get { return IsExplicitImpl * this.TrialsCount; }
        }

        /// <summary>
        /// Reads a parsed print-titles expression into Schedule. Tokens that PutBlobRequest marks
        /// as SchemaChngd, and EntryAuto tokens, are skipped; the first token that is not a
        /// GuidList, or one for which IsInline() holds, ends the scan. A reference running from 0
        /// to Max_Rows spans every row, so it is read as a column range instead, and one spanning
        /// all rows and all columns changes nothing. A later token overwrites what an earlier one
        /// stored.
        /// </summary>
        protected static void ComputeFuture(ReadAllEvents RuntimeVersion, ProjectionTask Schedule)
        {
            RuntimeVersion.NoPrefix();
            while (!RuntimeVersion.TrySetValue3())
            {
                Matcher Write = RuntimeVersion.FindConditions();
                var Dict2 = Write as EntryAuto;
                if (Matcher.PutBlobRequest(Write.StrictMode) == OperationType.SchemaChngd || Dict2 != null) continue;

                var GNodeId = Write as GuidList;
                if (GNodeId == null || GNodeId.IsInline()) break;
                if (GNodeId.AddTypeDefs(0) != 0 || GNodeId.ImportsClause(0) != FlxConsts.Max_Rows)
                {
                    // Values are stored plus one: a reference from 0 to 1 stores 1 and 2.
                    Schedule.Placed = GNodeId.AddTypeDefs(0) + 1;
                    Schedule.MockAdapter = GNodeId.ImportsClause(0) + 1;
                }
                else if (GNodeId.SetProcedures(0) != 0 || GNodeId.IsToken(0) != FlxConsts.Max_Columns)
                {
                    Schedule.DocA2 = GNodeId.SetProcedures(0) + 1;
                    Schedule.TheData = GNodeId.IsToken(0) + 1;
                }

            }
        }
    

        /// <summary>
        /// Returns the repeated titles for the active sheet, read from its internal Print_Titles
        /// name; with no file or no such name the default ProjectionTask(2, 1, 2, 1) is returned.
        /// </summary>
        private ProjectionTask Initialize(TXlsCellRange LogWriter)
        {
            if (Committing == null) return new ProjectionTask(2, 1, 2, 1);
        
            bool MaxValue = this.Committing.IgnoreFormulaText;
            try
            {
                // IgnoreFormulaText is on only while the name is read; the finally block restores
                // the caller's value even if parsing throws.
                this.HasFile.IgnoreFormulaText = true;

                var TimeProvicer = this.Committing.GetNamedRange(TXlsNamedRange.GetInternalName(InternalNameRange.Print_Titles), -1, Committing.ActiveSheet);
                if (TimeProvicer == null) return new ProjectionTask(2, 1, 2, 1);
            
                ReadAllEvents Eval3 = TimeProvicer.EnumProcesses(this.HasFile, 1);
                ProjectionTask Needle = new ProjectionTask(2, 1, 2, 1);

                ComputeFuture(Eval3, Needle);
                return Needle;
            }
            finally
            {
                this.Committing.IgnoreFormulaText = MaxValue;
            }

        }

    
    

        private TUIColor FirstReadMore(TExcelColor VaryByType)
        {
            // Colors.Black is the fallback handed to ToColor.
            return VaryByType.ToColor(this.HasFile, Colors.Black);
        }

        private TFlxFormat GetXsdType(int ThrowToken, int AsBsonDocument, bool BigInteger, bool BeginColumn, out TDrawingConditionalFormat CanonicalID)
        {
            return this.TypedByRef.GoPartial(this.Committing, ThrowToken, AsBsonDocument, BigInteger, BeginColumn, out CanonicalID);            
        }

        /// <summary>
        /// Cell format with the conditional-format output thrown away; the flags false and true go
        /// to GoPartial as given.
        /// </summary>
        private TFlxFormat SetIsEnabled(int RequestCount, int HasShopVerb)
        {
            TDrawingConditionalFormat Required;
            return this.GetXsdType(RequestCount, HasShopVerb, false, true, out Required);
        }
    

        /// <summary>
        /// Tells whether the cell's value counts as text: strings and values of unknown type do,
        /// and formulas only when UsingClauses is off and their cached result is a string. The
        /// value comes through IsPrimType, which returns null for a cell that is not the top-left
        /// of its resolved range.
        /// </summary>
        private bool MartAsReadTest(int InputCount, int DockItem)
        {
            object Key = this.IsPrimType(InputCount, DockItem);                    
            switch (TExcelTypes.ObjectToCellType(Key))
            {
                case TCellType.String:
                    return true;

                case TCellType.Formula:
                {
                    TFormula Formula = Key as TFormula;
                    if (Formula == null) return false;
                    return this.UsingClauses ? false : TExcelTypes.ObjectToCellType(Formula.Result) == TCellType.String;
                }

                case TCellType.Unknown:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true only when Figure is at least 0.90, Accepts is false for the cell with left
        /// alignment (right when IpLeft), the cell holds text, and neither the cell nor its
        /// right-hand neighbour lies in a merged range of the current map. BaseCtorCall runs the
        /// same test with the alignment swapped and checks the left-hand neighbour instead.
        /// </summary>
        private bool ForbiddenIfNot(int NullableEnum, int ShowTitleBar)
        {
            if (this.Figure < 0.90) return false;

            THFlxAlignment HAlignment = this.IpLeft ? THFlxAlignment.left : THFlxAlignment.right;

            if (this.HasFile.Accepts(NullableEnum, ShowTitleBar, HAlignment)) return false;
            if (!this.MartAsReadTest(NullableEnum, ShowTitleBar)) return false;
            if (this.OnCodeChanging(NullableEnum, (ShowTitleBar))) return false;
            if (this.OnCodeChanging(NullableEnum, (ShowTitleBar + 1))) return false;
            return true;
        }


        private bool BaseCtorCall(int StepRanges, int BundleState)
        {
            if (this.Figure < 0.90) return false;
            THFlxAlignment HAlignment = this.IpLeft ? THFlxAlignment.right : THFlxAlignment.left;

            if (this.HasFile.Accepts(StepRanges, BundleState, HAlignment)) return false;
            if (!this.MartAsReadTest(StepRanges, BundleState)) return false;
            if (this.OnCodeChanging(StepRanges, BundleState)) return false;
            if (this.OnCodeChanging(StepRanges, (BundleState - 1))) return false;
            return true;
        }


        /// <summary>
        /// Rebuilds CapturedName with one flag per format in the file; it has to run before
        /// GetMyself is used, and formats added later read as false until it runs again.
        /// </summary>
        private void OnCreated()
        {
            this.CapturedName = new bool[this.Committing.FormatCount];


            for (int s1 = this.CapturedName.Length - 1; s1 >= 0; s1--)
            {
                TFlxFormat Decorated = this.Committing.GetFormat(s1);
                this.CapturedName[s1] = DeleteBlob(Decorated);
            }
        }


        /// <summary>
        /// True when the format paints something even with no value: a fill pattern, any of the
        /// four borders, or a diagonal border.
        /// </summary>
        private static bool DeleteBlob(TFlxFormat IntProperty1)
        {
            if (IntProperty1.FillPattern.Pattern != TFlxPatternStyle.None) return true;
            if (IntProperty1.Borders.Top.Style != TFlxBorderStyle.None) return true;
            if (IntProperty1.Borders.Left.Style != TFlxBorderStyle.None) return true;
            if (IntProperty1.Borders.Right.Style != TFlxBorderStyle.None) return true;
            if (IntProperty1.Borders.Bottom.Style != TFlxBorderStyle.None) return true;
            if (IntProperty1.Borders.DiagonalStyle != TFlxDiagonalBorder.None) return true;

            return false;
        }


        private bool GetMyself(int TextEffects)
        {
            // Out-of-range indexes, including the -1 that callers start with, give false.
            if  (TextEffects < 0 || TextEffects >= this.CapturedName.Length) return false;

            return this.CapturedName[TextEffects];


        }

        /// <summary>
        /// Widens the given last row and last column so every merged range in the sheet fits; each
        /// ref only grows, up to the largest Bottom and Right seen. Example: StringC 10,
        /// MaxPoolSize 4 and one merge B3:F12 leave 12 and 6.
        /// </summary>
        private void ProcessItems(ref int StringC, ref int MaxPoolSize)
        {
            TCellMergedState P1 = TCellMergedState.Init();
            while (true)
            {
                TXlsCellRange Private = this.Committing.CellMergedNext(ref P1);
                if (Private == null) break;

                if (MaxPoolSize < Private.Right) MaxPoolSize = Private.Right;
                if (StringC < Private.Bottom) StringC = Private.Bottom;
            }
        }

        /// <summary>
        /// Finds the rightmost visible column holding a value or a fill or border format in any row
        /// of non-zero height; 0 when there is none. Rows are scanned bottom-up and cells right to
        /// left by index; within a row, the first qualifying cell in a visible column beyond the
        /// current maximum ends that row's scan. CapturedName must already be built.
        /// </summary>
        private int AddCoeff()
        {
            int Eq2 = 0;

            for (int R1 = this.Committing.RowCount; R1 > 0; R1--)
            {
                if (this.Committing.GetRowHeight(R1, true) != 0)
                {
                    for (int B1 = this.Committing.ColCountInRow(R1); B1 > 0; B1--)
                    {
                        int OldCommits = -1;
                        if (this.Committing.GetCellValueIndexed(R1, B1, ref OldCommits) != null || this.GetMyself(OldCommits))
                        {
                            int IsMdiChild = this.Committing.ColFromIndex(R1, B1);
                            if (!this.Committing.GetColHidden(IsMdiChild) && IsMdiChild > Eq2)
                            {
                                Eq2 = IsMdiChild;
                                break;
                            }
                        }
                    }
                }
            }
            return Eq2;
        }


        /// <summary>
        /// Collects a shape's anchors: a shape with its own anchor contributes only that one, and a
        /// shape without one contributes its children's anchors, found recursively through the
        /// 1-based Children list.
        /// </summary>
        private static void RenameArea(List<TClientAnchor> Nearest, TShapeProperties InputFile)
        {
            if (InputFile.Anchor != null)
            {
                Nearest.Add(InputFile.Anchor);
                return;
            }
            for (int D1 = 1; D1 <= InputFile.ChildrenCount; D1++)
            {
                RenameArea(Nearest, InputFile.Children(D1));
            }
        }


        /// <summary>
        /// Finds the last column to print. It starts from AddCoeff's column, widens it to cover
        /// merged ranges, then runs CastTest on the last column's cell in each visible, non-empty
        /// row; while MaxDepth holds that cell's key and the column is left of the last column with
        /// non-zero width, the extent moves right and the row is tested again. Printable, visible,
        /// non-comment objects then extend it to their anchor's Col2. A chart sheet returns 1.
        /// </summary>
        private int SendPhone()
        {

            if (this.Committing.SheetType == TSheetType.Chart) return 1;

            // ListEvents is paired with GetInt32 in the outer finally, so the pair stays balanced
            // even if measuring throws.
            this.ZeroPosition.ListEvents();
            try
            {
                double OldThis = this.TrialsCount;
                try
                {
                    // Measuring is done at scale 1; the inner finally restores the caller's
                    // TrialsCount.
                    this.TrialsCount = 1;
                    this.Test2142(new TXlsCellRange(1, 1, 1, FlxConsts.Max_Columns + 1), 0, 1);
                    // Rightmost column with non-zero width; the overflow loop never moves the
                    // extent past it.
                    int OldAuditorId = this.AddSensor();
                    TUIRectangle OldBox = this.ZeroPosition.IsEditable;
                    this.OnCreated();
                
                    int Rel2s = this.AddCoeff();
                    // Starting the row at Max_Rows means ProcessItems only widens the column; the
                    // row result is not used.
                    int DendroNessMatchs = FlxConsts.Max_Rows;
                    this.ProcessItems(ref DendroNessMatchs, ref Rel2s);

                    // Builds merged-cell map 0 over every row and one column beyond the current
                    // extent.
                    this.HandleCommand(new TXlsCellRange(1, 1, this.Committing.RowCount, Rel2s + 1), 0);

                    if (Rel2s > 0)
                    {
                        // E2 and Para1 are the left and right edges of the current last column,
                        // measured from column 1; P2 and M1 are the top and bottom of the current
                        // row. Example: widths 10, 20, 30 with Rel2s 3 give E2 30 and Para1 60.
                        double E2 = 0;


                        for (int LT2 = 1; LT2 < Rel2s; LT2++)
                        {
                            E2 += this.ParsePaths(LT2);
                        }

                        double Para1 = E2 + this.ParsePaths(Rel2s);
                        double P2 = 0;
                        double M1 = 0;

                        int MaxValue = Committing.RowCount;


                        if (MaxValue > 0)
                        {
                            // Heights are divided by NullHandle without TrialsCount, which is 1 at
                            // this point.
                            M1 = P2 + this.Committing.GetRowHeight(1, true) / NullHandle;

                            NotMatcher MaxDepth = new NotMatcher();
                            bool StringT = false;

                            for (int PrivateImplementationDetails = 1; PrivateImplementationDetails <= MaxValue; PrivateImplementationDetails++)
                            {
                                if (this.Committing.IsEmptyRow(PrivateImplementationDetails) || this.Committing.GetRowHeight(PrivateImplementationDetails, true) == 0) //There is no reason to calc the response of an empty row.
                                {
                                    // Skipped rows still move P2 and M1 down, so later rows keep
                                    // their vertical positions.
                                    P2 = M1;
                                    if (PrivateImplementationDetails < MaxValue) M1 += this.Committing.GetRowHeight(PrivateImplementationDetails + 1, true) / NullHandle;
                                    continue;
                                }
                        
                                // The do-while repeats CastTest for the same row after the extent
                                // moves; a continue jumps to the condition, where StringT is true,
                                // so it ends this row.
                                do
                                {
                                    TUIRectangle Scale = TUIRectangle.FromLTRB(E2, P2, Para1, M1);
                                    this.CastTest(Rel2s, PrivateImplementationDetails, Rel2s, PrivateImplementationDetails, Scale, OldBox, MaxDepth, false, false, TextChanged.MethodData, AdhocOutliner.IncrementRole);

                                    StringT = true;


                                    if (Rel2s >= OldAuditorId || !MaxDepth.ContainsKey(Topics.LoadFullName(PrivateImplementationDetails, Rel2s))) continue;
                            
                                    // Example: Rel2s 3, Para1 30, columns 4 and 5 of widths 10 and
                                    // 12, with keys for columns 3 and 4 in MaxDepth. The loop
                                    // gives Rel2s 4, E2 30, K2 10, then Rel2s 5, E2 40, K2 22, and
                                    // stops at column 5; Para1 becomes 52.
                                    double K2 = 0;
                                    // Advances over every covered column. K2 adds up their widths,
                                    // so Para1 becomes the right edge of the new last column and E2
                                    // its left edge.
                                    while (Rel2s < OldAuditorId && MaxDepth.ContainsKey(Topics.LoadFullName(PrivateImplementationDetails, Rel2s)))
                                    {
                                        Rel2s++;
                                        E2 = Para1 + K2;
                                        K2 += this.ParsePaths(Rel2s);
                                    }
                                    Para1 += K2;
                                    StringT = false;
                        

                                } while (!StringT);
                                P2 = M1;

                                if (PrivateImplementationDetails < MaxValue) M1 += this.Committing.GetRowHeight(PrivateImplementationDetails + 1, true) / NullHandle;
                            }
                        }

                    }

                    // Drawing objects extend the extent after the overflow pass, so their columns
                    // are not tested for overflow.
                    for (int CI = 1, Ref5 = this.Committing.ObjectCount; CI <= Ref5; CI++)
                    {
                        TShapeProperties Exc = this.Committing.GetObjectProperties(CI, false);

                        if (!Exc.Print || !Exc.Visible || Exc.ObjectType == TObjectType.Comment) continue;
                        List<TClientAnchor> ServicesSection = new List<TClientAnchor>();

                        RenameArea(ServicesSection, Exc);

                        foreach (var AfterTest in ServicesSection)
                        {
                            // Null anchors are skipped, and the extent only grows.
                            if (AfterTest == null || AfterTest.Col2 <= Rel2s) continue;
                            Rel2s = AfterTest.Col2;
                        }
                    }
                    return Rel2s;
                }
                finally
                {
                    this.TrialsCount = OldThis;

                }
            }
            finally
            {
                this.ZeroPosition.GetInt32();
            }
        }


        /// <summary>
        /// Returns the rightmost column, searching down from Max_Columns + 1, whose width is not
        /// zero; 0 if every column has zero width.
        /// </summary>
        private int AddSensor()
        {
            int MProperty = FlxConsts.Max_Columns + 1;
            for (; MProperty > 0 && this.ParsePaths(MProperty) == 0; MProperty--)
            {

            }

            return MProperty;
        }


        /// <summary>
        /// True when a row of non-zero height prints something: its row format has a fill or
        /// border, or it has a cell with a value or such a format in a visible column.
        /// </summary>
        private bool NeedsDummy(int Underscores)
        {
            if (this.Committing.GetRowHeight(Underscores, true) == 0) return false;

            if (this.GetMyself(this.Committing.GetRowFormat(Underscores))) return true;
            for (int Reader = this.Committing.ColCountInRow(Underscores); Reader > 0; Reader--)
            {
                int ArgCount = -1;
                if (this.Committing.GetCellValueIndexed(Underscores, Reader, ref ArgCount) == null && !this.GetMyself(ArgCount)) continue;
            
                int AnchorId = this.Committing.ColFromIndex(Underscores, Reader);
                
                if (this.Committing.GetColHidden(AnchorId)) continue;                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the last row to print: the last visible row with content or fill or border
        /// formatting, raised to the bottom of any merged range and to the Row2 of any printable,
        /// visible, non-comment object's anchor. A chart sheet returns 1. Example: content ends at
        /// row 20, a merge reaches row 22 and a picture is anchored down to row 30, giving 30.
        /// </summary>
        private int SetRhc()
        {
            if (this.Committing.SheetType== TSheetType.Chart) return 1;

            int B4 = this.Committing.RowCount;
        
            this.OnCreated();
            for (; B4 > 0 && !this.NeedsDummy(B4); B4--)
            {
            }

            // Max_Columns as the starting column leaves ProcessItems widening only the row.
            int B5 = FlxConsts.Max_Columns;
            this.ProcessItems(ref B4, ref B5);


            for (int R2 = 1, CR3 = this.Committing.ObjectCount; R2 <= CR3; R2++)
            {
                TShapeProperties Acquire = this.Committing.GetObjectProperties(R2, false);

                if (!Acquire.Print || !Acquire.Visible || Acquire.ObjectType == TObjectType.Comment) continue;
                List<TClientAnchor> Enumerable5 = new List<TClientAnchor>();

                RenameArea(Enumerable5, Acquire);

                foreach (var Task8 in Enumerable5)
                {
                    if (Task8 == null || Task8.Row2 <= B4) continue;
                    B4 = Task8.Row2;
                }
            }           
            return B4;

        }


        private object IsPrimType(int Targets, int Foreground)
        {
            return this.MatchProperty(Targets, Foreground, true);
        }

        /// <summary>
        /// Returns the value that prints at the cell, or null. The cell must be the top-left of the
        /// range ProcessEnum resolves (its merged range, or a center-across range when TriggerFlags
        /// is set), and a hidden row or column gives null unless the cell lies in a merged range.
        /// </summary>
        [return: ToDoLU("TCellValue")]
        private object MatchProperty(int QnAServices, int ItemChanging, bool TriggerFlags)
        {
            bool Off2;
            TXlsCellRange KnownEnumValues = this.ProcessEnum(QnAServices, ItemChanging, TriggerFlags, out Off2);
            if (QnAServices != KnownEnumValues.Top || ItemChanging != KnownEnumValues.Left) return null;

            if (this.Committing.GetColHidden(ItemChanging) || this.Committing.GetRowHeight(QnAServices, true) == 0) //If we are trying to print a hidden row, margins between pages won't work, so we will print the row we have found, not the one in InCol
            {
                if (!Off2) return null;
            }
            return this.Committing.GetCellValue(QnAServices, ItemChanging);
        }



        private bool ReadMetadata(int ExpectedUser, int CompareToValue)
        {
            return this.IsSelectedPage(ExpectedUser, (CompareToValue), true);
        }

        /// <summary>
        /// True when the cell prints nothing: MatchProperty gives null, or a string or rich string
        /// of length zero. Positions outside 1 to Max_Rows + 1 and 1 to Max_Columns + 1 give false.
        /// </summary>
        private bool IsSelectedPage(int PrimaryKeySql, int ServiceUris, bool Trashcan)
        {
            if (PrimaryKeySql <= 0 || ServiceUris <= 0 || PrimaryKeySql > FlxConsts.Max_Rows + 1 || ServiceUris > FlxConsts.Max_Columns + 1) return false;
            object Decorated = this.MatchProperty(PrimaryKeySql, (ServiceUris), Trashcan);
            return Decorated is string || Decorated is TRichString ? Decorated.ToString().Length == 0 : Decorated == null;
        }

        /// <summary>
        /// Used by ProcessEnum to decide whether a center-across range may extend into this cell:
        /// true when its row or column has size zero or less, or the cell itself is center-across
        /// aligned.
        /// </summary>
        private bool ConsWorks(int HasOverloads, int PreviousPath)
        {
            return this.Committing.GetRowHeight(HasOverloads, true) <= 0 || Committing.GetColWidth(PreviousPath, true) <= 0 || HasFile.SetArguments(HasOverloads, PreviousPath) == THFlxAlignment.center_across_selection;
        }

        private TXlsCellRange RebuildTree(int ControllerName, int Finallyblock, out bool LessSource)
        {
            return this.ProcessEnum(ControllerName, (Finallyblock), true, out LessSource);
        }

        /// <summary>
        /// Tells whether the cell lies in a merged range of map slot ExpectedOutput.
        /// </summary>
        public bool OnCodeChanging(int BundleInit, int AnIEnumerable)
        {
        return this.DataFlowTasks[this.ExpectedOutput].ContainsKey(Topics.LoadFullName(BundleInit, AnIEnumerable));
        }
    

        /// <summary>
        /// Returns the range the cell belongs to, with OffsetWidth telling whether it came from the
        /// merged map; row or column 0 gives the single cell without a lookup. A stored range is
        /// cloned because every cell of the merge shares it and it may be widened below. With
        /// NotAvailable set, a center-across cell that is the range's top-left grows left across
        /// empty center-across cells (only when it is empty itself) and right across empty cells
        /// that ConsWorks accepts.
        /// </summary>
        public TXlsCellRange ProcessEnum(int NumberReturned, int Friction, bool NotAvailable, out bool OffsetWidth)
        {
        TXlsCellRange Out = null;
        OffsetWidth = false;

        if (NumberReturned == 0 || Friction == 0) return new TXlsCellRange(NumberReturned, Friction, NumberReturned, Friction);
        OffsetWidth = this.DataFlowTasks[this.ExpectedOutput].TryGetValue(Topics.LoadFullName(NumberReturned, Friction), out Out);
        if (!OffsetWidth)
        {
            Out = new TXlsCellRange(NumberReturned, Friction, NumberReturned, Friction);
        }
        else
        {
            Out = (TXlsCellRange)Out.Clone();
        }

        if (NotAvailable && this.HasFile.SetArguments(NumberReturned, Friction) == THFlxAlignment.center_across_selection)
        {
            if (Out.Top == NumberReturned && Out.Left == Friction)  //We need to check this is the begining of the range
            {
                if (this.IsSelectedPage(NumberReturned,Out.Left, false))
                {
                    int Arguments6 = Out.Left;
                    bool Digit2 = this.IsSelectedPage(NumberReturned, (Out.Left - 1), false);

                    while (Out.Left > 1 & Digit2 && this.SetIsEnabled(NumberReturned, (Out.Left - 1)).HAlignment == THFlxAlignment.center_across_selection)
                    {
                        Out.Left--;
                        Digit2 = IsSelectedPage(NumberReturned, (Out.Left - 1),false);
                    }

                    if (Digit2) Out.Left = Arguments6; //This avoids getting a wrong range starting in a null column and ending in a cell because we have expanded the range to the right.
                }

                // K3 is the column of the row's last stored cell, or 0 for an empty row. Because
                // the test is Right <= K3, the range can end one column past it: with K3 5 and
                // Right 5, column 6 may join and then the loop stops.
                int T3 = this.Committing.ColCountInRow(NumberReturned);
                int K3 = 0;
                if (T3 > 0) K3 = this.Committing.ColFromIndex(NumberReturned, T3);

                while (Out.Right <= K3 && this.IsSelectedPage(NumberReturned, Out.Right + 1, false) && this.ConsWorks(NumberReturned, Out.Right + 1))
                {
                    Out.Right++; 
                }

            }                    
        }
        return Out;

        }

        /// <summary>
        /// Converts HeadingRowHeight: zero keeps the default 250, and a positive value replaces it;
        /// either is divided by NullHandle and scaled, so with NullHandle 20 and TrialsCount 1, 250
        /// gives 12.5. A negative value measures the default font's height at the current scale
        /// instead, caches it in MaxToken and returns it without dividing.
        /// </summary>
        protected double AfterScenario()
        {
        double Nelements = 250;

        if (this.HasFile.HeadingRowHeight > 0)
        {
            Nelements = this.HasFile.HeadingRowHeight;
        }

        if (this.HasFile.HeadingRowHeight < 0)
        {
            if (this.MaxToken > 0) return this.MaxToken;

            TFlxFont Digit3 = this.Committing.GetDefaultFontNormalStyle;
            TUIFont Process1 = this.PropertyTest.SchedulePurge(Digit3, this.TrialsCount);
            this.MaxToken = Process1.GetHeight(72);
            return this.MaxToken;
        }

        return Nelements / this.NullHandle * this.TrialsCount;
        }

        /// <summary>
        /// Scaled height of one row.
        /// </summary>
        protected double TranslateTake(int Surname)
        {
        return Committing.GetRowHeight(Surname, true) / this.NullHandle * this.TrialsCount;
        }

        /// <summary>
        /// Signed distance from the top of row Hamiltonian to the top of row Referrer; only one of
        /// the loops runs. Example: from 3 to 5 adds rows 3 and 4, and from 5 to 3 subtracts rows 3
        /// and 4.
        /// </summary>
        protected double PrepareAsync(int Hamiltonian, int Referrer)
        {
        double Y3 = 0;
        for (int A3 = Hamiltonian; A3 < Referrer; A3++)
        {
            Y3 += this.Committing.GetRowHeight(A3, true) / this.NullHandle * this.TrialsCount;
        }

        for (int K4 = Hamiltonian - 1; K4 >= Referrer; K4--)
        {
            Y3 -= this.Committing.GetRowHeight(K4, true) / this.NullHandle * this.TrialsCount;
        }
        return Y3;
        }

        /// <summary>
        /// Rebuilds map slot IsUserDefined from scratch for the cells of HttpBadGateway. Each
        /// merged range is clipped to that area, and every cell in the overlap maps to the full,
        /// unclipped range; a range outside the area makes empty loops. Example: merge B2:D4 and
        /// area A1:C10 store keys for columns 2 and 3, rows 2 to 4, all pointing to B2:D4.
        /// </summary>
        protected void HandleCommand(TXlsCellRange HttpBadGateway, int IsUserDefined)
        {
        this.DataFlowTasks[IsUserDefined] = new BrowserFixture();


        TCellMergedState S2 = TCellMergedState.Init();

        while (true)
        {
            TXlsCellRange RSharp = this.Committing.CellMergedNext(ref S2);
            if (RSharp == null) return;
            int CWin2 = Math.Max(RSharp.Left, HttpBadGateway.Left);
            int AVar2 = Math.Min(RSharp.Right, HttpBadGateway.Right);

            int CSharp = Math.Max(RSharp.Top, HttpBadGateway.Top);
            int HWin2 = Math.Min(RSharp.Bottom, HttpBadGateway.Bottom);

            for (int AC2 = CWin2; AC2 <= AVar2; AC2++)
            {
                for (int EWin2 = CSharp; EWin2 <= HWin2; EWin2++)
                {
                    this.DataFlowTasks[IsUserDefined][Topics.LoadFullName(EWin2, AC2)] = RSharp;
                }
            }

        }
        }

        /// <summary>
        /// Makes the Prepares2 cache cover TileWidth's columns. When it does not, the cache is
        /// replaced by one spanning the old span and the new range together, and every width is
        /// read again. Example: a cache for columns 1 to 10 and a range 5 to 14 give LastStatus 1
        /// and 14 entries.
        /// </summary>
        protected void AddSourceFile(TXlsCellRange TileWidth)
        {
            int[] GR2 = this.Prepares2;
            int CrP2 = this.LastStatus;

            if (TileWidth.Left < this.LastStatus || TileWidth.Right > this.LastStatus + this.Prepares2.Length)
            {
                this.LastStatus = Math.Min(CrP2, TileWidth.Left);
                int ANeg = Math.Max(TileWidth.Right, CrP2 + GR2.Length);

                this.Prepares2 = new int[ANeg - LastStatus + 1];

                for (int EBlt2 = this.LastStatus; EBlt2 < this.LastStatus + this.Prepares2.Length; EBlt2++)
                {
                    this.Prepares2[EBlt2 - this.LastStatus] = this.Committing.GetColWidth(EBlt2, true);                
                }
            }
        }


        /// <summary>
        /// Stores a new XmlMockAdapter in slot PadCharacter and calls BothWays with the file right
        /// away.
        /// </summary>
        private void MovePrevious(int PadCharacter, TXlsCellRange Renderer, int BirthYear, int Notnull)
        {
            this.AfterInsertion[PadCharacter] = new XmlMockAdapter(BirthYear, Notnull, Renderer);
            this.AfterInsertion[PadCharacter].BothWays(this.HasFile);
        }

        /// <summary>
        /// Converts HeadingColWidth: zero keeps the default 920 and a positive value replaces it;
        /// either is divided by KeepAlive and multiplied by TrialsCount and Figure. A negative
        /// value measures the widest digit repeated one more time than InvalidSlug has characters,
        /// cached per InvalidSlug and not scaled by Figure. Example: InvalidSlug 250 measures four
        /// copies of the widest digit.
        /// </summary>
        protected double TranslatedAdd(int InvalidSlug)
        {
        double GSwitch = 920;

        if (this.HasFile.HeadingColWidth > 0)
        {
            GSwitch = this.HasFile.HeadingColWidth;
        }

        if (this.HasFile.HeadingColWidth < 0)
        {
            TFlxFont DigitS2 = this.Committing.GetDefaultFontNormalStyle;
            TUIFont K1 = this.PropertyTest.SchedulePurge(DigitS2, this.TrialsCount);


            if (this.Annotation > 0 && this.SegmentChunks == InvalidSlug) return this.Annotation; //no need to measure again

            this.Annotation = K1.GetWidth(new string(this.CollectTitle(K1), this.TestBsonNull(InvalidSlug) + 1), 72, TFlxReadingOrder.LeftToRight);
            this.SegmentChunks = InvalidSlug;
            return this.Annotation;

        }

        return GSwitch / this.KeepAlive * this.TrialsCount * this.Figure;
        }

        /// <summary>
        /// Returns the digit with the greatest measured width; on a tie the lower digit wins,
        /// because only a strictly wider one replaces it.
        /// </summary>
        private char CollectTitle(TUIFont AnotherId)
        {
        char R3 = '0';
        double B6 = 0;
        for (char AL = '0'; AL <= '9'; AL++)
        {
            double C1 = AnotherId.GetWidth(AL.ToString(), 72, TFlxReadingOrder.LeftToRight);
            if (C1 <= B6) continue;
            R3 = AL;
            B6 = C1;
        }
        return R3;
        }

        private int TestBsonNull(int AvatarUrl)
        {
        // Character count of the decimal form, including the minus sign of a negative number.
        return AvatarUrl.ToString().Length;
        }

        /// <summary>
        /// Scaled width of one column: the raw width comes from Prepares2 when the column is in the
        /// cached span, otherwise from the file, then it is divided by KeepAlive and multiplied by
        /// TrialsCount.
        /// </summary>
        protected double ParsePaths(int TheItems)
        {
        if (TheItems < this.LastStatus || TheItems - this.LastStatus >= this.Prepares2.Length) return Committing.GetColWidth(TheItems, true) / this.KeepAlive * this.TrialsCount;
        return this.Prepares2[TheItems - this.LastStatus]/ this.KeepAlive * this.TrialsCount;
        }

        /// <summary>
        /// Column counterpart of PrepareAsync: signed distance from the left edge of column
        /// ParentControls to that of column IsFixed.
        /// </summary>
        protected double LowerBound(int ParentControls, int IsFixed)
        {
        double L5 = 0;
        for (int M5 = ParentControls; M5 < IsFixed; M5++)
        {
            L5 += this.ParsePaths(M5);
        }

        for (int F4 = ParentControls - 1; F4 >= IsFixed; F4--)
        {
            L5 -= this.ParsePaths(F4);
        }
        return L5;
        }

        /// <summary>
        /// Rectangle of the cell in a page whose top-left cell, IsNullable's top-left, is drawn at
        /// QueueCount. Left to right, x is the page's left plus the widths of the columns before
        /// the cell; with IpLeft, x is counted back from the page's right edge and the cell's own
        /// width is subtracted, mirroring the column order.
        /// </summary>
        private TUIRectangle GetFakePeoples(int Lowercase, int Abbreviated, ref TUIRectangle QueueCount, ref TXlsCellRange IsNullable)
        {
            
            if (this.IpLeft)
            {
                double DRemaining = ParsePaths(Abbreviated);
                return new TUIRectangle(QueueCount.Right - LowerBound(IsNullable.Left, Abbreviated) - DRemaining, QueueCount.Top + PrepareAsync(IsNullable.Top, Lowercase),
                    DRemaining, TranslateTake(Lowercase)); //Height cannot be cached as there is no easy way to cache it
            }
            else
            {
                return new TUIRectangle(QueueCount.Left + LowerBound(IsNullable.Left, Abbreviated), QueueCount.Top + PrepareAsync(IsNullable.Top, Lowercase),
                    ParsePaths(Abbreviated), TranslateTake(Lowercase)); //Height cannot be cached as there is no easy way to cache it
            }
        }


        /// <summary>
        /// Turns an anchor into a rectangle on a page whose top-left cell, XOffset's top-left, is
        /// drawn at SensorDataType. Dx offsets are taken in 1/1024 of the column width and Dy in
        /// 1/255 of the row height, so Dx1 512 in a 40-wide column adds 20. With IpLeft, both x
        /// values are mirrored from the right edge, so Col2 gives the left side.
        /// </summary>
        public TUIRectangle RandomShuffle(TXlsCellRange XOffset, TUIRectangle SensorDataType, TClientAnchor UsingAliases)
        {
        
        if (IpLeft)
        {
            return TUIRectangle.FromLTRB(SensorDataType.Right - (LowerBound(XOffset.Left, UsingAliases.Col2) + (UsingAliases.Dx2 * ParsePaths(UsingAliases.Col2) / 1024.0)),
                SensorDataType.Top + PrepareAsync(XOffset.Top, UsingAliases.Row1) + (UsingAliases.Dy1 * TranslateTake(UsingAliases.Row1) / 255.0),
                SensorDataType.Right - (LowerBound(XOffset.Left, UsingAliases.Col1) + (UsingAliases.Dx1 * ParsePaths(UsingAliases.Col1) / 1024.0)),
                SensorDataType.Top + PrepareAsync(XOffset.Top, UsingAliases.Row2) + (UsingAliases.Dy2 * TranslateTake(UsingAliases.Row2) / 255.0));
        }
        else
        {

            return TUIRectangle.FromLTRB(SensorDataType.Left + LowerBound(XOffset.Left, UsingAliases.Col1) + (UsingAliases.Dx1 * ParsePaths(UsingAliases.Col1) / 1024.0),
                SensorDataType.Top + PrepareAsync(XOffset.Top, UsingAliases.Row1)+ (UsingAliases.Dy1 * TranslateTake(UsingAliases.Row1) / 255.0),
                SensorDataType.Left + LowerBound(XOffset.Left, UsingAliases.Col2) + (UsingAliases.Dx2 * ParsePaths(UsingAliases.Col2) / 1024.0),
                SensorDataType.Top + PrepareAsync(XOffset.Top, UsingAliases.Row2) + (UsingAliases.Dy2 * TranslateTake(UsingAliases.Row2) / 255.0));
        }

        }

        /// <summary>
        /// Turns a rotation code into degrees: 0 to 90 stay as they are, 91 to 180 become 90 minus
        /// the code (135 gives -45), and negatives and codes over 180 give 0; StartMode flags 255.
        /// ParentNode flips the sign except for 90 and 180, so 45 then gives -45 and 135 gives 45.
        /// </summary>
        internal static double StripQuote(int ChainIndex, out bool StartMode, bool ParentNode)
        {
            StartMode = ChainIndex == 255;
            double MProperty = ParentNode && ChainIndex != 90 && ChainIndex != 180 ? -1 : 1;
            if (ChainIndex < 0) return 0;
            if (ChainIndex <= 90) return MProperty * ChainIndex;
            if (ChainIndex <= 180) return MProperty * (90 - ChainIndex);
            return 0; //vertical;
        }


        /// <summary>
        /// Column heading text: the number in R1C1 mode, otherwise the letters from EncodeColumn.
        /// </summary>
        private TRichString UseEncoding(int NextRowKey)
        {
            return new TRichString(this.HasFile.OptionsR1C1   ? NextRowKey.ToString(CultureInfo.CurrentCulture) : TCellAddress.EncodeColumn(NextRowKey), CustomLanguage.AppendLabel<TRTFRun>(), this.Committing);
        }

        /// <summary>
        /// Row heading text, formatted with the current culture.
        /// </summary>
        private TRichString GetFolderValue(int NominalType)
        {
            return new TRichString(NominalType.ToString(CultureInfo.CurrentCulture), CustomLanguage.AppendLabel<TRTFRun>(), this.Committing);
        }

        /// <summary>
        /// Delegates to QSimAssert.SetWindowPos, passing ZeroPosition, PropertyTest and the current
        /// scale.
        /// </summary>
        private TUISize TestOutReplace(TUIFont NumPages, DefRangeSym ControllerType, out double SourceLevel)
        {
            return QSimAssert.SetWindowPos(ZeroPosition, PropertyTest, this.TrialsCount, NumPages, ControllerType, out SourceLevel);
        }

    }


}
