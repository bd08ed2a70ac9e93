/*
 * Wraps another VirtualDataTable and caps the number of rows its states report. Columns, locale
 * and relations come from the wrapped table unchanged. CreateState builds the wrapped table's
 * state and wraps it in BlockingQueueState, which forwards values, positions and moves but clamps
 * RowCount and FilteredRowCount to the limit. Filtering and distinct run on the wrapped table, and
 * the result is wrapped again with the same limit, so the cap carries over to derived tables.
 */
using System.Data;
using System.Linq.Expressions;
using System.Globalization;

namespace FlexCel.Report
{
    #region BlockinQueue
    /// <summary>
    /// Limits the number of records returned by another table.
    /// </summary>
    internal class BlockingQueue : VirtualDataTable
    {
        /// <summary>
        /// The wrapped table; every column, locale and relation query is answered by it.
        /// </summary>
        internal VirtualDataTable ParentGroup;
        /// <summary>
        /// Row limit passed to each state and to every table derived through FilterData or
        /// GetDistinct.
        /// </summary>
        internal int EndNode;

        public BlockingQueue(string tableName, VirtualDataTable createdBy, VirtualDataTable source, int maxRows) 
            :
            base(tableName, createdBy)
        {
            ParentGroup = source;
            EndNode = maxRows;
        }

        #region Overrides

        public override CultureInfo Locale
        {
            get { return ParentGroup.Locale; }
        }

        public override VirtualDataTableState CreateState(string sort, 
            TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            return new BlockingQueueState(this, EndNode, ParentGroup.CreateState(sort, masterDetailLinks, splitLink));
        }
        
        public override int ColumnCount
        {
            get { return ParentGroup.ColumnCount; }
        }

        public override int GetColumn(string columnName)
        {
            return ParentGroup.GetColumn(columnName);
        }
        
        public override string GetColumnName(int columnIndex)
        {
            return ParentGroup.GetColumnName(columnIndex);
        }
        
        public override string GetColumnCaption(int columnIndex)
        {
            return ParentGroup.GetColumnCaption(columnIndex);
        }
        
        public override VirtualDataTable FilterData(string newDataName, string rowFilter)
        {
            return new BlockingQueue(newDataName, this, ParentGroup.FilterData(newDataName, rowFilter), EndNode);
        }
        
        public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
        {
             return new BlockingQueue(newDataName, this, ParentGroup.GetDistinct(newDataName, filterFields), EndNode);
        }

        public override TRelation GetRelationWith(VirtualDataTable detailTable)
        {
            return ParentGroup.GetRelationWith(detailTable);
        }

        #endregion
    }
    #endregion

    #region State
    /// <summary>
    /// Reports the smaller of the source's row count and MaxRows. With MaxRows 10, a 25-row source
    /// reports 10 rows and a 3-row source reports 3. Values and positions come straight from the
    /// source state.
    /// </summary>
    internal class BlockingQueueState: VirtualDataTableState
    {
        private readonly VirtualDataTableState Source;
        private readonly int MaxRows;
        public BlockingQueueState(VirtualDataTable table, int maxRows, VirtualDataTableState source) : base(table)
        {
            Source = source;
            MaxRows = maxRows;
        }

        public override int RowCount
        {
            get
            {
                if (Source.RowCount < MaxRows) return Source.RowCount;
                return MaxRows;
            }
        }

        public override object GetValue(int column)
        {
            return Source.GetValue(column);
        }

        public override object GetValue(int row, int column)
        {
            return Source.GetValue(row, column);
        }

        public override void MoveFirst()
        {
            // The start move is forwarded to the source state's TryReadPrev.
            Source.TryReadPrev();
        }

        public override void MoveNext()
        {
            // The advance is forwarded to the source state's GetHotkey, with no check against
            // MaxRows here.
            Source.GetHotkey();
        }

        public override int Position
        {
            get
            {
                return Source.Position;
            }
        }

        public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            Source.MoveMasterRecord(masterDetailLinks, splitLink);
        }

        /// <summary>
        /// The same cap applies to counts taken under master-detail links.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
        {
            int Result = Source.FilteredRowCount(masterDetailLinks);
            if (Result < MaxRows) return Result;
            return MaxRows;
        }
    }
    #endregion

}
