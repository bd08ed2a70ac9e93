using System.Text;

namespace FlexCel.Core
{
	/// <summary>
	/// Encodes text so it can be written inside an HTML or XHTML document.
	/// </summary>
	public static class THtmlEntities
	{
		/// <summary>
		/// Returns the end of a tag that has no content (as in "&lt;br" + end): " /&gt;" for XHTML, "&gt;" for the other versions.
		/// </summary>
		/// <param name="version">Version of HTML that is written.</param>
		public static string GetPinvokeMap(THtmlVersion version)
		{
			if (version == THtmlVersion.XHTML_10) return " />";
			return ">";
		}

		/// <summary>
		/// Encodes a text as HTML, writing each line break as a &lt;br&gt; tag.
		/// </summary>
		/// <param name="s">Text to encode.</param>
		/// <param name="version">Version of HTML that is written.</param>
		/// <param name="encoding">Encoding of the document. Characters that it can't hold are written as numeric entities. Null to keep every character.</param>
		public static string EncodeAsHtml(string s, THtmlVersion version, Encoding encoding)
		{
			return EncodeAsHtml(s, version, encoding, TEnterStyle.Br);
		}

		/// <summary>
		/// Encodes a text as HTML.
		/// </summary>
		/// <param name="s">Text to encode.</param>
		/// <param name="version">Version of HTML that is written.</param>
		/// <param name="encoding">Encoding of the document. Characters that it can't hold are written as numeric entities. Null to keep every character.</param>
		/// <param name="enterStyle">What line breaks become.</param>
		public static string EncodeAsHtml(string s, THtmlVersion version, Encoding encoding, TEnterStyle enterStyle)
		{
			if (string.IsNullOrEmpty(s)) return string.Empty;

			Encoder encoder = GetStrictEncoder(encoding);
			StringBuilder result = new StringBuilder(s.Length + 16);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				switch (c)
				{
					case '&': result.Append("&amp;"); break;
					case '<': result.Append("&lt;"); break;
					case '>': result.Append("&gt;"); break;
					case '"': result.Append("&quot;"); break;
					case '\'': result.Append("&#39;"); break;

					case ' ':
						// Spaces that HTML would fold into one (at the start, or after another space) are kept as non-breaking ones.
						if (enterStyle == TEnterStyle.IgnoreBreaksButKeepSpaces && (i == 0 || s[i - 1] == ' ')) result.Append("&#160;");
						else result.Append(c);
						break;

					case '\r':
						// "\r\n" is one break, written when the "\n" comes; a lone "\r" is a break too.
						if (i + 1 < s.Length && s[i + 1] == '\n') break;
						AppendBreak(result, version, enterStyle);
						break;

					case '\n':
						AppendBreak(result, version, enterStyle);
						break;

					default:
						if (char.IsHighSurrogate(c) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
						{
							string pair = s.Substring(i, 2);
							if (CanEncode(encoder, pair)) result.Append(pair);
							else result.Append("&#").Append(char.ConvertToUtf32(c, s[i + 1])).Append(';');
							i++;
							break;
						}

						if (c < 128 || CanEncode(encoder, c.ToString())) result.Append(c);
						else result.Append("&#").Append((int)c).Append(';');
						break;
				}
			}
			return result.ToString();
		}

		private static void AppendBreak(StringBuilder result, THtmlVersion version, TEnterStyle enterStyle)
		{
			switch (enterStyle)
			{
				case TEnterStyle.Br:
					result.Append("<br").Append(GetPinvokeMap(version));
					break;
				case TEnterStyle.Char10:
					result.Append('\n');
					break;
				case TEnterStyle.Legacy2003Xml:
					result.Append("&#10;");
					break;
			}
		}

		private static Encoder GetStrictEncoder(Encoding encoding)
		{
			// Unicode encodings hold every character, so they need no test.
			if (encoding == null || encoding is UTF8Encoding || encoding is UnicodeEncoding || encoding is UTF32Encoding || encoding is UTF7Encoding) return null;
			Encoding strict = (Encoding)encoding.Clone();
			strict.EncoderFallback = EncoderFallback.ExceptionFallback;
			return strict.GetEncoder();
		}

		private static bool CanEncode(Encoder encoder, string chars)
		{
			if (encoder == null) return true;
			char[] c = chars.ToCharArray();
			try
			{
				encoder.GetByteCount(c, 0, c.Length, true);
				return true;
			}
			catch (EncoderFallbackException)
			{
				encoder.Reset();
				return false;
			}
		}
	}
}
