/*
 * Lays out, aligns and draws the text of one cell. LayoutLines measures the text or splits it into
 * lines, then widens any wildcard fill; AlignLines turns those lines into per-line x/y anchors and
 * a bounding box, for both unrotated and rotated text. DrawText clips the canvas and draws each
 * line, spreading justified or distributed lines word by word. Before drawing, right-to-left text
 * is put into visual order, with its rich-text runs rebuilt by font index. The
 * xPositions/yPositions arrays filled by AlignLines are the state shared with OffsetText and
 * DrawText, so they must come from the same lines that are drawn.
 */
namespace FlexCel.Render;

using System;
using System.Collections.Generic;
using System.Linq;

using FlexCel.Core;

/// <summary>
/// Holds no state: every input arrives as a parameter and every result leaves through a return
/// value, an out or ref argument, or an array changed in place.
/// </summary>
internal static class TTextRenderer
{
    /// <summary>
    /// Overlap is max of the left/top edges and min of the right/bottom edges. It counts only when
    /// both sides exceed 0.001, so rectangles that merely touch fail. For example, (0,0,10,10) and
    /// (10,0,20,10) give left = right = 10 and return false. result is assigned even when false is
    /// returned.
    /// </summary>
    private static bool TryIntersect(TUIRectangle first, TUIRectangle second, out TUIRectangle result)
    {
        result = TUIRectangle.FromLTRB(Math.Max(first.Left, second.Left), Math.Max(first.Top, second.Top), Math.Min(first.Right, second.Right), Math.Min(first.Bottom, second.Bottom));
        return result.Left < result.Right - 0.001 && result.Top < result.Bottom - 0.001;
    }

    /// <summary>
    /// Black is the fallback handed to the conversion, so a color that does not resolve to a
    /// specific value renders black.
    /// </summary>
    private static TUIColor GetColor(ExcelFile workbook, TExcelColor color)
    {
        return color.ToColor(workbook, Colors.Black);
    }

    /// <summary>
    /// Shaping applies only to the plain Value. When shaping changes the string, the new
    /// TRichString carries none of the original's runs. When it leaves the string unchanged, the
    /// same instance is returned and its formatting is kept.
    /// </summary>
    internal static TRichString ShapeArabic(TRichString text, bool reverse, TFlxReadingOrder readingOrder, TArabicShaper shaper)
    {
        if (!reverse || text == null || text.Length < 2) return text;

        string temp = shaper.Shape(text.Value);
        if (string.Equals(text.Value, temp, StringComparison.Ordinal)) return text;
        return new TRichString(temp);
    }

    /// <summary>
    /// Reorders characters from logical to visual order. order[i] is the logical index of the
    /// character shown at visual position i, and levels is indexed by logical position. The
    /// rich-text runs are rebuilt over the new positions. Characters without a run after position 0
    /// get a default font built from font, fontColor, decoration and fontScale, and that font is
    /// added to the workbook.
    /// </summary>
    internal static TTextAndUnicodeInfo ToVisualOrder(TTextAndUnicodeInfo text, bool reverse, ExcelFile workbook, TUIFont font, TUITextDecoration decoration, TUIColor fontColor, double fontScale)
    {
        if (!reverse || text == null || text.Text == null || text.Length < 2) return text;

        // -1 for Context leaves the paragraph direction to be found from the text itself. Any
        // reading order not listed in the switch also keeps -1.
        sbyte paragraphLevel = -1;
        TFlxReadingOrder readingOrder = text.DefinedReadingOrder();
        switch (readingOrder)
        {
            case TFlxReadingOrder.Context: paragraphLevel = -1; break;
            case TFlxReadingOrder.LeftToRight: paragraphLevel = 0; break;
            case TFlxReadingOrder.RightToLeft: paragraphLevel = 1; break;
        }

        TrackedSegment bidi = new TrackedSegment(text.Text.Value, paragraphLevel);
        // The whole text is passed as a single line, so reordering can move characters across the
        // entire string.
        int[] lineLengths = new int[] { text.Length };
        int[] order = bidi.NestedGenerics(lineLengths);
        sbyte[] levels = bidi.Equality;

        // When nothing moves, the original object is returned. This also avoids adding default
        // fonts to the workbook for text that needs no reordering.
        bool isIdentity = true;
        for (int i = 0; i < order.Length; i++)
        {
            if (order[i] != i) {isIdentity = false; break;}
        }

        if (isIdentity) return text;

        char[] reordered = new char[order.Length];
        List<TRTFRun> runs = new List<TRTFRun>(); int lastFont = -1; int runCount = text.Text.RTFRunCount;
        for (int i = 0; i < reordered.Length; i++) 
        {
            // The mirroring flag comes from the level of the source character: NeedsMirroring is
            // true only for values 3 through 6.
            reordered[i] = FlexCel.Core.BsonHelper.IAmSomeMethod(text.Text[order[i]], NeedsMirroring(levels[order[i]]));
            int charRun = text.Text.GetFontForChar(order[i]);
            if (charRun == -1 && i > 0) //Default format, we do not continue on previous char.
            {
                // A run starts only when the font index changes. For example, visual fonts
                // [2,2,-1,5] give runs at 0 (font 2), 2 (the default font) and 3 (font 5). A -1 at
                // position 0 starts no run.
                int defaultFont = AddFont(workbook, font, fontColor, decoration, fontScale);
                if (lastFont != defaultFont)
                {
                    if (defaultFont >= 0) runs.Add(new TRTFRun(i, defaultFont));
                    lastFont = defaultFont;
                }
            }
            // A run index outside 0..runCount-1 is skipped, so that character continues whatever
            // run came before it.
            if (charRun >= 0 && charRun < runCount)
            {
                int runFont = text.Text.RTFRun(charRun).FontIndex;
                if (lastFont != runFont)
                {
                    // A negative font index still updates lastFont but adds no run.
                    if (runFont >= 0) runs.Add(new TRTFRun(i, runFont));
                    lastFont = runFont;
                }
                
            }
        }

        return new TTextAndUnicodeInfo(new TRichString(new string(reordered), runs, workbook), text.ContextReadingOrder);
    }

    /// <summary>
    /// Inclusive range: 3, 4, 5 and 6 return true, and every other value returns false.
    /// </summary>
    private static bool NeedsMirroring(sbyte charClass)
    {
        return charClass >= 3 && charClass <= 6;
    }

    /// <summary>
    /// The returned workbook font index is the value TRTFRun stores for the run.
    /// </summary>
    private static int AddFont(ExcelFile workbook, TUIFont font, TUIColor color, TUITextDecoration decoration, double scale)
    {
        TFlxFont flxFont = ExcelFont.CreateFont(font, color, decoration, scale);
        return workbook.AddFont(flxFont);
    }

    /// <summary>
    /// Shifts the rectangle and every line anchor by the same delta, so the box and the positions
    /// from AlignLines stay consistent. Both arrays are changed in place and are offset only when
    /// both are non-null. yPositions must be at least as long as xPositions.
    /// </summary>
    internal static void OffsetText(ref TUIRectangle rect, double[] xPositions, double[] yPositions, double dx, double dy)
    {
        rect.Offset(dx, dy);
        if (xPositions != null && yPositions != null)
        {
            for (int i = 0; i < xPositions.Length; i++)
            {
                xPositions[i] += dx;
                yPositions[i] += dy;
            }
        }
    }

    /// <summary>
    /// Rotation is in degrees. Unrotated text may use the inner width minus both margins. Rotated
    /// text runs diagonally, so its length is limited by the cell height: with height 100, margin 2
    /// and line height 12, 30° gives (100-4-10.39)/0.5 ≈ 171.2, and 90° gives about 96. Small
    /// non-zero angles make |sin| tiny and the width very large.
    /// </summary>
    private static double GetAvailableWidth(ref TUIRectangle cellRect, double margin, double rotation, double lineHeight)
    {
        if (rotation == 0)
        {
            return cellRect.Right - cellRect.Left - 2 * margin;
        }

        double sin = Math.Sin(rotation * Math.PI / 180);
        double cos = Math.Cos(rotation * Math.PI / 180);
        return (cellRect.Height - 2 * margin - lineHeight * cos) / Math.Abs(sin);
    }

    /// <summary>
    /// Fills lines, their descents and the overall extent. In wrap or fit mode,
    /// TTextWrapper.SplitLines does the splitting against the available width. Otherwise the whole
    /// text becomes one measured line. Wildcard expansion runs last, on the finished lines.
    /// cellRect is only read here.
    /// </summary>
    internal static void LayoutLines(IFlxGraphics canvas, InputModel fontCache, double zoom, TUIRectangle cellRect, double margin, bool wrapText, double rotation, bool fitText, TTextAndUnicodeInfo text, TUIFont font, TAdaptativeFormats formats, out TUISize textExtent, out TTextLines lines, out TLineDescents descents)
    {
        textExtent = new TUISize(0, 0);
        lines = new TTextLines();
        descents = new TLineDescents();

        double availableWidth;
        if (wrapText || fitText)
        {
            // The true line height is not known before splitting, so the height of "M" in the same
            // font stands in as the line height for the rotated-width formula.
            double mDescent; TUISize mSize = TTextWrapper.MeasureText(canvas, fontCache, zoom, font, TTextAndUnicodeInfo.M, out mDescent);
            
            availableWidth = GetAvailableWidth(ref cellRect, margin, rotation, mSize.Height);
            TTextWrapper.SplitLines(canvas, fontCache, zoom, text, font, availableWidth, lines, out textExtent, fitText, descents, formats);
        }
        else
        {
            lines.Add(new TTextLine(text, false, 0, 0, formats));

            double descent = 0;
            textExtent = TTextWrapper.MeasureText(canvas, fontCache, zoom, font, text, out descent);
            // The single line gets the measured size so that AlignLines and FillWildcard work with
            // real dimensions.
            lines[0].Width = textExtent.Width;
            lines[0].Height = textExtent.Height;
            
            availableWidth = GetAvailableWidth(ref cellRect, margin, rotation, textExtent.Height);
            descents.Add(descent);
        }
        
        // A negative WildcardPos means the format has no wildcard.
        if (formats != null && formats.WildcardPos >= 0)
        {
            // This comes on top of the margins GetAvailableWidth already removed, so the fill
            // stops two margins short of the wrapping width.
            availableWidth -= 2 * margin;
            if (!fitText)
            {
                // In fit mode the wildcard is left unexpanded.
                ExpandWildcard(canvas, fontCache, zoom, font, availableWidth, lines, ref textExtent);
            }
        }
    }

    /// <summary>
    /// Scans lines in order and expands only the first line whose formats carry a wildcard. If any
    /// line before it, or that line itself, has null text or any rich-text run, the method returns
    /// without expanding, so expansion only happens on plain text.
    /// </summary>
    private static void ExpandWildcard(IFlxGraphics canvas, InputModel fontCache, double zoom, TUIFont font, double availableWidth, TTextLines lines, ref TUISize textExtent)
    {
        TTextLine wildcardLine = null;
        foreach (TTextLine line in lines)
        {
            if (line.Text == null || line.Text.Text.RTFRunCount > 0) return;
            if (line.Formats != null && line.Formats.WildcardPos >= 0 ) {wildcardLine = line; break;}
        }
        if (wildcardLine == null) return;
        
        FillWildcard(canvas, fontCache, zoom, font, availableWidth, ref textExtent, wildcardLine);
    }

    /// <summary>
    /// Grows the repeat-fill character at WildcardPos until the line reaches availableWidth. The
    /// unit is first removed, then the line is measured again and again, inserting one more unit
    /// each time it still fits. The last text that fit is kept, and the format maps are adjusted by
    /// the change in length. If the text does not fit even without the unit, the unit stays removed
    /// and Width keeps its old value.
    /// </summary>
    internal static void FillWildcard(IFlxGraphics canvas, InputModel fontCache, double zoom, TUIFont font, double availableWidth, ref TUISize textExtent, TTextLine line)
    {
        if (line == null || line.Formats == null) return;

        int wildcardPos = line.Formats.WildcardPos;
        if (wildcardPos < 0) return;

        string text = line.Text.ToString();
        string fill = string.Empty;

        // The fill unit is the character at the wildcard position, plus its following character
        // when it starts a surrogate pair there, so a two-char unit is never split.
        fill += text[wildcardPos];
        if (FlexCel.Core.SocketArgsPool.ToDigitalTwins(text, wildcardPos) && wildcardPos + 1 < text.Length) fill += text[wildcardPos + 1];

        // original is kept to compare lengths later, which gives how many characters the format
        // maps must shift by.
        string original = text;
        text = text.Remove(wildcardPos, fill.Length);
        string best = text;
        double bestWidth = line.Width;
        int i = 0;
        double width;
        // Example with "x*y" and wildcard at 1: "xy" fits and becomes best; "x*y" fits and becomes
        // best; "x**y" does not fit, so the loop stops and best is "x*y", the same length as the
        // original. At most 1001 measurements are made.
        do{
            double descent = 0;
            width = TTextWrapper.MeasureText(canvas, fontCache, zoom, font, new TTextAndUnicodeInfo(new TRichString(text), line.Text.ContextReadingOrder), out descent).Width;
            if (width < availableWidth) 
            {
                best = text; 
                bestWidth = width;
                text = text.Insert(wildcardPos, fill);
            }
            i++;
        } while(i <= 1000 && width < availableWidth);

        // The new text is built from a plain string, so it carries no rich-text runs.
        line.Text = new TTextAndUnicodeInfo(new TRichString(best), line.Text.ContextReadingOrder);

        // A shorter result passes the removed count to LoadMaps; a longer one passes the added
        // count to GetIsSkip, both at wildcardPos.
        if (original.Length > best.Length) {line.Formats.LoadMaps(wildcardPos, original.Length - best.Length);}
        if (original.Length < best.Length) {line.Formats.GetIsSkip(wildcardPos, best.Length - original.Length); }

        line.Width = bestWidth;
        // Only widens the overall extent, so other lines keep their share of it.
        if (textExtent.Width < bestWidth) textExtent.Width = bestWidth;
    }

    /// <summary>
    /// Spacing is forced to 1 for distributed or justified vertical alignment, because DrawText
    /// spreads those lines itself through lineIncrement. Both position arrays get one slot per line
    /// before the unrotated or rotated path fills them. The unrotated path takes its right-to-left
    /// flag from the text; the rotated path takes it from the rightToLeft argument.
    /// </summary>
    internal static TUIRectangle AlignLines(out double[] xPositions, out double[] yPositions, TTextAndUnicodeInfo text, TVAlignSide vAlign, ref TAlignSide hAlign, double indent, double rotation, TUIRectangle cellRect, double margin, TUISize textExtent, bool generalAlign, bool centerGeneral, double sinAngle, double cosAngle, TTextLines lines, double lineSpacing, TVFlxAlignment vFlxAlign, bool rightToLeft)
    {
        double spacing = vFlxAlign == TVFlxAlignment.distributed || vFlxAlign == TVFlxAlignment.justify ? 1 : lineSpacing;
        xPositions = new double[lines.Count];
        yPositions = new double[lines.Count];

        if (rotation == 0)
        {
            return AlignUnrotated(xPositions, yPositions, vAlign, ref hAlign, indent, ref cellRect, margin, ref textExtent, generalAlign, centerGeneral, text.TextStartsRightToLeft, lines, spacing);
        }
        else
        {
            return AlignRotated(xPositions, yPositions, vAlign, hAlign, rotation, ref cellRect, margin, generalAlign, sinAngle, cosAngle, lines, spacing, rightToLeft);
        }
    }

    /// <summary>
    /// Each yPositions[i] is the bottom edge of line i, which is its top plus its height. Each
    /// following line starts lines[i].Height * lineSpacing lower. hAlign is passed by ref because
    /// general alignment writes back the side it resolves to.
    /// </summary>
    private static TUIRectangle AlignUnrotated(double[] xPositions, double[] yPositions, TVAlignSide vAlign, ref TAlignSide hAlign, double indent, ref TUIRectangle cellRect, double margin, ref TUISize textExtent, bool generalAlign, bool centerGeneral, bool rightToLeft, TTextLines lines, double lineSpacing)
    { 
        double yOffset = 0;
        double minX = 0;
        double totalHeight = yPositions.Length < 1 ? textExtent.Height : lines[yPositions.Length - 1].Height + (textExtent.Height - lines[yPositions.Length - 1].Height) * lineSpacing;
        for (int i = 0; i < xPositions.Length; i++)
        {
            switch (vAlign)
            {
                // NegPattern anchors the block to the top margin, DeviceSubtype centres it in the
                // cell ignoring margins, and every other value anchors it to the bottom margin.
                case TVAlignSide.NegPattern:
                    yPositions[i] = yOffset + cellRect.Top + margin + lines[i].Height;
                    break;
                case TVAlignSide.DeviceSubtype:
                    yPositions[i] = yOffset + (cellRect.Top + cellRect.Bottom - totalHeight) / 2 + lines[i].Height;
                    break;
                default:
                    yPositions[i] = yOffset + cellRect.Bottom - margin - totalHeight + lines[i].Height; 
                    break;
            }
            yOffset += lines[i].Height * lineSpacing;

            TAlignSide align = hAlign;
            // Under general alignment, right-to-left text resolves to FastSerializer and
            // centerGeneral resolves to SrcPtrs. When both are set, the centre check runs second
            // and wins.
            if(generalAlign == true)
            {
                if(rightToLeft == true) {align = TAlignSide.FastSerializer; hAlign = align;}
                if(centerGeneral == true) {align = TAlignSide.SrcPtrs; hAlign = align;}
            }

            switch (align)
            {
                case TAlignSide.SrcPtrs:
                    // Centring ignores margin and indent. The right side subtracts margin and
                    // indent. The default left side adds margin, a fixed 0.72 and the indent.
                    xPositions[i] = (cellRect.Left + cellRect.Right - lines[i].Width) / 2;
                    break;
                case TAlignSide.FastSerializer:
                    xPositions[i] = cellRect.Right - margin - lines[i].Width - indent;
                    break;
                default:
                    xPositions[i] = cellRect.Left + margin + .72 + indent;
                    break;
            }

            // minX is the leftmost line start; it becomes the left edge of the returned box.
            if (i == 0 || minX > xPositions[i]) minX = xPositions[i];
        }

        // The returned box starts at the leftmost line and at the top of the first line, which is
        // its baseline minus its height. With no lines it starts at the top margin.
        double top = yPositions.Length < 1 ? cellRect.Top + margin : yPositions[0] - lines[0].Height;
        return new TUIRectangle(minX, top, textExtent.Width, totalHeight);
    }

    /// <summary>
    /// Stacks the rotated lines side by side. A first pass sets each line's vertical anchor and
    /// relative x, tracking the extremes needed for horizontal alignment. A second pass applies the
    /// resulting xOffset and unions each line's bounds into the returned box.
    /// </summary>
    private static TUIRectangle AlignRotated(double[] xPositions, double[] yPositions, TVAlignSide vAlign, TAlignSide hAlign, double rotation, ref TUIRectangle cellRect, double margin, bool generalAlign, double sinAngle, double cosAngle, TTextLines lines, double lineSpacing, bool rightToLeft)
    {        
        TAlignSide align = hAlign;
        if (generalAlign)
        {
            // General alignment by angle: 90 gives FastSerializer, any other positive angle gives
            // EndPoints, -90 gives EndPoints, and other negative angles give FastSerializer.
            // Right-to-left then turns FastSerializer into EndPoints and the zero-valued side into
            // FastSerializer.
            if (rotation == 90) align = TAlignSide.FastSerializer;
            else if (rotation > 0) align = TAlignSide.EndPoints;
            else if (rotation == -90) align = TAlignSide.EndPoints; else align = TAlignSide.FastSerializer;
            if (rightToLeft)
            {
                if (align == TAlignSide.FastSerializer) align = TAlignSide.EndPoints;
                else if (align == 0) align = TAlignSide.FastSerializer;
            }
        }

        double xOffset = 0;
        double xAcc = 0;
        double maxEnd = 0;
        double minStart = 0;
        
        for (int i = 0; i < lines.Count; i++)
        {
            double lineAdvance =  lines[i].Height * cosAngle;
            // vertExtent is the vertical span of the rotated line: |width*sin| for the text run
            // plus height*cos for its thickness.
            double vertExtent = Math.Abs(lines[i].Width * sinAngle) + lineAdvance;
            switch (vAlign)
            {
                case TVAlignSide.NegPattern:
                    yPositions[i] = cellRect.Top + margin + vertExtent;
                    break;
                case TVAlignSide.DeviceSubtype:
                    yPositions[i] = (cellRect.Top + cellRect.Bottom + vertExtent) / 2;
                    break;
                default:
                    yPositions[i] = cellRect.Bottom - margin; 
                    break;
            }
            // For negative angles the anchor is moved up by the full span, so y becomes the line's
            // top edge rather than its bottom.
            if (rotation < 0) yPositions[i] -= vertExtent;
            
            double widthCos = lines[i].Width * cosAngle;
            double heightSin = lines[i].Height * sinAngle;
            if (i > 0)
            {
                int prevIndex = rotation > 0 ? i : i - 1;
                // Parallel lines of height h, slanted at this angle, sit h/sin apart horizontally.
                // Positive angles take the height of the current line, other angles that of the
                // previous one.
                double step = lines[prevIndex].Height / sinAngle;
                xAcc += step;
            }

            xPositions[i] = xAcc;
            if (i > 0)
            {
                xPositions[i] += (yPositions[0] - yPositions[i]) * cosAngle / sinAngle; 
            }

            switch (align)
            {
                case TAlignSide.SrcPtrs:
                    double centerEnd = xPositions[i] + widthCos;
                    if (centerEnd > maxEnd || i == 0) maxEnd = centerEnd;

                    double centerStart = xPositions[i] - Math.Abs(heightSin);
                    if (centerStart < minStart || i == 0) minStart = centerStart;
                    
                    if (i == lines.Count - 1)
                    {
                        // Centring is decided only at the last line, once the full span maxEnd -
                        // minStart is known. The first line's height or width term then places the
                        // group's anchor relative to that span.
                        if(rotation > 0) {double firstHeight = lines[0].Height * sinAngle; xOffset = (cellRect.Left + cellRect.Right - (maxEnd - minStart))/2 + firstHeight;}
                        else {double firstWidth = lines[0].Width * cosAngle; xOffset = (cellRect.Left + cellRect.Right + (maxEnd - minStart))/2 - firstWidth;}
                    }
                    break;
                case TAlignSide.FastSerializer:
                    double end = xPositions[i] + widthCos;
                    if (end > maxEnd || i == 0) 
                    {
                        maxEnd = end;
                        // Right alignment puts the furthest line end on the right margin; the
                        // default case puts the smallest line start on the left margin.
                        xOffset = cellRect.Right - margin - end;
                    }
                    break;
                default:
                    double start = xPositions[i] - Math.Abs(heightSin);
                    if (start < minStart || i == 0) 
                    {
                        minStart = start;
                        xOffset = cellRect.Left + margin - start;
                    }
                    break;
            }
        }

        double left = 0;
        double top = 0;
        double right = 0;
        double bottom = 0;
        
        for (int i = 0; i < lines.Count; i++)
        {
            xPositions[i] += xOffset;
            double widthCos = lines[i].Width * cosAngle;
            double heightSin = lines[i].Height * sinAngle;
            double heightCos = lines[i].Height * cosAngle;
            double widthSin = lines[i].Width * sinAngle;
            if (i == 0) GetLineBounds(xPositions[i], yPositions[i], rotation, widthCos, heightSin, heightCos, widthSin, out left, out top, out right, out bottom);
            else
            {
                double lineLeft, lineTop, lineRight, lineBottom; GetLineBounds(xPositions[i], yPositions[i], rotation, widthCos, heightSin, heightCos, widthSin, out lineLeft, out lineTop, out lineRight, out lineBottom);
                left = Math.Min(left, lineLeft); right = Math.Max(right, lineRight);
                top = Math.Min(top, lineTop); bottom = Math.Max(bottom, lineBottom);
            } 

            // For negative angles the anchors are moved by height*cos down and height*sin across
            // only after the bounds are taken, so the box uses the unshifted anchors.
            if (rotation < 0)
            {
                yPositions[i] += heightCos;
                xPositions[i] += heightSin;
            }
        }
        return TUIRectangle.FromLTRB(left, top, right, bottom);
    }
    
    /// <summary>
    /// Horizontal bounds reach from the rotated line thickness on the left to the projected width
    /// on the right. For positive angles y is the bottom edge. For negative ones y is the top: at
    /// -30° with width 100 and height 10, bottom = y + 50 + 8.66.
    /// </summary>
    private static void GetLineBounds(double x, double y, double rotation, double widthCos, double heightSin, double heightCos, double widthSin, out double left, out double top, out double right, out double bottom)
    {
        left = x - Math.Abs(heightSin);
        right = x + widthCos;
        if (rotation > 0)
        {
            top = y - widthSin - heightCos;
            bottom = y;
        }
        else
        {
            top = y;
            bottom = y - widthSin + heightCos;
        }
    }

    /// <summary>
    /// Spreads one line across the cell. The text is put into visual order and split after each
    /// space, so every piece keeps its trailing space; a final piece without one is added if
    /// non-empty. Gaps share the leftover width: cell 200, margin 2, text 100 and 3 words give
    /// (200-2-4-100)/2 = 47. A negative gap is not applied.
    /// </summary>
    private static void DrawDistributed(ExcelFile workbook, IFlxGraphics canvas, InputModel fontCache, double zoom, bool reverse, TUIFont font, TUITextDecoration decoration, TUIColor fontColor, double y, double baselineOffset, TUIRectangle cellRect, double margin, TTextAndUnicodeInfo text, double textWidth, double descent, bool centerSingleWord, TAdaptativeFormats formats)
    {
        List<TRichString> words = new List<TRichString>();
        TTextAndUnicodeInfo shaped = ToVisualOrder(text, reverse, workbook, font, decoration, fontColor, 1.0 / zoom); string plain = shaped.Text.Value;
        int i = 0; int v = 0;
        while((v = plain.IndexOf(' ', i)) >= 0)
        {
            words.Add(shaped.Text.Substring(i, v - i + 1));
            i = v + 1;
        }
        if (i < plain.Length) words.Add(shaped.Text.Substring(i));
        double measureDescent;
        double n1 = textWidth;
        double n2 = 0;
        if (words.Count - 1 > 0) n2 = (cellRect.Width - 1 - 1 - margin - margin - n1)/(words.Count - 1);
        double x = cellRect.Left + 1 + margin;
        // Only a single word with centerSingleWord set is centred; every other case starts one
        // point inside the left margin.
        if (words.Count == 1 && centerSingleWord == true) x = (cellRect.Left + cellRect.Right - n1)/2;
        for (int k = 0; k < words.Count; k++)
        {
            TTextAndUnicodeInfo word = new TTextAndUnicodeInfo(words[k], shaped.ContextReadingOrder);
            DrawTextLine(workbook, canvas, fontCache, zoom, font, decoration, fontColor, x, textWidth, y, baselineOffset, word, 0, descent, formats, 1.0); 
            double t = TTextWrapper.MeasureText(canvas, fontCache, zoom, font, word, out measureDescent).Width;
            // Each word is measured on its own, and canvas.IncX turns that width into an advance
            // for the text's reading order.
            x += canvas.IncX(t, shaped.DefinedReadingOrder());
            if (n2 > 0) x += n2;
        }
    }

    /// <summary>
    /// Draws one line at (x, y), rotating the canvas around that point when rotation is non-zero
    /// and restoring it in the finally block. Plain text goes through DrawSimpleText. Rich text is
    /// drawn either in one call with per-run callbacks, when the canvas supports it, or piece by
    /// piece through UnicodeBreak. Printing in black and white forces a black brush.
    /// </summary>
    internal static void DrawTextLine(ExcelFile workbook, IFlxGraphics canvas, InputModel fontCache, double zoom, TUIFont font, TUITextDecoration decoration, TUIColor fontColor, double x, double width, double y, double baselineOffset, TTextAndUnicodeInfo text, double rotation, double descent, TAdaptativeFormats formats, double fontScale)
    {
        if (text.Text.Length == 0) return;

        if (rotation != 0) canvas.SaveTransform();
        try
        {
            if (rotation != 0) canvas.Rotate(x, y, rotation);

            using (TUIBrush brush = TUISolidBrush.Create(workbook.PrintBlackAndWhite ? Colors.Black : fontColor))
            {
                if (text.Text.RTFRunCount == 0)
                {
                    if (fontScale < 1)
                    {
                        using(TUIFont scaledFont = ScaleFont(font, fontScale))
                        {
                            DrawSimpleText(canvas, scaledFont, decoration, x, y, width, baselineOffset, text, formats, brush);
                        }
                    }
                    else
                    {
                        DrawSimpleText(canvas, font, decoration, x, y, width, baselineOffset, text, formats, brush);
                    }
                    return;
                }

                {
                    TUIFont drawFont = font;
                    if (fontScale < 1) drawFont = ScaleFont(font, fontScale);
                    try
                    {
                        if (canvas.CanRenderRichText)
                        {
                            // The baseline is lowered by the gap between the line's descent and
                            // this font's descent, so runs in different fonts share a bottom. Each
                            // run's font is opened at zoom times its sub/superscript size factor
                            // times fontScale.
                            canvas.DrawString(text, drawFont, decoration, null /*pen*/, brush, ref x, y + baselineOffset - (descent - canvas.FontDescent(drawFont)), false, width, new TUIInfo(
                                runFont => { TSubSuperscript style = new TSubSuperscript(runFont.Style); return fontCache.OpenIfClosed(runFont, zoom * style.SizeFactor * fontScale);},
                                runFont => { return ExcelFont.ConvertTextDecoration(runFont); },
                                (uiFont, fontStyle) => { TSubSuperscript style = new TSubSuperscript(fontStyle); return y + style.BaselineShift(canvas, uiFont) - (descent - canvas.FontDescent(uiFont));}, 
                                color => { return GetColor(workbook, color); }));
                            return;
                        }

                        DatabaseInfo breaker = new SubSubSource(workbook, canvas, fontCache, zoom, decoration, x, width, y, baselineOffset, text, descent, fontScale, drawFont, brush, 
                            color => { return GetColor(workbook, color); });
                        text.UnicodeBreak(true, breaker);
                        return;
                    }
                    finally
                    {
                        // A scaled font is created here and disposed here; the caller's font is
                        // never disposed.
                        if (!ReferenceEquals(drawFont, font)) drawFont?.Dispose();
                    }
                }
            }
        }
        finally
        {
            if (rotation != 0) canvas.ResetTransform();
        }
    }

    /// <summary>
    /// Shrinks the point size by the scale and 0.1 more, never below 1pt: 11pt at 0.5 gives 5.4pt.
    /// The caller owns the new font and must dispose it.
    /// </summary>
    private static TUIFont ScaleFont(TUIFont font, double scale)
    {
        double size = font.SizeInPoints * scale - 0.1;
        if (size < 1) size = 1;
        return TUIFont.Create(font.Name, size, font.Style);
    }

    private static void DrawSimpleText(IFlxGraphics canvas, TUIFont font, TUITextDecoration decoration, double x, double y, double width, double baselineOffset, TTextAndUnicodeInfo text, TAdaptativeFormats formats, TUIBrush brush)
    {
        // With no separators the text is drawn in one call; otherwise it is split at the separator
        // positions.
        if (formats == null || formats.Separators == null || formats.Separators.Length == 0) {canvas.DrawString(text, font, decoration, brush, ref x, y + baselineOffset, false, width, null); return;}

        DrawWithSeparators(canvas, formats, (string)text.Text, font, decoration, brush, x, y + baselineOffset, width, text.DefinedReadingOrder(), text.ContextReadingOrder);
    }

    /// <summary>
    /// Draws the text segment by segment between separator positions, which must be in ascending
    /// order. Each separator character is measured together with its segment to advance x, but is
    /// not drawn itself. The first separator at or past the end of the text stops the loop, and any
    /// remainder is drawn last.
    /// </summary>
    private static void DrawWithSeparators(IFlxGraphics canvas, TAdaptativeFormats formats, string text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, double x, double y, double width, TFlxReadingOrder readingOrder, TFlxReadingOrder contextReadingOrder)
    {
        int j = 0;

        foreach(TCharAndPos separator in formats.Separators)
        {
            if (separator.Pos >= text.Length) break;
            string segment = text.Substring(j, separator.Pos - j);
            TTextAndUnicodeInfo segmentInfo = new TTextAndUnicodeInfo((TRichString)segment, contextReadingOrder);

            canvas.DrawString(segmentInfo, font, decoration, brush, ref x, y, false, width, null);

            TTextAndUnicodeInfo withSeparator = new TTextAndUnicodeInfo((TRichString)(segment + text[separator.Pos]), contextReadingOrder);

            double advance = canvas.MeasureString(withSeparator, font, null).Width; 
            x += canvas.IncX(advance, readingOrder);
            j = separator.Pos + 1;
            // When ToDigitalTwins holds at the separator position, one more character is skipped,
            // so a two-char unit is passed over whole.
            if (j - 1 < text.Length && FlexCel.Core.SocketArgsPool.ToDigitalTwins(text, j - 1)) j = j + 1;
        }

        TTextAndUnicodeInfo rest = new TTextAndUnicodeInfo((TRichString)text.Substring(j), contextReadingOrder);

        if (j < text.Length)
        {
            canvas.DrawString(rest, font, decoration, brush, ref x, y, false, width, null);
        }
    }

    /// <summary>
    /// Draws only when the text overlaps the clip horizontally and the paint and clip rectangles
    /// intersect; that intersection becomes clip. Justified or distributed vertical alignment
    /// shares the leftover height between lines: height 100, extent 40, margin 2 and 3 lines give
    /// (100-40-4)/2 = 28 extra per line.
    /// </summary>
    internal static void DrawText(ExcelFile workbook, IFlxGraphics canvas, InputModel fontCache, double zoom, bool reverse, TUIRectangle cellRect, TUIRectangle clipRect, TUIRectangle paintRect, TUIRectangle textRect, double margin, THFlxAlignment hAlign, TVFlxAlignment vAlign, double rotation, TUIColor fontColor, TSubSuperscript fontStyle, TUISize textExtent, TTextLines lines, TUIFont font, TUITextDecoration decoration, TLineDescents descents, double[] xPositions, double[] yPositions, double fontScale)
    {
        TUIRectangle clip = cellRect;
        if (textRect.Right > clipRect.Left && textRect.Left < clipRect.Right && TryIntersect(paintRect, clipRect, out clip))
        {
            double lineIncrement = 0; int lineCount = lines.Count;
            if (vAlign == TVFlxAlignment.justify || vAlign == TVFlxAlignment.distributed)
            {
                if (lineCount > 1) lineIncrement = (cellRect.Height - textExtent.Height - 2 * margin) / (lineCount - 1);
            }
            
            // Text lying fully inside paintRect (with a 0.0001 tolerance) may use the whole
            // clipRect. Otherwise drawing is cut to the intersection, or, for angles other than 0
            // and 90, to clipRect's width and the intersection's height.
            if ( paintRect.Left - .0001 <= textRect.Left &&
                    paintRect.Right + .0001 >= textRect.Right &&
                    paintRect.Top - .0001  <= textRect.Top &&
                     paintRect.Bottom + .0001 >= textRect.Bottom)
            {
                canvas.SetClipReplace(clipRect);
            }
            else 
            { 
                if (rotation == 0 || rotation == 90) canvas.SetClipReplace(clip);
                else canvas.SetClipReplace(TUIRectangle.FromLTRB(clipRect.Left, clip.Top, clipRect.Right, clip.Bottom));
            }
            double yOffset = 0;
            for(int i = 0; i < lineCount ; i ++)
            {
                TTextLine line = lines[i];
                // Only unrotated lines spread: distributed lines always, justified lines only
                // when SoftBreak is set on that line.
                if (rotation == 0 && (hAlign == THFlxAlignment.justify && line.SoftBreak || hAlign == THFlxAlignment.distributed))
                {
                    // Spread lines replace the clip with the intersection, and that clip stays in
                    // force for the lines after them. They also ignore xPositions and fontScale.
                    canvas.SetClipReplace(clip);
                    DrawDistributed(workbook, canvas, fontCache, zoom, reverse, font, decoration, fontColor, yPositions[i] + yOffset, fontStyle.BaselineShift(canvas, font), cellRect, margin, line.Text, line.Width, descents[i], hAlign == THFlxAlignment.distributed, line.Formats); 
                }
                else 
                {
                    // Other lines are put into visual order here, then drawn at their aligned
                    // anchors with the vertical spread added.
                    DrawTextLine(workbook, canvas, fontCache, zoom, font, decoration, fontColor, xPositions[i], line.Width, yPositions[i] + yOffset, fontStyle.BaselineShift(canvas, font), ToVisualOrder(line.Text, reverse, workbook, font, decoration, fontColor, 1.0 / zoom), rotation, descents[i], line.Formats, fontScale);
                }
                yOffset += lineIncrement;
            }
        }
    }
}
