/*
 * Five members numbered implicitly from 0 to 4 in declared order.
 */
namespace FlexCel.XlsAdapter
{
	internal enum AsExpression
	{
		DisposeMe,
		ImageUrl,
		LinkHtml,
		LoopEntryPoint,
		FnDo2,
	}
}
