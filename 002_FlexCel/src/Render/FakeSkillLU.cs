/*
 * Draws conditional-format icon glyphs into a given rectangle on the Canvas this instance holds,
 * scaling pen widths by Scale. GetCreator is the single public entry point: it picks a per-set
 * routine from the TCondFmtIconSet value. That routine gets a pen and brush from the colour
 * selectors, which map the icon index to red, yellow, green or similar. A geometry routine then
 * turns grid coordinates into points inside the rectangle and hands them to the Canvas drawing
 * calls. Pens and brushes are created for each icon and disposed by using statements once it is
 * drawn, so the only state shared across calls is the readonly Canvas and Scale.
 */
using FlexCel.Core;
using System;


namespace FlexCel.Render
{
    /// <summary>
    /// Stateless apart from the two readonly fields, so one instance can draw any number of icons,
    /// one GetCreator call per icon.
    /// </summary>
    internal class FakeSkillLU
    {
        /// <summary>
        /// Target of every drawing call, and also the source of the two shared brushes CodeColumn
        /// and Co2emission used for the frame, pie, quarter and empty-star fills.
        /// </summary>
        private readonly DbiDbgHdr Canvas;
        /// <summary>
        /// Multiplier for pen widths: CreatePen uses 0.5 * Scale, and the frame and quarter
        /// outlines use Scale itself, so a Scale of 2 gives widths of 1 and 2.
        /// </summary>
        private readonly double Scale;

        /// <summary>
        /// Only stores both arguments; nothing is drawn until GetCreator is called.
        /// </summary>
        public FakeSkillLU(DbiDbgHdr RequestedUrl, double SmartInterior) 
        {
            Canvas = RequestedUrl;
            Scale = SmartInterior;
        }


        /// <summary>
        /// Dispatches on the icon set and passes the rectangle and index through unchanged. A set
        /// not listed falls into default and draws nothing. Range checks on KeyFile are left to
        /// each routine: shape switches ignore unknown indexes, while the colour selectors fall
        /// back to their last colour.
        /// </summary>
        public void GetCreator(TUIRectangle InputItems, TCondFmtIconSet FieldOfView, int KeyFile)
        {
            switch (FieldOfView)
            {
                case TCondFmtIconSet.Set3Arrows:
                    Draw3Arrows(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set3ArrowsGray:
                    Draw3ArrowsGray(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set3Flags:
                    Draw3Flags(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set3TrafficLights1:
                    Draw3TrafficLights1(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set3TrafficLights2:
                    Draw3TrafficLights2(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set3Signs:
                    Draw3Signs(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set3Symbols:
                    Draw3Symbols(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set3Symbols2:
                    Draw3Symbols2(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set4Arrows:
                    Draw4Arrows(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set4ArrowsGray:
                    Draw4ArrowsGray(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set4RedToBlack:
                    Draw4RedToBlack(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set4Rating:
                    Draw4Rating(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set4TrafficLights:
                    Draw4TrafficLights(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set5Arrows:
                    Draw5Arrows(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set5ArrowsGray:
                    Draw5ArrowsGray(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set5Rating:
                    Draw5Rating(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set5Quarters:
                    Draw5Quarters(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set3Triangles:
                    Draw3Triangles(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set3Stars:
                    Draw3Stars(InputItems, KeyFile);
                    break;

                case TCondFmtIconSet.Set5Boxes:
                    Draw5Boxes(InputItems, KeyFile);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Uses the three-step colour scale, so index 0 gets a red down arrow, 1 a yellow right
        /// arrow and 2 a green up arrow.
        /// </summary>
        private void Draw3Arrows(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brGray = Brush3(Coords, IconIndex);
            using TUIPen pnGray = Pen3(IconIndex);
            Draw3ArrowShape(IconIndex, pnGray, brGray, Coords);
        }

        /// <summary>
        /// Same shapes as Draw3Arrows but with one gray gradient for every index, so only the arrow
        /// direction tells the icons apart.
        /// </summary>
        private void Draw3ArrowsGray(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brRed = GrayBrush(Coords);
            using TUIPen pnRed = GrayPen();
            Draw3ArrowShape(IconIndex, pnRed, brRed, Coords);
        }

        /// <summary>
        /// Colour comes from the three-step selectors, while DrawFlag always draws the same outline
        /// for every index.
        /// </summary>
        private void Draw3Flags(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brWhite = Brush3(Coords, IconIndex);
            using TUIPen pnBlue = Pen3(IconIndex);
            DrawFlag(pnBlue, brWhite, Coords);
        }

        /// <summary>
        /// Same red, yellow, green mapping as the other three-icon sets, drawn as a plain filled
        /// ellipse over the whole rectangle.
        /// </summary>
        private void Draw3TrafficLights1(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brBlue = Brush3(Coords, IconIndex);
            using TUIPen pnBlue = Pen3(IconIndex);
            DrawCircle(pnBlue, brBlue, Coords);
        }

        private void Draw3TrafficLights2(TUIRectangle Coords, int IconIndex)
        {
            // The frame is drawn first so the light painted afterwards lands on top of it. Its pen
            // is Scale wide, twice the width CreatePen gives.
            using (TUIPen wpn = TUIPen.Create(Colors.Black, Scale))
            {
                DrawFrame(wpn, Canvas.Co2emission, Coords);
            }
            using TUIBrush brBlue = Brush3(Coords, IconIndex);
            using TUIPen pnBlue = Pen3(IconIndex);
            // The negative amounts given to TUIRectangle.Inflate pull the light inward by an
            // eighth of the width and height, so it sits inside the frame. For a 16x16 rectangle
            // that is 2 units on each axis.
            DrawCircle(pnBlue, brBlue, TUIRectangle.Inflate(Coords, -Coords.Width / 8, -Coords.Height / 8));

        }

        /// <summary>
        /// Index 0 gives a red diamond, 1 a yellow triangle and 2 a green circle, per DrawSignShape
        /// and the three-step selectors.
        /// </summary>
        private void Draw3Signs(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brRed = Brush3(Coords, IconIndex);
            using TUIPen pnRed = Pen3(IconIndex);
            DrawSignShape(IconIndex, pnRed, brRed, Coords);
        }

        /// <summary>
        /// The coloured pen and brush paint only the background circle; DrawSymbolInCircle makes
        /// its own white brush and thinner pen for the symbol inside.
        /// </summary>
        private void Draw3Symbols(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brRed = Brush3(Coords, IconIndex);
            using TUIPen pnRed = Pen3(IconIndex);
            DrawSymbolInCircle(IconIndex, pnRed, brRed, Coords);
        }

        /// <summary>
        /// Same symbols as Draw3Symbols but drawn directly in the coloured pen and brush, with no
        /// circle behind them.
        /// </summary>
        private void Draw3Symbols2(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brRed = Brush3(Coords, IconIndex);
            using TUIPen pnRed = Pen3(IconIndex);
            DrawSymbol(IconIndex, pnRed, brRed, Coords);
        }

        /// <summary>
        /// Four-step colours: index 0 red, 1 and 2 yellow, 3 green, matched with down, down-right,
        /// up-right and up arrows.
        /// </summary>
        private void Draw4Arrows(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brBlack = Brush4(Coords, IconIndex);
            using TUIPen pnBlack = Pen4(IconIndex);
            Draw4ArrowShape(IconIndex, pnBlack, brBlack, Coords);
        }

        /// <summary>
        /// Gray gradient for all four indexes; only the arrow direction from Draw4ArrowShape
        /// varies.
        /// </summary>
        private void Draw4ArrowsGray(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brBlack = GrayBrush(Coords);
            using TUIPen pnBlack = GrayPen();
            Draw4ArrowShape(IconIndex, pnBlack, brBlack, Coords);
        }

        /// <summary>
        /// Colour is the only thing that changes here: the brush runs from black at index 0 to pure
        /// red at 3, and the pen is null for every index.
        /// </summary>
        private void Draw4RedToBlack(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brBlack = RedToBlackBrush(IconIndex);
            using TUIPen pnNone = RedToBlackPen(IconIndex);
            DrawCircle(pnNone, brBlack, Coords);
        }

        /// <summary>
        /// Passes IconIndex + 1 as the filled count, so index 0 fills one bar and index 3 fills all
        /// four; no index leaves every bar empty.
        /// </summary>
        private void Draw4Rating(TUIRectangle Coords, int IconIndex)
        {
            using TUIPen pnBlack = BluePen();
            using TUIPen pnGreen = LightGrayPen();
            using TUIBrush brGreen = BlueBrush(Coords);
            using TUIBrush brBlack = LightGrayBrush();
            DrawRatingBars(Coords, IconIndex + 1, pnBlack, pnGreen, brGreen, brBlack);
        }

        /// <summary>
        /// Index 0 is black, then red, yellow and green, unlike the four-arrow set, which repeats
        /// yellow.
        /// </summary>
        private void Draw4TrafficLights(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brInBetween = Brush4TrafficLights(Coords, IconIndex);
            using TUIPen pnInBetween = Pen4TrafficLights(IconIndex);
            DrawCircle(pnInBetween, brInBetween, Coords);
        }

        /// <summary>
        /// Five-step colours: index 0 red, 1 to 3 yellow, 4 green, matched with the five directions
        /// of Draw5ArrowShape.
        /// </summary>
        private void Draw5Arrows(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brGreen = Brush5(Coords, IconIndex);
            using TUIPen pnGreen = Pen5(IconIndex);
            Draw5ArrowShape(IconIndex, pnGreen, brGreen, Coords);
        }

        /// <summary>
        /// All five directions share one gray gradient.
        /// </summary>
        private void Draw5ArrowsGray(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brGray = GrayBrush(Coords);
            using TUIPen pnGray = GrayPen();
            Draw5ArrowShape(IconIndex, pnGray, brGray, Coords);
        }
        /// <summary>
        /// Unlike Draw4Rating, the index is passed unchanged, so index 0 leaves all four bars empty
        /// and index 4 fills every bar; indexes above 4 also fill all.
        /// </summary>
        private void Draw5Rating(TUIRectangle Coords, int IconIndex)
        {
            using TUIPen pnBlack = BluePen();
            using TUIPen pnGreen = LightGrayPen();
            using TUIBrush brGreen = BlueBrush(Coords);
            using TUIBrush brBlack = LightGrayBrush();
            DrawRatingBars(Coords, IconIndex, pnBlack, pnGreen, brGreen, brBlack);
        }

        /// <summary>
        /// Fill grows by quarters. Index 0 fills the circle with Canvas.CodeColumn, indexes 1 to 3
        /// overlay a Co2emission pie spanning a quarter, half and three quarters, and index 4 fills
        /// the whole circle with Co2emission.
        /// </summary>
        private void Draw5Quarters(TUIRectangle Coords, int IconIndex)
        {
            using (TUIPen wpn = TUIPen.Create(Colors.Black, Scale))
            {
                // The pie is always drawn after its circle so it sits on top. It is given a null
                // pen, leaving the circle's outline as the only stroked edge. Angles here are
                // radians, unlike DrawRotatedArrow, which takes degrees.
                switch (IconIndex)
                {
                    case 0:
                        DrawCircle(wpn, Canvas.CodeColumn, Coords);
                        break;

                    case 1:
                        DrawCircle(wpn, Canvas.CodeColumn, Coords);
                        // End angle 0 after a start of -π/2 spans π/2, a quarter turn; the next
                        // two cases end at π/2 and π for half and three-quarter spans.
                        DrawPie(null, Canvas.Co2emission, Coords, -Math.PI / 2, 0);
                        break;

                    case 2:
                        DrawCircle(wpn, Canvas.CodeColumn, Coords);
                        DrawPie(null, Canvas.Co2emission, Coords, -Math.PI / 2, Math.PI / 2);
                        break;

                    case 3:
                        DrawCircle(wpn, Canvas.CodeColumn, Coords);
                        DrawPie(null, Canvas.Co2emission, Coords, -Math.PI / 2, Math.PI);
                        break;

                    case 4:
                        DrawCircle(wpn, Canvas.Co2emission, Coords);
                        break;

                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// Index 0 is a red down triangle, 1 a yellow horizontal bar and 2 a green up triangle.
        /// </summary>
        private void Draw3Triangles(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brGreen = Brush3(Coords, IconIndex);
            using TUIPen pnGreen = Pen3(IconIndex);
            DrawTriangleShape(IconIndex, pnGreen, brGreen, Coords);

        }

        /// <summary>
        /// Builds both the light gray outline pen for empty stars and the yellow pen and brush for
        /// filled parts, then lets DrawStarShape choose which apply to the index.
        /// </summary>
        private void Draw3Stars(TUIRectangle Coords, int IconIndex)
        {
            using TUIBrush brYellow = YellowBrush(Coords);
            using TUIPen pnYellow = YellowPen();
            using TUIPen pnGreen = LightGrayPen();
            DrawStarShape(IconIndex, pnGreen, pnYellow, brYellow, Coords);
        }

        /// <summary>
        /// Index counts filled boxes out of four: 0 fills none, 4 fills all, and higher values also
        /// fill all.
        /// </summary>
        private void Draw5Boxes(TUIRectangle Coords, int IconIndex)
        {
            using TUIPen pnBlack = BluePen();
            using TUIPen pnGreen = LightGrayPen();
            using TUIBrush brGreen = BlueBrush(Coords);
            using TUIBrush brBlack = LightGrayBrush();
            DrawBoxes(Coords, IconIndex, pnBlack, pnGreen, brGreen, brBlack);
        }

        /// <summary>
        /// Gradient brushes take the rectangle so the colour ramp spans the icon being drawn, which
        /// is why they are built per icon rather than cached.
        /// </summary>
        private TUIBrush BlackBrush(TUIRectangle Coords)
        {
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, true);
        }

        /// <summary>
        /// Every coloured pen goes through CreatePen, so all share the 0.5 * Scale width.
        /// </summary>
        private TUIPen BlackPen()
        {
            return CreatePen(TUIColor.FromArgb(0, 0, 0));
        }

        private TUIBrush BlueBrush(TUIRectangle Coords)
        {
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, true);
        }

        private TUIPen BluePen()
        {
            return CreatePen(TUIColor.FromArgb(0, 46, 95));
        }

        private TUIPen GrayPen()
        {
            return CreatePen(TUIColor.FromArgb(64, 64, 64));
        }

        private TUIBrush GrayBrush(TUIRectangle Coords)
        {
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, true);
        }

        private TUIPen LightGrayPen()
        {
            return CreatePen(TUIColor.FromArgb(162, 162, 162));
        }

        /// <summary>
        /// Solid, so unlike the gradient brushes it needs no rectangle.
        /// </summary>
        private TUIBrush LightGrayBrush()
        {
            return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
        }

        private TUIPen RedPen()
        {
            return CreatePen(TUIColor.FromArgb(144, 39, 27));
        }

        /// <summary>
        /// Central width rule for coloured pens; changing it changes every outline except the frame
        /// and quarter pens, which are created with Scale directly.
        /// </summary>
        private TUIPen CreatePen(TUIColor Color)
        {
            return TUIPen.Create(Color, 0.5 * Scale);
        }

        private TUIBrush RedBrush(TUIRectangle Coords)
        {
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, true);
        }

        private TUIPen GreenPen()
        {
            return CreatePen(TUIColor.FromArgb(35, 95, 30));
        }

        private TUIBrush GreenBrush(TUIRectangle Coords)
        {
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, true);
        }

        private TUIPen YellowPen()
        {
            return CreatePen(TUIColor.FromArgb(200, 175, 80));
        }

        private TUIBrush YellowBrush(TUIRectangle Coords)
        {
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, true);
        }

        #region FuncSelect

        /// <summary>
        /// Three-step mapping: 0 red, 1 yellow, anything else, including negative or too-large
        /// indexes, green.
        /// </summary>
        private TUIPen Pen3(int IconIndex)
        {
            switch (IconIndex)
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
        /// Mirrors Pen3 index for index so outline and fill always agree in hue.
        /// </summary>
        private TUIBrush Brush3(TUIRectangle Coords, int IconIndex)
        {
            switch (IconIndex)
            {
                case 0:
                    return RedBrush(Coords);
                case 1:
                    return YellowBrush(Coords);
                default:
                    return GreenBrush(Coords);
            }
        }

        /// <summary>
        /// Four-step mapping where the two middle indexes both get yellow; 3 and anything unmatched
        /// get green.
        /// </summary>
        private TUIPen Pen4(int IconIndex)
        {
            switch (IconIndex)
            {
                case 0:
                    return RedPen();
                case 1:
                case 2:
                    return YellowPen();
                default:
                    return GreenPen();
            }
        }

        /// <summary>
        /// Same grouping as Pen4: 0 red, 1 and 2 yellow, the rest green.
        /// </summary>
        private TUIBrush Brush4(TUIRectangle Coords, int IconIndex)
        {
            switch (IconIndex)
            {
                case 0:
                    return RedBrush(Coords);
                case 1:
                case 2:
                    return YellowBrush(Coords);
                default:
                    return GreenBrush(Coords);
            }
        }

        /// <summary>
        /// Unlike Pen4, each of the four indexes gets its own colour, starting with black at 0.
        /// </summary>
        private TUIPen Pen4TrafficLights(int IconIndex)
        {
            switch (IconIndex)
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

        /// <summary>
        /// Pairs with Pen4TrafficLights: 0 black gradient, 1 red, 2 yellow, otherwise green.
        /// </summary>
        private TUIBrush Brush4TrafficLights(TUIRectangle Coords, int IconIndex)
        {
            switch (IconIndex)
            {
                case 0:
                    return BlackBrush(Coords);
                case 1:
                    return RedBrush(Coords);
                case 2:
                    return YellowBrush(Coords);
                default:
                    return GreenBrush(Coords);
            }
        }

        /// <summary>
        /// Five-step mapping: 0 red, 1 to 3 yellow, 4 and anything else green.
        /// </summary>
        private TUIPen Pen5(int IconIndex)
        {
            switch (IconIndex)
            {
                case 0:
                    return RedPen();
                case 1:
                case 2:
                case 3:
                    return YellowPen();
                default:
                    return GreenPen();
            }
        }

        /// <summary>
        /// Same grouping as Pen5.
        /// </summary>
        private TUIBrush Brush5(TUIRectangle Coords, int IconIndex)
        {
            switch (IconIndex)
            {
                case 0:
                    return RedBrush(Coords);
                case 1:
                case 2:
                case 3:
                    return YellowBrush(Coords);
                default:
                    return GreenBrush(Coords);
            }
        }

        /// <summary>
        /// Solid fills going from black through gray and light red to pure red; any index of 3 or
        /// more, or a negative one, gets pure red.
        /// </summary>
        private TUIBrush RedToBlackBrush(int IconIndex)
        {
            switch (IconIndex)
            {
                case 0:
                    return TUISolidBrush.Create(Colors.Black);
                case 1:
                    return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));
                case 2:
                    return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));
                default:
                    return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
            }
        }

        /// <summary>
        /// Every index yields null, and Draw4RedToBlack passes that null on as DrawCircle's pen.
        /// </summary>
        private TUIPen RedToBlackPen(int IconIndex)
        {
            return null;
        }

        #endregion

        #region GeometryFuncs
        /// <summary>
        /// Six x,y pairs on an 8-unit grid outlining a check mark, read by ScalePoints through
        /// DrawCheck.
        /// </summary>
        private static readonly int[] CheckPoints = [
                   0, 5,
                   1, 4,
                   3, 5,
                   5, 0,
                   8, 0,
                   3, 8];

        /// <summary>
        /// Maps each x,y pair from a GridSize grid onto the rectangle, so the shape keeps its
        /// proportions at any size. For a rectangle at Left 10 with Width 16 and a grid of 8, x = 3
        /// lands at 10 + 3 * 16 / 8 = 16. An odd-length array drops its last value, since the count
        /// is Points.Length / 2.
        /// </summary>
        private static TPointF[] ScalePoints(TUIRectangle Coords, int[] Points, double GridSize)
        {
            TPointF[] Result = new TPointF[Points.Length / 2];
            for (int i = 0; i < Result.Length; i++)
            {
                double X = Coords.Left + Points[2 * i] * Coords.Width / GridSize;
                Result[i] = new TPointF(X, Coords.Top + Points[2 * i + 1] * Coords.Height / GridSize);
            }
            return Result;
        }

        /// <summary>
        /// Builds half of a symmetric star outline. The given pairs are placed from the left edge,
        /// or from the right edge when Mirrored is set, so the two halves meet on the vertical
        /// centre line. Two extra points follow: a copy of the first point, then a point below it
        /// at mid-height. The six StarPoints pairs therefore give eight points.
        /// </summary>
        private static TPointF[] HalfStarPoints(TUIRectangle Coords, int[] Points, double GridSize, bool Mirrored)
        {
            TPointF[] Result = new TPointF[Points.Length / 2 + 2];

            for (int i = 0; i < Result.Length - 2; i++)
            {
                double X = Mirrored ? Coords.Right - Points[2 * i] * Coords.Width / GridSize : Coords.Left + Points[2 * i] * Coords.Width / GridSize;
                Result[i] = new TPointF(X, Coords.Top + Points[2 * i + 1] * Coords.Height / GridSize);
            }
            // Index-from-end writes fill the two slots the loop left free, because it stopped at
            // Length - 2.
            Result[^2] = Result[0];
            Result[^1] = new TPointF(Result[0].X, Coords.Top + Coords.Height / 2);

            return Result;
        }

        /// <summary>
        /// Twelve x,y pairs on a 16-unit grid outlining an X with four arms. The inner corners at
        /// 8,5, 11,8, 8,11 and 5,8 form the crossing, read by DrawCross.
        /// </summary>
        private static readonly int[] CrossPoints = [
                   0,  3,
                   3,  0,
                   8,  5,
                   13, 0,
                   16, 3,
                   11, 8,
                   16, 13,
                   13, 16,
                   8,  11,
                   3,  16,
                   0,  13,
                   5,  8];

        /// <summary>
        /// Builds a closed outline that is symmetric about the vertical centre from only its left
        /// half. The first and last pairs lie on the axis, at x = 16 of the 32 grid for StarPoints,
        /// and are placed once. Every pair between them is also mirrored from the right edge. For n
        /// pairs the result has 2n - 2 points, so StarPoints' six pairs give ten.
        /// </summary>
        private static TPointF[] MirroredPoints(TUIRectangle Coords, int[] Points, double GridSize)
        {
            TPointF[] Result = new TPointF[Points.Length - 2];
            for (int i = 0; i < Points.Length / 2; i++)
            {
                double X = Coords.Left + Points[2 * i] * Coords.Width / GridSize;
                Result[i] = new TPointF(X, Coords.Top + Points[2 * i + 1] * Coords.Height / GridSize);
            }

            // i runs over the interior pairs only. Result[^i] fills the array from the back, so
            // mirrored pair 1 lands last and pair 4 lands at index 6, which walks back up the
            // right side in order.
            for (int i = 1; i < Points.Length / 2 - 1; i++)
            {
                double X = Coords.Right - Points[2 * i] * Coords.Width / GridSize;
                Result[^i] = new TPointF(X, Coords.Top + Points[2 * i + 1] * Coords.Height / GridSize);
            }

            return Result;
        }

        /// <summary>
        /// Shares its points with DrawRotatedArrow through ArrowDownPoints.
        /// </summary>
        private void DrawArrowDown(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.IfUrlEquals(Pen, Brush, ArrowDownPoints(Coords));
        }

        /// <summary>
        /// Seven-point arrow: the shaft spans the middle half of the width over the top half, the
        /// head spans the full width over the bottom half, and the tip is at bottom centre.
        /// </summary>
        private static TPointF[] ArrowDownPoints(TUIRectangle Coords)
        {
            return [
                new TPointF(Coords.Left + Coords.Width / 4, Coords.Top),
                    new TPointF(Coords.Right - Coords.Width / 4, Coords.Top),
                    new TPointF(Coords.Right - Coords.Width / 4, Coords.Top + Coords.Height / 2),
                    new TPointF(Coords.Right, Coords.Top + Coords.Height / 2),
                    new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom),
                    new TPointF(Coords.Left, Coords.Top + Coords.Height / 2),
                    new TPointF(Coords.Left + Coords.Width / 4, Coords.Top + Coords.Height / 2),
                    ];
        }

        /// <summary>
        /// Vertical flip of ArrowDownPoints: the shaft sits in the bottom half and the tip at top
        /// centre.
        /// </summary>
        private void DrawArrowUp(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.IfUrlEquals(Pen, Brush, [
                 new TPointF(Coords.Left + Coords.Width / 4, Coords.Bottom),
                    new TPointF(Coords.Right - Coords.Width / 4, Coords.Bottom),
                    new TPointF(Coords.Right - Coords.Width / 4, Coords.Top + Coords.Height / 2),
                    new TPointF(Coords.Right, Coords.Top + Coords.Height / 2),
                    new TPointF(Coords.Left + Coords.Width / 2, Coords.Top),
                    new TPointF(Coords.Left, Coords.Top + Coords.Height / 2),
                    new TPointF(Coords.Left + Coords.Width / 4, Coords.Top + Coords.Height / 2),
                    ]);
        }

        /// <summary>
        /// Same arrow laid on its side: the shaft spans the middle half of the height over the left
        /// half, and the tip is at the right-edge midpoint.
        /// </summary>
        private void DrawArrowRight(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.IfUrlEquals(Pen, Brush, [
               new TPointF(Coords.Left, Coords.Top + Coords.Height / 4),
                    new TPointF(Coords.Left, Coords.Bottom - Coords.Height / 4),
                    new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom - Coords.Height / 4),
                    new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom),
                    new TPointF(Coords.Right, Coords.Top + Coords.Height / 2),
                    new TPointF(Coords.Left + Coords.Width / 2, Coords.Top),
                    new TPointF(Coords.Left + Coords.Width / 2, Coords.Top + Coords.Height / 4),
                    ]);
        }

        /// <summary>
        /// Rotates the down arrow about the rectangle centre by Angle degrees. The tip offset (0,
        /// h/2) becomes (−(h/2)·sin A, (h/2)·cos A). At -45 both parts are positive, +0.707·h/2,
        /// pointing toward Right and Bottom. At -135 it becomes +0.707·h/2 sideways and −0.707·h/2
        /// vertically, pointing toward Right and Top.
        /// </summary>
        private void DrawRotatedArrow(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords, double Angle)
        {
            TPointF[] Base = ArrowDownPoints(Coords);
            // Angle arrives in degrees and is converted to radians here.
            double Cos = Math.Cos(Angle * Math.PI / 180);
            double Sin = Math.Sin(Angle * Math.PI / 180);
            //We want to rotate around the center

            double cmX = Coords.Left + Coords.Width / 2;
            double cmY = Coords.Top + Coords.Height / 2;
            TPointF[] Points = new TPointF[Base.Length];

            for (int i = 0; i < Base.Length; i++)
            {
                double X = Base[i].X;
                double Y = Base[i].Y;

                // Offsets from the centre are rotated, then the centre is added back. Without the
                // shift the arrow would turn about the origin and leave the rectangle.
                double xo = X - cmX;
                double yo = Y - cmY;

                Points[i] = new TPointF(cmX + xo * Cos - yo * Sin, cmY + xo * Sin + yo * Cos);
            }

            Canvas.IfUrlEquals(Pen, Brush, Points);
        }

        /// <summary>
        /// Index 0 down, 1 right, 2 up; other indexes draw nothing.
        /// </summary>
        private void Draw3ArrowShape(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            switch (IconIndex)
            {
                case 0:
                    DrawArrowDown(Pen, Brush, Coords);
                    break;
                case 1:
                    DrawArrowRight(Pen, Brush, Coords);
                    break;
                case 2:
                    DrawArrowUp(Pen, Brush, Coords);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Index 0 down, 1 down-right, 2 up-right, 3 up. There is no default branch, so other
        /// indexes draw nothing.
        /// </summary>
        private void Draw4ArrowShape(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            switch (IconIndex)
            {
                case 0:
                    DrawArrowDown(Pen, Brush, Coords);
                    break;
                case 1:
                    DrawRotatedArrow(Pen, Brush, Coords, -45);
                    break;
                case 2:
                    DrawRotatedArrow(Pen, Brush, Coords, -135);
                    break;
                case 3:
                    DrawArrowUp(Pen, Brush, Coords);
                    break;
            }

        }

        /// <summary>
        /// Adds a right arrow between the two diagonals used by Draw4ArrowShape, giving down,
        /// down-right, right, up-right, up.
        /// </summary>
        private void Draw5ArrowShape(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            switch (IconIndex)
            {
                case 0:
                    DrawArrowDown(Pen, Brush, Coords);
                    break;
                case 1:
                    DrawRotatedArrow(Pen, Brush, Coords, -45);
                    break;
                case 2:
                    DrawArrowRight(Pen, Brush, Coords);
                    break;
                case 3:
                    DrawRotatedArrow(Pen, Brush, Coords, -135);
                    break;
                case 4:
                    DrawArrowUp(Pen, Brush, Coords);
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Works on an 8x8 grid of the rectangle, with A and B as one cell's width and height.
        /// </summary>
        private void DrawFlag(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double A = Coords.Width / 8;
            double B = Coords.Height / 8;
            // The first call always gets a gray pen of its own, whatever colour the index picked,
            // and is given two corner points on the grid.
            using (TUIPen pn = GrayPen())
            {
                Canvas.FieldTests(pn, Coords.Left + A, Coords.Top + B, Coords.Left + 2 * A, Coords.Bottom - B);
            }
            // Ten points go to the same LoadPackages call used for the curve arrays from
            // RegexCache.Sentiment: a start point followed by three groups of three. The last
            // group repeats one point three times before returning to the start.
            Canvas.LoadPackages(Pen, Brush, [
                 new TPointF(Coords.Left + A, Coords.Top + B),
                    new TPointF(Coords.Left + 2 * A, Coords.Top + B / 2),
                    new TPointF(Coords.Left + 5 * A, Coords.Top + 3*B/2),
                    new TPointF(Coords.Right - 2 * A, Coords.Top + 2*B),
                    new TPointF(Coords.Left + 5 * A, Coords.Top + 7*B/2),
                    new TPointF(Coords.Left + 2 * A, Coords.Top + 5*B/2),
                    new TPointF(Coords.Left + 3 * A/2, Coords.Top + 9*B/2),
                    new TPointF(Coords.Left + 3 * A/2, Coords.Top + 9*B/2),
                    new TPointF(Coords.Left + 3 * A/2, Coords.Top + 9*B/2),
                    new TPointF(Coords.Left + A, Coords.Top + B)],true);
        }

        /// <summary>
        /// Uses the rectangle's centre and half-width and half-height, with an angle span of 0 to
        /// 2π, so a non-square rectangle yields an ellipse.
        /// </summary>
        private void DrawCircle(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double A = Coords.Width / 2;
            double B = Coords.Height / 2;
            TPointF[] Bezier = RegexCache.Sentiment(Coords.Left + A, Coords.Top + B, A, B, 0, 0, 2 * Math.PI);
            Canvas.LoadPackages(Pen, Brush, Bezier, true);
        }

        /// <summary>
        /// Same curve source as DrawCircle but over the given span. The extra points join the arc's
        /// end back to the centre so the filled area is a wedge rather than a chord.
        /// </summary>
        private void DrawPie(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords, double StartAngle, double EndAngle)
        {
            double A = Coords.Width / 2;
            double B = Coords.Height / 2;
            TPointF[] BezierArray = RegexCache.Sentiment(Coords.Left + A, Coords.Top + B, A, B, 0, StartAngle, EndAngle);

            //reconstruct the segment
            Array.Resize (ref BezierArray, BezierArray.Length + 3);
            // After the resize, the old last arc point sits at ^4. It is copied forward and the
            // centre is used twice, adding exactly three points.
            BezierArray[^3] = BezierArray[^4];
            BezierArray[^2] = new TPointF(Coords.Left + A, Coords.Top + B);
            BezierArray[^1] = new TPointF(Coords.Left + A, Coords.Top + B);
            Canvas.LoadPackages(Pen, Brush, BezierArray, true);
        }

        /// <summary>
        /// Delegates to TemplateFile.WithTotalCount with no clipping and a fixed 0.2 factor. Note
        /// the brush-then-pen argument order there.
        /// </summary>
        private void DrawFrame(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            TemplateFile.WithTotalCount(Canvas, Coords, TClippingStyle.None, 0.2, Brush, Pen);
        }

        /// <summary>
        /// Size is the height of an equilateral triangle whose side is the rectangle width, and
        /// Offset centres it vertically. For 16x16 that is about 13.86 tall with 1.07 above and
        /// below. If Height is below Size, Offset goes negative and the apex sits above Coords.Top.
        /// </summary>
        private void DrawTriangle(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double Size = Coords.Width * Math.Sqrt(3) / 2;
            double Offset = (Coords.Height - Size) / 2;
            Canvas.IfUrlEquals(Pen, Brush, [
                 new TPointF(Coords.Left + Coords.Width / 2, Coords.Top + Offset),
                    new TPointF(Coords.Left, Coords.Bottom - Offset),
                    new TPointF(Coords.Right, Coords.Bottom - Offset)
                    ]);
        }

        /// <summary>
        /// A flatter triangle, Width / 2 tall and centred vertically. For 16x16, Offset is 4, so
        /// the apex is at Top + 4 and the base at Bottom - 4.
        /// </summary>
        private void DrawTriangleUp(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double Size = Coords.Width / 2;
            double Offset = (Coords.Height - Size) / 2;
            Canvas.IfUrlEquals(Pen, Brush, [
                 new TPointF(Coords.Left + Coords.Width / 2, Coords.Top + Offset),
                    new TPointF(Coords.Left, Coords.Bottom - Offset),
                    new TPointF(Coords.Right, Coords.Bottom - Offset)]);
        }

        /// <summary>
        /// Same size as DrawTriangleUp with the apex moved to the bottom and the base to the top.
        /// </summary>
        private void DrawTriangleDown(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double Size = Coords.Width / 2;
            double Offset = (Coords.Height - Size) / 2;
            Canvas.IfUrlEquals(Pen, Brush, [
             new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom - Offset),
                    new TPointF(Coords.Left, Coords.Top + Offset),
                    new TPointF(Coords.Right, Coords.Top + Offset)]);
        }

        /// <summary>
        /// Four points at the midpoints of the rectangle's sides.
        /// </summary>
        private void DrawDiamond(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.IfUrlEquals(Pen, Brush,
            [new TPointF(Coords.Left + Coords.Width / 2, Coords.Top),
                new TPointF(Coords.Left, Coords.Top + Coords.Height / 2),
                new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom),
                new TPointF(Coords.Right, Coords.Top + Coords.Height / 2)]);
        }

        /// <summary>
        /// The rectangle is split into an 8x8 grid for CheckPoints.
        /// </summary>
        private void DrawCheck(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.IfUrlEquals(Pen, Brush, ScalePoints(Coords, CheckPoints, 8));
        }

        /// <summary>
        /// Both parts pass left, top, width and height. The bar covers 3/8 to 5/8 of the width and
        /// the top 4.5/8 of the height; the dot takes the same columns over the last quarter of the
        /// height, leaving a 1.5/8 gap.
        /// </summary>
        private void DrawExclamation(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.IsNullOrBlank(Pen, Brush, Coords.Left + Coords.Width * 3 / 8, Coords.Top, Coords.Width * 2 / 8, Coords.Height * 4.5 / 8);
            Canvas.IsNullOrBlank(Pen, Brush, Coords.Left + Coords.Width * 3 / 8, Coords.Top + Coords.Height * 6 / 8, Coords.Width * 2 / 8, Coords.Height * 2 / 8);
        }

        /// <summary>
        /// The rectangle is split into a 16x16 grid for CrossPoints.
        /// </summary>
        private void DrawCross(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.IfUrlEquals(Pen, Brush, ScalePoints(Coords, CrossPoints, 16));
        }

        /// <summary>
        /// Index 0 diamond, 1 triangle, 2 full ellipse; other indexes draw nothing.
        /// </summary>
        private void DrawSignShape(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            switch (IconIndex)
            {
                case 0:
                    DrawDiamond(Pen, Brush, Coords);
                    break;
                case 1:
                    DrawTriangle(Pen, Brush, Coords);
                    break;
                case 2:
                    DrawCircle(Pen, Brush, Coords);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The background circle is drawn before the white symbol so the symbol sits on top. The
        /// symbol pen keeps the circle pen's colour at a quarter of its width.
        /// </summary>
        private void DrawSymbolInCircle(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            DrawCircle(Pen, Brush, Coords);
            using TUIBrush brWhite = TUISolidBrush.Create(Colors.White);
            using TUIPen wpn = TUIPen.Create(Pen.Color, Pen.Width / 4);
            // The cross is inset by a sixth on each axis, the other symbols by an eighth, so the
            // cross stays farther from the circle edge.
            switch (IconIndex)
            {
                case 0:
                    DrawCross(wpn, brWhite, TUIRectangle.Inflate(Coords, -Coords.Width / 6, -Coords.Height / 6));
                    break;
                case 1:
                    DrawExclamation(wpn, brWhite, TUIRectangle.Inflate(Coords, -Coords.Width / 8, -Coords.Height / 8));
                    break;
                case 2:
                    DrawCheck(wpn, brWhite, TUIRectangle.Inflate(Coords, -Coords.Width / 8, -Coords.Height / 8));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each symbol is inset by a sixteenth on each axis so its outline stays inside the cell.
        /// </summary>
        private void DrawSymbol(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            switch (IconIndex)
            {
                case 0:
                    DrawCross(Pen, Brush, TUIRectangle.Inflate(Coords, -Coords.Width / 16, -Coords.Height / 16));
                    break;
                case 1:
                    DrawExclamation(Pen, Brush, TUIRectangle.Inflate(Coords, -Coords.Width / 16, -Coords.Height / 16));
                    break;
                case 2:
                    DrawCheck(Pen, Brush, TUIRectangle.Inflate(Coords, -Coords.Width / 16, -Coords.Height / 16));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Four bottom-aligned bars of rising height, each a quarter of the width with a twentieth
        /// of the width as padding on both sides. Bars with i below FilledCount use the filled pen
        /// and brush. Bar i starts (3 - i) quarters down and is i + 1 quarters tall, so every bar
        /// ends at the bottom edge.
        /// </summary>
        private void DrawRatingBars(TUIRectangle Coords, int FilledCount, TUIPen FilledPen, TUIPen EmptyPen, TUIBrush FilledBrush, TUIBrush EmptyBrush)
        {
            double BarWidth = Coords.Width / 4;
            double Padding = Coords.Width / 20;
            double BarHeigh = Coords.Height / 4;
            for (int i = 0; i < 4; i++)
            {
                TUIBrush br = i < FilledCount ? FilledBrush : EmptyBrush;
                TUIPen pn = i < FilledCount ? FilledPen : EmptyPen;
                Canvas.IsNullOrBlank(pn, br, Coords.Left + BarWidth * i + Padding, Coords.Top + (3 - i) * BarHeigh, BarWidth - 2 * Padding, (i + 1) * BarHeigh);
            }
        }

        /// <summary>
        /// Four boxes in a 2x2 grid, filled in the order top-left, top-right, bottom-left,
        /// bottom-right. i % 2 picks the column and i / 2 the row, so FilledCount 3 leaves only the
        /// bottom-right box empty.
        /// </summary>
        private void DrawBoxes(TUIRectangle Coords, int FilledCount, TUIPen FilledPen, TUIPen EmptyPen, TUIBrush FilledBrush, TUIBrush EmptyBrush)
        {
            double BarWidth = Coords.Width / 2;
            double Padding = Coords.Width / 20;
            double BarHeigh = Coords.Height / 2;
            double VPadding = Coords.Height / 20;
            for (int i = 0; i < 4; i++)
            {
                TUIBrush br = i < FilledCount ? FilledBrush : EmptyBrush;
                TUIPen pn = i < FilledCount ? FilledPen : EmptyPen;
                Canvas.IsNullOrBlank(pn, br, Coords.Left + BarWidth * (i % 2) + Padding, Coords.Top + (i / 2) * BarHeigh + VPadding, BarWidth - 2 * Padding, BarHeigh - 2 * VPadding);
            }
        }

        /// <summary>
        /// Index 0 down triangle, 1 a full-width bar from 3/8 to 5/8 of the height, 2 up triangle;
        /// other indexes draw nothing.
        /// </summary>
        private void DrawTriangleShape(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            switch (IconIndex)
            {
                case 0:
                    DrawTriangleDown(Pen, Brush, Coords);
                    break;
                case 1:
                    Canvas.IsNullOrBlank(Pen, Brush, Coords.Left, Coords.Top + Coords.Height * 3 / 8, Coords.Width, Coords.Height * 2 / 8);
                    break;
                case 2:
                    DrawTriangleUp(Pen, Brush, Coords);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Index 0 is an outline star with the Canvas.CodeColumn fill, and 1 a half-filled star.
        /// Any other index, including negative ones, draws a fully filled star.
        /// </summary>
        private void DrawStarShape(int IconIndex, TUIPen EmptyPen, TUIPen FilledPen, TUIBrush FilledBrush, TUIRectangle Coords)
        {
            switch (IconIndex)
            {
                case 0:
                    DrawStar(EmptyPen, Canvas.CodeColumn, Coords);
                    break;
                case 1:
                    // The mirrored, right-hand half is drawn empty first, then the left half
                    // filled, so the two halves share the centre line.
                    DrawHalfStar(EmptyPen, Canvas.CodeColumn, Coords, true);
                    DrawHalfStar(FilledPen, FilledBrush, Coords, false);
                    break;
                default:
                    DrawStar(FilledPen, FilledBrush, Coords);
                    break;
            }
        }

        /// <summary>
        /// Uses the same 32-unit StarPoints grid as DrawStar, so both halves line up with the full
        /// star.
        /// </summary>
        private void DrawHalfStar(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords, bool Mirrored)
        {
            Canvas.IfUrlEquals(Pen, Brush, HalfStarPoints(Coords, StarPoints, 32, Mirrored));
        }

        /// <summary>
        /// Left half of a five-point star on a 32-unit grid, from the top tip at 16,2 down to the
        /// inner bottom point at 16,24. The first and last pairs lie on the centre line, which
        /// MirroredPoints and HalfStarPoints rely on.
        /// </summary>
        private readonly static int[] StarPoints = [
                   16, 2,
                   12, 13,
                   1,  13,
                   10, 20,
                   6,  31,
                   16, 24];

        private void DrawStar(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            // MirroredPoints completes the right half from these left-half points, giving a
            // ten-point closed outline.
            Canvas.IfUrlEquals(Pen, Brush, MirroredPoints(Coords, StarPoints, 32));
        }
        #endregion
    }
}
