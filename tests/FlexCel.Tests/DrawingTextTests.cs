using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class DrawingTextTests
	{
		private static TDrawingTextProperties Font(bool bold, int size)
		{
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
	}
}
