/*
 * A rendering enum with a single member, explicitly set to zero.
 */
namespace FlexCel.Render
{
	internal enum MessageSender
	{
		GoogleBase = 0
	}
}
