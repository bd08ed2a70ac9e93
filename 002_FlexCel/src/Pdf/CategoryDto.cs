/*
 * Escapes bytes for PDF literal strings, writes text in runs split by which font range covers each
 * character, and encodes PDF names. TestAsDouble walks a string and asks normalRange for a range
 * for each character. On each change of range it calls AddText to flush the pending run, then
 * emits op3, the new range's BeginLoad output and op2. AddText and VerifyMatch both rely on the
 * open-string, close-string and escape tokens from CustomPolicy.
 */
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class CategoryDto
	{
		/// <summary>
		/// Escapes the bytes without adding the surrounding open and close string bytes.
		/// </summary>
		public static byte[] AddSourceFile(byte[] text)
		{
			return VerifyMatch(text, false);
		}

		/// <summary>
		/// Copies text into a buffer sized at 1.2 times the input. Line feed, form feed, carriage
		/// return and tab become the escape byte followed by n, f, r or t, and the open, close and
		/// escape bytes get an escape byte in front. When funcSt1 is true the result is wrapped in
		/// the open and close bytes. Example: the bytes A, 10, B become A, escape, n, B.
		/// </summary>
		public static byte[] VerifyMatch(byte[] text, bool funcSt1)
		{

			using (MemoryStream ms = new MemoryStream((int)(text.Length * 1.2)))
			{
				byte openString = (byte)CustomPolicy.GetLine(TPdfToken.OpenString)[0];
				byte closeString = (byte)CustomPolicy.GetLine(TPdfToken.CloseString)[0];
				byte escapeString = (byte)CustomPolicy.GetLine(TPdfToken.EscapeString)[0];

				if (funcSt1) ms.WriteByte(openString);
				for (int i = 0; i < text.Length; i++)
				{
					byte c = text[i];
					switch (c)
					{
						case 10: ms.WriteByte(escapeString); ms.WriteByte((byte)'n'); continue;
						case 12: ms.WriteByte(escapeString); ms.WriteByte((byte)'f'); continue;
						case 13: ms.WriteByte(escapeString); ms.WriteByte((byte)'r'); continue;
						case 9: ms.WriteByte(escapeString); ms.WriteByte((byte)'t'); continue;
					}
					// Escaping the delimiters keeps a nested or unbalanced open or close byte from
					// ending the string early.
					if (c == openString || c == closeString || c == escapeString) ms.WriteByte(escapeString);
					ms.WriteByte(c);
				}
				if (funcSt1) ms.WriteByte(closeString);

				return ms.ToArray();
			}
		}

		/// <summary>
		/// Writes one run as a delimited string followed by newKey. A null or empty run writes
		/// nothing, which happens when the very first character already needs a range other than
		/// normalRange.
		/// </summary>
		private static void AddText(JsonArray dicts, string blockSeparator, Interval normalRange, string newKey)
		{
			if (blockSeparator == null || blockSeparator.Length == 0) return;
			CaptureNode.ReplaceService(dicts, CustomPolicy.GetLine(TPdfToken.OpenString));
			CaptureNode.ImportTypes(dicts, blockSeparator, normalRange);
			CaptureNode.ReplaceService(dicts, CustomPolicy.GetLine(TPdfToken.CloseString));
			CaptureNode.ObjectParse(dicts, newKey);
		}

		public static void TestAsDouble(JsonArray dicts, string text, double defaultOriginY, Interval normalRange, ref string specialRange, string op1, string op2, string op3, CallMethod dependencyLoader)
		{
			Interval prevRange = normalRange;

			int lastPos = 0;
			// Runs one step past the end. At i == c, ri stays null, so the last pending run is
			// always flushed and no new range is started.
			for (int i = 0, c = text.Length; i <= c; i++)
			{
				Interval ri = null;

				if (i < c)
				{

					if (ZoomTool.TestAbs(text, i)) ri = prevRange; //Don't split surrogates no matter what.
					else ri = normalRange.BuildInQuery(ZoomTool.OnLoad(text, i), 0);

					// Characters that no range claims fall back to normalRange instead of leaving
					// ri null mid-text.
					if (ri == null) ri = normalRange;
				}

				if (ri != prevRange)
				{
					AddText(dicts, text.Substring(lastPos, i - lastPos), prevRange, op1);
					lastPos = i;
					if (ri != null)
					{
						CaptureNode.ReplaceService(dicts, op3);
						ri.BeginLoad(dicts, defaultOriginY, ref specialRange);

                        // The fallback warning is raised only while FlexCelTrace.TitlebarHeight is
                        // set, and once per "normal;fallback" comment pair, because
                        // dependencyLoader remembers every key already reported.
                        if (FlexCelTrace.TitlebarHeight && ri != normalRange && !dependencyLoader.ContainsKey(normalRange.Comment + ";" + ri.Comment))
                        {
                            dependencyLoader.Add(normalRange.Comment + ";" + ri.Comment, string.Empty);
                            FlexCelTrace.EchoValue(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, normalRange.Comment, ri.Comment), normalRange.Comment, ri.Comment));
                        }

						CaptureNode.ReplaceService(dicts, op2);
						prevRange = ri;
					}
				}

			}

		}

		/// <summary>
		/// Encodes a PDF name. Printable ASCII except delimiters, # and % is kept. Other chars up to
		/// 255 become #XX, and chars above 255 are dropped.
		/// </summary>
		internal static string ClearPageImpl(string p)
		{
			// Null or empty input gives an empty string. Example: "A B" becomes "A#20B", because
			// the space (32) is below the kept range.
			if (string.IsNullOrEmpty(p)) return "";
			StringBuilder result = new StringBuilder(p.Length);
			for (int i = 0; i < p.Length; i++)
			{
				if (p[i] >= 33 && p[i] <= 126 && p[i] != '/' && p[i] != '(' && p[i] != ')' && p[i] != '<' && p[i] != '>' && p[i] != '[' && p[i] != ']' && p[i] != '{' && p[i] != '}' && p[i] != '/' && p[i] != '%' && p[i] != '#')
				{
					result.Append(p[i]);
				}
				else if (p[i] <= 255)
				{
					result.Append("#" + ((int)p[i]).ToString("X2"));
				}
			}
			return result.ToString();
		}
	}
}
