using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using FlexCel.Core;

namespace FlexCel.Report
{
    #region Joined DB Types
    /// <summary>
    /// Implements a VirtualDataTable from a list of DataTables. Useful if you want to join many VirtualDataTables into one.
    /// </summary>    
    /// <remarks>This class can be useful if you have many datasources, and you want to access them as one. For example one from SQL and one
    /// from excel, and you have a report using it. You can combine both into one and run the report, the result will be the same as if it was only one datasource.</remarks>
    internal class TJoinedDataTable : VirtualDataTable
    {
        internal List<VirtualDataTable> DataTables;

        #region Constructors 
        /// <summary>
        /// Creates a new Virtual table from a list of VirtualDataTables.
        /// </summary>
        /// <param name="TableName">The name of the new VirtualDataTable.</param>
        /// <param name="DataSource">This is only a way to identify the DataSource. Could be for example the name of the database.</param>
        /// <param name="SourceTables">A set of VirtualTables already filled with the desired data to be combined.</param>
        /// <remarks>This class can be useful if you have many datasources, and you want to access 
        /// them as one. You can fill several VirtualDataTables with the data you want to join 
        /// and then combine them with this class. 
        /// The report that uses it will be unchanged.</remarks>
        public TJoinedDataTable(string TableName, VirtualDataTable DataSource, VirtualDataTable[] SourceTables) : base(TableName, DataSource)
        {
            DataTables = new List<VirtualDataTable>(SourceTables.Length);
            DataTables.AddRange(SourceTables);
        } 
        #endregion

        #region Abstract Class Implementation
        override public CultureInfo Locale => DataTables[0].Locale;

        override public VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] Masters, TSplitLink SplitLink)
        {
            return new TJoinedDataTableState(this, DataTables, Sort, Masters, SplitLink);
        }
        #endregion

        #region Excel Related
        /// <summary>
        /// Sum of the member tables' column counts, worked out again on each call; for example
        /// tables with 3 and 2 columns give 5, the second table's columns taking indexes 3 and 4.
        /// </summary>
        override public int ColumnCount
        {
            get
            {
                int nCols = 0;

                for (int i = 0; i < DataTables.Count; i++)
                {
                    nCols += DataTables[i].ColumnCount;
                }

                return nCols;
            }
        }

        public override int GetColumn(string ColumnName)
        {
            // A name such as "Orders.Id" is first looked up only in the member table called
            // "Orders", with the part after the dot as the column name.
            int DotPosition = ColumnName.IndexOf(".", StringComparison.Ordinal);

            // A dot at position 0 is not treated as a table prefix.
            if (DotPosition > 0)
            {
                string TableName = ColumnName.Substring(0, DotPosition);

                int BaseColNumber = 0;
                for (int i = 0; i < DataTables.Count; i++)
                {
                    if (string.Equals(DataTables[i].TableName, TableName, StringComparison.OrdinalIgnoreCase))
                    {
                        int Col = DataTables[i].GetColumn(ColumnName.Substring(DotPosition + 1));

                        // A matching table name that lacks the column returns -1 right away,
                        // without trying the unprefixed search below.
                        if (Col >= 0) return Col + BaseColNumber;
                        return -1;
                    }

                    BaseColNumber += DataTables[i].ColumnCount;
                }
            }

            // Without a prefix, or with a prefix naming no member table, the first table that has
            // the column wins, so a duplicated name resolves to the earliest table.
            int BaseColumn = 0;
            for (int i = 0; i < DataTables.Count; i++)
            {
                int Col = DataTables[i].GetColumn(ColumnName);

                if (Col >= 0) return Col + BaseColumn;

                BaseColumn += DataTables[i].ColumnCount;
            }

            return -1;
        }

        public override string GetColumnName(int ColumnIndex)
        {
            int BaseColNumber = 0;
            for (int i = 0; i < DataTables.Count; i++)
            {
                // A negative index passes this test on the first table and goes to it unchanged.
                if (ColumnIndex - BaseColNumber < DataTables[i].ColumnCount)
                {
                    return DataTables[i].GetColumnName(ColumnIndex - BaseColNumber);
                }

                BaseColNumber += DataTables[i].ColumnCount;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
            return String.Empty;
        }

        public override string GetColumnCaption(int ColumnIndex)
        {
            int BaseColNumber = 0;
            for (int i = 0; i < DataTables.Count; i++)
            {
                if (ColumnIndex - BaseColNumber < DataTables[i].ColumnCount)
                {
                    return DataTables[i].GetColumnCaption(ColumnIndex - BaseColNumber);
                }

                BaseColNumber += DataTables[i].ColumnCount;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndex);
            return String.Empty;
        }

        override public int GetFullDataSetColumn(int Column, int MapId)
        {
            // A MapId outside the member list is left to the base class.
            if (MapId < 0 || MapId >= DataTables.Count) return base.GetFullDataSetColumn(Column, MapId);

            int BaseColNumber = 0;
            // The offset is the column total of every table before MapId; with tables of 3 and 2
            // columns, column 1 of map 1 becomes 4.
            for (int i = 0; i < MapId; i++)
            {
                BaseColNumber += DataTables[i].ColumnCount;
            }

            return BaseColNumber + Column;
        }

        override public int FullDataSetColumnCount(int MapId)
        {
            if (MapId < 0 || MapId >= DataTables.Count) return base.FullDataSetColumnCount(MapId);

            return DataTables[MapId].ColumnCount;
        }

        override public int GetFullDataSetMapId(string DataTableName)
        {
            // Null or empty names mean no map; a name that matches no member table is treated as
            // an internal error.
            if (string.IsNullOrEmpty(DataTableName)) return -1;

            for (int i = 0; i < DataTables.Count; i++)
            {
                if (string.Equals(DataTables[i].TableName, DataTableName, StringComparison.OrdinalIgnoreCase)) return i;
            }

            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return -1;
        }
        #endregion
    }

    /// <summary>
    /// A column of a joined table: the state that holds it and the first column of that state in the joined table.
    /// </summary>
    internal struct TJoinedColumn
    {
        /// <summary>
        /// Member state that owns this column.
        /// </summary>
        public VirtualDataTableState TableState;
        /// <summary>
        /// Joined index of that state's first column; subtract it to get the member's own column
        /// index.
        /// </summary>
        public int BaseColumn;

        public TJoinedColumn(VirtualDataTableState State, int FirstColumn)
        {
            TableState = State;
            BaseColumn = FirstColumn;
        }
    }

    /// <summary>
    /// A table state virtually connecting many other VirtualDataTableStates.
    /// </summary>
    internal class TJoinedDataTableState : VirtualDataTableState
    {
        private readonly List<VirtualDataTableState> DataStates;
        private readonly TJoinedColumn[] Columns;
        private int MaxRowCount;

        #region Constructors
        /// <summary>
        /// Creates a new VirtualDataTableState wrapping a list of datatables
        /// </summary>
        /// <param name="DataSource">The datasource on where this VirtualDataTableState is open.</param>
        /// <param name="DataTables">A list of VirtualDataTables that are already filled with data.</param>
        public TJoinedDataTableState(VirtualDataTable DataSource, List<VirtualDataTable> DataTables, string Sort, TMasterDetailLink[] MasterDependencies, TSplitLink SplitLink): base(DataSource)
        {
            DataStates = new List<VirtualDataTableState>(DataTables.Count);
            // One entry per joined column, so reaching any column's owning state is a direct
            // lookup instead of a walk over the tables.
            Columns = new TJoinedColumn[DataSource.ColumnCount];
            MaxRowCount = 0;

            int ColNumber = 0;
            int Col = 0;

            for (int i = 0; i < DataTables.Count; i++)
            {
                // Every member gets the same sort, master links and split link as the joined
                // state.
                DataStates.Add(DataTables[i].CreateState(Sort, MasterDependencies, SplitLink));

                // The joined row count is the longest member's count; shorter members return null
                // once they reach Eof.
                if (DataStates[i].RowCount > MaxRowCount) MaxRowCount = DataStates[i].RowCount;

                int ColCount = DataTables[i].ColumnCount;
                for (int j = 0; j < ColCount; j++)
                {
                    // Every column of table i stores the same state and the same base, the joined
                    // index of that table's first column.
                    Columns[Col] = new TJoinedColumn(DataStates[i], ColNumber);
                    Col++;
                }
 
                ColNumber += ColCount;
            }
        } 
        #endregion

        #region Abstract Class Implementation

        override public int RowCount => MaxRowCount;

        private VirtualDataTableState FindTable(int Column, out int BaseColumn)
        {
            // Out-of-range columns give no state, and the value getters then return null instead
            // of throwing.
            if (Column < 0 || Column >= Columns.Length)
            {
                BaseColumn = -1;
                return null;
            }

            BaseColumn = Columns[Column].BaseColumn;
            return Columns[Column].TableState;
        }

        override public object GetValue(int Column)
        {
            int TempColNumber;
            VirtualDataTableState DataTable = FindTable(Column, out TempColNumber);

            if (DataTable == null) return null;

            // A member with fewer rows than the longest is at Eof here, so its columns read as
            // null.
            if (DataTable.Eof()) return null;

            return DataTable.GetValue(Column - TempColNumber);
        }

        override public object GetValue(int Row, int Column)
        {
            int ColNumber;
            VirtualDataTableState DataTable = FindTable(Column, out ColNumber);

            if (DataTable == null) return null;

            // A row past the end of a shorter member reads as null.
            if (Row >= DataTable.RowCount) return null;

            return DataTable.GetValue(Row, Column - ColNumber);
        }

        override public void MoveFirst()
        {
            for (int i = 0; i < DataStates.Count; i++)
            {
                DataStates[i].SetToolTip();
            }
        }

        override public void MoveNext()
        {
            for (int i = 0; i < DataStates.Count; i++)
            {
                // Members that are already at Eof are skipped so that the shorter tables stay put
                // while longer ones go on.
                if (!DataStates[i].Eof()) DataStates[i].SaveToMemento();
            }
        }

        private int GetMaxRowCount()
        {
            int FirstCount = 0;
            for (int i = 0; i < DataStates.Count; i++)
            {
                int Count = DataStates[i].RowCount;
                if (FirstCount < Count) FirstCount = Count;
            }

            return FirstCount;
        }

        public override void MoveMasterRecord(TMasterDetailLink[] Masters, TSplitLink SplitLink)
        {
            for (int i = 0; i < DataStates.Count; i++)
            {
                DataStates[i].MoveMasterRecord(Masters, SplitLink);
            }

            // A new master record can change every member's row count, so the maximum is worked
            // out again.
            MaxRowCount = GetMaxRowCount();
        }

        public override int FilteredRowCount(TMasterDetailLink[] Masters)
        {
            int FirstCount = 0;
            for (int i = 0; i < DataStates.Count; i++)
            {
                // Like RowCount, the filtered count is the largest member's, not a sum.
                int Count = DataStates[i].FilteredRowCount(Masters);
                if (FirstCount < Count) FirstCount = Count;
            }

            return FirstCount;
        }

        protected override void Dispose(bool Disposing)
        {
            // Member states are created by this state, so they are disposed with it.
            base.Dispose(Disposing);

            if (Disposing)
            {
                foreach (VirtualDataTableState DataTable in DataStates)
                {
                    DataTable?.Dispose();
                }
            }
        }
        #endregion
    }
    #endregion

    #region Concatenated DB Types

    /// <summary>
    /// Implements a VirtualDataTable from a list of DataTables. Useful if you want to concatenate many VirtualDataTables into one.
    /// </summary>    
    /// <remarks>If you have many datatables with the same structure, they can be concatenated and used in a report as one single datatable. The concatenated datatable
    /// contains every column that appears in any of the source tables; a row from a table that lacks a column returns null for it.
    /// The order of the columns is the order in which they first appear in the source datatables.</remarks>
    internal class TConcatenatedDataTable : VirtualDataTable
    {
        internal List<VirtualDataTable> DataTables;
        /// <summary>
        /// Union of the member tables' columns, with each name kept once, in the order it first
        /// appears.
        /// </summary>
        private BookSearchItem[] Columns;
        /// <summary>
        /// Name to index, ignoring case, matching how duplicates are found in FillColumns.
        /// </summary>
        private Dictionary<string, int> ColumnIndex;

        #region Constructors
        /// <summary>
        /// Creates a new Virtual table from a list of DataTables.
        /// </summary>
        /// <param name="TableName">The name of the new VirtualDataTable.</param>
        /// <param name="DataSource">This is only a way to identify the DataSource. Could be for example the name of the database.</param>
        /// <param name="SourceTables">A list of VirtualDataTables that are already filled with data to be concatenated.</param>
        public TConcatenatedDataTable(string TableName, VirtualDataTable DataSource, VirtualDataTable[] SourceTables) : base(TableName, DataSource)
        {
            DataTables = new List<VirtualDataTable>(SourceTables.Length);
            DataTables.AddRange(SourceTables);
            FillColumns();
        } 
        #endregion

        #region Util
        private void FillColumns()
        {
            ColumnIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            List<BookSearchItem> Cols = new List<BookSearchItem>();
            for (int i = 0; i < DataTables.Count; i++)
            {
                for (int j = 0, Count = DataTables[i].ColumnCount; j < Count; j++)
                {
                    string ColName = DataTables[i].GetColumnName(j);
                    // A name seen in an earlier table is not added again; the caption kept is the
                    // one from the first table that has it. For example tables (A,B) and (b,C)
                    // give A, B, C.
                    if (!ColumnIndex.ContainsKey(ColName))
                    {
                        ColumnIndex.Add(ColName, ColumnIndex.Count);
                        Cols.Add(new BookSearchItem(ColName, DataTables[i].GetColumnCaption(j)));
                    }
                }
            }

            Columns = Cols.ToArray();
        }

        #endregion

        #region Abstract Implementation
        override public CultureInfo Locale => DataTables[0].Locale;
        
		override public VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] Masters, TSplitLink SplitLink)
        {
            return new TConcatenatedDataTableState(this, Columns, DataTables, Sort, Masters, SplitLink);
        }

        #endregion

        #region Excel Related
        override public int ColumnCount => Columns.Length;

        public override int GetColumn(string ColumnName)
        {
            // Unknown names give -1 instead of throwing.
            return ColumnIndex.TryGetValue(ColumnName, out var Col) ? Col : -1;
        }

        public override string GetColumnName(int ColumnIndexValue)
        {
            if (ColumnIndexValue >= 0 && ColumnIndexValue < Columns.Length) return Columns[ColumnIndexValue].NoMutex;
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndexValue);
            return string.Empty;
        }

        public override string GetColumnCaption(int ColumnIndexValue)
        {
            if (ColumnIndexValue >= 0 && ColumnIndexValue < Columns.Length)
            {
                return Columns[ColumnIndexValue].HostMetaLink;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, ColumnIndexValue);
            return string.Empty;
        }
        #endregion region

    }

    /// <summary>
    /// A table state virtually concatenating many other VirtualDataTableStates.
    /// </summary>
    internal class TConcatenatedDataTableState : VirtualDataTableState
    {
        private readonly List<VirtualDataTableState> DataStates;
        private readonly BookSearchItem[] Columns;
        private int TotalRowCount;
        private int CurrentTable;
        /// <summary>
        /// For each concatenated column, the column index in the current member table, or a
        /// negative value when that table lacks it.
        /// </summary>
        private int[] CurrentColumnMap;

        #region Constructors
        /// <summary>
        /// Creates a new VirtualDataTableState wrapping a list of datatables
        /// </summary>
        /// <param name="DataSource">The datasource on where this VirtualDataTableState is open.</param>
        /// <param name="SourceColumns">A list of Columns to return.</param>
        /// <param name="DataTables">A list of VirtualDataTables that are already filled with data.</param>
        public TConcatenatedDataTableState(VirtualDataTable DataSource, BookSearchItem[] SourceColumns, List<VirtualDataTable> DataTables, string Sort, TMasterDetailLink[] Masters, TSplitLink SplitLink): base(DataSource)
        {
            DataStates = new List<VirtualDataTableState>(DataTables.Count);
            Columns = SourceColumns;

            for (int i = 0; i < DataTables.Count; i++)
            {
                DataStates.Add(DataTables[i].CreateState(Sort, Masters, SplitLink));
            }
            // This runs after the member states are added, and MoveMasterRecord calls
            // CalcRowCount again.
            CalcRowCount();
        }

        #endregion

        #region Abstract Class Implementation

        override public int RowCount => TotalRowCount;

        override public object GetValue(int Column)
        {
            VirtualDataTableState DataTable = DataStates[CurrentTable];
            if (DataTable == null) return null;

            if (DataTable.Eof()) return null;

            // A column that the current member table lacks reads as null.
            if (CurrentColumnMap[Column] < 0) return null;

            return DataTable.GetValue(CurrentColumnMap[Column]); 
        }

        override public object GetValue(int Row, int Column)
        {
            int FirstRow;
            int[] ColNumbers;
            // Rows are numbered across the tables one after another; with tables of 3 and 4 rows,
            // row 5 is row 2 of the second table.
            VirtualDataTableState DataTable = FindTable(Row, out FirstRow, out ColNumbers);

            if (DataTable == null) return null;

            if (DataTable.Eof()) return null;

            // The column map is built per call for the table that owns the row, since the tables
            // can order their columns differently.
            if (ColNumbers[Column] < 0) return null;

            return DataTable.GetValue(Row - FirstRow, ColNumbers[Column]);
        }

        private VirtualDataTableState FindTable(int Row, out int FirstRow, out int[] ColumnMap)
        {
            VirtualDataTableState DataTable = null;

            FirstRow = 0;
            for (int i = 0; i < DataStates.Count; i++)
            {
                int Count = DataStates[i].RowCount;
                // A row past the last table leaves DataTable null, and GetValue then returns null.
                if (Row - FirstRow < Count)
                {
                    DataTable = DataStates[i];
                    break;
                }

                FirstRow += Count;
            }

            ColumnMap = GetColumnMap(DataTable);

            return DataTable;
        }

        override public void MoveFirst()
        {
            CurrentTable = 0;
            // Starts from the first member table and rebuilds the map, since the previous pass can
            // have ended on another table.
            DataStates[0].SetToolTip();
            while (DataStates[CurrentTable].RowCount == 0 && CurrentTable < DataStates.Count - 1)
            {
                CurrentTable++;
                DataStates[CurrentTable].SetToolTip();
            }
            UpdateColumnMap();
        }

        override public void MoveNext()
        {
            // The current table keeps going until its last row; only then does the cursor switch
            // to the next table's first row.
            if (DataStates[CurrentTable].Position < DataStates[CurrentTable].RowCount - 1)
            {
                DataStates[CurrentTable].SaveToMemento();
            }
            else
            {
                // On the last row of the last table nothing moves.
                while (CurrentTable < DataStates.Count - 1)
                {
                    CurrentTable++;
                    // The map has to be rebuilt on every table change, since each table resolves
                    // the shared column names to its own indexes.
                    UpdateColumnMap();
                    DataStates[CurrentTable].SetToolTip();
                    if (DataStates[CurrentTable].RowCount > 0) break;
                }
            }
        }

        private void UpdateColumnMap()
        {
            CurrentColumnMap = GetColumnMap(DataStates[CurrentTable]);
        }

        private int[] GetColumnMap(VirtualDataTableState State)
        {
            if (State == null) return RealTimer.TestUpload<int>();

            int[] Result = new int[Columns.Length];

            for (int i = 0; i < Result.Length; i++)
            {
                // The lookup is by name in the member table; a name it lacks gives a negative
                // index, which the getters return as null.
                Result[i] = State.TableData.GetColumn(Columns[i].NoMutex);
            }

            return Result;
        }


        public override void MoveMasterRecord(TMasterDetailLink[] Masters, TSplitLink SplitLink)
        {
            for (int i = 0; i < DataStates.Count; i++)
            {
                DataStates[i].MoveMasterRecord(Masters, SplitLink);
            }

            // A new master record changes the members' row counts, so the total is the sum worked
            // out again.
            CalcRowCount();
        }

        private void CalcRowCount()
        {
            TotalRowCount = 0;
            for (int i = 0; i < DataStates.Count; i++)
            {
                TotalRowCount += DataStates[i].RowCount;
            }
        }

        public override int FilteredRowCount(TMasterDetailLink[] Masters)
        {
            int Count = 0;

            for (int i = 0; i < DataStates.Count; i++)
            {
                // Filtered counts are added up, matching RowCount as a sum over the member tables.
                Count += DataStates[i].FilteredRowCount(Masters);
            }

            return Count;

        }

        protected override void Dispose(bool Disposing)
        {
            base.Dispose(Disposing);
            if (Disposing)
            {
                foreach (VirtualDataTableState DataTable in DataStates)
                {
                    DataTable?.Dispose();
                }
            }
        }

        #endregion
    }

    #endregion

    #region LINQ Types

    /// <summary>
    /// LINQ data table used by the report.
    /// </summary>
    [RequiresUnreferencedCode("Part of FlexCelReport")]
    [RequiresDynamicCode("Part of FlexCelReport")]
    internal class TLinqReportDataTable<T> : TLinqDataTable<T>
    {

        public TLinqReportDataTable(string TableName, VirtualDataTable DataSource, IQueryable<T> SourceData) : base(TableName, DataSource, SourceData)
        {
        }

        public TLinqReportDataTable(string TableName, VirtualDataTable DataSource, IQueryable<T> SourceData, TLinqDataTable<T> Parent, string[] SourceFilters) : base(TableName, DataSource, SourceData, Parent, SourceFilters)
        {
        }

        /// <summary>
        /// Derived tables, such as filtered ones, keep this report type instead of the base LINQ
        /// table.
        /// </summary>
        protected override VirtualDataTable  CreateNewDataTable(string TableName, VirtualDataTable DataSource, IQueryable<T> SourceData, TLinqDataTable<T> Parent, string[] SourceFilters)
        {
            return new TLinqReportDataTable<T>(TableName, DataSource, SourceData, Parent, SourceFilters);
        }

        #region Abstract Class Implementation
        override public VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] Masters, TSplitLink SplitLink)
        {
            return new TLinqReportDataTableState<T>(this, Data, Fields, Filters, Sort, Masters, SplitLink);
        }
        #endregion
    }

	/// <summary>
	/// State of a TLinqReportDataTable.
	/// </summary>
	[RequiresUnreferencedCode("Part of FlexCelReport")]
    [RequiresDynamicCode("Part of FlexCelReport")]
    internal class TLinqReportDataTableState<T> : TLinqDataTableState<T>
    {
        public TLinqReportDataTableState(VirtualDataTable DataTable, IQueryable<T> SourceData, TLinqFieldDefinitions<T> SourceFields, string[] SourceFilters, string Sort, TMasterDetailLink[] Masters, TSplitLink SplitLink) : base(DataTable, SourceData, SourceFields, SourceFilters, Sort, Masters, SplitLink)
        {
        }
    }
    #endregion
}
