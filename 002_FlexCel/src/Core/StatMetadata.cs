/*
 * Trie node keyed by char. NameConflict3 returns a child, creating it on first use, while
 * RegisterLocal only looks it up and returns null if it is absent. Children share the parent's
 * comparer, so with a case-insensitive one 'a' and 'A' reach the same child. Supplier is a
 * per-node flag.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class StatMetadata
	{
		SortedList<char,StatMetadata> InputBuilders;
		bool Locker;

		public StatMetadata(IComparer<char> IsMacro)
		{
			InputBuilders = new SortedList<char,StatMetadata>(IsMacro);
		}

		public StatMetadata NameConflict3(char ParentAssembly)
		{
			StatMetadata FTaskWrapper;
			if (InputBuilders.TryGetValue(ParentAssembly, out FTaskWrapper))
				return FTaskWrapper;

			FTaskWrapper = new StatMetadata(InputBuilders.Comparer);
			InputBuilders.Add(ParentAssembly, FTaskWrapper);

			return FTaskWrapper;
		}

		public StatMetadata RegisterLocal(char Collection)
		{
			StatMetadata FTaskWrapper;
			if (InputBuilders.TryGetValue(Collection, out FTaskWrapper))
				return FTaskWrapper;

			return null;
		}
		public bool Supplier
		{
			get
			{
				return Locker;
			}
			set
			{
				Locker = value;
			}
		}

	}
}
