/*
 * Holds several small, independent helpers for formula and collection work. A family of node types
 * each combines the values its operands return from ClearOptions with one arithmetic or
 * trigonometric formula, reports a short operator text, and rebuilds itself for a token through a
 * helper of its base class. SetHandler matches patterns containing '*', '?' and '~' against text.
 * It can search for the first place a pattern fits, or test whether a whole string fits.
 * SearchType splits the pattern at each '*' and hands each piece to TestSave, which picks a
 * matcher by whether the piece is anchored and whether it must reach the end of the text. The rest
 * are a value pair with field-wise equality, a single sentinel instance, a flag struct changed by
 * copying, and a list that is also indexed by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
namespace FlexCel.Core
{
	internal class LeafArgList : QueueRequest
	{
		/// <summary>
		/// Evaluates all three operands with the same index, coordinates and id, then returns first
		/// plus second minus third; 5, 2 and 4 give 3.
		/// </summary>
		protected override double BuildRegEx(int index, TDrawingRelativeRect coords, Guid id)
		{
			return WriteHandlers.ClearOptions(index, coords, id) + AspectCheckbox.ClearOptions(index, coords, id) - KeyServiceName.ClearOptions(index, coords, id);
		}

		internal override string TestDayOfMonth()
		{
			return "+-"; 
		}

		/// <summary>
		/// Passes a new, empty instance of this type, not this one, to the base FindVariable helper
		/// together with the token.
		/// </summary>
		public override TYPTYPE OutlineParams(ActionToken token)
		{
			return FindVariable(new LeafArgList(), token);
		}
	}

	internal class TimeoutHandler : QueueRequest
	{
		/// <summary>
		/// Adds the first two operands and divides by the third in double arithmetic, so 2, 4 and 3
		/// give 2. A zero divisor yields an infinity, and 0/0 yields NaN, rather than an exception.
		/// </summary>
		protected override double BuildRegEx(int index, TDrawingRelativeRect coords, Guid id)
		{
			return (WriteHandlers.ClearOptions(index, coords, id) + AspectCheckbox.ClearOptions(index, coords, id))/KeyServiceName.ClearOptions(index, coords, id);
		}
		internal override string TestDayOfMonth()
		{
            return "+/";
		}

		public override TYPTYPE OutlineParams(ActionToken token)
		{
			return FindVariable(new TimeoutHandler(), token);
		}
	}
	internal class MyFlagsEnum : Input1Checker
	{
		/// <summary>
		/// Uses only the first operand, matching the one-operand base class, and returns its
		/// absolute value.
		/// </summary>
		protected override double BuildRegEx(int index, TDrawingRelativeRect coords, Guid id)
		{
			return Math.Abs(WriteHandlers.ClearOptions(index, coords, id));
		}
		internal override string TestDayOfMonth()
		{
			return "abs";
		}

		public override TYPTYPE OutlineParams(ActionToken token)
		{
			return Backslashes(new MyFlagsEnum(), token);
		}
	}
	internal class PlaceGeoJson : PaletteManager
	{
		/// <summary>
		/// Multiplies the first operand by the cosine of the second after AddRelease transforms it;
		/// ByteSerializer has the same shape with sine.
		/// </summary>
		protected override double BuildRegEx(int index, TDrawingRelativeRect coords, Guid id)
		{
			return WriteHandlers.ClearOptions(index, coords, id) *Math.Cos(AddRelease(AspectCheckbox.ClearOptions(index, coords, id)));
		}
		internal override string TestDayOfMonth()
		{
			return "cos";
		}

		public override TYPTYPE OutlineParams(ActionToken token)
		{
			return GetCref(new PlaceGeoJson(), token);
		}
	}
	internal class NewsDialog : QueueRequest
	{
		/// <summary>
		/// Returns the length of the three-operand vector, the square root of the sum of squares;
		/// 2, 3 and 6 give the square root of 49, which is 7.
		/// </summary>
		protected override double BuildRegEx(int index, TDrawingRelativeRect coords, Guid id)
		{
			return Math.Sqrt(Math.Pow(WriteHandlers.ClearOptions(index, coords, id), 2) + Math.Pow(AspectCheckbox.ClearOptions(index, coords, id), 2) + Math.Pow(KeyServiceName.ClearOptions(index, coords, id), 2));
		}
		internal override string TestDayOfMonth()
		{
			return "mod"; 
		}

		public override TYPTYPE OutlineParams(ActionToken token)
		{
			return FindVariable(new NewsDialog(), token);
		}
	}
	internal class ClusterExample : QueueRequest
	{
		/// <summary>
		/// Returns first times the sine of the angle whose tangent is third over second, which
		/// equals first times third divided by the square root of second squared plus third
		/// squared. With 5, 3 and 4 the sine is 0.8 and the result is 4. Atan2 gives angle 0 when
		/// second and third are both zero, so the result is then 0.
		/// </summary>
		protected override double BuildRegEx(int index, TDrawingRelativeRect coords, Guid id)
		{
			return WriteHandlers.ClearOptions(index, coords, id) * Math.Sin(Math.Atan2(KeyServiceName.ClearOptions(index, coords, id), AspectCheckbox.ClearOptions(index, coords, id)));
		}
		internal override string TestDayOfMonth()
		{
			return "sat2";
		}

		public override TYPTYPE OutlineParams(ActionToken token)
		{
			return FindVariable(new ClusterExample(), token);
		}
	}
	internal class ByteSerializer : PaletteManager
	{
		/// <summary>
		/// The first operand scales the sine of the second operand after AddRelease transforms it.
		/// </summary>
		protected override double BuildRegEx(int index, TDrawingRelativeRect coords, Guid id)
		{
			return WriteHandlers.ClearOptions(index, coords, id) * Math.Sin(AddRelease(AspectCheckbox.ClearOptions(index, coords, id)));
		}
		internal override string TestDayOfMonth()
		{
			return "sin";
		}

		public override TYPTYPE OutlineParams(ActionToken token)
		{
			return GetCref(new ByteSerializer(), token);
		}
	}
	internal class ArrayType : Input1Checker
	{
		/// <summary>
		/// Square root of the single operand; a negative operand gives NaN from Math.Sqrt, not an
		/// error.
		/// </summary>
		protected override double BuildRegEx(int index, TDrawingRelativeRect coords, Guid id)
		{

			return Math.Sqrt(WriteHandlers.ClearOptions(index, coords, id));
		}
		internal override string TestDayOfMonth()
		{
			return "sqrt";
		}

		public override TYPTYPE OutlineParams(ActionToken token)
		{
			return Backslashes(new ArrayType(), token);
		}
	}

	/// <summary>
	/// Pairs two values and compares them field by field, so instances with equal parts are equal
	/// and hash alike.
	/// </summary>
	internal class FacebookGraph
	{
		internal NullProxy SignalReset;
		internal CV_PUBSYMFLAGS VerMinor;

		public override bool Equals(object obj)
		{
			FacebookGraph other = obj as FacebookGraph;
			if (other == null) return false;

			// The two-argument Equals here is the static object.Equals, which treats two nulls as
			// equal and otherwise calls the instance Equals, so null fields compare without
			// throwing.
			if (!Equals(SignalReset, other.SignalReset)) return false;
			if (!Equals(VerMinor, other.VerMinor)) return false;

			return true;
		}

		public override int GetHashCode()
		{
			// Hashes exactly the two fields that Equals compares, which keeps equal instances on
			// equal hashes.
			return HeightTreeNode.AddIssue(new object[] { SignalReset, VerMinor });
		}


		/// <summary>
		/// Builds a new pair from this one's parts transformed by the token. SignalReset is
		/// dereferenced unconditionally, so it must not be null here; a null VerMinor is allowed
		/// and stays null in the result.
		/// </summary>
		internal FacebookGraph GetStatusAfter(ActionToken token)
		{
			FacebookGraph RetVal = new FacebookGraph();
			RetVal.SignalReset = SignalReset.OnDestroyed(token);
			if (VerMinor != null) RetVal.VerMinor = VerMinor.UnloadModule(token);
			return RetVal;
		}
	}

	/// <summary>
	/// Wildcard matching where '*' spans any run of characters, '?' stands for exactly one
	/// character, and '~' makes the following wildcard literal.
	/// </summary>
	internal static class SetHandler
	{
        /// <summary>
        /// With escapes on, the star splits the pattern into pieces and the tilde protects whatever
        /// follows it.
        /// </summary>
        private static readonly char[] PushedToken = new []{'*', '~'};
        /// <summary>
        /// Used inside a single piece: '?' is the one-character wildcard and '~' escapes it.
        /// </summary>
        private static readonly char[] Connections = new[] { '?', '~' };

		/// <summary>
		/// Finds where the pattern first fits text at or after startIndex, with escapes on, and
		/// returns that position or -1; the match may end anywhere. When a '*' comes before the
		/// first non-empty piece, as in "*ab", the result is 0 rather than the position of "ab". An
		/// empty pattern returns 0.
		/// </summary>
		public static int CreateRoot(string pattern, string text, int startIndex, StringComparison comparisonType)
		{
			int RetVal = -1;
            if (SearchType(pattern, text, startIndex, false, false, comparisonType, ref RetVal, true))
                return RetVal;
			
			return -1;
		}


		/// <summary>
		/// Tests the whole text: the first piece is anchored at 0 and the last must end at the text
		/// end. For "a*c" on "abc", "a" matches at 0, then "c" is a suffix starting no earlier than
		/// 1, so the result is true.
		/// </summary>
		public static bool WriteInt16(string pattern, string text, StringComparison comparisonType, bool useEscapes)
		{
			int index = -1;
			return SearchType(pattern, text, 0, true, true, comparisonType, ref index, useEscapes);
		}

		/// <summary>
		/// Walks the pattern one '*' at a time. patternIndex is where the current piece starts,
		/// searchIndex is where the next '*' is sought, and nameIndex is how much text is consumed.
		/// searchIndex moves past escaped stars while patternIndex stays put. hasFixedLiteral holds
		/// only for the first piece of a whole-string match; hasFixedLiteralAtEnd records that a
		/// star was passed.
		/// </summary>
		private static bool SearchType(string pattern, string text, int startIndex, bool fromEnd, bool allowTrailing, StringComparison comparisonType, ref int index, bool useEscapes)
		{
			string s = pattern;
			int patternIndex = 0; 
			int searchIndex = 0;
			int nameIndex = startIndex;

			bool hasFixedLiteral = fromEnd;
			bool hasFixedLiteralAtEnd = false;

			do
			{
				if (patternIndex < s.Length)
				{
					int strLiteralIndex;
					if (useEscapes) strLiteralIndex = s.IndexOfAny(PushedToken, searchIndex);
					else strLiteralIndex = s.IndexOf('*', searchIndex);


					if (strLiteralIndex >= 0)
					{ 
						// With escapes, a tilde before '*' or at the pattern end is removed, so
						// the star stays literal text. Any other tilde is left for the '?'
						// matchers, and the character after it is skipped. Either way the search
						// resumes without closing the current piece.
						if (s[strLiteralIndex] == '~')
						{
							searchIndex = strLiteralIndex + 1;
							if (searchIndex < s.Length && s[searchIndex] == '*' || strLiteralIndex == s.Length - 1)
							{ 
								s = s.Remove(strLiteralIndex, 1); 
							}
							else searchIndex++;
						
							if (searchIndex < s.Length) continue;
							else strLiteralIndex = -1;
						}

						// Without escapes only a tilde directly before '*' counts; it is dropped
						// and the search resumes just after the now literal star.
						if (!useEscapes && strLiteralIndex > 0 && s[strLiteralIndex - 1] == '~')
						{
							s = s.Remove(strLiteralIndex - 1, 1);
							searchIndex = strLiteralIndex;
							if (searchIndex < s.Length) continue;
							else strLiteralIndex = -1;
						}
					}


					if (strLiteralIndex < 0)
					{
						// Removing a trailing tilde can leave nothing after the last star, which
						// is handled like a pattern ending in '*'.
						if (patternIndex >= s.Length)
						{
							if (index < 0)
							{
								if (hasFixedLiteralAtEnd || s.Length == 0)
									index = 0;
							}
							return (!allowTrailing || nameIndex >= text.Length || !hasFixedLiteral);
						}
						else
						{
							// The last piece may be anchored to the end of text when allowTrailing
							// is set.
							string strLiteral2 = s.Substring(patternIndex);
							return TestSave(text, allowTrailing, comparisonType, ref nameIndex, hasFixedLiteral, strLiteral2, ref index, hasFixedLiteralAtEnd, useEscapes);
						}
					}

					// Middle pieces are never tied to the text end, and an empty piece, such as
					// the one between "**", is skipped.
					if (strLiteralIndex - patternIndex > 0)
					{
						string  strLiteral1 = s.Substring(patternIndex, strLiteralIndex - patternIndex);
						if (!TestSave(text, false, comparisonType, ref nameIndex, hasFixedLiteral, strLiteral1, ref index, hasFixedLiteralAtEnd, useEscapes)) return false;
					}

					// Everything after a star floats, so the next piece is searched for rather
					// than compared in place.
					patternIndex = strLiteralIndex + 1;
					searchIndex = patternIndex;
					hasFixedLiteral = false;
					hasFixedLiteralAtEnd = true;
				}
				else
				{
					// The pattern ended right after a '*' or is empty. The result fails only when
					// the first piece was anchored and text remains, so an empty pattern in
					// whole-string mode matches only empty text.
					if (index < 0)
					{
						if (hasFixedLiteralAtEnd || s.Length == 0)
							index = 0;
					}
					return (!allowTrailing || nameIndex >= text.Length || !hasFixedLiteral);
				}
			} while (true);
		}

		/// <summary>
		/// Matches one piece and moves nameIndex past it. Anchored and final: the piece must fill
		/// the rest of text exactly. Anchored, not final: it must match at nameIndex. Floating and
		/// final: it must be a suffix starting no earlier than nameIndex. Floating, not final: it
		/// is searched for from nameIndex. Only the first matching piece sets index.
		/// </summary>
		private static bool TestSave(string text, bool allowTrailing, StringComparison comparisonType, ref int nameIndex, bool hasFixedLiteral, string literal, ref int index, bool hasFixedLiteralAtEnd, bool useEscapes)
		{
			int savedBeginIndex = nameIndex;
			if (hasFixedLiteral)
			{
				nameIndex += literal.Length;

				if (allowTrailing)
				{ 
					bool ret = IsAccessor(text, savedBeginIndex, literal, comparisonType, useEscapes);
					if (ret && index == -1) index = IsMember(nameIndex, hasFixedLiteralAtEnd);
					return ret;
				}
				else
				{ 
					int pos = literal.Length;
					bool ret = CreatePush(text, savedBeginIndex, literal, comparisonType, ref pos, useEscapes);
					// pos comes back as the piece length after tildes are removed, so nameIndex
					// advances by the characters actually covered in text.
					nameIndex = savedBeginIndex + pos;
					if (ret && index == -1) index = IsMember(nameIndex, hasFixedLiteralAtEnd);
					return ret;
				}
			}
			else
			{
				int patBegin;
				int endpos;
				if (allowTrailing)
				{ 
					nameIndex = text.Length;
					int pos = literal.Length;
					// The suffix may not start before savedBeginIndex, so it cannot overlap
					// earlier pieces. For "ab*b" on "ab", the suffix "b" would start at 1, before
					// 2, so the match fails.
					bool ret = CreateSettings(text, literal, comparisonType, ref pos, useEscapes) && (!(text.Length - pos < savedBeginIndex));
					if (ret && index == -1) index = IsMember(text.Length - literal.Length, hasFixedLiteralAtEnd);
					return ret; 
				}
				else
				{ 
                    patBegin = literal.Length;
                    endpos = SendRaw(text, literal, savedBeginIndex, comparisonType, ref patBegin, useEscapes);
					
					// endpos is where the piece was found and patBegin is its unescaped length, so
					// nameIndex lands just after it; on failure endpos is -1.
					nameIndex = endpos + patBegin;
					if (endpos >= 0 && index == -1) index = IsMember(endpos, hasFixedLiteralAtEnd);
					return endpos >= 0;
				}
			}
		}

		/// <summary>
		/// After matching at offset, the characters left in text must equal the unescaped piece
		/// length, so the piece ends exactly at the text end.
		/// </summary>
		private static bool IsAccessor(string text, int offset, string literal, StringComparison comparisonType, bool useEscapes)
		{
			int patLength = literal.Length;
			if (!CreatePush(text, offset, literal, comparisonType, ref patLength, useEscapes)) return false;

			return text.Length - offset == patLength;
		}

		/// <summary>
		/// Compares a piece with text at offset, comparing each fixed run up to a '?', stepping
		/// over one text character for the '?', and returning true once the piece is used up.
		/// literalLength drops by one per removed tilde. Example: "a?c" at 0 of "abc" compares "a",
		/// skips "b", then compares "c".
		/// </summary>
		private static bool CreatePush(string text, int offset, string literal, StringComparison comparisonType, ref int literalLength, bool useEscapes)
		{
			int litEnd = 0;
			do
			{
				if (litEnd >= literal.Length) return true;
				int litStart = litEnd;
				while (true)
				{ 
                    litEnd = useEscapes ? literal.IndexOfAny(Connections, litEnd) : literal.IndexOf('?', litEnd);
					// Escape mode: the tilde is removed and the next character is stepped over, so
					// it is compared as ordinary text even when it is '?'.
					if (litEnd >= 0 && literal[litEnd] == '~')
					{ 
						literal = literal.Remove(litEnd, 1);
                        literalLength--;
						litEnd++;
						if (litStart < literal.Length) continue;
						else litEnd = -1;
					}

                    // Without escapes only '~?' is special: the tilde goes, the '?' stays as
                    // literal text, and the search continues after it.
                    if (!useEscapes && litEnd > 0 && literal[litEnd - 1] == '~')
					{
						literal = literal.Remove(litEnd - 1, 1);
                        literalLength--;
					}
					else 
					{
						break;
					}
				}
				
				if (litEnd < 0)
				{
                    // No wildcard is left, so the remaining fixed text is compared in one call
                    // after checking that its start lies inside text.
                    if (offset + litStart >= text.Length || literal.Length - litStart < 0) return false;

					return String.Compare(text, offset + litStart, literal, litStart, literal.Length - litStart, comparisonType) == 0;
				}
				
				if (String.Compare(text, offset + litStart, literal, litStart, litEnd - litStart, comparisonType) != 0) return false;

				litEnd++;
				if (litEnd >= literal.Length) return true;
				
			} while (litEnd + offset < text.Length) ;

			return false;
		}

		/// <summary>
		/// Tests whether a piece matches as a suffix of text, and returns its unescaped length in
		/// literalLength.
		/// </summary>
		private static bool CreateSettings(string text, string literal, StringComparison comparisonType, ref int literalLength, bool useEscapes)
		{
			int litEnd;
			int litStartSearch;
			if (useEscapes)
			{
				// SendRaw first searches from where a suffix of the raw length would begin. If
				// tildes were removed, it searches again from text length minus the shorter
				// length, and the match must start exactly there. For "b~?" in "ab?", both
				// searches find "b?" at 1, which equals 3 minus 2.
				int pos = SendRaw(text, literal, Math.Max(0, text.Length - literal.Length), comparisonType, ref literalLength, true);
				if (literal.Length != literalLength && pos >= 0)
				{
					int escapedLength = literal.Length;
					pos = SendRaw(text, literal, text.Length - literalLength, comparisonType, ref escapedLength, true);
				}
				return pos >= 0 && pos == text.Length - literalLength;
			}

			// Without escapes the piece is compared from its end backwards, one fixed run between
			// '?' marks at a time, each run aligned against the end of text.
			litEnd = literal.Length - 1;
			do
			{
				if (litEnd < 0) return true;
				litStartSearch = litEnd;
				while (true)
				{
					litEnd = literal.LastIndexOf('?', litEnd);

                    // '~?' becomes a literal '?': the tilde is removed, the run end and
                    // literalLength shrink by one, and the search for a real wildcard continues to
                    // its left.
                    if (!useEscapes && litEnd > 0 && literal[litEnd - 1] == '~')
					{
						literal = literal.Remove(litEnd - 1, 1);
						literalLength--;
						litStartSearch--;
						litEnd -= 2;
						if (litEnd < 0) break;
					}
					else
					{
						break;
					}
				}

				if (litEnd < 0)
				{
					if (text.Length - literal.Length < 0 || text.Length - literal.Length + litStartSearch > text.Length) return false;

					return String.Compare(text, text.Length - literal.Length, literal, 0, litStartSearch + 1, comparisonType) == 0;
				}

				if (text.Length - literal.Length + litEnd + 1 < 0) return false;
				if (String.Compare(text, text.Length - literal.Length + litEnd + 1, literal, litEnd + 1, litStartSearch - litEnd, comparisonType) != 0) return false;

				// Steps over the one text character that the '?' matches.
				litEnd--;
			} while (text.Length - literal.Length + litEnd + 1 >= 0);

			return false;
		}

		/// <summary>
		/// Finds the first position at or after startIndex where a piece with '?' fits, or returns
		/// -1. A piece without wildcards uses a plain IndexOf. Otherwise it is split into
		/// fixedLits, where each empty entry stands for one wildcard character: "a?b" becomes "a",
		/// "", "b", and "??b" becomes "", "", "b".
		/// </summary>
		private static int SendRaw(string text, string literal, int startIndex, StringComparison comparisonType, ref int literalLength, bool useEscapes)
		{
			int litEnd = 0;
			List<string> fixedLits = null;

			do
			{
				int litStart = litEnd;
				while (true)
				{ 
					litEnd = useEscapes ? literal.IndexOfAny(Connections, litEnd) : literal.IndexOf('?', litEnd);
					if (litEnd >= 0 && literal[litEnd] == '~')
					{ 
						literal = literal.Remove(litEnd, 1);
						literalLength--;
						litEnd++;
						if (litStart < literal.Length) continue;
						else litEnd = -1;
					}

					if (!useEscapes && litEnd > 0 && literal[litEnd - 1] == '~')
					{ 
						literal = literal.Remove(litEnd - 1, 1);
						literalLength--;
					}
					else
					{
						break;
					}
				}

				if (litEnd < 0)
				{
					if (fixedLits == null)
					{
						// A start at or past the end never matches, even for an empty piece.
						if (startIndex >= text.Length) return -1;
						return text.IndexOf(literal, startIndex, comparisonType);
					}
					
					fixedLits.Add(literal.Substring(litStart));
					break;
				}
				
				if (fixedLits == null) fixedLits = new List<string>();
				string nextLit = literal.Substring(litStart, litEnd - litStart);
				fixedLits.Add(nextLit);
				// A non-empty run followed by '?' needs its own empty entry for the wildcard. An
				// empty run already is that entry, so each '?' gets exactly one.
				if (nextLit != "") fixedLits.Add("");

				litEnd++;
			}
			while (true);




			int searchStart = startIndex;
			int matchIndex;

			while (true)
			{ 
				if (searchStart >= text.Length) return -1;
				// Candidates are positions of the first entry; an empty first entry (a leading
				// '?') matches at searchStart itself. Each failed candidate moves the search one
				// character on.
				matchIndex = text.IndexOf(fixedLits[0], searchStart, comparisonType); 
				if (matchIndex < 0) return -1;
				if (BoxArgs(text, matchIndex, fixedLits, comparisonType)) break; 
				searchStart = matchIndex + 1;
			}
			return matchIndex;
		}

		/// <summary>
		/// Checks the remaining entries in order. It advances by the previous entry's length, or by
		/// one for an empty wildcard entry, and fails if an entry would run past text. For "a", "",
		/// "b" at 0 of "axb" it checks "" at 1 and "b" at 2.
		/// </summary>
		private static bool BoxArgs(string text, int start, List<string> literals, StringComparison comparisonType)
		{
			int pos = start;
			for (int i = 1; i < literals.Count; i++)
			{
				pos += Math.Max(literals[i - 1].Length, 1);
				if (pos + literals[i].Length > text.Length)
					return false; 

				if (String.Compare(text, pos, literals[i], 0, literals[i].Length, comparisonType) != 0) return false;
			}

			return true;
		}


		/// <summary>
		/// Reports 0 instead of the found position once a '*' has been passed before the first
		/// match.
		/// </summary>
		private static int IsMember(int position, bool atStart)
		{
			if (atStart) return 0;
			return position;
		}

	}
	/// <summary>
	/// One shared instance behind a private constructor, so values of this type can only be that
	/// instance or null; its text form is empty.
	/// </summary>
	internal class ToolBarButton
	{
        private ToolBarButton()
		{
		}

		public override string ToString()
		{
			return "";
		}
		internal static readonly ToolBarButton Filter2 = new ToolBarButton();
	}
	/// <summary>
	/// Carries two flags and a counter. Both methods return changed copies and leave the original
	/// as it was, though OriginalName can also be assigned in place.
	/// </summary>
	internal struct IntLiteral
	{
		internal bool OriginalName;
		internal readonly int ValidTypes;
		internal readonly bool UnprotectThunk;

		internal IntLiteral(bool originalName, int validTypes, bool unprotectThunk)
		{
			OriginalName = originalName;
            ValidTypes = validTypes;
            UnprotectThunk = unprotectThunk;
		}
		internal IntLiteral SetAsIncoming(bool value)
		{
			return new IntLiteral(OriginalName, ValidTypes, value);
		}

		/// <summary>
		/// Returns a copy with ValidTypes one higher, so 2 becomes 3; no upper bound is checked.
		/// </summary>
		internal IntLiteral MapVirtualKey()
		{
			return new IntLiteral(OriginalName, ValidTypes + 1, UnprotectThunk);
		}
	}

	internal class Planerator : Dictionary<string, TempDirectory>
	{
	}
	/// <summary>
	/// Keeps items both in insertion order and by the key each item reports in QueryTimeout, with
	/// keys compared ordinally and optionally ignoring case.
	/// </summary>
	internal class PolyFillType
	{
		private readonly List<ComLogManager> items;
		private readonly Dictionary<string, ComLogManager> itemsByKey;

		public PolyFillType(bool ignoreCase)
		{
			items = new List<ComLogManager>();
            IEqualityComparer<string> comparer = ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
			itemsByKey = new Dictionary<string, ComLogManager>(comparer);
		}

		/// <summary>
		/// An item whose key already exists replaces the keyed entry but is still appended to the
		/// list. The count and positional access include both, while lookup by key returns the
		/// newer one.
		/// </summary>
		public void IsNegative(ComLogManager item)
		{
			items.Add(item);
			itemsByKey[item.QueryTimeout] = item;
		}

		public void TryPrepare()
		{
			items.Clear();
			itemsByKey.Clear();
		}

		public bool TraceEvent(string key)
		{
			return itemsByKey.ContainsKey(key);
		}

		public int ParameterType
		{
			get
			{
				return items.Count;
			}
		}

		/// <summary>
		/// Uses the dictionary indexer, so a missing key throws KeyNotFoundException; TraceEvent
		/// checks for the key first.
		/// </summary>
		public ComLogManager TestTake2(string key)
		{
			return itemsByKey[key];
		}

		public ComLogManager GetHexNumber(int index)
		{
			return items[index];
		}
		
		/// <summary>
		/// Returns the most recently added item; an empty collection goes to
		/// FlxMessages.ThrowException with ErrInvalidIndex.
		/// </summary>
		public ComLogManager SwapSides()
		{
			if (ParameterType == 0)
				FlxMessages.ThrowException(FlxErr.ErrInvalidIndex);

			return GetHexNumber(ParameterType - 1);
		}
	}
}
