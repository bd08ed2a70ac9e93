/*
 * Pairs a string with an integer; the size field is left for later assignment.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class NancyCookie
	{
		internal string GetOnly;
		internal int TheOutputCache;
		internal TUISize QueueNotFound;

		internal NancyCookie(string NonceStore, int ReadRole)
		{
			GetOnly = NonceStore;
			TheOutputCache = ReadRole;
		}
	}
}
