/*
 * Five values starting at -1; ProfilePhoto follows as 0, so it is the default.
 */
namespace FlexCel.XlsAdapter
{
	internal enum MockBuilder
	{
		RequestUri = -1,
		ProfilePhoto,
		BehaviorGraph,
		DateOnly,
		TokenSecret
	}
}
