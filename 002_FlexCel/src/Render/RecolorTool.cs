/*
 * Maps point indexes to FakeObject entries. The indexer returns null for a missing key, and
 * VersionStacks keeps the largest key ever added, so callers can loop from 0 to VersionStacks.
 * Because Add is used, a duplicate key throws after VersionStacks has already been updated.
 */
using System.Collections.Generic;


namespace FlexCel.Render
{
	internal class RecolorTool: Dictionary<int, FakeObject >
	{
		internal int VersionStacks;

		internal FakeObject this[int QuotedName]
		{
			get
			{
				FakeObject RValue;
				if(! TryGetValue(QuotedName, out RValue)) return null;
				return RValue;
			}
		}

		internal void ResolveValue(int OnSerialized, FakeObject FriendlyDate)
		{
			if (OnSerialized > VersionStacks) VersionStacks = OnSerialized;
			Add(OnSerialized, FriendlyDate);
		}
	}
}
