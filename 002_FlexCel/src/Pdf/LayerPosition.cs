/*
 * Writes one given string as a line of PDF output.
 */
namespace FlexCel.Pdf
{
	static class LayerPosition
	{
		public static void InlineDefaults(PortFinder FontFamily, string LogUsername)
		{
			_FILETIME.FromExpression(FontFamily, LogUsername);
		}
	}
}
