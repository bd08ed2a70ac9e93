/*
 * Draws one icon from a conditional-format icon set into a given rectangle, with all output going
 * through the Canvas object passed to the constructor. UpdateTitle picks a per-set routine from
 * the icon set. That routine creates a pen and brush whose colour depends on the icon's index,
 * then calls a shape routine that turns the rectangle into points or sub-rectangles and hands them
 * to Canvas. Pens and brushes live only inside the using blocks of each routine and are disposed
 * once the shape is drawn. Pen widths are derived from ShadeDem, and some fills use the NameTable
 * and PartitionKey brushes exposed by Canvas.
 */
using System;

using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Helper class for drawing the icons of conditional format icon sets.
    /// </summary>
    internal class AXmlObject
    {
        /// <summary>
        /// Receives every drawing call made by this class; its NameTable and PartitionKey members
        /// are also passed wherever a TUIBrush is expected.
        /// </summary>
        private readonly GroupBy Canvas;
        /// <summary>
        /// Base line width: CreatePen makes coloured outlines half this wide, while the black
        /// outline pens in Draw3TrafficLights2 and Draw5Quarters use the full value.
        /// </summary>
        private readonly double ShadeDem;

        public AXmlObject(GroupBy Canvas, double ShadeDem)
        {
            this.Canvas = Canvas;
            this.ShadeDem = ShadeDem;
        }

        /// <summary>
        /// Dispatches on IconSet and passes Index unchanged; an IconSet value not listed in the
        /// switch draws nothing. Within each set, Index 0 selects the red or down-pointing icon and
        /// higher indexes move toward green or up, as the colour and shape tables below show.
        /// </summary>
        public void UpdateTitle(TUIRectangle OwnerBounds, TCondFmtIconSet IconSet, int Index)
        {
            switch (IconSet)
            {
                case TCondFmtIconSet.Set3Arrows:
                    Draw3Arrows(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set3ArrowsGray:
                    Draw3ArrowsGray(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set3Flags:
                    Draw3Flags(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set3TrafficLights1:
                    Draw3TrafficLights1(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set3TrafficLights2:
                    Draw3TrafficLights2(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set3Signs:
                    Draw3Signs(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set3Symbols:
                    Draw3Symbols(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set3Symbols2:
                    Draw3Symbols2(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set4Arrows:
                    Draw4Arrows(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set4ArrowsGray:
                    Draw4ArrowsGray(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set4RedToBlack:
                    Draw4RedToBlack(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set4Rating:
                    Draw4Rating(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set4TrafficLights:
                    Draw4TrafficLights(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set5Arrows:
                    Draw5Arrows(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set5ArrowsGray:
                    Draw5ArrowsGray(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set5Rating:
                    Draw5Rating(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set5Quarters:
                    Draw5Quarters(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set3Triangles:
                    Draw3Triangles(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set3Stars:
                    Draw3Stars(OwnerBounds, Index);
                    break;

                case TCondFmtIconSet.Set5Boxes:
                    Draw5Boxes(OwnerBounds, Index);
                    break;
            }
        }

        private void Draw3Arrows(TUIRectangle Pos, int Index)
        {
            // The brush takes the rectangle because the gradient brushes are built for a specific
            // area; the pen does not. Both are disposed when the block ends, after
            // Draw3ArrowsShape returns.
            using (TUIBrush Brush = TrafficBrush3(Pos, Index))
            using (TUIPen Pen = TrafficPen3(Index))
            {
                Draw3ArrowsShape(Index, Pen, Brush, Pos);
            }
        }

        private void Draw3ArrowsGray(TUIRectangle Pos, int Index)
        {
            // Same arrow shapes as Draw3Arrows, but one gray pen and brush serve every index, so
            // the icons differ only in direction.
            using (TUIBrush Brush = GrayBrush(Pos))
            using (TUIPen Pen = GrayPen())
            {
                Draw3ArrowsShape(Index, Pen, Brush, Pos);
            }
        }

        private void Draw3Flags(TUIRectangle Pos, int Index)
        {
            // Every flag has the same outline; only the traffic-light colours chosen by Index tell
            // them apart.
            using (TUIBrush Brush = TrafficBrush3(Pos, Index))
            using (TUIPen Pen = TrafficPen3(Index))
            {
                DrawFlag(Pen, Brush, Pos);
            }
        }

        private void Draw3TrafficLights1(TUIRectangle Pos, int Index)
        {
            using (TUIBrush Brush = TrafficBrush3(Pos, Index))
            using (TUIPen Pen = TrafficPen3(Index))
            {
                DrawCircle(Pen, Brush, Pos);
            }
        }

        private void Draw3TrafficLights2(TUIRectangle Pos, int Index)
        {
            // The background is drawn first so the circle below paints over it. This black pen
            // uses the full ShadeDem width, twice the width of the pens from CreatePen.
            using (TUIPen BlackPen = TUIPen.Create(Colors.Black, ShadeDem))
            {
                DrawBackground(BlackPen, Canvas.PartitionKey, Pos);
            }

            using (TUIBrush Brush = TrafficBrush3(Pos, Index))
            using (TUIPen Pen = TrafficPen3(Index))
            {
                // The circle rectangle is produced by TUIRectangle.Inflate with minus an eighth of
                // the width and height, so it is smaller than Pos. For a 16x16 Pos the amounts are
                // -2 and -2.
                DrawCircle(Pen, Brush, TUIRectangle.Inflate(Pos, -Pos.Width / 8d, -Pos.Height / 8d));
            }
        }

        private void Draw3Signs(TUIRectangle Pos, int Index)
        {
            using (TUIBrush Brush = TrafficBrush3(Pos, Index))
            using (TUIPen Pen = TrafficPen3(Index))
            {
                Draw3SignsShape(Index, Pen, Brush, Pos);
            }
        }

        private void Draw3Symbols(TUIRectangle Pos, int Index)
        {
            using (TUIBrush Brush = TrafficBrush3(Pos, Index))
            using (TUIPen Pen = TrafficPen3(Index))
            {
                Draw3SymbolsShape(Index, Pen, Brush, Pos);
            }
        }

        private void Draw3Symbols2(TUIRectangle Pos, int Index)
        {
            using (TUIBrush Brush = TrafficBrush3(Pos, Index))
            using (TUIPen Pen = TrafficPen3(Index))
            {
                Draw3Symbols2Shape(Index, Pen, Brush, Pos);
            }
        }

        private void Draw4Arrows(TUIRectangle Pos, int Index)
        {
            using (TUIBrush Brush = ArrowBrush4(Pos, Index))
            using (TUIPen Pen = ArrowPen4(Index))
            {
                Draw4ArrowsShape(Index, Pen, Brush, Pos);
            }
        }

        private void Draw4ArrowsGray(TUIRectangle Pos, int Index)
        {
            using (TUIBrush Brush = GrayBrush(Pos))
            using (TUIPen Pen = GrayPen())
            {
                Draw4ArrowsShape(Index, Pen, Brush, Pos);
            }
        }

        private void Draw4RedToBlack(TUIRectangle Pos, int Index)
        {
            // RedToBlackPen returns null. A using statement accepts a null resource and skips
            // Dispose for it, so the pen block is valid and the circle is drawn with the brush and
            // a null pen.
            using (TUIBrush Brush = RedToBlackBrush(Index))
            using (TUIPen Pen = RedToBlackPen(Index))
            {
                DrawCircle(Pen, Brush, Pos);
            }
        }

        private void Draw4Rating(TUIRectangle Pos, int Index)
        {
            // All four resources are disposed in reverse order when the block ends. The Pos-based
            // blue gradient marks active bars, and the solid light gray marks inactive ones.
            using (TUIPen OnPen = BluePen())
            using (TUIPen OffPen = LightGrayPen())
            using (TUIBrush OnBrush = BlueBrush(Pos))
            using (TUIBrush OffBrush = LightGrayBrush())
            {
                // Index + 1 is the number of active bars, so this four-icon set runs from one
                // active bar at Index 0 to all four at Index 3.
                DrawRatingBars(Pos, Index + 1, OnPen, OffPen, OnBrush, OffBrush);
            }
        }

        private void Draw4TrafficLights(TUIRectangle Pos, int Index)
        {
            using (TUIBrush Brush = TrafficBrush4(Pos, Index))
            using (TUIPen Pen = TrafficPen4(Index))
            {
                DrawCircle(Pen, Brush, Pos);
            }
        }

        private void Draw5Arrows(TUIRectangle Pos, int Index)
        {
            using (TUIBrush Brush = TrafficBrush5(Pos, Index))
            using (TUIPen Pen = TrafficPen5(Index))
            {
                Draw5ArrowsShape(Index, Pen, Brush, Pos);
            }
        }

        private void Draw5ArrowsGray(TUIRectangle Pos, int Index)
        {
            using (TUIBrush Brush = GrayBrush(Pos))
            using (TUIPen Pen = GrayPen())
            {
                Draw5ArrowsShape(Index, Pen, Brush, Pos);
            }
        }

        private void Draw5Rating(TUIRectangle Pos, int Index)
        {
            using (TUIPen OnPen = BluePen())
            using (TUIPen OffPen = LightGrayPen())
            using (TUIBrush OnBrush = BlueBrush(Pos))
            using (TUIBrush OffBrush = LightGrayBrush())
            {
                // Index is passed unchanged, so this five-icon set goes from no active bars at
                // Index 0 to four at Index 4. DrawRatingBars always draws four bars.
                DrawRatingBars(Pos, Index, OnPen, OffPen, OnBrush, OffBrush);
            }
        }

        private void Draw5Quarters(TUIRectangle Pos, int Index)
        {
            using (TUIPen BlackPen = TUIPen.Create(Colors.Black, ShadeDem))
            {
                // Every case draws a full circle with the black pen. Case 0 fills it with
                // Canvas.NameTable and case 4 with Canvas.PartitionKey. Cases 1 to 3 add a
                // PartitionKey pie that starts at -PI/2 with sweeps of 0, PI/2 and PI. Any other
                // index draws nothing.
                switch (Index)
                {
                    case 0:
                        DrawCircle(BlackPen, Canvas.NameTable, Pos);
                        break;

                    case 1:
                        DrawCircle(BlackPen, Canvas.NameTable, Pos);
                        // The pie gets a null pen, so only the brush is applied over the circle
                        // just drawn.
                        DrawPie(null, Canvas.PartitionKey, Pos, -Math.PI / 2, 0d);
                        break;

                    case 2:
                        DrawCircle(BlackPen, Canvas.NameTable, Pos);
                        DrawPie(null, Canvas.PartitionKey, Pos, -Math.PI / 2, Math.PI / 2);
                        break;

                    case 3:
                        DrawCircle(BlackPen, Canvas.NameTable, Pos);
                        DrawPie(null, Canvas.PartitionKey, Pos, -Math.PI / 2, Math.PI);
                        break;

                    case 4:
                        DrawCircle(BlackPen, Canvas.PartitionKey, Pos);
                        break;
                }
            }
        }

        private void Draw3Triangles(TUIRectangle Pos, int Index)
        {
            using (TUIBrush Brush = TrafficBrush3(Pos, Index))
            using (TUIPen Pen = TrafficPen3(Index))
            {
                Draw3TrianglesShape(Index, Pen, Brush, Pos);
            }
        }

        private void Draw3Stars(TUIRectangle Pos, int Index)
        {
            // Three disposable resources are made: yellow fill pen and brush for the filled part,
            // and a light gray pen for the unfilled outline. DrawStar chooses among them by Index.
            using (TUIBrush Brush = YellowBrush(Pos))
            using (TUIPen Pen = YellowPen())
            using (TUIPen OutlinePen = LightGrayPen())
            {
                DrawStar(Index, OutlinePen, Pen, Brush, Pos);
            }
        }

        private void Draw5Boxes(TUIRectangle Pos, int Index)
        {
            using (TUIPen OnPen = BluePen())
            using (TUIPen OffPen = LightGrayPen())
            using (TUIBrush OnBrush = BlueBrush(Pos))
            using (TUIBrush OffBrush = LightGrayBrush())
            {
                // Index is the number of active boxes, so 0 leaves all four boxes inactive and 4
                // makes all four active.
                DrawBoxes(Pos, Index, OnPen, OffPen, OnBrush, OffBrush);
            }
        }

        private TUIBrush BlackBrush(TUIRectangle r)
        {
            // Gradient brushes take the target rectangle and a colour pair with an angle argument
            // of -45; pens use only the darker matching colour, through CreatePen.
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45d, true);
        }

        private TUIPen BlackPen()
        {
            // Black outline at half ShadeDem. This is thinner than the inline black pens, which
            // use the full ShadeDem.
            return CreatePen(TUIColor.FromArgb(0, 0, 0));
        }

        private TUIBrush BlueBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45d, true);
        }

        private TUIPen BluePen()
        {
            return CreatePen(TUIColor.FromArgb(0, 46, 95));
        }

        private TUIPen GrayPen()
        {
            return CreatePen(TUIColor.FromArgb(64, 64, 64));
        }

        private TUIBrush GrayBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45d, true);
        }

        private TUIPen LightGrayPen()
        {
            return CreatePen(TUIColor.FromArgb(162, 162, 162));
        }

        private TUIBrush LightGrayBrush()
        {
            // A solid brush needs no rectangle, so unlike the gradient brushes this one takes no
            // parameter.
            return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
        }

        private TUIPen RedPen()
        {
            return CreatePen(TUIColor.FromArgb(144, 39, 27));
        }

        private TUIPen CreatePen(TUIColor c)
        {
            // Every coloured outline pen goes through this method, so a ShadeDem of 2 gives pens 1
            // unit wide.
            return TUIPen.Create(c, 0.5 * ShadeDem);
        }

        private TUIBrush RedBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45d, true);
        }

        private TUIPen GreenPen()
        {
            return CreatePen(TUIColor.FromArgb(35, 95, 30));
        }

        private TUIBrush GreenBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45d, true);
        }

        private TUIPen YellowPen()
        {
            return CreatePen(TUIColor.FromArgb(200, 175, 80));
        }

        private TUIBrush YellowBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45d, true);
        }

        private TUIPen TrafficPen3(int Index)
        {
            // Index 0 gives red and 1 gives yellow. The default arm catches 2 and any other value,
            // negatives included, and returns green, so this never returns null.
            switch (Index)
            {
                case 0: return RedPen();
                case 1: return YellowPen();
                default: return GreenPen();
            }
        }

        private TUIBrush TrafficBrush3(TUIRectangle r, int Index)
        {
            switch (Index)
            {
                case 0: return RedBrush(r);
                case 1: return YellowBrush(r);
                default: return GreenBrush(r);
            }
        }

        private TUIPen ArrowPen4(int Index)
        {
            // Four-icon arrow colours: the two middle indexes share yellow, so Index 1 and 2
            // differ only by the arrow angle in Draw4ArrowsShape.
            switch (Index)
            {
                case 0: return RedPen();
                case 1:
                case 2:
                    return YellowPen();
                default: return GreenPen();
            }
        }

        private TUIBrush ArrowBrush4(TUIRectangle r, int Index)
        {
            switch (Index)
            {
                case 0: return RedBrush(r);
                case 1:
                case 2:
                    return YellowBrush(r);
                default: return GreenBrush(r);
            }
        }

        private TUIPen TrafficPen4(int Index)
        {
            switch (Index)
            {
                // Unlike the three-icon table, Index 0 is black here and red moves to Index 1.
                // Yellow is at 2 and green at 3 and above.
                case 0: return BlackPen();
                case 1: return RedPen();
                case 2: return YellowPen();
                default: return GreenPen();
            }
        }

        private TUIBrush TrafficBrush4(TUIRectangle r, int Index)
        {
            switch (Index)
            {
                case 0: return BlackBrush(r);
                case 1: return RedBrush(r);
                case 2: return YellowBrush(r);
                default: return GreenBrush(r);
            }
        }

        private TUIPen TrafficPen5(int Index)
        {
            // Five-icon colours: only the two ends differ, red at 0 and green at 4 or above, with
            // the three middle indexes sharing yellow.
            switch (Index)
            {
                case 0: return RedPen();
                case 1:
                case 2:
                case 3:
                    return YellowPen();
                default: return GreenPen();
            }
        }

        private TUIBrush TrafficBrush5(TUIRectangle r, int Index)
        {
            switch (Index)
            {
                case 0: return RedBrush(r);
                case 1:
                case 2:
                case 3:
                    return YellowBrush(r);
                default: return GreenBrush(r);
            }
        }

        private TUIBrush RedToBlackBrush(int Index)
        {
            // Solid fills running black, light gray, pale red and red for indexes 0 to 3. The
            // default arm gives red for 3 and anything above.
            switch (Index)
            {
                case 0: return TUISolidBrush.Create(Colors.Black);
                case 1: return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));
                case 2: return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));
                default: return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
            }
        }

        private TUIPen RedToBlackPen(int Index)
        {
            // The Index parameter is ignored and null is always returned, so icons in this set get
            // a fill and no outline pen.
            return null;
        }

        private static TPointF[] ScalePoints(TUIRectangle r, int[] Coords, double Scale)
        {
            // Coords holds x,y pairs in a grid Scale units wide, mapped onto r. With Scale 8 and a
            // 16-wide r at Left 0, coordinate x = 5 becomes 5 * 16 / 8 = 10. An odd trailing value
            // is dropped by the integer division.
            TPointF[] Result = new TPointF[Coords.Length / 2];
            for (int Counter = 0; Counter < Result.Length; Counter++)
            {
                double x = r.Left + Coords[Counter * 2] * r.Width / Scale;
                Result[Counter] = new TPointF(x, r.Top + Coords[Counter * 2 + 1] * r.Height / Scale);
            }

            return Result;
        }

        private static TPointF[] ScaleHalfPoints(TUIRectangle r, int[] Coords, double Scale, bool Mirrored)
        {
            // Two extra slots follow the mapped pairs. For six pairs the result has eight points.
            TPointF[] Result = new TPointF[Coords.Length / 2 + 2];
            for (int Counter = 0; Counter < Result.Length - 2; Counter++)
            {
                // When Mirrored, x is measured back from r.Right, which reflects the half-shape
                // across the rectangle's vertical centre. With a 32-wide r, Scale 32 and x = 10,
                // the point lands at Right - 10 rather than Left + 10.
                double x = Mirrored
                    ? r.Right - Coords[Counter * 2] * r.Width / Scale
                    : r.Left + Coords[Counter * 2] * r.Width / Scale;
                Result[Counter] = new TPointF(x, r.Top + Coords[Counter * 2 + 1] * r.Height / Scale);
            }

            // Closes the outline by repeating the first point, then drops straight down from it to
            // mid-height, so the half-shape ends on the vertical line through its first point.
            Result[Result.Length - 2] = Result[0];
            Result[Result.Length - 1] = new TPointF(Result[0].X, r.Top + r.Height / 2d);
            return Result;
        }

        private static TPointF[] ScaleSymmetricPoints(TUIRectangle r, int[] Coords, double Scale)
        {
            // Builds a closed outline from half a shape. The first and last pairs are kept once,
            // and the inner pairs are reflected, so the array has Coords.Length - 2 points. Six
            // pairs give 6 + 4 = 10 points.
            TPointF[] Result = new TPointF[Coords.Length - 2];
            for (int Counter = 0; Counter < Coords.Length / 2; Counter++)
            {
                double x = r.Left + Coords[Counter * 2] * r.Width / Scale;
                Result[Counter] = new TPointF(x, r.Top + Coords[Counter * 2 + 1] * r.Height / Scale);
            }

            // Counter 1 to n-2 writes the mirrored copies from the end of the array backward. With
            // six pairs, pair 1 goes to index 9 and pair 4 to index 6, so walking the array traces
            // the original half and then the reflected half in reverse.
            for (int Counter = 1; Counter < Coords.Length / 2 - 1; Counter++)
            {
                double x = r.Right - Coords[Counter * 2] * r.Width / Scale;
                Result[Result.Length - Counter] = new TPointF(x, r.Top + Coords[Counter * 2 + 1] * r.Height / Scale);
            }

            return Result;
        }

        private void DrawDownArrow(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // The down arrow's points are built in DownArrowPoints so DrawRotatedArrow can reuse
            // them as its unrotated base.
            Canvas.GetRecipients(p, b, DownArrowPoints(r));
        }

        private static TPointF[] DownArrowPoints(TUIRectangle r)
        {
            // Seven vertices: a shaft a half-width wide (from a quarter in from each side) running
            // down to mid-height, then a full-width head whose tip sits at the bottom centre.
            return new TPointF[]
            {
                new TPointF(r.Left + r.Width / 4d, r.Top),
                new TPointF(r.Right - r.Width / 4d, r.Top),
                new TPointF(r.Right - r.Width / 4d, r.Top + r.Height / 2d),
                new TPointF(r.Right, r.Top + r.Height / 2d),
                new TPointF(r.Left + r.Width / 2d, r.Bottom),
                new TPointF(r.Left, r.Top + r.Height / 2d),
                new TPointF(r.Left + r.Width / 4d, r.Top + r.Height / 2d)
            };
        }

        private void DrawUpArrow(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // Same outline as the down arrow with top and bottom swapped, so the head's tip is at
            // the top centre.
            Canvas.GetRecipients(p, b, new TPointF[]
            {
                new TPointF(r.Left + r.Width / 4d, r.Bottom),
                new TPointF(r.Right - r.Width / 4d, r.Bottom),
                new TPointF(r.Right - r.Width / 4d, r.Top + r.Height / 2d),
                new TPointF(r.Right, r.Top + r.Height / 2d),
                new TPointF(r.Left + r.Width / 2d, r.Top),
                new TPointF(r.Left, r.Top + r.Height / 2d),
                new TPointF(r.Left + r.Width / 4d, r.Top + r.Height / 2d)
            });
        }

        private void DrawRightArrow(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // The down arrow's layout turned sideways: the shaft spans the middle half of the
            // height and ends at mid-width, and the tip is at the right edge, halfway down.
            Canvas.GetRecipients(p, b, new TPointF[]
            {
                new TPointF(r.Left, r.Top + r.Height / 4d),
                new TPointF(r.Left, r.Bottom - r.Height / 4d),
                new TPointF(r.Left + r.Width / 2d, r.Bottom - r.Height / 4d),
                new TPointF(r.Left + r.Width / 2d, r.Bottom),
                new TPointF(r.Right, r.Top + r.Height / 2d),
                new TPointF(r.Left + r.Width / 2d, r.Top),
                new TPointF(r.Left + r.Width / 2d, r.Top + r.Height / 4d)
            });
        }

        private void DrawRotatedArrow(TUIPen p, TUIBrush b, TUIRectangle r, double Angle)
        {
            // Starts from the down arrow and rotates each vertex around the rectangle centre by
            // Angle degrees, converted to radians for Math.Cos and Math.Sin.
            TPointF[] Pts = DownArrowPoints(r);
            double cos = Math.Cos(Angle * Math.PI / 180d);
            double sin = Math.Sin(Angle * Math.PI / 180d);

            double MidX = r.Left + r.Width / 2d;
            double MidY = r.Top + r.Height / 2d;

            TPointF[] Rotated = new TPointF[Pts.Length];
            for (int Counter = 0; Counter < Pts.Length; Counter++)
            {
                double x = Pts[Counter].X - MidX;
                double y = Pts[Counter].Y - MidY;
                // A standard 2D rotation of the offset from the centre. With Angle -90, cos = 0
                // and sin = -1, so an offset (0, 8) becomes (8, 0).
                Rotated[Counter] = new TPointF(MidX + x * cos - y * sin, MidY + x * sin + y * cos);
            }

            Canvas.GetRecipients(p, b, Rotated);
        }

        private void Draw3ArrowsShape(int Index, TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // Index 0 down, 1 right, 2 up; any other index draws nothing.
            switch (Index)
            {
                case 0: DrawDownArrow(p, b, r); break;
                case 1: DrawRightArrow(p, b, r); break;
                case 2: DrawUpArrow(p, b, r); break;
            }
        }

        private void Draw4ArrowsShape(int Index, TUIPen p, TUIBrush b, TUIRectangle r)
        {
            switch (Index)
            {
                case 0: DrawDownArrow(p, b, r); break;
                // The diagonal arrows come from rotating the down arrow, by -45 for index 1 and
                // -135 for index 2, leaving the shaft pointing between down and up.
                case 1: DrawRotatedArrow(p, b, r, -45d); break;
                case 2: DrawRotatedArrow(p, b, r, -135d); break;
                case 3: DrawUpArrow(p, b, r); break;
            }
        }

        private void Draw5ArrowsShape(int Index, TUIPen p, TUIBrush b, TUIRectangle r)
        {
            switch (Index)
            {
                // Extends the four-arrow sequence with a horizontal right arrow at index 2, so the
                // five arrows step from down to up. Indexes outside 0 to 4 draw nothing.
                case 0: DrawDownArrow(p, b, r); break;
                case 1: DrawRotatedArrow(p, b, r, -45d); break;
                case 2: DrawRightArrow(p, b, r); break;
                case 3: DrawRotatedArrow(p, b, r, -135d); break;
                case 4: DrawUpArrow(p, b, r); break;
            }
        }

        private void DrawFlag(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // Positions are in eighths of the rectangle. For a 16x16 rectangle dx = dy = 2, so the
            // pole runs from (2, 2) to (4, 14) relative to the rectangle's corner.
            double dx = r.Width / 8d;
            double dy = r.Height / 8d;
            // The pole is always drawn with its own gray pen, whatever colour the flag gets, and
            // that pen is disposed before the flag outline is drawn.
            using (TUIPen PolePen = GrayPen())
            {
                Canvas.GetNestedType(PolePen, r.Left + dx, r.Top + dy, r.Left + 2d * dx, r.Bottom - dy);
            }

            // The flag outline goes to Canvas.TestDate with the caller's pen and brush. It ends by
            // returning to the pole-top point it started from.
            Canvas.TestDate(p, b, new TPointF[]
            {
                new TPointF(r.Left + dx, r.Top + dy),
                new TPointF(r.Left + 2d * dx, r.Top + dy / 2d),
                new TPointF(r.Left + 5d * dx, r.Top + 3d * dy / 2d),
                new TPointF(r.Right - 2d * dx, r.Top + 2d * dy),
                new TPointF(r.Left + 5d * dx, r.Top + 7d * dy / 2d),
                new TPointF(r.Left + 2d * dx, r.Top + 5d * dy / 2d),
                new TPointF(r.Left + 3d * dx / 2d, r.Top + 9d * dy / 2d),
                new TPointF(r.Left + 3d * dx / 2d, r.Top + 9d * dy / 2d),
                new TPointF(r.Left + 3d * dx / 2d, r.Top + 9d * dy / 2d),
                new TPointF(r.Left + dx, r.Top + dy)
            }, true);
        }

        private void DrawCircle(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // Passes the centre, the two half-extents as radii and an angle range of 0 to 2*PI to
            // StatController.DeferredQuery. The resulting points go to Canvas.TestDate, so a
            // non-square rectangle gives unequal radii.
            double RadiusX = r.Width / 2d;
            double RadiusY = r.Height / 2d;
            TPointF[] Pts = StatController.DeferredQuery(r.Left + RadiusX, r.Top + RadiusY, RadiusX, RadiusY, 0d, 0d, 2 * Math.PI);
            Canvas.TestDate(p, b, Pts, true);
        }

        private void DrawPie(TUIPen p, TUIBrush b, TUIRectangle r, double StartAng, double SweepAng)
        {
            double RadiusX = r.Width / 2d;
            double RadiusY = r.Height / 2d;
            // Same call as DrawCircle, but with the caller's start angle and sweep in radians in
            // place of the full 0 to 2*PI range.
            TPointF[] Pts = StatController.DeferredQuery(r.Left + RadiusX, r.Top + RadiusY, RadiusX, RadiusY, 0d, StartAng, SweepAng);
            // Three points are appended: a copy of the last arc point, then the centre twice. The
            // outline handed to Canvas.TestDate therefore runs from the arc's end back to the
            // centre.
            Array.Resize<TPointF>(ref Pts, Pts.Length + 3);
            Pts[Pts.Length - 3] = Pts[Pts.Length - 4];
            Pts[Pts.Length - 2] = new TPointF(r.Left + RadiusX, r.Top + RadiusY);
            Pts[Pts.Length - 1] = new TPointF(r.Left + RadiusX, r.Top + RadiusY);
            Canvas.TestDate(p, b, Pts, true);
        }

        private void DrawBackground(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // Passes the canvas, rectangle, TClippingStyle.None, 0.2, brush and pen to
            // CodeMappings.FetchChildren; note the brush comes before the pen in this call.
            CodeMappings.FetchChildren(Canvas, r, TClippingStyle.None, 0.2, b, p);
        }

        private void DrawTriangle(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // Side is the height of an equilateral triangle whose base is the full width, and
            // Space centres it vertically. For a 16x16 rectangle, Side is about 13.86 and Space
            // about 1.07.
            double Side = r.Width * Math.Sqrt(3d) / 2d;
            double Space = (r.Height - Side) / 2d;

            Canvas.GetRecipients(p, b, new TPointF[]
            {
                new TPointF(r.Left + r.Width / 2d, r.Top + Space),
                new TPointF(r.Left, r.Bottom - Space),
                new TPointF(r.Right, r.Bottom - Space)
            });
        }

        private void DrawUpTriangle(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // Here the height is fixed at half the width, so the triangle is flatter than in
            // DrawTriangle. For 16x16, Space = (16 - 8) / 2 = 4, so it spans from Top + 4 to
            // Bottom - 4.
            double Side = r.Width / 2d;
            double Space = (r.Height - Side) / 2d;

            Canvas.GetRecipients(p, b, new TPointF[]
            {
                new TPointF(r.Left + r.Width / 2d, r.Top + Space),
                new TPointF(r.Left, r.Bottom - Space),
                new TPointF(r.Right, r.Bottom - Space)
            });
        }

        private void DrawDownTriangle(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // Mirror image of DrawUpTriangle: same Space, with the apex at the bottom and the base
            // along the top.
            double Side = r.Width / 2d;
            double Space = (r.Height - Side) / 2d;

            Canvas.GetRecipients(p, b, new TPointF[]
            {
                new TPointF(r.Left + r.Width / 2d, r.Bottom - Space),
                new TPointF(r.Left, r.Top + Space),
                new TPointF(r.Right, r.Top + Space)
            });
        }

        private void DrawDiamond(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // Four vertices at the midpoints of the rectangle's edges, in the order top, left,
            // bottom, right.
            Canvas.GetRecipients(p, b, new TPointF[]
            {
                new TPointF(r.Left + r.Width / 2d, r.Top),
                new TPointF(r.Left, r.Top + r.Height / 2d),
                new TPointF(r.Left + r.Width / 2d, r.Bottom),
                new TPointF(r.Right, r.Top + r.Height / 2d)
            });
        }

        private void DrawCheckMark(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // CheckMarkPoints are on an 8-unit grid, matching the Scale of 8 passed here.
            Canvas.GetRecipients(p, b, ScalePoints(r, CheckMarkPoints, 8d));
        }

        private void DrawExclamation(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // Two sub-rectangles, each a quarter of the width wide and starting 3/8 across. The
            // first runs from the top down to 4.5/8 of the height, and the second covers the last
            // quarter, leaving a gap between them.
            Canvas.CheckOut(p, b, r.Left + r.Width * 3d / 8d, r.Top, r.Width * 2d / 8d, r.Height * 4.5 / 8d);
            Canvas.CheckOut(p, b, r.Left + r.Width * 3d / 8d, r.Top + r.Height * 6d / 8d, r.Width * 2d / 8d, r.Height * 2d / 8d);
        }

        private void DrawCross(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // CrossPoints are on a 16-unit grid, so Scale is 16.
            Canvas.GetRecipients(p, b, ScalePoints(r, CrossPoints, 16d));
        }

        private void Draw3SignsShape(int Index, TUIPen p, TUIBrush b, TUIRectangle r)
        {
            switch (Index)
            {
                // Diamond, triangle and circle for indexes 0 to 2; other indexes draw nothing.
                case 0: DrawDiamond(p, b, r); break;
                case 1: DrawTriangle(p, b, r); break;
                case 2: DrawCircle(p, b, r); break;
            }
        }

        private void Draw3SymbolsShape(int Index, TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // The coloured circle is drawn first, so the white symbol drawn after it appears on
            // top.
            DrawCircle(p, b, r);
            using (TUIBrush WhiteBrush = TUISolidBrush.Create(Colors.White))
            using (TUIPen SymbolPen = TUIPen.Create(p.Color, p.Width / 4d))
            {
                switch (Index)
                {
                    case 0:
                        // The cross is inset by a sixth per axis, more than the eighth used for
                        // the other two symbols.
                        DrawCross(SymbolPen, WhiteBrush, TUIRectangle.Inflate(r, -r.Width / 6d, -r.Height / 6d));
                        break;

                    case 1:
                        DrawExclamation(SymbolPen, WhiteBrush, TUIRectangle.Inflate(r, -r.Width / 8d, -r.Height / 8d));
                        break;

                    case 2:
                        DrawCheckMark(SymbolPen, WhiteBrush, TUIRectangle.Inflate(r, -r.Width / 8d, -r.Height / 8d));
                        break;
                }
            }
        }

        private void Draw3Symbols2Shape(int Index, TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // No circle here: the symbol itself carries the traffic colour and is inset by only a
            // sixteenth, so it fills almost the whole rectangle.
            switch (Index)
            {
                case 0:
                    DrawCross(p, b, TUIRectangle.Inflate(r, -r.Width / 16d, -r.Height / 16d));
                    break;

                case 1:
                    DrawExclamation(p, b, TUIRectangle.Inflate(r, -r.Width / 16d, -r.Height / 16d));
                    break;

                case 2:
                    DrawCheckMark(p, b, TUIRectangle.Inflate(r, -r.Width / 16d, -r.Height / 16d));
                    break;
            }
        }

        private void DrawRatingBars(TUIRectangle r, int ActiveCount, TUIPen OnPen, TUIPen OffPen, TUIBrush OnBrush, TUIBrush OffBrush)
        {
            // Four columns, each a quarter of the width, with a twentieth of the width trimmed
            // from each side. Heights climb in quarter steps.
            double BarWidth = r.Width / 4d;
            double Gap = r.Width / 20d;
            double Step = r.Height / 4d;
            for (int Counter = 0; Counter < 4; Counter++)
            {
                TUIBrush Brush = Counter < ActiveCount ? OnBrush : OffBrush;
                TUIPen Pen = Counter < ActiveCount ? OnPen : OffPen;
                // Bar Counter starts (3 - Counter) steps down and is Counter + 1 steps tall, so
                // every bar ends at the bottom edge. On a 16-high rectangle, bar 0 spans 12 to 16
                // and bar 3 spans 0 to 16.
                Canvas.CheckOut(Pen, Brush, r.Left + BarWidth * Counter + Gap, r.Top + (3 - Counter) * Step, BarWidth - 2d * Gap, (Counter + 1) * Step);
            }
        }

        private void DrawBoxes(TUIRectangle r, int ActiveCount, TUIPen OnPen, TUIPen OffPen, TUIBrush OnBrush, TUIBrush OffBrush)
        {
            // A 2x2 grid of half-width, half-height cells, each shrunk by a twentieth of the width
            // and height on every side.
            double BoxWidth = r.Width / 2d;
            double GapX = r.Width / 20d;
            double BoxHeight = r.Height / 2d;
            double GapY = r.Height / 20d;
            for (int Counter = 0; Counter < 4; Counter++)
            {
                TUIBrush Brush = Counter < ActiveCount ? OnBrush : OffBrush;
                TUIPen Pen = Counter < ActiveCount ? OnPen : OffPen;
                // Counter % 2 picks the column and integer Counter / 2 the row, so boxes fill left
                // to right along the top row, then the bottom row. A box is active when its
                // Counter is below ActiveCount.
                Canvas.CheckOut(Pen, Brush, r.Left + BoxWidth * (Counter % 2) + GapX, r.Top + Counter / 2 * BoxHeight + GapY, BoxWidth - 2d * GapX, BoxHeight - 2d * GapY);
            }
        }

        private void Draw3TrianglesShape(int Index, TUIPen p, TUIBrush b, TUIRectangle r)
        {
            switch (Index)
            {
                case 0:
                    DrawDownTriangle(p, b, r);
                    break;

                case 1:
                    // The middle icon is a horizontal bar across the full width, a quarter of the
                    // height tall, placed between 3/8 and 5/8 of the height.
                    Canvas.CheckOut(p, b, r.Left, r.Top + r.Height * 3d / 8d, r.Width, r.Height * 2d / 8d);
                    break;

                case 2:
                    DrawUpTriangle(p, b, r);
                    break;
            }
        }

        private void DrawStar(int Index, TUIPen OutlinePen, TUIPen FillPen, TUIBrush FillBrush, TUIRectangle r)
        {
            // Index 0 is an outline-only star using the light gray pen and Canvas.NameTable, index
            // 1 is half filled, and any other index is a full yellow star.
            switch (Index)
            {
                case 0:
                    DrawFullStar(OutlinePen, Canvas.NameTable, r);
                    break;

                case 1:
                    // The mirrored half is drawn first with the outline pen and NameTable brush.
                    // The unmirrored half is then drawn over it with the yellow pen and brush.
                    DrawHalfStar(OutlinePen, Canvas.NameTable, r, true);
                    DrawHalfStar(FillPen, FillBrush, r, false);
                    break;

                default:
                    DrawFullStar(FillPen, FillBrush, r);
                    break;
            }
        }

        private void DrawHalfStar(TUIPen p, TUIBrush b, TUIRectangle r, bool Mirrored)
        {
            // Uses the same StarPoints table as the full star. Mirrored selects which side of the
            // vertical centre line the half is built on.
            Canvas.GetRecipients(p, b, ScaleHalfPoints(r, StarPoints, 32d, Mirrored));
        }

        private void DrawFullStar(TUIPen p, TUIBrush b, TUIRectangle r)
        {
            // ScaleSymmetricPoints reflects the inner points of the table, so the full star is
            // built from one side's coordinates.
            Canvas.GetRecipients(p, b, ScaleSymmetricPoints(r, StarPoints, 32d));
        }

        /// <summary>
        /// Each table holds x,y pairs in grid units that the callers scale to the target rectangle:
        /// 8 for this table, 16 for CrossPoints and 32 for StarPoints.
        /// </summary>
        private static readonly int[] CheckMarkPoints = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
        private static readonly int[] CrossPoints = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
        /// <summary>
        /// StarPoints is shared by the full and half stars; its first and last pairs are not
        /// mirrored by ScaleSymmetricPoints.
        /// </summary>
        private static readonly int[] StarPoints = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
    }
}
