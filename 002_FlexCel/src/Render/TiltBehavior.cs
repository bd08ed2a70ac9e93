using System;
using FlexCel.Core;

namespace FlexCel.Render;

/// <summary>
/// Calculates the size of the runs in a TRichString.
/// </summary>
internal class TiltBehavior : DatabaseInfo
{
    private readonly TTextAndUnicodeInfo TextInfo;
    private readonly IFlxGraphics Canvas;
    private readonly TUIFont DefaultFont;

    private readonly InputModel FontCache;
    private double Descent; //Descent of the text.

    //Note that this values may be negative.
    private double Scale;    //Scale of the fonts.
    private double Width;        //Total so far
    private double Height;    //Height, only counted for letters on the current run.
    private double MaxOffset;  //Height, caption element.
    private double MinOffset;   //Height from the baseline of the caption element.

    /// <summary>
    /// Width, Height and the offsets start at zero and only grow as CreateListener is called once
    /// for each run.
    /// </summary>
    public TiltBehavior(TTextAndUnicodeInfo textInfo, IFlxGraphics canvas,
        TUIFont defaultFont, InputModel fontCache, double descent, double scale)
    {
        TextInfo = textInfo;
        Canvas = canvas;
        DefaultFont = defaultFont;
        FontCache = fontCache;
        Descent = descent;
        Scale = scale;
    }

    public void CreateListener(string text, TFlxFont font)
    {
        TTextAndUnicodeInfo utf16String = new(text, TextInfo.DefinedReadingOrder());

        if (font == null)
        {
            TUISize s = Canvas.MeasureStringEmptyHasHeight(utf16String, DefaultFont, null);
            Width += s.Width;
            Height = Math.Max(Height, s.Height);
        }
        else
        {
            TSubSuperscript link = new(font.Style);
            TUIFont hyperFont = FontCache.OpenIfClosed(font, Scale * link.SizeFactor);
            // Track the highest and lowest baseline shift among all runs, so raised and lowered
            // text can grow the total height.
            UpdateOffsets(Canvas, ref MaxOffset, ref MinOffset, ref link, hyperFont);

            TUISize s = Canvas.MeasureStringEmptyHasHeight(utf16String, hyperFont, null);
            Width += s.Width;
            // Subtracting MinOffset adds the depth of a lowered run, since that offset is zero or
            // negative when text drops below the baseline.
            Height = Math.Max(Height, s.Height - MinOffset);
            // The descent is taken from the deepest run, counting the shift of that run as well as
            // its font's own descent.
            Descent = Math.Max(Descent, Canvas.FontDescent(hyperFont) + link.BaselineShift(Canvas, hyperFont));
        }
    }

    //Thread Safe no class members modified.
    private static void UpdateOffsets(IFlxGraphics canvas, ref double maxOffset,
        ref double minOffset, ref TSubSuperscript link, TUIFont font)
    {
        double offset = link.BaselineShift(canvas, font);
        if (offset > maxOffset) { maxOffset = offset; }
        if (offset < minOffset) { minOffset = offset; }
    }

    /// <summary>The total size of the string's measure.</summary>
    public TUISize RemoveGotos()
    {
        // MaxOffset holds the largest shift seen, so raised text adds its rise on top of the
        // tallest run.
        return new(Width, Height + MaxOffset);
    }

    /// <summary>The descent of the text.</summary>
    public double RadioToggle()
    {
        return Descent;
    }
}
