/*
 * Builds DrawingML paragraphs from text runs, each run with a font made by Font. Checks that
 * Substring cuts runs at character positions, keeps each run's properties and keeps a field run
 * whole. The remaining checks show that runs, paragraphs, rich strings and paragraph properties
 * compare and hash by value, so objects built apart from the same values are equal.
 */
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class DrawingTextTests
	{
		private static TDrawingTextProperties Font(bool bold, int size)
		{
			// Only the language "en-US", the size and the bold flag are set, and every other
			// attribute is null. Two calls with the same arguments therefore give equal
			// properties.
			TDrawingTextAttributes a = new TDrawingTextAttributes(null, "en-US", null, size, bold, null, TDrawingUnderlineStyle.None,
				null, null, null, null, null, null, null, null, null, null, null, null);
			return new TDrawingTextProperties(null, null, null, null, null, null, null, null, null, null, null, false, a);
		}

		[Fact]
		public void SubstringOfAParagraphKeepsTheFontOfEachRun()
		{
			TDrawingTextParagraph p = new TDrawingTextParagraph(new[]
				{
					new TDrawingTextRun("abc", Font(true, 1100)),
					new TDrawingTextRun("def", Font(false, 1100))
				}, TDrawingParagraphProperties.Empty, TDrawingTextProperties.Empty);

			// From "abcdef", start 2 and length 3 give "cde": "c" comes from the bold run and "de"
			// from the plain one, so the result keeps two runs.
			TDrawingTextParagraph sub = p.Substring(2, 3);
			Assert.Equal("cde", sub.Text);
			// Fonts built apart compare by value, so the cut runs equal runs made from scratch.
			TDrawingTextParagraph expected = new TDrawingTextParagraph(new[]
				{
					new TDrawingTextRun("c", Font(true, 1100)),
					new TDrawingTextRun("de", Font(false, 1100))
				}, TDrawingParagraphProperties.Empty, TDrawingTextProperties.Empty);
			Assert.True(expected == sub);

			// A run whose size differs is another run.
			Assert.True(new TDrawingTextRun("c", Font(true, 1200)) != sub.TextRun(0));
			Assert.True(TDrawingTextProperties.Empty.IsEmpty);
			Assert.False(Font(true, 1100).IsEmpty);
		}

		[Fact]
		public void ASubstringKeepsAWholeFieldRunAndEqualParagraphsHashAlike()
		{
			TDrawingTextParagraph p = new TDrawingTextParagraph(new[]
				{
					new TDrawingTextRun("abc", Font(true, 1100)),
					TDrawingTextRun.CreateField("slidenum", "{B6F15528-21DE-4FAA-801E-634DDDAF4B2B}", "def", Font(false, 1100))
				}, TDrawingParagraphProperties.Empty, TDrawingTextProperties.Empty);

			// Start 3 is the first character of the field run "def", so the first run of the
			// result is that field.
			TDrawingTextParagraph sub = p.Substring(3, 3);
			Assert.Equal("slidenum", sub.TextRun(0).FieldName);

			// copy reuses p's runs but is a new paragraph object, so == and GetHashCode must work
			// by value for the asserts below to hold.
			TDrawingTextParagraph copy = new TDrawingTextParagraph(p.Runs, TDrawingParagraphProperties.Empty, TDrawingTextProperties.Empty);
			Assert.True(copy == p);
			Assert.Equal(p.GetHashCode(), copy.GetHashCode());
			Assert.Equal(new TDrawingRichString(new[] { p }).GetHashCode(), new TDrawingRichString(new[] { copy }).GetHashCode());
		}

		[Fact]
		public void SetDefaultRunPropertiesMakeParagraphPropertiesDiffer()
		{
			TDrawingParagraphProperties e = TDrawingParagraphProperties.Empty;
			// bold and plain take every value of Empty except the default run properties, which
			// are the only values in which they differ.
			TDrawingParagraphProperties bold = new TDrawingParagraphProperties(e.MarL, e.MarR, e.Lvl, e.Indent, e.Algn, e.DefTabSz, e.Rtl,
				e.EaLnBrk, e.FontAlgn, e.LatinLnBrk, e.HangingPunct, Font(true, 1100), true);
			TDrawingParagraphProperties plain = new TDrawingParagraphProperties(e.MarL, e.MarR, e.Lvl, e.Indent, e.Algn, e.DefTabSz, e.Rtl,
				e.EaLnBrk, e.FontAlgn, e.LatinLnBrk, e.HangingPunct, Font(false, 1100), true);

			// The writer leaves out the properties of an empty paragraph, defaults and all.
			Assert.False(bold.IsEmpty);
			Assert.True(bold != plain);
		}
	}
}
