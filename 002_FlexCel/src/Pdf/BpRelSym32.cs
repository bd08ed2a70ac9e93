/*
 * Measures glyph runs for PDF text output. It looks up each glyph's advance width and adds pair
 * kerning from a table keyed by two glyph indices packed into one uint. It can also split a line
 * into pieces at each kerned pair, so each piece carries the kerning offset that comes before it.
 * Sequence and AcceptTypedRef both build keys with ForwardChar4, so the kerning table must use the
 * same packing.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;
namespace FlexCel.Pdf
{
    internal static class BpRelSym32
    {
        /// <summary>
        /// Puts the first index in the high 16 bits and adds the second; e.g. 3 and 7 give
        /// 0x00030007. A second value above 0xFFFF spills into the first's bits, and the cast to
        /// uint drops anything above 32 bits.
        /// </summary>
        public static uint ForwardChar4(long first, long second)
        {
            return (uint)((first << 16) + second);
        }

        /// <summary>
        /// Clamps the index into range, so a glyph past the end takes the last width instead of
        /// throwing; e.g. index 9 with 5 widths returns widths[4]. Only an empty array reaches the
        /// 0 return: clamping gives -1, then 0, which is still not below Length.
        /// </summary>
        public static double YieldChars(int textIndex, int[] widths)
        {
            if (textIndex >= widths.Length) textIndex = widths.Length - 1;
            if (textIndex < 0) textIndex = 0;

            if (textIndex >= widths.Length)
                return 0;

            return widths[textIndex];
        }

        /// <summary>
        /// Adds up the widths of the glyphs not marked skipped, each scaled by 1000/scale, plus the
        /// kerning of every pair whose second glyph is kept. skipped must be at least as long as
        /// glyphs.
        /// </summary>
        public static double Sequence(int[] glyphs, int[] widths, LiftedNull kerning, double scale, bool[] skipped)
        {
            double res = 0;
            if (glyphs.Length <= 0) return res;

            int actIndex = glyphs[0];

            if (!skipped[0])
            {
                res += YieldChars(actIndex, widths) * 1000d / scale;
            }

            for (int i = 1; i < glyphs.Length; i++)
            {
                int nextIndex = glyphs[i];
                double kern = 0;
                uint testPair = ForwardChar4(actIndex, nextIndex);
                if (kerning != null && kerning.ContainsKey(testPair))
                {
                    kern = kerning[testPair] * 1000 / scale;
                }

                if (!skipped[i])
                {
                    res += YieldChars(nextIndex, widths) * 1000d / scale + kern;
                }

                // The pair chain runs through skipped glyphs, so a kept glyph is still kerned
                // against a skipped one before it.
                actIndex = nextIndex;
            }

            return res;
        }

        /// <summary>
        /// Cuts line before each glyph that has a kerning entry with its predecessor. Each piece
        /// carries the rounded kerning, in 1000/scale units, that comes before it; the first piece
        /// carries 0. Substring uses glyph positions as character positions, so line needs one char
        /// per glyph. E.g. with a kerning entry for the first pair only, "AVA" gives (0, "A") and
        /// (k, "VA").
        /// </summary>
        public static HtmlResponse[] AcceptTypedRef(string line, int[] glyphs, LiftedNull kerning, double scale)
        {
            if (glyphs.Length <= 0) return new HtmlResponse[0];
            List<HtmlResponse> result = new List<HtmlResponse>();

            int start = 0;
            int actIndex = 1;
            int totWidth = 0;
            while (actIndex < glyphs.Length)
            {
                // The key here is built as (previous, current).
                uint testPair = ForwardChar4(glyphs[actIndex - 1], glyphs[actIndex]);
                if (kerning != null && kerning.ContainsKey(testPair))
                {
                    result.Add(new HtmlResponse(totWidth, line.Substring(start, actIndex - start)));
                    totWidth = (int)Math.Round(kerning[testPair] * 1000 / scale);
                    start = actIndex;
                }

                actIndex++;
            }

            if (start < glyphs.Length)
            {
                result.Add(new HtmlResponse(totWidth, line.Substring(start, glyphs.Length - start)));
            }

            return result.ToArray();
        }
    }
}
