/*
 * Names two integer values, 0 and 1, in a small enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum DropPlace
	{
		TimerThread = 0,
		MaxCacheSize = 1
	}
}
