/*
 * Draws a chart axis's gridlines, radar-style spokes and rings, and its tick labels onto a canvas.
 * For gridlines, IsKeyword runs Test3655Case2 up to three times. TestBsonString supplies the start
 * position, direction and pixel step, and AutoFromLoMdHi gives each next position. A shared sorted
 * list of values stops minor lines from being drawn where a major line falls. For labels,
 * ExpectAllNodes walks both axis sets. LoadNameStream and SetIdMember find where each axis sits,
 * RegisterVar steps through the ticks, and TrySettingId then fits the collected label grid in a
 * fixed sequence of passes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using FlexCel.Core;
using FlexCel.Render;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
    internal partial class BufferPool : BrushSorter
    {
        #region Gridlines
        /// <summary>
        /// Runs in three passes. The first major pass draws nothing and only records its values in
        /// drawnValues. The minor pass then draws only at values not yet recorded. Finally
        /// drawnValues is cleared and the major lines are drawn, so majors end up on top and minors
        /// skip their spots.
        /// </summary>
        private void IsKeyword(OcticonPath canvas, TypeNameObject axis, TypeNameObject otherAxis, double padding, List<double> drawnValues, bool dates1904)
        {
            // Axes without DbPathDescr get no gridlines at all.
            if (!axis.DbPathDescr) return;
            if (axis.Notice && axis.TokenParameter) return;
            if (axis.ConfirmMore != null && axis.ConfirmMore.MajorGridLines != null)
            {
                using (TUIPen forePen = GetLastLine(axis.ConfirmMore))
                {
                    if (forePen != null)
                        Test3655Case2(canvas, forePen, canvas.FireOnceNow, canvas.FireOnceNow, axis, otherAxis, axis.ApiKey, padding, drawnValues, dates1904, axis.Translations, false, false, MyBehavior.RoleIndexMask);
                }
            }

            if (axis.ConfirmMore != null && axis.ConfirmMore.MinorGridLines != null)
            {
                using (TUIPen backPen = Cancel1(axis.ConfirmMore))
                {
                    if (backPen != null)
                        Test3655Case2(canvas, backPen, canvas.FireOnceNow, canvas.FireOnceNow, axis, otherAxis, axis.Committer, padding, drawnValues, dates1904, axis.TryReadString, true, true, MyBehavior.RoleIndexMask);
                }
            }

            // The pen is fetched again because the first using block already disposed the earlier
            // one.
            if (axis.ConfirmMore != null && axis.ConfirmMore.MajorGridLines != null)
            {
                using (TUIPen forePen = GetLastLine(axis.ConfirmMore))
                {
                    if (forePen != null)
                    {
                        // Clearing here lets the major pass draw every major value, including
                        // those recorded during the first pass.
                        drawnValues.Clear();
                        Test3655Case2(canvas, forePen, canvas.FireOnceNow, canvas.FireOnceNow, axis, otherAxis, axis.ApiKey, padding, drawnValues, dates1904, axis.Translations, true, false, MyBehavior.RoleIndexMask);
                    }
                }
            }
        }

        /// <summary>
        /// Walks tick positions from the start outward by the step from TestBsonString. For each
        /// value it either draws or just records it in drawnValues, which must stay sorted
        /// ascending for BinarySearch.
        /// </summary>
        private static void Test3655Case2(OcticonPath canvas, TUIPen pen, TUIRectangle rectangle, TUIRectangle innerRect, TypeNameObject axis, TypeNameObject otherAxis, double unit, double padding, List<double> drawnValues, bool dates1904, TDateUnits dateUnits, bool drawLines, bool isMinor, MyBehavior style)
        {
            // A zero or negative unit would give a step that never advances, so nothing is drawn.
            if (unit <= 0) return;

            double Pos;
            int i;
            double X, LastMajor;
            TestBsonString(innerRect, axis, unit, isMinor, padding, out Pos, out i, out X, out LastMajor);

            // A NaN, infinite or zero step, or one pointing against the direction, would never
            // reach the end position, so the loop is not entered.
            if (Double.IsNaN(X) || Double.IsInfinity(X) || X == 0 || Math.Sign(X) != Math.Sign(i)) return;

            double Current = LastMajor;
            int ZeroBased = 0;
            // Multiplying by the direction (+1 or -1) lets one test serve both axes. On a vertical
            // axis with Bottom 200 and Top 100, the end is -100, so the loop runs while Current >=
            // 100 - LpszName.
            while (Current * i <= Pos + LpszName)
            {
                // v1 is the axis value of this step, used only as the duplicate key. When Writing
                // is set it is derived from TheInner and a whole-number step count, so a
                // fractional unit is truncated.
                double v1 = ZeroBased * unit;
                if (axis.Writing) v1 = UpdateDocument.ExitReadLock(axis.TheInner, dateUnits, ((int)unit) * ZeroBased, dates1904);

                // A negative result means v1 is not in the list, and ~m is where it belongs to
                // keep the list sorted.
                int m = drawnValues.BinarySearch(v1);

                // Minor lines on an AssertVar axis bypass the duplicate check and are neither
                // recorded nor skipped.
                if (isMinor && axis.AssertVar)
                {
                    if (drawLines)
                        EvaluateParams(canvas, pen, rectangle, innerRect, Current, axis, otherAxis, style);
                }
                else if (m < 0)
                {
                    drawnValues.Insert(~m, v1);
                    if (drawLines)
                        EvaluateParams(canvas, pen, rectangle, innerRect, Current, axis, otherAxis, style);
                }

                ZeroBased++;
                // Jabber caps the step count so a tiny step cannot loop without bound.
                if (ZeroBased > Jabber) break;
                Current = AutoFromLoMdHi(ref innerRect, axis, unit, padding, dates1904, i, X, LastMajor, ZeroBased, dateUnits, isMinor);
            }
        }

        /// <summary>
        /// Returns the pixel position of the index-th step after start. There are three cases. A
        /// Writing axis with a non-empty range maps a computed value linearly across the padded
        /// size. A minor AssertVar axis uses repeating sub-steps. Every other axis uses start plus
        /// index times increment.
        /// </summary>
        private static double AutoFromLoMdHi(ref TUIRectangle innerRect, TypeNameObject axis, double unit, double padding, bool dates1904, int direction, double increment, double start, int index, TDateUnits dateUnits, bool isMinor)
        {
            if (axis.Writing && axis.InnerRule > axis.TheInner)
            {
                double v0 = UpdateDocument.ExitReadLock(axis.TheInner, dateUnits, ((int)unit) * index, dates1904);

                double size = axis.Advapi32 ? innerRect.Width : innerRect.Height;

                size -= 2 * padding;

                // Linear map from TheInner..InnerRule onto the padded size. For example, width 400
                // and padding 10 give a size of 380; with range 0..100 and v0 25 the result is
                // start + 95 times the direction.
                return start + direction * (size * (v0 - axis.TheInner)) / (axis.InnerRule - axis.TheInner);
            }
            else if (axis.AssertVar & isMinor)
            {
                double dMax0 = axis.ChunksCount;

                double n = axis.EndNode(Math.Truncate(axis.LoadCodeFor(dMax0)));

                double dMax1 = axis.SrcPtrs - 1;
                // The index is split into a block number x0 and a position x1 that cycles
                // 1..dMax1. With SrcPtrs 10, indexes 1..9 give x1 1..9 and x0 0, then index 10
                // gives x1 1 and x0 1. Callers pass an index of 1 or more.
                double x1 = 1 + (index - 1) % dMax1;
                double x0 = Math.Truncate((index - 1) / dMax1);

                // c is the offset spanned by one whole block, so each block starts c further on.
                double c = axis.LoadCodeFor((dMax1 + 1) * axis.ChunksCount / n);

                return start + increment * (x0 * c + axis.LoadCodeFor(x1 * axis.ChunksCount / n));
            }
            else
                return start + increment * index;
        }

        /// <summary>
        /// Computes where stepping starts and ends, which way it moves, and the pixel step per
        /// unit. Horizontal (Advapi32) axes go left to right. Vertical axes go bottom to top, so
        /// their end is stored negated to match the direction-multiplied loop test.
        /// </summary>
        internal static void TestBsonString(TUIRectangle innerRect, TypeNameObject axis, double unit, bool isMinor, double padding, out double endPos, out int direction, out double increment, out double startPos)
        {
            double Ksize = axis.Advapi32 ? innerRect.Width : innerRect.Height;
            endPos = axis.Advapi32 ? innerRect.Right : -innerRect.Top;
            direction = axis.Advapi32 ? 1 : -1;
            startPos = axis.Advapi32 ? innerRect.Left : innerRect.Bottom;

            // With an empty range, the start moves to the middle and the step becomes twice the
            // size. For example, Left 0 and width 400 give a start of 200 and a step of 800, so
            // exactly one position is produced.
            if (axis.MaxDisplaySize == axis.MockTaskItems)
            {
                increment = direction * Ksize / 2;
                startPos += increment;
                increment *= 4;
                return;
            }

            // An inverted range or a zero unit yields a zero step, which every caller rejects.
            if (axis.MaxDisplaySize < axis.MockTaskItems || unit == 0)
            {
                increment = 0;
                return;
            }

            double diff = axis.MaxDisplaySize - axis.MockTaskItems;

            if (isMinor && axis.AssertVar)
            {
                // This step covers one range unit, not one unit-sized step, because AutoFromLoMdHi
                // multiplies it by its own computed offsets.
                increment = direction * (Ksize - 2 * padding) / diff;
                return;
            }

            // Pixels per step. For example, height 300, no padding, range 10 and unit 2 give -60.
            increment = direction * unit * (Ksize - 2 * padding) / diff;
            double maxIncrements = Ksize * direction;
            // Both sides are multiplied by the direction to compare magnitudes. The step is raised
            // to at least size/10000, so width 400 gives at least 0.04 and loops stay bounded.
            if (increment * direction < maxIncrements / 10000 * direction) increment = maxIncrements / 10000;
        }
        #endregion


        #region Radar gridlines
        /// <summary>
        /// Draws one gridline at position. On axes with Notice set it draws a radar form instead:
        /// spokes for horizontal axes, or a ring for vertical ones, chosen by style.
        /// </summary>
        private static void EvaluateParams(OcticonPath canvas, TUIPen pen, TUIRectangle rectangle, TUIRectangle innerRect, double position, TypeNameObject axis, TypeNameObject otherAxis, MyBehavior style)
        {
            if (axis.Advapi32)
            {
                if (axis.Notice)
                {
                    if (style == MyBehavior.Log4netLogger)
                    {
                        // The spoke count is the whole-number span of the range plus one, so
                        // TheInner 1 and InnerRule 6 give 6 spokes.
                        int n = (int)axis.InnerRule - (int)axis.TheInner + 1; WriteString(canvas, pen, innerRect, n);
                    }
                }
                else
                    canvas.TestToJson(axis, otherAxis, pen, position, innerRect.Top, position, innerRect.Bottom);
            }
            else
            {
                if (axis.Notice)
                {
                    // In this branch the count comes from otherAxis, since the rings sit on this
                    // axis but the spokes belong to the other one.
                    if (style == default(MyBehavior))
                    {
                        int n = (int)otherAxis.InnerRule - (int)otherAxis.TheInner + 1; SortDescending(canvas, n, axis.Notebooks, pen, rectangle, innerRect, position);
                    }
                    else if (style == MyBehavior.RoleIndexMask)
                    {
                        int n = (int)otherAxis.InnerRule - (int)otherAxis.TheInner + 1; ThrowIfFrozen(canvas, n, axis.Notebooks, pen, innerRect, position);
                    }
                }
                else
                    canvas.TestToJson(axis, otherAxis, pen, innerRect.Left, position, innerRect.Right, position);
            }
        }


        /// <summary>
        /// Draws count lines from the centre of rect. Each line ends at the top-centre point placed
        /// by IsUTF8 at angle i/count of a full turn, negated. For count 4 the angles are 0, -π/2,
        /// -π and -3π/2.
        /// </summary>
        private static void WriteString(OcticonPath canvas, TUIPen pen, TUIRectangle rect, int count)
        {
            TPointF center = new TPointF((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2); 
            for (int i = 0; i < count; i++)
            {
                double angle = -((double)i / (double)count) * 2 * Math.PI;

                double c = Math.Cos(angle);
                double s = Math.Sin(angle);

                TPointF p = new TPointF(center.X, rect.Top);

                TPointF lineEnd = IsUTF8(center, s, c, p);
                canvas.TestToJson(null, null, pen, center.X, center.Y, lineEnd.X, lineEnd.Y);
            }

        }

        /// <summary>
        /// Builds a closed polygon with n corners at the distance from the centre implied by
        /// position h. The extra array slot repeats the first point so DrawLines closes the shape.
        /// </summary>
        private static void ThrowIfFrozen(OcticonPath canvas, int n, bool fromTop, TUIPen pen, TUIRectangle rect, double h)
        {
            TPointF center = new TPointF((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2); 

            // Half the gap from the edge to h becomes the offset from the centre. For example, Top
            // 0, Bottom 200 and h 150 with fromTop false give v = 100 + (150-200)/2 = 75.
            double v = fromTop ? center.Y + (rect.Top - h) / 2 : center.Y + (h - rect.Bottom) / 2;


            TPointF start = new TPointF(center.X, v);

            TPointF[] points = new TPointF[n + 1];

            for (int i = 0; i < n; i++)
            {
                double angle = -((double)i / (double)n) * 2 * Math.PI;

                double c = Math.Cos(angle);
                double s = Math.Sin(angle);

                points[i] = IsUTF8(center, s, c, start);
            }

            points[points.Length - 1] = points[0];
            canvas.Writable.DrawLines(pen, points);
        }

        /// <summary>
        /// Draws count copies of a horizontal segment spanning innerRect's width at height v. Each
        /// copy is rotated about the outer rectangle's centre, which gives one straight edge per
        /// spoke.
        /// </summary>
        private static void SortDescending(OcticonPath canvas, int count, bool fromTop, TUIPen pen, TUIRectangle rectangle, TUIRectangle innerRect, double position)
        {
            TPointF center = new TPointF((rectangle.Left + rectangle.Right) / 2, (rectangle.Top + rectangle.Bottom) / 2); 

            double v = fromTop ? center.Y + (rectangle.Top - position) / 2 : center.Y + (position - rectangle.Bottom) / 2;

            TPointF start = new TPointF(innerRect.Left, v);
            TPointF end = new TPointF(start.X + innerRect.Width, start.Y);

            for (int i = 0; i < count; i++)
            {
                double angle = -((double)i / (double)count) * 2 * Math.PI;

                double c = Math.Cos(angle);
                double s = Math.Sin(angle);

                TPointF pStart = IsUTF8(center, s, c, start);
                TPointF pEnd = IsUTF8(center, s, c, end);
                canvas.Writable.DrawLine(pen, pStart.X, pStart.Y, pEnd.X, pEnd.Y);
            }
        }
        #endregion

        #region Label background
        /// <summary>
        /// Returns null unless the axis label settings exist and request an opaque background. The
        /// caller's using statement accepts null and disposes any brush that is built.
        /// </summary>
        private TUIBrush HandleMaximize(TUIRectangle rect, TChartPlotArea plotArea, TypeNameObject axis)
        {
            if (axis.ByReference == null || axis.ByReference.BackgroundMode != TBackgroundMode.Opaque) return null;
            if (axis.ByReference != null && axis.ByReference.LabelFill != null)
            {
                // An explicit label fill takes precedence. Otherwise the brush falls back to the
                // plot area's frame options with an empty colour.
                return HslFunction.SetColorBgra(rect, BottomPadding, BaseCommit, axis.ByReference.LabelFill.GetFill(BaseCommit), FoundIssues, null);
            }
            return ShouldBeOfType(BottomPadding, BaseCommit, rect, plotArea.ChartFrameOptions, TUIColor.Empty, RootContext.ImageIdField);
        }
        #endregion

        #region Axis labels
        /// <summary>
        /// Labels are drawn for each pair twice with the roles swapped, the other axes first. Both
        /// arrays are indexed together, so otherAxes must be at least as long as axes.
        /// </summary>
        private void ExpectAllNodes(OcticonPath canvas, TUIRectangle chartRect, TUIRectangle plotRect, UdtSym fontCache, TypeNameObject[] axes, TypeNameObject[] otherAxes, TChartPlotArea plotArea, bool drawLabels, bool drawAxisLines)
        {
            ResourceExists(canvas, chartRect, plotRect, fontCache, plotArea, otherAxes, axes, drawLabels, drawAxisLines);

            ResourceExists(canvas, chartRect, plotRect, fontCache, plotArea, axes, otherAxes, drawLabels, drawAxisLines);
        }

        /// <summary>
        /// Returns the coordinate where this axis line sits across the plot. The outputs give the
        /// label side, the side for tick marks, and the label coordinate, which Unregister may move
        /// to a plot edge.
        /// </summary>
        private static double SetIdMember(TUIRectangle rect, TypeNameObject axis, TypeNameObject otherAxis, out bool labelsAfter, out bool axisSide, out double labelPos)
        {
            labelsAfter = true;
            // When the other axis has CreateChunk and not Notice, the axis goes to the far edge
            // (Top or Right) and labels are placed before it.
            if (otherAxis.CreateChunk && !otherAxis.Notice)
            {
                labelsAfter = false;
                double LabelBottom = axis.Advapi32 ? rect.Top : rect.Right;
                axisSide = labelsAfter;
                labelPos = Unregister(rect, axis, LabelBottom, ref labelsAfter);
                return LabelBottom;
            }

            double desired = otherAxis.MockTaskItems;

            // When ReplyAction is set and Instantiate holds, the crossing value moves half a unit
            // back.
            if (otherAxis.ReplyAction != null && Instantiate(otherAxis)) desired -= 0.5;

            // m is the crossing's fraction of the other axis's range. For example, range 0..100
            // with MyCookie 25 gives m 0.25. It is 0 for an empty range or a Notice axis.
            double m = otherAxis.InnerRule == otherAxis.TheInner || otherAxis.Notice ? 0 : (otherAxis.MyCookie - desired) / (otherAxis.MaxDisplaySize - otherAxis.MockTaskItems);
            double start = axis.Advapi32 ? rect.Top : rect.Left;
            // Tracing the first branch with Bottom 300, Height 200, Pause 10 and m 0.25 gives 300
            // - 180*0.25 + 10 = 265.
            double end = axis.Advapi32 ? (rect.Bottom - (rect.Height - otherAxis.Pause * 2) * m + otherAxis.Pause) : (rect.Left + (rect.Width - otherAxis.Pause * 2) * m - otherAxis.Pause);

            if (axis.Notice)
            {
                if (axis.Advapi32)
                {
                    end = (rect.Top + rect.Bottom) / 2;
                }
                else
                {
                    end = (rect.Left + rect.Right) / 2;
                }
            }
            // The axis line never goes before Top or Left.
            if (end < start) end = start;
            // axisSide is captured before Unregister, so a label-position override does not move
            // the tick marks.
            axisSide = labelsAfter;
            labelPos = Unregister(rect, axis, end, ref labelsAfter);
            return end;
        }

        /// <summary>
        /// Applies the label position setting. LowEnd puts labels after the axis at Bottom or Left,
        /// and HighEnd puts them before it at Top or Right. Every other setting, and axes with
        /// Notice or no settings, keep the given position.
        /// </summary>
        private static double Unregister(TUIRectangle rect, TypeNameObject axis, double position, ref bool labelsAfter)
        {
            if (axis.ByReference != null && !axis.Notice)
                switch (axis.ByReference.LabelPosition)
                {
                    case TAxisLabelPosition.None:
                        break;
                    case TAxisLabelPosition.NextToAxis:
                        break;
                    case TAxisLabelPosition.LowEnd:
                        labelsAfter = true;
                        return axis.Advapi32 ? rect.Bottom : rect.Left;
                    case TAxisLabelPosition.HighEnd:
                        labelsAfter = false;
                        return axis.Advapi32 ? rect.Top : rect.Right;
                    default:
                        break;
                }
            return position;
        }

        /// <summary>
        /// Each axis gets its own background brush, which is disposed as soon as its labels are
        /// drawn.
        /// </summary>
        private void ResourceExists(OcticonPath canvas, TUIRectangle chartRect, TUIRectangle plotRect, UdtSym fontCache, TChartPlotArea plotArea, TypeNameObject[] axes, TypeNameObject[] otherAxes, bool drawLabels, bool drawAxisLines)
        {
            for (int i = 0; i < axes.Length; i++)
            {
                using (TUIBrush backBrush = HandleMaximize(plotRect, plotArea, axes[i]))
                {
                    LoadNameStream(canvas, chartRect, plotRect, fontCache, axes[i], otherAxes[i], backBrush, drawLabels, drawAxisLines, false);
                }
            }
        }

        /// <summary>
        /// Finds where the axis sits, optionally draws its line and tick marks, then draws the
        /// labels at the same step IsKeyword uses for major gridlines.
        /// </summary>
        private void LoadNameStream(OcticonPath canvas, TUIRectangle chartRect, TUIRectangle plotRect, UdtSym fontCache, TypeNameObject axis, TypeNameObject otherAxis, TUIBrush backBrush, bool drawLabels, bool drawAxisLines, bool labelFlag)
        {
            if (!axis.DbPathDescr) return;
            bool labelsAfter;
            bool axisSide;
            double labelPos;
            double LabelBottom = SetIdMember(plotRect, axis, otherAxis, out labelsAfter, out axisSide, out labelPos);

            // A NaN or infinite position comes from a degenerate range and would poison every
            // coordinate below.
            if (Double.IsNaN(LabelBottom) || Double.IsInfinity(LabelBottom)) return;

            TUIFont ft = fontCache.GetPageDetails(axis.CorrelationId.Font, FoundIssues);
            TUITextDecoration td = ExcelFont.ConvertTextDecoration(axis.CorrelationId.Font);
            // The measured height of one sample character sizes the tick marks in IsWindow and is
            // passed on for label layout.
            TUISize ts = canvas.ClearPageImpl(TTextAndUnicodeInfo.M, ft, null);

            if (!axis.RegisterType && drawAxisLines)
            {
                AsRedirect(canvas, plotRect, axis, otherAxis, LabelBottom);
                IsWindow(canvas, plotRect, axis, otherAxis, LabelBottom, ts.Height, axisSide, axis.Pause, BaseCommit.OptionsDates1904);
            }

            double needsDrawing = axis.ApiKey;
            // A TokenParameter axis that is not Writing is labelled at every step of 1, whatever
            // ApiKey holds.
            if (axis.TokenParameter && !axis.Writing) needsDrawing = 1;
            if (needsDrawing == 0) return;

            if (drawLabels)
            {
                RegisterVar(canvas, chartRect, plotRect, fontCache, axis, otherAxis, backBrush, needsDrawing, labelPos, LabelBottom, labelsAfter, ft, td, ts, labelFlag);
            }
        }

        /// <summary>
        /// Steps through the label positions, handing each to ValidPath. lastKey, lastSrcText and
        /// lastKeyC carry state from one label to the next. After the loop, the collected grid is
        /// fitted by TrySettingId.
        /// </summary>
        private void RegisterVar(OcticonPath canvas, TUIRectangle chartRect, TUIRectangle plotRect, UdtSym fontCache, TypeNameObject axis, TypeNameObject otherAxis, TUIBrush backBrush, double unit, double labelPos, double finalLabelPos, bool labelsAfter, TUIFont font, TUITextDecoration decoration, TUISize charSize, bool labelFlag)
        {
            string lastKey = "";
            string lastSrcText = "";
            TUIColor lastKeyC = TUIColor.Empty;
            // back is labelsAfter flipped when otherAxis.SetType is set; it becomes the reversed
            // flag for the grid passes.
            bool back = labelsAfter ^ otherAxis.SetType;

            double endPos;
            int direction;
            double increment, lastMajor;
            TestBsonString(plotRect, axis, unit, false, axis.Pause, out endPos, out direction, out increment, out lastMajor);

            // Vertical Notice axes start at the vertical centre with half the step, since their
            // labels cover only half the height.
            if (axis.Notice && !axis.Advapi32)
            {
                lastMajor = (plotRect.Top + plotRect.Bottom) / 2;
                increment /= 2;
            }
            if (Double.IsNaN(increment) || Double.IsInfinity(increment) || increment == 0 || Math.Sign(increment) != Math.Sign(direction)) return;

            double offset = 0;
            // Labels are shifted one padding into the plot only for non-empty ranges that are
            // Writing or pass the ReplyAction check.
            if (axis.InnerRule > axis.TheInner)
            {
                if (axis.Writing)
                    offset = axis.Pause * direction;
                else if (axis.ReplyAction != null && Instantiate(axis))
                    offset = axis.Pause * direction;
            }

            double Current = lastMajor + offset;

            NullableType[,] labels;
            
            bool hasLabels = GetArgArray(axis, unit, lastMajor, out labels);
            // v0 mirrors Current about lastMajor, so the first label's previous span is lastMajor
            // - offset.
            double v0 = 2 * lastMajor - Current;
            // OrTest is paired with Sanity1 in the finally block, so it is undone even on the
            // early return or an exception.
            canvas.OrTest();
            try{
            int minor = 0;
            while (Current * direction <= endPos + LpszName)
            {
                double v1 = AutoFromLoMdHi(ref plotRect, axis, unit, axis.Pause, BaseCommit.OptionsDates1904, direction, increment, lastMajor + offset, minor + 1, axis.Translations, false);
                double tcount = axis.TCount;

                // lastColumn is the last column of LastValue, 0 when there is none, and -1 when
                // GetArgArray produced no grid.
                int lastColumn = axis.LastValue == null ? 0 : axis.LastValue.GetLength(1) - 1;
                if (!hasLabels) lastColumn = -1;

                // x is the space up to the next tick. A horizontal Notice axis uses a fixed 1/2.5
                // of the plot width instead.
                double x = axis.Notice && axis.Advapi32 ? plotRect.Width / 2.5 : v1 - Current;
                ValidPath(canvas, fontCache, chartRect, plotRect, axis, otherAxis, backBrush, labelPos, labelsAfter, font, decoration, charSize,
                    Current, minor, lastColumn, unit, x, ref lastKey, ref lastSrcText, ref lastKeyC, labelFlag);

                // If ValidPath changed TCount, the rest of this pass is abandoned and the grid
                // passes are skipped.
                if (axis.TCount != tcount) return;

                if (hasLabels) GetEvenNumbers(axis, lastColumn, minor, labels, v0, Current);

                minor++;
                v0 = Current;
                Current = v1;
                if (minor > Jabber) break;
            }
            TrySettingId(plotRect, finalLabelPos, labelsAfter, back, axis, otherAxis, canvas, labels, fontCache, chartRect, charSize, font, backBrush, decoration);
            }finally{canvas.Sanity1();}
        }

        /// <summary>
        /// Runs the grid passes in order: fit each label's box, then ResumeTrigger, GetGacPath,
        /// ItemStar1 and RunGateCount. Each later pass works on the boxes filled in by the earlier
        /// ones.
        /// </summary>
        private void TrySettingId(TUIRectangle plotRect, double labelPos, bool labelsAfter, bool reversed, TypeNameObject axis, TypeNameObject otherAxis, OcticonPath canvas, NullableType[,] labels, UdtSym fontCache, TUIRectangle chartRect, TUISize charSize, TUIFont font, TUIBrush backBrush, TUITextDecoration decoration)
        {
            if (labels == null) return;

            AddAttributes(plotRect, labelsAfter, reversed, axis, otherAxis, canvas, labels, fontCache, chartRect, charSize, font);
            ResumeTrigger(reversed, axis.Advapi32, labels, font, charSize);
            GetGacPath(axis, chartRect, canvas, labels, backBrush);
            ItemStar1(font, decoration, chartRect, fontCache, canvas, labels, axis.Advapi32);
            RunGateCount(plotRect, reversed, axis, otherAxis, canvas, labels, labelPos);
        }

        /// <summary>
        /// For each label with text, stretches its box to meet the neighbour that PrintArgs
        /// returns. It then lays the text out inside that box and copies the resulting extent back
        /// across the axis. The grid's last column is never visited.
        /// </summary>
        private void AddAttributes(TUIRectangle plotRect, bool labelsAfter, bool reversed, TypeNameObject axis, TypeNameObject otherAxis, OcticonPath canvas, NullableType[,] labels, UdtSym fontCache, TUIRectangle chartRect, TUISize charSize, TUIFont font)
        {
            for (int ii = 0; ii < labels.GetLength(0);ii++)
                for (int jj = 0; jj < labels.GetLength(1) - 1;jj++)
                {
                    if (ii < labels.GetLength(0) && !string.IsNullOrEmpty(labels[ii, jj].InNSVar))
                    {
                        if (axis.Advapi32)
                        {
                            #region Left to right
                            // A Left of zero is treated as not yet placed, and the label is
                            // skipped.
                            if (labels[ii, jj].Transactional.Left != 0)
                            {
                                labels[ii, jj].Transactional.Width = PrintArgs(axis.Advapi32, plotRect, labels, ii, jj).Left - labels[ii,jj].Transactional.Left;
                                // The line the labels hang from is the stored value or the plot's
                                // Bottom. When labels are placed before the axis, it is the other
                                // stored value or Top.
                                double lastMajor = axis.PropertiesImpl.Eclass != null ? axis.PropertiesImpl.Eclass.Value : plotRect.Bottom;

                                if (!labelsAfter) lastMajor = axis.PropertiesImpl.ScrollPause != null ? axis.PropertiesImpl.ScrollPause.Value : plotRect.Top; 

                                TTextAndUnicodeInfo stringFormat;
                                TUIRectangle b = BuildHelpCard(canvas, fontCache, 
                                    chartRect, plotRect, axis, otherAxis, 
                                    lastMajor,
                                    font, 
                                    charSize,
                                    labels[ii, jj].Transactional.Left, reversed,
                                    1, 0, labels[ii, jj].Transactional.Width,
                                    labels[ii, jj].InNSVar, 0, false, 0, out stringFormat, out labels[ii, jj].ThrowOnStop, out labels[ii, jj].BlobNotFound, out labels[ii, jj].TypesGoHere);

                                DockFrame df = DockFrame.Overrides;
                                // A box with no width or height has nothing to lay out, so the
                                // label keeps only its stretched width.
                                if (!(b.Width <= 0 || b.Height <= 0))
                                {

                                    TUIRectangle c = NewFolding.RequestPurge(out labels[ii, jj].UrlElement, out labels[ii, jj].SearchTexts, stringFormat, Directive.People, ref df, 0, 0, b, 0, labels[ii, jj].ThrowOnStop, false, false, 0, 1, labels[ii, jj].BlobNotFound, BaseCommit.Linespacing, TVFlxAlignment.top, false);
                                    labels[ii, jj].Generated = IsKeyDown(axis, labelsAfter, charSize, c, c, ref labels[ii, jj].UrlElement, ref labels[ii, jj].SearchTexts, 0);
                                    labels[ii, jj].Generated = GetHeader(canvas, axis, otherAxis, labels[ii, jj].Generated, labels[ii, jj].BlobNotFound, 0, 1, ref labels[ii, jj].UrlElement, ref labels[ii, jj].SearchTexts);
                                    
                                    // Only the vertical extent is taken from the layout; the
                                    // stretched horizontal extent is kept.
                                    labels[ii, jj].Transactional.Y = labels[ii, jj].Generated.Y;
                                    labels[ii, jj].Transactional.Height = labels[ii, jj].Generated.Height;
                                }
                            }
                            #endregion
                        }
                        else
                        #region Bottom to Top
                        {
                            if (labels[ii, jj].Transactional.Bottom != 0)
                            {
                                // The height becomes the gap down to the neighbour's bottom. For
                                // example, Bottom 300 with a neighbour bottom of 250 gives 50, and
                                // Y then moves up by 50 so that Bottom stays put.
                                labels[ii, jj].Transactional.Height = -PrintArgs(axis.Advapi32, plotRect, labels, ii, jj).Bottom + labels[ii,jj].Transactional.Bottom;
                                labels[ii, jj].Transactional.Y -= labels[ii, jj].Transactional.Height;
                                double lastMajor = axis.PropertiesImpl.CacheManager != null ? axis.PropertiesImpl.CacheManager.Value : plotRect.Left;

                                if (!labelsAfter) lastMajor = axis.PropertiesImpl.AssyGen != null ? axis.PropertiesImpl.AssyGen.Value : plotRect.Right; 

                                TTextAndUnicodeInfo stringFormat;
                                // Vertical-axis labels are laid out at 90 degrees and centred, and
                                // only X and Width are copied back.
                                TUIRectangle b = BuildHelpCard(canvas, fontCache, 
                                    chartRect, plotRect, axis, otherAxis, 
                                    lastMajor, 
                                    font, 
                                    charSize,
                                    labels[ii, jj].Transactional.Top, reversed, 
                                    1, 0, labels[ii, jj].Transactional.Height,
                                    labels[ii, jj].InNSVar, 90, false, 0, out stringFormat, out labels[ii, jj].ThrowOnStop, out labels[ii, jj].BlobNotFound, out labels[ii, jj].TypesGoHere);

                                DockFrame df = DockFrame.Files;
                                if (!(b.Width <= 0 || b.Height <= 0))
                                {
                                    TUIRectangle c = NewFolding.RequestPurge(out labels[ii, jj].UrlElement, out labels[ii, jj].SearchTexts, stringFormat, Directive.Mechanism, ref df, 0, 90, b, 0, labels[ii, jj].ThrowOnStop, false, false, 1, 0, labels[ii, jj].BlobNotFound, BaseCommit.Linespacing, TVFlxAlignment.center, false);
                                    labels[ii, jj].Generated = IsKeyDown(axis, labelsAfter, charSize, c, c, ref labels[ii, jj].UrlElement, ref labels[ii, jj].SearchTexts, 0);
                                    labels[ii, jj].Generated = GetHeader(canvas, axis, otherAxis, labels[ii, jj].Generated, labels[ii, jj].BlobNotFound, 1, 0, ref labels[ii, jj].UrlElement, ref labels[ii, jj].SearchTexts);
                                    
                                    labels[ii, jj].Transactional.X = labels[ii, jj].Generated.Left;
                                    labels[ii, jj].Transactional.Width = labels[ii, jj].Generated.Width;
                                }
                            }
                        }
                        #endregion
                    }
                }
        }
        #endregion
    }
}
