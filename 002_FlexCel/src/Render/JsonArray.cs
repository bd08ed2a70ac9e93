/*
 * A five-member rendering enum with implicit values 0 through 4, in declaration order.
 */
namespace FlexCel.Render
{
	internal enum JsonArray
	{
		MethodGroup,		
		MaxCacheSize,
		UsedBytes,
		Where,
		LeftButton
	}
}
