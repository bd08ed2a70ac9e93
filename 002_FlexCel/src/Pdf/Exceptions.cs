/*
 * Encodes data for PDF output. PutTimeout escapes raw bytes for a literal string. CachePassword
 * splits text into runs by the font that can draw each character and writes a font switch before
 * each run. CreateTypeMap encodes a string as a name using #XX escapes. Token bytes come from
 * Output1.FullUrl, and only the first character of each token is used.
 */
using System;
using System.IO;
using System.Text;

using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Contains helper method for managing PDF objects.
	/// </summary>
	internal static class Exceptions
	{
		static public byte[] CommitMany(byte[] s)
		{
			return PutTimeout(s, false);
		}

		static public byte[] PutTimeout(byte[] str, bool OpenCloseString)
		{
			using(MemoryStream Result = new MemoryStream((int)(str.Length*1.2)))
			{
				// Only the first character of each token is compared and written, so every
				// delimiter is treated as a single byte.
				byte b = (byte)Output1.FullUrl(TPdfToken.OpenString)[0];
				byte e = (byte)Output1.FullUrl(TPdfToken.CloseString)[0];
				byte escape = (byte)Output1.FullUrl(TPdfToken.EscapeString)[0];

				if (OpenCloseString) Result.WriteByte(b);
				for (int i = 0; i < str.Length; i++)
				{
					byte c = str[i];
					switch(c)
					{
						// Line feed, carriage return, form feed and tab each become the escape
						// byte plus a letter, so no raw control byte reaches the output.
						case 10:
							Result.WriteByte(escape);
							Result.WriteByte((byte)'n');
							continue;
						case 13:
							Result.WriteByte(escape);
							Result.WriteByte((byte)'r');
							continue;
						case 12:
							Result.WriteByte(escape);
							Result.WriteByte((byte)'f');
							continue;
						case 9:
							Result.WriteByte(escape);
							Result.WriteByte((byte)'t');
							continue;

					}
					// Any byte equal to the open, close or escape byte is preceded by the escape
					// byte. For example, 'a', open, 'b' becomes 'a', escape, open, 'b'.
					if (((c == b) || (c == e) || (c == escape))) Result.WriteByte(escape);
					Result.WriteByte(c);
				}
				if (OpenCloseString) Result.WriteByte(e);

				return Result.ToArray();
			}

		}



		static private void StartTotal(FloatParser s, string Nm, MySubSource lng, string tokenCloseString)
		{
			// A null or empty run writes nothing. This covers the first font switch, which flushes
			// an empty run.
			if (Nm == null || Nm.Length == 0) return;

			LineCurveTool.LogProc(s, Output1.FullUrl(TPdfToken.OpenString));
			LineCurveTool.CreateProfile(s, Nm, lng);
			LineCurveTool.LogProc(s, Output1.FullUrl(TPdfToken.CloseString));
			LineCurveTool.RemoveChild(s, tokenCloseString);

		}

		/// <summary>
		/// Writes Text as runs of one font each. Characters that f cannot map fall back to
		/// whichever font f.GetColumns returns. Each pair of fonts is traced only once per Lr.
		/// </summary>
		static public void CachePassword(FloatParser s, string Text, double Leading, MySubSource f, ref string sinceToken, string tokenOpenString, string OpenString, string CommentedText, StreamMetadata Lr)
		{
			MySubSource LastF = f;
			int lastHistory = 0;
			// The loop goes one past the end, where hF stays null, so the last run is always
			// flushed without selecting a new font.
			for (int i = 0, LaMaximum = Text.Length; i <= LaMaximum; i++)
			{
				MySubSource hF = null;
				if (i < LaMaximum)
				{
					// When RaiseEvents is true for this index, the character stays with the
					// previous font and does not start a new run.
					if (TextArea.RaiseEvents(Text, i))
					{
						hF = LastF;
					} else
					{
						hF = f.GetColumns(TextArea.ViewCache(Text, i), 0);
					}

					if (hF == null) hF = f;

				}

				// For example, "ab" where only b needs fallback g: at i=1, "a" is flushed with f
				// and g is selected; at i=2, "b" is flushed with g.
				if (!ReferenceEquals(hF, LastF))
				{
					StartTotal(s, Text.Substring(lastHistory, i - lastHistory), LastF, tokenOpenString);
					lastHistory = i;
					if (hF != null)
					{
						LineCurveTool.LogProc(s, CommentedText);
						hF.TestSerialize1(s, Leading, ref sinceToken);
						// Lr is keyed by "original;fallback", so each fallback pair is reported
						// once for as long as the caller keeps Lr.
						if (FlexCelTrace.Process && !ReferenceEquals(hF, f) && !Lr.ContainsKey(f.Disallow + ";" + hF.Disallow))
						{
							Lr.Add(f.Disallow + ";" + hF.Disallow, string.Empty);
							FlexCelTrace.AddWithAlias(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, f.Disallow, hF.Disallow), f.Disallow, hF.Disallow));
						}
						
						LineCurveTool.LogProc(s, OpenString);
						LastF = hF;

					}

				}

			}
		}

		/// <summary>
		/// For example, "A B" becomes "A#20B"; null or empty input gives "".
		/// </summary>
		internal static string CreateTypeMap(string s)
		{
			if (String.IsNullOrEmpty(s)) return "";
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				// Printable ASCII from 33 to 126 is kept, except delimiters, '#' and '%'.
				if (s[i] >= 33 && s[i] <= 126
					&& s[i] != '/'
					&& s[i] != '('
					&& s[i] != ')'
					&& s[i] != '<'
					&& s[i] != '>'
					&& s[i] != '['
					&& s[i] != ']'
					&& s[i] != '{'
					&& s[i] != '}'
					&& s[i] != '#'
					&& s[i] != '%')
				{
					sb.Append(s[i]);
				}
				else if (s[i] <= 255)
				{
					sb.Append("#" + ((int)s[i]).ToString("X2"));
				}
			}
			return sb.ToString();
		}
	}
}
