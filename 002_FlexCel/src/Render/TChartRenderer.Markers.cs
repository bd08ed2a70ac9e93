/*
 * Draws chart series markers. NameConflict3 walks the points of one series and skips points that
 * are flagged or that fall outside the plot area. For each remaining point it asks UnZipCatalog,
 * or for bubble charts GetQueryString, for a pen, brush, size and shape. It then passes these to
 * Separator2, which draws the shape on the canvas. Bubble sizing chains OnHidden (largest bubble),
 * OnContinue (scaling of each value) and ParseUndefined (colours and an optional 3D shading
 * overlay). EnsureIndexes supplies the maximum bubble value that all sizes are scaled against.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class TChartRenderer : TBaseChartRenderer
    {
        /// <summary>
        /// Draws one marker centred on center. The value a = markerSize / 40 is the half-width of
        /// the shape, so a markerSize of 200 gives a = 5 and a 10x10 square. Filled shapes use
        /// brush and outlines use pen.
        /// </summary>
        internal static void Separator2(TAxisCanvas canvas, TPointF center, double markerSize, TChartMarkerType markerType, TUISize imageSize, TUIPen pen, TUIBrush brush, TUIBrush extraBrush, TAxisInfo observer1, TAxisInfo observer2, double scale)
        {
            if (markerType == TChartMarkerType.None) return;

            // JobResumed uses the same divisor, so the bubble rectangle it builds matches the
            // circle drawn here.
            double a = markerSize / 40.0;
            switch (markerType)
            {
                case TChartMarkerType.Circle:
                    {
                        // A full ellipse with both radii equal to a, from angle 0 to 2π, converted
                        // to Bézier segments.
                        TPointF[] circle = TArcToBezier.ReplaceAll(center.X, center.Y, a, a, 0, 0, 2 * Math.PI);
                        canvas.DrawAndFillBeziers(observer1, observer2, pen, brush, circle, true);
                        // The extra brush, when present, is painted over the filled circle with no
                        // pen. Bubbles use it for 3D shading.
                        if (extraBrush != null) canvas.DrawAndFillBeziers(observer1, observer2, null, extraBrush, circle, true);
                        return;
                    }

                case TChartMarkerType.Diamond:
                    {
                        TPointF[] diamond = new TPointF[4];
                        diamond[0] = new TPointF(center.X - a, center.Y);
                        diamond[1] = new TPointF(center.X, center.Y + a);
                        diamond[2] = new TPointF(center.X + a, center.Y);
                        diamond[3] = new TPointF(center.X, center.Y - a);
                        canvas.DrawAndFillPolygon(observer1, observer2, pen, brush, diamond);
                        return;
                    }

                // Draws a single line from the centre to the right, with no fill.
                case TChartMarkerType.DowJones:
                    canvas.DrawLine(observer1, observer2, pen, center.X, center.Y, center.X + a, center.Y);
                    return;

                // Plus, Star and X fill their square background with brush first and then stroke
                // the lines over it.
                case TChartMarkerType.Plus:
                    canvas.FillRectangle(observer1, observer2, brush, center.X - a, center.Y - a, 2 * a, 2 * a);
                    canvas.DrawLine(observer1, observer2, pen, center.X, center.Y - a, center.X, center.Y + a);
                    canvas.DrawLine(observer1, observer2, pen, center.X - a, center.Y, center.X + a, center.Y);
                    return;

                case TChartMarkerType.Square:
                    canvas.DrawAndFillRectangle(observer1, observer2, pen, brush, center.X - a, center.Y - a, 2 * a, 2 * a);
                    return;

                case TChartMarkerType.StandardDeviation:
                    canvas.DrawLine(observer1, observer2, pen, center.X - a, center.Y, center.X + a, center.Y);
                    return;

                case TChartMarkerType.Star:
                    canvas.FillRectangle(observer1, observer2, brush, center.X - a, center.Y - a, 2 * a, 2 * a);
                    canvas.DrawLine(observer1, observer2, pen, center.X, center.Y - a, center.X, center.Y + a);
                    canvas.DrawLine(observer1, observer2, pen, center.X - a, center.Y - a, center.X + a, center.Y + a);
                    canvas.DrawLine(observer1, observer2, pen, center.X + a, center.Y - a, center.X - a, center.Y + a);
                    return;

                case TChartMarkerType.X:
                    canvas.FillRectangle(observer1, observer2, brush, center.X - a, center.Y - a, 2 * a, 2 * a);
                    canvas.DrawLine(observer1, observer2, pen, center.X - a, center.Y - a, center.X + a, center.Y + a);
                    canvas.DrawLine(observer1, observer2, pen, center.X + a, center.Y - a, center.X - a, center.Y + a);
                    return;

                // The apex is at center.Y - a and the base runs along center.Y + a.
                case TChartMarkerType.Triangle:
                    {
                        TPointF[] triangle = new TPointF[3];
                        triangle[0] = new TPointF(center.X - a, center.Y + a);
                        triangle[1] = new TPointF(center.X, center.Y - a);
                        triangle[2] = new TPointF(center.X + a, center.Y + a);
                        canvas.DrawAndFillPolygon(observer1, observer2, pen, brush, triangle);
                        return;
                    }

                case TChartMarkerType.Image:
                    {
                        // Image markers come only from a texture brush. Any other brush type draws
                        // nothing.
                        TUITextureBrush textureBrush = brush as TUITextureBrush;
                        if (textureBrush == null) return;

                        double w = imageSize.Width;
                        double h = imageSize.Height;
                        // If either dimension of imageSize is zero, the picture's own size in
                        // points is used instead. Both sizes are then multiplied by scale.
                        if (w == 0 || h == 0)
                        {
                            w = textureBrush.Image.WidthInPoints;
                            h = textureBrush.Image.HeightInPoints;
                        }
                        w *= scale;
                        h *= scale;
                        canvas.DrawImage(observer1, observer2, textureBrush.Image, center.X - w / 2.0, center.Y - h / 2.0, w, h);
                        return;
                    }

                default:
                    return;
            }
        }

        /// <summary>
        /// Resolves the marker's outline pen and fill brush from markerOptions. When markerOptions
        /// is null, the pen and brush passed in by ref are left untouched.
        /// </summary>
        private void GetAdapter(TUIRectangle bounds, int colorIndex, ChartSeriesMarkerOptions markerOptions, TChartMarkerType markerType, bool altColors, ref TUIPen pen, ref TUIBrush brush, int extraIndex)
        {
            if (markerOptions == null) return;

            // An explicit no-line setting clears the pen. Automatic line colours, or any missing
            // link in the chain down to the line style fill, fall back to the automatic series
            // colour.
            if (markerOptions.LineFormat != null && markerOptions.LineFormat.Line != null && !markerOptions.LineFormat.Line.HasLine) pen = null;
            else if (markerOptions.AutomaticLineColors || markerOptions.LineFormat == null || markerOptions.LineFormat.Line == null || markerOptions.LineFormat.Line.LineStyle == null ||
                markerOptions.LineFormat.Line.LineStyle.Fill == null) pen = TestSafe(Workbook, colorIndex, altColors, Zoom, PngOptimizer, extraIndex);
            else pen = FromBytes(Workbook, markerOptions.LineFormat, TChartStyleElement.AuthBasic401, PngOptimizer, false, Zoom);

            // A fill style of None clears the brush. With automatic fill, only the marker types
            // accepted by EmitMethods get a brush. Its colour index is offset by EqualityTests.
            if (markerOptions.Fill != null && markerOptions.Fill.FillStyleType == TFillStyleType.None) brush = null;
            else if (markerOptions.AutomaticFillColors) brush = EmitMethods(markerType) ? AddDefinition(Workbook, colorIndex + EqualityTests(altColors), altColors, PngOptimizer, extraIndex) : null;
            else brush = TBaseObjectRenderer.LineNumberTest(bounds, Canvas, Workbook, markerOptions.Fill, Zoom, ShapeProperties);
        }

        /// <summary>
        /// Gives the colour index offset: 0 when altColors is set, 8 otherwise.
        /// </summary>
        private static int EqualityTests(bool altColors)
        {
            return altColors ? 0 : 8;
        }

        /// <summary>
        /// Draws every marker of one series. The pen, brush and extra brush are created for each
        /// point and disposed right after that point is drawn.
        /// </summary>
        private void NameConflict3(TAxisCanvas canvas, TUIRectangle plotArea, TUIRectangle chartArea, TChartOptions[] allOptions, ChartSeries series, TChartOptions chartOptions, TPointF[] points, TAxisInfo observer1, TAxisInfo observer2, bool[] skipPoints, bool isLine, ChartBubbleSeries bubbleSeries, double maxBubbleValue)
        {

            // Options are looked up through the series' own ChartOptionsIndex. The chartOptions
            // parameter is still what supplies the series options below.
            TChartOptions op = allOptions[series.ChartOptionsIndex];
            TUIPen pen = null;
            TUIBrush brush = null;
            TUISize imageSize = new TUISize(0,0);
            TUIBrush extraBrush = null;
            TChartMarkerType markerType = TChartMarkerType.None;
            double markerSize = 0;

            TUIRectangle oldClip = canvas.Canvas.ClipBounds;

            // Non-bubble markers are clipped to the canvas local clip rect. The previous clip is
            // restored in the outer finally, even if drawing throws.
            if (op.ChartType != TChartType.Bubble)
                canvas.Canvas.SetClipReplace(CreateDelegate(canvas.LocalClipRect));

            try
            {
                for (int i = 0; i < points.Length; i++)
                {
                    if (skipPoints != null && skipPoints[i]) continue;  //we don't print the marker for this point.

                    // Points outside the plot area get no marker. The Contains test is given a
                    // tolerance of 1 * Zoom.
                    if (!plotArea.Contains(points[i], 1.0 * Zoom)) continue;
                    TSeriesPoint php = new TSeriesPoint(series.SeriesNumber, i);
                    TPointFormat pointFormat = StdErrWriter.GetPointFormat(op, php.PointIndex, series);

                    if (op.ChartType == TChartType.Bubble)
                    {
                        // The shorter side of the plot area sets the scale for bubble sizes
                        // through OnHidden.
                        double m = Math.Min(plotArea.Width, plotArea.Height);

                        markerType = TChartMarkerType.Circle;
                        imageSize = new TUISize(0, 0);
                        ChartSeriesOptions so = TestSetTwice(chartOptions.SeriesOptions, series.Options, series.SeriesNumber);
                        bool b3d = so != null && so.MiscOptions != null && so.MiscOptions.Bubbles3D;

                        // This cast assumes that options for bubble charts are always
                        // TScatterChartOptions.
                        GetQueryString(pointFormat, chartOptions, points[i], (TScatterChartOptions)op, bubbleSeries, maxBubbleValue, i, m, b3d, out pen, out brush, out extraBrush, out markerSize);

                    }
                    else
                    {
                        UnZipCatalog(pointFormat, chartOptions.SeriesOptions, series, php, isLine, points[i], -1, op.ChangeColorsOnEachSeries,
                            out pen, out brush, out markerSize, out markerType, out imageSize);
                    }

                    try
                    {
                        Separator2(canvas, points[i], markerSize, markerType, imageSize, pen, brush, extraBrush, observer1, observer2, Zoom);
                    }
                    finally
                    {
                        // Disposing in a finally releases each point's drawing objects even when
                        // Separator2 throws.
                        if (pen != null) pen.Dispose();
                        if (brush != null) brush.Dispose();
                        if (extraBrush != null) extraBrush.Dispose();
                    }


                }
            }
            finally
            {
                if (op.ChartType != TChartType.Bubble) canvas.Canvas.SetClipReplace(oldClip);
            }
        }

        /// <summary>
        /// Builds the overlay for 3D bubbles: a path gradient over the bubble bounds with its focus
        /// 30% in from the left and top edges. Translucent white at both ends and a faint black at
        /// the midpoint give the shaded look.
        /// </summary>
        private static TUIBrush FromInt32(TUIRectangle bounds)
        {
            TPointF focus = new TPointF(bounds.Left + bounds.Width * 0.3, bounds.Top + bounds.Height * 0.3);
            TUIPathGradientBrush pathB = TUIPathGradientBrush.Create(false, bounds, focus);
            TUIColorBlend cb = new TUIColorBlend(3);
            cb[0] = new TUIGradientStop(0, TUIColor.FromArgb(128, 255, 255, 255)); //starts white
            cb[1] = new TUIGradientStop(0.5, TUIColor.FromArgb(50, 0, 0, 0));  //turns black
            cb[2] = new TUIGradientStop(1, TUIColor.FromArgb(128, 255, 255, 255)); // ends white

            pathB.InterpolationColors = cb;
            return pathB;
        }
      
        /// <summary>
        /// Returns the largest bubble value among drawable points, or 0 when there is no bubble
        /// data or the options are not scatter options. Values that are not doubles are ignored, as
        /// are points flagged in skipPoints.
        /// </summary>
        private static double EnsureIndexes(ChartBubbleSeries bubbleSeries, bool[] skipPoints, TChartOptions chartOptions)
        {
            TScatterChartOptions sco;
            double maxV = 0;
            if (bubbleSeries != null && bubbleSeries.DataValues != null && FlxUtils.IsType<TScatterChartOptions>(chartOptions, out sco))
            {
                int i = -1;
                foreach (object value in bubbleSeries.DataValues)
                {
                    i++;
                    Double d;
                    if (!FlxUtils.IsValType<double>(value, out d)) continue;
                    if (skipPoints != null && i < skipPoints.Length && skipPoints[i]) continue; //a marker will be printed just once.
                    // Negative values count by magnitude only when negatives are shown. Otherwise
                    // they can never exceed maxV, which starts at 0.
                    if (d < 0.0 && sco.ShowNegativeBubbles) d = -d;
                    if (d > maxV) maxV = d;
                }
            }

            return maxV;
        }

        /// <summary>
        /// Gives the square bounds of a marker, with half-width markerSize / 40. For example,
        /// markerSize 400 at (100, 50) yields (90, 40, 20, 20).
        /// </summary>
        private static TUIRectangle JobResumed(double markerSize, TPointF center)
        {
            double mSize = markerSize / 40.0;

            return new TUIRectangle(center.X - mSize, center.Y - mSize, mSize * 2, mSize * 2);
        }

        /// <summary>
        /// Computes size, pen, brushes and 3D overlay for one bubble. All outputs stay null or 0,
        /// and no bubble is drawn, when data is missing or pointIndex is past the data.
        /// </summary>
        private void GetQueryString(TPointFormat pointFormat, TChartOptions chartOptions, TPointF center, TScatterChartOptions scatterOptions, ChartBubbleSeries bubbleSeries, double maxBubbleValue, int pointIndex, double mediaMax, bool b3d,
                out TUIPen pen, out TUIBrush brush, out TUIBrush extraBrush, out double markerSize)
        {
            pen = null;
            brush = null;
            extraBrush = null;
            markerSize = 0;
            if (bubbleSeries == null || bubbleSeries.DataValues == null || pointIndex >= bubbleSeries.DataValues.Length) return;


            double bV = 0;
            // A value that is not a double counts as 0, which gives size 0 and an early return.
            if (bubbleSeries.DataValues[pointIndex] is double) bV = (double)bubbleSeries.DataValues[pointIndex];

            markerSize = OnContinue(bV, OnHidden(scatterOptions.BubblePercentRatio, mediaMax, 20.0), maxBubbleValue, scatterOptions.BubbleSizeType, scatterOptions.ShowNegativeBubbles);
            if (markerSize == 0) return;

            ParseUndefined(pointFormat, chartOptions, center, scatterOptions, out pen, out brush, out extraBrush, markerSize, bV, b3d);
        }

        /// <summary>
        /// Gives the markerSize of the largest bubble. With a ratio of 100, mediaMax 220 and factor
        /// 20, the result is 1/4.4 × 20 × 220 = 1000. After the /40 in Separator2, that is a radius
        /// of 25, a diameter of 220 / 4.4.
        /// </summary>
        private static double OnHidden(int percentRatio, double mediaMax, double factor)
        {
            const double divisor = 4.4;
            return (percentRatio / 100.0) / divisor * factor * mediaMax;
        }

        internal override void ParseUndefined(TPointFormat pointFormat, TChartOptions chartOptions, TPointF center, TScatterChartOptions scatterOptions, out TUIPen pen, out TUIBrush brush, out TUIBrush extraBrush, double markerSize, double value, bool b3d)
        {
            pen = null;
            brush = null;
            extraBrush = null;

            // Nothing is coloured when there are no series options, no point options and no chart
            // options.
            if (pointFormat.SeriesOptions == null && pointFormat.PointOptions == null && ((chartOptions == null))) return;

            TUIRectangle bubbleRect = JobResumed(markerSize, center);
            // The negative flag is handed to IgnoreGate when it builds the fill brush.
            bool negative = scatterOptions.ShowNegativeBubbles && value < 0; // when negatives are shown we prefer the negative color.
      
            brush = IgnoreGate(Canvas, Workbook, bubbleRect, chartOptions, chartOptions.SeriesOptions, pointFormat.SeriesOptions, pointFormat.PointOptions, pointFormat.SeriesNumber, PngOptimizer, pointFormat.SeriesCount, negative);
            pen = TestFalseFalse(chartOptions, chartOptions.SeriesOptions, pointFormat.SeriesOptions, pointFormat.PointOptions, pointFormat.SeriesNumber, true, pointFormat.SeriesCount);
            // A negative bubble with no pen gets a thin black outline, but only when
            // TransferToCall accepts its brush.
            if (negative && pen == null && TransferToCall(brush))
                pen = TUIPen.Create(Colors.Black, 0.5);
            if (b3d)
                extraBrush = FromInt32(bubbleRect);
        }

        /// <summary>
        /// Scales a bubble value against maxValue. For example, with value 25, maxValue 100 and
        /// maxSize 1000, area sizing gives 1000 × √0.25 = 500, while width sizing gives 250.
        /// </summary>
        private static double OnContinue(double value, double maxSize, double maxValue, TBubbleSizeType sizeType, bool showNegative)
        {
            // Zero values, and a zero maximum, produce no bubble. The early return also keeps the
            // division below from dividing by zero.
            if (value == 0.0 || maxValue == 0) return 0;

            // Negatives are drawn by their magnitude when shown, and get size 0 otherwise.
            if (value < 0.0 && showNegative) value = -value;
            else if (value < 0.0) return 0;

            switch (sizeType)
            {
                case TBubbleSizeType.None: return 0;
                case TBubbleSizeType.BubbleSizeIsArea: return maxSize * Math.Sqrt(value / maxValue);
                case TBubbleSizeType.BubbleSizeIsWidth:
                default:
                    return maxSize * (value / maxValue);
            }

        }
    }
}
