/*
 * Draws one text run at a time onto the canvas, left to right along a single baseline, stopping at
 * DrawLimit. A run without a font uses the default font and brush. A run with a font gets its own
 * scaled font, decoration, colour and sub/superscript baseline shift.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render;

/// <summary>
/// Draws the runs of a rich string.
/// </summary>
internal class SubSubSource : DatabaseInfo
{
    private readonly ExcelFile Workbook;
    private readonly IFlxGraphics Canvas;
    private readonly InputModel FontCache;

    private readonly double Zoom;
    private readonly TUITextDecoration TextDecoration;
    /// <summary>
    /// X is the only mutable field. Each DrawString call advances it by ref, so the next run starts
    /// where the previous one ended.
    /// </summary>
    private double X;
    private readonly double DrawLimit;
    private readonly double Y;
    private readonly double DefaultOffset;
    private readonly TTextAndUnicodeInfo TextInfo;
    private readonly double Descent;

    private readonly double FontScale;

    private readonly TUIFont DefaultFont;
    private readonly TUIBrush DefaultBrush;
    private readonly Func<TExcelColor, TUIColor> GetColor;


    public SubSubSource(ExcelFile workbook, IFlxGraphics canvas, InputModel fontCache, double zoom, TUITextDecoration textDecoration,
        double x, double drawLimit, double y, double defaultOffset, TTextAndUnicodeInfo textInfo, double descent, double fontScale, TUIFont defaultFont, TUIBrush defaultBrush, Func<TExcelColor, TUIColor> getColor)
    {
        Workbook = workbook;
        Canvas = canvas;
        FontCache = fontCache;
        Zoom = zoom;
        TextDecoration = textDecoration;
        X = x;
        DrawLimit = drawLimit;
        Y = y;
        DefaultOffset = defaultOffset;
        TextInfo = textInfo;
        Descent = descent;
        FontScale = fontScale;
        DefaultFont = defaultFont;
        DefaultBrush = defaultBrush;
        GetColor = getColor;
   }

    public void CreateListener(string text, TFlxFont font)
    {
        TTextAndUnicodeInfo utf16String = new(text, TextInfo.DefinedReadingOrder());

        if (font == null)
        {
            // Subtracting (Descent - font descent) lines up each run's baseline with the line's.
            // For example, Descent 5 and font descent 3 draws the run 2 units higher.
            Canvas.DrawString(utf16String, DefaultFont, TextDecoration, DefaultBrush,  ref X, Y + DefaultOffset - (Descent - Canvas.FontDescent(DefaultFont)), true, DrawLimit, null);
        }
        else
        {

            TSubSuperscript link = new(font.Style);
     
            // The font size combines Zoom, the sub/superscript size factor and FontScale.
            TUIFont hyperFont = FontCache.OpenIfClosed(font, Zoom * link.SizeFactor * FontScale);
            TUITextDecoration textDecoration = ExcelFont.ConvertTextDecoration(font);

            
                // Printing in black and white overrides the run colour. The brush is disposed when
                // the else block ends.
                using var fontBrush = TUISolidBrush.Create(Workbook.PrintBlackAndWhite ? Colors.Black : GetColor(font.Color));
                // Styled runs use the font's BaselineShift instead of DefaultOffset.
                Canvas.DrawString(utf16String, hyperFont, textDecoration, fontBrush, ref X, Y + link.BaselineShift(Canvas, hyperFont) - (Descent - Canvas.FontDescent(hyperFont)), true, DrawLimit, null);
            
        }
    }
}
