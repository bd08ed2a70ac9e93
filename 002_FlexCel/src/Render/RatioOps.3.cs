/*
 * Computes where a chart's plot area goes by cutting space from the chart box, first for the
 * title, legend and axis titles, then for the axis labels. The labels are measured by drawing them
 * into throwaway ActionLog recorders. CreateMargin drives the path: PlusTest, SetAcl and
 * Create2DArray trim the rectangle, and AddBefore measures the axes through ToJsonString,
 * TryFocusImpl and TodayAt. It then adds gaps and squares the rectangle for radar or pie charts.
 * The measuring passes share the class's Archive, DbLock and NavPage3 members and the caller's
 * axisLabelCache, and they write line counts back onto the axes. The remaining methods number
 * series categories and paint the chart background and plot frame.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class RatioOps : ParentType
    {
        /// <summary>
        /// Returns the height the title takes at the top. It returns 0 when there is no title, when
        /// it is deleted, has no text options, may overlap the chart or has no position. Otherwise
        /// it is Y2 times the chart box height plus the DelayStatus gap. For example, Y2 = 0.1 on a
        /// box 300 high gives 30 + DelayStatus.
        /// </summary>
        private static double ToSentenceCase(TDataLabel title, TUIRectangle chartBox, TUIRectangle plotBox, NoopConsumer textRenderer, ToDoUtterances spacing, TFlxChartFont defaultFont)
        {
            if (title == null) return 0;

            if (title.LabelOptions == null || title.LabelOptions.Deleted) return 0;
            if (title.TextOptions == null) return 0;

            if (title.LabelOptions.CanOverlapWithChart) return 0;
            if (!title.PositionZeroBased.HasValue) return 0;

            // The gap is added only when Y2 is not zero, so a title with no height reserves
            // nothing.
            double middle = title.PositionZeroBased.Value.Y2 == 0.0 ? 0 : spacing.DelayStatus;
            return title.PositionZeroBased.Value.Y2 * chartBox.Height + middle;
        }

        /// <summary>
        /// Returns the final plot rectangle. With an automatic layout the rectangle grows to
        /// whatever the title, legend, axis titles and labels leave free. With a manual layout it
        /// is placed from the stored relative rectangle and then only trimmed for axis labels.
        /// </summary>
        private TUIRectangle CreateMargin(UnknownType context, TChartPlotArea plotArea, TChartAxis[] axes, RpcTypes[] xAxes, RpcTypes[] yAxes, ref TUIRectangle chartBox, FileFormat legend, NoopConsumer textRenderer, TDataLabel title, ref object[][] axisLabelCache, ToDoUtterances spacing, TChartOptions[] options, TDataLabel dataLabels, TFlxChartFont defaultFont, TFlxChartFont axisTitleFont, TUIRectangle chartArea)
        {
            TUIRectangle plotRect;
            TUIRectangle autoBounds = TUIRectangle.Empty;
            // The layout is automatic when there is no plot area object at all, not just when its
            // position says so.
            bool isAutomatic = plotArea == null || plotArea.Position.IsAutomatic;
            TUIRectangle limitBounds;

            if (isAutomatic) //Can expand as much as possible
            {
                plotRect = PlusTest(chartBox, title, spacing);
                plotRect = SetAcl(plotRect, spacing, legend);
                // autoBounds keeps the rectangle after the title and legend are cut but before the
                // axis titles are. AddBefore and IdentityTest2 compare edges against it later.
                autoBounds = plotRect;
                plotRect = Create2DArray(chartBox, plotRect, chartArea, textRenderer, xAxes, yAxes, spacing, axisTitleFont);
                limitBounds = plotRect;
            }
            else
            {
                // A manual layout is measured against the chart box when RectangleStartsAtZero is
                // set, and against the chart area otherwise.
                TUIRectangle plotMaxSize = plotArea.Position.RectangleStartsAtZero ? chartBox : chartArea;
                TChartRelativeRectangle r = plotArea.Position.Rectangle;


                // In Factor mode X2 is used as is. Otherwise it is mapped by X2*2 - 1, so 0.8
                // becomes 0.6, and anything under 0.5 goes negative and is clamped to 0.
                double xFactor = r.WidthMode == TChartLayoutMode.Factor ? r.X2 : r.X2*2 - 1;
                if (xFactor < 0)
                    xFactor = 0;

                double yFactor = r.HeightMode == TChartLayoutMode.Factor ? r.Y2 : r.Y2*2 - 1;
                if (yFactor < 0)
                    yFactor = 0;

                // The origin is offset by half the unused share on each axis. A width of 500 with
                // xFactor 0.6 puts p.X at Left + 100.
                TPointF p = new TPointF(plotMaxSize.Left + plotMaxSize.Width * (1 - xFactor) / 2,
                    plotMaxSize.Top + plotMaxSize.Height * (1 - yFactor) / 2);

                plotRect = r.CalcRect(p, plotMaxSize);

                // A manual rectangle may reach outside the chart box, so it is cut back to it
                // before the axes are measured.
                plotRect = TestComparing(plotRect, chartBox);

                // With an Outer layout target, the stored rectangle bounds the axis labels too.
                // The labels are therefore carved from inside it first, with no gaps and an empty
                // autoBounds.
                if (plotArea.Position.LayoutTarget == TChartLayoutTarget.Outer)
                {
                    plotRect = AddBefore(context, axes, xAxes, yAxes, textRenderer, ref axisLabelCache, spacing, plotRect, plotRect, TUIRectangle.Empty, false, plotRect);
                }

                limitBounds = chartBox;
            }

            // This second pass always adds gaps. Automatic layouts are limited by the rectangle
            // left after the axis titles, and manual ones by the chart box.
            plotRect = AddBefore(context, axes, xAxes, yAxes, textRenderer, ref axisLabelCache, spacing, limitBounds, plotRect, autoBounds, true, chartArea);

            if (isAutomatic)
                plotRect = IdentityTest2(autoBounds, plotRect, spacing.OnSerialized);

            // RequestImage is applied in both modes, so radar charts are squared even when placed
            // by hand.
            plotRect = RequestImage(options, plotRect.X, plotRect.Y, plotRect.Right, plotRect.Bottom);

            // Pie squaring applies only to automatic layouts, so a hand-placed pie keeps its
            // stored shape.
            if (isAutomatic)
            {
                plotRect = SerializeInto(options, dataLabels, plotRect);
            }
            return plotRect;
        }

        /// <summary>
        /// Returns rect unchanged when it already lies inside bounds, and otherwise their
        /// edge-by-edge overlap. A rect spanning 10..200 in bounds 0..150 becomes 10..150.
        /// </summary>
        private static TUIRectangle TestComparing(TUIRectangle rect, TUIRectangle bounds)
        {
            if (rect.Left >= bounds.Left && rect.Right <= bounds.Right && rect.Top >= bounds.Top && rect.Bottom <= bounds.Bottom)
                return rect;

            return TUIRectangle.FromLTRB(Math.Max(rect.Left, bounds.Left), Math.Max(rect.Top, bounds.Top), Math.Min(rect.Right, bounds.Right), Math.Min(rect.Bottom, bounds.Bottom));
        }

        /// <summary>
        /// Shrinks plotArea so that the measured axis area plus RollbackCalled fits. Each edge
        /// moves only inward, and only when the measured edge lies more than RollbackCalled inside
        /// the current one.
        /// </summary>
        private TUIRectangle AddBefore(UnknownType context, TChartAxis[] axes, RpcTypes[] xAxes, RpcTypes[] yAxes, NoopConsumer textRenderer, ref object[][] axisLabelCache, ToDoUtterances spacing, TUIRectangle outerBounds, TUIRectangle plotArea, TUIRectangle autoBounds, bool addGaps, TUIRectangle visualPlotArea)
        {
            TUIRectangle ret = plotArea;
            // Without both axis arrays nothing is measured and plotArea comes back as is.
            if (xAxes != null && yAxes != null)
            {
                TUIRectangle axesBounds = ToJsonString(context, outerBounds, plotArea, axes, textRenderer, ref axisLabelCache, spacing, visualPlotArea, xAxes, yAxes);

                // Example: ret.X 50, axesBounds.X 80 and RollbackCalled 5 give 75 > 50, so the
                // left edge moves to 75 before any gap.
                if (axesBounds.X - spacing.RollbackCalled > ret.X)
                {
                    double newLeft = axesBounds.X - spacing.RollbackCalled;
                    if (addGaps)
                    {
                        // The gap depends on whether this edge still touches the outer limit. It
                        // is IsCancelled when it does and ActiveElements otherwise; the vertical
                        // edges use SpaRoom12 and SomeValuefff the same way.
                        if (autoBounds.Left == outerBounds.Left)
                            newLeft += spacing.IsCancelled;
                        else
                            newLeft += spacing.ActiveElements;
                    }
                    // The right edge is read before X changes so that Width can be recomputed to
                    // leave that edge where it was.
                    double right = ret.Right;
                    ret.X = newLeft;
                    ret.Width = right - newLeft;
                }

                if (axesBounds.Y - spacing.RollbackCalled > ret.Y)
                {
                    double newTop = axesBounds.Y - spacing.RollbackCalled;
                    if (addGaps)
                    {
                        if (autoBounds.Top == outerBounds.Top)
                            newTop += spacing.SpaRoom12;
                        else
                            newTop += spacing.SomeValuefff;
                    }
                    // Same as on the left: the bottom edge is held fixed while the top moves.
                    double bottom = ret.Bottom;
                    ret.Y = newTop;
                    ret.Height = bottom - newTop;
                }

                if (axesBounds.Right + spacing.RollbackCalled < ret.Right)
                {
                    // The width is set so that Right lands at axesBounds.Right + RollbackCalled,
                    // and any gap is then taken off it.
                    ret.Width = axesBounds.Right + spacing.RollbackCalled - ret.X;
                    if (addGaps)
                    {
                        if (autoBounds.Right == outerBounds.Right)
                            ret.Width -= spacing.IsCancelled;
                        else
                            ret.Width -= spacing.ActiveElements;
                    }
                }

                if (axesBounds.Bottom + spacing.RollbackCalled < ret.Bottom)
                {
                    ret.Height = axesBounds.Bottom + spacing.RollbackCalled - ret.Y;
                    if (addGaps)
                    {
                        if (autoBounds.Bottom == outerBounds.Bottom)
                            ret.Height -= spacing.SpaRoom12;
                        else
                            ret.Height -= spacing.SomeValuefff;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Insets, by gap, each edge that is still within 1 unit of autoBounds, meaning the axis
        /// passes did not push it. A left edge at 100.4 against an autoBounds left of 100 moves to
        /// 100.4 + gap.
        /// </summary>
        private static TUIRectangle IdentityTest2(TUIRectangle autoBounds, TUIRectangle plotArea, double gap)
        {
            double leftGap = Math.Abs(plotArea.Left - autoBounds.Left) < 1 ? gap : 0;
            double topGap = Math.Abs(plotArea.Top - autoBounds.Top) < 1 ? gap : 0;
            double rightGap = Math.Abs(plotArea.Right - autoBounds.Right) < 1 ? gap : 0;
            double bottomGap = Math.Abs(plotArea.Bottom - autoBounds.Bottom) < 1 ? gap : 0;

            return TUIRectangle.FromLTRB(plotArea.Left + leftGap, plotArea.Top + topGap, plotArea.Right - rightGap, plotArea.Bottom - bottomGap);
        }

        /// <summary>
        /// When there are no axes to measure, plotArea is returned unchanged.
        /// </summary>
        private TUIRectangle ToJsonString(UnknownType context, TUIRectangle outerBounds, TUIRectangle plotArea, TChartAxis[] axes, NoopConsumer textRenderer, ref object[][] axisLabelCache, ToDoUtterances spacing, TUIRectangle visualPlotArea, RpcTypes[] xAxes, RpcTypes[] yAxes)
        {
            TUIRectangle ret = plotArea;
            if (axes != null && axes.Length != 0)
            {
                ret = TryFocusImpl(context, axes, textRenderer, ret, outerBounds, ref axisLabelCache, visualPlotArea, xAxes, yAxes);
            }
            return ret;
        }

        /// <summary>
        /// The first radar or radar-area entry turns the rectangle into a square centred on it by
        /// trimming the longer side. A 400 by 300 rectangle loses 50 on the left and 50 on the
        /// right. With no radar entry the edges pass through as given.
        /// </summary>
        private static TUIRectangle RequestImage(TChartOptions[] options, double left, double top, double right, double bottom)
        {
            for (int i = 0; i < options.Length; i++)
            {
                TChartType chartType = options[i].ChartType;
                if (chartType == TChartType.Radar || chartType == TChartType.RadarArea)
                {
                    double width = Math.Abs(right - left);
                    double height = Math.Abs(bottom - top);
                    if (width > height)
                    {
                        left += (width - height) / 2;
                        right -= (width - height) / 2;
                    }
                    else
                    {
                        top += (height - width) / 2;
                        bottom -= (height - width) / 2;
                    }
                    return TUIRectangle.FromLTRB(left, top, right, bottom);
                }
            }

            return TUIRectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Squares the plot area only when some option is a pie. That holds when there is more than
        /// one chart type group, or when the single group's data labels are doughnut-related or
        /// positioned default, AutoPie or Outside.
        /// </summary>
        private static TUIRectangle SerializeInto(TChartOptions[] options, TDataLabel dataLabels, TUIRectangle plotArea)
        {
            bool hasPie, hasDoughnut;
            FindDetail(options, out hasPie, out hasDoughnut);
            if (!hasPie) return plotArea;

            // With several groups the pie is squared whatever its labels say; with one group and
            // no data labels it is left as is.
            bool makeSquare = options.Length > 1;
            if (!makeSquare && dataLabels != null && dataLabels.LabelOptions != null)
            {
                TDataLabelPosition position = dataLabels.LabelOptions.Position;
                if (hasDoughnut || position == default(TDataLabelPosition) || position == TDataLabelPosition.AutoPie || position == TDataLabelPosition.Outside)
                {
                    makeSquare = true;
                }
            }

            if (makeSquare) return GetFieldSig(plotArea);
            return plotArea;
        }

        private static TUIRectangle GetFieldSig(TUIRectangle plotArea)
        {
            // Absolute values keep a rectangle with a reversed side from giving a negative size.
            double width = Math.Abs(plotArea.Width);
            double height = Math.Abs(plotArea.Height);
            // Size comes from the shorter side. A side of 400 gives 347.2, offset by 26.4 along
            // that side. The square is centred, so it stays inside the plot area.
            double size = Math.Min(width, height) * 0.875 - 2.8;
            // Sides under 3.2 would give a negative size, so it is clamped to 0.
            if (size < 0)
                size = 0;

            return new TUIRectangle(plotArea.X + (width - size) / 2, plotArea.Y + (height - size) / 2, size, size);
        }

        /// <summary>
        /// Scans the options for a Pie chart type and, among those, for a TPieChartOptions marked
        /// IsDoughnut. It stops as soon as both flags are set. A doughnut only counts when its type
        /// is Pie.
        /// </summary>
        private static void FindDetail(TChartOptions[] options, out bool hasPie, out bool hasDoughnut)
        {
            hasPie = false;
            hasDoughnut = false;
            for (int i = 0; i < options.Length; i++)
            {
                if (options[i].ChartType == TChartType.Pie)
                {
                    hasPie = true;
                    TPieChartOptions pieOptions = options[i] as TPieChartOptions;
                    if (pieOptions != null && pieOptions.IsDoughnut)
                        hasDoughnut = true;
                }

                if (hasPie && hasDoughnut) return;
            }
        }

        /// <summary>
        /// Measures every axis by laying it out around a point in the middle of outerBounds and
        /// then trims plotArea so that the drawn labels fit inside outerBounds. The label line
        /// counts found are copied back to the caller's axes.
        /// </summary>
        private TUIRectangle TryFocusImpl(UnknownType context, TChartAxis[] axes, NoopConsumer textRenderer, TUIRectangle plotArea, TUIRectangle outerBounds, ref object[][] axisLabelCache, TUIRectangle visualPlotArea, RpcTypes[] xAxes, RpcTypes[] yAxes)
        {
            RpcTypes[] measuredX, measuredY;
            int[] axisIndexes, crossIndexes;

            // center starts at the middle of outerBounds but keeps its full size. Outer
            // (0,0,400,300) gives (200,150,400,300), whose right edge is at 600.
            TUIRectangle center = new TUIRectangle(outerBounds.X + outerBounds.Width / 2, outerBounds.Y + outerBounds.Height / 2, outerBounds.Width, outerBounds.Height);
            // CheckBytes fills axisIndexes, measuredY, crossIndexes and axisLabelCache.
            // ToggleBookmark then needs axisIndexes and measuredY to build measuredX, so this
            // order is required.
            CheckBytes(center, context, textRenderer.DownFilename, textRenderer.Cres1, textRenderer.AuthInfo, axes, out axisIndexes, out measuredY, out crossIndexes, ref axisLabelCache);
            ToggleBookmark(center, context, textRenderer.DownFilename, textRenderer.Cres1, textRenderer.AuthInfo, axes, axisIndexes, measuredY, out measuredX);

            TUIRectangle ret = plotArea;
            // measureBounds has twice the outer size from the same top-left corner. In the example
            // above it is (0,0,800,600), which contains the whole of center.
            TUIRectangle measureBounds = new TUIRectangle(outerBounds.Left, outerBounds.Top, outerBounds.Width * 2, outerBounds.Height * 2);
            // The measuredX axes are measured against measuredY as cross axes first, and then the
            // other way round. Each pass only narrows the result of the one before.
            ret = TodayAt(context, outerBounds, measureBounds, visualPlotArea, measuredX, center, measuredY, ret);
            ret = TodayAt(context, outerBounds, measureBounds, visualPlotArea, measuredY, center, measuredX, ret);

            // Line counts are copied by index and stop at the shorter of the two arrays.
            if (xAxes != null && measuredX != null)
            {
                for (int i = 0; i < Math.Min(xAxes.Length, measuredX.Length); i++)
                {
                    xAxes[i].CbLines = measuredX[i].CbLines;
                }
            }

            if (yAxes != null && measuredY != null)
            {
                for (int i = 0; i < Math.Min(yAxes.Length, measuredY.Length); i++)
                {
                    yAxes[i].CbLines = measuredY[i].CbLines;
                }
            }

            return ret;
        }

        /// <summary>
        /// Each axis whose VECTOR flag is set is drawn into a fresh ActionLog and ListItem over
        /// measureBounds. The drawn extent then narrows the rectangle horizontally and vertically.
        /// </summary>
        private TUIRectangle TodayAt(UnknownType context, TUIRectangle outerBounds, TUIRectangle measureBounds, TUIRectangle visualPlotArea, RpcTypes[] axesToMeasure, TUIRectangle center, RpcTypes[] crossAxes, TUIRectangle plotArea)
        {
            TUIRectangle ret = plotArea;
            for (int i = 0; i < axesToMeasure.Length; i++)
            {
                if (axesToMeasure[i].VECTOR)
                {
                    ActionLog measurer = new ActionLog(Archive);
                    ListItem measureChart = new ListItem(measurer, measureBounds, DbLock, visualPlotArea, NavPage3);
                    TUIRectangle axisCenter = center;
                    // Cross axes are paired by index and clamped to the last one, so with 3 axes
                    // and 2 cross axes the third axis uses cross axis 1.
                    BinaryGcd(context, axesToMeasure[i], crossAxes[Math.Min(i, crossAxes.Length - 1)], measureBounds, measureChart, axisCenter);

                    // The 0.1-sized rectangles sit at the middle of outerBounds. NDCBottomTest
                    // reads only Left and Right of the first one, and Forward1 reads only Top and
                    // Bottom of the second, so the edges cannot cross the centre.
                    ret = NDCBottomTest(ret, outerBounds, measurer.AssertData(), axisCenter, new TUIRectangle((outerBounds.Left + outerBounds.Right) / 2, 0, 0.1, 0.1));
                    ret = Forward1(ret, outerBounds, measurer.AssertData(), axisCenter, new TUIRectangle(0, (outerBounds.Top + outerBounds.Bottom) / 2, 0.1, 0.1));
                }
            }
            return ret;
        }

        /// <summary>
        /// Trims current horizontally by how far the drawing spilled past center, with 0.01 added.
        /// The left edge never goes past minimum.Left, the right never goes below minimum.Right,
        /// and neither edge moves outward. Example: outer 0..400, center.Left 200 and drawn.Left
        /// 170 give left 30.01; a current left of 10 then becomes 30.01.
        /// </summary>
        private static TUIRectangle NDCBottomTest(TUIRectangle current, TUIRectangle outerBounds, TUIRectangle drawnBounds, TUIRectangle center, TUIRectangle minimum)
        {
            // An empty drawing means nothing to fit, so current is kept.
            if (drawnBounds.Width == 0 || drawnBounds.Height == 0) return current;

            double left = outerBounds.X;
            double right = outerBounds.Right;

            double overflow = center.Left - drawnBounds.Left + 0.01;
            if (overflow > 0)
                left = outerBounds.Left + overflow;
            if (left > minimum.Left)
                left = minimum.Left;
            if (left < current.Left)
                left = current.Left;

            overflow = drawnBounds.Right - center.Right + 0.01;
            if (overflow > 0)
                right = outerBounds.Right - overflow;
            if (right < minimum.Right)
                right = minimum.Right;
            if (right > current.Right)
                right = current.Right;

            // Only X and Width change; Y and Height come from current.
            return new TUIRectangle(left, current.Y, right - left, current.Height);
        }

        /// <summary>
        /// Vertical twin of NDCBottomTest. It trims top and bottom by how far the drawing spilled
        /// past center, capped at the centre and never moving outward.
        /// </summary>
        private static TUIRectangle Forward1(TUIRectangle current, TUIRectangle outerBounds, TUIRectangle drawnBounds, TUIRectangle center, TUIRectangle minimum)
        {
            if (drawnBounds.Width == 0 || drawnBounds.Height == 0) return current;

            double top = outerBounds.Y;
            double bottom = outerBounds.Bottom;

            double overflow = center.Top - drawnBounds.Top + 0.01;
            if (overflow > 0)
                top = outerBounds.Top + overflow;
            if (top > minimum.Top)
                top = minimum.Top;
            if (top < current.Top)
                top = current.Top;

            overflow = drawnBounds.Bottom - center.Bottom + 0.01;
            if (overflow > 0)
                bottom = outerBounds.Bottom - overflow;
            if (bottom < minimum.Bottom)
                bottom = minimum.Bottom;
            if (bottom > current.Bottom)
                bottom = current.Bottom;

            return new TUIRectangle(current.X, top, current.Width, bottom - top);
        }

        /// <summary>
        /// Lays the axis out repeatedly, because each pass may change CbLines and the next pass
        /// depends on it. It stops when the count repeats or after 4 passes, since iterations is
        /// tested only after it is incremented.
        /// </summary>
        private void BinaryGcd(UnknownType context, RpcTypes axis, RpcTypes crossAxis, TUIRectangle measureBounds, ListItem chart, TUIRectangle center)
        {
            // Starting from 0 makes the first pass independent of counts left over from earlier
            // layouts.
            axis.CbLines = 0;
            int iterations = 0;
            int previousLines;
            do
            {
                previousLines = axis.CbLines;
                ResetDatabase(chart, measureBounds, center, context, axis, crossAxis, null, true, true, true);
                iterations++;
            }
            while (previousLines != axis.CbLines && iterations <= 3);
        }

        /// <summary>
        /// Cuts the title's height plus the DelayStatus gap from the top of the chart box. Titles
        /// that may overlap, or that have no position, leave the box unchanged.
        /// </summary>
        private static TUIRectangle PlusTest(TUIRectangle chartBox, TDataLabel title, ToDoUtterances spacing)
        {
            if (title == null || (title.LabelOptions != null && title.LabelOptions.CanOverlapWithChart) || !title.PositionZeroBased.HasValue)
                return chartBox;

            TUIRectangle titleRect = title.PositionZeroBased.Value.CalcRect(new TPointF(0, 0), chartBox);
            if (titleRect.Height > 0)
                titleRect.Height += spacing.DelayStatus;

            return Matching(chartBox, titleRect, TChartLegendPos.Top, 0);
        }

        /// <summary>
        /// The titles of the x axes are cut first and those of the y axes after, and only when both
        /// axis arrays exist.
        /// </summary>
        private TUIRectangle Create2DArray(TUIRectangle chartBox, TUIRectangle plotArea, TUIRectangle chartArea, NoopConsumer textRenderer, RpcTypes[] xAxes, RpcTypes[] yAxes, ToDoUtterances spacing, TFlxChartFont axisTitleFont)
        {
            TUIRectangle ret = plotArea;
            if (xAxes != null && yAxes != null)
            {
                ret = ChangeData(textRenderer, xAxes, yAxes, ret, chartArea, spacing, axisTitleFont);
                ret = ChangeData(textRenderer, yAxes, xAxes, ret, chartArea, spacing, axisTitleFont);
            }
            return ret;
        }

        /// <summary>
        /// Each axis whose VECTOR flag is set cuts its title from plotArea in turn, paired with a
        /// cross axis clamped to the last index as in TodayAt.
        /// </summary>
        private TUIRectangle ChangeData(NoopConsumer textRenderer, RpcTypes[] axesToMeasure, RpcTypes[] crossAxes, TUIRectangle plotArea, TUIRectangle chartArea, ToDoUtterances spacing, TFlxChartFont axisTitleFont)
        {
            for (int i = 0; i < axesToMeasure.Length; i++)
            {
                if (axesToMeasure[i].VECTOR)
                {
                    plotArea = TryGetArity(plotArea, chartArea, textRenderer, axesToMeasure[i], crossAxes[Math.Min(i, crossAxes.Length - 1)], spacing, axisTitleFont);
                }
            }
            return plotArea;
        }

        /// <summary>
        /// Measures the axis title, stores its drawn bounds in axis.MacroKey, and cuts that size
        /// from the side Stylize picks, with the NoSpellCheck gap.
        /// </summary>
        private TUIRectangle TryGetArity(TUIRectangle plotArea, TUIRectangle chartArea, NoopConsumer textRenderer, RpcTypes axis, RpcTypes crossAxis, ToDoUtterances spacing, TFlxChartFont axisTitleFont)
        {
            if (axis.ServerUserKey == null || (axis.ServerUserKey.LabelOptions != null && axis.ServerUserKey.LabelOptions.CanOverlapWithChart))
                return plotArea;

            axis.MacroKey = TestWhereBNot(plotArea, axis.ServerUserKey, textRenderer, "Axis Title", axisTitleFont, chartArea);
            return Matching(plotArea, axis.MacroKey, Stylize(axis, crossAxis), spacing.NoSpellCheck);
        }

        /// <summary>
        /// NonExactMatch picks a horizontal side, Top or Bottom; otherwise a vertical one, Left or
        /// Right. The side is Bottom or Left when the cross axis's ColBegin and Occupancy flags
        /// agree, and Top or Right when they differ.
        /// </summary>
        private static TChartLegendPos Stylize(RpcTypes axis, RpcTypes crossAxis)
        {
            if (axis.NonExactMatch)
            {
                if (crossAxis.ColBegin)
                {
                    if (crossAxis.Occupancy) return TChartLegendPos.Bottom;
                    return TChartLegendPos.Top;
                }
                if (crossAxis.Occupancy) return TChartLegendPos.Top;
                return TChartLegendPos.Bottom;
            }

            if (crossAxis.ColBegin)
            {
                if (crossAxis.Occupancy) return TChartLegendPos.Left;
                return TChartLegendPos.Right;
            }
            if (crossAxis.Occupancy) return TChartLegendPos.Right;
            return TChartLegendPos.Left;
        }

        /// <summary>
        /// Draws the title into a throwaway ActionLog over a box resized for its rotation and
        /// returns the bounds that were actually drawn.
        /// </summary>
        private TUIRectangle TestWhereBNot(TUIRectangle plotArea, TDataLabel title, NoopConsumer textRenderer, string titleName, TFlxChartFont font, TUIRectangle chartArea)
        {
            ActionLog measurer = new ActionLog(Archive);
            TUIRectangle titleBounds = WriteToSync(title, plotArea);
            ListItem measureChart = new ListItem(measurer, titleBounds, DbLock, chartArea, NavPage3);
            textRenderer.StartReaders(measurer, measureChart);
            textRenderer.CreateKeyInput(titleBounds);
            textRenderer.GetRandomBit(title, titleName, font, textRenderer.BadSignature, true);
            return measurer.AssertData();
        }

        /// <summary>
        /// Blends width and height by the rotation angle. A 200 by 20 box becomes 20 by 200 at 90
        /// degrees and 110 by 110 at 45.
        /// </summary>
        private static TUIRectangle WriteToSync(TDataLabel title, TUIRectangle bounds)
        {
            if (title == null || title.TextOptions == null) return bounds;

            bool isVertical;
            double angle = JTokenType.HeaderKeyPress(title.TextOptions.Rotation.GetValueOrDefault(), out isVertical, false);
            // An angle of 0 keeps the box as is.
            if (angle == 0) return bounds;

            double swapFactor = 1 - Math.Abs(angle / 90);
            double keepFactor = Math.Abs(angle / 90);
            return new TUIRectangle(bounds.Left, bounds.Top, bounds.Width * swapFactor + bounds.Height * keepFactor, bounds.Height * swapFactor + bounds.Width * keepFactor);
        }

        /// <summary>
        /// Cuts the legend's bounds from the side the legend reports, with the EventEntryHTML gap.
        /// </summary>
        private static TUIRectangle SetAcl(TUIRectangle plotArea, ToDoUtterances spacing, FileFormat legend)
        {
            TUIRectangle legendBounds = legend.VisitAccessor();
            TChartLegendPos placement = legend.WithFlags();

            return Matching(plotArea, legendBounds, placement, spacing.EventEntryHTML);
        }

        /// <summary>
        /// Removes item's size plus gap from one side of bounds. An item with zero width or height,
        /// or NotDocked or unknown placement, leaves bounds unchanged.
        /// </summary>
        private static TUIRectangle Matching(TUIRectangle bounds, TUIRectangle item, TChartLegendPos placement, double gap)
        {
            if (item.Width == 0 || item.Height == 0) return bounds;

            switch (placement)
            {
                case TChartLegendPos.Bottom:
                    return TUIRectangle.FromLTRB(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom - item.Height - gap);

                case TChartLegendPos.Corner:
                    // A corner item no taller than a third of the bounds is cut from both the top
                    // and the right. In bounds 300 high an item 80 high qualifies, while one 120
                    // high is cut only from the right.
                    if (item.Height <= bounds.Height / 3)
                        return TUIRectangle.FromLTRB(bounds.Left, bounds.Top + item.Height + gap, bounds.Right - item.Width - gap, bounds.Bottom);
                    return TUIRectangle.FromLTRB(bounds.Left, bounds.Top, bounds.Right - item.Width - gap, bounds.Bottom);

                case TChartLegendPos.Top:
                    return TUIRectangle.FromLTRB(bounds.Left, bounds.Top + item.Height + gap, bounds.Right, bounds.Bottom);

                case TChartLegendPos.Right:
                    return TUIRectangle.FromLTRB(bounds.Left, bounds.Top, bounds.Right - item.Width - gap, bounds.Bottom);

                case TChartLegendPos.Left:
                    return TUIRectangle.FromLTRB(bounds.Left + item.Width + gap, bounds.Top, bounds.Right, bounds.Bottom);

                case TChartLegendPos.NotDocked:
                default:
                    return bounds;
            }
        }

        /// <summary>
        /// Returns true when any category is a string or TRichString, and false when there are no
        /// categories.
        /// </summary>
        private static bool TestHourShift(ChartSeries ser)
        {
            if (ser.CategoriesValues == null) return false;
            for (int i = 0; i < ser.CategoriesValues.Length; i++)
            {
                if ((ser.CategoriesValues[i] is string || ser.CategoriesValues[i] is TRichString)) return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces missing or text categories with the 1-based numbers 1.0, 2.0 and so on. When
        /// there are no categories but there are data values, it makes one category per value.
        /// </summary>
        private static void Reduce(ChartSeries ser)
        {
            if (ser.CategoriesValues == null && ser.DataValues != null)
            {
                ser.CategoriesValues = new object[ser.DataValues.Length];
                for (int i = 0; i < ser.CategoriesValues.Length; i++)
                {
                    ser.CategoriesValues[i] = (double)(i + 1);
                }
                return;
            }
            if (TestHourShift(ser))
            {
                // Nulls at the end are kept while all other entries are numbered.
                // ["a","b",null,null] becomes [1,2,null,null], but ["a",null,"c"] becomes [1,2,3]
                // because the inner null comes after a value in the backward scan.
                bool trailingNulls = true;
                for (int i = ser.CategoriesValues.Length - 1; i >= 0; i--)
                {
                    if (!(trailingNulls && ser.CategoriesValues[i] == null))
                    {
                        trailingNulls = false;
                        ser.CategoriesValues[i] = (double)(i + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Paints the chart background over DbLock, with white fill and black outline by default
        /// and rounded corners when asked. It then clips all later drawing to that area.
        /// </summary>
        private void NewLine(ExcelChart chart)
        {
            if (chart.Background != null)
            {
                using (TUIBrush b = PopulateForm(Archive, SeqNoComparer, DbLock, chart.Background, Colors.White, TChartStyleEntry.SkillMode))
                using (TUIPen pen = GetTimeout(chart.Background, Colors.Black, TChartStyleEntry.SkillMode))
                {
                    if (chart.Background.RoundedCorners)
                        HueFixture.MetaWraps2(Archive, DbLock, TClippingStyle.None, 0.1, b, pen);
                    else
                    {
                        Archive.FillRectangle(b, DbLock);
                        Archive.DrawRectangle(pen, DbLock.Left, DbLock.Top, DbLock.Width, DbLock.Height);
                    }
                }
            }

            // Clipping is set even when there is no background to paint.
            Archive.SetClipReplace(NormalIf3(DbLock));

        }


        /// <summary>
        /// Fills the plot frame over chart.ColonAssign on chart.AfterTaskAdded. It does nothing
        /// when there is no plot area or no frame options.
        /// </summary>
        private void ApplyNavigator(ListItem chart, TChartPlotArea area)
        {
            if (area != null && area.ChartFrameOptions != null)
            {
                using (TUIBrush b = PopulateForm(chart.AfterTaskAdded, SeqNoComparer, chart.ColonAssign, area.ChartFrameOptions, TUIColor.Empty, TChartStyleEntry.StrictMode))
                {
                    chart.InSearch2(null, null, b, chart.ColonAssign);
                }
            }
        }

        /// <summary>
        /// ya is processed before xa. Each call gets its own fresh list and runs only when that
        /// argument's VECTOR flag is set.
        /// </summary>
        private void ToSnapshot(ListItem chart, RpcTypes xa, RpcTypes ya)
        {
            if (ya.VECTOR)
            {
                List<double> y3lengths = new List<double>();
                MakeMemberName(chart, ya, xa, ya.UsingVariable, y3lengths, SeqNoComparer.OptionsDates1904);
            }
            if (xa.VECTOR)
            {
                List<double> y3lengths = new List<double>();
                MakeMemberName(chart, xa, ya, xa.UsingVariable, y3lengths, SeqNoComparer.OptionsDates1904);
            }
        }

        /// <summary>
        /// Outlines chart.ColonAssign with the frame's pen, black by default, whenever a plot area
        /// exists.
        /// </summary>
        private void PerformCall(ListItem chart, TChartPlotArea area)
        {
            if (area != null)
            {
                using (TUIPen pen = GetTimeout(area.ChartFrameOptions, Colors.Black, TChartStyleEntry.StrictMode))
                {
                    chart.AfterTaskAdded.DrawRectangle(pen, chart.ColonAssign.Left, chart.ColonAssign.Top, chart.ColonAssign.Width, chart.ColonAssign.Height);
                }
            }
        }


    }
}
