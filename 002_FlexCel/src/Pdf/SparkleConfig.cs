/*
 * Escapes bytes for PDF literal strings and writes a text run into a content stream. SerializeType
 * cuts the run wherever the chosen font changes, at control characters, or when a piece grows too
 * long, and sets up each new font. StoreKey writes each piece's glyphs as show or kerned-array
 * operators and moves the position through WriteFooter when a glyph is displaced. Position,
 * advances and offsets are passed by ref so they carry from piece to piece.
 */
#nullable disable
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf;

internal static class SparkleConfig
{
	public static byte[] LoadCljScript(byte[] data)
	{
		return AddPostRoute(data, allowWrap: false);
	}

	public static byte[] AddPostRoute(byte[] data, bool allowWrap)
	{
		return InvokeObject(data, allowWrap, 0, data.Length);
	}

	/// <summary>
	/// Bytes 10, 12, 13 and 9 become the escape byte followed by n, f, r or t, and each open, close
	/// or escape byte gets the escape byte in front. For example, 'a', 10, '(' becomes a, escape,
	/// n, escape, (. The 1.2 × length capacity is only an initial size.
	/// </summary>
	public static byte[] InvokeObject(byte[] data, bool allowWrap, int start, int count)
	{
		using MemoryStream memoryStream = new MemoryStream((int)((double)data.Length * 1.2));
		byte openString = (byte)TPdfTokens.GetString(TPdfToken.OpenString)[0];
		byte closeString = (byte)TPdfTokens.GetString(TPdfToken.CloseString)[0];
		byte escapeString = (byte)TPdfTokens.GetString(TPdfToken.EscapeString)[0];
		if (allowWrap)
		{
			memoryStream.WriteByte(openString);
		}
		for (int i = start; i < start + count; i++)
		{
			byte b = data[i];
			if (b == 10)
			{
				memoryStream.WriteByte(escapeString);
				memoryStream.WriteByte(110);
			}
			else if (b == 12)
			{
				memoryStream.WriteByte(escapeString);
				memoryStream.WriteByte(102);
			}
			else if (b == 13)
			{
				memoryStream.WriteByte(escapeString);
				memoryStream.WriteByte(114);
			}
			else if (b == 9)
			{
				memoryStream.WriteByte(escapeString);
				memoryStream.WriteByte(116);
			}
			else if (b == openString || b == closeString || b == escapeString)
			{
				memoryStream.WriteByte(escapeString);
				memoryStream.WriteByte(b);
			}
			else
			{
				memoryStream.WriteByte(b);
			}
		}
		if (allowWrap)
		{
			memoryStream.WriteByte(closeString);
		}
		return memoryStream.ToArray();
	}

	/// <summary>
	/// Writes one single-font piece glyph by glyph. A glyph needs a move first when its y offset
	/// plus the y advance differs from originY, or always when InlineAssembly is true: the open
	/// operator is closed and the position is moved. A glyph with a nonzero x gap from lastOffset
	/// opens a kerned array if none is open. Otherwise it stays in the open array or gets its own
	/// show operator. Nothing is written for null text, a non-positive length or no glyphs.
	/// </summary>
	private static void StoreKey(SecondChrome writer, TypeRefProps textRun, int start, int length, HomeInput font, double fontSize, bool option, ref double x, ref double y, ref double advanceX, ref double advanceY, ref double lastOffset, ref double originX, ref double originY)
	{
		if (textRun.AllowContinue == null || length <= 0)
		{
			return;
		}
		DummyTypes errmsg = font.GetErrmsg(textRun, start, length, option);
		if (errmsg.RepeatPattern.Count == 0)
		{
			return;
		}
		bool inArray = false;
		for (int i = 0; i < errmsg.RepeatPattern.Count; i++)
		{
			Sequential glyph = errmsg.RepeatPattern[i];
			if (font.InlineAssembly() || GetConfigFile(glyph.MinLine, advanceY, originY))
			{
				// Before the first glyph no string has been written, so there is nothing to close.
				if (i > 0)
				{
					SetShowDiskLoc(writer, inArray);
				}
				inArray = false;
				WriteFooter(writer, glyph.HashCodeUpper, glyph.MinLine, originX, originY, advanceX, advanceY, ref x, ref y, 0.001 * fontSize, font);
				advanceX = 0.0;
				advanceY = 0.0;
				originX = (lastOffset = glyph.HashCodeUpper);
				originY = glyph.MinLine;
			}
			else if (ToSubdomain(errmsg, i, lastOffset))
			{
				if (!inArray)
				{
					if (i > 0)
					{
						SetShowDiskLoc(writer, inArray);
					}
					inArray = true;
					HtmlOptions.ClearHandlers(writer, TPdfTokens.GetString(TPdfToken.OpenArray));
				}
			}
			else if (i > 0 && !inArray)
			{
				SetShowDiskLoc(writer, inArray);
			}
			if (inArray)
			{
				double offset = glyph.HashCodeUpper;
				if (i > 0)
				{
					// The gap is this glyph's offset plus the previous glyph's LoggerCache, minus
					// lastOffset, written negated. For example, lastOffset 0, offset 30 and a
					// previous LoggerCache of 20 write -50, and lastOffset then becomes 30.
					offset += errmsg.RepeatPattern[i - 1].LoggerCache;
				}
				HtmlOptions.ClearHandlers(writer, PdfConvert.CoordToString(-(offset - lastOffset)));
				lastOffset = glyph.HashCodeUpper;
			}
			HtmlOptions.ClearHandlers(writer, TPdfTokens.GetString(TPdfToken.OpenString));
			writer.TryGetBySecond(glyph.CurrentTable);
			HtmlOptions.ClearHandlers(writer, TPdfTokens.GetString(TPdfToken.CloseString));
			advanceX += glyph.bae193bf240fa43df82c26ef42ad65c24;
			advanceY += glyph.x0ee5696ac7384f958085eda19c6fc75c;
		}
		SetShowDiskLoc(writer, inArray);
		Sequential lastGlyph = errmsg.RepeatPattern[errmsg.RepeatPattern.Count - 1];
		// A trailing displacement on the last glyph is applied now, so the next piece starts from
		// the moved position.
		if (lastGlyph.MaxDepthSet > 0.0 || lastGlyph.LoggerCache > 0.0)
		{
			WriteFooter(writer, lastGlyph.HashCodeUpper, lastGlyph.MinLine, originX, originY, advanceX, advanceY, ref x, ref y, 0.001 * fontSize, font);
			advanceX = 0.0;
			advanceY = 0.0;
			originX = (lastOffset = lastGlyph.HashCodeUpper);
			originY = lastGlyph.MinLine;
		}
	}

	private static void SetShowDiskLoc(SecondChrome writer, bool inArray)
	{
		if (inArray)
		{
			HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.GetString(TPdfToken.CommandTextKerningWrite));
		}
		else
		{
			HtmlOptions.AddUnwrapper(writer, TPdfTokens.GetString(TPdfToken.CommandTextWrite));
		}
	}

	private static bool GetConfigFile(double value, double advance, double origin)
	{
		return value + advance - origin != 0.0;
	}

	private static bool ToSubdomain(DummyTypes glyphs, int index, double lastOffset)
	{
		double offset = glyphs.RepeatPattern[index].HashCodeUpper;
		if (index > 0)
		{
			offset += glyphs.RepeatPattern[index - 1].LoggerCache;
		}
		return offset - lastOffset != 0.0;
	}

	/// <summary>
	/// Scale is 0.001 × font size, turning 1/1000 glyph units into text units. For example, offsetX
	/// 40, advanceX 500 and originX 0 at size 12 give dx = 540 × 0.012 = 6.48.
	/// </summary>
	private static void WriteFooter(SecondChrome writer, double offsetX, double offsetY, double originX, double originY, double advanceX, double advanceY, ref double x, ref double y, double scale, HomeInput font)
	{
		double dx = (offsetX + advanceX - originX) * scale;
		double dy = (offsetY + advanceY - originY) * scale;
		font.DrawSpline(writer, x + dx, y + dy, x, y);
		x += dx;
		y += dy;
	}

	public static void SerializeType(SecondChrome writer, TypeRefProps textRun, int start, int length, double fontSize, HomeInput font, ref ThemeManager state, Destructor reportedFallbacks, bool option, ref double x, ref double y, bool subset, TUIPen pen, TUIBrush brush, Action<TUIPen, TUIBrush, double> setupFont)
	{
		HomeInput currentFont = null;
		int runStart = start;
		double advanceX = 0.0;
		double advanceY = 0.0;
		double lastOffset = 0.0;
		double originX = 0.0;
		double originY = 0.0;
		// The loop runs to i == length inclusive. At that point nextFont stays null, which differs
		// from the current font and so flushes the last piece.
		for (int i = 0; i <= length; i++)
		{
			HomeInput nextFont = null;
			bool isControl = false;
			if (i < length)
			{
				isControl = SelectIndex(textRun.AllowContinue[i + start]);
				if (!isControl)
				{
					// When DoCompare matches, the current font is kept. Otherwise DrawBorder picks
					// one for the character's rules, and the base font is used if it finds none.
					if (Type1Point2.DoCompare(textRun.AllowContinue, i + start, runStart))
					{
						nextFont = currentFont;
					}
					else
					{
						char[] rules = Type1Point2.GetRules(textRun.AllowContinue, i + start);
						nextFont = font.DrawBorder(rules, 0);
					}
					if (nextFont == null)
					{
						nextFont = font;
					}
				}
			}
			// runLength counts the characters since runStart. A control character ends the piece
			// and is left out of the next one by moving runStart past it.
			int runLength = start + i - runStart;
			if (nextFont != currentFont || isControl || PutBlockImpl(runLength, textRun.AllowContinue, runStart))
			{
				StoreKey(writer, textRun, runStart, runLength, currentFont, fontSize, option, ref x, ref y, ref advanceX, ref advanceY, ref lastOffset, ref originX, ref originY);
				runStart = start + i;
				if (isControl)
				{
					runStart++;
				}
				if (nextFont != null)
				{
					nextFont.Reset1(writer, fontSize, ref state, subset, out var height);
					setupFont(pen, brush, height);
					// Each base;fallback name pair is reported once, and only while tracing has
					// listeners.
					if (FlexCelTrace.HasListeners && nextFont != font && !reportedFallbacks.ContainsKey(font.h126b3b45a4eb4c71aa738acd5a3644f6 + ";" + nextFont.h126b3b45a4eb4c71aa738acd5a3644f6))
					{
						reportedFallbacks.Add(font.h126b3b45a4eb4c71aa738acd5a3644f6 + ";" + nextFont.h126b3b45a4eb4c71aa738acd5a3644f6, string.Empty);
						FlexCelTrace.Write(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, font.h126b3b45a4eb4c71aa738acd5a3644f6, nextFont.h126b3b45a4eb4c71aa738acd5a3644f6), font.h126b3b45a4eb4c71aa738acd5a3644f6, nextFont.h126b3b45a4eb4c71aa738acd5a3644f6));
					}
					currentFont = nextFont;
				}
			}
		}
	}

	/// <summary>
	/// True for tab, line feed and the Unicode format characters U+200C–U+200F, U+202A–U+202E,
	/// U+061C and U+2066–U+2069.
	/// </summary>
	private static bool SelectIndex(char c)
	{
		if (c >= 8204 && c <= 8207)
		{
			return true;
		}
		if (c >= 8234 && c <= 8238)
		{
			return true;
		}
		if (c == 1564)
		{
			return true;
		}
		if (c >= 8294 && c <= 8297)
		{
			return true;
		}
		if (c != '\t')
		{
			return c == '\n';
		}
		return true;
	}

	/// <summary>
	/// Never cuts below 8000 characters. From 8000 it cuts at whitespace, past 8900 wherever
	/// WebChat is false, and always past 9000.
	/// </summary>
	private static bool PutBlockImpl(int length, string text, int start)
	{
		if (length < 8000)
		{
			return false;
		}
		if (char.IsWhiteSpace(text[start + length]))
		{
			return true;
		}
		if (length > 8900 && !Type1Point2.WebChat(text, start + length))
		{
			return true;
		}
		if (length > 9000)
		{
			return true;
		}
		return false;
	}

}
