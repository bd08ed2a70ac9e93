using System;
using System.Collections;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Report
{
	/// <summary>
	/// Information needed for each <nowiki>{m/{foreach}}</nowiki>
	/// </summary>
	internal class TBand: IComparable, ITemplateItem
	{
		private TBandData FData;
		internal int ApiLogger;
		[WeakRef]
		private TBand FParent;
		[WeakRef]
		private TBand FMapParent;
		private readonly TBandList FChildren;

		private readonly TXlsCellRange FRange; //It is null only for the root. These are the coordinates of the region that is going to be repeated.
		private readonly TXlsCellRange FOriginalRange; //Coordinates where the {foreach} is born. If it is null, it is the outer most {foreach}.

		private TBandType FTagType;
		private string FTag;
		private string FPath;
		private readonly bool FTagIsNumeric;
	
		internal Desaturate[] FOrdinal;
		internal ScrollBox CommitByte;
		internal DifferentItem Canonicalizer;

		internal bool Enabled;

		internal int InsertedRows;
		internal int InsertedCols;

		internal int StateExecuting;
		internal int Unprivileged;
		internal int MaxChunksCount;


		internal TBandGrowth StateLocked; //how much to expand this when executing.
		internal TBandGrowth PreJitGrant; //How much to expand this when executing.

		internal bool LoggedInName;
		internal int YOrigin;

		internal bool Time24Hour;

		[WeakRef]
		internal TBand InjectedBand;
		internal bool HasInjectedBand;
		internal int LastResponse;
		

		/// <summary>
		/// Registers itself in the given list before any field is set, so a null list simply skips
		/// registration. When showBorders is set, rows or columns of the repeated range are widened
		/// to the whole sheet, one past the last valid index, depending on the tag type; the
		/// born-at range keeps the original coordinates.
		/// </summary>
		internal TBand(TBandSet list, TBandData levelData, TBand fatherF, TBand fatherMap, TXlsCellRange borders, string tag, TBandType tagType, bool tagIsNumeric, string path, bool showBorders)
		{
			if (list != null)
			{
				list.Add(this);
			}

			FData= levelData;
			FParent= fatherF;
			FMapParent= fatherMap;

			FChildren = new TBandList();
			FTagType = tagType;
			FTag = tag;
			FPath = path;
			FTagIsNumeric = tagIsNumeric;

			if (borders != null)
			{
				//Clone things, as when we create the first few foreachs directly from the fieldTable and they contain errors (example: INVALID_NAME, we can overwrite the original region values)
				FRange = (TXlsCellRange)borders.Clone();
				FOriginalRange = (TXlsCellRange)borders.Clone();
				if(showBorders)
				{
					if (tagType == TBandType.FullColumns || tagType == TBandType.ColumnsNoInsert)
					{
						FRange.Top = 1;
						FRange.Bottom = FlxConsts.Max_Rows + 1;
					}
				
					if (tagType == TBandType.FullRows || tagType == TBandType.RowsNoInsert)
					{
						FRange.Left = 1;
						FRange.Right = FlxConsts.Max_Columns + 1;
					}
				}
			}
			else
			{
				FOriginalRange = null;
				FRange = null;
			}
		}

		/// <summary>
		/// Shortcut where the same assignment serves as both the father and the map father.
		/// </summary>
		internal TBand(TBandSet list, TBandData levelData, TBand fatherMap, TXlsCellRange borders, string tag, TBandType tagType, bool tagIsNumeric, string path, bool showBorders):
			this(list, levelData, fatherMap, fatherMap, borders, tag, tagType, tagIsNumeric, path, showBorders)
		{
		}

		internal TBandData Data
		{
			get {return FData;}
			set {FData = value;}
		}
		
		internal int RecordCount
		{
			get
			{
				// With no data level attached the region counts as a single record.
				if (Data == null) return 1;
				return Data.RowCount;
			}
		}

		/// <summary>
		/// Records left from YOrigin to the end, never less than 1 even when YOrigin is at or past
		/// the end; for example Extension 5 and YOrigin 7 gives 1.
		/// </summary>
		internal int RecordsFromOrigin
		{
			get
			{
				int length = RecordCount - YOrigin;
				if (length < 1) length = 1;
				return length;
			}
		}

		/// <summary>
		/// For each non-null residue whose Path matches the probing path of this level's data
		/// access, the merged map is recomputed from that residue's data. Null entries in the array
		/// are skipped.
		/// </summary>
		internal void RemoveHead(TBand[] residues)
		{
			if (Data != null && Data.SplitTable != null)
			{
				TSplitRowsTable h = Data.SplitTable;

				for (int i = 0; i < residues.Length; i++)
				{
					if (residues[i] != null)
					{
						if (h.FMessage == residues[i].Path)
						{
							h.FixedRowCount = TSplitRowsTableState.RowsToPages(residues[i].Data.FilteredRowCount(), h.FRowCount);
						}
						
					}
				}
			}

		}

		/// <summary>
		/// The expander is created on first use, anchored at the left column of the range plus the
		/// given offset, so later calls reuse that first anchor.
		/// </summary>
		internal void RepeatTest1(int halfComplete, int mscan, int containsElements, int extensions)
		{
			if (StateLocked == null)
			{
				StateLocked = new TBandGrowth(FRange.Left + extensions);
			}

			StateLocked.EchoValue(mscan, containsElements, halfComplete);
		}
		/// <summary>
		/// Adds the column growth to this node and passes it up one level to the parent's column
		/// expander; the root only accumulates.
		/// </summary>
		internal void AddInsertedRows(int impIndex, int cmapPlatformId, int mapHeight, int objoffset)
		{
			InsertedRows+= impIndex;
			if (FParent != null) FParent.RepeatTest1(impIndex, cmapPlatformId, mapHeight, objoffset);
		}

		/// <summary>
		/// Row counterpart of RepeatTest1, anchored at the top of the range plus the offset on
		/// first use.
		/// </summary>
		internal void CheckIndices(int mapEncoding, int cmapEncoding, int mapFormat, int actIns)
		{
			if (PreJitGrant == null)
			{
				PreJitGrant = new TBandGrowth(FRange.Top + actIns);
			}

			PreJitGrant.EchoValue(cmapEncoding, mapFormat, mapEncoding);
		}

		/// <summary>
		/// Row counterpart of AddInsertedRows: accumulates row growth here and forwards it to the
		/// parent's row expander.
		/// </summary>
		internal void AddInsertedCols(int level, int solutionWidth, int solutionHeight, int origin)
		{

			InsertedCols+= level;
			if (FParent != null) FParent.CheckIndices(level, solutionWidth, solutionHeight, origin);
		}

		/// <summary>
		/// Unlike MoveNext, this still walks the children when there is no data level.
		/// Children is passed down to children as All, and None stops before children are
		/// touched.
		/// </summary>
		internal void MoveFirst(TBandMoveScope user)
		{
			if (Data != null)
			{
				Data.MoveFirst();
			}
			if (user == TBandMoveScope.None) return;
			TBandMoveScope v;

			if (user == TBandMoveScope.Children) 
				v = TBandMoveScope.All;
			else 
				v = user;
			
			for (int i = 0; i < FChildren.Count; i++)
			{
				TBandData lc = FChildren[i].Data;
				if (lc != null)
				{
					lc.MoveMasterRecord();
				}
				FChildren[i].MoveFirst(v);
			}
		}

		/// <summary>
		/// Resets this level's title and, unless the mode is None, clears and walks children the
		/// same way as MoveFirst; does nothing at all without a data level.
		/// </summary>
		internal void MoveNext(TBandMoveScope user)
		{
			if (Data == null) return;

			Data.MoveNext();

			if (user == TBandMoveScope.None) return;
			TBandMoveScope v;

			if (user == TBandMoveScope.Children) 
				v = TBandMoveScope.All;
			else 
				v = user;
			
			for (int i = 0; i < FChildren.Count; i++)
			{
				TBandData lc = FChildren[i].Data;
				if (lc != null)
				{
					lc.MoveMasterRecord();
				}
				FChildren[i].MoveFirst(v);
			}
		}

		internal bool Eof()
		{
			if (Data == null) return true;
			return Data.Eof();
		}

		internal void SetEnabled(bool enabled)
		{
			Enabled = enabled;
			// Children are visited last to first; the order does not affect the flag, only the
			// call sequence.
			if (FChildren != null) for (int i = FChildren.Count - 1; i >= 0; i--) FChildren[i].SetEnabled(enabled);
		}

		internal TXlsCellRange Range
		{
			get
			{
				return this.FRange;
			}
		}
		internal TXlsCellRange OriginalRange
		{
			get
			{
				return this.FOriginalRange;
			}
		}

		internal TBand Parent
		{
			get
			{
				return this.FParent;
			}
			set
			{
				this.FParent = value;
			}
		}
		internal TBand MapParent
		{
			get
			{
				return this.FMapParent;
			}
			set
			{
				this.FMapParent = value;
			}
		}

		internal TBandList Children
		{
			get
			{
				return FChildren;
			}
		}

		internal TBandType TagType
		{
			get {return FTagType;}
			set {FTagType = value;}
		}

		internal bool TagIsNumeric
		{
			get {return FTagIsNumeric;}
		}
		
		public string Path
		{
			get {return FPath;}
			set {FPath = value;}
		}
		public string Tag
		{
			get {return FTag;}
			set {FTag = value;}
		}

		#region IComparable Members

		/// <summary>
		/// Sort order: by repeated range first, then by born-at range; a non-assignment sorts
		/// before this one.
		/// </summary>
		public int CompareTo(object value)
		{

			TBand a = value as TBand;
			if (a == null) return 1;

			TXlsCellRange other = a.FRange;
			int res = CompareRanges(FRange, other);

			if (res != 0) return res;

			TXlsCellRange otherF = a.FOriginalRange;
			return CompareRanges(FOriginalRange, otherF);
		}

		/// <summary>
		/// Null ranges sort first. Ranges go by Left then Top ascending, then by Right and Bottom
		/// descending, so on a shared top-left corner the larger, enclosing range comes before the
		/// ones it contains.
		/// </summary>
		private static int CompareRanges(TXlsCellRange r,TXlsCellRange rF)
		{
			if (ReferenceEquals(r, rF)) return 0;
			if (ReferenceEquals(r, null)) return -1;
			if (ReferenceEquals(rF, null)) return 1;
			if (r.Left<rF.Left) return -1;
			if (r.Left>rF.Left) return 1;
			if (r.Top<rF.Top) return -1;
			if (r.Top>rF.Top) return 1;

			if (r.Right>rF.Right) return -1;
			if (r.Right<rF.Right) return 1;
			if (r.Bottom>rF.Bottom) return -1;
			if (r.Bottom<rF.Bottom) return 1;
			
			return 0;
		}


		#endregion

		#region ITemplateItem Members

		public int Y1
		{
			get { return FRange.Top; }
		}

		public int X1
		{
			get { return FRange.Left; }
		}

		public int Y2
		{
			get { return FRange.Bottom; }
		}

		public int X2
		{
			get { return FRange.Right; }
		}

		#endregion

		/// <summary>
		/// A positive ApiLogger counts pending releases; each call only decrements it until it
		/// reaches zero, and only then is this node removed from the area and its resources and
		/// children released.
		/// </summary>
		public void ShortenThis(TBandSet area)
		{			
			if (ApiLogger > 0)
			{
				ApiLogger--;
				return;
			}

			if (area != null && area.Contains(this))
			{
				area.Remove(this);
			}
			GetPrimaryKeys(area, true);

		}

		public void SetUpdated()
		{
			GetPrimaryKeys(null, false);
		}

		/// <summary>
		/// Disposes this node's data level, ordinals, format cache and result cells. Children are
		/// released only when setNull is true: through ShortenThis when an area is given, so their
		/// own counters apply, or unconditionally with their whole subtree when not.
		/// </summary>
		private void GetPrimaryKeys(TBandSet area, bool setNull)
		{
			if(FData != null) FData.Dispose();

			if (FOrdinal != null)
				foreach(Desaturate arg in FOrdinal)
			{
				if (arg != null) arg.Dispose();
			}
			if (CommitByte != null) CommitByte.Dispose();
			if (Canonicalizer != null) Canonicalizer.Dispose();

			if (setNull)
			{
				for (int i = 0; i < FChildren.Count; i++) 
				{
					TBand loop = FChildren[i];
					if (area == null)
					{
						loop.GetPrimaryKeys(null, true);
					}
					else
					{
						loop.ShortenThis(area);
					}
				}
			}

			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Columns taken by sibling regions that start left of x in the parent's InjectedBand
		/// group. Each counts one record less than LastResponse, as the first record occupies the
		/// template itself; for example 4 records over 3 columns adds 9.
		/// </summary>
		internal int AddCustom(int x)
		{
			if (FParent == null) return 0;
			if (FParent.InjectedBand == null) return 0;

			int lInc = 0;

			TBandList h = FParent.InjectedBand.FChildren;

			for (int i = 0; i < h.Count; i++) 
			{
				if (h[i].HasInjectedBand)
				{
					if (h[i].X1 < x)
					{
						int l = h[i].LastResponse;
						if (l > 0) l--;

						lInc += l * h[i].FRange.ColCount;
					}
				}
			}
			return lInc;
		}

		/// <summary>
		/// Same column offset as AddCustom, but computed over this node's own children.
		/// </summary>
		internal int HasDefinition(int x)
		{
			int lInc = 0;

			for (int i = 0; i < FChildren.Count; i++) 
			{
				if (FChildren[i].HasInjectedBand)
				{
					if (FChildren[i].X1 < x)
					{
						int l = FChildren[i].LastResponse;
						if (l > 0) l--;

						lInc += l * FChildren[i].FRange.ColCount;
					}
				}
			}
			return lInc;
		}


		/// <summary>
		/// Rows added by sibling regions above y in the parent's group; unlike the column version,
		/// the full LastResponse is added with no first-record discount and no width factor.
		/// </summary>
		internal int TestJSMode(int y)
		{
			if (FParent == null) return 0;
			if (FParent.InjectedBand == null) return 0;

			int lInc = 0;

			TBandList h = FParent.InjectedBand.FChildren;

			for (int i = 0; i < h.Count; i++) 
			{
				if (h[i].HasInjectedBand)
				{
					if (h[i].Y1 < y)
					{
						lInc += h[i].LastResponse;
					}
				}
			}
			return lInc;
		}

		/// <summary>
		/// True when this node or any descendant has an InjectedBand group.
		/// </summary>
		internal bool GetHttpClient()
		{
			if (InjectedBand != null) return true;

			for (int i = 0; i < FChildren.Count; i++)
				if (FChildren[i].GetHttpClient()) return true;

			return false;
		}

		/// <summary>
		/// True only when every data level from here up to the root is on its first record.
		/// </summary>
		internal bool Keypad1()
		{
			TBand d = this;
			while (d != null)
			{
				if (d.FData != null && d.FData.Position != 0) return false;
				d = d.FParent;
			}

			return true;
		}

		/// <summary>
		/// True only when every data level from here up to the root is on its last record.
		/// </summary>
		internal bool GenCode()
		{
			TBand d = this;
			while (d != null)
			{
				if (d.FData != null && d.FData.Position != d.RecordCount - 1) return false;
				d = d.FParent;
			}

			return true;
		}
		        
	}

	/// <summary>
	/// Used to sort a list of assignments.
	/// </summary>
	internal class TTemplateItemComparer: IComparer<ITemplateItem>
	{

		#region IComparer<ITemplateItem> Members

		/// <summary>
		/// Orders by top row then left column only; nulls come first and ranges are not compared by
		/// size.
		/// </summary>
		public int Compare(ITemplateItem x, ITemplateItem y)
		{
			if (x == null) 
			{
				if (y == null) return 0;
				return -1;
			}

			if (y == null) return 1;

			if (x.Y1 != y.Y1) return x.Y1.CompareTo(y.Y1);
			return x.X1.CompareTo(y.X1);
		}

		#endregion
	}
}
