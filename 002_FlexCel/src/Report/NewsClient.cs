/*
 * Supplies a table with no columns and a fixed number of rows, for cases where only the row count
 * matters. Its state, NewsClientState, reports that count and returns null for every value. Any
 * attempt to look up a column by name or index is reported with FlxErr.ErrInvalidColumn, because
 * no column exists.
 */
using System.Linq.Expressions;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    #region GroupCount
    /// <summary>
    /// A table without columns that has a fixed number of empty records.
    /// </summary>
    internal class NewsClient : VirtualDataTable
    {
        /// <summary>
        /// Row count handed to each state created for this table.
        /// </summary>
        internal int TrueStatement;

        public NewsClient(string tableName, VirtualDataTable createdBy, int rowCount) : base(tableName, createdBy)
        {
            TrueStatement = rowCount;
        }


        #region Overrides

        public override CultureInfo Locale
        {
            // With no data to take a culture from, the current thread culture is used.
            get { return CultureInfo.CurrentCulture; }
        }

        public override VirtualDataTableState CreateState(string sort, 
            TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            return new NewsClientState(this, TrueStatement);
        }

        public override int ColumnCount
        {
            get { return 0; }
        }

        public override int GetColumn(string columnName)
        {
            // ColumnCount is 0, so every name is invalid.
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnName);
            return 0;
        }

        public override string GetColumnName(int columnIndex)
        {
            // Every index is invalid for the same reason.
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
            return string.Empty;
        }

        public override string GetColumnCaption(int columnIndex)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
            return string.Empty;
        }
 
        #endregion
    }
    #endregion

    #region State
    internal class NewsClientState : VirtualDataTableState
    {
        private readonly int FRowCount;
        public NewsClientState(VirtualDataTable table, int rowCount)
            : base(table) 
        {
            FRowCount = rowCount;
        }

        public override int RowCount
        {
            get { return FRowCount; }
        }

        /// <summary>
        /// Rows carry no data, so any column of any row is null.
        /// </summary>
        public override object GetValue(int column)
        {
            return null;
        }


        public override object GetValue(int row, int column)
        {
            return null;
        }

        /// <summary>
        /// With no data tied to rows, moving changes nothing here.
        /// </summary>
        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }
    }
    #endregion

}
