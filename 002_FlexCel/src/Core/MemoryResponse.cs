/*
 * Draws arrowheads at the ends of segments and polylines stroked with a TUIPen, and computes
 * shortened end points so the line can stop short of Normal and Stealth arrows. AddLocalName takes
 * one segment and HeaderExpose takes a point array; both pass end coordinates to ReadNamedArg.
 * ReadNamedArg scales the pen's arrow factors and calls DrawArrow once for the head end and once
 * for the tail end. BIPowerOfTen and UniqueElements move the end points inward. FindEndPoints is
 * shared by both paths, so repeated points at either end are skipped when a direction is taken.
 */
using System;
using System.IO;
using FlexCel.Core;

using FlexCel.Render;

namespace FlexCel.Core
{
    internal static class MemoryResponse
    {

        /// <summary>
        /// Maps a length setting to a multiplier: Small gives 2, Large gives 5, and any other value
        /// gives 3. ArrowWidthFactor below uses the same scale.
        /// </summary>
        private static double ArrowLenFactor(TArrowLen arrowLen)
        {
            switch (arrowLen)
            {
                case TArrowLen.Small:
                    return 2.0;

                case TArrowLen.Large:
                    return 5.0;

                default:
                    return 3.0;
            }
        }

        private static double ArrowWidthFactor(TArrowWidth arrowWidth)
        {
            switch (arrowWidth)
            {
                case TArrowWidth.Small:
                    return 2.0;

                case TArrowWidth.Large:
                    return 5.0;

                default:
                    return 3.0;
            }
        }

        /// <summary>
        /// Draws the tail arrow at (x2,y2), pointing from the start to the end. It draws the head
        /// arrow at (x1,y1), pointing back toward the start.
        /// </summary>
        internal static void AddLocalName(IFlxGraphics graph, TUIPen pen, double x1, double y1, double x2, double y2, TClippingStyle clippingStyle)
        {
            ReadNamedArg(graph, pen, x1, y1, x2, y2, x2, y2, x1, y1, clippingStyle);
        }
        /// <summary>
        /// The tail arrow points from the last point that differs from the final point toward the
        /// final point. The head arrow points from the first point that differs from points[0]
        /// toward points[0]. Repeats are skipped so each end has a real direction.
        /// </summary>
        internal static void HeaderExpose(IFlxGraphics graph, TUIPen pen, TPointF[] points, TClippingStyle clippingStyle)
        {
            if (!FindEndPoints(points, out int count, out int firstOtherThan, out int lastOtherThan)) return;
            ReadNamedArg(graph, pen, points[lastOtherThan].X, points[lastOtherThan].Y, points[unchecked(count - 1)].X, points[unchecked(count - 1)].Y, points[firstOtherThan].X, points[firstOtherThan].Y, points[0].X, points[0].Y, clippingStyle);
        }

        /// <summary>
        /// Returns false for fewer than two points. Example: for A,A,B,C,C, firstOtherThan is 2 and
        /// lastOtherThan is 2. If every point is equal, the scans stop at their limits, giving
        /// count-1 and 0.
        /// </summary>
        private static bool FindEndPoints(TPointF[] points, out int count, out int firstOtherThan, out int lastOtherThan)
        {
            count = points.Length;
            if (count < 2) { count = 0; firstOtherThan = 0; lastOtherThan = 0; return false; } //This should never happen

            firstOtherThan = 1;
            while (firstOtherThan < unchecked(count - 1) && points[firstOtherThan] == points[0])
            {
                firstOtherThan = unchecked(firstOtherThan + 1);
            }

            lastOtherThan = unchecked(count - 1);
            while (lastOtherThan > 0 && points[lastOtherThan] == points[count - 1])
            {
                lastOtherThan = unchecked(lastOtherThan - 1);
            }
            return true;
        }
        internal static void ReadNamedArg(IFlxGraphics graph, TUIPen pen, double tailX1, double tailY1, double tailX2, double tailY2, double headX1, double headY1, double headX2, double headY2, TClippingStyle clippingStyle)
        {
            if (pen == null) { return; }

            // The zoom grows with the pen, so thick lines get bigger arrows. Example: Width 4 and
            // Zoom100 1 give zoom 2, and a medium length then becomes 3*2=6.
            double zoom = Math.Max(pen.Zoom100, pen.Width / 2);

            TArrowStyle arrow = pen.HeadArrow.Style;
            if (arrow != TArrowStyle.None)
            {
                double arrowLen = ArrowLenFactor(pen.HeadArrow.Len) * zoom;
                double arrowWidth = ArrowWidthFactor(pen.HeadArrow.Width) * zoom;
                DrawArrow(graph, pen, headX1, headY1, headX2, headY2, arrow, arrowLen, arrowWidth, clippingStyle);
            }
            arrow = pen.TailArrow.Style;
            if (arrow != TArrowStyle.None)
            {
                double arrowLen = ArrowLenFactor(pen.TailArrow.Len) * zoom;
                double arrowWidth = ArrowWidthFactor(pen.TailArrow.Width) * zoom;
                DrawArrow(graph, pen, tailX1, tailY1, tailX2, tailY2, arrow, arrowLen, arrowWidth, clippingStyle);
            }
        }

        /// <summary>
        /// The tip or centre of the arrow is always placed at (x2,y2). (x1,y1) only sets the
        /// direction.
        /// </summary>
        private static void DrawArrow(IFlxGraphics graph, TUIPen pen, double x1, double y1, double x2, double y2, TArrowStyle arrowStyle, double arrowLength, double arrowWidth, TClippingStyle clippingStyle)
        {
            if (arrowStyle == TArrowStyle.None || pen == null) return;

            //get direction
            GetDirection(x1, y1, x2, y2, out double sinus, out double cosinus);
            // Given the out-parameter order of GetDirection, sinus holds dx/len and cosinus holds
            // dy/len here. An oval uses arrowLength and arrowWidth as its two radii.
            if (arrowStyle == TArrowStyle.Oval)
            {
                DrawOval(graph, pen, x2, y2, arrowLength, arrowWidth);
                return;
            }

            int resultCount = 3;
            if (arrowStyle == TArrowStyle.Stealth || arrowStyle == TArrowStyle.Diamond)
            {
                resultCount = 4;
            }
            TPointF[] a = new TPointF[resultCount];

            // The diamond is built around the end point. Two corners are offset by ±arrowWidth
            // across the line, one lies arrowLength beyond the end and one lies arrowLength behind
            // it.
            if (arrowStyle == TArrowStyle.Diamond)
            {
                a[0] = new TPointF(x2 + arrowWidth * cosinus, y2 - arrowWidth * sinus);
                a[1] = new TPointF(x2 + arrowLength * sinus, y2 + arrowLength * cosinus);
                a[2] = new TPointF(x2 - arrowWidth * cosinus, y2 + arrowWidth * sinus);
                a[3] = new TPointF(x2 - arrowLength * sinus, y2 - arrowLength * cosinus);
            }
            else
            {
                // For a triangle, a[1] is the tip at the end point. The two wings sit
                // 2*arrowLength back along the line and ±arrowWidth to each side. Example: medium
                // length and width at zoom 1 on a horizontal line make wings 6 back and 3 to each
                // side.
                a[0] = new TPointF(x2 - 2 * arrowLength * sinus + arrowWidth * cosinus, y2 - 2 * arrowLength * cosinus - arrowWidth * sinus);
                a[1] = new TPointF(x2, y2);
                a[2] = new TPointF(x2 - 2 * arrowLength * sinus - arrowWidth * cosinus, y2 - 2 * arrowLength * cosinus + arrowWidth * sinus);
            }
            // Stealth adds a notch point 4/3 of arrowLength back along the axis, so the polygon
            // runs wing, tip, wing, notch.
            if (arrowStyle == TArrowStyle.Stealth)
            {
                a[3] = new TPointF(x2 - arrowLength * 2 * 2 / 3f * sinus, y2 - arrowLength * 2 * 2 / 3f * cosinus);
            }

            // Open arrows are only stroked, as the two wing lines with round caps. With any
            // clipping style other than None, nothing is drawn, and no fill happens in either
            // case.
            if (arrowStyle == TArrowStyle.Open)
            {
                if (clippingStyle == TClippingStyle.None)
                {
                    using (TUIPen pen2 = TUIPen.Create(pen.Color, pen.Width))
                    {
                        if (pen2 != null)
                        {
                            pen2.LineCap = TLineCap.Round;
                            graph.DrawLinesWithoutArrows(pen2, a);
                        }
                    }
                }
                return;
            }

            // All other shapes are filled with the pen colour and drawn with no outline pen.
            using (TUIBrush brush = TUISolidBrush.Create(pen.Color))
            {
                graph.DrawAndFillPolygon(null, brush, a);
            }
            return;
        }

        /// <summary>
        /// Returns the segment length and fills the unit x and y components. Example: (0,0) to
        /// (3,4) gives len 5, cosinus 0.6 and sinus 0.8. A component stays 0 when its coordinates
        /// are equal, so a zero-length segment gives (0,0) instead of dividing 0 by 0.
        /// </summary>
        private static Double GetDirection(double x1, double y1, double x2, double y2, out double cosinus, out double sinus)
        {
            double len = Math.Sqrt(((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)));

            cosinus = 0;
            if (x2 != x1) { cosinus = (x2 - x1) / len; }

            sinus = 0;
            if (y2 != y1) { sinus = (y2 - y1) / len; }
            return len;
        }

        private static void DrawOval(IFlxGraphics graph, TUIPen pen, double x, double y, double radiusX, double radiusY)
        {
            TPointF[] a = BezierUtil.GetOval(x - radiusX, y - radiusY, radiusX, radiusY);
            if (pen != null)
            {
                using (TUIBrush brush = TUISolidBrush.Create(pen.Color))
                {
                    graph.DrawAndFillBeziersWithoutArrows(null, brush, new TPointF[][] { a }, new bool[] { true }, TClippingStyle.None);
                }
            }
        }

        /// <summary>
        /// Returns the input array itself when there is no pen, no arrow at either end, or fewer
        /// than two points. Otherwise it builds a new array of the same length, and the input is
        /// not written to.
        /// </summary>
        internal static TPointF[] BIPowerOfTen(TUIPen pen, TPointF[] points)
        {
            if (pen == null || pen.HeadArrow.Style == TArrowStyle.None && pen.TailArrow.Style == TArrowStyle.None) { return points; }

            if (!FindEndPoints(points, out int count, out int firstOtherThan, out int lastOtherThan)) { return points; }

            UniqueElements(pen, points[0].X, points[0].Y, points[firstOtherThan].X, points[firstOtherThan].Y, points[lastOtherThan].X, points[lastOtherThan].Y, points[count - 1].X, points[count - 1].Y, out TPointF p1, out TPointF p2);

            // Leading duplicates of the start collapse onto p1 and trailing duplicates of the end
            // collapse onto p2. Interior points are copied unchanged.
            TPointF[] r = new TPointF[points.Length];
            for (int i = 0; i < firstOtherThan; i = unchecked(i + 1))
            {
                r[i] = p1;
            }
            for (int i = firstOtherThan; i <= lastOtherThan; i = unchecked(i + 1))
            {
                r[i] = points[i];
            }

            for (int i = unchecked(lastOtherThan + 1); i < r.Length; i = unchecked(i + 1))
            {
                r[i] = p2;
            }
            return r;
        }

        /// <summary>
        /// Without a pen or arrows, returns the ends unchanged. The head arrow moves the start
        /// along its direction toward next, and the tail arrow moves the end back toward prev.
        /// </summary>
        public static void UniqueElements(TUIPen pen, double startX, double startY, double nextX, double nextY, double prevX, double prevY, double endX, double endY, out TPointF p1, out TPointF p2)
        {
            if (pen == null || pen.HeadArrow.Style == TArrowStyle.None && pen.TailArrow.Style == TArrowStyle.None)
            {
                p1 = new TPointF(startX, startY);
                p2 = new TPointF(endX, endY);
                return;
            }

            double width = pen.Width;

            //get direction for first point
            double headWidth = ArrowWidthFactor(pen.HeadArrow.Width);
            double headLength = ArrowLenFactor(pen.HeadArrow.Len);

            double x1 = startX;
            double y1 = startY;
            GetDirection(startX, startY, nextX, nextY, out double cosinus, out double sinus);
            MoveToArrowSide(pen.HeadArrow.Style, ref x1, ref y1, headLength, width, headWidth, cosinus, sinus);

            double tailWidth = ArrowWidthFactor(pen.TailArrow.Width);
            double tailLength = ArrowLenFactor(pen.TailArrow.Len);

            double x2 = endX;
            double y2 = endY;
            GetDirection(prevX, prevY, endX, endY, out double cosinus2, out double sinus2);
            // The direction is negated so that the end point moves backwards along the line,
            // toward the interior.
            MoveToArrowSide(pen.TailArrow.Style, ref x2, ref y2, tailLength, width, tailWidth, -cosinus2, -sinus2);

            p1 = new TPointF(x1, y1);
            p2 = new TPointF(x2, y2);
        }

        /// <summary>
        /// Only Normal and Stealth move the point, and every other style leaves it unchanged.
        /// Example: with width 1, length factor 3 and width factor 3, Normal moves 1*3*4/6=2 and
        /// Stealth moves 1*3*9/18=1.5.
        /// </summary>
        private static void MoveToArrowSide(TArrowStyle arrowStyle, ref double x, ref double y, double arrowLen, double width, double arrowWidth, double cosinus, double sinus)
        {
            switch (arrowStyle)
            {
                case TArrowStyle.Normal:
                    //move the first point so that it touches the side of the arrow.
                    double add = width * arrowLen * (1 + arrowWidth) / (2 * arrowWidth);
                    x = x + add * cosinus;
                    y = y + add * sinus;
                    break;

                case TArrowStyle.Stealth:
                    //move the first point so that it touches the side of the arrow.
                    double add2 = width * arrowLen * (2 * arrowWidth + 3) / (6 * arrowWidth);
                    x = x + add2 * cosinus;
                    y = y + add2 * sinus;
                    break;
            }
        }
    }
}
