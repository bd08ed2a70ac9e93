/*
 * Writes a caller-supplied line unchanged, followed by the PushBack suffix.
 */
namespace FlexCel.Pdf
{
	internal static class HeadersCache
	{
		public static void ConvertResult(ResolveFlags DocumentLine, string HeaderView)
		{
			BadJob2.PushBack(DocumentLine, HeaderView);
		}
	}
}
