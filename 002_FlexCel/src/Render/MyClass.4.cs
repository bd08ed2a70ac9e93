/*
 * Lays out and draws chart axes and series on the render side. MakeRequestFor scans every series
 * in two passes to build one value-axis record per axis slot (0 and 1), holding point counts,
 * lower (GeneratorLock) and upper (CharRight) bounds and flags. It then calls PseudoClass to turn
 * 100% stacked values into percentages. SelectItem builds the matching category-axis records, and
 * GetCompilation merges a flagged second axis's range into the first used one. AppendDigit and
 * ChangeType draw series group by group, and RemoveDotSlash draws tick marks. The instance fields
 * IMPLICIT, Vruler and IsEnumerable are shared between these steps.
 */
namespace FlexCel.Render;

using System;
using System.Collections.Generic;

using FlexCel.Core;

internal partial class MyClass : BooleanExpr
{
    /// <summary>
    /// Builds the rectangle for one tick mark at position IsMasterResult with length TestDataPath.
    /// The tick type picks a start and end offset from the position: Inside gives (-len, 0),
    /// Outside gives (0, len), Cross gives (-len, len), and any other type gives (0, 0), which is a
    /// zero-length rectangle.
    /// </summary>
    private static TUIRectangle GetMemberType(TTickType CallbackHash, TUIRectangle EmptyMember, bool UndoStack, double IsMasterResult, double TestDataPath, bool Binding)
    {
        var InSystem = 0d;
        var WasPlural = 0d;
        switch (CallbackHash)
        {
            case TTickType.Inside:
                InSystem = -TestDataPath;
                break;
            case TTickType.Outside:
                WasPlural = TestDataPath;
                break;
            case TTickType.Cross:
                InSystem = -TestDataPath;
                WasPlural = TestDataPath;
                break;
        }

        // When Binding is false, the offsets are mirrored across the position by swapping and
        // negating them. For Inside with length 4, (-4, 0) becomes (0, 4).
        if (!Binding)
        {
            var SymbolScripts = WasPlural;
            WasPlural = -InSystem;
            InSystem = -SymbolScripts;
        }

        // With UndoStack set, the tick runs vertically: it keeps EmptyMember's left and right, and
        // its top and bottom are position plus the offsets. At position 100 with offsets (-4, 0),
        // the result spans 96..100.
        if (UndoStack)
            return TUIRectangle.FromLTRB(EmptyMember.Left, IsMasterResult + InSystem, EmptyMember.Right, IsMasterResult + WasPlural);

        // Otherwise the tick runs horizontally and the offsets are subtracted. The same (-4, 0) at
        // position 100 gives left 104 and right 100, while top and bottom come from EmptyMember.
        return TUIRectangle.FromLTRB(IsMasterResult - InSystem, EmptyMember.Top, IsMasterResult - WasPlural, EmptyMember.Bottom);
    }

    /// <summary>
    /// Draws the major and minor tick marks of one axis record. It does nothing when InternalError
    /// is null, or when both tick types are None.
    /// </summary>
    private void RemoveDotSlash(ColorsFixture PrivateRead, TUIRectangle Annotations, FavoriteSite Fragment, FavoriteSite TypeFullName, double UnexpectedType, double Balance, bool LastMessage, double MaxHistory, bool SubProperty1)
    {
        if (Fragment.InternalError == null)
            return;
        // The same list is passed to both Inverse calls, so the minor-tick pass can see what the
        // major-tick pass added.
        var MaximumForeground = new List<double>();
        if (Fragment.InternalError.MajorTickType != TTickType.None || Fragment.InternalError.MinorTickType != TTickType.None)
        {
            // Major ticks get a third of Balance and minor ticks a fifth, so Balance 15 gives
            // lengths 5 and 3. Colorizer picks the vertical or horizontal form in GetMemberType.
            var PluginJson = GetMemberType(Fragment.InternalError.MajorTickType, Annotations, Fragment.Colorizer, UnexpectedType, Balance / 3d, LastMessage);
            var LaneRange = GetMemberType(Fragment.InternalError.MinorTickType, Annotations, Fragment.Colorizer, UnexpectedType, Balance / 5d, LastMessage);
            // The object from ImportLessFile is disposed at the end of the block even if drawing
            // throws. It may be null, so it is checked before its arrows are changed.
            using (var EventFields = ImportLessFile(Fragment.CalendarAPI))
            {
                if (EventFields != null)
                {
                    // Arrow heads are cleared so that tick segments are drawn as plain lines.
                    EventFields.HeadArrow = TLineArrow.None;
                    EventFields.TailArrow = TLineArrow.None;
                }

                // A tick pass is skipped when GetVirtualPath reports that gridlines of that kind
                // are present on an axis whose IsInUse flag is set.
                if (Fragment.InternalError.MajorTickType != TTickType.None && !GetVirtualPath(Fragment, true))
                    Inverse(PrivateRead, EventFields, Annotations, PluginJson, Fragment, TypeFullName, Fragment.FailedMessage, MaxHistory, MaximumForeground, SubProperty1, Fragment.ReadAsBytes, true, false, ChunkType.ScrollMode);

                if (Fragment.InternalError.MinorTickType != TTickType.None && !GetVirtualPath(Fragment, false))
                    Inverse(PrivateRead, EventFields, Annotations, LaneRange, Fragment, TypeFullName, Fragment.NullableRole, MaxHistory, MaximumForeground, SubProperty1, Fragment.TotalSnapshots, true, true, ChunkType.ScrollMode);
            }
        }
    }

    /// <summary>
    /// Returns true only when IsInUse is set and CalendarAPI has major gridlines (WasSuccessful
    /// true) or minor gridlines (false). MakeRequestFor and SelectItem set IsInUse for axes that
    /// carry a radar chart.
    /// </summary>
    private static bool GetVirtualPath(FavoriteSite IsEverAssigned, bool WasSuccessful)
    {
        if (!IsEverAssigned.IsInUse)
            return false;
        if (WasSuccessful)
            return IsEverAssigned.CalendarAPI != null && IsEverAssigned.CalendarAPI.MajorGridLines != null;

        return IsEverAssigned.CalendarAPI != null && IsEverAssigned.CalendarAPI.MinorGridLines != null;
    }

    /// <summary>
    /// Draws all series and then runs the per-axis passes. One UserService is created per entry of
    /// GenderEncoder, and AssertUser is indexed the same way, so it must be at least as long. A
    /// single Negotiator collects entries during drawing.
    /// </summary>
    private void AppendDigit(ColorsFixture Deletions, InputModel Nonces, ExcelChart NavigatePage, TChartOptions[] ReadCallCount, TUIRectangle Venues, ChartSeries[] InputLength, int[] AddReferences, FavoriteSite[] GenderEncoder, FavoriteSite[] AssertUser, int[] WriterSettings, CsvQuotingMode DetailKey, TUIRectangle EndTag, TChartPlotArea FieldDirection, ref bool RequestGender, TUIRectangle[][] Sparkplugs)
    {
        var RootNode = new UserService[GenderEncoder.Length];
        var SystemInitialValue = new Negotiator();
        for (var AngleValues = 0; AngleValues < RootNode.Length; AngleValues++)
            RootNode[AngleValues] = new UserService();
        // Series drawing must come first, because ListEquals, GetUrls and the final loop consume
        // the UserService and Negotiator objects that ChangeType fills.
        this.ChangeType(Deletions, Nonces, NavigatePage, ReadCallCount, Venues, InputLength, AddReferences, GenderEncoder, AssertUser, WriterSettings, DetailKey, RootNode, SystemInitialValue, EndTag, FieldDirection, ref RequestGender, Sparkplugs);
        for (var LineState = 0; LineState < GenderEncoder.Length; LineState++)
            this.ListEquals(Deletions, RootNode[LineState], AssertUser[LineState], GenderEncoder[LineState]);
        for (var SplitStartDate = 0; SplitStartDate < GenderEncoder.Length; SplitStartDate++)
            this.GetUrls(Deletions, RootNode[SplitStartDate], AssertUser[SplitStartDate], GenderEncoder[SplitStartDate]);
        // After both per-axis passes, each entry gathered in the Negotiator (ReceiveCalls of them)
        // is handed to TryHandleCut, together with the value TestDayOfWeek computes for it.
        for (var SystemValue = 0; SystemValue < SystemInitialValue.ReceiveCalls; SystemValue++)
        {
            var Integer = TestDayOfWeek(SystemInitialValue[SystemValue].InsertUtilRaw.SeriesOptions, SystemInitialValue[SystemValue].MdNewSlot.Options[-1], null);
            TryHandleCut(Deletions, Venues, ReadCallCount, SystemInitialValue[SystemValue].MdNewSlot, SystemInitialValue[SystemValue].InsertUtilRaw.SeriesOptions, SystemInitialValue[SystemValue].SubType, SystemInitialValue[SystemValue].CommandUtil, SystemInitialValue[SystemValue].EmptyRecords, null, Integer);
        }
    }

    /// <summary>
    /// Draws every series, dispatching on the chart type of its options group. The outer loop walks
    /// option groups in index order, and the inner loop picks out the series of that group, so
    /// series are drawn group by group while keeping their array order within a group.
    /// </summary>
    private void ChangeType(ColorsFixture ScrolledWindow, InputModel GrandChildInt, ExcelChart LocalEndPoint, TChartOptions[] Queries, TUIRectangle Matchers, ChartSeries[] HasInput, int[] History, FavoriteSite[] IsBsonDocument, FavoriteSite[] Surface, int[] InfoMessages, CsvQuotingMode SourceIds, UserService[] IndentLengths, Negotiator ActiveArgument, TUIRectangle IsCharSetAnsi, TChartPlotArea TextViewState, ref bool AuthorityUrl, TUIRectangle[][] TranslationKey)
    {
        // Counts, per options group, how many series have been drawn so far; this count is passed
        // to the bar and pie drawers.
        var ComputingParams = new int[InfoMessages.Length];
        object[] InverseToDoctype = null;
        for (var WorkerMessages = 0; WorkerMessages < InfoMessages.Length; WorkerMessages++)
        {
            // Stack accumulators are reset for each group and shared by all series of that group,
            // so stacked values build on the previous series of the same group only.
            double[] GetDialog = null;
            double[] FromOtherContinents = null;
            TPointF[] EntryType = null;
            double Distance = 0;
            for (var SeriesIndex = 0; SeriesIndex < HasInput.Length; SeriesIndex++)
            {
                var AsyncWorker = HasInput[SeriesIndex].ChartOptionsIndex;
                var WaitIndicator = Queries[AsyncWorker].AxisNumber;
                // AxisNumber is read before this filter, but it is only used for series that
                // belong to the current group.
                if (AsyncWorker == WorkerMessages)
                {
                    // Series on axis 1 fall back to axis 0's point count, point array and
                    // rectangles when axis 1 is not marked SiteUrl.
                    var LineCount = Surface[WaitIndicator].SiteUrl ? WaitIndicator : 0;
                    switch (Queries[AsyncWorker].ChartType)
                    {
                        case TChartType.Area:
                            // A continue here goes to the next series, not out of the switch, so a
                            // skipped series does not raise the group's drawn count.
                            if (IsBsonDocument[WaitIndicator].FailedMessage <= 0)
                                continue;
                            // The accumulator is allocated lazily, once per group, sized to the
                            // axis point count from History.
                            if (Queries[AsyncWorker].IsStacked() && GetDialog == null)
                                GetDialog = new double[History[LineCount]];
                            // Area series pass EntryType by ref, so the points of one area series
                            // stay available to the next series in the group. Both first/last
                            // flags test the position in the whole series array, not within the
                            // group.
                            OnPaste(LocalEndPoint, HasInput[SeriesIndex], ScrolledWindow, Matchers, Queries[AsyncWorker], ((TAreaLineChartOptions)Queries[AsyncWorker]).DropBars, Surface[LineCount], IsBsonDocument[WaitIndicator], true, History[LineCount], GetDialog, ref EntryType, SourceIds.BuildSpec(SeriesIndex, AsyncWorker), null, SeriesIndex == 0, SeriesIndex == HasInput.Length - 1, ActiveArgument, ref InverseToDoctype);
                            break;
                        case TChartType.Bar:
                            if (IsBsonDocument[WaitIndicator].FailedMessage <= 0)
                                continue;
                            // Stacked bars need two accumulators, which matches MakeRequestFor
                            // keeping positive and negative bar values apart.
                            if (Queries[AsyncWorker].IsStacked())
                            {
                                if (GetDialog == null)
                                    GetDialog = new double[History[LineCount]];
                                if (FromOtherContinents == null)
                                    FromOtherContinents = new double[History[LineCount]];
                            }
                            StartSSH(LocalEndPoint, HasInput[SeriesIndex], ComputingParams[AsyncWorker], InfoMessages[AsyncWorker], ScrolledWindow, ScrolledWindow.Newline, Matchers, (TBarChartOptions)Queries[AsyncWorker], Surface[LineCount], IsBsonDocument[WaitIndicator], History[LineCount], GetDialog, FromOtherContinents, SourceIds.BuildSpec(SeriesIndex, AsyncWorker), TranslationKey[LineCount], LineCount);
                            break;
                        case TChartType.Line:
                            if (IsBsonDocument[WaitIndicator].FailedMessage <= 0)
                                continue;
                            if (Queries[AsyncWorker].IsStacked() && GetDialog == null)
                                GetDialog = new double[History[LineCount]];
                            // Each line series starts with its own empty point array, unlike area
                            // series, which share EntryType.
                            TPointF[] ActiveReservationWarning = null;
                            // NamedArgs sets AuthorityUrl to true and the flag is passed by ref,
                            // so its pass runs at most once across all series sharing this flag.
                            if (!AuthorityUrl)
                                this.NamedArgs(ScrolledWindow, GrandChildInt, Matchers, IsBsonDocument, Surface, IsCharSetAnsi, TextViewState, out AuthorityUrl);
                            OnPaste(LocalEndPoint, HasInput[SeriesIndex], ScrolledWindow, Matchers, Queries[AsyncWorker], ((TAreaLineChartOptions)Queries[AsyncWorker]).DropBars, Surface[LineCount], IsBsonDocument[WaitIndicator], false, History[LineCount], GetDialog, ref ActiveReservationWarning, SourceIds.BuildSpec(SeriesIndex, AsyncWorker), IndentLengths[WaitIndicator], SeriesIndex == 0, SeriesIndex == HasInput.Length - 1, ActiveArgument, ref InverseToDoctype);
                            break;
                        case TChartType.Pie:
                            // Pie series have no axis-range check. Drawing is wrapped in
                            // RunIteration and GetScore, and afterwards Rocket.Create2DArray
                            // receives the intersection of IsEnumerable with Matchers.
                            ScrolledWindow.RunIteration();
                            this.GetContentNode(HasInput[SeriesIndex], ComputingParams[AsyncWorker], InfoMessages[AsyncWorker], LocalEndPoint, ScrolledWindow, GrandChildInt, Matchers, (TPieChartOptions)Queries[AsyncWorker], ref Distance, SourceIds.BuildSpec(SeriesIndex, AsyncWorker));
                            ScrolledWindow.GetScore();
                            ScrolledWindow.Rocket.Create2DArray(this.GetTreeHeight(Matchers));
                            break;
                        case TChartType.Radar:
                            // Radar, scatter and bubble series need a positive FailedMessage on
                            // both the value record and the category-side record.
                            if (IsBsonDocument[WaitIndicator].FailedMessage <= 0 || Surface[LineCount].FailedMessage <= 0)
                                continue;
                            if (!AuthorityUrl)
                                this.NamedArgs(ScrolledWindow, GrandChildInt, Matchers, IsBsonDocument, Surface, IsCharSetAnsi, TextViewState, out AuthorityUrl);
                            var RemoteIsApi = (TRadarChartOptions)Queries[AsyncWorker];
                            PrimitiveVoid(LocalEndPoint, HasInput[SeriesIndex], ScrolledWindow, Matchers, RemoteIsApi, RemoteIsApi.RadarStyle, Surface[LineCount], IsBsonDocument[WaitIndicator], RemoteIsApi.RadarStyle == TChartRadarStyle.Filled, History[LineCount], ref EntryType, SourceIds.BuildSpec(SeriesIndex, AsyncWorker), ActiveArgument);
                            break;
                        case TChartType.Scatter:
                        case TChartType.Bubble:
                            if (IsBsonDocument[WaitIndicator].FailedMessage <= 0 || Surface[LineCount].FailedMessage <= 0)
                                continue;
                            if (!AuthorityUrl)
                                this.NamedArgs(ScrolledWindow, GrandChildInt, Matchers, IsBsonDocument, Surface, IsCharSetAnsi, TextViewState, out AuthorityUrl);
                            FindSeatType(LocalEndPoint, HasInput[SeriesIndex], ScrolledWindow, Matchers, (TScatterChartOptions)Queries[AsyncWorker], Surface[LineCount], IsBsonDocument[WaitIndicator], SourceIds.BuildSpec(SeriesIndex, AsyncWorker), ActiveArgument);
                            break;
                    }

                    // Reached only by series that were not skipped, including pie series.
                    ComputingParams[AsyncWorker]++;
                }
            }
        }
    }

    /// <summary>
    /// Intersects the instance rectangle IsEnumerable with the given rectangle.
    /// </summary>
    private TUIRectangle GetTreeHeight(TUIRectangle EndpointFilter)
    {
        return this.IsEnumerable.Intersect(EndpointFilter);
    }

    /// <summary>
    /// Runs BeforeTest once with IMPLICIT temporarily given the intersection of IsEnumerable and
    /// MarkerColor, and reports through the out flag that the pass has happened.
    /// </summary>
    private void NamedArgs(ColorsFixture ByteValue, InputModel EventParsing, TUIRectangle IsEditable, FavoriteSite[] HadErrors, FavoriteSite[] SelectedNodes, TUIRectangle MarkerColor, TChartPlotArea ControlPoints, out bool AskForEndTime)
    {
        AskForEndTime = true;
        // The current CountChanged value is saved first so that it can be restored afterwards.
        var SubTask = this.IMPLICIT.CountChanged;
        this.IMPLICIT.Create2DArray(this.GetTreeHeight(MarkerColor));
        try
        {
            this.BeforeTest(ByteValue, MarkerColor, IsEditable, EventParsing, SelectedNodes, HadErrors, ControlPoints, false, true);
        }
        finally
        {
            // Restoring in finally means IMPLICIT gets its previous value back even when
            // BeforeTest throws.
            this.IMPLICIT.Create2DArray(SubTask);
        }
    }

    /// <summary>
    /// Used throughout to tell bar charts apart, since bars keep separate positive and negative
    /// stacks.
    /// </summary>
    private static bool PerformUp(TChartType StartDateTime)
    {
        return StartDateTime == TChartType.Bar;
    }

    /// <summary>
    /// Rescales each non-pie series in a 100% stacked group to percentages of its category total
    /// and widens the axis bounds to match. InitString holds the per-category positive sums and
    /// Implementation the negative sums, as MakeRequestFor passes them.
    /// </summary>
    private static void PseudoClass(ChartSeries[] FontWeight, TChartOptions[] InPath, int[] Indexed, FavoriteSite[] ConceptId, bool[] BaseAddress, bool[] ErrorReporting, double[][] Implementation, double[][] InitString, bool PreviousLevel, ref object[][] CodeValue1)
    {
        // Per-group running percentage sums for non-bar series, so each series is stacked on top
        // of the ones before it.
        var Url = new double[InPath.Length][];
        for (var FormsAuthenticationUser = 1; FormsAuthenticationUser <= FontWeight.Length; FormsAuthenticationUser++)
        {
            var SecondaryNreads = FontWeight[FormsAuthenticationUser - 1].ChartOptionsIndex;
            var ResultProperties = InPath[SecondaryNreads];
            if (!HandleResize(ResultProperties.ChartType))
            {
                var TypedEntityUtil = ResultProperties as IStackedOptions;
                var MaximumNodeHistorySize = ResultProperties.AxisNumber;
                if (TypedEntityUtil != null && TypedEntityUtil.StackedMode == TStackedMode.Stacked100)
                {
                    // Only non-bar groups need the running sums; bars take their bounds straight
                    // from the positive and negative totals.
                    if (!PerformUp(ResultProperties.ChartType) && Url[SecondaryNreads] == null)
                        Url[SecondaryNreads] = new double[Indexed[MaximumNodeHistorySize]];
                    for (var AuthType = 0; AuthType < Indexed[MaximumNodeHistorySize]; AuthType++)
                    {
                        // The loop goes up to the axis point count but stops early for a series
                        // with fewer values.
                        if (AuthType >= FontWeight[FormsAuthenticationUser - 1].DataValues.Length)
                            break;
                        var UnknownJson = Implementation[SecondaryNreads] == null ? 0 : Implementation[SecondaryNreads][AuthType];
                        var PreferredPromptOrder = InitString[SecondaryNreads] == null ? 0 : InitString[SecondaryNreads][AuthType];
                        // The total is the positive sum minus the negative sum, which is the sum
                        // of absolute values. For 30, -10 and 60 in one category it is 90 - (-10)
                        // = 100, so 30 becomes 30%.
                        var OrderForm = PreferredPromptOrder - UnknownJson;
                        // A value that cannot be converted counts as 0 and becomes 0%.
                        if (!Client3.PrintInteger(FontWeight[FormsAuthenticationUser - 1].DataValues[AuthType], out var PromptOrder, PreviousLevel))
                            PromptOrder = 0;
                        // When the total is zero or less, the value is left unchanged and the
                        // bounds are not touched.
                        if (OrderForm > 0)
                        {
                            var TaskMenu = 100 * PromptOrder / OrderForm;
                            // The original values of all series are copied once, before the first
                            // overwrite, and the copy is returned through CodeValue1.
                            if (CodeValue1 == null)
                                CodeValue1 = LogOff(FontWeight);
                            FontWeight[FormsAuthenticationUser - 1].DataValues[AuthType] = TaskMenu;
                            double SendMail;
                            double DropPolicy;
                            // For bars the bounds are the percentages of the whole positive and
                            // negative stacks: with positive sum 90, negative sum -10 and total
                            // 100, that gives 90 and -10. Other types use the running sum, as both
                            // top and bottom.
                            if (PerformUp(ResultProperties.ChartType))
                            {
                                SendMail = 100 * PreferredPromptOrder / OrderForm;
                                DropPolicy = 100 * UnknownJson / OrderForm;
                            }
                            else
                            {
                                Url[SecondaryNreads][AuthType] += TaskMenu;
                                SendMail = Url[SecondaryNreads][AuthType];
                                DropPolicy = SendMail;
                            }

                            // The BaseAddress and ErrorReporting flags mark bounds that have not
                            // been set yet, so the first value sets them whatever the current
                            // CharRight and GeneratorLock hold.
                            if (BaseAddress[MaximumNodeHistorySize] || SendMail > ConceptId[MaximumNodeHistorySize].CharRight)
                            {
                                ConceptId[MaximumNodeHistorySize].CharRight = SendMail;
                                BaseAddress[MaximumNodeHistorySize] = false;
                            }

                            if (ErrorReporting[MaximumNodeHistorySize] || DropPolicy < ConceptId[MaximumNodeHistorySize].GeneratorLock)
                            {
                                ConceptId[MaximumNodeHistorySize].GeneratorLock = DropPolicy;
                                ErrorReporting[MaximumNodeHistorySize] = false;
                            }
                        }
                    }
                }
            }
        }
    }

    private static bool HandleResize(TChartType PrefSize)
    {
        return PrefSize == TChartType.Pie;
    }

    /// <summary>
    /// Builds a jagged copy of each series' DataValues, element by element. Rows stay null for
    /// series that are null or have no values.
    /// </summary>
    private static object[][] LogOff(ChartSeries[] WriteEncoding)
    {
        var ApplePluginInvalidParameter = new object[WriteEncoding.Length][];
        for (var PagesInUiMode = 0; PagesInUiMode < WriteEncoding.Length; PagesInUiMode++)
        {
            if (WriteEncoding[PagesInUiMode] != null && WriteEncoding[PagesInUiMode].DataValues != null)
            {
                ApplePluginInvalidParameter[PagesInUiMode] = new object[WriteEncoding[PagesInUiMode].DataValues.Length];
                for (var NumArgs = 0; NumArgs < WriteEncoding[PagesInUiMode].DataValues.Length; NumArgs++)
                    ApplePluginInvalidParameter[PagesInUiMode][NumArgs] = WriteEncoding[PagesInUiMode].DataValues[NumArgs];
            }
        }

        return ApplePluginInvalidParameter;
    }

    /// <summary>
    /// Builds the value-axis records for axis slots 0 and 1 and returns, per slot, the largest
    /// point count (CustomerId) and, per options group, the series count (ParameterCount). It then
    /// converts 100% stacks, sets fonts, repairs empty or inverted ranges, and hands each record to
    /// PlusTest.
    /// </summary>
    private void MakeRequestFor(TUIRectangle InstanceName, InputModel HttpSource, ExcelChart UsedNamespaces, ChartSeries[] FolderSize, TChartOptions[] AsBsonSymbol, TChartAxis[] DailyToken, out int[] CustomerId, out FavoriteSite[] ChildrenTokens, out int[] ParameterCount, ref object[][] PreRequest)
    {
        // Exactly two slots are built, so every series' AxisNumber is used as an index into these
        // arrays.
        CustomerId = new int[2];
        ChildrenTokens = new FavoriteSite[2];
        var NewPair = new bool[ChildrenTokens.Length];
        var FillInReviewer = new bool[ChildrenTokens.Length];
        for (var ListOfSymbols = 0; ListOfSymbols < ChildrenTokens.Length; ListOfSymbols++)
        {
            ChildrenTokens[ListOfSymbols] = new FavoriteSite(0, 0, 0, 0, false, false, false, false);
            // PrivateKey marks a slot with no matching axis entry, or whose value axis is Deleted.
            if (ListOfSymbols >= DailyToken.Length || DailyToken[ListOfSymbols].ValueAxis.Deleted)
                ChildrenTokens[ListOfSymbols].PrivateKey = true;
            // True until the first upper or lower bound is recorded for that slot.
            NewPair[ListOfSymbols] = true;
            FillInReviewer[ListOfSymbols] = true;
        }

        ParameterCount = new int[AsBsonSymbol.Length];
        double[][] GetPromptAsFunc;
        double[][] PromptAsFunc;
        double[][] GetPromptAsFuncExt;
        double[][] PromptAsFuncExt;
        // GetPromptAsFunc holds running sums (and, for bars, positive sums), and PromptAsFuncExt
        // holds negative bar sums. PromptAsFunc and GetPromptAsFuncExt hold the positive and
        // negative totals that PseudoClass reads.
        GetPromptAsFunc = new double[AsBsonSymbol.Length][];
        PromptAsFunc = new double[AsBsonSymbol.Length][];
        GetPromptAsFuncExt = new double[AsBsonSymbol.Length][];
        PromptAsFuncExt = new double[AsBsonSymbol.Length][];
        // Two passes are needed because pass 1 sizes its accumulators from CustomerId, which must
        // hold the final maximum point count from pass 0 before any array is created.
        for (var DecryptionKey = 0; DecryptionKey < 2; DecryptionKey++)
        {
            for (var NextChild = 1; NextChild <= FolderSize.Length; NextChild++)
            {
                var FailedFolders = FolderSize[NextChild - 1].ChartOptionsIndex;
                // The series count per group is taken in pass 0 only, so each series is counted
                // once.
                if (DecryptionKey == 0)
                    ParameterCount[FailedFolders]++;
                var TypedEntityQuery = AsBsonSymbol[FailedFolders];
                if (!HandleResize(TypedEntityQuery.ChartType))
                {
                    var PublicConstructor = TypedEntityQuery.AxisNumber;
                    // Flags on the slot record what uses it: SiteUrl for any non-pie series,
                    // IsInUse for radar, Convention or PRIME1 for 100% stacked or other modes, and
                    // Colorizer for horizontal bars.
                    ChildrenTokens[PublicConstructor].SiteUrl = true;
                    if (TypedEntityQuery.ChartType == TChartType.Radar)
                        ChildrenTokens[PublicConstructor].IsInUse = true;
                    var SerializerVisual = TypedEntityQuery as IStackedOptions;
                    var EmptyCache = SerializerVisual == null ? TStackedMode.Standard : SerializerVisual.StackedMode;
                    if (EmptyCache == TStackedMode.Stacked100)
                        ChildrenTokens[PublicConstructor].Convention = true;
                    else
                        ChildrenTokens[PublicConstructor].PRIME1 = true;
                    if (PerformUp(TypedEntityQuery.ChartType) && ((TBarChartOptions)TypedEntityQuery).Horizontal)
                        ChildrenTokens[PublicConstructor].Colorizer = true;
                    if (FolderSize[NextChild - 1].DataValues != null)
                    {
                        // A date category axis makes DisableLogging limit the point count to the
                        // number of categories.
                        var SmallQueryBatchSizethe = PublicConstructor < DailyToken.Length ? DailyToken[PublicConstructor].CategoryAxis as TCategoryAxis : null;
                        var NotDuration = SmallQueryBatchSizethe != null && (SmallQueryBatchSizethe.AxisOptions & TCategoryAxisOptions.DateAxis) != 0;
                        if (DecryptionKey == 0)
                        {
                            // Pass 0 keeps the largest usable point count seen on each axis.
                            if (FolderSize[NextChild - 1].DataValues.Length > CustomerId[PublicConstructor])
                                CustomerId[PublicConstructor] = Math.Max(CustomerId[PublicConstructor], DisableLogging(FolderSize[NextChild - 1], NotDuration));
                        }
                        else
                        {
                            var PhotoCount = DisableLogging(FolderSize[NextChild - 1], NotDuration);
                            for (var ClientCount = 0; ClientCount < PhotoCount; ClientCount++)
                            {
                                // Values that are not doubles, such as empty or text cells, are
                                // left out of sums and bounds.
                                if (FolderSize[NextChild - 1].DataValues[ClientCount] is double)
                                {
                                    var Fenestration = Convert.ToDouble(FolderSize[NextChild - 1].DataValues[ClientCount], System.Globalization.CultureInfo.CurrentCulture);
                                    // On a log-scale axis with base 2 or more, zero and negative
                                    // values are left out.
                                    if (BuildHttpQuery(DailyToken, PublicConstructor) && Fenestration <= 0)
                                        continue;
                                    double[][] FromFolder;
                                    // Negative bar values are summed apart from positive ones.
                                    // With stacked bars 3 then 4, and -2 then -1, in one category,
                                    // the sums reach 7 and -3.
                                    if (Fenestration < 0 && PerformUp(TypedEntityQuery.ChartType))
                                        FromFolder = PromptAsFuncExt;
                                    else
                                        FromFolder = GetPromptAsFunc;
                                    if (FromFolder[FailedFolders] == null)
                                        FromFolder[FailedFolders] = new double[CustomerId[PublicConstructor]];
                                    // For bars the total arrays point to the same arrays as the
                                    // positive and negative accumulators, so PseudoClass sees the
                                    // bar sums directly.
                                    if (PerformUp(TypedEntityQuery.ChartType))
                                    {
                                        PromptAsFunc[FailedFolders] = GetPromptAsFunc[FailedFolders];
                                        GetPromptAsFuncExt[FailedFolders] = PromptAsFuncExt[FailedFolders];
                                    }
                                    else if (EmptyCache == TStackedMode.Stacked100)
                                    {
                                        // For 100% stacked non-bar series, positive and negative
                                        // totals are gathered separately, since the running sum
                                        // cannot give them.
                                        if (PromptAsFunc[FailedFolders] == null)
                                            PromptAsFunc[FailedFolders] = new double[CustomerId[PublicConstructor]];
                                        if (GetPromptAsFuncExt[FailedFolders] == null)
                                            GetPromptAsFuncExt[FailedFolders] = new double[CustomerId[PublicConstructor]];
                                        if (Fenestration > 0)
                                            PromptAsFunc[FailedFolders][ClientCount] += Fenestration;
                                        else
                                            GetPromptAsFuncExt[FailedFolders][ClientCount] += Fenestration;
                                    }

                                    // The value is raised by what is already stacked below it, and
                                    // this running sum is written back unless the stacked mode is
                                    // None or Clustered.
                                    if (ClientCount < CustomerId[PublicConstructor])
                                    {
                                        Fenestration += FromFolder[FailedFolders][ClientCount];
                                        if (EmptyCache != TStackedMode.None && EmptyCache != TStackedMode.Clustered)
                                            FromFolder[FailedFolders][ClientCount] = Fenestration;
                                    }

                                    var PrivateConstructor = Fenestration;
                                    var CheckInstance = Fenestration;
                                    var MyVisibility = FolderSize[NextChild - 1].VerticalErrorBars;
                                    // MinAggregate receives the top and bottom candidates by ref
                                    // along with the series' VerticalErrorBars, and whatever it
                                    // leaves in them is used for the bounds.
                                    MinAggregate(ClientCount, ref PrivateConstructor, ref CheckInstance, MyVisibility);
                                    // Bounds of 100% stacked series are set later by PseudoClass,
                                    // which receives the same first-value flags.
                                    if (EmptyCache != TStackedMode.Stacked100)
                                    {
                                        if (NewPair[PublicConstructor] || PrivateConstructor > ChildrenTokens[PublicConstructor].CharRight)
                                        {
                                            ChildrenTokens[PublicConstructor].CharRight = PrivateConstructor;
                                            NewPair[PublicConstructor] = false;
                                        }

                                        if (FillInReviewer[PublicConstructor] || CheckInstance < ChildrenTokens[PublicConstructor].GeneratorLock)
                                        {
                                            ChildrenTokens[PublicConstructor].GeneratorLock = CheckInstance;
                                            FillInReviewer[PublicConstructor] = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Percent conversion runs after both passes, once all totals are complete.
        PseudoClass(FolderSize, AsBsonSymbol, CustomerId, ChildrenTokens, NewPair, FillInReviewer, GetPromptAsFuncExt, PromptAsFunc, TimeRange.OptionsDates1904, ref PreRequest);
        for (var SocketApplication = 0; SocketApplication < ChildrenTokens.Length; SocketApplication++)
        {
            ChildrenTokens[SocketApplication].ObjectList = true;
            ChildrenTokens[SocketApplication].Rotation = true;
            ChildrenTokens[SocketApplication].StoppingCts = true;
            ChildrenTokens[SocketApplication].BlobMD5 = true;
            if (SocketApplication < DailyToken.Length)
            {
                var RankedCandidate = DailyToken[SocketApplication];
                EmitArrayNew(false, FolderSize, AsBsonSymbol, SocketApplication, ChildrenTokens[SocketApplication], RankedCandidate.ValueAxis);
            }

            if (ChildrenTokens[SocketApplication].DoKeywordRole == null)
            {
                // A slot without its own font gets a copy of the chart default, with Size20 scaled
                // and rounded: size 200 at scale 1.5 becomes 300.
                ChildrenTokens[SocketApplication].DoKeywordRole = (TFlxChartFont)UsedNamespaces.DefaultAxisFont.Clone();
                ChildrenTokens[SocketApplication].DoKeywordRole.Font.Size20 = (int)Math.Round(UsedNamespaces.DefaultAxisFont.Font.Size20 * UsedNamespaces.DefaultAxisFont.Scale);
            }

            var OtherConfiguration = false;
            // A range of exactly 0..0 is widened to 0..1 so that the axis has a non-zero span.
            // OtherConfiguration tells PlusTest the range was changed here.
            if (ChildrenTokens[SocketApplication].Rotation && ChildrenTokens[SocketApplication].GeneratorLock == ChildrenTokens[SocketApplication].CharRight && ChildrenTokens[SocketApplication].GeneratorLock == 0)
            {
                ChildrenTokens[SocketApplication].CharRight = ChildrenTokens[SocketApplication].GeneratorLock + 1;
                OtherConfiguration = true;
            }

            // If the lower bound is above the upper one, the upper bound is set to twice the
            // lower: 5..3 becomes 5..10.
            if (ChildrenTokens[SocketApplication].Rotation && ChildrenTokens[SocketApplication].GeneratorLock > ChildrenTokens[SocketApplication].CharRight)
            {
                ChildrenTokens[SocketApplication].CharRight = ChildrenTokens[SocketApplication].GeneratorLock * 2;
                OtherConfiguration = true;
            }

            this.PlusTest(this.IMPLICIT, InstanceName, HttpSource, this.Vruler, ChildrenTokens[SocketApplication], OtherConfiguration);
            ToDateTime(ChildrenTokens, SocketApplication);
        }
    }

    /// <summary>
    /// When KeyValueForm is set, a lower bound that is zero, negative or NaN becomes 1e-300, and a
    /// NaN upper bound becomes double.MaxValue.
    /// </summary>
    private static void ToDateTime(FavoriteSite[] LuisServices, int AsBsonArray)
    {
        if (LuisServices[AsBsonArray].KeyValueForm)
        {
            // NaN needs its own test, because NaN <= 0 is false.
            if (LuisServices[AsBsonArray].GeneratorLock <= 0 || double.IsNaN(LuisServices[AsBsonArray].GeneratorLock))
                LuisServices[AsBsonArray].GeneratorLock = 1e-300;
        }

        if (LuisServices[AsBsonArray].KeyValueForm && double.IsNaN(LuisServices[AsBsonArray].CharRight))
            LuisServices[AsBsonArray].CharRight = double.MaxValue;
    }

    /// <summary>
    /// True when the axis slot exists, its value axis has the LogScale option, and its LogBase is
    /// at least 2. A missing slot or a base of 1 gives false.
    /// </summary>
    private static bool BuildHttpQuery(TChartAxis[] EventSourcing, int SpacePaths)
    {
        if (SpacePaths >= EventSourcing.Length)
            return false;
        return (GetParser(EventSourcing[SpacePaths].ValueAxis) & TValueAxisOptions.LogScale) != 0 && EventSourcing[SpacePaths].ValueAxis.LogBase >= 2;
    }

    /// <summary>
    /// Number of usable points in a series. With a date axis and categories present it is the
    /// smaller count: 12 values and 10 categories give 10. Otherwise it is all values.
    /// </summary>
    private static int DisableLogging(ChartSeries ShowLines, bool TestStream)
    {
        if (ShowLines.CategoriesValues == null || !TestStream)
            return ShowLines.DataValues.Length;
        return Math.Min(ShowLines.DataValues.Length, ShowLines.CategoriesValues.Length);
    }

    /// <summary>
    /// Builds the category-axis records for slots 0 and 1. A category axis that is really a value
    /// axis is measured like one, a category axis gets its own setup, and missing slots get their
    /// display flags cleared. Each record is then finished by one of two layout routes and by
    /// ToDateTime.
    /// </summary>
    private void SelectItem(TUIRectangle AllRules, InputModel FormValues, ExcelChart ColorInLow, ChartSeries[] OldNode, TChartOptions[] IsByReference, TChartAxis[] PostalCode, int[] FirstExtent, FavoriteSite[] Backend, out FavoriteSite[] SubjectFormat)
    {
        SubjectFormat = new FavoriteSite[2];
        for (var CrashReporters = 0; CrashReporters < SubjectFormat.Length; CrashReporters++)
        {
            // Optimize starts true. It can only be false at the later branch if EmitArrayNew or
            // Delete6 clears it.
            SubjectFormat[CrashReporters] = new FavoriteSite(0, 0, 0, 0, false, false, true, false);
            SubjectFormat[CrashReporters].Optimize = true;
            SubjectFormat[CrashReporters].IsInUse = this.SetEndOfFile(CrashReporters, IsByReference);
            // Command2 is true when a non-pie series on this axis has category values.
            SubjectFormat[CrashReporters].Command2 = GetTaskID(OldNode, IsByReference, CrashReporters);
            if (CrashReporters >= PostalCode.Length || PostalCode[CrashReporters].CategoryAxis.Deleted)
                SubjectFormat[CrashReporters].PrivateKey = true;
            SubjectFormat[CrashReporters].ObjectList = true;
            SubjectFormat[CrashReporters].Rotation = true;
            SubjectFormat[CrashReporters].BlobMD5 = true;
            SubjectFormat[CrashReporters].StoppingCts = true;
            TValueAxis SelectNamespace;
            TCategoryAxis ScopeMemberName;
            if (CrashReporters < PostalCode.Length)
            {
                // A CategoryAxis slot may hold a TValueAxis, which is then measured with the
                // series values like a value axis.
                SelectNamespace = PostalCode[CrashReporters].CategoryAxis as TValueAxis;
                if (SelectNamespace != null)
                {
                    EmitArrayNew(true, OldNode, IsByReference, CrashReporters, SubjectFormat[CrashReporters], SelectNamespace);
                    FindMember(SubjectFormat, SelectNamespace, CrashReporters);
                }

                ScopeMemberName = PostalCode[CrashReporters].CategoryAxis as TCategoryAxis;
                if (ScopeMemberName != null)
                {
                    Delete6(OldNode, IsByReference, CrashReporters, SubjectFormat[CrashReporters], ScopeMemberName, TimeRange.OptionsDates1904);
                    FindMember(SubjectFormat, ScopeMemberName, CrashReporters);
                    SubjectFormat[CrashReporters].CloudSetup = ScopeMemberName.NumberFormatLinkedToSource;
                }

                // DetailedFlat is set when no branch marked the record SiteUrl, which includes a
                // CategoryAxis of neither type.
                if (!SubjectFormat[CrashReporters].SiteUrl)
                    SubjectFormat[CrashReporters].DetailedFlat = true;
            }
            else
            {
                // A slot with no axis entry has all four display flags turned off.
                SubjectFormat[CrashReporters].ObjectList = false;
                SubjectFormat[CrashReporters].Rotation = false;
                SubjectFormat[CrashReporters].BlobMD5 = false;
                SubjectFormat[CrashReporters].StoppingCts = false;
            }

            if (SubjectFormat[CrashReporters].DoKeywordRole == null)
            {
                SubjectFormat[CrashReporters].DoKeywordRole = (TFlxChartFont)ColorInLow.DefaultAxisFont.Clone();
                SubjectFormat[CrashReporters].DoKeywordRole.Font.Size20 = (int)Math.Round(ColorInLow.DefaultAxisFont.Font.Size20 * ColorInLow.DefaultAxisFont.Scale);
            }

            // Takes the opposite of the value-axis record's Colorizer flag, which MakeRequestFor
            // sets for horizontal bars, so Backend needs an entry for each slot.
            SubjectFormat[CrashReporters].Colorizer = !Backend[CrashReporters].Colorizer;
            // Records that are no longer Optimize, or that have RelativeUri and categories, are
            // formatted with FormatValue and then placed by IfPost or PlusTest. All others go to
            // IsLeapYear.
            if (!SubjectFormat[CrashReporters].Optimize || (SubjectFormat[CrashReporters].RelativeUri && SubjectFormat[CrashReporters].Command2))
            {
                InvertIfAction InterlacedConstants = new InvertIfAction(TimeRange);
                FormatValue(SubjectFormat[CrashReporters], OldNode, IsByReference, CrashReporters, InterlacedConstants);
                if (SubjectFormat[CrashReporters].RelativeUri)
                    IfPost(FormValues, SubjectFormat[CrashReporters], OldNode, AllRules);
                else
                    this.PlusTest(this.IMPLICIT, AllRules, FormValues, this.Vruler, SubjectFormat[CrashReporters], false);
            }
            else
            {
                this.IsLeapYear(AllRules, SubjectFormat[CrashReporters], CrashReporters, OldNode, IsByReference, FirstExtent);
            }

            ToDateTime(SubjectFormat, CrashReporters);
        }
    }

    /// <summary>
    /// Returns whether the first options group on this axis is a radar chart. Later groups on the
    /// same axis are not checked, and an axis with no group gives false.
    /// </summary>
    private bool SetEndOfFile(int SenderName, TChartOptions[] TypeIsArray)
    {
        for (var EndPosition = 0; EndPosition < TypeIsArray.Length; EndPosition++)
        {
            if (TypeIsArray[EndPosition].AxisNumber == SenderName)
                return TypeIsArray[EndPosition].ChartType == TChartType.Radar;
        }

        return false;
    }

    /// <summary>
    /// True as soon as one non-pie series on the given axis has non-null CategoriesValues.
    /// </summary>
    private bool GetTaskID(ChartSeries[] PropertyList, TChartOptions[] RetryText, int IsCollapsed)
    {
        for (var BinaryFields = 1; BinaryFields <= PropertyList.Length; BinaryFields++)
        {
            var ShellGetFolderLocation = PropertyList[BinaryFields - 1].ChartOptionsIndex;
            var ColumnAnnotation = RetryText[ShellGetFolderLocation];
            if (!HandleResize(ColumnAnnotation.ChartType) && ColumnAnnotation.AxisNumber == IsCollapsed && PropertyList[BinaryFields - 1].CategoriesValues != null)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Merges the range of a flagged second axis into the first used axis. If that changes the
    /// first axis's range and it is not Optimize, the first axis is placed again through PutValue
    /// and, when its FailedMessage is non-zero, DeSerialize.
    /// </summary>
    private void GetCompilation(FavoriteSite[] Inventory, int[] SubscriptionId, InputModel RootNamespace, TUIRectangle CaseLabels)
    {
        if (Inventory == null)
            return;
        // The target is the first record marked SiteUrl, or index 0 when none is.
        var Guard = 0;
        for (var InternetConnection = 0; InternetConnection < Inventory.Length; InternetConnection++)
        {
            if (Inventory[InternetConnection].SiteUrl)
            {
                Guard = InternetConnection;
                break;
            }
        }

        var StopVisit = false;
        for (var ProblemArea = 0; ProblemArea < Inventory.Length; ProblemArea++)
        {
            // Only other records that are both PrivateKey and SiteUrl are merged, and only when
            // their range is not 0..0.
            if (Inventory[ProblemArea].PrivateKey && ProblemArea != Guard && Inventory[ProblemArea].SiteUrl)
            {
                if (Inventory[ProblemArea].GeneratorLock != 0d || Inventory[ProblemArea].CharRight != 0d)
                {
                    // When both records have the same Optimize flag, the target's range is
                    // widened: a target of 0..50 and another axis of -10..80 give -10..80.
                    if (IsBetween(Inventory[ProblemArea], Inventory[Guard]))
                    {
                        if (Inventory[ProblemArea].GeneratorLock < Inventory[Guard].GeneratorLock)
                        {
                            Inventory[Guard].GeneratorLock = Inventory[ProblemArea].GeneratorLock;
                            StopVisit = true;
                        }

                        if (Inventory[ProblemArea].CharRight > Inventory[Guard].CharRight)
                        {
                            Inventory[Guard].CharRight = Inventory[ProblemArea].CharRight;
                            StopVisit = true;
                        }

                        // The larger point count is copied to whichever of the two records has the
                        // smaller one.
                        if (SubscriptionId[ProblemArea] > SubscriptionId[Guard])
                            SubscriptionId[Guard] = SubscriptionId[ProblemArea];
                        else if (SubscriptionId[ProblemArea] < SubscriptionId[Guard])
                            SubscriptionId[ProblemArea] = SubscriptionId[Guard];
                    }

                    // The other record always takes the target's range afterwards, even when
                    // IsBetween was false.
                    Inventory[ProblemArea].GeneratorLock = Inventory[Guard].GeneratorLock;
                    Inventory[ProblemArea].CharRight = Inventory[Guard].CharRight;
                }
            }
        }

        // Nothing is laid out again when the range did not change or the target is Optimize.
        if (!StopVisit || Inventory[Guard].Optimize)
            return;
        PutValue(this.IMPLICIT, CaseLabels, RootNamespace, this.Vruler, Inventory[Guard]);
        if (Inventory[Guard].FailedMessage == 0)
            return;
        DeSerialize(Inventory[Guard]);
    }

    /// <summary>
    /// True when both records have the same Optimize flag.
    /// </summary>
    private bool IsBetween(FavoriteSite MenuBar, FavoriteSite ThisParameter)
    {
        if (MenuBar.Optimize)
            return ThisParameter.Optimize;
        return !ThisParameter.Optimize;
    }

    /// <summary>
    /// Marks the record at LineId as SiteUrl.
    /// </summary>
    private static void FindMember(FavoriteSite[] IsFire, TBaseAxis ReferenceList, int LineId)
    {
        IsFire[LineId].SiteUrl = true;
    }
}
