/*
 * Keeps an ordered list of AMapEntry items and two flags. PrevLineStart is set by every change to
 * the list, while AssemblyNameID becomes true after CloseScope sorts the list with MethodDefOrRef
 * and false again after TestJoin appends. OnAdded and EvaluateArray pass their arguments on to
 * every entry in list order.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class RatioOps<T> where T:AMapEntry
	{
		protected List<T> RemoveMethod;
		protected IComparer<T> MethodDefOrRef;
		protected bool AssemblyNameID;
		protected bool PrevLineStart;

		internal RatioOps()
		{
			AssemblyNameID = false;
			RemoveMethod = new List<T>();
		}

		internal void TestJoin(T subtitleLine)
		{
			RemoveMethod.Add(subtitleLine);
			AssemblyNameID = false;
			PrevLineStart = true;
		}

		/// <summary>
		/// Inserting at an index does not clear AssemblyNameID, unlike TestJoin.
		/// </summary>
		internal void RegisterRoutes(int index, T sheet)
		{
			RemoveMethod.Insert(index, sheet);
			PrevLineStart = true;
		}

		protected void TestObjectId(T subTitle, int modIndex)
		{
			RemoveMethod[modIndex] = subTitle;
			PrevLineStart = true;
		}

		internal T this[int dataParentItemField]
		{
			get
			{
				return RemoveMethod[dataParentItemField];
			}
			set
			{
				TestObjectId(value, dataParentItemField);
			}
		}

		internal int InheritsType
		{
			get
			{
				return RemoveMethod.Count; 
			}
		}

		internal void OnAdded(TXlsCellRange dirtyRange, int windowOffset, int numRows, FloorFixture inplaceEdit, bool rowSelection)
		{
			for (int i = 0; i < InheritsType; i++)
				this[i].GetSaturation(dirtyRange, windowOffset, numRows, inplaceEdit, rowSelection);
		}

		internal void EvaluateArray(TXlsCellRange dirtyRange, int numLines, int activeLine, FloorFixture inplaceEdit)
		{
			for (int i = 0; i < InheritsType; i++)
				this[i].SwitchMode5(dirtyRange, numLines, activeLine, inplaceEdit);
		}

		/// <summary>
		/// If MethodDefOrRef is null, List.Sort uses the default comparer for T.
		/// </summary>
		internal void CloseScope()
		{
			RemoveMethod.Sort(MethodDefOrRef);
			AssemblyNameID = true;
			PrevLineStart = true;
		}
		
		internal void GetHosting(int index)
		{
			RemoveMethod.RemoveAt(index);
			PrevLineStart = true;
		}

		internal void FireIn(T s)
		{
			// Like the other changes, this removal sets PrevLineStart when an entry is removed.
			if (RemoveMethod.Remove(s))
				PrevLineStart = true;
		}
	}
}
