/*
 * Three exclusive values; InvalidBlockId is 0, so it is the default.
 */
namespace FlexCel.Render
{
	internal enum Defines
	{
		InvalidBlockId,
		Probing,
		RetryPolicy
	}
}
