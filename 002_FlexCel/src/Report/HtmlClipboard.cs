/*
 * Models report bands as a tree: each MyResources holds a data source, a parent, a master, an
 * ordered child list and two cell ranges, the current one that may be stretched to whole rows or
 * columns and an untouched original. Bands add themselves to an HtmlClipboard set when created and
 * leave it when LoadSymbols disposes them, with a per-band counter that can postpone disposal.
 * Counting, offset and position queries walk the parent chain or sibling lists, and
 * MyResources.CompareTo orders children when OptionAction sorts them. Helper collections hold
 * disposable cell values, lookups that return defaults for missing keys, and master-detail links
 * built from a relation's column pairs.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
	internal class HtmlClipboard: HashSet<MyResources>
	{
		/// <summary>
		/// Returns the band set reached through the report's Warning property, or null when there
		/// is no report.
		/// </summary>
		internal static HtmlClipboard LastSearch1(FlexCelReport report)
		{
			if (report == null)
				return null;

			return report.Warning;
		}

	}

	internal class MyResources: IComparable, JobDataMap
	{
		private DockObject DataSource;
		/// <summary>
		/// Number of pending LoadSymbols calls to absorb before the band is actually disposed; each
		/// call decrements it while it is above zero.
		/// </summary>
		internal int Rebuilder;
		[OneExtension]
		private MyResources ParentBand;
        [OneExtension]
        private MyResources MasterBand;
		/// <summary>
		/// Assigned in every constructor path and never replaced, so IsParameter is never null for
		/// a constructed band.
		/// </summary>
		private readonly OptionAction ChildBands;
		private readonly TXlsCellRange CellRange;
		/// <summary>
		/// Copy of the range as passed in, kept even when CellRange is widened; CompareTo uses it
		/// to break ties.
		/// </summary>
		private readonly TXlsCellRange OriginalRange;
		private SortHelpers BandType;
		private string DataName;
		private string GroupName;
		private readonly bool ContentFlag;

		internal FactoryHelper[] IsPersistLogs;
		internal DropPlace ErrorResult;
		internal LetExpr FreeShipping;
		internal bool ItemsAdded;
		internal int StdInReader;
		internal int MinusRole;
		internal int SelectVarCount;
		internal int ReferenceRef;
		internal int GenericAll;
		internal SchemaScope BlobElement;
		internal SchemaScope RootClass;
		internal bool TypeRole;
		internal int FixedBuffer;
		internal bool ProjectWrite;
		[OneExtension]
		internal MyResources NewText;
		internal bool NoRecipients;
		internal int MvxBindTag;

		internal MyResources(HtmlClipboard bandList, DockObject source, MyResources parent, MyResources master, TXlsCellRange range, string dataName, SortHelpers bandType, bool flag, string groupName, bool expandRange)
		{
			// Joining the set here is what lets LoadSymbols find and remove the band later.
			if (bandList != null) bandList.Add(this);
			DataSource = source;
			ParentBand = parent;
			MasterBand = master;
			ChildBands = new OptionAction();
			BandType = bandType;
			DataName = dataName;
			GroupName = groupName;
			ContentFlag = flag;

			if (range != null)
			{
				// Both ranges are separate clones, so widening CellRange leaves OriginalRange and
				// the caller's range unchanged.
				CellRange = (TXlsCellRange)range.Clone();
				OriginalRange = (TXlsCellRange)range.Clone();

				if (expandRange)
				{
					// Two band types stretch the range over all rows (Top 1, Bottom Max_Rows + 1),
					// and the two checked below stretch it over all columns.
					if (TextArea == SortHelpers.GlobalMsgId || TextArea == SortHelpers.DecimalFloat)
					{
						CellRange.Top = 1;
						CellRange.Bottom = FlxConsts.Max_Rows + 1;
					}

					if (TextArea == SortHelpers.PageToken || TextArea == SortHelpers.LocalId)
					{
						CellRange.Left = 1;
						CellRange.Right = FlxConsts.Max_Columns + 1;
					}
				}

			}
			else
			{
				OriginalRange = null;
				CellRange = null;
			}
		}

		/// <summary>
		/// Same as the full constructor, with the parent also used as the master band.
		/// </summary>
		internal MyResources(HtmlClipboard bandList, DockObject source, MyResources parent, TXlsCellRange range, string dataName, SortHelpers bandType, bool flag, string groupName, bool expandRange): this(bandList, source, parent, parent, range, dataName, bandType, flag, groupName, expandRange)
		{
		}


		internal DockObject VisitorPlugins
		{
			get
			{
				return DataSource;
			}

			set
			{
				DataSource = value;
			}
		}

		/// <summary>
		/// 1 when the band has no data source, otherwise the source's TimeMillis.
		/// </summary>
		internal int LogWriter => VisitorPlugins == null ? 1 : VisitorPlugins.TimeMillis;

        internal int IsInitialized
		{
			get
			{
				// Clamped to at least 1: LogWriter 5 and FixedBuffer 7 give -2, which is returned
				// as 1.
				int ime = LogWriter - FixedBuffer;
				if (ime < 1) ime = 1;

				return ime;
			}
		}

		internal void GetRVA(MyResources[] bands)
		{
			// For each band whose group name equals the node's SecondNameEnum, RidOfField is
			// recomputed; with several matches the last one in the array wins.
			if (VisitorPlugins == null || VisitorPlugins.ValueString == null) return;
			SingleVNode node = VisitorPlugins.ValueString;
			for (int i = 0; i < bands.Length; i++)
			{
				if (bands[i] != null && node.SecondNameEnum == bands[i].NamespaceToken)
					node.RidOfField = SectionAuto.GetBackend(bands[i].VisitorPlugins.GetTheType(), node.ForceDefault);
			}
		}

		internal void GetLines2(int count, int first, int second, int offset)
		{
			// Created lazily and seeded with the range's Left plus offset; ViewEngine does the
			// same with Top for RootClass.
			if (BlobElement == null)
				BlobElement = new SchemaScope(OnErrorHook.Left + offset);

			BlobElement.BitwiseNot(first, second, count);
		}

		internal void SwitchMode5(int count, int first, int second, int offset)
		{
			// Adds to this band's own count and passes the call to the parent's GetLines2 only,
			// which does not forward it further up.
			StdInReader += count;

			if (KeyMap != null) KeyMap.GetLines2(count, first, second, offset);
		}

		internal void ViewEngine(int count, int first, int second, int offset)
		{
			if (RootClass == null)
				RootClass = new SchemaScope(OnErrorHook.Top + offset);

			RootClass.BitwiseNot(first, second, count);
		}

		internal void FreeResult(int count, int first, int second, int offset)
		{
			MinusRole += count;

			if (KeyMap != null) KeyMap.ViewEngine(count, first, second, offset);
		}


		internal void Command5(NewLineNode mode)
		{
			if (VisitorPlugins != null) VisitorPlugins.SelectCreator();
			// Mode 0 refreshes only this band's source; otherwise children are walked with
			// AutoMapper turned into Blocked, each child's source getting AddMarshalInfo before
			// the child recurses.
			if (mode == 0) return;

			NewLineNode qname = mode;
			if (mode == NewLineNode.AutoMapper) qname = NewLineNode.Blocked;

			for (int j = 0; j < IsParameter.SqlDbType; j++)
			{
				DockObject ejrd = IsParameter[j].VisitorPlugins;
				if (ejrd != null) ejrd.AddMarshalInfo();

				IsParameter[j].Command5(qname);
			}
		}

		internal void LockToETag(NewLineNode mode)
		{
			// Unlike Command5, a band without a data source stops here and its children are not
			// visited; children are then processed through Command5, not through this method.
			if (VisitorPlugins == null) return;
			VisitorPlugins.TimeEncode();
			if (mode == 0) return;

			NewLineNode qname = mode;
			if (mode == NewLineNode.AutoMapper) qname = NewLineNode.Blocked;

			for (int j = 0; j < IsParameter.SqlDbType; j++)
			{
				DockObject ejrd = IsParameter[j].VisitorPlugins;
				if (ejrd != null) ejrd.AddMarshalInfo();

				IsParameter[j].Command5(qname);
			}
		}

        internal bool CreateBundle()
        {
            // A band with no data source counts as true.
            return VisitorPlugins == null || VisitorPlugins.OnResponse();
        }

        internal void FromMember(bool value)
		{
		    ItemsAdded = value;
		    if (IsParameter == null) return;
		    // Applied to the band and every descendant, with children visited from last to first.
		    for (int j = IsParameter.SqlDbType - 1; j >= 0; j--)
		    {
		        IsParameter[j].FromMember(value);
		    }
		}

		internal TXlsCellRange OnErrorHook => CellRange;

        internal TXlsCellRange DBPassword => OriginalRange;

        internal MyResources KeyMap
		{
			get
			{
				return ParentBand;
			}
			set
			{
				ParentBand = value;
			}
		}

		internal MyResources TriggerFlags
		{
			get
			{
				return MasterBand;
			}
			set
			{
				MasterBand = value;
			}
		}

		internal OptionAction IsParameter => ChildBands;

        internal SortHelpers TextArea
		{
			get
			{
				return BandType;
			}

			set
			{
				BandType = value;
			}
		}

	    internal bool TextContent => ContentFlag;

		public string NamespaceToken
		{
			get
			{
				return GroupName;
			}
			set
			{
				GroupName = value;
			}
		}


		public string FinalValue
		{
			get 
			{
				return DataName; 
			}
			set
			{
				DataName = value;
			}

		}




		public int CompareTo(object obj)
		{
			// Orders by the current, possibly widened, range first and falls back to OriginalRange
			// only on a tie.
			TXlsCellRange o = ((MyResources)obj).OnErrorHook;
			int i = Reorder(CellRange, o);
			if (i != 0) return i;

			o = ((MyResources)obj).DBPassword;
			return Reorder(OriginalRange, o);
		}

		private static int Reorder(TXlsCellRange range1, TXlsCellRange range2)
		{
			// Left and Top ascending, then Right and Bottom descending, so of two ranges sharing a
			// top-left corner the larger sorts first: Left 1, Top 1, Right 5 against Right 3
			// returns -1.
			if (range1.Left < range2.Left) return -1;
			if (range1.Left > range2.Left) return 1;

			if (range1.Top < range2.Top) return -1;
			if (range1.Top > range2.Top) return 1;

			if (range1.Right > range2.Right) return -1;
			if (range1.Right < range2.Right) return 1;

			if (range1.Bottom > range2.Bottom) return -1;
			if (range1.Bottom < range2.Bottom) return 1;

			return 0;
		}
		public int AsOfUtc => OnErrorHook.Top;

        public int NoEncryption => OnErrorHook.Left;

        public int HashBitLength => OnErrorHook.Bottom;

        public int Occupied => OnErrorHook.Right;

        public void LoadSymbols(HtmlClipboard bandList)
		{
			// While Rebuilder is above zero a call only uses up one pending count; the call that
			// finds it at zero removes the band from the set and disposes it and its children.
			if (Rebuilder > 0)
			{
				Rebuilder--;
				return;
			}
			if (bandList != null && bandList.Contains(this)) bandList.Remove(this);
			EnterBlock(bandList, true);
		}

		public void OnRestore()
		{
			// Releases this band's own resources without touching its children or the set.
			EnterBlock(null, false);
		}

		private void EnterBlock(HtmlClipboard bandList, bool disposeChildren)
		{
			if (DataSource != null) DataSource.Dispose();
			// Null entries in IsPersistLogs are skipped.
			if (IsPersistLogs != null) foreach (FactoryHelper c in IsPersistLogs) if (c != null) c.Dispose();

			if (ErrorResult != null) ErrorResult.Dispose();
			if (FreeShipping != null)  FreeShipping.Dispose();

			if (disposeChildren)
			{
				for (int i = 0; i < IsParameter.SqlDbType; i++)
				{
					MyResources child = IsParameter[i];
					// Without a set each child is disposed at once, ignoring its Rebuilder count;
					// with a set each child goes through LoadSymbols, so its count applies.
					if (bandList == null) child.EnterBlock(null, true);
					else child.LoadSymbols(bandList);
				}
			}
			GC.SuppressFinalize(this);
		}

		internal int IsInMemory(int column)
		{
			// Looks at the children of the parent's NewText band, not at the parent's own
			// children, and returns 0 when either link is missing.
			if (KeyMap == null) return 0;
			if (KeyMap.NewText == null) return 0;

			int Ret = 0;
			OptionAction siblings = KeyMap.NewText.IsParameter;
			for (int i = 0; i < siblings.SqlDbType; i++)
			{
				if (siblings[i].NoRecipients && siblings[i].NoEncryption < column)
				{
					// MvxBindTag less one, never below 0, times the sibling's column count: a tag
					// of 3 on a 2-column range adds 4.
					int e = siblings[i].MvxBindTag;
					if (e > 0) e--;
					Ret += e * siblings[i].OnErrorHook.ColCount;
				}
			}
			return Ret;
		}

		internal int ShowAll(int column)
		{
			int Ret = 0;
			// Same sum as IsInMemory, but over this band's own children.
			for (int i = 0; i < IsParameter.SqlDbType; i++)
			{
				if (IsParameter[i].NoRecipients && IsParameter[i].NoEncryption < column)
				{
					int e = IsParameter[i].MvxBindTag;
					if (e > 0) e--;
					Ret += e * IsParameter[i].OnErrorHook.ColCount;
				}
			}
			return Ret;
		}

		internal int SaveState(int row)
		{
			if (KeyMap == null) return 0;
			if (KeyMap.NewText == null) return 0;

			int Ret = 0;
			OptionAction siblings = KeyMap.NewText.IsParameter;
			for (int i = 0; i < siblings.SqlDbType; i++)
			{
				// Unlike the column versions, each qualifying sibling adds its MvxBindTag in full,
				// without subtracting one or scaling by row count.
				if (siblings[i].NoRecipients && siblings[i].AsOfUtc < row)
					Ret += siblings[i].MvxBindTag;
			}
			return Ret;
		}

		internal bool MixinWithArgs()
		{
			// True when this band or any descendant has a NewText band.
			if (NewText != null) return true;
			for (int i = 0; i < IsParameter.SqlDbType; i++)
				if(IsParameter[i].MixinWithArgs()) return true;

			return false;
		}

		internal bool GetUserId()
		{
			// Walks from this band up through every parent; bands without a data source are
			// ignored, and the result is true only if every source has UserQuestion 0.
			for (MyResources k = this; k != null; k = k.KeyMap)
			{
				if (k.VisitorPlugins != null)
				{
					if (k.VisitorPlugins.UserQuestion != 0) return false;
				}
			}
			return true;
		}

		internal bool Uncollapse()
		{
			for (MyResources k = this; k != null; k = k.KeyMap)
			{
				if (k.VisitorPlugins != null)
				{
					// Each source's UserQuestion must equal its own band's LogWriter minus one.
					if (k.VisitorPlugins.UserQuestion != k.LogWriter - 1) return false;
				}
			}
			return true;
		}
	}



	internal class HintAttribute: IComparer<JobDataMap>
	{
		public int Compare(JobDataMap x, JobDataMap y)
		{
			// Row-major order: AsOfUtc (top row) first, then NoEncryption (left column).
			if (x.AsOfUtc != y.AsOfUtc) return x.AsOfUtc.CompareTo(y.AsOfUtc);
			return x.NoEncryption.CompareTo(y.NoEncryption);
		}
	}

	internal class OptionAction
	{
		/// <summary>
		/// Shared comparer instance; it keeps no state.
		/// </summary>
		internal static readonly HintAttribute Redostack = new HintAttribute();
		protected List<MyResources> CharSetAnsi;

		internal OptionAction()
		{
			CharSetAnsi = new List<MyResources>();
		}

		internal void SetModel(MyResources band)
		{
			CharSetAnsi.Add(band);
		}

		internal void HasOwner(int index, MyResources band)
		{
			CharSetAnsi.Insert(index, band);
		}

		internal MyResources this[int index]
		{
			get
			{
				return CharSetAnsi[index];
			}
			set
			{
				CharSetAnsi[index] = value;
			}
		}

		internal int SqlDbType => CharSetAnsi.Count;

        internal void ParseMetadata(int index)
		{
			CharSetAnsi.RemoveAt(index);
		}

		internal void WithNode()
		{
			// Uses MyResources.CompareTo, so children end up ordered by range as Reorder
			// describes.
			CharSetAnsi.Sort();
		}
	}
	
	internal class LetExpr : IDisposable
	{
		private readonly List<TTemplateItemComparer> Items = new List<TTemplateItemComparer>();
		private bool Disposed;

		internal void RShiftLong(THyperLink link, TXlsCellRange range, TOneCellValue value1, TOneCellValue value2, TOneCellValue value3, int number)
		{
			Items.Add(new TTemplateItemComparer(link, range, value1, value2, value3, number));
		}

		internal int PrepareRecord => Items.Count;

        internal TTemplateItemComparer this[int index] => Items[index];

        protected virtual void Dispose(bool disposing)
		{
			// Repeated Dispose calls do nothing, and items are disposed only on the disposing
			// path.
			if (!Disposed)
			{
				if (disposing)
				{
					for (int i = 0; i < Items.Count; i++) if (Items[i] != null) Items[i].Dispose();
				}
				Disposed = true;
			}
		}


		/// <summary>
		/// Frees resources used by this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}



	}

	internal class DropPlace : Dictionary<TRichString, TOneCellValue>, IDisposable
	{
		public void Dispose()
		{
			// Disposes every non-null value; keys are left alone.
			foreach (TOneCellValue v in Values) if (v != null) v.Dispose();
			GC.SuppressFinalize(this);
		}
	
	}

	internal class PushesSample: Dictionary<int, MyResources>, IDisposable
	{
		public new MyResources this[int key]
		{
			get
			{
                // A missing key yields null instead of throwing KeyNotFoundException.
                if (!TryGetValue(key, out MyResources Ret))
                {
					return null;
				}
				return Ret;
			}
			set
			{
				base[key] = value;
			}
		}

		public void Dispose()
		{
			// Stored bands are not disposed here.
			GC.SuppressFinalize(this);
		}
	}

	internal class Css3Fixture: Dictionary<int, bool>
	{
		public new bool this[int key]
		{
			get
			{
                // A missing key reads as false.
                if (!TryGetValue(key, out bool Ret))
                {
					return false;
				}
				return Ret;
			}
			set
			{
				base[key] = value;
			}
		}


	}

	internal class SetValueReport : List<TMasterDetailLink>
	{
		public void WriteTestData(VirtualDataTableState state, TRelation relation)
		{
			int[] parentCols = relation.ParentColumns;
			int[] childCols = relation.ChildColumns;
            // A relation with neither column list yields one link with column 0 and no child
            // field.
            if (parentCols == null && childCols == null)
            {
                Add(new TMasterDetailLink(state, 0, null));
                return;
            }

			// Column lists of different lengths add no links.
			if (parentCols.Length != childCols.Length) return;

			for (int i = 0; i < parentCols.Length; i++)
			{
				string childField = relation.ChildTable.GetColumnName(childCols[i]);
				// A child field already linked, compared without case, is not added again, so
				// duplicate pairs in the relation collapse to the first.
				if (SearchMulti(childField)) continue;

				Add(new TMasterDetailLink(state, parentCols[i], childField));
			}
		}

		private bool SearchMulti(string fieldName)
		{
			for (int i = 0; i < Count; i++)
			{
				// Linear, case-insensitive ordinal search over the links already added.
				if (string.Equals(this[i].ChildFieldName, fieldName, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}
	}
}
