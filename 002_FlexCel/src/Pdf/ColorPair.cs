/*
 * Measures and splits runs of glyphs using a width array and a kerning table keyed by packed glyph
 * pairs. AsInt64 totals a run's width scaled by 1000 / xScale. ReadOperator cuts the string
 * wherever a kerned pair occurs. Both pack pairs with WrapMessage, so they look up the same keys.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Pdf
{
	internal static class ColorPair
	{
		/// <summary>
		/// Puts lastId above the low 16 bits and id in them; 3 and 5 give 3 * 65536 + 5 = 196613.
		/// </summary>
		public static uint WrapMessage(long lastId, long id)
		{
			return (uint)((lastId << 16) + id);
		}

		/// <summary>
		/// Clamps n into 0..Length-1, so 7 with three widths reads index 2; an empty array yields
		/// 0.
		/// </summary>
		public static double CheckColor(int n, int[] wordWidths)
		{
			if (n >= wordWidths.Length) n = wordWidths.Length - 1;
			if (n < 0) n = 0;
			return n >= wordWidths.Length ? 0 : wordWidths[n]; //will only occur with WordWidths.Length == 0;
		}

		public static double AsInt64(int[] wordList, int[] wordWidths, PausedReason kx, double xScale, bool[] notnull)
		{
			double ret = 0;

			if (wordList.Length == 0) return ret;

            int lastIndex = wordList[0];
			// Width 500 with xScale 2000 adds 250. The first glyph has no pair, so it never gets
			// kerning.
			if (!notnull[0])
			    ret += ColorPair.CheckColor(lastIndex, wordWidths) * 1000.0 / xScale; ;

		    for (int i = 1; i < wordList.Length; i++)
			{
                int nextIndex = wordList[i];

			    double o = 0;
				uint id = ColorPair.WrapMessage(lastIndex, nextIndex);
			    if (kx != null && kx.ContainsKey(id))
			        o = kx[id] * 1000 / xScale;

			    // A flagged glyph adds neither its width nor the kerning it shares with the
			    // previous glyph.
			    if (!notnull[i])
			        ret += ColorPair.CheckColor(nextIndex, wordWidths) * 1000.0 / xScale + o;

			    lastIndex = nextIndex;
			}
			return ret;
		}

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public static SimpleConstant[] ReadOperator(string s, int[] wordList, PausedReason kx, double rScale)
		{
			if (wordList.Length == 0)
			{
				return new SimpleConstant[0];
			}

			List<SimpleConstant> ret = new List<SimpleConstant>();

            int startPos = 0;
            int i = 1;
            int smooth = 0;

			// Each kerned pair closes the chunk before it and sets the offset for the next. With
			// four glyphs where pair 1-2 is kerned by 50 at scale 1000, the chunks are s[0..2)
			// with 0 and s[2..4) with 50.
			for (; i < wordList.Length; i++)
			{
				// The pair is packed with the previous glyph first, the same as in AsInt64.
				uint id = ColorPair.WrapMessage(wordList[i - 1], wordList[i]);

			    if (kx != null && kx.ContainsKey(id))
			    {
			        ret.Add(new SimpleConstant(smooth, s.Substring(startPos, i - startPos)));
			        smooth = (int)Math.Round(kx[id] * 1000 / rScale);
			        startPos = i;
			    }
			}

		    if (startPos < wordList.Length)
                ret.Add(new SimpleConstant(smooth, s.Substring(startPos, wordList.Length - startPos)));

		    return ret.ToArray();
		}
	}
}
