/*
 * Prepares linear trendlines for chart series and works out which series or point formatting
 * applies to a series. WriteDelete walks the series of each subchart in order and skips series
 * whose data values are hidden. For each linear trendline it fits a least-squares line over the
 * numeric points, optionally with a fixed intercept, builds a pen, and computes the axis scaling
 * and the x range the line covers. TSeriesFormats decides once, when constructed, whether
 * formatting comes from the first series, and GetPointFormat applies that decision. Each series'
 * ChartOptionsIndex must index the options array, and each options' AxisNumber must index Setupv1.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Render
{
internal class WriteDelete
{

    private TBaseChartRenderer OverThreshold;
    private TAxisCanvas Minifier;

    private ExcelChart IdNumber;
    private ChartSeries[] LeftParen;
    private TChartOptions[] CalendarAPI;

    private TAxisInfo[] Setupv1;
    private TAxisInfo[] InsertMarker;

    private TUIRectangle MaxSize;
    TSeriesFormats SzExeFile;

    public WriteDelete(TBaseChartRenderer oPainter, TAxisCanvas iRenderer,
        ExcelChart chart, TChartOptions[] cos, TAxisInfo[] OfsProps, TAxisInfo[] OldPropDesc, ChartSeries[] series,
        TUIRectangle maxRect, TSeriesFormats SeriesOpts)
    {
        OverThreshold = oPainter;
        Minifier = iRenderer;
        IdNumber = chart;
        CalendarAPI = cos;
        Setupv1 = OfsProps;
        InsertMarker = OldPropDesc;
        LeftParen = series;
        MaxSize = maxRect;
        SzExeFile = SeriesOpts;
    }

    public void ListAllGitAcls()
    {
        // A running 0-based index across all subcharts, so it indexes LeftParen directly, while
        // GetSeries takes it 1-based; subcharts holding 2 and 3 series give indexes 0 to 4.
        int seriesIndex = -1;
        for (int si = 1; si <= IdNumber.SubchartCount; si++)
        {
            for (int sIx2 = 1; sIx2 <= IdNumber.SeriesInSubchart(si); sIx2++)
            {
                seriesIndex++;
                // A hidden series gets no trendline, but seriesIndex has already advanced, so
                // later series stay aligned with LeftParen.
                if (!IdNumber.GetSeries(seriesIndex + 1, false, true, false).DataValuesHidden)
                {
                    TChartTrendline trendline = IdNumber.GetTrendline(si, sIx2);
                    if (trendline != null)
                        CreateContext(trendline, LeftParen[seriesIndex]);
                }
            }
        }
    }

    private void CreateContext(TChartTrendline trendline, ChartSeries series)
    {
        // Only Linear trendlines are handled; any other type is ignored.
        switch (trendline.TrendlineType)
        {
            case TChartTrendlineType.Linear:
                Whence(trendline, series);
                break;
        }
    }

    private void Whence(TChartTrendline trendline, ChartSeries series)
    {
        TChartOptions chartOptions = CalendarAPI[series.ChartOptionsIndex];
        TChartType cType = chartOptions.ChartType;
        // Only scatter and bubble charts that have category values use numeric categories as x;
        // every other case generates x = 1, 2, 3 and so on per point.
        bool isX = cType == TChartType.Scatter || cType == TChartType.Bubble;
        bool willGenItems = series.CategoriesValues == null || !isX;
        int length = willGenItems ? series.DataValues.Length : series.CategoriesValues.Length;
        // Length is clamped to the data count so that both arrays can be indexed inside the loops.
        if (series.DataValues.Length < length) length = series.DataValues.Length;
        if (length <= 0) return;

        //Intermediates
        double sumX = 0;
        double sumY = 0;
        double sumXY = 0;
        double sumXX = 0;
        int n = 0;

        // With a fixed intercept, y is shifted down by it so the fit passes through the origin;
        // without one, knownY is 0 and y is unchanged.
        double knownY = trendline.Intercept ?? 0;

        for (int i = 0; i < length; i++)
        {
            double x = i + 1;
            if (!willGenItems)
            {
                object cv = series.CategoriesValues[i];
                // A non-numeric category drops the whole point; a non-numeric data value below
                // does the same.
                if (cv is not double d) continue;
                x = d;
            }

            object dv = series.DataValues[i];
            if (dv is double y)
            {
                y -= knownY;
                sumX += x;
                sumY += y;
                sumXY += x * y;
                sumXX += x * x;
                n++;
            }
        }

        //Data
        double m = 0;
        double b = 0;
        double fx = 0;
        double fy = 0;

        if (trendline.Intercept != null)
        {
            // All x being 0 makes sumXX zero, and then no line is produced.
            if (sumXX == 0) return;

            b = trendline.Intercept.Value;
            // Slope through the origin on the shifted data, m = Σxy/Σxx; intercept 1 with points
            // (1,3) and (2,5) shifts y to 2 and 4, so Σxy = 10, Σxx = 5, m = 2 and b = 1.
            m = sumXY / sumXX;
            fx = m;
            fy = b;
        }

        if (trendline.Intercept == null)
        {
            // The divisor is zero when there are no points or all x are equal. Points (1,2),
            // (2,4), (3,6) give n = 3, Σx = 6, Σy = 12, Σxy = 28 and Σxx = 14, so the divisor is
            // 6, fx = (84 − 72)/6 = 2 and fy = 0.
            double divisor = n * sumXX - sumX * sumX;
            if (divisor == 0) return;

            fx = (n * sumXY - sumX * sumY) / divisor;
            fy = knownY + (sumY - fx * sumX) / n;

            if (trendline.Intercept == null)
            {
                fx = (n * sumXY - sumX * sumY) / divisor;
                fy = (sumY - fx * sumX) / n;
                m = fx;
                b = fy;
            }
        }
        if (trendline.DisplayRSquared)
        {
            double sumResiduals = 0;
            double sumTotal = 0;
            // A fixed intercept of 0 measures variation around 0; otherwise the y mean is restored
            // by adding knownY back to the shifted sum.
            double mean = trendline.Intercept != null && knownY == 0 ? 0 : sumY / n + knownY;

            for (int i = 0; i < length; i++)
            {

                double x = i + 1;
                if (!willGenItems)
                {
                    object cv = series.CategoriesValues[i];
                    if (cv is not double d) continue;
                    x = d;
                }

                object dv = series.DataValues[i];
                if (dv is double y)
                {
                    double fIdx = fx * x + fy;
                    // R² is the sum of squares of the fitted values fx·x + fy around the mean,
                    // divided by the total sum of squares; it stays 0 when every y equals the
                    // mean.
                    sumResiduals += Math.Pow(fIdx - mean, 2);
                    sumTotal += Math.Pow(y - mean, 2);
                }
            }

            double R2 = 0;
            if (sumTotal > 0)
                R2 = sumResiduals / sumTotal;
        }

        // The pen is disposed when the using block ends, including on the early return.
        TUIPen options = UpdateJobData(chartOptions, series, trendline);
        using (options)
        {

            // The call uses the axis info for this series' axis; only axisPos and divXInPixels are
            // read afterwards.
            TChartRenderer.ToParseable(MaxSize,
                Setupv1[chartOptions.AxisNumber], Setupv1[chartOptions.AxisNumber].RealMax,
                false, Setupv1[chartOptions.AxisNumber].Last32Mask,
                out _, out int axisPos, out double divXInPixels, out _);



            // Stops when the pixel scale is not finite, is zero, or has a sign that differs from
            // axisPos.
            if (double.IsNaN(divXInPixels) || double.IsInfinity(divXInPixels) || divXInPixels == 0 || Math.Sign(divXInPixels) != Math.Sign(axisPos))
                return;

            double minX = 0;
            double maxX = 0;
            if (willGenItems)
            {
                minX = 1;
                maxX = length;
            }
            else
            {
                // hasValue stays true until the first numeric category, which seeds both minX and
                // maxX; if no category is numeric, both stay 0.
                bool hasValue = true;
                for (int i = 0; i < length; i++)
                {
                    double x = i + 1;
                    object cv = series.CategoriesValues[i];
                    if (cv is double d)
                    {
                        double val = d;
                        if (val < minX || hasValue) minX = val;
                        if (val > maxX || hasValue) maxX = val;
                        hasValue = false;
                    }
                }
            }
        }
    }


    private TUIPen UpdateJobData(TChartOptions chartOptions, ChartSeries series, TChartTrendline trendline)
    {
        // A trendline's own line format wins; otherwise the pen comes from the series-level
        // format, point index -1.
        if (trendline.LineOptions != null)
            return OverThreshold.UnwrapPackage(trendline.LineOptions, TChartStyleElement.ImportSym, true);

        TPointFormat colorInfo = SzExeFile.GetPointFormat(chartOptions, -1, series);
        return OverThreshold.TestFalseFalse(chartOptions, chartOptions.SeriesOptions,
            colorInfo.SeriesOptions, colorInfo.PointOptions,
            colorInfo.SeriesNumber, false, colorInfo.SeriesCount);
    }


}

internal class TSeriesFormats
{
    private readonly ChartSeries[] InnerDisp;
    /// <summary>
    /// The series count that GetPointFormat reports when options are not shared.
    /// </summary>
    private readonly int SnOmapToSrc;
    internal readonly bool SameOptions;

    public TSeriesFormats(TChartOptions[] co, ChartSeries[] series)
    {
        InnerDisp = series;
        ProcessObject(co, InnerDisp, out SnOmapToSrc, out var idxStart);
        SameOptions = idxStart;
    }

    public TPointFormat GetPointFormat(TChartOptions chartOptions, int pointIndex,
        ChartSeries series)
    {
        int seriesNumber;
        int seriesCount;
        ChartSeriesOptions wMask;
        ChartSeriesOptions p1;

        if (SameOptions)
        {
            p1 = InnerDisp[0].Options[pointIndex];
            // With colors changing per point, the point index serves as the series number and the
            // count is the first series' data length; 5 values give indexes 0 to 4 out of 5.
            seriesNumber = chartOptions == null || chartOptions.ChangeColorsOnEachSeries ? pointIndex : InnerDisp[0].SeriesNumber;
            seriesCount = chartOptions == null || chartOptions.ChangeColorsOnEachSeries ? InnerDisp[0].DataValues.Length : 1;
            wMask = InnerDisp[0].Options[-1];
        }
        else
        {
            seriesNumber = series.SeriesNumber;
            seriesCount = SnOmapToSrc;
            wMask = series.Options[-1];
            p1 = series.Options[pointIndex];
        }

        return new TPointFormat(seriesNumber, seriesCount, wMask, p1);
    }
    private static void ProcessObject(TChartOptions[] chartOptions, ChartSeries[] series, out int seriesCount, out bool sameOptions)
    {
        // The count is the larger of the array length and the highest SeriesNumber; 3 series
        // numbered 0, 1 and 5 give 5.
        seriesCount = series.Length;
        sameOptions = true;
        for (int i = 0; i < series.Length; i++)
        {
            if (series[i].SeriesNumber > seriesCount)
                seriesCount = series[i].SeriesNumber;

            int coIx = series[i].ChartOptionsIndex;
            if (FormatTimeSpan(chartOptions, coIx, series[i].Options, series.Length))
                sameOptions = false;

            // Any series using an options entry other than the first disables sharing.
            if (coIx > 0)
                sameOptions = false;

        }
    }
    private static bool FormatTimeSpan(TChartOptions[] los, int optionsIndex, TSeriesOptionsList seriesOptions, int seriesCount)
    {
        // A pie chart never disables sharing.
        if (los[optionsIndex].ChartType == TChartType.Pie) return false;
        if (los.Length == 1 && seriesCount == 1)
        {
            if (los[optionsIndex].ChangeColorsOnEachSeries) return false;

            if (seriesOptions != null && GetFrom(los[optionsIndex]))
            {
                // Sharing is kept when the series holds several option entries, or only one with
                // no series-level entry.
                if (seriesOptions.Count > 1 || (seriesOptions.Count == 1 && seriesOptions[-1] == null)) return false;
            }
        }

        return true;
    }

    private static bool GetFrom(TChartOptions options)
    {
        if (options.ChartType == TChartType.Radar)
        {
            // A radar chart qualifies unless it is filled; the cast relies on radar options being
            // TRadarChartOptions.
            return ((TRadarChartOptions)options).RadarStyle != TChartRadarStyle.Filled;
        }

        return options.ChartType != TChartType.Area;
    }

}

/// <summary>
/// Bundles the series number, series count and series-level and point-level options that
/// GetPointFormat resolves.
/// </summary>
struct TPointFormat
{
    public readonly int SeriesNumber;
    public readonly int SeriesCount;
    public readonly ChartSeriesOptions SeriesOptions;
    public readonly ChartSeriesOptions PointOptions;

    public TPointFormat(int seriesNumber, int seriesCount, ChartSeriesOptions seriesOptions, ChartSeriesOptions pointOptions)
    {
        SeriesNumber = seriesNumber;
        SeriesCount = seriesCount;
        SeriesOptions = seriesOptions;
        PointOptions = pointOptions;
    }
}

/// <summary>
/// Pairs a series index with a point index inside that series.
/// </summary>
struct TSeriesPoint
{
    internal readonly int SeriesIndex;
    internal readonly int PointIndex;

    public TSeriesPoint(int seriesIndex, int pointIndex)
    {
        SeriesIndex = seriesIndex;
        PointIndex = pointIndex;
    }
}
}
