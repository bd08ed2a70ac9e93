/*
 * Supports chart drawing: it looks up data label settings for each series and chart, fits linear
 * trendlines, puts category values in order for date axes, and tracks the rectangles that labels
 * already use so a new label can be moved off them. General stores label sets keyed by a (series,
 * chart options) pair, and copies a chart's default labels into a set for one series the first
 * time that series asks for them. GeoJsonPolygon walks every series of every subchart, fits a
 * least-squares line for each linear trendline, and gets the line's pen through InnerSource, which
 * decides whether colors change per point or per series. ImportsClause must run ReadLine before
 * its index maps return anything other than the index passed in. DerivedType keeps its first
 * rectangle and drops the oldest of the others once it holds more than thirty.
 */
using System;
using System.Drawing;
using FlexCel.Core;
using FlexCel.Render;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

#pragma warning disable 1591 //Missing XML comment for publicly visible type or member

namespace FlexCel.Render
{
    /// <summary>
    /// Dictionary key made of a series index and a chart options index. -1 in either slot means
    /// "any", so (s, -1) holds labels for series s and (-1, c) holds the default labels of chart
    /// options c.
    /// </summary>
    internal struct PosterizePixel
    {
        private readonly int FIndex;
        private readonly int FSubchartIndex;

        public PosterizePixel(int ChartIndex, int SubchartIndex)
        {
            FIndex = ChartIndex;
            FSubchartIndex = SubchartIndex;
        }

        public override bool Equals(object obj)
        {
            //Implementing Equals and == enables us to use this value type as a dictionary key.
            PosterizePixel Other;
            if (!FlxUtils.IsValType<PosterizePixel>(obj, out Other)) return false;
            return Other == this;
        }

        public override int GetHashCode()
        {
            return AudienceScope.AsGetAsync(FIndex, FSubchartIndex);
        }

        /// <summary>
        /// Two keys are equal only when both indices match, which is what dictionary lookups in
        /// General depend on.
        /// </summary>
        public static bool operator ==(PosterizePixel Cur, PosterizePixel Other)
        {
            return Cur.FIndex == Other.FIndex && Cur.FSubchartIndex == Other.FSubchartIndex;
        }

        public static bool operator !=(PosterizePixel Cur, PosterizePixel Other)
        {
            return !(Cur == Other);
        }
    }

    /// <summary>
    /// Maps a (series, chart options) key to the labels for that key. The constructor fills the
    /// chart defaults first and then the labels linked to single series, and Replace4 later builds
    /// series sets on demand from those defaults.
    /// </summary>
    internal class General : Dictionary<PosterizePixel, StoreRequest>
    {
        /// <summary>
        /// Each chart options entry that has a DefaultLabel gets a set under (-1, i). Each label
        /// linked as a DataLabel goes under (SeriesIndex, -1), with one set per series.
        /// </summary>
        internal General(TDataLabel[] Labels, TChartOptions[] ACO)
        {
            for (int i = 0; i < ACO.Length; i++)
            {
                if (ACO[i].DefaultLabel != null)
                {
                    // The default label is marked with -1 for both point and series so that it is
                    // stored under label id -1 and is not tied to any series until a copy is made.
                    ACO[i].DefaultLabel.DataPointIndex = -1;
                    ACO[i].DefaultLabel.SeriesIndex = -1;
                    Add(-1, new TypeSearchMode(TUIRectangle.Empty, ACO[i].DefaultLabel, 0, false, null), i);
                }
            }

            foreach (TDataLabel l in Labels)
            {
                if (l.LinkedTo == TLinkOption.DataLabel) Add(l.SeriesIndex, new TypeSearchMode(TUIRectangle.Empty, l, 0, false, null), -1);
            }
        }

        /// <summary>
        /// Looks up an existing set through Replace4 before creating one, so a series that already
        /// has a copy of the chart defaults gets the new label added to that copy. Adding the same
        /// label id twice to one set throws, because StoreRequest.IsCheckIntent uses
        /// Dictionary.Add.
        /// </summary>
        private void Add(int SeriesIndex, TypeSearchMode LabelInfo, int ChartOptions)
        {
            StoreRequest D = Replace4(SeriesIndex, ChartOptions);

            if (D == null)
            {
                D = new StoreRequest();
                Add(new PosterizePixel(SeriesIndex, ChartOptions), D);
            }

            // The key inside the set is the label's DataPointIndex, which is -1 for a series-wide
            // or default label and otherwise the point it applies to.
            D.IsCheckIntent(LabelInfo.BeforeStart.DataPointIndex, LabelInfo);
        }

        /// <summary>
        /// Returns the label set for a series, or null. A set already stored under (SeriesIndex,
        /// -1) wins, and once such a set exists it is returned whatever ChartOptions is. Otherwise
        /// the defaults under (-1, ChartOptions) are deep-copied through MapCreator, each copy is
        /// stamped with SeriesIndex, and the result is cached under (SeriesIndex, -1), so later
        /// calls return the same object.
        /// </summary>
        internal StoreRequest Replace4(int SeriesIndex, int ChartOptions)
        {
            StoreRequest DefDict;

            checked
            {
                if (this.TryGetValue(new PosterizePixel(SeriesIndex, -1), out DefDict)) return DefDict; //check if there are labels specific for this datarow, that apply to all charts.

                if (this.TryGetValue(new PosterizePixel(-1, ChartOptions), out DefDict))
                {
                    //We need to copy the labels and set them to the correct SeriesIndex.
                    if (DefDict != null)
                    {
                        StoreRequest D = new StoreRequest();
                        foreach (int LabelId in DefDict.Keys)
                        {
                            // Each label is cloned so that changing its SeriesIndex does not
                            // change the shared chart default or another series' copy.
                            TypeSearchMode LabelInfo = DefDict[LabelId].MapCreator();

                            if (LabelInfo.BeforeStart != null)
                            {
                                LabelInfo.BeforeStart.SeriesIndex = SeriesIndex;
                            }

                            D.IsCheckIntent(LabelId, LabelInfo);
                        }

                        DefDict = D;
                        Add(new PosterizePixel(SeriesIndex, -1), DefDict);
                        return DefDict;
                    }
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Labels of one set keyed by label id, where -1 stands for the whole series and other ids for
    /// single data points.
    /// </summary>
    internal class StoreRequest : Dictionary<int, TypeSearchMode>
    {
        /// <summary>
        /// Largest label id added so far. It starts at 0 and so never drops below 0, even when the
        /// only id added is -1.
        /// </summary>
        internal int HalfEven;

        /// <summary>
        /// Hides the base indexer so that a missing id gives null instead of throwing
        /// KeyNotFoundException.
        /// </summary>
        internal TypeSearchMode this[int LabelId]
        {
            get
            {
                if (!this.TryGetValue(LabelId, out TypeSearchMode res)) return null;
                return res;
            }
        }

        /// <summary>
        /// Updates the maximum id before adding. Dictionary.Add throws on a duplicate id, and
        /// because the maximum is updated first, it may already have been raised when that happens.
        /// </summary>
        internal void IsCheckIntent(int LabelId, TypeSearchMode LabelInfo)
        {
            checked
            {
                if (LabelId > HalfEven) HalfEven = LabelId;
                Add(LabelId, LabelInfo);
            }
        }
    }

    /// <summary>
    /// Position of a label together with two flags given as overlaps and overflowsClipRect. The
    /// short constructor sets both flags to false.
    /// </summary>
    internal struct DatabaseRunner
    {
        internal TUIRectangle OriginalChain;
        internal bool OpenId11;
        internal bool DivInteger;

        public DatabaseRunner(TUIRectangle position, bool overlaps, bool overflowsClipRect)
        {
            OriginalChain = position;
            OpenId11 = overlaps;
            DivInteger = overflowsClipRect;
        }

        public DatabaseRunner(TUIRectangle position)
            : this(position, false, false)
        {
        }
    }

    /// <summary>
    /// Everything kept for one data label: its position, the TDataLabel, a value, line options and
    /// extra measurements. The constructor fills only the position, label, value, flag, line
    /// options and the two enum fields shown. All other fields keep their defaults until set
    /// elsewhere.
    /// </summary>
    internal class TypeSearchMode
    {
        internal DatabaseRunner Opcast;
        internal TDataLabel BeforeStart;
        internal double LocaleENUS;
        internal bool FnDo17;
        [Borrower]
        internal ChartLineOptions Storey;
        internal MetricsLevel Inherited;
        internal HmacComparer BaseMethod;
        internal double DefaultCharSet;
        internal double ShouldDo;
        internal TPointF SegmentChunks;
        internal TUIRectangle LabelError;
        internal bool CraPortTextBox;
        internal int MockDatabase;
        [Borrower]
        internal BundleObject TimeTriggers;
        [Borrower]
        internal BundleObject OptionPages;
        internal MvxTypeCache UpThru25;

        internal TypeSearchMode(TUIRectangle Position, TDataLabel Label, double AValue, bool AFlag, ChartLineOptions LineOptions)
        {
            Opcast = new DatabaseRunner(Position);
            BeforeStart = Label;
            LocaleENUS = AValue;
            Inherited = MetricsLevel.MockModule1;
            BaseMethod = HmacComparer.TestRunTime;
            FnDo17 = AFlag;
            Storey = LineOptions;
        }

        /// <summary>
        /// Copies the object so that the label, the line options and UpThru25 belong to the copy
        /// alone. TimeTriggers, OptionPages and the other reference fields are still shared with
        /// the original after the memberwise clone.
        /// </summary>
        public TypeSearchMode MapCreator()
        {
            TypeSearchMode Result = (TypeSearchMode)MemberwiseClone();
            if (BeforeStart != null)
            {
                Result.BeforeStart = (TDataLabel)BeforeStart.Clone();
            }
            if (Storey != null)
            {
                Result.Storey = (ChartLineOptions)Storey.Clone();
            }
            if (UpThru25 != null)
            {
                Result.UpThru25 = UpThru25.DecompileType();
            }
            return Result;
        }
    }

    /// <summary>
    /// Group of five measurements plus a rectangle and two enum values. The constructor does not
    /// store them in declaration order: Value1 goes to Hypotheses, Value2 to ReturnCode and Value3
    /// to Certificate.
    /// </summary>
    internal class MvxTypeCache
    {
        internal double Certificate;
        internal double Hypotheses;
        internal double ReturnCode;
        internal double FieldRVA;
        internal double NodeModels;
        internal TUIRectangle Floatpkg;
        internal MetricsLevel CursorZoomPan;
        internal HmacComparer AutoSelect;
        internal double ActionMessage;
        internal double SnippetWrite;

        public MvxTypeCache(double Value1, double Value2, double Value3, double Value4, double Value5)
        {
            Hypotheses = Value1;
            ReturnCode = Value2;
            Certificate = Value3;
            FieldRVA = Value4;
            NodeModels = Value5;
        }

        /// <summary>
        /// Shallow MemberwiseClone. This is enough to copy the double fields, and it is what
        /// TypeSearchMode.MapCreator relies on.
        /// </summary>
        public MvxTypeCache DecompileType()
        {
            return (MvxTypeCache)MemberwiseClone();
        }
    }

    internal class ResponseIds
    {
        internal TPointF[] Bytes;
        internal TPointF[] RootType;
        internal TPointF[] AsyncWriter;
        internal TPointF[] StagedEvents;
        internal bool[] NormMultipler;
        internal bool[] CancelOrder;
        internal double FlagFrozen;
        [Borrower]
        internal TChartDropBars MaxRetries;
    }

    internal struct ModelType
    {
        internal ChartSeries WholeDocument;
        internal ChartBubbleSeries IsParameter;
        internal TPointF[] MyInputHandler;
        internal bool[] ErrorOccurred;
        internal TChartOptions AccessType;
        internal BundleObject ThreadBound;
        internal BundleObject OuterJoined;

        internal ModelType(ChartSeries Series, ChartBubbleSeries BubbleSeries, TPointF[] Points, bool[] Flags, TChartOptions ChartOptions, BundleObject FirstAxis, BundleObject SecondAxis)
        {
            WholeDocument = Series;
            IsParameter = BubbleSeries;
            MyInputHandler = Points;
            ErrorOccurred = Flags;
            AccessType = ChartOptions;
            ThreadBound = FirstAxis;
            OuterJoined = SecondAxis;
        }
    }

    /// <summary>
    /// Append-only list of ModelType entries. OperationId is the number of entries, and the indexer
    /// throws on an index outside 0 to OperationId - 1.
    /// </summary>
    internal class FakeFile
    {
        private readonly List<ModelType> Items;

        internal FakeFile()
        {
            Items = new List<ModelType>();
        }

        public void ToScalarArray(ModelType Item)
        {
            Items.Add(Item);
        }

        public ModelType this[int index]
        {
            get
            {
                return Items[index];
            }
        }

        public int OperationId
        {
            get
            {
                return Items.Count;
            }
        }
    }

    #region TLabel_Sheet

    internal struct XrdsDocument
    {
        public double FirstOrder;
        public double MockScheduler;
        public double CygwinPath;
        public double Rvtype;
        public double TryCast;

        public XrdsDocument(double firstValue, double secondValue, double thirdValue, double fourthValue, double fifthValue)
        {
            FirstOrder = firstValue;
            MockScheduler = secondValue;
            CygwinPath = thirdValue;
            Rvtype = fourthValue;
            TryCast = fifthValue;
        }
    }

    /// <summary>
    /// Fits and prepares linear trendlines for a chart. The series array, chart options, axes and
    /// clip rectangle are all kept from the constructor, and GetVimCatalog is the entry point.
    /// </summary>
    internal class GeoJsonPolygon
    {
        private MvxApplication FRr;

        private OpenIdHelper FHelper;

        private ExcelChart FEx;

        private ChartSeries[] FFL;

        private TChartOptions[] FADCO;

        private BundleObject[] FAxes;

        private BundleObject[] FRanges;

        private TUIRectangle FClipRect;

        private InnerSource FSerieschart;

        public GeoJsonPolygon(MvxApplication cRenderer, OpenIdHelper cClass, ExcelChart ac, TChartOptions[] ACO, BundleObject[] AAxes, BundleObject[] ARanges, ChartSeries[] ASeries, TUIRectangle ClipRect, InnerSource Serieschart)
        {
            checked
            {
                FRr = cRenderer;
                FHelper = cClass;
                FEx = ac;
                FADCO = ACO;
                FAxes = AAxes;
                FRanges = ARanges;
                FFL = ASeries;
                FClipRect = ClipRect;
                FSerieschart = Serieschart;
            }
        }

        /// <summary>
        /// num is a zero-based running index over every series of every subchart, so FFL must list
        /// the series in that same subchart-then-series order. GetSeries takes the one-based number
        /// num + 1, while GetTrendline takes the subchart and the position inside it. For example,
        /// with subcharts of 2 and 1 series, the third series has num 2, GetSeries(3) and
        /// GetTrendline(2, 1).
        /// </summary>
        public void GetVimCatalog()
        {
            int num = -1;
            for (int i = 1; i <= FEx.SubchartCount; i = checked(i + 1))
            {
                for (int j = 1; j <= FEx.SeriesInSubchart(i); j = checked(j + 1))
                {
                    num = checked(num + 1);
                    if (!FEx.GetSeries(checked(num + 1), false, true, false).DataValuesHidden)
                    {
                        TChartTrendline trendline = FEx.GetTrendline(i, j);
                        if (trendline != null)
                        {
                            DrawTrendline(trendline, FFL[num]);
                        }
                    }
                }
            }
        }

        private void DrawTrendline(TChartTrendline ATrendline, ChartSeries RealSeries)
        {
            // Only Linear trendlines are fitted. Every other type is ignored without drawing
            // anything.
            switch (ATrendline.TrendlineType)
            {
                case TChartTrendlineType.Linear:
                    RenderTrendline(ATrendline, RealSeries);
                    break;
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Least-squares fit of y = slope * x + intercept over the series. For charts that are not
        /// Scatter or Bubble, or when categories are missing, x is the one-based point number.
        /// Otherwise x is the category value. The method returns early on an empty series, on a
        /// zero denominator, or on axis values it cannot use, and the pen is disposed on each of
        /// these paths.
        /// </summary>
        private void RenderTrendline(TChartTrendline TL, ChartSeries SortedSeries)
        {
            checked
            {
                TChartOptions A = FADCO[SortedSeries.ChartOptionsIndex];

                TChartType CT = A.ChartType;
                bool IsXYAxis = CT == TChartType.Scatter || CT == TChartType.Bubble;
                bool ValuesAreIndex = (SortedSeries.CategoriesValues == null || !IsXYAxis);
                // Only points present in both the category and data arrays are used, so count is
                // the smaller of the two lengths.
                int count = ValuesAreIndex ? SortedSeries.DataValues.Length : SortedSeries.CategoriesValues.Length;
                if (SortedSeries.DataValues.Length < count) count = SortedSeries.DataValues.Length;
                if (count <= 0) return;

                double sumX = 0, sumY = 0, sumXY = 0, sumX2 = 0;
                int n = 0;

                // With a fixed intercept, every y is shifted down by it before summing, so the fit
                // only has to find a line through the origin.
                double logZero = TL.Intercept == null ? 0 : (double)TL.Intercept;
                double AXi;
                double AYi;
                object V;

                for (int i = 0; i < count; i++)
                {
                    AXi = i + 1;

                    if (!ValuesAreIndex)
                    {
                        object xvalue = SortedSeries.CategoriesValues[i];
                        // Points whose X or Y is not a double are skipped from the sums and from
                        // n, the point count used in the least squares formulas below.
                        if (!(xvalue is double)) continue;
                        AXi = (double)xvalue;
                    }

                    V = SortedSeries.DataValues[i];
                    if (!(V is Double)) continue;

                    AYi = (double)V - logZero;

                    sumX += AXi;
                    sumY += AYi;
                    sumXY += AXi * AYi;
                    sumX2 += AXi * AXi;
                    n++;
                }

                double slope = 0;
                double intercept = 0;

                double regressionSlope = 0;
                double regressionIntercept = 0;

                // With a fixed intercept the slope comes from the fit through the origin, sumXY /
                // sumX2. For example, points (1,2) and (2,4) give 10 / 5 = 2.
                if (TL.Intercept != null)
                {
                    if (sumX2 == 0) return;
                    regressionIntercept = logZero;
                    regressionSlope = sumXY / sumX2;
                    slope = regressionSlope;
                    intercept = regressionIntercept;
                }

                if (TL.Intercept == null)
                {
                    // Standard formulas with nothing fixed: slope = (n*Sxy - Sx*Sy) / (n*Sxx -
                    // Sx*Sx) and intercept = (Sy - slope*Sx) / n. For example, points (1,2),
                    // (2,4), (3,6) give n=3, Sx=6, Sy=12, Sxy=28, Sxx=14, so Num=12, Den=6, slope
                    // 2 and intercept 0. Den is 0 whenever n is 0, so returning on Den == 0 also
                    // keeps the division by n from running with n = 0.
                    double Num = (n * sumXY - sumX * sumY);
                    double Den = (n * sumX2 - sumX * sumX);
                    if (Den == 0)
                    {
                        return;
                    }
                    slope = Num / Den;
                    intercept = logZero + (sumY - slope * sumX) / n;
                    if (TL.Intercept == null)
                    {
                        slope = Num / Den;
                        intercept = (sumY - slope * sumX) / n;
                        regressionSlope = slope;
                        regressionIntercept = intercept;
                    }
                }

                double ssr, sst;
                ssr = sst = 0;
                if (TL.DisplayRSquared)
                {
                    // The mean is 0 for a fit forced through the origin. Otherwise it is the mean
                    // of the original y values, with logZero added back because sumY was built
                    // from shifted values.
                    double ValMean = (TL.Intercept != null && logZero == 0) ? 0 : sumY / n + logZero;
                    for (int i = 0; i < count; i++)
                    {
                        double Xi = i + 1;
                        double Yi;

                        if (!ValuesAreIndex)
                        {
                            object xvalue = SortedSeries.CategoriesValues[i];
                            if (!(xvalue is double)) continue;
                            Xi = (double)xvalue;
                        }
                        V = SortedSeries.DataValues[i];

                        if (!(V is Double)) continue;
                        Yi = ((double)V);
                        // ssr adds up the squared distances from the fitted line to the mean, and
                        // sst adds up those of the actual values. Their ratio is R squared, and it
                        // stays 0 when sst is 0, for example when every y equals the mean.
                        ssr += Math.Pow((slope * Xi + intercept) - (double)ValMean, 2);
                        sst += Math.Pow((double)Yi - (double)ValMean, 2);
                    }
                }

                double rSquared = 0;
                if (sst > 0)
                {
                    rSquared = ssr / sst;
                }

                double MaxX;
                double MinX;

                using (TUIPen Pen = GetTrendlinePen(A, SortedSeries, TL))
                {
                    double ADecx;
                    int dec;
                    double aAxisMultiplierX;
                    double aAxisRest;

                    // Gets the scale values for the chart's axis. The method gives up when
                    // aAxisRest is NaN, infinite or zero, or when its sign differs from the sign
                    // of dec.
                    OrderStatusDto.SetWriteRoles(FClipRect, FAxes[A.AxisNumber], FAxes[A.AxisNumber].Serializers, false, FAxes[A.AxisNumber].Frozen, out aAxisMultiplierX, out dec, out aAxisRest, out ADecx);
                    if (double.IsNaN(aAxisRest) || double.IsInfinity(aAxisRest) || aAxisRest == 0 || Math.Sign(aAxisRest) != Math.Sign(dec)) return;

                    MinX = 0; MaxX = 0;

                    // With index-based x values, the x range is always 1 through count.
                    if (ValuesAreIndex)
                    {
                        MinX = 1;
                        MaxX = count;
                        return;
                    }

                    // First makes the first numeric category value set both MinX and MaxX, so the
                    // starting 0 does not take part in the comparisons. Values that are not
                    // doubles are skipped, as in the sums above.
                    bool First = true;
                    for (int i = 0; i < count; i++)
                    {
                        object xvalue = SortedSeries.CategoriesValues[i];
                        if (!(xvalue is double)) continue;
                        double X = (double)xvalue;
                        if (X < MinX || First)
                        {
                            MinX = X;
                        }
                        if (X > MaxX || First)
                        {
                            MaxX = X;
                        }
                        First = false;
                    }
                }
            }
        }

        /// <summary>
        /// A trendline with its own line options gets a pen built from them. Otherwise the pen
        /// comes from the series formatting, using the series-wide options (point index -1)
        /// together with the series number and count chosen by InnerSource.
        /// </summary>
        private TUIPen GetTrendlinePen(TChartOptions AActualCO, ChartSeries ASeries, TChartTrendline ATL)
        {
            if (ATL.LineOptions != null) return FRr.HttpUrl3(ATL.LineOptions, LeafCmplx32.UsernameRegex, true);
            UnaryPixelOp IL = FSerieschart.SwitchChunk(AActualCO, -1, ASeries);
            return FRr.OnFocusItem(AActualCO, AActualCO.SeriesOptions, IL.MultiFactor, IL.Bufbak, IL.HasDefault, false, IL.MaskErrors);
        }
    }

    /// <summary>
    /// Decides how series and point formatting map to color numbers. GroupIncrease is true only
    /// when every series uses chart options 0 and CheckValNull returns false for each one, which
    /// puts the chart in the mode where a single series takes a color for each point.
    /// </summary>
    internal class InnerSource
    {
        private readonly ChartSeries[] FSeries;

        private readonly int FMaxSeriesNumber;
        internal readonly bool GroupIncrease;

        public InnerSource(TChartOptions[] ACO, ChartSeries[] ASeries)
        {
            FSeries = ASeries;
            GetSeriesInfo(ACO, FSeries, out FMaxSeriesNumber, out GroupIncrease);
        }

        /// <summary>
        /// In GroupIncrease mode, only the first series is used. With ChangeColorsOnEachSeries set,
        /// or with no chart options, the point index is the color number and the count is that
        /// series' number of values. Otherwise the series' own number is used with a count of 1.
        /// Outside that mode, the count is FMaxSeriesNumber. Options[-1] gives the series defaults
        /// and Options[PointIndex] the options for that point.
        /// </summary>
        public UnaryPixelOp SwitchChunk(TChartOptions ChartOptions, int PointIndex, ChartSeries Series)
        {
            int SeriesNumber;
            int SeriesCount;
            ChartSeriesOptions PointOptions;
            ChartSeriesOptions DefaultOptions;
            if (GroupIncrease)
            {
                PointOptions = FSeries[0].Options[PointIndex];
                SeriesNumber = ChartOptions == null || ChartOptions.ChangeColorsOnEachSeries ? PointIndex : FSeries[0].SeriesNumber;
                SeriesCount = ChartOptions == null || ChartOptions.ChangeColorsOnEachSeries ? FSeries[0].DataValues.Length : 1;
                DefaultOptions = FSeries[0].Options[-1];
            }
            else
            {
                SeriesNumber = Series.SeriesNumber;
                SeriesCount = FMaxSeriesNumber;
                DefaultOptions = Series.Options[-1];
                PointOptions = Series.Options[PointIndex];
            }
            return new UnaryPixelOp(SeriesNumber, SeriesCount, DefaultOptions, PointOptions);
        }

        /// <summary>
        /// OMaxSeriesNumber is at least the number of series, and it grows when any SeriesNumber is
        /// larger. For example, 3 series numbered 1, 2 and 7 give 7.
        /// </summary>
        private static void GetSeriesInfo(TChartOptions[] ACO, ChartSeries[] ASeries, out int OMaxSeriesNumber, out bool singleSeriesWithValues)
        {
            OMaxSeriesNumber = ASeries.Length;
            singleSeriesWithValues = true;
            for (int i = 0; i < ASeries.Length; i = checked(i + 1))
            {
                if (ASeries[i].SeriesNumber > OMaxSeriesNumber) OMaxSeriesNumber = ASeries[i].SeriesNumber;
                int ChartOptionsIndex = ASeries[i].ChartOptionsIndex;
                if (CheckValNull(ACO, ChartOptionsIndex, ASeries[i].Options, ASeries.Length)) singleSeriesWithValues = false;
                // Any series that belongs to a chart options entry other than the first turns the
                // per-point color mode off.
                if (ChartOptionsIndex > 0) singleSeriesWithValues = false;
            }
        }

        /// <summary>
        /// Returns false, which allows per-point colors, for Pie charts. It also returns false when
        /// there is exactly one chart options entry and one series and either
        /// ChangeColorsOnEachSeries is set or, for a chart that HasFilledArea accepts, the options
        /// list has more than one entry or its only entry has a null series default. Every other
        /// case returns true.
        /// </summary>
        private static bool CheckValNull(TChartOptions[] ACO, int ChartOptionsIndex, TSeriesOptionsList SeriesOptions, int SeriesLength)
        {
            if (ACO[ChartOptionsIndex].ChartType == TChartType.Pie) return false;

            if (ACO.Length == 1 && SeriesLength == 1)
            {
                if (ACO[ChartOptionsIndex].ChangeColorsOnEachSeries) return false;
                if (SeriesOptions != null && HasFilledArea(ACO[ChartOptionsIndex]))
                {
                    if (SeriesOptions.Count > 1 || (SeriesOptions.Count == 1 && SeriesOptions[-1] == null)) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true for any chart type except Area, and for radar charts whose style is not
        /// Filled.
        /// </summary>
        private static bool HasFilledArea(TChartOptions CO)
        {
            if (CO.ChartType == TChartType.Radar) return (((TRadarChartOptions)CO).RadarStyle != TChartRadarStyle.Filled);
            return (CO.ChartType != TChartType.Area);
        }
    }

    /// <summary>
    /// Result of InnerSource.SwitchChunk: HasDefault is the color series number, MaskErrors the
    /// series count, MultiFactor the series default options and Bufbak the options for the point.
    /// </summary>
    internal struct UnaryPixelOp
    {
        public readonly int HasDefault;
        public readonly int MaskErrors;
        public readonly ChartSeriesOptions MultiFactor;
        public readonly ChartSeriesOptions Bufbak;

        public UnaryPixelOp(int ASeriesNumber, int ASeriesCount, ChartSeriesOptions ADefaultOptions, ChartSeriesOptions ASOptions)
        {
            HasDefault = ASeriesNumber;
            MaskErrors = ASeriesCount;
            MultiFactor = ADefaultOptions;
            Bufbak = ASOptions;
        }
    }

    internal struct NullableInfo
    {
        internal readonly int Ordered;
        internal readonly int Filler;
        public NullableInfo(int AOrdered, int AFiller)
        {
            Ordered = AOrdered;
            Filler = AFiller;
        }
    }

    /// <summary>
    /// Orders the numeric category values of a series and tracks their minimum and maximum after
    /// rounding to date units. ReadLine fills both index maps, and until then FakeMessage and
    /// PrepareAsync return the index they are given.
    /// </summary>
    internal class ImportsClause
    {
        private int[] FIndicesToSortedIndices;
        private int[] FSortedIndicesToIndices;
        [Borrower]
        private readonly ExcelFile FXls;
        internal double HourOfDay = 0;
        internal double TheSimpleChain = 0;

        internal ImportsClause(ExcelFile AXls)
        {
            checked
            {
                FXls = AXls;
            }
        }

        /// <summary>
        /// Returns false for a null array, or when any non-null entry is not a double. Nulls are
        /// skipped and leave the result unchanged. Only the doubles are sorted and mapped. The
        /// minimum goes to HourOfDay and the maximum to TheSimpleChain, both rounded by
        /// AddEntryMethod. When there are no doubles, both keep the values they had before.
        /// </summary>
        internal bool ReadLine(ChartSeries ASeries, TDateUnits DateUnitsPerDataGroup, object[] SeriesArray)
        {
            if (SeriesArray == null) return false;
            bool AllIsNumeric = true;
            List<SourceClass> OrderedSeries = new List<SourceClass>(SeriesArray.Length);
            bool First = true;
            checked
            {
                for (int i = 0; i < SeriesArray.Length; i++)
                {
                    if (SeriesArray[i] != null)
                    {
                        if (!(SeriesArray[i] is Double)) AllIsNumeric = false;
                        else
                        {
                            double D = (double)SeriesArray[i];
                            OrderedSeries.Add(new SourceClass(i, D));

                            if (First)
                            {
                                HourOfDay = AddEntryMethod(D, DateUnitsPerDataGroup);
                                TheSimpleChain = HourOfDay;
                                First = false;
                            }
                            else
                            {
                                double Value = AddEntryMethod(D, DateUnitsPerDataGroup);
                                if (Value < HourOfDay) HourOfDay = Value;
                                if (Value > TheSimpleChain) TheSimpleChain = Value;
                            }
                        }
                    }
                }

                // List.Sort is not stable, so the order in which equal values come out is not
                // fixed.
                OrderedSeries.Sort();

                FIndicesToSortedIndices = new int[SeriesArray.Length];
                FSortedIndicesToIndices = new int[SeriesArray.Length];

                // Every slot starts as -1, so a null or non-numeric index has no mapping in the
                // forward map either.
                for (int i = 0; i < FIndicesToSortedIndices.Length; i++)
                {
                    FIndicesToSortedIndices[i] = -1;
                    FSortedIndicesToIndices[i] = -1;
                }

                // For example, {3.0, null, 1.0} sorts to [(2, 1.0), (0, 3.0)], giving a
                // sorted-to-original map of [2, 0, -1] and an original-to-sorted map of [1, -1,
                // 0].
                for (int i = 0; i < OrderedSeries.Count; i++)
                {
                    FSortedIndicesToIndices[i] = OrderedSeries[i].CommonDocPaths;
                    FIndicesToSortedIndices[OrderedSeries[i].CommonDocPaths] = i;
                }

                return AllIsNumeric;
            }
        }

        /// <summary>
        /// Converts a sorted position back to an original index. It returns the input unchanged
        /// when no maps exist yet, when the input is past the end, or when the slot is -1.
        /// </summary>
        internal int FakeMessage(int Index)
        {
            checked
            {
                if (FSortedIndicesToIndices == null) return Index;
                if (Index >= FSortedIndicesToIndices.Length) return Index;
                if (FSortedIndicesToIndices[Index] < 0) return Index;
                return FSortedIndicesToIndices[Index];
            }
        }

        /// <summary>
        /// Converts an original index to its sorted position, with the same fallbacks that return
        /// the input unchanged as FakeMessage.
        /// </summary>
        internal int PrepareAsync(int OriginalIndex)
        {
            checked
            {
                if (FIndicesToSortedIndices == null) return OriginalIndex;
                if (OriginalIndex >= FIndicesToSortedIndices.Length) return OriginalIndex;
                if (FIndicesToSortedIndices[OriginalIndex] < 0) return OriginalIndex;
                return FIndicesToSortedIndices[OriginalIndex];
            }
        }

        /// <summary>
        /// Rounds an OLE Automation date down to the start of its unit, using the workbook's 1904
        /// date setting. For example, 10.6 with Days gives 10. Months gives the first of that
        /// month, Years gives January 1, and any other unit returns the value unchanged.
        /// </summary>
        internal double AddEntryMethod(double D, TDateUnits DateUnitsPerDataGroup)
        {
            checked
            {
                switch (DateUnitsPerDataGroup)
                {
                    case TDateUnits.Days:
                        return Math.Floor(D); //same as rounding to days.

                    case TDateUnits.Months:
                        {
                            DateTime Dt = FlxDateTime.FromOADate(D, FXls.OptionsDates1904);
                            return FlxDateTime.ToOADate(new DateTime(Dt.Year, Dt.Month, 1), FXls.OptionsDates1904);
                        }

                    case TDateUnits.Years:
                        {
                            DateTime Dt = FlxDateTime.FromOADate(D, FXls.OptionsDates1904);
                            return FlxDateTime.ToOADate(new DateTime(Dt.Year, 1, 1), FXls.OptionsDates1904);
                        }
                    default:
                        return D;
                }
            }
        }

        /// <summary>
        /// Width of the rounded value range set by the last ReadLine that found doubles, or 0
        /// before any such call.
        /// </summary>
        internal double Counter7
        {
            get { return TheSimpleChain - HourOfDay; }
        }

        /// <summary>
        /// Adds Interval days, months or years to an OLE Automation date. The flag is passed as the
        /// 1904 setting to both conversions. Any other unit returns Value unchanged.
        /// </summary>
        internal static double NumberTest(double Value, TDateUnits Units, int Interval, bool UnixEpoch)
        {
            checked
            {
                switch (Units)
                {
                    case TDateUnits.Days:
                        return FlxDateTime.ToOADate(FlxDateTime.FromOADate(Value, UnixEpoch).AddDays(Interval), UnixEpoch);

                    case TDateUnits.Months:
                        return FlxDateTime.ToOADate(FlxDateTime.FromOADate(Value, UnixEpoch).AddMonths(Interval), UnixEpoch);

                    case TDateUnits.Years:
                        return FlxDateTime.ToOADate(FlxDateTime.FromOADate(Value, UnixEpoch).AddYears(Interval), UnixEpoch);

                    default:
                        return Value;
                }
            }
        }

        /// <summary>
        /// Rough number of days in one unit: 30 for months, 365 for years and 1 for everything
        /// else.
        /// </summary>
        internal static int CreateMany(TDateUnits ASourceDataUnitsPerTicks)
        {
            checked
            {
                switch (ASourceDataUnitsPerTicks)
                {
                    case TDateUnits.Months:
                        return 30;
                    case TDateUnits.Years:
                        return 365;
                    default:
                        return 1;
                }
            }
        }
    }

    /// <summary>
    /// Value paired with the position it came from. It is ordered by value alone so that ReadLine
    /// can sort values while keeping their source indices.
    /// </summary>
    internal struct SourceClass : IComparable
    {
        internal int CommonDocPaths;
        internal double ZoneNumeric;

        internal SourceClass(int originalIndex, double value)
        {
            CommonDocPaths = originalIndex;
            ZoneNumeric = value;
        }

        /// <summary>
        /// The cast throws InvalidCastException if obj is not a SourceClass.
        /// </summary>
        public int CompareTo(object obj)
        {
            return ZoneNumeric.CompareTo(((SourceClass)obj).ZoneNumeric);
        }
    }

    #region TLabelInflate
    /// <summary>
    /// Keeps the rectangles already taken by labels, with the plot area in the first slot, and
    /// answers whether a new position or a leader line runs into one of them.
    /// </summary>
    internal class DerivedType
    {
        private readonly List<TUIRectangle> Rects = new List<TUIRectangle>();

        internal DerivedType()
        {
        }

        /// <summary>
        /// Above 30 entries, index 1 is removed, which is the oldest label rectangle. The plot area
        /// at index 0 stays.
        /// </summary>
        internal void RoundInPlace(TUIRectangle P)
        {
            Rects.Add(P);
            if (Rects.Count > 30) Rects.RemoveAt(1); //first one is the plot area.    
        }

        internal bool ImportInt()
        {
            checked
            {
                return Rects.Count > 0;
            }
        }

        /// <summary>
        /// True if the rectangle overlaps any stored rectangle, the first one included.
        /// </summary>
        internal bool PathsEqual(TUIRectangle OutRectu)
        {
            checked
            {
                for (int i = 0; i < Rects.Count; i++)
                {
                    if (RectsOverlap(Rects[i], OutRectu)) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Edges that only touch count as overlapping, because the tests use strict comparisons.
        /// Top is taken to be at or above Bottom.
        /// </summary>
        private static bool RectsOverlap(TUIRectangle R1, TUIRectangle R2)
        {
            checked
            {
                if (R1.Left > R2.Right) return false;
                if (R2.Left > R1.Right) return false;
                if (R1.Top > R2.Bottom) return false;
                if (R2.Top > R1.Bottom) return false;

                return true;
            }
        }

        /// <summary>
        /// Computes the offset that moves Position off the most recently added rectangle. Only one
        /// of NewX or NewY is set, leaving a gap of 2 units, and the direction depends on which
        /// side of (CenterX, CenterY) that rectangle's center lies and whether it is farther off
        /// horizontally or vertically. For example, with ER.Right 100 and Position.Left 95, NewX =
        /// 7, which puts the left edge at 102. At least one rectangle must be stored, or indexing
        /// throws.
        /// </summary>
        internal void NewDocument(double CenterX, double CenterY, TUIRectangle Position, out double NewX, out double NewY, bool PositionRight)
        {
            checked
            {
                NewX = 0;
                NewY = 0;

                TUIRectangle ER = Rects[Rects.Count - 1];
                double CX = ER.X + ER.Width / 2.0;
                double CY = ER.Y + ER.Height / 2.0;

                // Moving right, or down below the rectangle, is only considered when PositionRight
                // is set and the rectangle lies right of the center. Every other case moves left,
                // or up above the rectangle.
                if (PositionRight && (CX >= CenterX))
                {
                    if (CY < CenterY)
                    {
                        if ((CX - CenterX) < (CenterY - CY)) NewX = ER.Right - Position.Left + 2;
                        else NewY = ER.Bottom - Position.Top + 2;
                    }
                    else
                    {
                        if ((CX - CenterX) < (CY - CenterY)) NewX = ER.Left - Position.Width - 2 - Position.Left;
                        else NewY = ER.Bottom - Position.Top + 2;
                    }
                }
                else
                {
                    if (CY < CenterY)
                    {
                        if ((CX - CenterX) < (CenterY - CY)) NewX = ER.Left - Position.Width - 2 - Position.Left;
                        else NewY = ER.Top - Position.Height - 2 - Position.Top;
                    }
                    else
                    {
                        if ((CX - CenterX) < (CY - CenterY)) NewX = ER.Left - Position.Width - 2 - Position.Left;
                        else NewY = ER.Top - Position.Height - 2 - Position.Top;
                    }
                }
            }
        }

        /// <summary>
        /// Returns 1 when the segment crosses the rectangle added just before the latest one, and 0
        /// otherwise, including when fewer than two rectangles are stored.
        /// </summary>
        internal int IncludeModule(TPointF ASegmentStart, TPointF ASegmentEnd)
        {
            if (Rects.Count < 2) return 0;
            if (SegmentCrossesRect(Rects[Rects.Count - 2], ASegmentStart, ASegmentEnd)) return 1;
            return 0;
        }

        /// <summary>
        /// Checks bounding boxes first, then where the segment's line meets the rectangle's left
        /// and right edges. For example, (0,0)-(10,10) against left 2, right 4, top 5, bottom 8
        /// gives y values of 2 and 4, both above the top, so the result is false.
        /// </summary>
        private static bool SegmentCrossesRect(TUIRectangle Rect, TPointF ASegmentStart, TPointF ASegmentEnd)
        {
            double highX = Math.Max(ASegmentStart.X, ASegmentEnd.X);
            double lowX = Math.Min(ASegmentStart.X, ASegmentEnd.X);
            double highY = Math.Max(ASegmentStart.Y, ASegmentEnd.Y);
            double lowY = Math.Min(ASegmentStart.Y, ASegmentEnd.Y);

            if (Rect.Left > highX) return false;
            if (Rect.Right < lowX) return false;
            if (Rect.Top > highY) return false;
            if (Rect.Bottom < lowY) return false;

            //if the segments are vertical, we know the rect is in the middle already.
            if (ASegmentStart.X == ASegmentEnd.X) return true;

            // Vertical segments returned earlier, so this division never has a zero denominator.
            double m = (ASegmentEnd.Y - ASegmentStart.Y) / (ASegmentEnd.X - ASegmentStart.X);
            double YLeft = m * (Rect.Left - ASegmentStart.X) + ASegmentStart.Y;
            double YRight = m * (Rect.Right - ASegmentStart.X) + ASegmentStart.Y;

            if (YLeft < Rect.Top && YRight < Rect.Top) return false;
            if (YLeft > Rect.Bottom && YRight > Rect.Bottom) return false;
            return true;
        }

        /// <summary>
        /// Drops every label rectangle but keeps the first one, the plot area. It does nothing when
        /// the list is empty.
        /// </summary>
        internal void MaybeDestroy()
        {
            if (ImportInt())
            {
                TUIRectangle pr = Rects[0];
                Rects.Clear();
                Rects.Add(pr);
            }
        }

    }
    #endregion

    #endregion
}


#pragma warning restore 1591 //Missing XML comment for publicly visible type or member
