/*
 * Holds the data structures a chart renderer passes between steps: data-label records keyed by
 * series or chart options, label layout state, cached per-series drawing requests, category
 * reordering for date axes, linear trendline fitting, and the choice between per-series and
 * per-point colors. XmlBamlText groups WarningMessage label records into AnyPattern maps keyed by
 * KeyValueId, and fills a series' map on its first lookup by copying the defaults of that series'
 * chart options. DestValue gives only identity mappings until InitializeReorder has run.
 * SortByBuilder uses MasterWithList to pick a trendline's pen when the trendline has no line
 * options of its own.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Render
{
/// <summary>
/// Dictionary key of a series index and a chart-options index, where -1 in either slot means "not
/// keyed by this"; two keys are equal only when both fields match.
/// </summary>
internal struct KeyValueId
{
    private readonly int SeriesIndex;
    private readonly int OptionsIndex;

    public KeyValueId(int seriesIndex, int optionsIndex)
    {
        SeriesIndex = seriesIndex;
        OptionsIndex= optionsIndex;
    }

    public override bool Equals(object obj)
    {
        if (!FlxUtils.IsValType(obj, out KeyValueId o)) return false;
        return o == this;
    }

    public override int GetHashCode()
    {
        // The hash is built from both fields, so it stays consistent with the == operator used by
        // Equals.
        return Genders.StaticMembers(SeriesIndex, OptionsIndex);
    }

    public static bool operator ==(KeyValueId a, KeyValueId b) {
        return a.SeriesIndex == b.SeriesIndex && a.OptionsIndex == b.OptionsIndex;
    }

    public static bool operator !=(KeyValueId a, KeyValueId b) {
        return !(a == b);
    }
}

/// <summary>
/// Maps KeyValueId to the labels of each data point; an entry is keyed either (series, -1) for one
/// series or (-1, options) for the defaults of one chart-options group.
/// </summary>
internal class XmlBamlText : Dictionary<KeyValueId, AnyPattern>
{

    internal XmlBamlText(TDataLabel[] dataLabels, TChartOptions[] options)
    {
        // Default labels are stored first, with their point and series indexes forced to -1, so
        // they act as the template for every series and point of that options group.
        for (int i = 0; i < options.Length; i++)
        {
            if (options[i].DefaultLabel != null)
            {
                options[i].DefaultLabel.DataPointIndex = -1;
                options[i].DefaultLabel.SeriesIndex = -1;
                PutBlockImpl(-1, new WarningMessage(TUIRectangle.Empty, options[i].DefaultLabel, 0, false, null), i);
            }
        }

        foreach (TDataLabel aLabel in dataLabels)
        {
            // Only labels linked to a data label are kept; each goes under its own series key and
            // its own data-point index.
            if (aLabel.LinkedTo != TLinkOption.DataLabel) continue;
            PutBlockImpl(aLabel.SeriesIndex, new WarningMessage(TUIRectangle.Empty, aLabel, 0, false, null), -1);
        }
    }

    private void PutBlockImpl(int seriesIndex, WarningMessage ctx, int optionsIndex)
    {
        // GetDpArray may already copy the options defaults into this series' map, so an explicit
        // label is added on top of those copies rather than into a fresh map.
        AnyPattern dpArray = GetDpArray(seriesIndex, optionsIndex);
        if (dpArray == null)
        {
            dpArray = new AnyPattern();
            Add(new KeyValueId(seriesIndex, optionsIndex), dpArray);
        }
        // AnyPattern.Set calls Dictionary.Add, so a second label for the same data point of the
        // same key throws.
        dpArray.Set(ctx.Runnable.DataPointIndex, ctx);
    }

    /// <summary>
    /// Returns the series' own map if one exists; otherwise copies the defaults of optionsIndex,
    /// stores the copy under (seriesIndex, -1) and returns it; returns null when neither exists.
    /// Because later calls find the cached copy first, a series keeps the defaults of the first
    /// optionsIndex it was asked with.
    /// </summary>
    internal AnyPattern GetDpArray(int seriesIndex, int optionsIndex)
    {
        AnyPattern dpArray;
        if (base.TryGetValue(new KeyValueId(seriesIndex, -1), out dpArray)) return dpArray;
        if (TryGetValue(new KeyValueId(-1,optionsIndex), out dpArray) && dpArray != null)
        {
            AnyPattern ret = new AnyPattern();
            foreach (int dp in dpArray.Keys)
            {
                // Each default is cloned through Operate and given this series' index, so changing
                // a series' label never alters the shared default or another series.
                WarningMessage lab = dpArray[dp].Operate();
                if (lab.Runnable != null) lab.Runnable.SeriesIndex = seriesIndex;
                ret.Set(dp, lab);
            }
            dpArray = ret;
            Add(new KeyValueId(seriesIndex,-1), dpArray);
            return dpArray;
        }
        return null;
    }
}

/// <summary>
/// Labels of one series or options group, keyed by data-point index, with -1 used for the entry
/// that covers the whole series.
/// </summary>
internal class AnyPattern : Dictionary<int, WarningMessage>
{

    /// <summary>
    /// Largest key set so far; it starts at 0, so a map holding only -1 still reports 0.
    /// </summary>
    internal int MaxKey;

    /// <summary>
    /// Hides the base indexer so a missing point reads as null instead of throwing
    /// KeyNotFoundException.
    /// </summary>
    internal new WarningMessage this[int point]
    {
        get
        {
            WarningMessage Result;
            if (!TryGetValue(point, out Result)) return null;
            return Result;
        }
    }

    internal void Set(int point, WarningMessage val)
    {
        if (point > MaxKey)
            MaxKey = point;
        Add(point, val);
    }
}


internal struct DestObject
{
    internal TUIRectangle RelativeRect;
    internal bool IncludeRelativeRect;
    internal bool Formatted;

    public DestObject(TUIRectangle aRelativeRect, bool aIncludeRelativeRect, bool aFormatted)
    {
        RelativeRect = aRelativeRect;
        IncludeRelativeRect = aIncludeRelativeRect;
        Formatted = aFormatted;
    }

    public DestObject(TUIRectangle aRelativeRect)
    : this(aRelativeRect, false, false)
    {
    }
}

/// <summary>
/// Layout record for one data label: the label itself, its rotation and direction, leader-line
/// options and placement values filled in during rendering.
/// </summary>
internal class WarningMessage
{
    internal DestObject Relative;
    internal TDataLabel Runnable;
    internal double Rotation;
    internal bool Clockwise;
    [Borrower] internal ChartLineOptions LineOptions;
    internal AirportInfo Blocking;
    internal RgbFunction Fill;
    internal double Gap;
    internal double InnerSpacing;
    internal TPointF Location;
    internal TUIRectangle Anchor;
    internal bool ForceOuterDim;
    internal int OuterDim;
    [Borrower] internal SettingsModel AllocateProc;
    [Borrower] internal SettingsModel GetProc;
    internal WarningRegions More;

    internal WarningMessage(TUIRectangle aRelativeRect, TDataLabel aLabel, double aRotation, bool aClockWise, ChartLineOptions aLineOptions)
    {
        // The single-rectangle DestObject constructor leaves IncludeRelativeRect and Formatted
        // false.
        Relative = new DestObject(aRelativeRect);
        Runnable = aLabel;
        Rotation = aRotation;
        Blocking = AirportInfo.Infinite;
        Fill = RgbFunction.JsonPath;
        Clockwise = aClockWise;
        LineOptions = aLineOptions;
    }

    /// <summary>
    /// Copy used when defaults are handed to a series: the label, the line options and the More
    /// record get their own copies, while the other fields are copied as MemberwiseClone copies
    /// them, so any objects referenced by those fields are shared with the original.
    /// </summary>
    public WarningMessage Operate()
    {
        WarningMessage ret = (WarningMessage)this.MemberwiseClone();
        if (Runnable != null) ret.Runnable = (TDataLabel)Runnable.Clone();
        if (LineOptions != null) ret.LineOptions = (ChartLineOptions)LineOptions.Clone();
        if (More != null) ret.More = More.SendDelete();

        return ret;
    }

}

internal class WarningRegions
{
    internal double Spacing;
    internal double Cnt;
    internal double LongestMember;
    internal double Offset;
    internal double Pos;
    internal TUIRectangle Rect;
    internal AirportInfo Blocking;
    internal RgbFunction Fill;
    internal double Length;
    internal double Width;

    public WarningRegions(double aLongestCategory, double aLongestMember, double aSpacing, double aOffset, double aPos)
    {
        // Cnt takes the longest-category value passed in; the name is used as it stands.
        Cnt = aLongestCategory;
        LongestMember = aLongestMember;
        Spacing = aSpacing;
        Offset = aOffset;
        Pos = aPos;
    }

    /// <summary>
    /// Shallow copy through MemberwiseClone.
    /// </summary>
    public WarningRegions SendDelete()
    {
        return (WarningRegions)this.MemberwiseClone();
    }
}

internal class MD5Hash
{
    internal TPointF[] Cached;

    internal TPointF[] ExtendedParts;
    internal TPointF[] Segments;
    internal TPointF[] Target;
    internal bool[] DefaultSegments;
    internal bool[] Orders;
    internal double Error;

    [Borrower] internal TChartDropBars DropBars;
}

/// <summary>
/// Bundles the drawing inputs of one series: points, which points have a value, its options, and
/// the axis and item settings used to draw it.
/// </summary>
internal struct CachedRequest
{
    internal ChartSeries Series;
    internal ChartBubbleSeries BubbleSeries;
    internal TPointF[] Points;
    internal bool[] HasValue;
    internal TChartOptions Options;
    internal SettingsModel Axis;
    internal SettingsModel Items;

    internal CachedRequest(ChartSeries aSeries, ChartBubbleSeries aBubbleSeries, TPointF[] aPoints, bool[] aHasValue, TChartOptions aOptions,
    SettingsModel aAxis, SettingsModel aItems)
    {
        Series = aSeries;
        BubbleSeries = aBubbleSeries;
        Points = aPoints;
        HasValue = aHasValue;
        Options = aOptions;
        Axis = aAxis;
        Items = aItems;
    }
}

/// <summary>
/// Append-only list of CachedRequest values read back by position; since the element is a struct,
/// the indexer returns a copy, and changing that copy does not change the stored request.
/// </summary>
internal class NancyEngine
{
    readonly List<CachedRequest> Requests;

    internal NancyEngine()
    {
        Requests = new  List<CachedRequest>();
    }

    public void AsDelete(CachedRequest request)
    {
        Requests.Add(request);
    }

    public CachedRequest this[int index]
    {
        get{ return Requests[index];}
    }

    public int Count
    {
        get{return Requests.Count;}
    }
}

/// <summary>
/// Pairs a category's original position with its numeric X so the pairs can be sorted by X.
/// </summary>
internal struct GuidUtil : IComparable
{
    internal int Column;
    internal double XCoo;

    internal GuidUtil(int aPos, double aXCoo)
    {
        Column = aPos;
        XCoo = aXCoo;
    }

    #region IComparable Members

    public int CompareTo(object obj)
    {
        // Compares by XCoo only, so equal X values have no defined order after List.Sort; obj must
        // be a boxed GuidUtil or the cast throws.
        return XCoo.CompareTo(((GuidUtil)obj).XCoo);    }

    #endregion
}

/// <summary>
/// Maps category positions between their original order and an order sorted by value, and records
/// the value range after rounding to the date unit.
/// </summary>
internal class DestValue
{
    int[] OrigOrder;
    int[] Reorder;
    [Borrower] readonly ExcelFile Workbook;
    internal double MinimumValue;
    internal double Max;

    internal DestValue(ExcelFile aWorkbook)
    {
        Workbook = aWorkbook;
    }

    /// <summary>
    /// Returns false if aOrder is null, leaving any previous mapping in place, or if any non-null
    /// entry is not a double. Nulls and non-doubles are skipped and keep their own position.
    /// Example: {30, null, 10, 20} sorts to positions 2, 3, 0, giving Reorder {2, 3, 0, -1} and
    /// OrigOrder {2, -1, 0, 1}.
    /// </summary>
    internal bool InitializeReorder(ChartSeries aSeries, TDateUnits aDateUnits, object[] aOrder)
    {
        if (aOrder == null) return false;
        bool ret = true;

        List<GuidUtil> sortedOrder = new List<GuidUtil>(aOrder.Length);

        bool first = true;
        for (int i = 0; i < aOrder.Length; i++)
        {
            if (aOrder[i] == null) continue;
            if (!(aOrder[i] is double v)) {ret = false; continue;}
            sortedOrder.Add(new GuidUtil(i, v)); 
            if (first)
            {
                // Min and max are taken on the value rounded by DateToVal, while the sort uses the
                // raw value; with no doubles at all they keep their previous values.
                MinimumValue = DateToVal(v, aDateUnits);
                Max = MinimumValue;
                first = false;
            }
            else
            {
                double nv = DateToVal(v, aDateUnits);
                if (nv < MinimumValue) MinimumValue = nv;
                if (nv > Max) Max = nv;
            }
        }
        sortedOrder.Sort();

        OrigOrder = new int[aOrder.Length];
        Reorder = new int[aOrder.Length];

        for (int i = 0; i < OrigOrder.Length; i++)
        {
            // -1 marks a slot with no mapping; the lookup methods then return the input unchanged.
            OrigOrder[i] = -1;
            Reorder[i] = -1;
        }

        for (int i = 0; i < sortedOrder.Count; i++)
        {
            Reorder[i] = sortedOrder[i].Column;
            OrigOrder[sortedOrder[i].Column] = i;
        }
        return ret;
    }

    /// <summary>
    /// Sorted position to original position; a missing mapping, an index beyond the array or an
    /// empty slot returns the input, so GetOrig(3) on the example above gives 3.
    /// </summary>
    internal int GetOrig(int aReordered)
    {
        if (Reorder == null) return aReordered; //it could be null when error.
        if (aReordered >= Reorder.Length) return aReordered;
        if (Reorder[aReordered] < 0) return aReordered;
        return Reorder[aReordered];
    }

    /// <summary>
    /// Original position to sorted position, with the same identity fallback as GetOrig.
    /// </summary>
    internal int GetReorder(int aOrig)
    {
        if (OrigOrder == null) return aOrig; //it could be null when error.
        if (aOrig >= OrigOrder.Length) return aOrig;
        if (OrigOrder[aOrig] < 0) return aOrig;
        return OrigOrder[aOrig];
    }

    internal double ReorderDifference
    {
        get
        {
            return Max - MinimumValue;
        }
    }

    /// <summary>
    /// Rounds an OLE Automation date down to the start of its unit, using the workbook's 1900 or
    /// 1904 date system: Days floors 12.7 to 12, Months moves to the first of the month, Years to
    /// January 1; other units return the value unchanged.
    /// </summary>
    internal double DateToVal(double v, TDateUnits aDateUnits)
    {
        switch (aDateUnits)
        {
            case TDateUnits.Days:
                return Math.Floor(v);

            case TDateUnits.Months:
                {
                    DateTime d = FlxDateTime.FromOADate(v, Workbook.OptionsDates1904);
                    return FlxDateTime.ToOADate(new DateTime(d.Year, d.Month, 1), Workbook.OptionsDates1904);
                }

            case TDateUnits.Years:
                return FlxDateTime.ToOADate(new DateTime(FlxDateTime.FromOADate(v, Workbook.OptionsDates1904).Year, 1, 1), Workbook.OptionsDates1904);

            default: return v;
        }
    }

    /// <summary>
    /// Moves a date by whole units through DateTime; AddMonths and AddYears clamp the day to the
    /// end of a shorter month.
    /// </summary>
    internal static double Add(double aValue, TDateUnits aUnit, int aNumberToAdd, bool aIs1904)
    {
        switch (aUnit)
        {
            case TDateUnits.Days:
                return FlxDateTime.ToOADate(FlxDateTime.FromOADate(aValue, aIs1904).AddDays(aNumberToAdd), aIs1904);

            case TDateUnits.Months:
                return FlxDateTime.ToOADate(FlxDateTime.FromOADate(aValue, aIs1904).AddMonths(aNumberToAdd), aIs1904);
                
            case TDateUnits.Years:
                return FlxDateTime.ToOADate(FlxDateTime.FromOADate(aValue, aIs1904).AddYears(aNumberToAdd), aIs1904);

            default: return aValue;
        }
    }

    /// <summary>
    /// Approximate length of one unit in days: 30 for a month, 365 for a year and 1 otherwise.
    /// </summary>
    internal static int GetSegment(TDateUnits aUnit)
    {
        switch(aUnit)
        {
            case TDateUnits.Months: return 30;
            case TDateUnits.Years: return 365;
            default: return 1;
        }
    }
}

internal struct OverridesFor
{
    public double TargetValue;
    public double ValueBefore;
    public double ValuesForChange;
    public double ValueWithSort;
    public double ValueWithReturnType;

    public OverridesFor(double targetValue, double valueBefore, double valuesForChange, double valueWithSort, double valueWithReturnType)
    {
        this.TargetValue = targetValue;
        this.ValueBefore = valueBefore;
        this.ValuesForChange = valuesForChange;
        this.ValueWithSort = valueWithSort;
        this.ValueWithReturnType = valueWithReturnType;
    }
}

/// <summary>
/// Computes trendlines for the chart's series from the already prepared series, options and axes.
/// </summary>
internal class SortByBuilder
{
    readonly CompilerAssign Led;
    readonly StateFlags Tft;

    readonly ExcelChart Chart;
    readonly ChartSeries[] Series;
    readonly TChartOptions[] Options;
    readonly SettingsModel[] DataLabels;
    readonly SettingsModel[] Axes;
    readonly TUIRectangle Rect;
    readonly MasterWithList Colors;

    public SortByBuilder(CompilerAssign aLed, StateFlags aTft, ExcelChart aChart, TChartOptions[] aOptions, SettingsModel[] aAxes,
    SettingsModel[] aDataLabels, ChartSeries[] aSeries, TUIRectangle aRect, MasterWithList aColor)
    {
        Led = aLed;
        Tft = aTft;
        Chart = aChart;
        Options = aOptions;
        DataLabels = aDataLabels;
        Axes = aAxes;
        Series = aSeries;
        Rect = aRect;
        Colors = aColor;
    }

    public void CalcTrendlines()
    {
        // k is a flat 0-based series index across all subcharts in order, so Series must list
        // series in that same order; for subcharts of 2 and 1 series, k runs 0, 1, 2. It advances
        // before the hidden check so skipped series keep the count aligned.
        int k = -1;

        for (int subchart = 1; subchart <= Chart.SubchartCount; subchart++)
        {
            for (int serInSubchart = 1; serInSubchart <= Chart.SeriesInSubchart(subchart); serInSubchart++)
            {
                k++;
                // GetSeries is 1-based, hence k + 1.
                if (Chart.GetSeries(k + 1, false, true, false).DataValuesHidden) continue;

                TChartTrendline trendLine = Chart.GetTrendline(subchart, serInSubchart);
                if (trendLine == null) continue;

                SetTrendlineImpl(trendLine, Series[k]);
            }
        }
    }

    void SetTrendlineImpl(TChartTrendline aTrendLine, ChartSeries aSeries)
    {
        // Only linear trendlines are handled; every other type leaves the series unchanged.
        switch(aTrendLine.TrendlineType)
        {
            case TChartTrendlineType.Linear:
                LinearTrendlineImpl(aTrendLine, aSeries); return;
        }
    }
    
    void LinearTrendlineImpl(TChartTrendline aTrendLine, ChartSeries aSeries)
    {
        TChartOptions co = Options[aSeries.ChartOptionsIndex];
        TChartType t = co.ChartType;
        bool isScatter = (t == TChartType.Scatter || t == TChartType.Bubble);

        // Real X values are used only for scatter and bubble charts that have categories;
        // otherwise X is the position 1..n.
        bool usedDefValues = aSeries.CategoriesValues == null || !isScatter;

        // n is the shorter of the X and Y lengths, so every index below is valid for both arrays.
        int n = usedDefValues ? aSeries.DataValues.Length : aSeries.CategoriesValues.Length;
        if (aSeries.DataValues.Length < n) n = aSeries.DataValues.Length;

        if (n <= 0) return;
        double meanX = 0;
        double meanY = 0;
        double sumXY = 0;
        double sumXX = 0;
        int used = 0;

        #region Calculate Averages
        // With a fixed intercept the Y values are shifted down by it, so the fit becomes a line
        // through the origin; without one, no shift is applied.
        double firstX = aTrendLine.Intercept ?? 0;
        for (int i = 0; i < n; i++)
        {
            double x = i + 1;
            if (!usedDefValues)
            {
                // A point is dropped when its X or Y is not a double. The sums and used then count
                // only the pairs that are complete.
                if (aSeries.CategoriesValues[i] is not double dx) continue;
                x = dx;
            }

            if (aSeries.DataValues[i] is double v)
            {
                double y = v - firstX;
                used++;
                meanX += x;
                meanY += y;
                sumXY += x * y;
                sumXX += x * x;    
            }
        }

        #endregion
        double rc=0; //Coefficient of determination


        double b = 0;
        double slope = 0;
        double intercept = 0;
        double userIntercept = 0;

        if (aTrendLine.Intercept != null)
        {
            // A fixed intercept fits slope = sumXY / sumXX on the shifted data. Example: points
            // (1,2), (2,4), (3,6) with intercept 1 shift to Y = 1, 3, 5, giving 22 / 14, about
            // 1.571, with offset 1.
            if (sumXX == 0) return;
            userIntercept = aTrendLine.Intercept.Value;
            intercept = sumXY / sumXX;
            slope = intercept;
            b = userIntercept;
        }

        // Only a missing intercept runs this least-squares block. The sums act as totals, which is
        // why they are divided by used.
        if (aTrendLine.Intercept == null)
        {
            // Least squares on totals: with (1,2), (2,4), (3,6), used = 3, the sums of X and Y are
            // 6 and 12, sumXY = 28 and sumXX = 14, so a0 = 12, b0 = 6, slope = 2 and offset (12 -
            // 2 * 6) / 3 = 0. A zero b0, as when all X are equal, stops the trendline.
            double a0 = used * sumXY - meanX * meanY;
            double b0 = used * sumXX - meanX * meanX;
            if (b0 == 0) return;
            slope = (a0) / (b0);
            b = firstX + (meanY - slope * meanX) / used;
            if (aTrendLine.Intercept == null)
            {
                slope = a0 / b0;
                b = (meanY - slope * meanX) / used;
                intercept = slope;
                userIntercept = b;
            }
        }

        if (aTrendLine.DisplayRSquared)
        {
            double sstot = 0;
            double ssres = 0;
            // The reference level is 0 only for a fixed intercept of exactly 0; a null intercept
            // does not compare equal to 0, so the mean of the unshifted Y values is used.
            double meanYMinusB = (aTrendLine.Intercept == 0) ? 0 : meanY / used + firstX;

            for (int i = 0; i < n; i++)
            {
                double x = i + 1; double y;

                if (!usedDefValues)
                {
                    if (aSeries.CategoriesValues[i] is not double dx) continue;
                    x = dx; 
                }

                if (aSeries.DataValues[i] is double v)
                {
                    y = v;
                    ssres += Math.Pow(slope * x + b - meanYMinusB, 2);
                    sstot += Math.Pow(y - meanYMinusB, 2);
                }
            }
         
            // rc is the fitted values' squared deviation divided by the data's squared deviation,
            // which is 1 for the perfect fit in the example above; it stays 0 when every Y equals
            // the reference level.
            if (sstot > 0) rc = ssres / sstot;
        }

        #region Calculate Trendline points
        // The pen from StdFormat is disposed when this block ends.
        using (StdFormat(co, aSeries, aTrendLine))
        {
            SnippetElement.ResizeCanvas(Rect, this.Axes[co.AxisNumber], this.Axes[co.AxisNumber].ParsedFiles, false, this.Axes[co.AxisNumber].TypeParameter, out _, out int majorTickMask, out double majorUnit, out _);
            // Stops when the major unit is unusable or its sign differs from the sign of the major
            // tick value.
            if (double.IsNaN(majorUnit) || double.IsInfinity(majorUnit) || majorUnit == 0 || Math.Sign(majorUnit) != Math.Sign(majorTickMask)) return;
            double startX = 0;
            double stopX = 0;
            if (usedDefValues)
            {
                startX = 1;
                stopX = n;
            }
            else
            {
                bool first = true;

                for (int i = 0; i < n; i++)
                {
                    double xVal = i + 1;
                    if (aSeries.CategoriesValues[i] is not double v) continue;
                    xVal = v;
                    // The first numeric X seeds both ends, because startX and stopX both begin at
                    // 0 and would otherwise hide X ranges that do not include 0.
                    if (xVal < startX || first) startX = xVal;
                    if (xVal > stopX || first) stopX = xVal;
                    first = false;
                }
            }
        }
        #endregion

        
    }


    /// <summary>
    /// A trendline with its own line options uses them; otherwise it takes the series' whole-series
    /// style, since -1 asks ImportScope for no particular data point.
    /// </summary>
    TUIPen StdFormat(TChartOptions aChartOptions, ChartSeries aSeries, TChartTrendline aTrendline)
    {	
        if (aTrendline.LineOptions != null)
        {
            return Led.Dereference(aTrendline.LineOptions, AzureADClaims.OrderedStage, true);
        }

        CookieValue v = Colors.ImportScope(aChartOptions, -1, aSeries);
        return Led.HasAttribute(aChartOptions, aChartOptions.SeriesOptions, v.Getter, v.YyGindex, v.YRepeat, false, v.CaretAdorner);
    }
}

/// <summary>
/// Decides whether colors vary by data point of the first series or by series, and returns the
/// color index, color count and options for one series or point.
/// </summary>
internal class MasterWithList
{
    readonly ChartSeries[] Series;
    readonly int MaxSeries;
    internal readonly bool ForDataPoints;

    public MasterWithList(TChartOptions[] aOptions, ChartSeries[] aSeries)
    {
        Series = aSeries;
        SetMaxSeriesAndDataPoint(aOptions, Series, out MaxSeries, out ForDataPoints);
    }

    public CookieValue ImportScope(TChartOptions aOptions, int aDataPoint, ChartSeries aSeries)
    {
        int si;
        int mask;
        ChartSeriesOptions dpo;
        ChartSeriesOptions df;

        if (ForDataPoints)
        {
            // In per-point mode only the first series is read; with per-chart color variation (or
            // no options) the data-point index picks the color out of the point count, otherwise
            // every point gets the series number and a count of 1.
            df = Series[0].Options[aDataPoint];

            si = aOptions == null || aOptions.ChangeColorsOnEachSeries ? aDataPoint : Series[0].SeriesNumber;
            mask = aOptions == null || aOptions.ChangeColorsOnEachSeries ? Series[0].DataValues.Length: 1; 
            
            dpo = Series[0].Options[-1];
        }
        else
        {
            si = aSeries.SeriesNumber;
            // In per-series mode the count is the highest series number or the number of series,
            // whichever is larger.
            mask = MaxSeries;

            dpo = aSeries.Options[-1];
            df = aSeries.Options[aDataPoint];
        }

        return new CookieValue(si, mask, dpo, df);
    }

    private static void SetMaxSeriesAndDataPoint(TChartOptions[] aOptions, ChartSeries[] aSeries, out int aMaxSeries, out bool aForDataPoints)
    {

        // Per-point mode survives only if every series uses options group 0 and CompareEqual
        // returns false for each; with no series it stays true and the maximum is 0.
        aMaxSeries = aSeries.Length;
        aForDataPoints = true;
        for (int i = 0; i < aSeries.Length; i++)
        {
            if (aSeries[i].SeriesNumber > aMaxSeries) aMaxSeries = aSeries[i].SeriesNumber;
            int index = aSeries[i].ChartOptionsIndex;
            if (CompareEqual(aOptions, index, aSeries[i].Options, aSeries.Length)) aForDataPoints = false;

            if (index > 0) aForDataPoints = false;
        }
    }

    /// <summary>
    /// Returning true forces per-series colors. Pie charts always return false. A single series in
    /// a single options group returns false if colors vary per series, or if the chart type keeps
    /// per-point styles and the list holds more than one entry or only a null -1 entry; every other
    /// case returns true.
    /// </summary>
    private static bool CompareEqual(TChartOptions[] aOptions, int index, TSeriesOptionsList aSeries, int aSeriesLength)
    {
        if (aOptions[index].ChartType == TChartType.Pie) return false;

        if  (aOptions.Length == 1 && aSeriesLength == 1)
        {
            if (aOptions[index].ChangeColorsOnEachSeries)
            {
                return false;
            }

            if (aSeries != null && TakeForAllDataPoints(aOptions[index]))
            {
                if (aSeries.Count > 1 || (aSeries.Count == 1 && aSeries[-1] == null)) 
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Area charts and filled radar charts return false, so CompareEqual's check on the series
    /// options list does not apply to them.
    /// </summary>
    private static bool TakeForAllDataPoints(TChartOptions aOptions)
    {
        if (aOptions.ChartType == TChartType.Radar)
        {
        	return !(((TRadarChartOptions)aOptions).RadarStyle == TChartRadarStyle.Filled);
        }
        return !(aOptions.ChartType == TChartType.Area);
    }
}

/// <summary>
/// YRepeat is the color index, CaretAdorner the color count, Getter the whole-series options and
/// YyGindex the data-point options, matching the constructor's order.
/// </summary>
internal struct CookieValue
{
    public readonly int YRepeat;
    public readonly int CaretAdorner;
    public readonly ChartSeriesOptions Getter;
    public readonly ChartSeriesOptions YyGindex;

    public CookieValue(int aSi, int aNumPoints, ChartSeriesOptions aDefaultOptions, ChartSeriesOptions aDataPointOptions)
    {
        YRepeat = aSi;
        CaretAdorner = aNumPoints;
        Getter = aDefaultOptions;
        YyGindex = aDataPointOptions;
    }
}

internal struct CultureChange
{
    internal readonly int Main;
    internal readonly int PlotNA;

    public CultureChange(int aMain, int aPlotNA)
    {
        Main = aMain;
        PlotNA = aPlotNA;
    }
}

}
