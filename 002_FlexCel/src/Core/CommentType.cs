/*
 * Rewrites a comma-separated list so each item can serve as an attribute value. ToBoolean splits
 * on commas outside single or double quotes, and QuoteValue trims each item and wraps it in double
 * quotes when NeedsQuotes rejects it as a bare token. WriteSection always allows quoting, while
 * GetFilter also escapes apostrophes and unwraps a lone already-quoted item.
 */
namespace FlexCel.Core
{

  internal static class CommentType
  {
		#region Public Methods

		internal static string WriteSection(string s)
		{
			return ToBoolean(s, false);
		}

		internal static string GetFilter(string line)
		{
			return ToBoolean(line, true);
		}

		internal static string ToBoolean(string value, bool escapeApos)
		{
			if (string.IsNullOrEmpty(value)) return value;

			System.Text.StringBuilder result = new System.Text.StringBuilder();
			int start = 0;
			char ch0 = '\0';
			for (int i = 0; i < value.Length; i++)
			{
				char ch = value[i];
				// While ch0 holds an opening quote, commas are ignored until that same character
				// recurs; an unclosed quote keeps the rest in one item.
				if (ch0 != '\0')
				{
					// in quote processing.
					if (ch == ch0)
					{
						// end quote.
						ch0 = '\0';
					}
					continue;
				}
				if (ch == '\"' || ch == '\'')
				{
					// start quote
					ch0 = ch;
					continue;
				}
				else if (ch == ',')
				{
					if (result.Length > 0) result.Append(",");
					// Example: for "a b,c" the first item is wrapped in double quotes because of
					// the space, and c stays bare.
					result.Append(QuoteValue(value.Substring(start, i - start), true, escapeApos));
					start = i + 1;
				}
			}

			if (result.Length > 0) result.Append(",");
			// Quoting is turned off only for GetFilter input that has no comma.
			result.Append(QuoteValue(value.Substring(start), !escapeApos || result.Length > 0, escapeApos));

			return result.ToString();
		}

		#endregion

		#region Private Methods
		static string QuoteValue(string valStr, bool addQuotes, bool escapeApos)
		{
			string vs = valStr.Trim();
			if (vs.Length >= 2)
			{
				char ch0 = vs[0];
				char ch1 = vs[vs.Length - 1];
				if (ch0 == '\"' && ch1 == '\"' ||
					 ch0 == '\'' && ch1 == '\'')
				{
					// Already-quoted items return their untrimmed original, or just the inner text
					// when quoting is off.
					if (!addQuotes)
						return vs.Substring(1, vs.Length - 2);
					else
						return valStr;
				}
			}

			if (NeedsQuotes(vs) && addQuotes)
			{
				if (escapeApos) vs = vs.Replace("'", "&apos;");
				return '\"' + vs.Replace("\"", "&quot;") + '\"';
			}
			return valStr;
		}

		/// <summary>
		/// Checks if a string must be quoted to be used as an xml/html attribute value.
		/// </summary>
		private static bool NeedsQuotes(string text)
		{
			if (string.IsNullOrEmpty(text)) return true;
			char ch0 = text[0];
			// Text starting with a digit, or a minus followed by a digit, would look numeric, so
			// it is quoted.
			if (ch0 >= '0' && ch0 <= '9') return true;
			if (ch0 == '-' && text.Length > 1 && text[1] >= '0' && text[1] <= '9') return true;

			for (int i = 0; i < text.Length; i++)
			{
				ch0 = text[i];
				if (ch0 >= 'a' && ch0 <= 'z') continue;
				if (ch0 >= 'A' && ch0 <= 'Z') continue;
				if (ch0 >= '0' && ch0 <= '9') continue;
				if (ch0 == '-') continue;
				if (ch0 == '_') continue;
				if (ch0 >= 128) continue; // utf8 chars 

				return true;
			}

			return false;
		}

		#endregion
	}
}
