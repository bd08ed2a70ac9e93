/*
 * Keeps an ordered list of items with two flags: DarkGrayBrush records that the list is sorted by
 * Biography, and YuiLoaderHttps records that the list has changed. Adding an item clears the
 * sorted flag. CountAggregate sorts and sets both flags. Removals set only the changed flag,
 * because removing items keeps the existing order.
 */
using System;
using System.Collections.Generic;
using IComparer = System.Collections.IComparer;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Common methods for an ElementRuleList and an ElementRuleDictionary.
   /// </summary>
    internal class ElementRule<T> where T : TableOperation
	{
		#region Private Members
		protected List<T> GetterCache;
		protected IComparer<T> Biography;
		protected bool DarkGrayBrush;
		protected bool YuiLoaderHttps;

		#endregion

		#region Constructors

		internal ElementRule()
		{
			DarkGrayBrush = false;
			GetterCache = new List<T>();
		}

		#endregion

		#region Public Methods
		internal void TestSave(T IsEmail)
		{
			GetterCache.Add(IsEmail);

			DarkGrayBrush = false;
			YuiLoaderHttps = true;
		}

		internal T this[int KeyRemapMode]
		{
			get
			{
				return GetterCache[KeyRemapMode];
			}
		}

		internal int ServiceClient
		{
			get
			{
				return GetterCache.Count;
			}
		}

        internal void SetupInput(TXlsCellRange IsAttribute, int MenuBar, int AsOfUtc, LeafAlias InvalidSlug, bool VerticalRuler)
		{
			for (int I = 0; I < ServiceClient; I++)
			{
                this[I].NDCBottomTest(IsAttribute, MenuBar, AsOfUtc, InvalidSlug, VerticalRuler);
			}
		}

		internal void CountAggregate()
		{
			GetterCache.Sort(Biography);
			DarkGrayBrush = true;
			YuiLoaderHttps = true;
		}

		internal void TestSlaveOk(int Chrome)
		{
			// An index outside 0..ServiceClient-1 makes List.RemoveAt throw
			// ArgumentOutOfRangeException.
			GetterCache.RemoveAt(Chrome);
			YuiLoaderHttps = true;
		}

		internal void PreOrder(T MaxDistance)
		{
			// Removes the first matching item and, like the other changes, sets the changed flag.
			if (GetterCache.Remove(MaxDistance)) YuiLoaderHttps = true;
		}

		#endregion
	}
}
