/*
 * Forwards TestHex's two arguments to SparkleFetcher.RenderZoomOut, with MvxException.ThingDto
 * placed first.
 */
namespace FlexCel.XlsAdapter
{
	internal class ServiceEvents : SparkleFetcher
	{
		internal static void TestHex(EntityDTO TestStreamName, double OverflowAction)
		{
			SparkleFetcher.RenderZoomOut(MvxException.ThingDto, TestStreamName, OverflowAction);
		}
	}
}
