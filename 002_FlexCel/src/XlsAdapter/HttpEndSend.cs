/*
 * Names two integer values, 0 and 1, in a small enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum HttpEndSend
	{
		ProcessName = 0,
		SYNCHRONIZE = 1
	}
}
