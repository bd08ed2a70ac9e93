/*
 * Presents several report tables as one wide table whose columns are those of each source table
 * laid end to end, in the order the tables were given. TJoinedDataTable answers column questions
 * by walking the tables and adding up the column counts of the tables before the matching one.
 * TJoinedDataTableState creates one child state per table, maps each joined column back to its
 * child state and that table's starting offset, and forwards reads and moves to the children. Rows
 * are paired by position, so the joined row count is the largest child count and a shorter table
 * yields null once it runs out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region TJoinedDataTable
    /// <summary>
    /// A DataTable that places the columns of several tables side by side.
    /// </summary>
	internal class TJoinedDataTable : VirtualDataTable 
	{
		/// <summary>
		/// Source tables in column order; the position of a table here is also its MapId in
		/// GetFullDataSetColumn and GetFullDataSetMapId.
		/// </summary>
		internal List<VirtualDataTable> Tables;

		public TJoinedDataTable(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables) : base(aTableName, aCreatedBy) 
		{
			Tables = new List<VirtualDataTable>(aTables.Length);
			Tables.AddRange(aTables);			
		}

		/// <summary>
		/// Takes the locale of the first table only, so at least one table must be present.
		/// </summary>
		public override CultureInfo Locale
		{
			get
			{
				return Tables[0].Locale;
			}
		}

		public override VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
		{
			return new TJoinedDataTableState(this, Tables, Sort, MasterDetailLinks, SplitLink);
		}

		public override int ColumnCount
		{
			get
			{
				int Ans = 0;
				for (int i = 0; i <  Tables.Count; i++)
				{
					Ans += Tables[i].ColumnCount;
				}
				return Ans;
			}					
		}

		/// <summary>
		/// A name with a dot after its first character is first tried as "table.column": if a table
		/// of that name exists (ignoring case), only that table is searched, and a miss returns -1
		/// without falling back. Otherwise the whole name is searched table by table and the first
		/// hit wins. With tables A (3 columns) and B (2 columns), "B.x" where x is B's column 1
		/// gives 1 + 3 = 4.
		/// </summary>
		public override int GetColumn(string ColumnName)
		{
			int dot = ColumnName.IndexOf(".", StringComparison.Ordinal);
			if (dot > 0)
			{
				string tableName = ColumnName.Substring(0, dot);
				int beforeDataTable = 0;
				for (int i =  0; i <  Tables.Count; i++)
				{
					if (string.Equals(Tables[i].TableName, tableName, StringComparison.OrdinalIgnoreCase))
					{
						int Col = Tables[i].GetColumn(ColumnName.Substring(dot + 1));
						if (Col >= 0) return Col + beforeDataTable;
						return -1;
					}
					beforeDataTable += Tables[i].ColumnCount;
				}
			}

			int BeforeDataTable = 0;
			for (int i =  0; i <  Tables.Count; i++)
			{
				int Col = Tables[i].GetColumn(ColumnName);
				if (Col >= 0) return Col + BeforeDataTable;
				BeforeDataTable += Tables[i].ColumnCount;
			}
			return -1;
		}

		/// <summary>
		/// Subtracts each earlier table's column count until the index falls inside a table; an
		/// index past the last column throws ErrInvalidColumn. With tables of 3 and 2 columns,
		/// index 4 becomes column 1 of the second table.
		/// </summary>
		public override string GetColumnName(int ColumnIndex)
		{
			int BeforeDataTable = 0;
			for (int i = 0; i <  Tables.Count; i++)
			{
				if (ColumnIndex - BeforeDataTable < Tables[i].ColumnCount) 
					return Tables[i].GetColumnName(ColumnIndex - BeforeDataTable);
				BeforeDataTable += Tables[i].ColumnCount;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
			return string.Empty;
		}

		public override string GetColumnCaption(int ColumnIndex)
		{
			int BeforeDataTable = 0;
			for (int i =  0; i <  Tables.Count; i++)
			{
				if (ColumnIndex - BeforeDataTable < Tables[i].ColumnCount) 
					return Tables[i].GetColumnCaption(ColumnIndex - BeforeDataTable);
				BeforeDataTable += Tables[i].ColumnCount;
			}

			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
			return string.Empty;
		}

		/// <summary>
		/// Converts a column local to table MapId into a joined column by adding the column counts
		/// of the tables before it; MapId values outside the list go to the base class.
		/// </summary>
		public override int GetFullDataSetColumn(int Column, int MapId)
		{
			if (MapId < 0 || MapId >= Tables.Count) return base.GetFullDataSetColumn(Column, MapId);
			
			int BeforeDataTable = 0;
			for (int i =  0; i <  MapId; i++)
			{
				BeforeDataTable += Tables[i].ColumnCount;
			}

			return BeforeDataTable + Column;
		}

		public override int FullDataSetColumnCount(int MapId)
		{
			if (MapId < 0 || MapId >= Tables.Count) return base.FullDataSetColumnCount(MapId);

			return Tables[MapId].ColumnCount;
		}

		/// <summary>
		/// Matches table names ignoring case; a null or empty name gives -1, while a name that
		/// matches no table throws an internal error.
		/// </summary>
		public override int GetFullDataSetMapId(string TableNameToFind)
		{
			if (string.IsNullOrEmpty(TableNameToFind)) return -1;

			for (int i = 0; i <  Tables.Count; i++)
			{
				if (string.Equals(Tables[i].TableName, TableNameToFind, StringComparison.OrdinalIgnoreCase)) return i;
			}
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return -1;
		}
	}
	#endregion //TJoinedDataTable

	#region TJoinedDataTableState
	internal class TJoinedDataTableState: VirtualDataTableState 
	{
		private readonly List<VirtualDataTableState> States;
		/// <summary>
		/// One entry per joined column, holding the child state that owns it (Unlimited) and the
		/// joined index of that table's first column (Invisible); it is filled once in the
		/// constructor.
		/// </summary>
		private readonly PropertySpec[] ColumnMap;

		/// <summary>
		/// Largest child row count, recalculated after MoveMasterRecord because child counts change
		/// with the master record.
		/// </summary>
		private int MaxRowCount;

		/// <summary>
		/// Every child state is created with the same sort, master-detail links and split link.
		/// </summary>
		public TJoinedDataTableState(VirtualDataTable aTableData, List<VirtualDataTable> aTables, string Sort, TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink) : base(aTableData) 
		{
			States = new List<VirtualDataTableState>(aTables.Count);
			ColumnMap = new PropertySpec[aTableData.ColumnCount];

			MaxRowCount = 0;

			int beforeDataTable = 0;
			int actCol = 0;
			for(int i = 0; i < aTables.Count; i++)
			{
				States.Add(aTables[i].CreateState(Sort, MasterDetailLinks, SplitLink));
				if (States[i].RowCount > MaxRowCount) MaxRowCount = States[i].RowCount;
				int count = aTables[i].ColumnCount;
				for (int j = 0; j < count; j++, actCol++)
				{
					ColumnMap[actCol] = new PropertySpec(States[i], beforeDataTable) ;
				}
				beforeDataTable += count;
			}
		}

		public override int RowCount
		{
			get
			{
				return MaxRowCount;
			}
		}

		private VirtualDataTableState GetState(int Column, out int Offset)
		{
			if (Column < 0 || Column >= ColumnMap.Length) 
			{
				Offset = -1;
				return null;
			}

			Offset = ColumnMap[Column].Invisible;
			return ColumnMap[Column].Unlimited;
		}

		/// <summary>
		/// Reads from the owning child's current record, subtracting the offset to get the child's
		/// own column index; returns null when the column is out of range or that child has run
		/// past its rows.
		/// </summary>
		public override object GetValue(int Column)
		{
			int pos;
			VirtualDataTableState aState = GetState(Column, out pos);
			if (aState == null) return null;
			if (aState.Eof()) return null;
			return aState.GetValue(Column - pos);
		}

		/// <summary>
		/// A row beyond the owning child's row count returns null. With children of 5 and 3 rows,
		/// RowCount is 5 and rows 3 and 4 give null in the second table's columns.
		/// </summary>
		public override object GetValue(int Row, int Column)
		{
			int pos;
			VirtualDataTableState aState = GetState(Column, out pos);
			if (aState == null) return null;
			if (Row >= aState.RowCount) return null;
			return aState.GetValue(Row, Column - pos);
		}

		public override void MoveFirst()
		{
			for(int i = 0; i < States.Count; i++)
			{
				States[i].CheckChecksum();
			}		
		}

		/// <summary>
		/// Children already at Eof are skipped, so longer tables keep advancing while shorter ones
		/// stay ended.
		/// </summary>
		public override void MoveNext()
		{
			for(int i = 0; i < States.Count; i++)
			{
				if(!States[i].Eof()) States[i].ChannelGetter();
			}		

		}

		private int GetMaxRowCount()
		{
			int maxCount = 0;
			for(int i = 0; i < States.Count; i++)
			{
				int count = States[i].RowCount;
				if (maxCount < count) maxCount = count;
			}		
			return maxCount;
		}


		public override void MoveMasterRecord(TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
		{
			for(int i = 0; i < States.Count; i++)
			{
				States[i].MoveMasterRecord(MasterDetailLinks, SplitLink);
			}
			MaxRowCount = GetMaxRowCount();
		}

		/// <summary>
		/// Takes the largest filtered count, matching how RowCount pairs rows by position.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] MasterDetailLinks)
		{
			int ans = 0;
			for (int i = 0; i < States.Count; i++)
			{
				int ct = States[i].FilteredRowCount(MasterDetailLinks);
				if (ans < ct) ans = ct;
			}
			return ans;
		}

		/// <summary>
		/// The child states are created by this state, so they are disposed here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				foreach (VirtualDataTableState aState in States)
				{
					if (aState != null) aState.Dispose();
				}
			}
		}
	}
	#endregion //TJoinedDataTableState
}
