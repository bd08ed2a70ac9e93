/*
 * Draws the icons of spreadsheet conditional-format icon sets as vector shapes on the
 * EmittedLinkTo canvas held in Canvas. TransformToCss chooses a per-set method by TCondFmtIconSet,
 * and that method uses IconIndex to pick the pen and brush colours. The per-set method then calls
 * shape helpers that turn the cell rectangle Coords into point lists or rectangles and pass them
 * to canvas methods. Pens and brushes are created for each icon inside using blocks, so they are
 * disposed once the shape calls return. The only instance state is the readonly Canvas; the static
 * point tables are shared and scaled to each rectangle.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class HttpRoute
    {
        /// <summary>
        /// Target of every drawing call in this class. It is set once in the constructor and never
        /// reassigned.
        /// </summary>
        private readonly EmittedLinkTo Canvas;

        /// <summary>
        /// Stores the canvas that every later icon is drawn onto. No check is made here, so a null
        /// canvas only fails when the first icon is drawn.
        /// </summary>
        public HttpRoute(EmittedLinkTo aCanvas)
        {
            Canvas = aCanvas;
        }

        /// <summary>
        /// Entry point that draws one icon of IconSet into Coords. IconIndex is the position inside
        /// the set, from 0 up to the set's icon count minus one. An icon set with no case here
        /// falls through the switch and draws nothing. The per-set methods handle out-of-range
        /// indexes differently: some draw nothing and others fall back to their highest icon or
        /// colour.
        /// </summary>
        public void TransformToCss(TUIRectangle Coords, TCondFmtIconSet IconSet, int IconIndex)
        {
            switch (IconSet)
            {
                case TCondFmtIconSet.Set3Arrows:
                    DrawSet3Arrows(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set3ArrowsGray:
                    DrawSet3ArrowsGray(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set3Flags:
                    DrawSet3Flags(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set3TrafficLights1:
                    DrawSet3TrafficLights1(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set3TrafficLights2:
                    DrawSet3TrafficLights2(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set3Signs:
                    DrawSet3Signs(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set3Symbols:
                    DrawSet3Symbols(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set3Symbols2:
                    DrawSet3Symbols2(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set4Arrows:
                    DrawSet4Arrows(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set4ArrowsGray:
                    DrawSet4ArrowsGray(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set4RedToBlack:
                    DrawSet4RedToBlack(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set4Rating:
                    DrawSet4Rating(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set4TrafficLights:
                    DrawSet4TrafficLights(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set5Arrows:
                    DrawSet5Arrows(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set5ArrowsGray:
                    DrawSet5ArrowsGray(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set5Rating:
                    DrawSet5Rating(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set5Quarters:
                    DrawSet5Quarters(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set3Triangles:
                    DrawSet3Triangles(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set3Stars:
                    DrawSet3Stars(Coords, IconIndex);
                    break;

                case TCondFmtIconSet.Set5Boxes:
                    DrawSet5Boxes(Coords, IconIndex);
                    break;
            }
        }



        /// <summary>
        /// Outline of a check mark on an 8-by-8 grid, as x,y pairs. ScalePoints maps it onto the
        /// rectangle, so for example (3,8) becomes (Left + 3W/8, Bottom).
        /// </summary>
        private static readonly int[] CheckMarkPoints = {
                                                    0, 5,
                                                    1, 4,
                                                    3, 5,
                                                    5, 0,
                                                    8, 0,
                                                    3, 8
                                                };

        /// <summary>
        /// Twelve x,y pairs on a 16-by-16 grid forming the outline of an X-shaped cross. Each arm
        /// is cut off by two corner points, such as (0,3) and (3,0), so the arms have width.
        /// </summary>
        private static readonly int[] CrossPoints = {
                                                      0, 3,
                                                      3, 0,
                                                      8, 5,
                                                      13, 0,
                                                      16, 3,
                                                      11, 8,
                                                      16, 13,
                                                      13, 16,
                                                      8, 11,
                                                      3, 16,
                                                      0, 13,
                                                      5, 8
                                                  };

        /// <summary>
        /// Left half of a five-pointed star on a 32-by-32 grid. The first and last pairs lie on x =
        /// 16, the vertical centre line. ScaleMirrored and ScaleHalfStar build the right half by
        /// reflecting the other pairs across that line.
        /// </summary>
        private static readonly int[] StarPoints = {
                                                                  16, 2,
                                                                  12, 13,
                                                                  1, 13,
                                                                  10, 20,
                                                                  6, 31,
                                                                  16, 24
                                                              };

        #region Set3Arrows Icons
        /// <summary>
        /// Colours the arrow by index with the three-step palette: 0 red, 1 yellow, 2 and above
        /// green. Draw3Arrows then picks the shape: down, right or up.
        /// </summary>
        private void DrawSet3Arrows(TUIRectangle Coords, int IconIndex)
        {
            using (var brush = Brush3(Coords, IconIndex))
            using (var pen = Pen3(IconIndex))
            {
                Draw3Arrows(IconIndex, pen, brush, Coords);
            }
        }
        #endregion //Set3Arrows

        #region Set3ArrowsGray
        /// <summary>
        /// Same shapes as Set3Arrows, but every index uses the gray gradient and gray pen, so only
        /// the arrow direction tells the icons apart.
        /// </summary>
        private void DrawSet3ArrowsGray(TUIRectangle Coords, int IconIndex)
        {
            using(var brush = GrayBrush(Coords))
            using(var pen = GrayPen())
            {
                Draw3Arrows(IconIndex, pen, brush, Coords);
            }
        }
        #endregion //Set3ArrowsGray

        #region Set3Flags
        /// <summary>
        /// Only the colour changes with the index; DrawFlag draws the same outline for every index.
        /// </summary>
        private void DrawSet3Flags(TUIRectangle Coords, int IconIndex)
        {
            using(var brush = Brush3(Coords, IconIndex))
            using(var pen = Pen3(IconIndex))
            {
                DrawFlag(pen, brush, Coords);
            }
        }
        #endregion //Set3Flags

        #region Set3TrafficLights1
        /// <summary>
        /// Fills the whole rectangle with a single coloured circle (red, yellow, green).
        /// </summary>
        private void DrawSet3TrafficLights1(TUIRectangle Coords, int IconIndex)
        {
            using (var brush = Brush3(Coords, IconIndex))
            using (var pen = Pen3(IconIndex))
            {
                DrawCircle(pen, brush, Coords);
            }
        }
        #endregion //Set3TrafficLights1

        #region Set3TrafficLights2
        /// <summary>
        /// Draws the frame before the circle so that the circle is painted on top of it.
        /// </summary>
        private void DrawSet3TrafficLights2(TUIRectangle Coords, int IconIndex)
        {
            DrawFrame(Canvas.TokenManager, Canvas.CanInvoke, Coords);

            using (var brush = Brush3(Coords, IconIndex))
            using (var pen = Pen3(IconIndex))
            {
                // Shrinks the rectangle by an eighth of its width and height for the circle. For a
                // 16×16 cell this is 2 units, leaving room for the frame around the light.
                DrawCircle(pen, brush, TUIRectangle.Inflate(Coords, -Coords.Width / 8, -Coords.Height / 8));
            }
        }
        #endregion //Set3TrafficLights2

        #region Set3Signs
        /// <summary>
        /// Index 0 is a diamond, 1 a triangle and 2 a circle. Each is coloured with the three-step
        /// palette.
        /// </summary>
        private void DrawSet3Signs(TUIRectangle Coords, int IconIndex)
        {
            using (var brush = Brush3(Coords, IconIndex))
            using (var pen = Pen3(IconIndex))
            {
                DrawSigns(IconIndex, pen, brush, Coords);
            }
        }
        #endregion //Set3Signs


        #region Set3Symbols
        /// <summary>
        /// Coloured circle with a white symbol drawn over it; DrawSymbols does both steps.
        /// </summary>
        private void DrawSet3Symbols(TUIRectangle Coords, int IconIndex)
        {
            using (var brush = Brush3(Coords, IconIndex))
            using (var pen = Pen3(IconIndex))
            {
                DrawSymbols(IconIndex, pen, brush, Coords);
            }
        }
        #endregion //Set3Symbols

        #region Set3Symbols2
        /// <summary>
        /// Draws the same cross, exclamation mark and check mark as Set3Symbols, but without the
        /// background circle, filled with the colour itself.
        /// </summary>
        private void DrawSet3Symbols2(TUIRectangle Coords, int IconIndex)
        {
            using (var brush = Brush3(Coords, IconIndex))
            using (var pen = Pen3(IconIndex))
            {
                DrawSymbols2(IconIndex, pen, brush, Coords);
            }
        }
        #endregion //Set3Symbols2

        #region Set4Arrows
        /// <summary>
        /// Four-step colouring (red, yellow, yellow, green) combined with the four directions in
        /// Draw4Arrows.
        /// </summary>
        private void DrawSet4Arrows(TUIRectangle Coords, int IconIndex)
        {
            using (var brush = Brush4(Coords, IconIndex))
            using (var pen = Pen4(IconIndex))
            {
                Draw4Arrows(IconIndex, pen, brush, Coords);
            }
        }
        #endregion //Set4Arrows

        #region Set4ArrowsGray
        /// <summary>
        /// Gray version of the four arrows; the shape alone carries the meaning.
        /// </summary>
        private void DrawSet4ArrowsGray(TUIRectangle Coords, int IconIndex)
        {
            using (var brush = GrayBrush(Coords))
            using (var pen = GrayPen())
            {
                Draw4Arrows(IconIndex, pen, brush, Coords);
            }
        }
        #endregion //Set4ArrowsGray

        #region Set4RedToBlack
        /// <summary>
        /// Solid-colour circles chosen by Brush4RedToBlack. The pen comes from Pen4RedToBlack,
        /// which returns null; a using statement accepts a null resource and simply skips disposing
        /// it.
        /// </summary>
        private void DrawSet4RedToBlack(TUIRectangle Coords, int IconIndex)
        {
            using (var brush = Brush4RedToBlack(IconIndex))
            using (var pen = Pen4RedToBlack(IconIndex))
            {
                DrawCircle(pen, brush, Coords);
            }
        }
        #endregion //Set4RedToBlack

        #region Set4Rating
        /// <summary>
        /// All four lit pens and brushes are created up front, because DrawRatingBars picks lit or
        /// unlit per bar.
        /// </summary>
        private void DrawSet4Rating(TUIRectangle Coords, int IconIndex)
        {
            using (var onPen = BluePen())
            using (var offPen = LightGrayPen())
            using (var onBrush = BlueBrush(Coords))
            using (var offBrush = LightGrayBrush())
            {
                // Adds one so that at least one bar is lit: index 0 lights one bar and index 3
                // lights all four.
                DrawRatingBars(Coords, IconIndex + 1, onPen, offPen, onBrush, offBrush);
            }
        }
        #endregion //Set4Rating

        #region Set4TrafficLights
        /// <summary>
        /// Coloured circle per index: 0 black, 1 red, 2 yellow, 3 and above green.
        /// </summary>
        private void DrawSet4TrafficLights(TUIRectangle Coords, int IconIndex)
        {
            using (var brush = Brush4TrafficLights(Coords, IconIndex))
            using (var pen = Pen4TrafficLights(IconIndex))
            {
                DrawCircle(pen, brush, Coords);
            }
        }
        #endregion //Set4TrafficLights

        #region Set5Arrows
        /// <summary>
        /// Five-step colouring: only index 0 is red, indexes 1 to 3 are yellow and 4 is green.
        /// Draw5Arrows supplies the five directions.
        /// </summary>
        private void DrawSet5Arrows(TUIRectangle Coords, int IconIndex)
        {
            using (var brush = Brush5(Coords, IconIndex))
            using (var pen = Pen5(IconIndex))
            {
                Draw5Arrows(IconIndex, pen, brush, Coords);
            }
        }
        #endregion //Set5Arrows

        #region Set5ArrowsGray
        /// <summary>
        /// Gray version of the five arrows; the colour does not vary with the index.
        /// </summary>
        private void DrawSet5ArrowsGray(TUIRectangle Coords, int IconIndex)
        {
            using(var brush = GrayBrush(Coords))
            using(var pen = GrayPen())
            {
                Draw5Arrows(IconIndex, pen, brush, Coords);
            }
        }
        #endregion //Set5ArrowsGray

        #region Set5Rating
        /// <summary>
        /// Passes IconIndex unchanged, so index 0 lights no bar. Index 4 lights all four bars,
        /// because DrawRatingBars only draws bars 0 to 3.
        /// </summary>
        private void DrawSet5Rating(TUIRectangle Coords, int IconIndex)
        {
            using (var onPen = BluePen())
            using (var offPen = LightGrayPen())
            using (var onBrush = BlueBrush(Coords))
            using (var offBrush = LightGrayBrush())
            {
                // Unlike Set4Rating there is no +1 here, which gives five levels (0 to 4 lit bars)
                // from the same four bars.
                DrawRatingBars(Coords, IconIndex, onPen, offPen, onBrush, offBrush);
            }
        }
        #endregion //Set5Rating

        #region Set5Quarters
        /// <summary>
        /// Builds each icon by layering: a base circle is drawn first and a pie sector is drawn
        /// over it. The pen and brush come from canvas members rather than from this class's
        /// helpers, and they are not disposed here.
        /// </summary>
        private void DrawSet5Quarters(TUIRectangle Coords, int IconIndex)
        {
            switch (IconIndex)
            {
                case 0:
                    // Index 0 is only the base circle, drawn with the canvas's ImageId as its
                    // brush, and no sector.
                    DrawCircle(Canvas.TokenManager, Canvas.ImageId, Coords);
                    break;

                case 1:
                    DrawCircle(Canvas.TokenManager, Canvas.ImageId, Coords);
                    // Sector from -π/2 to 0 radians, a quarter turn. Cases 2 and 3 end at π/2 and
                    // π, giving half and three-quarter turns. All start at the same angle, so they
                    // grow from one fixed edge.
                    DrawPie(Canvas.TokenManager, Canvas.CanInvoke, Coords, -Math.PI / 2, 0);
                    break;

                case 2:
                    DrawCircle(Canvas.TokenManager, Canvas.ImageId, Coords);
                    DrawPie(Canvas.TokenManager, Canvas.CanInvoke, Coords, -Math.PI / 2, Math.PI / 2);
                    break;

                case 3:
                    DrawCircle(Canvas.TokenManager, Canvas.ImageId, Coords);
                    DrawPie(Canvas.TokenManager, Canvas.CanInvoke, Coords, -Math.PI / 2, Math.PI);
                    break;

                case 4:
                    // Index 4 draws the whole circle with CanInvoke as its brush, the same brush
                    // the sectors use. The full circle therefore matches a full sector.
                    DrawCircle(Canvas.TokenManager, Canvas.CanInvoke, Coords);
                    break;
            }
        }
        #endregion //Set5Quarters

        #region Set3Triangles
        private void DrawSet3Triangles(TUIRectangle Coords, int IconIndex)
        {
            using (var brush = Brush3(Coords, IconIndex))
            using (var pen = Pen3(IconIndex))
            {
                DrawTriangles(IconIndex, pen, brush, Coords);
            }
        }
        #endregion //Set3Triangles

        #region Set3Stars
        private void DrawSet3Stars(TUIRectangle Coords, int IconIndex)
        {
            using (var brush = YellowBrush(Coords))
            using (var fullPen = YellowPen())
            using (var emptyPen = LightGrayPen())
            {
                DrawStar(IconIndex, emptyPen, fullPen, brush, Coords);
            }
        }
        #endregion  //Set3Stars

        #region Set5Boxes
        private void DrawSet5Boxes(TUIRectangle Coords, int IconIndex)
        {
            using (var onPen = BluePen())
            using (var offPen = LightGrayPen())
            using (var onBrush = BlueBrush(Coords))
            using (var offBrush = LightGrayBrush())
            {
                DrawBoxes(Coords, IconIndex, onPen, offPen, onBrush, offBrush);
            }
        }
        #endregion  //Set5Boxes

        #region Pen and Brush definitions

        /// <summary>
        /// Each gradient brush is built for one rectangle, at -45 degrees and running from the
        /// lighter colour to the darker one. It must be recreated for each cell instead of cached.
        /// </summary>
        private TUIBrush BlackBrush(TUIRectangle Coords)
        {
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, false);
        }

        private TUIPen BlackPen()
        {
            return CreatePen(TUIColor.FromArgb(0, 0, 0));
        }

        private TUIBrush BlueBrush(TUIRectangle Coords)
        {
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, false);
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
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, false);
        }

        private TUIPen LightGrayPen()
        {
            return CreatePen(TUIColor.FromArgb(162, 162, 162));
        }

        /// <summary>
        /// The only solid brush among the helpers; it takes no rectangle because a solid fill does
        /// not depend on position.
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
        /// Every pen made by the colour helpers has a width of 0.5. DrawSymbols relies on this
        /// width when it derives a quarter-width pen from it.
        /// </summary>
        private static TUIPen CreatePen(TUIColor Color)
        {
            return TUIPen.Create(Color, 0.5);
        }

        private TUIBrush RedBrush(TUIRectangle Coords)
        {
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, false);
        }

        private TUIPen GreenPen()
        {
            return CreatePen(TUIColor.FromArgb(35, 95, 30));
        }

        private TUIBrush GreenBrush(TUIRectangle Coords)
        {
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, false);
        }

        private TUIPen YellowPen()
        {
            return CreatePen(TUIColor.FromArgb(200, 175, 80));
        }

        private TUIBrush YellowBrush(TUIRectangle Coords)
        {
            return TUILinearGradientBrush.Create(Coords, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, false);
        }

        /// <summary>
        /// Three-step pen colour. Indexes 0 and 1 map to red and yellow; every other value,
        /// negative ones included, falls to green.
        /// </summary>
        private TUIPen Pen3(int IconIndex)
        {
            switch(IconIndex)
            {
                case 0:
                    return RedPen();

                case 1:
                    return YellowPen();

                default:
                    return GreenPen();
            }
       }
        #endregion //Pen and Brush definitions

        #region Common icons

        /// <summary>
        /// Brush counterpart of Pen3 with the same index mapping, so the outline and fill of an
        /// icon always match.
        /// </summary>
        private TUIBrush Brush3(TUIRectangle Coords, int IconIndex)
        {
            switch(IconIndex)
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
        /// Four-step pen colour: index 0 red, 1 and 2 yellow, any other value green.
        /// </summary>
        private TUIPen Pen4(int IconIndex)
        {
            switch(IconIndex)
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
        /// Brush counterpart of Pen4; the index mapping is identical.
        /// </summary>
        private TUIBrush Brush4(TUIRectangle Coords, int IconIndex)
        {
            switch(IconIndex)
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
        /// Black is at index 0, and the remaining colours shift up by one compared with Pen3: 1
        /// red, 2 yellow, 3 and above green.
        /// </summary>
        private TUIPen Pen4TrafficLights(int IconIndex)
        {
            switch(IconIndex)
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
        /// Brush counterpart of Pen4TrafficLights with the same index order.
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

        #endregion //Common icons

        #region Rate and Trend Icons

        /// <summary>
        /// Five-step pen colour: index 0 red, 1 to 3 yellow, any other value green.
        /// </summary>
        private TUIPen Pen5(int IconIndex)
        {
            switch(IconIndex)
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
        /// Brush counterpart of Pen5; the index mapping matches.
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

    #endregion //Rate and Trend Icons


        #region Set4Traffic Lights

        /// <summary>
        /// Solid fills, not gradients, so no rectangle is needed. Index 0 is black, 1 and 2 are
        /// intermediate colours, and 3 and above are pure red.
        /// </summary>
        private TUIBrush Brush4RedToBlack(int IconIndex)
        {
            switch(IconIndex)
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
        /// Returns null for every index, so the circles of this set are drawn with a null pen.
        /// </summary>
        private TUIPen Pen4RedToBlack(int IconIndex)
        {
            return null;
        }
        #endregion //Set4Traffic Lights

        #region Utilities
        /// <summary>
        /// Maps x,y pairs given on a Scale-by-Scale grid into Coords; a trailing odd value is
        /// ignored. Example: Coords at (10,20) with size 16×16 and Scale 8 turns the pair (5,0)
        /// into (20,20).
        /// </summary>
        private static TPointF[] ScalePoints(TUIRectangle Coords, int[] Points, double Scale)
        {
            var result = new TPointF[Points.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                double left = Coords.Left + Points[i * 2] * Coords.Width / Scale;
                result[i] = new TPointF(left, Coords.Top + Points[i * 2 + 1] * Coords.Height / Scale); 
            }

            return result;
        }

        /// <summary>
        /// Builds one half of the star for ScaleHalfStar's caller. Mirrored measures x from the
        /// right edge, which reflects the half onto the other side of the centre line.
        /// </summary>
        private static TPointF[] ScaleHalfStar(TUIRectangle Coords, int[] Points, double Scale, bool Mirrored)
        {
            // Two extra slots are reserved beyond the scaled points, for the closing segment and
            // the drop to the middle.
            TPointF[] points = new TPointF[Points.Length / 2 + 2];

            for (int i = 0; i < points.Length - 2; i++)
            {
                double left = Mirrored ? Coords.Right - Points[i * 2] * Coords.Width / Scale : Coords.Left + Points[i * 2] * Coords.Width / Scale;
                points[i] = new TPointF(left, Coords.Top + Points[i * 2 + 1] * Coords.Height / Scale);
            }

            // Repeats the first point, which lies on the centre line, to close the outline.
            points[points.Length - 2] = points[0];
            // Ends straight below the first point at half the height. The half shape is thus cut
            // along the vertical centre line, and the two halves drawn by DrawStar meet there.
            points[points.Length - 1] = new TPointF(points[0].X, Coords.Top + Coords.Height / 2);
            return points;
        }

        /// <summary>
        /// Builds a full symmetric outline from the half-outline table: the table points go in
        /// order, and then the mirror images of the inner points are added in reverse. The first
        /// and last table points must lie on the centre line, since they are not mirrored.
        /// </summary>
        private static TPointF[] ScaleMirrored(TUIRectangle Coords, int[] Points, double Scale)
        {
            // Six pairs give six direct points plus four mirrored ones, so the length is 12 - 2 =
            // 10.
            var result = new TPointF[Points.Length - 2];
            for (int i = 0; i < Points.Length / 2; i++)
            {
                double left = Coords.Left + Points[i * 2] * Coords.Width / Scale;
                result[i] = new TPointF(left, Coords.Top + Points[i * 2 + 1] * Coords.Height / Scale); 
            }

            // Skips the first and last pairs, which lie on the axis. For the star, i runs 1 to 4
            // and writes result[9] down to result[6], so the outline returns up the right side in
            // reverse order.
            for (int i = 1; i < Points.Length / 2 - 1; i++)
            {
                double left = Coords.Right - Points[i * 2] * Coords.Width / Scale;
                result[result.Length - i] = new TPointF(left, Coords.Top + Points[i * 2 + 1] * Coords.Height / Scale); 
            }

            return result;
        }

        #endregion //Utilities

        #region Icons
        /// <summary>
        /// Gets the same points as ArrowDownPoints, which DrawRotatedArrow also reuses as its
        /// starting shape.
        /// </summary>
        private void DrawArrowDown(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.VisitSource(Pen, Brush,ArrowDownPoints(Coords));
        }

        /// <summary>
        /// Seven-point outline: a stem half the width wide covers the upper half, then a head as
        /// wide as the cell narrows to the bottom centre. The trailing numbers are point indexes.
        /// </summary>
        private static TPointF[] ArrowDownPoints(TUIRectangle Coords)
        {
            return new TPointF[]
                           {
                               new TPointF(Coords.Left + Coords.Width / 4, Coords.Top),           //0
                               new TPointF(Coords.Right - Coords.Width / 4, Coords.Top),          //1
                               new TPointF(Coords.Right - Coords.Width / 4, Coords.Top + Coords.Height / 2),    //2
                               new TPointF(Coords.Right, Coords.Top + Coords.Height / 2),         //3
                               new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom),        //4
                               new TPointF(Coords.Left, Coords.Top + Coords.Height / 2),          //5
                               new TPointF(Coords.Left + Coords.Width / 4, Coords.Top + Coords.Height / 2),   //6
                           };
        }

        /// <summary>
        /// Vertical mirror of ArrowDownPoints: the stem sits in the lower half and the tip at the
        /// top centre.
        /// </summary>
        private void DrawArrowUp(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.VisitSource(Pen, Brush, new TPointF[]
                           {
                               new TPointF(Coords.Left + Coords.Width / 4, Coords.Bottom),      //0
                               new TPointF(Coords.Right - Coords.Width / 4, Coords.Bottom),     //1
                               new TPointF(Coords.Right - Coords.Width / 4, Coords.Top + Coords.Height / 2),   //2
                               new TPointF(Coords.Right, Coords.Top + Coords.Height / 2),      //3
                               new TPointF(Coords.Left + Coords.Width / 2, Coords.Top),         //4
                               new TPointF(Coords.Left, Coords.Top + Coords.Height / 2),       //5
                               new TPointF(Coords.Left + Coords.Width / 4, Coords.Top + Coords.Height / 2),//6
                           });
        }

        /// <summary>
        /// Horizontal arrow: the stem spans from a quarter to three quarters of the height across
        /// the left half, and the tip is at the middle of the right edge.
        /// </summary>
        private void DrawArrowRight(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.VisitSource(Pen, Brush, new TPointF[]
                           {
                               new TPointF(Coords.Left, Coords.Top + Coords.Height / 4),       //0
                               new TPointF(Coords.Left, Coords.Bottom - Coords.Height / 4),        //1
                               new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom - Coords.Height / 4),     //2
                               new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom),     //3
                               new TPointF(Coords.Right, Coords.Top + Coords.Height / 2),          //4
                               new TPointF(Coords.Left + Coords.Width / 2, Coords.Top),        //5
                               new TPointF(Coords.Left + Coords.Width / 2, Coords.Top + Coords.Height / 4),        //6
                           });
        }

        /// <summary>
        /// Turns the down arrow by Angle degrees about the centre of Coords with the usual 2D
        /// rotation. The rotated points can reach past the rectangle's corners.
        /// </summary>
        private void DrawRotatedArrow(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords, double Angle)
        {
            var p = ArrowDownPoints(Coords);
            // Converts degrees to radians. For -45 degrees, Alpha is about 0.707 and Beta about
            // -0.707.
            double Alpha = Math.Cos(Angle * Math.PI / 180);
            double Beta = Math.Sin(Angle * Math.PI / 180);
            double CentralX = Coords.Left + Coords.Width / 2;
            double CentralY = Coords.Top + Coords.Height / 2;

            var rot = new TPointF[p.Length];
            for (int i = 0; i < p.Length; i++)
            {
                double x = p[i].X;
                double y = p[i].Y; 

                double x_ = x - CentralX;
                double y_ = y - CentralY;

                // Rotation about (CentralX, CentralY). For -45 degrees the tip at (CentralX,
                // Bottom) has x_ = 0 and y_ = Height/2, so it moves to about (CentralX +
                // 0.354·Height, CentralY + 0.354·Height), toward the Right and Bottom corner.
                rot[i] = new TPointF(CentralX + x_ * Alpha - y_ * Beta, CentralY + x_ * Beta + y_ * Alpha); 
            }

            Canvas.VisitSource(Pen, Brush, rot);
        }
        #endregion //Icons

        #region Draw3Arrows
        /// <summary>
        /// Index 0 is down, 1 is right, 2 is up. Any other index draws nothing, although the caller
        /// has already created a pen and brush.
        /// </summary>
        private void Draw3Arrows(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            switch(IconIndex)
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
        #endregion  //Draw3Arrows

        #region Draw4Arrows
        /// <summary>
        /// Four directions. The -45 degree turn points the tip toward the Right/Bottom corner. At
        /// -135 degrees the cosine is also negative, so the tip moves to about (CentralX +
        /// 0.354·Height, CentralY - 0.354·Height), toward the Right/Top corner.
        /// </summary>
        private void Draw4Arrows(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            switch(IconIndex)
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
        #endregion //Draw4Arrows

        #region Draw5Arrows
        /// <summary>
        /// Five directions from down to up, with right between the two diagonal rotations. An index
        /// outside 0 to 4 draws nothing.
        /// </summary>
        private void Draw5Arrows(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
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
        #endregion  //Draw5Arrows

        #region Utilities
        /// <summary>
        /// Draws the flag in a grid of eighths of the cell. The pole is a separate gray line, and
        /// the cloth is a point list that starts and ends at the top of the pole.
        /// </summary>
        private void DrawFlag(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double w = Coords.Width / 8;
            double h = Coords.Height / 8;

            using (var tUIPen = GrayPen())
            {
                // The pole uses its own gray pen, disposed right after, so its colour does not
                // depend on the icon index.
                Canvas.AliasesAre(tUIPen, Coords.Left + w, Coords.Top + h, Coords.Left + 2 * w, Coords.Bottom - h);
            }

            // The trailing numbers are point indexes. The outline is sent to InvocableRule2 rather
            // than VisitSource, as DrawCircle and DrawPie do.
            Canvas.InvocableRule2(Pen, Brush, new TPointF[]
                           {
                               new TPointF(Coords.Left + w, Coords.Top + h),//0
                               new TPointF(Coords.Left + 2 * w, Coords.Top + h / 2),//1
                               new TPointF(Coords.Left + 5 * w, Coords.Top + 3 * h / 2),//2
                               new TPointF(Coords.Right - 2 * w, Coords.Top + 2 * h),//3
                               new TPointF(Coords.Left + 5 * w, Coords.Top + 7 * h / 2),//4
                               new TPointF(Coords.Left + 2 * w, Coords.Top + 5 * h / 2),//5
                               new TPointF(Coords.Left + 3 * w / 2, Coords.Top + 9 * h / 2),//6
                               new TPointF(Coords.Left + 3 * w / 2, Coords.Top + 9 * h / 2),//7
                               new TPointF(Coords.Left + 3 * w / 2, Coords.Top + 9 * h / 2),//8
                               new TPointF(Coords.Left + w, Coords.Top + h),//9

                           });
        }

        /// <summary>
        /// Ellipse filling the whole rectangle; w and h are the radii, so a non-square cell gives
        /// an oval.
        /// </summary>
        private void DrawCircle(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double w = Coords.Width / 2;
            double h = Coords.Height / 2;

            // Called with the centre, the two radii, 0, and the full 0 to 2π range; it returns the
            // point list that is drawn.
            var points = MyCoolResolver.WithName(Coords.Left + w, Coords.Top + h, w, h, 0, 0, 2 * Math.PI);

            Canvas.InvocableRule2(Pen, Brush, points);
        }

        /// <summary>
        /// Angles are in radians, as in the DrawSet5Quarters calls. The arc points are extended to
        /// close the sector at the centre.
        /// </summary>
        private void DrawPie(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords, double StartAngle, double EndAngle)
        {
            double w = Coords.Width / 2;
            double h = Coords.Height / 2;

            var points = MyCoolResolver.WithName(Coords.Left + w, Coords.Top + h, w, h, 0, StartAngle, EndAngle);
            // Makes room for three points after the arc: a repeat of the arc's last point and then
            // the centre twice.
            Array.Resize(ref points, points.Length + 3);
            // After the resize, the old last arc point sits at Length - 4 and is copied into the
            // first new slot.
            points[points.Length - 3] = points[points.Length - 4];
            points[points.Length - 2] = new TPointF(Coords.Left + w, Coords.Top + h);
            points[points.Length - 1] = new TPointF(Coords.Left + w, Coords.Top + h);

            Canvas.InvocableRule2(Pen, Brush, points);
        }

        /// <summary>
        /// Draws the frame behind Set3TrafficLights2 through StreamInfo.IsAmbiguous. Pen and brush
        /// are passed in reverse order, brush first and pen last.
        /// </summary>
        private void DrawFrame(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            StreamInfo.IsAmbiguous(
                Canvas,
                Coords, TClippingStyle.None, 0.2, Brush, Pen);
        }
        #endregion  //Utilities

        #region Icons
        /// <summary>
        /// Triangle whose side equals the cell width, centred vertically. For a 16×16 cell its
        /// height a is about 13.86, so h is about 1.07 above and below.
        /// </summary>
        private void DrawEquilateralTriangle(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double a = Coords.Width * Math.Sqrt(3) / 2;
            // Half the unused height. When the cell is shorter than a, this goes negative and the
            // triangle extends past Top and Bottom.
            double h = (Coords.Height - a) / 2;

            Canvas.VisitSource(Pen, Brush, new TPointF[]
                           {
                               new TPointF(Coords.Left + Coords.Width / 2, Coords.Top + h),//0
                               new TPointF(Coords.Left, Coords.Bottom - h),//1
                               new TPointF(Coords.Right, Coords.Bottom - h),//2
                           });
        }

        /// <summary>
        /// Flatter triangle than DrawEquilateralTriangle: its height is half the width. A 16×16
        /// cell gives a = 8 and h = 4, so it runs from Top + 4 to Bottom - 4.
        /// </summary>
        private void DrawTriangleUp(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double a = Coords.Width / 2;
            double h = (Coords.Height - a) / 2;

            Canvas.VisitSource(Pen, Brush, new TPointF[]
                           {
                               new TPointF(Coords.Left + Coords.Width / 2, Coords.Top + h),//0
                               new TPointF(Coords.Left, Coords.Bottom - h),//1
                               new TPointF(Coords.Right, Coords.Bottom - h),//2
                           });
        }

        /// <summary>
        /// Same sizing as DrawTriangleUp with the apex at the bottom and the base at the top.
        /// </summary>
        private void DrawTriangleDown(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            double a = Coords.Width / 2;
            double h = (Coords.Height - a) / 2;

            Canvas.VisitSource(Pen, Brush, new TPointF[]
                           {
                               new TPointF(Coords.Left + Coords.Width / 2, Coords.Bottom - h),//0
                               new TPointF(Coords.Left, Coords.Top + h),//1
                               new TPointF(Coords.Right, Coords.Top + h),//2
                           });
        }

        /// <summary>
        /// Four-point rhombus touching the middle of each edge of the rectangle.
        /// </summary>
        private void DrawDiamond(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.VisitSource(Pen, Brush, new TPointF[]
                           {
                               new TPointF(Coords.Left + Coords.Width / 2,Coords.Top),//0
                               new TPointF(Coords.Left, Coords.Top + Coords.Height / 2),//1
                               new TPointF(Coords.Left + Coords.Width / 2,Coords.Bottom),//2
                               new TPointF(Coords.Right, Coords.Top + Coords.Height / 2),//3
                           });
        }

        /// <summary>
        /// The 8 passed here is the grid size of CheckMarkPoints; it must match the table.
        /// </summary>
        private void DrawCheckMark(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.VisitSource(Pen, Brush, ScalePoints(Coords, CheckMarkPoints, 8));
        }
        #endregion  //Icons

        #region Set4Traffic Lights
        /// <summary>
        /// Two rectangles a quarter of the width wide, centred horizontally from 3/8 to 5/8. The
        /// bar covers the first 4.5/8 of the height, and the dot covers the last 2/8, which leaves
        /// a gap of 1.5/8 between them.
        /// </summary>
        private void DrawExclamation(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.SetHoleState(Pen, Brush, Coords.Left + Coords.Width * 3 / 8, Coords.Top, Coords.Width * 2 / 8, Coords.Height * 4.5 / 8);
            Canvas.SetHoleState(Pen, Brush, Coords.Left + Coords.Width * 3 / 8, Coords.Top + Coords.Height * 6 / 8, Coords.Width * 2 / 8, Coords.Height * 2 / 8);
        }
        #endregion  //Set4Traffic Lights

        #region Set5Arrows, Set3TrafficLights

        /// <summary>
        /// The 16 passed here is the grid size of CrossPoints and must match it.
        /// </summary>
        private void DrawCross(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.VisitSource(Pen, Brush, ScalePoints(Coords, CrossPoints, 16));
        }

        /// <summary>
        /// Index 0 is a diamond, 1 an equilateral triangle and 2 a circle. Any other index draws
        /// nothing.
        /// </summary>
        private void DrawSigns(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            switch(IconIndex)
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
        #endregion  //Set5Arrows, Set3TrafficLights

        #region Set3Symbols
        /// <summary>
        /// Draws the coloured circle first, then the white symbol in a smaller rectangle on top.
        /// The symbol pen keeps the colour but is a quarter of the width, 0.125 for pens from
        /// CreatePen.
        /// </summary>
        private void DrawSymbols(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            DrawCircle(Pen, Brush, Coords);
            using (var tUIBrush = TUISolidBrush.Create(Colors.White))
            using (var tUIPen = TUIPen.Create(Pen.Color, Pen.Width / 4))
            {
                switch (IconIndex)
                {
                    case 0:
                        // The cross is inset by a sixth on each side, more than the eighth used
                        // for the other symbols.
                        DrawCross(tUIPen, tUIBrush, TUIRectangle.Inflate(Coords, -Coords.Width / 6, -Coords.Height / 6));
                        break;

                    case 1:
                        DrawExclamation(tUIPen, tUIBrush, TUIRectangle.Inflate(Coords, -Coords.Width / 8, -Coords.Height / 8));
                        break;

                    case 2:
                        DrawCheckMark(tUIPen, tUIBrush, TUIRectangle.Inflate(Coords, -Coords.Width / 8, -Coords.Height / 8));
                        break;
                }
            }
        }
        #endregion

        #region Set3Symbols2
        /// <summary>
        /// No background circle here; the symbol is inset by a sixteenth and drawn directly with
        /// the colour pen and brush.
        /// </summary>
        private void DrawSymbols2(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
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
        #endregion //Set3Symbols2

        #region Set4Ratings
        /// <summary>
        /// Four bars from left to right, each a quarter of the width with a margin cw on both sides
        /// and all ending at the bottom. Bar i is (i + 1) quarters tall. For a 20×20 cell: w = 5,
        /// cw = 1, h = 5, and bar 2 is at (Left + 11, Top + 5) with size 3×15.
        /// </summary>
        private void DrawRatingBars(TUIRectangle Coords, int OnCount, TUIPen OnPen, TUIPen OffPen, TUIBrush OnBrush, TUIBrush OffBrush)
        {
            double w = Coords.Width / 4;
            double cw = Coords.Width / 20;
            double h = Coords.Height / 4;
            for (int i = 0; i < 4; i++)
            {
                // A bar is lit when its position is below OnCount. OnCount of 0 or less leaves
                // every bar unlit, and 4 or more lights them all.
                TUIBrush tUIBrush = i < OnCount ? OnBrush : OffBrush;
                TUIPen tUIPen = i < OnCount ? OnPen : OffPen;
                Canvas.SetHoleState(tUIPen, tUIBrush, Coords.Left + w * i + cw, Coords.Top + (3 - i) * h, w - 2 * cw, (i + 1) * h);
            }
        }
        #endregion  //Set4Ratings

        #region Set5Boxes
        /// <summary>
        /// Four boxes in a 2-by-2 grid: i % 2 is the column and i / 2 the row, so the order is
        /// top-left, top-right, bottom-left, bottom-right. Each box has a margin of a twentieth of
        /// the cell on every side.
        /// </summary>
        private void DrawBoxes(TUIRectangle Coords, int OnCount, TUIPen OnPen, TUIPen OffPen, TUIBrush OnBrush, TUIBrush OffBrush)
        {
            double w = Coords.Width / 2;
            double cw = Coords.Width / 20;
            double h = Coords.Height / 2;
            double ch = Coords.Height / 20;
            for (int i = 0; i < 4; i++)
            {
                TUIBrush tUIBrush = i < OnCount ? OnBrush : OffBrush;
                TUIPen tUIPen = i < OnCount ? OnPen : OffPen;
                // For a 20×20 cell: w = h = 10 and cw = ch = 1, so box 3 is at (Left + 11, Top +
                // 11) with size 8×8.
                Canvas.SetHoleState(tUIPen, tUIBrush, Coords.Left + w * (i % 2) + cw, Coords.Top + (i / 2) * h + ch, w - 2 * cw, h - 2 * ch);
            }
        }
        #endregion  //Set5Boxes

        #region MAterial icons

        /// <summary>
        /// Index 0 is a downward triangle, 2 an upward one, and 1 a full-width horizontal bar two
        /// eighths tall, centred vertically.
        /// </summary>
        private void DrawTriangles(int IconIndex, TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            switch(IconIndex)
            {
                case 0:
                    DrawTriangleDown(Pen, Brush, Coords);
                    break;

                case 1:
                    Canvas.SetHoleState(Pen, Brush, Coords.Left, Coords.Top + Coords.Height * 3 / 8,
                        Coords.Width, Coords.Height * 2 / 8);
                    break;

                case 2:
                    DrawTriangleUp(Pen, Brush, Coords);
                    break;
            }
        }
        #endregion //MAterial icons

        #region Set3Stars

        /// <summary>
        /// Index 0 is an empty outline with the canvas's ImageId as its brush, and 1 is half
        /// filled. Every other index, including values past the set, draws a filled star.
        /// </summary>
        private void DrawStar(int IconIndex, TUIPen EmptyPen, TUIPen FullPen, TUIBrush FullBrush, TUIRectangle Coords)
        {
            switch(IconIndex)
            {
                case 0:
                    DrawFullStar(EmptyPen, Canvas.ImageId, Coords);
                    break;

                case 1:
                    // Mirrored = true puts this unfilled half on the right. The filled left half
                    // follows; the two halves meet on the centre line, where both outlines end.
                    DrawHalfStar(EmptyPen, Canvas.ImageId, Coords, true);
                    DrawHalfStar(FullPen, FullBrush, Coords, false);
                    break;

                default:
                    DrawFullStar(FullPen, FullBrush, Coords);
                    break;
            }
        }

        /// <summary>
        /// Uses the 32 grid of StarPoints; Mirrored chooses the right half (true) or the left half
        /// (false).
        /// </summary>
        private void DrawHalfStar(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords, bool Mirrored)
        {
            Canvas.VisitSource(Pen, Brush, ScaleHalfStar(Coords, StarPoints, 32, Mirrored));
        }

        /// <summary>
        /// Full star outline of ten points, built by reflecting the StarPoints half across its
        /// centre line.
        /// </summary>
        private void DrawFullStar(TUIPen Pen, TUIBrush Brush, TUIRectangle Coords)
        {
            Canvas.VisitSource(Pen, Brush, ScaleMirrored(Coords, StarPoints, 32));
        }
        #endregion
    }
}
