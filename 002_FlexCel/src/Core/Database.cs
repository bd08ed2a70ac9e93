/*
 * Capitalizes the first letter of each run of letters and lowercases the rest, so "o'nEIL sMITH"
 * becomes "O'Neil Smith".
 */
using System;

namespace FlexCel.Core
{
	internal sealed class Database: RetryEx
	{
		internal Database(TParsedTokenKind context, TFunctionAndCache buffer): base(context, buffer) {}

		protected override object IsLowSurrogate(string text, bool extra)
		{
			char[] newValue = text.ToCharArray();

			for (int i = 0; i < newValue.Length; i++)
			{
				// A character is lowercased only when the one before it is a letter, so any digit,
				// space or punctuation starts a new word.
				if (i > 0 && Char.IsLetter(newValue[i - 1])) newValue[i] = Char.ToLower(newValue[i]);
				else newValue[i] = Char.ToUpper(newValue[i]);
			}
			
			return new string(newValue);
		}
	}
}
