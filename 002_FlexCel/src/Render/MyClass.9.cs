/*
 * Computes pie and radar geometry and passes shapes, brushes and label placements to a
 * ColorsFixture canvas. IsExpired totals a series first, then turns each value into a slice sweep,
 * a slice center and a label position before drawing the slice. PrimitiveVoid places each value on
 * a spoke of a square centered in the chart rectangle, using a FavoriteSite axis for range and log
 * conversion. It then records gaps for empty cells, closes the polygon, and either fills it or
 * draws lines and queues markers.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    partial class MyClass : BooleanExpr
    {
        /// <summary>
        /// Places a point at radius times CodeWrite along the angle and picks alignments by
        /// direction; limit is sin 45° ≈ 0.707. Within 45° of horizontal, alignment depends on the
        /// side: Pascal when cos &gt; 0, otherwise ChunkEdge. Nearer vertical, it uses Pascal with
        /// horizontalOffset = (1 - cos/limit)/2, which runs from 0 to 1, so angle π/2 gives 0.5.
        /// The vertical choice mirrors this with sin and cos swapped.
        /// </summary>
        static void BeforeMethod(double centerX, double centerY, double radius, double angle, out TUIRectangle position, out Input1CheckerA horizontalAlign,
            out CV_CFL_CODE verticalAlign, out double horizontalOffset, out double verticalOffset)
        {
            horizontalOffset = 0;
            verticalOffset = 0;
            var distance = radius * CodeWrite;
            var sin = Math.Sin(angle);
            var cos = Math.Cos(angle);

            var limit = Math.Sin(Math.PI / 4);
            position = new TUIRectangle(centerX + distance * cos, centerY + distance * sin, 0, 0);
            if (Math.Abs(sin) < limit)
            {
                if (cos > 0) horizontalAlign = Input1CheckerA.Pascal;
                else horizontalAlign = Input1CheckerA.ChunkEdge;
            }
            else
            {
                horizontalAlign = Input1CheckerA.Pascal;
                horizontalOffset = (1 - cos / limit) / 2;
            }

            if (Math.Abs(cos) < limit)
            {
                if (sin > 0) verticalAlign = CV_CFL_CODE.Impersonation;
                else verticalAlign = CV_CFL_CODE.Parrot;
            }
            else
            {
                verticalAlign = CV_CFL_CODE.Impersonation;
                verticalOffset = (1 - sin / limit) / 2;
            }
        }

        /// <summary>
        /// Centers the label halfway across the ring; inner 40 and outer 100 put it at radius 70.
        /// </summary>
        static void TestSetAll(JsPack label, double centerX, double centerY, double innerRadius, double outerRadius, double angle)
        {
            var radius = (outerRadius + innerRadius) / 2;
            label.FormBoundary = new Logging(new TUIRectangle(centerX + radius * Math.Cos(angle), centerY + radius * Math.Sin(angle), 0, 0));
            label.FinallyExpr = Input1CheckerA.ClosesExprs;
            label.XmlData = CV_CFL_CODE.Critical;
        }

        /// <summary>
        /// Centers the label at four fifths of the radius, so radius 100 puts it 80 from the
        /// center.
        /// </summary>
        static void AttachDragDrop(JsPack label, double centerX, double centerY, double radius, double angle)
        {
            var distance = radius * 4.0 / 5.0;
            label.FormBoundary = new Logging(new TUIRectangle(centerX + distance * Math.Cos(angle), centerY + distance * Math.Sin(angle), 0, 0));
            label.FinallyExpr = Input1CheckerA.ClosesExprs;
            label.XmlData = CV_CFL_CODE.Critical;
        }

        void IsExpired(ChartSeries series, ExcelChart chart, ColorsFixture canvas, TUIRectangle chartRect, TPieChartOptions pieOptions, double widthPercent, double radiusPercent,
            bool useSliceOptions, SqlDataContext labels)
        {
            if (series == null || series.DataValues == null || series.DataValues.Length == 0) return;

            double Total = 0;
            for (int i = 0; i < series.DataValues.Length; i++)
            {
                var v = TriggerResumed(series, i);
                Total += v;
            }

            // A zero total would make every slice fraction a division by zero, so nothing is
            // drawn.
            if (Total == 0) return;

            // FirstSliceAngle is in degrees, and subtracting 90 makes 0 start at -π/2. Slices then
            // sweep toward increasing angles.
            double angle = (pieOptions.FirstSliceAngle - 90) * Math.PI / 180;
            var cx = chartRect.Left + chartRect.Width / 2;
            var cy = chartRect.Top + chartRect.Height / 2;

            var heightBase = Math.Min(chartRect.Width / 2, chartRect.Height / 2);

            double maxSliceDistance = 0;
            // The slice explosion comes from the chart-wide pie options. For xlsx charts or
            // non-doughnut pies, it is replaced by the series group options at index -1.
            if (pieOptions.SeriesOptions != null && pieOptions.SeriesOptions.PieOptions != null) maxSliceDistance = pieOptions.SeriesOptions.PieOptions.SliceDistance;
            if (series.Options != null)
            {
                if (chart.IsXlsxChart || !pieOptions.IsDoughnut)
                {
                    var gso = series.Options[-1];
                    if (gso != null && gso.PieOptions != null)
                        maxSliceDistance = gso.PieOptions.SliceDistance;
                }
            }

            // Shrinks the radius so exploded slices still fit: half-size 100 with distance 25
            // gives 80.
            var heightDivider = heightBase / (1 + maxSliceDistance / 100.0);
            var height = heightDivider;

            // widthPercent is taken as a percentage of that radius, so 50 with radius 80 gives 40.
            var effWidth = widthPercent * heightDivider / 100;

            for (int i = 0; i < series.DataValues.Length; i++)
            {
                using (var p = PageRight(pieOptions, pieOptions.SeriesOptions, series.Options[-1], series.Options[i], i, true, series.DataValues.Length))
                {
                    var v = TriggerResumed(series, i);

                    // Each slice sweeps its share of 2π; 25 out of a total of 100 spans π/2.
                    double nextAngle = angle + v / Total * 2 * Math.PI;

                    double cxt, cyt;
                    // Slice options reach AddAfterStop only when useSliceOptions is set.
                    // AddAfterStop derives the slice center cxt, cyt from the sweep's mid angle.
                    ChartSeriesOptions so = useSliceOptions ? CurrentSearch1(pieOptions.SeriesOptions, series.Options, i) : null;
                    AddAfterStop(cx, cy, so, (angle + nextAngle) / 2, heightDivider * radiusPercent / 100, out cxt, out cyt);

                    if (labels != null)
                    {
                        // A per-point label is updated in place. Otherwise, the group label at
                        // index -1 serves as a template for a new JsPack registered under i, so
                        // the shared group entry is not moved.
                        var li = labels[i];
                        var nonGroupItem = li != null;
                        if (li == null) li = labels[-1];
                        if (li != null && !li.ForceOneLine.LabelOptions.Deleted)
                        {
                            bool overlap;
                            ChartLineOptions dropLineOptions;
                            GetOverlap(labels, li, out overlap, out dropLineOptions);

                            if (nonGroupItem)
                            {
                                IsDeleted(li, cxt, cyt, heightDivider * radiusPercent / 100, effWidth, angle, nextAngle, canvas.AutoMapper, canvas.Newline, ColorDodgeOp, chartRect);
                                li.RandomBytes = v / Total;
                                li.Chars = overlap;
                                li.ButtonReset = dropLineOptions;
                            }
                            else
                            {
                                var dl = new JsPack(TUIRectangle.Empty, li.ForceOneLine, 0, overlap, dropLineOptions);
                                IsDeleted(dl, cxt, cyt, heightDivider * radiusPercent / 100, effWidth, angle, nextAngle, canvas.AutoMapper, canvas.Newline, ColorDodgeOp, chartRect);
                                labels.OnPreVisiting(i, dl);
                                dl.RandomBytes = v / Total;
                            }
                        }
                    }
                    using (var b = OnLogout(canvas.Rocket, TimeRange, chartRect, pieOptions, pieOptions.SeriesOptions, series.Options[-1], series.Options[i], i, LinkTo, series.DataValues.Length))
                    {
                        canvas.AddEntries(null, null, p, b, StructComplex(cxt, cyt, heightDivider * radiusPercent / 100, height * radiusPercent / 100, effWidth, effWidth, angle, nextAngle), true);
                        // Advancing after drawing makes the next slice start where this one ended.
                        angle = nextAngle;
                    }
                }
            }
        }

        private static bool GetToolbar(TDataLabelPosition position)
        {
            return position == TDataLabelPosition.Any
                || position == TDataLabelPosition.AutoPie
                || position == TDataLabelPosition.Automatic;
        }

        static readonly double SwitchType = .0005;

        /// <summary>
        /// Rotates point about center using a precomputed sin and cos, measuring Y upward and
        /// converting back. Center (0,0), point (0,-1), sin 1 and cos 0 give (-1,0): a
        /// counterclockwise quarter turn on a Y-down canvas.
        /// </summary>
        public static TPointF SplitName(TPointF center, double sin, double cos, TPointF point)
        {
            return new TPointF(center.X + (point.X - center.X) * cos - (center.Y - point.Y) * sin,
                center.Y - ((point.X - center.X) * sin + (center.Y - point.Y) * cos));
        }

        void PrimitiveVoid(ExcelChart chart, ChartSeries series, ColorsFixture canvas, TUIRectangle chartRect, TChartOptions chartOptions, TChartRadarStyle radarStyle,
            FavoriteSite xAxis, FavoriteSite yAxis, bool filled, int pointCount, ref TPointF[] filledPoints, SqlDataContext labels, Negotiator markers)
        {
            if (series == null || series.DataValues == null) return;

            var Origin = new TPointF((chartRect.Left + chartRect.Right) / 2, (chartRect.Top + chartRect.Bottom) / 2);

            var Diagonal = Math.Min(chartRect.Width, chartRect.Height);

            var workRect = new TUIRectangle(Origin.X - Diagonal / 2.0, Origin.Y - Diagonal / 2.0, Diagonal, Diagonal);

            double height = workRect.Height;

            bool[] emptyPoints = null;

            // One extra slot holds the copy of the first point that closes the polygon.
            var intPoints = new TPointF[pointCount + 1];
            var colIndex = new int[intPoints.Length];
            for (int i = 0; i < colIndex.Length; i++)
            {
                colIndex[i] = -1;
            }

            int actualPoints = 0;
            // min starts at the bottom and max at the top, so the first placed point replaces
            // both. They end as the vertical extent used for the fill brush.
            var max = workRect.Top;
            var min = workRect.Bottom;

            bool variedColors = false;

            for (int i = 0; i < pointCount; i++)
            {
                var iacross = pointCount > 0 ? pointCount : 1;
                // Spoke i sits at -(i/pointCount)·2π, so 4 points use 0, -π/2, -π and -3π/2.
                var at = -((double)i / iacross) * 2 * Math.PI;

                if (xAxis.ModifierTable) at = -at;

                var cosat = Math.Cos(at);
                var sinat = Math.Sin(at);

                // ipoint is the next free slot rather than i, so skipped values take no slot and
                // later points shift down.
                var ipoint = actualPoints;


                var symbolValue = 0.0;
                var rawValue = 0.0;
                if (i >= series.DataValues.Length)
                {
                    // Past the end of the data, an unfilled series marks a gap; either way the
                    // loop stops.
                    if (filled) break;

                    if (emptyPoints == null) emptyPoints = new bool[intPoints.Length];
                    emptyPoints[i] = true;
                    break;
                }

                if (!filled && MapAliases(series.DataValues[i])) continue;

                if (series.DataValues[i] == null || MapAliases(series.DataValues[i]))
                {
                    // Interpolated drops the point so its neighbours join. NotPlotted uses the
                    // axis minimum for filled series and otherwise consumes a slot as a gap. Other
                    // settings fall through with value 0.
                    switch (chart.PlotEmptyCells)
                    {
                        case TPlotEmptyCells.Interpolated:
                            continue;
                        case TPlotEmptyCells.NotPlotted:
                            if (filled)
                            {
                                symbolValue = yAxis.LastResult;
                                break;
                            }

                            if (emptyPoints == null) emptyPoints = new bool[intPoints.Length];
                            emptyPoints[ipoint] = true;
                            actualPoints++;
                            continue;
                        default:
                            break;
                    }
                }
                else if (series.DataValues[i] is double)
                {
                    // In log mode, zero or negative values become infinite or NaN and are recorded
                    // as gaps.
                    rawValue = Convert.ToDouble(series.DataValues[i], System.Globalization.CultureInfo.CurrentCulture);
                    symbolValue = yAxis.DeleteEvent(rawValue);
                    if (double.IsNaN(symbolValue) || double.IsInfinity(symbolValue))
                    {
                        if (emptyPoints == null) emptyPoints = new bool[intPoints.Length];
                        emptyPoints[ipoint] = true;
                        actualPoints++;
                        continue;
                    }
                }

                // len is measured inward from the top of the square: the axis maximum gives 0 and
                // the minimum gives height/2. Range 0..10, height 200 and value 5 give len =
                // 5·200/10/2 = 50. A reversed axis measures from the minimum instead.
                var len = (yAxis.OffsetTable - symbolValue) * height / (yAxis.OffsetTable - yAxis.LastResult) / 2;
                if (yAxis.ModifierTable) len = (-yAxis.LastResult + symbolValue) * height / (yAxis.OffsetTable - yAxis.LastResult) / 2;

                var len2 = new TPointF(Origin.X, workRect.Top + len);
                intPoints[ipoint] = SplitName(Origin, sinat, cosat, len2);
                colIndex[ipoint] = i;

                if (labels != null)
                {
                    var li = labels[i];
                    var nonGroupItem = li != null;
                    if (li == null) li = labels[-1];
                    if (li != null && !li.ForceOneLine.LabelOptions.Deleted)
                    {
                        bool overlap;
                        ChartLineOptions dropLineOptions;
                        GetOverlap(labels, li, out overlap, out dropLineOptions);

                        if (nonGroupItem)
                        {
                            GetMethodGroup(li, intPoints[ipoint], canvas.AutoMapper, canvas.Newline, workRect, cosat, sinat, Vruler);
                            li.InEmacs = null;
                            li.CheckPeriodMs = null;
                            li.Chars = overlap;
                            li.ButtonReset = dropLineOptions;
                            li.ValuesOnlyMask = intPoints[ipoint];
                        }
                        else
                        {
                            var dl = new JsPack(TUIRectangle.Empty, li.ForceOneLine, 0, overlap, dropLineOptions);
                            GetMethodGroup(dl, intPoints[ipoint], canvas.AutoMapper, canvas.Newline, workRect, cosat, sinat, Vruler);
                            labels.OnPreVisiting(i, dl);
                            dl.InEmacs = null;
                            dl.CheckPeriodMs = null;
                            dl.ValuesOnlyMask = intPoints[ipoint];
                        }
                    }
                }

                if (intPoints[ipoint].Y < min) min = intPoints[ipoint].Y;
                if (intPoints[ipoint].Y > max) max = intPoints[ipoint].Y;

                actualPoints++;

                // Once any point qualifies, the whole line is drawn with varied colours.
                if (GlobalSelector(chartOptions.ChangeColorsOnEachSeries, series.Options[i]))
                    variedColors = true;
            }

            // The polygon is closed only when the first slot is not a gap.
            var closePoint = (emptyPoints != null && emptyPoints.Length > 0 && emptyPoints[0]) ? 0 : 1;
            // Unfilled series are trimmed to the placed points plus the closing slot, so 3 placed
            // of 5 leaves 4 slots. Filled series repeat the last placed point, or slot 0 if none
            // was placed.
            if (actualPoints + closePoint < intPoints.Length)
            {
                if (!filled)
                {
                    var intPoints2 = new TPointF[actualPoints + closePoint];
                    Array.Copy(intPoints, 0, intPoints2, 0, intPoints2.Length);
                    intPoints = intPoints2;
                }
                else
                {
                    for (int i = actualPoints; i < pointCount; ++i)
                    {
                        int j = actualPoints > 0 ? actualPoints - 1 : 0;
                        intPoints[i] = intPoints[j];
                    }
                }

            }

            HelpOption groupOptions = ExitCode.ImportedType(chartOptions, -1, series);

            using (var p = PageRight(chartOptions, chartOptions.SeriesOptions, groupOptions.Disposing, groupOptions.Media, groupOptions.ArrayOfArrays, filled, groupOptions.CurrentRequest))
            {
                if (closePoint > 0)
                {
                    intPoints[intPoints.Length - 1].X = intPoints[0].X;
                    intPoints[intPoints.Length - 1].Y = intPoints[0].Y;
                }

                if (filled)
                {
                    filledPoints = intPoints;

                    var r = workRect;
                    // The brush spans the vertical extent reached. If no point was placed or all
                    // share one Y, it uses the whole square.
                    if (min < max)
                        r = new TUIRectangle(workRect.Left, min, workRect.Width, max - min);

                    using (var b = OnLogout(canvas.Rocket, TimeRange, r, chartOptions, chartOptions.SeriesOptions, groupOptions.Disposing, groupOptions.Media, groupOptions.ArrayOfArrays, LinkTo, groupOptions.CurrentRequest))
                    {
                        ColumnDouble(canvas, null, null, p, b, intPoints, emptyPoints);
                        // Filled series return here, so they get neither lines nor markers.
                        return;
                    }
                }

                Test3655Case2(series, canvas, chartOptions, null, null, filled, p, intPoints, emptyPoints, variedColors, null, true);

                if (radarStyle == TChartRadarStyle.Marker && intPoints.Length > 1)
                {
                    // The upper index stops before the closing copy, so no duplicate marker is
                    // queued.
                    markers.PushEach(new SimpleConstant(series, IsSatisfied(intPoints, 0, intPoints.Length - 1 - closePoint), chartOptions, null, null));
                }
            }
        }
    }
}
