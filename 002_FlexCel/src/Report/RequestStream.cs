/*
 * Pads another table so its states report at least a minimum number of rows, rounded up to a
 * multiple of a group size. Columns, locale and relations come from the wrapped table.
 * RequestStreamState reads real rows from the wrapped state and returns a fill value for every
 * column of rows past its end. Filtering and distinct run on the wrapped table and are rewrapped
 * with the same settings.
 */
using System.Data;
using System.Linq.Expressions;
using System.Globalization;

namespace FlexCel.Report
{
    #region GroupCount
    /// <summary>
    /// Pads another table to a minimum number of records, rounded up to a multiple of a group size.
    /// </summary>
    internal class RequestStream : VirtualDataTable
    {
        /// <summary>
        /// Wrapped table that supplies the real rows, columns and relations.
        /// </summary>
        internal VirtualDataTable SourceBinding;
        /// <summary>
        /// Minimum number of rows each state reports.
        /// </summary>
        internal int Entries;
        /// <summary>
        /// Group size; row counts are rounded up to a multiple of it.
        /// </summary>
        internal int StandAlone;
        /// <summary>
        /// Value returned for every column of a padded row.
        /// </summary>
        internal object ArgListAccess;

        public RequestStream(string tableName, VirtualDataTable createdBy, VirtualDataTable source, 
            int minRows, int groupSize, object fillValue) : base(tableName, createdBy)
        {
            SourceBinding = source;
            Entries = minRows;
            StandAlone = groupSize;
            ArgListAccess = fillValue;
        }


        #region Overrides

        public override CultureInfo Locale
        {
            get { return SourceBinding.Locale; }
        }

        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, 
            TSplitLink splitLink)
        {
            return new RequestStreamState(this, Entries, StandAlone, ArgListAccess, 
                SourceBinding.CreateState(sort, masterDetailLinks, splitLink));
        }

        public override int ColumnCount
        {
            get { return SourceBinding.ColumnCount; }
        }

        public override int GetColumn(string columnName)
        {
            return SourceBinding.GetColumn(columnName);
        }

        public override string GetColumnName(int columnIndex)
        {
            return SourceBinding.GetColumnName(columnIndex);
        }

        public override string GetColumnCaption(int columnIndex)
        {
            return SourceBinding.GetColumnCaption(columnIndex);
        }

        public override VirtualDataTable FilterData(string newDataName, string rowFilter)
        {
            return new RequestStream(newDataName, this, SourceBinding.FilterData(newDataName, rowFilter), 
                Entries, StandAlone, ArgListAccess);
        }

        public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
        {
            return new RequestStream(newDataName, this, 
                SourceBinding.GetDistinct(newDataName, filterFields), Entries, StandAlone, ArgListAccess);
        }

        public override TRelation GetRelationWith(VirtualDataTable detailTable)
        {
            return SourceBinding.GetRelationWith(detailTable);
        }

        #endregion
    }
    #endregion

    #region State
    internal class RequestStreamState: VirtualDataTableState
    {
        private readonly VirtualDataTableState Source;
        private readonly int MinRows;
        private readonly int GroupSize;
        private readonly object FillValue;

        public RequestStreamState(VirtualDataTable table, int minRows, int groupSize, 
            object fillValue, VirtualDataTableState source) : base(table)
        {
            Source = source;
            MinRows = minRows;
            GroupSize = groupSize;
            FillValue = fillValue;
        }

        /// <summary>
        /// Takes the larger of the source count and MinRows, then rounds up. With MinRows 5 and
        /// GroupSize 3, a 7-row source gives 9 rows and a 2-row source gives 6.
        /// </summary>
        public override int RowCount
        {
            get
            {
                if (Source.RowCount > MinRows) return RoundToGroup(Source.RowCount);
                return RoundToGroup(MinRows);
            }
        }

        private int RoundToGroup(int count)
        {
            // A group size of 0 or 1 leaves the count unchanged, which also avoids division by
            // zero.
            if (GroupSize <= 1) return count;
            // Without this check, integer division would turn 0 into (-1/3 + 1) * 3 = 3 for group
            // size 3. With it, zero stays zero.
            if (count == 0) return 0;
            return ((count-1) / GroupSize + 1) * GroupSize;
        }

        public override object GetValue(int column)
        {
            // Positions at or past the source's real rows are padding.
            if (Position >= Source.RowCount) return FillValue;
            return Source.GetValue(column);
        }


        public override object GetValue(int row, int column)
        {
            if (row >= Source.RowCount) return FillValue;
            return Source.GetValue(row, column);
        }

        public override void MoveFirst()
        {
            Source.TryReadPrev();
        }

        public override void MoveNext()
        {
            // The source advances only while it has rows, so it stays at its end while padded
            // positions are read.
            if (!Source.Eof()) Source.GetHotkey();
        }

        public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            Source.MoveMasterRecord(masterDetailLinks, splitLink);
        }

        public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
        {
            int Result = Source.FilteredRowCount(masterDetailLinks);
            // Counts under master-detail links use the same minimum and rounding as RowCount.
            if (Result < MinRows) return RoundToGroup(MinRows);
            return RoundToGroup(Result);
        }
    }
    #endregion

}
