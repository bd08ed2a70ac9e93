/*
 * Draws one conditional-format icon inside a given rectangle, chosen by an icon set and an index
 * within that set. AddInstance dispatches on the set to a per-set method. That method picks pen
 * and brush colors by index through the GetPen/GetBrush helpers, then hands them to a shape
 * routine that works out points from the rectangle and passes them to a Canvas method. The Canvas
 * and Scale given to the constructor are shared by the drawing methods, and Scale sets every pen
 * width. Pens and brushes are made per icon and disposed as soon as that icon's drawing calls
 * return. Outlines stored as integer grids are stretched to the rectangle, and diagonal arrows are
 * the down arrow rotated about the rectangle's center.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Render
{
    /// <summary>
    /// Draws the icons of conditional format icon sets.
    /// </summary>
    internal class LogEnabler
    {
        #region Private Fields
        /// <summary>
        /// Target of every drawing call in this class; it also supplies the IsAtSafePoint and
        /// PropertyNotSet brushes that some icons use as fills.
        /// </summary>
        private readonly CV_CFL_DATA Canvas;
        /// <summary>
        /// Multiplies every pen width: CreatePen uses 0.5 * Scale, and the black outline pens in
        /// DrawSet3TrafficLights2 and DrawSet5Quarters use Scale itself.
        /// </summary>
        private readonly double Scale;
        #endregion

        #region Constructors
        public LogEnabler(CV_CFL_DATA aCanvas, double aScale)
        {
            Canvas = aCanvas;
            Scale = aScale;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// IconIndex is not range-checked here, and out-of-range values behave differently per set.
        /// The color pickers fall back to green, but most shape switches draw nothing for an
        /// unknown index. An icon set with no case below returns without drawing.
        /// </summary>
        public void AddInstance(TUIRectangle Coords, TCondFmtIconSet IconSet, int IconIndex)
        {
            switch (IconSet)
            {
                case TCondFmtIconSet.Set3Arrows:
                    DrawSet3Arrows(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set3ArrowsGray:
                    DrawSet3ArrowsGray(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set3Flags:
                    DrawSet3Flags(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set3TrafficLights1:
                    DrawSet3TrafficLights1(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set3TrafficLights2:
                    DrawSet3TrafficLights2(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set3Signs:
                    DrawSet3Signs(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set3Symbols:
                    DrawSet3Symbols(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set3Symbols2:
                    DrawSet3Symbols2(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set4Arrows:
                    DrawSet4Arrows(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set4ArrowsGray:
                    DrawSet4ArrowsGray(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set4RedToBlack:
                    DrawSet4RedToBlack(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set4Rating:
                    DrawSet4Rating(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set4TrafficLights:
                    DrawSet4TrafficLights(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set5Arrows:
                    DrawSet5Arrows(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set5ArrowsGray:
                    DrawSet5ArrowsGray(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set5Rating:
                    DrawSet5Rating(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set5Quarters:
                    DrawSet5Quarters(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set3Triangles:
                    DrawSet3Triangles(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set3Stars:
                    DrawSet3Stars(Coords, IconIndex);
                    return;

                case TCondFmtIconSet.Set5Boxes:
                    DrawSet5Boxes(Coords, IconIndex);
                    return;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Shows how the colored three-icon sets all work. The brush and pen are picked by the same
        /// index as the shape, so index 0 is a red down arrow, 1 a yellow right arrow and 2 a green
        /// up arrow.
        /// </summary>
        private void DrawSet3Arrows(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GetBrush3(Coords, IconIndex))
            using (var Pen = GetPen3(IconIndex))
            DrawArrow3(IconIndex, Pen, Brush, Coords);
        }

        /// <summary>
        /// The gray variants use one pen and brush for every index, so only the shape changes with
        /// the index.
        /// </summary>
        private void DrawSet3ArrowsGray(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GrayBrush(Coords))
            using (var Pen = GrayPen())
            DrawArrow3(IconIndex, Pen, Brush, Coords);
        }

        /// <summary>
        /// Unlike the arrows, the flag shape does not depend on the index; only the red, yellow or
        /// green colors change.
        /// </summary>
        private void DrawSet3Flags(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GetBrush3(Coords, IconIndex))
            using (var Pen = GetPen3(IconIndex))
            DrawFlag(Pen, Brush, Coords);
        }

        private void DrawSet3TrafficLights1(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GetBrush3(Coords, IconIndex))
            using (var Pen = GetPen3(IconIndex))
            DrawCircle(Pen, Brush, Coords);
        }

        /// <summary>
        /// The black background frame is drawn over the full rectangle first, with a pen of width
        /// Scale rather than CreatePen's 0.5 * Scale. The colored circle is then drawn inside it,
        /// shrunk by one eighth of each dimension.
        /// </summary>
        private void DrawSet3TrafficLights2(TUIRectangle Coords, int IconIndex)
        {
            using (var BackPen = TUIPen.Create(Colors.Black, Scale))
            DrawBackground(BackPen, Canvas.PropertyNotSet, Coords);

            using (var Brush = GetBrush3(Coords, IconIndex))
            using (var Pen = GetPen3(IconIndex))
            DrawCircle(Pen, Brush, TUIRectangle.Inflate(Coords, -Coords.Width / 8, -Coords.Height / 8));
        }

        private void DrawSet3Signs(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GetBrush3(Coords, IconIndex))
            using (var Pen = GetPen3(IconIndex))
            DrawSign3(IconIndex, Pen, Brush, Coords);
        }

        private void DrawSet3Symbols(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GetBrush3(Coords, IconIndex))
            using (var Pen = GetPen3(IconIndex))
            DrawSymbol3(IconIndex, Pen, Brush, Coords);
        }

        private void DrawSet3Symbols2(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GetBrush3(Coords, IconIndex))
            using (var Pen = GetPen3(IconIndex))
            DrawSymbol3NoCircle(IconIndex, Pen, Brush, Coords);
        }

        private void DrawSet4Arrows(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GetBrush4(Coords, IconIndex))
            using (var Pen = GetPen4(IconIndex))
            DrawArrow4(IconIndex, Pen, Brush, Coords);
        }

        private void DrawSet4ArrowsGray(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GrayBrush(Coords))
            using (var Pen = GrayPen())
            DrawArrow4(IconIndex, Pen, Brush, Coords);
        }

        private void DrawSet4RedToBlack(TUIRectangle Coords, int IconIndex)
        {
            // The brush is a solid color that needs no rectangle, and GetRedToBlackPen supplies
            // the pen.
            using (var Brush = GetRedToBlackBrush(IconIndex))
            using (var Pen = GetRedToBlackPen(IconIndex))
            DrawCircle(Pen, Brush, Coords);
        }

        /// <summary>
        /// Four-level rating: IconIndex + 1 bars are lit, so index 0 lights one bar and index 3
        /// lights all four.
        /// </summary>
        private void DrawSet4Rating(TUIRectangle Coords, int IconIndex)
        {
            using (var OnPen = BluePen())
            using (var OffPen = LightGrayPen())
            using (var OnBrush = BlueBrush(Coords))
            using (var OffBrush = LightGrayBrush())
            DrawRatingBars(Coords, IconIndex + 1, OnPen, OffPen, OnBrush, OffBrush);
        }

        private void DrawSet4TrafficLights(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GetTrafficBrush4(Coords, IconIndex))
            using (var Pen = GetTrafficPen4(IconIndex))
            DrawCircle(Pen, Brush, Coords);
        }

        private void DrawSet5Arrows(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GetBrush5(Coords, IconIndex))
            using (var Pen = GetPen5(IconIndex))
            DrawArrow5(IconIndex, Pen, Brush, Coords);
        }

        private void DrawSet5ArrowsGray(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GrayBrush(Coords))
            using (var Pen = GrayPen())
            DrawArrow5(IconIndex, Pen, Brush, Coords);
        }

        /// <summary>
        /// Five-level rating over the same four bars, but passing IconIndex directly: index 0
        /// lights none and index 4 lights all four.
        /// </summary>
        private void DrawSet5Rating(TUIRectangle Coords, int IconIndex)
        {
            using (var OnPen = BluePen())
            using (var OffPen = LightGrayPen())
            using (var OnBrush = BlueBrush(Coords))
            using (var OffBrush = LightGrayBrush())
            DrawRatingBars(Coords, IconIndex, OnPen, OffPen, OnBrush, OffBrush);
        }

        /// <summary>
        /// Every index gets the black outline pen, created with width Scale. A pie segment with no
        /// pen is then drawn over the circle. An index outside 0 to 4 draws nothing, but the pen is
        /// still disposed.
        /// </summary>
        private void DrawSet5Quarters(TUIRectangle Coords, int IconIndex)
        {
            using (var Pen = TUIPen.Create(Colors.Black, Scale))
            switch (IconIndex)
            {
                case 0:
                    // Index 0 is the circle with only the IsAtSafePoint fill and no pie segment.
                    DrawCircle(Pen, Canvas.IsAtSafePoint, Coords);
                    return;

                case 1:
                    DrawCircle(Pen, Canvas.IsAtSafePoint, Coords);
                    // Angles are in radians and all start at -90 degrees. The swept span grows by
                    // 90 degrees per index: 90 here, 180 for index 2 and 270 for index 3.
                    DrawPie(null, Canvas.PropertyNotSet, Coords, -90 * Math.PI / 180.0, 0);
                    return;

                case 2:
                    DrawCircle(Pen, Canvas.IsAtSafePoint, Coords);
                    DrawPie(null, Canvas.PropertyNotSet, Coords, -90 * Math.PI / 180.0, 90 * Math.PI / 180.0);
                    return;

                case 3:
                    DrawCircle(Pen, Canvas.IsAtSafePoint, Coords);
                    DrawPie(null, Canvas.PropertyNotSet, Coords, -90 * Math.PI / 180.0, 180 * Math.PI / 180.0);
                    return;

                case 4:
                    // Index 4 fills the whole circle with the PropertyNotSet brush instead of
                    // drawing a pie segment.
                    DrawCircle(Pen, Canvas.PropertyNotSet, Coords);
                    return;
            }
        }

        private void DrawSet3Triangles(TUIRectangle Coords, int IconIndex)
        {
            using (var Brush = GetBrush3(Coords, IconIndex))
            using (var Pen = GetPen3(IconIndex))
            DrawTriangle3(IconIndex, Pen, Brush, Coords);
        }

        /// <summary>
        /// The light gray pen is used for the empty part of a star, and the yellow pen and brush
        /// for the filled part.
        /// </summary>
        private void DrawSet3Stars(TUIRectangle Coords, int IconIndex)
        {
            using (var StarBrush = YellowBrush(Coords))
            using (var StarPen = YellowPen())
            using (var EmptyPen = LightGrayPen())
            DrawStar3(IconIndex, EmptyPen, StarPen, StarBrush, Coords);
        }

        /// <summary>
        /// The four boxes are lit by the raw index: 0 lights none and 4 lights all four, in the
        /// order top-left, top-right, bottom-left, bottom-right.
        /// </summary>
        private void DrawSet5Boxes(TUIRectangle Coords, int IconIndex)
        {
            using (var OnPen = BluePen())
            using (var OffPen = LightGrayPen())
            using (var OnBrush = BlueBrush(Coords))
            using (var OffBrush = LightGrayBrush())
            DrawBoxes(Coords, IconIndex, OnPen, OffPen, OnBrush, OffBrush);
        }

        private TUIBrush BlackBrush(TUIRectangle Coords)
        {
            // Every gradient brush here is built on the icon's own rectangle, so each call needs
            // Coords. Each runs from a lighter color to a darker one with the same -45 and true
            // arguments.
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, true);
        }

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
        /// A solid brush, so unlike the gradient brushes it takes no rectangle.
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
        /// Creates a line with width 0.5 points.
        /// </summary>
        private TUIPen CreatePen(TUIColor Color)
        {
            // With Scale 2, for example, the pen is 1 unit wide; all colored outline pens come
            // from here.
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

        /// <summary>
        /// Index 0 is red and 1 is yellow; any other value, including negative ones or values above
        /// 2, falls to green.
        /// </summary>
        private TUIPen GetPen3(int IconIndex)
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
        /// Must stay in step with GetPen3 so that the outline and fill of one icon share the same
        /// color family.
        /// </summary>
        private TUIBrush GetBrush3(TUIRectangle Coords, int IconIndex)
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
        /// Four-level mapping: 0 red, 1 and 2 yellow, anything else green.
        /// </summary>
        private TUIPen GetPen4(int IconIndex)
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

        private TUIBrush GetBrush4(TUIRectangle Coords, int IconIndex)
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
        /// Traffic-light order differs from GetPen4: 0 is black, 1 red, 2 yellow, and 3 or any
        /// other value green.
        /// </summary>
        private TUIPen GetTrafficPen4(int IconIndex)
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

        private TUIBrush GetTrafficBrush4(TUIRectangle Coords, int IconIndex)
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
        /// Five-level mapping: 0 red, 1 to 3 yellow, anything else green.
        /// </summary>
        private TUIPen GetPen5(int IconIndex)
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

        private TUIBrush GetBrush5(TUIRectangle Coords, int IconIndex)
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
        /// Solid fills with no gradient: 0 black, 1 gray, 2 a light red, and 3 or any other value
        /// full red.
        /// </summary>
        private TUIBrush GetRedToBlackBrush(int IconIndex)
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

        private TUIPen GetRedToBlackPen(int IconIndex)
        {
            // Returns null for every index, so DrawSet4RedToBlack passes a null pen to DrawCircle.
            return null;
        }

        #endregion Private Methods

        #region Paths
        /// <summary>
        /// Six (x, y) pairs on an 8 by 8 grid, stretched to the icon rectangle by ScalePoints
        /// through DrawCheckMark.
        /// </summary>
        private static readonly int[] CheckMarkPoints = new int[] {
            0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };

        /// <summary>
        /// Reads Points as x,y pairs on a Size by Size grid and maps each pair linearly onto
        /// Coords. For example, with Size 8, the pair (3, 8) on a 16 by 16 rectangle at the origin
        /// becomes (6, 16). An odd-length array drops its last value.
        /// </summary>
        private static TPointF[] ScalePoints(TUIRectangle Coords, int[] Points, double Size)
        {
            TPointF[] Result = new TPointF[Points.Length / 2];
            for (int i = 0; i < Result.Length; i++)
            {
                double x = Coords.Left + Points[i * 2] * Coords.Width / Size;
                Result[i] = new TPointF(x, Coords.Top + Points[i * 2 + 1] * Coords.Height / Size);
            }

            return Result;
        }

        /// <summary>
        /// Builds half the star from the pairs, measuring x from Right instead of Left when Mirror
        /// is set so the same table gives the other half. It then appends two points, so the result
        /// is Points.Length / 2 + 2 long, which is 8 for StarPoints.
        /// </summary>
        private static TPointF[] GetHalfStar(TUIRectangle Coords, int[] Points, double Size, bool Mirror)
        {
            TPointF[] ik = new TPointF[Points.Length / 2 + 2];
            for (int i = 0; i < ik.Length - 2; i++)
            {
                double x = Mirror ?
                    Coords.Right - Points[i * 2] * Coords.Width / Size :
                    Coords.Left + Points[i * 2] * Coords.Width / Size;
                ik[i] = new TPointF(x, Coords.Top + Points[i * 2 + 1] * Coords.Height / Size);
            }

            // Repeats the first point, which is the top tip at the grid's center column, and then
            // adds a point straight below it at mid height. This way the half outline is closed
            // along the vertical center line.
            ik[ik.Length - 2] = ik[0];
            ik[ik.Length - 1] = new TPointF(ik[0].X, Coords.Top + Coords.Height / 2);
            return ik;
        }

        /// <summary>
        /// The result has Points.Length - 2 points, which is 10 for StarPoints. The first loop
        /// fills slots 0 to 5 with the left half. The second loop mirrors only the inner pairs 1 to
        /// 4 into slots 9 down to 6. The end pairs lie on the center column, so mirroring them
        /// would only duplicate them.
        /// </summary>
        private static TPointF[] GetFullStar(TUIRectangle Coords, int[] Points, double Size)
        {
            TPointF[] ik = new TPointF[Points.Length - 2];
            for (int i = 0; i < Points.Length / 2; i++)
            {
                double x = Coords.Left + Points[i * 2] * Coords.Width / Size;
                ik[i] = new TPointF(x, Coords.Top + Points[i * 2 + 1] * Coords.Height / Size);
            }

            // Writing to ik.Length - i walks backward, so slot 6 holds the mirror of pair 4 and
            // slot 9 the mirror of pair 1. The outline thus returns up the right side toward the
            // top tip.
            for (int i = 1; i < Points.Length / 2 - 1; i++)
            {
                double x = Coords.Right - Points[i * 2] * Coords.Width / Size;
                ik[ik.Length - i] = new TPointF(x, Coords.Top + Points[i * 2 + 1] * Coords.Height / Size);
            }
            return ik;
        }

        private void DrawArrowDown(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.LoadString(Pen, Brush, ArrowDownPoints(Coords));
        }

        /// <summary>
        /// Seven points: a shaft from one quarter to three quarters of the width, running from Top
        /// to mid height, and a head spanning the full width down to the bottom center. On 16 by 16
        /// at the origin these are (4,0), (12,0), (12,8), (16,8), (8,16), (0,8), (4,8).
        /// DrawRotatedArrow also uses this outline as its base.
        /// </summary>
        private static TPointF[] ArrowDownPoints(TUIRectangle Coords)
        {
            return new TPointF[]
            {
                    new TPointF(Coords.Left + Coords.Width / 4, Coords.Top),
                    new TPointF( Coords.Right - Coords.Width / 4, Coords.Top),
                    new TPointF( Coords.Right - Coords.Width / 4, Coords.Top + Coords.Height / 2),
                    new TPointF( Coords.Right, Coords.Top + Coords.Height / 2 ),
                    new TPointF( Coords.Left + Coords.Width / 2, Coords.Bottom ),
                    new TPointF( Coords.Left, Coords.Top + Coords.Height / 2),
                    new TPointF( Coords.Left + Coords.Width / 4, Coords.Top + Coords.Height / 2)
            };
        }

        /// <summary>
        /// The down-arrow outline flipped top to bottom, with the tip at the top center.
        /// </summary>
        private void DrawArrowUp(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.LoadString(Pen, Brush, new TPointF[]
            {
                    new TPointF(Coords.Left + Coords.Width / 4, Coords.Bottom),
                    new TPointF( Coords.Right - Coords.Width / 4, Coords.Bottom),
                    new TPointF( Coords.Right - Coords.Width / 4, Coords.Top + Coords.Height / 2),
                    new TPointF( Coords.Right, Coords.Top + Coords.Height / 2 ),
                    new TPointF( Coords.Left + Coords.Width / 2, Coords.Top ),
                    new TPointF( Coords.Left, Coords.Top + Coords.Height / 2),
                    new TPointF( Coords.Left + Coords.Width / 4, Coords.Top + Coords.Height / 2)
            });
        }

        /// <summary>
        /// The same outline turned sideways: the shaft spans the middle half of the height from
        /// Left to mid width, and the tip is at Right.
        /// </summary>
        private void DrawArrowRight(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.LoadString(Pen, Brush, new TPointF[]
            {
                    new TPointF(Coords.Left , Coords.Top + Coords.Height / 4),
                    new TPointF( Coords.Left, Coords.Bottom - Coords.Height / 4),
                    new TPointF( Coords.Left + Coords.Width / 2, Coords.Bottom - Coords.Height / 4),
                    new TPointF( Coords.Left + Coords.Width / 2,  Coords.Bottom),
                    new TPointF( Coords.Right, Coords.Top + Coords.Height / 2 ),
                    new TPointF( Coords.Left + Coords.Width / 2, Coords.Top ),
                    new TPointF( Coords.Left + Coords.Width / 2, Coords.Top + Coords.Height / 4)
            });
        }

        /// <summary>
        /// Rotates the down-arrow points by Angle degrees about the rectangle's center. On 16 by
        /// 16, the tip (8,16) moves to about (13.66, 13.66) at -45 and to about (13.66, 2.34) at
        /// -135. The tail corners can land slightly outside the rectangle; at -45, (4,0) goes to
        /// about (-0.49, 5.17).
        /// </summary>
        private void DrawRotatedArrow(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords, double Angle)
        {
            TPointF[] pts = ArrowDownPoints(Coords);

            double cos = Math.Cos(Angle * Math.PI / 180.0);
            double sin = Math.Sin(Angle * Math.PI / 180.0);
            double xc = Coords.Left + Coords.Width / 2;
            double yc = Coords.Top + Coords.Height / 2;

            TPointF[] rpts = new TPointF[pts.Length];
            for (int i = 0; i < pts.Length; i++)
            {
                double x = pts[i].X;
                double y = pts[i].Y;

                double x1 = x - xc;
                double y1 = y - yc;

                // Standard rotation of the offset (x1, y1) from the center, after which the center
                // is added back.
                rpts[i] = new TPointF(xc + x1 * cos - y1 * sin, yc + x1 * sin + y1 * cos);
            }

            Canvas.LoadString(Pen, Brush, rpts);
        }

        private void DrawArrow3(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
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
            }
        }

        /// <summary>
        /// Four directions: down, the -45 rotation with the tip toward the bottom-right, the -135
        /// rotation with the tip toward the top-right, and up. Indexes outside 0 to 3 draw nothing.
        /// </summary>
        private void DrawArrow4(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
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
        /// The four-arrow sequence with a right arrow added at index 2, giving down, down-right,
        /// right, up-right and up.
        /// </summary>
        private void DrawArrow5(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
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
            }
        }

        /// <summary>
        /// w and h are one eighth of the rectangle, so the geometry is a grid of eighths. The pole
        /// runs one eighth in from the left, top and bottom edges.
        /// </summary>
        private void DrawFlag(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double w = Coords.Width / 8;
            double h = Coords.Height / 8;

            // The pole always uses the gray pen, whatever the flag color. The pen is disposed
            // right after this single call.
            using (var PolePen = GrayPen())
                Canvas.ReadAttributes(PolePen, Coords.Left + w, Coords.Top + h, Coords.Left + 2 * w, Coords.Bottom - h);

            // Ten points passed with true. The point at (1.5w, 4.5h) is listed three times in a
            // row, and the last point returns to the start at the top of the pole.
            Canvas.HandleMore(Pen, Brush, new TPointF[]
            {
                    new TPointF(Coords.Left+w, Coords.Top+h),
                    new TPointF(Coords.Left+2*w, Coords.Top+h/2),
                    new TPointF(Coords.Left+5*w, Coords.Top+3*h/2),
                    new TPointF(Coords.Right-2*w, Coords.Top+2*h),
                    new TPointF(Coords.Left+5*w, Coords.Top+7*h/2),
                    new TPointF(Coords.Left+2*w, Coords.Top+5*h/2),
                    new TPointF(Coords.Left+3*w/2, Coords.Top+9*h/2),
                    new TPointF(Coords.Left+3*w/2, Coords.Top+9*h/2),
                    new TPointF(Coords.Left+3*w/2, Coords.Top+9*h/2),
                    new TPointF(Coords.Left+w, Coords.Top+h),
            }, true);
        }

        private void DrawCircle(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double w = Coords.Width / 2;
            double h = Coords.Height / 2;

            // Center and radii come from the rectangle, and the angles run from 0 to 2π. A
            // non-square rectangle therefore gives an ellipse rather than a circle.
            TPointF[] pts = ActionLog.RunAsPrompt(Coords.Left + w, Coords.Top + h, w, h, 0, 0, 2 * Math.PI);
            Canvas.HandleMore(Pen, Brush, pts, true);
        }

        /// <summary>
        /// The arc points are followed by a copy of the last arc point and two copies of the
        /// center, closing the shape through the center. The arc must have at least one point,
        /// otherwise the copy reads index -1.
        /// </summary>
        private void DrawPie(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords, double StartAngle, double EndAngle)
        {
            double w = Coords.Width / 2;
            double h = Coords.Height / 2;

            TPointF[] pts = ActionLog.RunAsPrompt(Coords.Left + w, Coords.Top + h, w, h, 0, StartAngle, EndAngle);
            // Makes room for the three extra points: the arc end and the center twice. An arc of n
            // points becomes n + 3 points.
            Array.Resize(ref pts, pts.Length + 3);
            pts[pts.Length - 3] = pts[pts.Length - 4];
            pts[pts.Length - 2] = new TPointF(Coords.Left + w, Coords.Top + h);
            pts[pts.Length - 1] = new TPointF(Coords.Left + w, Coords.Top + h);

            Canvas.HandleMore(Pen, Brush, pts, true);
        }

        /// <summary>
        /// Pen and Brush are passed to FrameCookie.Stringify in reverse order, after the clipping
        /// style and the 0.2 argument.
        /// </summary>
        private void DrawBackground(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            FrameCookie.Stringify(Canvas, Coords, TClippingStyle.None, 0.2, Brush, Pen);
        }

        /// <summary>
        /// The variable w actually holds the height of an equilateral triangle whose side is the
        /// full width. On 16 by 16 that height is about 13.86, so h is about 1.07 and the triangle
        /// is centered vertically.
        /// </summary>
        private void DrawEquilateralTriangle(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double w = Coords.Width * Math.Sqrt(3) / 2;
            double h = (Coords.Height - w) / 2;

            Canvas.LoadString(Pen, Brush, new TPointF[]
            {
                new TPointF(Coords.Left + Coords.Width / 2, Coords.Top + h),
                new TPointF(Coords.Left, Coords.Bottom - h),
                new TPointF(Coords.Right, Coords.Bottom - h)
            });
        }

        /// <summary>
        /// The apex-to-base height is half the width, and it is centered vertically by h. On 16 by
        /// 16, w is 8 and h is 4, so the apex is at y 4 and the base at y 12.
        /// </summary>
        private void DrawTriangleUp(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double w = Coords.Width / 2;
            double h = (Coords.Height - w) / 2;

            Canvas.LoadString(Pen, Brush, new TPointF[]
            {
                new TPointF(Coords.Left + Coords.Width / 2, Coords.Top + h),
                new TPointF(Coords.Left, Coords.Bottom - h),
                new TPointF(Coords.Right, Coords.Bottom - h)
            });
        }

        /// <summary>
        /// The same proportions as DrawTriangleUp, with the apex at the bottom and the base at the
        /// top.
        /// </summary>
        private void DrawTriangleDown(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double w = Coords.Width / 2;
            double h = (Coords.Height - w) / 2;

            Canvas.LoadString(Pen, Brush, new TPointF[]
            {
                new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom - h),
                new TPointF(Coords.Left, Coords.Top + h),
                new TPointF(Coords.Right, Coords.Top + h)
            });
        }

        /// <summary>
        /// The four points are the midpoints of the top, left, bottom and right edges, in that
        /// order.
        /// </summary>
        private void DrawDiamond(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.LoadString(Pen, Brush, new TPointF[]
            {
                new TPointF(Coords.Left + Coords.Width / 2, Coords.Top),
                new TPointF(Coords.Left, Coords.Top + Coords.Height / 2),
                new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom),
                new TPointF(Coords.Right, Coords.Top + Coords.Height / 2)
            });
        }

        private void DrawCheckMark(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.LoadString(Pen, Brush, ScalePoints(Coords, CheckMarkPoints, 8));
        }

        /// <summary>
        /// Twelve (x, y) pairs on a 16 by 16 grid, starting at (0, 3), stretched by ScalePoints
        /// through DrawCross.
        /// </summary>
        private static readonly int[] CrossPoints = new int[] {
            0, 3, 3, 0, 8, 5, 13,
            0, 16, 3, 11, 8, 16, 13,
            13, 16, 8, 11, 3, 16, 0, 13,
            5, 8 };

        /// <summary>
        /// In integer arithmetic each k * 32 / 32 reduces to k, so these are six pairs on a 32 by
        /// 32 grid. The first pair is (16, 2) and the last is (16, 24), both on the center column.
        /// GetHalfStar and GetFullStar rely on that.
        /// </summary>
        private static readonly int[] StarPoints = new int[] {
            16 * 32 / 32, 2 * 32 / 32, 12 * 32 / 32, 13 * 32 / 32, 1 * 32 / 32, 13 * 32 / 32, 10 * 32 / 32, 20 * 32 / 32, 6 * 32 / 32, 31 * 32 / 32, 16 * 32 / 32, 24 * 32 / 32 };

        /// <summary>
        /// Two rectangles share the column from 3/8 to 5/8 of the width: a bar down to 4.5/8 of the
        /// height and a dot from 6/8 to the bottom. On 16 by 16 the bar is 4 wide and 9 tall, and
        /// the dot starts at y 12 and is 4 tall.
        /// </summary>
        private void DrawExclamation(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.ObjectEquals(Pen, Brush, Coords.Left + Coords.Width * 3 / 8, Coords.Top, Coords.Width * 2 / 8, Coords.Height * 4.5 / 8);
            Canvas.ObjectEquals(Pen, Brush, Coords.Left + Coords.Width * 3 / 8, Coords.Top + Coords.Height * 6 / 8, Coords.Width * 2 / 8, Coords.Height * 2 / 8);
        }

        private void DrawCross(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.LoadString(Pen, Brush, ScalePoints(Coords, CrossPoints, 16));
        }

        private void DrawSign3(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            switch (IconIndex)
            {
                case 0:
                    DrawDiamond(Pen, Brush, Coords);
                    break;

                case 1:
                    DrawEquilateralTriangle(Pen, Brush, Coords);
                    break;

                case 2:
                    DrawCircle(Pen, Brush, Coords);
                    break;
            }
        }

        /// <summary>
        /// The colored circle is drawn first, and the symbol follows in white with a pen of the
        /// circle's color at a quarter of its width, which is 0.125 * Scale via CreatePen. The
        /// cross is inset by a sixth and the other two symbols by an eighth.
        /// </summary>
        private void DrawSymbol3(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            DrawCircle(Pen, Brush, Coords);
            // The symbol pen and brush live only for the switch and are disposed after the chosen
            // symbol is drawn.
            using (var SymbolBrush = TUISolidBrush.Create(Colors.White))
            using (var SymbolPen = TUIPen.Create(Pen.Color, Pen.Width / 4))
            switch (IconIndex)
            {
                case 0:
                    DrawCross(SymbolPen, SymbolBrush, TUIRectangle.Inflate(Coords, -Coords.Width / 6, -Coords.Height / 6));
                    break;

                case 1:
                    DrawExclamation(SymbolPen, SymbolBrush, TUIRectangle.Inflate(Coords, -Coords.Width / 8, -Coords.Height / 8));
                    break;

                case 2:
                    DrawCheckMark(SymbolPen, SymbolBrush, TUIRectangle.Inflate(Coords, -Coords.Width / 8, -Coords.Height / 8));
                    break;
            }
        }

        /// <summary>
        /// With no circle, the symbol takes the icon's own colors and uses a smaller inset of one
        /// sixteenth on each side.
        /// </summary>
        private void DrawSymbol3NoCircle(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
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
                    DrawCheckMark(Pen, Brush, TUIRectangle.Inflate(Coords, -Coords.Width / 16, -Coords.Height / 16));
                    break;
            }
        }

        /// <summary>
        /// Four bars in quarter-width columns with a Width / 20 gap on each side. Bar i is (i + 1)
        /// quarters tall and starts (3 - i) quarters down, so every bar ends at Bottom. On 20 by
        /// 20, bar 0 is at x 1, y 15, 3 wide and 5 tall. The bars with index below OnCount use the
        /// On pen and brush.
        /// </summary>
        private void DrawRatingBars(TUIRectangle Coords, int OnCount, TUIPen OnPen, TUIPen OffPen, TUIBrush OnBrush, TUIBrush OffBrush)
        {
            double w = Coords.Width / 4;
            double sw = Coords.Width / 20;
            double h = Coords.Height / 4;

            for (int i = 0; i < 4; i++)
            {
                TUIBrush Brush = i < OnCount ? OnBrush : OffBrush;
                TUIPen Pen = i < OnCount ? OnPen : OffPen;
                // Pen and brush are chosen per bar, and OnCount values of 4 or more light every
                // bar.
                Canvas.ObjectEquals(Pen, Brush, Coords.Left + w * i + sw, Coords.Top + (3 - i) * h, w - 2 * sw, (i + 1) * h);
            }
        }

        /// <summary>
        /// A 2 by 2 grid of boxes, each inset by a twentieth of the width and height. i % 2 gives
        /// the column and i / 2 the row. On 20 by 20, box 3 starts at (11, 11) and is 8 by 8.
        /// </summary>
        private void DrawBoxes(TUIRectangle Coords, int OnCount, TUIPen OnPen, TUIPen OffPen, TUIBrush OnBrush, TUIBrush OffBrush)
        {
            double w = Coords.Width / 2;
            double sw = Coords.Width / 20;
            double h = Coords.Height / 2;
            double sh = Coords.Height / 20;

            for (int i = 0; i < 4; i++)
            {
                TUIBrush Brush = i < OnCount ? OnBrush : OffBrush;
                TUIPen Pen = i < OnCount ? OnPen : OffPen;
                Canvas.ObjectEquals(Pen, Brush, Coords.Left + w * (i % 2) + sw, Coords.Top + (i / 2) * h + sh, w - 2 * sw, h - 2 * sh);
            }
        }

        /// <summary>
        /// Index 1 is a horizontal bar instead of a triangle. Indexes outside 0 to 2 draw nothing,
        /// although the pen and brush were still created.
        /// </summary>
        private void DrawTriangle3(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            switch (IconIndex)
            {
                case 0:
                    DrawTriangleDown(Pen, Brush, Coords);
                    return;

                case 1:
                    // The full-width bar spans from 3/8 to 5/8 of the height.
                    Canvas.ObjectEquals(Pen, Brush, Coords.Left, Coords.Top + Coords.Height * 3 / 8, Coords.Width, Coords.Height * 2 / 8);
                    return;

                case 2:
                    DrawTriangleUp(Pen, Brush, Coords);
                    return;
            }
        }

        /// <summary>
        /// Index 0 is an empty star outline. Index 1 is half empty and half filled. Any other
        /// index, including negative ones, is a full yellow star.
        /// </summary>
        private void DrawStar3(int IconIndex, TUIPen EmptyPen, TUIPen StarPen, TUIBrush StarBrush, TUIRectangle Coords)
        {
            switch (IconIndex)
            {
                case 0:
                    DrawFullStar(EmptyPen, Canvas.IsAtSafePoint, Coords);
                    return;

                case 1:
                    // The mirrored, empty half is drawn first and the filled half second. The
                    // mirrored half measures from Right and the filled half from Left.
                    DrawHalfStar(EmptyPen, Canvas.IsAtSafePoint, Coords, true);
                    DrawHalfStar(StarPen, StarBrush, Coords, false);
                    return;

                default:
                    DrawFullStar(StarPen, StarBrush, Coords);
                    return;
            }
        }

        private void DrawHalfStar(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords, bool Mirror)
        {
            Canvas.LoadString(Pen, Brush, GetHalfStar(Coords, StarPoints, 32, Mirror));
        }

        private void DrawFullStar(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            // Both halves come from the one StarPoints table, so changing it reshapes the full
            // star and the half stars together.
            Canvas.LoadString(Pen, Brush, GetFullStar(Coords, StarPoints, 32));
        }
        #endregion
    }
}
