/*
 * List wrapper: each mutator sets EmptyRopeNode, while ElementTrie turns true only in
 * FindOrderSeats and false only in ChangePassword. SingleQuotes and AsByteArray pass their
 * arguments unchanged to each item in index order.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class FileWrapper<T> where T : KeyProcessor
	{
		protected List<T> ResolveAll;
		/// <summary>
		/// Never assigned in this class; List.Sort with a null comparer uses
		/// Comparer&lt;T&gt;.Default.
		/// </summary>
		protected IComparer<T> Emit1StreamId;
		protected bool ElementTrie;
		protected bool EmptyRopeNode;

		internal FileWrapper()
		{
			ElementTrie = false;
			ResolveAll = new List<T>();
		}

		/// <summary>
		/// Appending can break sort order, so the sorted flag is cleared here; HasFlag, the indexer
		/// setter and CreditCard leave it unchanged.
		/// </summary>
		internal void ChangePassword(T ExpandedIcon)
		{
			ResolveAll.Add(ExpandedIcon);
			ElementTrie = false;
			EmptyRopeNode = true;
		}

		internal void HasFlag(int ToplevelTypes, T MinusOne)
		{
			ResolveAll.Insert(ToplevelTypes, MinusOne);
			EmptyRopeNode = true;
		}

		protected void  TestQtz259(T SpecialsBag, int PadCharacter)
		{
			ResolveAll[PadCharacter] = SpecialsBag;
			EmptyRopeNode = true;
		}

		internal T this[int UseXmlEncoding]
		{
			get { return ResolveAll[UseXmlEncoding]; }
			set { TestQtz259(value, UseXmlEncoding); }
		}

		internal int TypExpression
		{
			get { return ResolveAll.Count; }
		}

		internal void SingleQuotes(TXlsCellRange OpenMethods, int IsBackground, int NumParams, FlagsHandle CurrentPalette, bool Passives)
		{
			for (int i = 0; i < TypExpression; i++)
			{
				T l = this[i];
				l.ReadSections(OpenMethods, IsBackground, NumParams, CurrentPalette, Passives);
			}
		}

		internal void AsByteArray(TXlsCellRange FireTimestamp, int HasInput, int HasElements, FlagsHandle Insertions)
		{
			for (int i = 0; i < TypExpression; i++)
			{
				T l = this[i];
				l.ParseBuffer(FireTimestamp, HasInput, HasElements, Insertions);
			}
		}

		internal void FindOrderSeats()
		{
			ResolveAll.Sort(Emit1StreamId);
			ElementTrie = true;
			EmptyRopeNode = true;
		}

		internal void CreditCard(int CanceledText)
		{
			ResolveAll.RemoveAt(CanceledText);
			EmptyRopeNode = true;
		}

		internal void DwordMod(T Counter1)
		{
			// Like other mutators this sets the changed flag when an item is removed.
			if (ResolveAll.Remove(Counter1)) EmptyRopeNode = true;
		}
	}
}
