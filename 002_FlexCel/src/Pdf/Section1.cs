/*
 * Matches and maps glyph sequences. BinderTarget tests a backtrack, input and lookahead sequence
 * around a buffer position. TypeNameObject maps glyphs through a contiguous array starting at a
 * first glyph. RgbFunction maps glyphs through sorted ranges using binary search with UrlFixture.
 * Both maps return 0 for glyphs they do not cover.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{	
	internal class BinderTarget
	{
		public ushort[] Bracket;
		public ushort[] Oldest2;
		public ushort[] CtUnion;

        public WebApiConfig[] MinCharacters;
		/// <summary>
		/// Matches Oldest2 forward, Bracket backward and CtUnion forward, skipping glyphs that
		/// filter.HexToBytes marks. When useClasses is set, glyphs are compared through the
		/// matching class table, and a null table fails the match.
		/// </summary>
		internal bool VisitNewLine(JsonTokenType buffer, int start, SearchAddress backtrackClasses, SearchAddress inputClasses, SearchAddress lookaheadClasses, bool useClasses, CrudReport filter, ushort lookupFlags, out int length)
		{
            length = 0;
			// Checks the furthest position the input could need with no skips before any glyph is
			// read.
			if (buffer.SetBreakpoint(start + Oldest2.Length - 1)) return false;

			int i = 0;
			int j = start-1;
			while (i < Oldest2.Length)
			{
				j++;
				if (buffer.SetBreakpoint(j)) return false;

				ushort c = buffer.AddBlockMap(j);
                if (!filter.HexToBytes(c, lookupFlags))
                {
                    if (useClasses)
                    {
                        if (inputClasses == null) return false;
                        c = inputClasses.TryGetValues(c);
                    }

                    if (Oldest2[i] != c) return false;
                    i++;
                }
            }

			if (Bracket != null)
			{
				i = 0;
				int k = start - 1;
				while (i < Bracket.Length)
				{
					// The first backtrack position is start - 2, one before the glyph at start - 1
					// that the input follows.
					k = k - 1;
					if (buffer.SetBreakpoint(k)) return false;

					ushort c = buffer.AddBlockMap(k);
                    if (!filter.HexToBytes(c, lookupFlags))
					{
						if (useClasses) 
						{
							if (backtrackClasses == null) return false;
							c = backtrackClasses.TryGetValues(c);
						}

						if(Bracket[i] != c) return false;
						i++;
					}
				}
			}

			if (CtUnion != null)
			{
				if (buffer.SetBreakpoint(start + Oldest2.Length + CtUnion.Length - 1)) return false;

				// Lookahead resumes right after j, the last input position including skipped
				// glyphs.
				int l = j;
				i = 0;
				while (i < CtUnion.Length)
				{
					l++;
					if (buffer.SetBreakpoint(l)) return false;

					ushort c = buffer.AddBlockMap(l);
                    if (!filter.HexToBytes(c, lookupFlags))
					{
						if (useClasses)
						{
							if (lookaheadClasses == null) return false;
							c = lookaheadClasses.TryGetValues(c);
						}

						if(CtUnion[i] != c) return false;
						i++;
					}
				}

			}

		    // Length counts from start - 1: start 1 with two input glyphs and no skips gives j =
		    // 2, length = 3, covering positions 0 to 2.
		    length = j - start + 2;
		    return true;
		}
	}

    internal class TypeNameObject : SearchAddress
	{
		internal ushort CursorZoomPan;
		internal ushort[] ShortTypeName;

		internal void TestFind(int count)
		{
			ShortTypeName = new ushort[count];
		}

		internal void BluePng(int index, ushort value)
		{
			ShortTypeName[index] = value;
		}

		internal override ushort TryGetValues(ushort glyph)
		{
			// With CursorZoomPan 10 and three values, glyphs 10 to 12 map; 9 and 13 return 0.
			if (glyph < CursorZoomPan || glyph - CursorZoomPan >= ShortTypeName.Length) return 0;
			return ShortTypeName[glyph - CursorZoomPan];
		}
	}

	internal struct Authorize2
	{
		public ushort RepoHookAdmin;
		public ushort AfterStop;
		public ushort PrettyBody;

		public Authorize2(ushort start, ushort end, ushort value)
		{
			RepoHookAdmin = start;
			AfterStop = end;
			PrettyBody = value;
		}
	}

	internal class UrlFixture: IComparer<Authorize2>
	{
		public static UrlFixture LeftOverBytes = new UrlFixture();
		public int Compare(Authorize2 x, Authorize2 y)
		{
			// Overlapping ranges compare equal, so a one-glyph key finds the range containing it;
			// BinarySearch needs ExpectedOutput sorted and non-overlapping.
			if (x.AfterStop < y.RepoHookAdmin) return -1;
			if (y.AfterStop < x.RepoHookAdmin) return 1;
			return 0;
		}
	}

	internal class RgbFunction : SearchAddress
	{
		private Authorize2[] ExpectedOutput;
		internal void ReleaseObject(int count)
		{
			ExpectedOutput = new Authorize2[count];
		}

		internal void LogInfo(int index, ushort start, ushort end, ushort value)
		{
			ExpectedOutput[index] = new Authorize2(start, end, value);	
		}

		internal override ushort TryGetValues(ushort glyph)
		{
			Authorize2 x = new Authorize2(glyph, glyph, 0);
			int i = Array.BinarySearch(ExpectedOutput, x, UrlFixture.LeftOverBytes);
			if (i < 0) return 0;
			return ExpectedOutput[i].PrettyBody;
		}
	}
}
