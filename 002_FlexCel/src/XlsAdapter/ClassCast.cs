/*
 * Wraps a list of ParameterBase-derived records and sets changed on every add, insert, replace,
 * removal or sort. HandleError appends a record and clears sorted, while FindError sorts with
 * Comparer and sets sorted. PerformDelete and AboutClicked pass their arguments to each record in
 * index order, so range updates reach the whole list.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ClassCast<T> where T : ParameterBase
	{
		protected List<T> Map;
		protected IComparer<T> Comparer;
		protected bool sorted;
		protected bool changed;
	
		internal ClassCast()
		{
			sorted = false;
			Map = new List<T>();
		}

		internal void HandleError(T item)
		{
			Map.Add(item);
			sorted = false;
            changed = true;
		}

		internal void ExecuteBatch(int index, T record)
		{
			Map.Insert(index, record);
			changed = true;
		}

		protected void FindTypeNode(T value, int index)
		{
			Map[index] = value;
			changed = true;
		}

		internal T this[int index] 
		{ 
			get { return Map[index]; }
			set 
			{
				FindTypeNode(value, index);
			}
		}

		internal int IsNotPublic { get { return Map.Count; } }

		internal void PerformDelete(TXlsCellRange range, int insertedColCount, int insertedRowCount, Birthdate pasteList, bool isInClipboard)
		{
			// The count is read again on each pass, so if a record's call changes the list, the
			// loop follows the new size.
			for (int i = 0; i < IsNotPublic; i++)
			{
				this[i].GetAliasOrName(range, insertedColCount, insertedRowCount, pasteList, isInClipboard);
			}
		}

		internal void AboutClicked(TXlsCellRange range, int oldStart, int oldEnd, Birthdate ext)
		{
			for (int i = 0; i < IsNotPublic; i++)
			{
				this[i].OnProjections(range, oldStart, oldEnd, ext);
			}
		}

		internal void FindError()
		{
			// If Comparer is null, List.Sort uses the default comparer of T. The sort is unstable,
			// so equal records may swap places.
			Map.Sort(Comparer);
			sorted = true;
			changed = true;
		}

		internal void OnInlineMethod(int index)
		{
			Map.RemoveAt(index);
			changed = true;
		}

		/// <summary>
		/// Removal by record sets the changed flag when a record is removed, like removal by index.
		/// </summary>
		internal void TestIPv4(T record)
		{
			if (Map.Remove(record)) changed = true;
		}

	}
}
