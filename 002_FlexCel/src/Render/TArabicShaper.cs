using System;
using System.Globalization;
using System.Text;

namespace FlexCel.Render
{
	/// <summary>
	/// Arabic shaping for drawing text with fonts or outputs that do not shape by themselves: each Arabic
	/// letter of a text in logical order is replaced by its isolated, final, initial or medial presentation
	/// form, as its neighbours join to it, and LAM followed by ALEF becomes one ligature (so the text
	/// can get shorter).
	/// </summary>
	internal partial class TArabicShaper
	{
		/// <summary>
		/// Option that replaces the letters by their shaped presentation forms. Without it the text is
		/// returned as it is.
		/// </summary>
		internal const int LettersShape = 8;

		private const char Lam = '\u0644';
		private const char ZeroWidthJoiner = '\u200D';

		private readonly int Options;

		/// <summary>
		/// Creates a shaper.
		/// </summary>
		/// <param name="aOptions">Shaping options; <see cref="LettersShape"/> shapes the letters.</param>
		internal TArabicShaper(int aOptions)
		{
			Options = aOptions;
		}

		/// <summary>
		/// Returns text (in logical order) with its Arabic letters shaped. Text without Arabic letters comes back as the same instance.
		/// </summary>
		internal string Shape(string text)
		{
			if ((Options & LettersShape) == 0 || string.IsNullOrEmpty(text)) return text;

			StringBuilder result = null;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				int formIndex = Array.BinarySearch(FormBase, c);
				if (formIndex < 0)
				{
					if (result != null) result.Append(c);
					continue;
				}

				if (result == null)
				{
					result = new StringBuilder(text.Length);
					result.Append(text, 0, i);
				}

				char joiningType = GetJoiningType(c);
				bool joinsPrevious = (joiningType == 'D' || joiningType == 'R') && JoinsForward(text, PreviousJoining(text, i));

				if (c == Lam && i + 1 < text.Length)
				{
					int alefIndex = Array.BinarySearch(LamAlefBase, text[i + 1]);
					if (alefIndex >= 0)
					{
						result.Append(joinsPrevious ? LamAlefFinal[alefIndex] : LamAlefIsolated[alefIndex]);
						i++;
						continue;
					}
				}

				bool joinsNext = (joiningType == 'D' || joiningType == 'L') && JoinsBackward(text, NextJoining(text, i));
				char shaped;
				if (joinsPrevious && joinsNext) shaped = FormMedial[formIndex];
				else if (joinsPrevious) shaped = FormFinal[formIndex];
				else if (joinsNext) shaped = FormInitial[formIndex];
				else shaped = FormIsolated[formIndex];

				result.Append(shaped != '\0' ? shaped : c);
			}

			return result == null ? text : result.ToString();
		}

		/// <summary>
		/// Joining type of a character: R, L, D, C, U or T (transparent: marks, which joining skips).
		/// </summary>
		private static char GetJoiningType(char c)
		{
			if (c >= '\u0600' && c <= '\u08FF') return JoiningTypes[c - '\u0600'];
			if (c == ZeroWidthJoiner) return 'C';
			switch (CharUnicodeInfo.GetUnicodeCategory(c))
			{
				case UnicodeCategory.NonSpacingMark:
				case UnicodeCategory.EnclosingMark:
					return 'T';
				default:
					return 'U';
			}
		}

		private static int PreviousJoining(string text, int index)
		{
			for (int i = index - 1; i >= 0; i--)
			{
				if (GetJoiningType(text[i]) != 'T') return i;
			}
			return -1;
		}

		private static int NextJoining(string text, int index)
		{
			for (int i = index + 1; i < text.Length; i++)
			{
				if (GetJoiningType(text[i]) != 'T') return i;
			}
			return -1;
		}

		/// <summary>
		/// True when the character at index joins to the one after it.
		/// </summary>
		private static bool JoinsForward(string text, int index)
		{
			if (index < 0) return false;
			char t = GetJoiningType(text[index]);
			return t == 'D' || t == 'L' || t == 'C';
		}

		/// <summary>
		/// True when the character at index joins to the one before it.
		/// </summary>
		private static bool JoinsBackward(string text, int index)
		{
			if (index < 0) return false;
			char t = GetJoiningType(text[index]);
			return t == 'D' || t == 'R' || t == 'C';
		}
	}
}
