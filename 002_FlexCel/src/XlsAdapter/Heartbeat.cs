/*
 * Names two integer values, 0 and 1, in a small enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum Heartbeat
	{
		ExtraEmpty = 0,
		DateTimePrompt = 1
	}
}
