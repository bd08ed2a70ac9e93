/*
 * Matches strings against wildcard patterns where '*' stands for any run of characters, '?' for
 * exactly one, and '~' escapes. MatchPattern cuts the pattern at unescaped stars and hands each
 * piece to MatchSegment, threading CurrentPos by ref so each segment is sought only after the
 * previous one. MatchSegment picks one of four ways to match a segment: exact, prefix, suffix, or
 * a free search (FindSegment). Which one it uses depends on whether the segment is still tied to
 * the start of the value and whether it is the last one. AsSucceeded tests a whole value, while
 * TrickyCast3 searches and reports a position.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Core 
{
	internal static class RecurExpr 
	{
		#region Private Members

		/// <summary>
		/// StarOrTilde drives the pattern-level split at stars; QuestionOrTilde drives the split at
		/// '?' inside one segment, both only when TildeEscapes is true.
		/// </summary>
		static readonly char[] StarOrTilde = new char[] {'*', '~'};
		static readonly char[] QuestionOrTilde = new char[] {'?', '~'};
		/// <summary>
		/// MatchPos must be -1 on entry to be filled. The first segment that matches sets it, or it
		/// is set to 0 when the pattern is empty or held a wildcard. AnchorStart stays in force
		/// only until the first star is passed.
		/// </summary>
		static bool MatchPattern(string Pattern, string Value, int Start, bool AnchorStart, bool AnchorEnd, StringComparison Comparison, ref int MatchPos, bool TildeEscapes)
		{
			string PatternLocal = Pattern;
			int i = 0;
			int j = 0;
			int CurrentPos = Start;
			bool AnchorStartLocal = AnchorStart;
			bool ThereWasSomeWildcard = false;

			for(;;)
			{
				if (i >= PatternLocal.Length)
				{
					if (MatchPos < 0)
					{
						if (ThereWasSomeWildcard || PatternLocal.Length == 0) MatchPos = 0;
					}

					// Matching the whole pattern fails only when an end anchor is required, the
					// value is not used up, and no star loosened the start. For example, an empty
					// pattern with both anchors matches only an empty value.
					return !AnchorEnd || CurrentPos >= Value.Length || !AnchorStartLocal;
				}

				// j is where the search resumes and can run ahead of i, so escaped characters stay
				// inside the current segment instead of splitting it.
				int SearchPos = TildeEscapes ? PatternLocal.IndexOfAny(StarOrTilde, j) : PatternLocal.IndexOf('*', j);

				if (SearchPos >= 0 && PatternLocal[SearchPos] =='~')
				{
					j = SearchPos +1;
					// "~*" and a trailing '~' lose their tilde here, so the star becomes literal
					// text. Any other "~x" is skipped whole and left for the segment code to
					// unescape.
					if (j < PatternLocal.Length && PatternLocal[j] == '*' || SearchPos == PatternLocal.Length -1)
					{
						PatternLocal = PatternLocal.Remove(SearchPos, 1);

					}
					else
					{
						j++;
					}
					if (j < PatternLocal.Length)
						continue;
					else
						SearchPos = -1;

				}

				// Without TildeEscapes, a tilde counts only right before '*' (here) or '?' (in the
				// segment functions); anywhere else it is a literal character.
				if (!TildeEscapes && SearchPos > 0 && PatternLocal[SearchPos -1] == '~')
				{
					PatternLocal = PatternLocal.Remove(SearchPos -1, 1);
					j = SearchPos;
					if (j < PatternLocal.Length)
						continue;
					else
						SearchPos = -1;
				}


				if (SearchPos < 0)
				{
					if (i >= PatternLocal.Length)
					{
						if (MatchPos < 0)
						{
							if (ThereWasSomeWildcard || PatternLocal.Length == 0) MatchPos = 0;
						}

						return !AnchorEnd || CurrentPos >= Value.Length || !AnchorStartLocal;
					}

					// Only the last segment inherits AnchorEnd, because earlier segments are
					// always followed by a star.
					string Segment = PatternLocal.Substring(i);
					return MatchSegment(Value, AnchorEnd, Comparison, ref CurrentPos, AnchorStartLocal, Segment, ref MatchPos, ThereWasSomeWildcard, TildeEscapes);
				}
				else
				{

					if (SearchPos - i > 0) //empty string should always match.
					{
						string Segment = PatternLocal.Substring(i, SearchPos-i);

						if (!MatchSegment(Value, false, Comparison, ref CurrentPos, AnchorStartLocal, Segment, ref MatchPos, ThereWasSomeWildcard, TildeEscapes)) 
							return false;
					}

					i = SearchPos+1;
					j = i;
					// Once a star is passed, later segments may float, and MatchPos for them
					// resolves to 0 through ResultPosition.
					AnchorStartLocal = false;
					ThereWasSomeWildcard = true;
					continue;

				}
			}
		}

		/// <summary>
		/// Chooses among exact, prefix, suffix or free search from AnchorStart and AnchorEnd.
		/// CurrentPos is left just past the matched text so the caller can continue from there.
		/// </summary>
		private static bool MatchSegment(string Value, bool AnchorEnd, StringComparison Comparison, ref int CurrentPos, bool AnchorStart, string Segment, ref int MatchPos, bool AfterWildcard, bool TildeEscapes)
		{
		
			int OriginalCurrent = CurrentPos;
			if (AnchorStart)
			{   
				CurrentPos += Segment.Length;

				if (AnchorEnd)
				{
					bool Result = MatchExactly(Value, OriginalCurrent, Segment, Comparison, TildeEscapes);
					if (Result && MatchPos == -1) MatchPos = ResultPosition(CurrentPos, AfterWildcard);
					return Result;

				}
				else
				{
					
					int iF = Segment.Length;
					bool Result = MatchAtStart(Value, OriginalCurrent, Segment, Comparison, ref iF, TildeEscapes);
					// iF comes back reduced by one for each tilde removed, so CurrentPos advances
					// by the number of characters consumed in Value, not by the escaped pattern
					// length.
					CurrentPos = OriginalCurrent + iF;
					if (Result && MatchPos == -1)  MatchPos = ResultPosition(CurrentPos, AfterWildcard);
					return Result;
				}
			}
			else if (AnchorEnd)
			{
				CurrentPos = Value.Length;

				int iL = Segment.Length;
				// The suffix may not begin before OriginalCurrent, so it cannot reuse characters
				// already matched by an earlier segment.
				bool Result = MatchAtEnd(Value, Segment, Comparison, ref iL, TildeEscapes) && !(Value.Length - iL < OriginalCurrent);
				if (Result && MatchPos == -1) MatchPos = ResultPosition(Value.Length - Segment.Length, AfterWildcard);
				return Result;
			}
			else
			{

				int iA = Segment.Length;
				int StartOfMatch = FindSegment(Value, Segment, OriginalCurrent, Comparison, ref iA, TildeEscapes);
				CurrentPos = StartOfMatch + iA;

				if (StartOfMatch >= 0 && MatchPos == -1) MatchPos = ResultPosition(StartOfMatch, AfterWildcard);
				return StartOfMatch >= 0;
			}
		}

		/// <summary>
		/// Passes only when the prefix match consumes exactly the rest of Value. i2 is the
		/// unescaped length, which is compared with the remaining characters.
		/// </summary>
		private static bool MatchExactly(string Value, int Start, string Segment, StringComparison Comparison, bool TildeEscapes)
		{
			int i2 = Segment.Length;
			if (!MatchAtStart(Value, Start, Segment, Comparison, ref i2, TildeEscapes))
				return false;

			return Value.Length - Start == i2;
		}

		/// <summary>
		/// Walks the segment in literal runs separated by '?'. Each run is compared at the same
		/// offset in Value, and each '?' consumes one character. With TildeEscapes, a tilde is
		/// removed and the following character is treated literally.
		/// </summary>
		private static bool MatchAtStart(string Value, int Start, string Segment, StringComparison Comparison, ref int SegmentLength, bool TildeEscapes)
		{
			int I2 = 0;

			do
			{


				if (I2 >= Segment.Length)
					return true;

				int i1 = I2;


				for(;;)
				{
					I2 = TildeEscapes ? Segment.IndexOfAny(QuestionOrTilde, I2) : Segment.IndexOf('?', I2);
					if (I2 >= 0 && Segment[I2] == '~')
					{
						Segment = Segment.Remove(I2, 1);
						SegmentLength--;
						// After removal, I2 points at the escaped character; stepping past it
						// keeps that character from being seen as a wildcard.
						I2++;
						if (i1 < Segment.Length)
							continue;
						else
							I2 = -1;

					}

					if (!TildeEscapes && I2>0 && Segment[I2-1] == '~')
					{
						Segment = Segment.Remove(I2-1, 1);
						SegmentLength--;
					}
					else
						break;



				}

				if (I2 < 0)
				{
					//match everything after i1 and return.
					if (Start + i1 >= Value.Length)
						return false;

					if (Segment.Length - i1 < 0)
						return false;

					return String.Compare(Value, Start + i1, Segment, i1, Segment.Length - i1, Comparison) == 0;

				}

				if (String.Compare(Value, Start + i1, Segment, i1, I2-i1, Comparison) != 0)
				{
					return false;
				}

				// Steps over the '?' so the next literal run starts one character later in both
				// Segment and Value.
				I2++;

				if (I2 >= Segment.Length)
					return true;

			} while (I2 + Start < Value.Length);

			return false;
	
		}

		/// <summary>
		/// With TildeEscapes, reuses FindSegment and requires the hit to end exactly at the end of
		/// Value. Otherwise it scans the segment backwards from its last character, aligning it to
		/// the end of Value.
		/// </summary>
		private static bool MatchAtEnd(string Value, string Segment, StringComparison Comparison, ref int SegmentLength, bool TildeEscapes)
		{

			int i1, i2;

			if (TildeEscapes)
			{
				int StartOfMatch = FindSegment(Value, Segment, Math.Max(0, Value.Length - Segment.Length), Comparison, ref SegmentLength, true);
				int Unescaped = Segment.Length;
				// The first search used the escaped length. Once tildes have been removed, the
				// search is repeated from Value.Length minus the real length, e.g. "a~?" against
				// "xa?" is retried from 1.
				if (Segment.Length != SegmentLength && StartOfMatch >= 0)
					StartOfMatch = FindSegment(Value, Segment, Value.Length - SegmentLength, Comparison, ref Unescaped, true);

				return StartOfMatch >= 0 && StartOfMatch == Value.Length - SegmentLength;
			}

			else
			{

				i2 = Segment.Length-1;

				do
				{
					if (i2 < 0)
						return true;

					i1 = i2;

					for(;;)
					{
						i2 = Segment.LastIndexOf('?', i2);
						if (!TildeEscapes && i2 > 0 && Segment[i2-1] == '~')
						{
							Segment = Segment.Remove(i2-1, 1);
							SegmentLength--;
							// Removing the tilde shortens Segment by one, so i1 and the
							// end-aligned offset Value.Length - Segment.Length + index shift
							// together and stay in step.
							i1--;
							i2 -= 2;
							if (i2 < 0)
								break;
						}
						else
							break;
	
					}

					if (i2 < 0)
					{
						//match everything after i1 and return.

						if (Value.Length - Segment.Length < 0 || Value.Length - Segment.Length + i1 > Value.Length)
							return false;

						return String.Compare(Value, Value.Length - Segment.Length, Segment, 0, i1+1, Comparison) == 0;

					}

					if (Value.Length - Segment.Length + i2 + 1 < 0)
						return false;

					if (String.Compare(Value, Value.Length - Segment.Length + i2 + 1, Segment, i2 + 1, i1-i2, Comparison) != 0) 
					{
						return false;
					}


					i2--;

				} while (Value.Length - Segment.Length + i2 + 1 >= 0);
	

				return false;
			}

		}

        /// <summary>
        /// Returns where Segment first occurs in Value at or after Start, or -1. For example, "a?b"
        /// becomes the parts ["a", "", "b"], in which each "" stands for one '?'.
        /// </summary>
        private static int FindSegment(string Value, string Segment, int Start, StringComparison Comparison, ref int SegmentLength, bool TildeEscapes)
		{
			int i1;
			int I2 = 0;

			List<string> SubStrings = null;

			for (;;)
			{

				i1 = I2;


				for(;;)
				{
					I2 = TildeEscapes ? Segment.IndexOfAny(QuestionOrTilde, I2) : Segment.IndexOf('?', I2);
					if (I2 >= 0 && Segment[I2] == '~')
					{
						Segment = Segment.Remove(I2, 1);
						SegmentLength--;
						I2++;
						if (i1 < Segment.Length)
							continue;
						else
							I2 = -1;
					}

					if (!TildeEscapes && I2 > 0 && Segment[I2-1] == '~')
					{
						Segment = Segment.Remove(I2-1, 1);
						SegmentLength--;
					}
					else
						break;

				}

				if (I2 < 0)
				{
					if (SubStrings == null)
						if (Start >= Value.Length) return -1;
						else
							return Value.IndexOf(Segment, Start, Comparison);
					else
						SubStrings.Add(Segment.Substring(i1));

					break;
				}
			
				if (SubStrings == null) SubStrings = new List<string>(); 
				string last = Segment.Substring(i1, I2-i1);
				SubStrings.Add(last);
				// A '?' after a nonempty run adds an extra "" placeholder. Consecutive '?' each
				// add just one, so "a??b" gives ["a", "", "", "b"].
				if (last != "") SubStrings.Add("");


				I2++;
			}


			int I3 = Start;
			int I4;
			do
			{
                if (I3 >= Value.Length) return -1;
				// Candidates are found by the first part and then checked as a whole. A failed
				// candidate retries one character later, so overlapping starts are not missed.
				I4 = Value.IndexOf(SubStrings[0], I3, Comparison);
				if (I4 < 0) return -1;
				if (MatchesAt(Value, I4, SubStrings, Comparison))
					break;
				else
					I3 = I4 + 1;
			}
			while (true);

			return I4;
	
		}

		private static bool MatchesAt(string Value, int Position, List<string> Parts, StringComparison Comparison)
		{
			int I = Position;
			for (int i = 1; i < Parts.Count; i++)
			{

				// Each part advances the cursor by its length, and each "" placeholder advances it
				// by one character.
				I += Math.Max(Parts[i-1].Length,1);
				if (I + Parts[i].Length > Value.Length) return false;
				if (String.Compare(Value, I, Parts[i], 0, Parts[i].Length, Comparison) != 0)
					return false;
				
			}

			return true;
		}

		private static int ResultPosition(int Position, bool AfterWildcard)
		{
			return AfterWildcard ? 0 : Position;
		}
		#endregion

		/// <summary>
		/// Unanchored search with tilde escapes, returning the match start, 0 when the pattern
		/// begins with a star, or -1. For example, "b?d" in "abcd" gives 1.
		/// </summary>
		public static int TrickyCast3(string Pattern, string Value, int Start, StringComparison Comparison)
		{
			int Index = -1;
			if (MatchPattern(Pattern, Value, Start, false, false, Comparison, ref Index, true))
			{
				return Index;

			}
			else
				return -1;
		}

		/// <summary>
		/// Requires Pattern to cover all of Value. For example, "a*c" against "abc" matches "a" as
		/// a prefix and "c" as a suffix that starts at or after position 1.
		/// </summary>
		public static bool AsSucceeded(string Pattern, string Value, StringComparison Comparison, bool TildeEscapes)
		{
			int MatchPosition = -1;
			return MatchPattern(Pattern, Value, 0, true, true, Comparison, ref MatchPosition, TildeEscapes);
		}

	}
}
