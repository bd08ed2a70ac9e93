/*
 * Checks that a rich string with one bold run comes back as HTML in two forms: plain HTML 3.2 tags
 * and HTML 5 CSS spans, with "<" escaped as "&lt;".
 */
using System.Text;
using FlexCel.Core;
using Xunit;

namespace FlexCel.Tests
{
	public class RichStringHtmlTests
	{
		[Fact]
		public void EachRunIsWrittenInTheTagsOfItsFont()
		{
			TFlxFont cellFont = new TFlxFont();
			TFlxFont bold = new TFlxFont();
			bold.Style = TFlxFontStyles.Bold;
			// The run at 1 uses font 0, bold, and the run at 3 uses font 1, plain, so characters 1
			// and 2, "<y", are bold.
			TRichString s = new TRichString("x<y z", new[] { new TRTFRun(1, 0), new TRTFRun(3, 1) }, new[] { bold, new TFlxFont() });

			string html32 = s.IsSymbolFont(null, cellFont, THtmlVersion.Html_32, THtmlStyle.Simple, Encoding.UTF8, null, false, TEnterStyle.Br, 1, new StringBuilder());
			Assert.Equal("x<b>&lt;y</b> z", html32);

			string css = s.IsSymbolFont(null, cellFont, THtmlVersion.Html_5, THtmlStyle.Css, Encoding.UTF8, null, false, TEnterStyle.Br, 1, new StringBuilder());
			Assert.Equal("x<span style='font-weight:bold;'>&lt;y</span> z", css);
		}
	}
}
