/*
 * Keeps a sheet's cells as a list of row objects (LineTree), and builds on DomainImplA for the
 * generic row list. Each row holds cell entries looked up by column through FinalizeResult, plus
 * an optional NextInLML record with row-level settings. Values enter through ToColor and ForAll,
 * which turn plain objects, formulas, array formulas and table formulas into entries and pass them
 * to GetStream; GetStream grows the row list as needed. Reads go through GetUserService,
 * CreateRequest and CreateManifest, which check evaluation overrides and may run formulas first.
 * Row and column autofit, cell copies between two stores, used-range computation, 32-row block
 * writing and range aggregates all walk these rows, using 0-based indexes that are shifted by one
 * for ExcelFile calls.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Row store for one sheet. Every row built here comes from OnOrderPlaced, so each one shares
    /// Poly2Idx. SetILMap stores autofit heights in a row's NextInLML record, and ToRatio stores
    /// that row's autofit settings there.
    /// </summary>
    [Alias("Object", "TCellValue")]
    internal class MasterWithList: DomainImplA, TChartFontIndexRecord
    {
        /// <summary>
        /// Sentinel written to the error out-parameter when a requested row or cell has no entry,
        /// or when a limited evaluation skips the value. The number is cast directly and is used
        /// only as that marker.
        /// </summary>
        private const TFlxFormulaErrorValue NoFormulaError = (TFlxFormulaErrorValue)255;

        /// <summary>
        /// Workbook-level owner. InitString gives the ExcelFile and Addresses builds string values.
        /// HasConstraints, Scheduler and ExplicitThis are the format, style and font tables that
        /// ExistsById and FindCandidates read. The copy routines compare this reference between two
        /// stores to decide whether a format index must be remapped.
        /// </summary>
        [Borrower] private readonly IsNotPartial AlphaUpper;
        /// <summary>
        /// Column-level companion. It supplies default column formats (SetFlags), column autofit
        /// settings (CreateMultiple), column tests used by TransformBytes, and the column extent.
        /// It also receives range operations that cover every row.
        /// </summary>
        [Borrower] private readonly EvalStarter Propery;
        /// <summary>
        /// Created by this store and handed to every row built by OnOrderPlaced. Many range
        /// operations are forwarded to it, and its BottomFrames goes into each formula run through
        /// WriteEntity.
        /// </summary>
        internal readonly OrderLineItem Poly2Idx;
        /// <summary>
        /// May be null. IsCommandFor and TestUndefined then fall back to 255 and false when a new
        /// row record is built.
        /// </summary>
        [Borrower] private readonly Win32Error SassOption;
        internal readonly bool Queryable;
        /// <summary>
        /// Row index last written by GetStream, or -1 before any write. When a write moves to a
        /// different row, the previously written row gets SetFinalize.
        /// </summary>
        private int BoxedTrue;

        /// <summary>
        /// Stores the collaborators and starts with no last-written row. Poly2Idx is the only
        /// collaborator this store creates itself.
        /// </summary>
        internal MasterWithList(IsNotPartial ValidationData, EvalStarter BindingContext, Win32Error AnotherThing, bool SomeOtherParam)
        {
            AlphaUpper = ValidationData;
            SassOption = AnotherThing;
            Propery = BindingContext;
            Poly2Idx = new OrderLineItem();
            BoxedTrue = -1;
            Queryable = SomeOtherParam;
        }

        /// <summary>
        /// Casts row FirstItem to HmacSha. An index outside LineTree fails in the list access, and
        /// a row object of another type throws InvalidCastException.
        /// </summary>
        internal HmacSha TestExclude(int FirstItem)
        {
            return (HmacSha)LineTree[FirstItem];
        }

        /// <summary>
        /// Plain insert with merging off and no converter. Callers that need to merge into an
        /// existing formula call GetStream directly.
        /// </summary>
        internal void PrimitiveTypes(NancyContext FirstRun, int RelevantFormat, ForeignKey Notifications)
        {
            GetStream(FirstRun, RelevantFormat, false, Notifications, null);
        }

        /// <summary>
        /// Places one cell entry in row FooValueBar. A non-null SourceTypeID sends the whole job to
        /// MaskAvg, which skips row growth and last-row tracking.
        /// </summary>
        internal void GetStream(NancyContext BeginColumn, int FooValueBar, bool RotateCW, ForeignKey SourceTypeID, CookieState AddressLine1)
        {
            if (SourceTypeID != null)
            {
                MaskAvg(BeginColumn, FooValueBar, RotateCW, SourceTypeID);
                return;
            }

            // Rows from BoundType up to the target are appended in order, one per index. For
            // example, with BoundType 3 and a target of 5, rows 3, 4 and 5 are built through
            // OnOrderPlaced before the target row is fetched.
            for (int i = BoundType; i <= FooValueBar; i++)
            {
                LineTree.Add(OnOrderPlaced(CheckNaming(i)));
            }
            var b = TestExclude(FooValueBar);

            // RotateCW asks for a merge, which happens only when the incoming cell has
            // HasMarshalInfo set. ReadSerString then keeps any TextEngine already held at that
            // column.
            if (RotateCW && BeginColumn.HasMarshalInfo)
            {
                ReadSerString(BeginColumn, b);
            }
            else if (AddressLine1 != null && BeginColumn.Overflow())
            {
                b.HandleAsync(new NancyContext(BeginColumn.SecondaryColor, BeginColumn.LookupIndex, AddressLine1.DrawBackground(FlexCel.Core.LogWriter.RemoveHandlers(BeginColumn.AtomDollar3(this, ref ProductsModule.DefaultCodecs)), null)));

            }
            else
                b.HandleAsync(BeginColumn);

            // The previous row is finalized once writing moves to another row. The range check
            // skips -1 and any row past BoundType. Writing the same row repeatedly triggers
            // nothing.
            if (BoxedTrue != FooValueBar)
            {
                if (BoxedTrue >= 0 && BoxedTrue < BoundType) 
                    TestExclude(BoxedTrue).SetFinalize();
                BoxedTrue = FooValueBar;
            }
        }

        /// <summary>
        /// Merges an incoming cell into a row. If the column already holds a formula (Abbreviated
        /// is non-null), only that formula's RefFinder takes the incoming value, and the format
        /// index changes only when it differs, so the formula itself stays. An existing non-formula
        /// entry goes to TestLength0. A column with no entry gets the cell inserted at the index
        /// FinalizeResult wrote to RailBoundaryXML.
        /// </summary>
        private void ReadSerString(NancyContext JsonEncode, HmacSha BundleInit)
        {
            var RailBoundaryXML = default(int);
            if (BundleInit.FinalizeResult(JsonEncode.SecondaryColor, out RailBoundaryXML))
            {
                var AEFile = BundleInit[RailBoundaryXML].Abbreviated;
                if (AEFile != null)
                {
                    AEFile.RefFinder = JsonEncode.AtomDollar3(this, ref ProductsModule.DefaultCodecs);
                    if (JsonEncode.LookupIndex != BundleInit[RailBoundaryXML].LookupIndex) BundleInit.EndOfLine5(RailBoundaryXML, JsonEncode.LookupIndex);
                }
                else BundleInit.TestLength0(RailBoundaryXML, JsonEncode);
            } else BundleInit.GetJobDetail(RailBoundaryXML, JsonEncode);
        }

        /// <summary>
        /// ForeignKey path of GetStream. With DotLocation and HasMarshalInfo set, a TextEngine that
        /// PrivateSetter holds for this row and column takes the incoming value as RefFinder, and
        /// the cell is rebuilt around that TextEngine. Cells without UserValidator then have their
        /// formula parts registered with GenericTask before FillCollection receives them.
        /// </summary>
        private void MaskAvg(NancyContext DumbName, int MaxServerCount, bool DotLocation, ForeignKey PrivateSetter)
        {
            if (DotLocation && DumbName.HasMarshalInfo)
            {
                TextEngine AppValue = PrivateSetter.PointInPolygon(MaxServerCount, DumbName.SecondaryColor);
                if (AppValue != null)
                {
                    AppValue.RefFinder = DumbName.AtomDollar3(PrivateSetter.GenericTask, ref PrivateSetter.GenericTask.ScanInterval.InitString.BargeWaitTicks);
                    DumbName = new NancyContext(DumbName.SecondaryColor, DumbName.LookupIndex, AppValue);
                }
            }

            if (!DumbName.UserValidator)
            {
                var StaticCache = DumbName.Abbreviated;
                if (StaticCache != null)
                {
                    // DependsOnMsmq runs when either IsConfirmed or RequestedBy is set.
                    // BindConvert also runs, but only when RequestedBy is set.
                    if (StaticCache.IsConfirmed != null || StaticCache.RequestedBy != null)
                        PrivateSetter.GenericTask.DependsOnMsmq(MaxServerCount, DumbName.SecondaryColor, StaticCache);
                    if (StaticCache.RequestedBy != null) PrivateSetter.GenericTask.BindConvert(MaxServerCount, DumbName.SecondaryColor, StaticCache);
                }
                // The checked add means a row index of int.MaxValue throws OverflowException
                // instead of wrapping.
                PrivateSetter.FillCollection(RemovedItems.StepInto(), checked(MaxServerCount + 1), DumbName);
            }
        }

        /// <summary>
        /// Workbook that supplies the parsing context, the reference style and the empty-string
        /// policy used below.
        /// </summary>
        public ExcelFile RemovedItems { get { return AlphaUpper.InitString; } }

        public IsNotPartial ScanInterval { get { return AlphaUpper; } }

        /// <summary>
        /// Row factory used by DomainImplA. Every row gets the shared Poly2Idx along with the value
        /// passed in.
        /// </summary>
        protected override FamilyDetails OnOrderPlaced(int StreamRevision)
        {
            return new HmacSha(Poly2Idx, StreamRevision);
        }

        public override void RequestImage()
        {
            base.RequestImage();
            Poly2Idx.QueueTraffic();
        }

        internal void Intercept(ExcelFile Deletejob, int CancelAdjust)
        {
            Poly2Idx.AddRules(this, Deletejob, CancelAdjust);
        }

        internal void ColumnText16()
        {
            Poly2Idx.MDCTest();
        }

        internal void EchoTableEntry()
        {
            Poly2Idx.TestCNoId();
        }

        internal void Primitives1()
        {
            Poly2Idx.TestBAsA();
        }

        /// <summary>
        /// Passed to TextEngine and to FlxDateTime.TryToOADate, in the same argument slot that
        /// ListAll fills from ExcelFile.OptionsDates1904.
        /// </summary>
        internal bool UserErrorIcon { get { return AlphaUpper.Route; } }

        /// <summary>
        /// Lowers the StepComplete value of the row just above CreatedDate to the smallest value
        /// among the ShowEmailIndex rows that start at CreatedDate. Nothing changes when that row
        /// has no record, or when its value is 0 or less. A row in the span without a record counts
        /// as 0. Example: an above-row value of 3 with span values 4 and 2 becomes 2; span values 4
        /// and 5 leave it at 3.
        /// </summary>
        internal override void MultiPoint(int CreatedDate, int ShowEmailIndex)
        {
            if (!StaticProperty(CreatedDate - 1) || TestExclude(CreatedDate - 1).NextInLML.StepComplete <= 0) return;
            int PrevWidth = TestExclude(CreatedDate - 1).NextInLML.StepComplete, MinWidth = PrevWidth;
            for (int c = CreatedDate; c < CreatedDate + ShowEmailIndex; c++)
            {
                if (!StaticProperty(c)) { MinWidth = 0; break; }
                if (TestExclude(c).NextInLML.StepComplete < MinWidth)
                {
                    MinWidth = TestExclude(c).NextInLML.StepComplete;
                    // Once the minimum reaches 0 or below, no later row can change the outcome, so
                    // the scan stops.
                    if (MinWidth <= 0) break;
                }
            }
            if (MinWidth < PrevWidth)
                TestExclude(CreatedDate - 1).NextInLML.StepComplete = MinWidth;
        }

        /// <summary>
        /// Picks the one index inside the span [Decimal2, HasWidget] that receives all of the extra
        /// size in a non-balanced merged autofit. Offsets counted from the end never go below
        /// Decimal2, and offsets counted from the start never go past HasWidget. Example with span
        /// 5..7: OnLastCellMinusOne gives 6, OnLastCellMinusThree gives 5, OnSecondCell gives 6 and
        /// OnThirdCell gives 7.
        /// </summary>
        static private int ExtractIconEx(int Decimal2, int HasWidget, TAutofitMerged HeaderFontSize)
        {
            switch (HeaderFontSize)
            {
                case TAutofitMerged.OnLastCell:
                    return HasWidget;

                case TAutofitMerged.OnLastCellMinusOne:
                    if (HasWidget - 1 > Decimal2) return HasWidget - 1;
                    return Decimal2;

                case TAutofitMerged.OnLastCellMinusTwo:
                    if (HasWidget - 2 > Decimal2) return HasWidget - 2;
                    return Decimal2;

                case TAutofitMerged.OnLastCellMinusThree:
                    if (HasWidget - 3 > Decimal2) return HasWidget - 3;
                    return Decimal2;

                case TAutofitMerged.OnLastCellMinusFour:
                    if (HasWidget - 4 > Decimal2) return HasWidget - 4;
                    return Decimal2;

                case TAutofitMerged.OnFirstCell:
                    return Decimal2;

                case TAutofitMerged.OnSecondCell:
                    if (Decimal2 + 1 < HasWidget) return Decimal2 + 1;
                    return HasWidget;

                case TAutofitMerged.OnThirdCell:
                    if (Decimal2 + 2 < HasWidget) return Decimal2 + 2;
                    return HasWidget;

                case TAutofitMerged.OnFourthCell:
                    if (Decimal2 + 3 < HasWidget) return Decimal2 + 3;
                    return HasWidget;

                case TAutofitMerged.OnFifthCell:
                    if (Decimal2 + 4 < HasWidget) return Decimal2 + 4;
                    return HasWidget;
                    
                // Any mode without a case raises an internal error; this includes Balanced, which
                // both callers test for before calling. The return value only matters if
                // ThrowException returns.
                default: FlxMessages.ThrowException(FlxErr.ErrInternal); return Decimal2;
            }
        }

        /// <summary>
        /// Autofits row heights for rows Attendance..SelectKeyword. Each row's size is the largest
        /// of three things: a baseline from the formats of Propery's entries, the row's own format
        /// measured with no text, and each cell's text in columns SimpleVersion..ReadMore (a
        /// ReadMore below 0 means no upper column limit). SetILMap then applies the multiplier,
        /// offset and limits. While measuring, fm collects merged ranges into ccBreaks, and
        /// InEqualityTest handles them at the end.
        /// </summary>
        internal void TestTwoMinKeys(ExcelFile Rectangle, int SimpleVersion, int ReadMore, int Attendance, int SelectKeyword, bool AdjustDuration, bool OnceProp, bool NameChanged, double CANCELLED, int DatabaseSchema, int PreRequest, int Int32Property, TAutofitMerged SomeSource)
        {
            using (ServerThread fm = new ServerThread(AlphaUpper))
            {

                // Display multipliers scaled by 100/72. The same pair is passed to every measuring
                // call.
                double RowScale = ExcelMetrics.RowMultDisplay(Rectangle) * 100.0 / 72.0;
                double ColScale = ExcelMetrics.ColMultDisplay(Rectangle) * 100.0 / 72.0;
                DynamicSchema ccBreaks = new DynamicSchema();
                int CState = 0;

                // Baseline pass. With row and column -1 and no text, GetAcl measures only a
                // format, so CState ends as the largest format-only size. No measured row starts
                // below it.
                for (int r = 0; r < Propery.MyString; r++)
                {
                    int err = Propery.NotModified(r).TransEnd;
                    int ColDoesntExist = fm.GetAcl(-1, -1, null, err, Rectangle, RowScale, ColScale, ccBreaks);
                    if (ColDoesntExist > CState) CState = ColDoesntExist;
                }

                for (int i = Attendance; i <= SelectKeyword; i++)
                {
                    if (StaticProperty(i))
                    {
                        StreamHelpers AllDataOk = TestExclude(i).NextInLML;

                        if (AllDataOk == null) continue;
                        // Rows whose record reports no claim are skipped unless AdjustDuration is
                        // set.
                        if (!AdjustDuration && !AllDataOk.HasAnyClaim()) continue;

                        // With NameChanged, a row is measured only when it has HasOutModifier or
                        // ScopeVariables set. Of those rows, only the HasOutModifier ones are
                        // written below.
                        if (NameChanged && !AllDataOk.HasOutModifier && !AllDataOk.ScopeVariables) continue;
                        int ColWidth = fm.GetAcl(i + 1, -1, null, AllDataOk.LogOnToolTip, Rectangle, RowScale, ColScale, ccBreaks);

                        if (CState > ColWidth)
                            ColWidth = CState;

                        // Only rows inside BoundType have cells to measure. Rows past it still get
                        // their format-only size.
                        if (i < BoundType)
                        {
                            FamilyDetails Rows = TestExclude(i);
                            int rowCount = Rows.Count;

                            for (int r = 0; r < rowCount; r++)
                            {

                                // Cell columns are 0-based, so val is the 1-based column for
                                // GetStringFromCell. The range tests subtract the one again.
                                int val = Rows[r].SecondaryColor + 1;

                                if (val - 1 < SimpleVersion) continue;
                                // break, not continue: the row ends at the first cell past
                                // ReadMore, so this relies on the row's entries rising by column.
                                if (val - 1 > ReadMore && ReadMore >= 0) break;

                                TRichString SingleBaseline = Rectangle.GetStringFromCell(i + 1, val);
                                if (SingleBaseline == null) continue;

                                // Cell text is measured with the cell's own format, at its 1-based
                                // position.
                                int BorderColor = fm.GetAcl(i + 1, val, SingleBaseline, Rows[r].LookupIndex, Rectangle, RowScale, ColScale, ccBreaks);

                                if (BorderColor > ColWidth)
                                    ColWidth = BorderColor;
                            }
                        }
                        // Without NameChanged, every measured row is written. With it, rows that
                        // only had ScopeVariables set are measured but left unchanged.
                        if (!NameChanged || AllDataOk.HasOutModifier)
                            SetILMap(AllDataOk, AllDataOk, ColWidth, NameChanged, OnceProp, CANCELLED, DatabaseSchema, PreRequest, Int32Property);
                    }
                }

                // A SomeSource of 0 means merged cells are not autofit. Other values choose how
                // the excess is spread among a range's rows.
                if (SomeSource != 0) InEqualityTest(Rectangle, SomeSource, ccBreaks, NameChanged, OnceProp, CANCELLED, DatabaseSchema, PreRequest, Int32Property);
                
            }
        }

        /// <summary>
        /// When MessageList is set, the row's own settings replace the caller's defaults: the
        /// multiplier only when it is positive, and each integer only when it is nonzero. With
        /// MessageList false, all four values stay as passed.
        /// </summary>
        static private void VisitNamedNode(bool MessageList, StreamHelpers AllowEmpty, ref double Repeatcount, ref int InKeyword, ref int UnknownSender, ref int IsAnsiClass)
        {
            if (MessageList)
            {
                double _autofitAscent = AllowEmpty.NullableRoleId;
                if (_autofitAscent > 0) Repeatcount = _autofitAscent;
                int _autofitExSpace = AllowEmpty.StepOut;
                if (_autofitExSpace != 0) InKeyword = _autofitExSpace;
                if (AllowEmpty.RootClass != 0) UnknownSender = AllowEmpty.RootClass;
                if (AllowEmpty.CONTINUE != 0) IsAnsiClass = AllowEmpty.CONTINUE;
            }
        }

        /// <summary>
        /// Computes a row height, stores it in Counter4.AsBoolean, and takes per-row overrides from
        /// AggregateType. The steps run in this order: multiply by AutofitMultiple, add
        /// _autofitMin, cap at totalWeight when it is positive, raise to _autofitMax, then cap at
        /// StaticVisitor.OtherGuid. Example: 300 with multiplier 1.1 gives 330, adding 15 gives
        /// 345, and totalWeight 320 caps it at 320.
        /// </summary>
        static private void SetILMap(StreamHelpers AggregateType, StreamHelpers Counter4, int Reviews, bool ConversationId, bool Existing, double COMPLETED, int Streamable, int IsMultiline, int PrimaryMail)
        {
            double AutofitMultiple = COMPLETED;
            int _autofitMin = Streamable;
            int _autofitMax = IsMultiline;
            int totalWeight = PrimaryMail;
            
            VisitNamedNode(ConversationId, AggregateType, ref AutofitMultiple, ref _autofitMin, ref _autofitMax, ref totalWeight);

            // A negative bound becomes the row's current height. A negative _autofitMax therefore
            // stops the row from shrinking, and a negative totalWeight stops it from growing.
            if (_autofitMax < 0) _autofitMax = Counter4.AsBoolean;
            if (totalWeight < 0) totalWeight = Counter4.AsBoolean;


            // Multiplication is skipped at exactly 1.0 or for negative values. Math.Round rounds
            // halves to even, so 101 times 1.5 (151.5) becomes 152.
            if (AutofitMultiple != 1.0 && AutofitMultiple >= 0) Reviews = checked( (int)Math.Round(Reviews * AutofitMultiple));

            Reviews = checked(Reviews + _autofitMin);

            if (totalWeight > 0 && Reviews > totalWeight) Reviews = totalWeight;
            // The floor runs after the totalWeight cap, so a floor above totalWeight wins.
            if (Reviews < _autofitMax) Reviews = _autofitMax;
            // This final cap is applied after the floor, so it also wins over a larger
            // _autofitMax.
            if (Reviews > StaticVisitor.OtherGuid) Reviews = StaticVisitor.OtherGuid;

            // The checked cast throws OverflowException for a result outside 0..65535 instead of
            // wrapping.
            Counter4.AsBoolean = checked((ushort)Reviews);
            if (!Existing) Counter4.TryPutRecord();
        }

        /// <summary>
        /// Second pass over the merged ranges found while measuring rows. For each range, the
        /// heights of its rows are summed, skipping hidden rows at outline level 0. If ExpectedXml
        /// is larger than that sum, the difference is added to rows of the range. Balanced splits
        /// it evenly and puts the remainder on the last row, so an excess of 10 over 3 rows adds 3,
        /// 3 and 4. Other modes add all of it to the one row chosen by ExtractIconEx.
        /// </summary>
        private void InEqualityTest(ExcelFile SmallThumbnail, TAutofitMerged ToolbarIcon, DynamicSchema IsOrganizer, bool Afternoon, bool Object1, double NewImageHeight, int IfRange, int ChildNode, int ServerVariable)
        {
            for (int i = 0; i < IsOrganizer.Count; i++)
            {
                var m = IsOrganizer[i];

                int Constraint = 0;
                for (int r = m.EscapePressed.Top; r <= m.EscapePressed.Bottom; r++)
                    if (!SmallThumbnail.GetRowHidden(r) || SmallThumbnail.GetRowOutlineLevel(r) != 0) //we need to compute hidden rows here as we are not Metric specific
                        Constraint = checked(Constraint + SmallThumbnail.GetRowHeight(r, false));
                if (m.ExpectedXml > Constraint)
                {
                    if (ToolbarIcon == TAutofitMerged.Balanced)
                    {
                        // Integer division. The last row takes whatever is left, so the parts add
                        // up exactly to the excess.
                        int divider = checked(m.ExpectedXml - Constraint) / m.EscapePressed.RowCount;
                        for (int r = m.EscapePressed.Top; r <= m.EscapePressed.Bottom; r++)
                        {
                            int NewRC = r == m.EscapePressed.Bottom ? checked(m.ExpectedXml - Constraint - divider * (m.EscapePressed.RowCount - 1)) : divider;
                            ToResultType(r, Afternoon, Object1, NewImageHeight, IfRange, ChildNode, ServerVariable, m, NewRC);
                        }
                    }
                    else
                    {
                        int r = ExtractIconEx(m.EscapePressed.Top, m.EscapePressed.Bottom, ToolbarIcon);
                        ToResultType(r, Afternoon, Object1, NewImageHeight, IfRange, ChildNode, ServerVariable, m, checked(m.ExpectedXml - Constraint));
                    }
                }
            }
        }

        /// <summary>
        /// Adds SourceProjects to the current height of 1-based row Predecessor and stores the
        /// result through SetILMap. Records are created first for both the target row and the
        /// merged range's top row, because the autofit settings come from the top row while the
        /// height is written to the target row. A negative sum is clamped to 0.
        /// </summary>
        private void ToResultType(int Predecessor, bool ParentId, bool IterationCount, double Studio, int MaxTimeToLive, int ValueToCompare, int CurrentHealth, TMergedRangeSize NeedDuration, int SourceProjects)
        {
            AddAttribute(checked(NeedDuration.EscapePressed.Top - 1));
            AddAttribute(checked(Predecessor - 1));

            var _autofitSummaryBelow = TestExclude(checked(NeedDuration.EscapePressed.Top - 1)).NextInLML;
            var _autofitRightToLeft = TestExclude(checked(Predecessor - 1)).NextInLML;

            int NewWidth = checked(_autofitRightToLeft.AsBoolean + SourceProjects);
            if (NewWidth < 0) NewWidth = 0;
            SetILMap(_autofitSummaryBelow, _autofitRightToLeft, NewWidth, ParentId, IterationCount, Studio, MaxTimeToLive, ValueToCompare, CurrentHealth);
        }

        /// <summary>
        /// Autofits column widths for 0-based columns EndExpression..AsLocalTime, measuring rows
        /// Quoting..ExportedTypes shifted to 1-based. With MoveLayerUp set, columns that fail
        /// Propery.AcceptJson are skipped entirely. When AutoIndexId is nonzero, merged ranges seen
        /// while measuring are widened afterwards by CallMethod.
        /// </summary>
        internal void TransformBytes(ExcelFile RememberMeText, int Quoting, int ExportedTypes, int EndExpression, int AsLocalTime, bool IdGenerator, bool MoveLayerUp, double NeedDetail, int RootUrl, int PublicKeyToken, int EventParsing, TAutofitMerged AutoIndexId)
        {
            using (CodeIssue Splitter = new CodeIssue(AlphaUpper))
            {

                double RowScale = ExcelMetrics.RowMultDisplay(RememberMeText) * 100.0 / 72.0;
                double ColScale = ExcelMetrics.ColMultDisplay(RememberMeText) * 100.0 / 72.0;
                DynamicSchema ccBreaks = new DynamicSchema();

                for (int c = EndExpression; c <= AsLocalTime; c++)
                {
                    if (MoveLayerUp && !Propery.AcceptJson(c)) continue;
                    // IsStretch later decides whether a column measured under MoveLayerUp actually
                    // gets its width written.
                    bool IsStretch = Propery.TraceDataTests(c);
                    checked { MDCTest2(RememberMeText, Quoting + 1, ExportedTypes + 1, MoveLayerUp, IsStretch, c + 1, Splitter, RowScale, ColScale, IdGenerator, NeedDetail, RootUrl, PublicKeyToken, EventParsing, ccBreaks); }
                }

                if (AutoIndexId != 0) CallMethod(RememberMeText, AutoIndexId, ccBreaks, MoveLayerUp, NeedDetail, RootUrl, PublicKeyToken, EventParsing);
            }
        }

        /// <summary>
        /// Column counterpart of VisitNamedNode. When DigitsValue is set, Propery's stored settings
        /// for column DefaultLayout replace the defaults: the multiplier only when it is positive,
        /// and each integer only when it is nonzero.
        /// </summary>
        private void Contains(bool DigitsValue, int DefaultLayout, ref double OpeningBracket, ref int Opener, ref int IsConnecting, ref int ExamplePrefix)
        {
            if (DigitsValue)
            {
                Propery.CreateMultiple(DefaultLayout, out double _autofitMultiple, out int _autofitMin, out int _autofitMax, out int _totalWeight);
                if (_autofitMultiple > 0) OpeningBracket = _autofitMultiple;
                if (_autofitMin != 0) Opener = _autofitMin;
                if (_autofitMax != 0) IsConnecting = _autofitMax;
                if (_totalWeight != 0) ExamplePrefix = _totalWeight;
            }
        }

        /// <summary>
        /// Measures 1-based column CallZone over a clamped row range and passes the widest cell to
        /// BuildClaims. A start below 1 becomes 1. An end of 0 or less, or one past RowCount,
        /// becomes RowCount, so with RowCount 50 the inputs 0 and 0 scan rows 1..50. Rows are
        /// walked from the bottom up, and cells with no text are skipped.
        /// </summary>
        private void MDCTest2(ExcelFile IconForeground, int HttpNotFound, int SemicolonToken, bool IsShuttingDown, bool PackageName, int CallZone, CodeIssue Favicon, double Bounds, double TargetFolder, bool KILOMETERS, double Forename, int LocalTime, int BeginRegex, int GoToFileReturn, DynamicSchema IsAccepted)
        {
            int Width = 0;

            int rBeg = HttpNotFound < 1 ? 1 : HttpNotFound;
            int rEnd = SemicolonToken > IconForeground.RowCount || SemicolonToken <= 0 ? IconForeground.RowCount : SemicolonToken;

            for (int r = rEnd; r >= rBeg; r--)
            {
                TRichString astr = IconForeground.GetStringFromCell(r, CallZone);
                if (astr == null || astr.Value == null || astr.Value.Length == 0) continue;

                // With KILOMETERS set, cells whose value is a string or rich string are left out
                // and only the other cells are measured.
                if (KILOMETERS)
                {
                    Object cv = IconForeground.GetCellValue(r, CallZone);
                    if (cv is string || cv is TRichString) continue;
                }

                // The visible format, not the stored one, decides how the text is measured.
                int CurrIdx = IconForeground.GetCellVisibleFormat(r, CallZone);

                int CellWidth = Favicon.GatherComments(r, CallZone, astr, CurrIdx, IconForeground, Bounds, TargetFolder, IsAccepted);

                if (CellWidth > Width) Width = CellWidth;
            }

            // With IsShuttingDown set, the width is written only for columns whose PackageName
            // flag (from TraceDataTests) is true. Without it, every measured column reaches
            // BuildClaims, which writes nothing for results of 0 or less.
            if (!IsShuttingDown || PackageName) BuildClaims(IconForeground, CallZone, CallZone, Width, IsShuttingDown, Forename, LocalTime, BeginRegex, GoToFileReturn);
        }

        /// <summary>
        /// Column counterpart of SetILMap, with the same order of multiply, add, cap and floor.
        /// Settings are looked up at the 0-based index of RequiresSSL, while sizes are read and
        /// written at 1-based column OriginalItems. Negative bounds fall back to that column's
        /// current width. A result above 65535 is capped, and a result of 0 or less is not written.
        /// </summary>
        private void BuildClaims(ExcelFile Stylesheet, int RequiresSSL, int OriginalItems, int Permissions, bool SourceIds, double IsUnicodeClass, int TextVersion, int MappedId, int EventDate)
        {
            double AutofitMultiple = IsUnicodeClass;
            int _autofitMin = TextVersion;
            int _autofitMax = MappedId;
            int TW = EventDate;

            Contains(SourceIds, checked(RequiresSSL - 1), ref AutofitMultiple, ref _autofitMin, ref _autofitMax, ref TW);

            if (_autofitMax < 0) _autofitMax = Stylesheet.GetColWidth(OriginalItems);
            if (TW < 0) TW = Stylesheet.GetColWidth(OriginalItems);

            if (AutofitMultiple != 1.0 && AutofitMultiple >= 0) Permissions = checked((int)Math.Round(Permissions * AutofitMultiple));

            Permissions = checked(Permissions + _autofitMin);

            if (TW > 0 && Permissions > TW) Permissions = TW;
            if (Permissions < _autofitMax) Permissions = _autofitMax;
            if (Permissions > 65535) Permissions = 65535;
            if (Permissions > 0) Stylesheet.ItemQuestion1(OriginalItems, Permissions);
        }

        /// <summary>
        /// Widens merged ranges after column autofit, mirroring InEqualityTest. It sums the widths
        /// of visible columns, where hidden columns count only with a nonzero outline level. Any
        /// shortfall is spread evenly for Balanced, or put onto one column chosen by ExtractIconEx.
        /// </summary>
        private void CallMethod(ExcelFile AdminDistrict2, TAutofitMerged StartCalled, DynamicSchema WhenEmpty, bool TypeNames, double Performers, int NameFullPath, int ContainerPath, int DoToken)
        {
            for (int i = 0; i < WhenEmpty.Count; i++)
            {
                TMergedRangeSize p = WhenEmpty[i];

                int Constraint = 0;
                for (int c = p.EscapePressed.Left; c <= p.EscapePressed.Right; c++)
                    if (!AdminDistrict2.GetColHidden(c) || AdminDistrict2.GetColOutlineLevel(c) != 0) //we need to compute hidden rows here as we are not Metric specific
                        Constraint = checked(Constraint + AdminDistrict2.GetColWidth(c, false));
                if (p.ExpectedXml > Constraint)
                {
                    if (StartCalled == TAutofitMerged.Balanced)
                    {
                        int divider = checked(p.ExpectedXml - Constraint) / p.EscapePressed.ColCount;
                        for (int c = p.EscapePressed.Left; c <= p.EscapePressed.Right; c++)
                        {
                            int NewRC = c == p.EscapePressed.Right ? checked(p.ExpectedXml - Constraint - divider * (p.EscapePressed.ColCount - 1)) : divider;
                            TestSymbol(AdminDistrict2, c, TypeNames, Performers, NameFullPath, ContainerPath, DoToken, p, NewRC);
                        }
                    }
                    else
                    {
                        int c = ExtractIconEx(p.EscapePressed.Left, p.EscapePressed.Right, StartCalled);
                        TestSymbol(AdminDistrict2, c, TypeNames, Performers, NameFullPath, ContainerPath, DoToken, p, checked(p.ExpectedXml - Constraint));
                    }
                }
            }
        }

        /// <summary>
        /// Adds AllHidden to column ModifierType's current width, clamps the result at 0, and
        /// writes it through BuildClaims using the settings of the merged range's leftmost column.
        /// </summary>
        private void TestSymbol(ExcelFile ReadRole, int ModifierType, bool IsNewSlot, double JoinConditions, int SensorReading, int TextBackground, int LastYYValue, TMergedRangeSize Conversation, int AllHidden)
        {
            int NewWidth = checked(ReadRole.GetColWidth(ModifierType, false) + AllHidden);
            if (NewWidth < 0) NewWidth = 0;
            BuildClaims(ReadRole, Conversation.EscapePressed.Left, ModifierType, NewWidth, IsNewSlot, JoinConditions, SensorReading, TextBackground, LastYYValue);
        }



        /// <summary>
        /// Entry point for setting a cell from an object. Formula text in the table shape that
        /// ReadDate accepts becomes a table over the formula's span. Text that starts with the
        /// open-array character becomes an array formula. In both cases only the span's top-left
        /// cell builds the structure, and the other cells of the span receive just the format.
        /// Formulas of neither shape, and all other values, go to ForAll.
        /// </summary>
        internal void ToColor(int OldPlan, int ForToken, Object IsCollapsed, int ReadOnlyProxy)
        {
            TFormula CF = IsCollapsed as TFormula;
            if (CF != null)
            {
                TCellAddress Thirtyone, Ellipsis;
                if (ReadDate(CF.Text, out Ellipsis, out Thirtyone))
                {
                    // The rectangle starts at this cell and covers RowSpan rows and ColSpan
                    // columns; the checked adds throw on overflow.
                    if (CF.Span.IsTopLeft) ReadAux(new TXlsCellRange(OldPlan, ForToken, checked(OldPlan + CF.Span.RowSpan - 1), checked(ForToken + CF.Span.ColSpan - 1)), Ellipsis, Thirtyone, ReadOnlyProxy);
                    else EndToEndTest(OldPlan, ForToken, ReadOnlyProxy);
                    return;
                }
                if (RemoveUnary(CF.Text))
                {
                    if (CF.Span.IsTopLeft) InsertUser(OldPlan, ForToken, CF, ReadOnlyProxy);
                    else EndToEndTest(OldPlan, ForToken, ReadOnlyProxy);
                    return;
                }
            }
            ForAll(OldPlan, ForToken, IsCollapsed, ReadOnlyProxy, null);
        }

        /// <summary>
        /// Accepts formula text made of the open-array, start-formula, table-text and open-paren
        /// tokens, compared ignoring case. Next come exactly two arguments, then close-paren and
        /// close-array, compared ordinally. It returns true once the shape matches, even when an
        /// argument is blank or not a valid reference; such an argument comes back null.
        /// </summary>
        private bool ReadDate(string NumberOne, out TCellAddress Ellipsis, out TCellAddress BundleState)
        {
            Ellipsis = null;
            BundleState = null;

            if (NumberOne == null) return false;

            string begStr = ClassB.ReadVariables(TFormulaToken.fmOpenArray) + ClassB.ReadVariables(TFormulaToken.fmStartFormula) + ClassB.ReadVariables(TFormulaToken.fmTableText) + ClassB.ReadVariables(TFormulaToken.fmOpenParen);
            if (NumberOne.Length < begStr.Length || !string.Equals(NumberOne.Substring(0, begStr.Length), begStr, StringComparison.OrdinalIgnoreCase)) return false;

            string endStr = ClassB.ReadVariables(TFormulaToken.fmCloseParen) + ClassB.ReadVariables(TFormulaToken.fmCloseArray);
            if (!NumberOne.EndsWith(endStr, StringComparison.Ordinal)) return false;

            // The split uses the function separator character alone, so the inner text must
            // contain exactly one separator.
            string[] Settings = NumberOne.Substring(begStr.Length, NumberOne.Length - begStr.Length - endStr.Length).Split(new char[] { TFormulaMessages.TokenChar(TFormulaToken.fmFunctionSep) });
            if (Settings == null || Settings.Length != 2) return false;

            
            // Both addresses are parsed in the workbook's current reference style.
            TReferenceStyle ReferenceStyle = RemovedItems.FormulaReferenceStyle;
            Ellipsis = BaseTestMethod(Settings[0], ReferenceStyle);
            BundleState = BaseTestMethod(Settings[1], ReferenceStyle);
            return true;
        }

        /// <summary>
        /// Parses one trimmed reference. Null, blank or unparsable text gives null instead of
        /// throwing.
        /// </summary>
        private static TCellAddress BaseTestMethod(string OnFailure, TReferenceStyle CaseToken)
        {
            if (OnFailure == null) return null;
            OnFailure = OnFailure.Trim();
            if (OnFailure.Length == 0) return null;
            TCellAddress Thirtyone = new TCellAddress();
            if (!Thirtyone.TrySetCellRef(OnFailure, CaseToken, 0, 0)) return null;
            return Thirtyone;
        }


        /// <summary>
        /// Only the first character is checked, and a lone open-array character (length 1) does not
        /// qualify.
        /// </summary>
        private static bool RemoveUnary(string Bodytype)
        {
            return Bodytype != null && Bodytype.Length > 1 && Bodytype[0] == ClassB.MemberType(TFormulaToken.fmOpenArray);
        }

        /// <summary>
        /// Writes value ObjectIdValue, or the formula tokens in KeyRemapMode, into row EmitCount
        /// and column PrivateBinPath. Both indexes are checked inclusively against Max_Rows and
        /// Max_Columns. The format is chosen in this order: IsMetaData when it is 0 or more, then
        /// the existing cell's format, then the default fs. A value that builds to null removes the
        /// existing cell. Rows past the list go through PrimitiveTypes; otherwise the entry is
        /// replaced, or inserted at the index FinalizeResult gave.
        /// </summary>
        internal void ForAll(int EmitCount, int PrivateBinPath, Object ObjectIdValue, int IsMetaData, FlexCel.Core.ChangePassword KeyRemapMode)
        {
            if (EmitCount < 0 || EmitCount > FlxConsts.Max_Rows) XlsMessages.ThrowException(XlsErr.ErrInvalidRow, EmitCount);
            if (PrivateBinPath > FlxConsts.Max_Columns || PrivateBinPath < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidCol, PrivateBinPath);

            AddAttribute(EmitCount);

            int fs = 0;
            int StIndex = -1;

            // fs is the row's format when the row record reports GetStartOfRun, otherwise the
            // column's format from Propery. It starts at 0 and stays 0 if SetFlags leaves it
            // unchanged.
            if (TestExclude(EmitCount).NextInLML.GetStartOfRun()) fs = TestExclude(EmitCount).NextInLML.LogOnToolTip;
            else Propery.SetFlags(PrivateBinPath, ref fs);

            // When the cell is found, StIndex is the matching entry; otherwise it is the index
            // later passed to GetJobDetail.
            bool ExistingData = EmitCount < BoundType && this[EmitCount].FinalizeResult(PrivateBinPath, out StIndex);
            int fmt = fs;
            if (IsMetaData >= 0) fmt = IsMetaData;
            else if (ExistingData) fmt = this[EmitCount][StIndex].LookupIndex;

            // CloseMethod compares fmt with fs to decide whether an empty value still needs an
            // entry to hold its format.
            StopHost Hm = KeyRemapMode == null ? CloseMethod(EmitCount, PrivateBinPath, ref ObjectIdValue, fs, fmt) : ToHashSet(EmitCount, PrivateBinPath, fmt, KeyRemapMode);
            if (Hm == null)
            {
                if (ExistingData)
                    this[EmitCount].Nominate(StIndex);
                return;
            }

            if (EmitCount >= BoundType)
            {
                PrimitiveTypes(new NancyContext(PrivateBinPath, fmt, Hm), EmitCount, null);
                return;
            }

            if (ExistingData)
                this[EmitCount][StIndex] = new NancyContext(PrivateBinPath, fmt, Hm);
            else this[EmitCount].GetJobDetail(StIndex, new NancyContext(PrivateBinPath, fmt, Hm));
        }

        /// <summary>
        /// Wraps already-parsed tokens into a TextEngine for this row and column with no cached
        /// result.
        /// </summary>
        private StopHost ToHashSet(int KeepDragging, int OnMono, int Manifest, FlexCel.Core.ChangePassword RealInput)
        {
            return new TextEngine(KeepDragging, OnMono, null, RealInput, null, null, 0, UserErrorIcon, 0, false);
        }

        /// <summary>
        /// Builds the value object for a plain cell value. Empty input produces the shared
        /// RouteAttribute.ModuleName entry only when the format differs from the default, and
        /// otherwise null, which ForAll reads as removing the cell. Empty strings get the same
        /// treatment when the workbook does not allow entering them. Numbers and dates become
        /// ObjectCreator when MatchDelegate accepts the double, and MongoCursor otherwise. Cell
        /// types with no case here yield null.
        /// </summary>
        private StopHost CloseMethod(int IsDefaultValue, int IsAbsoluteUri, ref Object Pooled, int NuSpec, int OverflowAction)
        {
            char[] TextValue;
            StopHost StartSk = null;
            // A char[] value is rebuilt as a string so that it is classified and stored as one.
            if (FlxUtils.IsType<char[]>(Pooled, out TextValue))
                Pooled = new string(TextValue);
            TCellType ct = TExcelTypes.ObjectToCellType(Pooled);

            TFormula AnonymousMethodResult;
            FlexCel.Core.ChangePassword AsyncTests;
            FlexCel.Core.ChangePassword Primitives;

            switch (ct)
            {
                case TCellType.Empty:
                    if (OverflowAction != NuSpec) StartSk = RouteAttribute.ModuleName;
                    break;

                case TCellType.Number:
                    double am = Convert.ToDouble(Pooled, System.Globalization.CultureInfo.CurrentCulture);
                    if (ObjectCreator.MatchDelegate(am))
                        StartSk = new ObjectCreator(am);
                    else
                        StartSk = new MongoCursor(am);
                    break;

                case TCellType.DateTime:
                    double _nativeResult;
                    // The DateTime is converted to an OLE automation double, with UserErrorIcon as
                    // the second argument, and then handled like a number.
                    FlxDateTime.TryToOADate((DateTime)Pooled, UserErrorIcon, out _nativeResult);
                    if (ObjectCreator.MatchDelegate(_nativeResult))
                        StartSk = new ObjectCreator(_nativeResult);
                    else
                        StartSk = new MongoCursor(_nativeResult);
                    break;

                case (TCellType.String):
                case (TCellType.Unknown):
                    TRichString rstr = Pooled as TRichString;
                    // Empty text falls back to the empty-cell rule only when
                    // AllowEnteringEmptyStrings is false. Otherwise an empty string is stored as a
                    // string value.
                    if ((string.IsNullOrEmpty(Pooled.ToString()) && !RemovedItems.AllowEnteringEmptyStrings))
                    {
                        if (OverflowAction != NuSpec) StartSk = RouteAttribute.ModuleName;
                    }
                    else if (rstr != null) StartSk = AlphaUpper.Addresses.TakeShouldTake(rstr, RemovedItems);
                    else StartSk = AlphaUpper.Addresses.DrawBackground(FlexCel.Core.LogWriter.ChildRulesTest(Pooled), null);
                    break;

                case (TCellType.Bool):
                    StartSk = new SparkleKeys(Convert.ToBoolean(Pooled, System.Globalization.CultureInfo.CurrentCulture));
                    break;

                case (TCellType.Error):
                    StartSk = new SparkleKeys((TFlxFormulaErrorValue)Pooled);
                    break;

                case (TCellType.Formula):
                    AnonymousMethodResult = (TFormula)Pooled;
                    // Formulas without token data, or whose tokens pass HasValidClaims, are parsed
                    // again from Text relative to this row and column. Otherwise the stored tokens
                    // are reused through DeleteTeam, together with VimTextBuffer's tokens when
                    // they are present.
                    if ((AnonymousMethodResult.AXFormats == null || CompileSass.HasValidClaims(AnonymousMethodResult.AXFormats, true)))
                    {
                        ScenarioBase Parser = new ScenarioBase(AlphaUpper.InitString, AlphaUpper.InitString.ActiveSheet, true, AnonymousMethodResult.Text, true);
                        Parser.IsUnsigned(IsDefaultValue, IsAbsoluteUri);
                        Parser.GetContentNode();
                        AsyncTests = Parser.CutToSecond();
                        Primitives = null;
                    }
                    else
                    {
                        AsyncTests = AnonymousMethodResult.AXFormats.DeleteTeam();
                        Primitives = AnonymousMethodResult.VimTextBuffer == null ? null : AnonymousMethodResult.VimTextBuffer.DeleteTeam();
                    }
                    int flags = 0;
                    int options = 0;

                    // The formula's stored Result is passed in as its cached value, and flags and
                    // options start at 0.
                    StartSk = new TextEngine(IsDefaultValue, IsAbsoluteUri, null, AsyncTests, Primitives, AnonymousMethodResult.Result, flags, UserErrorIcon, options, false);
                    break;


            }
            return StartSk;
        }

        /// <summary>
        /// Trims row records, walking from the last row backwards. A row with no cells loses its
        /// record when AsReadFile fails (with bit 2 of OnceProperties as its second argument) and
        /// IsReadonly does not claim the row. If it is the last row, the row itself is removed.
        /// Walking backwards lets a run of trailing empty rows go one after another, since each
        /// becomes last in turn. Rows that hold cells but have no record get a new one from
        /// ApplyPaging.
        /// </summary>
        internal void GenerateName(int Flags32, int OnceProperties, TryCatch IsReadonly)
        {
            bool IsFlipped = (OnceProperties & 2) != 0;

            for (int i = LineTree.Count - 1; i >= 0; i--)
            {
                if (this[i] == null || this[i].Count == 0)
                {
                    if (TestExclude(i).NextInLML != null && !TestExclude(i).NextInLML.AsReadFile(Flags32, IsFlipped) && !IsReadonly.MockMethod(i))
                    {
                        if (i == LineTree.Count - 1) LineTree.RemoveAt(i);
                        else TestExclude(i).NextInLML = null;
                    }
                }
                else if (!StaticProperty(i)) TestExclude(i).NextInLML = ApplyPaging();
            }
        }
        
        /// <summary>
        /// Reads a cell's value and format index. A SelectionPath of 0 or more is a position in the
        /// row and is checked against the row's Count; otherwise BaseIdentifier is the column and
        /// is looked up. Rows past the list and columns without an entry return null and -1.
        /// </summary>
        internal void GetByLocalName(int IsForwarder, int BaseIdentifier, int SelectionPath, out Object NoSpellCheck, out int NextRowKey, ref ProductsModule DBDatabase)
        {
            if (IsForwarder < 0 || IsForwarder > FlxConsts.Max_Rows) XlsMessages.ThrowException(XlsErr.ErrInvalidRow, IsForwarder);

            if (SelectionPath < 0)
            {
                if (BaseIdentifier > FlxConsts.Max_Columns || BaseIdentifier < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidCol, BaseIdentifier);
            }
            else
            {
                if (SelectionPath >= this[IsForwarder].Count) XlsMessages.ThrowException(XlsErr.ErrInvalidCol, BaseIdentifier);
            }

            if (IsForwarder >= BoundType)
            {
                NoSpellCheck = null;
                NextRowKey = -1;
                return;
            }
            
            int StIndex = SelectionPath;
            bool rpExists = true;

            // A direct position skips the column lookup and is treated as found.
            if (StIndex < 0) rpExists = this[IsForwarder].FinalizeResult(BaseIdentifier, out StIndex);

            if (rpExists)
            {
                NextRowKey = this[IsForwarder][StIndex].LookupIndex;
                NoSpellCheck = this[IsForwarder][StIndex].AtomDollar3(this, ref DBDatabase);
                return;
            }
            NoSpellCheck = null;
            NextRowKey = -1;
        }

        /// <summary>
        /// Returns a formula cell's token list, or null for cells that are absent or hold no
        /// formula. The callback lets MarkReachable fetch shared formula tokens through
        /// GetterMethod, which throws when none are found.
        /// </summary>
        internal TTokenList ReadEntry(ExcelFile DurationType, int BaseMarkTask, int IsAlive)
        {
            if (BaseMarkTask < 0 || BaseMarkTask > FlxConsts.Max_Rows) XlsMessages.ThrowException(XlsErr.ErrInvalidRow, BaseMarkTask);

            int StIndex;
            if (BaseMarkTask < BoundType && this[BaseMarkTask].FinalizeResult(IsAlive, out StIndex))
            {
                TextEngine AEFile = this[BaseMarkTask][StIndex].Abbreviated;
                if (AEFile == null) return null;

                // The lambda passes row and column straight on to GetterMethod of this same store.
                return AEFile.MarkReachable(DurationType, this, (int PreRequestHook, int CreatesType) => GetterMethod(PreRequestHook, CreatesType));
            }
            return null;
        }



        /// <summary>
        /// Value read used during formula evaluation. When TheName is positive, a cell listed in
        /// NoTitle or Complete (matched by 1-based sheet, row and column) returns OldGossip or
        /// IpNone instead of its content. Rows past the list, and columns not found, return null.
        /// Found cells go to GetLog with ContextInfo true, so formula cells return their
        /// ReflectedType.
        /// </summary>
        internal object GetUserService(int InvalidScheme, int GivenName, int AccessorRemove, int CurrentPage, ExcelFile IsFire, FlexCel.Core.TEvalState HttpWebRequest, FlexCel.Core.TEvaluationId SpaRoom7, ref ProductsModule ErrorReporting)
        {
            if (GivenName < 0 || GivenName > FlxConsts.Max_Rows) XlsMessages.ThrowException(XlsErr.ErrInvalidRow, GivenName);
            if (AccessorRemove > FlxConsts.Max_Columns || AccessorRemove < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidCol, AccessorRemove);
        
            if (HttpWebRequest.TheName > 0)
            {
                if (HttpWebRequest.NoTitle.IsRunningOnMac(InvalidScheme + 1, GivenName + 1, AccessorRemove + 1))
                    return HttpWebRequest.OldGossip;
                if (HttpWebRequest.Complete.IsRunningOnMac(InvalidScheme + 1, GivenName + 1, AccessorRemove + 1))
                    return HttpWebRequest.IpNone;
            }

            if (GivenName >= BoundType) return null;
            int alzLevel = CurrentPage - 1;
            // CurrentPage is a 1-based position, so 1 means entry 0. The column lookup runs only
            // when the position is 0 or less.
            if (alzLevel >= 0 || this[GivenName].FinalizeResult(AccessorRemove, out alzLevel))
                return GetLog(InvalidScheme, GivenName, IsFire, HttpWebRequest, SpaRoom7, alzLevel, true, ref ErrorReporting);

            return null;
        }

        /// <summary>
        /// Numeric form of GetUserService, with the same override and lookup rules. The result
        /// comes back as a double along with its TCellType and error. A missing row or cell reports
        /// Empty, NoFormulaError and 0.
        /// </summary>
        internal double CreateRequest(int SpaRoom9, int OrderDetails, int CurrentLayout, int IsoDateUtc, ExcelFile ValueOne, FlexCel.Core.TEvalState MaxVersion, FlexCel.Core.TEvaluationId TenantName, out TCellType IconSize, out TFlxFormulaErrorValue PeopleList)
        {
            if (OrderDetails < 0 || OrderDetails > FlxConsts.Max_Rows) XlsMessages.ThrowException(XlsErr.ErrInvalidRow, OrderDetails);
            if (CurrentLayout > FlxConsts.Max_Columns || CurrentLayout < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidCol, CurrentLayout);
        
            if (MaxVersion.TheName > 0)
            {
                if (MaxVersion.NoTitle.IsRunningOnMac(SpaRoom9 + 1, OrderDetails + 1, CurrentLayout + 1))
                    return TExcelTypes.ToggleOption(MaxVersion.OldGossip, out IconSize, out PeopleList);
                if (MaxVersion.Complete.IsRunningOnMac(SpaRoom9 + 1, OrderDetails + 1, CurrentLayout + 1))
                    return TExcelTypes.ToggleOption(MaxVersion.IpNone, out IconSize, out PeopleList);
            }

            if (OrderDetails >= BoundType)
            {
                IconSize = TCellType.Empty;
                PeopleList = NoFormulaError;
                return 0;
            }

            int alzLevel = IsoDateUtc - 1;
            if (alzLevel >= 0 || this[OrderDetails].FinalizeResult(CurrentLayout, out alzLevel))
                return ModifyWith(SpaRoom9, OrderDetails, ValueOne, MaxVersion, TenantName, alzLevel, out IconSize, out PeopleList);

            IconSize = TCellType.Empty;
            PeopleList = NoFormulaError;
            return 0;
        }

        /// <summary>
        /// Same checks as GetUserService, but found cells go to DeleteToken, which returns the
        /// stored value without running the formula.
        /// </summary>
        internal Object CreateManifest(int ResetPalette, int StatusId, int TestUtterances, int HashBitLength, ExcelFile ClientUsername, FlexCel.Core.TEvalState UnderlyingName, FlexCel.Core.TEvaluationId SelectedItem, ref ProductsModule WithException)
        {
            if (StatusId < 0 || StatusId > FlxConsts.Max_Rows) XlsMessages.ThrowException(XlsErr.ErrInvalidRow, StatusId);
            if (TestUtterances > FlxConsts.Max_Columns || TestUtterances < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidCol, TestUtterances);

            if (UnderlyingName.TheName > 0)
            {
                if (UnderlyingName.NoTitle.IsRunningOnMac(ResetPalette + 1, StatusId + 1, TestUtterances + 1))
                    return UnderlyingName.OldGossip;
                if (UnderlyingName.Complete.IsRunningOnMac(ResetPalette + 1, StatusId + 1, TestUtterances + 1))
                    return UnderlyingName.IpNone;
            }

            if (StatusId >= BoundType) return null;
            int alzLevel = HashBitLength - 1;
            if (alzLevel >= 0 || this[StatusId].FinalizeResult(TestUtterances, out alzLevel))
                return DeleteToken(ResetPalette, StatusId, ClientUsername, UnderlyingName, SelectedItem, alzLevel, true, ref WithException);

            return null;
        }

        /// <summary>
        /// Returns the value of entry Business in row AccessorFirst. Overrides are checked again
        /// using the entry's real column, since callers may have passed a position instead of a
        /// column. For a formula cell, the workbook receives the cell address when ReplyNotFound is
        /// true, TheLastRoute gets the state's settings, and WriteEntity runs the formula.
        /// ContextInfo then chooses between ReflectedType and ToDecimal. Non-formula cells return
        /// AtomDollar3.
        /// </summary>
        private Object GetLog(int AllDayLower, int AccessorFirst, ExcelFile ThreadStack, FlexCel.Core.TEvalState SpaRoom12, FlexCel.Core.TEvaluationId ElementCount, int Business, bool ContextInfo, ref ProductsModule PublicAccess)
        {
            NancyContext Mh = this[AccessorFirst][Business];

            if (SpaRoom12.TheName > 0)
            {
                if (SpaRoom12.NoTitle.IsRunningOnMac(AllDayLower + 1, AccessorFirst + 1, Mh.SecondaryColor + 1))
                    return SpaRoom12.OldGossip;
                if (SpaRoom12.Complete.IsRunningOnMac(AllDayLower + 1, AccessorFirst + 1, Mh.SecondaryColor + 1))
                    return SpaRoom12.IpNone;
            }

            TextEngine AEFile = Mh.Abbreviated;
            if (AEFile != null)
            {
                if (ThreadStack != null && ThreadStack.ReplyNotFound()) ThreadStack.ReadTextUntil(checked(new TCellAddress(ThreadStack.GetSheetName(AllDayLower + 1), AccessorFirst + 1, Mh.SecondaryColor + 1, false, false)));
                AEFile.TheLastRoute(SpaRoom12.TheName, SpaRoom12.CachedElements, SpaRoom12.ModFlags);
                FlexCel.Core.TEvalState Peg = SpaRoom12;
                // A state with Limit set is cloned with GetMethodImpl, and only the clone has
                // Limit cleared, so the caller's state keeps its flag for the check below.
                if (Peg.Limit)
                {
                    Peg = SpaRoom12.GetMethodImpl();
                    Peg.Limit = false; //do not save this cache.
                }
                AEFile.WriteEntity(this, ThreadStack, AllDayLower + 1, Peg, ElementCount, Poly2Idx.BottomFrames);
                // Under a Limit state, a formula with Producers or Schedules set returns null
                // instead of a value.
                if (AEFile.Producers || AEFile.Schedules)
                {
                    if (SpaRoom12.Limit)
                        return null;
                }
                if (ContextInfo) return AEFile.ReflectedType;
                return AEFile.ToDecimal(this, ref PublicAccess);
            }

            return Mh.AtomDollar3(this, ref PublicAccess);
        }
     
        /// <summary>
        /// Double-returning form of GetLog. After any formula work the value is read with GetCode,
        /// so a formula's number comes from the entry after WriteEntity has run. In the Limit case
        /// it returns 0, Empty and NoFormulaError.
        /// </summary>
        private double ModifyWith(int RecursionLimit, int ViewType, ExcelFile ContentVisible, FlexCel.Core.TEvalState NullableInt, FlexCel.Core.TEvaluationId IsInUpdate, int StatusLine, out TCellType CurrentTool, out TFlxFormulaErrorValue AddNewLines)
        {
            NancyContext Kh = this[ViewType][StatusLine];

            if (NullableInt.TheName > 0)
            {
                if (NullableInt.NoTitle.IsRunningOnMac(RecursionLimit + 1, ViewType + 1, Kh.SecondaryColor + 1))
                    return TExcelTypes.ToggleOption(NullableInt.OldGossip, out CurrentTool, out AddNewLines);
                if (NullableInt.Complete.IsRunningOnMac(RecursionLimit + 1, ViewType + 1, Kh.SecondaryColor + 1))
                    return TExcelTypes.ToggleOption(NullableInt.IpNone, out CurrentTool, out AddNewLines);
            }

            TextEngine AEFile = Kh.Abbreviated;
            if (AEFile != null)
            {
                if (ContentVisible != null && ContentVisible.ReplyNotFound()) ContentVisible.ReadTextUntil(checked(new TCellAddress(ContentVisible.GetSheetName(RecursionLimit + 1), ViewType + 1, Kh.SecondaryColor + 1, false, false)));
                AEFile.TheLastRoute(NullableInt.TheName, NullableInt.CachedElements, NullableInt.ModFlags);
                FlexCel.Core.TEvalState Peg = NullableInt;
                if (Peg.Limit)
                {
                    Peg = NullableInt.GetMethodImpl();
                    Peg.Limit = false; //do not save this cache.
                }
                AEFile.WriteEntity(this, ContentVisible, RecursionLimit + 1, Peg, IsInUpdate, Poly2Idx.BottomFrames);
                if (AEFile.Producers || AEFile.Schedules)
                {
                    if (NullableInt.Limit)
                    {
                        AddNewLines = NoFormulaError;
                        CurrentTool = TCellType.Empty;
                        return 0;
                    }
                }
            }
            return Kh.GetCode(out CurrentTool, out AddNewLines);

        }

     

        /// <summary>
        /// Returns the stored value without running the formula. For formula cells, the only extra
        /// step is the ReadTextUntil notification.
        /// </summary>
        private Object DeleteToken(int SourcePath, int CairoColor, ExcelFile OAuthVersion, FlexCel.Core.TEvalState PropertyNotSet, FlexCel.Core.TEvaluationId DateType, int CuisinesIndian, bool AllEndpoints, ref ProductsModule ServicePoint)
        {
            NancyContext Ph = this[CairoColor][CuisinesIndian];

            if (PropertyNotSet.TheName > 0)
            {
                if (PropertyNotSet.NoTitle.IsRunningOnMac(SourcePath + 1, CairoColor + 1, Ph.SecondaryColor + 1))
                    return PropertyNotSet.OldGossip;
                if (PropertyNotSet.Complete.IsRunningOnMac(SourcePath + 1, CairoColor + 1, Ph.SecondaryColor + 1))
                    return PropertyNotSet.IpNone;
            }

            if (Ph.Abbreviated != null && OAuthVersion != null && OAuthVersion.ReplyNotFound())
                OAuthVersion.ReadTextUntil(checked(new TCellAddress(OAuthVersion.GetSheetName(SourcePath + 1), CairoColor + 1, Ph.SecondaryColor + 1, false, false)));

            return Ph.AtomDollar3(this, ref ServicePoint);
        }



        /// <summary>
        /// Runs free-standing formula text on sheet ModelResult as if it sat at 1-based row
        /// NoElement and column WelcomeAboard. It uses a fresh evaluation state and the workbook's
        /// OptionsDates1904 setting. Nothing is stored in the sheet, and null or empty text returns
        /// null.
        /// </summary>
        internal Object ListAll(ExcelFile OneTimeMode, int ModelResult, int NoElement, int WelcomeAboard, string BaseClassValue, bool HasParams)
        {
            if (String.IsNullOrEmpty(BaseClassValue)) return null;
            ScenarioBase Parser = new ScenarioBase(OneTimeMode, ModelResult, false, BaseClassValue, true, HasParams);
            Parser.GetContentNode();
            FlexCel.Core.ChangePassword B = Parser.CutToSecond();
            TextEngine val = checked(new TextEngine(NoElement - 1, WelcomeAboard - 1, null, B, null, null, 0, OneTimeMode.OptionsDates1904, 0, false));
            val.AddExpression();
            val.UnRead();
            val.WriteEntity(this, OneTimeMode, ModelResult, new FlexCel.Core.TEvalState(), new FlexCel.Core.TEvaluationId(), Poly2Idx.BottomFrames);
            return val.ReflectedType;
        }

        /// <summary>
        /// Parses formula text and renders it back as text relative to 1-based row MinusOne and
        /// column HasChildNodes, with DrawChart as the sheet. When Sensors is given, the reference
        /// style comes from it.
        /// </summary>
        internal String WpfDoEvents(ExcelFile Sensors, int DrawChart, int MinusOne, int HasChildNodes, int ServiceCfg, int PreProperty, string AbsolutePath)
        {
            if (AbsolutePath == null || AbsolutePath.Length == 0) return null;
            ScenarioBase Parser = new ScenarioBase(Sensors, DrawChart, false, AbsolutePath, true, true);
            Parser.GetContentNode();
            FlexCel.Core.ChangePassword B = Parser.CutToSecond();
            ProductsModule proto = ProductsModule.DefaultCodecs;
            if (Sensors != null)
            {
                proto.Lightness = Sensors.FormulaReferenceStyle;
            }
            return checked(ToolBoxWidget.Ordering(B, MinusOne - 1, HasChildNodes - 1, this, proto));
        }


        /// <summary>
        /// Evaluates formula text to address ranges. A result that TestSetCreator understands
        /// becomes a one-element array. A ParserService result gives one range per element, with
        /// null for an element that is not a reference. Anything else returns null.
        /// </summary>
        internal TCellAddressRange[] MergeEnd(ExcelFile LastCheckpoint, int LinkMetaData, int AuthorizeLabel, int ProductName, int ShowRoot, int TabCount, string MaximumSize, bool Version2)
        {
            if (MaximumSize == null || MaximumSize.Length == 0) return null;
            ScenarioBase Parser = new ScenarioBase(LastCheckpoint, LinkMetaData, false, MaximumSize, true, Version2);
            Parser.GetContentNode();
            FlexCel.Core.ChangePassword IT = Parser.CutToSecond();
            // The evaluation context is sheet LinkMetaData at 0-based row AuthorizeLabel-1 and
            // column ProductName-1.
            DoubleOps flag2 = checked(new DoubleOps(LastCheckpoint, LinkMetaData, AuthorizeLabel - 1, ProductName - 1, 1, 1, ShowRoot, TabCount, false));
            Object D = IT.NotPseudoClass(flag2, new FlexCel.Core.TEvalState(), new FlexCel.Core.TEvaluationId());
            TCellAddressRange result = TestSetCreator(LastCheckpoint, D);
            if (result != null) return new TCellAddressRange[] { result };
            ParserService RP = D as ParserService;
            if (RP != null)
            {
                TCellAddressRange[] ppac = new TCellAddressRange[RP.OldNode];
                for (int i = 0; i < RP.OldNode; i++)
                    ppac[i] = TestSetCreator(LastCheckpoint, RP[i]);
                return ppac;
            }
            return null;
        }

        /// <summary>
        /// Turns an evaluation result into a range. A single TCellRef becomes a one-cell range. An
        /// array uses its first element as the start and its second, when present, as the end.
        /// Empty arrays and other types return null.
        /// </summary>
        static private TCellAddressRange TestSetCreator(ExcelFile OsVersion, [Alias("TFormulaValue")]
            object InternalHttpIp)
        {
            
            var FlagSetFormUsed = InternalHttpIp as FlexCel.Core.TCellRef;
            if (FlagSetFormUsed != null)
                return new TCellAddressRange(MakeTypedRef(OsVersion, FlagSetFormUsed), MakeTypedRef(OsVersion, FlagSetFormUsed));
            var LoginURL = InternalHttpIp as FlexCel.Core.TCellRef[];
            if (LoginURL != null && LoginURL.Length != 0)
            {
                var ARPCom = LoginURL[0];
                var ARPSoft = (LoginURL.Length > 1)? LoginURL[1] : ARPCom;
                return new TCellAddressRange(MakeTypedRef(OsVersion, ARPCom), MakeTypedRef(OsVersion, ARPSoft));
            }
            return null;
        }
        /// <summary>
        /// Current is the sheet index given to GetSheetName, Connection is the row and Forwarders
        /// is the column; both flags are false.
        /// </summary>
        static private TCellAddress MakeTypedRef(ExcelFile AppConfig, FlexCel.Core.TCellRef DBProvider)
        {
            return new TCellAddress(AppConfig.GetSheetName(DBProvider.Current), DBProvider.Connection, DBProvider.Forwarders, false, false);
        }

        /// <summary>
        /// Clears cells inside DbAccessor. Entries with LoadPalette set are removed, and entries
        /// with TrueBool set get their format reset to the default from IsInStepRanges. Rows past
        /// the list are skipped. Entries are walked from the last one back, so a removal by
        /// Nominate never shifts an entry still to be visited.
        /// </summary>
        internal void OptimizePng(TXlsCellRange DbAccessor)
        {
            int rEnd = checked(DbAccessor.Bottom + 1);
            if (rEnd > BoundType) rEnd = BoundType;
            for (int r = rEnd - 1; r >= DbAccessor.Top; r--)
            {
                for (int c = this[r].Count - 1; c >= 0; c--)
                {
                    int t = this[r][c].SecondaryColor;
                    if (DbAccessor.HasCol(t))
                    {
                        FamilyDetails StreamData = this[r];
                        NancyContext Cell = StreamData[c];
                        if (Cell.LoadPalette)
                            StreamData.Nominate(c);
                        else if (Cell.TrueBool)
                        {
                            StreamData.EndOfLine5(c, IsInStepRanges(r, t));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Default format for a cell: the column's format when Propery sets one, then the row's
        /// format when its record reports GetStartOfRun, otherwise 0. FmSt starts at -1, so a value
        /// still at -1 means the column supplied none.
        /// </summary>
        protected virtual int IsInStepRanges(int ViewModelPath, int NewEndTime)
        {
            int FmSt = -1;

            Propery.SetFlags(NewEndTime, ref FmSt);
            if (FmSt != -1)
                return FmSt;
            else if (StaticProperty(ViewModelPath) && TestExclude(ViewModelPath).NextInLML.GetStartOfRun())
                return TestExclude(ViewModelPath).NextInLML.LogOnToolTip;
            return 0;
        }

        /// <summary>
        /// Removes the cell if it exists. Rows past the list and columns without an entry are
        /// ignored.
        /// </summary>
        private void LogErrorEvent(int IsBuffering, int Processes)
        {
            int StIndex = -1;
            if (IsBuffering < BoundType && this[IsBuffering].FinalizeResult(Processes, out StIndex))
                this[IsBuffering].Nominate(StIndex);
        }

        /// <summary>
        /// Returns the entry, or the shared NancyContext.AuthReq when there is none, so callers can
        /// read its flags without testing for null.
        /// </summary>
        private NancyContext OnPromptAsync(int ZoomToWindow, int NotNullTwo)
        {
            int StIndex = -1;
            if (ZoomToWindow < BoundType && this[ZoomToWindow].FinalizeResult(NotNullTwo, out StIndex))
                return this[ZoomToWindow][StIndex];
            return NancyContext.AuthReq;
        }

        /// <summary>
        /// Copies only the format from a cell in InsertBanner to a cell here. The else binds to the
        /// inner if: when the source has OptionFlags set or format 0, a destination that also has
        /// OptionFlags set is removed and the method ends; otherwise the copied format becomes 0.
        /// When the stores differ, ExistsById maps the format into this store's table. A
        /// destination with OptionFlags set gets a new entry from MissingColon. Otherwise its
        /// format changes only when it differs.
        /// </summary>
        internal void CopyUpTo(int FormatProvider, int Recipients, MasterWithList InsertBanner, int NullableDouble, int ThisVariable, int ByExpressions, int TypeIsArray, NewImageDialog RecurringId, NewImageDialog LogOnProvider)
        {
            var ati = InsertBanner.OnPromptAsync(NullableDouble, ThisVariable);
            var bti = OnPromptAsync(ByExpressions, TypeIsArray);

            int _sstIndex = ati.LookupIndex;
            if (ati.OptionFlags || ati.LookupIndex == 0)
                if (bti.OptionFlags) { LogErrorEvent(ByExpressions, TypeIsArray); return; }  //everything is default .. continue as such.
                else _sstIndex = 0;

            if (InsertBanner.AlphaUpper != AlphaUpper) ExistsById(InsertBanner.AlphaUpper, AlphaUpper, ati.LookupIndex, ref _sstIndex);

            if (bti.OptionFlags)
            {
                bti = NancyContext.MissingColon(TypeIsArray, _sstIndex);
                AddAttribute(ByExpressions);
                PrimitiveTypes(bti, ByExpressions, null);
                return;
            }

            if (bti.LookupIndex != _sstIndex) //dest has fmt
            {
                int _dsti;
                // The destination was just found by OnPromptAsync, so failing to find it again
                // here is treated as an internal error.
                if (!this[ByExpressions].FinalizeResult(TypeIsArray, out _dsti)) FlxMessages.ThrowException(FlxErr.ErrInternal);
                this[ByExpressions].EndOfLine5(_dsti, _sstIndex);
            }

        }

        /// <summary>
        /// Copies one cell according to LineTotal. Formats mode copies only the format, through
        /// CopyUpTo. Modes other than All and AllIncludingDontMoveAndSizeObjects copy only source
        /// cells with GlobalLock set. The destination is removed first and then rebuilt from the
        /// source, with the format mapped into this store. CreatePlugin receives the row and column
        /// distances: a copy from (2, 3) to (5, 4) passes 3 and 1.
        /// </summary>
        internal void ComputeHmac256(int SpaSwedish, int NewEndDate, MasterWithList FavoriteSiteId, int UrlData, int MainBundlePath, int IssueMarker, int RetrieveRowKey,TRangeCopyMode LineTotal, NewImageDialog Authenticator, NewImageDialog RotateCCW)
        {
            if (LineTotal == TRangeCopyMode.None) return;
            if (LineTotal == TRangeCopyMode.Formats)
            {
                CopyUpTo(SpaSwedish, NewEndDate,  FavoriteSiteId, UrlData, MainBundlePath, IssueMarker, RetrieveRowKey, Authenticator, RotateCCW);
                return;
            }

            var ati = FavoriteSiteId.OnPromptAsync(UrlData, MainBundlePath);

            switch (LineTotal)
            {
                case TRangeCopyMode.All:
                case TRangeCopyMode.AllIncludingDontMoveAndSizeObjects:
                    break;

                default:
                    if (!ati.GlobalLock) return;
                    break;
            }

            if (ati.OptionFlags)
            {
                LogErrorEvent(IssueMarker, RetrieveRowKey);
                return;
            }

            var ss = new MvxImageCache(SpaSwedish, SpaSwedish, NewEndDate, FavoriteSiteId.AlphaUpper, AlphaUpper, Authenticator, RotateCCW, false); //we don't know the dest row and col yet. Anyway we don't need it.

            NancyContext NewRuleFormat;
            int _sstIndex = ati.LookupIndex;

            if (FavoriteSiteId.AlphaUpper != AlphaUpper) ExistsById(FavoriteSiteId.AlphaUpper, AlphaUpper, ati.LookupIndex, ref _sstIndex);
            // The destination entry is removed before the new one is built, so a source that
            // produces nothing leaves the destination empty.
            LogErrorEvent(IssueMarker, RetrieveRowKey);


            // A source with ReadingMode is evaluated in the source store, and the value is
            // converted for this store with CookieState.ShouldNotEqual. Other cells are cloned
            // through ForLoop.
            LabelSym32 valuep = ati.ReadingMode;
            if (valuep != null)
            {
                NewRuleFormat = new NancyContext(RetrieveRowKey, _sstIndex, CookieState.ShouldNotEqual(AlphaUpper.Addresses, AlphaUpper.InitString, valuep.ToDecimal(FavoriteSiteId, ref ProductsModule.DefaultCodecs)));
            }
            else
                NewRuleFormat = ati.ForLoop(ss, RetrieveRowKey, _sstIndex);

            // A clone with format 0 and LoadPalette set is not stored, and the destination stays
            // empty.
            if (NewRuleFormat.LookupIndex == 0 && NewRuleFormat.LoadPalette)
            {
                LogErrorEvent(IssueMarker, RetrieveRowKey);
                return;
            }
            checked { NewRuleFormat.CreatePlugin(new TXlsCellRange(0, 0, -1, -1), IssueMarker, IssueMarker - UrlData, RetrieveRowKey - MainBundlePath, ss); }
            AddAttribute(IssueMarker);
            PrimitiveTypes(NewRuleFormat, IssueMarker, null);
        }


        /// <summary>
        /// Remaps a 16-bit little-endian font index at offset MaxDistance from Booking into
        /// InstructFile. A null source leaves the target bytes untouched. So does the same store
        /// when FO.Nodes is set. FO.Setters is reused when it is positive and Nodes is clear;
        /// otherwise the font is copied into CallCount's table with AddFont and that index is
        /// written.
        /// </summary>
        static internal void FindCandidates(int MaxDistance, IsNotPartial Questions, IsNotPartial CallCount, byte[] Booking, byte[] InstructFile)
        {
            if (Questions == null) return;
            int OldFmt = FlexCel.Core.LittleEndian.GetUInt16(Booking, MaxDistance);
            CommandBuilder FO = Questions.ExplicitThis.DualIdentifier(OldFmt);

            if (Questions == CallCount && FO.Nodes) return;

            int NewFmt;
            if (!FO.Nodes && FO.Setters > 0)
                NewFmt = FO.Setters;
            else
            {
                TFlxFont oldFont = Questions.ExplicitThis.GetFont(OldFmt);
                NewFmt = CallCount.ExplicitThis.AddFont(oldFont);
            }

            FlexCel.Core.LittleEndian.SetUInt16(InstructFile, MaxDistance, NewFmt);
        }

        /// <summary>
        /// Maps format index Spaces of store AverageColor to an index in StreetName and writes the
        /// result to Flushes. The format is read and adjusted for the destination workbook. Its
        /// parent style is copied first when the destination's style table lacks it. If AddContent
        /// succeeds, the index it gives is used; otherwise the format is appended and Flushes
        /// becomes the last index. Null or identical stores leave Flushes as passed.
        /// </summary>
        static internal void ExistsById(IsNotPartial AverageColor, IsNotPartial StreetName, int Spaces, ref int Flushes)
        {
            if (AverageColor == null) return;
            if (AverageColor == StreetName) return;

            TFlxFormat fmt = AverageColor.HasConstraints[Spaces].ReadStartArray(AverageColor.Scheduler, AverageColor.ExplicitThis, AverageColor.Initializers, AverageColor.ArrayProperty, AverageColor.ResponseFlag);
            fmt.ShowEmails(AverageColor.InitString, StreetName.InitString);

            if (fmt.ParentStyle != null && StreetName.Scheduler.FileCopy(fmt.ParentStyle) < 0)
            {
                TFlxFormat prt = AverageColor.Accessors(AverageColor.Scheduler.FileCopy(fmt.ParentStyle));
                prt.ShowEmails(AverageColor.InitString, StreetName.InitString);
                StreetName.Scheduler.ParseNew(fmt.ParentStyle, StreetName.GetTPForType(prt, fmt.ParentStyle));
            }

            EnumSpec InsertPoints = new EnumSpec(fmt, false, StreetName, false);

            if (StreetName.HasConstraints.AddContent(InsertPoints, out Flushes)) return;

            StreetName.HasConstraints.TestMapByte(InsertPoints);
            Flushes = checked(StreetName.HasConstraints.Changing - 1);

        }

        /// <summary>
        /// Returns the format index of a cell, or -1 when the row is past the list or no entry is
        /// found. A SkipFrames of 0 or more is a position in the row, as in GetByLocalName.
        /// </summary>
        internal int VisitScalar(int AuthorSummary, int ReadMode, int SkipFrames)
        {
            if (AuthorSummary < 0 || AuthorSummary > FlxConsts.Max_Rows) XlsMessages.ThrowException(XlsErr.ErrInvalidRow, AuthorSummary);

            if (SkipFrames < 0)
            {
                if (ReadMode > FlxConsts.Max_Columns || ReadMode < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidCol, ReadMode);
            }
            else
            {
                if (SkipFrames >= this[AuthorSummary].Count) XlsMessages.ThrowException(XlsErr.ErrInvalidCol, ReadMode);
            }

            if (AuthorSummary >= BoundType) return -1;

            int StIndex = SkipFrames;
            bool rpExists = true;

            if (StIndex < 0) rpExists = this[AuthorSummary].FinalizeResult(ReadMode, out StIndex);

            if (rpExists)
                return this[AuthorSummary][StIndex].LookupIndex;
            return -1;
        }

        /// <summary>
        /// Sets a cell's format. An existing entry is updated, with a negative FormId stored as 0.
        /// A cell with no entry is created through ForAll only for FormId 0 or more, and ForAll
        /// adds nothing when that format equals the default, because an empty value then builds to
        /// null.
        /// </summary>
        internal void EndToEndTest(int LanguageVendor, int DesiredXPos, int FormId)
        {
            if (LanguageVendor < 0 || LanguageVendor > FlxConsts.Max_Rows) XlsMessages.ThrowException(XlsErr.ErrInvalidRow, LanguageVendor);
            if (DesiredXPos > FlxConsts.Max_Columns || DesiredXPos < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidCol, DesiredXPos);


            if (LanguageVendor < BoundType && StaticProperty(LanguageVendor))
            {
                int StIndex;

                if (this[LanguageVendor].FinalizeResult(DesiredXPos, out StIndex))
                {
                    if (FormId < 0) FormId = 0;
                    this[LanguageVendor].EndOfLine5(StIndex, FormId);
                    return;
                }
            }

            //If fmt < 0, cell does not exists, so there is no need to set the format.
            if (FormId >= 0) //if cell does not exist, there is no need to set the fmt. We don't want to add a new cell either.
                ForAll(LanguageVendor, DesiredXPos, null, FormId, null);
        }

        /// <summary>
        /// Shared formula lookup: returns the tokens held in IsConfirmed of the formula at this row
        /// and column. Unlike most bounds checks here, the row must lie inside the list. A formula
        /// without IsConfirmed raises ErrBadFormula, and any other cell raises ErrShrFmlaNotFound.
        /// </summary>
        public FlexCel.Core.ChangePassword GetterMethod(int Venues, int CanceledText)
        {
            if (Venues < 0 || Venues >= BoundType) XlsMessages.ThrowException(XlsErr.ErrInvalidRow, Venues);
            if (CanceledText > FlxConsts.Max_Columns || CanceledText < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidCol, CanceledText);

            int StIndex;
            if (this[Venues].FinalizeResult(CanceledText, out StIndex))
            {
                TextEngine AEFile = this[Venues][StIndex].Abbreviated;
                if (AEFile != null)
                {
                    if (AEFile.IsConfirmed == null) XlsMessages.ThrowException(XlsErr.ErrBadFormula, Venues, CanceledText, 1);
                    return AEFile.IsConfirmed.AdoAdapter;
                }
            }
            XlsMessages.ThrowException(XlsErr.ErrShrFmlaNotFound);
            return null; //Never reached, just to make the compiler happy.
        }

        /// <summary>
        /// Non-throwing form of GetterMethod. Out-of-range indexes, absent cells and formulas
        /// without IsConfirmed all return false with a null result.
        /// </summary>
        public bool MethodTests(int Nonces, int AssistantLogo, out RequestStream IsGranted)
        {
            IsGranted = null;

            if (Nonces < 0 || Nonces >= BoundType) return false;
            if (AssistantLogo > FlxConsts.Max_Columns || AssistantLogo < 0) return false;

            int StIndex;
            if (this[Nonces].FinalizeResult(AssistantLogo, out StIndex))
            {
                TextEngine AEFile = this[Nonces][StIndex].Abbreviated;
                if (AEFile != null)
                {
                    if (AEFile.IsConfirmed == null) return false;
                    IsGranted = AEFile.IsConfirmed;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same contract as GetterMethod, but for the RequestedBy part that ReadAux sets on a
        /// table's top-left cell.
        /// </summary>
        public OuterDest WriteBlock(int OriginalObject, int IsStartTag)
        {
            if (OriginalObject < 0 || OriginalObject >= BoundType) XlsMessages.ThrowException(XlsErr.ErrInvalidRow, OriginalObject);
            if (IsStartTag > FlxConsts.Max_Columns || IsStartTag < 0) XlsMessages.ThrowException(XlsErr.ErrInvalidCol, IsStartTag);

            int StIndex;
            if (this[OriginalObject].FinalizeResult(IsStartTag, out StIndex))
            {
                TextEngine AEFile = this[OriginalObject][StIndex].Abbreviated;
                if (AEFile != null)
                {
                    if (AEFile.RequestedBy == null) XlsMessages.ThrowException(XlsErr.ErrBadFormula, OriginalObject, IsStartTag, 1);
                    return AEFile.RequestedBy;
                }
            }
            XlsMessages.ThrowException(XlsErr.ErrShrFmlaNotFound);
            return null; //Never reached, just to make the compiler happy.
        }

        /// <summary>
        /// Non-throwing form of WriteBlock, with the same false-and-null results as MethodTests.
        /// </summary>
        public bool AsyncStepOver(int Param1, int FacebookName, out OuterDest MethodHandle)
        {
            MethodHandle = null;

            if (Param1 < 0 || Param1 >= BoundType) return false;
            if (FacebookName > FlxConsts.Max_Columns || FacebookName < 0) return false;

            int StIndex;
            if (this[Param1].FinalizeResult(FacebookName, out StIndex))
            {
                TextEngine AEFile = this[Param1][StIndex].Abbreviated;
                if (AEFile != null)
                {
                    if (AEFile.RequestedBy == null) return false;
                    MethodHandle = AEFile.RequestedBy;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Forwards the range operation to Poly2Idx. A range covering every row from 0 to Max_Rows
        /// also goes to Propery.
        /// </summary>
        internal override void StringPlusNull(TXlsCellRange IsInNativeCode, int MouseSelection, int WindowSettings, MvxImageCache BaseURI)
        {
            Poly2Idx.TestNormal(IsInNativeCode, MouseSelection, WindowSettings, BaseURI);

            if (IsInNativeCode.Top <= 0 && IsInNativeCode.Bottom >= FlxConsts.Max_Rows) //the backdrop is in absolute position in the canvas, so we do not need to limit the cols.
                Propery.RunAnimateShow(IsInNativeCode, WindowSettings, BaseURI);
        }



        /// <summary>
        /// VersionMajor and IsRetryable are handled independently. A nonzero VersionMajor goes only
        /// to Poly2Idx.AddScope; a nonzero IsRetryable runs the base call and then
        /// Poly2Idx.ResizeItem. Whole-column ranges also reach Propery.ExecuteFind.
        /// </summary>
        internal override void CreateSibling(TXlsCellRange ClrType, int VersionMajor, int IsRetryable, MvxImageCache RecoveryResult)
        {
            if (VersionMajor != 0)
                Poly2Idx.AddScope(ClrType, VersionMajor, RecoveryResult);
            
            if (IsRetryable != 0)
            {
                base.CreateSibling(ClrType, VersionMajor, IsRetryable, RecoveryResult);
                Poly2Idx.ResizeItem(ClrType, IsRetryable, RecoveryResult);
            }

            if (ClrType.Top <= 0 && ClrType.Bottom >= FlxConsts.Max_Rows) //the backdrop is in absolute position in the canvas, so we do not need to limit the cols.
                Propery.ExecuteFind(ClrType, IsRetryable, RecoveryResult);
        }

        /// <summary>
        /// After the base call, copies that cover every row, with a positive MsGraphToken and a
        /// mode other than None, also go to Propery. When ProfileValues is at or left of the
        /// range's Left, the range handed on moves right by ColCount times MsGraphToken: Left 2,
        /// three columns and count 2 give 8. Rows from Weights on then get records added by
        /// GetStaticType.
        /// </summary>
        internal override void DeleteText(TXlsCellRange ItemType, TFlxInsertMode DoNewLine, int Weights, int ProfileValues, int DateOfBirth, int MsGraphToken, TRangeCopyMode ActiveText, MvxImageCache ChildRules)
        {
            base.DeleteText(ItemType, DoNewLine, Weights, ProfileValues, DateOfBirth, MsGraphToken, ActiveText, ChildRules);

            if (ItemType.Top <= 0 && ItemType.Bottom >= FlxConsts.Max_Rows && MsGraphToken > 0 && ActiveText != TRangeCopyMode.None) //the backdrop is in absolute position in the canvas, so we do not need to limit the cols.
            {
                TXlsCellRange srcRange = ItemType;

                if (ProfileValues <= srcRange.Left && srcRange.Top <= 0 && srcRange.Bottom >= FlxConsts.Max_Rows) //the backdrop is in absolute position in the canvas, so we only need to offset the dest ranges.
                    srcRange = srcRange.Offset(srcRange.Top, checked(srcRange.Left + srcRange.ColCount * MsGraphToken));

                Propery.GetDeviceType(srcRange, ProfileValues, MsGraphToken, ChildRules);
            }

            GetStaticType(Weights);
        }
        
        /// <summary>
        /// When CodeColumn is positive, rows from FillSelection.Top onward that hold cells without
        /// a record get one.
        /// </summary>
        internal override void TestBinary(TXlsCellRange FillSelection, int CodeColumn, int AllPlans, MvxImageCache MissingElement)
        {
            base.TestBinary(FillSelection, CodeColumn, AllPlans, MissingElement);

            if (CodeColumn > 0)
                GetStaticType(FillSelection.Top);
        }

        /// <summary>
        /// Rows from BytesSent on that hold cells but have no record get one after the base call.
        /// </summary>
        internal override void NoTasksPrompt(TXlsCellRange FriendlyDate, int BytesSent, int ScriptPack, MvxImageCache ModulesFolder, bool CommitID)
        {
            base.NoTasksPrompt(FriendlyDate, BytesSent, ScriptPack, ModulesFolder, CommitID);
            GetStaticType(BytesSent);
        }

        internal void GetAllUsers(MvxImageCache IsElevated)
        {
            Poly2Idx.TestQueryIn(IsElevated);
        }

        internal void DecompileAsync(string LayoutProperty, string AnimalProperty)
        {
            Poly2Idx.DeleteDefault(LayoutProperty, AnimalProperty);
        }

        internal void StepRange(GcStats FSyncTrue)
        {
            Poly2Idx.EndClearPages(FSyncTrue);
        }

        /// <summary>
        /// Builds an array formula over a span. Every cell of the span first gets a formula
        /// pointing at the top-left cell (JsonLists). The text is then parsed relative to the
        /// top-left cell and stored as a RequestStream, holding the span's rectangle, on the
        /// top-left cell's TextEngine.
        /// </summary>
        private void InsertUser(int DateTimeLocal, int BreakBefore, TFormula ContentToShow, int OptionValues)
        {
            GetDataForSpan(DateTimeLocal, BreakBefore, ContentToShow.Span, OptionValues);

            // The top-left cell was written by GetDataForSpan just before this line.
            TextEngine AEFile = OnPromptAsync(DateTimeLocal, BreakBefore).Abbreviated;

            ScenarioBase Parser = new ScenarioBase(AlphaUpper.InitString, AlphaUpper.InitString.ActiveSheet, true, ContentToShow.Text, true);
            Parser.IsUnsigned(DateTimeLocal, BreakBefore);
            Parser.GetContentNode();
            AEFile.IsConfirmed = new RequestStream(545, new TXlsCellRange(DateTimeLocal, BreakBefore, checked(DateTimeLocal + ContentToShow.Span.RowSpan - 1), checked(BreakBefore + ContentToShow.Span.ColSpan - 1)), Parser.CutToSecond(), 0);
        }

        /// <summary>
        /// Same as InsertUser, but the tokens are already parsed.
        /// </summary>
        public void ResolveIndexer(int CheckpointData, int FormattedPhone, FlexCel.Core.ChangePassword Confidence, TFormulaSpan IsTryCast, int TitlebarHeight)
        {
            GetDataForSpan(CheckpointData, FormattedPhone, IsTryCast, TitlebarHeight);

            TextEngine AEFile = OnPromptAsync(CheckpointData, FormattedPhone).Abbreviated;

            AEFile.IsConfirmed = new RequestStream(545, checked(new TXlsCellRange(CheckpointData, FormattedPhone, CheckpointData + IsTryCast.RowSpan - 1, FormattedPhone + IsTryCast.ColSpan - 1)), Confidence, 0);
        }

        /// <summary>
        /// Writes a formula referencing (KeysAsRegexs, ServiceBus) into each cell of the span,
        /// bottom-right first, so the top-left cell is written last. The same AT object is passed
        /// for every cell.
        /// </summary>
        private void GetDataForSpan(int KeysAsRegexs, int ServiceBus, TFormulaSpan RealObject, int Tagline)
        {
            FlexCel.Core.ChangePassword AT = new FlexCel.Core.ChangePassword(new NotFound[] { new JsonLists(KeysAsRegexs, ServiceBus) });

            for (int r = checked(KeysAsRegexs + RealObject.RowSpan - 1); r >= KeysAsRegexs; r--)
            {
                for (int c = checked(ServiceBus + RealObject.ColSpan - 1); c >= ServiceBus; c--)
                {
                    ForAll(r, c, null, Tagline, AT);
                }
            }
        }

        /// <summary>
        /// Builds a table over HasRows. Each cell gets a formula pointing at the top-left cell, and
        /// then the top-left's TextEngine gets an OuterDest holding the range plus the flags and
        /// input cell positions from GetRunAs. An inverted range does nothing.
        /// </summary>
        internal void ReadAux(TXlsCellRange HasRows, TCellAddress CopiedFiles, TCellAddress CastTypeToken, int WMajority)
        {
            if (HasRows.Left > HasRows.Right || HasRows.Top > HasRows.Bottom) return;
            FlexCel.Core.ChangePassword IE = new FlexCel.Core.ChangePassword(new NotFound[] { new FlexCel.Core.ArgModel(HasRows.Top, HasRows.Left) });
            TFormula lLit = new TFormula(null, null, IE, null, true, new TFormulaSpan());

            // Written bottom-right to top-left, as in GetDataForSpan, with the one lLit object
            // passed to every cell.
            for (int r = HasRows.Bottom; r >= HasRows.Top; r--)
            {
                for (int c = HasRows.Right; c >= HasRows.Left; c--)
                {
                    ForAll(r, c, lLit, WMajority, null);
                }
            }

            int eTok0;
            int eTok1;
            int eTok2;
            int eTok3;
            int eTok4;

            TextEngine s = OnPromptAsync(HasRows.Top, HasRows.Left).Abbreviated;
            GetRunAs(CopiedFiles, CastTypeToken, out eTok0, out eTok1, out eTok2, out eTok3, out eTok4);
            s.RequestedBy = new OuterDest(566, eTok0, HasRows.Top, HasRows.Left, HasRows.Bottom, HasRows.Right, eTok1, eTok2, eTok3, eTok4);
        }

        /// <summary>
        /// Encodes which input addresses exist: both gives 8, only the second gives 0, only the
        /// first gives 4, and neither gives 4 plus 48 (52) with coordinates of -1. RBraceToken and
        /// ErrorPrinter take the first address when it is present, else the second, converted to
        /// 0-based. StartKey and ImageSource hold the second address only when both exist. Example:
        /// first at row 3, column 2 and second at row 5, column 4 give 8, 2, 1, 4, 3.
        /// </summary>
        static private void GetRunAs(TCellAddress ActiveElements, TCellAddress Website, out int RootPath, out int RBraceToken, out int ErrorPrinter, out int StartKey, out int ImageSource)
        {
            RootPath = 0;
                            
            if (Website != null)
            {
                if (ActiveElements != null) RootPath |= 8;
            } else RootPath |= 4;

            if (ActiveElements == null && Website == null)
            {
                RootPath |= 48;
                RBraceToken = -1;
                ErrorPrinter = -1;
            }
            else
            {
                RBraceToken = ActiveElements != null ? checked(ActiveElements.Row - 1) : checked(Website.Row - 1);
                ErrorPrinter = ActiveElements != null ? checked(ActiveElements.Col - 1) : checked(Website.Col - 1);
            }

            StartKey = (ActiveElements == null || Website == null) ? 0 : checked(Website.Row - 1);
            ImageSource = (ActiveElements == null || Website == null) ? 0 : checked(Website.Col - 1);
        }

        internal TCellAddress[] GetRegisters()
        {
            return Poly2Idx.SetPrelight();
        }

        /// <summary>
        /// Reads back a table's range and input cells from the OuterDest on cell (IndexCounters,
        /// ExpirationTime). It returns null for cells that are absent or have no OuterDest. Stored
        /// 0-based values come back 1-based. With AdjustContent set, both inputs are returned;
        /// otherwise the single stored address goes to RelativePath or IfToken depending on
        /// SomeBoolean.
        /// </summary>
        internal TXlsCellRange EndBeginClear(int IsWildcard, int IndexCounters, int ExpirationTime, out TCellAddress RelativePath, out TCellAddress IfToken)
        {
            RelativePath = IfToken = null;
            int StIndex = -1;

            if (!(IndexCounters < BoundType && this[IndexCounters].FinalizeResult(ExpirationTime, out StIndex))) return null;

            TextEngine AEFile = this[IndexCounters][StIndex].Abbreviated;
            if (AEFile == null || AEFile.RequestedBy == null) return null;

            // When IsNLogPresent is set, the first input is null.
            TCellAddress first = AEFile.RequestedBy.IsNLogPresent ? null : new TCellAddress(AEFile.RequestedBy.CommandResult + 1, AEFile.RequestedBy.SendAs + 1);

            if (AEFile.RequestedBy.AdjustContent)
            {
                RelativePath = first;
                IfToken = AEFile.RequestedBy.AsBsonDateTime ? null : new TCellAddress(AEFile.RequestedBy.Signaled + 1, AEFile.RequestedBy.PaddingPattern + 1);
            }
            else if (AEFile.RequestedBy.SomeBoolean) RelativePath = first;
            else IfToken = first;

            return new TXlsCellRange(AEFile.RequestedBy.VersionElement + 1, AEFile.RequestedBy.CartIdPrompt + 1, AEFile.RequestedBy.SharedCache + 1, AEFile.RequestedBy.MessageText + 1);
        }

        /// <summary>
        /// Value passed to each new StreamHelpers record, or 255 when SassOption is null.
        /// </summary>
        private int IsCommandFor()
        {
            return SassOption == null ? 255 : SassOption.CommandRemove.UseXmlEncoding;
        }

        /// <summary>
        /// Attaches TokenIssuer to row IfMatch but never replaces an existing record. For a row
        /// past the list, filler rows built with OnOrderPlaced(0) are appended up to IfMatch-1, and
        /// then the target row, built with CheckNaming(IfMatch), is appended with the record.
        /// </summary>
        internal void Substitute10(int IfMatch, StreamHelpers TokenIssuer)
        {
            if (IfMatch < BoundType)
            {
                if (TestExclude(IfMatch).NextInLML == null)
                    TestExclude(IfMatch).NextInLML = TokenIssuer;
            }
            else
            {
                for (int i = BoundType; i < IfMatch; i++) GetStart(OnOrderPlaced(0));

                HmacSha frow = (HmacSha)OnOrderPlaced(CheckNaming(IfMatch));
                frow.NextInLML = TokenIssuer;
                GetStart(frow);
            }
        }

        /// <summary>
        /// True only when the row exists and has a record. Negative and out-of-range indexes give
        /// false, so callers also use it as a bounds test.
        /// </summary>
        internal bool StaticProperty(int WebSiteName)
        {
            return WebSiteName >= 0 && WebSiteName < BoundType && TestExclude(WebSiteName).NextInLML != null;
        }

        /// <summary>
        /// A row that already has a record keeps it. Otherwise a default record is attached, and
        /// the list grows when needed.
        /// </summary>
        internal void AddAttribute(int TryToken)
        {
            if (StaticProperty(TryToken)) return;
            StreamHelpers cellCode = new StreamHelpers(IsCommandFor(), TestUndefined());
            Substitute10(TryToken, cellCode);
        }

        /// <summary>
        /// False when no settings exist; otherwise true when bit 0 of CanThrow is clear.
        /// </summary>
        private bool TestUndefined()
        {
            if (SassOption == null || SassOption.CommandRemove == null) return false;
            return (SassOption.CommandRemove.CanThrow & 1) == 0;
        }

        internal StreamHelpers ApplyPaging()
        {
            return new StreamHelpers(IsCommandFor(), TestUndefined());
        }
        
        internal int ForwardTo(int FormName)
        {
            return StaticProperty(FormName) ? TestExclude(FormName).NextInLML.FillEllipse() : 0;
        }

        /// <summary>
        /// The record is created first, so the call never meets a null record; the same holds in
        /// GetQualifier.
        /// </summary>
        internal void Test0x0x0(int Signum, int WriteState)
        {
            AddAttribute(Signum);
            TestExclude(Signum).NextInLML.ReadGenericArg(WriteState);
        }

        internal void GetQualifier(int MINUTE, int Cronexpression, TCollapseChildrenMode CityType, bool SkillIds)
        {
            AddAttribute(MINUTE);
            TestExclude(MINUTE).NextInLML.WrappingSearch(Cronexpression, CityType, SkillIds);
        }

        /// <summary>
        /// Returns the stored height for a row, or -1 when the row or its record is missing. It
        /// returns 0 when SkipLockedRows is set and SetNormalColor reports true.
        /// </summary>
        internal int GetObjectType(int RunningVersion, bool SkipLockedRows)
        {
            if (RunningVersion < 0 || RunningVersion >= BoundType) return -1;
            StreamHelpers Pr = TestExclude(RunningVersion).NextInLML;
            if (Pr == null) return -1;
            if (SkipLockedRows && Pr.SetNormalColor()) return 0;
            return Pr.AsBoolean;
        }

        /// <summary>
        /// Sets a fixed height. The checked cast throws for values outside 0..65535 before
        /// TryPutRecord runs.
        /// </summary>
        internal void ReadFatSection(int ArgExpr, int CommandRunner)
        {
            AddAttribute(ArgExpr);
            TestExclude(ArgExpr).NextInLML.AsBoolean = checked((ushort)CommandRunner);
            TestExclude(ArgExpr).NextInLML.TryPutRecord();
        }

        /// <summary>
        /// When LockToken is true, only rows that already have a record are touched, and they get
        /// TryGetValue. When it is false, a record is created if needed and TryPutRecord is called.
        /// </summary>
        internal void CsvHeaderTest(int HResult, bool LockToken)
        {
            if (!LockToken || StaticProperty(HResult))
            {
                AddAttribute(HResult);

                if (LockToken)
                    TestExclude(HResult).NextInLML.TryGetValue();
                else
                    TestExclude(HResult).NextInLML.TryPutRecord(); 
            }
        }

        /// <summary>
        /// Rows without a record count as true.
        /// </summary>
        internal bool DoBuildToolBar(int NewMember)
        {
            return !StaticProperty(NewMember) || TestExclude(NewMember).NextInLML.HasAnyClaim();
        }

        /// <summary>
        /// Stores into ParentTreeView.ExitFlag the largest EmitNull result over all rows with a
        /// record, or 0 when there are none.
        /// </summary>
        internal void ConvertTime(BooleanAuto ParentTreeView)
        {
            int altLev = 0;

            for (int r = BoundType - 1; r >= 0; r--)
            {
                StreamHelpers Pr = TestExclude(r).NextInLML;
                if (Pr != null)
                {
                    int wd = Pr.EmitNull();
                    if (wd > altLev)
                        altLev = wd;
                }
            }
            ParentTreeView.ExitFlag = altLev;
        }

        internal int EnsureIndexes()
        {
            return Propery.ToDateTime();
        }

        internal int Connect()
        {
            return Propery.Copy4b();
        }

        /// <summary>
        /// Writes the range header. After InitAttributes(512, 14) come the top row and the bottom
        /// row plus one as uint values clamped to 65535 and 65536. Then come the left column and
        /// the right column plus one as ushort values clamped to 255 and 256, followed by a ushort
        /// 0. Negative inputs become 0. Example: rows 0..99 and columns 0..9 write 0, 100, 0, 10; a
        /// bottom row of 70000 writes 65536.
        /// </summary>
        static internal void MakeConfig(PlainStylizer EraseSelection, ProdTypeB MethodCall, TXlsCellRange OperatorToken)
        {
            EraseSelection.InitAttributes(512, 14);
            EraseSelection.ParseLong(OnClosing(OperatorToken.Top, 65535));
            EraseSelection.ParseLong(OnClosing(checked(OperatorToken.Bottom + 1), 65536));
            EraseSelection.MakeUsingScope(NotEncoded(OperatorToken.Left, 255));
            EraseSelection.MakeUsingScope(NotEncoded(checked(OperatorToken.Right + 1), 256));
            EraseSelection.MakeUsingScope(0);
        }

        /// <summary>
        /// Clamps to 0..IsEmptyElement; the checked cast cannot fail once the value is in range.
        /// </summary>
        static private ushort NotEncoded(int Concierge, int IsEmptyElement)
        {
            if (Concierge < 0) return 0;
            if (Concierge > IsEmptyElement) return checked((ushort)IsEmptyElement);
            return checked((ushort)Concierge);
        }

        static private uint OnClosing(int IsDoubleColon, int AuthorCountry)
        {
            if (IsDoubleColon < 0) return 0;
            if (IsDoubleColon > AuthorCountry) return checked((uint)AuthorCountry);
            return checked((uint)IsDoubleColon);
        }


        /// <summary>
        /// Added to the base results in FindIdMember and NullSubstitute.
        /// </summary>
        static internal int ScheduledItems { get { return 18; } }

        /// <summary>
        /// Computes the used range into AllowNullItems and stores per-group column extents on rows.
        /// Top is the first row with a record and Bottom is the last row in the list. Left and
        /// Right come from each row's first and last entries, with Right kept one past the end
        /// until the last step. Rows are grouped by 16, and the first recorded row of each group
        /// keeps the group's smallest start column in SomeBool and its largest end-plus-one in
        /// CacheFilename, which SaveEditText reads.
        /// </summary>
        private void ParseImport(NewImageDialog SomeMethod, TXlsCellRange AllowNullItems)
        {
            AllowNullItems.Top = 0;
            int EndR = BoundType;
            while (AllowNullItems.Top < EndR && !StaticProperty(AllowNullItems.Top)) AllowNullItems.Top++;
            AllowNullItems.Bottom = checked(EndR - 1);
            AllowNullItems.Left = -1;
            AllowNullItems.Right = 0;

            int GroupLeft = -1;
            HmacSha RowS = null;
            bool fMinC_Inited = false;

            // With no recorded row, Top ends at BoundType and Bottom at BoundType-1, so the range
            // is empty unless a later step widens it.
            for (int r = AllowNullItems.Top; r < EndR; r++)
            {
                if (StaticProperty(r))
                {
                    HmacSha Row = TestExclude(r);
                    // Integer division: row 17 falls in group 1 together with rows 16..31.
                    int crGrp = r / 16;

                    // The first recorded row of a new group gets its extent fields reset and
                    // becomes the row that collects the group's columns.
                    if (crGrp != GroupLeft)
                    {
                        GroupLeft = crGrp;
                        Row.SomeBool = 0;//MinC
                        Row.CacheFilename = 0;//MaxC
                        fMinC_Inited = false;
                        RowS = Row;
                    }

                    int RCount = Row.Count;
                    if (RCount > 0)
                    {
                        int tmp = Row[0].SecondaryColor;

                        int tRight = checked(Row[checked(RCount - 1)].SecondaryColor + 1);
                        if (AllowNullItems.Left == -1 || tmp < AllowNullItems.Left)
                            AllowNullItems.Left = tmp;
                        if (tRight > AllowNullItems.Right)
                            AllowNullItems.Right = tRight;

                        
                        // fMinC_Inited lets the group's first cell set the minimum even though
                        // SomeBool was just reset to 0.
                        if (!fMinC_Inited || tmp < RowS.SomeBool)
                        {
                            fMinC_Inited = true;
                            RowS.SomeBool = checked((ushort)tmp);
                        }
                        if (tRight > RowS.CacheFilename)
                            RowS.CacheFilename = checked((ushort)tRight);
                    }
                }
            }


            NilIsNull(SomeMethod.Journal, AllowNullItems);
            DoSwitch(SomeMethod.Maximize, AllowNullItems);
            VisitDeepAlias(AllowNullItems);
            
            // A Left still at -1 means no cells were found anywhere. Right switches from
            // one-past-the-end to inclusive: cells in columns 2..5 give Right 6, stored as 5.
            if (AllowNullItems.Left == -1) AllowNullItems.Left = 0;
            if (AllowNullItems.Right > 0) AllowNullItems.Right--;
        }


        /// <summary>
        /// Widens the range with another row collection. Its first non-empty row can lower Top, its
        /// cells widen Left and Right (still one past the end), and its row count can raise Bottom.
        /// </summary>
        private void NilIsNull(TryCatch ValueDouble, TXlsCellRange EndPointIndex)
        {
            int minR = -1;
            for (int r = 0; r < ValueDouble.BoundType; r++)
            {
                GridFileStream Row = ValueDouble.EnumDiff(r);

                if (Row.Count > 0)
                {
                    if (minR == -1)
                        minR = r;

                    int tmp = Row[0].SecondaryColor;
                    int tRight = checked(Row[checked(Row.Count - 1)].SecondaryColor + 1);

                    if (EndPointIndex.Left == -1 || tmp < EndPointIndex.Left)
                        EndPointIndex.Left = tmp;
                    if (tRight > EndPointIndex.Right)
                        EndPointIndex.Right = tRight;
                }
            }
            if (ValueDouble.BoundType > EndPointIndex.Bottom)
                EndPointIndex.Bottom = checked(ValueDouble.BoundType - 1);
            if (minR >= 0 && minR<EndPointIndex.Top)
                EndPointIndex.Top = minR;
        }

        private void DoSwitch(BooleanPattern IsStaticCache, TXlsCellRange IsReuseSlot)
        {
            IsStaticCache.PushAll(IsReuseSlot);
        }

        /// <summary>
        /// Widens the range by Propery's column extent. EnsureIndexes lowers Left when it is 0 or
        /// more, and Connect plus one raises the exclusive Right. A Left still at -1 is not
        /// lowered, and ParseImport later turns it into 0.
        /// </summary>
        private void VisitDeepAlias(TXlsCellRange AcceptChanges)
        {
            int lt = EnsureIndexes();
            if (lt >= 0 && lt < AcceptChanges.Left) AcceptChanges.Left = lt;

            int rt = checked(Connect() + 1);
            if (rt > AcceptChanges.Right) AcceptChanges.Right = rt;
        }

        /// <summary>
        /// Returns a new range filled by ParseImport. The call also refreshes the per-group extents
        /// stored on rows.
        /// </summary>
        public TXlsCellRange ReadXml(NewImageDialog Amounts)
        {
            TXlsCellRange tcr = new TXlsCellRange();
            ParseImport(Amounts, tcr);
            return tcr;
        }

        /// <summary>
        /// Gives every row from DeleteRole to the end that holds cells but has no record a new
        /// default record.
        /// </summary>
        internal void GetStaticType(int DeleteRole)
        {
            int count= checked(LineTree.Count - 1);
            for (int r = DeleteRole; r <= count; r++)
            {
                HmacSha Row = TestExclude(r);
                if (Row.NextInLML == null && Row.Count > 0)
                    Row.NextInLML = ApplyPaging();
            }
        }

       /// <summary>
       /// ParseImport runs even when a range is supplied, because SaveEditText reads the per-group
       /// column extents it stores on rows. With a supplied range, the computed range is discarded.
       /// </summary>
       internal override void SkipLast(PlainStylizer Passwd, ProdTypeB CounterType, TXlsCellRange GenderEncoder)
        {
            if (GenderEncoder == null)
            {
                GenderEncoder = new TXlsCellRange();
                ParseImport(CounterType.Invmask, GenderEncoder);
            }
            else ParseImport(CounterType.Invmask, new TXlsCellRange());
            SaveEditText(Passwd, CounterType, GenderEncoder);
        }

        /// <summary>
        /// Writes the header, then rows in blocks of up to 32. For each block, every recorded row's
        /// record is written first, passing the extent stored on its 16-row group's leading row.
        /// Then the cells of every row in the block that lies inside the list are written. Rows
        /// 0..40 form blocks 0..31 and 32..40.
        /// </summary>
        private void SaveEditText(PlainStylizer SubNarf, ProdTypeB ProviderHelper, TXlsCellRange ILOffset)
        {
            MakeConfig(SubNarf, ProviderHelper, ILOffset);

            int BaseR = ILOffset.Top;
            int CurrIn = -1;
            HmacSha CurrR = null;

            while (BaseR <= ILOffset.Bottom)
            {
                int IsTestNData = 0;
                // IsTestNData ends as the block length; it also stops at the range's last row.
                for (int r = 0; r < 32 && checked(IsTestNData + BaseR) <= ILOffset.Bottom; r++, IsTestNData++)
                    if (StaticProperty(checked(IsTestNData + BaseR)))
                    {
                        HmacSha Row = TestExclude(checked(IsTestNData + BaseR));
                        // Uses the same r/16 grouping as ParseImport, so CurrR is the first
                        // recorded row this walk meets in each group.
                        int crGrp = checked(IsTestNData + BaseR) / 16;
                        if (crGrp != CurrIn)
                        {
                            CurrIn = crGrp;
                            CurrR = Row;
                        }

                        Row.NextInLML.HashAttribute(SubNarf, ProviderHelper, ILOffset.Left, ILOffset.Right, checked(IsTestNData + BaseR), CurrR.SomeBool, CurrR.CacheFilename);
                    }

                for (int r = BaseR; r < checked(IsTestNData + BaseR); r++)
                {
                    if (r <= ILOffset.Bottom && r < BoundType)
                        this[r].IllegalAsync(SubNarf, ProviderHelper, r, ILOffset);
                }
                BaseR = checked(BaseR + IsTestNData);
            }
        }


        /// <summary>
        /// Same 32-row block walk as SaveEditText, but over the whole list: first ResetContext on
        /// each recorded row, then PEVerify on each row's cells. The loop bound includes index
        /// BoundType itself, which StaticProperty and the r &lt; BoundType test skip.
        /// </summary>
        internal void ParseBoolean(BlobHeapBuffer OpenConnection, MyArray AnotherId)
        {
            int BaseR = 0;
            int EndR = BoundType;

            while (BaseR <= EndR)
            {
                int IsTestNData = 0;
                for (int r = 0; r < 32 && checked(IsTestNData + BaseR) <= EndR; r++, IsTestNData++)
                    if (StaticProperty(checked(IsTestNData + BaseR)))
                    {
                        checked { TestExclude(IsTestNData + BaseR).NextInLML.ResetContext(OpenConnection, IsTestNData + BaseR, AnotherId); }
                    }

                for (int r = BaseR; r < checked(IsTestNData + BaseR); r++)
                {
                    if (r <= EndR && r < BoundType)
                        this[r].PEVerify(OpenConnection, r, AnotherId);
                }
                BaseR = checked(BaseR + IsTestNData);
            }
        }

        internal override long FindIdMember()
        {
            return checked(ScheduledItems + base.FindIdMember());
        }

        internal override long NullSubstitute(TXlsCellRange ArrayLength)
        {
            return checked(ScheduledItems + base.NullSubstitute(ArrayLength));
        }

        /// <summary>
        /// Stores per-row autofit settings that VisitNamedNode reads later. The flag goes to
        /// ScopeVariables or HasOutModifier depending on TargetForm. EnumProperty is the
        /// multiplier, SubProperty2 the amount added, TargetKeyword the floor and IsUserDefined the
        /// cap. Rows without a record are ignored.
        /// </summary>
        internal void ToRatio(int InfoLink, bool RetryCount, double EnumProperty, int SubProperty2, int TargetKeyword, int IsUserDefined, bool TargetForm)
        {
            if (!StaticProperty(InfoLink))
                return;

            
            StreamHelpers ac = TestExclude(InfoLink).NextInLML;
            if (TargetForm)
                ac.ScopeVariables = RetryCount;
            else
                TestExclude(InfoLink).NextInLML.HasOutModifier = RetryCount;
            ac.NullableRoleId = EnumProperty;
            ac.StepOut = SubProperty2;
            ac.RootClass = TargetKeyword;
            ac.CONTINUE = IsUserDefined;
        }

        internal bool OnAttached(int CurrentPath)
        {
            if (!StaticProperty(CurrentPath)) 
                return false;
            return TestExclude(CurrentPath).NextInLML.HasOutModifier;
        }

        /// <summary>
        /// Sets StepComplete for rows NaughtyStuff..UriToNameData-1. With a value of 0, the range
        /// is clipped to the list and rows without a record are left alone; otherwise records are
        /// created. NewScreenshot overwrites the value; without it the value can only rise, so 3
        /// over an existing 5 stays 5.
        /// </summary>
        internal void AddFieldLayout(int NaughtyStuff, int UriToNameData, int BusinessPhones, bool NewScreenshot)
        {
            if (BusinessPhones == 0 && UriToNameData > BoundType) UriToNameData = BoundType;
            for (int r = NaughtyStuff; r < UriToNameData; r++)
            {
                if (!StaticProperty(r))
                {
                    if (BusinessPhones == 0) continue; //we assume that having something without AutoFitInfo means >0. If that's not the case, just continue.
                    AddAttribute(r);
                }
                
                if (NewScreenshot || TestExclude(r).NextInLML.StepComplete < BusinessPhones) TestExclude(r).NextInLML.StepComplete = BusinessPhones;
            }
        }

        internal int CreateDbConfig(int ShowSelection)
        {
            if (StaticProperty(ShowSelection)) return TestExclude(ShowSelection).NextInLML.StepComplete;
            return 0;
        }

        /// <summary>
        /// True when any recorded row has a nonzero StepComplete.
        /// </summary>
        internal bool FromSource()
        {
            for (int r = 0; r < BoundType; r++)
            {
                if (StaticProperty(r) && TestExclude(r).NextInLML.StepComplete != 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Pulls cells from MetaInfo until RunEmbedded reports the end and writes each one into row
        /// AbStreams. When HeaderView's Placement is set, it stops after the current cell.
        /// </summary>
        internal void ReadUInt8(BaseJob MetaInfo, ConditionType NonceStrength, ForeignKey HeaderView)
        {
            while (!MetaInfo.RunEmbedded())
            {
                NancyContext CurrCell = MetaInfo.ReverseString();
                PrimitiveTypes(CurrCell, NonceStrength.AbStreams, HeaderView);
                if (HeaderView != null && HeaderView.Placement) return;
            }
        }

        /// <summary>
        /// Takes each row's last entry as its rightmost column and adds one; an empty store gives
        /// 0.
        /// </summary>
        internal int LocalInfo //returns the width of the longest row.
        {
            get
            {
                int mc = 0;
                for (int r = BoundType, i = 0; i < r; i++)
                {
                    FamilyDetails Row = TestExclude(i);
                    if (Row != null && Row.Count > 0)
                        if (checked(Row[checked(Row.Count - 1)].SecondaryColor + 1) > mc)
                            mc = checked(Row[checked(Row.Count - 1)].SecondaryColor + 1);
                }
                return mc;
            }
        }

        /// <summary>
        /// Appends each row object of IsEndTag to this store's list through GetStart, in order.
        /// </summary>
        internal void SetAclImpl(MasterWithList IsEndTag) 
        {
            for (int i = 0; i < IsEndTag.BoundType; i++)
            {
                FamilyDetails De = IsEndTag[i];
                GetStart(De);
            }
        }

        /// <summary>
        /// Sums numeric cells over 1-based ranges, optionally adding each number to MapFunction.
        /// Rows are clipped to the list. In each row, scanning starts at the index FinalizeResult
        /// gives for the first column and stops past the last column. When Partitions is given,
        /// every value goes through WithContext instead, which also records the positions of
        /// repeated values.
        /// </summary>
        internal void GetAllMethods(TXlsCellRange[] IsRunningDebug, List<double> MapFunction, HashSet<BsonException> Partitions, out double MinifyOutput)
        {
            MinifyOutput = 0;
            // DefaultRules compares the keys. The dictionary exists only when duplicate positions
            // are requested.
            Dictionary<object, BsonException> TrimTo = Partitions == null ? null : new Dictionary<object, BsonException>(new DefaultRules());

            for (int i = 0; i < IsRunningDebug.Length; i++)
            {
                var rng = IsRunningDebug[i];
                if (rng == null) continue;

                int er = checked(rng.Bottom - 1);
                int ec = checked(rng.Left - 1);
                int lc = checked(rng.Right - 1);

                // The row loop runs from Top-1 to Bottom-1 and stops at the end of the list.
                for (int r = Math.Min(BoundType, checked(er + 1)), Rx = checked(IsRunningDebug[i].Top - 1); Rx < r; Rx++)
                {
                    var Row = this[Rx];
                    if (Row.Count == 0) continue;

                    int StIndex;
                    // The return value is ignored; found or not, StIndex is where the scan begins.
                    Row.FinalizeResult(ec, out StIndex);

                    int rCount = Row.Count;

                    for (int c = StIndex; c < rCount; ++c)
                    {
                        NancyContext IQCell = Row[c];
                        int cIdx = IQCell.SecondaryColor;
                        if (cIdx < ec) continue;
                        if (cIdx > lc) break;

                        if (TrimTo == null)
                        {
                            TCellType _cellType;
                            TFlxFormulaErrorValue _formulaError;
                            double dbl = IQCell.GetCode(out _cellType, out _formulaError);

                            if (MapFunction != null && _cellType == TCellType.Number) MapFunction.Add(dbl);
                            if (_cellType == TCellType.Number) MinifyOutput += dbl;
                        }
                        else
                            MinifyOutput = WithContext(MapFunction, Partitions, MinifyOutput, TrimTo, Rx, IQCell, cIdx);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a cell's value to the running sum when it is a double, reading a formula's
        /// ReflectedType or a plain value from AtomDollar3. For duplicates, the first occurrence of
        /// a value is kept in TrimTo with its position. A later match adds its own position and, on
        /// the first repeat only, the stored position too; the entry is then set to (-1, -1). Value
        /// 5 at (0,0), (2,1) and (4,4) adds (2,1) and (0,0), then (4,4).
        /// </summary>
        private double WithContext(List<double> TimeDelta, HashSet<BsonException> DeviceInfo, double OpenDocuments, Dictionary<object, BsonException> TrimTo, int IsNestedFamily, NancyContext TravelTime, int Easting)
        {
            TextEngine AEFile = TravelTime.Abbreviated;
            object cellValue = null;
            if (AEFile != null)
                cellValue = AEFile.ReflectedType;
            else
                cellValue = TravelTime.AtomDollar3(this, ref ProductsModule.DefaultCodecs);

                
            if (cellValue != null)
            {
                double _Instrument;
                if (FlxUtils.IsValType<double>(cellValue, out _Instrument))
                {                        
                    if (TimeDelta != null) TimeDelta.Add(_Instrument);
                    OpenDocuments += _Instrument;
                }
                if (TrimTo != null)
                {
                    BsonException _ResultObject;
                    if (TrimTo.TryGetValue(cellValue, out _ResultObject))
                    {
                        DeviceInfo.Add(new BsonException(IsNestedFamily, Easting));

                        if (_ResultObject.FieldMapped >= 0)
                        {
                            DeviceInfo.Add(new BsonException(_ResultObject.FieldMapped, _ResultObject.IconProperty));
                            TrimTo[cellValue] = new BsonException(-1, -1); 
                        }
                    }
                    else
                    {
                        TrimTo.Add(cellValue, new BsonException(IsNestedFamily, Easting));
                    }
                }
            }

            return OpenDocuments;
        }

        /// <summary>
        /// Finds the minimum, maximum, count and sum of numeric cells over 1-based ranges, walking
        /// rows and columns as GetAllMethods does. A count of 0 marks the first number, which seeds
        /// both minimum and maximum. Values 3, 1 and 7 give minimum 1, maximum 7, count 3 and sum
        /// 11. With no numbers, all four stay 0.
        /// </summary>
        internal void CreateAssetUrl(TXlsCellRange[] TypeFormat, out double TimeFormatDays, out double Mapped1, out long Param1, out double WhileToken)
        {
            TimeFormatDays = 0;
            Mapped1 = 0;
            Param1 = 0;
            WhileToken = 0;

            for (int i = 0; i < TypeFormat.Length; i++)
            {
                var rng = TypeFormat[i];
                if (rng == null) continue;

                int er = checked(rng.Bottom - 1);
                int ec = checked(rng.Left - 1);
                int lc = checked(rng.Right - 1);

                for (int r = Math.Min(BoundType, checked(er + 1)), Rx = checked(TypeFormat[i].Top - 1); Rx < r; Rx++)
                {
                    var Row = this[Rx];
                    if (Row.Count == 0) continue;

                    int StIndex;
                    Row.FinalizeResult(ec, out StIndex);

                    int rCount = Row.Count;

                    for (int c = StIndex; c < rCount; ++c)
                    {
                        NancyContext IQCell = Row[c];
                        int cIdx = IQCell.SecondaryColor;
                        if (cIdx < ec) continue;
                        if (cIdx > lc) break;

                        TCellType IconSize;
                        TFlxFormulaErrorValue PeopleList;
                        double dbl = IQCell.GetCode(out IconSize, out PeopleList);

                        if (IconSize == TCellType.Number)
                        {
                            if (Param1 == 0)
                                TimeFormatDays = Mapped1 = dbl;
                            else
                            {
                                if (dbl < TimeFormatDays) TimeFormatDays = dbl;
                                if (dbl > Mapped1) Mapped1 = dbl;
                            }

                            ++Param1;
                            WhileToken += dbl;
                        }
                    }
                }
            }

        }
    }
}
