/*
 * Turns a conditional-format icon set and an icon index into the geometry of one icon inside a
 * given rectangle. It hands pens, brushes, point lists or box coordinates to the shared fGS
 * object. TurnOffLogging picks a per-set method from the icon set, and that method builds its pen
 * and brush from the index, mostly red for 0, yellow for middle values and green above. It passes
 * them to a shape helper and disposes them through using blocks. Shape helpers work out points as
 * fractions of the rectangle, and some rotate, mirror or sample an arc; the index picks the shape
 * variant. The only state is fGS, set once in the constructor and used by every drawing call.
 */
using System;

#pragma warning disable 1591
namespace FlexCel.Render
{
    internal class ActionEndpoint
    {
        /// <summary>
        /// Target of every shape call. Its Machine member is also passed in the pen position, and
        /// its SingleEntry and ForceLogLevel members in the brush position; these are not created
        /// here, so unlike the local pens and brushes they are never wrapped in using blocks.
        /// </summary>
        private FlexCel.Core.TypedArraySeq fGS;

        /// <summary>
        /// gs must be non-null before any icon is produced, since every shape helper dereferences
        /// fGS.
        /// </summary>
        public ActionEndpoint(FlexCel.Core.TypedArraySeq gs)
        {
            fGS = gs;
        }

        /// <summary>
        /// s picks the icon family and subset is the icon index within it, read by the per-set
        /// colour and shape switches. An icon set that is not listed falls through the switch and
        /// nothing is produced. r is the full icon box, and each helper scales its shape to it.
        /// </summary>
        public void TurnOffLogging(FlexCel.Core.TUIRectangle r, FlexCel.Core.TCondFmtIconSet s, int subset)
        {
            switch (s)
            {
                case FlexCel.Core.TCondFmtIconSet.Set3Arrows:
                    Set3Arrows(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set3ArrowsGray:
                    Set3ArrowsGray(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set3Flags:
                    Set3Flags(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set3TrafficLights1:
                    Set3TrafficLights1(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set3TrafficLights2:
                    Set3TrafficLights2(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set3Signs:
                    Set3Signs(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set3Symbols:
                    Set3Symbols(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set3Symbols2:
                    Set3Symbols2(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set4Arrows:
                    Set4Arrows(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set4ArrowsGray:
                    Set4ArrowsGray(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set4RedToBlack:
                    Set4RedToBlack(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set4Rating:
                    Set4Rating(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set4TrafficLights:
                    Set4TrafficLights(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set5Arrows:
                    Set5Arrows(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set5ArrowsGray:
                    Set5ArrowsGray(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set5Rating:
                    Set5Rating(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set5Quarters:
                    Set5Quarters(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set3Triangles:
                    Set3Triangles(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set3Stars:
                    Set3Stars(r, subset);
                    break;
                case FlexCel.Core.TCondFmtIconSet.Set5Boxes:
                    Set5Boxes(r, subset);
                    break;
            }
        }

        /// <summary>
        /// Index 0, 1 and 2 give a red arrow down, a yellow arrow right and a green arrow up. An
        /// index above 2 still creates the green pen and brush, but DrawArrow issues no shape for
        /// it. The brush is created first and disposed last, so both objects stay alive for the
        /// whole draw call.
        /// </summary>
        private void Set3Arrows(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = ArrowGradientBrush(r, subset))
            {
                using (FlexCel.Core.TUIPen p = Pen3Arrows(subset))
                {
                    DrawArrow(subset, p, b, r);
                }
            }
        }

        /// <summary>
        /// Uses the same arrow shapes as Set3Arrows, with one gray gradient and a dark gray pen
        /// whatever the index.
        /// </summary>
        private void Set3ArrowsGray(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = BrushGray(r))
            {
                using (FlexCel.Core.TUIPen p = Pen3Gray())
                {
                    DrawArrow(subset, p, b, r);
                }
            }
        }

        /// <summary>
        /// Only the colours depend on subset; DrawFlag always builds the same outline.
        /// </summary>
        private void Set3Flags(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = ArrowGradientBrush(r, subset))
            {
                using (FlexCel.Core.TUIPen p = Pen3Arrows(subset))
                {
                    DrawFlag(p, b, r);
                }
            }
        }

        /// <summary>
        /// A single coloured circle filling the whole rectangle, red, yellow or green by index.
        /// </summary>
        private void Set3TrafficLights1(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = ArrowGradientBrush(r, subset))
            {
                using (FlexCel.Core.TUIPen p = Pen3Arrows(subset))
                {
                    DrawCircle(p, b, r);
                }
            }
        }

        /// <summary>
        /// The housing is issued before the light so that the light comes after it over the same
        /// area. The light's rectangle is r passed to Inflate with minus one eighth of its width
        /// and height, so the coloured circle sits inside the housing.
        /// </summary>
        private void Set3TrafficLights2(FlexCel.Core.TUIRectangle r, int subset)
        {
            DrawTrafficHousing(fGS.Machine, fGS.SingleEntry, r);
            using (FlexCel.Core.TUIBrush b = ArrowGradientBrush(r, subset))
            {
                using (FlexCel.Core.TUIPen p = Pen3Arrows(subset))
                {
                    DrawCircle(p, b, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8));
                }
            }
        }

        /// <summary>
        /// Index 0 gives a diamond, 1 an upward triangle and 2 a circle, each in the index colour.
        /// </summary>
        private void Set3Signs(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = ArrowGradientBrush(r, subset))
            {
                using (FlexCel.Core.TUIPen p = Pen3Arrows(subset))
                {
                    DrawSign(subset, p, b, r);
                }
            }
        }

        /// <summary>
        /// A coloured circle with a white mark on top; see DrawSymbol.
        /// </summary>
        private void Set3Symbols(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = ArrowGradientBrush(r, subset))
            {
                using (FlexCel.Core.TUIPen p = Pen3Arrows(subset))
                {
                    DrawSymbol(subset, p, b, r);
                }
            }
        }

        /// <summary>
        /// The same marks as Set3Symbols without the circle, drawn in the index colour itself.
        /// </summary>
        private void Set3Symbols2(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = ArrowGradientBrush(r, subset))
            {
                using (FlexCel.Core.TUIPen p = Pen3Arrows(subset))
                {
                    DrawSymbolNoCircle(subset, p, b, r);
                }
            }
        }

        /// <summary>
        /// Four-icon colours: index 0 red, 1 and 2 yellow, 3 or more green. The shapes are down,
        /// the down outline rotated by -45 and by -135 degrees, and up.
        /// </summary>
        private void Set4Arrows(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = Brush4Arrows(r, subset))
            {
                using (FlexCel.Core.TUIPen p = Pen4Arrows(subset))
                {
                    DrawArrow4(subset, p, b, r);
                }
            }
        }

        /// <summary>
        /// Four arrow shapes in the gray pen and gradient, independent of the index.
        /// </summary>
        private void Set4ArrowsGray(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = BrushGray(r))
            {
                using (FlexCel.Core.TUIPen p = Pen3Gray())
                {
                    DrawArrow4(subset, p, b, r);
                }
            }
        }

        /// <summary>
        /// Fill comes from BrushRedToBlack's solid colours and the shape is always a full circle.
        /// </summary>
        private void Set4RedToBlack(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = BrushRedToBlack(subset))
            {
                using (FlexCel.Core.TUIPen p = PenRedToBlack(subset))
                {
                    DrawCircle(p, b, r);
                }
            }
        }

        /// <summary>
        /// Passes subset + 1 as the number of filled bars, so index 0 fills one bar and index 3
        /// fills all four. Set5Rating passes subset unchanged, so its index 0 fills none.
        /// </summary>
        private void Set4Rating(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIPen p = PenBlue())
            {
                using (FlexCel.Core.TUIPen p2 = PenGray())
                {
                    using (FlexCel.Core.TUIBrush b = BrushBlue(r))
                    {
                        using (FlexCel.Core.TUIBrush b2 = BrushSmallGray())
                        {
                            DrawRating(r, subset + 1, p, p2, b, b2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Index 0 uses the darkest pen and brush, and 1 to 3 shift the usual red, yellow and green
        /// up by one.
        /// </summary>
        private void Set4TrafficLights(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = Brush4TrafficLights(r, subset))
            {
                using (FlexCel.Core.TUIPen p = Pen4TrafficLights(subset))
                {
                    DrawCircle(p, b, r);
                }
            }
        }

        /// <summary>
        /// Five-icon colours: index 0 red, 1 to 3 yellow, 4 or more green. The shapes turn from
        /// down through -45 degrees, right and -135 degrees to up.
        /// </summary>
        private void Set5Arrows(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = Brush5Arrows(r, subset))
            {
                using (FlexCel.Core.TUIPen p = Pen5Arrows(subset))
                {
                    DrawArrow5(subset, p, b, r);
                }
            }
        }

        /// <summary>
        /// The five arrow shapes with the gray pen and gradient.
        /// </summary>
        private void Set5ArrowsGray(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = BrushGray(r))
            {
                using (FlexCel.Core.TUIPen p = Pen3Gray())
                {
                    DrawArrow5(subset, p, b, r);
                }
            }
        }

        /// <summary>
        /// Index 0 fills no bars and 4 fills all four; anything above 4 looks the same as 4 because
        /// DrawRating only lays out four bars.
        /// </summary>
        private void Set5Rating(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIPen p = PenBlue())
            {
                using (FlexCel.Core.TUIPen p2 = PenGray())
                {
                    using (FlexCel.Core.TUIBrush b = BrushBlue(r))
                    {
                        using (FlexCel.Core.TUIBrush b2 = BrushSmallGray())
                        {
                            DrawRating(r, subset, p, p2, b, b2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every case first issues the full circle filled with fGS.ForceLogLevel. Cases 1 to 3 then
        /// add a SingleEntry pie from -π/2 whose span grows by π/2 per index: a quarter, a half and
        /// three quarters of a turn. Case 4 issues the full circle with SingleEntry instead, and
        /// indices outside 0 to 4 produce nothing.
        /// </summary>
        private void Set5Quarters(FlexCel.Core.TUIRectangle r, int subset)
        {
            switch (subset)
            {
                case 0:
                    DrawCircle(fGS.Machine, fGS.ForceLogLevel, r);
                    break;
                case 1:
                    DrawCircle(fGS.Machine, fGS.ForceLogLevel, r);
                    DrawPie(fGS.Machine, fGS.SingleEntry, r, -Math.PI / 2, 0);
                    break;
                case 2:
                    DrawCircle(fGS.Machine, fGS.ForceLogLevel, r);
                    DrawPie(fGS.Machine, fGS.SingleEntry, r, -Math.PI / 2, Math.PI / 2);
                    break;
                case 3:
                    DrawCircle(fGS.Machine, fGS.ForceLogLevel, r);
                    DrawPie(fGS.Machine, fGS.SingleEntry, r, -Math.PI / 2, Math.PI);
                    break;
                case 4:
                    DrawCircle(fGS.Machine, fGS.SingleEntry, r);
                    break;
            }
        }

        /// <summary>
        /// Index 0 gives a red downward triangle, 1 a yellow horizontal bar and 2 a green flat
        /// upward triangle.
        /// </summary>
        private void Set3Triangles(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = ArrowGradientBrush(r, subset))
            {
                using (FlexCel.Core.TUIPen p = Pen3Arrows(subset))
                {
                    DrawTriangle(subset, p, b, r);
                }
            }
        }

        /// <summary>
        /// The gray pen p2 is passed ahead of the yellow pen because DrawStar takes the outline pen
        /// for the unfilled parts first.
        /// </summary>
        private void Set3Stars(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIBrush b = BrushYellow(r))
            {
                using (FlexCel.Core.TUIPen p = Pen3Yellow())
                {
                    using (FlexCel.Core.TUIPen p2 = PenGray())
                    {
                        DrawStar(subset, p2, p, b, r);
                    }
                }
            }
        }

        /// <summary>
        /// subset is the number of blue boxes, from 0 (all gray) up to 4 (all blue).
        /// </summary>
        private void Set5Boxes(FlexCel.Core.TUIRectangle r, int subset)
        {
            using (FlexCel.Core.TUIPen p = PenBlue())
            {
                using (FlexCel.Core.TUIPen p2 = PenGray())
                {
                    using (FlexCel.Core.TUIBrush b = BrushBlue(r))
                    {
                        using (FlexCel.Core.TUIBrush b2 = BrushSmallGray())
                        {
                            DrawBoxes(r, subset, p, p2, b, b2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used only for index 0 of the four traffic lights. Every gradient brush here shares the
        /// -45 angle and false flag and differs only in its two colours and the rectangle it spans.
        /// </summary>
        private FlexCel.Core.TUIBrush Brush3Gray(FlexCel.Core.TUIRectangle r)
        {
            return FlexCel.Core.TUILinearGradientBrush.Create(r, FlexCel.Core.TUIColor.FromArgb(85, 85, 85), FlexCel.Core.TUIColor.FromArgb(0, 0, 0), -45, false);
        }

        /// <summary>
        /// Used only for index 0 of the four traffic lights.
        /// </summary>
        private FlexCel.Core.TUIPen Pen3Black()
        {
            return FlexCel.Core.TUIPen.Create(FlexCel.Core.TUIColor.FromArgb(0, 0, 0));
        }

        /// <summary>
        /// Fill for the active bars and boxes of the rating and box sets; the gradient spans the
        /// whole icon rectangle, not each bar.
        /// </summary>
        private FlexCel.Core.TUIBrush BrushBlue(FlexCel.Core.TUIRectangle r)
        {
            return FlexCel.Core.TUILinearGradientBrush.Create(r, FlexCel.Core.TUIColor.FromArgb(122, 152, 183), FlexCel.Core.TUIColor.FromArgb(48, 94, 142), -45, false);
        }

        private FlexCel.Core.TUIPen PenBlue()
        {
            return FlexCel.Core.TUIPen.Create(FlexCel.Core.TUIColor.FromArgb(0, 46, 95));
        }

        private FlexCel.Core.TUIPen Pen3Gray()
        {
            return FlexCel.Core.TUIPen.Create(FlexCel.Core.TUIColor.FromArgb(64, 64, 64));
        }

        private FlexCel.Core.TUIBrush BrushGray(FlexCel.Core.TUIRectangle r)
        {
            return FlexCel.Core.TUILinearGradientBrush.Create(r, FlexCel.Core.TUIColor.FromArgb(190, 190, 190), FlexCel.Core.TUIColor.FromArgb(150, 150, 150), -45, false);
        }

        private FlexCel.Core.TUIPen PenGray()
        {
            return FlexCel.Core.TUIPen.Create(FlexCel.Core.TUIColor.FromArgb(162, 162, 162));
        }

        /// <summary>
        /// A solid brush, so unlike the gradient brushes it needs no rectangle; used to fill
        /// inactive bars and boxes.
        /// </summary>
        private FlexCel.Core.TUIBrush BrushSmallGray()
        {
            return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(213, 213, 213));
        }

        private FlexCel.Core.TUIPen Pen3Red()
        {
            return FlexCel.Core.TUIPen.Create(FlexCel.Core.TUIColor.FromArgb(144, 39, 27));
        }

        private FlexCel.Core.TUIBrush BrushRed(FlexCel.Core.TUIRectangle r)
        {
            return FlexCel.Core.TUILinearGradientBrush.Create(r, FlexCel.Core.TUIColor.FromArgb(250, 170, 170), FlexCel.Core.TUIColor.FromArgb(240, 100, 100), -45, false);
        }

        private FlexCel.Core.TUIPen Pen3Green()
        {
            return FlexCel.Core.TUIPen.Create(FlexCel.Core.TUIColor.FromArgb(35, 95, 30));
        }

        private FlexCel.Core.TUIBrush BrushGreen(FlexCel.Core.TUIRectangle r)
        {
            return FlexCel.Core.TUILinearGradientBrush.Create(r, FlexCel.Core.TUIColor.FromArgb(120, 200, 140), FlexCel.Core.TUIColor.FromArgb(70, 180, 100), -45, false);
        }

        private FlexCel.Core.TUIPen Pen3Yellow()
        {
            return FlexCel.Core.TUIPen.Create(FlexCel.Core.TUIColor.FromArgb(216, 115, 3));
        }

        private FlexCel.Core.TUIBrush BrushYellow(FlexCel.Core.TUIRectangle r)
        {
            return FlexCel.Core.TUILinearGradientBrush.Create(r, FlexCel.Core.TUIColor.FromArgb(255, 235, 180), FlexCel.Core.TUIColor.FromArgb(255, 215, 75), -45, false);
        }

        /// <summary>
        /// Shared by every three-colour set: 0 gives red, 1 yellow, and any other value, negative
        /// ones included, green.
        /// </summary>
        private FlexCel.Core.TUIPen Pen3Arrows(int ab)
        {
            switch (ab)
            {
                case 0:
                    return Pen3Red();
                case 1:
                    return Pen3Yellow();
                default:
                    return Pen3Green();
            }
        }

        /// <summary>
        /// Mirrors Pen3Arrows case by case so that outline and fill always agree in colour.
        /// </summary>
        private FlexCel.Core.TUIBrush ArrowGradientBrush(FlexCel.Core.TUIRectangle r, int subset)
        {
            switch (subset)
            {
                case 0:
                    return BrushRed(r);
                case 1:
                    return BrushYellow(r);
                default:
                    return BrushGreen(r);
            }
        }

        /// <summary>
        /// Index 1 and 2 both map to yellow, so only the ends of a four-icon set are red or green.
        /// </summary>
        private FlexCel.Core.TUIPen Pen4Arrows(int ab)
        {
            switch (ab)
            {
                case 0:
                    return Pen3Red();
                case 1:
                case 2:
                    return Pen3Yellow();
                default:
                    return Pen3Green();
            }
        }

        /// <summary>
        /// Same mapping as Pen4Arrows, so the fill matches the outline.
        /// </summary>
        private FlexCel.Core.TUIBrush Brush4Arrows(FlexCel.Core.TUIRectangle r, int n)
        {
            switch (n)
            {
                case 0:
                    return BrushRed(r);
                case 1:
                case 2:
                    return BrushYellow(r);
                default:
                    return BrushGreen(r);
            }
        }

        /// <summary>
        /// Adds a dark step below red: 0 black, 1 red, 2 yellow, 3 or more green.
        /// </summary>
        private FlexCel.Core.TUIPen Pen4TrafficLights(int n)
        {
            switch (n)
            {
                case 0:
                    return Pen3Black();
                case 1:
                    return Pen3Red();
                case 2:
                    return Pen3Yellow();
                default:
                    return Pen3Green();
            }
        }

        /// <summary>
        /// Matches Pen4TrafficLights; index 0 gets the dark gray gradient.
        /// </summary>
        private FlexCel.Core.TUIBrush Brush4TrafficLights(FlexCel.Core.TUIRectangle r, int n)
        {
            switch (n)
            {
                case 0:
                    return Brush3Gray(r);
                case 1:
                    return BrushRed(r);
                case 2:
                    return BrushYellow(r);
                default:
                    return BrushGreen(r);
            }
        }

        /// <summary>
        /// Index 1 to 3 all map to yellow.
        /// </summary>
        private FlexCel.Core.TUIPen Pen5Arrows(int ab)
        {
            switch (ab)
            {
                case 0:
                    return Pen3Red();
                case 1:
                case 2:
                case 3:
                    return Pen3Yellow();
                default:
                    return Pen3Green();
            }
        }

        /// <summary>
        /// Same mapping as Pen5Arrows, index by index.
        /// </summary>
        private FlexCel.Core.TUIBrush Brush5Arrows(FlexCel.Core.TUIRectangle r, int n)
        {
            switch (n)
            {
                case 0:
                    return BrushRed(r);
                case 1:
                case 2:
                case 3:
                    return BrushYellow(r);
                default:
                    return BrushGreen(r);
            }
        }

        /// <summary>
        /// Solid fills that need no rectangle: 0 black, 1 gray, 2 a light red, and 3 or more (or
        /// negative) pure red.
        /// </summary>
        private FlexCel.Core.TUIBrush BrushRedToBlack(int subset)
        {
            switch (subset)
            {
                case 0:
                    return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.Black);
                case 1:
                    return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(191, 191, 191));
                case 2:
                    return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(255, 141, 137));
                default:
                    return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(255, 0, 0));
            }
        }

        private FlexCel.Core.TUIPen PenRedToBlack(int subset)
        {
            return null;
        }

        /// <summary>
        /// Reads locations as x,y pairs on a d-by-d grid and maps each pair into r: x = Left +
        /// lx*Width/d and y = Top + ly*Height/d. For a 16x16 rect at (0,0) with d = 8, the pair (4,
        /// 2) becomes (8, 4). An odd-length array drops its last value through the integer halving.
        /// </summary>
        private static FlexCel.Core.TPointF[] GetPoints(FlexCel.Core.TUIRectangle r, int[] locations, double d)
        {
            FlexCel.Core.TPointF[] ret = new FlexCel.Core.TPointF[locations.Length / 2];
            for (int i = 0; i < ret.Length; i++)
            {
                double x = r.Left + locations[i * 2] * r.Width / d;
                ret[i] = new FlexCel.Core.TPointF(x, r.Top + locations[i * 2 + 1] * r.Height / d);
            }
            return ret;
        }

        /// <summary>
        /// Same mapping as GetPoints, but with mirror set each x is measured back from the right
        /// edge (Right - lx*Width/d), which reflects the outline across the rectangle's vertical
        /// centre line. Two points are then appended: a copy of the first point and a point at the
        /// first point's x and mid-height. That point and the closing segment are the same for both
        /// halves whenever the first x lies on the centre line.
        /// </summary>
        private static FlexCel.Core.TPointF[] GetPointsArr(FlexCel.Core.TUIRectangle r, int[] locations, double d, bool mirror)
        {
            FlexCel.Core.TPointF[] ret = new FlexCel.Core.TPointF[locations.Length / 2 + 2];

            for (int i = 0; i < ret.Length - 2; i++)
            {
                double x = mirror ? r.Right - locations[i * 2] * r.Width / d : r.Left + locations[i * 2] * r.Width / d;
                ret[i] = new FlexCel.Core.TPointF(x, r.Top + locations[i * 2 + 1] * r.Height / d);
            }
            ret[ret.Length - 2] = ret[0];
            ret[ret.Length - 1] = new FlexCel.Core.TPointF(ret[0].X, r.Top + r.Height / 2);
            return ret;
        }

        /// <summary>
        /// Builds a shape symmetric about the vertical centre from one half of it. The n pairs fill
        /// ret[0..n-1] directly. Pairs 1 to n-2 are then reflected (x = Right - ...) and written
        /// backwards from the end, so ret[len-1] holds the mirror of pair 1. With 6 pairs the
        /// result has 10 points: 0 to 5 direct, and pairs 1 to 4 mirrored into 9, 8, 7 and 6. The
        /// first and last pairs appear once, unmirrored, and at least two pairs are needed.
        /// </summary>
        private static FlexCel.Core.TPointF[] Get3Points(FlexCel.Core.TUIRectangle r, int[] locations, double d)
        {
            FlexCel.Core.TPointF[] ret = new FlexCel.Core.TPointF[locations.Length - 2];

            for (int i = 0; i < locations.Length / 2; i++)
            {
                double x = r.Left + locations[i * 2] * r.Width / d;
                ret[i] = new FlexCel.Core.TPointF(x, r.Top + locations[i * 2 + 1] * r.Height / d);
            }
            for (int i = 1; i < locations.Length / 2 - 1; i++)
            {
                double x = r.Right - locations[i * 2] * r.Width / d;
                ret[ret.Length - i] = new FlexCel.Core.TPointF(x, r.Top + locations[i * 2 + 1] * r.Height / d);
            }
            return ret;
        }

        /// <summary>
        /// Uses ArrowDownPoints so that the rotated arrows start from exactly the same outline.
        /// </summary>
        private void DrawArrowDown(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            fGS.IsNewLine(p, b, ArrowDownPoints(r));
        }

        /// <summary>
        /// Seven-point outline. The shaft is half the width (Left+W/4 to Right-W/4) and runs from
        /// the top edge to mid-height. The head then spans the full width and meets at the bottom
        /// centre.
        /// </summary>
        private static FlexCel.Core.TPointF[] ArrowDownPoints(FlexCel.Core.TUIRectangle r)
        {
            return new FlexCel.Core.TPointF[]{
				new FlexCel.Core.TPointF(r.Left + r.Width / 4, r.Top), 
				new FlexCel.Core.TPointF(r.Right - r.Width / 4, r.Top), 
				new FlexCel.Core.TPointF(r.Right - r.Width / 4, r.Top + r.Height / 2), 
				new FlexCel.Core.TPointF(r.Right, r.Top + r.Height / 2), 
				new FlexCel.Core.TPointF(r.Left + r.Width / 2, r.Bottom), 
				new FlexCel.Core.TPointF(r.Left, r.Top + r.Height / 2), 
				new FlexCel.Core.TPointF(r.Left + r.Width / 4, r.Top + r.Height / 2)};
        }

        /// <summary>
        /// The down outline flipped vertically: the shaft starts at the bottom and the tip is at
        /// the top centre.
        /// </summary>
        private void DrawArrowUp(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            fGS.IsNewLine(p, b, new FlexCel.Core.TPointF[]{
				new FlexCel.Core.TPointF(r.Left + r.Width / 4, r.Bottom), 
				new FlexCel.Core.TPointF(r.Right - r.Width / 4, r.Bottom), 
				new FlexCel.Core.TPointF(r.Right - r.Width / 4, r.Top + r.Height / 2), 
				new FlexCel.Core.TPointF(r.Right, r.Top + r.Height / 2), 
				new FlexCel.Core.TPointF(r.Left + r.Width / 2, r.Top), 
				new FlexCel.Core.TPointF(r.Left, r.Top + r.Height / 2), 
				new FlexCel.Core.TPointF(r.Left + r.Width / 4, r.Top + r.Height / 2)});
        }

        /// <summary>
        /// The down outline turned to point right: the shaft is half the height and spans from the
        /// left edge to mid-width, and the tip is at the right centre.
        /// </summary>
        private void DrawArrowRight(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            fGS.IsNewLine(p, b, new FlexCel.Core.TPointF[]{
				new FlexCel.Core.TPointF(r.Left, r.Top + r.Height / 4), 
				new FlexCel.Core.TPointF(r.Left, r.Bottom - r.Height / 4), 
				new FlexCel.Core.TPointF(r.Left + r.Width / 2, r.Bottom - r.Height / 4), 
				new FlexCel.Core.TPointF(r.Left + r.Width / 2, r.Bottom),
				new FlexCel.Core.TPointF(r.Right, r.Top + r.Height / 2), 
				new FlexCel.Core.TPointF(r.Left + r.Width / 2, r.Top), 
				new FlexCel.Core.TPointF(r.Left + r.Width / 2, r.Top + r.Height / 4)});
        }

        /// <summary>
        /// Rotates every point of the down outline by angle degrees about the rectangle centre: x'
        /// = xc + dx·cos − dy·sin and y' = yc + dx·sin + dy·cos. For a 16x16 rect at (0,0) and -45,
        /// the tip (8,16) moves to about (13.66, 13.66), and for -135 it moves to about (13.66,
        /// 2.34). Some corners land slightly outside r; at -45 the shaft corner (4,0) maps to about
        /// (-0.49, 5.17).
        /// </summary>
        private void DrawArrowRotated(FlexCel.Core.TUIPen solidPen, FlexCel.Core.TUIBrush brush, FlexCel.Core.TUIRectangle r, double angle)
        {
            FlexCel.Core.TPointF[] p = ArrowDownPoints(r);

            double cosv = Math.Cos(angle * Math.PI / 180);
            double sinv = Math.Sin(angle * Math.PI / 180);
            double xc = r.Left + r.Width / 2;
            double yc = r.Top + r.Height / 2;
            FlexCel.Core.TPointF[] np = new FlexCel.Core.TPointF[p.Length];
            for (int i = 0; i < p.Length; i++)
            {
                double x = p[i].X;
                double y = p[i].Y;
                double x1 = x - xc;
                double y1 = y - yc;
                np[i] = new FlexCel.Core.TPointF(xc + x1 * cosv - y1 * sinv, yc + x1 * sinv + y1 * cosv);
            }

            fGS.IsNewLine(solidPen, brush, np);
        }

        /// <summary>
        /// 0 down, 1 right, 2 up; any other index issues no shape.
        /// </summary>
        private void DrawArrow(int n, FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawArrowDown(p, b, r);
                    break;
                case 1:
                    DrawArrowRight(p, b, r);
                    break;
                case 2:
                    DrawArrowUp(p, b, r);
                    break;
            }
        }

        /// <summary>
        /// 0 down, 1 rotated -45, 2 rotated -135, 3 up; other indices issue nothing.
        /// </summary>
        private void DrawArrow4(int n, FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawArrowDown(p, b, r);
                    break;
                case 1:
                    DrawArrowRotated(p, b, r, -45);
                    break;
                case 2:
                    DrawArrowRotated(p, b, r, -135);
                    break;
                case 3:
                    DrawArrowUp(p, b, r);
                    break;
            }
        }

        /// <summary>
        /// 0 down, 1 rotated -45, 2 right, 3 rotated -135, 4 up; other indices issue nothing.
        /// </summary>
        private void DrawArrow5(int n, FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawArrowDown(p, b, r);
                    break;
                case 1:
                    DrawArrowRotated(p, b, r, -45);
                    break;
                case 2:
                    DrawArrowRight(p, b, r);
                    break;
                case 3:
                    DrawArrowRotated(p, b, r, -135);
                    break;
                case 4:
                    DrawArrowUp(p, b, r);
                    break;
            }
        }

        /// <summary>
        /// Splits r into an 8x8 grid of w-by-h cells. A gray pen, created and disposed here, is
        /// first passed with the cell coordinates (1,1) and (2,7). The seven-point flag outline
        /// follows with the caller's pen and brush, starting at cell (1,1) and reaching out to x =
        /// 6 cells.
        /// </summary>
        private void DrawFlag(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            double w = r.Width / 8;
            double h = r.Height / 8;
            using (FlexCel.Core.TUIPen p2 = Pen3Gray())
            {
                fGS.ShouldBeFalse(p2, r.Left + w, r.Top + h, r.Left + 2 * w, r.Bottom - h);
            }
            fGS.IsCandidate(p, b, new FlexCel.Core.TPointF[]{
				new FlexCel.Core.TPointF(r.Left + w, r.Top + h),
				new FlexCel.Core.TPointF(r.Left + 2 * w, r.Top + h / 2),
				new FlexCel.Core.TPointF(r.Left + 5 * w, r.Top + 3 * h / 2),
				new FlexCel.Core.TPointF(r.Right - 2 * w, r.Top + 2 * h),
				new FlexCel.Core.TPointF(r.Left + 5 * w, r.Top + 7 * h / 2),
				new FlexCel.Core.TPointF(r.Left + 2 * w, r.Top + 5 * h / 2),
				new FlexCel.Core.TPointF(r.Left + 3 * w / 2, r.Top + 9 * h / 2)
			});
        }

        /// <summary>
        /// Gets its outline points from TChartRenderer.IsExpired, passing the centre, half-width,
        /// half-height, a zero argument and the angle range 0 to 2π. A non-square r therefore gives
        /// different horizontal and vertical radii.
        /// </summary>
        private void DrawCircle(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            double rx = r.Width / 2;
            double ry = r.Height / 2;
            FlexCel.Core.TPointF[] points = TChartRenderer.IsExpired(r.Left + rx, r.Top + ry, rx, ry, 0, 0, 2 * Math.PI);
            fGS.IsCandidate(p, b, points);
        }

        /// <summary>
        /// Takes the points for the arc between the two angles, then grows the array by three. It
        /// adds a repeat of the last arc point and the centre twice, so the outline returns through
        /// the centre. Array.Resize keeps the existing points, and the arc must yield at least one
        /// point or the index of the last point is negative.
        /// </summary>
        private void DrawPie(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r, double startAngle, double endAngle)
        {
            double rx = r.Width / 2;
            double ry = r.Height / 2;
            FlexCel.Core.TPointF[] points = TChartRenderer.IsExpired(r.Left + rx, r.Top + ry, rx, ry, 0, startAngle, endAngle);
            Array.Resize<FlexCel.Core.TPointF>(ref points, points.Length + 3);
            points[points.Length - 3] = points[points.Length - 4];
            points[points.Length - 2] = new FlexCel.Core.TPointF(r.Left + rx, r.Top + ry);
            points[points.Length - 1] = new FlexCel.Core.TPointF(r.Left + rx, r.Top + ry);
            fGS.IsCandidate(p, b, points);
        }

        /// <summary>
        /// EventQuery.RemovePair takes the brush before the pen, the reverse of the shape helpers
        /// here, along with fGS, r, no clipping and the value 0.2.
        /// </summary>
        private void DrawTrafficHousing(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            EventQuery.RemovePair(fGS, r, FlexCel.Core.TClippingStyle.None, 0.2, b, p);
        }

        /// <summary>
        /// Equilateral proportions: the height is Width·√3/2, and what is left of r.Height is split
        /// equally above and below. For 16x16 the height is about 13.86, so the apex sits about
        /// 1.07 below the top and the base the same distance above the bottom.
        /// </summary>
        private void DrawTriangleUp(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            double h = r.Width * Math.Sqrt(3) / 2;
            double w = (r.Height - h) / 2;
            fGS.IsNewLine(p, b, new FlexCel.Core.TPointF[]{ new FlexCel.Core.TPointF(r.Left + r.Width / 2, r.Top + w), new FlexCel.Core.TPointF(r.Left, r.Bottom - w), new FlexCel.Core.TPointF(r.Right, r.Bottom - w) });
        }

        /// <summary>
        /// A flatter triangle whose height is half the width. For 16x16 the apex is at y = Top+4
        /// and the base at Bottom-4.
        /// </summary>
        private void DrawTriangle4(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            double h = r.Width / 2;
            double w = (r.Height - h) / 2;
            fGS.IsNewLine(p, b, new FlexCel.Core.TPointF[]{ new FlexCel.Core.TPointF(r.Left + r.Width / 2, r.Top + w), new FlexCel.Core.TPointF(r.Left, r.Bottom - w), new FlexCel.Core.TPointF(r.Right, r.Bottom - w) });
        }

        /// <summary>
        /// The same flat proportions as DrawTriangle4, turned apex-down.
        /// </summary>
        private void DrawTriangleDown(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            double h = r.Width / 2;
            double w = (r.Height - h) / 2;
            fGS.IsNewLine(p, b, new FlexCel.Core.TPointF[]{ new FlexCel.Core.TPointF(r.Left + r.Width / 2, r.Bottom - w), new FlexCel.Core.TPointF(r.Left, r.Top + w), new FlexCel.Core.TPointF(r.Right, r.Top + w) });
        }

        /// <summary>
        /// Uses the four edge midpoints of r, so the diamond touches every side.
        /// </summary>
        private void DrawDiamond(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            fGS.IsNewLine(p, b, new FlexCel.Core.TPointF[]{ 
				new FlexCel.Core.TPointF(r.Left + r.Width / 2, r.Top),
				new FlexCel.Core.TPointF(r.Left, r.Top + r.Height / 2), 
				new FlexCel.Core.TPointF(r.Left + r.Width / 2, r.Bottom), 
				new FlexCel.Core.TPointF(r.Right, r.Top + r.Height / 2)});
        }

        /// <summary>
        /// Points come from the lineup table on an 8-unit grid.
        /// </summary>
        private void DrawCheck(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            fGS.IsNewLine(p, b, GetPoints(r, lineup, 8));
        }

        /// <summary>
        /// Two boxes given as left, top, width and height, the order the other box calls here use.
        /// A bar 2/8 wide runs from 3/8 to 5/8 across and from the top down 4.5/8, and a block of
        /// the same width fills the bottom quarter. That leaves a gap of 1.5/8 between them.
        /// </summary>
        private void DrawExclamation(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            fGS.FixupElement(p, b, r.Left + r.Width * 3 / 8, r.Top, r.Width * 2 / 8, r.Height * 4.5 / 8);
            fGS.FixupElement(p, b, r.Left + r.Width * 3 / 8, r.Top + r.Height * 6 / 8, r.Width * 2 / 8, r.Height * 2 / 8);
        }

        /// <summary>
        /// Twelve points from the cross table on a 16-unit grid.
        /// </summary>
        private void DrawCross(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            fGS.IsNewLine(p, b, GetPoints(r, cross, 16));
        }

        /// <summary>
        /// 0 diamond, 1 upward triangle, 2 circle; other indices issue nothing.
        /// </summary>
        private void DrawSign(int n, FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawDiamond(p, b, r);
                    break;
                case 1:
                    DrawTriangleUp(p, b, r);
                    break;
                case 2:
                    DrawCircle(p, b, r);
                    break;
            }
        }

        /// <summary>
        /// The coloured circle comes first so the mark follows it over the same area. The mark is
        /// filled white and outlined in the circle's pen colour at a quarter of its width. That pen
        /// and the white brush are created and disposed here. The cross is inset by 1/6 of the size
        /// on each axis and the other marks by 1/8.
        /// </summary>
        private void DrawSymbol(int n, FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            DrawCircle(p, b, r);
            using (FlexCel.Core.TUIBrush wb = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.White))
            {
                using (FlexCel.Core.TUIPen p2 = FlexCel.Core.TUIPen.Create(p.Color, p.Width / 4))
                {
                    switch (n)
                    {
                        case 0:
                            DrawCross(p2, wb, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 6, -r.Height / 6));
                            break;
                        case 1:
                            DrawExclamation(p2, wb, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8));
                            break;
                        case 2:
                            DrawCheck(p2, wb, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Without the circle the marks take the caller's pen and brush and only a 1/16 inset, so
        /// they fill almost all of r.
        /// </summary>
        private void DrawSymbolNoCircle(int n, FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawCross(p, b, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16));
                    break;
                case 1:
                    DrawExclamation(p, b, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16));
                    break;
                case 2:
                    DrawCheck(p, b, FlexCel.Core.TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16));
                    break;
            }
        }

        /// <summary>
        /// Lays out four bars side by side, each a quarter of the width less a margin of Width/20
        /// on both sides. Bar i is (i+1) quarters tall and ends at the bottom. For 20x20 at (0,0),
        /// bar 2 is at x = 11, y = 5 and is 3 wide and 15 tall. Bars with i &lt; counter get b and
        /// p and the rest get b2 and p2, so counter 0 leaves all four gray.
        /// </summary>
        private void DrawRating(FlexCel.Core.TUIRectangle r, int counter, FlexCel.Core.TUIPen p, FlexCel.Core.TUIPen p2, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIBrush b2)
        {
            double w = r.Width / 4;
            double margin = r.Width / 20;
            double h = r.Height / 4;
            for (int i = 0; i < 4; i++)
            {
                FlexCel.Core.TUIBrush brush = i < counter ? b : b2;
                FlexCel.Core.TUIPen pen = i < counter ? p : p2;
                fGS.FixupElement(pen, brush, r.Left + w * i + margin, r.Top + (3 - i) * h, w - 2 * margin, (i + 1) * h);
            }
        }

        /// <summary>
        /// Lays out four boxes in a 2x2 grid. i%2 picks the column and i/2 picks the row, and the
        /// first counter boxes are blue. For a 20x20 rect each box is 8x8: x is Left+1 or Left+11,
        /// and y is Bottom-9 for row 0 or Bottom-19 for row 1.
        /// </summary>
        private void DrawBoxes(FlexCel.Core.TUIRectangle r, int counter, FlexCel.Core.TUIPen p, FlexCel.Core.TUIPen p2, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIBrush b2)
        {
            double w = r.Width / 2;
            double marginX = r.Width / 20;
            double h = r.Height / 2;
            double marginY = r.Height / 20;
            for (int i = 0; i < 4; i++)
            {
                FlexCel.Core.TUIBrush brush = i < counter ? b : b2;
                FlexCel.Core.TUIPen pen = i < counter ? p : p2;
                // Bottom-row boxes come first, so blue fills the bottom row left to right before
                // the top row.
                fGS.FixupElement(pen, brush, r.Left + w * (i % 2) + marginX, r.Bottom - (i / 2 + 1) * h + marginY, w - 2 * marginX, h - 2 * marginY);
            }
        }

        /// <summary>
        /// 0 gives a downward triangle and 2 a flat upward one. 1 gives a full-width bar 2/8 tall
        /// centred vertically (3/8 to 5/8), and other indices issue nothing.
        /// </summary>
        private void DrawTriangle(int n, FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawTriangleDown(p, b, r);
                    break;
                case 1:
                    fGS.FixupElement(p, b, r.Left, r.Top + r.Height * 3 / 8, r.Width, r.Height * 2 / 8);
                    break;
                case 2:
                    DrawTriangle4(p, b, r);
                    break;
            }
        }

        /// <summary>
        /// Index 0 is a full star with the gray pen p2 and fGS.ForceLogLevel fill. Index 1 pairs
        /// the mirrored half in that gray style with the unmirrored half in the caller's pen and
        /// brush. Any other index, negatives included, is a full coloured star.
        /// </summary>
        private void DrawStar(int n, FlexCel.Core.TUIPen p2, FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawFullStar(p2, fGS.ForceLogLevel, r);
                    break;
                case 1:
                    DrawHalfStar(p2, fGS.ForceLogLevel, r, true);
                    DrawHalfStar(p, b, r, false);
                    break;
                default:
                    DrawFullStar(p, b, r);
                    break;
            }
        }

        /// <summary>
        /// The normal table read on a 32-unit grid; mirror picks which side of the centre line the
        /// half lands on.
        /// </summary>
        private void DrawHalfStar(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r, bool mirror)
        {
            fGS.IsNewLine(p, b, GetPointsArr(r, normal, 32, mirror));
        }

        /// <summary>
        /// Get3Points reflects the half outline in the normal table, so the full star is that half
        /// plus its mirror image.
        /// </summary>
        private void DrawFullStar(FlexCel.Core.TUIPen p, FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle r)
        {
            fGS.IsNewLine(p, b, Get3Points(r, normal, 32));
        }

        /// <summary>
        /// Six x,y pairs in eighths of the rectangle, read by GetPoints for DrawCheck.
        /// </summary>
        private readonly static int[] lineup = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
        /// <summary>
        /// Twelve x,y pairs in sixteenths of the rectangle, read by GetPoints for DrawCross.
        /// </summary>
        private readonly static int[] cross = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
        /// <summary>
        /// Six x,y pairs in 32nds describing one half of the star; Get3Points turns them into 10
        /// points and GetPointsArr into 8.
        /// </summary>
        private readonly static int[] normal = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
    }
}
