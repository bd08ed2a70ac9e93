/*
 * Draws the icons of icon-set conditional formats as vector shapes inside a given rectangle on an
 * IFlxGraphics surface. DrawIcon picks a per-set method from the icon set. That method creates the
 * pens and brushes for the icon index and hands them to shape routines, which turn the rectangle
 * into polygons, Bezier paths or rectangles and paint them through G. Pens and brushes made here
 * are disposed by the per-set method that created them, while G.BrushesWhite and G.BrushesBlack
 * belong to G and are never disposed here. Pen widths are scaled by LineWidthMultiplier, which is
 * fixed at construction.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ArrayProvider
    {
        /// <summary>
        /// Surface that receives every draw call and that supplies the shared white and black
        /// brushes.
        /// </summary>
        private readonly IFlxGraphics G;
        /// <summary>
        /// Scales pen widths. Colored pens from GetPen get half of it and the black border pens get
        /// the full value, so with 2.0 colored outlines are 1.0 wide and borders 2.0.
        /// </summary>
        private readonly double LineWidthMultiplier;

        public ArrayProvider(IFlxGraphics g, double lineWidthMultiplier)
        {
            G = g;
            LineWidthMultiplier = lineWidthMultiplier;
        }
        #region Icons
        /// <summary>
        /// iconNumber is the zero-based position inside the set, and the same number chooses both
        /// the shape and the color. An icon set with no case here draws nothing. An index outside a
        /// set's range either falls into a helper's default color or shape or matches no case and
        /// draws nothing, depending on which helpers the set uses.
        /// </summary>
        public void DrawIcon(TUIRectangle r, TCondFmtIconSet iconSet, int iconNumber)
        {
            switch (iconSet)
            {
                case TCondFmtIconSet.Set3Arrows:
                    CondFmtIcons3Arrows(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set3ArrowsGray:
                    CondFmtIcons3ArrowsGray(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set3Flags:
                    CondFmtIcons3Flags(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set3TrafficLights1:
                    CondFmtIcons3TrafficLights1(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set3TrafficLights2:
                    CondFmtIcons3TrafficLights2(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set3Signs:
                    CondFmtIcons3Signs(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set3Symbols:
                    CondFmtIcons3Symbols(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set3Symbols2:
                    CondFmtIcons3Symbols2(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set4Arrows:
                    CondFmtIcons4Arrows(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set4ArrowsGray:
                    CondFmtIcons4ArrowsGray(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set4RedToBlack:
                    CondFmtIcons4RedToBlack(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set4Rating:
                    CondFmtIcons4Rating(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set4TrafficLights:
                    CondFmtIcons4TrafficLights(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set5Arrows:
                    CondFmtIcons5Arrows(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set5ArrowsGray:
                    CondFmtIcons5ArrowsGray(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set5Rating:
                    CondFmtIcons5Rating(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set5Quarters:
                    CondFmtIcons5Quarters(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set3Triangles:
                    CondFmtIcons3Triangles(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set3Stars:
                    CondFmtIcons3Stars(r, iconNumber);
                    break;

                case TCondFmtIconSet.Set5Boxes: 
                    CondFmtIcons5Boxes(r, iconNumber);
                    break;
            }
        }

        /// <summary>
        /// Index 0 is a red down arrow, 1 a yellow right arrow and 2 a green up arrow, because
        /// GetCircleBrush, GetPenColor and Draw3Arrows all switch on the same number.
        /// </summary>
        private void CondFmtIcons3Arrows(TUIRectangle r, int iconNumber)
        {
            using(TUIBrush brush = GetCircleBrush(r, iconNumber))
            using(TUIPen pen = GetPenColor(iconNumber))
            {
                Draw3Arrows(iconNumber, pen, brush, r);
            }
        }

        private void CondFmtIcons3ArrowsGray(TUIRectangle r, int iconNumber)
        {
            // The gray variant uses one gray brush and pen for every index, so only the arrow
            // direction tells the icons apart.
            using (TUIBrush brush = GetCircleBrushGray(r))
            using (TUIPen pen = GetPenGray())
            {
                Draw3Arrows(iconNumber, pen, brush, r);
            }
        }

        private void CondFmtIcons3Flags(TUIRectangle r, int iconNumber)
        {
            using (TUIBrush brush = GetCircleBrush(r, iconNumber))
            using (TUIPen pen = GetPenColor(iconNumber))
            {
                // The flag shape does not depend on the index; only the pen and fill color change
                // with it.
                DrawFlag(pen, brush, r);
            }
        }

        private void CondFmtIcons3TrafficLights1(TUIRectangle r, int iconNumber)
        {
            using (TUIBrush brush = GetCircleBrush(r, iconNumber))
            using (TUIPen pen = GetPenColor(iconNumber))
            {
                // The colored circle fills the whole rectangle, with no housing around it.
                DrawEllipse(pen, brush, r);
            }
        }

        private void CondFmtIcons3TrafficLights2(TUIRectangle r, int iconNumber)
        {
            // The black rounded housing must be painted before the circle, otherwise it would
            // cover it. Its border uses the full LineWidthMultiplier rather than the half width
            // given by GetPen.
            using (TUIPen borderPen = TUIPen.Create(Colors.Black, LineWidthMultiplier))
            {
                DrawRoundedRectangle(borderPen, G.BrushesBlack, r);
            }

            using (TUIBrush brush = GetCircleBrush(r, iconNumber))
            using (TUIPen pen = GetPenColor(iconNumber))
            {
                // Negative inflation shrinks the rectangle by an eighth on each side: for a 16 by
                // 16 cell the circle is 12 by 12, offset 2 from each edge, leaving the black
                // housing visible around it.
                DrawEllipse(pen, brush, TUIRectangle.Inflate(r, -r.Width / 8.0, -r.Height / 8.0));
            }
        }

        private void CondFmtIcons3Signs(TUIRectangle r, int iconNumber)
        {
            using (TUIBrush brush = GetCircleBrush(r, iconNumber))
            using (TUIPen pen = GetPenColor(iconNumber))
            {
                Draw3Signs(iconNumber, pen, brush, r);
            }
        }

        private void CondFmtIcons3Symbols(TUIRectangle r, int iconNumber)
        {
            using (TUIBrush brush = GetCircleBrush(r, iconNumber))
            using (TUIPen pen = GetPenColor(iconNumber))
            {
                Draw3Symbols(iconNumber, pen, brush, r);
            }
        }

        private void CondFmtIcons3Symbols2(TUIRectangle r, int iconNumber)
        {
            using (TUIBrush brush = GetCircleBrush(r, iconNumber))
            using (TUIPen pen = GetPenColor(iconNumber))
            {
                Draw3Symbols2(iconNumber, pen, brush, r);
            }
        }

        private void CondFmtIcons4Arrows(TUIRectangle r, int iconNumber)
        {
            using (TUIBrush brush = GetCircleBrush4(r, iconNumber))
            using (TUIPen pen = GetPenColor4(iconNumber))
            {
                Draw4Arrows(iconNumber, pen, brush, r);
            }
        }

        private void CondFmtIcons4ArrowsGray(TUIRectangle r, int iconNumber)
        {
            using (TUIBrush brush = GetCircleBrushGray(r))
            using (TUIPen pen = GetPenGray())
            {
                Draw4Arrows(iconNumber, pen, brush, r);
            }
        }

        private void CondFmtIcons4RedToBlack(TUIRectangle r, int iconNumber)
        {
            // GetRedToBlackPen returns null for every index; a using statement accepts a null
            // resource and simply skips its disposal.
            using (TUIBrush brush = GetRedToBlackBrush(iconNumber))
            using (TUIPen pen = GetRedToBlackPen(iconNumber))
            {
                DrawEllipse(pen, brush, r);
            }
        }

        private void CondFmtIcons4Rating(TUIRectangle r, int iconNumber)
        {
            using (TUIPen bluePen = GetRatingPen())
            using (TUIPen grayPen = GetLightGrayPen())
            using (TUIBrush blueBrush = GetRatingBrush(r))
            using (TUIBrush grayBrush = GetLightGrayBrush())
            {
                // One is added so that index 0 shows one filled bar and index 3 shows all four.
                // The five-icon rating set passes the index unchanged, so there index 0 shows
                // none.
                DrawRatingBars(r, iconNumber + 1, bluePen, grayPen, blueBrush, grayBrush);
            }
        }

        private void CondFmtIcons4TrafficLights(TUIRectangle r, int iconNumber)
        {
            // Index 0 is black, 1 red, 2 yellow and anything else green, which makes this set one
            // color longer than GetCircleBrush.
            using (TUIBrush brush = GetTrafficLightBrush(r, iconNumber))
            using (TUIPen pen = GetTrafficLightPen(iconNumber))
            {
                DrawEllipse(pen, brush, r);
            }
        }

        private void CondFmtIcons5Arrows(TUIRectangle r, int iconNumber)
        {
            using (TUIBrush brush = GetCircleBrush5(r, iconNumber))
            using (TUIPen pen = GetPenColor5(iconNumber))
            {
                Draw5Arrows(iconNumber, pen, brush, r);
            }
        }

        private void CondFmtIcons5ArrowsGray(TUIRectangle r, int iconNumber)
        {
            using (TUIBrush brush = GetCircleBrushGray(r))
            using (TUIPen pen = GetPenGray())
            {
                Draw5Arrows(iconNumber, pen, brush, r);
            }
        }

        private void CondFmtIcons5Rating(TUIRectangle r, int iconNumber)
        {
            using (TUIPen bluePen = GetRatingPen())
            using (TUIPen grayPen = GetLightGrayPen())
            using (TUIBrush blueBrush = GetRatingBrush(r))
            using (TUIBrush grayBrush = GetLightGrayBrush())
            {
                // The index is the number of filled bars: 0 leaves all four light gray and 4 fills
                // all of them.
                DrawRatingBars(r, iconNumber, bluePen, grayPen, blueBrush, grayBrush);
            }
        }

        private void CondFmtIcons5Quarters(TUIRectangle r, int iconNumber)
        {
            // The using without braces covers the whole switch. Every case first paints a white
            // disk with a black outline, except case 4, which paints a black disk. An index
            // outside 0 to 4 draws nothing, but the pen is still created and disposed.
            using (TUIPen pen = TUIPen.Create(Colors.Black, LineWidthMultiplier))
                switch (iconNumber)
                {
                    case 0:
                        DrawEllipse(pen, G.BrushesWhite, r);
                        break;

                    case 1:
                        DrawEllipse(pen, G.BrushesWhite, r);
                        // The pie has no pen, so only its black fill is added over the outlined
                        // white disk. Its start angle stays at -π/2 while the end angle grows by
                        // π/2 per case, giving a quarter, a half and three quarters of the disk.
                        DrawPie(null, G.BrushesBlack, r, -Math.PI / 2, 0);
                        break;

                    case 2:
                        DrawEllipse(pen, G.BrushesWhite, r);
                        DrawPie(null, G.BrushesBlack, r, -Math.PI / 2, Math.PI / 2);
                        break;

                    case 3:
                        DrawEllipse(pen, G.BrushesWhite, r);
                        DrawPie(null, G.BrushesBlack, r, -Math.PI / 2, Math.PI);
                        break;

                    case 4:
                        DrawEllipse(pen, G.BrushesBlack, r);
                        break;
                }
        }

        private void CondFmtIcons3Triangles(TUIRectangle r, int iconNumber)
        {
            using (TUIBrush brush = GetCircleBrush(r, iconNumber))
            using (TUIPen pen = GetPenColor(iconNumber))
            {
                Draw3Triangles(iconNumber, pen, brush, r);
            }
        }

        private void CondFmtIcons3Stars(TUIRectangle r, int iconNumber)
        {
            // Colored star parts use the yellow gradient and pen, and empty parts get the light
            // gray outline; Draw3Stars decides which parts are which.
            using (TUIBrush starBrush = GetCircleBrushYellow(r))
            using (TUIPen starPen = GetYellowPen())
            using (TUIPen grayPen = GetLightGrayPen())
            {
                Draw3Stars(iconNumber, grayPen, starPen, starBrush, r);
            }
        }

        private void CondFmtIcons5Boxes(TUIRectangle r, int iconNumber)
        {
            using (TUIPen bluePen = GetRatingPen())
            using (TUIPen grayPen = GetLightGrayPen())
            using (TUIBrush blueBrush = GetRatingBrush(r))
            using (TUIBrush grayBrush = GetLightGrayBrush())
            {
                // As with the five-icon rating, the index is the count of filled boxes, from 0 for
                // none to 4 for all.
                DrawBoxes(r, iconNumber, bluePen, grayPen, blueBrush, grayBrush);
            }
        }
        #endregion

        #region Brushes and Pens
        private TUIBrush GetCircleBrushBlack(TUIRectangle r)
        {
            // Gradient brushes are built for the rectangle they fill, so each icon rectangle needs
            // its own instance. Every gradient helper here passes the same -45 and true arguments;
            // only the two colors differ.
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, true);
        }
        /// <summary>
        /// Used only by the four traffic lights set for index 0.
        /// </summary>
        private TUIPen GetBlackPen() { return GetPen(TUIColor.FromArgb(0, 0, 0)); }

        private TUIBrush GetRatingBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, true);
        }
        private TUIPen GetRatingPen() { return GetPen(TUIColor.FromArgb(0, 46, 95)); }

        private TUIPen GetPenGray() { return GetPen(TUIColor.FromArgb(64, 64, 64)); }
        private TUIBrush GetCircleBrushGray(TUIRectangle r) { return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, true); }
        private TUIPen GetLightGrayPen() { return GetPen(TUIColor.FromArgb(162, 162, 162)); }
        /// <summary>
        /// A solid brush needs no rectangle, so unlike the gradient helpers it takes no argument.
        /// </summary>
        private TUIBrush GetLightGrayBrush() { return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213)); }

        private TUIPen GetRedPen() { return GetPen(TUIColor.FromArgb(144, 39, 27)); }
        /// <summary>
        /// All colored outline pens come through here at half the multiplier. The thicker black
        /// borders are created directly with TUIPen.Create.
        /// </summary>
        private TUIPen GetPen(TUIColor c)
        {
            return TUIPen.Create(c, 0.5 * LineWidthMultiplier);
        }

        private TUIBrush GetCircleBrushRed(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, true);
        }
        private TUIPen GetGreenPen() { return GetPen(TUIColor.FromArgb(35, 95, 30)); }
        private TUIBrush GetCircleBrushGreen(TUIRectangle r)
        {
                return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(120,200,140), TUIColor.FromArgb(70,180,100), -45, true);
        }
        private TUIPen GetYellowPen() { return GetPen(TUIColor.FromArgb(200, 175, 80)); }
        private TUIBrush GetCircleBrushYellow(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r,TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, true);
        }
        #endregion

        #region Icon Utilities
        /// <summary>
        /// Index 0 is red, 1 yellow, and every other value, including negatives and values past 2,
        /// is green. GetCircleBrush uses the same mapping so outline and fill always match.
        /// </summary>
        private TUIPen GetPenColor(int n)
        {
            switch (n)
            {
                case 0: return GetRedPen();
                case 1:
                    return GetYellowPen();
                default:
                    return GetGreenPen();

            }
        }

        private TUIBrush GetCircleBrush(TUIRectangle r, int n)
        {
            switch (n)
            {
                case 0: return GetCircleBrushRed(r);
                case 1:
                    return GetCircleBrushYellow(r);
                default:
                    return GetCircleBrushGreen(r);
            }
        }

        /// <summary>
        /// Four icons have two middle positions, so both 1 and 2 are yellow. GetCircleBrush4 keeps
        /// the same split for the fill.
        /// </summary>
        private TUIPen GetPenColor4(int n)
        {
            switch (n)
            {
                case 0:
                    return GetRedPen();
                case 1:
                case 2:
                    return GetYellowPen();
                default:
                    return GetGreenPen();
            }
        }

        private TUIBrush GetCircleBrush4(TUIRectangle r, int n)
        {
            switch (n)
            {
                case 0:
                    return GetCircleBrushRed(r);
                case 1:
                case 2:
                    return GetCircleBrushYellow(r);
                default:
                    return GetCircleBrushGreen(r);
            }
        }

        /// <summary>
        /// Same order as GetTrafficLightBrush: 0 black, 1 red, 2 yellow, any other value green.
        /// </summary>
        private TUIPen GetTrafficLightPen(int n)
        {
            switch (n)
            {
                case 0:
                    return GetBlackPen();
                case 1:
                    return GetRedPen();
                case 2:
                    return GetYellowPen();
                default:
                    return GetGreenPen();
            }
        }

        private TUIBrush GetTrafficLightBrush(TUIRectangle r, int n)
        {
            switch (n)
            {
                case 0:
                    return GetCircleBrushBlack(r);
                case 1:
                    return GetCircleBrushRed(r);
                case 2:
                    return GetCircleBrushYellow(r);
                default:
                    return GetCircleBrushGreen(r);
            }
        }

        /// <summary>
        /// With five icons the three middle positions 1, 2 and 3 share yellow, so only the ends are
        /// red and green.
        /// </summary>
        private TUIPen GetPenColor5(int n)
        {
            switch (n)
            {
                case 0:
                    return GetRedPen();
                case 1:
                case 2:
                case 3:
                    return GetYellowPen();
                default:
                    return GetGreenPen();
            }
        }

        private TUIBrush GetCircleBrush5(TUIRectangle r, int n)
        {
            switch (n)
            {
                case 0:
                    return GetCircleBrushRed(r);
                case 1:
                case 2:
                case 3:
                    return GetCircleBrushYellow(r);
                default:
                    return GetCircleBrushGreen(r);
            }
        }

        /// <summary>
        /// Solid fills with no gradient: 0 black, 1 gray, 2 a light red, and 3 or any other value a
        /// full red.
        /// </summary>
        private TUIBrush GetRedToBlackBrush(int n)
        {
            switch (n)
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
        /// Returns null for every n and does not read n, so these icons are drawn with no pen.
        /// </summary>
        private TUIPen GetRedToBlackPen(int n)
        {
            return null;
        }

        #endregion

        #region Icon Draw Code

        /// <summary>
        /// Maps flat x,y pairs given on a square grid of size total into r. For example, with
        /// CheckPolygon, total 8 and r at 0,0 sized 16 by 16, the pair 5,0 becomes 10,0 and the
        /// pair 3,8 becomes 6,16. A trailing odd value would be ignored because the point count is
        /// Length / 2.
        /// </summary>
        private static TPointF[] PolygonVal(TUIRectangle r, int[] points, double total)
        {
            TPointF[] pt = new TPointF[points.Length / 2];

            for (int i = 0; i < pt.Length; i++)
            {
                double x = r.Left + (points[i * 2] * r.Width) / total;
                pt[i] = new TPointF(x, r.Top + (points[i * 2 + 1] * r.Height) / total);
            }

            return pt;
        }

        /// <summary>
        /// Builds one half of the star from the table's points. When mirrored is true, x is
        /// measured from the right edge instead of the left, which flips the half across the
        /// vertical center line.
        /// </summary>
        private static TPointF[] HalfStarPolygonVal(TUIRectangle r, int[] points, double total, bool mirrored)
        {
            TPointF[] pt = new TPointF[points.Length / 2 + 2];

            for (int i = 0; i < pt.Length - 2; i++)
            {
                double x = mirrored ? r.Right - (points[i * 2] * r.Width) / total :
                                r.Left + (points[i * 2] * r.Width) / total;

                pt[i] = new TPointF(x, r.Top + (points[i * 2 + 1] * r.Height) / total);
            }

            // Two extra points are appended after the table points. The first repeats the first
            // point, and the second lies straight below it at half the rectangle's height, so both
            // appended points stay on the vertical line through the first point.
            pt[pt.Length - 2] = pt[0];
            pt[pt.Length - 1] = new TPointF(pt[0].X, r.Top + r.Height / 2);

            return pt;
        }

        /// <summary>
        /// Builds a full outline from a table that lists one side only. For six pairs the array has
        /// 12 - 2 = 10 points: six from the table, then four mirrored ones. The first and last
        /// pairs are not mirrored, so they should sit on the center line.
        /// </summary>
        private static TPointF[] StarPolygonVal(TUIRectangle r, int[] points, double total)
        {
            TPointF[] pt = new TPointF[points.Length - 2];

            for (int i = 0; i < points.Length / 2; i++)
            {
                double x = r.Left + (points[i * 2] * r.Width) / total;
                pt[i] = new TPointF(x, r.Top + (points[i * 2 + 1] * r.Height) / total);

            }

            // Fills the array from the end backwards. i = 1 writes pt[9] and i = 4 writes pt[6],
            // so the mirrored side runs in reverse order and the outline closes back toward pt[0]
            // without crossing itself.
            for (int i = 1; i < points.Length / 2 - 1; i++)
            {
                double x = r.Right - (points[i * 2] * r.Width) / total;
                pt[pt.Length - i] = new TPointF(x, r.Top + (points[i * 2 + 1] * r.Height) / total);
            }

            return pt;
        }

        private void DrawArrowDown(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            G.DrawAndFillPolygon(pen, brush, ArrowDownPolygon(r));
        }

        /// <summary>
        /// The shaft spans the middle half of the width, from the top to mid-height, and the head
        /// spans the full width from mid-height to a tip at the bottom center. y grows downward
        /// here, which is why the tip is at r.Bottom. The polygon is kept static because
        /// DrawArrowRotated reuses it.
        /// </summary>
        static TPointF[] ArrowDownPolygon(TUIRectangle r)
        {
            return new TPointF[]{
                new TPointF(r.Left + r.Width / 4, r.Top),
                new TPointF(r.Right - r.Width / 4, r.Top),
                new TPointF(r.Right - r.Width / 4, r.Top + r.Height / 2),
                new TPointF(r.Right, r.Top + r.Height / 2),
                new TPointF(r.Left + r.Width / 2   , r.Bottom),
                new TPointF(r.Left,                r.Top + r.Height / 2),
                new TPointF(r.Left + r.Width / 4, r.Top + r.Height / 2)
            };

        }

        /// <summary>
        /// The same seven vertices as ArrowDownPolygon, flipped vertically so the tip sits at
        /// r.Top.
        /// </summary>
        private void DrawArrowUp(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            G.DrawAndFillPolygon(pen, brush, new TPointF[]{
                new TPointF(r.Left + r.Width / 4, r.Bottom),
                new TPointF(r.Right - r.Width / 4, r.Bottom),
                new TPointF(r.Right - r.Width / 4, r.Top + r.Height / 2),
                new TPointF(r.Right, r.Top + r.Height / 2),
                new TPointF(r.Left + r.Width / 2, r.Top   ),
                new TPointF(r.Left,                r.Top + r.Height / 2),
                new TPointF(r.Left + r.Width / 4, r.Top + r.Height / 2)
            });
        }

        /// <summary>
        /// Turns the down arrow's layout sideways: the shaft covers the left half at the middle
        /// half of the height, and the head runs from mid-width to a tip at the right center.
        /// </summary>
        private void DrawArrowRight(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            G.DrawAndFillPolygon(pen, brush, new TPointF[]{
                new TPointF(r.Left, r.Top + r.Height / 4),
                new TPointF(r.Left, r.Bottom - r.Height / 4),
                new TPointF(r.Left + r.Width / 2, r.Bottom - r.Height / 4),
                new TPointF(r.Left + r.Width / 2, r.Bottom),
                new TPointF(r.Right, r.Top + r.Height / 2),
                new TPointF(r.Left + r.Width / 2, r.Top),
                new TPointF(r.Left + r.Width / 2, r.Top + r.Height / 4)
            });
        }

        /// <summary>
        /// Rotates the down arrow about the rectangle's center by an angle in degrees. With y
        /// growing downward, the down direction 0,1 rotated by -45 becomes about 0.71,0.71, which
        /// is down-right, and by -135 becomes about 0.71,-0.71, which is up-right. The rotated
        /// corners can reach a little past r: in a 16 by 16 cell a shaft corner 8.94 from the
        /// center lands 8.49 left of it at -45.
        /// </summary>
        private void DrawArrowRotated(TUIPen pen, TUIBrush brush, TUIRectangle r, double angle)
        {
            TPointF[] points = ArrowDownPolygon(r);
            double cos = Math.Cos(angle * Math.PI / 180.0);
            double sin = Math.Sin(angle * Math.PI / 180.0);
            double centerX = r.Left + r.Width / 2;
            double centerY = r.Top + r.Height / 2;

            TPointF[] rotated = new TPointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                double dx = points[i].X - centerX;
                double dy = points[i].Y - centerY;
                rotated[i] = new TPointF(centerX + dx * cos - dy * sin, centerY + dx * sin + dy * cos);
            }

            G.DrawAndFillPolygon(pen, brush, rotated);
        }

        /// <summary>
        /// Indices outside 0 to 2 match no case and draw nothing, even though the color helpers
        /// still produce a pen and brush.
        /// </summary>
        private void Draw3Arrows(int n, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawArrowDown(pen, brush, r);
                    break;
                case 1:
                    DrawArrowRight(pen, brush, r);
                    break;
                case 2:
                    DrawArrowUp(pen, brush, r);
                    break;
            }
        }

        /// <summary>
        /// The middle icons are the down arrow turned to point down-right (index 1) and up-right
        /// (index 2).
        /// </summary>
        private void Draw4Arrows(int n, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawArrowDown(pen, brush, r);
                    break;
                case 1:
                    DrawArrowRotated(pen, brush, r, -45);
                    break;
                case 2:
                    DrawArrowRotated(pen, brush, r, -135);
                    break;
                case 3:
                    DrawArrowUp(pen, brush, r);
                    break;
            }
        }

        /// <summary>
        /// Index 2 keeps the horizontal arrow, so the rotated arrows sit at 1 and 3 between it and
        /// the vertical ones.
        /// </summary>
        private void Draw5Arrows(int n, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawArrowDown(pen, brush, r);
                    break;
                case 1:
                    DrawArrowRotated(pen, brush, r, -45);
                    break;
                case 2:
                    DrawArrowRight(pen, brush, r);
                    break;
                case 3:
                    DrawArrowRotated(pen, brush, r, -135);
                    break;
                case 4:
                    DrawArrowUp(pen, brush, r);
                    break;
            }
        }

        /// <summary>
        /// Works on an eighth of the width and height as the unit. The pole is drawn first with its
        /// own gray pen, which is disposed before the flag is painted over its top.
        /// </summary>
        private void DrawFlag(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            double dx = r.Width / 8.0;
            double dy = r.Height / 8.0;

            using (TUIPen polePen = GetPenGray())
            {
                G.DrawLine(polePen, r.Left + dx, r.Top + dy, r.Left + 2 * dx, r.Bottom - dy);
            }

            // Ten points form a start point followed by three groups of three. The repeated points
            // at 1.5 by 4.5 units and the final return to the start make the last group end
            // exactly at the pole's top, closing the flag.
            G.DrawAndFillBeziers(pen, brush, new TPointF[]{
                new TPointF(r.Left + dx, r.Top + dy),
                new TPointF(r.Left + 2 * dx, r.Top + dy / 2),
                new TPointF(r.Left + 5 * dx, r.Top + 3 * dy / 2),
                new TPointF(r.Right - 2 * dx, r.Top + 2 * dy),
                new TPointF(r.Left + 5 * dx, r.Top + 7 * dy / 2),
                new TPointF(r.Left + 2 * dx, r.Top + 5 * dy / 2),
                new TPointF(r.Left + 3 * dx / 2, r.Top + 9 * dy / 2),
                new TPointF(r.Left + 3 * dx / 2, r.Top + 9 * dy / 2),
                new TPointF(r.Left + 3 * dx / 2, r.Top + 9 * dy / 2),
                new TPointF(r.Left + dx, r.Top + dy)}, true);
        }

        /// <summary>
        /// Asks RenderStatus.TriggersPaused for the points of an arc from 0 to 2π around the
        /// rectangle's center, with radii of half the width and height, and paints them as a closed
        /// Bezier path.
        /// </summary>
        private void DrawEllipse(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            double rx = r.Width / 2;
            double ry = r.Height / 2;
            TPointF[] points = RenderStatus.TriggersPaused(r.Left + rx, r.Top + ry, rx, ry, 0, 0, 2 * Math.PI);
            G.DrawAndFillBeziers(pen, brush, points, true);
        }

        /// <summary>
        /// Same arc call as DrawEllipse, but only between the two given angles in radians. A null
        /// pen is passed by the quarters set so that only the fill shows.
        /// </summary>
        private void DrawPie(TUIPen pen, TUIBrush brush, TUIRectangle r, double startAngle, double endAngle)
        {
            double rx = r.Width / 2;
            double ry = r.Height / 2;
            TPointF[] points = RenderStatus.TriggersPaused(r.Left + rx, r.Top + ry, rx, ry, 0, startAngle, endAngle);
            // Adds one more group of three points after the arc: a copy of the arc's last point
            // and the center twice. This gives a straight edge from the arc's end into the center,
            // from which the closed path returns to the arc's start. For an arc of 13 points the
            // array becomes 16, and index 12 is the point that gets copied.
            Array.Resize(ref points, points.Length + 3);
            points[points.Length - 3] = points[points.Length - 4];
            points[points.Length - 2] = new TPointF(r.Left + rx, r.Top + ry);
            points[points.Length - 1] = new TPointF(r.Left + rx, r.Top + ry);
            G.DrawAndFillBeziers(pen, brush, points, true);
        }

        private void DrawRoundedRectangle(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            // Brush comes before pen in this call, the reverse of the G draw methods used
            // elsewhere in this class.
            HueFixture.MetaWraps2(G, r, TClippingStyle.None, 0.2, brush, pen);
        }

        /// <summary>
        /// r3 is the height of an equilateral triangle whose side is the full width, and h splits
        /// the leftover height evenly above and below. In a 16 by 16 cell r3 is about 13.86 and h
        /// about 1.07. If r is flatter than r3, h turns negative and the triangle extends past r.
        /// </summary>
        private void DrawEquilateralTriangle(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            double r3 = r.Width * Math.Sqrt(3) / 2;
            double h = (r.Height - r3) / 2;

            G.DrawAndFillPolygon(pen, brush, new TPointF[]{
                new TPointF(r.Left + r.Width / 2, r.Top + h),
                new TPointF(r.Left, r.Bottom -h),
                new TPointF(r.Right, r.Bottom -h)
                });
        }

        /// <summary>
        /// The triangle's height is half the width, centered vertically: in a 16 by 16 cell h is 4,
        /// so the apex is 4 below the top and the base 4 above the bottom.
        /// </summary>
        private void DrawTriangleUp(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            double r3 = r.Width / 2;
            double h = (r.Height - r3) / 2;

            G.DrawAndFillPolygon(pen, brush, new TPointF[]{
                new TPointF(r.Left + r.Width / 2, r.Top + h),
                new TPointF(r.Left, r.Bottom -h),
                new TPointF(r.Right, r.Bottom -h)});
        }

        /// <summary>
        /// Mirror of DrawTriangleUp: the base runs along top + h and the tip points down to bottom
        /// - h.
        /// </summary>
        private void DrawTriangleDown(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            double r3 = r.Width / 2;
            double h = (r.Height - r3) / 2;

            G.DrawAndFillPolygon(pen, brush, new TPointF[]{
                new TPointF(r.Left + r.Width / 2, r.Bottom - h),
                new TPointF(r.Left, r.Top +h),
                new TPointF(r.Right, r.Top +h)});
        }

        /// <summary>
        /// Vertices sit at the midpoints of r's four edges.
        /// </summary>
        private void DrawDiamond(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            G.DrawAndFillPolygon(pen, brush, new TPointF[]{
                new TPointF(r.Left + r.Width / 2, r.Top),
                new TPointF(r.Left, r.Top + r.Height / 2),
                new TPointF(r.Left + r.Width / 2, r.Bottom),
                new TPointF(r.Right, r.Top + r.Height / 2)});
        }

        private void DrawCheck(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            // CheckPolygon's coordinates run from 0 to 8, so 8 is passed as the grid size.
            G.DrawAndFillPolygon(pen, brush, PolygonVal(r, CheckPolygon, 8));
        }

        private void DrawExclamation(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            // The bar is centered horizontally (3/8 to 5/8 of the width) and runs from the top
            // down to 4.5/8 of the height.
            G.DrawAndFillRectangle(pen, brush, r.Left + r.Width * 3 / 8.0, r.Top, r.Width * 2 / 8.0, r.Height * 4.5 / 8.0);
            // The dot occupies the last quarter of the height, leaving a gap of 1.5/8 below the
            // bar.
            G.DrawAndFillRectangle(pen, brush, r.Left + r.Width * 3 / 8.0, r.Top + r.Height * 6 / 8.0, r.Width * 2 / 8.0, r.Height * 2 / 8.0);
        }

        private void DrawCross(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            // CrossPolygon's coordinates run from 0 to 16, so 16 is the grid size.
            G.DrawAndFillPolygon(pen, brush, PolygonVal(r, CrossPolygon, 16));
        }

        /// <summary>
        /// Index 0 is a diamond, 1 a triangle and 2 a circle; any other index draws nothing.
        /// </summary>
        private void Draw3Signs(int n, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawDiamond(pen, brush, r);
                    break;

                case 1:
                    DrawEquilateralTriangle(pen, brush, r);
                    break;

                case 2:
                    DrawEllipse(pen, brush, r);
                    break;
            }
        }

        private void Draw3Symbols(int n, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            // The colored disk is painted first, then a white glyph is drawn over it, outlined in
            // the disk's color at a quarter of its pen width.
            DrawEllipse(pen, brush, r);
            using (TUIBrush whiteBrush = TUISolidBrush.Create(Colors.White))
            using (TUIPen borderPen = TUIPen.Create(pen.Color, pen.Width / 4.0))
            {
                switch (n)
                {
                    case 0:
                        // The cross gets a larger inset of a sixth per side against an eighth for
                        // the other glyphs, which shrinks it further inside the disk.
                        DrawCross(borderPen, whiteBrush, TUIRectangle.Inflate(r, -r.Width / 6.0, -r.Height / 6.0));
                        break;

                    case 1:
                        DrawExclamation(borderPen, whiteBrush, TUIRectangle.Inflate(r, -r.Width / 8.0, -r.Height / 8.0));
                        break;

                    case 2:
                        DrawCheck(borderPen, whiteBrush, TUIRectangle.Inflate(r, -r.Width / 8.0, -r.Height / 8.0));
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike Draw3Symbols there is no disk: the glyph itself takes the color and nearly the
        /// whole cell, with a sixteenth inset per side.
        /// </summary>
        private void Draw3Symbols2(int n, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawCross(pen, brush, TUIRectangle.Inflate(r, -r.Width / 16.0, -r.Height / 16.0));
                    break;

                case 1:
                    DrawExclamation(pen, brush, TUIRectangle.Inflate(r, -r.Width / 16.0, -r.Height / 16.0));
                    break;

                case 2:
                    DrawCheck(pen, brush, TUIRectangle.Inflate(r, -r.Width / 16.0, -r.Height / 16.0));
                    break;
            }
        }

        private void DrawRatingBars(TUIRectangle r, int filledCount, TUIPen filledPen, TUIPen emptyPen, TUIBrush filledBrush, TUIBrush emptyBrush)
        {
            // Four bars, each a quarter of the width with a twentieth of the width as margin on
            // both sides. In a 20 by 20 cell each bar is 3 wide, and bar 0 starts at x = 1.
            double barWidth = r.Width / 4;
            double margin = r.Width / 20;
            double step = r.Height / 4;

            for (int i = 0; i < 4; i++)
            {
                TUIBrush brush = i < filledCount ? filledBrush : emptyBrush;
                TUIPen pen = i < filledCount ? filledPen : emptyPen;
                // Bar i is (i + 1) steps tall and starts (3 - i) steps down, so every bar ends on
                // r's bottom edge. In a 20 by 20 cell bar 0 is 5 high and starts at y = 15, while
                // bar 3 spans the full 20.
                G.DrawAndFillRectangle(pen, brush, r.Left + barWidth * i + margin, r.Top + (3 - i) * step, barWidth - 2 * margin, (i + 1) * step);
            }
        }

        private void DrawBoxes(TUIRectangle r, int filledCount, TUIPen filledPen, TUIPen emptyPen, TUIBrush filledBrush, TUIBrush emptyBrush)
        {
            // A 2 by 2 grid of boxes, each with a margin of a twentieth of the width and height on
            // every side.
            double boxWidth = r.Width / 2;
            double marginX = r.Width / 20;
            double boxHeight = r.Height / 2;
            double marginY = r.Height / 20;

            for (int i = 0; i < 4; i++)
            {
                TUIBrush brush = i < filledCount ? filledBrush : emptyBrush;
                TUIPen pen = i < filledCount ? filledPen : emptyPen;
                // i % 2 picks the column and the integer division i / 2 the row, so boxes fill
                // top-left, top-right, bottom-left, then bottom-right; with filledCount 3 only the
                // bottom-right stays gray.
                G.DrawAndFillRectangle(pen, brush, r.Left + boxWidth * (i % 2) + marginX, r.Top + i / 2 * boxHeight + marginY, boxWidth - 2 * marginX, boxHeight - 2 * marginY);
            }
        }

        private void Draw3Triangles(int n, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawTriangleDown(pen, brush, r);
                    break;

                case 1:
                    // The middle icon is a full-width bar covering 3/8 to 5/8 of the height.
                    G.DrawAndFillRectangle(pen, brush, r.Left, r.Top + r.Height * 3 / 8.0, r.Width, r.Height * 2 / 8.0);
                    break;

                case 2:
                    DrawTriangleUp(pen, brush, r);
                    break;
            }
        }

        /// <summary>
        /// Index 0 is an empty star with a gray outline, and index 2 or any other value (negatives
        /// included) is a full yellow star.
        /// </summary>
        private void Draw3Stars(int n, TUIPen grayPen, TUIPen starPen, TUIBrush starBrush, TUIRectangle r)
        {
            switch (n)
            {
                case 0:
                    DrawStar(grayPen, G.BrushesWhite, r);
                    break;

                case 1:
                    // The white half is the mirrored, right-hand one. The colored left half is
                    // painted second, so its outline along the center line is drawn over the gray
                    // one.
                    DrawHalfStar(grayPen, G.BrushesWhite, r, true);
                    DrawHalfStar(starPen, starBrush, r, false);
                    break;

                default:
                    DrawStar(starPen, starBrush, r);
                    break;
            }
        }

        private void DrawHalfStar(TUIPen pen, TUIBrush brush, TUIRectangle r, bool mirrored)
        {
            G.DrawAndFillPolygon(pen, brush, HalfStarPolygonVal(r, StarPolygon, 32, mirrored));
        }

        private void DrawStar(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            G.DrawAndFillPolygon(pen, brush, StarPolygonVal(r, StarPolygon, 32));
        }

        /// <summary>
        /// Flat x,y pairs read by PolygonVal, HalfStarPolygonVal and StarPolygonVal. Check and
        /// cross are on grids of 8 and 16 and give 6 and 12 vertices. The star table lists one side
        /// only, on a grid of 32, and StarPolygonVal expands its 6 points to 10.
        /// </summary>
        static readonly int[] CheckPolygon = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
        static readonly int[] CrossPolygon = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
        static readonly int[] StarPolygon = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
        #endregion
    }
}
