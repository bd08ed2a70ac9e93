/*
 * Sends text through HtmlOptions.AddUnwrapper, so a newline follows it.
 */
namespace FlexCel.Pdf
{
	internal static class LessServices
	{
		public static void XmlOnly(SecondChrome stream, string text)
		{
			HtmlOptions.AddUnwrapper(stream, text);
		}
	}
}
