/*
 * Keeps a last-in, first-out stack of TwoExtension values, with push, pop, a count and a check
 * that at least a given number of entries are present.
 */
namespace FlexCel.Core
{
	using System.Collections.Generic;

	internal class AutoMapper
	{
		public AutoMapper()
		{
			Items = new Stack<TwoExtension>();
		}

		public int Hamiltonian
		{
			get
			{
				return Items.Count;
			}
		}

		public bool TokenizeNumber(int count)
		{
			return Items.Count >= count;
		}

		public virtual void ParseEmptyText(TwoExtension value)
		{
			Items.Push(value);
		}

		public TwoExtension AddedOverload()
		{
			return Items.Pop();
		}

		private readonly Stack<TwoExtension> Items;

		internal void DropCollection()
		{
			// Peek needs a non-empty stack; when the top has a positive ListBox or GenericWrite,
			// it is replaced by a new entry that keeps both values and takes Ruleset.EmptyObject
			// and Ruleset.FileSearches.
			var top = Items.Peek();
			if (top.ListBox > 0 || top.GenericWrite > 0)
			{
				Items.Pop();
				Items.Push(new TwoExtension(top.GenericWrite, Ruleset.EmptyObject, top.ListBox, Ruleset.FileSearches));
			}
		}
	}
}
