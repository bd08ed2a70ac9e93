/*
 * Builds a one-column table of page numbers for a split: the state counts how many blocks of
 * SplitLink.SplitCount records fill the seed band's filtered rows, and each record holds its
 * 1-based position. The state reads the seed, message and row count through the table on each
 * access, and caches RowCount per position.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Report
{
    internal class TSplitRowsTable : VirtualDataTable
    {
        internal string FMessage;
        [Borrower]
        internal TBandData FSeed;
        internal int FRowCount;
        public int FixedRowCount;


        public TSplitRowsTable(string aTableName, VirtualDataTable aParentTable, string aMessage, int aRowCount) : base(aTableName, aParentTable)
        {
            FMessage = aMessage;
            FRowCount = aRowCount;
        }

        public override System.Globalization.CultureInfo Locale
        {
            // Without a seed band, comparisons and conversions use the current culture.
            get { return FSeed == null ? System.Globalization.CultureInfo.CurrentCulture : FSeed.q35e79001e9cc46c6a443f4b149bebf23; }
        }


        /// <summary>
        /// Sort and links are ignored; the count of records comes only from the seed band.
        /// </summary>
        public override VirtualDataTableState CreateState(string aTableAlias, TMasterDetailLink[] localLinks, TSplitLink aSplitLink)
        {
            return new TSplitRowsTableState(this);
        }


        #region Column Names
        public override int ColumnCount
        {
            get { return 1; }
        }

        public override int GetColumn(string name)
        {
            return (string.Equals(name, ReportTag.StrRowPosColumn, StringComparison.OrdinalIgnoreCase)) ? 0 : -1;
        }

        public override string GetColumnName(int column)
        {
            return ReportTag.StrRowPosColumn;
        }

        public override string GetColumnCaption(int column)
        {
            return ReportTag.StrRowPosColumn;
        }
        #endregion
    }

    internal class TSplitRowsTableState : VirtualDataTableState
    {
        internal TBandData FSeed { get { return ((TSplitRowsTable)TableData).FSeed; } }
        internal string FMessage { get { return ((TSplitRowsTable)TableData).FMessage; } }
        internal int FRowCount { get { return ((TSplitRowsTable)TableData).FRowCount; } }

        int FInactiveCode;
        int FActualRowCount;

        #region Constructors
        public TSplitRowsTableState(VirtualDataTable virtualDataTable): base(virtualDataTable)
        {
            FInactiveCode = -1;
        }
        #endregion

        public override int RowCount
        {
            get
            {
                if (FSeed == null) return ((TSplitRowsTable)TableData).FixedRowCount;

                // The count is recomputed only when Position differs from the last computed one;
                // an FInactiveCode of -1, set by the constructor and MoveMasterRecord, marks the
                // cache as empty.
                if (FInactiveCode != Position)
                {
                    int gridRowIndex = FSeed.FilteredRowCount();
                    int pageSize = FSeed.SplitLink.SplitCount;

                    // An empty seed or a split count of zero or less gives no pages, which also
                    // keeps RowsToPages from dividing by zero.
                    if (gridRowIndex <= 0 || pageSize <= 0) FActualRowCount = 0;
                    else FActualRowCount = RowsToPages(gridRowIndex, pageSize);

                    FInactiveCode = Position;
                }
                return FActualRowCount;
            }
        }

        /// <summary>
        /// Rounds up in integers: 10 rows at 4 per page give 9 / 4 + 1 = 3 pages; rows must be at
        /// least 1.
        /// </summary>
        internal static int RowsToPages(int rows, int rowsPerPage)
        {
            return (rows - 1) / rowsPerPage + 1;
        }

        /// <summary>
        /// Values are 1-based page numbers; the column is ignored since there is only one.
        /// </summary>
        public override object GetValue(int column)
        {
            return Position + 1;
        }

        public override object GetValue(int row, int column)
        {
            return row + 1;
        }

        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }

        public override void MoveMasterRecord(TMasterDetailLink[] links, TSplitLink splitLink)
        {
            // A new master record can change the seed's filtered rows, so the cached count is
            // dropped.
            FInactiveCode = -1;
        }

        public override int FilteredRowCount(TMasterDetailLink[] links)
        {
            return RowCount;
        }
    }
}
