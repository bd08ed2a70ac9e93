/*
 * Draws conditional-format data bars and icon-set icons onto an IFlxGraphics surface, with icon
 * pen widths scaled by a zoom fixed at construction. PerformCopy insets a cell rectangle by a
 * margin, places the bar using the data bar's relative rectangle, clips to the cell and paints the
 * bar plus an optional dotted axis. InflateMembers picks a per-set routine by icon set. Each
 * routine chooses a pen and brush from the icon index, and shape helpers build polygons, ellipses
 * or bars from small integer coordinate grids scaled into the target rectangle. Every pen and
 * brush created here is disposed by a using block in the routine that asked for it; the shared
 * graphics brushes are passed along without disposal.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds no state beyond the graphics target and the zoom, so one instance can draw any number
    /// of bars and icons on the same surface.
    /// </summary>
    internal class AccessorFn
    {
        /// <summary>
        /// Drawing target for every call; all shapes, clips and lines go through it.
        /// </summary>
        private readonly IFlxGraphics Graphics;
        /// <summary>
        /// Scale factor that multiplies icon outline widths through PenEx, and shrinks the data-bar
        /// margin when below 1; for example, Zoom 2 makes PenEx outlines 1.0 wide.
        /// </summary>
        private readonly double Zoom;
        /// <summary>
        /// Base outline width. Data-bar border and axis pens use it unscaled, while icon outlines
        /// use it times Zoom.
        /// </summary>
        private const double PenWidth = 0.5;

        public AccessorFn(IFlxGraphics aGraphics, double aZoom)
        {
            Graphics = aGraphics;
            Zoom = aZoom;
        }

        /// <summary>
        /// Paints one data bar inside the cell rectangle r. Size is the margin kept on each side,
        /// highlight suppresses the border, and b supplies the bar's rectangle as fractions of the
        /// inset area, plus its colours, gradient and direction.
        /// </summary>
        public void PerformCopy(double Size, bool highlight, TUIRectangle r, TDrawingConditionalFormatDataBar b)
        {
            // The margin only shrinks with zoom: Size 2 at Zoom 0.5 gives 1, but at Zoom 2 it
            // stays 2 rather than growing to 4.
            double mmToPixel = Zoom > 1 ? Size : Size * Zoom;

            // Fractions of the inset cell area: Left and Top locate the bar, Width and Height size
            // it.
            var cellContent = b.Rectangle;
            // Bar width is the inset width times the fraction; r.Width 100 with margin 2 gives an
            // inset of 96, and a fraction of 0.5 gives 48.
            double wd = (r.Width - 2 * mmToPixel) * cellContent.Width;
            // A negative width (a cell narrower than both margins, or a negative fraction) draws
            // nothing, not even the axis.
            if (wd < 0) return;
            // A zero-width bar still gets its axis when an axis colour exists; only with no axis
            // is there nothing left to show.
            if (b.AxisColor.IsEmpty && wd == 0) return;

            double ht = (r.Height - 2 * mmToPixel) * cellContent.Height;
            // Zero or negative height stops here, before any clip is set.
            if (ht <= 0) return;

            // Bar rectangle in absolute coordinates. With r.Left 10, margin 2, inset width 96 and
            // fraction Left 0.25, the bar starts at 10 + 2 + 24 = 36.
            var coverAndFill = new TUIRectangle(r.Left + mmToPixel + (r.Width - 2 * mmToPixel) * cellContent.Left, r.Top + mmToPixel + (r.Height - 2 * mmToPixel) * cellContent.Top, wd, ht);

            // Replaces the current clip with the whole cell, so the bar, its border and the axis
            // line running from r.Top to r.Bottom paint only inside the cell.
            Graphics.SetClipReplace(r);

            // A zero-width bar skips the rectangle. BorderPen and FillBrush may return null for an
            // empty colour or a highlighted bar.
            if (wd > 0)
            using (TUIPen p = BorderPen(b.BorderColor, highlight))
            using (TUIBrush bg = FillBrush(coverAndFill, b.FillColor, b.IsGradient, b.IsRightToLeft))
                Graphics.DrawAndFillRectangle(p, bg, coverAndFill.Left, coverAndFill.Top, coverAndFill.Width, coverAndFill.Height);

            // The axis uses a fixed PenWidth pen, not scaled by Zoom, and is drawn after the bar
            // so it lies on top of it.
            if (!b.AxisColor.IsEmpty)
            using (TUIPen axis = TUIPen.Create(b.AxisColor, PenWidth))
            {
                axis.DashStyle = TUIDashStyle.Dot;
                // The axis sits at the bar's starting edge: the left fraction normally, the right
                // fraction in right-to-left bars.
                double relAxisPos = b.IsRightToLeft ? b.Rectangle.Right : b.Rectangle.Left;
                // Uses the same mapping as the bar's left edge: r.Left 10, margin 2, inset 96 and
                // fraction 0.3 give x = 40.8.
                double x = r.Left + mmToPixel + (r.Width - 2 * mmToPixel) * relAxisPos;
                Graphics.DrawLine(axis, x, r.Top, x, r.Bottom);
            }
        }

        /// <summary>
        /// Returns null for an empty border colour or when highlight is set, leaving the rectangle
        /// without an outline pen.
        /// </summary>
        private TUIPen BorderPen(TUIColor borderColor, bool highlight)
        {
            if (borderColor.IsEmpty || highlight) return null;

            return TUIPen.Create(borderColor, PenWidth);
        }

        /// <summary>
        /// Returns null for an empty fill colour. With hasGradient set it returns a gradient at
        /// angle 0 between the fill colour and white; otherwise it returns a solid brush.
        /// </summary>
        private TUIBrush FillBrush(TUIRectangle coverAndFill, TUIColor bgColor, bool hasGradient, bool rightToLeft)
        {
            if (bgColor.IsEmpty) return null;

            if (hasGradient)
            {
                // Right-to-left bars swap the two stops, so white comes first and the fill colour
                // last, running the gradient the opposite way.
                if (rightToLeft)
                    return TUILinearGradientBrush.Create(coverAndFill, TUIColor.FromArgb(255, 255, 255), bgColor, 0, false);
                return TUILinearGradientBrush.Create(coverAndFill, bgColor, TUIColor.FromArgb(255, 255, 255), 0, false);
            }

            return TUISolidBrush.Create(bgColor);
        }

        /// <summary>
        /// Draws icon number iconIndex of iconSet into r. An icon set without a case draws nothing.
        /// Routines that switch on the index draw nothing for an index with no case, while the
        /// colour pickers fall back to their last colour for any index they do not list.
        /// </summary>
        public void InflateMembers(TUIRectangle r, TCondFmtIconSet iconSet, int iconIndex)
        {
            switch (iconSet)
            {
                case TCondFmtIconSet.Set3Arrows:
                    DrawSet3Arrows(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set3ArrowsGray:
                    DrawSet3ArrowsGray(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set3Flags:
                    DrawSet3Flags(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set3TrafficLights1:
                    DrawSet3TrafficLights1(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set3TrafficLights2:
                    DrawSet3TrafficLights2(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set3Signs:
                    DrawSet3Signs(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set3Symbols:
                    DrawSet3Symbols(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set3Symbols2:
                    DrawSet3Symbols2(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set4Arrows:
                    DrawSet4Arrows(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set4ArrowsGray:
                    DrawSet4ArrowsGray(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set4RedToBlack:
                    DrawSet4RedToBlack(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set4Rating:
                    DrawSet4Rating(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set4TrafficLights:
                    DrawSet4TrafficLights(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set5Arrows:
                    DrawSet5Arrows(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set5ArrowsGray:
                    DrawSet5ArrowsGray(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set5Rating:
                    DrawSet5Rating(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set5Quarters:
                    DrawSet5Quarters(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set3Triangles:
                    DrawSet3Triangles(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set3Stars:
                    DrawSet3Stars(r, iconIndex);
                    return;
                case TCondFmtIconSet.Set5Boxes:
                    DrawSet5Boxes(r, iconIndex);
                    return;
            }
        }

        /// <summary>
        /// Colours are red, yellow or green for index 0, 1 or other; the arrow direction comes from
        /// Draw3Arrows.
        /// </summary>
        private void DrawSet3Arrows(TUIRectangle r, int index)
        {
            using (TUIBrush fill = Brush3(r, index))
            using (TUIPen p = Pen3(index))
                Draw3Arrows(index, p, fill, r);
        }

        /// <summary>
        /// Draws the same three arrows as DrawSet3Arrows, but every index uses the gray gradient
        /// and the dark gray pen.
        /// </summary>
        private void DrawSet3ArrowsGray(TUIRectangle r, int index)
        {
            using (TUIBrush fill = GrayBrush(r))
            using (TUIPen p = GrayPen())
                Draw3Arrows(index, p, fill, r);
        }

        /// <summary>
        /// Every index draws the same flag shape; only its colour changes.
        /// </summary>
        private void DrawSet3Flags(TUIRectangle r, int index)
        {
            using (TUIBrush f = Brush3(r, index))
            using (TUIPen p = Pen3(index))
                DrawFlag(p, f, r);
        }

        /// <summary>
        /// Draws one ellipse filling r, coloured red, yellow or green by index.
        /// </summary>
        private void DrawSet3TrafficLights1(TUIRectangle r, int index)
        {
            using (TUIBrush f = Brush3(r, index))
            using (TUIPen p = Pen3(index))
                DrawEllipse(p, f, r);
        }

        /// <summary>
        /// First draws a black background through DrawRoundedRectangle with a black pen Zoom wide.
        /// Then it draws the coloured light inset by r.Width/8 and r.Height/8.
        /// </summary>
        private void DrawSet3TrafficLights2(TUIRectangle r, int index)
        {
            using (TUIPen c = TUIPen.Create(Colors.Black, Zoom))
                DrawRoundedRectangle(c, Graphics.BrushesBlack, r);

            using (TUIBrush f = Brush3(r, index))
            using (TUIPen p = Pen3(index))
                DrawEllipse(p, f, TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8));
        }

        /// <summary>
        /// Draws a diamond, triangle or ellipse by index, coloured red, yellow or green.
        /// </summary>
        private void DrawSet3Signs(TUIRectangle r, int index)
        {
            using (TUIBrush fill = Brush3(r, index))
            using (TUIPen p = Pen3(index))
                DrawSign(index, p, fill, r);
        }

        /// <summary>
        /// Draws a coloured disc carrying a white cross, exclamation mark or check mark.
        /// </summary>
        private void DrawSet3Symbols(TUIRectangle r, int index)
        {
            using (TUIBrush fill = Brush3(r, index))
            using (TUIPen p = Pen3(index))
                DrawCircledSymbol(index, p, fill, r);
        }

        /// <summary>
        /// Draws the bare symbol in the index colour, without a disc behind it.
        /// </summary>
        private void DrawSet3Symbols2(TUIRectangle r, int index)
        {
            using (TUIBrush fill = Brush3(r, index))
            using (TUIPen p = Pen3(index))
                DrawSymbol(index, p, fill, r);
        }

        /// <summary>
        /// Red for index 0, yellow for 1 and 2, green above that; the directions come from
        /// Draw4Arrows.
        /// </summary>
        private void DrawSet4Arrows(TUIRectangle r, int index)
        {
            using (TUIBrush fill = Brush4(r, index))
            using (TUIPen p = Pen4(index))
                Draw4Arrows(index, p, fill, r);
        }

        private void DrawSet4ArrowsGray(TUIRectangle r, int index)
        {
            using (TUIBrush fill = GrayBrush(r))
            using (TUIPen p = GrayPen())
                Draw4Arrows(index, p, fill, r);
        }

        /// <summary>
        /// Draws a solid-colour ellipse, from dark gray at index 0 to red at 3 and above, with a
        /// pen 20 units darker in each channel.
        /// </summary>
        private void DrawSet4RedToBlack(TUIRectangle r, int index)
        {
            using (TUIBrush f = RedToBlackBrush(index))
            using (TUIPen p = RedToBlackPen(index))
                DrawEllipse(p, f, r);
        }

        /// <summary>
        /// Passes index + 1 as the count of filled bars, so index 0 fills one of the four bars and
        /// index 3 fills all four.
        /// </summary>
        private void DrawSet4Rating(TUIRectangle r, int index)
        {
            using (TUIPen c = BluePen())
            using (TUIPen p = LightGrayPen())
            using (TUIBrush f = BlueBrush(r))
            using (TUIBrush d = LightGrayBrush())
                DrawRatingBars(r, index + 1, c, p, f, d);
        }

        /// <summary>
        /// Draws a black, red, yellow or green ellipse for index 0, 1, 2, or 3 and above.
        /// </summary>
        private void DrawSet4TrafficLights(TUIRectangle r, int index)
        {
            using (TUIBrush f = TrafficLightBrush4(r, index))
            using (TUIPen p = TrafficLightPen4(index))
                DrawEllipse(p, f, r);
        }

        /// <summary>
        /// Red for 0, yellow for 1 to 3, green for 4 and above.
        /// </summary>
        private void DrawSet5Arrows(TUIRectangle r, int index)
        {
            using (TUIBrush f = Brush5(r, index))
            using (TUIPen p = Pen5(index))
                Draw5Arrows(index, p, f, r);
        }

        private void DrawSet5ArrowsGray(TUIRectangle r, int index)
        {
            using (TUIBrush fill = GrayBrush(r))
            using (TUIPen p = GrayPen())
                Draw5Arrows(index, p, fill, r);
        }

        /// <summary>
        /// Unlike DrawSet4Rating, the index is the filled count itself: index 0 leaves all four
        /// bars light gray, and index 4 fills all of them.
        /// </summary>
        private void DrawSet5Rating(TUIRectangle r, int index)
        {
            using (TUIPen c = BluePen())
            using (TUIPen p = LightGrayPen())
            using (TUIBrush f = BlueBrush(r))
            using (TUIBrush d = LightGrayBrush())
                DrawRatingBars(r, index, c, p, f, d);
        }

        /// <summary>
        /// Draws an outlined white circle with a dark gray pie covering none, a quarter, a half or
        /// three quarters of it for index 0 to 3, and a full dark gray disc for index 4.
        /// </summary>
        private void DrawSet5Quarters(TUIRectangle r, int index)
        {
            TUIColor a = TUIColor.FromArgb(80, 80, 80);
            using (TUISolidBrush fill = TUISolidBrush.Create(a))
            using (TUIPen p = PenEx(a))
            {
                switch (index)
                {
                    case 0:
                        DrawEllipse(p, Graphics.BrushesWhite, r);
                        return;
                    case 1:
                        DrawEllipse(p, Graphics.BrushesWhite, r);
                        // Pie sweeps start at -π/2 and end at 0, π/2 or π, a quarter turn more per
                        // index. The pie is drawn with no outline pen, only the fill.
                        DrawPie(null, fill, r, -Math.PI / 2, 0);
                        return;
                    case 2:
                        DrawEllipse(p, Graphics.BrushesWhite, r);
                        DrawPie(null, fill, r, -Math.PI / 2, Math.PI / 2);
                        return;
                    case 3:
                        DrawEllipse(p, Graphics.BrushesWhite, r);
                        DrawPie(null, fill, r, -Math.PI / 2, Math.PI);
                        return;
                    case 4:
                        DrawEllipse(p, fill, r);
                        return;
                }
            }
        }

        private void DrawSet3Triangles(TUIRectangle r, int index)
        {
            using (TUIBrush f = Brush3(r, index))
            using (TUIPen p = Pen3(index))
                DrawTriangleIcon(index, p, f, r);
        }

        /// <summary>
        /// The light gray pen draws the empty parts on white; the yellow pen and gradient draw the
        /// filled parts.
        /// </summary>
        private void DrawSet3Stars(TUIRectangle r, int index)
        {
            using (TUIBrush f = YellowBrush(r))
            using (TUIPen p = YellowPen())
                using (TUIPen p2 = LightGrayPen())
                    DrawStar(index, p2, p, f, r);
        }

        /// <summary>
        /// The index is the filled count for a 2×2 grid of boxes, so 0 to 4 fills none to all four.
        /// </summary>
        private void DrawSet5Boxes(TUIRectangle r, int index)
        {
            using (TUIPen c = BluePen())
            using (TUIPen p = LightGrayPen())
            using (TUIBrush f = BlueBrush(r))
            using (TUIBrush d = LightGrayBrush())
                DrawBoxes(r, index, c, p, f, d);
        }

        /// <summary>
        /// Gradient helpers share angle -45 and the same trailing flag. Most pair two shades of one
        /// colour 10 units apart per channel; the black and gray gradients span wider.
        /// </summary>
        private TUIBrush BlackBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, true);
        }

        private TUIPen BlackPen()
        {
            return PenEx(TUIColor.FromArgb(0, 0, 0));
        }

        private TUIBrush BlueBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(77, 130, 184), TUIColor.FromArgb(87, 140, 194), -45, true);
        }

        private TUIPen BluePen()
        {
            return PenEx(TUIColor.FromArgb(57, 110, 164));
        }

        private TUIPen GrayPen()
        {
            return PenEx(TUIColor.FromArgb(64, 64, 64));
        }

        private TUIBrush GrayBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, true);
        }

        private TUIPen LightGrayPen()
        {
            return PenEx(TUIColor.FromArgb(162, 162, 162));
        }

        private TUIBrush LightGrayBrush()
        {
            return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
        }

        private TUIPen RedPen()
        {
            return PenEx(TUIColor.FromArgb(144, 39, 27));
        }

        /// <summary>
        /// Icon outline width scales with zoom: PenWidth 0.5 at Zoom 2 gives 1.0.
        /// </summary>
        private TUIPen PenEx(TUIColor color)
        {
            return TUIPen.Create(color, PenWidth * Zoom);
        }

        /// <summary>
        /// Uses the width as given, without applying Zoom; the flag pole uses this overload.
        /// </summary>
        private TUIPen PenEx(TUIColor color, double penWidthOnScreen)
        {
            return TUIPen.Create(color, penWidthOnScreen);
        }

        private TUIBrush RedBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(216, 99, 68), TUIColor.FromArgb(226, 109, 78), -45, true);
        }

        private TUIPen GreenPen()
        {
            return PenEx(TUIColor.FromArgb(35, 95, 30));
        }

        private TUIBrush GreenBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(118, 167, 151), TUIColor.FromArgb(128, 177, 161), -45, true);
        }

        private TUIPen YellowPen()
        {
            return PenEx(TUIColor.FromArgb(200, 175, 80));
        }

        private TUIBrush YellowBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(234, 194, 130), TUIColor.FromArgb(244, 204, 140), -45, true);
        }

        /// <summary>
        /// Three-colour scale: index 0 red, 1 yellow, and any other value, including out-of-range
        /// ones, green.
        /// </summary>
        private TUIPen Pen3(int index)
        {
            switch (index)
            {
                case 0:
                    return RedPen();
                case 1:
                    return YellowPen();
                default:
                    return GreenPen();
            }
        }

        /// <summary>
        /// Must stay in step with Pen3 so that each icon's outline matches its fill.
        /// </summary>
        private TUIBrush Brush3(TUIRectangle r, int index)
        {
            switch (index)
            {
                case 0:
                    return RedBrush(r);
                case 1:
                    return YellowBrush(r);
                default:
                    return GreenBrush(r);
            }
        }

        /// <summary>
        /// Four-colour version: 0 red, 1 and 2 yellow, everything else green; Brush4 mirrors it.
        /// </summary>
        private TUIPen Pen4(int index)
        {
            if (index == 0)
                return RedPen();
            if (index == 1 || index == 2)
                return YellowPen();
            return GreenPen();
        }

        private TUIBrush Brush4(TUIRectangle r, int index)
        {
            if (index == 0)
                return RedBrush(r);
            if (index == 1 || index == 2)
                return YellowBrush(r);
            return GreenBrush(r);
        }

        /// <summary>
        /// Black, red and yellow for 0 to 2, then green for 3 and any other value;
        /// TrafficLightBrush4 mirrors it.
        /// </summary>
        private TUIPen TrafficLightPen4(int index)
        {
            switch (index)
            {
                case 0:
                    return BlackPen();
                case 1:
                    return RedPen();
                case 2:
                    return YellowPen();
                default:
                    return GreenPen();
            }
        }

        private TUIBrush TrafficLightBrush4(TUIRectangle r, int index)
        {
            switch (index)
            {
                case 0:
                    return BlackBrush(r);
                case 1:
                    return RedBrush(r);
                case 2:
                    return YellowBrush(r);
                default:
                    return GreenBrush(r);
            }
        }

        /// <summary>
        /// 0 red, 1 to 3 yellow, everything else green; Brush5 mirrors it.
        /// </summary>
        private TUIPen Pen5(int index)
        {
            if (index == 0)
                return RedPen();
            if (index >= 1 && index <= 3)
                return YellowPen();
            return GreenPen();
        }

        private TUIBrush Brush5(TUIRectangle r, int index)
        {
            if (index == 0)
                return RedBrush(r);
            if (index >= 1 && index <= 3)
                return YellowBrush(r);
            return GreenBrush(r);
        }

        /// <summary>
        /// Solid fills with no gradient, so no rectangle is needed. Index 3 and above use the same
        /// colour as RedBrush's first stop.
        /// </summary>
        private TUIBrush RedToBlackBrush(int index)
        {
            switch (index)
            {
                case 0:
                    return TUISolidBrush.Create(TUIColor.FromArgb(80, 80, 80));
                case 1:
                    return TUISolidBrush.Create(TUIColor.FromArgb(177, 177, 177));
                case 2:
                    return TUISolidBrush.Create(TUIColor.FromArgb(237, 185, 171));
                default:
                    return TUISolidBrush.Create(TUIColor.FromArgb(216, 99, 68));
            }
        }

        /// <summary>
        /// Each channel is the matching RedToBlackBrush channel minus darken; for example, 216, 99,
        /// 68 becomes 196, 79, 48, so the outline is slightly darker than the fill.
        /// </summary>
        private TUIPen RedToBlackPen(int index)
        {
            int darken = 20;

            switch (index)
            {
                case 0:
                    return PenEx(TUIColor.FromArgb(80 - darken, 80 - darken, 80 - darken));
                case 1:
                    return PenEx(TUIColor.FromArgb(177 - darken, 177 - darken, 177 - darken));
                case 2:
                    return PenEx(TUIColor.FromArgb(237 - darken, 185 - darken, 171 - darken));
                default:
                    return PenEx(TUIColor.FromArgb(216 - darken, 99 - darken, 68 - darken));
            }
        }

        /// <summary>
        /// Maps x,y pairs on an sz-by-sz grid into r using x = r.Left + cx·r.Width/sz, and the same
        /// for y. With sz 64 and a 16-wide r starting at 0, cx 32 lands at 8. An odd trailing value
        /// is dropped by the integer halving.
        /// </summary>
        private static TPointF[] ScalePoints(TUIRectangle r, int[] coords, double sz)
        {
            TPointF[] ret = new TPointF[coords.Length / 2];
            for (int i = 0; i < ret.Length; i++)
            {
                double x = r.Left + coords[i * 2] * r.Width / sz;
                ret[i] = new TPointF(x, r.Top + coords[i * 2 + 1] * r.Height / sz);
            }
            return ret;
        }

        /// <summary>
        /// Builds one closed half of a symmetric shape from p, the half outline on an sz grid. With
        /// mirror set, x is measured back from p2.Right, giving the other half. Two points are
        /// appended: the first point again, then a point at the first point's x and p2's vertical
        /// middle, closing the half along the centre column. StarPoints' 6 pairs give 8 points.
        /// </summary>
        private static TPointF[] HalfStarPoints(TUIRectangle p2, int[] p, double sz, bool mirror)
        {
            TPointF[] l = new TPointF[p.Length / 2 + 2];
            for (int i = 0; i < l.Length - 2; i++)
            {
                double rX = mirror ? p2.Right - p[i * 2] * p2.Width / sz : p2.Left + p[i * 2] * p2.Width / sz;
                double rY = p2.Top + p[i * 2 + 1] * p2.Height / sz;
                l[i] = new TPointF(rX, rY);
            }
            l[l.Length - 2] = l[0];
            l[l.Length - 1] = new TPointF(l[0].X, p2.Top + p2.Height / 2);

            return l;
        }

        /// <summary>
        /// Builds a full symmetric outline from left-half pairs: first the n given points, then the
        /// interior points mirrored about r's vertical centre, placed at the end in reverse. The
        /// first and last pairs are used once only, so the result holds 2n − 2 points; StarPoints'
        /// 6 pairs give 10, with result[9] mirroring pair 1 and result[6] mirroring pair 4.
        /// </summary>
        private static TPointF[] MirroredPoints(TUIRectangle r, int[] coords, double sz)
        {
            TPointF[] result = new TPointF[coords.Length - 2];
            for (int i = 0; i < coords.Length / 2; i++)
            {
                double x = r.Left + coords[i * 2] * r.Width / sz;
                result[i] = new TPointF(x, r.Top + coords[i * 2 + 1] * r.Height / sz);
            }

            for (int i = 1; i < coords.Length / 2 - 1; i++)
            {
                double x = r.Right - coords[i * 2] * r.Width / sz;
                // The index counts down from the end, so the mirrored side is walked back toward
                // the first point and the vertices stay in drawing order around the outline.
                result[result.Length - i] = new TPointF(x, r.Top + coords[i * 2 + 1] * r.Height / sz);
            }

            return result;
        }

        private void DrawArrowDown(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            Graphics.DrawAndFillPolygon(p, fill, ArrowPoints(r));
        }

        /// <summary>
        /// Nine points on a 64 grid describing an arrow whose tip, at (32, 64), touches r's bottom
        /// edge; every other direction is this shape rotated.
        /// </summary>
        private static TPointF[] ArrowPoints(TUIRectangle r)
        {
            return ScalePoints(r, new int[]{25, 0, 39, 0, 39, 40, 58, 20, 58, 40, 32, 64, 6, 40, 6, 20, 25, 40
            }, 64);
        }

        private void DrawArrowUp(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            DrawRotatedArrow(p, fill, r, 180);
        }

        private void DrawArrowRight(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            DrawRotatedArrow(p, fill, r, -90);
        }

        /// <summary>
        /// Rotates ArrowPoints about the centre of star by angle degrees, using x' = cX + dx·cos −
        /// dy·sin and y' = cY + dx·sin + dy·cos. Since y grows toward the bottom, 180 points the
        /// tip up, −90 right, −45 down-right and −135 up-right.
        /// </summary>
        private void DrawRotatedArrow(TUIPen p, TUIBrush fill, TUIRectangle star, double angle)
        {
            TPointF[] describe = ArrowPoints(star);

            double cos = Math.Cos(angle * Math.PI / 180);
            double sin = Math.Sin(angle * Math.PI / 180);

            double cX = star.Left + star.Width / 2;
            double cY = star.Top + star.Height / 2;

            TPointF[] result = new TPointF[describe.Length];
            for (int i = 0; i < describe.Length; i++)
            {
                double originalX = describe[i].X;
                double originalY = describe[i].Y;

                double originalDx = originalX - cX;
                double originalDy = originalY - cY;

                result[i] = new TPointF(cX + originalDx * cos - originalDy * sin, cY + originalDx * sin + originalDy * cos);
            }
            Graphics.DrawAndFillPolygon(p, fill, result);
        }

        /// <summary>
        /// Index 0 points down, 1 right, 2 up; any other index draws nothing.
        /// </summary>
        private void Draw3Arrows(int index, TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            switch (index)
            {
                case 0:
                    DrawArrowDown(p, fill, r);
                    return;
                case 1:
                    DrawArrowRight(p, fill, r);
                    return;
                case 2:
                    DrawArrowUp(p, fill, r);
                    return;
            }
        }

        /// <summary>
        /// Index 0 to 3 point down, down-right, up-right and up.
        /// </summary>
        private void Draw4Arrows(int index, TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            switch (index)
            {
                case 0:
                    DrawArrowDown(p, fill, r);
                    return;
                case 1:
                    DrawRotatedArrow(p, fill, r, -45);
                    return;
                case 2:
                    DrawRotatedArrow(p, fill, r, -135);
                    return;
                case 3:
                    DrawArrowUp(p, fill, r);
                    return;
            }
        }

        /// <summary>
        /// Adds a right-pointing arrow in the middle: down, down-right, right, up-right, up.
        /// </summary>
        private void Draw5Arrows(int index, TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            switch (index)
            {
                case 0:
                    DrawArrowDown(p, fill, r);
                    return;
                case 1:
                    DrawRotatedArrow(p, fill, r, -45);
                    return;
                case 2:
                    DrawArrowRight(p, fill, r);
                    return;
                case 3:
                    DrawRotatedArrow(p, fill, r, -135);
                    return;
                case 4:
                    DrawArrowUp(p, fill, r);
                    return;
            }
        }

        /// <summary>
        /// The pole sits an eighth of the width in from the left and is drawn at half that width
        /// with the unscaled PenEx overload; the triangular flag starts just right of it. For a 16
        /// by 16 r, the pole is at Left + 2 and 1 wide, and the flag spans Left + 3.25 to Right −
        /// 3.25, with its tip at Top + 4 and its bottom corner at Top + 9.
        /// </summary>
        private void DrawFlag(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            double poleOffset = r.Width / 8;
            double step = r.Height / 8;
            double poleWidth = poleOffset / 2;

            using (TUIPen pole = PenEx(TUIColor.FromArgb(80, 80, 80), poleWidth))
                Graphics.DrawLine(pole, r.Left + poleOffset, r.Top, r.Left + poleOffset, r.Bottom);

            // Gap between the pole line and the flag edge: the pole width plus a fixed 0.25.
            double flagOffset = poleWidth + 0.25;

            Graphics.DrawAndFillPolygon(p, fill, new TPointF[] {
                new TPointF(r.Left + poleOffset + flagOffset, r.Top + PenWidth * Zoom),
                new TPointF(r.Right - (poleOffset + flagOffset), r.Top + 2 * step),
                new TPointF(r.Left + poleOffset + flagOffset, r.Top + 4.5 * step)
            });
        }

        /// <summary>
        /// h holds half the width and w half the height. They go to CommandHelper.ScalePoint with
        /// the centre point for a full 0 to 2π sweep, and the returned points are drawn as closed
        /// Beziers.
        /// </summary>
        private void DrawEllipse(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            double h = r.Width / 2;
            double w = r.Height / 2;

            TPointF[] rd = CommandHelper.ScalePoint(r.Left + h, r.Top + w, h, w, 0, 0, 2 * Math.PI);

            Graphics.DrawAndFillBeziers(p, fill, rd, true);
        }

        /// <summary>
        /// Traces the same arc as DrawEllipse, but only from startAngle to endAngle. Three points
        /// are appended: the arc's end repeated, then the centre twice. The added segment thus has
        /// its control points on its own ends and runs straight to the centre, and closing the
        /// figure returns to the arc's start, forming a wedge.
        /// </summary>
        private void DrawPie(TUIPen p, TUIBrush fill, TUIRectangle r, double startAngle, double endAngle)
        {
            double h = r.Width / 2;
            double w = r.Height / 2;

            TPointF[] rd = CommandHelper.ScalePoint(r.Left + h, r.Top + w, h, w, 0, startAngle, endAngle);
            Array.Resize(ref rd, rd.Length + 3);
            rd[rd.Length - 3] = rd[rd.Length - 4];
            rd[rd.Length - 2] = new TPointF(r.Left + h, r.Top + w);
            rd[rd.Length - 1] = new TPointF(r.Left + h, r.Top + w);

            Graphics.DrawAndFillBeziers(p, fill, rd, true);
        }

        /// <summary>
        /// Draws through VNodeFSM.HybridGcd with no clipping style and 0.2; only
        /// DrawSet3TrafficLights2 calls it.
        /// </summary>
        private void DrawRoundedRectangle(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            VNodeFSM.HybridGcd(Graphics, r, TClippingStyle.None, 0.2, fill, p);
        }

        /// <summary>
        /// Equilateral triangle as wide as r. Its height is Width·√3/2 (held in wd), and ht is the
        /// margin that centres it vertically; a 16 by 16 r gives a height of 13.86 and margins of
        /// 1.07.
        /// </summary>
        private void DrawTriangle(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            double wd = r.Width * Math.Sqrt(3) / 2;
            double ht = (r.Height - wd) / 2;

            Graphics.DrawAndFillPolygon(p, fill, new TPointF[] {
                new TPointF(r.Left + r.Width / 2, r.Top + ht),
                new TPointF(r.Left, r.Bottom - ht),
                new TPointF(r.Right, r.Bottom - ht)
            });
        }

        /// <summary>
        /// Flatter triangle with its apex up. ht = (Height − Width/2)/2.5 is trimmed from both top
        /// and bottom, so a 16 by 16 r gives margins of 3.2 and a triangle 9.6 tall.
        /// </summary>
        private void DrawTriangleUp(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            double wd = r.Width / 2;
            double ht = (r.Height - wd) / 2.5;

            Graphics.DrawAndFillPolygon(p, fill, new TPointF[] {
                new TPointF(r.Left + r.Width / 2, r.Top + ht),
                new TPointF(r.Left, r.Bottom - ht),
                new TPointF(r.Right, r.Bottom - ht)
            });
        }

        /// <summary>
        /// Mirror of DrawTriangleUp with the apex at the bottom, using the same margins.
        /// </summary>
        private void DrawTriangleDown(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            double wd = r.Width / 2;
            double ht = (r.Height - wd) / 2.5;

            Graphics.DrawAndFillPolygon(p, fill, new TPointF[] {
                new TPointF(r.Left + r.Width / 2, r.Bottom - ht),
                new TPointF(r.Left, r.Top + ht),
                new TPointF(r.Right, r.Top + ht)
            });
        }

        /// <summary>
        /// Corners sit at the midpoints of r's four edges.
        /// </summary>
        private void DrawDiamond(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            Graphics.DrawAndFillPolygon(p, fill, new TPointF[] {
                new TPointF(r.Left + r.Width / 2, r.Top),
                new TPointF(r.Left, r.Top + r.Height / 2),
                new TPointF(r.Left + r.Width / 2, r.Bottom),
                new TPointF(r.Right, r.Top + r.Height / 2)
            });
        }

        private void DrawCheckMark(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            Graphics.DrawAndFillPolygon(p, fill, ScalePoints(r, CheckMarkPoints, 32));
        }

        /// <summary>
        /// Draws the bar from ExclamationPoints on a 33 grid, then a dot one fifth of r in each
        /// direction, centred horizontally, with its top a quarter of the height above r.Bottom. A
        /// 16 by 16 r gives a 3.2-square dot at Left + 6.4, Bottom − 4.
        /// </summary>
        private void DrawExclamation(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            Graphics.DrawAndFillPolygon(p, fill, ScalePoints(r, ExclamationPoints, 33));

            DrawEllipse(p, fill, new TUIRectangle(r.Left + r.Width / 2 - r.Width / 10, r.Bottom - r.Height / 4, r.Width / 5, r.Height / 5));
        }

        /// <summary>
        /// CrossPoints is a 12-point outline on a 16 grid.
        /// </summary>
        private void DrawCross(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            Graphics.DrawAndFillPolygon(p, fill, ScalePoints(r, CrossPoints, 16));
        }

        /// <summary>
        /// Draws a diamond, triangle or ellipse for 0, 1 or 2.
        /// </summary>
        private void DrawSign(int index, TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            switch (index)
            {
                case 0:
                    DrawDiamond(p, fill, r);
                    return;
                case 1:
                    DrawTriangle(p, fill, r);
                    return;
                case 2:
                    DrawEllipse(p, fill, r);
                    return;
            }
        }

        /// <summary>
        /// The coloured disc is drawn first, then a white symbol inset into it. The symbol pen
        /// takes the outline colour at a quarter of the outline width.
        /// </summary>
        private void DrawCircledSymbol(int index, TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            DrawEllipse(p, fill, r);

            // The symbol pen reads p.Color, so p must not be null here; Pen3 always returns a pen.
            using (TUIBrush white = TUISolidBrush.Create(Colors.White))
            using (TUIPen symbolPen = TUIPen.Create(p.Color, p.Width / 4))
            {
                // The cross is inset by a sixth of r per side, while the exclamation mark and
                // check mark are inset by only an eighth.
                switch (index)
                {
                    case 0:
                        DrawCross(symbolPen, white, TUIRectangle.Inflate(r, -r.Width / 6, -r.Height / 6));
                        return;
                    case 1:
                        DrawExclamation(symbolPen, white, TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8));
                        return;
                    case 2:
                        DrawCheckMark(symbolPen, white, TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8));
                        return;
                }
            }
        }

        /// <summary>
        /// Insets by a sixteenth of r on each side, far less than inside a disc, since nothing
        /// surrounds the symbol.
        /// </summary>
        private void DrawSymbol(int index, TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            switch (index)
            {
                case 0:
                    DrawCross(p, fill, TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16));
                    return;
                case 1:
                    DrawExclamation(p, fill, TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16));
                    return;
                case 2:
                    DrawCheckMark(p, fill, TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16));
                    return;
            }
        }

        /// <summary>
        /// Draws four bars, each a quarter of r wide. Bar i is (i + 1) quarters tall with its top
        /// at (3 − i) quarters, so every bottom meets at r.Top + 4·ht, which is r's bottom. Bar i
        /// uses the filled pen and brush when i &lt; filledCount, otherwise the empty ones; margin
        /// is 0, so the bars touch.
        /// </summary>
        private void DrawRatingBars(TUIRectangle r, int filledCount, TUIPen p, TUIPen emptyPen, TUIBrush fill, TUIBrush emptyFill)
        {
            double wd = r.Width / 4;
            int margin = 0;
            double ht = r.Height / 4;

            // Bars are drawn from the tallest (i = 3) down to the shortest.
            for (int i = 3; i >= 0; i--)
            {
                var b = i < filledCount ? fill : emptyFill;
                var p2 = i < filledCount ? p : emptyPen;

                Graphics.DrawAndFillRectangle(p2, b, r.Left + wd * i + margin, r.Top + (3 - i) * ht, wd - 2 * margin, (i + 1) * ht);
            }
        }

        /// <summary>
        /// Draws a 2×2 grid of half-size boxes at column i % 2 and row 1 − i / 2. Box 0 is
        /// bottom-left, 1 bottom-right, 2 top-left and 3 top-right, and they fill in that order as
        /// filledCount grows. h9 and h92 are 0, so there is no gap between boxes.
        /// </summary>
        private void DrawBoxes(TUIRectangle m, int filledCount, TUIPen p, TUIPen emptyPen, TUIBrush fill, TUIBrush emptyFill)
        {
            double wd = m.Width / 2;
            int h9 = 0;
            double ht = m.Height / 2;
            int h92 = 0;

            for (int i = 3; i >= 0; i--)
            {
                var b = i < filledCount ? fill : emptyFill;
                var p2 = i < filledCount ? p : emptyPen;

                Graphics.DrawAndFillRectangle(p2, b, m.Left + wd * (i % 2) + h9, m.Top + (1 - i / 2) * ht + h92, wd - 2 * h9, ht - 2 * h92);
            }
        }

        /// <summary>
        /// Draws a down triangle, a centred bar or an up triangle for 0, 1 or 2.
        /// </summary>
        private void DrawTriangleIcon(int index, TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            switch (index)
            {
                case 0:
                    DrawTriangleDown(p, fill, r);
                    return;
                case 1:
                    // The bar spans 2.75/8 to 5.25/8 of the height, a band 2.5/8 tall centred on
                    // r's middle.
                    Graphics.DrawAndFillRectangle(p, fill, r.Left, r.Top + r.Height * 2.75 / 8, r.Width, r.Height * 2.5 / 8);
                    return;
                case 2:
                    DrawTriangleUp(p, fill, r);
                    return;
            }
        }

        /// <summary>
        /// Index 0 draws an empty white star with emptyPen, 1 draws the right half empty and the
        /// left half filled, and any other index draws a full filled star.
        /// </summary>
        private void DrawStar(int index, TUIPen emptyPen, TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            switch (index)
            {
                case 0:
                    DrawFullStar(emptyPen, Graphics.BrushesWhite, r);
                    return;
                case 1:
                    // StarPoints lists the left half, so mirror true yields the empty right half
                    // and mirror false the filled left half.
                    DrawHalfStar(emptyPen, Graphics.BrushesWhite, r, true);
                    DrawHalfStar(p, fill, r, false);
                    return;
                default:
                    DrawFullStar(p, fill, r);
                    return;
            }
        }

        private void DrawHalfStar(TUIPen p, TUIBrush fill, TUIRectangle r, bool mirror)
        {
            Graphics.DrawAndFillPolygon(p, fill, HalfStarPoints(r, StarPoints, 32, mirror));
        }

        private void DrawFullStar(TUIPen p, TUIBrush fill, TUIRectangle r)
        {
            Graphics.DrawAndFillPolygon(p, fill, MirroredPoints(r, StarPoints, 32));
        }

        /// <summary>
        /// Coordinate tables are x,y pairs, each on the grid size given at its use: 32 for the
        /// check mark, 33 for the exclamation bar, 16 for the cross and 32 for the star.
        /// </summary>
        private static readonly int[] CheckMarkPoints = new int[] { 0, 16, 5, 11, 13, 20, 27, 2, 32, 8, 13, 31 };
        private static readonly int[] ExclamationPoints = new int[] { 13, 0, 14, 22, 19, 22, 20, 0 };
        private static readonly int[] CrossPoints = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
        /// <summary>
        /// Left half of the star, with its first and last points on the centre column x = 16;
        /// MirroredPoints and HalfStarPoints complete the shape.
        /// </summary>
        private static readonly int[] StarPoints = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
    }
}
