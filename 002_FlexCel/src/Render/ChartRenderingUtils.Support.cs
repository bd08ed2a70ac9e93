/*
 * Supports chart rendering: collects data labels per series, stores per-label placement state,
 * fits linear trendlines and works out series numbering and point counts for automatic formatting.
 * VectorParent keys BasicTagger dictionaries by an (index, index) FnExpr pair. A lookup by series
 * falls back to a category-wide entry and caches a deep copy for that series. LoginFixture walks
 * every subchart and series, fits a least-squares line for each linear trendline, and asks
 * MethodImpl, through PushBack, which formatting slot the line's pen should use. The remaining
 * structs and classes are small value carriers passed between these steps.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Reflection;


namespace FlexCel.Render
{
    #region VectorParent
    /// <summary>
    /// A Dictionary of FnExpr - BasicTagger with some added methods.
    /// </summary>
    internal class VectorParent: Dictionary<FnExpr, BasicTagger>
    {
        /// <summary>
        /// Registers default labels first, then the explicitly linked ones, so a series lookup made
        /// while adding a linked label can already see the category entries. This mutates the
        /// default labels held by the passed chart options.
        /// </summary>
        internal VectorParent(TDataLabel[] CommandResult, TChartOptions[] Valufffff)
        {
            for (int a = 0; a < Valufffff.Length; a++)
            {
                if (Valufffff[a].DefaultLabel != null)
                {
                    // Both indexes become -1, so the default label is stored under point key -1 of
                    // its tagger and is not tied to a real point or series.
                    Valufffff[a].DefaultLabel.DataPointIndex = -1;
                    Valufffff[a].DefaultLabel.SeriesIndex = -1;
                    // Default labels are keyed (-1, chart options position a).
                    IncludeEvent(-1, new AbsFixture(TUIRectangle.Empty, Valufffff[a].DefaultLabel, 0, false, null), a);
                }
            }

            foreach (TDataLabel dl in CommandResult)
            {
                // Only labels linked as data labels are collected; other link targets are ignored.
                if (dl.LinkedTo == TLinkOption.DataLabel)
                {
                    // Linked labels are keyed (series index, -1), the same shape that Success
                    // looks up first.
                    IncludeEvent(dl.SeriesIndex, new AbsFixture(TUIRectangle.Empty, dl, 0, false, null), -1);
                }
            }
        }

        private void IncludeEvent(int ProactiveState, AbsFixture Recoverable, int IsShiftMasked)
        {
            // Success may return an exact entry, or a per-series copy it has just built and
            // registered; a new empty tagger is created only when both lookups fail.
            BasicTagger dl1 = Success(ProactiveState, IsShiftMasked);

            if (dl1 == null)
            {
                dl1 = new BasicTagger();
                Add(new FnExpr(ProactiveState, IsShiftMasked), dl1);
            }

            // The label's DataPointIndex is the key inside the tagger. Add throws if the same
            // point index is added twice for one key.
            dl1.TakeShouldTake(Recoverable.Cached.DataPointIndex, Recoverable);
        }

        /// <summary>
        /// Looks up (OnFailure, -1) first. If that misses, it tries (-1, Friend), the category-wide
        /// entry. Returns null when neither exists.
        /// </summary>
        internal BasicTagger Success(int OnFailure, int Friend)
        {

            BasicTagger DataLabels;

            if (TryGetValue(new FnExpr(OnFailure, -1), out DataLabels))
            {
                return DataLabels; //label exact hit.
            }

            // Category fallback: builds a copy for this series instead of handing out the shared
            // category tagger.
            if (TryGetValue(new FnExpr(-1, Friend), out DataLabels))
            {
                if (DataLabels != null)
                {
                    // Each entry is deep-copied with AddToSetEach, so changing the copy's
                    // SeriesIndex leaves the category entry untouched. TakeShouldTake recomputes
                    // Lightness for the new tagger.
                    BasicTagger New = new BasicTagger();
                    foreach (int i in DataLabels.Keys)
                    {
                        AbsFixture v = DataLabels[i].AddToSetEach();
                        if (v.Cached != null) v.Cached.SeriesIndex = OnFailure; //label category hit, send a copy.
                        New.TakeShouldTake(i, v);
                    }
                    DataLabels = New;
                    // Caching the copy means later calls for the same series hit the exact branch
                    // and get this same instance, with any changes made to it.
                    Add(new FnExpr(OnFailure, -1), DataLabels);
                    return DataLabels;
                }
            }
            return null;
        }
    }
    #endregion

    #region BasicTagger
    /// <summary>
    /// Holds one label fixture per point index, with -1 used for a default label.
    /// </summary>
    internal class BasicTagger : Dictionary<int, AbsFixture>
    {
        /// <summary>
        /// Largest point index added so far. It starts at 0 and is only raised, so a tagger holding
        /// only key -1 keeps 0.
        /// </summary>
        internal int Lightness;
        internal AbsFixture this[int WrappedMap]
        {
            get
            {
                AbsFixture v;
                // Returns null on a miss rather than throwing like the base indexer.
                if (!TryGetValue(WrappedMap, out v)) return null;
                return v;
            }
        }

        internal void TakeShouldTake(int ProfileValues, AbsFixture Yellow)
        {
            // Example: adding keys -1, 3 and 1 leaves Lightness at 3.
            if (ProfileValues > Lightness) Lightness = ProfileValues;
            Add(ProfileValues, Yellow);
        }
    }
    #endregion

    /// <summary>
    /// Carries a rectangle together with two flags.
    /// </summary>
    internal struct DecimalLiteral
    {
        internal TUIRectangle CronEx;
        internal bool DoDeleteTask;
        internal bool CacheName;

        public DecimalLiteral(TUIRectangle FakeContainer, bool StreetNumber, bool InlineCssFiles)
        {
            CronEx = FakeContainer; DoDeleteTask = StreetNumber; CacheName = InlineCssFiles;
        }

        /// <summary>
        /// The rectangle-only form sets both flags to false.
        /// </summary>
        public DecimalLiteral(TUIRectangle SubClassMaps)
            : this(SubClassMaps, false, false)
        {
        }
    }

    #region AbsFixture
    /// <summary>
    /// Placement and drawing state for one label or point, filled in at several stages of
    /// rendering. The constructor sets only the rectangle, label, value, flag and line options.
    /// </summary>
    internal class AbsFixture
    {
        internal DecimalLiteral TheUrl;

        //A label
        internal TDataLabel Cached;
        internal double CbParams; //The value of the label.
        internal bool Alignment3;
        [Borrower] internal ChartLineOptions PromptNow;
        internal StatController AnswerProperty;
        internal MessageOpcode ColumnExtract;
        internal double PrevInSEL;
        internal double LastReadCount;
        internal TPointF PeekToken;
        internal TUIRectangle Hierarchy;
        internal bool PendingCalls;
        internal int ReqParms;
        [Borrower] internal CompilerAssign Forced;
        [Borrower] internal CompilerAssign Stencil;
        internal Reversible RegularExit;

        internal AbsFixture(TUIRectangle HasInterfaces, TDataLabel WasDisposed, double InnerRoot, bool CloseOutput, ChartLineOptions IndexSizes)
        {
            TheUrl = new DecimalLiteral(HasInterfaces);

            this.Cached = WasDisposed;
            CbParams = InnerRoot;
            // Both enum fields start at fixed defaults and are not taken from constructor
            // arguments.
            AnswerProperty = StatController.LiteralDecimal;
            ColumnExtract = MessageOpcode.Messenger;
            this.Alignment3 = CloseOutput;
            PromptNow = IndexSizes;
        }

        /// <summary>
        /// Returns a copy whose label, line options and Reversible are cloned, so it can be changed
        /// on its own. The two CompilerAssign fields and the rest stay shared or are value-copied
        /// by MemberwiseClone.
        /// </summary>
        public AbsFixture AddToSetEach()
        {
            AbsFixture Aname = (AbsFixture)this.MemberwiseClone();
            if (Cached != null) Aname.Cached = (TDataLabel)Cached.Clone();
            if (PromptNow != null) Aname.PromptNow = (ChartLineOptions)PromptNow.Clone();
            // GetTable is a shallow MemberwiseClone, enough for a class made of doubles, a
            // rectangle and two enums.
            if (RegularExit != null) Aname.RegularExit = RegularExit.GetTable();
            return Aname;
        }
    }
    #endregion

    #region Reversible
    internal class Reversible
    {
        internal double MasterColumn = 0;
        internal double RunningTime = 0;
        internal double YyTable = 0;
        internal double Hash1 = 0;
        internal double NestedScope = 0;
        internal TUIRectangle OutVar;
        internal StatController RightRole;
        internal MessageOpcode MappingSource;
        internal double UsedTypes = 0;
        internal double ElementType = 0;

        /// <summary>
        /// Arguments are not stored in field order: the first goes to RunningTime, the second to
        /// YyTable, the third to MasterColumn, then Hash1 and NestedScope. UsedTypes and
        /// ElementType stay 0.
        /// </summary>
        public Reversible(double WideSpaceWidth, double ExitToken, double MaxSideLength, double HeaderFontSize, double IsEditing)
        {
            RunningTime = WideSpaceWidth;
            YyTable = ExitToken;
            MasterColumn = MaxSideLength;
            Hash1 = HeaderFontSize;
            NestedScope = IsEditing;
        }

        public Reversible GetTable()
        {
            return (Reversible)this.MemberwiseClone();
        }
    }
    #endregion

    #region MainPage
    internal class MainPage
    {
        internal TPointF[] TargetHost;
        internal TPointF[] CalendarName;
        internal TPointF[] TypeUsageCount;
        internal TPointF[] IsForced;
        internal bool[] MaxSignature;
        internal bool[] CurrentBlock;
        internal double SpeedOrders;
        [Borrower] internal TChartDropBars OriginalName;
    }
    #endregion

    #region LispReader
    /// <summary>
    /// Groups one series, its bubble data, points, flags, chart options and two CompilerAssign
    /// references into a single entry for NLogApiMerger.
    /// </summary>
    internal struct LispReader
    {
        internal ChartSeries DarkBlue;
        internal ChartBubbleSeries Dialect;
        internal TPointF[] Provider;
        internal bool[] BehaviorTypes;
        internal TChartOptions HorizJoins;

        internal CompilerAssign DataStore;
        internal CompilerAssign EventName;

        internal LispReader(ChartSeries LocalInstance, ChartBubbleSeries Projects, TPointF[] EndRegex, bool[] SiteBase, TChartOptions PurgingStore, CompilerAssign HasReturnLabel, CompilerAssign HasAutoIncPK)
        {
            DarkBlue = LocalInstance;
            Dialect = Projects;
            Provider = EndRegex;
            BehaviorTypes = SiteBase;
            HorizJoins = PurgingStore;
            DataStore = HasReturnLabel;
            EventName = HasAutoIncPK;
        }
    }
    #endregion

    #region NLogApiMerger
    /// <summary>
    /// Append-only list of LispReader entries with indexed read access and a count.
    /// </summary>
    internal class NLogApiMerger
    {
        private readonly List<LispReader> FiltersGoHere;

        internal NLogApiMerger()
        {
            FiltersGoHere = new List<LispReader>();
        }

        public void OpenAssembly(LispReader IsInMemory)
        {
            FiltersGoHere.Add(IsInMemory);
        }

        /// <summary>
        /// List indexing throws ArgumentOutOfRangeException for an index outside 0 to Heading - 1.
        /// </summary>
        public LispReader this[int RealmUrl] { get { return FiltersGoHere[RealmUrl]; } }

        public int Heading { get { return FiltersGoHere.Count; } }
    }
    #endregion

    internal struct GoodSource : IComparable
    {
        internal int Macro;
        internal double TypeInfos;

        internal GoodSource(int Pathname, double CurrentDomain)
        {
            Macro = Pathname;
            TypeInfos = CurrentDomain;
        }

        #region IComparable Members

        /// <summary>
        /// Ordering uses only TypeInfos, so sorting ignores Macro. The argument must be a boxed
        /// GoodSource or the cast fails.
        /// </summary>
        public int CompareTo(object Arguments)
        {
            return TypeInfos.CompareTo(((GoodSource)Arguments).TypeInfos);
        }

        #endregion
    }

    /// <summary>
    /// Five doubles passed as a unit, stored in constructor order.
    /// </summary>
    internal struct SoftEncoder
    {
        public double MessageBuffer;
        public double Markup;
        public double BaseRuleSet;
        public double ChildSections;
        public double FtCreationTime;

        public SoftEncoder(double IsNullableType, double Jobdatamap, double LastName, double ToStringHelper, double AtLineStart)
        {
            MessageBuffer = IsNullableType;
            Markup = Jobdatamap;
            BaseRuleSet = LastName;
            ChildSections = ToStringHelper;
            FtCreationTime = AtLineStart;
        }
    }

    /// <summary>
    /// Draws trendlines for a chart from the series array, chart options and axis data it receives.
    /// Call TimerTick once everything passed to the constructor is ready.
    /// </summary>
    internal class LoginFixture
    {
        //Data Fields..
        private readonly ImageState WorkRead;
        private readonly TransformToSsa Disposed;
        private readonly ExcelChart Initial;
        private readonly ChartSeries[] DictionaryName;
        private readonly TChartOptions[] TheRoute;
        private readonly CompilerAssign[] Cuisine;
        private readonly CompilerAssign[] ClassProps;
        private readonly TUIRectangle Reserved3;
        private readonly MethodImpl Installer;

        public LoginFixture(ImageState OtherValue, TransformToSsa CaseToken, ExcelChart AliasToken, TChartOptions[] CreatedOn, CompilerAssign[] Humidity, CompilerAssign[] StepRanges, ChartSeries[] SensorDataType, TUIRectangle RequiresSSL, MethodImpl MaxDistance)
        {
            WorkRead = OtherValue;
            Disposed = CaseToken;
            Initial = AliasToken;
            TheRoute = CreatedOn;
            Cuisine = Humidity;
            ClassProps = StepRanges;
            DictionaryName = SensorDataType;
            Reserved3 = RequiresSSL;
            Installer = MaxDistance;
        }
        /// <summary>
        /// num is a flat zero-based series position. DictionaryName must therefore list series
        /// subchart by subchart in the same order.
        /// </summary>
        public void TimerTick()
        {
            int num = -1;

            // Subcharts and series within them are counted from 1. Example: subchart 1 with 2
            // series and subchart 2 with 1 series give num values 0, 1 and 2.
            for (int SetCodepage = 1; SetCodepage <= Initial.SubchartCount; SetCodepage++)
            {
                for (int i = 1; i <= Initial.SeriesInSubchart(SetCodepage); i++)
                {
                    num++;
                    TChartTrendline t = Initial.GetTrendline(SetCodepage, i);
                    // Series without a trendline are skipped but still advance num.
                    if (t != null) AddBinding(t, DictionaryName[num]);
                }
            }
        }

        private void AddBinding(TChartTrendline Finders, ChartSeries IsRejected)
        {
            // Only linear trendlines are handled; every other type returns without drawing.
            switch (Finders.TrendlineType)
            {
                case TChartTrendlineType.Linear:
                    OnHelp(Finders, IsRejected);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Fits y = slope * x + intercept by least squares. With a fixed Intercept the line is
        /// forced through it, then the pen and x range are prepared.
        /// </summary>
        private void OnHelp(TChartTrendline StartYear, ChartSeries RenderResult)
        {
            TChartOptions CurrentQueue = TheRoute[RenderResult.ChartOptionsIndex];
            double Target = 0;

            #region Get data

            TChartType ct = CurrentQueue.ChartType;

            // Only scatter and bubble charts use category values as x; other types, or a missing
            // category array, number points 1, 2, 3 and so on.
            bool HasCategories = ct == TChartType.Scatter || ct == TChartType.Bubble;
            bool AutoCat = RenderResult.CategoriesValues == null || !HasCategories;
            // n is the shorter of the x and y arrays, so unmatched trailing values are ignored.
            // Nothing is fitted for empty data.
            int n = AutoCat ? RenderResult.DataValues.Length : RenderResult.CategoriesValues.Length;
            if (RenderResult.DataValues.Length < n) n = RenderResult.DataValues.Length;
            if (n <= 0) return;

            double av = 0; //Accumulate x
            double ay = 0; //Accumulate y
            double axy = 0;
            double ax2 = 0;
            int Valid = 0; //Points used in the sums

            // With no fixed intercept this is 0, so the y values below are used as given.
            double StartIntercept = StartYear.Intercept ?? 0;

            for (int i = 0; i < n; i++)
            {
                double x = i + 1;
                if (!AutoCat)
                {
                    object Value = RenderResult.CategoriesValues[i];
                    // Points whose x or y is not a double are skipped in the sums and in the
                    // point count.
                    if (!(Value is double)) continue;
                    x = (double)Value;
                }

                object DataValue = RenderResult.DataValues[i];
                if (!(DataValue is double)) continue;

                // y is shifted by the fixed intercept so that the forced fit becomes a line
                // through the origin.
                double y = (double)DataValue - StartIntercept;
                av += x;
                ay += y;
                axy += x * y;
                ax2 += x * x;
                Valid++;
            }
            #endregion

            #region Calculate trendline.
            double b = 0;
            double a = 0;
            double Yy = 0;
            double Xi=0;

            if (StartYear.Intercept != null)
            {
                // ax2 is 0 when no point has both a numeric x and y, or every used x is 0. No
                // slope can be formed then.
                if (ax2 == 0) return; // No values to plot.

                a = (double)StartYear.Intercept;
                // Slope through the origin = Σxy / Σx². Example: intercept 1 and points (1,3),
                // (2,5) give shifted y of 2 and 4, so Σxy = 10, Σx² = 5 and the slope is 2.
                Yy = axy / ax2;

                if (StartYear.Intercept != null)
                {
                    Xi = Yy;
                    Target = a;
                }
            }

            if (StartYear.Intercept == null)
            {
                // Standard formula: slope = (nΣxy − ΣxΣy) / (nΣx² − (Σx)²), with intercept = (Σy −
                // slope·Σx) / n. Example: (1,2), (2,4), (3,6) give Wd = 84 − 72 = 12 and Yww = 42
                // − 36 = 6, so slope 2 and intercept (12 − 12) / 3 = 0.
                double Wd = Valid * axy - av * ay;
                double Yww = Valid * ax2 - av * av;
                // This also catches Valid = 0, where every sum is 0, so the division by Valid
                // below never sees zero.
                if (Yww == 0) return; //All values have the same x, line is vertical, does not fit in line model.
                Xi = Wd / Yww;
                Target = StartIntercept + (ay - Xi * av) / Valid;
                if (StartYear.Intercept == null)
                {
                    Xi = Wd / Yww;
                    Target = (ay - Xi * av) / Valid;
                    b = Xi;
                    a = Target;
                }
            }
            #endregion

            #region R^2
            if (StartYear.DisplayRSquared)
            {
                double y1 = 0;//y - mean(y)
                double y2 = 0;//ycalc - mean(y)

                // Mean of the original y values: the intercept is added back to the shifted mean.
                // A fixed intercept of 0 uses 0 instead of the mean.
                double ayyc = (StartYear.Intercept != null && StartIntercept == 0) ? 0 : ay / Valid + StartIntercept;

                for (int i = 0; i < n; i++)
                {
                    double Qs = i + 1;
                    if (!AutoCat)
                    {
                        object Value = RenderResult.CategoriesValues[i];
                        if (!(Value is double)) continue;
                        Qs = (double)Value;
                    }

                    object Ys = RenderResult.DataValues[i];
                    if (!(Ys is double)) continue;

                    double y = (double)Ys;
                    // y2 sums squared distances of fitted values from the mean, and y1 those of
                    // the actual values. Their ratio is the R² value.
                    y2 += Math.Pow(Xi * Qs + Target - ayyc, 2);
                    y1 += Math.Pow(y - ayyc, 2);
                }

                // The ratio is formed only when the actual values vary, which avoids dividing by
                // zero.
                if (y1 > 0)
                {
                    double rsq = y2 / y1;
                }
            }
            #endregion

            // The pen is disposed when the block ends, so it must be used only inside it.
            using (PushBack(CurrentQueue, RenderResult, StartYear))
            {
                double Width;
                int p;
                double m;
                double Yyy;

                SsaVariable.GetTypeInfo(Reserved3, Cuisine[CurrentQueue.AxisNumber], Cuisine[CurrentQueue.AxisNumber].EventB, false, Cuisine[CurrentQueue.AxisNumber].AcceptValue, out Width, out p, out m, out Yyy);
                // Drawing stops when m is NaN, infinite or zero, or when its sign differs from
                // p's.
                if (double.IsNaN(m) || double.IsInfinity(m) || m == 0 || Math.Sign(m) != Math.Sign(p)) return;

                double VsX1 = 0;
                double VsX2 = 0;

                // Automatic categories span 1 to n.
                if (AutoCat)
                {
                    VsX1 = 1;
                    VsX2 = n;
                }
                else
                {
                    // First seeds both ends from the first numeric category, so the initial 0 does
                    // not cap the range. Example: categories 5, "a", 3 give 3 to 5. With no
                    // numeric categories both stay 0.
                    bool First = true;
                    for (int m1 = 0; m1 < n; m1++)
                    {
                        double m2 = m1 + 1;
                        object m3 = RenderResult.CategoriesValues[m1];
                        if (!(m3 is double)) continue;

                        double m5 = (double)m3;
                        if (m5 < VsX1 || First) VsX1 = m5;
                        if (m5 > VsX2 || First) VsX2 = m5;
                        First = false;
                    }
                }
            }
        }

        /// <summary>
        /// A trendline with its own line options gets a pen from them. Otherwise the series'
        /// automatic formatting slot from MethodImpl is used.
        /// </summary>
        private TUIPen PushBack(TChartOptions CurrentQueue, ChartSeries TestDataPath, TChartTrendline PassedModules)
        {
            if (PassedModules.LineOptions != null)
                return WorkRead.UpdateSearch(PassedModules.LineOptions, Ordering.ChunkRecs, true);

            EventBuffer OptOtherSides = Installer.GetUsingScope(CurrentQueue, -1, TestDataPath);

            return WorkRead.AddToArchive(CurrentQueue, CurrentQueue.SeriesOptions, OptOtherSides.ScrollOwner, OptOtherSides.ArrayTarget, OptOtherSides.SignedVersion, false, OptOtherSides.LogimelnoTrale);
        }
    }

    /// <summary>
    /// Decides whether automatic formatting varies by point or by series, and how many slots the
    /// series numbering uses.
    /// </summary>
    internal class MethodImpl
    {
        private readonly ChartSeries[] Field100;
        private readonly int AliasFormat;
        internal readonly bool FnDo15;

        public MethodImpl(TChartOptions[] ParsedName, ChartSeries[] CanTimeout)
        {
            Field100 = CanTimeout;
            // AliasFormat and FnDo15 are computed once here from every series.
            AddSpace(ParsedName, Field100, out AliasFormat, out FnDo15);
        }

        public EventBuffer GetUsingScope(TChartOptions PadCharacter, int EnumValue, ChartSeries ModelBinders)
        {
            int SignedVersion;
            int LogimelnoTrale; //NumberOfPoints
            ChartSeriesOptions ScrollOwner;
            ChartSeriesOptions ArrayTarget;

            // Per-point mode reads only the first series. Options for point EnumValue supply the
            // point format and options[-1] the series-wide format.
            if (FnDo15)
            {
                ArrayTarget = Field100[0].Options[EnumValue];
                // Point index and point count are used unless colors are fixed across the series;
                // then it is the series number with a count of 1.
                SignedVersion = PadCharacter == null || PadCharacter.ChangeColorsOnEachSeries ? EnumValue : Field100[0].SeriesNumber;
                LogimelnoTrale = PadCharacter == null || PadCharacter.ChangeColorsOnEachSeries ? Field100[0].DataValues.Length : 1;
                ScrollOwner = Field100[0].Options[-1];
            }
            else
            {
                // Per-series mode: the series number within AliasFormat slots.
                SignedVersion = ModelBinders.SeriesNumber;
                LogimelnoTrale = AliasFormat;
                ScrollOwner = ModelBinders.Options[-1];
                ArrayTarget = ModelBinders.Options[EnumValue];
            }
            return new EventBuffer(SignedVersion, LogimelnoTrale, ScrollOwner, ArrayTarget);
        }


        private static void AddSpace(TChartOptions[] ClassSize, ChartSeries[] BsonNull, out int UsingScope, out bool IsAutoClass)
        {
            UsingScope = BsonNull.Length;
            IsAutoClass = true;
            for (int i = 0; i < BsonNull.Length; i++)
            {
                // UsingScope ends as the larger of the series count and the highest SeriesNumber.
                // Example: numbers 0, 1, 5 over three series give 5; numbers 0, 1, 2 give 3.
                if (BsonNull[i].SeriesNumber > UsingScope) UsingScope = BsonNull[i].SeriesNumber;

                int AsBsonDateTime = BsonNull[i].ChartOptionsIndex;

                // IsAutoClass stays true only if every series gets false from WriteArray and uses
                // chart options position 0 or below. An empty series array leaves it true.
                if (WriteArray(ClassSize, AsBsonDateTime, BsonNull[i].Options, BsonNull.Length))
                    IsAutoClass = false;

                if (AsBsonDateTime > 0)
                    IsAutoClass = false;
            }
        }

        private static bool WriteArray(TChartOptions[] IsOnProvider, int AsBsonDateTime, TSeriesOptionsList Surname, int RoutePrefixUrl)
        {
            // Pie charts never block per-point formatting.
            if (IsOnProvider[AsBsonDateTime].ChartType == TChartType.Pie)
                return false;

            // Otherwise per-point formatting is allowed only for exactly one chart options entry
            // with exactly one series. In that case colors that change per series, or a qualifying
            // line-like type with a suitable options list, also allow it.
            if (IsOnProvider.Length == 1 && RoutePrefixUrl == 1)
            {
                if (IsOnProvider[AsBsonDateTime].ChangeColorsOnEachSeries) return false;

                if (Surname != null && OnShiftTab(IsOnProvider[AsBsonDateTime]))
                {
                    // A list with more than one entry, or with entries whose slot -1 is null,
                    // allows per-point formatting.
                    if (Surname.Count > 1 || (Surname.Count > 0 && Surname[-1] == null)) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Radar charts qualify unless filled, area charts never do, and every other type does.
        /// </summary>
        private static bool OnShiftTab(TChartOptions KeyString)
        {
            if (KeyString.ChartType == TChartType.Radar)
                return !(((TRadarChartOptions)KeyString).RadarStyle == TChartRadarStyle.Filled);

            return !(KeyString.ChartType == TChartType.Area);
        }
    }

    /// <summary>
    /// Formatting slot returned by GetUsingScope: slot number, slot count, series-wide options and
    /// point options.
    /// </summary>
    internal struct EventBuffer
    {
        public readonly int SignedVersion;
        public readonly int LogimelnoTrale;
        public readonly ChartSeriesOptions ScrollOwner;
        public readonly ChartSeriesOptions ArrayTarget;

        public EventBuffer(int TitlebarHeight, int Preferred, ChartSeriesOptions DateWithAllDay, ChartSeriesOptions Mapped)
        {
            SignedVersion = TitlebarHeight;
            LogimelnoTrale = Preferred;
            ScrollOwner = DateWithAllDay;
            ArrayTarget = Mapped;
        }
    }

    internal struct UIConstants
    {
        internal readonly int HttpContext;
        internal readonly int CancelMessages;

        public UIConstants(int HttpResponse, int Immortal)
        {
            HttpContext = HttpResponse; CancelMessages = Immortal;
        }
    }

    internal struct ImageReader
    {
        public TRichString CellSize;
        public int CustomList;
        public int AwaitingReady;

        public ImageReader(TRichString FileReader, int ButtonWidget, int PropertyNotSet)
        {
            CellSize = FileReader;
            CustomList = ButtonWidget;
            AwaitingReady = PropertyNotSet;
        }
    }

    /// <summary>
    /// Fixed-rectangle implementation of PopType, scaled once at construction.
    /// </summary>
    internal class FakeInputModel:PopType
    {
        private readonly TUIRectangle AddMethod;

        public FakeInputModel(TUIRectangle AppDomainID, double FileID)
        {
            if (FileID ==1)
            {
                AddMethod = AppDomainID;
                return;
            }
            // Width and height are scaled while X and Y are kept. Example: (10, 20, 100, 50) at 2
            // becomes (10, 20, 200, 100).
            AddMethod = new TUIRectangle(AppDomainID.X, AppDomainID.Y, AppDomainID.Width * FileID, AppDomainID.Height * FileID);
        }
        
        /// <summary>
        /// All arguments are ignored; the same rectangle is returned every time.
        /// </summary>
        public TUIRectangle CloseSocket(TXlsCellRange IsSkip, TUIRectangle CurrentProcess, TClientAnchor TokenId)
        {
            return AddMethod;
        }

        /// <summary>
        /// Never supplies a point.
        /// </summary>
        public TPointF? FormatLabel(TXlsCellRange KeyMap, TUIRectangle NumJobsFired, int Int64N, int ViewModelPath)
        {
            return null;
        }

        /// <summary>
        /// Leaves both ref rectangles unchanged.
        /// </summary>
        public void ExportKey(
            int IsCacheValid, 
            int CanRedo, 
            UserBlendOp Lastname, 
            IndexInfo Value2, 
            ref TUIRectangle DocumentHeight, 
            ref TUIRectangle IsImported)
        {
        }
    }

    /// <summary>
    /// The two arrays start null and are filled in later.
    /// </summary>
    internal struct IsMasterResult
    {
        internal bool GoodUri;
        internal bool Registries;
        internal bool[] ChainIndex;
        internal TPointF[][] Magenta;

        internal IsMasterResult(bool ModuleName, bool ExportedTypes) 
        {
            ChainIndex = null;
            GoodUri = ModuleName; 
            Registries = ExportedTypes;
            Magenta = null;
        }

        /// <summary>
        /// True when at least one inner point array is non-empty. A null outer array, or only null
        /// or empty inner arrays, gives false.
        /// </summary>
        internal bool SeqToTypeArray()
        {
            if (Magenta == null) return false;
            for (int i = 0; i < Magenta.Length; i++)
            {
                if (Magenta[i] != null && Magenta[i].Length > 0) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Pairs a ControlFlow value with an integer; both are fixed at construction.
    /// </summary>
    internal class AXmlAttribute
    {
        //Data Fields..
        internal readonly ControlFlow CtorInfo;
        internal readonly int DoWhilePattern;

        internal AXmlAttribute(ControlFlow InvalidUri, int FormatterType)
        {
            CtorInfo = InvalidUri;
            DoWhilePattern = FormatterType;
        }
    }
}
