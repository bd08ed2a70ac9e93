/*
 * Splits a format string into at most four semicolon-separated sections and chooses the section
 * that applies to a number. When a format is given, the constructor runs ParseSections, which
 * stores each section's text and the offset of any bracketed condition in LineStart;
 * MoveTextSection then flags in EncMap the slots that were filled directly. VisitSource asks
 * GetSectionIndex for a slot: that method tries each conditioned section in order, then falls back
 * to GetDefaultSection, which chooses by the sign of the value and the number of sections.
 */
using System;
namespace FlexCel.Core
{
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// A list of THtmlTag with two extra flags; LoggerNameTest returns its items as a new array.
	/// </summary>
	internal sealed class SortTypeFlag : System.Collections.Generic.List<THtmlTag>
	{
		internal bool HoldItemPrompt;
		internal bool FavoriteColor;

		internal THtmlTag[] LoggerNameTest()
		{
			return ToArray();
		}
	}
	internal class NodeList
	{
		internal string TimesTriggered;
		internal JsonArray[] LineStart;
		internal int WriteCount;
		internal bool[] EncMap;

		internal readonly System.Globalization.CultureInfo InIterator;

		internal NodeList(System.Globalization.CultureInfo culture, string format)
		{
			TimesTriggered = format;
			LineStart = new JsonArray[4];
			EncMap = new bool[4];
			InIterator = culture;

			if (TimesTriggered != null)
			{
				ParseSections(InIterator);
			}

		}

		internal bool SignOutAll()
		{
			// True when a fourth section exists whose text is not exactly "@", or when a single
			// non-null section other than "@" satisfies EffectsManager.TransformFor with '@'.
			if (WriteCount >= 4 && LineStart[3].MetaField != "@")
			{
				return true;
			}

			if (WriteCount == 1 && LineStart[0].MetaField != null && LineStart[0].MetaField != "@" && EffectsManager.TransformFor(LineStart[0].MetaField, '@'))
			{
				return true;
			}
			return false;
		}

		private void ParseSections(System.Globalization.CultureInfo culture)
		{
			bool inQuotes = false;
			int section = 0;
			int sectionStart = 0;
			int pos = 0;

			while (pos < TimesTriggered.Length)
			{
				// A double quote flips quoting, and while quoted every character, semicolons
				// included, is passed over one at a time.
				if (TimesTriggered[pos] == '"')
				{
					inQuotes = !inQuotes;
				}

				if (inQuotes)
				{
					pos = checked(pos + 1);
				}
				else if (TimesTriggered[pos] == '*')
				{
					pos = checked(pos + 2);
				}
				else if (TimesTriggered[pos] == '_')
				{
					pos = checked(pos + 2);
				}
				else if (TimesTriggered[pos] == '\\')
				{
					pos = checked(pos + 2);
				}
				else if (TimesTriggered[pos] == '[')
				{
					// The bracket content is tested with value 0 only to see whether it parses as
					// a condition; if it does, the offset just after '[' is kept in NoRecurVar,
					// and the scan then skips past the next ']'.
					if (EvalCondition(culture, checked(pos + 1), 0, out _, out _, out _))
					{
						LineStart[section].NoRecurVar = checked(pos + 1);
					}

					while (pos < TimesTriggered.Length && TimesTriggered[pos] != ']')
					{
						pos = checked(pos + 1);
					}

					pos = checked(pos + 1);
				}
				else
				{
					if (TimesTriggered[pos] == ';')
					{
						// An empty section leaves MetaField null, so in "0;;0" the second slot
						// stays null.
						if (pos > sectionStart)
						{
							LineStart[section].MetaField = SafeSubstring(TimesTriggered, sectionStart, checked(pos - sectionStart));
						}

						section = checked(section + 1);
						WriteCount = section;

						// A fourth separator ends parsing and the rest is ignored: "a;b;c;d;e"
						// keeps a, b, c and d with WriteCount 4.
						if (section >= LineStart.Length)
						{
							MoveTextSection();
							return;
						}

						sectionStart = checked(pos + 1);
					}

					pos = checked(pos + 1);
				}
			}


			if (pos > sectionStart)
			{
				LineStart[section].MetaField = SafeSubstring(TimesTriggered, sectionStart, checked(pos - sectionStart));
			}

			// The last section is counted even when it is empty, so "0;" gives WriteCount 2.
			section = checked(section + 1);
			WriteCount = section;

			MoveTextSection();
		}

		private string SafeSubstring(string s, int start, int length)
		{
			// Clamps the length so the slice stops at the end of the string.
			if (checked(start + length) > s.Length)
			{
				return s.Substring(start);
			}
			return s.Substring(start, length);
		}

		private void MoveTextSection()
		{
			for (int i = 0; i < WriteCount; i = checked(i + 1))
			{
				if (i >= 3)
				{
					break;
				}

				// The first of the first three sections that satisfies
				// EffectsManager.TransformFor(text, '@') moves to slot 3; its old slot and the
				// later ones up to slot 2 are cleared and unflagged, and WriteCount becomes 4.
				if (LineStart[i].MetaField != null && EffectsManager.TransformFor(LineStart[i].MetaField, '@'))
				{
					LineStart[3] = LineStart[i];
					EncMap[3] = true;
					for (int k = i; k < 3; k = checked(k + 1))
					{
						EncMap[k] = false;
						LineStart[k] = default;
					}

					WriteCount = 4;
					break;
				}

				EncMap[i] = true;
			}
		}

		internal string VisitSource(double value, out bool hasSection, out bool conditionFlag, out bool isImplicit)
		{
			hasSection = true;
			int index = GetSectionIndex(InIterator, value, out conditionFlag);
			// isImplicit is true when the chosen slot was not filled directly, including an index
			// past the array such as WriteCount + 1.
			isImplicit = index >= EncMap.Length || !EncMap[index];

			// An index at or past WriteCount means no section applies, so hasSection is false and
			// the text is empty.
			if (index >= WriteCount)
			{
				hasSection = false;
				return string.Empty;
			}

			if (LineStart[index].MetaField == null)
			{
				return string.Empty;
			}

			return LineStart[index].MetaField;
		}

		private int GetSectionIndex(System.Globalization.CultureInfo culture, double value, out bool conditionFlag)
		{
			GraphClient[] conditions = new GraphClient[4];
			int index;
			for (int i = 0; i < WriteCount; i = checked(i + 1))
			{
				// A condition is recorded for each section whose condition parses, and the first
				// section the value satisfies wins, even when a later one would also match.
				if (LineStart[i].NoRecurVar > 0 && EvalCondition(culture, LineStart[i].NoRecurVar, value, out bool matches, out bool firstFlag, out bool secondFlag))
				{
					conditions[i] = new GraphClient(firstFlag, secondFlag, !matches);

					if (matches)
					{
						conditionFlag = GetMatchedFlag(conditions, WriteCount, i, value);
						return i;
					}

				}
			}

			index = -1;
			conditionFlag = GetDefaultSection(conditions, EncMap, WriteCount, ref index, value);
			// If the fallback slot carries a condition, WriteCount + 1 is returned, which
			// VisitSource reports as no section.
			if (LineStart[index].NoRecurVar > 0)
			{
				return checked(WriteCount + 1);
			}
			else
			{
				return index;
			}
		}

		private static bool GetDefaultSection(GraphClient[] conditions, bool[] defined, int count, ref int index, double value)
		{
			if (conditions[0] == null)
			{
				// Slot 0, when it has no condition, takes a positive value, any value when there
				// is a single section, or zero when there are at most two sections; "0;-0" with 0
				// picks slot 0.
				if (value > 0 || count <= 1 || (value == 0 && count <= 2))
				{
					index = 0;
					return false;
				}
			}

			if (conditions[1] == null)
			{
				// Slot 1, when it has no condition and was filled directly, takes a negative value
				// or any value when there are at most two sections; "0;-0" with -5 picks it and
				// returns true because slot 0 has no condition.
				if (value < 0 || count <= 2)
				{
					if (defined[1])
					{
						index = 1;
						return count != 2 || conditions[0] == null || conditions[0].ChildSections;
					}
				}
			}

			// Otherwise the choice is slot 2, or slot 3 if slot 2 has a condition, and a slot that
			// was not filled falls back to 0.
			if (conditions[2] == null) index = 2;
			else index = 3;

			if (!defined[index])
			{
				index = 0;
			}

			return false;
		}

		private static bool GetMatchedFlag(GraphClient[] conditions, int count, int matched, double value)
		{
			// The matched section's own recorded condition supplies the flag.
			if (conditions[matched] != null)
			{
				return conditions[matched].MachineHash;
			}

			int emptyCount = 0; int conditionCount = 0;
			GraphClient last = null;
			// The flag is false once more than one section has a condition or more than one lacks
			// one; otherwise it comes from the single conditioned entry.
			for (int i = 0; i < count; i = checked(i + 1))
			{
				if (conditions[i] != null)
				{
					conditionCount = checked(conditionCount + 1);
					if (conditionCount > 1)
					{
						return false;
					}

					last = conditions[i];
				}
				else
				{
					emptyCount = checked(emptyCount + 1);
					if (emptyCount > 1)
					{
						return false;
					}
				}
			}

			return last != null && last.ChildSections;
		}

		private static int LengthUntil(string search, string text, int start)
		{
			// IndexOf returns -1 when the text is absent, which makes the length negative and
			// leads ReadNumber to report invalid.
			return checked(text.IndexOf(search, start, StringComparison.Ordinal) - start);
		}

		private static double ReadNumber(System.Globalization.CultureInfo culture, string text, int start, out bool invalid)
		{
			invalid = true;

			int length = LengthUntil("]", text, start);
			if (length < 0)
			{
				return 0;
			}

			string s = text.Substring(start, length);
			double result = 0;
			// Parses the text between start and the next ']' with Address.AsNumberValue under the
			// given culture, so "<=-1]" after the operator reads "-1".
			invalid = !Address.AsNumberValue(s, culture, out result);
			return result;
		}

		private bool EvalCondition(System.Globalization.CultureInfo culture, int start, double value, out bool matches, out bool firstFlag, out bool secondFlag)
		{
			firstFlag = false;
			secondFlag = false;
			matches = false;

			// Fewer than three characters from start to the end of the format means there is no
			// condition.
			if (checked(start + 2) >= TimesTriggered.Length)
			{
				return false;
			}
			char op = TimesTriggered[start];

			switch (op)
			{
				case '=':
				{
					double limit = ReadNumber(culture, TimesTriggered, checked(start + 1), out bool invalid);
					if (invalid)
					{
						return false;
					}
					matches = value == limit;
					firstFlag = true;
					secondFlag = false;
					return true;
				}

				case '<':
				{
					// Two-character operators are checked before plain '<', so "<=" and "<>" read
					// their number two places after start.
					if (TimesTriggered[checked(start + 1)] == '=')
					{
						double limit = ReadNumber(culture, TimesTriggered, checked(start + 2), out bool invalid);
						if (invalid)
						{
							return false;
						}
						matches = value <= limit;
						// For '<' and '<=', secondFlag is true and firstFlag is set when the limit
						// is zero or below; '>' and '>=' do the same with the flags swapped, '='
						// sets only firstFlag, and '<>' sets only secondFlag.
						firstFlag = limit <= 0;
						secondFlag = true;
						return true;
					}
					else if (TimesTriggered[checked(start + 1)] == '>')
					{
						double limit = ReadNumber(culture, TimesTriggered, checked(start + 2), out bool invalid);
						if (invalid)
						{
							return false;
						}
						matches = value != limit;
						firstFlag = false;
						secondFlag = true;
						return true;
					}
					else
					{
						double limit = ReadNumber(culture, TimesTriggered, checked(start + 1), out bool invalid);
						if (invalid)
						{
							return false;
						}
						matches = value < limit;
						firstFlag = limit <= 0;
						secondFlag = true;
						return true;
					}
				}

				case '>':
				{
					if (TimesTriggered[checked(start + 1)] == '=')
					{
						double limit = ReadNumber(culture, TimesTriggered, checked(start + 2), out bool invalid);
						if (invalid)
						{
							return false;
						}
						matches = value >= limit;
						secondFlag = limit <= 0;
						firstFlag = false;
						return true;
					}
					else
					{
						double limit = ReadNumber(culture, TimesTriggered, checked(start + 1), out bool invalid);
						if (invalid)
						{
							return false;
						}
						matches = value > limit;
						secondFlag = limit <= 0;
						firstFlag = false;
						return true;
					}
				}

				// Any other leading character means the bracket holds no condition.
				default:
				{
					return false;
				}
			}
		}
	}
}
