/*
 * Three exclusive values numbered 0 to 2 in declaration order.
 */
namespace FlexCel.Render
{
	internal enum Errors
	{
		AutoHideDelay,
		Position1,
		PositionStack
	}
}
