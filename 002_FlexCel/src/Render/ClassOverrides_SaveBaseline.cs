/*
 * Works out the value ranges of a chart's axes and then draws its series, labels and tick marks.
 * SaveAs fills two y axes in two passes over the series, counting points and then summing stacked
 * values, and GetQueryAsync turns 100%-stacked values into percentages. SaveAs then pads and
 * repairs each axis range. TestOneMinKey builds two x axes and reads the yAxes array, so it needs
 * y axes like those SaveAs produces. GetPercentile hands each chart group to ValidState for
 * drawing, then draws the collected data labels; the grid is drawn once, before the first line,
 * radar, scatter or bubble series, through a shared gridDrawn flag.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
  internal partial class ClassOverrides : LoggedEndpoint
  {
    /// <summary>
    /// Builds the band a set of ticks covers along one axis line at axisPos. num1 and num2 are
    /// offsets from that line: Inside reaches back, Outside reaches forward, Cross reaches both
    /// ways, and any other type gives an empty band. For example, Inside with length 3 gives num1 =
    /// -3 and num2 = 0.
    /// </summary>
    private static TUIRectangle ItemEqual2(TTickType tickType, TUIRectangle plotRect, bool horizontal, double axisPos, double tickLength, bool forward)
    {
      double num1 = 0;
      double num2 = 0;
      switch (tickType)
      {
        case TTickType.Inside:
          num1 = -tickLength;
          break;
        case TTickType.Outside:
          num2 = tickLength;
          break;
        case TTickType.Cross:
          num1 = -tickLength;
          num2 = tickLength;
          break;
      }

      // Reversing mirrors the band across the axis line: Inside (-3, 0) becomes (0, 3), and
      // Outside (0, 3) becomes (-3, 0).
      if (!forward)
      {
        double swap = num2;
        num2 = -num1;
        num1 = -swap;
      }

      // A horizontal axis line spans the plot width with the band above and below it. A vertical
      // one spans the plot height, and the offsets are subtracted there, so x runs opposite to y.
      if (horizontal)
      {
        return TUIRectangle.FromLTRB(plotRect.Left, axisPos + num1, plotRect.Right, axisPos + num2);
      }

      return TUIRectangle.FromLTRB(axisPos - num1, plotRect.Top, axisPos - num2, plotRect.Bottom);
    }

    /// <summary>
    /// Draws the major and minor tick marks of one axis. The ticks share one pen and one list that
    /// is passed to both PopIndent calls.
    /// </summary>
    private void RemoveHandlers(DynamicLoader canvas, TUIRectangle plotRect, NLogger axis, NLogger otherAxis, double axisPos, double tickSize, bool forward, double offset, bool alternate)
    {
      // An axis without Authority has no tick settings, so nothing is drawn.
      if (axis.Authority == null) return;
      List<double> otherPlotArea = new List<double>();
      if (axis.Authority.MajorTickType != TTickType.None || axis.Authority.MinorTickType != TTickType.None)
      {
        // Major ticks are a third of tickSize long and minor ticks a fifth: with tickSize 15, that
        // is 5 and 3.
        TUIRectangle tickRect = ItemEqual2(axis.Authority.MajorTickType, plotRect, axis.Hashcode, axisPos, tickSize / 3, forward);
        TUIRectangle tickRectMinor = ItemEqual2(axis.Authority.MinorTickType, plotRect, axis.Hashcode, axisPos, tickSize / 5, forward);

        // ReplyError may return null, and the null pen is then passed on to PopIndent unchanged;
        // using accepts a null resource.
        using (TUIPen pen = ReplyError(axis.IndexMap))
        {
          if (pen != null)
          {
            pen.HeadArrow = TLineArrow.None; //In Excel ticks never are arrows.
            pen.TailArrow = TLineArrow.None;
          }

          // Ticks of each kind are skipped when SplitAfter reports gridlines of that kind on the
          // axis.
          if (axis.Authority.MajorTickType != TTickType.None && !SplitAfter(axis, true))
            PopIndent(canvas, pen, plotRect, tickRect, axis, otherAxis, axis.MockScheduler, offset, otherPlotArea, alternate, axis.JsonData, true, false, OutputNode.GetDirectory);

          if (axis.Authority.MinorTickType != TTickType.None && !SplitAfter(axis, false))
            PopIndent(canvas, pen, plotRect, tickRectMinor, axis, otherAxis, axis.DebugDirectory, offset, otherPlotArea, alternate, axis.PrepareRecord, true, true, OutputNode.GetDirectory);
        }
      }
    }

    /// <summary>
    /// True only for axes marked PaymentDao (SaveAs sets it for radar groups, and ReadStream for x
    /// axes whose first group is radar) that also have gridlines of the asked kind in IndexMap.
    /// </summary>
    private static bool SplitAfter(NLogger axis, bool major)
    {
      if (!axis.PaymentDao) return false;

      if (major)
        return axis.IndexMap != null && axis.IndexMap.MajorGridLines != null;

      return axis.IndexMap != null && axis.IndexMap.MinorGridLines != null;
    }

    /// <summary>
    /// Draws all chart series and then their data labels. Each y axis gets a Reversible point list,
    /// and all labels are collected into one TwitterConfig.
    /// </summary>
    private void GetPercentile(DynamicLoader canvas, BigDecimalOps chartInfo, ExcelChart chart, TChartOptions[] chartOptions, TUIRectangle plotRect, ChartSeries[] series,
      ChartBubbleSeries[] bubbleSeries, int[] pointCounts, NLogger[] yAxes, NLogger[] xAxes, int[] seriesCounts, SparkleChange seriesStyles, TUIRectangle innerRect,
      TChartPlotArea plotArea, ref bool gridDrawn, TUIRectangle[][] barRects)
    {
      // The point lists are indexed by y axis, and xAxes[i] is read with the same index, so xAxes
      // must be at least as long as yAxes.
      Reversible[] auxLog = new Reversible[yAxes.Length];
      TwitterConfig options = new TwitterConfig();

      for (int i = 0; i < auxLog.Length; i++)
        auxLog[i] = new Reversible();

      ValidState(canvas, chartInfo, chart, chartOptions, plotRect, series, bubbleSeries, pointCounts, yAxes, xAxes, seriesCounts, seriesStyles, auxLog, options, innerRect, plotArea, ref gridDrawn, barRects);

      // GDCTest2 runs for every axis before any DeleteSeat call. Both steps read the point lists
      // that ValidState filled for line series.
      for (int i = 0; i < yAxes.Length; i++)
        GDCTest2(canvas, auxLog[i], xAxes[i], yAxes[i]);

      for (int i = 0; i < yAxes.Length; i++)
        DeleteSeat(canvas, auxLog[i], xAxes[i], yAxes[i]);

      // The longest label text among all collected labels is found first, so every EmptyUrl call
      // lays out its labels against the same width.
      double maxTextLength = 0;
      for (int i = 0; i < options.CommandLine; i++)
      {
        TChartOptions atx = chartOptions[options[i].Intrinsic.ChartOptionsIndex];
        double textLength = LoadReferences(options[i].Geometries, atx);
        if (textLength > maxTextLength) maxTextLength = textLength;
      }

      for (int i = 0; i < options.CommandLine; i++)
      {
        // The smoothing flag comes from the label's series options, with the group's default
        // options (index -1) as the fallback.
        bool smoothedSeries = GetHashFor(options[i].LerpAlphas.SeriesOptions, options[i].Intrinsic.Options[-1], null);

        EmptyUrl(canvas, plotRect, innerRect, chartOptions, options[i].Intrinsic, options[i].LerpAlphas, options[i].StdErr, options[i].JobKey, options[i].ShopVerb, null, smoothedSeries, options[i].Geometries, maxTextLength);
      }
    }

    /// <summary>
    /// Draws the series one chart group at a time. Series are grouped by ChartOptionsIndex, and the
    /// order of series is kept within each group.
    /// </summary>
    private void ValidState(DynamicLoader canvas, BigDecimalOps chartInfo, ExcelChart chart, TChartOptions[] chartOptions, TUIRectangle plotRect, ChartSeries[] series, ChartBubbleSeries[] bubbleSeries, int[] pointCounts, 
        NLogger[] yAxes, NLogger[] xAxes, int[] seriesCounts, SparkleChange seriesStyles, Reversible[] pointLists, TwitterConfig labels, TUIRectangle innerRect, TChartPlotArea plotArea, ref bool gridDrawn, TUIRectangle[][] barRects)
    {
      // Counts, per group, the series drawn so far. This gives bar and pie drawing each series'
      // position among seriesCounts[options] siblings.
      int[] currentSeries = new int[seriesCounts.Length];
      // Shared across all groups and handed by ref to every area and line call, so a key set by
      // one series is seen by the next.
      object[] lastPoolKey = null;
      for (int i = 0; i < seriesCounts.Length; i++)
      {
        // Stacking accumulators and the expanded points are reset for each group, so stacks never
        // carry over from one group to another. They are allocated lazily, sized to the group's
        // category count.
        double[] otherPlotArea = null;
        double[] otherPlotArea2 = null;
        TPointF[] pointsExpanded = null;
        double totalHeight = 0;
        for (int serCount = 0; serCount < series.Length; serCount++)
        {
          int options = series[serCount].ChartOptionsIndex;
          int axisIndex = chartOptions[options].AxisNumber;
          if (options != i) continue;
          // Category-side arrays (x axis, point count, bar rectangles) use the group's own axis
          // only when that x axis has FieldMarshal set; otherwise they fall back to axis 0.
          int axisCount = xAxes[axisIndex].FieldMarshal ? axisIndex : 0;
          switch (chartOptions[options].ChartType)
          {
            case TChartType.Area:
              // A continue here skips the currentSeries increment at the end of the loop, so
              // skipped series don't count as drawn.
              if (yAxes[axisIndex].MockScheduler <= 0)
                continue;

              // Stacked areas add each series onto the running totals in otherPlotArea, which is
              // shared by every series of this group.
              if (chartOptions[options].IsStacked() && otherPlotArea == null)
                otherPlotArea = new double[pointCounts[axisCount]];

              ClearInternal(chart, 
                series[serCount], canvas, plotRect, chartOptions[options], ((TAreaLineChartOptions)chartOptions[options]).DropBars, xAxes[axisCount], 
                yAxes[axisIndex], true, pointCounts[axisCount], otherPlotArea, ref pointsExpanded, 
                seriesStyles.SetIndexSize(serCount, options), null, serCount == 0, serCount == series.Length - 1, labels, ref lastPoolKey);

              break;

            case TChartType.Bar:
              if (yAxes[axisIndex].MockScheduler <= 0)
                continue;

              // Stacked bars keep two running total arrays, both shared by all bars of the group.
              if (chartOptions[options].IsStacked())
              {
                if (otherPlotArea == null)
                  otherPlotArea = new double[pointCounts[axisCount]];
                if (otherPlotArea2 == null)
                  otherPlotArea2 = new double[pointCounts[axisCount]];
              }

              JoinInto(chart, series[serCount], currentSeries[options],seriesCounts[options], canvas, canvas.Facility, plotRect,
                (TBarChartOptions)chartOptions[options], xAxes[axisCount], yAxes[axisIndex], pointCounts[axisCount], otherPlotArea,
                otherPlotArea2, seriesStyles.SetIndexSize(serCount, options), barRects[axisCount], axisCount);
              break;

            case TChartType.Line:
              if (yAxes[axisIndex].MockScheduler <= 0)
                continue;

              if (chartOptions[options].IsStacked() && otherPlotArea == null)
                otherPlotArea = new double[pointCounts[axisCount]];

              // Unlike pointsExpanded, a fresh array is used for each line series, so one line's
              // points are never reused by the next.
              TPointF[] pointsNoNaN = null;

              // The grid is drawn just before the first line, radar, scatter or bubble series, so
              // it sits under them. Areas, bars and pies drawn before that point end up beneath
              // the grid.
              if (!gridDrawn)
                TotalCycle(canvas, chartInfo, plotRect, yAxes, xAxes, innerRect, plotArea, out gridDrawn);

              // Line points also go into the axis's point list, which GDCTest2 and DeleteSeat
              // later read; areas pass null there.
              ClearInternal(chart, series[serCount], canvas, plotRect, chartOptions[options], ((TAreaLineChartOptions)chartOptions[options]).DropBars, xAxes[axisCount],
                yAxes[axisIndex], false, pointCounts[axisCount], otherPlotArea, ref pointsNoNaN, 
                seriesStyles.SetIndexSize(serCount, options), pointLists[axisIndex], serCount == 0, serCount == series.Length - 1, labels, ref lastPoolKey);

              break;

            case TChartType.Pie:
              // Each pie series is drawn between DoBulkInsert and CreateRouteUrl. totalHeight is
              // passed by ref and carries over between the pies of one group.
              canvas.DoBulkInsert();
              DoEmit(series[serCount], currentSeries[options], seriesCounts[options], chart, canvas, chartInfo, plotRect, (TPieChartOptions)chartOptions[options], ref totalHeight, seriesStyles.SetIndexSize(serCount, options));
              canvas.CreateRouteUrl();

              // After a pie, the canvas clip is reset to the plot rectangle limited by Obsolete.
              canvas.Syncpoint.SearchMulti(CreateBinding(plotRect));
              break;

            case TChartType.Radar:
              // Radar, scatter and bubble need both axes to have a positive MockScheduler.
              if (yAxes[axisIndex].MockScheduler <= 0 || xAxes[axisCount].MockScheduler <= 0)
                continue;

              if (!gridDrawn)
                TotalCycle(canvas, chartInfo, plotRect, yAxes, xAxes, innerRect, plotArea, out gridDrawn);

              // Only the Filled radar style is drawn with a fill.
              TRadarChartOptions options2 = (TRadarChartOptions)chartOptions[options];
              ColumnBlob(chart, series[serCount], canvas, plotRect, options2, options2.RadarStyle, xAxes[axisCount],
                yAxes[axisIndex], options2.RadarStyle == TChartRadarStyle.Filled, pointCounts[axisCount], ref pointsExpanded,
                seriesStyles.SetIndexSize(serCount, options), labels);
              break;

            case TChartType.Scatter:
            case TChartType.Bubble:
              if (yAxes[axisIndex].MockScheduler <= 0 || xAxes[axisCount].MockScheduler <= 0)
                continue;

              if (!gridDrawn)
                TotalCycle(canvas, chartInfo, plotRect, yAxes, xAxes, innerRect, plotArea,out gridDrawn);
              
              // bubbleSeries is indexed in step with series, so it must be at least as long as
              // series, even for scatter charts.
              IsKnownType(chart, series[serCount], bubbleSeries[serCount], canvas, plotRect, (TScatterChartOptions)chartOptions[options], xAxes[axisCount], yAxes[axisIndex], seriesStyles.SetIndexSize(serCount, options), labels);
              break;
          }
          currentSeries[options]++;
        }
      }
    }

    /// <summary>
    /// Limits a rectangle to the area in Obsolete.
    /// </summary>
    private TUIRectangle CreateBinding(TUIRectangle rect)
    {
      return Obsolete.Intersect(rect);
    }

    /// <summary>
    /// Draws the chart grid clipped to the inner plot rectangle.
    /// </summary>
    private void TotalCycle(DynamicLoader canvas, BigDecimalOps chartInfo, TUIRectangle plotRect, NLogger[] yAxes, NLogger[] xAxes, TUIRectangle innerRect, TChartPlotArea plotArea, out bool gridDrawn)
    {
      // The flag is set before drawing, so later series in ValidState never ask for the grid
      // again.
      gridDrawn = true;

      // The current clip is saved and restored in finally, so series drawn after the grid are not
      // left clipped to innerRect, even when drawing throws.
      TUIRectangle prev = GlobalAlias.IsEditable;
      GlobalAlias.SearchMulti(CreateBinding(innerRect));
      try
      {
        IgnoreProperty(canvas, innerRect, plotRect, chartInfo, xAxes, yAxes, plotArea, false, true);
      }
      finally
      {
        GlobalAlias.SearchMulti(prev);
      }
    }

    /// <summary>
    /// Bars get special handling in stacking and range code, where negative values build their own
    /// downward stack.
    /// </summary>
    private static bool DoTiming(TChartType chartType)
    {
      return chartType == TChartType.Bar;
    }

    /// <summary>
    /// Converts Data values of series to percentages.
    /// </summary>
    private static void GetQueryAsync(ChartSeries[] series, TChartOptions[] chartOptions, int[] pointCounts, NLogger[] yAxes, bool[] noMax, bool[] noMin,
      double[][] negativeSums, double[][] positiveSums, bool dates1904, ref object[][] originalValues)
    {
      // Converts each 100%-stacked value into its share of the total size of all values at that
      // point, and widens the y axis range with the results. sumDataValues holds, per group and
      // point, a running total of percentages for non-bar charts.
      double[][] sumDataValues = new double[chartOptions.Length][];

      for (int i = 1; i <= series.Length; i++)
      {
        int serCount = series[i - 1].ChartOptionsIndex;
        TChartOptions options = chartOptions[serCount];
        if (MakeText(options.ChartType))
          continue;

        IStackedOptions io = options as IStackedOptions;
        int axisCount = options.AxisNumber;
        // Only Stacked100 groups are converted; all others keep their raw values.
        if (io != null && io.StackedMode == TStackedMode.Stacked100)
        {
          if (!DoTiming(options.ChartType) && sumDataValues[serCount] == null)
            sumDataValues[serCount] = new double[pointCounts[axisCount]];

          for (int point = 0; point < pointCounts[axisCount]; point++)
          {
            // Stops at the end of a series shorter than the axis point count, and does nothing for
            // a series without data.
            if (series[i - 1].DataValues == null || point >= series[i - 1].DataValues.Length) break;

            // The two sums come from SaveAs's cluster sums: positiveSums holds the positive values
            // of the point and negativeSums the zero or negative ones. For 30, 50 and -20,
            // toCurGroup = 80, toPreviousGroup = -20 and groupDif = 100.
            double toPreviousGroup = negativeSums[serCount] == null ? 0 : negativeSums[serCount][point];
            double toCurGroup = positiveSums[serCount] == null ? 0 : positiveSums[serCount][point];
            double groupDif = toCurGroup - toPreviousGroup;

            double currentVal;
            // Values that Matcher.CreateJToken cannot read as numbers count as 0.
            if (!Matcher.CreateJToken(series[i - 1].DataValues[point], out currentVal, dates1904))
              currentVal = 0;
          
            // When every value at a point is 0, groupDif is 0 and the values stay as they are, so
            // nothing is divided by zero.
            if (groupDif > 0)
            {
              double percentage = 100 * currentVal / groupDif;
              // The original values of all series are copied once, before the first one is
              // overwritten, and that copy is then kept for the rest of the call.
              if (originalValues == null)
                originalValues = EmitToField(series);

              series[i - 1].DataValues[point] = percentage;

              double maxVal, minVal;
              // A 100% bar stack spans from its negative share to its positive share: with the
              // sums above, that is -20 to 80.
              if (DoTiming(options.ChartType))
              {
                maxVal = 100 * toCurGroup / groupDif;
                minVal = 100 * toPreviousGroup / groupDif;
              }
              else
              {
                // Other chart types stack upward: shares of 30% and then 50% give running tops of
                // 30 and 80, each used as both max and min.
                sumDataValues[serCount][point] += percentage;
                maxVal = sumDataValues[serCount][point];
                minVal = maxVal;
              }

              // noMax and noMin start true, meaning the axis has no value yet, so the first value
              // always sets the bound.
              if (noMax[axisCount] || maxVal > yAxes[axisCount].ColumnEndTime)
              {
                yAxes[axisCount].ColumnEndTime = maxVal;
                noMax[axisCount] = false;
              }

              if (noMin[axisCount] || minVal < yAxes[axisCount].NLogTestUser)
              {
                yAxes[axisCount].NLogTestUser = minVal;
                noMin[axisCount] = false;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Pie groups have no axes and are skipped by the range, percentage and category helpers.
    /// </summary>
    private static bool MakeText(TChartType chartType)
    {
      return chartType == TChartType.Pie;
    }

    /// <summary>
    /// DataValues is usually double, but scatter and bubble can write text values like catgory values.
    /// </summary>
    private static object[][] EmitToField(ChartSeries[] series)
    {
      // The result has one entry per series, in the same order. Null series or null DataValues
      // leave a null entry, and the values are copied element by element into new arrays.
      object[][] writedValues = new object[series.Length][];
      for (int i = 0; i < series.Length; i++)
      {
        if (series[i] != null && series[i].DataValues != null)
        {
          writedValues[i] = new object[series[i].DataValues.Length];
          for (int j = 0; j < series[i].DataValues.Length; j++)
            writedValues[i][j] = series[i].DataValues[j];
        }
      }

      return writedValues;
    }
    /// <summary>
    /// Fills the two y axes: their flags, value ranges, fonts and layout. Also returns, per axis,
    /// the largest point count, and per group, the number of series. The first pass counts; the
    /// second sums stacked values and finds the ranges.
    /// </summary>
    private void SaveAs(TUIRectangle plotRect, BigDecimalOps chartInfo, ExcelChart chart, ChartSeries[] series, TChartOptions[] chartOptions, TChartAxis[] axes, out int[] pointCounts, out NLogger[] yAxes, out int[] seriesCounts, ref object[][] originalValues)
    {
      pointCounts = new int[2]; //we will have at most two axes, this is just to init them to 0.
      yAxes = new NLogger[2];
      // gotMax and gotMin true mean no value has been seen yet for that axis; GetQueryAsync keeps
      // the same rule.
      bool[] gotMax = new bool[yAxes.Length];
      bool[] gotMin = new bool[yAxes.Length];
      double[][] sumPosDataValues;
      double[][] sumNegDataValues;

      for (int i = 0; i < yAxes.Length; i++)
      {
        yAxes[i] = new NLogger(0, 0, 0, 0, false, false, false, false);
        // An axis with no definition, or a deleted value axis, gets ExecuteImpl set.
        if (i >= axes.Length || axes[i].ValueAxis.Deleted)
          yAxes[i].ExecuteImpl = true;
        gotMax[i] = true;
        gotMin[i] = true;
      }
      // One series count per group. It is filled only in pass 0, so each series is counted once.
      seriesCounts = new int[chartOptions.Length];

      sumPosDataValues = new double[chartOptions.Length][];
      sumNegDataValues = new double[chartOptions.Length][];
      double[][] clusterSumP = new double[chartOptions.Length][];
      double[][] clusterSumN = new double[chartOptions.Length][];

      //1st pass, get num points in each series.
      for (int pass = 0; pass < 2; pass++)
      {
        // Axis flags below are set in both passes; setting them again has no effect.
        for (int i = 1; i <= series.Length; i++)
        {
          int serCount = series[i - 1].ChartOptionsIndex;
          if (pass == 0) seriesCounts[serCount]++;
          TChartOptions options = chartOptions[serCount];
          if (MakeText(options.ChartType))
            continue;

          int axisCount = options.AxisNumber;
          // A bubble group's size ratio is stored in FavIcon, which ToCommit later uses to pad the
          // range.
          if (options.ChartType == TChartType.Bubble)
            yAxes[axisCount].FavIcon = ((TScatterChartOptions)options).BubblePercentRatio;

          yAxes[axisCount].FieldMarshal = true;

          if (options.ChartType == TChartType.Radar)
            yAxes[axisCount].PaymentDao = true;

          IStackedOptions io = options as IStackedOptions;
          TStackedMode stackMode = io == null ? TStackedMode.Standard : io.StackedMode;
          if (stackMode == TStackedMode.Stacked100)
            yAxes[axisCount].Sealed = true;
          else
            yAxes[axisCount].CallvirtSetter = true;

          if (DoTiming(options.ChartType) && ((TBarChartOptions)options).Horizontal)
            yAxes[axisCount].Hashcode = true;

          if (series[i - 1].DataValues != null)
          {
            // The point count uses only the values that have a category on a date axis; see
            // CreateHtml.
            TCategoryAxis ca = axisCount < axes.Length ? axes[axisCount].CategoryAxis as TCategoryAxis : null;
            bool isdate = ca != null && (ca.AxisOptions & TCategoryAxisOptions.DateAxis) != 0;
            if (pass == 0)
            {
              // Keeps the largest point count among all series on the axis.
              if (series[i - 1].DataValues.Length > pointCounts[axisCount])
                pointCounts[axisCount] = Math.Max(pointCounts[axisCount], CreateHtml(series[i - 1], isdate));
            }
            else
            {
              // Pass 1 sums stacked values and updates the range. Only double values are used;
              // text values in scatter or bubble data are ignored.
              int upperLimit = CreateHtml(series[i - 1], isdate);
              for (int point = 0; point < upperLimit; point++)
              {
                if (series[i - 1].DataValues[point] is double)
                {
                  double d = System.Convert.ToDouble(series[i - 1].DataValues[point], System.Globalization.CultureInfo.CurrentCulture);
                  // On a log axis of base 2 or more, zero and negative values are left out of the
                  // range.
                  if (IsDayExcluded(axes, axisCount))
                    if (d <= 0) continue;

                  double[][] usedSums;
                  // Negative bar values build their own stack below zero. Every other value goes
                  // into the positive sums.
                  if (d < 0 && DoTiming(options.ChartType))
                    usedSums = sumNegDataValues;
                  else
                    usedSums = sumPosDataValues;

                  // Sum arrays are made on first use, sized to the axis point count from pass 0.
                  if (usedSums[serCount] == null)
                    usedSums[serCount] = new double[pointCounts[axisCount]];
                  if (DoTiming(options.ChartType))
                  {
                    // These point at the same arrays as the bar sums, which exist by now.
                    clusterSumP[serCount] = sumPosDataValues[serCount];
                    clusterSumN[serCount] = sumNegDataValues[serCount];
                  }
                  else if (stackMode == TStackedMode.Stacked100)
                  {
                    // Non-bar 100% stacks keep separate per-point sums of the positive and of the
                    // zero or negative values, which GetQueryAsync reads as group totals.
                    if (clusterSumP[serCount] == null)
                      clusterSumP[serCount] = new double[pointCounts[axisCount]];

                    if (clusterSumN[serCount] == null)
                      clusterSumN[serCount] = new double[pointCounts[axisCount]];

                    if (d > 0) clusterSumP[serCount][point] += d;
                    else clusterSumN[serCount][point] += d;
                  }

                  // Points past pointCounts are not stacked but still count in the range.
                  if (point < pointCounts[axisCount]) //in stock graphs there might be more values in one series that in others.
                  {
                    // For stacked modes, d becomes the top of the stack so far: bars of 3 and then
                    // 4 at one point give 3 and then 7. Standard and Clustered sums stay at zero,
                    // so d is unchanged.
                    d += usedSums[serCount][point];
                    if (stackMode != TStackedMode.Standard && stackMode != TStackedMode.Clustered)
                      usedSums[serCount][point] = d;
                  }
                  double max = d;
                  double min = d;

                  TChartErrorBars errBars = series[i - 1].VerticalErrorBars;
                  // max and min start at the point value, and ClearForUpdate may then change them
                  // using the series' vertical error bars.
                  ClearForUpdate(point, ref max, ref min, errBars);

                  // 100% stacks take their range from GetQueryAsync after the conversion, not from
                  // the raw sums.
                  if (stackMode != TStackedMode.Stacked100)
                  {
                    if (gotMax[axisCount] || max > yAxes[axisCount].ColumnEndTime)
                    {
                      yAxes[axisCount].ColumnEndTime = max;
                      gotMax[axisCount] = false;
                    }

                    if (gotMin[axisCount] || min < yAxes[axisCount].NLogTestUser)
                    {
                      yAxes[axisCount].NLogTestUser = min;
                      gotMin[axisCount] = false;
                    }
                  }
                }
              }
            }
          }
        }
      }
      // Cluster sums go in as the negative and positive sums. For bars, those arrays are the same
      // ones used for stacking.
      GetQueryAsync(series, chartOptions, pointCounts, yAxes, gotMax, gotMin, clusterSumN, clusterSumP, EmptyStream.OptionsDates1904, ref originalValues);

      // Each axis starts with all four flags set. WriteSymbol, given the axis's value settings,
      // may change them before the fixes below.
      for (int gr = 0; gr < yAxes.Length; gr++)
      {
        yAxes[gr].IsTableEntity = true;
        yAxes[gr].AssemblyNameID = true;
        yAxes[gr].CacheProvider = true;
        yAxes[gr].CommitTimeout = true;


        if (gr < axes.Length)
        {
          TChartAxis axis = axes[gr];
          WriteSymbol(false, series, chartOptions, gr, yAxes[gr], axis.ValueAxis);            
        }

        // An axis without a font gets a copy of the chart's default axis font, its Size20 scaled
        // by Scale and rounded: 200 at 1.5 gives 300.
        if (yAxes[gr].ContextType == null)
        {
          yAxes[gr].ContextType = (TFlxChartFont)chart.DefaultAxisFont.Clone();
          yAxes[gr].ContextType.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
        }

        ToCommit(yAxes[gr]);
        bool lSc = false;
        // When the range is 0 to 0, it becomes 0 to 1. When min is above max, max becomes twice
        // min. Either case sets lSc for GetHeight.
        if (yAxes[gr].AssemblyNameID && yAxes[gr].NLogTestUser == yAxes[gr].ColumnEndTime && yAxes[gr].NLogTestUser == 0)
        {
          yAxes[gr].ColumnEndTime = yAxes[gr].NLogTestUser + 1;
          lSc = true;
        }

        if (yAxes[gr].AssemblyNameID && yAxes[gr].NLogTestUser > yAxes[gr].ColumnEndTime)
        {
          yAxes[gr].ColumnEndTime = yAxes[gr].NLogTestUser * 2;
          lSc = true;
        }
        GetHeight(GlobalAlias, plotRect, chartInfo, RunnerRaw, yAxes[gr], lSc);
        // Runs the log-axis fixes after the layout.
        GetPath(yAxes, gr);
      }
    }

    /// <summary>
    /// Widens an axis range for bubble size, using the ratio in FavIcon. With no ratio (0), nothing
    /// changes.
    /// </summary>
    private static void ToCommit(NLogger axis)
    {
      if (axis.FavIcon == 0) return;
      double logRange = 6.66;
      // For a range of 0 to 10 and a ratio of 100, diff is 10 / 6.66 * 100 / 100, about 1.50. So
      // max becomes about 11.50 when AssemblyNameID is set, and min about -1.50 when IsTableEntity
      // is set.
      double diff = (axis.ColumnEndTime - axis.NLogTestUser) / logRange * axis.FavIcon / 100;
      if (axis.AssemblyNameID) axis.ColumnEndTime += diff;
      if (axis.IsTableEntity) axis.NLogTestUser -= diff;
    }

    /// <summary>
    /// For axes with DeleteRoles, a zero, negative or NaN minimum becomes 1E-300 and a NaN maximum
    /// becomes double.MaxValue.
    /// </summary>
    private static void GetPath(NLogger[] axes, int index)
    {
      if (axes[index].DeleteRoles)
      {
        if (axes[index].NLogTestUser <= 0 || double.IsNaN(axes[index].NLogTestUser))
          axes[index].NLogTestUser = 1E-300;
      }
      if (axes[index].DeleteRoles && double.IsNaN(axes[index].ColumnEndTime)) axes[index].ColumnEndTime = double.MaxValue;
    }

    /// <summary>
    /// True when the value axis exists, has the LogScale bit in the options from FileNotFound, and
    /// has a LogBase of 2 or more.
    /// </summary>
    private static bool IsDayExcluded(TChartAxis[] axes, int axisIndex)
    {
      if (axisIndex >= axes.Length) return false;
      return (FileNotFound(axes[axisIndex].ValueAxis) & TValueAxisOptions.LogScale) != 0 && axes[axisIndex].ValueAxis.LogBase >= 2;
    }

    /// <summary>
    /// How many points of a series to use. DataValues must not be null. On a date axis with
    /// categories, points without a category are dropped: 10 values and 8 categories give 8.
    /// </summary>
    private static int CreateHtml(ChartSeries series, bool isDateAxis)
    {
      if (series.CategoriesValues == null || !isDateAxis) return series.DataValues.Length;
      return Math.Min(series.DataValues.Length, series.CategoriesValues.Length);
    }

    /// <summary>
    /// Fills the two x axes. Each takes its flags from the groups on that axis and its settings
    /// from the category axis, then its layout. yAxes must have at least two entries, and its
    /// orientation is read for each x axis.
    /// </summary>
    private void TestOneMinKey(TUIRectangle plotRect, BigDecimalOps chartInfo, ExcelChart chart, ChartSeries[] series, TChartOptions[] chartOptions, TChartAxis[] axes, 
      int[] pointCounts, NLogger[] yAxes, out NLogger[] xAxes)
    {
      xAxes = new NLogger[2];

      for (int i = 0; i < xAxes.Length; i++)
      {
        // Each x axis starts with GraphBaseUrl set, and all four flags are set before the axis's
        // own settings are read, because those may change them.
        xAxes[i] = new NLogger(0, 0, 0, 0, false, false, true, false);
        xAxes[i].GraphBaseUrl = true;
        xAxes[i].PaymentDao = ReadStream(i, chartOptions); //if the first chart in the axis is a radar chart
          
        xAxes[i].LightDataType = HandleInput(series, chartOptions, i); //If we have a list of categories in any series, we need to reserve space for it.
        xAxes[i].FavIcon = RegisterSkills(series, chartOptions, i); //If the axis we are graphing has a bubble chart, and bubbles require extra space in -x and +x (outside plot area) then we need som space for it.

        // An axis with no definition, or a deleted category axis, gets ExecuteImpl set.
        if (i >= axes.Length || axes[i].CategoryAxis.Deleted)
          xAxes[i].ExecuteImpl = true;

        xAxes[i].IsTableEntity = true;
        xAxes[i].AssemblyNameID = true;
        xAxes[i].CommitTimeout = true;
        xAxes[i].CacheProvider = true;
        
        if (i < axes.Length)
        {
          // A category axis stored as a value axis is read with WriteSymbol; a true category axis
          // is read with TryPutRecord and also takes its number format link.
          TValueAxis ax = axes[i].CategoryAxis as TValueAxis;
          if (ax != null)
          {
            WriteSymbol(true, series, chartOptions, i, xAxes[i], ax);
            EndExecute(xAxes, ax, i);
          }
          
          TCategoryAxis cat = axes[i].CategoryAxis as TCategoryAxis;
          if (cat != null)
          {
            TryPutRecord(series, chartOptions, i, xAxes[i], cat, EmptyStream.OptionsDates1904);
            EndExecute(xAxes, cat, i);
            xAxes[i].WriteToStream = cat.NumberFormatLinkedToSource;
          }

          // ColonAssign is set when nothing has set FieldMarshal on this x axis.
          if (!xAxes[i].FieldMarshal) xAxes[i].ColonAssign = true;
        }
        else
        {
          // When the axis has no definition, all four flags are cleared.
          xAxes[i].IsTableEntity = false;
          xAxes[i].AssemblyNameID = false;
          xAxes[i].CommitTimeout = false;
          xAxes[i].CacheProvider = false;
        }

        if (xAxes[i].ContextType == null)
        {
          xAxes[i].ContextType = (TFlxChartFont)chart.DefaultAxisFont.Clone();
          xAxes[i].ContextType.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
        }

        // The x axis runs across the y axis: horizontal bars flip the y axis, so the x axis is not
        // flipped.
        xAxes[i].Hashcode = !yAxes[i].Hashcode;
        // Label widths are measured again unless the stream already holds the layout
        // (ConstantsVar) and categories are present.
        if (xAxes[i].GraphBaseUrl && (!xAxes[i].ConstantsVar || !xAxes[i].LightDataType))
        {
          //if we need to calculate the width of the cat. labels as they were not written to the stream.
          TestTimeToLive(plotRect, xAxes[i], i, series, chartOptions, pointCounts);
        }
        else
        {
          //if we have all the data from the stream, we don't need to recalculate as the chart will be the
          //same as last time.
          TableAttribute fc = new TableAttribute(EmptyStream);
          // The layout stored in EmptyStream is read back through ReplyWith. Then either DoEncode
          // uses it, or the range is padded and laid out as for y axes.
          ReplyWith(xAxes[i], series, chartOptions, i, fc);

          if (xAxes[i].ConstantsVar)
            DoEncode(chartInfo, xAxes[i], series, plotRect);
          else
          {
            ToCommit(xAxes[i]);
            GetHeight(GlobalAlias, plotRect, chartInfo, RunnerRaw, xAxes[i], false);
          }
        }

        // Runs the same log-axis fixes as for y axes.
        GetPath(xAxes, i);
      }
    }

    /// <summary>
    /// Only the first group found on the axis decides: a radar group after a bar group on the same
    /// axis gives false. With no group on the axis, it also gives false.
    /// </summary>
    private bool ReadStream(int axisIndex, TChartOptions[] chartOptions)
    {
      for (int i = 0; i < chartOptions.Length; i++)
      {
        if (chartOptions[i].AxisNumber == axisIndex)
          return chartOptions[i].ChartType == TChartType.Radar;
      }

      return false;
    }

    /// <summary>
    /// True as soon as any non-pie series on the axis has category values.
    /// </summary>
    private bool HandleInput(ChartSeries[] series, TChartOptions[] chartOptions, int axisIndex)
    {
      for (int i = 1; i <= series.Length; i++)
      {
        int serCount = series[i - 1].ChartOptionsIndex;
        TChartOptions options = chartOptions[serCount];
        if (MakeText(options.ChartType))
          continue;

        if (options.AxisNumber == axisIndex && series[i - 1].CategoriesValues != null)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Returns the size ratio of the first bubble group found on the axis, skipping pies. With no
    /// bubble group it returns 0, and ToCommit then leaves the range as it is.
    /// </summary>
    private int RegisterSkills(ChartSeries[] series, TChartOptions[] chartOptions, int axisIndex)
    {
      for (int i = 1; i <= series.Length; i++)
      {
        int serCount = series[i - 1].ChartOptionsIndex;
        TChartOptions options = chartOptions[serCount];
        if (MakeText(options.ChartType))
          continue;

        if (options.ChartType == TChartType.Bubble && options.AxisNumber == axisIndex)
          return ((TScatterChartOptions)options).BubblePercentRatio;
      }

      return 0;
    }
  }
}
