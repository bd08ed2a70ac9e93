/*
 * Wraps one integer that the constructor sets and callers may overwrite later.
 */
namespace FlexCel.XlsAdapter
{
	internal class CountComparer
	{
		internal int HasCancelled;
		internal CountComparer(int hasCancelled)
		{
			HasCancelled = hasCancelled;
		}
	}
}
