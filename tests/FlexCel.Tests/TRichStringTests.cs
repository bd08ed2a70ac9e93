/*
 * Exercises rich strings: text plus runs that each start at a character index and name a font
 * index, with the fonts taken from a font list when the string is built. A small in-memory font
 * list supplies those fonts, and HelloWorld builds the sample most tests share. The tests follow
 * the runs through substring, concatenation, replace and trim. They also check value comparison
 * and string conversion, and turn runs into bytes and back.
 */
using System.Collections.Generic;
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class TRichStringTests
	{
		/// <summary>
		/// Minimal font list whose AddFont returns the new zero-based index, so the first font
		/// added is 0 and the next is 1.
		/// </summary>
		private class FontList : IFlexCelFontList
		{
			private readonly List<TFlxFont> Fonts = new List<TFlxFont>();
			public int FontCount => Fonts.Count;
			public TFlxFont GetFont(int fontIndex) { return Fonts[fontIndex]; }
			public int AddFont(TFlxFont font) { Fonts.Add(font); return Fonts.Count - 1; }
		}

		/// <summary>
		/// The list gets a default font at index 0 and bold Arial at index 1. The run starting at 6
		/// covers "World", and the run at 40 starts beyond the 11-character text.
		/// </summary>
		private static TRichString HelloWorld(out FontList fonts)
		{
			fonts = new FontList();
			fonts.AddFont(new TFlxFont());
			int bold = fonts.AddFont(new TFlxFont("Arial", 200, TExcelColor.Automatic, TFlxFontStyles.Bold, TFlxUnderline.None, 0, 0, TFontScheme.None));
			// "Hello World" with "World" in bold.
			return new TRichString("Hello World", new[] { new TRTFRun(6, bold), new TRTFRun(40, 0) }, fonts);
		}

		[Fact]
		public void KeepsACopyOfTheFontsOfItsRuns()
		{
			FontList fonts;
			TRichString s = HelloWorld(out fonts);
			Assert.Equal(1, s.RTFRunCount); // the run past the end is dropped
			Assert.Equal(TFlxFontStyles.Bold, s.GetFont(s.RTFRun(0).FontIndex).Style);

			// Changing the list's font after construction leaves the string's font bold, which
			// shows the string keeps its own copy.
			fonts.GetFont(1).Style = TFlxFontStyles.Italic;
			Assert.Equal(TFlxFontStyles.Bold, s.GetFont(1).Style);
			// Characters before the first run have no run font and report -1, while character 8
			// falls in the run that starts at 6.
			Assert.Equal(-1, s.GetFontForChar(2));
			Assert.Equal(1, s.GetFontForChar(8));
		}

		[Fact]
		public void SubstringAndJoinMoveTheRuns()
		{
			FontList fonts;
			TRichString s = HelloWorld(out fonts);

			// Run positions are shifted by the substring start: the run at 6 begins before 8, so
			// it becomes a run at 0.
			TRichString w = s.Substring(8, 3); // "rld", all bold
			Assert.Equal("rld", w.Value);
			Assert.Equal(new TRTFRun(0, 1), w.RTFRun(0));

			TRichString joined = new TRichString("ab") + w;
			Assert.Equal("abrld", joined.ToString());
			// Concatenation offsets the right operand's runs by the left length, 2, and the plain
			// "ab" contributes no run.
			Assert.Equal(new TRTFRun(2, 1), joined.RTFRun(0));
			Assert.Equal(TFlxFontStyles.Bold, joined.GetFont(1).Style);
		}

		[Fact]
		public void JoiningStringsOfTwoFontListsKeepsTheFontOfEachRun()
		{
			FontList a, b;
			TRichString s1 = HelloWorld(out a);
			HelloWorld(out b);
			b.GetFont(1).Name = "Verdana";
			// Both lists hold their changed font at index 1, so the joined string must keep the
			// two fonts as separate entries for the names to differ.
			TRichString joined = s1 + new TRichString("!", new[] { new TRTFRun(0, 1) }, b);
			Assert.Equal("Arial", joined.GetFont(joined.RTFRun(0).FontIndex).Name);
			Assert.Equal("Verdana", joined.GetFont(joined.RTFRun(1).FontIndex).Name);
		}

		[Fact]
		public void ReplaceAndTrimKeepTheFormat()
		{
			FontList fonts;
			TRichString s = HelloWorld(out fonts);

			TRichString r = s.Replace("Hello", "Hi");
			Assert.Equal("Hi World", r.Value);
			// Replacing "Hello" with "Hi" shortens the text by 3, so the run at 6 moves to 3.
			Assert.Equal(new TRTFRun(3, 1), r.RTFRun(0));

			// Trim drops the two leading spaces, which moves the run at 2 to 0.
			TRichString t = new TRichString("  x  ", new[] { new TRTFRun(2, 1) }, fonts).Trim();
			Assert.Equal("x", t.Value);
			Assert.Equal(new TRTFRun(0, 1), t.RTFRun(0));
		}

		[Fact]
		public void ComparesByValueAndConvertsToText()
		{
			FontList fonts;
			// Equality compares the runs as well as the text: two separately built samples are
			// equal, but the unformatted text is not.
			Assert.True(HelloWorld(out fonts) == HelloWorld(out fonts));
			Assert.False(HelloWorld(out fonts) == new TRichString("Hello World"));
			TRichString plain = "abc";
			Assert.Equal("abc", (string)plain);
			// Casting a null rich string to string yields null rather than throwing.
			Assert.Null((string)(TRichString)null);
		}

		[Fact]
		public void RunsRoundTripThroughTheFileBytes()
		{
			TRTFRun[] runs = { new TRTFRun(0, 5), new TRTFRun(300, 7) };
			// Two runs give eight bytes, four per run; the bytes are compared with a fixed
			// expectation and then read back into equal runs.
			byte[] data = TRTFRun.ToByteArray(runs);
			Assert.Equal(new byte[] { 0, 0, 5, 0, 44, 1, 7, 0 }, data);
			Assert.Equal(runs, TRTFRun.ToRTFRunArray(data));
		}
	}
}
