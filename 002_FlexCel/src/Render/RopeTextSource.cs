/*
 * Lays out and draws chart data labels: it builds each label's text from manual items or from
 * series information (range text, series name, category, value, percentage), measures it, places
 * its box around an anchor, moves it out of overlaps and back inside the drawing area, draws its
 * frame, an optional legend key and the text, and can draw a leader line back to the point.
 * DeleteTaskTest walks the series and points, GetPassword forwards each point to WhenStopped, and
 * WhenStopped calls TestBsonMinKey for the text, CommitAll for the geometry, then IListContains,
 * TestNestedOr, GetJobBuilder and AddFirst. The series array, the optional value and range-text
 * arrays, the drawing surface and the helper in RootRole are shared by all of these. The rectangle
 * set by AddHeader is read by WhenStopped for box sizes and for clamping, and ToClrType can swap
 * the surface and helper between drawing passes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Render
{

    /// <summary>
    /// Adds per-series data to the base label renderer: series, optional value overrides, optional
    /// range texts and a legend-key drawer, all given once to the constructor.
    /// </summary>
    internal class RopeTextSource : OpenIdSelector
    {
        /// <summary>
        /// Series being labelled, indexed by series position; every series-index bound check in
        /// this class is made against its length.
        /// </summary>
        internal FlexCel.Core.ChartSeries[] Transparency;

        /// <summary>
        /// Optional value override indexed [series][point]; when not null, EvenSecondDate reads
        /// values here instead of the series' own DataValues.
        /// </summary>
        private readonly object[][] MonoPowered;
        /// <summary>
        /// Per-series, per-point rich text that Input3 returns for the "range" part of a label;
        /// null outer array, missing rows, out-of-range points and empty text all count as no text.
        /// </summary>
        private readonly FlexCel.Core.TRichString[][] Continuous;

        /// <summary>
        /// Passed as the last argument to every PathPrepender.AcquireChunk call, so it affects how
        /// every number format in this class is resolved.
        /// </summary>
        private readonly bool Bindings;
        /// <summary>
        /// Draws legend keys next to labels; when null, WhenStopped draws no key even if a label
        /// asks for one.
        /// </summary>
        private readonly FlexCel.Render.GenericContext Stdout;

        /// <summary>
        /// Helper that adjusts boxes (ReadOverrides, FindChain) and draws leader lines
        /// (GetAllTypes); ToClrType can replace it.
        /// </summary>
        [FlexCel.Core.Borrower]
        private SetValueReport RootRole;

        /// <summary>
        /// Padding unit scaled by DRightToLeft: CommitAll grows text boxes by half of it sideways
        /// and a quarter of it up and down, so with DRightToLeft 1 that is 2.5 and 1.25 on each
        /// side.
        /// </summary>
        internal const double SYSCOMMAND = 5;


        /// <summary>
        /// Hands the shared chart arguments to the base class and keeps the rest; the arrays are
        /// stored as references, so later changes made by callers to their contents are seen here.
        /// </summary>
        internal RopeTextSource(FlexCel.Render.MemberBase VisibleFlag, FlexCel.Core.ExcelFile ReportedError, FlexCel.Core.IFlxGraphics FireCount, FlexCel.Core.ExcelChart DataType, 
                FlexCel.Core.TUIRectangle PrivateWrite, FlexCel.Core.TUIRectangle IndexCounters, FlexCel.Core.TUIRectangle HandlerStart,
                FlexCel.Core.InsertsEntity Afternoon,
                double SelectedNodes, FlexCel.Core.TChartOptions[] Folders,
                FlexCel.Core.ChartSeries[] ConnectionPool, object[][] DbAccessor, SetValueReport UploadDate,
                bool MoreData, bool AllowDocking,
                bool SearchTerm, FlexCel.Core.TRichString[][] ControlWorkQ, FlexCel.Render.GenericContext EmployerIds)
            : base(VisibleFlag, ReportedError, FireCount, DataType, PrivateWrite, IndexCounters, HandlerStart, Afternoon,
                        SelectedNodes, Folders,
                        MoreData, AllowDocking)
        {
            this.Transparency = ConnectionPool;
            this.MonoPowered = DbAccessor;
            this.Continuous = ControlWorkQ;
            this.RootRole = UploadDate;
            this.Bindings = SearchTerm;
            this.Stdout = EmployerIds;
        }

        /// <summary>
        /// Draws the optional title-style label first, then every point label of each series. For
        /// each series, points are drawn in ascending order until the first point whose anchor X
        /// lies left of its AdhocOutliner.FindNearbyUrl; the tracker then gets AddPropertyKey, and
        /// the remaining points are drawn from the last one back down to that point. For example,
        /// with AutoMappers 4 and point 2 the first match, the order is 0, 1, then 4, 3, 2.
        /// </summary>
        internal void DeleteTaskTest(FlexCel.Core.TDataLabel GrandChildInt,
            SpinFunction StartIndex,
            FlexCel.Core.TUIRectangle[][] Paused
            )
        {
            // The title-style label uses the default title font, no fallback text and no design
            // bounds, so AsJEnumerable places it at its own EnclosingRect.
            if (GrandChildInt != null)
                this.AsJEnumerable(GrandChildInt, null, StdErrStream.DefaultTitleFont, FlexCel.Core.TUIRectangle.Empty, false);

            for (int bar = 0; bar < Transparency.Length; bar++)
            {
                // GenVar can return null for a series, and then that series gets no labels at all.
                LabelMarker chart = StartIndex.GenVar(bar, Transparency[bar].ChartOptionsIndex);
                if (chart != null)
                {
                    // A new overlap tracker is made for each series, so labels of earlier series
                    // are not in it.
                    TimeZoneUtil LabelGeometrySerializers = new();

                    // Starts past the last point, so when no point matches the break below, the
                    // second loop does not run and AddPropertyKey is not called.
                    int firstRightIndex = chart.AutoMappers + 1;
                    // Index -1 gives the default label entry, which is passed to every point as
                    // the fallback label for options the point's own label leaves unset.
                    LetFnExpr Left = chart[-1];
                    for (int kk = 0; kk <= chart.AutoMappers; kk++)
                    {
                        LetFnExpr Right = chart[kk];
                        // The break comes before GetPassword, so the matching point is not drawn
                        // here but is the last point drawn by the descending loop.
                        if (Right != null && Right.AdhocOutliner != null && Right.CallvirtSetter.X < Right.AdhocOutliner.FindNearbyUrl)
                        {
                            firstRightIndex = kk;
                            break;
                        }
                        GetPassword(bar, Right, Left, LabelGeometrySerializers, kk, true, PullWrapped(Paused, Right, kk));
                    }
                    // Called once between the two passes, only when the descending pass has at
                    // least one point.
                    if (firstRightIndex <= chart.AutoMappers)
                        LabelGeometrySerializers.AddPropertyKey();

                    // Runs from the last point down to the first matching one, so points to the
                    // right are drawn in reverse order.
                    for (int kk = chart.AutoMappers; kk >= firstRightIndex; kk--)
                    {
                        LetFnExpr Right = chart[kk];
                        GetPassword(bar, Right, Left, LabelGeometrySerializers, kk, false, PullWrapped(Paused, Right, kk));
                    }
                }
            }
        }

        /// <summary>
        /// Reads ToggleButton[Family][AThing] with bounds checks; a null point, a Family outside
        /// the outer array or an index outside that row gives an empty rectangle. For example,
        /// Family 2 with only two rows gives Empty.
        /// </summary>
        private static FlexCel.Core.TUIRectangle PullWrapped(FlexCel.Core.TUIRectangle[][] ToggleButton, LetFnExpr DerivedPerson, int AThing)
        {
            if (DerivedPerson == null || DerivedPerson.Family < 0 || DerivedPerson.Family >= ToggleButton.Length) return FlexCel.Core.TUIRectangle.Empty;
            if (AThing < 0 || AThing >= ToggleButton[DerivedPerson.Family].Length) return FlexCel.Core.TUIRectangle.Empty;
            return ToggleButton[DerivedPerson.Family][AThing];
        }

        /// <summary>
        /// Forwards one point to WhenStopped, skipping null points, deleted labels and labels whose
        /// SeriesIndex is at or beyond the series count. The options index always comes from the
        /// loop's series, while the series index used for text can come from the label itself. The
        /// fallback text is empty and design mode is off, so a label whose text comes out empty
        /// draws nothing.
        /// </summary>
        private void GetPassword(int TenantName, LetFnExpr Milestone, LetFnExpr Existing, TimeZoneUtil Serializers, int FieldDirection, bool BlargPlus3, FlexCel.Core.TUIRectangle StatusId)
        {
            if (Milestone != null && !Milestone.ConfirmNo.LabelOptions.Deleted && Milestone.ConfirmNo.SeriesIndex < Transparency.Length)
            {
                FlexCel.Core.TFlxChartFont TitleChartFont = FlexCel.Render.StdErrStream.DefaultLabelFont;
                int ser = Milestone.ConfirmNo.SeriesIndex;
                // A negative SeriesIndex means the label keeps no series of its own, so the loop's
                // series is used: SeriesIndex -1 inside series 3 gives 3.
                if (ser < 0) ser = TenantName;

                // Without a default entry no fallback label is passed, and WhenStopped then uses
                // only the point label's own options.
                FlexCel.Core.TDataLabel title = Existing == null ? null : Existing.ConfirmNo;

                this.WhenStopped(Milestone.ConfirmNo, title,
                    ser, Transparency[TenantName].ChartOptionsIndex,
                    Milestone.Reordering, FieldDirection,
                    Milestone.ModeKindImpl, Milestone.Drawing, Milestone.WebSocketFunc,
                    Milestone.UserOnly, Milestone.WwwForm,
                    Milestone,
                    Milestone.RegisterLink,
                    Milestone.Partials,
                    TitleChartFont, Serializers, BlargPlus3,
                    "", false, StatusId);
            }

        }

        /// <summary>
        /// Builds the text of one label and reports an optional value colour. The chart type comes
        /// from the options entry and defaults to Bar when absent, which changes how #N/A is
        /// treated in LoadDefinition. Manual labels go to TimeTest, series-info labels are
        /// assembled from parts in a fixed order, and any other data type gives null. A null result
        /// makes WhenStopped fall back to its replacement text or draw nothing.
        /// </summary>
        internal FlexCel.Core.TRichString TestBsonMinKey(FlexCel.Core.TDataLabel AttemptedValue, FlexCel.Core.TDataLabel LineRange, int AskForEndTime, int Unacknowledged, int ParentSpaceId, double FinalValue, out FlexCel.Core.TUIColor DependencyType)
        {
            DependencyType = FlexCel.Core.TUIColor.Empty;
            FlexCel.Core.TChartType chartType = FlexCel.Core.TChartType.Bar;
            // Unacknowledged is the options index; an index past the end of ResultEmitter leaves
            // the Bar default in place.
            if (this.ResultEmitter != null && Unacknowledged < this.ResultEmitter.Length)
                chartType = this.ResultEmitter[Unacknowledged].ChartType;

            // AttemptedValue must not be null; WhenStopped checks this before calling.
            switch (AttemptedValue.LabelOptions.DataType)
            {
                case FlexCel.Core.TLabelDataValue.Manual:
                    {
                        object[] labels = AttemptedValue.LabelValues;
                        return this.TimeTest(labels, AttemptedValue.NumberFormat, chartType, AskForEndTime, AttemptedValue, ParentSpaceId, LineRange, FinalValue, out DependencyType);
                    }
                case FlexCel.Core.TLabelDataValue.SeriesInfo:
                    {
                        // A label linked to the chart title shows only the series title, formatted
                        // with an empty format; an index out of range or a missing title gives
                        // null.
                        if (AttemptedValue.LinkedTo == FlexCel.Core.TLinkOption.ChartTitle)
                        {
                            object title = null;
                            if (AskForEndTime >= 0 && AskForEndTime < this.Transparency.Length) title = this.Transparency[AskForEndTime].TitleValue;
                            if (title != null)
                            {
                                string format = string.Empty;
                                return this.AddDeleteRoute(title, format, chartType);
                            }
                            return null;
                        }

                        // Parts are joined in this order: range text, series name, category,
                        // value, percentage; the separator defaults to "; " unless the label sets
                        // its own.
                        FlexCel.Core.TRichString sep = new("; ");
                        if (AttemptedValue.LabelOptions.Separator != null)
                            sep = new FlexCel.Core.TRichString(AttemptedValue.LabelOptions.Separator);

                        FlexCel.Core.TRichString Result = null;

                        if (AttemptedValue.LabelOptions.ShowDataLabelsRange)
                        {
                            // This is the first part, so Result is still null here and this branch
                            // only creates the empty result.
                            if (Result == null)
                            {
                                Result = new();
                            }
                            else
                            {
                                Result += sep;
                            }
                            // A missing range text is not treated as an error: the label keeps
                            // going with this part left empty.
                            if (this.Input3(AskForEndTime, ParentSpaceId, out FlexCel.Core.TRichString CellIndicator3))
                            {
                                if (CellIndicator3 != null)
                                    Result += CellIndicator3;
                            }
                        }

                        if (AttemptedValue.LabelOptions.ShowSeriesName)
                        {
                            if (Result == null)
                            {
                                Result = new();
                            }
                            else
                            {
                                Result += sep;
                            }

                            // Unlike the range text, a failed series-name lookup drops the whole
                            // label by returning null.
                            if (!this.DeclineEvent(AskForEndTime, chartType, out FlexCel.Core.TRichString CellReference))
                                return null;

                            if (CellReference != null)
                                Result += CellReference;
                        }

                        if (AttemptedValue.LabelOptions.ShowCategories)
                        {
                            if (Result == null)
                            {
                                Result = new();
                            }
                            else
                            {
                                Result += sep;
                            }

                            // A failed category lookup drops the whole label in the same way.
                            if (!this.OpenFileMethod(AttemptedValue, AskForEndTime, ParentSpaceId, chartType, out FlexCel.Core.TRichString CellRef2))
                                return null;

                            if (CellRef2 != null)
                                Result += CellRef2;
                        }

                        // The value lookup also runs when percentages are shown and FinalValue is
                        // 0, even with values hidden; then its text is discarded, but the call
                        // still sets the colour output and its failure still drops the label.
                        bool ShouldAddValue = AttemptedValue.LabelOptions.ShowValues;

                        if (ShouldAddValue || (AttemptedValue.LabelOptions.ShowPercents && FinalValue == 0))
                        {
                            // The separator is added only when the value text will actually be
                            // appended.
                            if (ShouldAddValue)
                            {
                                if (Result == null)
                                {
                                    Result = new();
                                }
                                else
                                {
                                    Result += sep;
                                }
                            }

                            if (!this.EvenSecondDate(AttemptedValue, LineRange, AskForEndTime, ParentSpaceId, chartType, ShouldAddValue, out FlexCel.Core.TRichString Value, out DependencyType))
                                return null;

                            if (ShouldAddValue && Value != null)
                                Result += Value;
                        }

                        // The percentage goes on a new line instead of after the separator when
                        // categories are shown without values, so a category "East" and 25% come
                        // out as "East", a line break, then "25%".
                        if (AttemptedValue.LabelOptions.ShowPercents)
                        {
                            if (Result == null)
                            {
                                Result = new();
                            }
                            else if (AttemptedValue.LabelOptions.ShowCategories && !AttemptedValue.LabelOptions.ShowValues)
                            {
                                Result += new FlexCel.Core.TRichString("\n");
                            }
                            else
                            {
                                Result += sep;
                            }

                            // A failed percentage format drops the whole label.
                            if (!this.PersistCommit(AttemptedValue, FinalValue, chartType, out FlexCel.Core.TRichString Valid))
                                return null;
                            if (Valid != null)
                                Result += Valid;
                        }

                        // Stays null when no part is switched on, which WhenStopped treats as no
                        // label.
                        return Result;
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Formats FinalValue as a percentage: the label's NumberFormat is resolved through
        /// AcquireChunk, and an empty or null result falls back to "0%", so 0.25 shows as "25%".
        /// Returns false only when formatting gives null.
        /// </summary>
        private bool PersistCommit(FlexCel.Core.TDataLabel TheImage, double Unmute, FlexCel.Core.TChartType Probability, out FlexCel.Core.TRichString SettingName)
        {
            SettingName = null;
            string format = FlexCel.Render.PathPrepender.AcquireChunk(TheImage.NumberFormat, null, null, this.Bindings);
            if (format == null || format.Length == 0) format = @"0%";

            SettingName = this.AddDeleteRoute(Unmute, format, Probability);
            if (SettingName == null)
                return false;

            return true;
        }

        /// <returns>False if there was an error.</returns>
        private bool EvenSecondDate(FlexCel.Core.TDataLabel ParentControls, FlexCel.Core.TDataLabel SelectedNodes, int NumberOfErrors, int DbProvider, FlexCel.Core.TChartType AppDomainID, bool CreatedDate, out FlexCel.Core.TRichString DecimalRange, out FlexCel.Core.TUIColor IsMapReduce)
        {
            // Formats the point's value for the label. Indices out of range give true with null
            // text, so nothing is added but the label survives. False comes only from
            // LoadDefinition returning null, for example for an empty cell set to not plotted. The
            // label's own format wins over the default label's format, and both are combined with
            // the point's DataFormats entry. When ShowPercents is on, the format is left null.
            IsMapReduce = FlexCel.Core.TUIColor.Empty;
            DecimalRange = null;
            if (NumberOfErrors >= 0 && NumberOfErrors < this.Transparency.Length)
            {
                // With the override array present, its row for this series replaces the series'
                // own values.
                object[] dataValues = this.MonoPowered != null ? this.MonoPowered[NumberOfErrors] : this.Transparency[NumberOfErrors].DataValues;
                if (dataValues != null && DbProvider >= 0 && DbProvider < dataValues.Length)
                {
                    string sdf = null;
                    string[] formats = this.Transparency[NumberOfErrors].DataFormats;
                    if (formats != null && DbProvider >= 0 && DbProvider < formats.Length)
                        sdf = formats[DbProvider];

                    string chartFormat = SelectedNodes == null ? "" : SelectedNodes.NumberFormat;
                    // An empty format on the label falls back to the default label's format, and
                    // with no default label to "".
                    string labelFormat = string.IsNullOrEmpty(ParentControls.NumberFormat) ? chartFormat : ParentControls.NumberFormat;

                    string format = null;
                    if (!ParentControls.LabelOptions.ShowPercents)
                        format = PathPrepender.AcquireChunk(labelFormat, sdf, null, Bindings);

                    // Also fills the colour output, which TimeTest uses later to recolour text.
                    DecimalRange = this.LoadDefinition(dataValues[DbProvider], format, AppDomainID, out IsMapReduce);

                    if (DecimalRange == null)
                        return false;

                    // With CreatedDate false the text is blanked only after formatting, so the
                    // caller still gets the colour and the failure check.
                    if (!CreatedDate) DecimalRange = (FlexCel.Core.TRichString)"";
                }
            }
            return true;
        }

        /// <summary>
        /// Formats the category of one point. With a category array, the point's row is joined by
        /// GetIcon; without one, GuidHeap.PutCodePage builds the name from the point index. A
        /// missing category or an out-of-range index gives true with null text; false only comes
        /// when formatting fails.
        /// </summary>
        private bool OpenFileMethod(FlexCel.Core.TDataLabel CONFUSED, int Operator, int PrefixString, FlexCel.Core.TChartType HasPublicKey, out FlexCel.Core.TRichString SpaDuration)
        {
            SpaDuration = null;

            if (Operator >= 0 && Operator < Transparency.Length)
            {
                var categoriesValuesArray = Transparency[Operator].CategoriesValuesArray;
                object categoryValue = null;
                if (categoriesValuesArray != null)
                {
                    // A point index past the rows of the array leaves the value null, so the
                    // category part stays empty.
                    if (PrefixString >= 0 && PrefixString < categoriesValuesArray.GetLength(0))
                        categoryValue = RopeTextSource.GetIcon(categoriesValuesArray, Transparency[Operator].CategoriesFormatsArray, PrefixString, Upgrade);
                }
                else
                {
                    GuidHeap.PutCodePage(null, PrefixString, -1, " ", 1, out _, out string categoryName);
                    categoryValue = categoryName;
                }

                if (categoryValue != null)
                {
                    string sdfc = null;
                    string[] categoryFormats = Transparency[Operator].CategoriesFormats;
                    // A per-point category format is used only when it exists for this point;
                    // otherwise the label format alone is resolved.
                    if (categoryFormats != null && PrefixString >= 0 && PrefixString < categoryFormats.Length)
                        sdfc = categoryFormats[PrefixString];

                    string format = null;
                    // When percentages are shown, no category format is applied and the format
                    // stays null.
                    if (!CONFUSED.LabelOptions.ShowPercents)
                        format = PathPrepender.AcquireChunk(CONFUSED.NumberFormat, sdfc, null, Bindings);

                    SpaDuration = this.AddDeleteRoute(categoryValue, format, HasPublicKey);

                    if (SpaDuration == null)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Joins one row of a two-dimensional category array into a string, formatting each cell
        /// with its own format from OtherIds when that cell exists there and "" otherwise. A space
        /// goes in only once the builder already holds text, so {"North", "Q1"} gives "North Q1"
        /// and {"", "Q1"} gives "Q1".
        /// </summary>
        internal static string GetIcon(object[,] ToplevelTypes, string[,] OtherIds, int Performers, FlexCel.Core.ExcelFile SubscriptionId)
        {
            StringBuilder Programs = new();

            for (int j = 0; j < ToplevelTypes.GetLength(1); j++)
            {
                if (Programs.Length > 0) Programs.Append(' ');
                FlexCel.Core.TUIColor color = FlexCel.Core.TUIColor.Empty;
                string sdf = "";
                if (OtherIds != null && Performers < OtherIds.GetLength(0) && j < OtherIds.GetLength(1))
                    sdf = OtherIds[Performers, j];

                Programs.Append(FlexCel.Core.Logger.MakeResult(FlexCel.Core.TFlxNumberFormat.AliasedType(ToplevelTypes[Performers, j], sdf, ref color, SubscriptionId, false, "")));
            }
            return Programs.ToString();
        }

        /// <returns>False if there was an error.</returns>
        private bool DeclineEvent(int FloatProperty, FlexCel.Core.TChartType IsVirtual, out FlexCel.Core.TRichString PrimaryKey)
        {
            // Formats the series name from the series' TitleValue and SeriesNumber through
            // GenericContext.GetTcpStats, using a format resolved from an empty string. A missing
            // name gives true with null text; false only comes when formatting returns null.
            PrimaryKey = null;

            object Title = null;
            if (FloatProperty >= 0 && FloatProperty < Transparency.Length) Title = FlexCel.Render.GenericContext.GetTcpStats(Transparency[FloatProperty].TitleValue, Transparency[FloatProperty].SeriesNumber);
            if (Title != null)
            {
                string format = FlexCel.Render.PathPrepender.AcquireChunk(string.Empty, null, null, Bindings);

                PrimaryKey = this.AddDeleteRoute(Title, format, IsVirtual);
                if (PrimaryKey == null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the range text for a series and point. True means the text exists and is not
        /// empty. Bound failures give false with null, but an empty rich string in the array gives
        /// false while still handing that empty text out.
        /// </summary>
        private bool Input3(int IsUnrealized, int TypeId, out FlexCel.Core.TRichString MethodToken)
        {
            if (this.Continuous == null)
            {
                MethodToken = null;
                return false;
            }
            if (IsUnrealized < 0 || IsUnrealized >= this.Continuous.Length
                || this.Continuous[IsUnrealized] == null || TypeId < 0 || TypeId >= this.Continuous[IsUnrealized].Length)
            {
                MethodToken = null;
                return false;
            }

            MethodToken = Continuous[IsUnrealized][TypeId];
            return MethodToken != null && !MethodToken.IsEmpty;
        }

        /// <returns>null if there are no values. If there are values, but nothing is returned, result will not be null, but empty.</returns>
        private FlexCel.Core.TRichString TimeTest(object[] ColorOutLow, string AdapterType, FlexCel.Core.TChartType SystemState, int SpaRoom7, FlexCel.Core.TDataLabel HttpsRequired, int MsDateUtc, FlexCel.Core.TDataLabel FrameIndex, double HasCoordinates, out FlexCel.Core.TUIColor OnFailure)
        {
            // Joins the items of a manual label with single spaces. Plain rich strings are added
            // as they are; drawing rich strings have their field placeholders filled from the
            // series; any other object is formatted with AdapterType. It returns null only for a
            // null or empty item array; otherwise the result may be empty. Offsets of drawing-text
            // segments with no explicit fill are recorded so they can take the value colour at the
            // end.
            FlexCel.Core.TUIColor Local_MyFontColor = FlexCel.Core.TUIColor.Empty;

            // Character offsets in Result where uncoloured drawing-text segments begin.
            HashSet<int> TransitionDetails = new();

            if (ColorOutLow == null || ColorOutLow.Length == 0)
            {
                OnFailure = Local_MyFontColor;
                return null;
            }

            // Starts empty rather than null, so a non-empty array never yields null even if every
            // item is skipped.
            FlexCel.Core.TRichString Result = (FlexCel.Core.TRichString)"";
            for (int  i = 0; i < ColorOutLow.Length; i++)
            {
                if (ColorOutLow[i] is FlexCel.Core.TRichString rs)
                {
                    if (!rs.IsEmpty)
                    {
                        // A space goes in only between pieces that are not empty, so empty items
                        // leave no double spaces.
                        if (Result.Length > 0)
                            Result += (FlexCel.Core.TRichString)" ";
                        Result += rs;
                    }

                }
                else if (ColorOutLow[i] is FlexCel.Core.TDrawingRichString RichString2007)
                {
                    if (!RichString2007.IsEmpty)
                    {
                        if (Result.Length > 0) Result += (FlexCel.Core.TRichString)" ";

                        FlexCel.Core.TShapeFont ShapeFont = null;
                        // The label's own font is the default for runs that set none; without one
                        // the default label font is used.
                        FlexCel.Core.TFlxFont DefaultFont = HttpsRequired.TextOptions.Font == null ? StdErrStream.DefaultLabelFont.Font : HttpsRequired.TextOptions.Font.Font;

                        if (RichString2007.ParagraphCount > 0)
                        {
                            if (RichString2007.Paragraph(0).Properties.DefaultTextRunProperties.Fill == null
                                && (RichString2007.Paragraph(0).TextRunCount == 0 || RichString2007.Paragraph(0).TextRun(0).TextProperties.Fill == null))
                            {
                                // Recorded after the separating space is added, so the offset
                                // points at the first character of this segment: with "Total"
                                // already in Result, the space makes it 6 long and 6 is recorded.
                                TransitionDetails.Add(Result.Length);
                            }
                        }

                        // The callback fills each field by name using the same lookups as the
                        // series-info path; a failed lookup gives an empty field instead of
                        // dropping the label.
                        Result += RichString2007.ToRichString(Upgrade, ShapeFont , DefaultFont , (string ChannelType) =>
                        {
                            switch (ChannelType)
                            {
                                case "CELLRANGE":
                                    {
                                        if (this.Input3(SpaRoom7, MsDateUtc, out FlexCel.Core.TRichString Series))
                                            return Series;
                                        break;
                                    }
                                case "SERIESNAME":
                                    {
                                        if (this.DeclineEvent(SpaRoom7, SystemState, out FlexCel.Core.TRichString Category))
                                            return Category;
                                        break;
                                    }
                                case "CATEGORYNAME":
                                case "XVALUE":
                                    {
                                        if (this.OpenFileMethod(HttpsRequired, SpaRoom7, MsDateUtc, SystemState, out FlexCel.Core.TRichString X2))
                                            return X2;
                                        break;
                                    }
                                case "YVALUE":
                                case "VALUE":
                                    {
                                        // With values hidden, EvenSecondDate blanks the text, so a
                                        // VALUE field renders empty, but its colour is still
                                        // stored in Local_MyFontColor for the recolouring below.
                                        bool ShouldAddValue = HttpsRequired.LabelOptions.ShowValues;

                                        if (this.EvenSecondDate(HttpsRequired, FrameIndex, SpaRoom7, MsDateUtc, SystemState, ShouldAddValue, out FlexCel.Core.TRichString Y2, out Local_MyFontColor))
                                            return Y2;
                                        break;
                                    }
                                case "PERCENTAGE":
                                    {
                                        if (this.PersistCommit(HttpsRequired, HasCoordinates, SystemState, out FlexCel.Core.TRichString Valid2))
                                            return Valid2;
                                        break;
                                    }
                            }

                            // Unknown field names and failed lookups both render as empty text.
                            return (FlexCel.Core.TRichString)"";
                        }
                        , true);
                    }
                }
                else
                {
                    if (ColorOutLow[i] != null)
                    {
                        // Items that format to null or empty text add nothing, not even a
                        // separator.
                        FlexCel.Core.TRichString Value = this.AddDeleteRoute(ColorOutLow[i], AdapterType, SystemState);
                        if (Value != null && !Value.IsEmpty)
                        {
                            if (Result.Length > 0)
                                Result += (FlexCel.Core.TRichString)" ";
                            Result += Value;
                        }
                    }
                }
            }

            // Recolours only when a value colour was found, and only runs that start exactly at a
            // recorded offset, so runs that begin later inside such a segment keep their colour.
            if (!Local_MyFontColor.IsEmpty)
            {
                for (int j = 0; j <Result.RTFRunCount; j++)
                {
                    if (TransitionDetails.Contains(Result.RTFRun(j).FirstChar))
                    {
                        // Copies the run's font, gives it the value colour and registers it with
                        // AddFont, then points the run at the index returned.
                        FlexCel.Core.TFlxFont colorPatch = this.Upgrade.GetFont(Result.RTFRun(j).FontIndex);
                        colorPatch.Color = (FlexCel.Core.TExcelColor)Local_MyFontColor;
                        Result.SetRTFRun(Upgrade, j, new FlexCel.Core.TRTFRun(Result.RTFRun(j).FirstChar, this.Upgrade.AddFont(colorPatch)));
                    }
                }
            }

            OnFailure = Local_MyFontColor;
            return Result;
        }

        /// <summary>
        /// Formats a value the same way as LoadDefinition but drops the colour.
        /// </summary>
        private FlexCel.Core.TRichString AddDeleteRoute(object Ethnicity, string SomeDate, FlexCel.Core.TChartType Pathname)
        {
            return this.LoadDefinition(Ethnicity, SomeDate, Pathname, out FlexCel.Core.TUIColor _);
        }

        /// <returns>null if there was an error.</returns>
        private FlexCel.Core.TRichString LoadDefinition(object KeysAsStrings, string CurrentType, FlexCel.Core.TChartType ExceptionType, out FlexCel.Core.TUIColor PreviousChar)
        {
            // Formats one cell value for a label; null means the label part failed. Empty cells
            // follow StdErrStream.PlotEmptyCells: not plotted gives null, zero formats 0, and any
            // other mode goes on to format the null value. #N/A gives null except on Bar charts,
            // where it goes on to be formatted as the error itself; any other error value is shown
            // as a formatted 0.
            PreviousChar = FlexCel.Core.TUIColor.Empty;

            bool skipNA = ExceptionType == FlexCel.Core.TChartType.Bar;
            if (KeysAsStrings == null)
            {
                switch (StdErrStream.PlotEmptyCells)
                {
                    case FlexCel.Core.TPlotEmptyCells.NotPlotted:
                        return null;
                    case FlexCel.Core.TPlotEmptyCells.Zero:
                        return FlexCel.Core.TFlxNumberFormat.NewLines1((object)0, CurrentType, ref PreviousChar, Upgrade, default(Disable), false, false);
                }
            }

            if (FlexCel.Core.FlxUtils.IsValType(KeysAsStrings, out FlexCel.Core.TFlxFormulaErrorValue NextRanges))
            {
                if (NextRanges == FlexCel.Core.TFlxFormulaErrorValue.ErrNA)
                {
                    if (!skipNA) return null;
                }
                else
                {
                    return FlexCel.Core.TFlxNumberFormat.NewLines1((object)0, CurrentType, ref PreviousChar, Upgrade, default(Disable), false, false);
                }
            }

            return FlexCel.Core.TFlxNumberFormat.AliasedType(KeysAsStrings, CurrentType, ref PreviousChar, Upgrade, false, "");
        }

        /// <summary>
        /// One fifth of the width: a box 100 wide gives 20. Used as the default label box width.
        /// </summary>
        internal static double Prepend(FlexCel.Core.TUIRectangle RogueProperty)
        {
            return RogueProperty.Width / 5;
        }
        /// <summary>
        /// Works out the label box and its edge flags. With a manual layout, CalcRect places the
        /// box from the zero point, and Factor modes take the width as one fifth of KeysAsRegexs
        /// and the height as its full height; the Edge flags say the position is an edge, not a
        /// corner. Without a manual layout, ConventionsAre gives the position and the box is one
        /// fifth of LuisServiceIds wide and as tall as it.
        /// </summary>
        internal static FlexCel.Render.ProcSym32 SendChange(FlexCel.Core.TUIRectangle KeysAsRegexs, FlexCel.Core.TUIRectangle LuisServiceIds, FlexCel.Core.TUIRectangle TypeFormat, FlexCel.Core.TPointF IsApproved, FlexCel.Core.TDataLabel FormattingType, double ReadRole, double HasContent, bool NumericValue)
        {
            if (FormattingType.PositionZeroBased.HasValue)
            {
                FlexCel.Core.TChartRelativeRectangle srcRect = FormattingType.PositionZeroBased.Value;

                FlexCel.Core.TPointF zeroPoint = new(IsApproved.X, IsApproved.Y);
                FlexCel.Core.TUIRectangle srcRectX = srcRect.CalcRect(zeroPoint, KeysAsRegexs, ReadRole, HasContent);

                double width = (srcRect.WidthMode == FlexCel.Core.TChartLayoutMode.Factor) ? RopeTextSource.Prepend(KeysAsRegexs) : srcRectX.Width;
                double height = (srcRect.HeightMode == FlexCel.Core.TChartLayoutMode.Factor) ? KeysAsRegexs.Height : srcRectX.Height;

                return new FlexCel.Render.ProcSym32(new FlexCel.Core.TUIRectangle(srcRectX.X, srcRectX.Y, width, height),
                    srcRect.XMode == FlexCel.Core.TChartLayoutMode.Edge,
                    srcRect.YMode == FlexCel.Core.TChartLayoutMode.Edge);
            }

            FlexCel.Core.TPointF Position = RopeTextSource.ConventionsAre(FormattingType.PositionXls, KeysAsRegexs,
                LuisServiceIds, TypeFormat, IsApproved, ReadRole, HasContent,
                NumericValue);

            return new FlexCel.Render.ProcSym32(new FlexCel.Core.TUIRectangle(Position.X, Position.Y, RopeTextSource.Prepend(LuisServiceIds), LuisServiceIds.Height));
        }

        /// <summary>
        /// Turns a stored label position into a point. On the 0–4000 scale it is a fraction of
        /// ElementNames: X 2000 on Left 10, Width 200 gives 110. Otherwise the offset is counted in
        /// thousandths of AdditionalInfo's size from FriendId, signed by the direction factors and
        /// clamped into FirstInWins. For example X 50, direction 1, width 400, offset 250 gives
        /// 150, which a Right of 120 cuts back to 120.
        /// </summary>
        private static FlexCel.Core.TPointF ConventionsAre(FlexCel.Core.TXlsChartLabelPosition Mirror, FlexCel.Core.TUIRectangle FirstInWins,
            FlexCel.Core.TUIRectangle ElementNames,
            FlexCel.Core.TUIRectangle AdditionalInfo,
            FlexCel.Core.TPointF FriendId,
            double NestedDocument, double Instagram, bool SummaryEvents)
        {
            if (Mirror.PointIs0to4000)
            {
                return new FlexCel.Core.TPointF(
                        ElementNames.Left + ElementNames.Width * Mirror.Point.X / 4000,
                        ElementNames.Top + ElementNames.Height * Mirror.Point.Y / 4000);
            }

            // When SummaryEvents is set, the axes are swapped and both directions are flipped.
            double directionX = SummaryEvents ? -NestedDocument : NestedDocument;
            double directionY = SummaryEvents ? -Instagram : Instagram;

            double offsetX = SummaryEvents ? Mirror.Point.Y : Mirror.Point.X;
            double offsetY = SummaryEvents ? Mirror.Point.X : Mirror.Point.Y;

            double x = FriendId.X + directionX * AdditionalInfo.Width * offsetX / 1000;
            if (x < FirstInWins.X) x = FirstInWins.X;
            if (x > FirstInWins.Right) x = FirstInWins.Right;

            double y = FriendId.Y + directionY * AdditionalInfo.Height * offsetY / 1000;
            if (y < FirstInWins.Y) y = FirstInWins.Y;
            if (y > FirstInWins.Bottom) y = FirstInWins.Bottom;

            return new FlexCel.Core.TPointF(x, y);
        }

        /// <param name="IsInDesignTool">When true, IsDisplayClass should have the value of where the item should be redered.</param>
        internal void AsJEnumerable(FlexCel.Core.TDataLabel IsInstance, string ReplaceWith, FlexCel.Core.TFlxChartFont MyChild, FlexCel.Core.TUIRectangle IsDisplayClass, bool IsInDesignTool)
        {
            // A missing label, missing options, a deleted label or missing text options all mean
            // nothing is drawn.
            if (IsInstance == null) return;

            if (IsInstance.LabelOptions == null || IsInstance.LabelOptions.Deleted) return;

            if (IsInstance.TextOptions == null) return;

            FlexCel.Core.TUIRectangle Bounds;
            // In design mode the caller's bounds are used; otherwise the label is placed at the
            // EnclosingRect that a previous WhenStopped stored on it.
            if (IsInDesignTool)
            {
                Bounds = IsDisplayClass;
            }
            else
            {
                Bounds = IsInstance.EnclosingRect;
            }

            // Draws one standalone label with its own tracker: options index 0, point 0, no anchor
            // point (so no leader line), no FloatAuto adjustments, the given font and ReplaceWith
            // as fallback text.
            TimeZoneUtil LabelGeometrySerializers = new();
            WhenStopped(IsInstance, null, IsInstance.SeriesIndex, 0, new FlexCel.Render.ProcSym32(Bounds), 0, 0, StoreColor.AssemblyRefOS, SimpleQuantity.Define, 0, 0, null, null, null, MyChild, LabelGeometrySerializers, true, ReplaceWith, IsInDesignTool, FlexCel.Core.TUIRectangle.Empty);
        }

        /// <summary>
        /// Prints a label.
        /// </summary>
        /// <param name="SaveAs">Label Provider.</param>
        /// <param name="Jersey">Default Label Provider to use for option in SaveAs that may be null.</param>
        /// <param name="UrlPathSegment">Series Index.</param>
        /// <param name="MethodCount">Options Index</param>
        /// <param name="NamespaceName">Enclosing Box for the label.</param>
        /// <param name="ChunkFooter">Index of the data point this label belongs to.</param>
        /// <param name="Publisher">The actual value the label will show.</param>
        /// <param name="MagicDate">How to Enlarge Box</param>
        /// <param name="Timezone">How to Enlarge Box</param>
        /// <param name="TotalIndexSize">Enlargement Factor</param>
        /// <param name="SignUpLinkText">Enlargement Factor</param>
        /// <param name="Strict">If not null, a line linking the label to this point might be drawn.</param>
        /// <param name="CanonicalUrl">Overlap Engine.</param>
        /// <param name="PositionMode">Whether we can move result beyond anoter text or not.</param>
        /// <param name="Surname">Forces to position the label even if it is outside draw area.</param>
        internal void WhenStopped(FlexCel.Core.TDataLabel SaveAs, FlexCel.Core.TDataLabel Jersey,
            int UrlPathSegment, int MethodCount, FlexCel.Render.ProcSym32 NamespaceName, int ChunkFooter, double Publisher,
            FlexCel.Render.StoreColor MagicDate, FlexCel.Render.SimpleQuantity Timezone, double TotalIndexSize, double SignUpLinkText,
            FlexCel.Render.LetFnExpr Strict, FlexCel.Render.FloatAuto Envelope, FlexCel.Render.FloatAuto ClientCorrId,
            FlexCel.Core.TFlxChartFont AnotherInt, FlexCel.Render.TimeZoneUtil CanonicalUrl, bool PositionMode, string SpaRoom8,
            bool Surname,
            FlexCel.Core.TUIRectangle ValidationData)
        {
            // Order matters below: text first, then layout, relocation, overlap shift, clamping,
            // frame, legend key, text and finally the leader line, each step using rectangles
            // moved by the ones before.
            if (SaveAs == null) return;

            int rotation = 0;
            // Unless the enlargement modes are the defaults, the box is resized from the
            // RetryButton rectangle: one fifth of its width and its full height.
            if (MagicDate != FlexCel.Render.StoreColor.AssemblyRefOS) NamespaceName.InvalidAclType.Width = RopeTextSource.Prepend(RetryButton);
            if (Timezone != FlexCel.Render.SimpleQuantity.Define) NamespaceName.InvalidAclType.Height = RetryButton.Height;

            FlexCel.Core.THFlxAlignment HAlign = FlexCel.Core.THFlxAlignment.center;
            FlexCel.Core.TVFlxAlignment VAlign = FlexCel.Core.TVFlxAlignment.center;

            // Alignment and rotation start centred at 0, are taken from the default label, and are
            // then overridden by the label's own text options.
            if (Jersey != null && Jersey.TextOptions != null)
            {
                HAlign = Jersey.TextOptions.HAlign;
                VAlign = Jersey.TextOptions.VAlign;
                if (Jersey.TextOptions.Rotation.HasValue) rotation = Jersey.TextOptions.Rotation.Value;
            }

            if (SaveAs.TextOptions != null)
            {
                HAlign = SaveAs.TextOptions.HAlign;
                VAlign = SaveAs.TextOptions.VAlign;
                if (SaveAs.TextOptions.Rotation.HasValue) rotation = SaveAs.TextOptions.Rotation.Value;
            }

            FlexCel.Core.TUIFont LeftMost;
            FlexCel.Core.TUITextDecoration TestDatabase;

            // The label's own font wins, then the caller's font, then the default label font; the
            // size is scaled by DRightToLeft.
            if (SaveAs.TextOptions != null && SaveAs.TextOptions.Font != null)
            {
                LeftMost = this.Unchanged.VisitNewLine(SaveAs.TextOptions.Font.Font, SaveAs.TextOptions.Font.Scale * this.DRightToLeft);
                TestDatabase = FlexCel.Core.ExcelFont.ConvertTextDecoration(SaveAs.TextOptions.Font.Font);
            }
            else
            {
                FlexCel.Core.TFlxChartFont workFont = FlexCel.Render.StdErrStream.DefaultLabelFont;
                if (AnotherInt != null) workFont = AnotherInt;
                LeftMost = this.Unchanged.VisitNewLine(workFont.Font, workFont.Scale * this.DRightToLeft);
                TestDatabase = FlexCel.Core.ExcelFont.ConvertTextDecoration(workFont.Font);
            }

            FlexCel.Core.TUIColor ColorResult;

            //Get The Label
            FlexCel.Core.TRichString Label = this.TestBsonMinKey(SaveAs, Jersey, UrlPathSegment, MethodCount, ChunkFooter, Publisher, out ColorResult);
            // With no text and no replacement text the method returns before storing
            // EnclosingRect, so the label keeps its earlier bounds.
            if (Label == null || string.IsNullOrEmpty(Label.Value))
            {
                if (string.IsNullOrEmpty(SpaRoom8)) return; //no label
                Label = new FlexCel.Core.TRichString(SpaRoom8);
            }

            FlexCel.Core.TTextAndUnicodeInfo StringInfo = new(Label, FlexCel.Core.TFlxReadingOrder.Context);
            if (StringInfo.Text == null) return;

            double Alpha, SinFrame, CosFrame, SinFrameNeg, CosFrameNeg, Beta, SinBeta, CosBeta, WarmLevel, NearestNeighbor;
            bool IsRotated;
            bool HAlignFlag;

            FlexCel.Core.TUISize ChangeString;
            FlexCel.Render.ErrorType CurveAddress;
            FlexCel.Render.ScreenFunction DisplayMessage;

            FlexCel.Render.Analytics Assessment;
            FlexCel.Render.Panorama IntroductionLink;

            // Rotation is in degrees; Beta stays 0, so SinBeta is 0 and CosBeta is 1 in every
            // later call.
            Alpha = FlexCel.Render.HtmlStylizer.RemoveSegment(rotation, out IsRotated, false);
            SinFrame = Math.Sin(Alpha * Math.PI / 180);
            CosFrame = Math.Cos(Alpha * Math.PI / 180);
            SinFrameNeg = Math.Sin(-Alpha * Math.PI / 180);
            CosFrameNeg = Math.Cos(-Alpha * Math.PI / 180);
            Beta = 0;
            SinBeta = Math.Sin(Beta * Math.PI / 180);
            CosBeta = Math.Cos(Beta * Math.PI / 180);

            //Get Horizontal and Vertical Alignment.
            Assessment = FlexCel.Render.Analytics.Register;
            IntroductionLink = FlexCel.Render.Panorama.BitwiseOr;
            FlexCel.Render.HtmlStylizer.KeptRecords(HAlign, ref Assessment, out HAlignFlag);
            FlexCel.Render.HtmlStylizer.AsMapKeys(VAlign, Beta, ref IntroductionLink);

            // Splits and measures the text against the box width; when it produces no lines,
            // nothing is drawn.
            FlexCel.Render.Output1.ResolveType(this.ScheduleField, this.Unchanged, this.DRightToLeft, NamespaceName.InvalidAclType, 0.5,
                true, Beta, IsRotated, StringInfo, LeftMost, null, out ChangeString, out CurveAddress, out DisplayMessage);

            // No lines means nothing to place, so the method returns before touching
            // EnclosingRect.
            if (CurveAddress.Count <= 0) return;

            FlexCel.Core.TUIRectangle TextRectangle;
            double[] PointPerNamespace;
            double[] PointPerNamespaceWithMargins;
            FlexCel.Core.TUIRectangle RotExtendedRect;

            // CommitAll gives the text rectangle, line coordinates and rotated bounds plus pending
            // offsets; BuildRegex applies those offsets, and they are then reset to 0 so later
            // calls shift only by new offsets.
            this.CommitAll(ref NamespaceName.InvalidAclType, MagicDate, Timezone, TotalIndexSize, SignUpLinkText, VAlign, HAlignFlag,
                    StringInfo, IsRotated, SinFrameNeg, CosFrameNeg, ChangeString, CurveAddress, ref Assessment, IntroductionLink, out PointPerNamespace,
                    out PointPerNamespaceWithMargins, out TextRectangle, out RotExtendedRect, out WarmLevel, out NearestNeighbor);

            FlexCel.Render.Output1.BuildRegex(ref TextRectangle, PointPerNamespace, PointPerNamespaceWithMargins, WarmLevel, NearestNeighbor);
            FlexCel.Render.Output1.BuildRegex(ref RotExtendedRect, null, null, WarmLevel, NearestNeighbor);
            WarmLevel = 0;
            NearestNeighbor = 0;

            bool FrameSend = false;
            // For automatic positions, when any corner of the text falls outside the anchor's
            // angular range, the alternate box and layout values from the anchor are used and the
            // layout is redone; FrameSend records that this happened.
            if (FlexCel.Render.RopeTextSource.SearchMulti(SaveAs.LabelOptions.Position) &&
                Strict != null && Strict.AdhocOutliner != null && !FlexCel.Render.RopeTextSource.AsByteArray(TextRectangle, Strict.AdhocOutliner.FindNearbyUrl, Strict.AdhocOutliner.Time24Hour, Strict.AdhocOutliner.ConditionRole, Strict.AdhocOutliner.JobgroupField, Strict.AdhocOutliner.WithSource))
            {
                NamespaceName.InvalidAclType = Strict.AdhocOutliner.TwitterReaders;
                if (MagicDate != FlexCel.Render.StoreColor.AssemblyRefOS) NamespaceName.InvalidAclType.Width = RopeTextSource.Prepend(RetryButton);
                if (Timezone != FlexCel.Render.SimpleQuantity.Define) NamespaceName.InvalidAclType.Height = RetryButton.Height;

                this.CommitAll(ref NamespaceName.InvalidAclType, Strict.AdhocOutliner.LinePosition, Strict.AdhocOutliner.ByRefSym, Strict.AdhocOutliner.TailableCursor, Strict.AdhocOutliner.MeasureTime,VAlign,
                    HAlignFlag, StringInfo, IsRotated, SinFrameNeg, CosFrameNeg, ChangeString, CurveAddress, ref Assessment, IntroductionLink, out PointPerNamespace,
                    out PointPerNamespaceWithMargins, out TextRectangle, out RotExtendedRect, out WarmLevel, out NearestNeighbor);

                FlexCel.Render.Output1.BuildRegex(ref TextRectangle, PointPerNamespace, PointPerNamespaceWithMargins, WarmLevel, NearestNeighbor);
                FlexCel.Render.Output1.BuildRegex(ref RotExtendedRect, null, null, WarmLevel, NearestNeighbor);
                WarmLevel = 0;
                NearestNeighbor = 0;
                FrameSend = true;
            }

            bool LabelMoved = false;
            // The overlap shift runs only for automatic positions, when the tracker's CreateMargin
            // is true, when the label was relocated above, and when OpenExisting reports an
            // overlap.
            if ((FlexCel.Render.RopeTextSource.SearchMulti(SaveAs.LabelOptions.Position) && CanonicalUrl.CreateMargin()) &
                FrameSend &&
                CanonicalUrl.OpenExisting(TextRectangle))
            {
                CanonicalUrl.TestHashed(Strict.AdhocOutliner.FindNearbyUrl, Strict.AdhocOutliner.Time24Hour, TextRectangle, out WarmLevel, out NearestNeighbor, PositionMode);

                // The shift is cut so the moved text stays inside RetryButton: X 5 with a shift of
                // -10 and a left bound of 0 becomes a shift of -5.
                if (TextRectangle.X + WarmLevel < RetryButton.X)
                    WarmLevel = RetryButton.X - TextRectangle.X;
                if (TextRectangle.Y + NearestNeighbor < RetryButton.Y)
                    NearestNeighbor = RetryButton.Y - TextRectangle.Y;
                if (TextRectangle.Right + WarmLevel > RetryButton.Right)
                    WarmLevel = RetryButton.Right - TextRectangle.Right;
                if (TextRectangle.Bottom + NearestNeighbor > RetryButton.Bottom)
                    NearestNeighbor = RetryButton.Bottom - TextRectangle.Bottom;

                NamespaceName.InvalidAclType.X += WarmLevel;
                NamespaceName.InvalidAclType.Y += NearestNeighbor;

                LabelMoved = true;

                FlexCel.Render.Output1.BuildRegex(ref TextRectangle, PointPerNamespace, PointPerNamespaceWithMargins, WarmLevel, NearestNeighbor);
                FlexCel.Render.Output1.BuildRegex(ref RotExtendedRect, null, null, WarmLevel, NearestNeighbor);
                WarmLevel = 0;
                NearestNeighbor = 0;
            }

            // The final text rectangle is handed to the tracker here, after all moves, so later
            // labels of this series are checked against where this one ends up.
            CanonicalUrl.BlogCodeSample(TextRectangle);
            // The helper adjusts the box and shifts the lines only when one of the two FloatAuto
            // values has Customers set and the box has neither Attempt nor MotionUtil set; the
            // rotated rect is adjusted with throwaway line arrays.
            if ((Envelope != null && Envelope.Customers) || (ClientCorrId != null && ClientCorrId.Customers))
            {
                if (!NamespaceName.Attempt && !NamespaceName.MotionUtil)
                {
                    this.RootRole.ReadOverrides(Envelope, ClientCorrId, ref NamespaceName.InvalidAclType);
                    this.RootRole.FindChain(Envelope, ClientCorrId, ref TextRectangle, ref PointPerNamespace, ref PointPerNamespaceWithMargins, CurveAddress, SinBeta, CosBeta);
                    double[] dummyX = null;
                    double[] dummyY = null;
                    this.RootRole.FindChain(Envelope, ClientCorrId, ref RotExtendedRect, ref dummyX, ref dummyY, CurveAddress, SinBeta, CosBeta);
                }
            }
            // Stored before the visibility check, so a label skipped as fully outside still
            // records its bounds and angle.
            SaveAs.EnclosingRect = RotExtendedRect;
            SaveAs.EnclosingRectRotation = Alpha;

            bool DoRotate = Alpha != 0;

            // Unless drawing is forced, a label entirely outside PermitOnly is skipped, and one
            // partly outside is shifted back in.
            if (!Surname)
            {
                FlexCel.Core.TUIRectangle Bounds = TextRectangle;
                if (Bounds.FullyOutside(this.PermitOnly)) return;
                this.IListContains(Bounds, ref TextRectangle, ref RotExtendedRect, ref NamespaceName.InvalidAclType, ref PointPerNamespace, ref PointPerNamespaceWithMargins, ref LabelMoved);
            }

            // A label without its own frame takes the default label's frame.
            FlexCel.Core.TDataLabel Retail = (SaveAs.Frame == null && Jersey != null) ? Jersey : SaveAs;
            FlexCel.Core.TUIRectangle ExtendedRect2 = NamespaceName.InvalidAclType;
            FlexCel.Core.TPointF Center = new(TextRectangle.Left + TextRectangle.Width / 2, TextRectangle.Top + TextRectangle.Height / 2);
            // The surface is rotated about the text centre; SaveState is paired with the
            // RestoreState after the text is drawn.
            if (DoRotate)
            {
                this.ScheduleField.SaveState();
                this.ScheduleField.Rotate(Center.X, Center.Y, Alpha);
            }

            //Actual legend display
            if (this.Stdout != null && SaveAs.LabelOptions.ShowLegendKey)
            {
                // The legend key is placed left of the text, which moves right by the key space:
                // 19.2 plus the key width when ContainsGetter is true for the options, otherwise
                // twice the key width. Its top lines up with the first text line, at (line value
                // minus key width) / 2 plus a quarter of the padding unit below the text top.
                FlexCel.Core.TUISize EnvelopeUris = this.Stdout.CompleteDialog(LeftMost);

                double legendTop = CurveAddress == null || CurveAddress.Count == 0 ? TextRectangle.Top : TextRectangle.Top + (CurveAddress[0].SpecialName - EnvelopeUris.Width) / 2 + RopeTextSource.SYSCOMMAND * this.DRightToLeft / 4;
                double legendWidth = GenericContext.ContainsGetter(this.ResultEmitter[MethodCount]) ?
                        19.2 + EnvelopeUris.Width :
                        EnvelopeUris.Width + EnvelopeUris.Width;


                TextRectangle.Offset(legendWidth, 0);
                RotExtendedRect.Offset(legendWidth, 0);
                ExtendedRect2 = new FlexCel.Core.TUIRectangle(ExtendedRect2.Left + legendWidth, ExtendedRect2.Top, ExtendedRect2.Width, ExtendedRect2.Height);

                // Only X coordinates move, so the horizontal line positions shift while the
                // vertical ones stay as they are.
                for (int n = 0; n < PointPerNamespace.Length; n++)
                    PointPerNamespace[n] += legendWidth;

                FlexCel.Core.TUIRectangle glx = TextRectangle;
                // The text has moved right, so it is clamped back inside PermitOnly again before
                // the key is drawn.
                this.IListContains(glx, ref TextRectangle, ref RotExtendedRect, ref ExtendedRect2, ref PointPerNamespace, ref PointPerNamespaceWithMargins, ref LabelMoved);

                this.Stdout.TextNode(this.ResultEmitter);
                this.Stdout.BaseSetup(TextRectangle.Left - legendWidth, legendTop, EnvelopeUris.Width, new HtmlConstants(UrlPathSegment, ChunkFooter), 19.2);
            }
            //end Legend

            this.TestNestedOr(RotExtendedRect, Retail, Beta);

            // Pie charts ignore the value colour. When the text is rotated, the clip rectangle is
            // the rotated bounds of RetryButton around the text centre.
            if (!Surname)
            {
                if (this.ResultEmitter[MethodCount].ChartType == FlexCel.Core.TChartType.Pie)
                    ColorResult = FlexCel.Core.TUIColor.Empty;

                FlexCel.Core.TUIRectangle textR = DoRotate ? RopeTextSource.MetastreamOf(Center, this.RetryButton, SinFrame, CosFrame) : this.RetryButton;

                this.GetJobBuilder(SaveAs, RotExtendedRect, RotExtendedRect, textR, HAlign, VAlign, Beta,
                    ChangeString, CurveAddress, LeftMost, TestDatabase, DisplayMessage, PointPerNamespace, PointPerNamespaceWithMargins, ColorResult);
            }

            if (DoRotate)
                this.ScheduleField.RestoreState();

            // A leader line is drawn when the anchor asks for one and the label is either not
            // automatically placed or was relocated above.
            if (Strict != null && Strict.D2sLookupX)
            {
                FlexCel.Core.TUIRectangle CanonicalObj = TextRectangle;

                if (!FlexCel.Render.RopeTextSource.SearchMulti(SaveAs.LabelOptions.Position) | FrameSend)
                {
                    if ((Envelope != null && Envelope.Customers) || (ClientCorrId != null && ClientCorrId.Customers))
                    {
                        if (!NamespaceName.Attempt && !NamespaceName.MotionUtil)
                        {
                            this.RootRole.FindChain(Envelope, ClientCorrId, ref CanonicalObj, ref PointPerNamespace, ref PointPerNamespaceWithMargins, CurveAddress, SinBeta, CosBeta);
                        }
                    }
                    this.AddFirst(Envelope, ClientCorrId, Strict, CanonicalObj, LabelMoved, CanonicalUrl, ValidationData);
                }
            }
        }

        /// <returns>The bounds of a rectangle formed by rotating the initial rectangle by a certain angle.
        /// The point of rotation is the center of the initial rectangle.
        /// </returns>
        public static FlexCel.Core.TUIRectangle WriteTo(FlexCel.Core.TUIRectangle Succeed, double TypeCharacter, double Shopping)
        {
            // Rotates about the rectangle's centre and returns the axis-aligned bounds of the
            // result.
            return MetastreamOf(new FlexCel.Core.TPointF(Succeed.Left + Succeed.Width / 2, Succeed.Top + Succeed.Height / 2), Succeed, TypeCharacter, Shopping);
        }

        /// <param name="MovementType">Point of rotation.</param>
        /// <param name="YOffset">Rectangle to rotate.</param>
        /// <param name="IsPartialPart">Sine of the rotation angle.</param>
        /// <param name="CorAppDomain">Cosine of the rotation angle.</param>
        /// <returns>The bounds of a rectangle formed by rotating the initial rectangle by a certain angle around the point of rotation.</returns>
        public static FlexCel.Core.TUIRectangle MetastreamOf(FlexCel.Core.TPointF MovementType, FlexCel.Core.TUIRectangle YOffset, double IsPartialPart, double CorAppDomain)
        {
            // Rotates all four corners and takes their minimum and maximum. For example, a 10 by
            // 20 rectangle turned 90 degrees (sine 1, cosine 0) about its centre gives bounds 20
            // by 10 with the same centre.
            FlexCel.Core.TPointF point1 = RopeTextSource.GetDoubleValue(IsPartialPart, CorAppDomain, YOffset.Location, MovementType);
            FlexCel.Core.TPointF point2 = RopeTextSource.GetDoubleValue(IsPartialPart, CorAppDomain, YOffset.BottomRight, MovementType);
            FlexCel.Core.TPointF point3 = RopeTextSource.GetDoubleValue(IsPartialPart, CorAppDomain, new FlexCel.Core.TPointF(YOffset.Left, YOffset.Bottom), MovementType);
            FlexCel.Core.TPointF point4 = RopeTextSource.GetDoubleValue(IsPartialPart, CorAppDomain, new FlexCel.Core.TPointF(YOffset.Right, YOffset.Top), MovementType);

            return FlexCel.Core.TUIRectangle.FromLTRB(
                Math.Min(Math.Min(Math.Min(point1.X, point2.X), point3.X), point4.X),
                Math.Min(Math.Min(Math.Min(point1.Y, point2.Y), point3.Y), point4.Y),
                Math.Max(Math.Max(Math.Max(point1.X, point2.X), point3.X), point4.X),
                Math.Max(Math.Max(Math.Max(point1.Y, point2.Y), point3.Y), point4.Y)
                );
        }

        /// <summary>
        /// Rotates the point around the centre using the sine and cosine passed in; with Y pointing
        /// down, a positive sine turns it clockwise. A rotation, not a reflection.
        /// </summary>
        private static FlexCel.Core.TPointF GetDoubleValue(double IsNumeric, double ServiceUris, FlexCel.Core.TPointF TreeView, FlexCel.Core.TPointF MainAssembly)
        {
            // Rotating (1, 0) about (0, 0) with sine 1 and cosine 0 gives (0, 1).
            double deltaX = TreeView.X - MainAssembly.X;
            double deltaY = TreeView.Y - MainAssembly.Y;

            return new FlexCel.Core.TPointF(MainAssembly.X + deltaX * ServiceUris - deltaY * IsNumeric, MainAssembly.Y + deltaX * IsNumeric + deltaY * ServiceUris);
        }

        private void GetJobBuilder(FlexCel.Core.TDataLabel BlogDate, FlexCel.Core.TUIRectangle Padding, FlexCel.Core.TUIRectangle HasFiles, FlexCel.Core.TUIRectangle OptionalValue, FlexCel.Core.THFlxAlignment CurrentView, FlexCel.Core.TVFlxAlignment UsingAliases, double OtherSub,
            FlexCel.Core.TUISize DateOfBirth, FlexCel.Render.ErrorType ParentSpaceId, FlexCel.Core.TUIFont LeftMost, FlexCel.Core.TUITextDecoration TestDatabase, FlexCel.Render.ScreenFunction ResponseUri, double[] IsLocked, double[] OutputCount, FlexCel.Core.TUIColor ForToken)
        {
            // With no value colour, the text uses the theme's Dark1 colour, replaced by the
            // label's text fill only when that fill is solid; any other fill keeps Dark1.
            if (ForToken.IsEmpty)
            {
                ForToken = this.Upgrade.GetColorTheme(FlexCel.Core.TThemeColor.Dark1).ToColor(this.Upgrade);

                if (BlogDate.TextOptions != null && BlogDate.TextOptions.TextColor != null)
                {
                    FlexCel.Core.TSolidFill CanonicalReference = BlogDate.TextOptions.TextColor.Fill.GetFill(this.Upgrade) as FlexCel.Core.TSolidFill;
                    if (CanonicalReference != null) ForToken = CanonicalReference.Color.ToColor(this.Upgrade);
                }
            }

            // SaveState and RestoreState keep any state change made by ParseRuntime from reaching
            // later drawing.
            this.ScheduleField.SaveState();
            FlexCel.Render.Output1.ParseRuntime(this.Upgrade, this.ScheduleField, this.Unchanged, this.DRightToLeft, this.MouseDevice, Padding, OptionalValue, Padding, HasFiles,
                0, CurrentView, UsingAliases, OtherSub, ForToken, new FlexCel.Render.ConfigOption(FlexCel.Core.TFlxFontStyles.None), DateOfBirth, ParentSpaceId, LeftMost, TestDatabase, ResponseUri, IsLocked, OutputCount, 1);
            this.ScheduleField.RestoreState();
        }

        private void IListContains(FlexCel.Core.TUIRectangle AsBsonSymbol, ref FlexCel.Core.TUIRectangle Template, ref FlexCel.Core.TUIRectangle MetricsLevel, ref FlexCel.Core.TUIRectangle IgnoreCase, ref double[] BlacklistHosts, ref double[] DisplayName, ref bool CursorID)
        {
            // Each test uses the original AsBsonSymbol, so a rectangle wider than PermitOnly gets
            // both the left and the right shift. For example, X -10 and Right 110 in a 0–100 area
            // move by +10 and then -10, a net of 0. Horizontal moves shift the X line array,
            // vertical moves the Y array, and any move sets CursorID.
            if (AsBsonSymbol.X < this.PermitOnly.X)
            {
                double dx = this.PermitOnly.X - AsBsonSymbol.X;

                IgnoreCase.X += dx;
                RopeTextSource.GetCtorTypes(BlacklistHosts, dx);

                Template.X += dx;
                MetricsLevel.X += dx;
                CursorID = true;
            }

            if (AsBsonSymbol.Y < this.PermitOnly.Y)
            {
                double dy = this.PermitOnly.Y - AsBsonSymbol.Y;
                IgnoreCase.Y += dy;
                RopeTextSource.GetCtorTypes(DisplayName, dy);

                Template.Y += dy;
                MetricsLevel.Y += dy;
                CursorID = true;
            }

            if (AsBsonSymbol.Right > this.PermitOnly.Right)
            {
                double dx = AsBsonSymbol.Right - this.PermitOnly.Right;
                IgnoreCase.X -= dx;

                Template.X -= dx;
                MetricsLevel.X -= dx;
                RopeTextSource.GetCtorTypes(BlacklistHosts, -dx);
                CursorID = true;
            }

            if (AsBsonSymbol.Bottom > this.PermitOnly.Bottom)
            {
                double dy = AsBsonSymbol.Bottom - this.PermitOnly.Bottom;
                IgnoreCase.Y -= dy;

                Template.Y -= dy;
                MetricsLevel.Y -= dy;
                RopeTextSource.GetCtorTypes(DisplayName, -dy);
                CursorID = true;
            }
        }

        /// <summary>
        /// Adds the same amount to every element in place, which moves every line coordinate
        /// together.
        /// </summary>
        private static void GetCtorTypes(double[] DirectionToken, double SomeField2)
        {
            for (int i = 0; i < DirectionToken.Length; i++)
            {
                DirectionToken[i] += SomeField2;
            }
        }

        /// <summary>
        /// True for the two automatic placements, the only ones that take part in relocation and
        /// the overlap shift.
        /// </summary>
        private static bool SearchMulti(FlexCel.Core.TDataLabelPosition Values4)
        {
            return Values4 == FlexCel.Core.TDataLabelPosition.AutoPie || Values4 == FlexCel.Core.TDataLabelPosition.Automatic;
        }

        /// <summary>
        /// Lays out the text in the box, pads it and gets its rotated bounds, then moves the box so
        /// the anchor sits at its right edge (ColumnContext), its middle (Registration), or at the
        /// fraction HasLayout of its width. The outputs are the offsets that carry the laid-out
        /// rectangles to the new box. For example, box X 100 with rotated bounds Left 90, Width 40
        /// and Registration gives offset -10 and box X 80, so the bounds start at 80 too.
        /// </summary>
        private void CommitAll(ref FlexCel.Core.TUIRectangle BoolNull, FlexCel.Render.StoreColor Fullscreen, FlexCel.Render.SimpleQuantity ErrorText, double HasLayout, double IsByReference,
            FlexCel.Core.TVFlxAlignment HomePath, bool SecretLength, FlexCel.Core.TTextAndUnicodeInfo PaidDate, bool IsDebugEnabled, double HasIntent, double CurrentTool, FlexCel.Core.TUISize LineNumbers, FlexCel.Render.ErrorType PackageVersion,
            ref FlexCel.Render.Analytics TextMarkers, FlexCel.Render.Panorama InLock, out double[] FormId, out double[] Release, out FlexCel.Core.TUIRectangle CorModule2, out FlexCel.Core.TUIRectangle SeatName, out double CurrentSchema, out double DequeueCount)
        {
            SeatName = FlexCel.Render.Output1.SerializeXNode(out FormId, out Release, PaidDate, InLock, ref TextMarkers,
                    0, 0,
                    BoolNull, 0,
                    LineNumbers, SecretLength, IsDebugEnabled, 0, 0, PackageVersion,
                    Upgrade.Linespacing,
                    HomePath, false);

            // Grows the rectangle by half the padding unit on the left and right and a quarter of
            // it on the top and bottom.
            SeatName.Inflate(SYSCOMMAND * this.DRightToLeft / 2, SYSCOMMAND * this.DRightToLeft / 4);

            CorModule2 = RopeTextSource.WriteTo(SeatName, HasIntent, CurrentTool);

            CurrentSchema = 0;
            switch (Fullscreen)
            {
                case FlexCel.Render.StoreColor.ColumnContext:
                    CurrentSchema = BoolNull.Left - CorModule2.Left - CorModule2.Width;
                    BoolNull.X -= CorModule2.Width;
                    break;
                case FlexCel.Render.StoreColor.Registration:
                    CurrentSchema = BoolNull.Left - CorModule2.Left - CorModule2.Width / 2;
                    BoolNull.X -= CorModule2.Width / 2;
                    break;
                default:
                    CurrentSchema = BoolNull.Left - CorModule2.Left - CorModule2.Width * HasLayout;
                    BoolNull.X -= CorModule2.Width * HasLayout;
                    break;
            }

            DequeueCount = 0;
            // The same rule as above applied to height: the bottom edge, the middle or the
            // fraction IsByReference.
            switch (ErrorText)
            {
                case FlexCel.Render.SimpleQuantity.MapSize:
                    DequeueCount = BoolNull.Top - CorModule2.Top - CorModule2.Height;
                    BoolNull.Y -= CorModule2.Height;
                    break;
                case FlexCel.Render.SimpleQuantity.ForceNewLine:
                    DequeueCount = BoolNull.Top - CorModule2.Top - CorModule2.Height / 2;
                    BoolNull.Y -= CorModule2.Height / 2;
                    break;
                default:
                    DequeueCount = BoolNull.Top - CorModule2.Top - CorModule2.Height * IsByReference;
                    BoolNull.Y -= CorModule2.Height * IsByReference;
                    break;
            }
        }

        /// <summary>
        /// True only when every corner's direction from the origin point lies strictly between the
        /// two angles; a corner exactly on the origin fails.
        /// </summary>
        public static bool AsByteArray(FlexCel.Core.TUIRectangle XmlEncode, double CausedByTag, double RatingCount, double Religion, double PrivateRead, double CellEditor)
        {
            if (!WakeupAsync(CausedByTag, RatingCount, XmlEncode.Left, XmlEncode.Top, PrivateRead, CellEditor)) return false;
            if (!WakeupAsync(CausedByTag, RatingCount, XmlEncode.Right, XmlEncode.Top, PrivateRead, CellEditor)) return false;
            if (!WakeupAsync(CausedByTag, RatingCount, XmlEncode.Left, XmlEncode.Bottom, PrivateRead, CellEditor)) return false;
            if (!WakeupAsync(CausedByTag, RatingCount, XmlEncode.Right, XmlEncode.Bottom, PrivateRead, CellEditor)) return false;
            return true;
        }

        private static bool WakeupAsync(double Usings, double InnerScheduler, double IsConnected, double CreatedType, double OpenRecent, double Components)
        {
            if (Usings == IsConnected && InnerScheduler == CreatedType)
                return false;

            // Atan2 of (dy, dx) in Y-down coordinates gives the corner's angle, which is then
            // brought into the range to compare.
            double polarGridLines = RopeTextSource.TestMapInt64(Math.Atan2(CreatedType - InnerScheduler, IsConnected - Usings), OpenRecent, Components);

            return polarGridLines > OpenRecent && polarGridLines < Components;
        }

        /// <summary>
        /// Adds 2π while below the low bound, then subtracts 2π while above the high one: -π/2 with
        /// range 0 to 2π becomes 3π/2.
        /// </summary>
        private static double TestMapInt64(double OtherGuid, double IsAbstract, double Annotations)
        {
            double result = OtherGuid;
            while (result < IsAbstract) result += 2 * Math.PI;
            while (result > Annotations) result -= 2 * Math.PI;
            return result;
        }

        /// <summary>
        /// Fills and outlines the label frame from its frame settings; the brush and pen are
        /// disposed when the method ends.
        /// </summary>
        private void TestNestedOr(FlexCel.Core.TUIRectangle SyncingFolder, FlexCel.Core.TDataLabel CreditCard, double MaxDepth)
        {
            using FlexCel.Core.TUIBrush FillBrush = FlexCel.Render.GuidHeap.TestPrimary(this.ScheduleField, this.Upgrade, SyncingFolder, CreditCard.Frame, FlexCel.Core.TUIColor.Empty, FlexCel.Render.SpritePackage.CurComment);
            using FlexCel.Core.TUIPen DrawPen = FlexCel.Render.GuidHeap.SetVisible(CreditCard.Frame, FlexCel.Core.TUIColor.Empty, FlexCel.Render.SpritePackage.CurComment);
            this.ScheduleField.DrawAndFillRectangle(DrawPen, FillBrush, SyncingFolder.X, SyncingFolder.Y, SyncingFolder.Width, SyncingFolder.Height);
        }
        /// <summary>
        /// Squared distance, kept without a square root because it is only compared: (0, 0) to (3,
        /// 4) gives 25.
        /// </summary>
        private static double WriteAndRead(FlexCel.Core.TPointF Nonces, FlexCel.Core.TPointF SASToken)
        {
            return ((Nonces.X - SASToken.X) * (Nonces.X - SASToken.X)) + ((Nonces.Y - SASToken.Y) * (Nonces.Y - SASToken.Y));
        }

        private void AddFirst(
          FlexCel.Render.FloatAuto DefaultLocator,
          FlexCel.Render.FloatAuto ExplicitHeight,
          FlexCel.Render.LetFnExpr LastCheckpoint,
          FlexCel.Core.TUIRectangle AThing,
          bool Authorization,
          FlexCel.Render.TimeZoneUtil WasDisposed,
          FlexCel.Core.TUIRectangle Capped)
        {
            // Empty points mark sides not chosen: a horizontal side is picked when the box lies
            // wholly left or right of the anchor, and a vertical side when it lies wholly above or
            // below.
            FlexCel.Core.TPointF chosenSide = FlexCel.Core.TPointF.Empty;
            FlexCel.Core.TPointF point1 = FlexCel.Core.TPointF.Empty;
            FlexCel.Core.TPointF chosenSide2 = FlexCel.Core.TPointF.Empty;
            FlexCel.Core.TPointF point2 = FlexCel.Core.TPointF.Empty;
            // May first move the anchor to an edge of the area it belongs to, so all later
            // distances use the moved anchor.
            RopeTextSource.TestIntCtor(LastCheckpoint, AThing, Capped);
            if (AThing.Left > (double)LastCheckpoint.CallvirtSetter.X)
            {
                chosenSide = new FlexCel.Core.TPointF(AThing.Left, (AThing.Top + AThing.Bottom) / 2f);
                // A 5-unit stub leaves the edge toward the anchor, clamped so it never passes the
                // anchor: edge at 100, anchor at 97 gives a stub end at 97, not 95.
                point1 = new FlexCel.Core.TPointF(chosenSide.X - 5f, chosenSide.Y);
                point1.X = RopeTextSource.ParseStatement(LastCheckpoint.CallvirtSetter.X, chosenSide.X, point1.X);
            }
            if (AThing.Right < (double)LastCheckpoint.CallvirtSetter.X)
            {
                chosenSide = new FlexCel.Core.TPointF(AThing.Right, (AThing.Top + AThing.Bottom) / 2f);
                point1 = new FlexCel.Core.TPointF(chosenSide.X + 5f, chosenSide.Y);
                point1.X = RopeTextSource.ParseStatement(LastCheckpoint.CallvirtSetter.X, chosenSide.X, point1.X);
            }
            if (AThing.Top > (double)LastCheckpoint.CallvirtSetter.Y)
            {
                chosenSide2 = new FlexCel.Core.TPointF((AThing.Right + AThing.Left) / 2f, AThing.Top);
                point2 = new FlexCel.Core.TPointF(chosenSide2.X, chosenSide2.Y - 5f);
                point2.Y = RopeTextSource.ParseStatement(LastCheckpoint.CallvirtSetter.Y, chosenSide2.Y, point2.Y);
            }
            if (AThing.Bottom < (double)LastCheckpoint.CallvirtSetter.Y)
            {
                chosenSide2 = new FlexCel.Core.TPointF((AThing.Right + AThing.Left) / 2f, AThing.Bottom);
                point2 = new FlexCel.Core.TPointF(chosenSide2.X, chosenSide2.Y + 5f);
                point2.Y = RopeTextSource.ParseStatement(LastCheckpoint.CallvirtSetter.Y, chosenSide2.Y, point2.Y);
            }
            FlexCel.Core.TPointF point3;
            FlexCel.Core.TPointF point4;
            // With no side chosen, the box straddles the anchor and no line is drawn.
            if (chosenSide == FlexCel.Core.TPointF.Empty)
            {
                if (chosenSide2 == FlexCel.Core.TPointF.Empty)
                    return;
                point3 = chosenSide2;
                point4 = point2;
            }
            else if (chosenSide2 != FlexCel.Core.TPointF.Empty)
            {
                // With both sides chosen, the tracker's Compensate value decides, and on a tie the
                // side whose midpoint is nearer the anchor wins.
                switch (WasDisposed.Compensate(chosenSide, LastCheckpoint.CallvirtSetter).CompareTo(WasDisposed.Compensate(chosenSide2, LastCheckpoint.CallvirtSetter)))
                {
                    case -1:
                        point3 = chosenSide;
                        point4 = point1;
                        break;
                    case 1:
                        point3 = chosenSide2;
                        point4 = point2;
                        break;
                    default:
                        if ((double)RopeTextSource.WriteAndRead(chosenSide, LastCheckpoint.CallvirtSetter) < (double)RopeTextSource.WriteAndRead(chosenSide2, LastCheckpoint.CallvirtSetter))
                        {
                            point3 = chosenSide;
                            point4 = point1;
                            break;
                        }
                        point3 = chosenSide2;
                        point4 = point2;
                        break;
                }
            }
            else
            {
                point3 = chosenSide;
                point4 = point1;
            }
            // An elbow through the stub end is used only when the anchor is farther from the stub
            // end than the stub is long; otherwise a single straight segment is drawn.
            bool flag = (double)RopeTextSource.WriteAndRead(LastCheckpoint.CallvirtSetter, point4) > (double)RopeTextSource.WriteAndRead(point4, point3);
            // Unless the label was moved, no line is drawn when the edge point is within 14 times
            // DRightToLeft of the anchor; 196 is that distance squared.
            if (!Authorization && (double)RopeTextSource.WriteAndRead(point3, LastCheckpoint.CallvirtSetter) < 196.0 * ((double)this.DRightToLeft * (double)this.DRightToLeft))
                return;
            // No line is drawn when its start lies inside the anchor's own area.
            if (LastCheckpoint.RemoveOn.Contains(point3, 0.0))
                return;
            using FlexCel.Core.TUIPen outline = FlexCel.Render.GuidHeap.MiLightPurple(LastCheckpoint.LoginName, FlexCel.Render.SpritePackage.TopLevel, true);
            FlexCel.Core.TPointF[] points = new FlexCel.Core.TPointF[!flag ? 2 : 3];
            points[0] = LastCheckpoint.CallvirtSetter;
            if (flag)
            {
                points[1] = point4;
                points[2] = point3;
            }
            else
                points[1] = point3;
            // Drawing goes through RootRole, which also gets the two FloatAuto values.
            this.RootRole.GetAllTypes(DefaultLocator, ExplicitHeight, outline, points);
        }

        private static void TestIntCtor(FlexCel.Render.LetFnExpr TimeFormatDay, FlexCel.Core.TUIRectangle CloseAll, FlexCel.Core.TUIRectangle DeliveryDate)
        {
            // Only runs when the area is set and PositiveTab is true; otherwise the anchor stays
            // as it is.
            if (TimeFormatDay.RemoveOn == FlexCel.Core.TUIRectangle.Empty || !TimeFormatDay.PositiveTab)
                return;
            FlexCel.Core.TPointF point = new((CloseAll.Left + CloseAll.Right) / 2f, (CloseAll.Top + CloseAll.Bottom) / 2f);
            // Moves the anchor to the middle of the area edge facing the label centre. Strict
            // beyond-edge cases are tried first, then half-plane cases; each also needs that edge
            // to equal a field of DeliveryDate (Y for top, Height for bottom, X for left, Width
            // for right). When no case matches, the anchor is not moved.
            if (point.Y <= (double)TimeFormatDay.RemoveOn.Top && (double)TimeFormatDay.RemoveOn.Top == (double)DeliveryDate.Y)
                TimeFormatDay.CallvirtSetter = new FlexCel.Core.TPointF((TimeFormatDay.RemoveOn.Left + TimeFormatDay.RemoveOn.Right) / 2f, TimeFormatDay.RemoveOn.Top);
            else if ((double)point.Y >= (double)TimeFormatDay.RemoveOn.Bottom && (double)TimeFormatDay.RemoveOn.Bottom == (double)DeliveryDate.Height)
                TimeFormatDay.CallvirtSetter = new FlexCel.Core.TPointF((TimeFormatDay.RemoveOn.Left + TimeFormatDay.RemoveOn.Right) / 2f, TimeFormatDay.RemoveOn.Bottom);
            else if ((double)point.X <= (double)TimeFormatDay.RemoveOn.Left && (double)TimeFormatDay.RemoveOn.Left == (double)DeliveryDate.X)
                TimeFormatDay.CallvirtSetter = new FlexCel.Core.TPointF(TimeFormatDay.RemoveOn.Left, (TimeFormatDay.RemoveOn.Top + TimeFormatDay.RemoveOn.Bottom) / 2f);
            else if ((double)point.X >= (double)TimeFormatDay.RemoveOn.Right && (double)TimeFormatDay.RemoveOn.Right == (double)DeliveryDate.Width)
                TimeFormatDay.CallvirtSetter = new FlexCel.Core.TPointF(TimeFormatDay.RemoveOn.Right, (TimeFormatDay.RemoveOn.Top + TimeFormatDay.RemoveOn.Bottom) / 2f);
            else if ((double)point.Y <= (double)((TimeFormatDay.RemoveOn.Top + TimeFormatDay.RemoveOn.Bottom) / 2f) && (double)TimeFormatDay.RemoveOn.Top == (double)DeliveryDate.Y)
                TimeFormatDay.CallvirtSetter = new FlexCel.Core.TPointF((TimeFormatDay.RemoveOn.Left + TimeFormatDay.RemoveOn.Right) / 2f, TimeFormatDay.RemoveOn.Top);
            else if ((double)point.Y >= (double)((TimeFormatDay.RemoveOn.Top + TimeFormatDay.RemoveOn.Bottom) / 2f) && (double)TimeFormatDay.RemoveOn.Bottom == (double)DeliveryDate.Height)
                TimeFormatDay.CallvirtSetter = new FlexCel.Core.TPointF((TimeFormatDay.RemoveOn.Left + TimeFormatDay.RemoveOn.Right) / 2f, TimeFormatDay.RemoveOn.Bottom);
            else if ((double)point.X <= (double)((TimeFormatDay.RemoveOn.Left + TimeFormatDay.RemoveOn.Right) / 2f) && (double)TimeFormatDay.RemoveOn.Left == (double)DeliveryDate.X)
                TimeFormatDay.CallvirtSetter = new FlexCel.Core.TPointF(TimeFormatDay.RemoveOn.Left, (TimeFormatDay.RemoveOn.Top + TimeFormatDay.RemoveOn.Bottom) / 2f);
            else if ((double)point.X < (double)((TimeFormatDay.RemoveOn.Left + TimeFormatDay.RemoveOn.Right) / 2f) || (double)TimeFormatDay.RemoveOn.Right != (double)DeliveryDate.Width)
                return;
            else
                TimeFormatDay.CallvirtSetter = new FlexCel.Core.TPointF(TimeFormatDay.RemoveOn.Right, (TimeFormatDay.RemoveOn.Top + TimeFormatDay.RemoveOn.Bottom) / 2f);
        }

        /// <summary>
        /// Clamps UniqueID into the range between the two bounds in either order: bounds 10 and 30
        /// turn 35 into 30, and bounds 30 and 10 turn 5 into 10.
        /// </summary>
        private static double ParseStatement(double Dispatcher, double StreamsToSend, double UniqueID)
        {
            if ((double)Dispatcher < (double)StreamsToSend)
            {
                if ((double)UniqueID > (double)StreamsToSend)
                    return (double)StreamsToSend;
                if ((double)UniqueID < (double)Dispatcher)
                    return (double)Dispatcher;
            }
            else
            {
                if ((double)UniqueID > (double)Dispatcher)
                    return (double)Dispatcher;
                if ((double)UniqueID < (double)StreamsToSend)
                    return (double)StreamsToSend;
            }
            return UniqueID;
        }

        /// <summary>
        /// Replaces the drawing surface and the line helper, so every label drawn afterwards uses
        /// the new pair.
        /// </summary>
        internal void ToClrType(FlexCel.Core.IFlxGraphics YesterdayLower, FlexCel.Render.SetValueReport MisfireTime)
        {
            this.ScheduleField = YesterdayLower;
            this.RootRole = MisfireTime;
        }

        /// <summary>
        /// Sets the rectangle WhenStopped uses to size default label boxes, to clip rotated text
        /// and to limit overlap shifts.
        /// </summary>
        internal void AddHeader(FlexCel.Core.TUIRectangle BestCandidate)
        {
            this.RetryButton = BestCandidate;
        }

    }

}
