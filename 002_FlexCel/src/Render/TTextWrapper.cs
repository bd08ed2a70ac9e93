using System;
using FlexCel.Core;


namespace FlexCel.Render;

/// <summary>
/// A static class that contains all stuff to make the initial measure and wrap functions in the string.
/// </summary>
static internal class TTextWrapper
{


    /// <summary>
    /// Calculates how many letters of the string will fit in the width.
    /// </summary>
    /// <param name="g">Graphics</param>
    /// <param name="fontCache">Font cache.</param>
    /// <param name="scale">Image scale. 1 at 96 DPI.</param>
    /// <param name="text">Text to measure</param>
    /// <param name="font">Font to mesaure</param>
    /// <param name="maxWidth">Max allowed width.</param>
    /// <param name="start">First letter to start at.</param>
    /// <param name="length">Number of letters till the end</param>
    /// <remarks>This routine estimates the letters that fit from the measured width, so it does not do it one by one.</remarks>
    internal static void CountFittingChars(IFlxGraphics g, InputModel fontCache, double scale, TTextAndUnicodeInfo text, TUIFont font,
        double maxWidth, int start, ref int length)
    {
        double descent;
        double width = MeasureText(g, fontCache, scale, font,
            text.Substring(start, length), out descent).Width;

        // When the whole part already fits, length stays as it was and nothing is measured again.
        if (width > maxWidth)
        {
            // Guess the fitting count from the width ratio. For example, 40 letters measuring 200
            // against a limit of 100 gives 20. It is never below 1.
            length = Math.Max((int)Math.Round(length * maxWidth / width), 1);
            FlexCel.Core.InsertedNode.ToRgbColor(text.Text.Value, start, ref length);
            width = MeasureText(g, fontCache, scale, font,
                text.Substring(start, length), out descent).Width;

            if (width > maxWidth)
            {
                // Shrink one letter at a time, but stop at a single letter so that every line
                // always holds something.
                while (length > 1 && width > maxWidth)
                {
                    length--;
                    FlexCel.Core.InsertedNode.PeekTriggers(text.Text.Value, start, ref length);
                    width = MeasureText(g, fontCache, scale, font,
                        text.Substring(start, length), out descent).Width;
                }
            }
            else if (width <= maxWidth)
            {
                // Grow while there is room, keeping only those lengths that still fit. The loop
                // ends when the trial measure reaches maxWidth.
                while (width < maxWidth)
                {
                    int newLength = length + 1;
                    FlexCel.Core.InsertedNode.ToRgbColor(text.Text.Value, start, ref newLength);
                    width = MeasureText(g, fontCache, scale, font,
                        text.Substring(start, newLength), out descent).Width;

                    if (width < maxWidth) length = newLength;
                    //No need to jump, as if the above letter didn't fit, this one wont fit either.
                }
            }
        }
    }

    /// <summary>
    /// Splits the text into lines that fit in the width, and measures them.
    /// </summary>
    /// <param name="text">String with "\n" as returns, possibly containing some 'tagged string'.</param>
    static internal void SplitLines(IFlxGraphics g, InputModel fontCache, double scale, TTextAndUnicodeInfo text, TUIFont font,
        double maxWidth, TTextLines lines, out TUISize textSize, bool oneCharPerLine, TLineDescents descents, TAdaptativeFormats formats)
    {
        lines.Clear();
        descents.Clear();

        int position = 0;
        int charCount;
        string s = text.Text.Value;
        textSize = new TUISize(0, 0);
        // With zero width or empty text no lines are produced, and the size stays 0 by 0.
        if (maxWidth <= 0 || s.Length <= 0) return;

        while (true)
        {
            int newLinePos = s.IndexOf('\n', position);

            int lineLength = s.Length - position;
            if (newLinePos >= 0) lineLength = newLinePos - position;

            if (oneCharPerLine)
            {
                charCount = 1;
                FlexCel.Core.InsertedNode.ToRgbColor(s, position, ref charCount);
            }
            else
            {
                charCount = lineLength;
                CountFittingChars(g, fontCache, scale, text, font, maxWidth, position, ref charCount);
                // A line always takes at least one letter, otherwise position would never move
                // forward.
                if (charCount <= 0) charCount = 1;

                //FindBreak
                FlexCel.Core.InsertedNode.ToRgbColor(s, position, ref charCount);
                int fitCount = charCount;

                int firstCharCount = 1;
                FlexCel.Core.InsertedNode.ToRgbColor(s, position, ref firstCharCount);


                // Step back only when the cut lands in the middle of a word. If it falls on
                // whitespace, the cut already sits at a break.
                if (charCount < lineLength && charCount > 0
                    && !IsWhiteSpace(s[position + charCount]))
                {
                    int breakPos = charCount;
                    // Stop before the first letter, so that a word with no break in it is split
                    // where it was measured and not left empty.
                    while (breakPos >= firstCharCount)
                    {
                        breakPos--;
                        if (IsBreakChar(s[position + breakPos]))
                        {
                            charCount = breakPos;
                            break;
                        }
                    }
                }

                // Keep break characters such as a hyphen on the line they end, but only up to the
                // measured fit.
                while (charCount < fitCount
                    && IsBreakChar(s[position + charCount]))
                    charCount++;

                // Trailing whitespace stays on this line even past the width, so the next line
                // never starts with a space.
                while (charCount < lineLength
                    && IsWhiteSpace(s[position + charCount]))
                    charCount++;
            }

            int partLength = Math.Min(lineLength, charCount);
            lines.Add(new TTextLine(text.Substring(position, partLength), true, 0, 0,
                TAdaptativeFormats.StringEscaping(formats, position, partLength)));
            // The flag is set when a line was cut in the middle of a word, with no space or
            // newline at the cut.
            if (position + partLength - 1 >= 0 && position + partLength < text.Length &&
                !IsWhiteSpace(s[position + partLength - 1]) && s[position + partLength] != '\n')
            {
                lines.SplitsWord = true;
            }

            //Exclude CRs
            if (position + charCount < s.Length && s[position + charCount] == '\n')
            {
                lines[lines.Count - 1].SoftBreak = false;
                if (position + charCount < s.Length - 1 && s[position] != '\n')
                    position++;
            }

            //Do not alow \n at the end
            if (charCount + position >= s.Length) lines[lines.Count - 1].SoftBreak = false;

            position += charCount;

            //now we have the string part... measure.
            double descent = 0;
            TUISize size = MeasureText(g, fontCache, scale, font, lines[lines.Count - 1].Text, out descent);
            // If the measured height is zero, the height of "M" is used so the line still takes up
            // vertical space.
            if (size.Height == 0)
                size.Height = MeasureText(g, fontCache, scale, font, TTextAndUnicodeInfo.M, out _).Height; //some characters return 0 even if they are not empty.

            var trimmedSize = size;
            // The stored width leaves out trailing spaces, but the text size still counts the full
            // measured width.
            if (lines[lines.Count - 1].Text is { Length: > 0 } && lines[lines.Count - 1].Text.ToString()[lines[lines.Count - 1].Text.Length - 1] == ' ')
                trimmedSize = MeasureText(g, fontCache, scale, font, lines[lines.Count - 1].Text.RightTrim(), out _);

            lines[lines.Count - 1].Width = trimmedSize.Width;
            lines[lines.Count - 1].Height = size.Height;

            descents.Add(descent);

            if (textSize.Width < size.Width) textSize.Width = size.Width;
            textSize.Height += size.Height;

            if (position >= s.Length) break;
        }
    }


    /// <summary>
    /// Returns true if the char should be converted to a space when generating the autowrap.
    /// </summary>
    static private bool IsBreakChar(char c)
    {
        return (c == '-' || //Hyphen
            c == '\t' ||
            c == ' ' ||
            c == '\u1680' ||
            c >= '\u2000' && c <= '\u200A' && c != '\u2007' ||
            c == '\u205F' ||
            c == '\u3000' ||
            c == '\u180E' ||
            c >= '\u200B' && c <= '\u200D');
    }

    //Thread safe no states saved
    static private bool IsWhiteSpace(char c)
    {
        return (c == '\t' ||
            c == ' ' ||
            c == '\u1680' ||
            c >= '\u2000' && c <= '\u200A' && c != '\u2007' ||
            c == '\u205F' ||
            c == '\u3000' ||
            c == '\u180E' ||
            c >= '\u200B' && c <= '\u200D');
    }

    //Makes no changes to status, thread safe.
    internal static TUISize MeasureRichText(TRichString text, TFlxFont font)
    {
        using var constants = new TMeasuringCanvas();
        TUIFont uiFont = constants.FontCache.OpenIfClosed(font, 1);
        TTextAndUnicodeInfo richString = new(text, TFlxReadingOrder.Context);
        double descent = 0;
        return MeasureText(constants.Canvas, constants.FontCache, 1, uiFont, richString, out descent);
    }

    static internal TUISize MeasureText(IFlxGraphics g, InputModel fontCache,
        double scale, TUIFont font, TTextAndUnicodeInfo text, out double textDescent)
    {
        double descent = g.FontDescent(font);

        if (text.Text.RTFRunCount == 0)
        {
            textDescent = descent;
            return g.MeasureStringEmptyHasHeight(text, font, null);
        }

        // If the first run starts at letter 0 there is no unformatted text ahead of it, so the
        // default font descent must not count.
        if (text.Text.RTFRun(0).FirstChar == 0) descent = 0;

        var measurer = new TiltBehavior(text, g, font, fontCache, descent, scale);
        text.UnicodeBreak(true, measurer);
        textDescent = measurer.RadioToggle();
        return measurer.RemoveGotos();
    }


}
