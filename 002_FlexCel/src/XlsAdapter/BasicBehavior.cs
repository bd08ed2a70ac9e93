/*
 * Holds one collected entry: a byte array, a name string and a Direction, set once in the
 * constructor and read later by CachedResource.SkipEOL.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class BasicBehavior
	{
		internal byte[] GetModules;

		internal Direction FirstUpper;

		internal string IfPossible;

		public BasicBehavior(byte[] PrivateSetter, string NewReference, Direction InputProperty)
		{
			GetModules = PrivateSetter;
			IfPossible = NewReference;
			FirstUpper = InputProperty;
		}
	}
}
