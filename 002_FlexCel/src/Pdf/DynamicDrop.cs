/*
 * Writes one text line as ASCII followed by the newline token.
 */
namespace FlexCel.Pdf
{
	internal static class DynamicDrop
	{

		public static void VaryBy(ModuleWriter stw, string line)
		{
			ListComparer.UpdateRelease(stw, line);
		}
	}
}
