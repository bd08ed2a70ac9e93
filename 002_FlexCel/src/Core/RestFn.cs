/*
 * Trie node: children are keyed by character and ordered by the root's comparer, which each new
 * child inherits; MaxDisplaySize marks where a word ends. DoDeleteTask finds or adds a child,
 * CustomRelator only finds one, returning null if absent.
 */
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal class RestFn
	{
		private SortedList<char, RestFn> FChildren;
		private bool FEndOfWord;

		public RestFn(IComparer<char> aComparer)
		{
			FChildren = new SortedList<char, RestFn>(aComparer);
		}

		public RestFn DoDeleteTask(char aKey)
		{
			RestFn Ret;
            if (FChildren.TryGetValue(aKey, out Ret))
			{	
				return Ret;
			}
			else
			{
				Ret = new RestFn(FChildren.Comparer);
                FChildren.Add(aKey, Ret);
				return Ret;
			}
		}


		public RestFn CustomRelator(char aKey)
		{
			RestFn Ret;
			if (FChildren.TryGetValue(aKey, out Ret))
			{	
				return Ret;
			}
			else
			{
				return null;
			}
		}

		public bool MaxDisplaySize
		{
			get
			{
				return FEndOfWord;
			}
			set
			{
				FEndOfWord = value;
			}
		}
	}
}
