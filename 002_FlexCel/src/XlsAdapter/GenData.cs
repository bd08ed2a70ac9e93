/*
 * Stores TCellValueRecord entries keyed by a pair of ints, and groups them into a list of
 * FragmentData slots addressed by an int index. WithContainer grows that list lazily and creates a
 * slot the first time it is asked for. Both classes can deep-copy themselves through a
 * TCopyContext, so a copied container shares no records with its source.
 */
namespace FlexCel.XlsAdapter
{
	#region Using Directives

	using System.Collections.Generic;
	using FlexCel.Core;

	#endregion //Using Directives

	internal class FragmentData
	{
		private readonly Dictionary<FlexCel.Core.DefaultMaker, TCellValueRecord> entries = new Dictionary<FlexCel.Core.DefaultMaker, TCellValueRecord>();

		internal void HandleRenamed(int t, int index, TCellValueRecord data)
		{
			// Indexer assignment adds the entry, or overwrites any entry whose key compares equal,
			// so a repeated key keeps the last record instead of throwing.
			entries[new FlexCel.Core.DefaultMaker(t, index)] = data;
		}

		public FragmentData Primitives1(TCopyContext newGraph)
		{
			FragmentData d = new FragmentData();
			// Each entry is cloned through the graph so the copy shares no TCellValueRecord with the
			// source.
			foreach (FlexCel.Core.DefaultMaker key in entries.Keys) {
				d.HandleRenamed(key.Accessibility, key.ReadSide, (TCellValueRecord)TBaseRecord.CopyOrNull(entries[key], newGraph));

			}
			return d;
		}
	}

	internal class WithContainer
	{
		private readonly List<FragmentData> fragments = new List<FragmentData>();

		internal FragmentData ChangeTheme(int dataStream)
		{
			// Indices below 0 or above 0xFFFA give null rather than an exception, so callers must
			// handle a null result.
			if (dataStream < 0 || dataStream > 0xFFFA) return null;

			// Pads the list with null slots up to the requested index; for example, with Count 2
			// and dataStream 5, slots 2 through 5 are added.
			for (int i = fragments.Count; i <= dataStream; i++) {
				fragments.Add(null);
			}



			if (fragments[dataStream] == null) fragments[dataStream] = new FragmentData();
			return fragments[dataStream]!;
		}

		public WithContainer GetLines3(TCopyContext newGraph)
		{
			WithContainer c = new WithContainer();
			for (int m = 0; m < fragments.Count; m++) {
				// Null slots are copied as null so every fragment keeps its index in the copy.
				c.fragments.Add(fragments[m] == null ? null : fragments[m].Primitives1(newGraph));
			}
			return c;
		}
	}
}
