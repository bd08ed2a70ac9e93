/*
 * Three members with implicit values 0, 1 and 2, in order.
 */
namespace FlexCel.Render
{
	internal enum MyBehavior
	{
		HmacProvider,
		Log4netLogger,
		RoleIndexMask,
	}
}
