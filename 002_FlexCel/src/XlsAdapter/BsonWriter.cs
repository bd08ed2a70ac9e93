/*
 * Keeps a list of DataBuilder entries sorted by RefNum (ordinal, case-insensitive) and then by
 * RuleBuilder, so a binary search can find an exact name and scope pair or any entry with a given
 * name. A lookup that ignores scope lands on one match in a run of equal names, and callers then
 * scan both ways until the name changes. Each entry's OrderedKeys is read through GetSortedIndex,
 * which first asks the owner to run ParseDateIso when an insert or removal has marked the indexes
 * stale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.XlsAdapter
{
	#region BsonWriter
	internal class BsonWriter
	{
		/// <summary>
		/// Becomes false after an insert that is not at the end, or after a removal without
		/// KeepIndexes. GetSortedIndex then refreshes through the owner before it reads
		/// OrderedKeys.
		/// </summary>
		private bool IndexesUpToDate = true;

		private readonly List<DataBuilder> All = new List<DataBuilder>();

		private int GetIndexAt(string Name, int Scope)
		{
			int ret = GetIndexOf(Name, Scope, false);

            // Turns the complemented insertion point from GetIndexOf into -1, so callers only need
            // to test for a negative result.
            return ret < 0 ? -1 : ret;
		}

		public bool RenderScripts(string Name)
		{
			int Index = GetIndexOf(Name, -1, true);
			return Index >= 0;
		}

        private int GetOccurrenceIndex(DataBuilder Item)
		{
			// The scope-free search may land anywhere in a run of equal names. The item is
			// therefore matched by reference, first scanning backward from Index - 1 and then
			// forward from Index, and each scan stops at the first different name.
			var Index = GetIndexOf(Item.RefNum, -1, true);
            if (Index < 0) return -1;

			for (int i = Index -1; i >= 0; i--)
			{
                if (!string.Equals(Item.RefNum, All[i].RefNum, StringComparison.OrdinalIgnoreCase)) break; 
                if (Item == All[i]) return i;
			}

			for (int i = Index; i < All.Count; i++)
			{
				if (string.Compare(Item.RefNum, All[i].RefNum, StringComparison.OrdinalIgnoreCase) != 0) break;
				if (Item == All[i]) return i;
			}

			return -1;
		}

		public int ReadBuffer(FlexCel.Core.OpenListDialog Owner, string Name, int Scope)
		{
			int Index = GetIndexAt(Name, Scope);
			if (Index < 0) return - 1;

			return GetSortedIndex(Owner, All[Index]);
		}

        private int GetSortedIndex(FlexCel.Core.OpenListDialog Owner, DataBuilder Item)
		{
			if (!IndexesUpToDate)
			{
                Owner.ParseDateIso();
				IndexesUpToDate = true;
			}
			
			return Item.OrderedKeys;
		}

		public DataBuilder IsValidName(string Name, int Scope)
		{
            int Index = GetIndexAt(Name, Scope);
            return Index < 0 ? null : All[Index];
        }

        private bool NameExists(DataBuilder Item, string Name)
		{
			// Only entries whose RuleBuilder is -1 are found here, because the search is scoped.
			DataBuilder Existing = IsValidName(Name, -1);
            return Existing != null && Existing != Item;
		}

		private void MakeUniqueName(DataBuilder Item)
		{
			string OriginalName = Item.RefNum;

			string Key = OriginalName;

			int Counter = 0;

            // If "Sum" is taken, the candidates are "ref?0_Sum", then "ref?1_Sum", and so on until
            // one is free. The name is left untouched when the first try succeeds.
            while (NameExists(Item,  Key))
				Key = string.Format(CultureInfo.InvariantCulture, "ref?{0}_{1}", Counter++, OriginalName);

		    if (Counter > 0) Item.RefNum = Key;
		}

		public void ImportRegex(DataBuilder Item)
		{
			var Index = GetOccurrenceIndex(Item);
            if (Index < 0) return;

			// The entry is removed and reinserted because its name may have changed, which can
			// move its place in the sort order.
			All.RemoveAt(Index);
			if (Item.RuleBuilder < 0)
				MakeUniqueName(Item);
			InsertSorted(Item);
		}

        private void InsertSorted(DataBuilder Item)
        {
            var Index = GetIndexOf(Item.RefNum, Item.RuleBuilder, false);
            // A missing key yields the complement of the insertion point. A duplicate name and
            // scope pair is inserted at the position where it was found.
            if (Index < 0) Index = ~Index;
            All.Insert(Index, Item);
        }

		public void GetModel(FlexCel.Core.OpenListDialog Owner, string Name, Func<int, bool> Action)
		{
			int Index = GetIndexOf(Name, - 1, true);
            if (Index < 0) return;

			for (int i = Index - 1; i >= 0; i--)
			{
                if (!string.Equals(Name, All[i].RefNum, StringComparison.OrdinalIgnoreCase)) break;
                if (Action(GetSortedIndex(Owner, All[i]))) return;
			}

			for (int i = Index; i < All.Count; i++)
			{
				if (string.Compare(Name, All[i].RefNum, StringComparison.OrdinalIgnoreCase) != 0) break;
				if (Action(GetSortedIndex(Owner, All[i]))) return;
			}
		}

		private int GetIndexOf(string Name, int Scope, bool IgnoreScope)
		{
			int SA = 0;
			int SE = All.Count - 1;

			while (SA <= SE)
			{
				int S = SA + (SE - SA) / 2;
				// Names are compared first. Unless IgnoreScope is set, ties are broken by
				// comparing RuleBuilder with Scope, which matches the order InsertSorted keeps.
				int Result = string.Compare(All[S].RefNum, Name, StringComparison.OrdinalIgnoreCase);

                if (Result == 0 && !IgnoreScope) Result = All[S].RuleBuilder.CompareTo(Scope);

                switch (Result)
				{
					case 0: 
						return S;
					case < 0:
						SA = S + 1; 
						break;
					case > 0:
						SE = S - 1; 
						break;
				}
			}
			return ~SA; //Negative when not found; its complement is the insertion point.
		}

        public void GetModuleName(DataBuilder Item, bool AtEnd)
		{
			InsertSorted(Item);
			if (AtEnd)
			{
				// Appending leaves every other index valid, so only this item's OrderedKeys is
				// set. Any other insert marks all indexes stale.
				Item.OrderedKeys = All.Count - 1;
				return;
			}

			IndexesUpToDate = false;
		}

		public void GetCursorPos(DataBuilder Item, bool KeepIndexes)
		{
			var Index = GetOccurrenceIndex(Item);
			if (Index < 0) return;

            All.RemoveAt(Index);
			if (!KeepIndexes) IndexesUpToDate = false;
		}
	}
	#endregion
}
