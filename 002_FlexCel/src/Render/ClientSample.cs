/*
 * Draws conditional-format icon glyphs onto a canvas, one icon per call, inside a given rectangle.
 * SetRawValue picks an Add method from the icon set. Each Add method creates the pens and brushes
 * for the chosen style index, hands them to a Draw or shape helper, and disposes them when that
 * call returns. The shape helpers get outline points from the rectangle in one of three ways:
 * computing them directly, scaling the integer tables at the end, or rotating the down-arrow
 * outline. They then pass those points to members of Canvas. The only shared state is the canvas
 * and the pen-width scale set at construction, and nothing is cached between calls.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds only the two readonly fields below, so one instance can draw any number of icons in
    /// sequence on the same canvas.
    /// </summary>
    internal class ClientSample
    {
        /// <summary>
        /// Receives every shape and line call, and also supplies the QueryUrl and Amounts brushes
        /// used by the quarters, stars and second traffic-light set.
        /// </summary>
        readonly MvxConsoleView Canvas;
        /// <summary>
        /// Multiplies pen widths only: icon outlines use half of it, and the black frame and
        /// quarter-circle outline use all of it, so Scale 2 gives 1.0 and 2.0. Shape coordinates
        /// come only from the rectangle and are never scaled.
        /// </summary>
        readonly double Scale;

        public ClientSample(MvxConsoleView canvas, double scale)
        {
            Canvas = canvas;
            Scale = scale;
        }

        /// <summary>
        /// Style is the zero-based icon index within the set, and in most colored sets 0 gets the
        /// red pen and brush. Icon sets not listed in the switch draw nothing and raise no error.
        /// Style isn't range-checked here, so each Add method decides what an out-of-range value
        /// does.
        /// </summary>
        public void SetRawValue(TUIRectangle location, TCondFmtIconSet t, int style)
        {
            switch (t)
            {
                case TCondFmtIconSet.Set3Arrows:
                    Add3Arrows(location, style);
                    break;

                case TCondFmtIconSet.Set3ArrowsGray:
                    Add3ArrowsGray(location, style);
                    break;

                case TCondFmtIconSet.Set3Flags:
                    Add3Flags(location, style);
                    break;

                case TCondFmtIconSet.Set3TrafficLights1:
                    Add3TrafficLights1(location, style);
                    break;

                case TCondFmtIconSet.Set3TrafficLights2:
                    Add3TrafficLights2(location, style);
                    break;

                case TCondFmtIconSet.Set3Signs:
                    Add3Signs(location, style);
                    break;

                case TCondFmtIconSet.Set3Symbols:
                    Add3Symbols(location, style);
                    break;

                case TCondFmtIconSet.Set3Symbols2:
                    Add3Symbols2(location, style);
                    break;

                case TCondFmtIconSet.Set4Arrows:
                    Add4Arrows(location, style);
                    break;

                case TCondFmtIconSet.Set4ArrowsGray:
                    Add4ArrowsGray(location, style);
                    break;

                case TCondFmtIconSet.Set4RedToBlack:
                    Add4RedToBlack(location, style);
                    break;

                case TCondFmtIconSet.Set4Rating:
                    Add4Rating(location, style);
                    break;

                case TCondFmtIconSet.Set4TrafficLights:
                    Add4TrafficLights(location, style);
                    break;

                case TCondFmtIconSet.Set5Arrows:
                    Add5Arrows(location, style);
                    break;

                case TCondFmtIconSet.Set5ArrowsGray:
                    Add5ArrowsGray(location, style);
                    break;

                case TCondFmtIconSet.Set5Rating:
                    Add5Rating(location, style);
                    break;

                case TCondFmtIconSet.Set5Quarters:
                    Add5Quarters(location, style);
                    break;

                case TCondFmtIconSet.Set3Triangles:
                    Add3Triangles(location, style);
                    break;

                case TCondFmtIconSet.Set3Stars:
                    Add3Stars(location, style);
                    break;

                case TCondFmtIconSet.Set5Boxes:
                    Add5Boxes(location, style);
                    break;
            }
        }

        /// <summary>
        /// Colors come from the three-level mapping, so a style of 3 or more still gets a green pen
        /// and brush, but Draw3Arrows then draws nothing for it.
        /// </summary>
        private void Add3Arrows(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetIconBrush(location, style))
            using (TUIPen border = GetIconPen(style))
            {
                Draw3Arrows(style, border, back, location);
            }
        }

        /// <summary>
        /// Same arrows as Add3Arrows, but every style gets the same gray gradient and pen, so only
        /// the arrow direction changes.
        /// </summary>
        private void Add3ArrowsGray(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetGrayBrush(location))
            using (TUIPen border = GetGrayPen())
            {
                Draw3Arrows(style, border, back, location);
            }
        }

        /// <summary>
        /// Style only changes the color here: DrawFlag draws the same flag for every value, and
        /// anything other than 0 or 1 comes out green.
        /// </summary>
        private void Add3Flags(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetIconBrush(location, style))
            using (TUIPen border = GetIconPen(style))
            {
                DrawFlag(border, back, location);
            }
        }

        /// <summary>
        /// Every style draws a circle filling the whole rectangle; only the color varies.
        /// </summary>
        private void Add3TrafficLights1(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetIconBrush(location, style))
            using (TUIPen border = GetIconPen(style))
            {
                DrawCircle(border, back, location);
            }
        }

        /// <summary>
        /// The black frame, at full Scale width and with Canvas.QueryUrl in the brush slot, is
        /// issued first and the colored circle second, so swapping the two blocks changes which
        /// shape is drawn last.
        /// </summary>
        private void Add3TrafficLights2(TUIRectangle location, int style)
        {
            using (TUIPen frame = TUIPen.Create(Colors.Black, Scale))
            {
                DrawFrame(frame, Canvas.QueryUrl, location);
            }

            using (TUIBrush back = GetIconBrush(location, style))
            using (TUIPen border = GetIconPen(style))
            {
                // Inflate is given minus an eighth of each side, for example -2 and -2 for a 16x16
                // cell.
                DrawCircle(border, back, TUIRectangle.Inflate(location, -location.Width / 8, -location.Height / 8));
            }
        }

        private void Add3Signs(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetIconBrush(location, style))
            using (TUIPen border = GetIconPen(style))
            {
                Draw3Signs(style, border, back, location);
            }
        }

        private void Add3Symbols(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetIconBrush(location, style))
            using (TUIPen border = GetIconPen(style))
            {
                Draw3Symbols(style, border, back, location);
            }
        }

        private void Add3Symbols2(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetIconBrush(location, style))
            using (TUIPen border = GetIconPen(style))
            {
                Draw3Symbols2(style, border, back, location);
            }
        }

        /// <summary>
        /// Uses the four-level colors: 0 red, 1 and 2 yellow, 3 and above green. Draw4Arrows draws
        /// nothing past 3.
        /// </summary>
        private void Add4Arrows(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetIconBrush4(location, style))
            using (TUIPen border = GetIconPen4(style))
            {
                Draw4Arrows(style, border, back, location);
            }
        }

        private void Add4ArrowsGray(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetGrayBrush(location))
            using (TUIPen border = GetGrayPen())
            {
                Draw4Arrows(style, border, back, location);
            }
        }

        /// <summary>
        /// Only the brush varies with style. GetRedToBlackPen returns null for every style, and a
        /// using statement on a null resource simply skips disposal.
        /// </summary>
        private void Add4RedToBlack(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetRedToBlackBrush(style))
            using (TUIPen border = GetRedToBlackPen(style))
            {
                DrawCircle(border, back, location);
            }
        }

        /// <summary>
        /// DrawBars takes the number of lit bars, so style+1 lights one bar for style 0 and all
        /// four for style 3. Add5Rating passes style unchanged, so its style 0 lights none.
        /// </summary>
        private void Add4Rating(TUIRectangle location, int style)
        {
            using (TUIPen frame = GetBluePen())
            using (TUIPen frame2 = GetLightGrayPen())
            using (TUIBrush back1 = GetBlueBrush(location))
            using (TUIBrush back2 = GetLightGrayBrush())
            {
                DrawBars(location, style + 1, frame, frame2, back1, back2);
            }
        }

        /// <summary>
        /// Circle colors: 0 black, 1 red, 2 yellow, 3 and above green.
        /// </summary>
        private void Add4TrafficLights(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetTrafficLightBrush4(location, style))
            using (TUIPen border = GetTrafficLightPen4(style))
            {
                DrawCircle(border, back, location);
            }
        }

        /// <summary>
        /// Five-level colors: 0 red, 1 to 3 yellow, 4 and above green.
        /// </summary>
        private void Add5Arrows(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetIconBrush5(location, style))
            using (TUIPen border = GetIconPen5(style))
            {
                Draw5Arrows(style, border, back, location);
            }
        }

        private void Add5ArrowsGray(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetGrayBrush(location))
            using (TUIPen border = GetGrayPen())
            {
                Draw5Arrows(style, border, back, location);
            }
        }

        /// <summary>
        /// Five icons share the four-bar drawing: style 0 lights no bar and style 4 lights all
        /// four.
        /// </summary>
        private void Add5Rating(TUIRectangle location, int style)
        {
            using (TUIPen frame = GetBluePen())
            using (TUIPen frame2 = GetLightGrayPen())
            using (TUIBrush back1 = GetBlueBrush(location))
            using (TUIBrush back2 = GetLightGrayBrush())
            {
                DrawBars(location, style, frame, frame2, back1, back2);
            }
        }

        /// <summary>
        /// The outline is always black at full Scale width. Styles 0 to 3 draw the circle with
        /// Canvas.Amounts, and styles 1 to 3 add a pie with Canvas.QueryUrl that starts at -π/2 and
        /// grows by a quarter turn per style: to 0, π/2 and π. Style 4 draws the whole circle with
        /// QueryUrl, and other values draw nothing. Angles here are radians, unlike the degrees of
        /// DrawRotatedArrow.
        /// </summary>
        private void Add5Quarters(TUIRectangle location, int style)
        {
            using (TUIPen border = TUIPen.Create(Colors.Black, Scale))
            {
                switch (style)
                {
                    case 0: DrawCircle(border, Canvas.Amounts, location); break;

                    // The pie is passed a null pen and is issued after the circle it sits on.
                    case 1: DrawCircle(border, Canvas.Amounts, location); DrawPie(null, Canvas.QueryUrl, location, -Math.PI / 2, 0); break;

                    case 2: DrawCircle(border, Canvas.Amounts, location); DrawPie(null, Canvas.QueryUrl, location, -Math.PI / 2, Math.PI / 2); break;

                    case 3: DrawCircle(border, Canvas.Amounts, location); DrawPie(null, Canvas.QueryUrl, location, -Math.PI / 2, Math.PI); break;

                    case 4: DrawCircle(border, Canvas.QueryUrl, location); break;
                }
            }
        }

        /// <summary>
        /// Three-level colors; in Draw3Triangles style 1 is a flat rectangle call rather than a
        /// triangle.
        /// </summary>
        private void Add3Triangles(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetIconBrush(location, style))
            using (TUIPen border = GetIconPen(style))
            {
                Draw3Triangles(style, border, back, location);
            }
        }

        /// <summary>
        /// The yellow brush and pen are created for every style, and the light gray pen outlines
        /// the unlit part. Style 0 uses neither yellow resource, but they are still disposed.
        /// </summary>
        private void Add3Stars(TUIRectangle location, int style)
        {
            using (TUIBrush back = GetYellowBrush(location))
            using (TUIPen border = GetYellowPen())
            using (TUIPen offBorder = GetLightGrayPen())
            {
                Draw3Stars(style, offBorder, border, back, location);
            }
        }

        /// <summary>
        /// As in Add5Rating, style is the lit count passed straight through, so 0 lights no box and
        /// 4 lights all four.
        /// </summary>
        private void Add5Boxes(TUIRectangle location, int style)
        {
            using (TUIPen frame = GetBluePen())
            using (TUIPen frame2 = GetLightGrayPen())
            using (TUIBrush back1 = GetBlueBrush(location))
            using (TUIBrush back2 = GetLightGrayBrush())
            {
                DrawBoxes(location, style, frame, frame2, back1, back2);
            }
        }

        /// <summary>
        /// Each gradient is built for the icon's own rectangle, so every icon needs a new brush.
        /// Every gradient here runs from a lighter first color to a darker second one with the same
        /// -45 and true arguments, while the solid brushes need no rectangle.
        /// </summary>
        private TUIBrush GetBlackBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, true);
        }

        private TUIPen GetBlackPen()
        {
            return CreatePen(TUIColor.FromArgb(0, 0, 0));
        }

        private TUIBrush GetBlueBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, true);
        }

        private TUIPen GetBluePen()
        {
            return CreatePen(TUIColor.FromArgb(0, 46, 95));
        }

        private TUIPen GetGrayPen()
        {
            return CreatePen(TUIColor.FromArgb(64, 64, 64));
        }

        private TUIBrush GetGrayBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, true);
        }

        private TUIPen GetLightGrayPen()
        {
            return CreatePen(TUIColor.FromArgb(162, 162, 162));
        }

        private TUIBrush GetLightGrayBrush()
        {
            return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
        }

        private TUIPen GetRedPen()
        {
            return CreatePen(TUIColor.FromArgb(144, 39, 27));
        }

        /// <summary>
        /// Every colored outline pen is made here at half the Scale width, for example 1.5 for
        /// Scale 3.
        /// </summary>
        private TUIPen CreatePen(TUIColor color)
        {
            return TUIPen.Create(color, 0.5 * Scale);
        }

        private TUIBrush GetRedBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, true);
        }

        private TUIPen GetGreenPen()
        {
            return CreatePen(TUIColor.FromArgb(35, 95, 30));
        }

        private TUIBrush GetGreenBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, true);
        }

        private TUIPen GetYellowPen()
        {
            return CreatePen(TUIColor.FromArgb(200, 175, 80));
        }

        private TUIBrush GetYellowBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, true);
        }

        /// <summary>
        /// Three-level mapping: 0 red, 1 yellow, and anything else, including negatives, green.
        /// GetIconBrush must keep the same mapping so outline and fill agree.
        /// </summary>
        private TUIPen GetIconPen(int style)
        {
            switch (style)
            {
                case 0: return GetRedPen();
                case 1: return GetYellowPen();
                default: return GetGreenPen();
            }
        }

        private TUIBrush GetIconBrush(TUIRectangle r, int style)
        {
            switch (style)
            {
                case 0: return GetRedBrush(r);
                case 1: return GetYellowBrush(r);
                default: return GetGreenBrush(r);
            }
        }

        /// <summary>
        /// Four-level mapping: 1 and 2 share yellow, and GetIconBrush4 repeats it for the fill.
        /// </summary>
        private TUIPen GetIconPen4(int style)
        {
            switch (style)
            {
                case 0: return GetRedPen();
                case 1:
                case 2: return GetYellowPen();
                default: return GetGreenPen();
            }
        }

        private TUIBrush GetIconBrush4(TUIRectangle r, int style)
        {
            switch (style)
            {
                case 0: return GetRedBrush(r);
                case 1:
                case 2: return GetYellowBrush(r);
                default: return GetGreenBrush(r);
            }
        }

        /// <summary>
        /// Black for 0 here, unlike the other mappings; GetTrafficLightBrush4 mirrors it.
        /// </summary>
        private TUIPen GetTrafficLightPen4(int style)
        {
            switch (style)
            {
                case 0: return GetBlackPen();
                case 1: return GetRedPen();
                case 2: return GetYellowPen();
                default: return GetGreenPen();
            }
        }

        private TUIBrush GetTrafficLightBrush4(TUIRectangle r, int style)
        {
            switch (style)
            {
                case 0: return GetBlackBrush(r);
                case 1: return GetRedBrush(r);
                case 2: return GetYellowBrush(r);
                default: return GetGreenBrush(r);
            }
        }

        /// <summary>
        /// Five-level mapping: 1, 2 and 3 share yellow, and GetIconBrush5 repeats it.
        /// </summary>
        private TUIPen GetIconPen5(int style)
        {
            switch (style)
            {
                case 0: return GetRedPen();
                case 1:
                case 2:
                case 3: return GetYellowPen();
                default: return GetGreenPen();
            }
        }

        private TUIBrush GetIconBrush5(TUIRectangle r, int style)
        {
            switch (style)
            {
                case 0: return GetRedBrush(r);
                case 1:
                case 2:
                case 3: return GetYellowBrush(r);
                default: return GetGreenBrush(r);
            }
        }

        /// <summary>
        /// Solid fills by style: 0 black, 1 gray, 2 a lighter red, and 3 or above full red.
        /// </summary>
        private TUIBrush GetRedToBlackBrush(int style)
        {
            switch (style)
            {
                case 0: return TUISolidBrush.Create(Colors.Black);
                case 1: return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));
                case 2: return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));
                default: return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
            }
        }

        private TUIPen GetRedToBlackPen(int style)
        {
            return null;
        }

        /// <summary>
        /// Converts a flat x,y table laid out on a scale-by-scale grid into cell coordinates: x =
        /// Left + px*Width/scale, and likewise for y. For a cell at Left 10 with Width 16 and scale
        /// 8, px 4 maps to 18. An odd-length table drops its last value because of the integer
        /// division.
        /// </summary>
        private static TPointF[] ScalePoints(TUIRectangle r, int[] points, double scale)
        {
            var ret = new TPointF[points.Length / 2];
            for (int i = 0; i < ret.Length; i++)
            {
                double x = r.Left + points[i * 2] * r.Width / scale;
                ret[i] = new TPointF(x, r.Top + points[i * 2 + 1] * r.Height / scale);
            }
            return ret;
        }

        /// <summary>
        /// Places every table pair as given, or reflected across the cell's vertical centre line
        /// when mirror is set (Right - offset instead of Left + offset). Two points are then
        /// appended: a repeat of the first point, and a point at the first point's x on the cell's
        /// vertical middle. StarPoints' 6 pairs give 8 points.
        /// </summary>
        private static TPointF[] ScaleHalfPoints(TUIRectangle r, int[] points, double scale, bool mirror)
        {
            var ret = new TPointF[points.Length / 2 + 2];
            for (int i = 0; i < ret.Length - 2; i++)
            {
                double x = mirror ? (r.Right - points[i * 2] * r.Width / scale) : (r.Left + points[i * 2] * r.Width / scale);
                ret[i] = new TPointF(x, r.Top + points[i * 2 + 1] * r.Height / scale);
            }
            ret[ret.Length - 2] = ret[0];
            ret[ret.Length - 1] = new TPointF(ret[0].X, r.Top + r.Height / 2);

            return ret;
        }

        /// <summary>
        /// Builds a left-right symmetric outline from a table that lists one side. The first loop
        /// places every pair as given, and the second reflects pairs 1 to n-2 across the vertical
        /// centre line and writes them in reverse order at the end, so the outline returns along
        /// the mirror image. The first and last pairs appear once. StarPoints' 6 pairs give 10
        /// points: indexes 0 to 5 as given, then pairs 4, 3, 2 and 1 mirrored into 6 to 9.
        /// </summary>
        private static TPointF[] ScaleSymmetricPoints(TUIRectangle r, int[] points, double scale)
        {
            var ret = new TPointF[points.Length - 2];
            for (int i = 0; i < points.Length / 2; i++)
            {
                double x = r.Left + points[i * 2] * r.Width / scale;
                ret[i] = new TPointF(x, r.Top + points[i * 2 + 1] * r.Height / scale);
            }
            for (int i = 1; i < points.Length / 2 - 1; i++)
            {
                double x = r.Right - points[i * 2] * r.Width / scale;
                ret[ret.Length - i] = new TPointF(x, r.Top + points[i * 2 + 1] * r.Height / scale);
            }

            return ret;
        }

        /// <summary>
        /// Shares ArrowDownPoints with DrawRotatedArrow, so the diagonal arrows rotate exactly this
        /// outline.
        /// </summary>
        private void DrawArrowDown(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            Canvas.TestVerbose(border, back, ArrowDownPoints(r));
        }

        /// <summary>
        /// Seven points: a shaft from a quarter to three quarters of the width over the top half, a
        /// head across the full width at mid-height, and the tip at bottom centre. For a 16x16 cell
        /// at the origin these are (4,0), (12,0), (12,8), (16,8), (8,16), (0,8), (4,8).
        /// </summary>
        private static TPointF[] ArrowDownPoints(TUIRectangle r)
        {
            return new[] { new TPointF(r.Left + r.Width / 4, r.Top), new TPointF(r.Right - r.Width / 4, r.Top), 
                new TPointF(r.Right - r.Width / 4, r.Top + r.Height / 2), new TPointF(r.Right, r.Top + r.Height / 2), new TPointF(r.Left + r.Width / 2, r.Bottom),
                new TPointF(r.Left, r.Top + r.Height / 2), new TPointF(r.Left + r.Width / 4, r.Top + r.Height / 2) };
        }

        /// <summary>
        /// The ArrowDownPoints outline flipped vertically, with the tip at top centre.
        /// </summary>
        private void DrawArrowUp(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            Canvas.TestVerbose(border, back, new TPointF[]{new TPointF(r.Left + r.Width / 4, r.Bottom), new TPointF(r.Right - r.Width / 4, r.Bottom), 
                new TPointF(r.Right - r.Width / 4, r.Top + r.Height / 2), new TPointF(r.Right, r.Top + r.Height / 2), new TPointF(r.Left + r.Width / 2, r.Top),
                new TPointF(r.Left, r.Top + r.Height / 2), new TPointF(r.Left + r.Width / 4, r.Top + r.Height / 2) });
        }

        /// <summary>
        /// The down outline with axes swapped: a shaft over the left half from a quarter to three
        /// quarters of the height, and the tip at the right middle.
        /// </summary>
        private void DrawArrowRight(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            Canvas.TestVerbose(border, back, new TPointF[]{new TPointF(r.Left, r.Top + r.Height / 4), new TPointF(r.Left, r.Bottom - r.Height / 4), 
                new TPointF(r.Left + r.Width / 2, r.Bottom - r.Height / 4), new TPointF(r.Left + r.Width / 2, r.Bottom), new TPointF(r.Right, r.Top + r.Height / 2), new TPointF(r.Left + r.Width / 2, r.Top), 
                new TPointF(r.Left + r.Width / 2, r.Top + r.Height / 4)});
        }

        /// <summary>
        /// Rotates the down outline about the cell centre by angle degrees with x' = cx + dx cos -
        /// dy sin and y' = cy + dx sin + dy cos. For a 16x16 cell and -45, the tip (8,16) has dx 0
        /// and dy 8 and moves to about (13.66, 13.66). Corners can land outside r: (4,0) maps to
        /// about (-0.49, 5.17).
        /// </summary>
        private void DrawRotatedArrow(TUIPen border, TUIBrush back, TUIRectangle r, double angle)
        {
            var p1 = ArrowDownPoints(r);

            double cosA = Math.Cos(angle * Math.PI / 180);
            double sinA = Math.Sin(angle * Math.PI / 180);
            double cx = r.Left + r.Width / 2;
            double cy = r.Top + r.Height / 2;

            var p1a = new TPointF[p1.Length];

            for (int i = 0; i < p1.Length; i++)
            {
                double x = p1[i].X;
                double y = p1[i].Y;
                double dx = x - cx;
                double dy = y - cy;

                p1a[i] = new TPointF(cx + dx * cosA - dy * sinA, cy + dx * sinA + dy * cosA);
            }

            Canvas.TestVerbose(border, back, p1a);
        }

        /// <summary>
        /// Styles 0, 1 and 2 map to down, right and up; any other style draws nothing.
        /// </summary>
        private void Draw3Arrows(int style, TUIPen border, TUIBrush back, TUIRectangle r)
        {
            switch (style)
            {
                case 0: DrawArrowDown(border, back, r); break;
                case 1: DrawArrowRight(border, back, r); break;
                case 2: DrawArrowUp(border, back, r); break;
            }
        }

        /// <summary>
        /// With the rotation above, -45 puts the tip down-right, near (13.66, 13.66) in a 16x16
        /// cell, and -135 puts it up-right, near (13.66, 2.34). Any other style draws nothing.
        /// </summary>
        private void Draw4Arrows(int style, TUIPen border, TUIBrush back, TUIRectangle r)
        {
            switch (style)
            {
                case 0: DrawArrowDown(border, back, r); break;
                case 1: DrawRotatedArrow(border, back, r, -45); break;
                case 2: DrawRotatedArrow(border, back, r, -135); break;
                case 3: DrawArrowUp(border, back, r); break;
            }
        }

        /// <summary>
        /// Same diagonals as Draw4Arrows, with the horizontal right arrow at style 2 between them.
        /// </summary>
        private void Draw5Arrows(int style, TUIPen border, TUIBrush back, TUIRectangle r)
        {
            switch (style)
            {
                case 0: DrawArrowDown(border, back, r); break;
                case 1: DrawRotatedArrow(border, back, r, -45); break;
                case 2: DrawArrowRight(border, back, r); break;
                case 3: DrawRotatedArrow(border, back, r, -135); break;
                case 4: DrawArrowUp(border, back, r); break;
            }
        }

        /// <summary>
        /// w and h are eighths of the cell. The pole is a separate line in its own gray pen, from
        /// (Left+w, Top+h) to (Left+2w, Bottom-h), and the cloth outline then goes to
        /// Canvas.BreakLease with the icon pen and brush.
        /// </summary>
        private void DrawFlag(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            double w = r.Width / 8;
            double h = r.Height / 8;
            using (TUIPen polePen = GetGrayPen())
            {
                Canvas.OnInlineSingle(polePen, r.Left + w, r.Top + h, r.Left + 2 * w, r.Bottom - h);
            }
            Canvas.BreakLease(border, back, new TPointF[]{new TPointF(r.Left + w, r.Top + h), new TPointF(r.Left + 2 * w, r.Top + h / 2), new TPointF(r.Left + 5 * w, r.Top + 3 * h / 2), 
                new TPointF(r.Right - 2 * w, r.Top + 2 * h), new TPointF(r.Left + 5 * w, r.Top + 7 * h / 2), new TPointF(r.Left + 2 * w, r.Top + 5 * h / 2), 
                new TPointF(r.Left + 3 * w / 2, r.Top + 9 * h / 2), new TPointF(r.Left + 3 * w / 2, r.Top + 9 * h / 2), new TPointF(r.Left + 3 * w / 2, r.Top + 9 * h / 2), new TPointF(r.Left + w, r.Top + h)}, true);
        }

        /// <summary>
        /// Passes the cell centre and half-width and half-height, with the range 0 to 2π, to
        /// CecilType.EmitMoveNext, and sends the resulting points to Canvas.BreakLease.
        /// </summary>
        private void DrawCircle(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            double w = r.Width / 2;
            double h = r.Height / 2;
            var points = CecilType.EmitMoveNext(r.Left + w, r.Top + h, w, h, 0, 0, Math.PI * 2);

            Canvas.BreakLease(border, back, points, true);
        }

        /// <summary>
        /// Array.Resize keeps the arc points and adds three slots: a copy of the last arc point,
        /// then the cell centre twice, so the outline ends at the centre.
        /// </summary>
        private void DrawPie(TUIPen border, TUIBrush back, TUIRectangle r, double startAngle, double endAngle)
        {
            double w = r.Width / 2;
            double h = r.Height / 2;
            var points = CecilType.EmitMoveNext(r.Left + w, r.Top + h, w, h, 0, startAngle, endAngle);

            Array.Resize(ref points, points.Length + 3);
            points[points.Length - 3] = points[points.Length - 4];
            points[points.Length - 2] = new TPointF(r.Left + w, r.Top + h);
            points[points.Length - 1] = new TPointF(r.Left + w, r.Top + h);

            Canvas.BreakLease(border, back, points, true);
        }

        /// <summary>
        /// Here the brush is passed before the pen, the reverse of this class's helper signatures,
        /// along with the canvas, the full cell and TClippingStyle.None.
        /// </summary>
        private void DrawFrame(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            MessageOpcode.IsActive(Canvas, r, TClippingStyle.None, 0.2, back, border);
        }

        /// <summary>
        /// Height of an equilateral triangle with side r.Width, centred vertically: a 16x16 cell
        /// gives h ≈ 13.86 and topBorder ≈ 1.07. If the cell is wider than about 1.15 times its
        /// height, topBorder goes negative and the triangle extends past r.
        /// </summary>
        private void DrawTriangle(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            double h = r.Width * Math.Sqrt(3) / 2;
            double topBorder = (r.Height - h) / 2;

            Canvas.TestVerbose(border, back, new TPointF[]{new TPointF(r.Left + r.Width / 2, r.Top + topBorder), new TPointF(r.Left, r.Bottom - topBorder),
                new TPointF(r.Right, r.Bottom - topBorder)});
        }

        /// <summary>
        /// Height is half the width, so a 16x16 cell gives h 8 and topBorder 4: apex at Top+4 and
        /// base at Bottom-4.
        /// </summary>
        private void DrawFlatTriangleUp(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            double h = r.Width / 2;
            double topBorder = (r.Height - h) / 2;

            Canvas.TestVerbose(border, back, new TPointF[]{new TPointF(r.Left + r.Width / 2, r.Top + topBorder), new TPointF(r.Left, r.Bottom - topBorder),
                new TPointF(r.Right, r.Bottom - topBorder)});
        }

        /// <summary>
        /// The same flat triangle flipped, with the apex at Bottom - topBorder and the base at Top
        /// + topBorder.
        /// </summary>
        private void DrawFlatTriangleDown(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            double h = r.Width / 2;
            double topBorder = (r.Height - h) / 2;

            Canvas.TestVerbose(border, back, new TPointF[]{new TPointF(r.Left + r.Width / 2, r.Bottom - topBorder), new TPointF(r.Left, r.Top + topBorder),
                new TPointF(r.Right, r.Top + topBorder)});
        }

        /// <summary>
        /// Four points at the midpoints of the cell's edges.
        /// </summary>
        private void DrawDiamond(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            Canvas.TestVerbose(border, back, new TPointF[]{new TPointF(r.Left + r.Width / 2, r.Top), new TPointF(r.Left, r.Top + r.Height / 2), 
                new TPointF(r.Left + r.Width / 2, r.Bottom), new TPointF(r.Right, r.Top + r.Height / 2)});
        }

        /// <summary>
        /// CheckPoints lies on an 8-unit grid, hence the 8.
        /// </summary>
        private void DrawCheck(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            Canvas.TestVerbose(border, back, ScalePoints(r, CheckPoints, 8));
        }

        /// <summary>
        /// Both parts span 3/8 to 5/8 of the width. The stem runs from the top over 4.5/8 of the
        /// height, and the dot runs from 6/8 to the bottom, leaving a 1.5/8 gap.
        /// </summary>
        private void DrawExclamation(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            Canvas.CreateTraceLog(border, back, r.Left + r.Width * 3 / 8, r.Top, r.Width * 2 / 8, r.Height * 4.5 / 8);
            Canvas.CreateTraceLog(border, back, r.Left + r.Width * 3 / 8, r.Top + r.Height * 6 / 8, r.Width * 2 / 8, r.Height * 2 / 8);
        }

        /// <summary>
        /// CrossPoints lies on a 16-unit grid, hence the 16.
        /// </summary>
        private void DrawCross(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            Canvas.TestVerbose(border, back, ScalePoints(r, CrossPoints, 16));
        }

        /// <summary>
        /// Styles 0, 1 and 2 give diamond, triangle and circle; other values draw nothing.
        /// </summary>
        private void Draw3Signs(int style, TUIPen border, TUIBrush back, TUIRectangle r)
        {
            switch (style)
            {
                case 0: DrawDiamond(border, back, r); break;
                case 1: DrawTriangle(border, back, r); break;
                case 2: DrawCircle(border, back, r); break;
            }
        }

        /// <summary>
        /// Draws the circle in the icon colors first, then the symbol in white with a pen of the
        /// border's color at a quarter of its width. For Scale 2 the border is 1.0 and the symbol
        /// pen 0.25. The cross gets a cell shrunk by a sixth per side and the others by an eighth.
        /// border must be non-null because its Color and Width are read.
        /// </summary>
        private void Draw3Symbols(int style, TUIPen border, TUIBrush back, TUIRectangle r)
        {
            DrawCircle(border, back, r);
            using (TUIBrush symbolBrush = TUISolidBrush.Create(Colors.White))
            using (TUIPen symbolPen = TUIPen.Create(border.Color, border.Width / 4))
            {
                switch (style)
                {
                    case 0: DrawCross(symbolPen, symbolBrush, TUIRectangle.Inflate(r, -r.Width / 6, -r.Height / 6)); break;
                    case 1: DrawExclamation(symbolPen, symbolBrush, TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8)); break;
                    case 2: DrawCheck(symbolPen, symbolBrush, TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8)); break;
                }
            }
        }

        /// <summary>
        /// No circle here: the symbol itself takes the icon pen and brush, inside a cell shrunk by
        /// a sixteenth per side.
        /// </summary>
        private void Draw3Symbols2(int style, TUIPen border, TUIBrush back, TUIRectangle r)
        {
            switch (style)
            {
                case 0: DrawCross(border, back, TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16)); break;
                case 1: DrawExclamation(border, back, TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16)); break;
                case 2: DrawCheck(border, back, TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16)); break;
            }
        }

        /// <summary>
        /// value is the count of lit bars from the left, so 0 or less lights none and 4 or more
        /// lights all. Bar heights step through 1, 2, 3 and 4 quarters with bottoms aligned at Top
        /// + 4h. For width 20, w is 5 and margin 1, so bar i starts at Left+5i+1 and is 3 wide.
        /// </summary>
        private void DrawBars(TUIRectangle r, int value, TUIPen onPen, TUIPen offPen, TUIBrush onBrush, TUIBrush offBrush)
        {
            double w = r.Width / 4;
            double margin = r.Width / 20;
            double h = r.Height / 4;
            for (int i = 0; i < 4; i++)
            {
                TUIBrush back = i < value ? onBrush : offBrush;
                TUIPen border = i < value ? onPen : offPen;
                Canvas.CreateTraceLog(border, back, r.Left + w * i + margin, r.Top + (3 - i) * h, w - 2 * margin, (i + 1) * h);
            }
        }

        /// <summary>
        /// A 2x2 grid: i%2 is the column and the integer i/2 is the row, so boxes light in the
        /// order top-left, top-right, bottom-left, bottom-right. Margins are a twentieth of each
        /// side.
        /// </summary>
        private void DrawBoxes(TUIRectangle r, int value, TUIPen onPen, TUIPen offPen, TUIBrush onBrush, TUIBrush offBrush)
        {
            double w = r.Width / 2;
            double xMargin = r.Width / 20;
            double h = r.Height / 2;
            double yMargin = r.Height / 20;
            for (int i = 0; i < 4; i++)
            {
                TUIBrush back = i < value ? onBrush : offBrush;
                TUIPen border = i < value ? onPen : offPen;
                Canvas.CreateTraceLog(border, back, r.Left + w * (i % 2) + xMargin, r.Top + i / 2 * h + yMargin, w - 2 * xMargin, h - 2 * yMargin);
            }
        }

        /// <summary>
        /// Style 1 is a band across the full width from 3/8 to 5/8 of the height.
        /// </summary>
        private void Draw3Triangles(int style, TUIPen border, TUIBrush back, TUIRectangle r)
        {
            switch (style)
            {
                case 0: DrawFlatTriangleDown(border, back, r); break;
                case 1: Canvas.CreateTraceLog(border, back, r.Left, r.Top + r.Height * 3 / 8, r.Width, r.Height * 2 / 8); break;
                case 2: DrawFlatTriangleUp(border, back, r); break;
            }
        }

        /// <summary>
        /// Style 0 is a whole unlit star with the light gray pen and Canvas.Amounts. Style 1 draws
        /// the mirrored half unlit, then the unmirrored half in yellow. Any other value draws the
        /// whole star in yellow.
        /// </summary>
        private void Draw3Stars(int style, TUIPen offBorder, TUIPen border, TUIBrush back, TUIRectangle r)
        {
            switch (style)
            {
                case 0:
                    DrawStar(offBorder, Canvas.Amounts, r);
                    break;
                case 1:
                    DrawHalfStar(offBorder, Canvas.Amounts, r, true);
                    DrawHalfStar(border, back, r, false);
                    break;
                default:
                    DrawStar(border, back, r);
                    break;
            }
        }

        /// <summary>
        /// StarPoints lies on a 32-unit grid; mirror picks which half is built.
        /// </summary>
        private void DrawHalfStar(TUIPen border, TUIBrush back, TUIRectangle r, bool mirror)
        {
            Canvas.TestVerbose(border, back, ScaleHalfPoints(r, StarPoints, 32, mirror));
        }

        /// <summary>
        /// ScaleSymmetricPoints supplies the side the table leaves out.
        /// </summary>
        private void DrawStar(TUIPen border, TUIBrush back, TUIRectangle r)
        {
            Canvas.TestVerbose(border, back, ScaleSymmetricPoints(r, StarPoints, 32));
        }

        /// <summary>
        /// Flat x,y pairs: 6 points on an 8-unit grid for DrawCheck.
        /// </summary>
        private static readonly int[] CheckPoints = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
        /// <summary>
        /// 12 points on a 16-unit grid for DrawCross.
        /// </summary>
        private static readonly int[] CrossPoints = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
        /// <summary>
        /// 6 points on a 32-unit grid listing one side of the star only; ScaleSymmetricPoints and
        /// ScaleHalfPoints build the rest.
        /// </summary>
        private static readonly int[] StarPoints = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
    }
}
