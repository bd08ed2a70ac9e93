/*
 * Draws arrowheads at the ends of lines and polylines, and moves a line's ends back so the stroke
 * stops inside its arrowheads. For a polyline, FindEndPoints skips points repeated at either end
 * so that each arrow takes its direction from the nearest distinct point; ReadOperator and
 * AcquireLease both rely on it. TransformFor sizes the head and tail arrows from the pen and
 * passes them to DrawArrow, which builds each outline from the cosine and sine that GetDirection
 * returns. InsertRange and ShortenLine work out how far the first and last points move, from the
 * arrow style, the size factors and the pen width.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.IO;

namespace FlexCel.Core
{
    internal static class OrderDetail
    {
        /// <summary>
        /// Maps the length setting to a multiplier of 2, 3 or 5; any other value counts as medium
        /// (3).
        /// </summary>
        private static double GetArrowLenFactor(TArrowLen ArrowLen)
        {
            switch (ArrowLen)
            {
                case TArrowLen.Small:
                    return 2;

                case TArrowLen.Medium:
                    return 3;

                case TArrowLen.Large:
                    return 5;

                default:
                    return 3;
            }
        }

        /// <summary>
        /// Same scale as GetArrowLenFactor, applied to the arrow's width.
        /// </summary>
        private static double GetArrowWidthFactor(TArrowWidth ArrowWidth)
        {
            switch (ArrowWidth)
            {
                case TArrowWidth.Small:
                    return 2;

                case TArrowWidth.Medium:
                    return 3;

                case TArrowWidth.Large:
                    return 5;

                default:
                    return 3;
            }
        }

        /// <summary>
        /// Straight line: the head arrow sits at (X1, Y1) pointing away from (X2, Y2), and the tail
        /// arrow sits at (X2, Y2) pointing away from (X1, Y1).
        /// </summary>
        internal static void GetNewInstance(IFlxGraphics Canvas, TUIPen Pen, double X1, double Y1, double X2, double Y2, TClippingStyle Clipping)
        {
            TransformFor(Canvas, Pen, X1, Y1, X2, Y2, X2, Y2, X1, Y1, Clipping);
        }

        internal static void ReadOperator(IFlxGraphics Canvas, TUIPen Pen, TPointF[] Points, TClippingStyle Clipping)
        {
            int Count;
            int First;
            int Last;

            // Fewer than two points give no direction, so no arrows are drawn.
            if (!FindEndPoints(Points, out Count, out First, out Last)) return;

            checked
            {
                // The head goes at Points[0], aimed from Points[First], and the tail goes at the
                // last point, aimed from Points[Last]. Example: A, A, B, C, C gives First = Last =
                // 2, so both arrows take their direction from B.
                TransformFor(Canvas, Pen, Points[Last].X, Points[Last].Y, Points[Count - 1].X, Points[Count - 1].Y, Points[First].X, Points[First].Y, Points[0].X, Points[0].Y, Clipping);
            }
        }

		/// <summary>
		/// Returns false, with all outputs 0, when there are fewer than two points. Otherwise First
		/// is the first index whose point differs from Points[0], and Last is the last index whose
		/// point differs from the final point; they stop at Count - 1 and 0 when every point is the
		/// same. For two distinct points First is 1 and Last is 0, so First can exceed Last.
		/// </summary>
		private static bool FindEndPoints(TPointF[] Points, out int Count, out int First, out int Last)
		{
            Count = Points.Length;
			if(Count < 2)
			{
                Count = 0;
                First = 0;
                Last = 0;
				return false;
			}

            First = 1;
			while(First < Count - 1 && Points[First] == Points[0]) 
            checked
            {
                First++;
            }

            Last = Count - 1;
			while(Last > 0 && Points[Last] == Points[Count - 1])
            checked
            {
                Last--;
            }

			return true;
		}

        internal static void TransformFor(IFlxGraphics Canvas, TUIPen Pen, double TailFromX, double TailFromY, double TailX, double TailY, double HeadFromX, double HeadFromY, double HeadX, double HeadY, TClippingStyle Clipping)
        {
            // A null pen draws nothing.
            if (Pen == null) return;

            // Arrow size grows with half the pen width but never drops below Pen.Zoom100. Example:
            // a pen of width 4 with Zoom100 below 2 gives 2, so a medium head is 6 long and 6
            // wide.
            double WidthFactor = Math.Max(Pen.Zoom100, Pen.Width / 2);
            TArrowStyle Style = Pen.HeadArrow.Style;
            if (Style != TArrowStyle.None)
            {
                double Len = GetArrowLenFactor(Pen.HeadArrow.Len) * WidthFactor;
                double Width = GetArrowWidthFactor(Pen.HeadArrow.Width) * WidthFactor;

                DrawArrow(Canvas, Pen, HeadFromX, HeadFromY, HeadX, HeadY, Style, Len, Width, Clipping);
            }

            Style = Pen.TailArrow.Style;
            if (Style != TArrowStyle.None)
            {
                double Len = GetArrowLenFactor(Pen.TailArrow.Len) * WidthFactor;
                double Width = GetArrowWidthFactor(Pen.TailArrow.Width) * WidthFactor;

                DrawArrow(Canvas, Pen, TailFromX, TailFromY, TailX, TailY, Style, Len, Width, Clipping);
            }
        }

        /// <summary>
        /// (X, Y) is the tip and (FromX, FromY) sets the direction; the arrow is filled or stroked
        /// in the pen colour.
        /// </summary>
        private static void DrawArrow(IFlxGraphics Canvas, TUIPen Pen, double FromX, double FromY, double X, double Y, TArrowStyle Style, double ArrowLen, double ArrowWidth, TClippingStyle Clipping)
        {
            if (Style == TArrowStyle.None || Pen == null) return;

            double Direction;
            double UnitFactor;
            // Direction receives the cosine and UnitFactor the sine of the angle from the from
            // point to the tip; both are 0 when the points coincide.
            GetDirection(FromX, FromY, X, Y,
                out Direction, out UnitFactor);

            // Oval heads do not use the direction.
            if (Style == TArrowStyle.Oval)
            {
                DrawOvalArrow(Canvas, Pen, X, Y, ArrowLen, ArrowWidth);
     
                return;
            }

            int Num = 3;
            if (Style == TArrowStyle.Stealth || Style == TArrowStyle.Diamond) Num = 4;

            TPointF[] Arrow = new TPointF[Num];

            // A diamond centred on the tip: ArrowLen forward and back along the line, and
            // ArrowWidth to each side along the (sin, -cos) perpendicular.
            if (Style == TArrowStyle.Diamond)
            {
                Arrow[0] = new TPointF(X + ArrowWidth * UnitFactor, Y - ArrowWidth * Direction);
                Arrow[1] = new TPointF(X + ArrowLen * Direction, Y + ArrowLen * UnitFactor);
                Arrow[2] = new TPointF(X - ArrowWidth * UnitFactor, Y + ArrowWidth * Direction);
                Arrow[3] = new TPointF(X - ArrowLen * Direction, Y - ArrowLen * UnitFactor);
            }
            else
            {
                // A triangle with its point at (X, Y) and its base 2 * ArrowLen back along the
                // line, ArrowWidth to each side. Example: tip (10, 0), heading +X, ArrowLen 3,
                // ArrowWidth 3 gives (4, -3), (10, 0), (4, 3).
                Arrow[0] = new TPointF(X - 2 * ArrowLen * Direction + ArrowWidth * UnitFactor, Y - 2 * ArrowLen * UnitFactor - ArrowWidth * Direction);
                Arrow[1] = new TPointF(X, Y);
                Arrow[2] = new TPointF(X - 2 * ArrowLen * Direction - ArrowWidth * UnitFactor, Y - 2 * ArrowLen * UnitFactor + ArrowWidth * Direction);
                // Stealth adds a notch on the axis 4/3 * ArrowLen back from the tip, (6, 0) in the
                // example above, so the closed outline runs corner, tip, corner, notch.
                if (Style == TArrowStyle.Stealth) Arrow[3] = new TPointF(X - ArrowLen * 2 * 2 / 3 * Direction, Y - ArrowLen * 2 * 2 / 3 * UnitFactor);
            }

            // Open heads are stroked as two lines with round caps, using a new pen of the same
            // colour and width, and only when Clipping is None. Every other style is filled in the
            // pen colour with no outline.
            if (Style == TArrowStyle.Open)
            {
                if (Clipping == TClippingStyle.None)
                {
                    using (TUIPen ArrowPen = TUIPen.Create(Pen.Color, Pen.Width))
                    {
                        if (ArrowPen != null)
                        {
                            ArrowPen.LineCap = TLineCap.Round;
                            Canvas.DrawLinesWithoutArrows(ArrowPen, Arrow);
                        }
                    }
                }
            }
            else
            {
                using (TUIBrush ArrowBrush = TUISolidBrush.Create(Pen.Color))
                {
                    Canvas.DrawAndFillPolygon(null, ArrowBrush, Arrow);
                }
            }
        }

        private static double GetDirection(double X1, double Y1, double X2, double Y2, 
            out double CosAlpha, out double SinAlpha)
        {
            double Distance = Math.Sqrt((X2 - X1) * (X2 - X1) + (Y2 - Y1) * (Y2 - Y1));

            // A coordinate that doesn't change leaves its component at 0 without dividing, so
            // equal points give 0 and 0 instead of NaN.
            CosAlpha = 0;
            if (X2 != X1) CosAlpha = (X2 - X1) / Distance;

            SinAlpha = 0;
            if (Y2 != Y1) SinAlpha = (Y2 - Y1) / Distance;

            return Distance;
        }

        private static void DrawOvalArrow(IFlxGraphics Canvas, TUIPen Pen, double X, double Y, double ArrowLen, double ArrowWidth)
        {
            TPointF[] Oval = BezierUtil.GetOval(X - ArrowLen, Y - ArrowWidth, ArrowLen, ArrowWidth);
            if (Pen != null)
            {
                using (TUIBrush OvalBrush = TUISolidBrush.Create(Pen.Color))
                {
                    Canvas.DrawAndFillBeziersWithoutArrows(null, OvalBrush, new TPointF[][] { Oval }, new bool[] { true }, TClippingStyle.None);
                }
            }
        }

        /// <summary>
        /// Returns Points itself when the pen has no arrows or there are fewer than two points.
        /// Otherwise it returns a new array of the same length in which the repeated start points
        /// become the shortened start, the repeated end points become the shortened end, and the
        /// rest are copied.
        /// </summary>
        internal static TPointF[] AcquireLease(TUIPen Pen, TPointF[] Points)
        {
            if (Pen == null || Pen.HeadArrow.Style == TArrowStyle.None && Pen.TailArrow.Style == TArrowStyle.None) return Points;
 
            int Count;
            int First;
            int Last;

            if (!FindEndPoints(Points, out Count, out First, out Last)) return Points;

            TPointF InsertedStartingLine;
            TPointF InsertedEndingLine;
            checked
            {
                InsertRange(Pen, Points[0].X, Points[0].Y, Points[First].X, Points[First].Y, Points[Last].X, Points[Last].Y, Points[Count - 1].X, Points[Count - 1].Y, out InsertedStartingLine, out InsertedEndingLine);
            }

            TPointF[] NewRefs = new TPointF[Points.Length];

            // The three ranges together cover every index even when First > Last. Example: A, A,
            // B, C, C gives NewStart, NewStart, B, NewEnd, NewEnd, and two points A, B give
            // NewStart, NewEnd.
            for (int i = 0; i < First; i++)
            checked
            {
                NewRefs[i] = InsertedStartingLine;
            }

            for (int i = First; i <= Last; i++)
            checked
            {
                NewRefs[i] = Points[i];
            }

            for (int i = Last + 1; i < NewRefs.Length; i++)
            checked
            {
                NewRefs[i] = InsertedEndingLine;
            }

            return NewRefs;
        }


        /// <summary>
        /// (X1, Y1) is the start and (X2, Y2) the next distinct point; (X3, Y3) is the last
        /// distinct point before the end (X4, Y4). The head arrow's settings shorten the start and
        /// the tail arrow's settings shorten the end.
        /// </summary>
        public static void InsertRange(TUIPen Pen, double X1, double Y1, double X2, double Y2, double X3, double Y3, double X4, double Y4, out TPointF NewStart, out TPointF NewEnd)
        {
            if (Pen == null || Pen.HeadArrow.Style == TArrowStyle.None && Pen.TailArrow.Style == TArrowStyle.None)
            {
                NewStart = new TPointF(X1, Y1);
                NewEnd = new TPointF(X4, Y4);
                return;
            }

            double Width = Pen.Width;
            double HeadArrowFactor = GetArrowWidthFactor(Pen.HeadArrow.Width);
            double HeadArrowLen = GetArrowLenFactor(Pen.HeadArrow.Len);

            double X0 = X1;
            double Y0 = Y1;

            double Direction;
            double UnitFactor;
            // The out parameters are swapped here: UnitFactor gets the cosine and Direction the
            // sine, so the start moves toward (X2, Y2).
            GetDirection(X1, Y1, X2, Y2, out UnitFactor, out Direction);

            ShortenLine(Pen.HeadArrow.Style, ref X0, ref Y0, HeadArrowLen, Width, HeadArrowFactor, UnitFactor, Direction);

            double TailArrowFactor = GetArrowWidthFactor(Pen.TailArrow.Width);
            double TailArrowLen = GetArrowLenFactor(Pen.TailArrow.Len);

            double XEnd = X4;
            double YEnd = Y4;

            // Here Direction holds the cosine again; negating both moves the end back toward (X3,
            // Y3).
            GetDirection(X3, Y3, X4, Y4, out Direction, out UnitFactor);

            ShortenLine(Pen.TailArrow.Style, ref XEnd, ref YEnd, TailArrowLen, Width, TailArrowFactor, -Direction, -UnitFactor);

            NewStart = new TPointF(X0, Y0);
            NewEnd = new TPointF(XEnd, YEnd);
        }

        /// <summary>
        /// Moves (X, Y) by an offset along (Dx, Dy). Only Normal and Stealth move the point; any
        /// other style leaves it where it is.
        /// </summary>
        private static void ShortenLine(TArrowStyle Style, ref double X, ref double Y, double LenFactor, double PenWidth, double WidthFactor, double Dx, double Dy)
        {
            switch (Style)
            {
                case TArrowStyle.Normal:
                    // Example: LenFactor 3, pen width 2 and WidthFactor 3 give 3 * 2 * 4 / 6 = 4.
                    double Offset = LenFactor * PenWidth * (1 + WidthFactor) / (2 * WidthFactor);
                    X = X + Offset * Dx;
                    Y = Y + Offset * Dy;
                    break;

                case TArrowStyle.Stealth:
                    // With the same inputs Stealth moves 3 * 2 * 9 / 18 = 3.
                    double offset = LenFactor * PenWidth * (2 * WidthFactor + 3) / (6 * WidthFactor);
                    X = X + offset * Dx;
                    Y = Y + offset * Dy;
                    break;
            }
        }

    }
}
