/*
 * Measures rich text and splits it into lines that fit a width in pixels. SetWindowPos measures a
 * text piece run by run and adds room for subscripts and superscripts. BeginDelete uses that
 * measurement to find how many characters fit. PreProcessLine calls BeginDelete for each line,
 * moves the break back to a space or hyphen, and fills the caller's line list and ascent list
 * together with the total size. The two character tests define where text may break and which
 * characters count as whitespace.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Render
{
    internal static class QSimAssert
    {
        /// <summary>
        /// Changes len so that the len characters starting at pos are as many as will fit within
        /// width. The length is first estimated in proportion to the overflow, then trimmed or
        /// grown one step at a time. Every candidate length goes through SocketArgsPool before it
        /// is measured. If the text already fits, len is left unchanged.
        /// </summary>
        internal static void BeginDelete(SeatQuantity initialiceOptions, BigDecimalOps sf, double zoom, DefRangeSym dr, TUIFont df,
            double width, int pos, ref int len)
        {
            double asc;
            double w = SetWindowPos(initialiceOptions, sf, zoom, df, dr.WriteHelp(pos, len), out asc).Width;
            if (w > width)
            {
                // Example: 40 characters measuring 160 against a width of 100 give
                // round(40*100/160) = 25. The result is never less than 1.
                len = Math.Max(checked((int)Math.Round(len * width / w)), 1); //This is a good optimization if you are going to draw very few characters.

                FlexCel.Core.SocketArgsPool.ValidateEnd(dr.TripleDot.Value, pos, ref len);
                w = SetWindowPos(initialiceOptions, sf, zoom, df, dr.WriteHelp(pos, len), out asc).Width; //normally it will be a little smaller that the required width.

                if (w > width)
                {
                    // Still too wide: the length shrinks one step at a time, but never below 1, so
                    // a single character that is too wide is still kept.
                    while (w > width && len > 1)
                    {
                        len = checked(len - 1);
                        FlexCel.Core.SocketArgsPool.Update3D(dr.TripleDot.Value, pos, ref len);
                        w = SetWindowPos(initialiceOptions, sf, zoom, df, dr.WriteHelp(pos, len), out asc).Width;
                    }
                }
                else
                    while (w < width)
                    {
                        int nextLen = checked(len + 1);
                        FlexCel.Core.SocketArgsPool.ValidateEnd(dr.TripleDot.Value, pos, ref nextLen);
                        w = SetWindowPos(initialiceOptions, sf, zoom, df, dr.WriteHelp(pos, nextLen), out asc).Width;
                        if (w < width)
                            len = nextLen;
                    }
            }
        }

        /// <summary>
        /// Splits the text of dr into lines no wider than wrapWidthInPixels. Each line is added to
        /// rtfLines with its own formats, measured width and height, and its ascent goes to
        /// rtfBase. lineSize receives the widest line width and the sum of the line heights. Both
        /// lists are cleared first, so the caller gets only this text's lines.
        /// </summary>
        internal static void PreProcessLine(SeatQuantity initialiceOptions, BigDecimalOps sf, double zoom, DefRangeSym dr, TUIFont df, double wrapWidthInPixels,
            SimpleFunction rtfLines, out TUISize lineSize, bool ignoreWordWarp, MyCoolResolver rtfBase,
            TAdaptativeFormats rtfFormat)
        {
            rtfLines.Clear();
            rtfBase.Clear();

            int nchar = 0;
            int breakIdx = 0;

            string test = dr.TripleDot.Value;

            lineSize = new TUISize(0, 0);
            // A width of zero or less, or empty text, gives no lines and a size of 0 × 0.
            if (wrapWidthInPixels <= 0 || test.Length <= 0) return;

            do
            {
                // subLen is the number of characters from nchar up to the next newline, or up to
                // the end of the text if there is none.
                int newLine = test.IndexOf('\n', nchar);
                int subLen = checked(test.Length - nchar);
                if (newLine >= 0) subLen = checked(newLine - nchar);

                if (ignoreWordWarp)
                {
                    // With ignoreWordWarp, every line holds a single character step as adjusted by
                    // SocketArgsPool.
                    breakIdx = 1;
                    FlexCel.Core.SocketArgsPool.ValidateEnd(test, nchar, ref breakIdx);
                }
                else
                {
                    breakIdx = subLen;
                    BeginDelete(initialiceOptions, sf, zoom, dr, df, wrapWidthInPixels, nchar, ref breakIdx);
                    // At least one character is always taken, so the loop moves forward even when
                    // nothing fits.
                    if (breakIdx <= 0) breakIdx = 1;
                    FlexCel.Core.SocketArgsPool.ValidateEnd(test, nchar, ref breakIdx);
                    // The fitting length is kept so that the forward scan below never goes past
                    // it.
                    int safetyBreakIdx = breakIdx;

                    int minBreakIdx = 1;
                    FlexCel.Core.SocketArgsPool.ValidateEnd(test, nchar, ref minBreakIdx);

                    // If the break falls in the middle of a word, the scan walks back to the last
                    // space or hyphen. Example: for "hello world" with 8 characters fitting, the
                    // character at 8 is 'r', so the scan walks back to the space at 5. If no break
                    // character is found, the hard break at the fitting length stays.
                    if (breakIdx < subLen && breakIdx > 0 && !IsUnicode(test[nchar + breakIdx]))
                    {
                        int subBreakIdx = breakIdx;
                        while (subBreakIdx >= minBreakIdx)
                        {
                            subBreakIdx = checked(subBreakIdx - 1);
                            if (IsTableBreakOrWhitespace(test[nchar + subBreakIdx]))
                            {
                                breakIdx = subBreakIdx;
                                break;
                            }
                        }
                    }

                    // Break characters at the break point are moved onto this line, up to the
                    // fitting length. In the example, the space at 5 is taken and breakIdx becomes
                    // 6, so the line is "hello " and the next one starts at "world".
                    while (breakIdx < safetyBreakIdx && IsTableBreakOrWhitespace(test[nchar + breakIdx]))
                        breakIdx = checked(breakIdx + 1);

                    //Here we could also measure the rest of the string to see if the breaking point is good or not, 
                    //but in this case, it is better to allow a little inaccuracy than slowing down the calculations a lot.

                    while (breakIdx < subLen && IsUnicode(test[nchar + breakIdx]))
                        breakIdx = checked(breakIdx + 1); //We always break one by one here.
                }

                int subStrLen = Math.Min(subLen, breakIdx);
                rtfLines.Add(new ListDependency(dr.WriteHelp(nchar, subStrLen), true, 0, 0, FlexCel.Core.TAdaptativeFormats.ParseReplies(rtfFormat, nchar, subStrLen)));

                // MessageLength on the list is set when this line ends on a non-whitespace
                // character and more text follows that is not a newline, meaning a word was split.
                if (checked(nchar + subStrLen - 1 >= 0 && nchar + subStrLen < dr.SmallThumbnail && !IsUnicode(test[nchar + subStrLen - 1]) && test[nchar + subStrLen] != '\n'))
                {
                    rtfLines.MessageLength = true;
                }

                // A line ending at a newline is marked with SendingSpeed false. The newline is
                // skipped unless it starts the line, where breakIdx of 1 already consumes it, or
                // is the last character; in that case the next pass emits an empty final line for
                // it.
                if (checked(breakIdx + nchar) < test.Length && test[nchar + breakIdx] == '\n')
                {
                    rtfLines[checked(rtfLines.Count - 1)].SendingSpeed = false;

                    if (checked(nchar + breakIdx < test.Length - 1) && test[nchar] != '\n')
                        nchar = checked(nchar + 1);
                }

                // The last line of the text is also marked with SendingSpeed false.
                if (checked(breakIdx + nchar) >= test.Length)
                {
                    rtfLines[checked(rtfLines.Count - 1)].SendingSpeed = false;
                }

                nchar = checked(nchar + breakIdx);

                double asc = 0;
                DefRangeSym dr2 = rtfLines[checked(rtfLines.Count - 1)].HttpEndpoint;
                TUISize ts = SetWindowPos(initialiceOptions, sf, zoom, df, dr2, out asc);
                // An empty line measures 0 high, so its height is taken from
                // DefRangeSym.CreatedTables and blank lines still take up space.
                if (ts.Height == 0) { double test1; ts.Height = SetWindowPos(initialiceOptions, sf, zoom, df, DefRangeSym.CreatedTables, out test1).Height; }
                TUISize ts2 = ts;
                // For a line that ends in a space, the width stored on the line comes from
                // measuring dr2.OnUpdate(), while lineSize below still uses the full measured
                // width.
                if (dr2 != null && dr2.SmallThumbnail > 0 && dr2.ToString()[checked(dr2.SmallThumbnail - 1)] == ' ')
                {
                    double test1;
                    ts2 = SetWindowPos(initialiceOptions, sf, zoom, df, dr2.OnUpdate(), out test1);
                }

                rtfLines[checked(rtfLines.Count - 1)].MarginControl = ts2.Width;
                rtfLines[checked(rtfLines.Count - 1)].HandlePackage = ts.Height;
                rtfBase.Add(asc);

                if (lineSize.Width < ts.Width) lineSize.Width = ts.Width;
                lineSize.Height += ts.Height;

            } while (nchar < test.Length);
        }

        /// <summary>
        /// Break points: the same whitespace set as IsUnicode plus '-', so a hyphen allows a break
        /// but is not treated as whitespace.
        /// </summary>
        private static bool IsTableBreakOrWhitespace(char ch)
        {
            switch (ch)
            {
                case '-':
                case '\u0009':
                case '\u0020': // Space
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
                case '\u200A':
                case '\u205F':
                case '\u3000': // Ideographic space
                case '\u180E': // Mongolian vowel separator
                case '\u200B': //"\u200B" "​" "&#8203;"  U+200B ZERO WIDTH SPACE (HTML 5)  
                case '\u200C': //"\u200C" "‌" "&#8204;"  U+200C ZERO WIDTH NON-JOINER  
                case '\u200D': //"\u200D" "‍" "&#8205;"  U+200D ZERO WIDTH JOINER 
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Whitespace set used to keep trailing spaces on a line and to detect words split across
        /// lines.
        /// </summary>
        private static bool IsUnicode(char c)
        {
            switch (c)
            {
                case '\u0009':
                case '\u0020': // Space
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
                case '\u200A':
                case '\u205F':
                case '\u3000':  // Ideographic space
                case '\u180E': // Mongolian vowel separator
                case '\u200B': //"\u200B" "​" "&#8203;"  U+200B ZERO WIDTH SPACE (HTML 5)  
                case '\u200C': //"\u200C" "‌" "&#8204;"  U+200C ZERO WIDTH NON-JOINER  
                case '\u200D': //"\u200D" "‍" "&#8205;"  U+200D ZERO WIDTH JOINER 
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Returns the width and height of drRtf, with ascent set to the tallest ascent among the
        /// fonts used. Text without RTF runs is measured in one call with the base font. Otherwise
        /// each piece is measured with its own font, scaled by zoom and the style factor, and the
        /// widths are added together.
        /// </summary>
        internal static TUISize SetWindowPos(SeatQuantity sq, BigDecimalOps sf, double zoom, TUIFont font, DefRangeSym drRtf, out double ascent)
        {
            double maxAscent = sq.ApplyFilter(font);

            if (drRtf.TripleDot.RTFRunCount == 0)
            {
                ascent = maxAscent; 
                return sq.TestInstance(drRtf, font, null);
            }

            //Subscripts and superscripts are accounted in separately.
            if (drRtf.TripleDot.RTFRun(0).FirstChar == 0) maxAscent = 0;

            // The height is built from maxAscentNeg, the tallest piece after superscript lift,
            // plus yExtraSubscript, the deepest subscript drop.
            double width = 0;
            double maxAscentNeg = 0;
            double yExtraSubscript = 0;
            double yExtraSuperscript = 0;

            drRtf.LowerCaseTest(true, delegate(string Value, TFlxFont Font1)
            {
                DefRangeSym dr = new DefRangeSym((TRichString)Value, drRtf.RemoveEffect());
                // A piece with no font uses the base font and adds no subscript or superscript
                // offset.
                if (Font1 == null)
                {
                    TUISize test = sq.TestInstance(dr, font, null);
                    width += test.Width;
                    maxAscentNeg = Math.Max(maxAscentNeg, test.Height);
                }
                else
                {
                    ShellExecutor sff = new ShellExecutor(Font1.Style);
                    // The font size is scaled by zoom times the style's CurrentKey, so subscript
                    // and superscript pieces use their own size.
                    TUIFont font2 = sf.SchedulePurge(Font1, zoom * sff.CurrentKey);
                    ReadEventAsync(sq, ref yExtraSubscript, ref yExtraSuperscript, ref sff, font2);

                    TUISize test = sq.TestInstance(dr, font2, null);
                    width += test.Width;
                    // yExtraSuperscript is zero or negative, so subtracting it adds the lift.
                    // Example: a 12-high piece with an offset of -3 counts as 15.
                    maxAscentNeg = Math.Max(maxAscentNeg, test.Height - yExtraSuperscript);
                    maxAscent = Math.Max(maxAscent, sq.ApplyFilter(font2) + sff.DisposeAll(sq, font2));
                }
            }

            );

            ascent = maxAscent;
            // The deepest subscript offset is added once to the total height, not once per piece.
            return new TUISize(width, maxAscentNeg + yExtraSubscript);
        }

        /// <summary>
        /// Tracks the largest positive offset in yExtraSubscript and the most negative one in
        /// yExtraSuperscript. Both start at 0, so each one only moves in its own direction.
        /// </summary>
        private static void ReadEventAsync(SeatQuantity sq, ref double yExtraSubscript, ref double yExtraSuperscript, ref ShellExecutor sff, TUIFont font2)
        {
            double dif = sff.DisposeAll(sq, font2);
            if (dif > yExtraSubscript) yExtraSubscript = dif;
            if (dif < yExtraSuperscript) yExtraSuperscript = dif;
        }
    }
}
