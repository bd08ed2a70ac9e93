/*
 * Derived report tables built on VirtualDataTable, each paired with the VirtualDataTableState that
 * its CreateState returns for walking rows. FixedFieldSpec and SpecificDomain wrap another table,
 * forward column metadata to it and change only the row count. FixedFieldSpec caps rows at Count,
 * SpecificDomain pads rows up to Loops with a fixed value, and both re-wrap the inner result of
 * FilterData and GetDistinct with the same settings. The other tables make their own rows:
 * ExpressionNode has one 1-based row-number column, ParserLocation has no columns, InsertPosition
 * lists another table's column positions and names, and TagDto joins several tables' columns side
 * by side.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FlexCel.Core;


namespace FlexCel.Report
{
    #region ExpressionNode
    /// <summary>
    /// A one-column table whose rows count groups of ListReader signatures. When no ListReader is
    /// set, the row count falls back to MaskString.
    /// </summary>
    internal class ExpressionNode: VirtualDataTable
    {
        internal string Filter;
        internal ListReader ListReader;
        internal int TimeStamp;
        public int MaskString;

        public ExpressionNode(string Name, VirtualDataTable VirtualDataTable, string Filter, int TimeStamp):
            base(Name,VirtualDataTable)
        {
            this.Filter = Filter;
            this.TimeStamp = TimeStamp;
        }

        public override System.Globalization.CultureInfo Locale
        {
            get
            {
                // Reads through ListReader, so that field must be set before Locale is asked for.
                return ListReader.AsToken;
            }
        }

        /// <summary>
        /// Tag, links and range are ignored. Every state reads the table's fields live, so later
        /// changes to Filter, ListReader or MaskString show up in existing states.
        /// </summary>
        public override VirtualDataTableState CreateState(string Tag, TMasterDetailLink[] ParentLINKS, TSplitLink Range)
        {
            return new ExpressionNodeState(this);
        }

        public override int ColumnCount
        {
            get
            {
                return 1;
            }
        }

        public override int GetColumn(string Name)
        {
            // The only column is the row-position column, matched with current-culture case
            // folding. Every other name gives -1.
            if (string.Equals(Name, ReportTag.StrRowPosColumn, StringComparison.CurrentCultureIgnoreCase)) return 0;
            return -1;
        }

        public override string GetColumnName(int Position)
        {
            return ReportTag.StrRowPosColumn;
        }

        public override string GetColumnCaption(int Position)
        {
            return ReportTag.StrRowPosColumn;
        }
    }
    #endregion

    #region ExpressionNodeState
    internal class ExpressionNodeState : VirtualDataTableState
    {
        /// <summary>
        /// The Position at which RecordCount was last computed. A value of -1 forces the next
        /// RowCount call to compute it again.
        /// </summary>
        private int PositionMS;
        private int RecordCount;

        public ExpressionNodeState(VirtualDataTable VirtualDataTable) : base(VirtualDataTable)
        {
            PositionMS = -1;
        }

        public override int RowCount
        {
            get
            {
                // Without a ListReader the count is the table's MaskString, and no caching
                // happens.
                if (ListReader == null) return ((ExpressionNode)TableData).MaskString;
                // Recomputes only when Position has moved since the last call, and otherwise
                // reuses RecordCount. A non-positive signature count or split count gives 0 rows.
                if (PositionMS != Position)
                {
                    int RecordNumber = ListReader.EnumSignatures();
                    int Members = ListReader.Relaxed.SplitCount;

                    if (RecordNumber <= 0 || Members <= 0) RecordCount = 0;
                    else RecordCount = GetMembers(RecordNumber, Members);
                    PositionMS = Position;
                }
                return RecordCount;
            }
        }

        /// <summary>
        /// Ceiling division of RecordNumber by Count. For example, 10 records split 3 per row gives
        /// (10-1)/3+1 = 4 rows, and 9 records gives 8/3+1 = 3. Count must be positive, which the
        /// RowCount caller checks.
        /// </summary>
        internal static int GetMembers(int RecordNumber, int Count)
        {
            return (RecordNumber - 1) / Count + 1;
        }

        /// <summary>
        /// The value is the 1-based row number whatever the column: position 0 reads as 1.
        /// </summary>
        public override object GetValue(int Column)
        {
            return Position + 1;
        }

        public override object GetValue(int Position, int Column)
        {
            return Position + 1;
        }

        /// <summary>
        /// Empty because there is no wrapped data to step through; values come from Position alone.
        /// </summary>
        public override void MoveFirst()
        {

        }

        public override void MoveNext()
        {

        }

        /// <summary>
        /// Moving the master record invalidates the cached count so that RowCount recomputes it.
        /// </summary>
        public override void MoveMasterRecord(TMasterDetailLink[] MasterLINKS, TSplitLink LinkType)
        {
            PositionMS = -1;
        }

        public override int FilteredRowCount(TMasterDetailLink[] FILTERS)
        {
            return RowCount;
        }

        internal ListReader ListReader
        {
            get
            {
                return ((ExpressionNode)TableData).ListReader;
            }
        }

        internal string SelectionType
        {
            get
            {
                return ((ExpressionNode)TableData).Filter;
            }
        }

        internal int TimeStamp
        {
            get
            {
                return ((ExpressionNode)TableData).TimeStamp;
            }
        }

    }
    #endregion

    #region FixedFieldSpec
    /// <summary>
    /// A VirtualDataTable that will always return the first Count records of its child VirtualDataTable.
    /// </summary>
    internal class FixedFieldSpec: VirtualDataTable
    {
        /// <summary>
        /// The table whose rows, columns and locale this wrapper exposes. The base table passed to
        /// the constructor is only handed to the base class.
        /// </summary>
        internal VirtualDataTable VirtualDataTable;
        internal int Count;

        public FixedFieldSpec(string TableName, VirtualDataTable BasedOnTable, VirtualDataTable VirtualDataTable, int Count):
        base(TableName, BasedOnTable)
        {
            this.VirtualDataTable = VirtualDataTable;
            this.Count = Count;
        }

        public override CultureInfo Locale
        {
            get
            {
                return VirtualDataTable.Locale;
            }
        }

        public override VirtualDataTableState CreateState(string Tag, TMasterDetailLink[] ParentLINKS, TSplitLink Range)
        {
            // The inner table creates its state with the same tag, links and range, and the new
            // state limits it to Count rows.
            return new FixedFieldSpecState(this, Count, VirtualDataTable.CreateState(Tag, ParentLINKS, Range));
        }

        public override int ColumnCount
        {
            get
            {
                return VirtualDataTable.ColumnCount;
            }
        }

        public override int GetColumn(string Name)
        {
            return VirtualDataTable.GetColumn(Name);
        }

        public override string GetColumnName(int Position)
        {
            return VirtualDataTable.GetColumnName(Position);
        }

        public override string GetColumnCaption(int Position)
        {
            return VirtualDataTable.GetColumnCaption(Position);
        }

        /// <summary>
        /// Filtering happens in the inner table and the result is wrapped again with the same
        /// Count, so the row limit still applies after filtering.
        /// </summary>
        public override VirtualDataTable FilterData(string TableName, string Filter)
        {
            return new FixedFieldSpec(TableName, this, VirtualDataTable.FilterData(TableName, Filter), Count);
        }

        public override VirtualDataTable GetDistinct(string TableName, int[] ColumnsToConsider)
        {
            return new FixedFieldSpec(TableName, this, VirtualDataTable.GetDistinct(TableName, ColumnsToConsider), Count);
        }

        public override TRelation GetRelationWith(VirtualDataTable BasedOnTable)
        {
            return VirtualDataTable.GetRelationWith(BasedOnTable);
        }
    }
    #endregion

    #region FixedFieldSpecState
    internal class FixedFieldSpecState : VirtualDataTableState
    {
        private VirtualDataTableState VirtualDataTable;
        private int Count;

        public FixedFieldSpecState(VirtualDataTable VirtualDataTable, int Count, VirtualDataTableState VirtualDataTableState)
            : base(VirtualDataTable)
        {
            this.VirtualDataTable = VirtualDataTableState;
            this.Count = Count;
        }

        public override int RowCount
        {
            get
            {
                // Returns the smaller of the inner row count and Count. For example, an inner
                // count of 7 with Count 5 gives 5, and an inner count of 3 gives 3.
                if (VirtualDataTable.RowCount < Count) return VirtualDataTable.RowCount;
                return Count;
            }
        }

        public override object GetValue(int Column)
        {
            return VirtualDataTable.GetValue(Column);
        }

        public override object GetValue(int Position, int Column)
        {
            return VirtualDataTable.GetValue(Position, Column);
        }

        /// <summary>
        /// Forwards to the inner state's LoadMenu, and MoveNext below forwards to its TestFileDoes.
        /// Position is also read from the inner state, so the two stay in step.
        /// </summary>
        public override void MoveFirst()
        {
            VirtualDataTable.LoadMenu();
        }

        public override void MoveNext()
        {
            VirtualDataTable.TestFileDoes();
        }

        public override int Position
        {
            get
            {
                return VirtualDataTable.Position;
            }
        }

        public override void MoveMasterRecord(TMasterDetailLink[] MasterLINKS, TSplitLink LinkType)
        {
            VirtualDataTable.MoveMasterRecord(MasterLINKS, LinkType);
        }

        /// <summary>
        /// Applies the same cap to the filtered count: the minimum of the inner filtered count and
        /// Count.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] FILTERS)
        {
            int Count = VirtualDataTable.FilteredRowCount(FILTERS);
            if (Count < this.Count) return Count;
            return this.Count;

        }
    }
    #endregion

    #region NoVisibleRows
    /// <summary>
    /// Wraps a table so that it shows at least Loops rows. Rows past the end of the inner data read
    /// as TrueValue in every column.
    /// </summary>
    internal class SpecificDomain : VirtualDataTable
    {
        internal VirtualDataTable VirtualDataTable;
        internal int Loops;
        internal object TrueValue;

        /// <summary>
        /// The VirtualDataTable argument goes to the base class, while NoVisibleRows is the table
        /// actually read and stored.
        /// </summary>
        public SpecificDomain(string Name, VirtualDataTable VirtualDataTable, VirtualDataTable NoVisibleRows, int Loops, object TrueValue) :
            base(Name, VirtualDataTable)
        {
            this.VirtualDataTable = NoVisibleRows;
            this.Loops = Loops;
            this.TrueValue = TrueValue;
        }

        public override CultureInfo Locale
        {
            get
            {
                return VirtualDataTable.Locale;
            }
        }

        public override VirtualDataTableState CreateState(string Tag, TMasterDetailLink[] LINKS, TSplitLink Range)
        {
            return new SpecificDomainState(this, Loops, TrueValue, VirtualDataTable.CreateState(Tag, LINKS, Range));
        }

        public override int ColumnCount
        {
            get
            {
                return VirtualDataTable.ColumnCount;
            }
        }

        public override int GetColumn(string Name)
        {
            return VirtualDataTable.GetColumn(Name);
        }

        public override string GetColumnName(int Position)
        {
            return VirtualDataTable.GetColumnName(Position);
        }

        public override string GetColumnCaption(int Position)
        {
            return VirtualDataTable.GetColumnCaption(Position);
        }

        public override VirtualDataTable FilterData(string TableName, string Filter)
        {
            // Filters or deduplicates the inner table and pads the result again to the same Loops
            // with the same TrueValue.
            return new SpecificDomain(TableName, this, VirtualDataTable.FilterData(TableName, Filter), Loops, TrueValue);
        }

        public override VirtualDataTable GetDistinct(string TableName, int[] ColumnsToConsider)
        {
            return new SpecificDomain(TableName, this, VirtualDataTable.GetDistinct(TableName, ColumnsToConsider), Loops, TrueValue);
        }

        public override TRelation GetRelationWith(VirtualDataTable ChildTable)
        {
            return VirtualDataTable.GetRelationWith(ChildTable);
        }
    }
    #endregion

    #region SpecificDomainState
    internal class SpecificDomainState : VirtualDataTableState
    {
        private VirtualDataTableState VirtualDataTable;
        private int Loops;
        private object TrueValue;

        public SpecificDomainState(VirtualDataTable VirtualDataTable, int Loops, object TrueValue, VirtualDataTableState VirtualDataTableState)
            : base(VirtualDataTable)
        {
            this.VirtualDataTable = VirtualDataTableState;
            this.Loops = Loops;
            this.TrueValue = TrueValue;
        }

        public override int RowCount
        {
            get
            {
                // Returns the larger of the inner row count and Loops. For example, an inner table
                // with 2 rows and Loops 5 gives 5 rows.
                if (VirtualDataTable.RowCount > Loops) return VirtualDataTable.RowCount;
                return Loops;
            }
        }

        public override object GetValue(int Column)
        {
            // Positions past the inner data are padding rows. Continuing the example, positions 2,
            // 3 and 4 return TrueValue, while positions 0 and 1 read from the inner state.
            if (Position >= VirtualDataTable.RowCount) return TrueValue;
            return VirtualDataTable.GetValue(Column);
        }

        public override object GetValue(int Position, int Column)
        {
            if (Position >= VirtualDataTable.RowCount) return TrueValue;
            return VirtualDataTable.GetValue(Position, Column);
        }

        public override void MoveFirst()
        {
            VirtualDataTable.LoadMenu();
        }

        /// <summary>
        /// Stops forwarding once the inner state reaches Eof, so the inner state is not moved past
        /// its end while padding rows are read.
        /// </summary>
        public override void MoveNext()
        {
            if (!VirtualDataTable.Eof()) VirtualDataTable.TestFileDoes();
        }

        public override void MoveMasterRecord(TMasterDetailLink[] MasterLINKS, TSplitLink LinkType)
        {
            VirtualDataTable.MoveMasterRecord(MasterLINKS, LinkType);
        }

        /// <summary>
        /// The filtered count is padded the same way: an inner filtered count below Loops reports
        /// Loops instead.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] FILTERS)
        {
            int Count = VirtualDataTable.FilteredRowCount(FILTERS);
            if (Count < this.Loops) return this.Loops;
            return Count;

        }
    }
    #endregion

    #region ParserLocation
    /// <summary>
    /// A table with no columns whose states are created with the row count Images. Any lookup of a
    /// column by name or position raises ErrInvalidColumn.
    /// </summary>
    internal class ParserLocation : VirtualDataTable
    {
        internal int Images;

        public ParserLocation(string TableName, VirtualDataTable BasedOnTable, int Count) : base(TableName, BasedOnTable)
        {
            this.Images = Count;
        }

        public override CultureInfo Locale
        {
            get
            {
                return CultureInfo.CurrentCulture;
            }
        }

        public override VirtualDataTableState CreateState(string Tag, TMasterDetailLink[] MasterLINKS, TSplitLink Range)
        {
            return new SelectMany(this, Images);
        }

        public override int ColumnCount
        {
            get
            {
                return 0;
            }
        }

        public override int GetColumn(string Name)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Name);
            return 0;
        }

        public override string GetColumnName(int Position)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Position);
            return string.Empty;
        }

        public override string GetColumnCaption(int Position)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Position);
            return string.Empty;
        }
    }
    #endregion

    #region TEmptyReportDataTable
    /// <summary>
    /// A two-column table with one row per column of another table, listing that column's position
    /// and name.
    /// </summary>
    internal class InsertPosition : VirtualDataTable
    {
        internal TPositionAndName[] TPositionAndName;

        public InsertPosition(string TableName, VirtualDataTable VirtualDataTable, VirtualDataTable ParentTable) : base(TableName, VirtualDataTable)
        {
            // Takes a snapshot of ParentTable's columns when constructed. Columns added to
            // ParentTable later are not listed.
            TPositionAndName = new TPositionAndName[ParentTable.ColumnCount];
            for (int i = 0; i < TPositionAndName.Length; i++)
            {
                TPositionAndName[i] = new TPositionAndName(i, ParentTable.GetColumnName(i));
            }
        }

        public InsertPosition(string TableName, VirtualDataTable VirtualDataTable, TPositionAndName[] PositionAndName)
            : base(TableName, VirtualDataTable)
        {
            this.TPositionAndName = PositionAndName;
        }

        public override CultureInfo  Locale
        {
            get
            {
                return CultureInfo.CurrentCulture;
            }
        }

        public override VirtualDataTableState CreateState(string Tag, TMasterDetailLink[] MasterLINKS, TSplitLink Range)
        {
            return new WindowSettings(this, TPositionAndName);
        }

        public override int ColumnCount
        {
            get
            {
                return 2;
            }
        }

        public override int GetColumn(string Name)
        {
            // Lowercased before matching, so "Position", "POSITION" and "position" all resolve to
            // column 0.
            switch (Name.ToLowerInvariant())
            {
                case "position":
                    return 0;
                case "name":
                    return 1;
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Name);
                    return 0;
            }
        }

        public override string GetColumnName(int Position)
        {
            switch (Position)
            {
                case 0:
                    return "Position";
                case 1:
                    return "Name";
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Position);
                    return string.Empty;
            }
        }


        public override string GetColumnCaption(int Position)
        {
            switch (Position)
            {
                case 0:
                    return "Position";
                case 1:
                    return "Name";
                default:
                    FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Position);
                    return string.Empty;
            }
        }

        /// <summary>
        /// A null filter returns a new table over the same array. Otherwise the filter text is
        /// compiled by CommonSteps into a LINQ query over the entries, and the matching entries are
        /// copied into a new array.
        /// </summary>
        public override VirtualDataTable FilterData(string TableName, string Filter)
        {
            if (Filter == null) return new InsertPosition(TableName, this, TPositionAndName);

            CommonSteps<TPositionAndName> Steps = new CommonSteps<TPositionAndName>(Filter, new TLinqFieldDefinitions<TPositionAndName>(), this.TableName);
            Func<IQueryable<TPositionAndName>, IQueryable<TPositionAndName>> FilterData = Steps.BuildMap();

            var DataRecords = from i in FilterData(TPositionAndName.AsQueryable()) select i;

            return new InsertPosition(TableName, this, DataRecords.ToArray());
        }
    }
    #endregion

    #region WindowSettings
    /// <summary>
    /// A state that supplies the position and the name of all the columns on another table.
    /// </summary>
    internal class WindowSettings : VirtualDataTableState
    {
        /// <summary>
        /// The rows this state walks, one entry per listed column.
        /// </summary>
        private TPositionAndName[] Slice;

        public WindowSettings(VirtualDataTable VirtualDataTable, TPositionAndName[] Slice) : base(VirtualDataTable)
        {
            this.Slice = Slice;
        }

        public override int RowCount
        {
            get
            {
                return Slice.Length;
            }
        }

        /// <summary>
        /// Column 0 returns the row's index within Slice, and column 1 returns the stored name. Any
        /// other column returns null.
        /// </summary>
        public override object GetValue(int Column)
        {
            switch (Column)
            {
                case 0:
                    return Position;
                case 1:
                    return Slice[Position].Name;
                default:
                    return null;
            }
        }

        public override object GetValue(int Position, int Column)
        {
            switch (Column)
            {
                case 0:
                    return Position;
                case 1:
                    return Slice[Position].Name;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Empty because rows are read directly by Position from Slice.
        /// </summary>
        public override void MoveFirst()
        {

        }

        public override void MoveNext()
        {

        }
    }
    #endregion

    #region TConcatenateDataTable
    /// <summary>
    /// Places the columns of several child tables side by side. Global column indexes run through
    /// the first child's columns, then the second child's, and so on.
    /// </summary>
    internal class TagDto : VirtualDataTable
    {
        internal List<VirtualDataTable> ChildTable;

        public TagDto(string TableName, VirtualDataTable BasedOnTable, VirtualDataTable[] ChildTable) : base(TableName, BasedOnTable)
        {
            this.ChildTable = new List<VirtualDataTable>(ChildTable.Length);
            this.ChildTable.AddRange(ChildTable);
        }


        public override CultureInfo  Locale
        {
            get
            {
                // The locale comes from the first child, so at least one child is required.
                return ChildTable[0].Locale;
            }
        }

        public override VirtualDataTableState CreateState(string Tag, TMasterDetailLink[] ParentLINKS, TSplitLink Range)
        {
            // The state is built by PdbFunction from the child list with the same tag, links and
            // range.
            return new FlexCel.Core.PdbFunction(this, ChildTable, Tag, ParentLINKS, Range);
        }

        public override int ColumnCount
        {
            get
            {
                // The sum of the children's column counts. For example, children with 3 and 2
                // columns give 5.
                int Columns = 0;
                for (int i = 0; i < ChildTable.Count; i++)
                {
                    Columns += ChildTable[i].ColumnCount;
                }
                return Columns;
            }
        }

        public override int GetColumn(string Name)
        {
            // A name such as "B.x" whose prefix matches a child's table name, ignoring case, is
            // looked up only in that child and offset by the columns of the children before it.
            // With children A (3 columns) and B (2 columns), x as B's column 1 gives 1+3 = 4. If
            // that child lacks the column, the result is -1 at once.
            int DotPos = Name.IndexOf(".");
            if (DotPos > 0)
            {
                string CName = Name.Substring(0, DotPos);
                int ChildRowCount = 0;

                for (int i = 0; i < ChildTable.Count; i++)
                {
                    if (string.Equals(ChildTable[i].TableName, CName, StringComparison.OrdinalIgnoreCase))
                    {
                        int Child = ChildTable[i].GetColumn(Name.Substring(DotPos + 1));
                        if (Child < 0) return -1;
                        return Child + ChildRowCount;
                    }
                    ChildRowCount += ChildTable[i].ColumnCount;
                }

            }

            // Reached when there is no dot, or the prefix matches no child. The whole name is then
            // tried against each child in order, and the first child that knows it wins.
            int ColumnCount = 0;
            for (int i = 0; i < ChildTable.Count; i++)
            {
                int Child = ChildTable[i].GetColumn(Name);
                if (Child >= 0) return Child + ColumnCount;
                ColumnCount += ChildTable[i].ColumnCount;
            }

            return -1;
        }

        public override string GetColumnName(int Position)
        {

            int ColumnCount = 0;
            for (int i = 0; i < ChildTable.Count; i++)
            {
                // Finds the child whose column range holds Position and passes it the local index.
                // With 3 and 2 columns, position 4 skips A (4 is not below 3) and asks B for
                // column 4-3 = 1.
                if (Position - ColumnCount < ChildTable[i].ColumnCount) return ChildTable[i].GetColumnName(Position - ColumnCount);
                ColumnCount += ChildTable[i].ColumnCount;
            }

            // Positions at or beyond the total column count raise ErrInvalidColumn.
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Position);
            return string.Empty;
        }

        public override string GetColumnCaption(int Position)
        {
            int ColumnCount = 0;
            for (int i = 0; i < ChildTable.Count; i++)
            {
                // Same offset walk as GetColumnName, returning the child's caption instead of its
                // name.
                if (Position - ColumnCount < ChildTable[i].ColumnCount) return ChildTable[i].GetColumnCaption(Position - ColumnCount);
                ColumnCount += ChildTable[i].ColumnCount;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Position);
            return string.Empty;
        }

    }
    #endregion

}
