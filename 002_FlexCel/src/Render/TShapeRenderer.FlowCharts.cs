/*
 * Draws flowchart outlines inside Coords on Canvas and returns, for each one, the rectangle where
 * the shape's text goes. Most drawing methods follow the same steps. They build outline points
 * from Coords, sometimes pass them through OnViewCreate, and fill and stroke them with the brush
 * from IsConvertible and the pen from Unmap2, both disposed at the end of their using blocks.
 * Several then adjust the text rectangle through SelectCalendar. A separate path, from GetLines to
 * ParsePath to AddPointsToShape or WritePages, turns a byte-coded segment list into point arrays
 * and advances one shared index into the point data.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

#nullable disable warnings
namespace FlexCel.Render
{
	internal partial class TShapeRenderer : TBaseObjectRenderer
	{
        /// <summary>
        /// Builds a 28-point jagged outline on a 44 by 38 grid, scaled to Coords by xFactor and
        /// yFactor, and returns a text rectangle spanned by four of its points.
        /// </summary>
        internal TUIRectangle ToSlaveOk()
        {
            TPointF[] points = new TPointF[28];
            // Each grid value is multiplied by the factor, so with Width 88 the grid x of 22 lands
            // 44 units right of Left.
            double xFactor = Coords.Width / 44.0;
            double yFactor = Coords.Height / 38.0;

            double x0 = Coords.Left;
            double y0 = Coords.Top;

            points[0] = new TPointF(x0, y0 + 22.5 * yFactor);
            points[1] = new TPointF(x0 + 8.0 * xFactor, y0 + 20.2 * yFactor);
            points[2] = new TPointF(x0 + 2.4 * xFactor, y0 + 14.4 * yFactor);
            points[3] = new TPointF(x0 + 11.0 * xFactor, y0 + 13.8 * yFactor);
            points[4] = new TPointF(x0 + 9.1 * xFactor, y0 + 6.2 * yFactor);
            points[5] = new TPointF(x0 + 17.3 * xFactor, y0 + 11.2 * yFactor);
            points[6] = new TPointF(x0 + 19.8 * xFactor, y0 + 3.2 * yFactor);
            points[7] = new TPointF(x0 + 23.4 * xFactor, y0 + 7.5 * yFactor);
            points[8] = new TPointF(x0 + 30.0 * xFactor, y0 + 0.0 * yFactor);
            points[9] = new TPointF(x0 + 29.7 * xFactor, y0 + 10.0 * yFactor);
            points[10] = new TPointF(x0 + 36.6 * xFactor, y0 + 5.5 * yFactor);
            points[11] = new TPointF(x0 + 33.5 * xFactor, y0 + 11.4 * yFactor);
            points[12] = new TPointF(x0 + 44.0 * xFactor, y0 + 11.6 * yFactor);
            points[13] = new TPointF(x0 + 34.5 * xFactor, y0 + 16.4 * yFactor);
            points[14] = new TPointF(x0 + 37.2 * xFactor, y0 + 19.8 * yFactor);
            points[15] = new TPointF(x0 + 33.5 * xFactor, y0 + 21.5 * yFactor);
            points[16] = new TPointF(x0 + 38.5 * xFactor, y0 + 27.5 * yFactor);
            points[17] = new TPointF(x0 + 29.9 * xFactor, y0 + 25.0 * yFactor);
            points[18] = new TPointF(x0 + 30.5 * xFactor, y0 + 30.5 * yFactor);
            points[19] = new TPointF(x0 + 24.9 * xFactor, y0 + 28.0 * yFactor);
            points[20] = new TPointF(x0 + 23.6 * xFactor, y0 + 33.0 * yFactor);
            points[21] = new TPointF(x0 + 20.0 * xFactor, y0 + 30.5 * yFactor);
            points[22] = new TPointF(x0 + 17.6 * xFactor, y0 + 34.6 * yFactor);
            points[23] = new TPointF(x0 + 15.2 * xFactor, y0 + 31.8 * yFactor);
            points[24] = new TPointF(x0 + 10.0 * xFactor, y0 + 38.0 * yFactor);
            points[25] = new TPointF(x0 + 9.8 * xFactor, y0 + 32.0 * yFactor);
            points[26] = new TPointF(x0 + 1.5 * xFactor, y0 + 31.2 * yFactor);
            points[27] = new TPointF(x0 + 6.6 * xFactor, y0 + 27.0 * yFactor);

            OnViewCreate(ref points, Coords, ShapeProperties);

			using (var backBrush = this.IsConvertible())
			{
				using (var pen = this.Unmap2())
				{
                    Canvas.DrawAndFillPolygon(pen, backBrush, points, Clipping);
				}
			}

            // The rectangle is read from points 3, 17, 5 and 19 after OnViewCreate has run, so any
            // change it makes to the outline also moves the text area. Min and Max keep the
            // rectangle valid if those points are swapped.
            return TUIRectangle.FromLTRB(Math.Min(points[3].X, points[17].X), Math.Min(points[5].Y, points[19].Y),
                Math.Max(points[3].X, points[17].X), Math.Max(points[5].Y, points[19].Y));
		}

        /// <summary>
        /// Draws a closed Bezier outline with rounded ends. Each AddLineAndCorner call writes six
        /// points from index 1 + k*6, so four calls plus the start point fill all 25 entries.
        /// </summary>
        internal TUIRectangle SetILMap()
        {
            double xFactor = Coords.Width / 8.0;
            // With yFactor at half the height, the vertical moves below are Height - 2*yFactor =
            // 0, so each end is made of its corners alone. For example, W=80 and H=20 give xFactor
            // 10, a horizontal run of 60 and vertical runs of 0.
            double yFactor = Coords.Height / 2.0;

            TPointF[] points = new TPointF[25];

            points[0] = new TPointF(Coords.X + xFactor, Coords.Y);

            //move right
            BezierUtil.AddLineAndCorner(points, 1 + 0 * 6, xFactor, yFactor, 1, Coords.Width - 2 * xFactor, 0);
            //move down
            BezierUtil.AddLineAndCorner(points, 1 + 1 * 6, xFactor, yFactor, 2, 0, Coords.Height - 2 * yFactor);
            //move left
            BezierUtil.AddLineAndCorner(points, 1 + 2 * 6, xFactor, yFactor, 3, -(Coords.Width - 2 * xFactor), 0);
            //move up
            BezierUtil.AddLineAndCorner(points, 1 + 3 * 6, xFactor, yFactor, 0, 0, -(Coords.Height - 2 * yFactor));

			using (var backBrush = this.IsConvertible())
			{
				using (var pen = this.Unmap2())
				{
                    Canvas.DrawAndFillBeziers(pen, backBrush, points, true, Clipping);
				}
			}

            // The text rectangle is inset by a third of each corner factor on every side.
            return new TUIRectangle(Coords.X + xFactor / 3, Coords.Y + yFactor / 3, Coords.Width - 2 * xFactor / 3, Coords.Height - 2 * yFactor / 3);

        }

        /// <summary>
        /// Draws a quadrilateral whose top-left corner is lowered by a fifth of the height, which
        /// slopes the top edge up to the right.
        /// </summary>
        internal TUIRectangle VerifyArgument()
        {
            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(Coords.X, Coords.Y + Coords.Height / 5);
            points[1] = new TPointF(Coords.Right, Coords.Y);
            points[2] = new TPointF(Coords.Right, Coords.Bottom);
            points[3] = new TPointF(Coords.Left, Coords.Bottom);

            // OnViewCreate may change the points, so the same Coords and ShapeProperties go to
            // SelectCalendar for the text area. This keeps the text matched to the drawn outline.
            OnViewCreate(ref points, Coords, ShapeProperties);

			using (var backBrush = this.IsConvertible())
			{
				using (var pen = this.Unmap2())
				{
                    Canvas.DrawAndFillPolygon(pen, backBrush, points, Clipping);
				}
			}

            // The text starts below the first fifth of the height, which is the lowest point of
            // the sloped edge, and takes the remaining four fifths.
            var ret = new TUIRectangle(Coords.X, Coords.Y + Coords.Height / 5, Coords.Width, Coords.Height * 4 / 5);

            SelectCalendar(ref ret, Coords, ShapeProperties);
            return ret;
        }

        /// <summary>
        /// Draws a pentagon, the rectangle with its top-left corner cut diagonally from (Left, Top
        /// + H/5) to (Left + W/5, Top).
        /// </summary>
        internal TUIRectangle TryGetNext()
        {
            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(Coords.X, Coords.Y + Coords.Height / 5);
            points[1] = new TPointF(Coords.Left + Coords.Width / 5, Coords.Y);
            points[2] = new TPointF(Coords.Right, Coords.Top);
            points[3] = new TPointF(Coords.Right, Coords.Bottom);
            points[4] = new TPointF(Coords.Left, Coords.Bottom);

            OnViewCreate(ref points, Coords, ShapeProperties);

			using (var backBrush = this.IsConvertible())
			{
				using (var pen = this.Unmap2())
				{
                    Canvas.DrawAndFillPolygon(pen, backBrush, points, Clipping);
				}
			}

            var ret = new TUIRectangle(Coords.X, Coords.Y + Coords.Height / 5, Coords.Width, Coords.Height * 4 / 5);

            SelectCalendar(ref ret, Coords, ShapeProperties);
            return ret;
        }

        /// <summary>
        /// Draws an ellipse filling Coords and crosses it with two diagonal lines that end on the
        /// ellipse at 45 degrees from the center.
        /// </summary>
        internal TUIRectangle HandleOrderBy()
        {
            double xRadius = Coords.Width / 2;
            double yRadius = Coords.Height / 2;
            TPointF[] points = BezierUtil.GetOval(Coords.X, Coords.Y, xRadius, yRadius);

			using (var backBrush = this.IsConvertible())
			{
				using (var pen = this.Unmap2())
				{
                    Canvas.DrawAndFillBeziers(pen, backBrush, points, true, Clipping);

                    // The extra lines are drawn only when a pen exists and DateTimeTest returns
                    // true for the brush test.
                    if (DateTimeTest(backBrush != null) && pen != null)
                    {
                        // x1 = xRadius * (1 - cos 45°) is the horizontal distance from the box
                        // edge to the ellipse point at 45 degrees. With xRadius 50, cos gives
                        // about 35.36, so x1 is about 14.64. y1 is found the same way with sin.
                        double x1 = xRadius * Math.Cos(Math.PI / 4);
                        x1 = xRadius - x1;
                        double y1 = yRadius * Math.Sin(Math.PI / 4);
                        y1 = yRadius - y1;
                        Canvas.DrawLine(pen, Coords.Left + x1, Coords.Top + y1, Coords.Right - x1, Coords.Bottom - y1);
                        Canvas.DrawLine(pen, Coords.Right - x1, Coords.Top + y1, Coords.Left + x1, Coords.Bottom - y1);
                    }
				}
			}
            // The text area is the box inset by a third of each radius.
            return new TUIRectangle(Coords.X + xRadius / 3, Coords.Y + yRadius / 3, Coords.Width - 2 * xRadius / 3, Coords.Height - 2 * yRadius / 3);
        }

        /// <summary>
        /// Draws an ellipse with its vertical and horizontal diameters drawn across it, under the
        /// same pen and DateTimeTest condition as HandleOrderBy.
        /// </summary>
        internal TUIRectangle MiDarkGreen()
        {
            double xRadius = Coords.Width / 2;
            double yRadius = Coords.Height / 2;
            TPointF[] points = BezierUtil.GetOval(Coords.X, Coords.Y, xRadius, yRadius);

			using (var backBrush = this.IsConvertible())
			{
				using (var pen = this.Unmap2())
				{
                    Canvas.DrawAndFillBeziers(pen, backBrush, points, true, Clipping);

                    if (DateTimeTest(backBrush != null) && pen != null)
                    {
                        Canvas.DrawLine(pen, Coords.Left + xRadius, Coords.Top, Coords.Left + xRadius, Coords.Bottom);
                        Canvas.DrawLine(pen, Coords.Left, Coords.Top + yRadius, Coords.Right, Coords.Top + yRadius);
                    }
				}
			}
            return new TUIRectangle(Coords.X + xRadius / 3, Coords.Y + yRadius / 3, Coords.Width - 2 * xRadius / 3, Coords.Height - 2 * yRadius / 3);
        }

        /// <summary>
        /// The points go top-left, bottom-right, bottom-left, top-right, so the polygon crosses
        /// itself at the center and draws two triangles that meet tip to tip.
        /// </summary>
        internal TUIRectangle ProcessLine()
        {
            TPointF[] points = new TPointF[4];
            points[0] = new TPointF(Coords.Left, Coords.Top);
            points[1] = new TPointF(Coords.Right, Coords.Bottom);
            points[2] = new TPointF(Coords.Left, Coords.Bottom);
            points[3] = new TPointF(Coords.Right, Coords.Top);

            OnViewCreate(ref points, Coords, ShapeProperties);

			using (var backBrush = this.IsConvertible())
			{
				using (var pen = this.Unmap2())
				{
                    Canvas.DrawAndFillPolygon(pen, backBrush, points, Clipping);
				}
			}

			// The text area is the central half of the box in each direction.
			TUIRectangle ret = new TUIRectangle(Coords.Left + Coords.Width / 4, Coords.Top + Coords.Height / 4, Coords.Width / 2, Coords.Height / 2);
            SelectCalendar(ref ret, Coords, ShapeProperties);
            return ret;
        }

        /// <summary>
        /// Draws a diamond through the midpoints of the four sides and adds its horizontal diagonal
        /// when a pen is present and DateTimeTest allows it.
        /// </summary>
        internal TUIRectangle ParseLineRange()
        {
            TPointF[] points = new TPointF[4];

            double xFactor = Coords.Width / 2;
            double yFactor = Coords.Height / 2;

            points[0] = new TPointF(Coords.Left + xFactor, Coords.Top);
            points[1] = new TPointF(Coords.Right, Coords.Top + yFactor);
            points[2] = new TPointF(Coords.Left + xFactor, Coords.Bottom);
            points[3] = new TPointF(Coords.Left, Coords.Top + yFactor);

            // OnViewCreate may move the diamond's vertices, but the diagonal below uses the raw
            // Coords midline.
            OnViewCreate(ref points, Coords, ShapeProperties);

			using (var backBrush = this.IsConvertible())
			{
				using (var pen = this.Unmap2())
				{
                    Canvas.DrawAndFillPolygon(pen, backBrush, points, Clipping);

                    if (DateTimeTest(backBrush != null) && pen != null)
                    {
                        Canvas.DrawLine(pen, Coords.Left, Coords.Top + yFactor, Coords.Right, Coords.Top + yFactor);
                    }
				}
			}

			TUIRectangle ret = new TUIRectangle(Coords.Left + Coords.Width / 4, Coords.Top + Coords.Height / 4, Coords.Width / 2, Coords.Height / 2);
            SelectCalendar(ref ret, Coords, ShapeProperties);
            return ret;            
        }

        /// <summary>
        /// Produces no outline here beyond calling DecodeCookie with half the width, and returns a
        /// text area in the top third of the box.
        /// </summary>
        internal TUIRectangle AddNamespace()
        {
            // The left edge is Left + W/3.65, and 0.452054794520548 equals 1 - 2/3.65, so the
            // rectangle ends the same distance from Right and is centered horizontally.
            var ret = new TUIRectangle(Coords.Left + Coords.Width / 3.65, Coords.Top, Coords.Width * 0.452054794520548, Coords.Height * 1.0 / 3);
            double sx = Coords.Width * 0.5;
            DecodeCookie(sx, true);

            SelectCalendar(ref ret, Coords, ShapeProperties);
            return ret;
        }

        /// <summary>
        /// Builds the rounded outline as in SetILMap with xFactor at W/6, but its horizontal runs
        /// are Width - xFactor, and it then mirrors part of the right end.
        /// </summary>
        internal TUIRectangle EnsureValid()
        {
            double xFactor = Coords.Width / 6;
            double yFactor = Coords.Height / 2;

            TPointF[] points = new TPointF[25];

            points[0] = new TPointF(Coords.X + xFactor, Coords.Y);

            //move right
            BezierUtil.AddLineAndCorner(points, 1 + 0 * 6, xFactor, yFactor, 1, Coords.Width - xFactor, 0);
            //move down
            BezierUtil.AddLineAndCorner(points, 1 + 1 * 6, xFactor, yFactor, 2, 0, Coords.Height - 2 * yFactor);
            //move left
            BezierUtil.AddLineAndCorner(points, 1 + 2 * 6, xFactor, yFactor, 3, -(Coords.Width - xFactor), 0);
            //move up
            BezierUtil.AddLineAndCorner(points, 1 + 3 * 6, xFactor, yFactor, 0, 0, -(Coords.Height - 2 * yFactor));

            // Indices 4 through 12, the points after the first run up to the start of the bottom
            // run, have each X reflected about the vertical line through points[3] using 2*center
            // - x. With center 100, an X of 110 becomes 90, so that end's corners curve the
            // opposite way.
            double center = points[3].X;
            for (int i = 1 + 0 * 6 + 3; i < 1 + 0 * 6 + 12; i++)
            {
                points[i].X = 2 * center - points[i].X;
            }

			using (var backBrush = this.IsConvertible())
			{
				using (var pen = this.Unmap2())
				{
                    Canvas.DrawAndFillBeziers(pen, backBrush, points, true, Clipping);
				}
			}

            // The text area starts a third of xFactor from Left and ends one full xFactor short of
            // Right, clear of the mirrored end.
            return new TUIRectangle(Coords.X + xFactor / 3, Coords.Y + yFactor / 3, Coords.Width - 4 * xFactor / 3, Coords.Height - 2 * yFactor / 3);
		}

		/// <summary>
		/// Draws a shape with a flat left side and a rounded right half. xFactor is half the width,
		/// so the top run and the corner each cover half of it.
		/// </summary>
		internal TUIRectangle LookupFile()
		{
            double xFactor = Coords.Width / 2;
            double yFactor = Coords.Height / 2;

            TPointF[] points = new TPointF[19];
            points[0] = new TPointF(Coords.X, Coords.Y);
            BezierUtil.AddLineAndCorner(points, 1 + 0 * 6, xFactor, yFactor, 1, Coords.Width - xFactor, 0);
            BezierUtil.AddLineAndCorner(points, 1 + 1 * 6, xFactor, yFactor, 2, 0, Coords.Height - 2 * yFactor);
            // The remaining six entries, indices 13 to 18, form two Bezier segments by hand: one
            // to the bottom-left corner and one back to points[0]. Control points that repeat the
            // endpoints make these edges straight.
            points[1 + 2 * 6 + 0] = points[1 + 1 * 6 + 4];
            points[1 + 2 * 6 + 1] = new TPointF(Coords.Left, Coords.Bottom);
            points[1 + 2 * 6 + 2] = points[1 + 2 * 6 + 1];
            points[1 + 2 * 6 + 3] = points[1 + 2 * 6 + 2];
            points[1 + 2 * 6 + 1 + 3] = points[0];
            points[1 + 2 * 6 + 1 + 4] = points[0];

			using (var backBrush = this.IsConvertible())
			{
				using (var pen = this.Unmap2())
				{
                    Canvas.DrawAndFillBeziers(pen, backBrush, points, true, Clipping);
				}
			}

            // The text area keeps the flat left edge and stops a third of xFactor short of the
            // right side.
            return new TUIRectangle(Coords.X, Coords.Y + yFactor / 3, Coords.Width - xFactor / 3, Coords.Height - 2 * yFactor / 3);
        }

        /// <summary>
        /// Draws a shape with a rounded right end and a pointed left end, whose tip sits at the
        /// middle of the left side. The 22 entries are the start point plus seven three-point
        /// Bezier segments.
        /// </summary>
        internal TUIRectangle PartialScope()
		{
            double xFactor = Coords.Width / 6;
            double yFactor = Coords.Height / 2;
            double xFactorEnd = Coords.Width / 6;

            TPointF[] points = new TPointF[22];
            points[0] = new TPointF(Coords.X + xFactorEnd, Coords.Y);
            BezierUtil.AddLineAndCorner(points, 1 + 0 * 6, xFactor, yFactor, 1, Coords.Width - xFactor - xFactorEnd, 0);
            BezierUtil.AddLineAndCorner(points, 1 + 1 * 6, xFactor, yFactor, 2, 0, Coords.Height - 2 * yFactor);
            points[1 + 2 * 6 + 0] = points[1 + 1 * 6 + 4];
            // The bottom edge stops xFactorEnd in from the left, and the next two segments run to
            // the left-middle tip and back to the start. Their repeated control points keep those
            // edges straight.
            points[1 + 2 * 6 + 1] = new TPointF(Coords.Left + xFactorEnd, Coords.Bottom);
            points[1 + 2 * 6 + 2] = points[1 + 2 * 6 + 1];
            points[1 + 2 * 6 + 3] = points[1 + 2 * 6 + 2];
            points[1 + 2 * 6 + 1 + 3] = new TPointF(Coords.Left, Coords.Top + Coords.Height / 2);
            points[1 + 2 * 6 + 1 + 4] = points[1 + 2 * 6 + 1 + 3];
            points[1 + 2 * 6 + 1 + 5] = points[1 + 2 * 6 + 1 + 3];
            points[1 + 2 * 6 + 1 + 6] = points[0];
            points[1 + 2 * 6 + 1 + 7] = points[0];

			using (var backBrush = this.IsConvertible())
			{
				using (var pen = this.Unmap2())
				{
                    Canvas.DrawAndFillBeziers(pen, backBrush, points, true, Clipping);
				}
			}

            // The text spans the flat middle between the pointed end and the rounded end, at full
            // height.
            return new TUIRectangle(Coords.X + xFactorEnd, Coords.Y, Coords.Width - xFactor - xFactorEnd, Coords.Height);
		}

        /// <summary>
        /// Draws a pentagon that points down. The sides stop a fifth of the height above the
        /// bottom, and the tip is at the bottom center.
        /// </summary>
        internal TUIRectangle ToServiceXml()
        {
            TPointF[] points = new TPointF[5];
            points[0] = new TPointF(Coords.X, Coords.Y);
            points[1] = new TPointF(Coords.Right, Coords.Y);
            points[2] = new TPointF(Coords.Right, Coords.Bottom - Coords.Height / 5);
            points[3] = new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom);
            points[4] = new TPointF(Coords.Left, Coords.Bottom - Coords.Height / 5);

            OnViewCreate(ref points, Coords, ShapeProperties);

			using (var backBrush = this.IsConvertible())
			{
				using (var pen = this.Unmap2())
				{
                    Canvas.DrawAndFillPolygon(pen, backBrush, points, Clipping);
				}
			}

			// The text stays in the upper four fifths, above the sloped lower edges.
			var ret = new TUIRectangle(Coords.X, Coords.Y, Coords.Width, Coords.Height * 4 / 5);
            SelectCalendar(ref ret, Coords, ShapeProperties);
            return ret;
        }

        /// <summary>
        /// Fills the rectangle, then draws its border and two vertical lines each 5/41 of the width
        /// in from a side.
        /// </summary>
        internal TUIRectangle TestFloat()
        {
            bool haveBorder = false;
			using (var backBrush = this.IsConvertible())
			{
				if (backBrush != null)
				{
                    Canvas.FillRectangle(backBrush, Coords, Clipping);
                    // haveBorder becomes true only after a fill, so the border and lines are drawn
                    // only if a brush existed, a pen exists, Clipping is None and DateTimeTest
                    // returns true.
                    haveBorder = true;
				}
			}

			using (var pen = this.Unmap2())
			{
				if (pen != null && Clipping == TClippingStyle.None && DateTimeTest(haveBorder))
				{
                    Canvas.DrawRectangle(pen, Coords.X, Coords.Y, Coords.Width, Coords.Height);
                    Canvas.DrawLine(pen, Coords.X + Coords.Width * 5 / 41, Coords.Top, Coords.Left + Coords.Width * 5 / 41, Coords.Bottom);
                    Canvas.DrawLine(pen, Coords.Right - Coords.Width * 5 / 41, Coords.Top, Coords.Right - Coords.Width * 5 / 41, Coords.Bottom);
                }
			}

			// The text sits between the two inner lines. 1 - 2*5/41 = 31/41 of the width.
			var ret = new TUIRectangle(Coords.X + Coords.Width * 5 / 41, Coords.Y, Coords.Width * (31.0 / 41), Coords.Height);

            SelectCalendar(ref ret, Coords, ShapeProperties);
            return ret;
        }

        /// <summary>
        /// Fills the rectangle and, under the same conditions as TestFloat, draws its border, a
        /// vertical line at a fifth of the width and a horizontal line at a fifth of the height.
        /// </summary>
        internal TUIRectangle IntCompound()
        {
            bool haveBorder = false;
			using (var backBrush = this.IsConvertible())
			{
				if (backBrush != null)
				{
                    Canvas.FillRectangle(backBrush, Coords, Clipping);
                    haveBorder = true;
				}
			}

			using (var pen = this.Unmap2())
			{
				if (pen != null && Clipping == TClippingStyle.None && DateTimeTest(haveBorder))
				{
                    Canvas.DrawRectangle(pen, Coords.X, Coords.Y, Coords.Width, Coords.Height);
                    Canvas.DrawLine(pen, Coords.X + Coords.Width / 5, Coords.Top, Coords.Left + Coords.Width / 5, Coords.Bottom);
                    Canvas.DrawLine(pen, Coords.Left, Coords.Top + Coords.Height / 5, Coords.Right, Coords.Top + Coords.Height / 5);
                }
			}

			// The text takes the lower-right area past both lines, four fifths of each dimension.
			var ret = new TUIRectangle(Coords.X + Coords.Width / 5, Coords.Y + Coords.Height / 5, Coords.Width * 4 / 5, Coords.Height * 4 / 5);
            SelectCalendar(ref ret, Coords, ShapeProperties);
            return ret;
        }

        /// <summary>
        /// Splits the points into paths using the pSegmentInfo bytes. It returns null, not an empty
        /// array, when that option is absent.
        /// </summary>
        private static NodeOutput[] GetLines(TPointF[] polyPointData, TShapeProperties shape)
        {
            var segmentInfo = shape.ShapeOptions.AsByteArray(TShapeOption.pSegmentInfo);
            if (segmentInfo == null) return null;
            // Segment entries start at byte 6 and are two bytes each. ParsePath moves ipt forward
            // through ref, and the loop's += 2 then steps past the entry where that path ended.
            int ipt = 6;
            // currPointIndex is shared by every ParsePath call, so each path takes up the points
            // after the ones the previous path used.
            int currPointIndex = 0; //polyline start index.
            var ret = new List<NodeOutput>();
            for (; ipt < segmentInfo.Length; ipt += 2)
            {
                var line = ParsePath(polyPointData, segmentInfo, ref ipt, ref currPointIndex);
                // Only results for which CopyValue returns true are kept.
                if (line.CopyValue()) ret.Add(line);
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Reads two-byte entries until an end-of-path entry sets processed or the bytes run out.
        /// It collects point arrays and a matching flag for each one. Any failure in
        /// AddPointsToShape returns a NodeOutput(false, false).
        /// </summary>
        private static NodeOutput ParsePath(TPointF[] polyPointData, byte[] segmentInfo, ref int ipt, ref int currPointIndex)
        {
            NodeOutput ret = new NodeOutput(true, true);
            List<TPointF> curveData = new List<TPointF>();
            List<TPointF[]> pointArrays = new List<TPointF[]>();
            List<bool> ambdata = new List<bool>();
            bool processed = false;
            // maxPts records the index where this path began and is passed unchanged to
            // WritePages.
            int maxPts = currPointIndex;
            while (ipt < segmentInfo.Length && !processed)
            {
                byte verb1 = segmentInfo[ipt];
                byte verb2 = segmentInfo[ipt + 1];

                // The top three bits of the second byte give the entry type, and its low five bits
                // are the high part of a 13-bit count. For example, bytes 0x03 and 0x21 give type
                // 1 and count (1 << 8) + 3 = 259.
                var t = (GrandParent)(verb2 >> 5);
                int count = ((verb2 & 0x1F) << 8) + verb1;

                if (t == GrandParent.BrokerRaw)
                {
                    WritePages(polyPointData, curveData, verb1, verb2, ref currPointIndex, maxPts, ref ret);
                }
                else
                {
                    if (!AddPointsToShape(polyPointData, ref currPointIndex, pointArrays, ambdata, ref curveData, t, count, ref ret, out processed)) return new NodeOutput(false, false);
                }

                // ipt is not advanced after the entry that ended the path, so GetLines' own += 2
                // moves past it.
                if (!processed) ipt = ipt + 2;
            }

            // Points still pending when the bytes run out are kept as a last array flagged false.
            if (curveData.Count > 0)
            {
                pointArrays.Add(curveData.ToArray());
                ambdata.Add(false);
            }
            // PQQRTermType and Ambdata are parallel: each array has one flag, true if a ZeroDate
            // entry split it off and false otherwise.
            ret.PQQRTermType = pointArrays.ToArray();
            ret.Ambdata = ambdata.ToArray();
            return ret;
        }

        /// <summary>
        /// Applies one entry count times, adding points to curveData and moving currPointIndex. It
        /// returns false on out-of-range indices or unknown types. curveData is passed by ref
        /// because ZeroDate and Ifaces replace it with a new list.
        /// </summary>
        private static bool AddPointsToShape(TPointF[] polyPointData, ref int currPointIndex, List<TPointF[]> pointArrays, List<bool> ambdata, ref List<TPointF> curveData, GrandParent t, int count, ref NodeOutput ret, out bool processed)
        {
            processed = false;
            // A count of 0 is treated as 1, so every entry acts at least once.
            if (count == 0) count = 1;
            for (int i = 0; i < count; i++)
            {
                switch (t)
                {
                    case GrandParent.BrokerRaw:
                        break;
                    case GrandParent.ShowAllMembers:
                        // This case and EventAction need currPointIndex >= 1, because both
                        // continue from an earlier point.
                        if (currPointIndex < 1 || currPointIndex >= polyPointData.Length) return false;
                        if (curveData.Count < 1) return false; //should not really happen... but shouldn't crash if so.
                        // A straight segment is stored as a cubic Bezier. The first control point
                        // repeats the current end, the target point serves as both the second
                        // control point and the new end, and one source point is used.
                        curveData.Add(curveData[curveData.Count - 1]);
                        curveData.Add(polyPointData[currPointIndex]);
                        curveData.Add(polyPointData[currPointIndex]);
                        currPointIndex++;
                        break;
                    case GrandParent.EventAction:
                        // A curve uses three source points, two control points and an end, so the
                        // check covers currPointIndex + 2.
                        if (currPointIndex < 1 || currPointIndex + 2 >= polyPointData.Length) return false;
                        curveData.Add(polyPointData[currPointIndex]);
                        curveData.Add(polyPointData[currPointIndex + 1]);
                        curveData.Add(polyPointData[currPointIndex + 2]);
                        currPointIndex += 3;
                        break;
                    // Adds a single point. Index 0 is allowed, so this case can begin a path.
                    case GrandParent.FINALLY:
                        if (currPointIndex >= polyPointData.Length) return false;
                        curveData.Add(polyPointData[currPointIndex]);
                        currPointIndex++;
                        break;
                    case GrandParent.ZeroDate:
                        // Closes the current run as its own array flagged true and starts a fresh
                        // list. An empty run adds nothing.
                        if (curveData.Count > 0)
                        {
                            pointArrays.Add(curveData.ToArray());
                            curveData = new List<TPointF>();
                            ambdata.Add(true);
                        }
                        break;
                    case GrandParent.Ifaces: //end of path.
                        // Marks the path as finished and saves any pending points flagged false.
                        // The loop still runs through the rest of count.
                        processed = true;
                        if (curveData.Count > 0)
                        {
                            pointArrays.Add(curveData.ToArray());
                            ambdata.Add(false);
                            curveData = new List<TPointF>();
                        }
                        break;
                    default:
                        //unhandled case.
                        return false;
                }
            }

            return true;
        }
	}
}
