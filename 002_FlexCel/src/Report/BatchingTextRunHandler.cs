/*
 * Provides virtual data tables and row-cursor states for reports, most of which wrap another table
 * or state and change how many rows it reports or what values it yields. Each table makes its
 * cursor through CreateState, and the wrapping states forward moves and reads to an inner state.
 * One table has a single row-position column whose row count groups a parent count into chunks.
 * Others cap rows at a maximum, pad rows to a requested and block-rounded count, return nulls, or
 * expose position and name pairs. Two small value holders and a comparer that matches object
 * arrays after value conversion complete the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
	#region Helper classes
	/// <summary>
	/// Immutable holder for the four values given at construction; the two arrays are kept and
	/// returned by reference, so callers that change them change what this object reports.
	/// </summary>
	internal class TFieldLinkInfo
	{
		#region Variables
		private readonly string m_TriggerDateField;
		private readonly string m_MasterLoadingAssemblyName;
		
		private readonly string[] m_CrossReferencesOut;
		private readonly string[] m_CrossReferencesIn;
		#endregion Variables

		#region Constructors

		public TFieldLinkInfo(string triggerDateField, string masterLoadingAssemblyName, string[] crossReferencesOut, string[] crossReferencesIn)
		{
			m_TriggerDateField = triggerDateField;
			m_MasterLoadingAssemblyName = masterLoadingAssemblyName;
			m_CrossReferencesOut = crossReferencesOut;
			m_CrossReferencesIn = crossReferencesIn;
		}
		#endregion Constructors

		#region Properties
		public string[] CrossReferencesOut {get{return m_CrossReferencesOut;}}
		public string[] CrossReferencesIn {get{return m_CrossReferencesIn;}}
		public string TriggerDateField {get{return m_TriggerDateField;}} 
		public string MasterLoadingAssemblyName {get{return m_MasterLoadingAssemblyName;}} 
		#endregion Properties
	}

	/// <summary>
	/// Compares key arrays item by item after converting each item with
	/// TExcelTypes.ConvertToAllowedObject, so keys match on converted values rather than on the raw
	/// objects.
	/// </summary>
	internal class TObjectArrayComparer: IEqualityComparer<object[]>
	{
		#region IEqualityComparer<object[]> Members

		public bool Equals(object[] x1, object[]  y1)
		{
			// Both arrays must be non-null; arrays of different lengths never match, and two empty
			// arrays always do.
			if (x1.Length != y1.Length) return false;

			for (int i = 0; i < x1.Length; i++)
			{
				if (!Equals(TExcelTypes.ConvertToAllowedObject(x1[i], true), TExcelTypes.ConvertToAllowedObject(y1[i], true))) return false;
			}
			return true;
		}

		public int GetHashCode(object[] key)
		{
			return RgbFixture.ParseNumberNaN(new object[]{TExcelTypes.ConvertToAllowedObject(key, true)});
		}
		#endregion
	}

	#endregion Helper classes

	#region Table implementation
	/// <summary>
	/// Exposes one column, the row-position column, whose rows are numbered chunks of a parent's
	/// rows; row values come from TSplitCountTableState.
	/// </summary>
	internal class TSplitCountDataTable : VirtualDataTable
	{
		internal string Field;
		internal THtmlMode DataArray;
		internal int MaxRecords;
		/// <summary>
		/// Row count reported when DataArray is null.
		/// </summary>
		public int FixedRowCount;

		public TSplitCountDataTable(string tableName, VirtualDataTable dataTable, string relationName, int maxRecords):base(tableName, dataTable)
		{
			Field = relationName;
			MaxRecords = maxRecords;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get{return DataArray.StartYear;}
		}
		public override VirtualDataTableState CreateState(string fieldList, TMasterDetailLink[] masterDataFrames, TSplitLink rowIndexFrame)
		{
			return new TSplitCountTableState(this);
		}
		public override int ColumnCount
		{
			get{return 1;}
		}
		public override int GetColumn(string columnName)
		{
			// Matches the column name ignoring case under the current culture; any other name
			// gives -1.
			if (String.Equals(columnName, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase)) return 0;
			return -1;
		}

		/// <summary>
		/// There is one column, so every index returns the same name.
		/// </summary>
		public override string GetColumnName(int column)
		{
			return ReportTag.StrRowPosColumn;
		}

		public override string GetColumnCaption(int column)
		{
			return ReportTag.StrRowPosColumn;
		}
	}

	/// <summary>
	/// Caches the computed row count for one Position, because computing it asks DataArray for
	/// counts on every read.
	/// </summary>
	internal class TSplitCountTableState: VirtualDataTableState
	{		
		private int m_CachedPos;
		private int m_CachedRowCount;
		public TSplitCountTableState(VirtualDataTable dataTable): base(dataTable)
		{
			// -1 is never a valid position, so the first RowCount read always computes.
			m_CachedPos = -1;
		}
		public override int RowCount
		{
			get
			{
				if (SplitData == null) return ((TSplitCountDataTable)TableData).FixedRowCount;

				// Recomputes only when the position has moved since the last computation.
				if (m_CachedPos != Position)
				{
					int parentCount = SplitData.AddAssemblies();
					int my = SplitData.LeaveTry.SplitCount;

					// A zero or negative count on either side yields no rows rather than a
					// division by zero or a negative result.
					if (parentCount <= 0 || my <= 0)
						m_CachedRowCount = 0;
					else
						m_CachedRowCount = CalcSplitCount(parentCount, my);	
					
					m_CachedPos = Position;
				}

				return m_CachedRowCount;
			}
		}
		/// <summary>
		/// Ceiling division: 10 parent rows in chunks of 3 gives 9/3 + 1 = 4 rows, and 9 rows gives
		/// 8/3 + 1 = 3.
		/// </summary>
		internal static int CalcSplitCount(int parentCount, int my)
		{
			return (parentCount - 1)/my + 1;
		}
		
		/// <summary>
		/// Rows are numbered from 1, so position 0 reads as 1.
		/// </summary>
		public override object GetValue(int ordinal)
		{
			return Position + 1;
		}

		public override object GetValue(int recNo, int childRowMax)
		{
			return recNo + 1;
		}	

		public override void MoveFirst()
		{
		}
		
		public override void MoveNext()
		{
		}

		/// <summary>
		/// A new master record changes the parent count, so the cache is cleared to force RowCount
		/// to recompute.
		/// </summary>
		public override void MoveMasterRecord(TMasterDetailLink[] masterDataFrames, TSplitLink rowIndexFrame)
		{
			m_CachedPos = -1;
		}

		public override int FilteredRowCount(TMasterDetailLink[] frames)
		{
			return RowCount;
		}

		internal THtmlMode SplitData
		{
			get{return ((TSplitCountDataTable)TableData).DataArray;}
		}

		internal string RelationName
		{
			get{return ((TSplitCountDataTable)TableData).Field;}
		}

		internal int MaxRecords
		{
			get{return ((TSplitCountDataTable)TableData).MaxRecords;}
		}
	}
	#endregion Table implementation

	#region Filters
	#region TMaxRecordsDataTable
	/// <summary>
	/// Wraps Caller so that its row count never goes above Max; columns, relations and locale all
	/// come from Caller unchanged.
	/// </summary>
	internal class TMaxRecordsDataTable: VirtualDataTable
	{
		#region Variables
		internal VirtualDataTable Caller;
		internal int Max;
		#endregion Variables

		#region Constructors
		public TMaxRecordsDataTable(string tableName, VirtualDataTable dataTable, VirtualDataTable filteredTable, int max):base(tableName, dataTable)
		{
			Caller = filteredTable;
			Max = max;
		}
		#endregion Constructors

		#region Properties
		public override System.Globalization.CultureInfo Locale
		{
			get{return Caller.Locale;}
		}
		#endregion Properties

		#region Methods
		public override VirtualDataTableState CreateState(string fieldList, TMasterDetailLink[] masterDataFrames, TSplitLink rowIndexFrame)
		{
			return new TMaxRecordsTableState(this, Max, Caller.CreateState(fieldList, masterDataFrames, rowIndexFrame));
		}

		public override int ColumnCount
		{
			get{return Caller.ColumnCount;}
		}

		public override int GetColumn(string columnName)
		{
			return Caller.GetColumn(columnName);
		}

		public override string GetColumnName(int column)
		{
			return Caller.GetColumnName(column);
		}

		public override string GetColumnCaption(int column)
		{
			return Caller.GetColumnCaption(column);
		}

		/// <summary>
		/// Filtering and distinct results are wrapped again with the same Max, so the cap still
		/// holds on derived tables.
		/// </summary>
		public override VirtualDataTable FilterData(string fieldList1, string filterCriteria1)
		{
			return new TMaxRecordsDataTable(fieldList1, this, Caller.FilterData(fieldList1, filterCriteria1), Max);
		}

		public override VirtualDataTable GetDistinct(string uniqueFields1, int[] uniqueFieldIndexes)
		{
			return new TMaxRecordsDataTable(uniqueFields1, this, Caller.GetDistinct(uniqueFields1, uniqueFieldIndexes), Max);
		}

		public override TRelation GetRelationWith(VirtualDataTable instance)
		{
			return Caller.GetRelationWith(instance);
		}
		#endregion Methods
	}
	#endregion TMaxRecordsDataTable

	#region TMaxRecordsTableState
	/// <summary>
	/// Forwards moves and reads to the wrapped state and only clamps the counts.
	/// </summary>
	internal class TMaxRecordsTableState : VirtualDataTableState
	{
		private readonly VirtualDataTableState m_State;
		private readonly int m_Max;

		public TMaxRecordsTableState(VirtualDataTable dataTable, int max, VirtualDataTableState state): base(dataTable)
		{
			m_State = state;
			m_Max = max;
		}

		public override int RowCount
		{
			get
			{
				// Returns the smaller of the inner count and the cap: 50 inner rows with a cap of
				// 10 gives 10, and 4 rows gives 4.
				if (m_State.RowCount < m_Max) return m_State.RowCount;
				return m_Max;
			}
		}

		public override object GetValue(int ordinal)
		{
			return m_State.GetValue(ordinal);
		}

		public override object GetValue(int recNo, int childRowMax)
		{
			return m_State.GetValue(recNo, childRowMax);
		}

		public override void MoveFirst()
		{
			m_State.AddRow();
		}
		
		public override void MoveNext()
		{
			m_State.WithIndex();
		}

		public override int Position
		{
			get {return m_State.Position;}
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterDataFrames, TSplitLink rowIndexFrame)
		{
			m_State.MoveMasterRecord(masterDataFrames, rowIndexFrame);
		}

		public override int FilteredRowCount(TMasterDetailLink[] frames)
		{
			int res = m_State.FilteredRowCount(frames);
			if (res < m_Max) return res;
			return m_Max;
		}
	}
	#endregion TMaxRecordsTableState

	#endregion Filters	

	#region Paginated
	/// <summary>
	/// Pads the wrapped state up to at least the requested row count and rounds up to a whole
	/// number of blocks, returning the fill object for rows beyond the real data.
	/// </summary>
	internal class TPaginatedTableState: VirtualDataTableState
	{
		private readonly VirtualDataTableState m_BaseState;
		private readonly int m_RequestedRows;
		private readonly int m_Blocking;
		private readonly object m_FillObject;

		public TPaginatedTableState(VirtualDataTable dataTable, int requestedRows, int blocking, object fillObject, VirtualDataTableState baseState): base(dataTable)
		{
			m_BaseState = baseState;
			m_RequestedRows = requestedRows;
			m_Blocking = blocking;
			m_FillObject = fillObject;
		}

		public override int RowCount
		{
			get
			{
				// Takes the larger of real and requested rows, then rounds: 5 real rows, 3
				// requested, blocking 4 gives 8.
				if (m_BaseState.RowCount > m_RequestedRows)
					return CeilRows(m_BaseState.RowCount);
				return CeilRows(m_RequestedRows);
			}
		}

		private int CeilRows(int rowCount)
		{
			// A block size of 0 or 1 means no rounding; a count of 0 stays 0 instead of rising to
			// one block.
			if (m_Blocking <= 1) return rowCount;
			if (rowCount == 0) return 0;
			// Rounds up to a multiple of the block: 10 rows with blocking 4 gives (9/4 + 1) * 4 =
			// 12.
			return ((rowCount - 1) / m_Blocking + 1) * m_Blocking;
		}

		public override object GetValue(int ordinal)
		{
			// Positions past the real rows are padding, so they read as the fill object.
			if (Position >= m_BaseState.RowCount) return m_FillObject;
			return m_BaseState.GetValue(ordinal);
		}

		public override object GetValue(int recNo, int childRowMax)
		{
			if (recNo >= m_BaseState.RowCount) return m_FillObject;
			return m_BaseState.GetValue(recNo, childRowMax);
		}

		public override void MoveFirst()
		{
			m_BaseState.AddRow();
		}
		
		public override void MoveNext()
		{
			// Stops moving the inner state once it reports Eof, so padding rows don't push it
			// beyond its data.
			if (!m_BaseState.Eof())
			{
				m_BaseState.WithIndex();
			}
		}
		public override void MoveMasterRecord(TMasterDetailLink[] masterDataFrames, TSplitLink rowIndexFrame)
		{
			m_BaseState.MoveMasterRecord(masterDataFrames, rowIndexFrame);
		}

		public override int FilteredRowCount(TMasterDetailLink[] frames)
		{
			var baseCount = m_BaseState.FilteredRowCount(frames);
  			// Same rule as RowCount but on the count after master-detail filtering.
  			if (baseCount < m_RequestedRows) return CeilRows(m_RequestedRows);
			return CeilRows(baseCount);
		}
	}
	#endregion Paginated

	#region Unknown Values
	/// <summary>
	/// Reports the requested number of rows, every value null, and ignores moves.
	/// </summary>
	internal class TUnknownValuesTableState: VirtualDataTableState
	{
		private readonly int m_RequestedRows;

		public TUnknownValuesTableState(VirtualDataTable dataTable, int requestedRows): base(dataTable)
		{
			m_RequestedRows = requestedRows;
		}

		public override int RowCount
		{
			get{return m_RequestedRows;}
		}

		public override object GetValue(int ordinal)
		{
			return null;
		}

		public override object GetValue(int recNo, int childRowMax)
		{
			return null;
		}	

		public override void MoveFirst()
		{
		}
		
		public override void MoveNext()
		{
		}

	}
	#endregion Unknown Values

	#region TableState
	/// <summary>
	/// Reads rows from an array of position and name entries: column 0 gives the row position,
	/// column 1 gives the entry's Name, and any other column gives null.
	/// </summary>
	internal class TPositionAndNameTableState: VirtualDataTableState
	{
		private readonly TPositionAndName[] m_RowIndex;
		public TPositionAndNameTableState(VirtualDataTable dataTable, TPositionAndName[] rowIndex): base(dataTable)
		{
			m_RowIndex = rowIndex;
		}

		public override int RowCount
		{
			get
			{
				return m_RowIndex.Length;
			}
		}

		public override object GetValue(int ordinal)
		{
			switch (ordinal)
			{
				case 0: return Position;
				case 1: return m_RowIndex[Position].Name;
				default: 
					return null;
			}
		}

		public override object GetValue(int recNo, int childRowMax)
		{
			// Selects by the second argument: 0 returns recNo itself and 1 returns the name at
			// index recNo.
			switch (childRowMax)
			{
				case 0: return recNo;
				case 1: return m_RowIndex[recNo].Name;
				default: 
					return null;
			}
		}

		public override void MoveFirst()
		{}
		
		public override void MoveNext()
		{}
	}
	#endregion TableState

	/// <summary>
	/// Pairs a row-number state with a row limit.
	/// </summary>
	internal struct TRecNosAndMax
	{
		public VirtualDataTableState RecNos;
		public int MaxRows;

		public TRecNosAndMax(VirtualDataTableState recNos, int maxRows)
		{
			RecNos = recNos;
			MaxRows = maxRows;
		}
	}

	/// <summary>
	/// Pairs a field name with an expression text.
	/// </summary>
	internal struct TFieldExpression
	{
		public string FieldName;
		public string Expression;

		public TFieldExpression(string fieldName, string expression)
		{
			Expression = expression;
			FieldName = fieldName;
		}
	}

	#region Table Linq
	internal class TDefaultLinqDataTable<T>: TLinqDataTable<T>
	{
		#region Constructors
		public TDefaultLinqDataTable(string tableName, VirtualDataTable dataTable, IQueryable<T> cursor):base(tableName, dataTable, cursor)
		{
		}

		public TDefaultLinqDataTable(string tableName, VirtualDataTable dataTable, IQueryable<T> cursor, TLinqDataTable<T> callingTable, string[] saveValues) :
			base(tableName, dataTable, cursor, callingTable, saveValues)
		{
		}

		/// <summary>
		/// Builds derived tables as this same type, so filtered tables keep creating
		/// TDefaultLinqDataTableState cursors.
		/// </summary>
		protected override VirtualDataTable CreateNewDataTable(string filterCriteria, VirtualDataTable dataTable, IQueryable<T> cursor, TLinqDataTable<T> filteredTable, string[] saveValues)
		{
			return new TDefaultLinqDataTable<T>(filterCriteria, dataTable, cursor, filteredTable, saveValues);
		}
		#endregion Constructors

		#region Methods

		/// <summary>
		/// The state receives this table's query, field definitions and saved filter values along
		/// with the master-detail links.
		/// </summary>
		public override VirtualDataTableState CreateState(string fieldList, TMasterDetailLink[] masterDataFrames, TSplitLink rowIndexFrame)
		{
			return new TDefaultLinqDataTableState<T>(this, Data, Fields, Filters, fieldList, masterDataFrames, rowIndexFrame);
		}


		#endregion Methods
	}

	internal class TDefaultLinqDataTableState<T>: TLinqDataTableState<T>
	{
		public TDefaultLinqDataTableState(VirtualDataTable dataTable, IQueryable<T> rowIndex, TLinqFieldDefinitions<T> otherInfo, string[] savedValues, string relationName, TMasterDetailLink[] masterDataFrames, TSplitLink rowIndexFrame):
			base(dataTable, rowIndex, otherInfo, savedValues, relationName, masterDataFrames, rowIndexFrame)
		{
		}
	}
	#endregion Table Linq
}
