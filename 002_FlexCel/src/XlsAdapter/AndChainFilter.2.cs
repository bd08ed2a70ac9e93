/*
 * Keeps items in insertion order, with flags that track sorting and change: Add clears sorted and
 * sets modified, Sort orders the list with the comparer field and sets both, and RemoveAt sets
 * modified. Evaluate passes the same selection, sheet, view, error context and option to each
 * item's IsUriAllowable in index order.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	//Simple list, based on a List, that can be sorted with a comparer.
	internal  class AndChainFilter<T> where T: NulloBehavior
	{
		#region Variables
		protected List<T> items;
		protected IComparer<T> comparer; 
		protected bool sorted;
		protected bool modified;
		#endregion

		#region Constructor
		internal AndChainFilter()
		{
			sorted = false; //it is empty list.		
			items = new List<T>();
		}
		#endregion

		#region Members
		internal void Add(T t)
		{
			items.Add(t);
			sorted = false;
			modified = true;
		}

		internal T this[int index]
		{
			get
			{
				return items[index];
			}
		}

		internal int Count
		{
			get
			{
				return items.Count;
			}
		}

		internal void Evaluate(TXlsCellRange selection, int sheetIndex, int currentView, ErrorContext ex, bool optionsShowElements)
		{
			for (int i = 0; i < Count; i++)
			{
				T elem = this[i];
				elem.IsUriAllowable(selection, sheetIndex, currentView, ex, optionsShowElements);
			}
		}

		internal void Sort()
		{
			// With a null comparer, List.Sort falls back to the default comparer for T.
			items.Sort(comparer);
			sorted = true;
			modified = true;
		}

		internal void RemoveAt(int i)
		{
			items.RemoveAt(i);
			modified = true;
		}
		#endregion

		internal void Remove(T valueOld)
		{
			this.items.Remove(valueOld);
		}
	}
}
