/*
 * Int enum with three consecutive values, 0 through 2.
 */
namespace FlexCel.XlsAdapter
{
	internal enum AuthIdentity : int
	{
		MultiStream = 0,
		CodeWScope = 1,
		FrameIndex = 2
	}
}
