/*
 * Draws the small pictures of conditional-format icon sets onto an IFlxGraphics surface, each
 * scaled to a rectangle the caller supplies. FixUpOldFormat is the single public entry: it
 * switches on the icon set and calls that set's routine. Most set routines pick a brush and a pen
 * from the icon index through the colour helpers, pass them to a shape routine, and dispose them
 * through using when the shape is drawn. Shapes are point arrays in the rectangle's own
 * coordinates, built from fixed fractions, integer grids scaled by RelativePoints and its mirrored
 * variants, or a rotated copy of the down arrow, and then sent to the surface's polygon, rectangle
 * or Bezier calls. The graphics target and line width set at construction are the only shared
 * state. An index beyond a set's range draws nothing where the shape routine switches on the
 * index, and draws the default-colour shape where only the colour depends on it.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Render;

/// <summary>
/// Keeps no per-icon state between calls, so one instance can draw any number of icons in turn on
/// the same surface.
/// </summary>
internal class LeafBArray
{
    /// <summary>
    /// Every shape routine draws through this surface, and the shared BrushesWhite and BrushesBlack
    /// are read from it; those shared brushes are never disposed here, unlike the brushes this
    /// class creates.
    /// </summary>
    private readonly IFlxGraphics _graph;
    /// <summary>
    /// Base stroke width: pens from CreateThinPen use half of it, while the frame pen of the second
    /// traffic-light set and the pen of the quarters set use it whole.
    /// </summary>
    private readonly double _lineWidth;
    /// <summary>
    /// Both values are stored as given without checks, so a null graphics object surfaces as an
    /// exception only when the first drawing call is made.
    /// </summary>
    public LeafBArray(IFlxGraphics _graph, double _lineWidth)
    {
        this._graph = _graph;
        this._lineWidth = _lineWidth;
    }

    /// <summary>
    /// Draws one icon of a conditional format icon set inside the given rectangle.
    /// </summary>
    /// <param name="_clipRect">Rectangle where the icon is drawn.</param>
    /// <param name="_iconSet">Icon set the icon belongs to.</param>
    /// <param name="_iconIndex">Position of the icon inside the set.</param>
    public void FixUpOldFormat(TUIRectangle _clipRect, TCondFmtIconSet _iconSet, int _iconIndex)
    {
        // Unknown enum values fall to the default branch and draw nothing; the icon index is
        // passed on untouched and each set routine decides how to read it.
        switch (_iconSet)
        {
            case TCondFmtIconSet.Set3Arrows:
                DrawSet3Arrows(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set3ArrowsGray:
                DrawSet3ArrowsGray(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set3Flags:
                DrawSet3Flags(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set3TrafficLights1:
                DrawSet3TrafficLights1(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set3TrafficLights2:
                DrawSet3TrafficLights2(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set3Signs:
                DrawSet3Signs(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set3Symbols:
                DrawSet3Symbols(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set3Symbols2:
                DrawSet3Symbols2(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set4Arrows:
                DrawSet4Arrows(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set4ArrowsGray:
                DrawSet4ArrowsGray(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set4RedToBlack:
                DrawSet4RedToBlack(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set4Rating:
                DrawSet4Rating(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set4TrafficLights:
                DrawSet4TrafficLights(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set5Arrows:
                DrawSet5Arrows(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set5ArrowsGray:
                DrawSet5ArrowsGray(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set5Rating:
                DrawSet5Rating(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set5Quarters:
                DrawSet5Quarters(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set3Triangles:
                DrawSet3Triangles(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set3Stars:
                DrawSet3Stars(_clipRect, _iconIndex);
                break;
            case TCondFmtIconSet.Set5Boxes:
                DrawSet5Boxes(_clipRect, _iconIndex);
                break;
            default:
                break;
        }
    }

    #region DrawSet3Arrows
    /// <summary>
    /// Both shape and colour follow the index: 0 gives a red down arrow, 1 a yellow right arrow, 2
    /// a green up arrow.
    /// </summary>
    private void DrawSet3Arrows(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = GetBrush3(_clipRect, _iconIndex);
        using TUIPen _pen = GetPen3(_iconIndex);
        Draw3Arrows(_iconIndex, _pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet3ArrowsGray
    /// <summary>
    /// Uses the same arrows as the coloured three-arrow set, but every index shares one gray
    /// gradient and one dark gray outline, so only the arrow direction tells the icons apart.
    /// </summary>
    private void DrawSet3ArrowsGray(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = CreateGrayBrush(_clipRect);
        using TUIPen _pen = CreateDarkGrayPen();
        Draw3Arrows(_iconIndex, _pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet3Flags
    /// <summary>
    /// The flag shape is the same for every index; only the colour changes, and any index above 1,
    /// or below 0, falls to green.
    /// </summary>
    private void DrawSet3Flags(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = GetBrush3(_clipRect, _iconIndex);
        using TUIPen _pen = GetPen3(_iconIndex);
        DrawFlag(_pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet3TrafficLights1
    /// <summary>
    /// Only the colour of the circle depends on the index, so an out-of-range index still draws a
    /// green circle.
    /// </summary>
    private void DrawSet3TrafficLights1(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = GetBrush3(_clipRect, _iconIndex);
        using TUIPen _pen = GetPen3(_iconIndex);
        DrawCircle(_pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet3TrafficLights2
    /// <summary>
    /// The black frame fills the whole rectangle and is drawn first, and the light is then drawn
    /// over it; reversing the two steps would hide the light under the frame.
    /// </summary>
    private void DrawSet3TrafficLights2(TUIRectangle _clipRect, int _iconIndex)
    {
        {
            using TUIPen _framePen = TUIPen.Create(Colors.Black, _lineWidth);

            DrawLightsFrame(_framePen, _graph.BrushesBlack, _clipRect);
        }

        using TUIBrush _fillBrush = GetBrush3(_clipRect, _iconIndex);
        using TUIPen _pen = GetPen3(_iconIndex);
        // Negative amounts passed to Inflate shrink the rectangle, which leaves a ring of frame
        // visible around the light; a 16x16 cell passes -2 on each axis.
        DrawCircle(_pen, _fillBrush, TUIRectangle.Inflate(_clipRect, -_clipRect.Width / 8, -_clipRect.Height / 8));
    }
    #endregion

    #region DrawSet3Signs
    /// <summary>
    /// The index picks the shape as well as the colour: a red diamond, a yellow triangle or a green
    /// circle.
    /// </summary>
    private void DrawSet3Signs(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = GetBrush3(_clipRect, _iconIndex);
        using TUIPen _pen = GetPen3(_iconIndex);
        Draw3Signs(_iconIndex, _pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet3Symbols
    /// <summary>
    /// Draw3Symbols first paints a coloured circle and then draws a white glyph over it, so the
    /// colour here only applies to the circle and the glyph outline.
    /// </summary>
    private void DrawSet3Symbols(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = GetBrush3(_clipRect, _iconIndex);
        using TUIPen _pen = GetPen3(_iconIndex);

        Draw3Symbols(_iconIndex, _pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet3Symbols2
    /// <summary>
    /// Draws the same three glyphs without a circle behind them, filled with the set colour itself.
    /// </summary>
    private void DrawSet3Symbols2(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = GetBrush3(_clipRect, _iconIndex);
        using TUIPen _pen = GetPen3(_iconIndex);
        Draw3Symbols2(_iconIndex, _pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet4Arrows
    /// <summary>
    /// The four-level colour map gives red, yellow, yellow and green, and Draw4Arrows pairs these
    /// with down, down-right, up-right and up arrows.
    /// </summary>
    private void DrawSet4Arrows(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = GetBrush4(_clipRect, _iconIndex);
        using TUIPen _pen = GetPen4(_iconIndex);
        Draw4Arrows(_iconIndex, _pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet4ArrowsGray
    private void DrawSet4ArrowsGray(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = CreateGrayBrush(_clipRect);
        using TUIPen _pen = CreateDarkGrayPen();
        Draw4Arrows(_iconIndex, _pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet4RedToBlack
    /// <summary>
    /// Solid brushes ignore the rectangle, and GetRedToBlackPen returns null for every index; that
    /// null goes to DrawCircle as the outline pen, and using accepts a null resource.
    /// </summary>
    private void DrawSet4RedToBlack(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = GetRedToBlackBrush(_iconIndex);
        using TUIPen _pen = GetRedToBlackPen(_iconIndex);
        DrawCircle(_pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet4Rating
    /// <summary>
    /// The index is shifted by one, so the lowest icon already shows one filled bar and index 3
    /// fills all four.
    /// </summary>
    private void DrawSet4Rating(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIPen _bluePen = CreateBluePen();
        using TUIPen _grayPen = CreateLightGrayPen();
        using TUIBrush _blueBrush = CreateBlueBrush(_clipRect);
        using TUIBrush _grayBrush = CreateLightGrayBrush();
        DrawRatingBars(_clipRect, _iconIndex + 1, _bluePen, _grayPen, _blueBrush, _grayBrush);
    }
    #endregion

    #region DrawSet4TrafficLights
    /// <summary>
    /// The index gives a black, red, yellow or green circle; 3 and anything above it are green.
    /// </summary>
    private void DrawSet4TrafficLights(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = GetBrush4Lights(_clipRect, _iconIndex);
        using TUIPen _pen = GetPen4Lights(_iconIndex);
        DrawCircle(_pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet5Arrows
    /// <summary>
    /// The five-level colour map gives red for 0, yellow for 1 to 3 and green from 4, with arrows
    /// turning from down through down-right, right and up-right to up.
    /// </summary>
    private void DrawSet5Arrows(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = GetBrush5(_clipRect, _iconIndex);
        using TUIPen _pen = GetPen5(_iconIndex);
        Draw5Arrows(_iconIndex, _pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet5ArrowsGray
    private void DrawSet5ArrowsGray(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = CreateGrayBrush(_clipRect);
        using TUIPen _pen = CreateDarkGrayPen();
        Draw5Arrows(_iconIndex, _pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet5Rating
    /// <summary>
    /// Unlike the four-icon rating, the index is passed unchanged, so index 0 shows four empty bars
    /// and index 4 fills all four, with five icons spread over four bars.
    /// </summary>
    private void DrawSet5Rating(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIPen _bluePen = CreateBluePen();
        using TUIPen _grayPen = CreateLightGrayPen();
        using TUIBrush _blueBrush = CreateBlueBrush(_clipRect);
        using TUIBrush _grayBrush = CreateLightGrayBrush();
        DrawRatingBars(_clipRect, _iconIndex, _bluePen, _grayPen, _blueBrush, _grayBrush);
    }
    #endregion

    #region DrawSet5Quarters
    /// <summary>
    /// Each icon starts with a white circle outlined by this full-width black pen and then lays a
    /// black pie on top of it; index 4 is simply a solid black circle.
    /// </summary>
    private void DrawSet5Quarters(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIPen _pen = TUIPen.Create(Colors.Black, _lineWidth);
        switch (_iconIndex)
        {
            case 0:
                DrawCircle(_pen, _graph.BrushesWhite, _clipRect);
                break;
            case 1:
                DrawCircle(_pen, _graph.BrushesWhite, _clipRect);
                // The pie runs from -π/2 to 0, a quarter turn; cases 2 and 3 keep that start and
                // move the end to π/2 and π, giving half and three quarters. The pie gets a null
                // pen, and the circle just before it supplies the outline.
                DrawPie(null, _graph.BrushesBlack, _clipRect, -Math.PI / 2, 0);
                break;
            case 2:
                DrawCircle(_pen, _graph.BrushesWhite, _clipRect);
                DrawPie(null, _graph.BrushesBlack, _clipRect, -Math.PI / 2, Math.PI / 2);
                break;
            case 3:
                DrawCircle(_pen, _graph.BrushesWhite, _clipRect);
                DrawPie(null, _graph.BrushesBlack, _clipRect, -Math.PI / 2, Math.PI);
                break;
            case 4:
                DrawCircle(_pen, _graph.BrushesBlack, _clipRect);
                break;
            default:
                break;
        }
    }
    #endregion

    #region DrawSet3Triangles
    /// <summary>
    /// The index picks a red down triangle, a yellow flat bar or a green up triangle.
    /// </summary>
    private void DrawSet3Triangles(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _fillBrush = GetBrush3(_clipRect, _iconIndex);
        using TUIPen _pen = GetPen3(_iconIndex);
        Draw3Triangles(_iconIndex, _pen, _fillBrush, _clipRect);
    }
    #endregion

    #region DrawSet3Stars
    /// <summary>
    /// Yellow pen and brush serve the filled parts and the light gray pen the empty parts;
    /// Draw3Stars takes the gray pen first.
    /// </summary>
    private void DrawSet3Stars(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIBrush _yellowBrush = CreateYellowBrush(_clipRect);
        using TUIPen _yellowPen = CreateYellowPen();
        using TUIPen _grayPen = CreateLightGrayPen();
        Draw3Stars(_iconIndex, _grayPen, _yellowPen, _yellowBrush, _clipRect);
    }
    #endregion

    #region DrawSet5Boxes
    /// <summary>
    /// The index is the number of filled boxes, from 0 with none to 4 with the whole 2x2 grid.
    /// </summary>
    private void DrawSet5Boxes(TUIRectangle _clipRect, int _iconIndex)
    {
        using TUIPen _bluePen = CreateBluePen();
        using TUIPen _grayPen = CreateLightGrayPen();
        using TUIBrush _blueBrush = CreateBlueBrush(_clipRect);
        using TUIBrush _grayBrush = CreateLightGrayBrush();
        DrawBoxes(_clipRect, _iconIndex, _bluePen, _grayPen, _blueBrush, _grayBrush);
    }
    #endregion

    /// <summary>
    /// Every gradient helper follows this pattern: the gradient spans the icon's own rectangle,
    /// goes from the first colour to the second at -45 with the flag true, and is built anew for
    /// each icon, so it scales with the icon.
    /// </summary>
    private TUIBrush CreateBlackBrush(TUIRectangle _clipRect)
    {
        return TUILinearGradientBrush.Create(_clipRect, TUIColor.FromArgb(0x55, 0x55, 0x55), TUIColor.FromArgb(0x00, 0x00, 0x00), -45, true);
    }

    /// <summary>
    /// Used only for index 0 of the four-light set, through GetPen4Lights.
    /// </summary>
    private TUIPen CreateBlackPen()
    {
        return CreateThinPen(TUIColor.FromArgb(0x00, 0x00, 0x00));
    }

    /// <summary>
    /// Fill for the filled bars of both rating sets and the filled boxes of the box set.
    /// </summary>
    private TUIBrush CreateBlueBrush(TUIRectangle _clipRect)
    {
        return TUILinearGradientBrush.Create(_clipRect, TUIColor.FromArgb(0x7A, 0x98, 0xB7), TUIColor.FromArgb(0x30, 0x5E, 0x8E), -45, true);
    }

    private TUIPen CreateBluePen()
    {
        return CreateThinPen(TUIColor.FromArgb(0x00, 0x2E, 0x5F));

    }

    /// <summary>
    /// Outlines every gray arrow set and draws the flag pole.
    /// </summary>
    private TUIPen CreateDarkGrayPen()
    {
        return CreateThinPen(TUIColor.FromArgb(0x40, 0x40, 0x40));
    }

    private TUIBrush CreateGrayBrush(Core.TUIRectangle _clipRect)
    {
        return TUILinearGradientBrush.Create(_clipRect, TUIColor.FromArgb(0xBE, 0xBE, 0xBE), TUIColor.FromArgb(0x96, 0x96, 0x96), -45, true);
    }

    private TUIPen CreateLightGrayPen()
    {
        return CreateThinPen(TUIColor.FromArgb(0xA2, 0xA2, 0xA2));
    }

    /// <summary>
    /// A solid brush, so it needs no rectangle; it fills the empty bars and boxes.
    /// </summary>
    private TUIBrush CreateLightGrayBrush()
    {
        return TUISolidBrush.Create(TUIColor.FromArgb(0xD5, 0xD5, 0xD5));
    }

    private TUIPen CreateRedPen()
    {
        return CreateThinPen(TUIColor.FromArgb(0x90, 0x27, 0x1B));
    }

    /// <summary>
    /// Every pen helper comes through here, so all these outlines are half the base width: with
    /// _lineWidth 1 the pen is 0.5 wide. Each call returns a new pen that the caller disposes, as
    /// the set routines do with using.
    /// </summary>
    private TUIPen CreateThinPen(TUIColor _color) //Non caching!
    {
        return TUIPen.Create(_color, 0.5 * _lineWidth);
    }

    private TUIBrush CreateRedBrush(Core.TUIRectangle _clipRect)
    {
        return TUILinearGradientBrush.Create(_clipRect, TUIColor.FromArgb(0xFA, 0xAA, 0xAA), TUIColor.FromArgb(0xF0, 0x64, 0x64), -45, true);
    }

    private TUIPen CreateGreenPen()
    {
        return CreateThinPen(TUIColor.FromArgb(0x23, 0x5F, 0x1E));
    }

    private TUIBrush CreateGreenBrush(Core.TUIRectangle _clipRect)
    {
        return TUILinearGradientBrush.Create(_clipRect, TUIColor.FromArgb(0x78, 0xC8, 0x8C), TUIColor.FromArgb(0x46, 0xB4, 0x64), -45, true);
    }

    private TUIPen CreateYellowPen()
    {
        return CreateThinPen(TUIColor.FromArgb(0xC8, 0xAF, 0x50));
    }

    private TUIBrush CreateYellowBrush(Core.TUIRectangle _clipRect)
    {
        return TUILinearGradientBrush.Create(_clipRect, TUIColor.FromArgb(0xFF, 0xEB, 0xB4), TUIColor.FromArgb(0xFF, 0xD7, 0x4B), -45, true);
    }

    /// <summary>
    /// The argument is the icon index: 0 is red, 1 yellow, and anything else, negative values
    /// included, is green.
    /// </summary>
    private TUIPen GetPen3(int _iconSet)
    {
        return _iconSet switch
        {
            0 => CreateRedPen(),
            1 => CreateYellowPen(),
            _ => CreateGreenPen(),
        };
    }

    /// <summary>
    /// Uses the same index-to-colour map as GetPen3, so the outline and fill of one icon always
    /// match.
    /// </summary>
    private TUIBrush GetBrush3(Core.TUIRectangle _clipRect, int _iconSet)
    {
        return _iconSet switch
        {
            0 => CreateRedBrush(_clipRect),
            1 => CreateYellowBrush(_clipRect),
            _ => CreateGreenBrush(_clipRect),
        };
    }

    /// <summary>
    /// With four levels the two middle indices share yellow; 3 and above, and negatives, are green.
    /// </summary>
    private TUIPen GetPen4(int _iconSet)
    {
        return _iconSet switch
        {
            0 => CreateRedPen(),
            1 or 2 => CreateYellowPen(),
            _ => CreateGreenPen(),
        };
    }

    private TUIBrush GetBrush4(Core.TUIRectangle _clipRect, int _iconSet)
    {
        return _iconSet switch
        {
            0 => CreateRedBrush(_clipRect),
            1 or 2 => CreateYellowBrush(_clipRect),
            _ => CreateGreenBrush(_clipRect),
        };
    }

    /// <summary>
    /// Differs from GetPen4 by starting at black: 0 black, 1 red, 2 yellow, then green.
    /// </summary>
    private TUIPen GetPen4Lights(int _iconSet)
    {
        return _iconSet switch
        {
            0 => CreateBlackPen(),
            1 => CreateRedPen(),
            2 => CreateYellowPen(),
            _ => CreateGreenPen(),
        };
    }

    private TUIBrush GetBrush4Lights(Core.TUIRectangle _clipRect, int _iconSet)
    {
        return _iconSet switch
        {
            0 => CreateBlackBrush(_clipRect),
            1 => CreateRedBrush(_clipRect),
            2 => CreateYellowBrush(_clipRect),
            _ => CreateGreenBrush(_clipRect),
        };
    }

    /// <summary>
    /// Five levels: 0 red, 1 to 3 yellow, 4 and above green.
    /// </summary>
    private TUIPen GetPen5(int _iconSet)
    {
        return _iconSet switch
        {
            0 => CreateRedPen(),
            1 or 2 or 3 => CreateYellowPen(),
            _ => CreateGreenPen(),
        };
    }

    private TUIBrush GetBrush5(Core.TUIRectangle _clipRect, int _iconSet)
    {
        return _iconSet switch
        {
            0 => CreateRedBrush(_clipRect),
            1 or 2 or 3 => CreateYellowBrush(_clipRect),
            _ => CreateGreenBrush(_clipRect),
        };
    }

    /// <summary>
    /// Solid colours need no rectangle; index 0 is black, 1 and 2 have their own colours, and 3 and
    /// anything above it share the last colour.
    /// </summary>
    private TUIBrush GetRedToBlackBrush(int _iconIndex)
    {
        return _iconIndex switch
        {
            0 => TUISolidBrush.Create(Colors.Black),
            1 => TUISolidBrush.Create(TUIColor.FromArgb(0xBF, 0xBF, 0xBF)),
            2 => TUISolidBrush.Create(TUIColor.FromArgb(0xFF, 0x8D, 0x89)),
            _ => TUISolidBrush.Create(TUIColor.FromArgb(0xFF, 0x00, 0x00)),
        };
    }

    private TUIPen GetRedToBlackPen(int _iconIndex)
    {
        return null;
    }

    /// <summary>
    /// Scales a flat list of x,y integer pairs on a grid of _relBase steps into the rectangle. For
    /// example, Left 10, Top 20, Width 16, Height 8 and base 8 turn the pair (4,2) into (10+4*16/8,
    /// 20+2*8/8) = (18,22).
    /// </summary>
    private static TPointF[] RelativePoints(TUIRectangle _rect, int[] _relPoints, double _relBase)
    {
        // Pairs are read two at a time, so an odd trailing value is ignored.
        TPointF[] ret = new TPointF[_relPoints.Length / 2];

        for (int i = 0; i < ret.Length; i++)
        {
            double x = _rect.Left + _relPoints[i * 2] * _rect.Width / _relBase;
            ret[i] = new TPointF(x, _rect.Top + _relPoints[i * 2 + 1] * _rect.Height / _relBase);
        }

        return ret;
    }

    /// <summary>
    /// Builds one half of a symmetric shape from the same pair list, then adds two closing points;
    /// mirror measures x from the right edge instead of the left, which gives the other half.
    /// </summary>
    private static TPointF[] RelativeHalfPoints(Core.TUIRectangle _rect, int[] _relPoints, double _relBase, bool mirror)
    {
        TPointF[] ret = new TPointF[_relPoints.Length / 2 + 2];

        for (int i = 0; i < ret.Length - 2; i++)
        {
            // With mirror set, x = Right - px*Width/base, so an x of 0 lands on the right edge and
            // an x of half the base lands on the centre line either way.
            double x = mirror ? _rect.Right - _relPoints[i * 2] * _rect.Width / _relBase : _rect.Left + _relPoints[i * 2] * _rect.Width / _relBase;
            ret[i] = new TPointF(x, _rect.Top + _relPoints[i * 2 + 1] * _rect.Height / _relBase);
        }

        // The last two slots repeat the first point and then drop straight down from it to the
        // rectangle's vertical middle, closing the half along the first point's x; a 6-pair list
        // gives 8 points.
        ret[ret.Length - 2] = ret[0];
        ret[ret.Length - 1] = new TPointF(ret[0].X, _rect.Top + _rect.Height / 2);

        return ret;
    }

    /// <summary>
    /// Builds a whole symmetric outline from half of it: every pair is placed as given, then every
    /// pair except the first and last is added again reflected about the rectangle's right edge, in
    /// reverse order, so the outline goes down one side and back up the other.
    /// </summary>
    private static TPointF[] MirroredPoints(Core.TUIRectangle _rect, int[] _relPoints, double _relBase)
    {
        // n pairs give n direct points plus n-2 reflected ones, 2n-2 in all; the first and last
        // pairs are not reflected.
        TPointF[] ret = new TPointF[_relPoints.Length - 2];

        for (int i = 0; i < _relPoints.Length / 2; i++)
        {
            double x = _rect.Left + _relPoints[i * 2] * _rect.Width / _relBase;
            ret[i] = new TPointF(x, _rect.Top + _relPoints[i * 2 + 1] * _rect.Height / _relBase);
        }


        // Index i is written to slot Length-i, so with 6 pairs, making 10 slots, pair 1 goes to
        // slot 9 and pair 4 to slot 6, filling slots 6 to 9 after the direct points in 0 to 5.
        for (int i = 1; i < _relPoints.Length / 2 - 1; i++)
        {
            double x = _rect.Right - _relPoints[i * 2] * _rect.Width / _relBase;
            ret[ret.Length - i] = new TPointF(x, _rect.Top + _relPoints[i * 2 + 1] * _rect.Height / _relBase);
        }

        return ret;
    }

    private void DrawDownArrow(TUIPen _pen, TUIBrush _fillBrush, TUIRectangle _clipRect)
    {
        _graph.DrawAndFillPolygon(_pen, _fillBrush, DownArrowPoints(_clipRect));
    }

    /// <summary>
    /// Seven vertices: a shaft a half-width wide across the top half and a head across the full
    /// width with its tip at the bottom centre. In a 16x16 rectangle at the origin they are (4,0),
    /// (12,0), (12,8), (16,8), (8,16), (0,8) and (4,8).
    /// </summary>
    private static TPointF[] DownArrowPoints(Core.TUIRectangle _clipRect)
    {
        return new TPointF[] {
            new TPointF(_clipRect.Left + _clipRect.Width / 4, _clipRect.Top),
            new TPointF(_clipRect.Right - _clipRect.Width / 4,_clipRect.Top),
            new TPointF(_clipRect.Right - _clipRect.Width / 4, _clipRect.Top + _clipRect.Height / 2),
            new TPointF(_clipRect.Right, _clipRect.Top + _clipRect.Height / 2),
            new TPointF(_clipRect.Left + _clipRect.Width / 2, _clipRect.Bottom),
            new TPointF(_clipRect.Left, _clipRect.Top + _clipRect.Height / 2),
            new TPointF(_clipRect.Left + _clipRect.Width / 4, _clipRect.Top + _clipRect.Height / 2)
        };
    }

    private void DrawUpArrow(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        _graph.DrawAndFillPolygon(_pen, _fillBrush, UpArrowPoints(_clipRect));
    }

    /// <summary>
    /// The down arrow turned upside down: the shaft sits on the bottom half and the tip is at the
    /// top centre.
    /// </summary>
    private static TPointF[] UpArrowPoints(Core.TUIRectangle _clipRect)
    {
        return new TPointF[] {
            new TPointF(_clipRect.Left + _clipRect.Width / 4, _clipRect.Bottom),
            new TPointF(_clipRect.Right - _clipRect.Width / 4,_clipRect.Bottom),
            new TPointF(_clipRect.Right - _clipRect.Width / 4, _clipRect.Top + _clipRect.Height / 2),
            new TPointF(_clipRect.Right, _clipRect.Top + _clipRect.Height / 2),
            new TPointF(_clipRect.Left + _clipRect.Width / 2, _clipRect.Top),
            new TPointF(_clipRect.Left, _clipRect.Top + _clipRect.Height / 2),
            new TPointF(_clipRect.Left + _clipRect.Width / 4, _clipRect.Top + _clipRect.Height / 2)
        };
    }

    private void DrawRightArrow(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        _graph.DrawAndFillPolygon(_pen, _fillBrush, RightArrowPoints(_clipRect));
    }

    /// <summary>
    /// The same shape turned sideways: the shaft spans the middle half of the height across the
    /// left half, and the tip is at the right middle.
    /// </summary>
    private static TPointF[] RightArrowPoints(Core.TUIRectangle _clipRect)
    {
        return new TPointF[] {
            new TPointF(_clipRect.Left, _clipRect.Top + _clipRect.Height / 4),
            new TPointF(_clipRect.Left,_clipRect.Bottom - _clipRect.Height / 4),
            new TPointF(_clipRect.Left + _clipRect.Width / 2, _clipRect.Bottom - _clipRect.Height / 4),
            new TPointF(_clipRect.Left + _clipRect.Width / 2, _clipRect.Bottom),
            new TPointF(_clipRect.Right, _clipRect.Top + _clipRect.Height / 2),
            new TPointF(_clipRect.Left + _clipRect.Width / 2, _clipRect.Top),
            new TPointF(_clipRect.Left + _clipRect.Width / 2, _clipRect.Top + _clipRect.Height / 4)
        };
    }

    /// <summary>
    /// Rotates each vertex of the down arrow about the rectangle's centre by _angle degrees, giving
    /// the diagonal arrows that the four- and five-icon sets use.
    /// </summary>
    private void DrawRotatedArrow(TUIPen _framePen, TUIBrush _brush, TUIRectangle _r, double _angle)
    {
        TPointF[] orig = DownArrowPoints(_r);

        // The angle arrives in degrees and is turned into radians for Math.Cos and Math.Sin.
        double angleCos = Math.Cos(_angle * Math.PI / 180);
        double angleSin = Math.Sin(_angle * Math.PI / 180);

        double xCenter = _r.Left + _r.Width / 2;
        double yCenter = _r.Top + _r.Height / 2;

        TPointF[] pts = new TPointF[orig.Length];

        for (int i = 0; i < orig.Length; i++)
        {
            double x = orig[i].X;
            double y = orig[i].Y;

            double x2 = x - xCenter;
            double y2 = y - yCenter;

            // Standard rotation of the offset from the centre. In a 16x16 cell the tip offset
            // (0,8) becomes (5.66,5.66) at -45, toward the lower right, and (5.66,-5.66) at -135,
            // toward the upper right, since y grows downward.
            var newPoint = new TPointF(xCenter + x2 * angleCos - y2 * angleSin, yCenter + x2 * angleSin + y2 * angleCos);
            pts[i] = newPoint;
        }
        _graph.DrawAndFillPolygon(_framePen, _brush, pts);
    }

    /// <summary>
    /// Indices outside 0 to 2 draw nothing, even though the colour helpers fell back to green for
    /// them.
    /// </summary>
    private void Draw3Arrows(int _iconIndex, TUIPen _pen, TUIBrush _fillBrush, TUIRectangle _clipRect)
    {
        switch (_iconIndex)
        {
            case 0:
                DrawDownArrow(_pen, _fillBrush, _clipRect);
                break;
            case 1:
                DrawRightArrow(_pen, _fillBrush, _clipRect);
                break;
            case 2:
                DrawUpArrow(_pen, _fillBrush, _clipRect);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The two middle icons are the down arrow rotated by -45 and -135, pointing down-right and
    /// up-right between the straight down and up arrows.
    /// </summary>
    private void Draw4Arrows(int _iconIndex, TUIPen _pen, TUIBrush _fillBrush, TUIRectangle _clipRect)
    {
        switch (_iconIndex)
        {
            case 0:
                DrawDownArrow(_pen, _fillBrush, _clipRect);
                break;
            case 1:
                DrawRotatedArrow(_pen, _fillBrush, _clipRect, -45);
                break;
            case 2:
                DrawRotatedArrow(_pen, _fillBrush, _clipRect, -135);
                break;
            case 3:
                DrawUpArrow(_pen, _fillBrush, _clipRect);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Adds the straight right arrow between the two rotated ones, so the five icons sweep from
    /// down to up in 45-degree steps.
    /// </summary>
    private void Draw5Arrows(int _iconIndex, TUIPen _pen, TUIBrush _fillBrush, TUIRectangle _clipRect)
    {
        switch (_iconIndex)
        {
            case 0:
                DrawDownArrow(_pen, _fillBrush, _clipRect);
                break;
            case 1:
                DrawRotatedArrow(_pen, _fillBrush, _clipRect, -45);
                break;
            case 2:
                DrawRightArrow(_pen, _fillBrush, _clipRect);
                break;
            case 3:
                DrawRotatedArrow(_pen, _fillBrush, _clipRect, -135);
                break;
            case 4:
                DrawUpArrow(_pen, _fillBrush, _clipRect);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Works in eighths of the rectangle: a slanted pole from (1/8, 1/8) to (2/8, 7/8) and a cloth
    /// attached at the pole's top.
    /// </summary>
    private void DrawFlag(TUIPen _pen, TUIBrush _fillBrush, TUIRectangle _clipRect)
    {
        double w = _clipRect.Width / 8;
        double h = _clipRect.Height / 8;

        // The pole has its own dark gray pen, disposed as soon as the line is drawn, while the
        // cloth uses the colour pen passed in.
        using (TUIPen _polePen = CreateDarkGrayPen())
        {
            _graph.DrawLine(_polePen, _clipRect.Left + w, _clipRect.Top + h, _clipRect.Left + 2 * w, _clipRect.Bottom - h);
        }
        // Ten points: a start point at the top of the pole, then three groups of three; the last
        // group repeats one point and ends back at the start, closing the cloth.
        _graph.DrawAndFillBeziers(_pen, _fillBrush, new TPointF[]
            {
                new TPointF(_clipRect.Left+w, _clipRect.Top+h),
                new TPointF(_clipRect.Left+2*w, _clipRect.Top+h / 2),
                new TPointF(_clipRect.Left+5*w, _clipRect.Top+3 * h / 2),
                new TPointF(_clipRect.Right-2*w, _clipRect.Top+2*h),
                new TPointF(_clipRect.Left+5*w, _clipRect.Top+7*h / 2),
                new TPointF(_clipRect.Left+2*w,_clipRect.Top+5*h / 2),
                new TPointF(_clipRect.Left+3 * w / 2 ,_clipRect.Top+9*h / 2),
                new TPointF(_clipRect.Left+3 * w / 2 ,_clipRect.Top+9*h / 2),
                new TPointF(_clipRect.Left+3 * w / 2 ,_clipRect.Top+9*h / 2),
                new TPointF(_clipRect.Left+w, _clipRect.Top+h)

            }, true);
    }

    /// <summary>
    /// Centre and half-sizes come from the rectangle, so a 16x16 cell at the origin passes centre
    /// (8,8) with half-sizes 8 and 8 and a sweep from 0 to 2π; the points are drawn closed as
    /// Beziers.
    /// </summary>
    private void DrawCircle(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        double w2 = _clipRect.Width / 2;
        double h2 = _clipRect.Height / 2;
        double cx = _clipRect.Left + w2;
        double cy = _clipRect.Top + h2;
        TPointF[] p = CompilerAssign.GetLocations(cx, cy, w2, h2, 0, 0, 2 * Math.PI);
        _graph.DrawAndFillBeziers(_pen, _fillBrush, p, true);
    }

    /// <summary>
    /// Asks CompilerAssign.GetLocations for just the span from _angle1 to _angle2, then adds points
    /// so that the filled shape reaches the centre.
    /// </summary>
    private void DrawPie(TUIPen _pen, TUIBrush _brush, Core.TUIRectangle _clipRect, double _angle1, double _angle2)
    {
        double w2 = _clipRect.Width / 2;
        double h2 = _clipRect.Height / 2;
        double cx = _clipRect.Left + w2;
        double cy = _clipRect.Top + h2;
        TPointF[] p = CompilerAssign.GetLocations(cx, cy, w2, h2, 0, _angle1, _angle2);
        // The three added points are the arc's last point and the centre twice; read as one more
        // cubic segment with control points on its ends, they run straight from the arc's end to
        // the centre, and closing the figure joins the centre back to the arc's start.
        Array.Resize(ref p, p.Length + 3);
        p[p.Length - 3] = p[p.Length - 4];
        p[p.Length - 2] = new TPointF(_clipRect.Left + w2, _clipRect.Top + h2);
        p[p.Length - 1] = new TPointF(_clipRect.Left + w2, _clipRect.Top + h2);
        _graph.DrawAndFillBeziers(_pen, _brush, p, true);
    }

    /// <summary>
    /// The pen and brush belong to the caller; nothing is disposed here.
    /// </summary>
    private void DrawLightsFrame(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _rect)
    {
        OpCodeInfo.CollectTitle(_graph, _rect, TClippingStyle.None, 0.2, _fillBrush, _pen);
    }

    /// <summary>
    /// b is the height of an equilateral triangle whose side is the width, and a centres it
    /// vertically. For 16x16, b is about 13.86 and a about 1.07; if the height is less than b, a
    /// goes negative and the triangle extends past the rectangle.
    /// </summary>
    private void DrawEquilateralTriangle(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        var b = _clipRect.Width * Math.Sqrt(3) / 2;
        var a = (_clipRect.Height - b) / 2;

        _graph.DrawAndFillPolygon(_pen, _fillBrush, new TPointF[] { 
                new TPointF(_clipRect.Left + _clipRect.Width / 2, _clipRect.Top+a), 
                new TPointF(_clipRect.Left, _clipRect.Bottom-a), 
                new TPointF(_clipRect.Right, _clipRect.Bottom-a) });
    }

    /// <summary>
    /// The triangle is as tall as half the width and is centred vertically: in a 16x16 cell a is 8
    /// and b is 4, so the apex is at Top+4 and the base at Bottom-4.
    /// </summary>
    private void DrawUpTriangle(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        var a = _clipRect.Width / 2;
        var b = (_clipRect.Height - a) / 2;
        _graph.DrawAndFillPolygon(_pen, _fillBrush, new TPointF[] {
                new TPointF(_clipRect.Left + _clipRect.Width / 2, _clipRect.Top+b),
                new TPointF(_clipRect.Left, _clipRect.Bottom-b),
                new TPointF(_clipRect.Right, _clipRect.Bottom-b) });
    }

    /// <summary>
    /// Mirrors DrawUpTriangle: the base sits at Top+b and the apex at Bottom-b, so a 16x16 cell
    /// gives a triangle 16 wide and 8 tall, pointing down.
    /// </summary>
    private void DrawDownTriangle(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        var a = _clipRect.Width / 2;
        var b = (_clipRect.Height - a) / 2;
        _graph.DrawAndFillPolygon(_pen, _fillBrush, new TPointF[] {
                new TPointF(_clipRect.Left + _clipRect.Width / 2, _clipRect.Bottom-b),
                new TPointF(_clipRect.Left, _clipRect.Top+b),
                new TPointF(_clipRect.Right, _clipRect.Top+b) 
        });
    }

    /// <summary>
    /// Joins the midpoints of the four edges in the order top, left, bottom, right.
    /// </summary>
    private void DrawDiamond(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        _graph.DrawAndFillPolygon(_pen, _fillBrush, new TPointF[] { 
                new TPointF(_clipRect.Left + _clipRect.Width / 2, _clipRect.Top),
                new TPointF(_clipRect.Left, _clipRect.Top + _clipRect.Height / 2),
                new TPointF(_clipRect.Left + _clipRect.Width / 2, _clipRect.Bottom),
                new TPointF(_clipRect.Right, _clipRect.Top + _clipRect.Height / 2)
        });
    }

    /// <summary>
    /// The CheckPoints pairs live on an 8-step grid.
    /// </summary>
    private void DrawCheck(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        _graph.DrawAndFillPolygon(_pen, _fillBrush, RelativePoints(_clipRect, CheckPoints, 8));
    }

    /// <summary>
    /// A tall bar and a square dot share the middle quarter of the width. In a 16x16 cell the bar
    /// is 4 wide and 9 high from the top, and the dot starts at 12 and is 4 high, which leaves a
    /// gap from 9 to 12.
    /// </summary>
    private void DrawExclamation(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        _graph.DrawAndFillRectangle(_pen, _fillBrush, _clipRect.Left + _clipRect.Width * 3 / 8, _clipRect.Top, _clipRect.Width * 2 / 8, _clipRect.Height * 4.5 / 8);
        _graph.DrawAndFillRectangle(_pen, _fillBrush, _clipRect.Left + _clipRect.Width * 3 / 8, _clipRect.Top + _clipRect.Height * 6 / 8, _clipRect.Width * 2 / 8, _clipRect.Height * 2 / 8);
    }

    /// <summary>
    /// The CrossPoints pairs live on a 16-step grid, twelve points in all.
    /// </summary>
    private void DrawCross(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        _graph.DrawAndFillPolygon(_pen, _fillBrush, RelativePoints(_clipRect, CrossPoints, 16));
    }

    /// <summary>
    /// Indices outside 0 to 2 draw nothing.
    /// </summary>
    private void Draw3Signs(int _iconIndex, TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        switch (_iconIndex)
        {
            case 0:
                DrawDiamond(_pen, _fillBrush, _clipRect);
                break;
            case 1:
                DrawEquilateralTriangle(_pen, _fillBrush, _clipRect);
                break;
            case 2:
                DrawCircle(_pen, _fillBrush, _clipRect);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The coloured circle always comes first, so the glyph drawn after it lands on top whatever
    /// the index.
    /// </summary>
    private void Draw3Symbols(int _iconIndex, TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        DrawCircle(_pen, _fillBrush, _clipRect);

        using TUIBrush _whiteBrush = TUISolidBrush.Create(Colors.White);
        {
            using TUIPen _grayPen = TUIPen.Create(_pen.Color, _pen.Width / 4);

            switch (_iconIndex)
            {
                case 0:
                    // The cross is inset by a sixth of each dimension per side, the other glyphs
                    // by an eighth, so the cross stays further from the circle's edge.
                    DrawCross(_grayPen, _whiteBrush, TUIRectangle.Inflate(_clipRect, -_clipRect.Width / 6, -_clipRect.Height / 6));
                    break;
                case 1:
                    DrawExclamation(_grayPen, _whiteBrush, TUIRectangle.Inflate(_clipRect, -_clipRect.Width / 8, -_clipRect.Height / 8));
                    break;
                case 2:
                    DrawCheck(_grayPen, _whiteBrush, TUIRectangle.Inflate(_clipRect, -_clipRect.Width / 8, -_clipRect.Height / 8));
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Without a circle the glyphs need only a sixteenth inset each side, so they nearly fill the
    /// cell.
    /// </summary>
    private void Draw3Symbols2(int _iconIndex, TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        switch (_iconIndex)
        {
            case 0:
                DrawCross(_pen, _fillBrush, TUIRectangle.Inflate(_clipRect, -_clipRect.Width / 16, -_clipRect.Height / 16));
                break;
            case 1:
                DrawExclamation(_pen, _fillBrush, TUIRectangle.Inflate(_clipRect, -_clipRect.Width / 16, -_clipRect.Height / 16));
                break;
            case 2:
                DrawCheck(_pen, _fillBrush, TUIRectangle.Inflate(_clipRect, -_clipRect.Width / 16, -_clipRect.Height / 16));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Always draws four bars of rising height whose bottoms line up on the rectangle's bottom; bar
    /// i is filled when i &lt; _filledCount, so 0 leaves all empty and 4 or more fills all.
    /// </summary>
    private void DrawRatingBars(Core.TUIRectangle _clipRect, int _filledCount, TUIPen _filledPen, TUIPen _emptyPen, TUIBrush _filledBrush, TUIBrush _emptyBrush)
    {
        double w = _clipRect.Width / 4;
        double hw = _clipRect.Width / 20;
        double h = _clipRect.Height / 4;

        for (int i = 0; i < 4; i++)
        {
            TUIBrush _fillBrush = i < _filledCount ? _filledBrush : _emptyBrush;
            TUIPen _framePen = i < _filledCount ? _filledPen : _emptyPen;

            // In a 16x16 cell w is 4, hw 0.8 and h 4, so bar 2 sits at x Left+8.8 and y Top+4 and
            // is 2.4 wide and 12 high.
            _graph.DrawAndFillRectangle(_framePen, _fillBrush, _clipRect.Left + w * i + hw, _clipRect.Top + (3 - i) * h, w - 2 * hw, (i + 1) * h);
        }
    }

    /// <summary>
    /// Always draws four boxes in a 2x2 grid; the first _filledCount of them, in the order
    /// top-left, top-right, bottom-left, bottom-right, get the filled pen and brush.
    /// </summary>
    private void DrawBoxes(Core.TUIRectangle _clipRect, int _filledCount, TUIPen _filledPen, TUIPen _emptyPen, TUIBrush _filledBrush, TUIBrush _emptyBrush)
    {
        double w = _clipRect.Width / 2;
        double hw = _clipRect.Width / 20;
        double h = _clipRect.Height / 2;
        double hw2 = _clipRect.Height / 20;

        for (int i = 0; i < 4; i++)
        {
            TUIBrush _fillBrush = i < _filledCount ? _filledBrush : _emptyBrush;
            TUIPen _framePen = i < _filledCount ? _filledPen : _emptyPen;

            // i%2 picks the column and the integer division i/2 picks the row. In a 20x20 cell box
            // 3 lands at Left+11, Top+11 and is 8x8, with a 1-unit margin on each side inside its
            // quadrant.
            _graph.DrawAndFillRectangle(_framePen, _fillBrush, _clipRect.Left + w * (i % 2) + hw, _clipRect.Top + i / 2 * h + hw2, w - 2 * hw, h - 2 * hw2);
        }
    }

    /// <summary>
    /// The middle icon is a flat bar rather than a triangle; indices outside 0 to 2 draw nothing.
    /// </summary>
    private void Draw3Triangles(int _iconIndex, TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        switch (_iconIndex)
        {
            case 0:
                DrawDownTriangle(_pen, _fillBrush, _clipRect);
                break;
            case 1:
                // The bar runs the full width and covers the middle quarter of the height, from
                // 3/8 to 5/8.
                _graph.DrawAndFillRectangle(_pen, _fillBrush, _clipRect.Left, _clipRect.Top + _clipRect.Height * 3 / 8, _clipRect.Width, _clipRect.Height * 2 / 8);
                break;
            case 2:
                DrawUpTriangle(_pen, _fillBrush, _clipRect);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Unlike the other switches, the default here draws the filled star, so index 2 and any index
    /// outside 0 to 1 show a full yellow star.
    /// </summary>
    private void Draw3Stars(int _iconIndex, TUIPen _emptyPen, TUIPen _filledPen, TUIBrush _filledBrush, Core.TUIRectangle _clipRect)
    {
        switch (_iconIndex)
        {
            case 0:
                DrawStar(_emptyPen, _graph.BrushesWhite, _clipRect);
                break;
            case 1:
                // The white half is drawn mirrored, on the right, and the yellow half is drawn
                // plain, on the left; the halves meet on the star's centre line, so together they
                // make one star.
                DrawHalfStar(_emptyPen, _graph.BrushesWhite, _clipRect, true);
                DrawHalfStar(_filledPen, _filledBrush, _clipRect, false);
                break;
            default:
                DrawStar(_filledPen, _filledBrush, _clipRect);
                break;
        }
    }

    /// <summary>
    /// Uses the same StarPoints grid of 32 steps as DrawStar, so a half-star lines up exactly with
    /// the matching side of a whole one.
    /// </summary>
    private void DrawHalfStar(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect, bool _toRight)
    {
        _graph.DrawAndFillPolygon(_pen, _fillBrush, RelativeHalfPoints(_clipRect, StarPoints, 32, _toRight));
    }

    /// <summary>
    /// MirroredPoints turns the 6 pairs into a 10-point closed outline.
    /// </summary>
    private void DrawStar(TUIPen _pen, TUIBrush _fillBrush, Core.TUIRectangle _clipRect)
    {
        _graph.DrawAndFillPolygon(_pen, _fillBrush, MirroredPoints(_clipRect, StarPoints, 32));
    }

    /// <summary>
    /// Each table is a flat list of x,y pairs; their grid size is set by the base that the drawing
    /// routine passes (8 here, 16 for the cross, 32 for the star).
    /// </summary>
    private static readonly int[] CheckPoints = new int[] { 0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8 };
    private static readonly int[] CrossPoints = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
    /// <summary>
    /// Holds six pairs for one side of the star; DrawStar reflects the middle four to complete it,
    /// and DrawHalfStar closes either side at its first point's x.
    /// </summary>
    private static readonly int[] StarPoints = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
}
