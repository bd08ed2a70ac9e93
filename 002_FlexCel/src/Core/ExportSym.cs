/*
 * Matches text against a wildcard pattern in which '*' stands for any run of characters, '?' for
 * exactly one, and a '~' placed before a wildcard makes it literal. IsSatisfiedBy searches for the
 * pattern from a start index and reports where the match begins, while EnsureCapacity requires the
 * whole input to match. Both go through CharNoCast, which cuts the pattern at each '*' and hands
 * each literal piece to RunUndo. RunUndo checks that piece in one of four ways: fixed at the
 * current position, fixed at the input end, both, or as a free search with ReadChar and
 * SeekStream. Pieces are matched left to right, each search starting where the previous piece
 * ended, and endIndex is written only by the first piece that matches.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core
{

	internal static class ExportSym
	{
		/// <summary>
		/// Neither end is fixed, so every piece goes through ReadChar. The result is the index of
		/// the first literal piece, or 0 when the pattern starts with '*' or has no literal piece.
		/// Example: "ab*" in "xxabyy" from 0 finds "ab" at 2 and returns 2; no match returns -1.
		/// </summary>
		public static int IsSatisfiedBy(string cs, string s, int start, StringComparison comp)
		{
			int endIndex = -1;

			bool res = CharNoCast(cs, s, start, false, false, comp, ref endIndex, true);

			if (res) return endIndex;

			return -1;
		}

		/// <summary>
		/// Fixes the pattern at index 0 and at the input end, so "a*c" matches "abc" but not
		/// "abcd". An empty pattern matches only an empty input. endIndex is discarded.
		/// </summary>
		public static bool EnsureCapacity(string cs, string input, StringComparison comparison, bool nonWildcards)
		{
			int endIndex = -1;
			return CharNoCast(cs, input, 0, true, true, comparison, ref endIndex, nonWildcards);
		}

		/// <summary>
		/// CharNoCast scans for these when nonWildcards is true; otherwise it scans for '*' alone.
		/// </summary>
		private static readonly char[] Markup = new char[] { '*', '~' };
		/// <summary>
		/// The same idea one level down, used when a piece is scanned for '?'.
		/// </summary>
		private static readonly char[] Terminate = new char[] { '?', '~' };

		/// <summary>
		/// Checks if the expresion is satisfied.
		/// </summary>
		/// <param name="expression">The expresion.</param>
		/// <param name="input">The input.</param>
		/// <param name="start">The start.</param>
		/// <param name="strictSearchFrom">True if the string can NOT start at a character different than the starting index.</param>
		/// <param name="strictSearchTo">True if the string can NOT finish before or after the end of the input.</param>
		private static bool CharNoCast(string expression, string input, int start, bool strictSearchFrom, 
			bool strictSearchTo, StringComparison comp, ref int endIndex, bool nonWildcards)
		{
			// cs loses each escape '~' as it is resolved. xpos marks the start of the next
			// unmatched piece, and sPos marks where the next scan begins. start2 is the input
			// position after the last matched piece.
			string cs = expression;
			int xpos = 0;
			int sPos = 0;
			int start2 = start;
			bool strictStart2 = strictSearchFrom;
			bool prevWasWildCard = false;
			
			while (true)
			{
				if (xpos >= cs.Length)
				{
					// The pattern ended in '*' or was empty, so no literal piece set endIndex, and
					// it becomes 0.
					if (endIndex < 0 && ((prevWasWildCard || cs.Length == 0)))
					{
						endIndex = 0;
					}

					// When the end is fixed, success needs the input to be used up or a '*' to
					// have been seen (strictStart2 false).
					return (!strictSearchTo) || (start2 >= input.Length) || (!strictStart2);
				}
				int PosInExpr = nonWildcards ? cs.IndexOfAny(Markup, sPos) : cs.IndexOf('*', sPos);

				// A '~' before '*' or at the pattern end is dropped, which leaves that '*' literal
				// inside the piece. Before any other character, the '~' and that character are
				// stepped over and left for the piece matchers. Example: "a~*b" becomes "a*b" with
				// sPos past the '*', so it is never split.
				if (PosInExpr >= 0 && cs[PosInExpr] == '~')
				{
					sPos = PosInExpr + 1;
					if ((sPos < cs.Length && cs[sPos] == '*') || PosInExpr == cs.Length - 1)
					{
						cs = cs.Remove(PosInExpr, 1);
					}
					else
					{
						sPos++;
					}
					// Once the scan reaches the end, it falls through with PosInExpr -1, so the
					// rest becomes the final piece.
					if (sPos >= cs.Length) PosInExpr = -1;
					else
						continue;
				}
				else if (!nonWildcards && (PosInExpr > 0 && cs[PosInExpr - 1] == '~'))
				{
					cs = cs.Remove(PosInExpr - 1, 1);
					sPos = PosInExpr;
					if (sPos >= cs.Length) PosInExpr = -1;
					else
						continue;
				}

				if (PosInExpr < 0)
				{
					if (xpos >= cs.Length)
					{
						if (endIndex < 0 && ((prevWasWildCard || cs.Length == 0)))
						{
							endIndex = 0;
						}

						return (!strictSearchTo) || (start2 >= input.Length) || (!strictStart2);
					}
					// No '*' follows this piece, so it is fixed to the input end whenever
					// strictSearchTo is set.
					string Suffix = cs.Substring(xpos);
					return RunUndo(input, strictSearchTo, comp, ref start2, strictStart2, Suffix, ref endIndex, prevWasWildCard, nonWildcards);
				}

				// Adjacent '*' characters give an empty prefix, which is skipped. A prefix is
				// never fixed to the end because more pattern follows it.
				if (PosInExpr - xpos > 0)
				{
					string Prefix = cs.Substring(xpos, PosInExpr - xpos);
					if (!RunUndo(input, false, comp, ref start2, strictStart2, Prefix, ref endIndex,  prevWasWildCard, nonWildcards)) return false;
				}
				xpos = PosInExpr + 1;
				sPos = xpos;
				strictStart2 = false;
				prevWasWildCard = true;
			}
		}

		/// <summary>
		/// strictStart fixes the piece at start, and strictSearchFrom fixes it at the input end.
		/// start moves past the matched piece for the next one.
		/// </summary>
		private static bool RunUndo(string input, bool strictSearchFrom, StringComparison comp, ref int start, 
			bool strictStart, string str, ref int endIndex, bool normalSearch, bool nonWildcards)
		{
			int memStart = start;

			if (strictStart)
			{

				start += str.Length;
				if (strictSearchFrom)
				{
					bool res = UnclosedString(input, memStart, str, comp, nonWildcards);
					if (res && endIndex == -1)
					{
						endIndex = TestFrozenCopy(start, normalSearch);
					}
					return res;
				}

				// len comes back reduced by the escapes removed, so start moves by the input
				// characters actually covered.
				int len = str.Length;
				bool res2 = TestLengthTwo(input, memStart, str, comp, ref len, nonWildcards);
				start = memStart + len;
				if (res2 && endIndex == -1)
				{
					endIndex = TestFrozenCopy(start, normalSearch);
				}
				return res2;
			}

			if (strictSearchFrom)
			{
				// The match position input.Length - len must not fall before memStart. Example:
				// for "ab*b" against "ab", the prefix ends at 2 but "b" sits at 1, so it fails.
				start = input.Length;
				int len = str.Length;

				bool res = HasElementType(input, str, comp, ref len, nonWildcards) && input.Length - len >= memStart;
				if (res && endIndex == -1)
				{
					endIndex = TestFrozenCopy(input.Length - str.Length, normalSearch);
				}
				return res;
			}

			int len2 = str.Length;

			int pos = ReadChar(input, str, memStart, comp, ref len2, nonWildcards);
			// With pos -1, start becomes len2 - 1. This only matters when false is returned.
			start = pos + len2;

			if (pos >= 0 && endIndex == -1)
			{
				endIndex = TestFrozenCopy(pos, normalSearch);
			}


			return pos >= 0;

		}

		/// <summary>
		/// Returns true if we reached the end of the input.
		/// </summary>
		/// <param name="input">Inputhe input text.</param>
		/// <param name="startPos">The starting position in the input test.</param>
		/// <param name="search">The text to search for.</param>
		/// <param name="comp">Type of string comparison.</param>
		private static bool UnclosedString(string input, int startPos, string search, StringComparison comp, bool nonWildcards)
		{
			// unused returns the piece length without escapes, and the match must end exactly at
			// the input end.
			int unused = search.Length;
			bool opos = TestLengthTwo(input, startPos, search, comp, ref unused, nonWildcards);
			
			if (!opos) return false;

			return input.Length - startPos == unused; //we reached unused in the string, so the end of the string must be in unused too.
		}

		/// <summary>
		/// Compares search at startPos, with '?' accepting any one character. Each escape is
		/// removed and subtracted from length. Example: "a?c" at 0 in "abc" compares "a", skips
		/// 'b', then compares "c".
		/// </summary>
		private static bool TestLengthTwo(string input, int startPos, string search, StringComparison comp, ref int length, bool nonWildcards)
		{
			//returns true if we didn't reach the end of the input before the end of the search string.
			int pos = 0;

			do
			{
				if (pos >= search.Length)
				{
					return true;
				}

				int first = pos;
				while (true)
				{
					pos = nonWildcards ? search.IndexOfAny(Terminate, pos) : search.IndexOf('?', pos);
					// The '~' is removed and the next character is stepped over, so an escaped '?'
					// or '~' is compared literally.
					if (pos >= 0 && search[pos] == '~')
					{
						search = search.Remove(pos, 1);
						length--;
						pos++;
						if (first < search.Length) continue;
						pos = -1;
					}
					if (nonWildcards || pos <= 0 || search[pos - 1] != '~') break;

					search = search.Remove(pos - 1, 1);
					length--;
				}

				if (pos < 0)
				{
					if (startPos + first >= input.Length || search.Length - first < 0) return false;
					return string.Compare(input, startPos + first, search, first, search.Length - first, comp) == 0;
				}

				if (string.Compare(input, startPos + first, search, first, pos - first, comp)!=0) return false;
				pos++;

				// A ? that ends the search still needs its character of input.
				if (pos >= search.Length) return pos + startPos <= input.Length;

			} while (pos + startPos < input.Length);

			// The input ran out before the search did.
			return false;
		}

		/// <summary>
		/// True when search matches at the very end of input. With nonWildcards, once escapes are
		/// counted it searches again from input.Length - length. Example: "~?" against "a?" has a
		/// first window from 0, then after length drops to 1 it searches from 1.
		/// </summary>
		private static bool HasElementType(string input, string search, StringComparison comp, ref int length, bool nonWildcards)
		{
			//returns true if we reached the end of the input
			int pos;
			if (nonWildcards)
			{
				int i = ReadChar(input, search, Math.Max(0, input.Length-search.Length), comp, ref length, true);
				if (search.Length != length && i >= 0)
				{
					int len = search.Length;
					i = ReadChar(input, search, input.Length-length, comp, ref len, true);
				}
				return i >= 0 && i == input.Length - length;
			}

			// Without nonWildcards, scans backwards from the last '?' and compares each literal
			// run aligned to the input end.
			pos = search.Length-1;

			do
			{
				if (pos < 0)
				{
					return true;
				}
				int first = pos;
				while (true)
				{
					pos = search.LastIndexOf('?', pos);

					if (nonWildcards || pos <= 0 || search[pos - 1] != '~') break;

					search = search.Remove(pos - 1, 1);
					length--;
					first--;
					pos -= 2;
					if (pos < 0) break;
				}

				if (pos < 0)
				{
					if (input.Length - search.Length < 0 || input.Length - search.Length + first > input.Length) return false;
					return string.Compare(input, input.Length - search.Length, search, 0, first + 1, comp) == 0;
				}

				if (input.Length - search.Length + pos + 1 < 0) return false;
				if (string.Compare(input, input.Length - search.Length + pos+1, search, pos + 1, first - pos, comp) != 0) return false;
				pos--;

			} while (input.Length + pos - search.Length + 1 >= 0);
			return false;
		}

		/// <summary>
		/// Returns the first index at or after start where search matches, with '?' as one
		/// character. Without '?' this is a plain IndexOf. Otherwise the search is split into
		/// pieces, e.g. "ab?cd" gives ["ab","","cd"].
		/// </summary>
		private static int ReadChar(string input, string search, int start, StringComparison comp, ref int length, bool nonWildcards)
		{
			int startPos = 0;
			List<string> splitSearch = null;

			while (true)
			{
				int first = startPos;
				while (true)
				{
					startPos = nonWildcards ? search.IndexOfAny(Terminate, startPos) : search.IndexOf('?', startPos);
					if (startPos >= 0 && search[startPos] == '~')
					{
						search = search.Remove(startPos, 1);
						length--;
						startPos++;
						if (first < search.Length) continue;
						startPos = -1;
					}
					if (nonWildcards || startPos <= 0 || search[startPos - 1] != '~') break;

					search = search.Remove(startPos - 1, 1);
					length--;
				}

				if (startPos < 0)
				{
					if (splitSearch == null)
					{
						if (start >= input.Length) return -1;
						return input.IndexOf(search, start, comp);
					}
					splitSearch.Add(search.Substring(first));
					break;
				}

				if (splitSearch == null) splitSearch = new List<string>();

				string ss = search.Substring(first, startPos - first);
				splitSearch.Add(ss);
				// An empty entry stands for a '?' slot. An empty piece already is one, so "?ab"
				// gives ["","ab"].
				if (ss != "") splitSearch.Add(""); //add empty string so we can continue after.

				startPos++;
			}

			int pos = start;

			int res;
			while (true)
			{
				if (pos >= input.Length) return -1;

				// Candidates come from the first piece and are checked by SeekStream. On failure
				// the search retries one character later.
				res = input.IndexOf(splitSearch[0], pos, comp);

				if (res < 0) return -1;

				if (SeekStream(input, res, splitSearch, comp)) break;
				
				pos = res + 1;
			}

			return res;
		}

		/// <summary>
		/// Steps past each earlier piece, counting an empty one as one character. Example:
		/// ["ab","","cd"] at res checks "" at res+2 and "cd" at res+3.
		/// </summary>
		private static bool SeekStream(string input, int pos, List<string> splitSearch, StringComparison comp)
		{
			int start = pos;
			for (int i = 1; i < splitSearch.Count; i++)
			{
				start += Math.Max(splitSearch[i - 1].Length, 1);
				if (start + splitSearch[i].Length > input.Length) return false;
				if (String.Compare(input, start, splitSearch[i], 0, splitSearch[i].Length, comp) != 0) return false;
			}
			return true;
		}

		/// <summary>
		/// A piece that followed a '*' records 0; otherwise the position is recorded.
		/// </summary>
		private static int TestFrozenCopy(int endIndex, bool normalSearch)
		{
			if (normalSearch) return 0;
			return endIndex;
		}
	}
}
