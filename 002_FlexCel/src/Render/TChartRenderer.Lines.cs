/*
 * Places scatter-series points and pie or doughnut label anchors on a chart canvas. For a scatter
 * series, AsPostAsync maps each category/value pair through both axis scales into plot coordinates
 * and positions data labels. It then draws error bars, passes the points to TestEditAlpha2 for the
 * connecting line, and queues markers. TestEditAlpha2 draws that line in one call, or segment by
 * segment when per-point colors or error points apply. GetRegion works out doughnut ring radii
 * across successive calls, and the label helpers derive anchor points and alignments from a
 * slice's middle angle.
 */
using System;

namespace FlexCel.Render;

internal partial class TChartRenderer :TBaseChartRenderer{
    
    /// <summary>
    /// Draws the series line through P. Without per-point colors or error points, one FocusItem
    /// call spans indices 0 to P.Length-1. Otherwise each adjacent pair is drawn alone, so a pair
    /// that touches an error point leaves a gap. When NotFirstSeriesLine is true, the options are
    /// not read and DrawnAsSmoothed stays true.
    /// </summary>
    private void TestEditAlpha2(FlexCel.Core.ChartSeries Series, TAxisCanvas F2b, FlexCel.Core.TChartOptions ChartOptions, TAxisInfo SourceHsv, TAxisInfo DestHsv, bool ShortDash,
        FlexCel.Core.TUIPen LinePen, FlexCel.Core.TPointF[] P, bool[] ErrorPoints, bool ChangeColorsOnEachSeriesLine, TDateCategories OpType, bool NotFirstSeriesLine) 
        {
        bool DrawnAsSmoothed = true;
        if (!NotFirstSeriesLine)
        {
            FlexCel.Core.ChartSeriesOptions ops = TestSetTwice(ChartOptions.SeriesOptions, Series.Options, Series.SeriesNumber);
            // The flag ends up true when there are no options or SmoothedLines is off, and false
            // only when SmoothedLines is set.
            DrawnAsSmoothed = ops == null || ops.MiscOptions == null || !ops.MiscOptions.SmoothedLines;
        }

        if (!ChangeColorsOnEachSeriesLine && ErrorPoints == null)
        {
            FocusItem(F2b, LinePen, P, ErrorPoints, 0, P.Length - 1, DestHsv, SourceHsv, DrawnAsSmoothed);
            return;
        }

        // With 4 points the segments are (0,1), (1,2) and (2,3); an error flag at index 2 skips
        // the last two.
        for (int i = 0; i < P.Length - 1; i++)
        {

            int j = i + 1;
            if (ErrorPoints != null)
            {
                if (ErrorPoints[i] || ErrorPoints[j])
                {
                    continue;
                }
            }

            // The segment takes the format and options of its end point (i+1), so the first
            // point's options never color a segment.
            TPointFormat test = StdErrWriter.GetPointFormat( ChartOptions, i + 1, Series);
            FlexCel.Core.TUIPen lp = BuildLambda(ChartOptions.ChangeColorsOnEachSeries, Series.Options[i + 1])? TestFalseFalse(ChartOptions, ChartOptions.SeriesOptions, test.SeriesOptions, test.PointOptions, test.SeriesNumber, ShortDash, test.SeriesCount): LinePen;
            try
            {
                FocusItem(F2b, lp, P, ErrorPoints, i, j, DestHsv, SourceHsv, DrawnAsSmoothed);
            }
            finally
            {
                // Only pens built in this loop are disposed here; LinePen belongs to the caller's
                // using block.
                if (lp != null && !object.ReferenceEquals(lp, LinePen)) lp.Dispose();
            }
        }
    }


    /// <summary>
    /// Zero or inverted axis spans return early, because the coordinate mapping below divides by
    /// the scaled span.
    /// </summary>
    private void AsPostAsync(FlexCel.Core.ExcelChart ExcelChart, FlexCel.Core.ChartSeries Series, FlexCel.Core.ChartBubbleSeries Bubbles, TAxisCanvas F2b, 
        FlexCel.Core.TUIRectangle R, FlexCel.Core.TScatterChartOptions ChartOptions, TAxisInfo DestHsv, TAxisInfo SourceHsv, TPointLabels DataPoints, TSeriesMarkersList SeriesItem)
    {
        if (Series == null || Series.DataValues == null || Series.CategoriesValues == null) return;
        if (SourceHsv.ParamMax <= SourceHsv.ParamMin) return;
        if (DestHsv.ParamMax <= DestHsv.ParamMin) return;

        double w = R.Width;
        double h = R.Height;
        double t = R.Top;
        double l = R.Left;

        TPointFormat test = StdErrWriter.GetPointFormat( ChartOptions, -1, Series);
        using (FlexCel.Core.TUIPen lp = TestFalseFalse(ChartOptions, ChartOptions.SeriesOptions, test.SeriesOptions, test.PointOptions, test.SeriesNumber, false, test.SeriesCount))
        {
            // np counts the slots actually filled, so P is trimmed after the loop. dpl maps each
            // slot back to its data index, and -1 marks a slot that was never filled.
            FlexCel.Core.TPointF[] P = new FlexCel.Core.TPointF[MediaMixin2(Series, true)];
            int[] dpl = new int[P.Length];
            for (int t1 = 0; t1 < dpl.Length; t1++) dpl[t1] = -1;
            bool ChangeColorsOnEachSeriesLine = false;

            int np = 0;
            bool[] errorPoints = null;

            for (int i = 0; i < P.Length; i++)
            {

                // #N/A values are dropped completely: they take no slot and set no error flag.
                if (!ForwardChar1(Series.DataValues[i]))
                {

                    {
                        if (Series.DataValues[i] == null || Series.CategoriesValues[i] == null)
                        {
                            // With Interpolated, the point is dropped and the line joins its
                            // neighbours. With NotPlotted, a slot is flagged as an error so the
                            // line breaks there. Any other setting falls through and plots 0 for
                            // the missing coordinate.
                            switch (ExcelChart.PlotEmptyCells)
                            {
                                case FlexCel.Core.TPlotEmptyCells.Interpolated:
                                    continue;
                                case FlexCel.Core.TPlotEmptyCells.NotPlotted:
                                    if (errorPoints == null) errorPoints = new bool[P.Length];
                                    // The flagged slot keeps default coordinates. errorPoints
                                    // keeps the untrimmed length, so it can be longer than the
                                    // final P.
                                    errorPoints[np] = true;
                                    np++;
                                    continue;
                            }
                        }
                        double x = 0;
                        if (Series.CategoriesValues[i] is double)
                        {
                            x = Convert.ToDouble(Series.CategoriesValues[i], System.Globalization.CultureInfo.CurrentCulture);
                            x = DestHsv.ToAxisScale(x);
                            if (double.IsNaN(x) || double.IsInfinity(x))
                            {
                                if (errorPoints == null) errorPoints = new bool[P.Length];
                                errorPoints[np] = true;
                                np++;
                                continue;
                            }
                        }
                        // A true boolean category plots at 1 and a false one at 0. Neither goes
                        // through ToAxisScale, unlike double categories.
                        if (Series.CategoriesValues[i] is bool && ((bool) Series.CategoriesValues[i])) x = 1;

                        double y = 0;
                        if (Series.DataValues[i] is double)
                        {
                            y = Convert.ToDouble(Series.DataValues[i], System.Globalization.CultureInfo.CurrentCulture);
                            y = SourceHsv.ToAxisScale(y);
                            if (double.IsNaN(y) || double.IsInfinity(y))
                            {
                                if (errorPoints == null) errorPoints = new bool[P.Length];
                                errorPoints[np] = true;
                                np++;
                                continue;
                            }

                        }
                        // The mapping is linear: with l=50, w=200 and a scaled range 0..10, x=2.5
                        // gives 50+2.5*200/10=100. Y is flipped, so with t=0, h=100 and y=2.5 the
                        // result is (10-2.5)*100/10=75, which places larger values higher.
                        P[np].X = l + (x - DestHsv.ScaledMin) * w / (DestHsv.ScaledMax - DestHsv.ScaledMin);
                        P[np].Y = t + (SourceHsv.ScaledMax - y) * h / (SourceHsv.ScaledMax - SourceHsv.ScaledMin);
                        dpl[np] = i;

                        // A label stored for this index is updated in place. Otherwise the
                        // series-wide label at index -1 is the template for a new label that is
                        // registered under index i.
                        if (DataPoints != null)
                        {
                            var pm = DataPoints[i];
                            bool found = pm != null;
                            if (pm == null) pm = DataPoints[-1];

                            if (pm != null && !pm.Label.LabelOptions.Deleted)
                            {
                                bool lockType; FlexCel.Core.ChartLineOptions slow;
                                GetLeaseState(DataPoints, pm, out lockType, out slow);

                                if (found)
                                {
                                    CheckType(pm, P[np], F2b.LocalClipRect, F2b.ClipRect, R, false, 0, DestHsv.Reversed, SourceHsv.Reversed);
                                    pm.RealTrace = DestHsv;
                                    pm.ScriptPipeline = SourceHsv;
                                    pm.Pinned = lockType;
                                    pm.SlowOperations = slow;
                                    pm.PointPosition = P[np];
                                }
                                else
                                {
                                    TPointLabel ps = new(FlexCel.Core.TUIRectangle.Empty, pm.Label, 0, lockType, slow);
                                    ps.RealTrace = DestHsv;
                                    ps.ScriptPipeline = SourceHsv;
                                    CheckType(ps, P[np], F2b.LocalClipRect, F2b.ClipRect, R, false, 0, DestHsv.Reversed, SourceHsv.Reversed);
                                    DataPoints.AddLabel(i, ps);
                                    ps.PointPosition = P[np];
                                }
                            }
                        }

                        np++;
                        // If any point changes colors, TestEditAlpha2 switches to drawing segment
                        // by segment.
                        if (BuildLambda(ChartOptions.ChangeColorsOnEachSeries, Series.Options[i])) ChangeColorsOnEachSeriesLine = true;
                    }
                }
            }

            if (np < P.Length)
            {
                FlexCel.Core.TPointF[] Points2 = new FlexCel.Core.TPointF[np];
                Array.Copy(P, 0, Points2, 0, Points2.Length);
                P = Points2;
            }

            // dpl lets the error bars find the source data index of each plotted slot.
            CronSchedule(R, DestHsv, SourceHsv, F2b, P, errorPoints, Series.HorizontalErrorBars, Series.VerticalErrorBars, dpl);
            // Bubble series get no connecting line but are still queued for markers below.
            if (ChartOptions.ChartType != FlexCel.Core.TChartType.Bubble)
            {
                TestEditAlpha2(Series, F2b, ChartOptions, DestHsv, SourceHsv, false, lp, P, errorPoints, ChangeColorsOnEachSeriesLine, new TDateCategories(null), false);
            }
            SeriesItem.Add(new TSeriesMarkers(Series, Bubbles, P, errorPoints, ChartOptions, DestHsv, SourceHsv));
        }
    }

    /// <summary>
    /// Returns true only when the value is the #N/A formula error; other error values and
    /// non-errors return false.
    /// </summary>
    private static bool ForwardChar1(object WarnIdSnapshot) 
    {
        FlexCel.Core.TFlxFormulaErrorValue bv;
        return FlexCel.Core.FlxUtils.IsValType<FlexCel.Core.TFlxFormulaErrorValue>(WarnIdSnapshot, out bv) && bv == FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
    }

    /// <summary>
    /// Combines the shape that ReplaceAll builds at (x,y) with either the point itself or a second
    /// shape of marker size. With no marker and n shape points, the layout is point, point, res[0],
    /// res[0..n-1], res[n-1], point, point, so n=4 gives 10 entries.
    /// </summary>
    internal static FlexCel.Core.TPointF[] SetEllipsize(double x, double y, double dx, double dy,
                                                   double MarkerWidth, double MarkerHeight, double DataLabelWidth, double DataLabelHeight)
    {
        FlexCel.Core.TPointF[] res = TArcToBezier.ReplaceAll(x, y, dx, dy, 0, DataLabelWidth, DataLabelHeight);
        if (MarkerWidth == 0 && MarkerHeight == 0)
        {
            FlexCel.Core.TPointF[] Edges = new FlexCel.Core.TPointF[res.Length + 6];
            Array.Copy(res, 0, Edges, 3, res.Length);

            Edges[0] = new FlexCel.Core.TPointF(x, y);
            Edges[1] = Edges[0];
            Edges[2] = Edges[3];
            int e = Edges.Length - 3;
            Edges[e] = Edges[e - 1];
            Edges[e + 1] = Edges[0];
            Edges[e + 2] = Edges[0];

            return Edges;
        }

        // The layout here is mres[0] twice, then res[0] twice, then res in order, then res[n-1]
        // and mres[m-1] each twice, then mres in reverse order ending at mres[0]. The total is
        // n+m+5 entries.
        FlexCel.Core.TPointF[] mres = TArcToBezier.ReplaceAll(x, y, MarkerWidth, MarkerHeight, 0, DataLabelWidth, DataLabelHeight);

        FlexCel.Core.TPointF[] Edges2 = new FlexCel.Core.TPointF[res.Length + mres.Length + 5];
        Array.Copy(res, 0, Edges2, 3, res.Length);

        for (int i = 0; i < mres.Length; i++)
        {
            Edges2[Edges2.Length - 1 - i] = mres[i];
        }

        Edges2[0] = mres[0];
        Edges2[1] = Edges2[0];
        Edges2[2] = Edges2[3];

        int ps = 3 + res.Length;
        Edges2[ps] = Edges2[ps - 1];
        Edges2[ps + 1] = Edges2[ps + 2];

        return Edges2;
    }

    /// <summary>
    /// Returns the absolute value of a numeric data entry; a null or non-double entry gives 0.
    /// </summary>
    private static double NodeStart(FlexCel.Core.ChartSeries Series, int ndx)
    {
        double y = 0;
        if (Series.DataValues[ndx] is double)
        {
            y = Convert.ToDouble(Series.DataValues[ndx], System.Globalization.CultureInfo.CurrentCulture);
            if (y < 0) y = -y;
        }
        return y;
    }

    /// <summary>
    /// Calls must come in series order, because OuterRadius carries one ring's outer edge in as the
    /// next ring's inner edge. With DoughnutRadius 50 and two series, series 0 spans 50..75 and
    /// series 1 spans 75..100. A plain pie draws only series 0, from DoughnutRadius to 100.
    /// </summary>
    private void GetRegion(FlexCel.Core.ChartSeries Series, int SeriesNumber, int SeriesTotal, FlexCel.Core.ExcelChart ExcelChart, TAxisCanvas F2b, FlexCel.Core.InputModel InnerTextOffset, 
        FlexCel.Core.TUIRectangle R, FlexCel.Core.TPieChartOptions ChartOptions, ref double OuterRadius, TPointLabels DataPtCache)
    {
        if (Series == null || Series.DataValues == null) return;

        if (ChartOptions.IsDoughnut)
        {
            double DoghnutRadius = ChartOptions.DoughnutRadius;
            if (SeriesNumber == 0) OuterRadius = DoghnutRadius;
            double r = DoghnutRadius + (SeriesNumber + 1) / (double) SeriesTotal * (100 - DoghnutRadius);
            BrokenMethod(Series, ExcelChart, F2b, R, ChartOptions, OuterRadius, r, SeriesNumber == SeriesTotal - 1, DataPtCache);
            OuterRadius = r;
            return;
        }
        if (SeriesNumber > 0) return;

        BrokenMethod(Series, ExcelChart, F2b, R, ChartOptions, ChartOptions.DoughnutRadius, 100, true, DataPtCache);
    }

    /// <summary>
    /// Moves a slice's point outward along its middle angle by SliceDistance percent of MinEl, so
    /// SliceDistance 20 with MinEl 200 shifts it by 40. Without pie options the point is returned
    /// unchanged.
    /// </summary>
    private static void IntersectEdges(double BotX, double BotY, FlexCel.Core.ChartSeriesOptions ops, double NodeMiddleAngle, double MinEl, out double BotX1, out double BotY1)
    {
        BotX1 = BotX;
        BotY1 = BotY;
        if (ops == null || ops.PieOptions == null) return;


        double d = ops.PieOptions.SliceDistance * MinEl / 100;
        BotX1 = BotX1 + d * Math.Cos(NodeMiddleAngle);
        BotY1 = BotY1 + d * Math.Sin(NodeMiddleAngle);
    }

    private static void RemoveConneg(TPointLabel pointLabel, double w, double h, double DataLabelRad, double InnerRadius, double CntXw, double CntYw, FlexCel.Core.TUIRectangle pos, FlexCel.Core.TUIRectangle Size, bool AtDoughnutEdge, FlexCel.Core.TUIRectangle InOutSize)
    {
        // The label is anchored at the middle angle between the two slice angles, at DataLabelRad
        // from the centre (w,h).
        double dAngle = (CntYw + CntXw) / 2;
        pointLabel.PointPosition = new FlexCel.Core.TPointF(w + DataLabelRad * Math.Cos(dAngle), h + DataLabelRad * Math.Sin(dAngle));


        // A nonzero inner radius (a doughnut) forces centered labels, whatever position the label
        // asks for.
        FlexCel.Core.TDataLabelPosition LabelPosition = InnerRadius != 0 ? FlexCel.Core.TDataLabelPosition.Center : pointLabel.Label.LabelOptions.Position;


        if (LabelPosition == FlexCel.Core.TDataLabelPosition.Any)
        {
            // A manual offset scales the radius by 1+Y/500 (Y=250 gives 1.5 times) and adds X
            // degrees to the angle. Below Y=-500 the radius turns negative and the box is left
            // untouched.
            if ((!pointLabel.Label.PositionZeroBased.HasValue) && !pointLabel.Label.PositionXls.PointIs0to4000)
            {
                FlexCel.Core.TPoint ptn = pointLabel.Label.PositionXls.Point;
                double wx = DataLabelRad * (1 + ptn.Y / 500d);
                if (wx < 0) return;
                double cnt = dAngle  + ptn.X * Math.PI / 180;

                GetTotal(pointLabel, w, h, wx, cnt);
            }
            else
            {
                GetTotal(pointLabel, w, h, DataLabelRad, dAngle);
                pointLabel.Box = TDataLabelRenderer.GetLabelBox(pos, Size, InOutSize, SignedOut(pointLabel.Box.Rect), pointLabel.Label, 1, 1, false);
            }

            return;

        }
        switch (LabelPosition)
        {
            case FlexCel.Core.TDataLabelPosition.Center:
                RemoveOrThrow(pointLabel, w, h, DataLabelRad, InnerRadius, dAngle);
                break;

            case FlexCel.Core.TDataLabelPosition.Inside:
                PathCombine(pointLabel, w, h, DataLabelRad, dAngle);
                break;

            case FlexCel.Core.TDataLabelPosition.Automatic:
            case FlexCel.Core.TDataLabelPosition.AutoPie:
                PathCombine(pointLabel, w, h, DataLabelRad, dAngle);
                // Besides the inside placement, the slice geometry and a radius-based placement
                // from ComputeFlags are kept in the cache.
                pointLabel.Cache = new GeneralDTO(w, h, DataLabelRad, CntXw, CntYw);
                ComputeFlags(w, h, DataLabelRad, dAngle, out pointLabel.Cache.RightBound, out pointLabel.Cache.Negation, out pointLabel.Cache.IndentStack, out pointLabel.Cache.CsharpTreeView, out pointLabel.Cache.ProxyFactory);
                break;

            default:
                GetTotal(pointLabel, w, h, DataLabelRad, dAngle);
                break;
        }
    }


    /// <summary>
    /// Writes the anchor, both alignments and both offsets straight into the label's fields.
    /// </summary>
    private static void GetTotal(TPointLabel pm, double w, double h, double DataLabelRad, double dAngle)
    {
        ComputeFlags(w, h, DataLabelRad, dAngle, out pm.Box.Rect, out pm.HAlign, out pm.VAlign, out pm.LogWriteError, out pm.JsonPath);
    }

    /// <summary>
    /// The anchor lies at DataLabelRad*AzureRefresh along dAngle. Alignment depends on the
    /// 45-degree sector: near-horizontal directions pick a side alignment from the sign of the
    /// cosine. Elsewhere, xoff slides from 0 at cos=sin45 to 1 at cos=-sin45, so straight down (90
    /// degrees) gives 0.5. The vertical axis is handled the same way, producing yoff.
    /// </summary>
    private static void ComputeFlags(double w, double h, double DataLabelRad, double dAngle, out FlexCel.Core.TUIRectangle cmtzSize, out TLabelHAlign Alignment, out TLabelVAlign ValAxisCrosses,
                                    out double xoff, out double yoff)
    {
        xoff = 0;
        yoff = 0;
        double r = DataLabelRad * AzureRefresh;
        double sinAngle = Math.Sin(dAngle);
        double cosAngle = Math.Cos(dAngle);
        double sin45 = Math.Sin(Math.PI / 4);

        cmtzSize = new FlexCel.Core.TUIRectangle(w + r * cosAngle, h + r * sinAngle, 0, 0);

        if (Math.Abs(sinAngle) < sin45)
        {
            if (cosAngle > 0) Alignment = TLabelHAlign.RelockedData;
            else Alignment = TLabelHAlign.AMOUNT;
        }
        else
        {
            Alignment = TLabelHAlign.RelockedData;
            xoff = (1 - (cosAngle / sin45)) / 2;
        }

        if (Math.Abs(cosAngle) < sin45)
        {
            if (sinAngle > 0) ValAxisCrosses = TLabelVAlign.Optype;
            else ValAxisCrosses = TLabelVAlign.HelpMessage;
        }
        else
        {
            ValAxisCrosses = TLabelVAlign.Optype;
            yoff = (1 - (sinAngle / sin45)) / 2;
        }
    }

    /// <summary>
    /// The caller passes the label radius and the inner radius, so the box sits halfway between
    /// them (100 and 50 give 75) along dAngle, with fixed alignments.
    /// </summary>
    private static void RemoveOrThrow(TPointLabel pointLabel, double w, double h, double DataLabelHeight, double CntXw, double dAngle)
    {
        double dAngle2 = (CntXw + DataLabelHeight) / 2;
        pointLabel.Box = new TLabelBox(new FlexCel.Core.TUIRectangle(w + dAngle2 * Math.Cos(dAngle), h + dAngle2 * Math.Sin(dAngle), 0, 0));

        pointLabel.HAlign = TLabelHAlign.PrevInAEL;
        pointLabel.VAlign = TLabelVAlign.FixedTo;
    }
}
