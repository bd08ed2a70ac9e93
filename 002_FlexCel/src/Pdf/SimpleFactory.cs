/*
 * Measures text in font units and splits it for kerning. Each pair of character codes is packed
 * into one uint key for looking up kerning offsets. Widths and kerns are scaled by 1000 divided by
 * FontMatrix.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class SimpleFactory
	{
		/// <summary>
		/// Packs the pair with the first code in the upper 16 bits: (65, 86) gives 65*65536+86 =
		/// 4259926.
		/// </summary>
		static public uint SetPrimaryKeys(long n, long pred)
		{
			return (uint)((n << 16) + pred);
		}

		/// <summary>
		/// The index is clamped into range: with three widths, c=5 reads index 2 and c=-1 reads
		/// index 0. An empty array returns 0.
		/// </summary>
		static public double PushComments(int c, int[] Widths)
		{
			if (c >= Widths.Length) c = Widths.Length - 1;
			if (c < 0) c = 0;
			if (c >= Widths.Length) return 0;

			return Widths[c];
		}

		/// <summary>
		/// Discard must be at least as long as fontChars. With FontMatrix 2048, widths 1024 and
		/// 1024 and a pair kern of -102.4, the result is 500+500-50 = 950.
		/// </summary>
		static public double AddAllTypesOf(int[] fontChars, int[] Widths, AnchorElement kernOffsets, double FontMatrix, bool[] Discard)
		{
			double ret = 0;
			if (fontChars.Length == 0) return ret;
			int curChar = fontChars[0];
			if (!Discard[0]) ret += PushComments(curChar, Widths) * 1000 / (double)FontMatrix;
			for (int i = 1; i < fontChars.Length; i++)
			{
				// A discarded character still becomes the previous character of the next pair.
				// When a character is discarded, the kern before it is dropped along with its
				// width.
				int prevChar = curChar;
				curChar = fontChars[i];
				double kern = 0;
				if (kernOffsets != null)
				{
					uint key = SimpleFactory.SetPrimaryKeys(prevChar, curChar);
					if (kernOffsets.ContainsKey(key))
					{
						kern = kernOffsets[key] * 1000 / (double)FontMatrix;
					}
				}


				if (!Discard[i]) ret += PushComments(curChar, Widths) * 1000 / (double)FontMatrix + kern;
			}

			return ret;
		}



		/// <summary>
		/// Starts a new run at each kerned pair and stores the rounded, scaled kern before it; the
		/// first run carries 0. For "AVA" with an (A,V) kern of -80 and FontMatrix 1000, the result
		/// is (0,"A") and (-80,"VA"). s is indexed alongside linkCharsU.
		/// </summary>
		static public PathPrepender[] SetProperties(string s, int[] linkCharsU, AnchorElement kp, double FontMatrix)
		{
			if (linkCharsU.Length == 0) return new PathPrepender[0];

			var ret = new System.Collections.Generic.List<PathPrepender>();
			int cur = 0;
			int li = 0;
			int tempKern = 0;
			for (int i = 1; i < linkCharsU.Length; i++) //cur is the first char in each run.
			{
				uint key = SimpleFactory.SetPrimaryKeys(linkCharsU[i - 1], linkCharsU[i]);

				if (kp != null && kp.ContainsKey(key))
				{
					ret.Add(new PathPrepender(tempKern, s.Substring(cur, i - cur)));
					tempKern = (int)Math.Round(kp[key] * 1000 / FontMatrix);
					cur = i;
				}
			}
			if (cur < linkCharsU.Length) ret.Add(new PathPrepender(tempKern, s.Substring(cur, linkCharsU.Length - cur)));


			return ret.ToArray();
		}

	}

}
