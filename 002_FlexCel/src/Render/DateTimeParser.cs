/*
 * Breaks a text into lines that fit a given width and measures each line. ParsePart walks the text
 * one line at a time: it stops at each '\n', uses ToBsonValue to find how many characters fit,
 * then moves the break back to the last space or dash so words stay whole. AlterUrl does all
 * measuring, either directly through the canvas or through an XrdsNode for rich-text runs. The
 * lines collection and the descents list are filled in step, one entry per line, and are cleared
 * at the start of each call.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal static class DateTimeParser
    {
        /// <summary>
        /// Narrows charCount so that the text from start fits maxWidth. It starts with a guess that
        /// scales the count by the ratio of the widths, then corrects it one character at a time.
        /// For example, 100 characters measuring 500 with maxWidth 200 give a first guess of 40. If
        /// the text already fits, charCount is left unchanged.
        /// </summary>
        internal static void ToBsonValue(IFlxGraphics canvas, ArraySeq fontCache, double zoom, TTextAndUnicodeInfo text, TUIFont font, double maxWidth, int start, ref int charCount)
        {
            double descent;
            double width = AlterUrl(canvas, fontCache, zoom, font, text.Substring(start, charCount), out descent).Width;

            if (width > maxWidth)
            {
                // Math.Max keeps the guess at one character or more, so a very narrow width cannot
                // yield zero.
                charCount = Math.Max((int)Math.Round(charCount * maxWidth / width), 1);
                FakePolicy2.ThenOutputIs(text.Text.Value, start, ref charCount);
                width = AlterUrl(canvas, fontCache, zoom, font, text.Substring(start, charCount), out descent).Width;

                if (width > maxWidth)
                {
                    // The guess is still too wide, so shrink by one character at a time, never
                    // below one.
                    while (charCount > 1 && (width > maxWidth))
                    {
                        charCount-=1;
                        FakePolicy2.Unindent(text.Text.Value, start, ref charCount);
                        width = AlterUrl(canvas, fontCache, zoom, font, text.Substring(start, charCount), out descent).Width;
                    }
                }
                else
                {
                    // The guess fits, so try one more character at a time and keep it only while
                    // the text stays narrower than maxWidth. The loop ends at the first candidate
                    // that does not fit.
                    while (width < maxWidth)
                    {
                        int newCount = charCount + 1;
                        FakePolicy2.ThenOutputIs(text.Text.Value, start, ref newCount);
                        width = AlterUrl(canvas, fontCache, zoom, font, text.Substring(start, newCount), out descent).Width;

                        if (width < maxWidth)
                        {
                            charCount = newCount;
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Fills lines and descents with one entry per output line, and returns the widest line
        /// width and the sum of line heights in totalSize. Zero width or empty text leaves both
        /// lists empty and the size at 0,0.
        /// </summary>
        internal static void ParsePart(IFlxGraphics canvas, ArraySeq fontCache, double zoom, TTextAndUnicodeInfo text, TUIFont font, double maxWidth, AppBase lines, out TUISize totalSize, bool oneCharPerLine, ProxyBehavior descents, TAdaptativeFormats formats)
        {
            lines.Clear();
            descents.Clear();
            int start = 0;
            int len = 0;
            string str = text.Text.Value;
            totalSize = new TUISize(0, 0);
            if (maxWidth <= 0 || str.Length <= 0) return;

            do
            {
                // maxLen is the number of characters up to the next '\n', or up to the end of the
                // text, so a line never crosses a hard break.
                int eol = str.IndexOf('\n', start);
                int maxLen = str.Length - start;
                if (eol >= 0) maxLen = eol - start;
                if (oneCharPerLine)
                {
                    len = 1;
                    FakePolicy2.ThenOutputIs(str, start, ref len);
                }
                else
                {

                    len = maxLen; //If we are here, len <= maxLen.
                    ToBsonValue(canvas, fontCache, zoom, text, font, maxWidth, start, ref len);

                    //Forget about it, we can't fit a single word. Just add 1 character and go.
                    //We can't put 0, or we could enter in an infinite loop.
                    if (len <= 0) len = 1;

                    FakePolicy2.ThenOutputIs(str, start, ref len);

                    //words can't be split across several lines.
                    int wrapLen = len;

                    int firstCharLen = 1;
                    FakePolicy2.ThenOutputIs(str, start, ref firstCharLen);
                    // The cut fell inside the paragraph and not on a space, so search back for the
                    // last space or dash. If none is found, len stays at the fitted length and the
                    // word is split.
                    if (len < maxLen && len > 0)
                    {
                        int p = len;
                        if (!IsSpace(str[start + p]))
                        {
                            while (p >= firstCharLen)
                            {
                                p-=1;
                                if (IsSpaceOrDash(str[start + p]))
                                {
                                    len = p;
                                    break;
                                }
                            }
                        }
                    }

                    while (len < wrapLen && IsSpaceOrDash(str[start + len])) len++;
                    while (len < maxLen && IsSpace(str[start + len])) len++;
                }


                // Trailing spaces counted in len can go past the fitted width, but lineLen never
                // exceeds the text before the '\n'.
                int lineLen = Math.Min(maxLen, len);
                lines.Add(new BlockStatement(text.Substring(start, lineLen), true, 0, 0, TAdaptativeFormats.PartialScope(formats, start, lineLen)));
                
                // The break falls between a non-space character and a character that is not a
                // newline, for example inside a word that could not fit or right after a dash.
                if (start + lineLen - 1 >= 0 && start + lineLen < text.Length && !IsSpace(str[start + lineLen - 1]) && str[start + lineLen] != '\n')
                {
                    lines.IsLocal = true;
                }

                // When the line ends at a '\n', this line is marked and start moves past the
                // newline so the next line does not begin with it.
                if (start + len < str.Length && str[start+len] == '\n') //Remove isolated '\n' at the start.
                {

                    lines[lines.Count - 1].ErrorHandlers = false; //This will consume the \n.

                    //If there are 2 successive \n, we should not skip another.
                    if (start + len < str.Length - 1 && str[start]!='\n')  start++;
                }
                // The last line of the text is marked the same way as a line that ends at a
                // newline.
                if (len + start >= str.Length) lines[lines.Count - 1].ErrorHandlers = false;


                start += len;

                double descent=0;
                TTextAndUnicodeInfo lineText = lines[lines.Count - 1].AllCredentials;
                TUISize textSize = AlterUrl(canvas, fontCache, zoom, font, lineText, out descent);
                // An empty line measures zero height, so the height of TTextAndUnicodeInfo.M is
                // used instead and blank lines still take vertical space.
                if (textSize.Height == 0) textSize.Height = AlterUrl(canvas, fontCache, zoom, font, TTextAndUnicodeInfo.M, out double _).Height;


                //Note that trailing spaces do not measure, so we need to remove them.
                TUISize trailingSize = textSize;
                if (lineText != null && lineText.Length > 0 && lineText.ToString()[lineText.Length - 1] == ' ')
                {
                    trailingSize = AlterUrl(canvas, fontCache, zoom, font, lineText.RightTrim(), out double _);
                }

                // The stored width leaves out trailing spaces, while totalSize below uses the
                // untrimmed width.
                lines[lines.Count - 1].Updates = trailingSize.Width;
                lines[lines.Count - 1].SetValue = textSize.Height;


                descents.Add(descent);

                if (totalSize.Width < textSize.Width)
                    totalSize.Width = textSize.Width;
                totalSize.Height += textSize.Height;

            } while (start < str.Length);

        }

        /// <summary>
        /// Tab and the listed Unicode space and zero-width characters count as break points. U+00A0
        /// and U+2007 are not listed, so text never breaks at them.
        /// </summary>
        private static bool IsSpace(char c)
        {
            switch (c)
            {
                case ' ':
                case '\t':
                case '\u1680':
                case '\u2000':
                case '\u2001':
                case '\u2002':
                case '\u2003':
                case '\u2004':
                case '\u2005':
                case '\u2006':
                case '\u2008':
                case '\u2009':
                case '\u200a':
                case '\u200B':
                case '\u200c':
                case '\u200d':
                case '\u205F':
                case '\u3000':
                case '\u180E':
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same set as IsSpace plus '-', so wrapping can break after a hyphen, and the hyphen stays
        /// on the earlier line.
        /// </summary>
        private static bool IsSpaceOrDash(char c)
        {
            switch (c)
            {
                case ' ':
                case '\t':
                case '\u1680':
                case '\u2000':
                case '\u2001':
                case '\u2002':
                case '\u2003':
                case '\u2004':
                case '\u2005':
                case '\u2006':
                case '\u2008':
                case '\u2009':
                case '\u200a':
                case '\u200b':
                case '\u200c':
                case '\u200d':
                case '\u205f':
                case '\u3000':
                case '\u180e':
                    return true;
                case '-':
                    return true;
            }

            return false;
        }

        /// <summary>
        /// With no rich-text runs, this measures directly with the font's own descent. Otherwise an
        /// XrdsNode receives the Unicode-broken segments, and the descent and size are read from it
        /// after UnicodeBreak has fed it every segment.
        /// </summary>
        internal static TUISize AlterUrl(IFlxGraphics canvas, ArraySeq fontCache, double zoom, TUIFont font, TTextAndUnicodeInfo text, out double descent)
        {
            double fontDescent = canvas.FontDescent(font);
            if (text.Text.RTFRunCount == 0)
            {
                descent = fontDescent;
                return canvas.MeasureStringEmptyHasHeight(text, font, null);
            }

            // When a run starts at the first character, the base font's descent is passed as 0.
            if (text.Text.RTFRun(0).FirstChar == 0) fontDescent = 0;

            XrdsNode measurer = new XrdsNode(text, canvas, font, fontCache, fontDescent, zoom);
            text.UnicodeBreak(true, measurer);
            descent= measurer.JsonInput2();
            return measurer.Base64Member();
        }
        
    }
}
