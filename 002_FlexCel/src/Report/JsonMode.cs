/*
 * Wraps one data table bound to a report region, together with its position state and the
 * master-detail links that filter it. The constructor walks the ancestor regions to gather
 * automatic relations, at most one split master and declared relationships, then creates the state
 * with those links. The other members forward to the table or the state: column lookup, value
 * reads, moving to the current master record, end-of-data checks and aggregates.
 */
using System;
using System.Data;
using FlexCel.Core;
using System.Globalization;

#pragma warning disable 1591

namespace FlexCel.Report
{
	/// <summary>
	/// Used to Link Tables.
	/// </summary>
	internal class JsonMode: IDisposable
	{
		#region Variables
		
		VirtualDataTable aDataTable;
		VirtualDataTableState aDataTableState;

		TMasterDetailLink[] aLinks;


		/// <summary>
		/// Set only when an ancestor's state is a GacEntry whose ViewName matches this region name;
		/// otherwise it stays null.
		/// </summary>
		internal TSplitLink CbLines;


		string aTableName;
		#endregion

		public JsonMode(string aRegionName, VirtualDataTable hContaining, SpecBaseBase aTopConditions, SpecBaseBase setItem, MsfDirectory aMParent, string aSortOrder, SpriteImages AllUsers)
		{
			CbLines = null; 
			
			MsfDirectory Level = aMParent;
			WorkerThread Links = new WorkerThread();

			// The walk goes from the nearest ancestor outwards. Links from closer masters are
			// therefore added first, and they win when WorkerThread.AddUrl drops a repeated child
			// field name.
			for (; Level != null; Level = Level.UnixEpoch)
			{
				if (Level.Between != null)
				{
					TRelation rel = Level.Between.aDataTable.GetRelationWith(hContaining);
					if (rel != null) Links.AddUrl(Level.Between.aDataTableState, rel);

					GacEntry aFileName = Level.Between.aDataTableState as GacEntry;
					if (aFileName != null && string.Equals(aFileName.ViewName, aRegionName, StringComparison.CurrentCultureIgnoreCase))
					{
						// A second matching ancestor is an error, because a split region may have
						// only one master.
						if (CbLines != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, aRegionName, aFileName.TableName, CbLines.ParentDataSource.TableName); 
						CbLines = new TSplitLink(aFileName, aFileName.IsByRef);
					}

					// Declared relationships from both collections are tried against every
					// ancestor that has data.
					UpdateTrigger(AllUsers, hContaining, aTopConditions, Level, Links);
					UpdateTrigger(AllUsers, hContaining, setItem, Level, Links);
				}
			}
			

			aLinks = Links.ToArray();
			aDataTable = hContaining;

			aDataTableState = hContaining.CreateState(aSortOrder, aLinks, CbLines);
			aDataTableState.Anchor = aRegionName;

			aTableName = aRegionName;
		}

		private static void UpdateTrigger(SpriteImages AllUsers, VirtualDataTable hContaining, SpecBaseBase aStateData, MsfDirectory Level, WorkerThread Links)
		{
			// Each entry names a master dataset and a detail dataset with matching column lists.
			// It becomes a relation only when the detail dataset is this table or one it derives
			// from, and the master dataset is the ancestor's table.
			foreach (SymbolProvider aRang in aStateData)
			{
				FooBase aList = AllUsers.GetDirective(aRang.BaseDirectory);
				if (aList == null || aList.DocumentLength == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, aRang.BaseDirectory); 

				FooBase aDetailList = AllUsers.GetDirective(aRang.ScheduledItems);
				if (aDetailList == null|| aDetailList.DocumentLength == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, aRang.ScheduledItems); 

				if (!(HasProperties(aDetailList.DocumentLength, hContaining) && HasProperties(aList.DocumentLength, Level.Between.aDataTable))) continue;

				// Column names are first checked on the declared datasets, which throws if one is
				// missing. They are then resolved on the actual tables, where a missing name just
				// skips the entry.
				CreateHash(aList.DocumentLength, aRang.ToPath, true);
				CreateHash(aDetailList.DocumentLength, aRang.IncludeMdc, true);

				// ParentColumns holds the indexes in this table of the IncludeMdc names.
				// ChildColumns holds the indexes in the ancestor's table of the ToPath names.
				// TRelation receives them in that order.
				int[] ParentColumns = CreateHash(hContaining, aRang.IncludeMdc, false);
				int[] ChildColumns = CreateHash(Level.Between.aDataTable, aRang.ToPath, false);
				if (ParentColumns == null || ChildColumns == null) continue;

				Links.AddUrl(Level.Between.aDataTableState, new TRelation(Level.Between.aDataTable, hContaining, ChildColumns, ParentColumns));
			}
		}

		/// <summary>
		/// Maps each name, in order, to its column index. A missing name throws when RaiseEx is
		/// true and otherwise makes the whole result null. An empty name list gives an empty array.
		/// </summary>
		private static int[] CreateHash(VirtualDataTable ATable, string[] AColumns, bool RaiseEx)
		{
			int[] Result = new int[AColumns.Length];
			for (int i = 0; i < Result.Length; i++)
			{
				int Col = ATable.GetColumn(AColumns[i]);
				if (Col < 0)
				{
					if (RaiseEx)FlxMessages.ThrowException(FlxErr.ErrColumNotFound, AColumns[i], ATable.TableName);
					else return null;
				}
				
				Result[i] = Col;
			}

			return Result;
		}

		/// <summary>
		/// Compares aSub by table name against aMain, then against each table up aMain's CreatedBy
		/// chain. For example, an aMain created from Orders matches an aSub named Orders on the
		/// second step. When the chain runs out, the result is whether aSub is null.
		/// </summary>
		private static bool HasProperties(VirtualDataTable aSub, VirtualDataTable aMain)
		{
			if (aMain == null) return aSub == null;
			if (aSub == null) return false;
			if (aSub.TableName == aMain.TableName) return true;
			return HasProperties(aSub, aMain.CreatedBy);
		}

		/// <summary>
		/// Works like ReadTextFrom, but throws ErrColumNotFound naming the region instead of
		/// returning -1.
		/// </summary>
		public int BadCodec(string aColumnName)
		{
			int Col = aDataTable.GetColumn(aColumnName);
			if (Col < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, aColumnName, IsOnProvider);
			return Col;
		}

		/// <summary>
		/// Returns the column number or -1 if not found.
		/// </summary>
		public int ReadTextFrom(string aColumnName)
		{
			return aDataTable.GetColumn(aColumnName);
		}

		public VirtualDataTable ScanSetter()
		{
			return aDataTable;
		}

		public CultureInfo CreatedType
		{
			get {return aDataTable.Locale;}
		}

		/// <summary>
		/// Null when the table is not a WidgetId1, which makes MsfDirectory.MakeLookupKey return
		/// early.
		/// </summary>
		public WidgetId1 TargetFolder
		{
			get
			{
				return aDataTable as WidgetId1; 
			}
		}

		internal int IntSpecGroups()
		{
			return aDataTableState.FilteredRowCount(aLinks);
		}

		/// <summary>
		/// Repositions the state for the current master record using the links and the split link.
		/// MsfDirectory calls it on each child before recursing.
		/// </summary>
		public void Ruleset()
		{
			aDataTableState.MoveMasterRecord(aLinks, CbLines);
		}

		public int InvalidXri
		{
			get {return aDataTableState.RowCount;}
		}

		public int GotDefault
		{
			get {return aDataTableState.Position;}
		}

		public void AddBoundsToLML()
		{
			aDataTableState.WrapResult();
		}

		public void AsJson()
		{
			aDataTableState.WriteFatHeader();
		}

		public bool WarnException()
		{
			return aDataTableState.Eof();
		}


		public object PeekByte(int DocumentLength)
		{
			// A value of -1 asks for the row count and is answered even at end of data. Other
			// negative values are special fields, and only DataCrc, which returns the current
			// position, is accepted.
			if (DocumentLength == -1) return aDataTableState.RowCount;
			if (WarnException()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);

			if (DocumentLength < 0)
			{
				switch ((OverridesFor)DocumentLength)
				{
					case OverridesFor.DataCrc: return aDataTableState.Position;
					default: 
						FlxMessages.ThrowException(FlxErr.ErrInternal);
						break;
				}
			}

			return aDataTableState.GetValue(DocumentLength);
		}


		/// <summary>
		/// Random-access read: the row must be in 0..RowCount-1 and the column below ColumnCount.
		/// DataCrc returns the current position, not aRow. The current row is read through the
		/// single-argument GetValue, and any other row through GetValue(row, col).
		/// </summary>
		public object GetFieldType(int aRow, int aCol)
		{
			if (aCol == -1) return aDataTableState.RowCount;
			if (aRow >= InvalidXri) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (aRow < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
			if (aCol >= AuthorName) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aCol);
			if (aCol < 0)
			{
				switch ((OverridesFor)aCol)
				{
					case OverridesFor.DataCrc: return aDataTableState.Position;
					default: 
						FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aCol);
						break;
				}
			}
			
			if (aRow == aDataTableState.Position)
				return aDataTableState.GetValue(aCol);
			else
				return aDataTableState.GetValue(aRow, aCol);
		}

		public int AuthorName
		{
			get {return aDataTable.ColumnCount;}
		}

		public int InsertSQL
		{
			get 
			{
				return aDataTable.FullDataSetColumnCount;
			}
		}

		internal int CreateEmpty(int IsBsonNull)
		{
			return aDataTable.GetBookmarks(IsBsonNull);
		}

		public string DrawSeparators(int col)
		{
			return aDataTable.GetColumnCaption(col);
		}


		/// <summary>
		/// TableName as used on Data on markups.
		/// </summary>
		public string IsOnProvider
		{
			get {return aTableName;}
		}

		/// <summary>
		/// Only the state built in the constructor is disposed and then nulled; the table passed in
		/// is not disposed here.
		/// </summary>
		public void Dispose()
		{
			if (aDataTableState != null) aDataTableState.Dispose();
			aDataTableState = null;
			GC.SuppressFinalize(this);
		}

		#region Internal
		internal VirtualDataTable GoHome(string aTable, VirtualDataTable aContaining)
		{
			return aDataTable.GetDetail(aTable, aContaining);
		}

        internal bool FromStringTest(TAggregateType aAggregateType, int BasicSorter, out double? IsInt32)
        {
            return aDataTableState.TryAggregate(aAggregateType, BasicSorter, out IsInt32);
        }

        internal bool GetService()
        {
            return aDataTableState.Eof();
        }
        #endregion
    }
}

#pragma warning restore 1591
