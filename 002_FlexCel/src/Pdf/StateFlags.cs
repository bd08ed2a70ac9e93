/*
 * Helpers for writing PDF literal strings. OpenDefault escapes raw bytes so they can sit between
 * string delimiters. GetScriptState splits text into runs by the font able to draw each character,
 * writes each run as a delimited string followed by the text operator, and switches fonts between
 * runs.
 */
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	  internal static class StateFlags
	  {
			public static byte[] OpenDefault(byte[] data)
			{
				  // Capacity allows about 20% growth for escape bytes; the stream still grows if
				  // more are needed.
				  using (MemoryStream resultStream = new MemoryStream((int)(data.Length * 1.2)))
				  {
						byte eo = (byte)OrderStatus.CheckIt(TPdfToken.OpenString)[0];
						byte ec = (byte)OrderStatus.CheckIt(TPdfToken.CloseString)[0];
						byte be = (byte)OrderStatus.CheckIt(TPdfToken.EscapeString)[0];

						for (int i = 0; i < data.Length; i++)
						{
							  byte b = data[i];

							  switch (b)
							  {
									case (byte)'\n':
										  resultStream.WriteByte(be);
										  resultStream.WriteByte((byte)'n');
										  break;
									case (byte)'\f':
										  resultStream.WriteByte(be);
										  resultStream.WriteByte((byte)'f');
										  break;
									case (byte)'\r':
										  resultStream.WriteByte(be);
										  resultStream.WriteByte((byte)'r');
										  break;
									case (byte)'\t':
										  resultStream.WriteByte(be);
										  resultStream.WriteByte((byte)'t');

										  break;
									default:
										  // Delimiter and escape bytes get the escape byte in
										  // front of them, so the input bytes eo, 'x' become be,
										  // eo, 'x'.
										  if (b == eo || b == ec || b==be)
										  {
												resultStream.WriteByte(be);
										  }
										  resultStream.WriteByte(b);
										  break;
							  }
						}

						return resultStream.ToArray();
				  }
			}

			private static void TrySetValue2(PdfWriterTarget pdfDoc, string value, UlongParser font, string textOperator)
			{
				  // Empty runs are skipped, which happens when the first character already needs
				  // another font.
				  if (value == null || value.Length == 0) return;

				  pdfDoc.TestNestedNor(OrderStatus.CheckIt(TPdfToken.OpenString));
				  pdfDoc.CanConvertTo(  value , font);
				  pdfDoc.TestNestedNor(OrderStatus.CheckIt(TPdfToken.CloseString));
				  pdfDoc.OpenWriteAsync(textOperator);
			}

			public static void GetScriptState(PersonModel pdfDoc, string text, double fontSize,
				  UlongParser font, ref string lastFont, string textOperator, string afterFontChange, string beforeFontChange, DatabaseOpener usedFallbacks)
			{
				  UlongParser nextFont = font;
				  int lastStringPos = 0;
				  // The loop runs one past the end with newFont null, which forces the last run to
				  // be written. For "ab" where only b needs fallback F: at i=1, "a" is written
				  // with font and F is selected; at i=2, "b" is written with F and no font is
				  // selected.
				  for (int i = 0, n = text.Length; i <= n; i++)
				  {
						UlongParser newFont = null;
						if (i < n)
						{
							  newFont = font.SetRawValue(text[i],0);
							  if (newFont == null) newFont = font;
						}

						if (newFont != nextFont)
						{
							  TrySetValue2(pdfDoc, text.Substring(lastStringPos, i - lastStringPos), nextFont, textOperator);
							  lastStringPos = i;
							  if (newFont != null)
							  {
									pdfDoc.TestNestedNor(beforeFontChange);
									newFont.PhaseTwo(pdfDoc, fontSize, ref lastFont);
									// Each primary;fallback pair is reported once per
									// usedFallbacks dictionary, and only when tracing is on.
									if (FlexCelTrace.CurrentPath && newFont != font && !usedFallbacks.ContainsKey(font.ScopeVariables + ";" + newFont.ScopeVariables))
									{
										  usedFallbacks.Add(font.ScopeVariables + ";" + newFont.ScopeVariables, string.Empty);
										  FlexCelTrace.ReleaseContext(new TPdfUsedFallbackFontError(
												FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, font.ScopeVariables, newFont.ScopeVariables), font.ScopeVariables, newFont.ScopeVariables));
									}
									pdfDoc.TestNestedNor(afterFontChange);
									nextFont = newFont;
							  }
						}
				  }
			}
	  }
}
