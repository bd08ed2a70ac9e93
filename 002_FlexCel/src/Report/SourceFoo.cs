/*
 * Collects entries in insertion order; AsExpando sorts them in place with SimpleList by
 * MergeLayerDown then FilterChain, and UseRegex and the indexer read the list.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class SourceFoo
	{
        private readonly List<TImageSizeMode> Entries;
		internal SourceFoo()
		{
			Entries = new List<TImageSizeMode>();
		}

		internal void GetTimestamp(TImageSizeMode Entry)
		{
			Entries.Add(Entry);
		}
		internal int UseRegex {get{return Entries.Count;}}
		internal TImageSizeMode this[int Index] {get{return Entries[Index];}}

		internal void AsExpando()
		{
			SimpleList Comparer = new SimpleList();

			Entries.Sort(Comparer);
		}

	}
}
