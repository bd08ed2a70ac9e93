/*
 * Lays text out into lines no wider than r0 and measures them. ReadAllTags cuts the text at each
 * '\n' and asks AddCommand how many characters fit. It pulls the break back to a space when there
 * is one. For each line it adds one ReadIndexStats to charPool and one baseline offset to
 * charWidths, so both lists stay index-aligned. Every width and height comes from Reserved0, which
 * measures plain strings in one call and rich strings run by run, with ClearSkip carrying the
 * vertical offsets across runs.
 */
using System;
using FlexCel.Core;
using System.Drawing;

namespace FlexCel.Render
{
    /// <summary>
    /// All code in this file is for internal use of FlexCel,
    /// and subject to change without prior notice.
    /// </summary>
    static class MessageBus
    {
        /// <summary>
        /// On entry n is the count of characters from RStart to try. On exit it is the largest
        /// count found whose measured width stays within r0, never below 1. If the first
        /// measurement already fits, n is left untouched.
        /// </summary>
        internal static void AddCommand(SourceWithList stringDrawer, Bundles Graphics, double fontHeightInPoints, TRichString rs, TUIFont FontI, double r0, int RStart, ref int n)
        {
            double ScaledWidth;
            int n2;
            TUISize sz = Reserved0(stringDrawer, Graphics, fontHeightInPoints, FontI, rs.Substring(RStart, n), out ScaledWidth);
            double width = sz.Width;

            if (width <= r0) return; //maximum extent is already in surface.

            // Scales n by the ratio of allowed to measured width as a first guess: n = 20
            // measuring 200 with r0 = 100 gives n = 10. Max keeps at least one character.
            n = Math.Max((int)Math.Round(n * r0 / width), 1); //Aprox size.
            ZoomTool.OnNewLine(rs.Value, RStart, ref n);

            TUISize sz2 = Reserved0(stringDrawer, Graphics, fontHeightInPoints, FontI, rs.Substring(RStart, n), out ScaledWidth);
            width = sz2.Width;
            if (width > r0)
            {
                while (width > r0 && n > 1)
                {
                    n--;
                    ZoomTool.FatalTest(rs.Value, RStart, ref n);
                    TUISize sz3 = Reserved0(stringDrawer, Graphics, fontHeightInPoints, FontI, rs.Substring(RStart, n), out ScaledWidth);
                    width = sz3.Width;
                }
                return;
            }

            // The guess fits, so it tries one more character (as adjusted by OnNewLine) and keeps
            // it only while it still measures under r0. The loop ends at the first candidate that
            // reaches r0, leaving n at the last one that fit.
            while (width < r0)
            {
                n2 = n + 1;
                ZoomTool.OnNewLine(rs.Value, RStart, ref n2);
                width = Reserved0(stringDrawer, Graphics, fontHeightInPoints, FontI, rs.Substring(RStart, n2), out ScaledWidth).Width;

                if (width < r0) n = n2;
            }
        }

        /// <summary>
        /// Clears and refills charPool and charWidths, and returns in result the widest line and
        /// the summed line heights. Nothing is added when r0 is not positive or the text is empty.
        /// </summary>
        internal static void ReadAllTags(SourceWithList stringDrawer, Bundles Graphics, double fontHeightInPoints, TRichString rs, TUIFont FontI, double r0, BsonChunkPool charPool, out TUISize result, bool wordWrap, DtoObject charWidths, TAdaptativeFormats Formats)
        {
            charPool.Clear();
            charWidths.Clear();
            result = new TUISize(0, 0);
            if (r0 <= 0 || rs.Value.Length <= 0) return; 

            int i = 0;
            int end = 0;
            while (i < rs.Value.Length)
            {
                int tmp = rs.Value.IndexOf('\n', i);
                int len = rs.Value.Length - i;
                if (tmp >= 0)
                {
                    len = tmp - i;
                }

                if (wordWrap)
                {
                     end = 1;
                    ZoomTool.OnNewLine(rs.Value, i, ref end);
                }
                else
                {
                    end = len;
                    AddCommand(stringDrawer, Graphics, fontHeightInPoints, rs, FontI, r0, i, ref end);
                    // AddCommand leaves end at 0 when the segment starts at a newline (len is 0);
                    // forcing 1 makes every line take at least one character.
                    if (end <= 0) end = 1;
                    ZoomTool.OnNewLine(rs.Value, i, ref end);

                    // The break moves back to a space only when the fitted piece stops before the
                    // paragraph end, and never below limit, so a word is not cut in two.
                    if (rs.Value.IndexOf(' ', i, end) >= 0) //Spaces found.
                    {
                        int limit = 1;
                        ZoomTool.OnNewLine(rs.Value, i, ref limit);
                        while (end > limit && end < len && rs.Value[i + end] != ' ') end--;
                    }

                    while (end < len && rs.Value[i + end] == ' ') end++;
                }

                int count = Math.Min(len, end);

                //Add Data
                charPool.Add(new ReadIndexStats(rs.Substring(i, count), true, 0, 0, TAdaptativeFormats.GetQueryObject(Formats, i, count)));

                // When the line ends at a newline, DefTag is cleared and i is stepped past the
                // '\n'. This is skipped when the newline is the last character or the segment
                // itself starts with '\n'. Example: "ab\ncd" stores "ab", i becomes 1, then 3.
                if (i + end < rs.Value.Length && rs.Value[i + end] == '\n') //newline will be removed from output.
                {
                    charPool[charPool.Count - 1].DefTag = false;
                    if (i + end < rs.Value.Length - 1 && rs.Value[i] != '\n') i++; //Usually at the end of a text there will be an extra return. We do not need it on charWidths.
                }


                if (end + i >= rs.Value.Length) charPool[charPool.Count - 1].DefTag = false; //If it reaches the end, ignore it.

                i += end;
                
                //Add widths
                double baselineOffset = 0;
                TUISize sz = Reserved0(stringDrawer, Graphics, fontHeightInPoints, FontI, charPool[charPool.Count - 1].OriginalDest, out baselineOffset);
                // An empty line measures zero height, so it borrows the height of "M" in the same
                // font to keep full line spacing.
                if (sz.Height == 0)
                {
                    double a;
                    TUISize sz2 = Reserved0(stringDrawer, Graphics, fontHeightInPoints, FontI, new TRichString("M"), out a);
                    sz.Height = sz2.Height;
                }

                double trimmedOffset;
                double w = charPool[charPool.Count - 1].OriginalDest != null && //w is without trailing spaces.
                    charPool[charPool.Count - 1].OriginalDest.Length > 0 && charPool[charPool.Count - 1].OriginalDest.ToString()[charPool[charPool.Count - 1].OriginalDest.Length - 1] == ' '
                    ? Reserved0(stringDrawer, Graphics, fontHeightInPoints, FontI, charPool[charPool.Count - 1].OriginalDest.RightTrim(), out trimmedOffset).Width : sz.Width;


                // BorderColour holds the width without trailing spaces and ConfigLoaded the line
                // height, while result uses the untrimmed width.
                charPool[charPool.Count - 1].BorderColour = w;
                charPool[charPool.Count - 1].ConfigLoaded = sz.Height;
                charWidths.Add(baselineOffset);
                if (result.Width < sz.Width) result.Width = sz.Width;
                result.Height += sz.Height;
            }
        }

        /// <summary>
        /// Returns the size of rs and reports through baselineOffset the largest baseline offset
        /// among all fonts used. Without rich runs it is a single WithOverrides call.
        /// </summary>
        internal static TUISize Reserved0(SourceWithList stringDrawer, Bundles Graphics, double fontHeightInPoints, TUIFont FontI, TRichString rs, out double baselineOffset)
        {
            baselineOffset = stringDrawer.EscapeTest(FontI);

            if (rs.RTFRunCount == 0)
            {
                return stringDrawer.WithOverrides(rs.Value, FontI);
            }

            double tx = 0;
            double w = 0;
            double ty = 0;
            double fdown = 0;
            TUISize sz = stringDrawer.ProcessBuffers(rs.Value.Substring(0, Math.Min(rs.RTFRun(0).FirstChar, rs.Value.Length)), FontI, new TPointF(0, 0));
            tx = sz.Width;
            w = sz.Height;
            // Each run but the last spans from its FirstChar to the next run's FirstChar, both
            // clamped to the text length. Its font size is scaled by the style's ColumnHandle
            // factor.
            for (int i = 0; i < rs.RTFRunCount - 1; i++)
            {
                TFlxFont fnt = rs.GetFont(rs.RTFRun(i).FontIndex);
                Manifest frs = new Manifest(fnt.Style);
                TUIFont fi = Graphics.ShouldExecute(fnt, fontHeightInPoints * frs.ColumnHandle);
                ClearSkip(stringDrawer, ref ty, ref fdown, ref frs, fi);

                int start = rs.RTFRun(i).FirstChar;
                if (start >= rs.Length) start = rs.Length;

                int len = rs.RTFRun(i + 1).FirstChar;
                if (len >= rs.Length) len = rs.Length;
                len -= start;

                if (len >= 0)
                {
                    sz = stringDrawer.ProcessBuffers(rs.Value.Substring(start, len), fi, new TPointF(0, 0));
                    tx += sz.Width;

                    // fdown is never positive, so subtracting it makes the height larger for runs
                    // with a negative offset.
                    w = Math.Max(w, sz.Height - fdown);

                    baselineOffset = Math.Max(baselineOffset, stringDrawer.EscapeTest(fi) + frs.RestartService(stringDrawer, fi));
                }
            }

            TFlxFont fnt1 = rs.GetFont(rs.RTFRun(rs.RTFRunCount - 1).FontIndex);
            Manifest frs1 = new Manifest(fnt1.Style);
            TUIFont fi1 = Graphics.ShouldExecute(fnt1, fontHeightInPoints * frs1.ColumnHandle);
            int start1 = rs.RTFRun(rs.RTFRunCount - 1).FirstChar;
            if (start1 >= rs.Length) start1 = rs.Length;

            sz = stringDrawer.WithOverrides(rs.Value.Substring(start1), fi1);
            ClearSkip(stringDrawer, ref ty, ref fdown, ref frs1, fi1);
            tx += sz.Width;
            w = Math.Max(w, sz.Height - fdown);
            baselineOffset = Math.Max(baselineOffset, stringDrawer.EscapeTest(fi1) + frs1.RestartService(stringDrawer, fi1));

            return new TUISize(tx, w + ty);
        }

        /// <summary>
        /// ty keeps the largest RestartService value and fdown the smallest. Both start at 0, so ty
        /// never goes negative and fdown never positive.
        /// </summary>
        private static void ClearSkip(SourceWithList stringDrawer, ref double ty, ref double fdown, ref Manifest frs, TUIFont fi)
        {
            double down = frs.RestartService(stringDrawer, fi);
            if (down > ty) ty = down;
            if (down < fdown) fdown = down;
        }
    }
}
