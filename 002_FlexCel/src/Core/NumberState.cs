/*
 * Matches spreadsheet-style wildcard patterns against strings, where * stands for any run of
 * characters, ? for exactly one character and ~ escapes the next wildcard; it also builds dash
 * arrays for line styles. CheckMatchInternal cuts the pattern at each unescaped * and passes every
 * literal piece to CompareTo. CompareTo either anchors the piece at the current source position,
 * anchors it at the source end, or searches forward for it. The piece helpers split again at ? and
 * compare the literal runs with String.Compare or String.IndexOf under the caller's
 * StringComparison. Source positions move forward through ref parameters, so each piece is looked
 * for after the previous one, and the first piece that matches fills patternPosFound. The second
 * class turns a dash style and line width into alternating dash and gap lengths.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;


using FlexCel.Pdf;
#region Uses
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
#endregion

namespace FlexCel.Core
{
	internal static class NumberState
	{

		/// <summary>
		/// Search sets for regex mode, where a ~ must be found together with the wildcard it may
		/// escape; this one serves ? inside pieces, and the next one serves * between pieces.
		/// </summary>
		private static readonly char[] questXorTilde = new char[]{'?', '~'};
		private static readonly char[] starXorTilde = new char[]{'*', '~'};

		/// <summary>
		/// Searches source for a wildcard pattern, starting at position.
		/// </summary>
		/// <param name="pattern">The pattern to search. It can contain * and ? wildcards, escaped with ~.</param>
		/// <param name="source">The string to search.</param>
		/// <param name="position">Position in source where the search starts.</param>
		/// <param name="caseSens">StringComparison.Ordinal for case sensitive search.</param>
		/// <returns>The position where the match was found, or -1 if there is no match.</returns>
		public static int ParseMeasure(string pattern, string source, int position, StringComparison caseSens)
		{
			int patternPosFound = -1;
			// Always uses tilde escapes and an unanchored search, and returns the recorded
			// position, which is 0 when the pattern starts with * or is empty. Example: for b?d in
			// abcd, b is found at 1, the ? takes c and d sits at 3, so 1 is returned.
			if (CheckMatchInternal(pattern, source, position, false, false, caseSens, ref patternPosFound, true)) return patternPosFound;
			return -1;
		}

		/// <summary>
		/// Returns true if the whole source matches the wildcard pattern.
		/// </summary>
		/// <param name="pattern">The pattern to match. It can contain * and ? wildcards, escaped with ~.</param>
		/// <param name="source">The string to check.</param>
		/// <param name="caseSens">StringComparison.Ordinal for case sensitive search.</param>
		/// <param name="regex">When true, ~ escapes are searched together with the wildcards.</param>
		/// <returns>True if the pattern is satisfied, otherwise false.</returns>
		public static bool OnInlineType(string pattern, string source, StringComparison caseSens, bool regex)
		{
			int position = -1;
			// Anchored at 0 and requiring the whole source, so a* matches abc but b* does not; the
			// recorded position is discarded.
			return CheckMatchInternal(pattern, source, 0, true, true, caseSens, ref position, regex);
		}

		/// <summary>
		/// Walks the pattern from left to right. offset is where the current piece starts,
		/// searchStart is where the next * search begins, and currentPatt is the source position
		/// reached so far. Before the first *, a piece is anchored when checkPosition is set; after
		/// any *, pieces float and addedStar makes the recorded position 0. Only the last piece
		/// gets exactLength, so only it must end at the source end. Example: for a*c against abc, a
		/// is anchored at 0, then c is checked at the end, and c may not start before position 1.
		/// </summary>
		private static bool CheckMatchInternal(string pattern, string source, int position, bool checkPosition, bool exactLength, StringComparison caseSens, ref int patternPosFound, bool regex)
		{
			int searchStart = 0;
			int offset = 0;
			int currentPatt = position;
			bool checkPos = checkPosition;
			bool addedStar = false;
			string patt = pattern;

			while(true)
			{
				// The pattern is used up, which happens when it is empty or ends with *; a
				// trailing * accepts any rest, because checkPos is false by then.
				if (offset >= patt.Length)
				{
					if (patternPosFound < 0)
					{
						if (addedStar || patt.Length == 0) patternPosFound = 0;
					}

					return !exactLength || currentPatt >= source.Length || !checkPos;
				}

				int nextPatt = regex ? patt.IndexOfAny(starXorTilde, searchStart) : patt.IndexOf('*', searchStart);

				// A ~ before * or at the very end is removed, so the * counts as a literal; any
				// other ~ stays in the piece for the ? helpers, and the character it escapes is
				// skipped.
				if (nextPatt >= 0 && patt[nextPatt] == '~')
				{
					searchStart = nextPatt + 1;
					if (searchStart < patt.Length && patt[searchStart] == '*' || nextPatt == patt.Length - 1)   //~* and ~ at the end of the string trim that character.
						patt = patt.Remove(nextPatt, 1);
					else
						searchStart++;

					// If nothing is left to scan, no further * exists and the rest becomes the
					// final piece.
					if (searchStart < patt.Length) continue;
					nextPatt = -1;
				}

				// Without regex mode, only a ~ right before * is an escape; the tilde is removed
				// and the search resumes just after the now literal *.
				if (!regex && nextPatt > 0 && patt[nextPatt - 1] == '~')
				{
					patt = patt.Remove(nextPatt - 1, 1);
					searchStart = nextPatt;
					if (searchStart < patt.Length) continue;
					nextPatt = -1;
				}

				if (nextPatt < 0)
				{
					if (offset >= patt.Length)
					{
						if (patternPosFound < 0)
						{
							if (addedStar || patt.Length == 0) patternPosFound = 0;
						}

						return !exactLength || currentPatt >= source.Length || !checkPos;
					}

					// The text after the last * is the final piece, and only it receives
					// exactLength.
					string rem = patt.Substring(offset);
					return CompareTo(source, exactLength, caseSens, ref currentPatt, checkPos, rem, ref patternPosFound, addedStar, regex);
				}

				// An empty piece, from a leading * or from **, is skipped; any other piece must be
				// found before the walk moves on.
				if (nextPatt - offset > 0)
				{
					string sub = patt.Substring(offset, nextPatt - offset); 
					if (!CompareTo(source, false, caseSens, ref currentPatt, checkPos, sub, ref patternPosFound, addedStar, regex)) return false;
				}

				offset = nextPatt + 1;
				searchStart = offset;
				// Whatever follows a * may start anywhere further on, so later pieces are no
				// longer anchored.
				checkPos = false;
				addedStar = true;
			}
		}

		/// <summary>
		/// Chooses one of four checks from checkPos and exactLength and moves position past the
		/// matched text. It sets patternPosFound only while it is still -1, so only the first
		/// matching piece is recorded.
		/// </summary>
		private static bool CompareTo(string source, bool exactLength, StringComparison caseSens, ref int position, bool checkPos, string match, ref int patternPosFound, bool addedStar, bool regex)
		{
			int startPos = position;
			if (checkPos)
			{
				position = position + match.Length;
				if (exactLength)
				{
					bool matchesAll = MatchesWhole(source, startPos, match, caseSens, regex);
					// For an anchored piece the recorded value is the position after the piece,
					// not its start.
					if (matchesAll && patternPosFound == -1) patternPosFound = StoreNextPos(position, addedStar);
					return matchesAll;
				}

				// matchLength comes back reduced by the number of removed tildes, so position
				// advances by the source characters actually consumed.
				int matchLength = match.Length;
				bool matchesStart = MatchesAt(source, startPos, match, caseSens, ref matchLength, regex);
				position = startPos + matchLength;
				if (matchesStart && patternPosFound == -1) patternPosFound = StoreNextPos(position, addedStar);
				return matchesStart;
			}

			if (exactLength)
			{
				// A floating final piece is tested against the source end, and position jumps to
				// the end.
				position = source.Length;
				int endLength = match.Length;
				// The piece may not start before startPos, so it cannot overlap text that earlier
				// pieces consumed.
				bool matchesEnd = MatchesBackwards(source, match, caseSens, ref endLength, regex) && !(source.Length - endLength < startPos);
				if (matchesEnd && patternPosFound == -1) patternPosFound = StoreNextPos(source.Length - match.Length, addedStar);
				return matchesEnd;
			}

			int foundLength = match.Length;
			int found = Matches(match, source, startPos, caseSens, ref foundLength, regex);
			// Forward search from startPos; position ends just after the found text, using the
			// length net of escapes.
			position = found + foundLength;
			if (found >= 0 && patternPosFound == -1) patternPosFound = StoreNextPos(found, addedStar);
			return found >= 0;
		}

		/// <summary>
		/// Succeeds only when the piece matches at position and covers exactly the rest of the
		/// source: a?c at 0 matches abc but not abcd.
		/// </summary>
		private static bool MatchesWhole(string source, int position, string match, StringComparison caseSens, bool regex)
		{
			int matchLength = match.Length;
			if (!MatchesAt(source, position, match, caseSens, ref matchLength, regex)) return false;
			return source.Length - position == matchLength;
		}

		/// <summary>
		/// Compares match against source at position, one literal run at a time, with each ? taking
		/// one source character unchecked. Tildes are removed from the local copy of match and
		/// subtracted from matchLength, so the caller learns how many source characters the piece
		/// covers.
		/// </summary>
		private static bool MatchesAt(string source, int position, string match, StringComparison caseSens, ref int matchLength, bool regex)
		{
			int startPos;
			int currentPos = 0;
			do
			{
				if (currentPos >= match.Length) return true;

				startPos = currentPos;
				while(true)
				{
					currentPos = regex ? match.IndexOfAny(questXorTilde, currentPos) : match.IndexOf('?', currentPos);

					// In regex mode, ~ is dropped and the character after it is stepped over, so
					// ~? is compared as a literal ?.
					if (currentPos >= 0 && match[currentPos] == '~')
					{
						match = match.Remove(currentPos, 1);
						matchLength = matchLength - 1;
						currentPos++;

						if (startPos < match.Length) continue;
						currentPos = - 1;
					}

					// Without regex mode, a ~ right before ? is dropped; the next IndexOf then
					// starts after that ?, which becomes literal.
					if (!regex && currentPos > 0 && match[currentPos - 1] == '~')
					{
						match = match.Remove(currentPos - 1, 1);
						matchLength = matchLength - 1;
					}
					else
						break;
				}

				// No ? is left in the piece, so the remaining literal tail decides the result.
				if (currentPos < 0)
				{
					if (position + startPos >= source.Length || match.Length - startPos < 0) return false;

					return String.Compare(source, position + startPos, match, startPos, match.Length - startPos, caseSens) == 0;
				}

				// The literal run before this ? must match; the ? then takes one source character.
				if (String.Compare(source, position + startPos, match, startPos, currentPos - startPos, caseSens) != 0) return false;

				currentPos++;
				// A piece ending in ? returns here; otherwise the loop goes on only while the
				// source still has a character where the next run starts.
				if (currentPos >= match.Length) return true;

			} while (currentPos + position < source.Length);

			return false;
		}

		/// <summary>
		/// Checks that match, with its ? wildcards and escapes, sits flush against the end of
		/// source.
		/// </summary>
		private static bool MatchesBackwards(string source, string match, StringComparison caseSens, ref int matchLength, bool regex)
		{
			int endPos;
			int currentPat;
			if (regex)
			{
				// The forward search starts where the piece would have to begin. If tildes were
				// removed, the piece is shorter in the source, so the search is repeated from the
				// start computed with that shorter length.
				int found = Matches(match, source, Math.Max(0, source.Length - match.Length), caseSens, ref matchLength, true);
				if (match.Length != matchLength && found >= 0)
				{
					int unescapedLength = matchLength;
					matchLength = match.Length;
					found = Matches(match, source, Math.Max(0, source.Length - unescapedLength), caseSens, ref matchLength, true);
				}
				// The found text must end exactly at the source end.
				return found >= 0 && found == source.Length - matchLength;
			}

			// Without regex mode, the piece is walked from its end and split at each ?; runs are
			// compared right-aligned, at source.Length - match.Length plus their index in match.
			currentPat = match.Length - 1;
			do
			{
				if (currentPat < 0) return true;

				endPos = currentPat;
				while(true)
				{
					currentPat = match.LastIndexOf('?', currentPat);

					// ~? is unescaped by removing the tilde, and endPos and currentPat shift left
					// to follow the shorter match.
					if (!regex && currentPat > 0 && match[currentPat - 1] == '~')
					{
						match = match.Remove(currentPat - 1, 1);
						matchLength = matchLength - 1;
						endPos--;
						currentPat -= 2;
						if (currentPat < 0) break;
					}
					else
						break;
				}

				// The leftmost run spans from the start of match to endPos; it also fails when
				// source is shorter than match.
				if (currentPat < 0)
				{
					if (source.Length - match.Length < 0) return false;

					if (source.Length - match.Length + endPos > source.Length) return false;

					return String.Compare(source, source.Length - match.Length, match, 0, endPos + 1, caseSens) == 0;
				}

				if (source.Length - match.Length + currentPat + 1 < 0) return false;
				// Compares the run between this ? and endPos; the ? itself takes one source
				// character.
				if (String.Compare(source, source.Length - match.Length + currentPat + 1, match, currentPat + 1, endPos - currentPat, caseSens) != 0) return false;

				currentPat--;

			} while (source.Length - match.Length + currentPat + 1 >= 0);

			return false;
		}

		//Returns position parsed or -1 if no match.
		private static int Matches(string patterns, string source, int position, StringComparison caseSens, ref int nextPos, bool regex)
		{
			// Finds the first place at or after position where patterns matches, with ? as any one
			// character. nextPos enters as the piece length and leaves reduced by one for each
			// removed tilde. The piece is split into tokens, one per literal run plus an empty
			// token for each ?; a??b gives a, empty, empty, b.
			int currentPat = position;
			int currentPatt = 0;

			int nextPat;
			int segStart;
			List<string> tokens = null;
			while(true)
			{
				segStart = currentPatt;
				while(true)
				{
					currentPatt = regex ? patterns.IndexOfAny(questXorTilde, currentPatt) : patterns.IndexOf('?', currentPatt);

					if (currentPatt >= 0 && patterns[currentPatt] == '~')
					{
						patterns = patterns.Remove(currentPatt, 1);
						nextPos = nextPos - 1; //remove tilde (should be counted for nextPos but not for currentPos.
						currentPatt++;
						if (segStart < patterns.Length) continue;
						currentPatt = -1;
					}

					if (!regex && currentPatt > 0 && patterns[currentPatt -1] == '~')
					{
						patterns = patterns.Remove(currentPatt - 1, 1);
						nextPos = nextPos - 1; //remove tilde (should be counted for nextPos but not for currentPos.
					}
					else
						break;
				}

				if (currentPatt < 0)
				{
					if (tokens == null)
					{
						// A piece without ? is a plain IndexOf, but nothing is found once the
						// start lies at or past the end of source.
						if (currentPat >= source.Length) return -1;

						return source.IndexOf(patterns, currentPat, caseSens);
					}

					tokens.Add(patterns.Substring(segStart));
					break;
				}

				if (tokens == null)
				{
					tokens = new List<string>();
				}

				string st = patterns.Substring(segStart, currentPatt - segStart); 
				tokens.Add(st);
				if (st != "") tokens.Add("");

				currentPatt++;
			}

			nextPat = currentPat;

			int source0Search;
			while (true)
			{
				if (nextPat >= source.Length) return -1;

				// Each candidate start is where the first token occurs; StoreResult checks the
				// rest, and on failure the scan restarts one character later.
				source0Search = source.IndexOf(tokens[0], nextPat, caseSens);
				if (source0Search < 0) return -1;

				if (StoreResult(source, source0Search, tokens, caseSens))
					break;
	
				nextPat = source0Search + 1;
			}

			return source0Search;
		}

		/// <summary>
		/// Checks tokens after the first in order from s, stepping by the previous token's length,
		/// or by 1 for an empty token standing for a ?. Example: tokens a, empty, b at s=0 in axb
		/// check the empty token at index 1, then b at index 2.
		/// </summary>
		private static bool StoreResult(string source, int s, List<string> tokens, StringComparison caseSens)
		{
			int index = s;
			for (int i = 1; i < tokens.Count; i++)
			{
				index += Math.Max(tokens[i - 1].Length, 1);

				// Fails when a token would run past the source end.
				if (index + tokens[i].Length > source.Length) return false;

				if (String.Compare(source, index, tokens[i], 0, tokens[i].Length, caseSens) != 0) return false;
			}
			return true;
		}

		/// <summary>
		/// Once a * has come before, 0 is recorded instead of the position.
		/// </summary>
		private static int StoreNextPos(int position, bool addedStar)
		{
			if (addedStar) return 0;

			return position;
		}

	}

}

namespace FlexCel.Core
{
	/// <summary>
	/// Builds dash patterns as alternating on and off lengths, in multiples of the line width.
	/// </summary>
	internal static class AssetReference
	{
		private static float[] ToFloatArray(double[] values)
		{
			if (values == null) return null;

			float[] res = new float[values.Length];
			for (int i = 0; i < res.Length; i++)
			{
				res[i] = (float)values[i];
			}
			return res;
		}

		public static double[] TestIntersect(TUIDashStyle dashStyle, double lineWidth, TLineCap lineCap, bool adjustForCaps)
		{
			// Widths below 1 count as 1, so thin lines still get dashes of visible length.
			double w = Math.Max(1, lineWidth);

			// With non-flat caps and adjustForCaps, each dash shrinks by one width and each gap
			// grows by one, so the period stays the same. Example: Dash at width 2 gives 8 and 6
			// unadjusted, and 6 and 8 adjusted.
			double err = (!adjustForCaps || lineCap == TLineCap.Flat)? 0 : -w;

			switch (dashStyle)
			{
				case TUIDashStyle.Dot:
					return new double[]{w + err, w - err};

				case TUIDashStyle.SmallDash:
					return new double[]{w * 3 + err, w * 1 - err};

				case TUIDashStyle.Dash:
					return new double[]{w * 4 + err, w * 3 - err};

				case TUIDashStyle.DashDot:
					return new double[]{w * 4 + err, w * 3 - err, w * 1 + err, w * 3 - err};

				case TUIDashStyle.LongDash:
					return new double[]{w * 8 + err, w * 3 - err};

				case TUIDashStyle.LongDashDot:
					return new double[]{w * 8 + err, w * 3 - err, w * 1 + err, w * 3 - err};

				case TUIDashStyle.LongDashDotDot:
					return new double[]{w * 8 + err, w * 3 - err, w * 1 + err, w * 3 - err, w * 1 + err, w * 3 - err};

				default:
					// Any other style has no pattern and returns null.
					return null;
			}
		}

		/// <summary>
		/// The same pattern as TestIntersect, converted to float; null stays null.
		/// </summary>
		internal static float[] MsgtryRef(TUIDashStyle dashStyle, double lineWidth, TLineCap lineCap, bool adjustForCaps)
		{
			return ToFloatArray(TestIntersect(dashStyle, lineWidth, lineCap, adjustForCaps));
		}
	}

	/// <summary>
	/// InEmacs is -1, outside the run of the other members, which count up from IsPassive at 0.
	/// </summary>
	internal enum ChromeBehavior
	{
		InEmacs = -1,
		IsPassive = 0,
		IterationCode,
		Choice,
		Constructed,
		Histogram
	}

	/// <summary>
	/// Field-only value type with no behaviour; assignment copies it, so changes to a copy do not
	/// reach the original.
	/// </summary>
	internal struct MachineKey40
	{
		internal int ShiftRight;
		internal int EndConstructor;
		internal TStructRefSection IsRaisingEvent;
		internal string FeedUrl;
		internal string ClassOrStruct;
		internal bool InvalidRange;
		internal bool ColonRole;
	}

	internal enum FieldSig
	{
		VerifierBox,
		Distance,
		LocalVariables
	}
}
