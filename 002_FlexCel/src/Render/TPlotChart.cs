/*
 * Draws the per-point decorations of a plotted chart series onto a TraceModule canvas: markers,
 * straight or smoothed series lines, error bars and drop lines. It also holds small helpers for
 * marked-point arrays, rectangle validity, white brushes and clipping to the plot area. Marker
 * drawing runs DrawMarkers, then GetBySubject, which layers series, SelectForLock and
 * AudioGreeting marker options into a pen, brush, size and shape, then CheckTimeout, which emits
 * the shape. Smoothed lines come from DrawSeriesLine, which fills a Bezier point array segment by
 * segment through AddBezierSegment, ControlPoint and Distance. Marker sizes are kept multiplied by
 * 20, so a size of 100 becomes a half-width of 2.5 once divided by 40.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    partial class TPlotChart : PortableServer
    {
        #region Helpers

        /// <summary>
        /// Allocates the mark array lazily, sized to the series' DataValues, and sets one flag. An
        /// index past the end is ignored rather than thrown on. Because a new array may be created,
        /// callers must keep the returned reference: starting from null with aIndex 3 gives a fresh
        /// array with only entry 3 true.
        /// </summary>
        private static bool[] MarkPoint(ChartSeries aSeries, bool[] aMarked, int aIndex)
        {
            if (aMarked == null)
            {
                aMarked = new bool[aSeries.DataValues.Length];
            }
            if (aIndex < aMarked.Length)
            {
                aMarked[aIndex] = true;
            }
            return aMarked;
        }

        /// <summary>
        /// Treats a missing array or an index beyond its end as unmarked, matching MarkPoint, which
        /// never sets entries past DataValues.Length.
        /// </summary>
        private bool IsPointMarked(bool[] aMarked, int aIndex)
        {
            if (aMarked == null || aIndex >= aMarked.Length) return false;
            return aMarked[aIndex];
        }

        /// <summary>
        /// Returns true when any of the four edges is NaN or infinite.
        /// </summary>
        private bool IsInvalidRect(TUIRectangle aRect)
        {
            if (double.IsNaN(aRect.Top) || double.IsInfinity(aRect.Top)) return true;
            if (double.IsNaN(aRect.Bottom) || double.IsInfinity(aRect.Bottom)) return true;
            if (double.IsNaN(aRect.Left) || double.IsInfinity(aRect.Left)) return true;
            if (double.IsNaN(aRect.Right) || double.IsInfinity(aRect.Right)) return true;
            return false;
        }

        /// <summary>
        /// Null counts as white, and so does a solid brush with an empty color. Any other brush
        /// type, such as a texture, is not white. For a solid color only the low 24 RGB bits are
        /// compared, so alpha is ignored and 0x80FFFFFF still counts as white.
        /// </summary>
        private bool IsWhiteBrush(TUIBrush aBrush)
        {
            if (aBrush == null) return true;
            TUISolidBrush solidBrush = aBrush as TUISolidBrush;
            if (solidBrush == null) return false;
            if (!solidBrush.Color.IsEmpty)
            {
                return (solidBrush.Color.ToArgb() & 0xFFFFFF) == 0xFFFFFF;
            }
            return true;
        }

        /// <summary>
        /// Trims a rectangle only when it straddles the plot edge on the checked side; a rectangle
        /// fully inside or fully outside comes back unchanged. aPlotArea is passed by ref but only
        /// read.
        /// </summary>
        private static TUIRectangle ClipToPlotArea(bool aHorizontal, ref TUIRectangle aPlotArea, TUIRectangle aRect, bool aReversed)
        {
            TUIRectangle result = aRect;
            if (aHorizontal)
            {
                // Example: a rectangle with Left 10 and Right 120 against a plot Right of 100
                // gives Width 90 and keeps the left edge.
                if (!aReversed && result.Right > aPlotArea.Right && result.Left < aPlotArea.Right)
                {
                    result.Width = aPlotArea.Right - result.Left;
                }
                // A reversed horizontal axis trims the left side instead: Left -20 and Right 50
                // against a plot Left of 0 becomes X 0 and Width 50, so the right edge stays
                // fixed.
                if (aReversed && result.Left < aPlotArea.Left && result.Right > aPlotArea.Left)
                {
                    result.Width = aRect.Right - aPlotArea.Left;
                    result.X = aPlotArea.Left;
                }
            }
            else
            {
                // In the vertical case the roles flip: a reversed axis trims the bottom edge and
                // keeps Top.
                if (aReversed && result.Bottom > aPlotArea.Bottom && result.Top < aPlotArea.Bottom)
                {
                    result.Height = aPlotArea.Bottom - result.Top;
                }
                // A non-reversed vertical axis trims the top, moving Y to the plot top while
                // keeping the original bottom edge.
                if (!aReversed && result.Top < aPlotArea.Top && result.Bottom > aPlotArea.Top)
                {
                    result.Height = aRect.Bottom - aPlotArea.Top;
                    result.Y = aPlotArea.Top;
                }
            }
            return result;
        }
        #endregion

        #region Markers

        /// <summary>
        /// Emits one marker centered on aPoint. aMarkerSize is kept multiplied by 20, so dividing
        /// by 40 gives the half-width: 100 gives 2.5 on either side. None and any unlisted type
        /// draw nothing.
        /// </summary>
        internal static void CheckTimeout(TraceModule aCanvas, TPointF aPoint, double aMarkerSize, TChartMarkerType aMarkerType, TUISize aMarkerImageSize, TUIPen aLinePen, TUIBrush aFill, UserCast aXAxis, UserCast aYAxis, double aImageZoom)
        {
            if (aMarkerType == TChartMarkerType.None) return;

            double half = aMarkerSize / 40d;
            switch (aMarkerType)
            {
                case TChartMarkerType.Circle:
                    {
                        // The point list spans 0 to 2π with both radii equal to half, giving a
                        // circle of diameter 2·half around the point.
                        TPointF[] ellipse = ScriptPack.GetMemberType(aPoint.X, aPoint.Y, half, half, 0d, 0d, Math.PI * 2);
                        aCanvas.GetSetting3(aXAxis, aYAxis, aLinePen, aFill, ellipse, true);
                        return;
                    }

                case TChartMarkerType.Diamond:
                    {
                        // The four vertices sit at X±half and Y±half on the two axis lines through
                        // the center.
                        TPointF[] rombus = new TPointF[4];
                        rombus[0] = new TPointF(aPoint.X - half, aPoint.Y);
                        rombus[1] = new TPointF(aPoint.X, aPoint.Y + half);
                        rombus[2] = new TPointF(aPoint.X + half, aPoint.Y);
                        rombus[3] = new TPointF(aPoint.X, aPoint.Y - half);
                        aCanvas.StartOf(aXAxis, aYAxis, aLinePen, aFill, rombus);
                        return;
                    }

                case TChartMarkerType.DowJones:
                    // This is a single stroke from the center to half a width on the +X side, with
                    // no fill.
                    aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aPoint.X, aPoint.Y, aPoint.X + half, aPoint.Y);
                    return;

                case TChartMarkerType.Plus:
                    // Plus, Star and X first pass the fill and the bounding square of side 2·half
                    // to OnModulesAdded, then lay their strokes over it with the line pen.
                    aCanvas.OnModulesAdded(aXAxis, aYAxis, aFill, aPoint.X - half, aPoint.Y - half, 2d * half, 2d * half);
                    aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aPoint.X, aPoint.Y - half, aPoint.X, aPoint.Y + half);
                    aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aPoint.X - half, aPoint.Y, aPoint.X + half, aPoint.Y);
                    return;

                case TChartMarkerType.Square:
                    aCanvas.ToSnakeCase(aXAxis, aYAxis, aLinePen, aFill, aPoint.X - half, aPoint.Y - half, 2d * half, 2d * half);
                    return;

                case TChartMarkerType.StandardDeviation:
                    // This is one horizontal stroke across the full marker width through the
                    // center; aFill is not used.
                    aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aPoint.X - half, aPoint.Y, aPoint.X + half, aPoint.Y);
                    return;

                case TChartMarkerType.Star:
                    aCanvas.OnModulesAdded(aXAxis, aYAxis, aFill, aPoint.X - half, aPoint.Y - half, 2d * half, 2d * half);
                    aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aPoint.X, aPoint.Y - half, aPoint.X, aPoint.Y + half);
                    // Star adds both diagonals to the vertical bar, giving three strokes through
                    // the center.
                    aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aPoint.X - half, aPoint.Y - half, aPoint.X + half, aPoint.Y + half);
                    aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aPoint.X + half, aPoint.Y - half, aPoint.X - half, aPoint.Y + half);
                    return;

                case TChartMarkerType.X:
                    aCanvas.OnModulesAdded(aXAxis, aYAxis, aFill, aPoint.X - half, aPoint.Y - half, 2d * half, 2d * half);
                    aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aPoint.X - half, aPoint.Y - half, aPoint.X + half, aPoint.Y + half);
                    aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aPoint.X + half, aPoint.Y - half, aPoint.X - half, aPoint.Y + half);
                    return;

                case TChartMarkerType.Triangle:
                    {
                        TPointF[] triangle = new TPointF[3];
                        // The two base corners sit at Y + half and the apex at Y - half.
                        triangle[0] = new TPointF(aPoint.X - half, aPoint.Y + half);
                        triangle[1] = new TPointF(aPoint.X, aPoint.Y - half);
                        triangle[2] = new TPointF(aPoint.X + half, aPoint.Y + half);
                        aCanvas.StartOf(aXAxis, aYAxis, aLinePen, aFill, triangle);
                        return;
                    }

                case TChartMarkerType.Image:
                    {
                        // Only a texture brush carries an image, so any other fill makes an Image
                        // marker draw nothing.
                        TUITextureBrush imageFill = aFill as TUITextureBrush;
                        if (imageFill != null)
                        {
                            double movX = aMarkerImageSize.Width;
                            double movY = aMarkerImageSize.Height;
                            // An explicit size with either dimension zero falls back to the
                            // image's own size in points. A width of 10 with a height of 0
                            // therefore discards the 10 as well.
                            if (movX == 0d || movY == 0d)
                            {
                                movX = imageFill.Image.WidthInPoints;
                                movY = imageFill.Image.HeightInPoints;
                            }

                            // The zoom scales both the explicit and the fallback size; DrawMarkers
                            // passes EscapeChar here. The image is then centered by offsetting it
                            // by half its scaled size.
                            movX *= aImageZoom;
                            movY *= aImageZoom;
                            aCanvas.FakeMessages(aXAxis, aYAxis, imageFill.Image, aPoint.X - movX / 2d, aPoint.Y - movY / 2d, movX, movY);
                        }
                        return;
                    }

                default:
                    return;
            }
        }

        /// <summary>
        /// Replaces the pen and fill from explicit marker options; when aMarkerOptions is null,
        /// both ref values keep what they came in with. aPlotArea is the marker's own rectangle
        /// from GetBySubject and is used only to build a configured fill.
        /// </summary>
        private void SetParameter(TUIRectangle aPlotArea, int aIndex, ChartSeriesMarkerOptions aMarkerOptions, TChartMarkerType aMarkerType, bool aIsMarkerSeries, ref TUIPen aLinePen, ref TUIBrush aFill, int aLegendIndex)
        {
            if (aMarkerOptions != null)
            {
                // A line is kept unless an explicit Line says HasLine is false; a missing
                // LineFormat or Line also keeps a line.
                if (aMarkerOptions.LineFormat == null || aMarkerOptions.LineFormat.Line == null || aMarkerOptions.LineFormat.Line.HasLine)
                {
                    // Automatic colors, or no LineFormat to read from, take the indexed default
                    // pen for aIndex and aLegendIndex.
                    if (aMarkerOptions.AutomaticLineColors || aMarkerOptions.LineFormat == null) aLinePen = RestoreFile(Conflict, aIndex, aIsMarkerSeries, EscapeChar, ExplicitRole, aLegendIndex);
                    else aLinePen = GetVenueAsync(Conflict, aMarkerOptions.LineFormat, InsideBehavior.BadOtp, ExplicitRole, false, EscapeChar);
                }
                else
                {
                    aLinePen = null;
                }

                // The fill is dropped only for an explicit None style; a missing Fill still gets
                // one.
                if (aMarkerOptions.Fill == null || aMarkerOptions.Fill.FillStyleType != TFillStyleType.None)
                {
                    if (aMarkerOptions.AutomaticFillColors)
                    {
                        // An automatic fill is produced only for marker types that VariablesColor
                        // accepts. Its color index is shifted by MarkerColorOffset.
                        if (VariablesColor(aMarkerType)) aFill = CreateNewType(Conflict, aIndex + MarkerColorOffset(aIsMarkerSeries), aIsMarkerSeries, ExplicitRole, aLegendIndex);
                        else aFill = null;
                    }
                    else aFill = MemberRefTable.EndGetMessage(aPlotArea, MockLog, Conflict, aMarkerOptions.Fill, EscapeChar, MemorySet);
                }
                else aFill = null;
            }
        }

        /// <summary>
        /// Gives the offset added to the color index of automatic marker fills: 0 for a marker
        /// series and 8 otherwise, so index 2 becomes 10 in a non-marker series.
        /// </summary>
        private int MarkerColorOffset(bool aIsMarker)
        {
            if (aIsMarker) return 0;

            return 8;
        }

        /// <summary>
        /// Draws the marker of each drawable point. aBlanks, when given, must be at least as long
        /// as aPoints. The canvas clip is swapped for the region from FindRelated(aCanvas.Minimum)
        /// and restored in the finally block, even if a draw throws.
        /// </summary>
        private void DrawMarkers(TraceModule aCanvas, TUIRectangle aClippingRect, TChartOptions[] aChartOptions, ChartSeries aSeries, ChartSeriesOptions aSeriesFormat, TPointF[] aPoints, UserCast aXAxis, UserCast aYAxis, bool[] aBlanks, bool aIsMarkerSeries)
        {
            TUIPen aLinePen;
            TUIBrush aFill;
            double aNewMarkerSize;
            TChartMarkerType aMarkerType;
            TUISize aMarkerImageSize;

            TUIRectangle savedClip = aCanvas.GoodXri.DebuggerCore;
            aCanvas.GoodXri.Percent1(FindRelated(aCanvas.Minimum));
            try
            {
                for (int i = 0; i < aPoints.Length; i++)
                {
                    if (aBlanks != null && aBlanks[i]) continue;
                    // Skips points that aClippingRect.Contains rejects when given 1·EscapeChar as
                    // its second argument.
                    if (!aClippingRect.Contains(aPoints[i], 1d * EscapeChar)) continue;

                    ComposedCast cast = new ComposedCast(aSeries.SeriesNumber, i);
                    TChartOptions chartOptions = aChartOptions[aSeries.ChartOptionsIndex];
                    // Merges the per-point format from the chart options at this point's
                    // PositionStack and from the series.
                    MixinsFixture format = ReduceFunc.MergeTo(chartOptions, cast.PositionStack, aSeries);
                    // Passing -1 as the marker size makes GetBySubject use the size it derives
                    // from the options.
                    GetBySubject(format, aSeriesFormat, aSeries, cast, aIsMarkerSeries, aPoints[i], -1d, chartOptions.ChangeColorsOnEachSeries, out aLinePen, out aFill, out aNewMarkerSize, out aMarkerType, out aMarkerImageSize);
                    try
                    {
                        CheckTimeout(aCanvas, aPoints[i], aNewMarkerSize, aMarkerType, aMarkerImageSize, aLinePen, aFill, aXAxis, aYAxis, EscapeChar);
                    }
                    finally
                    {
                        // A pen and fill are created for each point, so both are disposed after
                        // each marker, including when CheckTimeout throws.
                        if (aLinePen != null) aLinePen.Dispose();
                        if (aFill != null) aFill.Dispose();
                    }
                }
            }
            finally
            {
                aCanvas.GoodXri.Percent1(savedClip);
            }
        }

        /// <summary>
        /// Returns a square of side aMarkerSize/20 centered on aCenter: size 100 at (10,10) gives
        /// left 7.5, top 7.5, width 5, height 5.
        /// </summary>
        private TUIRectangle MarkerRect(double aMarkerSize, TPointF aCenter)
        {
            double half = aMarkerSize / 40d;
            return new TUIRectangle(aCenter.X - half, aCenter.Y - half, half * 2d, half * 2d);
        }

        /// <summary>
        /// Builds the pen, fill, size, shape and image size for one point. The defaults are no pen,
        /// no fill, size 100 and the shape HtmlEncode picks from the legend position. Marker
        /// options are layered in order: series format, then SelectForLock, then AudioGreeting. The
        /// last one present supplies the options used for the pen and fill.
        /// </summary>
        internal override void GetBySubject(MixinsFixture aFormat, ChartSeriesOptions aSeriesFormat, ChartSeries aSeries, ComposedCast aCast, bool aIsMarkerSeries, TPointF aPoint, double aMarkerSize, bool aChangeColors, out TUIPen aLinePen, out TUIBrush aFill, out double aNewMarkerSize, out TChartMarkerType aMarkerType, out TUISize aMarkerImageSize)
        {
            aLinePen = null;
            aFill = null;
            aNewMarkerSize = 100d;
            aMarkerImageSize = new TUISize(0d, 0d);

            // The legend position is PositionStack only when ReduceFunc.QnaMsgEvent and
            // aChangeColors are both true; otherwise it is MyClass.
            int legendPos = ReduceFunc.QnaMsgEvent && aChangeColors ? aCast.PositionStack : aCast.MyClass;
            aMarkerType = HtmlEncode(legendPos);

            // With no format source at all, the defaults stand and no pen or fill is made.
            if (aFormat.SelectForLock == null && aFormat.AudioGreeting == null && aSeriesFormat == null) return;

            // The size derives from the line width as (width·2 + 3)·20, so a 1-point line gives
            // 100, a marker 5 wide. SelectForLock, when present, is preferred over the series
            // format.
            if (aFormat.SelectForLock == null) aNewMarkerSize = (GetMaxLineWidth(aIsMarkerSeries, aSeriesFormat) * 2d + 3d) * 20d;
            else aNewMarkerSize = (GetMaxLineWidth(aIsMarkerSeries, aFormat.SelectForLock) * 2d + 3d) * 20d;

            ChartSeriesMarkerOptions markerOptions = null;

            if (aSeriesFormat != null && aSeriesFormat.MarkerOptions != null)
            {
                markerOptions = aSeriesFormat.MarkerOptions;
                // From the series format only a None shape carries over. The local starts at
                // Circle and only None is copied out, so any other shape it sets is discarded,
                // while its size and image size are kept.
                TChartMarkerType markerType = TChartMarkerType.Circle;
                GetMarkerImageOptions(markerOptions, ref markerType, ref aNewMarkerSize, ref aMarkerImageSize);
                if (markerType == TChartMarkerType.None) aMarkerType = TChartMarkerType.None;
            }

            if (aFormat.SelectForLock != null && aFormat.SelectForLock.MarkerOptions != null)
            {
                markerOptions = aFormat.SelectForLock.MarkerOptions;
                GetMarkerImageOptions(markerOptions, ref aMarkerType, ref aNewMarkerSize, ref aMarkerImageSize);
            }

            if (aFormat.AudioGreeting != null && aFormat.AudioGreeting.MarkerOptions != null)
            {
                markerOptions = aFormat.AudioGreeting.MarkerOptions;
                GetMarkerImageOptions(markerOptions, ref aMarkerType, ref aNewMarkerSize, ref aMarkerImageSize);
            }

            // When no marker options exist anywhere, this uses the default indexed pens and a size
            // recomputed from SelectForLock.
            if (markerOptions == null)
            {
                GetDefaultMarkerPensBrushes(aFormat, aIsMarkerSeries, out aLinePen, out aFill, out aNewMarkerSize, aMarkerType);
                return;
            }

            // A None marker leaves the pen and fill null, so nothing is drawn.
            if (aMarkerType == TChartMarkerType.None) return;
            // An explicit aMarkerSize is scaled by 20, so 5 becomes 100; a negative value means
            // the derived size is used.
            double tempMarkerSize = aMarkerSize < 0d ? aNewMarkerSize : aMarkerSize * 20d;
            SetParameter(MarkerRect(tempMarkerSize, aPoint), aFormat.Declare, markerOptions, aMarkerType, aIsMarkerSeries, ref aLinePen, ref aFill, aFormat.Editing);
        }

        /// <summary>
        /// Merges one options object into the running values. The image size is taken only when its
        /// width is positive, and the size only when it is positive. The shape is overwritten
        /// unless the options are automatic with a None type, so automatic shapes keep the
        /// inherited value.
        /// </summary>
        private void GetMarkerImageOptions(ChartSeriesMarkerOptions aMarkerOptions, ref TChartMarkerType aMarkerType, ref double aNewMarkerSize, ref TUISize aMarkerImageSize)
        {
            if (aMarkerOptions.MarkerImageSize.Width > 0d) aMarkerImageSize = aMarkerOptions.MarkerImageSize;
            if (aMarkerOptions.MarkerSize > 0) aNewMarkerSize = aMarkerOptions.MarkerSize;

            if (!aMarkerOptions.AutomaticShape || aMarkerOptions.MarkerType != TChartMarkerType.None)
            {
                aMarkerType = aMarkerOptions.MarkerType;
            }
        }

        /// <summary>
        /// Serves as the fallback when no marker options exist. It returns the indexed default pen,
        /// a default fill only for types that VariablesColor accepts, and a size from
        /// SelectForLock's line width.
        /// </summary>
        private void GetDefaultMarkerPensBrushes(MixinsFixture aFormat, bool aIsMarkerSeries, out TUIPen aLinePen, out TUIBrush aFill, out double aNewMarkerSize, TChartMarkerType aMarkerType)
        {
            aLinePen = RestoreFile(Conflict, aFormat.Declare, aIsMarkerSeries, EscapeChar, ExplicitRole, aFormat.Editing);
            if (VariablesColor(aMarkerType)) aFill = CreateNewType(Conflict, aFormat.Declare + MarkerColorOffset(aIsMarkerSeries), aIsMarkerSeries, ExplicitRole, aFormat.Editing);
            else aFill = null;

            aNewMarkerSize = (GetMaxLineWidth(aIsMarkerSeries, aFormat.SelectForLock) * 2d + 3d) * 20d;
        }

        /// <summary>
        /// Returns a width divided by 12700, so 12700 gives 1 and 25400 gives 2. Non-marker series
        /// start from 12700, and marker series start from the width TShapeLine.GetEvents returns
        /// for the series line style. When the format has a Line, its GetWidth receives that
        /// starting value as its second argument.
        /// </summary>
        private double GetMaxLineWidth(bool aIsMarkerSeries, ChartSeriesOptions aSeriesFormat)
        {
            bool hasLine = aSeriesFormat != null && aSeriesFormat.LineOptions != null && aSeriesFormat.LineOptions.Line != null;
            int width = 12700;
            if (aIsMarkerSeries)
            {
                bool found;
                TLineStyle lineStyle = hasLine ? aSeriesFormat.LineOptions.Line.LineStyle : null;
                width = TShapeLine.GetEvents(Conflict, PropertySig.CompareSelect(InsideBehavior.SumFlushDelay, ExplicitRole), lineStyle, true, out found).Width.Value;
            }

            if (hasLine) return aSeriesFormat.LineOptions.Line.GetWidth(Conflict, width) / 12700d;
            return width / 12700d;
        }
        #endregion

        #region Lines

        /// <summary>
        /// Copies the inclusive range aStart..aEnd into a new array: start 2 and end 5 give 4
        /// points. Only a start of 0 with aEnd equal to the length returns aData itself.
        /// </summary>
        private static TPointF[] GetSubArray(TPointF[] aData, int aStart, int aEnd)
        {
            if (aStart == 0 && aEnd == aData.Length) return aData;

            TPointF[] ret = new TPointF[aEnd - aStart + 1];
            Array.Copy(aData, aStart, ret, 0, ret.Length);
            return ret;
        }

        /// <summary>
        /// Draws points aStart..aEnd inclusive as one path. Straight polylines are used when
        /// smoothing is off or unset, or when the whole array has two points or fewer.
        /// </summary>
        private static void DrawSeriesLine(TraceModule aCanvas, TUIPen aLinePen, TPointF[] aPoints, bool[] aBlanks, int aStart, int aEnd, ChartSeriesOptions aSeriesFormat, UserCast aXAxis, UserCast aYAxis)
        {
            int count = aEnd - aStart + 1;
            if (aSeriesFormat == null || aSeriesFormat.MiscOptions == null || !aSeriesFormat.MiscOptions.SmoothedLines || aPoints.Length <= 2)
            {
                // Only a partial range is copied; the full range passes the original array
                // through.
                if (aStart != 0 || aEnd != aPoints.Length - 1)
                {
                    aPoints = GetSubArray(aPoints, aStart, aEnd);
                }
                aCanvas.EqualsAny(aXAxis, aYAxis, aLinePen, aPoints);
                return;
            }

            // Each point contributes itself plus two control points, minus the two controls after
            // the last point. A count of 4 gives 10 entries, with the points at slots 0, 3, 6 and
            // 9.
            TPointF[] bezier = new TPointF[3 * count - 2];
            for (int i = aStart; i <= aEnd; i++)
            {
                // The indexes into aPoints are absolute, so neighbors just outside the range still
                // shape the curve's end tangents.
                AddBezierSegment(bezier, aPoints, aBlanks, i, i - aStart);
            }
            aCanvas.GetSetting3(aXAxis, aYAxis, aLinePen, null, bezier, false);
        }

        /// <summary>
        /// Writes the start point of segment aSegment at slot 3·aSegment and its two control points
        /// after it. previousSpan and nextSpan are the chords across the neighboring points, and
        /// their size against the segment length picks the control factors.
        /// </summary>
        private static void AddBezierSegment(TPointF[] aBezier, TPointF[] aPoints, bool[] aBlanks, int aIndex, int aSegment)
        {
            double segmentLength = Distance(aPoints, aBlanks, aIndex, aIndex + 1);
            double previousSpan = Distance(aPoints, aBlanks, aIndex - 1, aIndex + 1);
            double nextSpan = Distance(aPoints, aBlanks, aIndex, aIndex + 2);
            // For the final point this fills the last slot of the array. Its control slots fall
            // past the end, and SetIfInRange drops them.
            aBezier[aSegment * 3] = aPoints[aIndex];

            double startFactor = 1d;
            double endFactor = 1d;
            // A zero span, from a blank neighbor or coinciding points, sets both factors to 0. The
            // controls then sit on the endpoints and the segment is straight.
            if (previousSpan == 0d || nextSpan == 0d)
            {
                startFactor = 0d;
                endFactor = 0d;
            }
            else if (previousSpan / 6d <= segmentLength / 2d && nextSpan / 6d <= segmentLength / 2d)
            {
                startFactor = aIndex > 0 ? 1d / 6d : 1d / 3d;
                if (aIndex < aPoints.Length - 2) endFactor = 1d / 6d;
                else endFactor = 1d / 3d;
            }
            else if (previousSpan / 6d > segmentLength / 2d && nextSpan / 6d > segmentLength / 2d)
            {
                startFactor = segmentLength / 2d / previousSpan;
                endFactor = segmentLength / 2d / nextSpan;
            }
            else if (previousSpan / 6d > segmentLength / 2d)
            {
                startFactor = segmentLength / 2d / previousSpan;
                endFactor = segmentLength / 2d / nextSpan * (nextSpan / previousSpan);
            }
            else
            {
                startFactor = segmentLength / 2d / previousSpan * (previousSpan / nextSpan);
                endFactor = segmentLength / 2d / nextSpan;
            }

            // The start control is p[i] + (p[i+1] − p[i−1])·startFactor, and the end control is
            // p[i+1] + (p[i] − p[i+2])·endFactor, so each tangent follows the chord across its
            // point.
            SetIfInRange(aBezier, aSegment * 3 + 1, ControlPoint(aPoints, aIndex, aIndex + 1, aIndex - 1, startFactor));
            SetIfInRange(aBezier, aSegment * 3 + 2, ControlPoint(aPoints, aIndex + 1, aIndex, aIndex + 2, endFactor));
        }

        /// <summary>
        /// Writes outside the array are dropped without error, which is how the missing controls
        /// after the last point are skipped.
        /// </summary>
        private static void SetIfInRange(TPointF[] aPoints, int aIndex, TPointF aValue)
        {
            if (aIndex < 0) return;
            if (aIndex > aPoints.Length - 1) return;
            aPoints[aIndex] = aValue;
        }

        /// <summary>
        /// Offsets the base point by the vector from fromPoint to toPoint, scaled by aFactor;
        /// PointAt clamps all three indexes.
        /// </summary>
        private static TPointF ControlPoint(TPointF[] aPoints, int aBaseIndex, int aToIndex, int aFromIndex, double aFactor)
        {
            TPointF result = PointAt(aPoints, aBaseIndex);
            TPointF toPoint = PointAt(aPoints, aToIndex);
            TPointF fromPoint = PointAt(aPoints, aFromIndex);
            double dx = (toPoint.X - fromPoint.X) * aFactor;
            double dy = (toPoint.Y - fromPoint.Y) * aFactor;
            result.X += dx;
            result.Y += dy;
            return result;
        }

        /// <summary>
        /// Clamps to the first or last point, so index −1 reads point 0 and index Length reads the
        /// last point.
        /// </summary>
        private static TPointF PointAt(TPointF[] aPoints, int aIndex)
        {
            if (aIndex < 0) aIndex = 0;
            if (aIndex > aPoints.Length - 1) aIndex = aPoints.Length - 1;
            return aPoints[aIndex];
        }

        /// <summary>
        /// Returns the Euclidean distance after clamping both indexes into range, or 0 when either
        /// clamped point is blank; AddBezierSegment straightens any segment that gets 0. aBlanks
        /// must cover every index of aPoints.
        /// </summary>
        private static double Distance(TPointF[] aPoints, bool[] aBlanks, int aIndex1, int aIndex2)
        {
            if (aIndex1 < 0) aIndex1 = 0;
            if (aIndex2 < 0) aIndex2 = 0;
            if (aIndex1 > aPoints.Length - 1) aIndex1 = aPoints.Length - 1;
            if (aIndex2 > aPoints.Length - 1) aIndex2 = aPoints.Length - 1;

            if (aBlanks != null)
            {
                if (aBlanks[aIndex1] || aBlanks[aIndex2]) return 0d;
            }

            return Math.Sqrt(Math.Pow(aPoints[aIndex1].X - aPoints[aIndex2].X, 2d) + Math.Pow(aPoints[aIndex1].Y - aPoints[aIndex2].Y, 2d));
        }

        /// <summary>
        /// Draws one segment with a pen from OutlineParams and disposes the pen afterwards; null
        /// line options draw nothing.
        /// </summary>
        private void DrawLineSegment(TraceModule aCanvas, TPointF aStart, TPointF aEnd, ChartLineOptions aLineOptions, UserCast aXAxis, UserCast aYAxis)
        {
            if (aLineOptions == null) return;
            using (TUIPen aLinePen = OutlineParams(aLineOptions, InsideBehavior.HmacSha384, false))
            {
                aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aStart.X, aStart.Y, aEnd.X, aEnd.Y);
            }
        }

        /// <summary>
        /// A null target becomes a clone of the source. A shorter target is grown to the source
        /// length, keeping its own entries and taking the rest from the source: a target of 3 and a
        /// source of 5 give the 3 old entries, then source[3] and source[4]. A target at least as
        /// long is left as it is.
        /// </summary>
        private static void MergePoints(ref TPointF[] aTarget, TPointF[] aSource)
        {
            if (aTarget == null)
            {
                aTarget = (TPointF[])aSource.Clone();
                return;
            }

            if (aTarget.Length < aSource.Length)
            {
                TPointF[] result = new TPointF[aSource.Length];
                Array.Copy(aTarget, 0, result, 0, aTarget.Length);
                Array.Copy(aSource, aTarget.Length, result, aTarget.Length, aSource.Length - aTarget.Length);
                aTarget = result;
            }
        }
        #endregion

        #region Error Bars

        /// <summary>
        /// Draws the horizontal and then the vertical error bar for each point, skipping points
        /// with a negative entry in aValueIndexes or a blank. aValueIndexes must be as long as
        /// aPoints.
        /// </summary>
        private void DrawErrorBars(TUIRectangle aPlotArea, UserCast aXAxis, UserCast aYAxis, TraceModule aCanvas, TPointF[] aPoints, bool[] aBlanks, TChartErrorBars aHorErrorBars, TChartErrorBars aVerErrorBars, int[] aValueIndexes)
        {
            if (aPoints == null) return;
            if (aHorErrorBars == null && aVerErrorBars == null) return;

            for (int i = 0; i < aPoints.Length; i++)
            {
                if (aValueIndexes[i] < 0) continue;
                if (aBlanks != null && aBlanks[i]) continue;

                // Gives units per axis value: the plot width over LastMouseClick − NameBytes, so
                // 200 wide over 0..10 gives 20. A zero range gives scale 0, which collapses the
                // bar onto its center.
                double xRange = aXAxis.LastMouseClick - aXAxis.NameBytes;
                double xScale = xRange == 0d ? 0d : aPlotArea.Width / xRange;
                DrawErrorBar(aPlotArea.Left, aXAxis, aYAxis, aCanvas, aPoints[i], aHorErrorBars, TChartErrorBarDirection.Horizontal, aValueIndexes[i], xScale);

                double yRange = aYAxis.LastMouseClick - aYAxis.NameBytes;
                double yScale = yRange == 0d ? 0d : aPlotArea.Height / yRange;
                // The vertical scale is negated so that larger values move toward aPlotArea.Top.
                DrawErrorBar(aPlotArea.Top, aXAxis, aYAxis, aCanvas, aPoints[i], aVerErrorBars, TChartErrorBarDirection.Vertical, aValueIndexes[i], -yScale);
            }
        }

        /// <summary>
        /// Draws one bar along aDirection. Nothing is drawn without ValuesPlus or when aValueIndex
        /// is beyond its end. aScale is signed and already negative for the vertical direction.
        /// </summary>
        private void DrawErrorBar(double aOrigin, UserCast aXAxis, UserCast aYAxis, TraceModule aCanvas, TPointF aPoint, TChartErrorBars aErrorBars, TChartErrorBarDirection aDirection, int aValueIndex, double aScale)
        {
            if (aErrorBars == null) return;
            if (aErrorBars.ValuesPlus == null || aValueIndex >= aErrorBars.ValuesPlus.Length) return;

            using (TUIPen aLinePen = OutlineParams(aErrorBars.LineOptions, InsideBehavior.PublicGetters, false))
            {
                bool horizontal = aDirection == TChartErrorBarDirection.Horizontal;
                double plusEnd = horizontal ? aPoint.X : aPoint.Y;
                // StdDev bars center on StdAvg instead of the point. Horizontally this is left +
                // (StdAvg − NameBytes)·scale, so 0 + (4 − 0)·20 = 80. Vertically it is top −
                // (LastMouseClick − StdAvg)·scale with a negative scale: top 0, range 0..10,
                // height 100 and StdAvg 4 give 0 − 6·(−10) = 60.
                if (aErrorBars.ErrorType == TChartErrorBarErrorType.StdDev)
                {
                    if (horizontal) plusEnd = aOrigin + (-aXAxis.NameBytes + aErrorBars.StdAvg) * aScale;
                    else plusEnd = aOrigin - (aYAxis.LastMouseClick - aErrorBars.StdAvg) * aScale;
                }

                double minusEnd = plusEnd;
                // Any bar type other than Both, Plus or Minus draws nothing. ValuesMinus is read
                // only for Both and Minus.
                switch (aErrorBars.BarType)
                {
                    case TChartErrorBarBarType.Both:
                        plusEnd += aErrorBars.ValuesPlus[aValueIndex] * aScale;
                        minusEnd -= aErrorBars.ValuesMinus[aValueIndex] * aScale;
                        break;

                    case TChartErrorBarBarType.Plus:
                        plusEnd += aErrorBars.ValuesPlus[aValueIndex] * aScale;
                        break;

                    case TChartErrorBarBarType.Minus:
                        minusEnd -= aErrorBars.ValuesMinus[aValueIndex] * aScale;
                        break;

                    default:
                        return;
                }

                // An end that maps to NaN or infinity skips the bar entirely.
                if (double.IsNaN(minusEnd) || double.IsInfinity(minusEnd)) return;
                if (double.IsNaN(plusEnd) || double.IsInfinity(plusEnd)) return;

                // Caps go only on the ends that were extended.
                bool drawMinusCap = aErrorBars.BarType == TChartErrorBarBarType.Minus || aErrorBars.BarType == TChartErrorBarBarType.Both;
                bool drawPlusCap = aErrorBars.BarType == TChartErrorBarBarType.Plus || aErrorBars.BarType == TChartErrorBarBarType.Both;

                if (horizontal)
                {
                    aCanvas.StartListener(aXAxis, aYAxis, aLinePen, minusEnd, aPoint.Y, plusEnd, aPoint.Y);
                    if (aErrorBars.IsTShaped)
                    {
                        // Each T cap extends a fixed 2.25 to either side, 4.5 in all, whatever the
                        // scale.
                        if (drawMinusCap) aCanvas.StartListener(aXAxis, aYAxis, aLinePen, minusEnd, aPoint.Y + 2.25, minusEnd, aPoint.Y - 2.25);
                        if (drawPlusCap) aCanvas.StartListener(aXAxis, aYAxis, aLinePen, plusEnd, aPoint.Y + 2.25, plusEnd, aPoint.Y - 2.25);
                    }
                }
                else
                {
                    aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aPoint.X, minusEnd, aPoint.X, plusEnd);
                    if (aErrorBars.IsTShaped)
                    {
                        if (drawMinusCap) aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aPoint.X + 2.25, minusEnd, aPoint.X - 2.25, minusEnd);
                        if (drawPlusCap) aCanvas.StartListener(aXAxis, aYAxis, aLinePen, aPoint.X + 2.25, plusEnd, aPoint.X - 2.25, plusEnd);
                    }
                }
            }
        }
        #endregion

        #region Drop Lines

        /// <summary>
        /// Draws a segment from each point straight to aBaseline at the same X. aDropBars must be
        /// non-null, and blank points are not skipped.
        /// </summary>
        private void DrawPlotDropLines(TraceModule aCanvas, TPointF[] aPoints, TChartDropBars aDropBars, UserCast aXAxis, UserCast aYAxis, double aBaseline)
        {
            if (aDropBars.DropLines == null) return;
            using (TUIPen aDropLine = OutlineParams(aDropBars.DropLines, InsideBehavior.CronEx, false))
            {
                for (int i = 0; i < aPoints.Length; i++)
                {
                    aCanvas.StartListener(aXAxis, aYAxis, aDropLine, aPoints[i].X, aPoints[i].Y, aPoints[i].X, aBaseline);
                }
            }
        }

        #endregion
    }
}
