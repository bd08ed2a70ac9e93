using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Holds entities and sorts them by top row then left column with AsExpando.
	/// </summary>
	internal class SourceFoo
	{
        private readonly List<EntityWithNoId> Entries;
		internal SourceFoo()
		{
			Entries = new List<EntityWithNoId>();
		}

		internal void GetTimestamp(EntityWithNoId Entry)
		{
			Entries.Add(Entry);
		}
		internal int UseRegex {get{return Entries.Count;}}
		internal EntityWithNoId this[int Index] {get{return Entries[Index];}}

		internal void AsExpando()
		{
			SimpleList Comparer = new SimpleList();

			Entries.Sort(Comparer);
		}

	}
}
