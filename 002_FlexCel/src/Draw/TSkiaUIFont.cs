/*
 * Implements TUIFont over a SkiaSharp typeface, loaded either from a family name with bold and
 * italic mapped to weight and slant, or from raw font bytes. Each measurement builds a short-lived
 * SKFont at the point size and scales results by dpi/72. Name reports the family the system
 * actually resolved, which can differ from the requested one. Disposing releases the typeface.
 */
using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using SkiaSharp;

namespace FlexCel.Draw;

#nullable disable
public class TSkiaUIFont : TUIFont
{
    #region Variables
    private readonly TUIFontStyle style;
    private readonly float sizeInPoints;
    private SKTypeface typeface;
    private readonly string familyName;
	#endregion

    internal TSkiaUIFont(string name, double sizeInPoints, TUIFontStyle style)
    {
        this.style = style;
        this.sizeInPoints = (float) sizeInPoints;
        // Width is always Normal here; only the suffix handling below asks for a condensed face.
        typeface = SKTypeface.FromFamilyName(name, ToSKFontStyleWeight(style), ToSKFontStyleWidth(style), ToSKFontStyleSlant(style));

        if (typeface == null)
        {
            FlxMessages.ThrowException(FlxErr.ErrFontInvalid, name);
        }

        familyName = typeface.FamilyName;

        // A name mismatch means the system substituted another family. A name ending in " Black"
        // or " Narrow" is retried as the base family with Black weight or Condensed width. For
        // example, "Arial Narrow" is reloaded as "Arial" condensed and reported as the resolved
        // family plus " Narrow". A name can end with only one of the two suffixes, so at most one
        // branch runs.
        if (!string.Equals(name, familyName, StringComparison.OrdinalIgnoreCase))
        {
            //Make sure black fonts, narrow fonts are kept.
            const string black = " BLACK";
            if (name.EndsWith(black, StringComparison.OrdinalIgnoreCase))
            {
                string intName = name.Substring(0, name.Length - black.Length);
                typeface.Dispose();
                // The Black weight replaces whatever weight the style asked for; slant is still
                // taken from the style.
                typeface = SKTypeface.FromFamilyName(intName, SKFontStyleWeight.Black, ToSKFontStyleWidth(style), ToSKFontStyleSlant(style));
                familyName = typeface.FamilyName + black;
            }

            const string narrow = " Narrow";
            if (name.EndsWith(narrow, StringComparison.OrdinalIgnoreCase))
            {
                string intName = name.Substring(0, name.Length - narrow.Length);
                typeface.Dispose();
                typeface = SKTypeface.FromFamilyName(intName, ToSKFontStyleWeight(style), SKFontStyleWidth.Condensed, ToSKFontStyleSlant(style));
                familyName = typeface.FamilyName + narrow;
            }
        }
    }

    internal TSkiaUIFont(byte[] fontData, double sizeInPoints, TUIFontStyle style, int index)
    {
        this.style = style;
        this.sizeInPoints = (float) sizeInPoints;

        var stream = new MemoryStream(fontData);
        // The index picks one face when the data holds a font collection.
        typeface = SKTypeface.FromStream(stream, index);
        familyName = typeface.FamilyName;
    }

    internal static TUIFont Create(string name, double sizeInPoints, TUIFontStyle style)
    {
        return new TSkiaUIFont(name, sizeInPoints, style);
    }

    #region SkiaSharper Helpers
    static SKFontStyleWeight ToSKFontStyleWeight(TUIFontStyle style)
    {
        return (style & (TUIFontStyle.Bold)) != TUIFontStyle.Regular ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal;
    }

    static SKFontStyleWidth ToSKFontStyleWidth(TUIFontStyle style)
    {
        return SKFontStyleWidth.Normal;
    }

    static SKFontStyleSlant ToSKFontStyleSlant(TUIFontStyle style)
    {
        return (style & (TUIFontStyle.Italic)) != TUIFontStyle.Regular ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright;
    }

    private TUISize MeasureSize(string aText, double dpi)
    {
        using SKFont font = new SKFont();
        font.Typeface = typeface;
        font.Size = sizeInPoints;

        // MeasureText returns points, because the font size is in points. Multiplying by dpi/72
        // gives pixels: 50 points at 96 dpi is about 66.7 pixels.
        double width = font.MeasureText(aText);
        var metrics = font.Metrics;
        // Skia reports Ascent as a negative offset above the baseline, so it is negated to add to
        // the height.
        return new TUISize(width * dpi / 72, (-metrics.Ascent + metrics.Descent + metrics.Leading) * dpi / 72);
    }
    #endregion SkiaSharper Helpers

    public override string Name => familyName;

    public override double SizeInPoints => sizeInPoints;

    public override TUIFontStyle Style => style;


    public override double GetHeight(int dpi)
    {
        // The height comes only from the font metrics, so the sample text affects nothing but the
        // unused width.
        return MeasureSize("Mg", dpi).Height;
    }

    public override double GetWidth(string aText, int dpi, TFlxReadingOrder aReadingOrder)
    {
        // Reading order is ignored; the width is the same for either direction.
        return MeasureSize(aText, dpi).Width;
    }

    public override double FontDescent()
    {
        using SKFont font = new SKFont();
        font.Typeface = typeface;
        font.Size = sizeInPoints;
        var metrics = font.Metrics;
        // Returned in points, without any dpi scaling.
        return metrics.Descent;
    }

    public override double FontLinespacing()
    {
        using SKFont font = new SKFont();
        font.Typeface = typeface;
        font.Size = sizeInPoints;
        var metrics = font.Metrics;
        return metrics.Leading;
    }

    public override bool SupportsTTFTables()
    {
        return true;
    }

    public override byte[] GetTTFTable(long tableName)
    {
        // The checked cast throws OverflowException for tag values outside the uint range. An
        // absent table yields null.
        if (!typeface.TryGetTableData(checked((uint)tableName), out byte[] data))
        {
            return null;
        }

        return data;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            typeface?.Dispose();
            typeface = null;
        }
    }

    internal SKFont CreateSKFont()
    {
        // The caller owns the returned SKFont and must dispose it.
        return new SKFont(typeface, sizeInPoints);
    }
}
