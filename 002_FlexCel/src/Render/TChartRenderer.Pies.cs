/*
 * Draws pie and doughnut slices and radar series, and places their data labels. For a pie, each
 * value's share of the series total sets the sweep of its slice, and the slices follow one another
 * clockwise from the first slice angle. For a radar, each category gets a spoke at an equal angle
 * step. Each value becomes a distance from the centre, and TestReplace rotates it onto its spoke.
 * Empty or invalid values are flagged as breaks. When a point has no label of its own, the series
 * default label at index -1 is copied and stored at that point's index.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System;
using System.Globalization;

namespace FlexCel.Render
{
	internal partial class TChartRenderer : TBaseChartRenderer
	{
        #region NodeRec Parts

        /// <summary>
        /// Anchors the label at a zero-sized box four fifths of the way from the centre to the rim,
        /// with y growing downward. Radius 100 and angle 0 put it 80 right of the centre, and angle
        /// pi/2 puts it 80 below.
        /// </summary>
        private static void PathCombine(TPointLabel label, double x, double y, double radius, double angle)
        {
            double r = radius * 4 / 5;
            label.Box = new TLabelBox(new TUIRectangle(x + r * Math.Cos(angle), y + r * Math.Sin(angle), 0, 0));
            label.HAlign = TLabelHAlign.PrevInAEL;
            label.VAlign = TLabelVAlign.FixedTo;


        }



        #endregion

        /// <summary>
        /// Draws one pie or doughnut series slice by slice. pieSize and holeSize are percentages of
        /// the radius that remains after room is reserved for slice separation.
        /// </summary>
        private void BrokenMethod(ChartSeries series, ExcelChart chart, TAxisCanvas canvas, TUIRectangle chartRect, TPieChartOptions pieOptions, double pieSize, double holeSize, bool useSliceOptions, TPointLabels labels)
        {
            if (series == null || series.DataValues == null || series.DataValues.Length == 0) return;

            double total = 0;
            for (int i = 0; i < series.DataValues.Length; i++)
            {
                double d = NodeStart(series, i);
                total += d;
            }
            // A zero total would leave every fraction start / total undefined, so nothing is
            // drawn.
            if (total == 0) return;

            // Radians from the positive x axis with y pointing down, so subtracting 90 degrees
            // makes a first slice angle of 0 start at twelve o'clock and 90 start at three
            // o'clock.
            double startAngle = (pieOptions.FirstSliceAngle - 90) * Math.PI / 180;

            double cx = chartRect.Left + chartRect.Width / 2;
            double cy = chartRect.Top + chartRect.Height / 2;
            double r = Math.Min(chartRect.Width / 2, chartRect.Height / 2);
            double pieDistance = 0;
            if (pieOptions.SeriesOptions != null && pieOptions.SeriesOptions.PieOptions != null) pieDistance = pieOptions.SeriesOptions.PieOptions.SliceDistance;
            // The series-level separation (options index -1) overrides the group value, except for
            // doughnuts in non-xlsx charts.
            if (series.Options != null && (chart.IsXlsxChart || !pieOptions.IsDoughnut))
            {
                ChartSeriesOptions so = series.Options[-1];
                if (so != null && so.PieOptions != null) pieDistance = so.PieOptions.SliceDistance;
            }

            // Shrinks the fitted radius so exploded slices still fit: a 200 by 100 rectangle gives
            // 50, and 25 percent separation turns that into 40.
            r = r / (1 + pieDistance / 100);

            double r1 = r;
            double r2 = pieSize * r / 100;

            double innerRadius = holeSize * r / 100;

            for (int i = 0; i < series.DataValues.Length; i++)
            {

                using (TUIPen pe1 = TestFalseFalse(pieOptions, pieOptions.SeriesOptions, series.Options[-1], series.Options[i], i, true, series.DataValues.Length))
                {
                    double start = NodeStart(series, i);
                    // The sweep is the value's share of a full turn: values 1 and 3 give the first
                    // slice pi/2 and the second 3pi/2.
                    double end = startAngle + start / total * 2 * Math.PI;

                    ChartSeriesOptions elso = useSliceOptions ? EndUpdate(pieOptions.SeriesOptions, series.Options, i) : null;

                    double t,s;
                    // t and s are derived from the centre, the slice options and the slice's
                    // middle angle, and serve as the slice's centre for both its label and its
                    // outline.
                    IntersectEdges(cx, cy, elso,
                        (startAngle + end) / 2, innerRadius, out t, out s);

                    if (labels != null)
                    {

                        // When a slice has no label of its own, the series default is copied into
                        // a new label stored at i, so each slice keeps its own position and pinned
                        // state.
                        TPointLabel id = labels[i];
                        bool isRealLabel = id != null;
                        if (!isRealLabel) id = labels[-1];


                        if (id != null && !id.Label.LabelOptions.Deleted)
                        {
                            bool pinned;
                            ChartLineOptions so;
                            GetLeaseState(labels, id, out pinned, out so);


                            if (isRealLabel)
                            {
                                RemoveConneg(id, t, s, innerRadius, r2, startAngle, end, canvas.LocalClipRect, canvas.ClipRect, IsExpandedForm, chartRect);

                                id.MinWidth = start / total;
                                id.Pinned = pinned;
                                id.SlowOperations = so;
                            }
                            else
                            {
                                TPointLabel tmpChart = new TPointLabel(TUIRectangle.Empty, id.Label, 0, pinned, so);
                                RemoveConneg(tmpChart, t, s, innerRadius, r2, startAngle, end, canvas.LocalClipRect, canvas.ClipRect, IsExpandedForm, chartRect);
                                labels.AddLabel(i, tmpChart);
                                tmpChart.MinWidth = start / total;
                            }
                        }
                    }

                    using (TUIBrush tmp1 = OpenIdProvider(canvas.Canvas, Workbook, chartRect, pieOptions, pieOptions.SeriesOptions, series.Options[-1], series.Options[i], i, PngOptimizer, series.DataValues.Length))
           
                        canvas.DrawAndFillBeziers(null, null, pe1, tmp1, SetEllipsize(t, s, innerRadius, r1 * holeSize / 100, r2, r2, startAngle, end), true);

                    // The next slice starts where this one ended, so the slices cover the circle
                    // without gaps.
                    startAngle = end;
                }
            }
        }

        /// <summary>
        /// True for Any, AutoPie and Automatic, false for every other position.
        /// </summary>
        private static bool LeftBalance(TDataLabelPosition position)
        {
            return position == TDataLabelPosition.Any || position == TDataLabelPosition.AutoPie || position == TDataLabelPosition.Automatic;
        }

        /// <summary>
        /// Rotates point around center and flips y, so positive angles turn counterclockwise on a
        /// y-down screen. With center (0,0), point (0,-1) straight above, and angle -pi/2 (cos 0,
        /// sin -1), the result is (1,0), so negative angles turn clockwise.
        /// </summary>
        public static TPointF TestReplace(TPointF center, double sinAngle, double cosAngle, TPointF point)
        {
            return new TPointF(
                center.X + (point.X - center.X) * cosAngle - (center.Y - point.Y) * sinAngle,
                center.Y - ((point.X - center.X) * sinAngle + (center.Y - point.Y) * cosAngle));
        }

        /// <summary>
        /// Draws one radar series inside the largest square centred in chartRect. blanks counts the
        /// slots used so far, whether by a point or a break. Breaks are flagged in tmpGoBack at
        /// their slot, and one extra slot is reserved to close the shape. Filled series also return
        /// their final points through points.
        /// </summary>
        private void TestScope(ExcelChart chart, ChartSeries series, TAxisCanvas canvas, TUIRectangle chartRect, TChartOptions chartOptions, TChartRadarStyle radarStyle, TAxisInfo categoryAxis, TAxisInfo valueAxis, bool filled, int pointCount, ref TPointF[] points, TPointLabels labels, TSeriesMarkersList markers)
        {
            if (series == null || series.DataValues == null) return;

            TPointF s = new TPointF((chartRect.Left + chartRect.Right) / 2, (chartRect.Top + chartRect.Bottom) / 2);
            double r = Math.Min(chartRect.Width, chartRect.Height);
            TUIRectangle rect = new TUIRectangle(s.X - r / 2, s.Y - r / 2, r, r);
            double radarH = rect.Height;

            bool[] tmpGoBack = null;

            //valpoints include 1 point for the autolink so we get the autoclosed line.
            TPointF[] valPoints = new TPointF[pointCount + 1];
            int[] realIndexes = new int[valPoints.Length];
            for (int i = 0; i < realIndexes.Length; i++)
            {
                realIndexes[i] = -1;
            }

            int blanks = 0;
            // These start at opposite edges of the square, so after the loop realBottom holds the
            // smallest stored y and realTop the largest.
            double realTop = rect.Top;
            double realBottom = rect.Bottom;
            bool anyInvert = false;
            for (int i = 0; i < pointCount; i++)
            {
                double count = (pointCount > 0) ? pointCount : 1;
                // Spoke i lies i/pointCount of a turn from the top, negative so that TestReplace
                // turns it clockwise; 4 points give 0, -pi/2, -pi and -3pi/2. A reversed category
                // axis flips the sign.
                double angle = -(i / count) * (2 * Math.PI);
                if (categoryAxis.Reversed) angle = -angle;
                double cosAngle = Math.Cos(angle);
                double sinAngle = Math.Sin(angle);

                int tmpBlanks = blanks;
                double a = 0, b = 0;

                // Categories past the end of the data stop the loop, and a line series also flags
                // a break at index i.
                if (i >= series.DataValues.Length)
                {
                    if (filled) break;
                    if (tmpGoBack == null) tmpGoBack = new bool[valPoints.Length];
                    tmpGoBack[i] = true;
                    break;
                }

                if (filled || !ForwardChar1(series.DataValues[i]))
                {

                    if (series.DataValues[i] == null || ForwardChar1(series.DataValues[i]))
                    {
                        // Interpolated skips the cell without using a slot, so the line joins its
                        // neighbours. NotPlotted puts a filled point at the axis minimum, which is
                        // the centre. A line series instead flags a break and stores no point.
                        // Other settings leave a at 0.
                        switch (chart.PlotEmptyCells)
                        {

                            case TPlotEmptyCells.Interpolated:
                                continue;
                            case TPlotEmptyCells.NotPlotted:
                                if (filled)
                                {
                                    a = valueAxis.ScaledMin;
                                    break;

                                }
                                if (tmpGoBack == null) tmpGoBack = new bool[valPoints.Length];
                                tmpGoBack[tmpBlanks] = true;
                                blanks++;
                                continue;

                        }
                    }
                    else if (series.DataValues[i] is double)
                    {
                        b = Convert.ToDouble(series.DataValues[i], CultureInfo.CurrentCulture);
                        a = valueAxis.ToAxisScale(b);

                        // On a log axis a zero or negative value becomes infinity or NaN and is
                        // turned into a break.
                        if (double.IsNaN(a) || double.IsInfinity(a))
                        {
                            if (tmpGoBack == null) tmpGoBack = new bool[valPoints.Length];
                            tmpGoBack[tmpBlanks] = true;
                            blanks++;
                            continue;
                        }
                    }

                    // d is measured down from the top of the square: the maximum gives 0, the rim,
                    // and the minimum gives half the height, the centre. With min 0, max 100,
                    // height 200 and value 50, d is 50, halfway out. A reversed value axis puts
                    // the minimum on the rim.
                    double d = (valueAxis.ScaledMax - a) * radarH / (valueAxis.ScaledMax - valueAxis.ScaledMin) / 2;
                    if (valueAxis.Reversed) d = (-valueAxis.ScaledMin + a) * radarH / (valueAxis.ScaledMax - valueAxis.ScaledMin) / 2;

                    TPointF tmp = new TPointF(s.X, rect.Top + d);

                    valPoints[tmpBlanks] = TestReplace(s, sinAngle, cosAngle, tmp);
                    realIndexes[tmpBlanks] = i;

                    if (labels != null)
                    {

                        TPointLabel id = labels[i];
                        bool isRealLabel = id != null;
                        if (!isRealLabel) id = labels[-1];


                        if (id != null && !id.Label.LabelOptions.Deleted)
                        {
                            bool pinned;
                            ChartLineOptions so;
                            GetLeaseState(labels, id, out pinned, out so);


                            if (isRealLabel)
                            {
                                ResolveOrThrow(id, valPoints[tmpBlanks], canvas.LocalClipRect, canvas.ClipRect, rect, cosAngle, sinAngle, Zoom);


                                id.RealTrace = null;
                                id.ScriptPipeline = null;
                                id.Pinned = pinned;
                                id.SlowOperations = so;
                                id.PointPosition = valPoints[tmpBlanks];
                            }
                            else
                            {
                                TPointLabel tmpChart = new TPointLabel(TUIRectangle.Empty, id.Label, 0, pinned, so);
                                ResolveOrThrow(tmpChart, valPoints[tmpBlanks], canvas.LocalClipRect, canvas.ClipRect, rect, cosAngle, sinAngle, Zoom);
                                labels.AddLabel(i, tmpChart);
                                tmpChart.RealTrace = null;
                                tmpChart.ScriptPipeline = null;
                                tmpChart.PointPosition = valPoints[tmpBlanks];
                            }
                        }
                    }

                    if (valPoints[tmpBlanks].Y < realBottom) realBottom = valPoints[tmpBlanks].Y;

                    if (valPoints[tmpBlanks].Y > realTop) realTop = valPoints[tmpBlanks].Y;
                    blanks++;

                    if (BuildLambda(chartOptions.ChangeColorsOnEachSeries, series.Options[i]))
                        anyInvert = true;
                }
            }

            // The closing segment back to the first point is added only when slot 0 is not a
            // break.
            int closeSeries = tmpGoBack != null && tmpGoBack.Length > 0 && tmpGoBack[0] ? 0 : 1;

            // With 5 categories and 3 used slots, a line array shrinks to 4, while a filled array
            // keeps its length and copies slot 2 into slots 3 and 4.
            if (blanks + closeSeries < valPoints.Length)
            {
                if (!filled)
                {
                    TPointF[] tmpPoints = valPoints;
                    valPoints = new TPointF[blanks + closeSeries];
                    Array.Copy(tmpPoints, valPoints, valPoints.Length);
                }
                else
                {
                    for (int i = blanks; i < pointCount; i++)
                    {
                        int bl = blanks > 0 ? (blanks - 1) : 0;
                        valPoints[i] = valPoints[bl];
                    }
                }
            }

            TPointFormat like = StdErrWriter.GetPointFormat(chartOptions, -1, series);
            using (TUIPen pe1 = TestFalseFalse(chartOptions, chartOptions.SeriesOptions, like.SeriesOptions, like.PointOptions, like.SeriesNumber, filled, like.SeriesCount))
            {


                // Writes the closing copy of the first point into the final slot, which the
                // trimming or padding above left free.
                if (closeSeries > 0)
                {
                    valPoints[valPoints.Length - 1].X = valPoints[0].X;
                    valPoints[valPoints.Length - 1].Y = valPoints[0].Y;
                }

                if (filled)
                {
                    points = valPoints;
                    TUIRectangle clipR = rect;
                    // The fill brush covers the vertical span the points actually reach when that
                    // span is non-empty, and the whole square otherwise.
                    if (realBottom < realTop) clipR = new TUIRectangle(rect.Left, realBottom, rect.Width, realTop - realBottom);

                    using (TUIBrush tmp1 = OpenIdProvider(canvas.Canvas, Workbook, clipR, chartOptions, chartOptions.SeriesOptions, like.SeriesOptions, like.PointOptions, like.SeriesNumber, PngOptimizer, like.SeriesCount))
                        ExecuteAsGet(canvas, null, null, pe1, tmp1, valPoints, tmpGoBack);
                }
                else
                {
                    TestEditAlpha2(series, canvas, chartOptions, null, null, filled, pe1, valPoints, tmpGoBack, anyInvert, null, true);

                    // Markers are added only for the Marker style and when more than one slot
                    // exists; the range passed stops before the closing copy.
                    if (radarStyle == TChartRadarStyle.Marker && valPoints.Length > 1)
                        markers.Add(new TSeriesMarkers(series, null,
                            OnClickDock(valPoints, 0, valPoints.Length - 1 - closeSeries), tmpGoBack, chartOptions, null, null));
                }

            }
        }

        private static readonly double Inited = 0.0005;

	}
}
