/*
 * Draws a set of symbol and callout shapes on Canvas and returns the rectangle where each one's
 * text goes. Each drawing method builds its polygon or Bezier control points as fractions of the
 * bounding rectangle Coords, usually scaled by adjust values read from
 * ShapeProperties.ShapeOptions on a 21600-unit scale. Most point arrays go through OnViewCreate
 * before drawing, and the fill brush and pen are created in using blocks so they are disposed
 * right after the draw call. The static helpers MaxLinesTest, IsValidToken, ReadModules and
 * SetFaulted supply rotated rays and callout pointer wedges.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
    internal partial class TShapeRenderer : TBaseObjectRenderer
    {
        #region Shapes
        /// <summary>
        /// Draws a ring (outer oval minus a concentric inner oval) crossed by a diagonal band
        /// running from the top-left to the bottom-right corner. adj is twice the adjust value over
        /// 21600, so the default 2400 gives about 0.222; with Width 100 the inner radius is
        /// 0.778*50 = 38.9. Returns the box inset by a third of each radius on every side.
        /// </summary>
        internal TUIRectangle MapIdField()
        {
            double radiusX = Coords.Width/2;
            double radiusY = Coords.Height/2;
            double adj = (ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 2400) / 21600.0) * 2;

            double smallRadiusX = (1-adj)*Coords.Width/2;
            double smallRadiusY = (1-adj)*Coords.Height/2;

            TPointF[] bigOval = BezierUtil.GetOval(Coords.X, Coords.Y, radiusX, radiusY);
            TPointF[] smallOval = BezierUtil.GetOval(Coords.X + radiusX - smallRadiusX, Coords.Y + radiusY - smallRadiusY, smallRadiusX, smallRadiusY);
            TPointF[] poly = new TPointF[4];
            // The band's corner offsets are two thirds of the ring thickness, so the band's ends
            // sit inside the ring.
            double p = (radiusX - smallRadiusX)*2/3;
            double q = (radiusY - smallRadiusY)*2/3;
            poly[0] = new TPointF(Coords.Left + p, Coords.Top);
            poly[1] = new TPointF(Coords.Right, Coords.Bottom - q);
            poly[2] = new TPointF(Coords.Right - p, Coords.Bottom);
            poly[3] = new TPointF(Coords.Left, Coords.Top + q);

            OnViewCreate(ref poly, Coords, ShapeProperties);

            using (TUIBrush FillBrush = IsConvertible())
            using (TUIPen LinePen = Unmap2())
            {
                // With Include the ring itself is set up as the region (outer oval, then inner
                // oval excluded), and with Exclude nothing is drawn. Any other style paints in
                // three passes, each wrapped in SaveState/RestoreState so its clip settings do not
                // carry into the next pass.
                switch (Clipping)
                {
                    case TClippingStyle.Include:
                        Canvas.DrawAndFillBeziers(LinePen, FillBrush, bigOval, true, Clipping);
                        Canvas.DrawAndFillBeziers(LinePen, FillBrush, smallOval, true, TClippingStyle.Exclude);
                        break;

                    case TClippingStyle.Exclude:
                        break;

                    default:
                        Canvas.SaveState();
                        try
                        {
                            // The inner oval is excluded first, so the outer oval drawn next is
                            // painted as a ring with the hole left open.
                            Canvas.DrawAndFillBeziers(LinePen, FillBrush, smallOval, true, TClippingStyle.Exclude);
                            Canvas.DrawAndFillBeziers(LinePen, FillBrush, bigOval, true, Clipping);
                        }
                        finally
                        {
                            Canvas.RestoreState();
                        }
                        Canvas.SaveState();
                        try
                        {
                            // Excluding the band first means the inner oval's outline, stroked
                            // with no brush, is drawn only where the band does not cover it.
                            Canvas.DrawAndFillPolygon(LinePen, Canvas.BrushesBlack, poly, TClippingStyle.Exclude);
                            Canvas.DrawAndFillBeziers(LinePen, null, smallOval, true, Clipping);
                        }
                        finally
                        {
                            Canvas.RestoreState();
                        }
                        Canvas.SaveState();
                        try
                        {
                            // Limiting drawing to the inner oval keeps the band's fill from
                            // spilling over the ring.
                            Canvas.DrawAndFillBeziers(LinePen, Canvas.BrushesBlack, smallOval, true, TClippingStyle.Include);
                            Canvas.DrawAndFillPolygon(LinePen, FillBrush, poly, Clipping);
                        }
                        finally
                        {
                            Canvas.RestoreState();
                        }
                        break;
                }
            }
            return new TUIRectangle(Coords.X + radiusX/3, Coords.Y + radiusY/3, Coords.Width - 2*radiusX/3, Coords.Height - 2*radiusY/3);
        }

        /// <summary>
        /// Builds a closed Bezier outline of 25 points, one start point plus eight cubic segments,
        /// that is symmetric left to right. Only points 0 to 12 are set by hand, and the loop
        /// mirrors them. The text box is the middle half of the width, starting an eighth of the
        /// way down, and is then passed through SelectCalendar.
        /// </summary>
        internal TUIRectangle CreateThread()
        {
            TPointF[] thread = new TPointF[25];

            thread[0] = new TPointF(Coords.Left + Coords.Width/2, Coords.Bottom);
            // Repeating a point as its own control point makes that segment straight instead of
            // curved.
            thread[1] = thread[0];
            thread[2] = new TPointF(Coords.Left + Coords.Width/40, Coords.Top + Coords.Height*17/48);
            thread[3] = thread[2];
            thread[4] = new TPointF(Coords.Left, Coords.Top + Coords.Height*13/48);

            thread[5] = new TPointF(Coords.Left + Coords.Width*0/80, Coords.Top + Coords.Height*8/48);
            thread[6] = new TPointF(Coords.Left + Coords.Width*7/80, Coords.Top + Coords.Height*3/48);
            thread[7] = new TPointF(Coords.Left + Coords.Width*14/80, Coords.Top + 1.0/48);
            thread[8] = new TPointF(Coords.Left + Coords.Width/4, Coords.Top);

            thread[9] = new TPointF(Coords.Left + Coords.Width/4, Coords.Top);
            thread[10] = new TPointF(Coords.Left + Coords.Width/4, Coords.Top);
            thread[11] = new TPointF(Coords.Left + Coords.Width*64/160, Coords.Top);

            thread[12] = new TPointF(Coords.Left + Coords.Width/2, Coords.Top + Coords.Height*5/48);

            // Starts at 13 and mirrors point 24-i, so point 13 copies 11 and point 24 copies 0. x
            // becomes Left+Right-x, which reflects across the vertical center line. Point 12 is
            // the shared middle point.
            for (int i = (thread.Length + 1) / 2; i < thread.Length; i++)
            {
                thread[i] = new TPointF(Coords.Left + Coords.Right - thread[thread.Length - 1 - i].X, thread[thread.Length - 1 - i].Y);
            }

            OnViewCreate(ref thread, Coords, ShapeProperties);

            using (TUIBrush FillBrush = IsConvertible())
            using (TUIPen LinePen = Unmap2())
            {
               Canvas.DrawAndFillBeziers(LinePen, FillBrush, thread, true, Clipping);
            }

            TUIRectangle ret = new TUIRectangle(Coords.X + Coords.Width/4, Coords.Y + Coords.Height/8, Coords.Width/2, Coords.Height/2);
            SelectCalendar(ref ret, Coords, ShapeProperties);

            return ret;
        }

        /// <summary>
        /// Draws an 11-point jagged polygon whose corners are fixed fractions of a 58 by 44 grid
        /// scaled to Coords; with Width 58, point 1 lands 22.8 units from the left. Point 6 is the
        /// bottom-right corner. The text box is also a fixed fraction of the box.
        /// </summary>
        internal TUIRectangle Prefers()
        {
            TPointF[] prefers = new TPointF[11];
            prefers[0] = new TPointF(Coords.Left, Coords.Top + Coords.Height*8.0/44);
            prefers[1] = new TPointF(Coords.Left + Coords.Width*22.8/58, Coords.Top);
            prefers[2] = new TPointF(Coords.Left + Coords.Width*34.5/58, Coords.Top + Coords.Height*12.2/44);

            prefers[3] = new TPointF(Coords.Left + Coords.Width*29.8/58, Coords.Top + Coords.Height*13.9/44);
            prefers[4] = new TPointF(Coords.Left + Coords.Width*44.5/58, Coords.Top + Coords.Height*24.4/44);
            prefers[5] = new TPointF(Coords.Left + Coords.Width*39.6/58, Coords.Top + Coords.Height*26.1/44);
            prefers[6] = new TPointF(Coords.Right, Coords.Bottom);

            prefers[7] = new TPointF(Coords.Left + Coords.Width*26.9/58, Coords.Top + Coords.Height*30.2/44);
            prefers[8] = new TPointF(Coords.Left + Coords.Width*32.6/58, Coords.Top + Coords.Height*28.2/44);
            prefers[9] = new TPointF(Coords.Left + Coords.Width*13.5/58, Coords.Top + Coords.Height*19.6/44);

            prefers[10] = new TPointF(Coords.Left + Coords.Width*20.3/58, Coords.Top + Coords.Height*17.0/44);

            OnViewCreate(ref prefers, Coords, ShapeProperties);

            using (TUIBrush FillBrush = IsConvertible())
            using (TUIPen LinePen = Unmap2())
            {
                Canvas.DrawAndFillPolygon(LinePen, FillBrush, prefers, Clipping);
            }

            TUIRectangle ret = new TUIRectangle(Coords.X + Coords.Width*13.0/32, Coords.Y + Coords.Height/2.96, Coords.Width*.245, Coords.Height/3.2);
            SelectCalendar(ref ret, Coords, ShapeProperties);

            return ret;
        }

        /// <summary>
        /// Rotates each point of circle by angle around the center and writes the result into the
        /// same index of rgn, which must be at least as long as circle. The sine terms are scaled
        /// by the aspect ratios so the rotation follows the box's proportions. For example, with
        /// widthHeight = W/H and heightWidth = H/W, the top-center point rotated by 90 degrees
        /// lands at the center of the right edge.
        /// </summary>
        static private void MaxLinesTest(TPointF[] circle, ref TPointF[] rgn, double horzCenter, double vertCenter, double angle, double heightWidth, double widthHeight)
        {
            double sine = Math.Sin(angle);
            double cosine = Math.Cos(angle);

            for (int i = 0; i < circle.Length; i++)
            {
                rgn[i].X = horzCenter + (circle[i].X - horzCenter)*cosine
                                      - (circle[i].Y - vertCenter)*sine    *widthHeight;

                rgn[i].Y = vertCenter + (circle[i].X - horzCenter)*sine*heightWidth
                                                                 + (circle[i].Y - vertCenter)*cosine;
            }
        }

        /// <summary>
        /// Draws a central oval with eight triangular rays around it. adj defaults to 5400/21600 =
        /// 0.25, which gives an oval with radius a quarter of each dimension, offset by a quarter
        /// so it stays centered. The text box is that oval inset by a third of its radius.
        /// </summary>
        internal TUIRectangle SaveEditText()
        {
            double adj = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 5400)/21600.0;
            double innerRadiusX = (0.5 - adj)*Coords.Width;
            double innerRadiusY = (0.5 - adj)*Coords.Height;

            double offsetX = adj*Coords.Width;
            double offsetY = adj*Coords.Height;

            TPointF[] outerOval = BezierUtil.GetOval(Coords.X + offsetX, Coords.Y + offsetY, innerRadiusX, innerRadiusY);
            // Despite its name this holds a three-point triangle: its tip is at the top center,
            // and its base lies four fifths of the margin down and spans half the oval's
            // horizontal radius.
            TPointF[] innerOval = new TPointF[3];
            innerOval[0] = new TPointF(Coords.Left + Coords.Width/2, Coords.Top);
            innerOval[1] = new TPointF(Coords.Left + Coords.Width/2 - innerRadiusX/4, Coords.Top + offsetY*4/5);
            innerOval[2] = new TPointF(Coords.Left + Coords.Width/2 + innerRadiusX/4, Coords.Top + offsetY*4/5);

            using (TUIBrush FillBrush = IsConvertible())
            using (TUIPen LinePen = Unmap2())
            {
                Canvas.DrawAndFillBeziers(LinePen, FillBrush, outerOval, true, Clipping);
                Canvas.DrawAndFillPolygon(LinePen, FillBrush, innerOval, Clipping);

                {
                    TPointF[] beam = new TPointF[3];
                    // Guards against division by zero: a zero dimension yields a ratio of 0, which
                    // turns the rotation's cross terms off.
                    double extra = Coords.Width > 0? Coords.Height/Coords.Width : 0;
                    double narrowing = Coords.Height > 0? Coords.Width/Coords.Height : 0;

                    // Angles from 45 to 315 degrees give seven rotated copies; together with the
                    // unrotated triangle drawn just above, that makes eight rays.
                    for (int i = 1; i < 8; i++)
                    {
                        double angle = Math.PI/4 * i;
                        MaxLinesTest(innerOval, ref beam, Coords.Left + Coords.Width/2, Coords.Top + Coords.Height/2, angle, extra, narrowing);
                        Canvas.DrawAndFillPolygon(LinePen, FillBrush, beam, Clipping);
                    }
                }
            }
            return new TUIRectangle(Coords.X + offsetX + innerRadiusX/3, Coords.Y + offsetY + innerRadiusY/3, Coords.Width - 2*offsetX - 2*innerRadiusX/3, Coords.Height - 2 * offsetY - 2*innerRadiusY/3);
        }

        /// <summary>
        /// Builds a 13-point Bezier outline from four three-point corner calls, at indexes 1, 4, 7
        /// and 10, each given a radius and an orientation. adj defaults to 0.5, so the second pair
        /// of corners uses half the width as its horizontal radius. The variable radiusY actually
        /// holds the full width.
        /// </summary>
        internal TUIRectangle GetFakeEvents()
        {
            double adj = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 10800)/21600.0;
            double radiusX = (1-adj)*Coords.Width;
            double radiusY = Coords.Width;
            double half = Coords.Height/2;

            TPointF[] swing = new TPointF[13];

            swing[0] = new TPointF(Coords.Left + radiusY, Coords.Bottom);
            BezierUtil.AddCorner(swing, 1, radiusY, half, 3);
            BezierUtil.AddCorner(swing, 4, radiusY, half, 0);
            BezierUtil.AddCorner(swing, 7, radiusX, half, 1);
            BezierUtil.AddCorner(swing, 10, radiusX, half, 2);

            // Points 7 to 12 are reflected around the x of point 6 (x becomes 2*maxX - x), which
            // folds the second pair of corners to the other side of that point.
            double maxX = swing[6].X;
            for (int i = 7; i < swing.Length; i++)
            {
                swing[i].X = 2*maxX - swing[i].X;
            }

            OnViewCreate(ref swing, Coords, ShapeProperties);

            using (TUIBrush FillBrush = IsConvertible())
            using (TUIPen LinePen = Unmap2())
            {
                Canvas.DrawAndFillBeziers(LinePen, FillBrush, swing, true, Clipping);
            }

            // The text box starts a sixth of the width in from the left and covers the middle half
            // of the height, and its width shrinks by radiusX.
            TUIRectangle ret = new TUIRectangle(Coords.X + radiusY/6, Coords.Y + Coords.Height/4, Coords.Width - radiusX - radiusY/6, Coords.Height/2);
            SelectCalendar(ref ret, Coords, ShapeProperties);

            return ret;
        }

        /// <summary>
        /// Draws a single curved corner whose direction follows the flip flags, filling and
        /// stroking it in separate calls. It returns Coords unchanged as the text area.
        /// </summary>
        internal TUIRectangle ClearBindings()
        {
            double x1 = ShapeProperties.FlipH? Coords.Right : Coords.Left;
            double x2 = ShapeProperties.FlipH? Coords.Left : Coords.Right;
            double y1 = ShapeProperties.FlipV? Coords.Bottom : Coords.Top;
            double y2 = ShapeProperties.FlipV? Coords.Top : Coords.Bottom;

            using (TUIBrush FillBrush = IsConvertible())
            using (TUIPen LinePen = Unmap2())
            {
                TPointF[] shapepoints = new TPointF[4];
                TPointF[] fillpoints = FillBrush == null? null : new TPointF[7];
                int orientation = 0;

                // Assuming Left <= Right and Top <= Bottom with a positive height, the four cases
                // map to the flips: no flip gives 1, vertical only gives 2, horizontal only gives
                // 0, and both give 3. A zero height gives 2 or 3, because y2 > y1 is then false.
                if (x1 <= x2)
                {
                    if (y2 > y1)
                    {
                        orientation = 1; 
                    }
                    else
                    {
                        orientation = 2; 
                    }
                }
                else
                {
                    if (y2 > y1)
                    {
                        orientation = 0;
                    }
                    else
                    {
                        orientation = 3;
                    }
                }

                // Orientations 1 and 3 start the curve at the (x1, y1) end and the other two at
                // (x2, y2), so the corner always joins the same pair of logical ends.
                if (orientation == 1 || orientation == 3)
                {
                    shapepoints[0] = new TPointF(x1, y1);
                }
                else
                {
                    shapepoints[0] = new TPointF(x2, y2);
                }

                BezierUtil.AddCorner(shapepoints, 1, Coords.Width, Coords.Height, orientation);
                if (fillpoints != null)
                {
                    for (int i = 0; i < shapepoints.Length; i++)
                    {
                        fillpoints[i] = shapepoints[i];
                    }
                    // Three copies of (x1, y2) add one straight closing segment, which turns the
                    // open corner curve into a closed area for filling.
                    fillpoints[4] = new TPointF(x1, y2);
                    fillpoints[5] = new TPointF(x1, y2);
                    fillpoints[6] = new TPointF(x1, y2);
                    // The fill uses no pen and a closed path. The outline below is stroked open
                    // (new bool[1] is false) so no closing edge is drawn.
                    Canvas.DrawAndFillBeziersWithoutArrows(null, FillBrush, new[] { fillpoints }, new[] { true }, Clipping);
                }
                if (LinePen != null)
                {
                    Canvas.DrawAndFillBeziersWithoutArrows(LinePen, null, new[] { shapepoints }, new bool[1], Clipping);
                    MemoryResponse.ReadNamedArg(Canvas, LinePen, x2, y1, x2, y2, x2, y1, x1, y1, Clipping); 
                }
            }
            return Coords;
        }

        /// <summary>
        /// Draws a rounded rectangle as 25 Bezier points: a start point plus four line-and-corner
        /// groups of six points each. The adjust value here is over 10800, not 21600. With the
        /// default 3424 and a 100 by 60 box, arc = 30*0.317, about 9.5. The text box is inset by
        /// two thirds of arc.
        /// </summary>
        internal TUIRectangle WithContext()
        {
            double adj = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 3424)/10800.0;
            double arc = Math.Min(Coords.Width, Coords.Height)/2*adj;

            TPointF[] arrow = new TPointF[25];

            // The path starts on the top edge, just left of the top-right corner's rounding, and
            // runs left, down, right and then up back to the start.
            arrow[0] = new TPointF(Coords.Right - arc, Coords.Y);
            BezierUtil.AddLineAndCorner(arrow, 1, arc, 2, -(Coords.Width - 2*arc), 0);
            BezierUtil.AddLineAndCorner(arrow, 7, arc, 1, 0, Coords.Height - 2 * arc);
            BezierUtil.AddLineAndCorner(arrow, 13, arc, 0, Coords.Width - 2*arc, 0);
            BezierUtil.AddLineAndCorner(arrow, 19, arc, 3, 0, -(Coords.Height - 2*arc));

            using (TUIBrush FillBrush = IsConvertible())
            using (TUIPen LinePen = Unmap2())
            {
                Canvas.DrawAndFillBeziers(LinePen, FillBrush, arrow, true, Clipping);
            }

            return new TUIRectangle(Coords.X + arc*2/3, Coords.Y + arc*2/3, Coords.Width - 2*arc*2/3, Coords.Height - 2*arc*2/3);
        }

        #region SaveDoc

        /// <summary>
        /// Appends a three-point pointer wedge to knockOut: a base point on the top or bottom edge,
        /// the tip at the margin offsets from the box origin, and a second base point. When the tip
        /// is past the horizontal middle the base spans 7/12 to 5/6 of the width; otherwise it
        /// spans 1/6 to 5/12. With Width 120 and horzMargin 90, the base runs from X+70 to X+100.
        /// </summary>
        static internal void IsValidToken(List<TPointF> knockOut, TUIRectangle clipping, double horzMargin, double vertMargin, bool top)
        {
            double x1 = horzMargin > clipping.Width/2 ? clipping.X + clipping.Width*7/12 : clipping.X + clipping.Width/6;
            double x2 = horzMargin > clipping.Width/2 ? clipping.X + clipping.Width*5/6 : clipping.X + clipping.Width*5/12;

            // The outline walks the bottom edge from right to left, so the base points are swapped
            // there to keep the wedge in path order.
            if( !top)
            {
                double t = x1;
                x1 = x2;
                x2 = t;
            }

            double y = top ? clipping.Y : clipping.Bottom;

            BezierUtil.AddLine(knockOut, x1, y);
            BezierUtil.AddLine(knockOut, clipping.X + horzMargin, clipping.Y + vertMargin);
            BezierUtil.AddLine(knockOut, x2, y);
        }

        /// <summary>
        /// Does the same as IsValidToken for a vertical edge: with left true the base sits on the
        /// right edge in top-to-bottom order, and with left false it sits on the left edge in
        /// reverse order, matching the direction the outline takes on each side.
        /// </summary>
        static internal void ReadModules(List<TPointF> knockOut, TUIRectangle clipping, double horzMargin, double vertMargin, bool left)
        {
            double y1 = vertMargin > clipping.Height/2 ? clipping.Y + clipping.Height*7/12 : clipping.Y + clipping.Height/6;
            double y2 = vertMargin > clipping.Height/2 ? clipping.Y + clipping.Height*5/6 : clipping.Y + clipping.Height*5/12;

            if( !left)
            {
                double t = y1;
                y1 = y2;
                y2 = t;
            }

            double x = left ? clipping.Right : clipping.X;

            BezierUtil.AddLine(knockOut, x, y1);
            BezierUtil.AddLine(knockOut, clipping.X + horzMargin, clipping.Y + vertMargin);
            BezierUtil.AddLine(knockOut, x, y2);
        }

        /// <summary>
        /// Chooses which edge a callout's pointer leaves from, based on where the tip lies. A tip
        /// inside the box, edges included, returns SzArray, for which no wedge is added. Otherwise
        /// the tip is measured from the center and compared with the box's diagonals. For a 200 by
        /// 100 box (ratio 2), tip (250, 50) gives offsets (150, 0) and returns Chain, the right
        /// edge; tip (100, -40) gives (0, -90) and returns TheMedia, the top edge.
        /// </summary>
        static internal VNodeState SetFaulted(TUIRectangle clipping, double horzMargin, double vertMargin)
        {
            // With zero height the ratio cannot be computed, so only the top or bottom is chosen,
            // by the sign of vertMargin.
            if (clipping.Height == 0)
            {
                if (vertMargin < 0)
                {
                    return VNodeState.TheMedia;
                }

                return VNodeState.RequestMethod;
            }

            double ratio = clipping.Width/clipping.Height;

            if (horzMargin >= 0 && horzMargin <= clipping.Width && vertMargin >= 0 && vertMargin <= clipping.Height)
            {
                return VNodeState.SzArray;
            }

            horzMargin -= clipping.Width/2;
            vertMargin -= clipping.Height/2;

            if (horzMargin >= -vertMargin*ratio)
            {
                if (horzMargin >= vertMargin*ratio)
                {
                    return VNodeState.Chain;
                }

                return VNodeState.RequestMethod;
            }

            if (horzMargin >= vertMargin*ratio)
            {
                return VNodeState.TheMedia;
            }

            return VNodeState.ClusterSizeCmd;
        }

        /// <summary>
        /// Draws a rectangular callout, with rounded corners when isCircle is true, and adds a
        /// pointer wedge on the edge chosen by SetFaulted. The outline starts at the top-left and
        /// runs clockwise, and the wedge is inserted right after the corner that begins its edge,
        /// so the points stay in order.
        /// </summary>
        internal TUIRectangle GetVisualLine(bool isCircle)
        {
            const int defaultMargin = 1350;

            const int defaultMargin2 = 4*6480;

            // With the defaults 1350 and 25920 over 21600, the tip sits a sixteenth of the width
            // from the left and 1.2 times the height down, below the box, so the default pointer
            // comes off the bottom edge.
            double horzMargin = (int)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultMargin)*Coords.Width/21600;
            double vertMargin = (int)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, defaultMargin2)*Coords.Height/21600;

            // Flipping mirrors the tip inside the box, so the wedge moves to the opposite side.
            if(ShapeProperties.FlipH)
            {
                horzMargin = Coords.Width - horzMargin;
            }

            if (ShapeProperties.FlipV)
            {
                vertMargin = Coords.Height - vertMargin;
            }

            double arc = 0;

            if (isCircle)
            {
                // Gives corner radii of about 0.317 of half the shorter side. The text box is then
                // inset by a third of that radius.
                const double optimalArc = .31703703703703703703703703703704;
                arc = Math.Min(Coords.Width, Coords.Height)/2*optimalArc;
            }

            VNodeState nextAction = SetFaulted(Coords, horzMargin, vertMargin);

            List<TPointF> knockOut = new List<TPointF>();
            knockOut.Add(new TPointF(Coords.X + arc, Coords.Y));
            if( nextAction == VNodeState.TheMedia)
            {
                IsValidToken(knockOut, Coords, horzMargin, vertMargin, true);
            }

            BezierUtil.AddLineAndCorner(knockOut, Coords.Right, Coords.Y, arc, 1);
            if( nextAction == VNodeState.Chain)
            {
                ReadModules(knockOut, Coords, horzMargin, vertMargin, true);
            }

            BezierUtil.AddLineAndCorner(knockOut, Coords.Right, Coords.Bottom, arc, 2);
            if( nextAction == VNodeState.RequestMethod)
            {
                IsValidToken(knockOut, Coords, horzMargin, vertMargin, false);
            }

            BezierUtil.AddLineAndCorner(knockOut, Coords.Left, Coords.Bottom, arc, 3);

            if( nextAction == VNodeState.ClusterSizeCmd)
            {
                ReadModules(knockOut, Coords, horzMargin, vertMargin, false);
            }

            BezierUtil.AddLineAndCorner(knockOut, Coords.X, Coords.Y, arc, 0);


            using (TUIBrush FillBrush = IsConvertible())
            using (TUIPen LinePen = Unmap2())
            {
                TPointF[] ko = knockOut.ToArray();
                Canvas.DrawAndFillBeziers(LinePen, FillBrush, ko, true, Clipping);
            }
            return new TUIRectangle(Coords.X + arc/3, Coords.Y + arc/3, Coords.Width - 2*arc/3, Coords.Height - 2*arc/3);
        }

        /// <summary>
        /// Draws a seven-point polygon filled in by BundleUrl, whose direction is set by isW XOR
        /// FlipH. It returns a text box beside the bar part. barHeight is taken from adjustValue as
        /// a fraction of the width, and bend from adjust2Value as a fraction of the height. For isW
        /// the bar width is measured from the right, and mult moves the text box over by the same
        /// amount.
        /// </summary>
        internal TUIRectangle GetMessageImpl(bool isW)
        {
            long defaultMargin = isW ? 5400 : 16200;
            const long defaultHeight = 5400;

            double barHeight = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defaultMargin)*Coords.Width/21600;
            double bend = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, defaultHeight)*Coords.Height/21600;

            double mult = 0;
            if (isW)
            {
                mult = 1;
                barHeight = Coords.Width - barHeight;
            }

            TPointF[] ponent = new TPointF[7];

            BundleUrl(ref ponent, 0, 1, Coords, barHeight, bend, isW ^ ShapeProperties.FlipH);

            using (TUIBrush FillBrush = IsConvertible())
            using (TUIPen LinePen = Unmap2())
            {
                Canvas.DrawAndFillPolygon(LinePen, FillBrush, ponent, Clipping);
            }

            // maxHeight scales bend by the leftover width over half the height, and is skipped
            // when Height is 0. For example, not isW with a 100 by 80 box and the defaults gives
            // barHeight 75, bend 20, max 25 and maxHeight 12.5, so the box is Left, Top+20, 87.5
            // wide and 40 high.
            double maxHeight = 0;
            double max = Coords.Width - barHeight;
            if (Coords.Height > 0)
            {
                maxHeight = bend*max/(Coords.Height/2);
            }

            TUIRectangle ret = new TUIRectangle(Coords.Left + mult*(max - maxHeight), Coords.Top + bend, barHeight + maxHeight, Coords.Height - 2*bend);
            SelectCalendar(ref ret, Coords, ShapeProperties);

            return ret;
        }
        #endregion
        #endregion
    }
}
