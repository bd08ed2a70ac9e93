using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds the settings of an icon-set conditional format. FromNative fills it from a native
	/// format definition, and ToRule writes it back into a rule's definition. Equals and
	/// GetHashCode let two instances be compared by value.
	/// </summary>
	internal class SyncAction
	{
		public TIndexedRange Values;
		public TCondFmtIconSet IconSet;
		public TConditionalFormatCustomIconDef[] CustomIcons;
		public bool Reverse;
		public bool ShowValues;
		public SyncAction()
		{
			Values = new TIndexedRange();
		}

		public bool HasCustomIcons
		{
			get
			{
				// A null array and an empty array both count as having no custom icons.
				return CustomIcons != null && CustomIcons.Length != 0;
			}
		}

		public SyncAction CloneAndMove(SampleDialog MoveData)
		{
			// MemberwiseClone copies IconSet, Reverse and ShowValues. The next steps then replace
			// the members the clone must not share with this instance.
			SyncAction Result = (SyncAction)this.MemberwiseClone();
			Result.Values = Values.AddChildren(MoveData);
			if (CustomIcons != null)
			{
				// Copying into a new array means that later changes to either array's slots do not
				// show up in the other instance.
				Result.CustomIcons = new TConditionalFormatCustomIconDef[CustomIcons.Length];
				Array.Copy(CustomIcons, Result.CustomIcons, CustomIcons.Length);
			}

			return Result;
		}

		/// <summary>
		/// CustomIcons is not compared, so two actions that differ only in their custom icons are
		/// equal. GetHashCode leaves it out as well, which keeps the two methods consistent.
		/// </summary>
		public override bool Equals(object obj)
		{
			SyncAction Other = obj as SyncAction;
			if (Other == null) return false;

			if (!Other.Values.Equals(Values)) return false;
			if (Other.IconSet != IconSet) return false;
			if (Other.Reverse != Reverse) return false;
			if (Other.ShowValues != ShowValues) return false;
			return true;
		}

		public override int GetHashCode()
		{
			int Val3 = Reverse ? 1 : 0;
			int Val4 = ShowValues ? 1 : 0;

			// Hashes the same four fields that Equals compares, with each bool turned into 0 or 1.
			return HeightTreeNode.MoveToBlob(Values.GetHashCode(), (int)IconSet, Val3, Val4);
		}

		internal bool ContainsCustomIcon()
		{
			// Returns true at the first entry whose RegexGreedy is set. With zero entries the loop
			// does not run and the result is false.
			for (int i = 0; i < Values.ScriptArgs; i++)
			{
				if (Values[i].RegexGreedy) return true;
			}

			return false;
		}

		/// <summary>
		/// Fills Rule.FormatDef in place and returns the same Rule object. When CustomIcons is
		/// null, the definition's existing CustomIcons is left as it was.
		/// </summary>
		internal TConditionalIconSetRule ToRule(ETaggedRequest Context, TConditionalIconSetRule Rule)
		{
			TConditionalFormatDefIconSet f = Rule.FormatDef;
			if (Values != null) Values.SetService(Context, f.Values, 1);
			f.IconSet = IconSet;
			if (CustomIcons != null)
			{
				f.CustomIcons = new TConditionalFormatCustomIconDef[CustomIcons.Length];
				Array.Copy(CustomIcons, f.CustomIcons, CustomIcons.Length);
			}
			f.Reverse = Reverse;
			f.ShowValues = ShowValues;
			return Rule;
		}

		internal static SyncAction FromNative(ExcelFile Workbook, TConditionalFormatDef Def)
		{
			SyncAction Result = new SyncAction();
			TConditionalFormatDefIconSet c = Def as TConditionalFormatDefIconSet;
			// A definition that is not an icon set gives a default instance: empty Values, the
			// default IconSet and both flags false.
			if (c == null) return Result;

			// One entry is put into Values before the native values are bound by BindSelect.
			Result.Values.FindTypeNode(new RegRel32(true, TCfvoType.Percent, new ReadAllEvents(new Matcher[] {new CurvesEffect(0)}), false));
			Result.Values.BindSelect(Workbook, c.Values, false);
			Result.IconSet = c.IconSet;
			if (c.CustomIcons != null)
			{
				Result.CustomIcons = new TConditionalFormatCustomIconDef[c.CustomIcons.Length];
				Array.Copy(c.CustomIcons, Result.CustomIcons, c.CustomIcons.Length);
			}
			Result.Reverse = c.Reverse;
			Result.ShowValues = c.ShowValues;
			return Result;
		}

		/// <summary>
		/// Passes each entry's non-null Offsets to the visitor through
		/// QnAMakerModule.GetNeutralKey. Entries without Offsets are skipped.
		/// </summary>
		internal void ProcessValues(CecilMdbAddin Visitor)
		{
			if (Values == null) return;
			for (int i = 0; i < Values.ScriptArgs; i++)
			{
				if (Values[i].Offsets != null) QnAMakerModule.GetNeutralKey(Values[i].Offsets, Visitor);
			}
		}
	}

	/// <summary>
	/// A list wrapper that records whether it has been changed (Modified) and whether it was last
	/// put in order by Sort (Sorted). The Arrange and RenameAll methods pass each call on to every
	/// item in list order.
	/// </summary>
	internal class QValueList<T> where T:GroupMatcher
	{
	  protected List<T> FList;
	  protected IComparer<T> Comparer;
	  protected bool Sorted;
	  protected bool Modified;

	  internal QValueList()
	  {
		Sorted = false;
		FList = new List<T>();
	  }

	  internal void Add(T Item)
	  {
		FList.Add(Item);
		// A new item appended at the end can break the order, so Sorted is cleared.
		Sorted = false;
		Modified = true;
	  }

	  internal void Insert(int Index, T Item)
	  {
		FList.Insert(Index, Item);
		Modified = true;
	  }

	  protected void SetItem(T Value, int Index)
	  {
		FList[Index] = Value;
		Modified = true;
	  }

      internal T this[int Index]
	  {
		get
		{
		  return FList[Index];
		}
		set
		{
          SetItem(value, Index);
		}
	  }

	  internal int Count
	  {
		get
		{
		  return FList.Count;
		}
	  }

	  internal void ArrangeInsertRange(TXlsCellRange CellRange, int RowCount, int ColCount, SampleDialog SheetInfo, bool CopyData)
	  {
		for (int i = 0; i < Count; i++)
		{
		  this[i].NullSafeTrim(CellRange, RowCount, ColCount, SheetInfo, CopyData);
		}
	  }

	  internal void ArrangeDeleteRange(TXlsCellRange CellRange, int RowCount, int ColCount, SampleDialog SheetInfo)
	  {
		for (int i = 0; i < Count; i++)
		{
		  this[i].OnWarning(CellRange, RowCount, ColCount, SheetInfo);
		}
	  }

	  internal void RenameAll(string OldName, string NewName)
	  {
		for (int i = 0; i < Count; i++)
		{
		  this[i].TestParse(OldName, NewName);
		}
	  }

	  internal void Sort()
	  {
		// Uses the Comparer field as it stands when Sort is called.
		FList.Sort(Comparer);
		Sorted = true;
		Modified = true;
	  }

      internal void Delete(int Index)
	  {
		FList.RemoveAt(Index);
		Modified = true;
	  }

	  /// <summary>
	  /// Remove sets Modified when an item is removed, like Delete.
	  /// </summary>
	  internal void Remove(T Item)
	  {
		if (FList.Remove(Item)) Modified = true;
	  }
	}

	/// <summary>
	/// Indexes PixelOp items in two ways: by the offset they report and by their TokenValue name.
	/// Items whose offset is still negative wait in Pending. Every lookup or removal by offset, and
	/// RemoveNamed, first calls FlushPending to move them into the index. Rows keeps the sorted,
	/// distinct offset/1024 buckets that have at least one item.
	/// </summary>
	internal class StoreColor
	{
		private readonly Dictionary<string, SystemStart> NamedItems;
		private readonly Dictionary<long, PixelOp> ByOffset;
		private readonly List<int> Rows;
		private readonly List<PixelOp> Pending;

		public StoreColor()
		{
			// Name lookups ignore case, so "Sum" and "SUM" share one chain.
			NamedItems = new Dictionary<string, SystemStart>(StringComparer.OrdinalIgnoreCase);
			ByOffset = new Dictionary<long, PixelOp>();
			Rows = new List<int>();
			Pending = new List<PixelOp>();
		}

		internal void Add(PixelOp x)
		{
			long offset = x.OnProgramExit();
			if (offset < 0)
			{
				Pending.Add(x);
				return;
			}
			AddRow(offset);
            ByOffset[offset] = x;
		}

		private void AddRow(long Offset)
		{
			// For example, offset 2500 gives row 2. BinarySearch returns the bitwise complement of
			// the insertion point when the row is missing, so inserting at ~i keeps Rows sorted
			// and without duplicates.
			int row = (int)(Offset / 1024);
			int i = Rows.BinarySearch(row);
			if (i >= 0) return;

			int index = ~i;
			Rows.Insert(index, row);
		}

		internal void AddNamed(PixelOp Item)
		{
           if (String.IsNullOrEmpty(Item.TokenValue)) return;

           // Each name maps to a singly linked chain of nodes joined through LastAccessed. A new
           // node goes in right after the existing head, so the first item added under a name
           // stays at the head.
           SystemStart Node = new SystemStart();
            Node.CActions = Item;

           SystemStart Parent;
           if (NamedItems.TryGetValue(Item.TokenValue, out Parent))
           {
               Node.LastAccessed = Parent.LastAccessed;
               Parent.LastAccessed = Node;
           }
           else
           {
               Node.LastAccessed = null;
               NamedItems.Add(Item.TokenValue, Node);
           }
		}


		internal void Remove(long Offset)
		{
			// Flushing first makes sure an item still waiting in Pending can be found and removed.
			FlushPending();
         
			ByOffset.Remove(Offset);
			RemoveRowIfEmpty((int)(Offset / 1024));
		}

		private void RemoveRowIfEmpty(int row)
		{
			// With no offsets left the row holds nothing, so it is removed straight away.
			if (ByOffset.Count == 0) { Rows.Remove(row); return; }

			// A linear scan of every key: the row stays if any remaining offset is in the same
			// bucket.
			foreach(long x in ByOffset.Keys)
			{
				if ((int)(x / 1024L) == row) return;
			}

			int RowIndex = Rows.BinarySearch(row);
			if (RowIndex >= 0 && RowIndex < Rows.Count) Rows.RemoveAt(RowIndex);
		}

		internal void RemoveNamed(PixelOp Item)
		{
			FlushPending();
           if (Item == null || String.IsNullOrEmpty(Item.TokenValue)) return;

			SystemStart Node;
			if (!NamedItems.TryGetValue(Item.TokenValue, out Node)) return;
		    SystemStart Child = Node;
		    SystemStart Parent = null;
		    // Matches by reference, walking the chain from the head.
		    while(Child != null)
		    {
                if (Child.CActions == Item)
                    break;

                Parent = Child;
		        Child = Child.LastAccessed;
		    }

		    if (Child == null) return;

		    if (Parent != null)
		    {
		        Parent.LastAccessed = Child.LastAccessed;
		        return;
		    }

            // Removing the head means the next node becomes the dictionary entry. If there is no
            // next node, the name is dropped.
            SystemStart NewChild = Child.LastAccessed;
		    NamedItems.Remove(Item.TokenValue);
		    if (NewChild != null) NamedItems.Add(Item.TokenValue, NewChild);
		}

        private void FlushPending()
		{
            foreach(PixelOp PD in Pending)
			{
				long Offset = PD.OnProgramExit();
				// By now every pending item must report an offset. A value of -1 raises an
				// internal error.
				if (Offset == -1) FlxMessages.ThrowException(FlxErr.ErrInternal);
			    ByOffset[Offset] = PD;
				AddRow(Offset);
			}

			Pending.Clear();
		}

		internal string GetReference(string Name)
		{
			if (Name == null) return null;
			SystemStart Node;
			if (!NamedItems.TryGetValue(Name, out Node)) return null;
			// Returns a reference only when the name has a single item. Two or more items under
			// one name give null. The name is returned as the caller passed it.
			if (Node.LastAccessed != null) return null;
            return "@" + Name;
		}

         internal PixelOp FindNamed(string key)
         {
             SystemStart Node;
             if (!NamedItems.TryGetValue(key, out Node)) return null;
             if (Node.LastAccessed != null) return null;
             return Node.CActions;
         }

		internal PixelOp Find(string query)
		{
			FlushPending();
           long offset;
		   // The query is turned into an offset by ActionCallBase.ReadTypeID. A query that cannot
		   // be read gives null.
		   if (!FlexCel.Core.ActionCallBase.ReadTypeID(query, out offset)) return null;
           
			PixelOp x;
			if (!ByOffset.TryGetValue(offset, out x)) return null;
			return x;
		}

		internal PixelOp FindByOffset(long Offset)
		{
			FlushPending();
			PixelOp x;
            if (!ByOffset.TryGetValue(Offset, out x)) return null;
			return x;
		}

		internal int[] GetRows()
		{
			// Returns a new array in ascending row order.
			return Rows.ToArray();
		}
	}

	/// <summary>
	/// Orders InstallBuilder items by IsUnmanaged, smaller values first. Items with equal values
	/// compare as 0.
	/// </summary>
	internal class Interceptor : IComparer<InstallBuilder>
	{
		public int Compare(InstallBuilder First, InstallBuilder Second)
		{
			if (First.IsUnmanaged < Second.IsUnmanaged) return -1;
			if (First.IsUnmanaged > Second.IsUnmanaged) return 1;

			return 0;
		}
	}
}
